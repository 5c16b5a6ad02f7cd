/*
 * Downloads the install package and its prerequisites, then unpacks and installs the application,
 * showing each phase on its own progress bar. Loading the form starts the download worker, whose
 * completion handler records the package path, installs the SQL function pack and optional dongle
 * driver, and only then starts the install worker. The install worker stops the CRM services and
 * tray, extracts the zip into the install path, copies dongle DLLs, then restores and configures a
 * new database or runs the upgrade script. Both workers re-enable Cancel and Retry on error, and
 * Retry repeats the download only when no package file is present.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.ServiceProcess;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using AutoUpLogic;
using ZalvoLio.Frame.Common;
using ZalvoLio.Frame.Config;
using ZalvoLio.Frame.SqlHandle;
using ICSharpCode.SharpZipLib.Zip;

namespace Install
{
    public partial class Form_ExecuteInstall : BaseForm
    {
        public Form_ExecuteInstall()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Builds one command-line argument wrapped in double quotes: backslashes that precede a
        /// quote are doubled and the quote is escaped, and trailing backslashes are doubled so they
        /// cannot escape the closing quote. Example: a"b becomes "a\"b" and C:\db\ becomes
        /// "C:\db\\"; null gives "".
        /// </summary>
        private static string QuoteArgument(string value)
        {
            var escaped = Regex.Replace(value ?? string.Empty, @"(\\*)""", @"$1$1\""");
            escaped = Regex.Replace(escaped, @"(\\+)$", @"$1$1");
            return "\"" + escaped + "\"";
        }

        /// <summary>
        /// Returns true when path resolves under baseFolder, comparing full paths without regard to
        /// case. An empty or null base means the current directory.
        /// </summary>
        private static bool IsInsideFolder(string baseFolder, string path)
        {
            // The appended separator keeps a sibling such as C:\app2\x from matching a root of
            // C:\app.
            var root = Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder).TrimEnd('\\', '/') + Path.DirectorySeparatorChar;
            var full = Path.GetFullPath(path);
            return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Runs on the worker thread, so any exception thrown here reaches
        /// b_work_RunWorkerCompleted as e.Error. Progress values 30, 61, 80 and 100 select fixed
        /// labels, and 40 to 60 track file copying.
        /// </summary>
        private void b_work_DoWork(object sender, DoWorkEventArgs e)
        {
            var worker = sender as BackgroundWorker;

            // Fails before anything is stopped, so services stay running when the package is
            // missing.
            if (!File.Exists (InstallInfo.PackZipFile))
            {
                throw new Exception(string.Format("无法找到“{0}”的程序包。", InstallInfo.App));
            }

            worker.ReportProgress(30, null);
            CRMServiceUtility.StopCrmServices();
            CRMToolUtility.StopAllCrmTool();
            try
            {
            worker.ReportProgress(40, null);
            var zip_reader = new ZipFile(InstallInfo.PackZipFile);
            // The entry count is read up front only to scale copy progress, then this reader is
            // closed and a separate stream does the extraction.
            float per = zip_reader.Count;
            zip_reader.Close ();

            if (InstallInfo.isUpgrade)
            {
                using (var log=new StreamWriter(Path.Combine(InstallInfo.Target.InstallPath, "WebRoot", "bin", "installlog.txt")))
                {
                    log.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm"));
                    log.Close();
                }
            }


            using (var stream = new ZipInputStream(File.Open(InstallInfo.PackZipFile, FileMode.Open)))
            {
                var db_source_file = Path.Combine(InstallInfo.Target.InstallPath, "DataBase", "zalvolio.bak").ToLower();
                var set_config_file = Path.Combine(InstallInfo.Target.InstallPath, "webroot", "setup.config").ToLower();
                var bin_path = Path.Combine(InstallInfo.Target.InstallPath, "webroot", "bin");
                
                // On upgrade the existing bin folder is removed entirely (after clearing its
                // read-only flag) so stale assemblies do not survive; the package then supplies a
                // fresh bin.
                if (InstallInfo.isUpgrade && Directory.Exists(bin_path))
                {
                    var bin_dir=new DirectoryInfo (bin_path);
                    if ((bin_dir.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                    {
                        bin_dir.Attributes = bin_dir.Attributes^FileAttributes.ReadOnly;
                    }
                    bin_dir.Delete(true);
                }
                
                // i counts every entry, directories included, so it matches the count in per.
                float i = 0;
                ZipEntry entry;
                while ((entry = stream.GetNextEntry()) != null)
                {
                    i++;
                    if (!string.IsNullOrWhiteSpace(entry.Name))
                    {
                        // Rejects any entry whose combined path escapes the install folder, for
                        // example one containing ..\ segments, before any directory or file is
                        // written.
                        if (!IsInsideFolder(InstallInfo.Target.InstallPath, Path.Combine(InstallInfo.Target.InstallPath, entry.Name.Replace('/', '\\'))))
                        {
                            throw new Exception(string.Format("程序包中的文件路径无效：{0}", entry.Name));
                        }
                        // Lower-casing here and on db_source_file and set_config_file makes the
                        // upgrade exclusion below independent of letter case in the zip.
                        var outname = Path.Combine(InstallInfo.Target.InstallPath, entry.Name).Replace('/', '\\').ToLower();
                        var dirname = Path.Combine(InstallInfo.Target.InstallPath, Path.GetDirectoryName(entry.Name));
                        // Directories created here get a full-control rule for the current Windows
                        // user added to their ACL; existing directories are left as they are.
                        if (!string.IsNullOrWhiteSpace(dirname) && !Directory.Exists(dirname))
                        {
                            var entry_dir = Directory.CreateDirectory(dirname);
                            var dir_sec = entry_dir.GetAccessControl();
                            dir_sec.AddAccessRule(new FileSystemAccessRule(System.Security.Principal.WindowsIdentity.GetCurrent().User, FileSystemRights.FullControl, AccessControlType.Allow));
                            entry_dir.SetAccessControl(dir_sec);
                        }
                        if (entry.IsFile)
                        {
                            // Copy progress maps onto 40 to 60: for the 50th of 100 entries this
                            // is 40 + Convert.ToInt32(20 * 0.5) = 50. The entry name travels as
                            // UserState for the label.
                            worker.ReportProgress(40 + Convert.ToInt32(20 * (i / per)), entry.Name);
                            //如果是升级，由于数据库会被更新，不应该再复制bak库了。
                            //运维会的配置文件也不替换
                            if (!InstallInfo.isUpgrade || (outname != db_source_file && outname != set_config_file))
                            {
                                try
                                {
                                    // An existing target has the read-only flag cleared on both
                                    // its folder and itself, then is deleted so the new content is
                                    // written to a fresh file.
                                    if (File.Exists(outname))
                                    {
                                        var file_dir = new DirectoryInfo(Path.GetDirectoryName(outname));
                                        if ((file_dir.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                                        {
                                            file_dir.Attributes = file_dir.Attributes^FileAttributes.ReadOnly;
                                        }
                                        var attr = File.GetAttributes(outname);
                                        if ((attr & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                                        {
                                            File.SetAttributes(outname, attr^FileAttributes.ReadOnly);
                                        }
                                        File.Delete(outname);
                                    }


                                    using (var output = new FileStream(outname, FileMode.OpenOrCreate))
                                    {
                                        // ZipInputStream reads only the current entry's data, so
                                        // this copies exactly the file just returned by
                                        // GetNextEntry.
                                        stream.CopyTo(output);
                                        output.Close();
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // Any write failure is rethrown with a hint to restart the web
                                    // server and press Retry; the outer catch then restarts
                                    // services.
                                    throw new Exception(string.Format("{0}\r\n请重新启动Web服务器后点击重试按钮。", ex.Message));
                                }                                
                            }                           
                        }
                    }
                    
                }               
                stream.Close();
            }
            //快杀加密狗安装
            var fast_system=Path.Combine (InstallInfo.Target.InstallPath,"dogcheck");
            // When the package contains a dogcheck folder, its DLLs are copied into System32, and
            // also into SysWOW64 on 64-bit Windows, overwriting existing copies.
            if (Directory.Exists (fast_system))
            {
                var sys=Environment.GetFolderPath (Environment.SpecialFolder.Windows);
                var dir=new DirectoryInfo(fast_system);
                // If any of those DLLs is in use in System32, iisreset is run and the UWS service
                // is stopped if it can be, to free the files.
                var stopIISNeed = false;
                foreach (var file in dir.GetFiles("*.dll"))
                {
                     if (ProcessUtility.FileInUse(Path.Combine(sys,"System32",file.Name)))
                     {
                         stopIISNeed = true;
                         break;
                     }
                }
                UWSServiceUtility uws = null;
                if (stopIISNeed)
                {
                    if (File.Exists(Path.Combine(sys, "System32", "iisreset.exe")))
                    {
                        ProcessUtility.WaitRun("iisreset.exe","");
                    }
                    uws=new UWSServiceUtility();
                    stopIISNeed = uws.CanStopService;
                    if (stopIISNeed)
                    {
                        uws.StopService();
                    }
                }
                try
                {
                foreach (var file in dir.GetFiles("*.dll"))
                {
                    file.CopyTo(Path.Combine(sys, "System32", file.Name), true);
                    if (Environment.Is64BitOperatingSystem)
                    {
                        file.CopyTo(Path.Combine(sys, "SysWOW64", file.Name), true);
                    }
                }
                }
                finally
                {
                // The finally restarts the UWS service only when this method stopped it, even if a
                // copy throws.
                if (stopIISNeed && uws != null)
                {
                    uws.StartService();
                }
                }
            }

            // 61 sits just above the copy range's maximum of 60, so it never collides with a
            // per-file message.
            worker.ReportProgress(61, null);
            //安装数据库
            if (!InstallInfo.isUpgrade)
            {
                var db = new SMOHelper(InstallInfo.DbConnection.Server, InstallInfo.DbConnection.UserName,
                    InstallInfo.DbConnection.pwd, false);
                db.Connect();
                // Keeps appending the counter to the current name until it is free: if crm exists
                // it tries crm1, then crm12, and so on.
                var i = 1;
                while (db.CheckDatabaseExists(InstallInfo.DbConnection.DatabaseName))
                {
                    InstallInfo.DbConnection.DatabaseName = string.Format("{0}{1}", InstallInfo.DbConnection.DatabaseName, i);
                    i++;
                }
                var db_source_file = Path.Combine(InstallInfo.Target.InstallPath, "DataBase", "zalvolio.bak");
                // The database is restored only when the backup file was extracted; otherwise the
                // config is still written for the chosen name.
                if (File.Exists(db_source_file))
                {
                    db.RestoreDB(InstallInfo.DbConnection.DatabaseName, db_source_file, Path.Combine(InstallInfo.Target.InstallPath, "DataBase"));
                }

                var cfg = new ZalvoLio.Frame.Config.Setting();
                cfg.DBConfigInfo = new DbConfig ();
                cfg.DBConfigInfo.CurrDbType = ZalvoLio.Frame.Const.SupportDBType.MSSql;
                var conStr = DbConfig.GetConnStr(InstallInfo.DbConnection.Server, InstallInfo.DbConnection.DatabaseName,InstallInfo.DbConnection.UserName, InstallInfo.DbConnection.pwd);
                var conNullStr = DbConfig.GetDbNullConnStr(InstallInfo.DbConnection.Server, InstallInfo.DbConnection.UserName,InstallInfo.DbConnection.pwd);
                
                // Each connection string is stored encrypted, and only when GetConnStr or
                // GetDbNullConnStr returned a non-empty value.
                if (conStr != string.Empty)
                {
                    cfg.DBConfigInfo.ConStr = DbConfig.Encrypt(conStr);
                }
                if (conNullStr != string.Empty)
                {
                    cfg.DBConfigInfo.DbNullConStr = DbConfig.Encrypt(conNullStr);
                }
                
                cfg.ServiceConfigFile = "~/CRMServiceConfig.config";

                // For the ect, oa, ecte and ectm app types, the SoftwareStyle parameter in the new
                // database is set to the upper-case type; the error text from ExecuteSql is not
                // checked.
                if (InstallInfo.App.Type.ToLower() == "ect" || InstallInfo.App.Type.ToLower() == "oa" || InstallInfo.App.Type.ToLower() == "ecte" || InstallInfo.App.Type.ToLower() == "ectm")
                {
                    string error;
                    db.ExecuteSql(InstallInfo.DbConnection.DatabaseName,
                        string.Format("update CRM_SystemParameter set [Value]='{0}' where Parameter='SoftwareStyle'",
                        InstallInfo.App.Type.ToUpper()), out error);
                }

                // Setup.config is written under PhysicalPath, deleted first if present, then
                // filled by serializing the Setting object.
                var config_file=Path.Combine(InstallInfo.Target.PhysicalPath, "Setup.config");
                if (File.Exists(config_file))
                {
                    File.Delete(config_file);
                }
                File.WriteAllText(config_file, "");
                XmlSerializerHelper<Setting>.SaveSettings(cfg, config_file);
                worker.ReportProgress(80, null);
            }
            else
            {
                //升级数据库
                var update_sql = Path.Combine(InstallInfo.Target.InstallPath, "DataBase", "UpdateSQL.sql");
                // An upgrade runs UpdateSQL.sql only if the package supplied it; every argument
                // goes through QuoteArgument so spaces or quotes in values stay within one
                // argument.
                if (File.Exists(update_sql))
                {
                    try
                    {
                        var result = ProcessUtility.RunNewCmd(string.Format("-S {0} -U {1} -P {2} -d {3} -i {4}",
                            QuoteArgument(InstallInfo.DbConnection.Server), QuoteArgument(InstallInfo.DbConnection.UserName),
                            QuoteArgument(InstallInfo.DbConnection.pwd), QuoteArgument(InstallInfo.DbConnection.DatabaseName),
                            QuoteArgument(update_sql)));
                        // The tool's output is scanned for the Chinese word for error or for error
                        // in any case; a match counts as failure.
                        if (!string.IsNullOrWhiteSpace(result))
                        {
                            if (result.Contains("错误") || result.ToLower().Contains("error"))
                            {
                                throw new Exception(string.Format("升级数据库{0}发生错误", InstallInfo.DbConnection.DatabaseName));
                            }
                        }
                    }
                    catch
                    {
                        // Any upgrade-script failure is turned into a warning naming the script
                        // for manual use, and installation carries on rather than failing.
                        InstallMsgBox.Warning(string.Format("升级数据库失败，但您可以执行“{0}”进行手动升级。", update_sql));
                    }
                }
            }
            }
            catch
            {
                // Services and the tray are restarted before rethrowing, so a failed install does
                // not leave them stopped.
                CRMServiceUtility.StartCrmServices();
                CRMToolUtility.StartTray(Path.Combine(InstallInfo.Target.InstallPath, "UtilityTools", "acecrmtray.exe"));
                throw;
            }


           
           
            // On success the same restart happens after progress 100 is reported.
            worker.ReportProgress(100, null);
            //启动CRM服务
            CRMServiceUtility.StartCrmServices();
            CRMToolUtility.StartTray(Path.Combine(InstallInfo.Target.InstallPath, "UtilityTools", "acecrmtray.exe"));

        }

        /// <summary>
        /// Success shows the completion form and marks the close as a form jump before closing;
        /// failure shows the message and enables Cancel and Retry.
        /// </summary>
        private void b_work_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
           
            if (e.Error == null)
            {
                lb_tip.Text = "安装完成";
                SingleFormFactory<Form_Complete>.Instance.Show ();
                MyCloseReason = FormCloseReason.FormJump;
                Close();
            }
            else
            {
                lb_tip.Text = "安装出错";
                btn_cancel.Enabled = true;
                btn_replty.Enabled = true;
                InstallMsgBox.Error(e.Error.Message );
            }
        }

        /// <summary>
        /// Mirrors the value onto the install bar and picks a label. Values without a case fall to
        /// default: with no UserState (the 40 reported before extraction) it shows the start-copy
        /// text, otherwise the entry name.
        /// </summary>
        private void b_work_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            progress.Value = e.ProgressPercentage;
            switch (e.ProgressPercentage)
            {
                case 10:lb_tip.Text = "正在安装SQL 2008R2 Function Pack...";
                    break;
                case 20:lb_tip.Text = "正在安装狗驱动程序...";
                    break;
                case 30:lb_tip.Text = "正在停止服务...";
                    break;
                case 61:lb_tip.Text = "正在安装数据库...";
                    break;
                case 80: lb_tip.Text = "正在配置Web服务器...";
                    break;
                case 100: lb_tip.Text = "正在启动服务...";
                    break;
                default: if (e.UserState == null)
                    {
                        lb_tip.Text = "开始复制文件...";
                    }
                    else
                    {
                        lb_tip.Text = string.Format("正在复制，{0}", e.UserState.ToString());
                    }
                    break;
            }
        }

        /// <summary>
        /// Downloads prerequisites and the package, splitting the 0 to 100 range: msxml 0 to 20,
        /// native client 20 to 40, CLR types 40 to 60, management objects 60 to 70, driver 70 to
        /// 80, package 80 to 100.
        /// </summary>
        private void downwork_DoWork(object sender, DoWorkEventArgs e)
        {
            var worker = sender as BackgroundWorker;
            // Selects the x64 or x86 installer folder; msxml always uses the x86 file.
            var is64 = Environment.Is64BitOperatingSystem ? "64" : "86";
            var msxml = @"dbserver/SQL2008R2FunctionPack/msxml6_x86.msi";
            var sqlncli = string.Format(@"dbserver/SQL2008R2FunctionPack/x{0}/sqlncli_x{0}.msi", is64);
            var sqlSysClrTypes = string.Format(@"dbserver/SQL2008R2FunctionPack/x{0}/SQLSysClrTypes_x{0}.msi", is64);
            var SharedManagementObjects = string.Format(@"dbserver/SQL2008R2FunctionPack/x{0}/SharedManagementObjects_x{0}.msi", is64);

            // The four function-pack installers are fetched only when SMO is not already
            // installed.
            if (!SQL2008R2FuncUtility.SMOInstalled())
            {
                PackDownloader.DownloadAppPack(msxml, (totallen, downlen) =>
                {
                    // Example: 512 of 1024 bytes into the native client download reports 20 + 10 =
                    // 30.
                    worker.ReportProgress(Convert.ToInt32(downlen * 20 / totallen));
                });
                PackDownloader.DownloadAppPack(sqlncli, (totallen, downlen) =>
                {
                    worker.ReportProgress(20 + Convert.ToInt32(downlen * 20 / totallen));
                });
                PackDownloader.DownloadAppPack(sqlSysClrTypes, (totallen, downlen) =>
                {
                    worker.ReportProgress(40 + Convert.ToInt32(downlen * 20 / totallen));
                });
                PackDownloader.DownloadAppPack(SharedManagementObjects, (totallen, downlen) =>
                {
                    worker.ReportProgress(60 + Convert.ToInt32(downlen * 10 / totallen));
                });
            }


            // The dongle driver is downloaded only when the app needs it and has a driver URL; its
            // local path is kept in InstallInfo.DriveFile.
            if (InstallInfo.App.NeedLevelUpDog && !string.IsNullOrWhiteSpace(InstallInfo.App.DriveUrl))
            {
                InstallInfo.DriveFile =PackDownloader.DownloadAppPack(InstallInfo.App.DriveUrl, (totallen, downlen) =>
                {
                    worker.ReportProgress(70 + Convert.ToInt32(downlen * 10 / totallen)); 
                }).LocalFile;
            }

            var res=PackDownloader.DownloadAppPack(InstallInfo.App.PackageUrl, (totallen, downlen) =>
            {
                worker.ReportProgress(80 + Convert.ToInt32(downlen * 20 / totallen)); 
                
            });

            // The package's local path is passed as the result so the completion handler can
            // record it.
            e.Result = res.LocalFile;
        }

        private void downwork_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Only the download bar and its percentage label change here; install messages come
            // from b_work_ProgressChanged.
            down_progress.Value = e.ProgressPercentage;
            down_tip.Text = string.Format("{0}%",e.ProgressPercentage);
        }

        /// <summary>
        /// Runs on the UI thread after downloading; everything here must finish before b_work
        /// starts, because the install worker relies on PackZipFile being set.
        /// </summary>
        private void downwork_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {           
            if (e.Error == null)
            {
                InstallInfo.PackZipFile = e.Result.ToString();
                b_work.ReportProgress(10);
                //安装SQL2008R2-Function库的相关部件
                if (!SQL2008R2FuncUtility.InstallFuncPack())
                {
                    // If the function pack fails to install, the whole process exits with code 0.
                    Environment.Exit(0);
                }
                b_work.ReportProgress(20);
                //安装Sentinel
                if (InstallInfo.App.NeedLevelUpDog && !string.IsNullOrWhiteSpace(InstallInfo.DriveFile))
                {                    
                    ProcessUtility.WaitRun(InstallInfo.DriveFile, string.Empty);
                    var fdir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "System32",
                            "UMHControl.ocx");
                    if (File.Exists(fdir))
                    {
                        ProcessUtility.WaitRun("Regsvr32.exe", "/s " + fdir);
                    }
                    fdir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "System32",
                            "hasp_com_windows.dll");
                    if (File.Exists(fdir))
                    {
                        ProcessUtility.WaitRun("Regsvr32.exe", "/s " + fdir);
                    }

                }
                b_work.RunWorkerAsync();
            }
            else
            {
                // The failure text keeps the last download percentage.
                down_tip.Text = string.Format("{0}%,下载出错", down_progress.Value);
                btn_cancel.Enabled = true;
                btn_replty.Enabled = true;
                InstallMsgBox.Error (e.Error.Message);
            }
        }

        /// <summary>
        /// Both buttons stay disabled until a worker finishes with an error; then downloading
        /// begins.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {
            btn_cancel.Enabled = false;
            btn_replty.Enabled = false;
            //开始下载
            downwork.RunWorkerAsync();
        }

        private void btn_cancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Retry disables both buttons again, then re-downloads when the package path is empty or
        /// the file is gone; otherwise it reruns only the install worker.
        /// </summary>
        private void btn_replty_Click(object sender, EventArgs e)
        {
            btn_cancel.Enabled = false;
            btn_replty.Enabled = false;
            if (string.IsNullOrWhiteSpace(InstallInfo.PackZipFile))
            {
                downwork.RunWorkerAsync();
            }
            else
            {
                if (!File.Exists(InstallInfo.PackZipFile))
                {
                    downwork.RunWorkerAsync();
                }
                else
                {                    
                    b_work.RunWorkerAsync();
                }
            }
        }


    }
}
