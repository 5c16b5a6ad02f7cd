/*
 * Starts the tray tool. It registers the tool to run at Windows logon, allows only a single
 * running instance through a named mutex, and then runs FrmMain's message loop until the form
 * closes.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using System.Security.Principal;
using Microsoft.Win32;


namespace CRMTray
{
    static class Program
    {
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        static void Main()
        {
            // This runs on every launch, before the instance check, so even a second copy rewrites
            // the Run entry with its own path.
            RunWhenStart(true, "任我行CRM系统工具", Application.ExecutablePath);
            bool noRun;
            // noRun is true only when this call created the named mutex, which means no other
            // process had it open.
            Mutex myMutex = new Mutex(true, "zalvolio_beltemexcrmno.1", out noRun);//定义互斥体
            if (noRun)
            {
                // Releasing ownership keeps the handle open, so the named mutex still exists and
                // later launches see noRun false; GC.KeepAlive keeps myMutex reachable until
                // Application.Run returns.
                myMutex.ReleaseMutex();//释放互斥体
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Application.Run(new FrmMain());
                GC.KeepAlive(myMutex);
            }
            else
            {
                MessageBox.Show("已经运行该程序了！", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Error);//禁止打开多个程序实例
            }
        }

        /// <summary>
        /// 开机启动
        /// </summary>
        /// <param name="Started">是否开机启动</param>
        /// <param name="name">启动项名称</param>
        /// <param name="path">要启动入口</param>
        public static void RunWhenStart(bool Started, string name, string path)
        {
            // Writes under HKEY_LOCAL_MACHINE, which normally needs administrator rights; if the
            // key cannot be opened, the error is shown and nothing else happens.
            RegistryKey localMachine = Registry.LocalMachine;
            RegistryKey run;
            try
            {
                run = localMachine.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            if (Started == true)
            {
                try
                {
                    // The value name is the entry label and the data is the executable path; an
                    // existing entry with the same name is overwritten.
                    run.SetValue(name, path);
                    localMachine.Close();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            else
            {
                try
                {
                    // Errors while removing the entry are ignored, for example when the value does
                    // not exist.
                    run.DeleteValue(name);
                    localMachine.Close();
                }
                catch (Exception)
                {

                }
            }
        }
    }
}
