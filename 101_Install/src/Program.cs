/*
 * Shows the install form, then runs a message loop with no main form, so closing a window does not
 * end it; the loop runs until Application.Exit is called.
 */
using System;
using System.Windows.Forms;

namespace Install
{
    static class Program
    {
        /// <summary>
        /// 应用程序的主入口点：显示安装窗口，窗口一打开就开始安装（InstallInfo 中的程序包、目标站点和数据库）。
        /// 窗体一个接一个地显示（BaseForm），最后一个窗体关闭时程序退出。
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            SingleFormFactory<Form_New_ExecuteInstall>.Instance.Show();
            Application.Run();
        }
    }
}
