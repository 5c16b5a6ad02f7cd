/*
 * Starts the Windows Forms app and runs FrmServiceConfig, the backup service setup form, until the
 * user closes it.
 */
using System;
using System.Windows.Forms;

namespace ZalvoLio.Frame.ServiceControl
{
    static class Program
    {
        /// <summary>
        /// 应用程序的主入口点：数据库备份服务配置向导。
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new FrmServiceConfig());
        }
    }
}
