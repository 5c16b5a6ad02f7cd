/*
 * Runs a tray-only launcher. The form hides itself on load, and each item in notifyIcon1's context
 * menu maps to one helper executable in the application's own folder or a subfolder of it. Every
 * click handler builds an absolute path from the directory of Application.ExecutablePath plus a
 * fixed relative name, checks File.Exists, and passes the path to RunProcess without waiting, so
 * the tray stays responsive while the helper runs. A missing helper is skipped silently, except
 * for the dongle driver installer, which reports the path it looked for. Closing the form through
 * the exit item ends the message loop started in Program.Main.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;

namespace CRMTray
{
    public partial class FrmMain : Form
    {
        /// <summary>
        /// Builds the menu and the tray icon; notifyIcon1 is visible from construction, before Load
        /// hides the window.
        /// </summary>
        public FrmMain()
        {
            InitializeComponent();
        }

        private void 退出ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Closing the main form ends Application.Run in Program.Main; disposing the form also
            // disposes its components container, which owns notifyIcon1.
            this.Close();
        }

        /// <summary>
        /// 运行文件
        /// </summary>
        /// <param name="fileName">文件全路径</param>
        /// <param name="arguments">参数</param>
        /// <param name="Wait">是否等待文件退出</param>
        /// <returns></returns>
        public static string RunProcess(string fileName, string arguments, bool Wait)
        {
            // The result stays string.Empty on every path that returns, because output is never
            // captured; every caller in this class ignores it.
            string str = string.Empty;
            System.Diagnostics.Process process = new System.Diagnostics.Process();
            try
            {
                // Shell execution starts the file the way the shell would; standard output
                // redirection has to stay off because it cannot be combined with UseShellExecute.
                System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo(fileName, arguments);
                startInfo.UseShellExecute = true;
                startInfo.RedirectStandardOutput = false;
                startInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Normal;
                process.StartInfo = startInfo;
                process.Start();
                // Every caller here passes false, so the method returns right after the start;
                // passing true would block the UI thread until the child exits.
                if (Wait)
                {
                    process.WaitForExit();
                }
            }
            catch (Exception exception)
            {
                // Failures such as a file that cannot be started are rethrown to the caller after
                // the finally block has run.
                throw exception;
            }
            finally
            {
                // Close releases only this Process object's resources; the started program keeps
                // running.
                process.Close();
            }
            return str;
        }

        private void 关于ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // ShowDialog blocks this handler until FrmAbout is closed.
            FrmAbout f = new FrmAbout();
            f.ShowDialog();
        }

        /// <summary>
        /// 数据库备份
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void 数据库备份ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Example: with the tray program in D:\App, this checks D:\App\CRMDBBackup.exe; if
            // that file is absent, the click does nothing.
            if (File.Exists(Path.GetDirectoryName(Application.ExecutablePath) + "\\CRMDBBackup.exe"))
            {
                RunProcess(Path.GetDirectoryName(Application.ExecutablePath) + "\\CRMDBBackup.exe", "", false);
            }
        }
        /// <summary>
        /// 数据库恢复
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void 数据库恢复ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The same existence check guards the restore tool, so a missing CRMDBRestore.exe
            // gives no feedback.
            if (File.Exists(Path.GetDirectoryName(Application.ExecutablePath) + "\\CRMDBRestore.exe"))
            {
                RunProcess(Path.GetDirectoryName(Application.ExecutablePath) + "\\CRMDBRestore.exe", "", false);
            } 
        }

        private void 数据库自动备份ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Service control helpers live in their own subfolders beside the tray executable;
            // this one is under DBBackService.
            if (File.Exists(Path.GetDirectoryName(Application.ExecutablePath) + "\\DBBackService\\ZalvoLio.Frame.ServiceControl.exe"))
            {
                RunProcess(Path.GetDirectoryName(Application.ExecutablePath) + "\\DBBackService\\ZalvoLio.Frame.ServiceControl.exe", "", false);
            }  
        }

        private void 附件自动备份ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The attachment backup controller is looked up under the AnnexService subfolder.
            if (File.Exists(Path.GetDirectoryName(Application.ExecutablePath) + "\\AnnexService\\CMRBFSControl.exe"))
            {
                RunProcess(Path.GetDirectoryName(Application.ExecutablePath) + "\\AnnexService\\CMRBFSControl.exe", "", false);
            }  
        }

        private void 系统定时服务ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The scheduled-task service controller is looked up under the ScheduleTaskService
            // subfolder.
            if (File.Exists(Path.GetDirectoryName(Application.ExecutablePath) + "\\ScheduleTaskService\\STaskServiceControl.exe"))
            {
                RunProcess(Path.GetDirectoryName(Application.ExecutablePath) + "\\ScheduleTaskService\\STaskServiceControl.exe", "", false);
            } 
        }

        private void cRM数据库连接设置ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (File.Exists(Path.GetDirectoryName(Application.ExecutablePath) + "\\DbConfigTool.exe"))
            {
                RunProcess(Path.GetDirectoryName(Application.ExecutablePath) + "\\DbConfigTool.exe", "", false);
            }  
        }

        private void eRP数据库连接设置ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Follows the same pattern for CRMERPDbConfig.exe in the executable's folder.
            if (File.Exists(Path.GetDirectoryName(Application.ExecutablePath) + "\\CRMERPDbConfig.exe"))
            {
                RunProcess(Path.GetDirectoryName(Application.ExecutablePath) + "\\CRMERPDbConfig.exe", "", false);
            }  
        }

        private void 软件电子注册ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (File.Exists(Path.GetDirectoryName(Application.ExecutablePath) + "\\OnlineRegister.exe"))
            {
                RunProcess(Path.GetDirectoryName(Application.ExecutablePath) + "\\OnlineRegister.exe", "", false);
            } 
        }

        private void 软件狗检查ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (File.Exists(Path.GetDirectoryName(Application.ExecutablePath) + "\\PDogCheck.exe"))
            {
                RunProcess(Path.GetDirectoryName(Application.ExecutablePath) + "\\PDogCheck.exe", "", false);
            } 
        }

        private void 执行数据库脚本ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (File.Exists(Path.GetDirectoryName(Application.ExecutablePath) + "\\CRMExeSQL.exe"))
            {
                RunProcess(Path.GetDirectoryName(Application.ExecutablePath) + "\\CRMExeSQL.exe", "", false);
            } 
        }

        private void 安装阿拉丁狗驱动ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Unlike the other handlers, a missing installer is reported, and the message shows
            // the full path that was checked so the user knows where the driver is expected.
            if (File.Exists(Path.GetDirectoryName(Application.ExecutablePath) + "\\Aladding狗驱动\\HASPUserSetup.exe"))
            {
                RunProcess(Path.GetDirectoryName(Application.ExecutablePath) + "\\Aladding狗驱动\\HASPUserSetup.exe", "", false);
            }
            else
            {
                MessageBox.Show("没有发现狗驱动程序：" + Path.GetDirectoryName(Application.ExecutablePath) + "\\Aladding狗驱动\\HASPUserSetup.exe","系统提示");
            } 
        }

        private void 客户主分类搬移ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The matching menu item is hidden in the designer, so this handler runs only if that
            // item is made visible.
            if (File.Exists(Path.GetDirectoryName(Application.ExecutablePath) + "\\CRMIStyleMove.exe"))
            {
                RunProcess(Path.GetDirectoryName(Application.ExecutablePath) + "\\CRMIStyleMove.exe", "", false);
            } 
        }

        private void FrmMain_Load(object sender, EventArgs e)
        {
            // Hiding on Load, together with ShowInTaskbar false and the minimized start state,
            // leaves notifyIcon1 as the only visible surface; its context menu is the way into
            // every handler.
            this.Hide();
        }

        private void 表单导入导出ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (File.Exists(Path.GetDirectoryName(Application.ExecutablePath) + "\\FormEI.exe"))
            {
                RunProcess(Path.GetDirectoryName(Application.ExecutablePath) + "\\FormEI.exe", "", false);
            } 
        }
        /// <summary>
        /// 任我搜服务
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void 任我搜服务ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Its menu item is also hidden in the designer; the controller sits under the
            // FullIndexService subfolder.
            if (File.Exists(Path.GetDirectoryName(Application.ExecutablePath) + "\\FullIndexService\\FullIndexServiceControl.exe"))
            {
                RunProcess(Path.GetDirectoryName(Application.ExecutablePath) + "\\FullIndexService\\FullIndexServiceControl.exe", "", false);
            }   
        }

        /// <summary>
        /// 数据导入
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void 数据导入ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (File.Exists(Path.GetDirectoryName(Application.ExecutablePath) + "\\DataImport.exe"))
            {
                RunProcess(Path.GetDirectoryName(Application.ExecutablePath) + "\\DataImport.exe", "", false);
            } 
        }

        private void 部门搬移ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (File.Exists(Path.GetDirectoryName(Application.ExecutablePath) + "\\CRMDepartmentStyleMove.exe"))
            {
                RunProcess(Path.GetDirectoryName(Application.ExecutablePath) + "\\CRMDepartmentStyleMove.exe", "", false);
            }  
        }

        /// <summary>
        /// Opening could be cancelled through e.Cancel; this handler leaves every item as the
        /// designer configured it.
        /// </summary>
        private void contextMenuStrip1_Opening(object sender, CancelEventArgs e)
        {
             
        }

        private void IMServerMenuItem_Click(object sender, EventArgs e)
        {
            // Looks for the controller under the ImService subfolder, with the same existence
            // check before launching.
            if (File.Exists(Path.GetDirectoryName(Application.ExecutablePath) + "\\ImService\\IMServerControl.exe"))
            {
                RunProcess(Path.GetDirectoryName(Application.ExecutablePath) + "\\ImService\\IMServerControl.exe", "", false);
            }   
        }




    }
}
