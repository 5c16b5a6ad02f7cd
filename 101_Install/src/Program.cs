using System;
using System.Windows.Forms;

namespace Install
{
    static class Program
    {
        /// <summary>
        /// 应用程序的主入口点：打开安装窗口，窗口一打开就开始安装（InstallInfo 中的程序包、目标站点和数据库）。
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Form_New_ExecuteInstall());
        }
    }
}
