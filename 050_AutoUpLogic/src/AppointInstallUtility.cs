/*
 * Runs an unattended server upgrade. It picks the first package file that exists on disk and posts
 * or re-posts an upgrade prompt in the CRM database. It installs only when the newest prompt row
 * for the version has state 3. Installing stops the CRM services and tools, clears WebRoot\bin and
 * extracts the package into the install path. It then copies DLLs from the dogcheck folder into
 * the Windows system folders, backs up the database, runs the update script and restarts services.
 * Settings and the backup location live in the static InstallInfo, and the isSuccess field carries
 * the answer from PushMessageClient to PushPostBackClient, so those two must run in that order on
 * the same instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using UWS.Configuration;
using ZalvoLio.Frame.Log;
using System.Security.AccessControl;
using System.Security.Principal;
using ZalvoLio.IISComponent;
using ZalvoLio.Frame.Common;
using ZalvoLio.Frame.SqlHandle;
using System.Data.SqlClient;
using System.Data;


namespace AutoUpLogic
{
    /// <summary>
    /// 安装升级逻辑处理
    /// </summary>
    public class AppointInstallUtility
    {
        /// <summary>
        /// Set to true only by PushMessageClient when the newest push row is in state 3.
        /// PushPostBackClient returns it, so it decides whether the install goes ahead; it starts
        /// false on every instance.
        /// </summary>
        private bool isSuccess = false;
        public static AppointInstallUtility New()
        {
            return new AppointInstallUtility();
        }

        /// <summary>
        ///更新服务器应用程序文件
        /// </summary>
        public static void RunInstallServer()
        {
            // A new instance per call keeps isSuccess from an earlier run out of this one.
            // Exceptions propagate to the caller, but when the upgrade is not confirmed the
            // process exits with code 0 instead of returning.
            New().InstallServerApps();
           
        }

        /// <summary>
        /// 安装服务器程序
        /// </summary>
        private void InstallServerApps()
        {
            try
            {
                // The returned object is not kept; only the work done during the call matters
                // here.
                ConfigCheckDownUtility.New();

                List<string> appList = new List<string>();

                StringBuilder sb = new StringBuilder();
                // A missing package only fails the run when no package exists at all. With three
                // paths of which one exists, the two messages are dropped and the existing one is
                // used.
                foreach (string packFile in InstallInfo.packs)
                {
                    if (!File.Exists(packFile))
                    {
                        sb.Append(string.Format("无法找到“{0}”的程序包。", InstallInfo.App));
                        continue;
                    }
                    else
                        appList.Add(packFile);
                }
                if (sb.Length > 0)
                {
                    if (appList.Count() == 0)
                        throw new Exception(sb.ToString());
                }

                // appList is non-empty here because of the check above. The first existing package
                // is the one installed, and any further ones are ignored.
                InstallInfo.PackZipFile = appList.Take(1).Single();
                // Single throws when ServerApps is empty; the catch below logs that as a package
                // error and rethrows it.
                InstallInfo.App = InstallInfo.ServerApps.Take(1).Single();

                //消息推送
                PushMessageClient();
                //消息回复
                bool isTrue = PushPostBackClient();

                // isTrue is true only after PushMessageClient saw state 3 in this run. In every
                // other case the process ends here with exit code 0 and nothing is installed.
                if (isTrue)
                {
                    unZip();
                }
                else
                {
                    CrmLogger.Write("未确认升级或已升级安装");
                    System.Environment.Exit(0);
                }
  
            }
            catch (Exception ex)
            {
                // Missing packages, database errors and install errors from unZip are all logged
                // here and rethrown as a new Exception that carries only the message.
                CrmLogger.Write("程序包解压异常" + ex.Message);
                throw new Exception(ex.Message);
            }
        }


        /// <summary>
        /// 1、检查该升级包是否存在一代升级推送消息及回复消息，提示确认是否马上进行升级操作
        /// 2、（从未生成过消息）生成CRM中的消息提醒及推送到下载工具中升级推送文件
        /// 3、（已生成消息进行过消息提醒，但是没有进行回复）CRM线上超过五分钟则进行消息重新推送显示
        /// 4、升级文件推送消息窗口取消安装点击按钮（消息推送CRM维护提醒中回复”否“并推送到视频提醒上），更新升级推送文
        /// 件中提醒内容状态，删除CRM中推送消息
        /// 5、确认升级文件推送消息窗口安装点击按钮（消息推送CRM维护提醒中回复”是“并推送到视频提醒上），更新升级推送
        /// 文件中提醒内容状态，删除CRM中推送消息，执行升级操作
        /// </summary>
        private void PushMessageClient()
        {
            //下载工具数据库访问
            string connstr = DbUtility.GetDbConnectionString(InstallInfo.Target.PhysicalPath);
            // The connection string comes from DbUtility for Target.PhysicalPath. The connection
            // is closed in finally, whichever branch is taken.
            SqlConnection con = null;
            try
            {
                con = new SqlConnection(connstr);
                con.Open();
                SqlCommand cmd = new SqlCommand();
                cmd.Connection = con;
                // @ver stays on cmd for every later statement, so sql_push run by ComandTrans
                // reuses it; the version is passed as text.
                cmd.Parameters.AddWithValue("@ver", string.Format("{0}", InstallInfo.App.Ver));
                string msgSql = "SELECT * FROM CRM_InstallMessagePush WHERE Vesion_No=@ver;";
                // Returns every push row for this version; the switch below looks only at the
                // newest one.
                DataTable dt = QuerySqlCommand(cmd, msgSql);
                //升级消息确认窗口数据
                string sql_message = @"INSERT INTO crm_messagenoread
                            (
                            CreateDate,
                            SenderTypeID,
                            ReceiverTypeID,
                            Content,
                            CreatorTypeID,
                            Type,
                            BeginDate,
                            SenderName,
                            Subject
                            )
                            VALUES 
                            (
                            SYSDATETIME(),
                            '0000000000',
                            '0000000169',
                            '检查到新版本，是否确认更新[Y][N]?',
                            '0000000000',
                            'System',
                            SYSDATETIME(),
                            '管理员',
                            '版本自动更新'
                            );";
                string sql_push = "INSERT INTO CRM_InstallMessagePush\r\n                            (\r\n                                Vesion_No,\r\n                                Subject,\r\n                                Content,\r\n                                CreateTime\r\n                            )\r\n                            VALUES\r\n                            (@ver, '版本自动更新', '检查到新版本，是否确认更新[Y][N]?',SYSDATETIME())";
                // When this version has no row yet, the CRM message and the push row are created
                // together. isSuccess stays false, so a first run only posts the prompt and then
                // exits.
                if (dt.Rows.Count == 0)
                {
                    ComandTrans(con, cmd, sql_message, sql_push);
                }
                else
                {
                    // Sorting the view by CreateTime descending and copying it to a table makes
                    // Rows[0] the newest row; of two rows, the later one is used.
                    dt.DefaultView.Sort = "CreateTime desc";//一个版本号对应一条升级推送
                    DataRow dr = dt.DefaultView.ToTable().Rows[0];
                    // The state is compared as text. 4 changes nothing; 1 and 2 post the prompt
                    // again; 3 confirms the upgrade and marks the row 5. An empty state (NULL
                    // reads as "") posts again, and any other value, such as 5, does nothing.
                    switch (dr["state"].ToString())
                    {
                        case "4":  //超过时间的消息回复状态 
                            break;
                        case "1":  //发送失败的消息回复状态
                        case "2":  //环境监测计数超时时间
                            ComandTrans(con, cmd, sql_message, sql_push);
                            break;
                        case "3":  //CRM确认升级推送后回复状态            
                            // The row is moved to state 5 before installing. A later run that
                            // finds this row falls into the default branch and does not install a
                            // second time.
                            isSuccess = true;
                            cmd.CommandText = "UPDATE CRM_InstallMessagePush SET STATE=5 WHERE ID=@id";
                            cmd.Parameters.AddWithValue("@id", dr["id"]);
                            cmd.ExecuteNonQuery();
                            break;
                        default:    //原始
                            if (dr["state"].ToString() == "")
                            { ComandTrans(con, cmd, sql_message, sql_push); }
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (con != null)
                {
                    con.Close();
                }
            }

        }


        /// <summary>
        /// 执行升级推送数据更新事务
        /// </summary>
        /// <param name="con"></param>
        /// <param name="com"></param>
        /// <param name="sql_message"></param>
        /// <param name="sql_push"></param>
        private static void ComandTrans( SqlConnection con, SqlCommand com, string sql_message, string sql_push)
        {

            // Both inserts run in one transaction on the caller's connection and command. The
            // parameters already on com (@ver) are shared, and the transaction stays attached to
            // com afterwards.
            SqlTransaction sqlT = null;
            try
            {
                sqlT = con.BeginTransaction();
                com.Transaction = sqlT;
                com.CommandText = sql_message;
                int result_0 = com.ExecuteNonQuery();
                com.CommandText = sql_push;
                int result_1 = com.ExecuteNonQuery();
                // Each insert must affect at least one row.
                if (result_0 < 1 || result_1 < 1)
                {
                    sqlT.Rollback();
                }
                sqlT.Commit();
            }
            catch
            {
                // Exceptions are caught and not rethrown, so PushMessageClient carries on as if
                // the prompt had been posted. isSuccess is not touched either way.
                if (sqlT != null)
                {
                    sqlT.Rollback();
                }
            }

        }

        /// <summary>
        /// 升级推送文件查询
        /// </summary>
        /// <param name="com"></param>
        /// <param name="sql"></param>
        /// <returns></returns>
        private static DataTable QuerySqlCommand(SqlCommand com, string sql)
        {
            // The adapter runs com with its current connection and parameters and returns the
            // first result table. A query with no matches gives a table with zero rows, not null.
            DataSet ds = new DataSet();
            com.CommandText = sql;
            SqlDataAdapter adapter = new SqlDataAdapter(com);
            adapter.Fill(ds);
            DataTable table = ds.Tables[0];
            return table;
        }



        /// <summary>
        /// 1、若弹出升级消息确认弹窗，点击否进行操作
        /// 2、已点击按钮和超时未回复显示信息推送消息到CRM中维护工具提醒菜单，推送内容改变
        /// ，执行CRM视频信息提醒
        /// </summary>
        /// <returns></returns>
        private bool PushPostBackClient()
        {

            // Only reports the flag, so it must be called after PushMessageClient on the same
            // instance or it returns false.
            return isSuccess;
        }



        /// <summary>
        /// 停止服务
        /// </summary>
        private void stopServer()
        {
            // unZip calls this before its try block, so a failure here is not followed by
            // OpenServer.
            CRMServiceUtility.StopCrmServices();
            CRMToolUtility.StopAllCrmTool();
        }

        /// <summary>
        /// 开启服务
        /// </summary>
        private void OpenServer()
        {
            CRMServiceUtility.StartCrmServices();
            // Called both after a successful install and from unZip's catch, so services come back
            // either way.
            CRMToolUtility.StartTray(Path.Combine(InstallInfo.Target.InstallPath, "UtilityTools", "acecrmtray.exe"));
        }
        /// <summary>
        /// 执行升级操作
        /// </summary>
        private void unZip()
        {
            stopServer();
            try
            {
                // Constructing ZipFile reads the archive's central directory. A damaged package
                // therefore throws here, before the log is written and bin is deleted.
                ZipFile zipFile = new ZipFile(InstallInfo.PackZipFile);
                zipFile.Close();

                #region 写入更新日志
                // StreamWriter on a path overwrites the file, so it holds only the start time of
                // the latest install, in yyyy-MM-dd HH:mm form.
                using (TextWriter tw = new StreamWriter(Path.Combine(InstallInfo.Target.InstallPath, @"WebRoot\bin\installlog.txt")))
                {
                    tw.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm"));
                    tw.Close();
                }

                #endregion
                #region 解压
                using (ZipInputStream zip = new ZipInputStream(File.Open(InstallInfo.PackZipFile, FileMode.Open)))
                {
                    // Both paths are lower-cased because WriteDir compares them with lower-cased
                    // entry paths. Entries matching them are never extracted, so the existing
                    // backup file and setup.config are not overwritten.
                    string dbbackfile = Path.Combine(InstallInfo.Target.InstallPath, "DataBase", "zalvolio.bak").ToLower();
                    string setupfile = Path.Combine(InstallInfo.Target.InstallPath, "webroot", "setup.config").ToLower();
                    //必须先把原来的全部删除 2012.3.23
                    string binDir = Path.Combine(InstallInfo.Target.InstallPath, "webroot", "bin");
                    // bin is removed with its contents before extraction, so DLLs missing from the
                    // new package do not remain. Only the directory's own ReadOnly flag is
                    // cleared, not those of the files inside.
                    if (Directory.Exists(binDir))
                    {
                        DirectoryInfo directoryInfo = new DirectoryInfo(binDir);
                        if ((directoryInfo.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                        {
                            directoryInfo.Attributes = directoryInfo.Attributes ^ FileAttributes.ReadOnly;
                        }
                        directoryInfo.Delete(true);
                    }
                    WriteDir(zip, dbbackfile, setupfile);
                    zip.Close();
                }
                #endregion
                // Any exception from these steps skips the ones after it. As a result, the update
                // script runs only after the files, the system DLLs and the database backup have
                // all succeeded.
                checkDll();
                backDB();
                updateDB(); //执行数据库升级脚本

                OpenServer();
            }
            catch (Exception ex)
            {
                CrmLogger.Write("程序包升级安装异常" + ex.Message);
                // Services are restarted after a failure, but files already extracted or deleted
                // are not restored.
                OpenServer();
                throw new Exception(ex.Message);
            }

        }

        /// <summary>
        /// 写入目录
        /// </summary>
        /// <param name="zip"></param>
        /// <param name="dbbackfile"></param>
        private void WriteDir(ZipInputStream zip, string dbbackfile, string setupfile)
        {
            ZipEntry ze;
            string f_path, f_name;
            float count = 0;  //记录写入文件的进度
            // Entries are read in sequence. After GetNextEntry the stream yields that entry's
            // data, which WriteFile copies, so each entry must be handled before the next is
            // fetched.
            while ((ze = zip.GetNextEntry()) != null)
            {
                #region 显示写入文件进度
                count++;
                #endregion
                #region 对文件进行操作
                // Entries with a blank name or a path outside the install path are skipped
                // entirely; no directory or file is created for them.
                if (!string.IsNullOrWhiteSpace(ze.Name) && IsInsideInstallPath(ze.Name))
                {
                    // With install path C:\App, entry WebRoot/setup.config gives
                    // c:\app\webroot\setup.config, which equals setupfile and is skipped below.
                    // WebRoot/bin/a.dll gives c:\app\webroot\bin\a.dll and is written.
                    f_name = Path.Combine(InstallInfo.Target.InstallPath, ze.Name).Replace('/', '\\').ToLower();

                    // For an entry at the archive root, GetDirectoryName is empty and f_path is
                    // the install path itself.
                    f_path = Path.Combine(InstallInfo.Target.InstallPath, Path.GetDirectoryName(ze.Name));
                    #region 为文件创建目录
                    if (!string.IsNullOrWhiteSpace(f_path))// 如果此文件需要创建目录，才创建它。  
                    {
                        if (!Directory.Exists(f_path))// 判断目标目录是否存在如果不存在则新建之  
                        {
                            DirectoryInfo di = Directory.CreateDirectory(f_path);
                            DirectorySecurity sec = di.GetAccessControl();
                            // The full-control rule for the current user is added only to newly
                            // created directories; existing ones keep their ACL.
                            sec.AddAccessRule(new FileSystemAccessRule(WindowsIdentity.GetCurrent().User, FileSystemRights.FullControl, AccessControlType.Allow));//没有该行代码，会报无法写文件的异常
                            di.SetAccessControl(sec);
                        }
                    }

                    #endregion

                    #region 处理文件
                    // Directory entries only get their folder created above; file entries are
                    // written unless they are one of the two excluded paths.
                    if (ze.IsFile && f_name != dbbackfile && f_name != setupfile)
                    {
                        WriteFile(zip, f_name);

                    }
                    #endregion
                }
                #endregion
            }
        }

        /// <summary>
        /// 判断压缩包条目的目标路径是否位于安装目录之内
        /// </summary>
        /// <param name="entryName"></param>
        /// <returns></returns>
        private static bool IsInsideInstallPath(string entryName)
        {
            string installPath = InstallInfo.Target.InstallPath;
            // An empty install path is treated as the current directory.
            string baseDir = Path.GetFullPath(string.IsNullOrEmpty(installPath) ? "." : installPath);
            // The trailing separator stops a sibling such as C:\App2 from passing the prefix test
            // for C:\App.
            if (!baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()))
                baseDir += Path.DirectorySeparatorChar;
            // GetFullPath resolves .. segments. With base C:\App\, entry ../x.dll becomes C:\x.dll
            // and fails the check, and a rooted entry name replaces the base in Combine and is
            // rejected the same way.
            string fullPath = Path.GetFullPath(Path.Combine(baseDir, entryName.Replace('/', '\\')));
            return fullPath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// 写入文件
        /// </summary>
        /// <param name="zip"></param>
        /// <param name="fileName"></param>
        private void WriteFile(ZipInputStream zip, string fileName)
        {
            try
            {
                #region 复制文件流，进行文件写入

                // Existing files are deleted first because FileMode.OpenOrCreate does not
                // truncate. Writing a shorter file over a longer one would otherwise leave old
                // bytes at the end.
                if (File.Exists(fileName))
                {
                    // ReadOnly is cleared on the parent directory and the file, because
                    // File.Delete fails on a read-only file.
                    DirectoryInfo di = new DirectoryInfo(Path.GetDirectoryName(fileName));
                    if ((di.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                    {
                        di.Attributes = di.Attributes ^ FileAttributes.ReadOnly;
                    }
                    FileAttributes fa = File.GetAttributes(fileName);
                    if ((fa & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                        File.SetAttributes(fileName, fa ^ FileAttributes.ReadOnly);
                    File.Delete(fileName);            //先删除，再创建，有时候可以避免access denied异常。
                }

                using (FileStream streamWriter = new FileStream(fileName, FileMode.OpenOrCreate))
                {
                    // CopyTo reads only the current entry, up to its end, not the rest of the
                    // archive.
                    zip.CopyTo(streamWriter);
                    streamWriter.Close();
                }

                #endregion

            }
            catch (Exception ex)
            {
                // Any failure, such as a locked file, aborts the whole extraction, and the message
                // adds a hint to restart the web server and retry.
                throw new Exception(string.Format("{0}{1}{2}", ex.Message, "\r\n", "请重新启动Web服务器后点击重试按钮。"));
            }
        }

        private void checkDll()
        {
            // Runs only when the package delivered a dogcheck folder. Each DLL there is copied
            // over the same-named file in the Windows system folders.
            string dllcheckpath = Path.Combine(InstallInfo.Target.InstallPath, "dogcheck");
            if (!Directory.Exists(dllcheckpath))
                return;
            string sysdir = Environment.GetFolderPath(Environment.SpecialFolder.Windows);

            DirectoryInfo dllcheck = new DirectoryInfo(dllcheckpath);
            bool isRestartIIS = false;
            // One DLL reported in use by ProcessUtility.FileInUse is enough to take the restart
            // path, and the loop stops at the first one.
            foreach (FileInfo f in dllcheck.GetFiles("*.dll"))
            {
                if (ProcessUtility.FileInUse(Path.Combine(sysdir, "System32", f.Name)))
                {
                    isRestartIIS = true;
                    break;
                }
            }
            UWSServiceUtility uwsservice = null;
            if (isRestartIIS)
            {
                // iisreset is run only if it exists in System32. The UWSServiceUtility service is
                // also stopped when it can be.
                if (File.Exists(Path.Combine(sysdir, "System32", "iisreset.exe")))
                {
                    ProcessUtility.WaitRun("iisreset.exe", "");
                }
                uwsservice = new UWSServiceUtility();
                // isRestartIIS now means the service was stopped here, so finally restarts it only
                // in that case.
                isRestartIIS = uwsservice.CanStopService;
                if (isRestartIIS)
                {
                    uwsservice.StopService();
                }
            }
            try
            {
            foreach (FileInfo f in dllcheck.GetFiles("*.dll"))
            {
                f.CopyTo(Path.Combine(sysdir, "System32", f.Name), true);
                // On 64-bit Windows the same DLL also goes to SysWOW64; existing copies are
                // overwritten in both folders.
                if (System.Environment.Is64BitOperatingSystem)
                {
                    f.CopyTo(Path.Combine(sysdir, "SysWOW64", f.Name), true);
                }
            }
            }
            finally
            {
            // Runs even when a copy fails, so the service is not left stopped; the copy exception
            // still reaches unZip.
            if (isRestartIIS && uwsservice != null)
            {
                uwsservice.StartService();
            }
            }
        }

        /// <summary>
        /// 更新数据库
        /// </summary>
        private void updateDB()
        {
            // If the script is absent, the database is left unchanged and no error is raised.
            string updatedbscriptfile = Path.Combine(InstallInfo.Target.InstallPath, "DataBase", "UpdateSQL.sql");
            if (File.Exists(updatedbscriptfile))
            {
                try
                {
                    // The -S, -U, -P, -d and -i switches pass the server, user, password, database
                    // and script file. The script path is quoted so that a path with spaces stays
                    // one argument.
                    string errormsg = ProcessUtility.RunNewCmd(string.Format(@"-S {0} -U {1} -P {2} -d {3} -i ""{4}""", InstallInfo.DbConnection.Server, InstallInfo.DbConnection.UserName, InstallInfo.DbConnection.pwd, InstallInfo.DbConnection.DatabaseName, updatedbscriptfile));

                    // Success is judged only from the returned text. Output containing 错误, or
                    // error in any letter case, counts as failure; empty output passes.
                    if (!string.IsNullOrWhiteSpace(errormsg))
                    {
                        //输出中包含错误信息则抛出异常
                        if (errormsg.Contains("错误") || errormsg.ToLower().Contains("error"))
                        {
                            throw new Exception(string.Format("升级数据库{0}发生错误", InstallInfo.DbConnection.DatabaseName));
                        }
                    }
                }
                catch
                {
                    // Any failure, including one thrown by RunNewCmd itself, is replaced by a
                    // message naming the script for a manual run; the original message is not
                    // logged.
                    CrmLogger.Write(string.Format("升级数据库失败，但您可以执行“{0}”进行手动升级。", updatedbscriptfile));
                    throw new Exception(string.Format("升级数据库失败，但您可以执行“{0}”进行手动升级。", updatedbscriptfile));
                }
            }
        }

        /// <summary>
        /// 备份数据库
        /// </summary>
        private void backDB()
        {
            SMOHelper sh = new SMOHelper(InstallInfo.DbConnection.Server,
                                  InstallInfo.DbConnection.UserName,
                                  InstallInfo.DbConnection.pwd,
                                  false);
            try
            {
                sh.Connect();
                //备份数据库
                InstallInfo.backUpPath = System.Reflection.Assembly.GetExecutingAssembly().Location.Substring(0, System.Reflection.Assembly.GetExecutingAssembly().Location.LastIndexOf(@"\")) + @"\download";
                InstallInfo.backUpName = @"db_" + InstallInfo.DbConnection.DatabaseName + ".bak";
                sh.BackupDatabase(InstallInfo.DbConnection.DatabaseName, InstallInfo.backUpPath + @"\" + InstallInfo.backUpName);
            }
            catch (Exception ex)
            {
                // A failed backup stops unZip before updateDB, so the update script never runs
                // without a fresh backup.
                CrmLogger.Write("备份数据库发生错误：" + ex.Message);
                throw new Exception("备份数据库发生错误：" + ex.Message);
            }
        }

    }
}
