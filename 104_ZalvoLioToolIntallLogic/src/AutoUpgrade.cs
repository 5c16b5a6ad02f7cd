/*
 * Runs an unattended upgrade of one installed site in two phases, driven by a state row in
 * CRM_InstallMessagePush keyed by the current DBVersion and PackVersion. The constructor reads the
 * auto-upgrade switch, the notifier and the current versions from CRM_SystemParameter.
 * CheckAutoUpgrade looks up a newer package in the downloaded app XML, records state 0 and
 * schedules a reminder. StartAutoUpgrade acts only on state 0, running the chain Upgrade,
 * DownLastCrmPackage, CrmPackageDownCompleted and StartInstall, which backs up the database,
 * unpacks the zip over the install folder and runs UpdateSQL.sql. Targets and paths pass between
 * steps through the static InstallInfo, and the outcome is written back as state 5 or 6.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Common;
using System.Data;
using ZalvoLio.Frame.Log;
using System.Security.AccessControl;
using System.Reflection;
using System.ServiceProcess;
using System.Xml;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using ZalvoLio.Frame.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Microsoft.Practices.EnterpriseLibrary.Data.Sql;
using ZalvoLio.Frame.SqlHandle;
using ZalvoLio.Frame.Config;
using ZalvoLio.IISComponent;
using ServiceConst;


namespace ZalvoLio.Tool.IntallLogic
{
    /// <summary>
    /// Each instance is bound to one connection string and one install folder. The constructor
    /// fills the fields once and later steps only read them, so Ver and PackVer keep their
    /// pre-upgrade values even after a successful install.
    /// </summary>
    public class AutoUpgrade
    {
        #region

        /// <summary>
        /// ADO.NET connection string. It opens db, and FillInstallInfo also splits it into server,
        /// database, user and password for the backup and the SQL script run.
        /// </summary>
        private string m_dbconstr;
        private string m_installdir;
        private string ProductType;
        private string AutoUpGradeNotifier;
        /// <summary>
        /// Value of DBVersion; together with PackVer it is the key of the CRM_InstallMessagePush
        /// row that tracks this upgrade.
        /// </summary>
        private decimal Ver;
        /// <summary>
        /// Numeric part of PackVersion, e.g. 2 for "SP2", or 0 when it cannot be parsed.
        /// </summary>
        private decimal PackVer;
        /// <summary>
        /// True only when the AutoUpGrade parameter is exactly "1"; when it is false, both public
        /// entry points only write a log line.
        /// </summary>
        private bool _autoUpGrade;
        /// <summary>
        /// When true, the install also stops and restarts the CRM services and tools, copies the
        /// dogcheck DLLs and may install the dog driver.
        /// </summary>
        private bool m_upgradeTool;

        private Database db;
        /// <summary>
        /// Lower-case folder of the running assembly without a trailing backslash; WriteDir skips
        /// zip entries that land in it.
        /// </summary>
        string curdir;

        #endregion
        public AutoUpgrade(string dbconstr ,string installdir,bool upgradeTool)
        {
            // GetLastCrmVer considers XML entries only while this static flag is true.
            InstallInfo.isUpgrade = true;
            this.m_dbconstr = dbconstr;
            this.m_installdir = installdir;
            this.m_upgradeTool = upgradeTool;
            // Keeps everything before the last backslash of the assembly path, e.g.
            // C:\Tools\Setup.dll gives c:\tools.
            curdir = Assembly.GetExecutingAssembly().Location.Substring(0, Assembly.GetExecutingAssembly().Location.LastIndexOf("\\")).ToLower();
            if (curdir.EndsWith("\\")) { curdir = curdir.TrimEnd('\\'); }
            db = new SqlDatabase(m_dbconstr);
            // Both reads run in the constructor, so an unreachable database or a missing DBVersion
            // value makes construction throw.
            CheckEnabledAutoUpgrade();
            GetCrmVer();

        }

        void CheckEnabledAutoUpgrade()
        { 
            // The batch fills both output parameters. A missing parameter row leaves the value
            // DBNull, which ToString turns into an empty string, so the switch then reads as off.
            using (DbCommand dc = db.GetSqlStringCommand(@"SELECT @AutoUpGrade=Value FROM dbo.CRM_SystemParameter WHERE Parameter='AutoUpGrade';
                                SELECT @AutoUpGradeNotifier=Value FROM dbo.CRM_SystemParameter WHERE Parameter='AutoUpGradeNotifier';"))
            {
                db.AddOutParameter(dc, "@AutoUpGrade", DbType.String,100);
                db.AddOutParameter(dc, "@AutoUpGradeNotifier", DbType.String,100); 
                db.ExecuteNonQuery(dc);
                AutoUpGradeNotifier = db.GetParameterValue(dc, "@AutoUpGradeNotifier").ToString();
                _autoUpGrade = db.GetParameterValue(dc, "@AutoUpGrade").ToString()=="1";
            }
        }

        void GetCrmVer()
        {
            using (DbCommand dc = db.GetSqlStringCommand(@"SELECT @pt=Value FROM dbo.CRM_SystemParameter WHERE Parameter='SoftwareStyle';
                                SELECT @ver=Value FROM dbo.CRM_SystemParameter WHERE Parameter='DBVersion';
                                SELECT @packver=Value FROM dbo.CRM_SystemParameter WHERE Parameter='PackVersion';"))
            {
                db.AddOutParameter(dc, "@pt", DbType.String, 100);
                db.AddOutParameter(dc, "@ver", DbType.String, 100);
                db.AddOutParameter(dc, "@packver", DbType.String, 100);
                db.ExecuteNonQuery(dc);
                ProductType = db.GetParameterValue(dc, "@pt").ToString();
                // Convert.ToDecimal throws on an empty or non-numeric DBVersion; PackVersion below
                // falls back to 0 instead.
                Ver = Convert.ToDecimal(db.GetParameterValue(dc, "@ver").ToString());
                // Lower-cases the value and removes "sp", so "SP2" becomes 2; anything that still
                // fails to parse becomes 0.
                if (!decimal.TryParse(db.GetParameterValue(dc, "@packver").ToString().ToLower().Replace("sp", ""), out PackVer))
                {
                    PackVer = 0M;
                }
            }
        }

        /// <summary>
        /// Returns -1 when no row exists for the current Ver and PackVer, otherwise the stored
        /// state. CheckAutoUpgrade proceeds only on -1 and StartAutoUpgrade only on 0.
        /// </summary>
        int GetAutoUpgradeFlag()
        {
            using (DbCommand dc = db.GetSqlStringCommand( @"if not exists(select 1 from CRM_InstallMessagePush where Vesion_No=@Ver and PackVer=@PackVer)
                    set @state=-1
                else
                    select @state=state from CRM_InstallMessagePush where Vesion_No=@Ver and PackVer=@PackVer
            "
                ))
            {
                db.AddInParameter(dc, "@Ver", DbType.Decimal, Ver);
                db.AddInParameter(dc, "@PackVer", DbType.Decimal, PackVer);
                db.AddOutParameter(dc, "@state", DbType.Int32, 0);
                db.ExecuteNonQuery(dc);
                return Convert.ToInt32(db.GetParameterValue(dc, "@state"));
            }
        }

        /// <summary>
        /// Upserts the row for the current Ver and PackVer. An insert also stores the subject, the
        /// newVer text and the time; an update changes only State.
        /// </summary>
        void SetAutoUpgradeFlag(int state, string newVer=null)
        {
            using (DbCommand dc = db.GetSqlStringCommand(@"if not exists(select 1 from CRM_InstallMessagePush where Vesion_No=@Ver and PackVer=@PackVer)
                    INSERT INTO CRM_InstallMessagePush(Vesion_No,Subject,Content,CreateTime,PackVer,State) values(@Ver,'版本自动更新',@content,getdate(),@PackVer,@state);
                else
                    update CRM_InstallMessagePush set state=@state where Vesion_No=@Ver and PackVer=@PackVer
            "
                ))
            {
                db.AddInParameter(dc, "@Ver", DbType.AnsiString, Ver);
                db.AddInParameter(dc, "@PackVer", DbType.AnsiString, PackVer);
                db.AddInParameter(dc, "@content", DbType.AnsiString, newVer);
                db.AddInParameter(dc, "@state", DbType.Int32, state);
                db.ExecuteNonQuery(dc);
            }
        }

        //// 创建系统通知提醒数据
        private void SendRemindMessage(string msg, string remindEmployee,DateTime dt)
        {
            // Creates a notice through spCRM_ObjectNoticeAdd and gets its id back in
            // @returnRemindTypeID. It then builds a message text with a link carrying that id and
            // passes it to spCRM_NewCoMessage, using @dt for the reminder times.
            string sql = @"DECLARE @returnRemindTypeID VARCHAR(30),@msgContent VARCHAR(500)
                                    SET @returnRemindTypeID = ''

                                    EXEC dbo.spCRM_ObjectNoticeAdd NULL,NULL,N'产品自动升级',@msg,'0000000000', --默认管理员创建
                                        '<Root><Receiver TypeID=""{0}""/></Root>', --  你设置的提醒人TypeID
                                        0,NULL,@returnRemindTypeID OUTPUT

                                    SET @msgContent = @msg+'『[RESLINK:查看详情|'+@returnRemindTypeID+'|27]』'
                                    EXEC dbo.spCRM_NewCoMessage @returnRemindTypeID,'Remind',0,
                                        @dt, @dt, 1,1,1,1,'星期一', '0000000000', -- 创建人TypeID
                                        @remindEmployee, --你设置的提醒人TypeID
                                        '', 'No',0,@msgContent,
                                        0,2,@dt, -- 当天晚上10点(重要)
                                        NULL, NULL,NULL,0,NULL,@msg";

            using (DbCommand dc = db.GetSqlStringCommand(sql))
            {
                // remindEmployee receives the AutoUpGradeNotifier value read in the constructor.
                db.AddInParameter(dc, "@remindEmployee", DbType.String, remindEmployee);
                db.AddInParameter(dc, "@dt", DbType.DateTime, dt);
                db.AddInParameter(dc, "@msg", DbType.String, msg);
                db.ExecuteNonQuery(dc);
            }

        }


        #region
        /// <summary>
        /// 检测是否有新版本
        /// </summary>
        public void CheckAutoUpgrade()
        {
            // Same switch check as StartAutoUpgrade.
            if (!_autoUpGrade)
            {
                CrmLogger.Write(string.Format("安装目录{0}不允许自动更新", m_installdir));
                //不进行自动更新了，直接返回
                return;
            }
            try
            {
                // Only a version with no tracking row yet is checked. Once a row exists, whatever
                // its state, this method does nothing more for that version.
                int flag = GetAutoUpgradeFlag();
                if(flag== -1)
                {
                    FillInstallInfo();
                    // Sets InstallInfo.App to the newest applicable package, or to null when there
                    // is none.
                    GetLastCrmVer(InstallInfo.Target);
                    if (InstallInfo.App == null)
                    {
                        CrmLogger.Write(string.Format("安装目录{0}当前版本{1}SP{2}是最新版本，无需升级！", m_installdir, InstallInfo.Target.Ver, InstallInfo.Target.PackVer));
                        return ;
                    }
                    else
                    {
                        // Label example: App.Ver 5.2 with PackVer 0 gives "5.2", and with PackVer
                        // 1 gives "5.2SP1". State 0 is the value StartAutoUpgrade waits for.
                        SetAutoUpgradeFlag(0, "有新的版本" + (InstallInfo.App.PackVer == 0 ? InstallInfo.App.Ver.ToString() : string.Format("{0}SP{1}", InstallInfo.App.Ver, InstallInfo.App.PackVer)));
                        // The reminder is dated 22:00 on the current day.
                        SendRemindMessage(string.Format("有新版本{0}将自动升级", InstallInfo.App.PackVer == 0 ? InstallInfo.App.Ver.ToString() : string.Format("{0}SP{1}", InstallInfo.App.Ver, InstallInfo.App.PackVer)), AutoUpGradeNotifier,new DateTime(DateTime.Now.Year,DateTime.Now.Month,DateTime.Now.Day,22,0,0));
                    }
                }
            }
            catch (Exception ex)
            { 
                // Errors are only logged. A failure before the row is written leaves no row, so a
                // later call retries the check.
                CrmLogger.Write(string.Format("安装目录{0}检查自动更新发生错误：{1}",m_installdir, ex.Message));
            }
        }

        /// <summary>
        /// Installs the upgrade found by CheckAutoUpgrade. It repeats the version lookup instead of
        /// reading the stored text, so it installs whatever package is newest at the moment of the
        /// call.
        /// </summary>
        public void StartAutoUpgrade()
        {
            if (!_autoUpGrade)
            {
                CrmLogger.Write(string.Format("安装目录{0}不允许自动更新", m_installdir));
                //不进行自动更新了，直接返回
                return;
            }
            try
            {
                int flag = GetAutoUpgradeFlag();
                // Only state 0 proceeds; rows at 5 or 6 are never retried here.
                if (flag == 0)
                {
                    FillInstallInfo();
                    GetLastCrmVer(InstallInfo.Target);
                    if (InstallInfo.App == null)
                    {
                        CrmLogger.Write(string.Format("安装目录{0}当前版本{1}SP{2}是最新版本，无需升级！", m_installdir, InstallInfo.Target.Ver, InstallInfo.Target.PackVer));
                        return;
                    }
                    else
                    {
                        // Upgrade runs the whole chain synchronously through StartInstall; state 5
                        // is written only when it returns without throwing.
                        Upgrade();
                        SetAutoUpgradeFlag(5,null);
                        // The reminder time is ten minutes from now.
                        SendRemindMessage(string.Format("升级到新版本{0}成功", InstallInfo.App.PackVer == 0 ? InstallInfo.App.Ver.ToString() : string.Format("{0}SP{1}", InstallInfo.App.Ver, InstallInfo.App.PackVer)), AutoUpGradeNotifier, DateTime.Now.AddMinutes(10));
                        
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception in the try marks the row 6, and neither entry point acts on that
                // state again. This includes exceptions from the flag read or the version lookup,
                // and it inserts the row if none exists.
                SetAutoUpgradeFlag(6, null);
                // App is null when no package was chosen, and then no failure reminder is sent.
                if (InstallInfo.App != null)
                SendRemindMessage(string.Format("升级到新版本{0}失败", InstallInfo.App.PackVer == 0 ? InstallInfo.App.Ver.ToString() : string.Format("{0}SP{1}", InstallInfo.App.Ver, InstallInfo.App.PackVer)), AutoUpGradeNotifier, DateTime.Now.AddMinutes(10));
                CrmLogger.Write(string.Format("安装目录{0}自动更新发生错误：{1}", m_installdir, ex.Message));
            }
        }
        #endregion

        #region

        /// <summary>
        /// Stops the CRM Windows services, then kills the CRM tool processes, before the package
        /// files are written.
        /// </summary>
        private void stopServer()
        {
            CRMServiceUtility.StopCrmServices();
            CRMToolUtility.StopAllCrmTool();
        }

        private void OpenServer()
        {
            CRMServiceUtility.StartCrmServices();
            // Restarts only the tray program, from the newly installed UtilityTools folder; the
            // other tools killed earlier are not started again.
            CRMToolUtility.StartTray(Path.Combine(InstallInfo.Target.InstallPath, "UtilityTools", "acecrmtray.exe"));

        }

        /// <summary>
        /// Steps in order: stop services (tool mode), back up the database, check the archive,
        /// delete webroot\bin, unpack, copy the dog DLLs (tool mode) and run the update script. The
        /// finally restarts the services in tool mode even after a failure.
        /// </summary>
        private void StartInstall()
        {
            if (m_upgradeTool)
            {
                CrmLogger.Write(string.Format("安装目录{0}停止服务", m_installdir));
                stopServer();
            }
            try
            {
            //备份数据库
            CrmLogger.Write(string.Format("安装目录{0}备份数据库", m_installdir));
            // The backup runs first, so the database is saved before any file or schema change; a
            // backup failure aborts the install.
            backDB();
            //拷贝新文件
            CrmLogger.Write(string.Format("安装目录{0}拷贝文件", m_installdir));
            // Opening the archive as a ZipFile reads its central directory, so a damaged or
            // non-zip download throws here, before anything is deleted.
            ZipFile zipfile = new ZipFile(InstallInfo.PackZipFile);
            zipfile.Close();

            // Both paths are lower-cased to match the lower-cased names WriteDir compares them
            // with; the installed copies of these two files are kept.
            string dbbackfile = Path.Combine(InstallInfo.Target.InstallPath, "DataBase", "zalvolio.bak").ToLower();
            string setupfile = Path.Combine(InstallInfo.Target.InstallPath, "webroot", "setup.config").ToLower();
            string webdir = Path.Combine(InstallInfo.Target.InstallPath, "webroot","bin");
            if (Directory.Exists(webdir))
            {
                using (TextWriter w = new StreamWriter(Path.Combine(InstallInfo.Target.InstallPath, "WebRoot", "bin", "installlog.txt")))
                {
                    w.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm"));
                    w.Close();
                }
            }

            using (ZipInputStream zip = new ZipInputStream(File.Open(InstallInfo.PackZipFile, FileMode.Open)))
            {
                if (Directory.Exists(webdir))
                {
                    DirectoryInfo info = new DirectoryInfo(webdir);
                    // The XOR runs only when the read-only bit is set, so it clears that bit. This
                    // lets the recursive delete succeed, and bin then holds only what the archive
                    // provides.
                    if ((info.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                    {
                        info.Attributes = info.Attributes ^ FileAttributes.ReadOnly;
                    }
                    info.Delete(true);
                }
                WriteDir(zip, dbbackfile, setupfile);
                zip.Close();
            }

            if (m_upgradeTool)
            {
                CrmLogger.Write(string.Format("安装目录{0}拷贝狗检查文件", m_installdir));
                checkDll();
            }

            //数据库    
            CrmLogger.Write(string.Format("安装目录{0}升级数据库", m_installdir));
            // This step runs last, after the new files, including UpdateSQL.sql, are in place.
            updateDB();
            }
            finally
            {
            if (m_upgradeTool)
            { 
                CrmLogger.Write(string.Format("安装目录{0}启动服务", m_installdir));
                OpenServer();
            }
            }
            
        }

        /// <summary>
        /// Extracts the stream's file entries into the install folder in archive order. It creates
        /// any missing folders and grants the current Windows user full control on each folder it
        /// creates.
        /// </summary>
        private void WriteDir(ZipInputStream zip, string dbbackfile, string setupfile)
        {
            try
            {
                ZipEntry entry;
                string path;
                string filename;
                float n = 0;
                while ((entry = zip.GetNextEntry()) != null)
                {
                    n++;
                    if (!string.IsNullOrWhiteSpace(entry.Name))
                    {
                        // Entries that resolve outside the install folder, e.g. "..\x.dll", are
                        // skipped.
                        if (!IsInsideFolder(InstallInfo.Target.InstallPath, entry.Name))
                        {
                            continue;
                        }
                        // Forward slashes become backslashes and the name is lower-cased, so it
                        // compares equal to curdir, dbbackfile and setupfile.
                        filename = Path.Combine(InstallInfo.Target.InstallPath, entry.Name).Replace('/', '\\').ToLower();
                        path = Path.Combine(InstallInfo.Target.InstallPath, Path.GetDirectoryName(entry.Name));
                        // Only folders created here get the extra access rule; existing folders
                        // are left as they are.
                        if (!string.IsNullOrWhiteSpace(path) && !Directory.Exists(path))
                        {
                            //目录不存在，建立目录
                            DirectoryInfo info = Directory.CreateDirectory(path);
                            //给目录添加访问权限
                            System.Security.AccessControl.DirectorySecurity ds = info.GetAccessControl();
                            ds.AddAccessRule(new FileSystemAccessRule(System.Security.Principal.WindowsIdentity.GetCurrent().User, FileSystemRights.FullControl, AccessControlType.Allow));
                            info.SetAccessControl(ds);
                        }

                        // Skipped: entries in the running assembly's own folder, directory
                        // entries, and the database backup and setup.config, whose installed
                        // copies are kept.
                        if (string.Equals(Path.GetDirectoryName(filename), curdir, StringComparison.CurrentCultureIgnoreCase) || !entry.IsFile || filename == dbbackfile || filename == setupfile)
                        {
                            continue;
                        }
                        else
                        {
                            // WriteFile must read the current entry's data before the next
                            // GetNextEntry call moves the stream on.
                            WriteFile(zip, filename);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure is rethrown with the install folder in the message; only the inner
                // exception's message is carried over.
                throw new Exception(string.Format("安装目录{0}拷贝文件失败:{1}。",m_installdir, ex.Message));
            }
        }

        /// <summary>
        /// Resolves both paths with Path.GetFullPath, so ".." segments are applied before the
        /// prefix test; an empty baseDir means the current directory.
        /// </summary>
        private static bool IsInsideFolder(string baseDir, string entryName)
        {
            // The trailing separator stops a sibling folder such as C:\crm2 from matching a base
            // of C:\crm.
            string root = Path.GetFullPath(string.IsNullOrEmpty(baseDir) ? "." : baseDir).TrimEnd('\\', '/') + Path.DirectorySeparatorChar;
            string full = Path.GetFullPath(Path.Combine(string.IsNullOrEmpty(baseDir) ? "." : baseDir, entryName.Replace('/', '\\')));
            return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Replaces fileName with the data of the entry the stream is positioned on.
        /// </summary>
        private void WriteFile(ZipInputStream zip, string fileName)
        {
            if (System.IO.File.Exists(fileName))
            {
                // Clears read-only on the parent folder and on the file, then deletes the file.
                // OpenOrCreate below therefore always starts a new empty file, and no bytes of a
                // longer old file remain.
                DirectoryInfo dirInfo = new DirectoryInfo(Path.GetDirectoryName(fileName));
                if ((dirInfo.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                {
                    dirInfo.Attributes = dirInfo.Attributes ^ FileAttributes.ReadOnly;
                }
                FileAttributes attr = System.IO.File.GetAttributes(fileName);
                if ((attr & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                {
                    System.IO.File.SetAttributes(fileName, attr ^ FileAttributes.ReadOnly);
                }
                System.IO.File.Delete(fileName);
            }
            using (FileStream stream = new FileStream(fileName, FileMode.OpenOrCreate))
            {
                zip.CopyTo(stream);
                stream.Close();
            }
        }

        /// <summary>
        /// Copies every DLL in the install's dogcheck folder into Windows\System32, and on a 64-bit
        /// OS also into SysWOW64; nothing happens if that folder is absent.
        /// </summary>
        private void checkDll()
        {
            string src = Path.Combine(InstallInfo.Target.InstallPath, "dogcheck");
            string dst;
            if (Directory.Exists(src))
            {
                dst = System.Environment.GetFolderPath(Environment.SpecialFolder.Windows);
                DirectoryInfo info = new DirectoryInfo(src);
                bool needResetIIS = false;
                //先看dll是否正在使用 

                foreach (FileInfo file in info.GetFiles("*.dll"))
                {
                    // Only the System32 copy is tested, and the first DLL found in use is enough
                    // to trigger the IIS handling.
                    if (ProcessUtility.FileInUse(Path.Combine(dst, "System32", file.Name)))
                    {
                        needResetIIS = true;
                        break;
                    }
                }
                UWSServiceUtility iis = null;
                if (needResetIIS)
                {

                    if (File.Exists(Path.Combine(dst, "System32", "iisreset.exe")))
                    {
                        // iisreset runs only if it is present in System32. The UWS service is then
                        // stopped as well when it reports CanStopService.
                        ProcessUtility.WaitRun("iisreset.exe", "");
                    }

                    iis = new UWSServiceUtility();

                    // From here on, needResetIIS means this method stopped the service, which is
                    // what the finally checks before restarting it.
                    needResetIIS = iis.CanStopService;
                    if (needResetIIS)
                    {
                        iis.StopService();
                    }
                }
                //拷贝dll
                try
                {
                foreach (FileInfo file in info.GetFiles("*.dll"))
                {
                    // Existing files are overwritten.
                    file.CopyTo(Path.Combine(dst, "System32", file.Name), true);
                    if (Environment.Is64BitOperatingSystem)
                    {
                        file.CopyTo(Path.Combine(dst, "SysWOW64", file.Name), true);
                    }
                }
                }
                finally
                {
                //启动IIS
                if (needResetIIS && iis != null)
                {
                    iis.StartService();
                }
                }
            }
        }

        /// <summary>
        /// Runs DataBase\UpdateSQL.sql through ProcessUtility.RunNewCmd with server, user,
        /// password, database and input-file switches. If the script is absent, nothing is run and
        /// no error is raised.
        /// </summary>
        private void updateDB()
        {
            string file = Path.Combine(InstallInfo.Target.InstallPath, "DataBase", "UpdateSQL.sql");    

            if (System.IO.File.Exists(file))
            {
                try
                {
                    string result=ProcessUtility.RunNewCmd(string.Format(@"-S {0} -U {1} -P {2} -d {3} -i ""{4}""",InstallInfo.DbConnection.Server,InstallInfo.DbConnection.UserName,InstallInfo.DbConnection.pwd,InstallInfo.DbConnection.DatabaseName, file));
                    if (!string.IsNullOrWhiteSpace(result))
                    {
                        // The run counts as failed when the output contains "错误" or, ignoring
                        // case, "error"; empty output counts as success.
                        if (result.Contains("错误") || result.ToLower().Contains("error"))
                        {
                            throw new Exception(string.Format("安装目录{1}升级数据库{0}发生错误", InstallInfo.DbConnection.DatabaseName,m_installdir));
                        }
                    }
                    CrmLogger.Write(string.Format("安装目录{0}升级数据库完成！",m_installdir));
                }
                catch
                {
                    // Every failure, including the one thrown just above, is replaced by a message
                    // naming the script so it can be run by hand.
                    throw new Exception(string.Format("安装目录{0}升级数据库失败，但您可以执行“{1}”进行手动升级。", m_installdir, file));
                }
            }
        }

        private void backDB()
        {
            // SMOHelper needs the SMO components that Upgrade installs earlier in the chain.
            SMOHelper smoHelper = new SMOHelper(InstallInfo.DbConnection.Server, InstallInfo.DbConnection.UserName, InstallInfo.DbConnection.pwd, false);
            try
            {
                smoHelper.Connect();
                // The path is stored in InstallInfo for other code to read, and the folder is
                // created on first use.
                InstallInfo.backUpPath = Path.Combine(m_installdir, "dbback");
                if (!Directory.Exists(InstallInfo.backUpPath))
                {
                    Directory.CreateDirectory(InstallInfo.backUpPath);
                }
                // The name is "db", then the database name, then the current culture's long date,
                // so two backups on the same day get the same file name.
                InstallInfo.backUpName = string.Format("db{0}{1}.bak", InstallInfo.DbConnection.DatabaseName, DateTime.Now.ToLongDateString());
                smoHelper.BackupDatabase(InstallInfo.DbConnection.DatabaseName, InstallInfo.backUpPath + "\\" + InstallInfo.backUpName);
            }
            catch (Exception ex)
            {
                CrmLogger.Write(string.Format("安装目录{0}备份数据库发生错误：{1}",m_installdir, ex.Message));
                // Logs and rethrows, so StartInstall stops before any file is touched.
                throw;
            }
        }

        private void FillInstallInfo()
        {
            // Copies the constructor's version data into InstallInfo.Target, then splits
            // m_dbconstr into InstallInfo.DbConnection.
            InstallInfo.Target = new CrmSiteInfo()
            {
                InstallPath = m_installdir,
                PackVer = PackVer,
                ProductType = ProductType,
                Ver = Ver
            };

            Dictionary<string, string> dbconstr = new Dictionary<string, string>();

            // Each ";"-separated part is split on "=" and element [1] becomes the value, so a
            // value containing "=" keeps only its text up to that "=". A part without "=" gets an
            // empty value, and a repeated key makes Dictionary.Add throw.
            foreach (string item in m_dbconstr.Split(';'))
            {
                string[] kv = item.Split('=');
                dbconstr.Add(kv[0], kv.Length>1?kv[1]:string.Empty);
            }

            // The dictionary is case-sensitive and keeps surrounding spaces, so keys must match
            // these spellings exactly or the lookup throws KeyNotFoundException.
            InstallInfo.DbConnection.Server = dbconstr["Data Source"];
            InstallInfo.DbConnection.DatabaseName = dbconstr["Initial Catalog"];
            InstallInfo.DbConnection.UserName = dbconstr["User ID"];
            InstallInfo.DbConnection.pwd = dbconstr["Password"];

        }

        /// <summary>
        /// Downloads the app list XML and picks the newest package for the site's product type that
        /// the current version may upgrade to. The result goes into InstallInfo.App, or null is
        /// left there.
        /// </summary>
        private void GetLastCrmVer(CrmSiteInfo crmver)
        {
            InstallInfo.App = null; //重置选择的产品
            DownloadResult result = PackDownloader.DownloadAppXML();
            // If the download left only the ".temp" file, it is renamed into place, e.g. app.temp
            // becomes app.xml.
            if (!File.Exists(result.LocalFile))
            {
                string ext = Path.GetExtension(result.LocalFile);
                File.Move(result.LocalFile.Replace(ext,".temp"), result.LocalFile);
            }

            XmlDocument xml = new XmlDocument();

            string xmlFile = result.LocalFile;
            xml.Load(xmlFile);
            XmlNode node;
            decimal tpackver;
            CrmAppInfo app = null;
            foreach (XmlNode productnode in xml.DocumentElement.ChildNodes)
            {
                foreach (XmlNode appnode in productnode.ChildNodes)
                {

                    // Product element names are compared with SoftwareStyle ignoring case; entries
                    // under other products are ignored.
                    if (InstallInfo.isUpgrade && crmver.ProductType.ToLower() == productnode.Name.ToLower())
                    {
                        // A missing or unparsable PackVer attribute counts as 0.
                        tpackver = appnode.Attributes["PackVer"] == null || !decimal.TryParse(appnode.Attributes["PackVer"].Value, out tpackver) ? 0 : tpackver;
                        decimal appVer = Convert.ToDecimal(appnode.Attributes["ver"].Value);
                        decimal levelupNeedVer = Convert.ToDecimal(appnode.Attributes["LevelupNeedVer"] == null ? "0" : appnode.Attributes["LevelupNeedVer"].Value);
                        // An entry is skipped when it needs a newer base version than the
                        // installed one, or when it is older. Example: with 5.0 installed, an
                        // entry 6.0 with LevelupNeedVer 5.1 is skipped, while 5.1 with
                        // LevelupNeedVer 5.0 is kept.
                        if (levelupNeedVer > crmver.Ver || appVer < crmver.Ver)
                        {
                            continue;
                        }

                        // Newer means a higher ver, or the same ver with a higher PackVer. The
                        // best so far is replaced only by a strictly newer entry, so with 5.0 SP1
                        // installed, entries 5.0 SP2 and 5.1 yield 5.1 in either order.
                        if (appVer > crmver.Ver || (appVer == crmver.Ver && tpackver > crmver.PackVer))
                        {
                            if (app == null || (appVer > app.Ver || (appVer == app.Ver && tpackver > app.PackVer)))
                            {
                                // NeedSQLVer, NeedLevelUpDog, the product's Name and AutoInstall
                                // attributes and the apppath child are read without null checks,
                                // so a chosen entry missing any of them throws.
                                app = new CrmAppInfo()
                                {
                                    Type = productnode.Name,
                                    Name = productnode.Attributes["Name"].Value,
                                    Ver = Convert.ToDecimal(appnode.Attributes["ver"].Value),
                                    NeedSQLVer = Convert.ToInt32(appnode.Attributes["NeedSQLVer"].Value),
                                    LevelupNeedVer = Convert.ToDecimal(appnode.Attributes["LevelupNeedVer"] == null ? "0" : appnode.Attributes["LevelupNeedVer"].Value),
                                    NeedLevelUpDog = Convert.ToBoolean(appnode.Attributes["NeedLevelUpDog"].Value),
                                    AutoInstallIIS = Convert.ToBoolean(productnode.Attributes["AutoInstallIIS"].Value),
                                    AutoInstallDbServer = Convert.ToBoolean(productnode.Attributes["AutoInstallDbServer"].Value),
                                    PackageUrl = appnode.SelectSingleNode("apppath").InnerText,
                                    PackVer = tpackver
                                };

                                // DriveUrl stays unset when drivepath is absent or blank.
                                node = appnode.SelectSingleNode("drivepath");
                                if (node != null && !string.IsNullOrWhiteSpace(node.InnerText))
                                {
                                    app.DriveUrl = node.InnerText;
                                }

                            }
                        }
                    }

                }
            }

            InstallInfo.App = app;

        }

        private void Upgrade()
        {
            // "64" or "86" selects the folder and file, e.g.
            // dbserver/SQL2008R2FunctionPack/x64/sqlncli_x64.msi; the MSXML package is x86 either
            // way.
            string bit = Environment.Is64BitOperatingSystem ? "64" : "86";
            string xmlurl = "dbserver/SQL2008R2FunctionPack/msxml6_x86.msi";
            string sqlncliurl=string.Format("dbserver/SQL2008R2FunctionPack/x{0}/sqlncli_x{0}.msi", bit);
            string sqlclrurl=string.Format("dbserver/SQL2008R2FunctionPack/x{0}/SQLSysClrTypes_x{0}.msi", bit);
            string smourl=string.Format("dbserver/SQL2008R2FunctionPack/x{0}/SharedManagementObjects_x{0}.msi", bit);
            // The feature pack is fetched and installed only when SMO is missing; backDB later
            // depends on it.
            if (!SQL2008R2FuncUtility.SMOInstalled())
            {
                PackDownloader.DownloadAppPack(xmlurl, null);
                PackDownloader.DownloadAppPack(sqlncliurl, null);
                PackDownloader.DownloadAppPack(sqlclrurl, null);
                PackDownloader.DownloadAppPack(smourl, null);
                // If the install fails, an exception stops the upgrade before the product package
                // is downloaded.
                bool installOK = SQL2008R2FuncUtility.InstallFuncPack();
                if (!installOK)
                {
                    CrmLogger.Write("sqlsmo无法安装，请手工安装,自动升级中断");
                    throw new Exception("sqlsmo无法安装，请手工安装,自动升级中断");
                }
            }
            DownLastCrmPackage();
        }

        private void DownLastCrmPackage()
        {
            DownloadResult result;
            // In tool mode, the dog driver step runs when isUpgrade is false or the chosen package
            // has NeedLevelUpDog.
            if (m_upgradeTool)
            {
                if (!InstallInfo.isUpgrade || InstallInfo.App.NeedLevelUpDog)
                {
                    if (!string.IsNullOrWhiteSpace(InstallInfo.App.DriveUrl))
                    {
                        if (File.Exists(InstallInfo.App.DriveUrl))
                        {
                            File.Delete(InstallInfo.App.DriveUrl);
                        }
                        result = PackDownloader.DownloadAppPack(InstallInfo.App.DriveUrl, null);
                        // A null result skips the driver install without an error.
                        if (result != null)
                        {
                            if (!File.Exists(result.LocalFile))
                            {
                                string ext = Path.GetExtension(result.LocalFile);
                                File.Move(result.LocalFile.Replace(ext, ".temp"), result.LocalFile);
                            }
                            InstallInfo.DriveFile = result.LocalFile;
                            // After the silent driver setup finishes, two COM components are
                            // registered silently with Regsvr32, each only if it is present in
                            // System32.
                            ProcessUtility.WaitRun(InstallInfo.DriveFile, "-s [-sms]");
                            string reg;
                            reg = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "System32", "UMHControl.ocx");
                            if (File.Exists(reg))
                            {
                                ProcessUtility.WaitRun("Regsvr32.exe", "/s " + reg);
                            }
                            reg = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "System32", "hasp_com_windows.dll");
                            if (File.Exists(reg))
                            {
                                ProcessUtility.WaitRun("Regsvr32.exe", "/s " + reg);
                            }
                        }
                    }
                    else
                    {
                        // A blank DriveUrl is only logged, and the package download still follows.
                        CrmLogger.Write(string.Format("安装目录{0}需要更新狗驱动，下载狗驱动文件失败！",m_installdir));
                    }
                }
            }

            // Completion calls StartInstall directly, so this call does not return until the
            // install has finished or thrown.
            result = PackDownloader.DownloadAppPack(InstallInfo.App.PackageUrl, null);

            CrmPackageDownCompleted(result);
        }

        private void CrmPackageDownCompleted(DownloadResult result)
        {
            // A null download result ends the upgrade with an exception. Otherwise the zip path
            // goes into InstallInfo.PackZipFile, which StartInstall reads.
            if (result == null)
            {
                CrmLogger.Write(string.Format("安装目录{0}下载CRM升级文件失败！",m_installdir));
                throw new Exception(string.Format("安装目录{0}下载CRM升级文件失败！",m_installdir));
            }

            InstallInfo.PackZipFile = result.LocalFile;

            StartInstall();

        }
        #endregion
    }
}
