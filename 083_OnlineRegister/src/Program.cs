/*
 * Entry point. It shows the type-selection dialog modally. Only an OK result leads on, and it runs
 * the hardware form for type 0 or the cloud form for type 1.
 */
using System;
using System.Windows.Forms;

namespace OnlineRegister
{
    static class Program
    {
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Main f=new Main();
            // If the dialog ends without OK, Main returns and no second form runs.
            if (f.ShowDialog() == DialogResult.OK)
            {
                if (f.RegisterType == 0)
                {
                    //硬件注册
                    Application.Run(new FrmMain());
                    // Stops here so the type-1 check never runs after the hardware form's message
                    // loop ends.
                    return;
                }

                if (f.RegisterType == 1)
                {
                    //云注册
                    Application.Run(new CloudMain());
                }
            }
        }
    }
}
