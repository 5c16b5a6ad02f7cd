/*
 * Runs scheduled CRM background work as a Windows service or a console process, driven by
 * System.Threading timers. StartAll first calls GetConfig, which finds the XML setting file,
 * decrypts the connection strings, opens the SQL database, reads system parameters for WeiXin, the
 * SMS provider and auto sync, and resolves the SMS service from a module definition. StartAll then
 * creates the timers, and their callbacks run SQL or stored procedures against that shared
 * database. The mail and data-sync checkers read pending CRM_DispatchTask rows and queue each task
 * id on the thread pool, where worker methods run the task and write status and result text back.
 * The callbacks share the Database instance, the SMS service, a prepared batch-message command and
 * busy flags; GetConfig must finish before the first tick, and StopAll disposes the timers and
 * drops db and sms.
 */
using ZalvoLio.Frame.BehindTask;
using ZalvoLio.Frame.Common;
using ZalvoLio.Frame.Config;
using ZalvoLio.Frame.DataSync;
using ZalvoLio.Frame.SeviceIOC;
using ZalvoLio.Frame.Service.Installation;
using ZalvoLio.Frame.Service.Logging;
using ZalvoLio.Model;
using LumiSoft.Net.IMAP;
using LumiSoft.Net.IMAP.Client;
using LumiSoft.Net.MIME;
using LumiSoft.Net.POP3.Client;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Microsoft.Practices.EnterpriseLibrary.Data.Sql;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceProcess;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Xml;
using System.Xml.XPath;
using Ninject;
using LumiSoft.Net;
using LumiSoft.Net.Mail;
using LumiSoft.Net.SMTP.Client;
using LumiSoft.Net.TCP;
using ZalvoLio.Frame.SMSService;
using System.Xml.Linq;
using ZalvoLio.Frame.WeixinQYH;
using LumiSoft.Net.POP3.Client;


namespace ZalvoLio.Frame.Service
{
    /// <summary>
    /// ServiceBase subclass whose static Main also installs, uninstalls or runs it in a console;
    /// the timers it owns are created in StartAll and released in StopAll.
    /// </summary>
    public class ScheduleTaskService : ServiceBase
    {
        /// <summary>
        /// Ini file looked for beside the executable; when present, its Config/FileName key names
        /// the setting file GetConfig loads, otherwise a fixed path under webroot is used.
        /// </summary>
        public const string ScheduleServiceConfigFileName = "ScheduleServiceConfig.ini";
        #region 字段

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// Full path of the ini file, built in the constructor from the application base directory.
        /// </summary>
        private string iniPath;

        /// <summary>
        /// Decrypted CRM connection string; used for the SqlDatabase and passed to every data-sync
        /// class along with the ERP string.
        /// </summary>
        private string m_constr;
        /// <summary>
        /// Decrypted ERP connection string; left empty when its decryption throws, and both sync
        /// workers then stop the task instead of running it.
        /// </summary>
        private string m_erpconstr;
        /// <summary>
        /// Shared by every timer callback and thread-pool worker; created in GetConfig and set to
        /// null at the end of StopAll.
        /// </summary>
        private Database db;
        // 定时器
        private Timer timerTaskCheck;
        /// <summary>
        /// Fires CheckSyncTask once a minute, first after six seconds.
        /// </summary>
        private Timer timerTaskCheckSync;

        /// <summary>
        /// Fires CheckRoutineTask once a minute.
        /// </summary>
        private Timer timerRoutine;
        /// <summary>
        /// Fires ClearExpiredMessage every five minutes.
        /// </summary>
        private Timer timerLoginInfo;
        /// <summary>
        /// Fires CheckWFOverTime every ten minutes.
        /// </summary>
        private Timer timerWorkFlow;

        /// <summary>
        /// Fires SendRemindMsg once a minute.
        /// </summary>
        private Timer timerSystemAlertMsg;
        /// <summary>
        /// Fires CheckObjectShare once an hour.
        /// </summary>
        private Timer timerClearObjectShare;
        /// <summary>
        /// Fires ConvertBirthDay once an hour; the callback only acts on 1 January.
        /// </summary>
        private Timer _birthDayTimer;
        /// <summary>
        /// Fires execCommonTimeTask every ten minutes.
        /// </summary>
        private Timer _commonTimer;

        /// <summary>
        /// Fires DoWeiXinMessageTask once a minute.
        /// </summary>
        private Timer _weixinmessage;
        // 适时刷新时间单位毫秒5秒
        private int _checkInterval = 5000;
        /// <summary>
        /// Busy flag read by both CheckMailTask and CheckTaskForMasses, so a tick arriving while
        /// either is still querying returns at once; it is cleared before the queued workers
        /// finish.
        /// </summary>
        private bool isProcess;
        /// <summary>
        /// Locked only around the write that sets iniStatus.
        /// </summary>
        private object m_lock = new object();
        /// <summary>
        /// Pattern SendEmail runs over the HTML body; its named group src captures an attribute
        /// value whether double-quoted, single-quoted or bare.
        /// </summary>
        private const string ImageReg = "<[I|iM|mG|g][^>.]*?[s|Sr|Rc|C]=(\"(?<src>[^\"]+)\"|'(?<src>[^']+)'|(?<src>\\S+))[^>]*>";
        /// <summary>
        /// Turns true after the first successful reset of interrupted mail tasks; StartAll sets it
        /// back to false so every start repeats that reset once.
        /// </summary>
        private bool iniStatus;
        /// <summary>
        /// Same role as iniStatus for the reset of data-sync tasks in CheckSyncTask.
        /// </summary>
        private bool syncIniStatus;

        /// <summary>
        /// Busy flag for CheckSyncTask, cleared in its finally block.
        /// </summary>
        private bool isSyncProcess;
        private object sync_lock = new object();
        /// <summary>
        /// Holds the sync object created for the current task in ExecuteDataSyncTask; each task
        /// replaces it, and that method locks the service instance while using it.
        /// </summary>
        private IDataSync DataSync;

        /// <summary>
        /// Set by GetXTAutoTime: true only when parameter IsAuto is exactly '1'.
        /// </summary>
        private bool _autoSync;
        /// <summary>
        /// Hour and minute text separated by ':' that CheckSyncTask compares with the clock;
        /// GetXTAutoTime sets it to '00:00' unless an AutoTime row is found.
        /// </summary>
        private string _autoTime = string.Empty;
        /// <summary>
        /// Resolved in GetConfig; null when no module could be built, and SendRemindMsg then sends
        /// nothing.
        /// </summary>
        private ZalvoLio.Frame.SMSService.ISMSService sms;

        /// <summary>
        /// Serialises DoWeiXinMessageTask runs so two ticks never read and delete the same queue
        /// rows at once.
        /// </summary>
        private object _weixinmessagelockob = new object();
        private WeiXinApp _doworkweixinapp;
        /// <summary>
        /// Built in GetConfig only when WeiXin is enabled; SendAppGraphicMessage takes its agent id
        /// and access token from it.
        /// </summary>
        private WeiXinApp _messageweixinapp;      //"WeiXinApp_Message"
        /// <summary>
        /// True only when system parameter EnabledWeiXin reads '1'; any other value or a missing
        /// row gives false.
        /// </summary>
        private bool _EnabledWeiXin;
        /// <summary>
        /// Base callback URL ending in '/', or null when the read failed; GetWeiXinUrl returns null
        /// while it is empty.
        /// </summary>
        private string _weixincallbackurl;

        /// <summary>
        /// Busy flag for CheckRoutineTask; the next field plays the same role for
        /// ClearExpiredMessage.
        /// </summary>
        private bool isRoutine;
        private bool isLoginInfo;
        /// <summary>
        /// SMS account name and, on the next line, password, read in IniSMS and passed to every
        /// SendSMS call.
        /// </summary>
        private string m_Account;
        private string m_Pwd;
        /// <summary>
        /// Prepared once in IniSMS and reused by SendRemindMsg, which only changes its variable
        /// parameters per failed SMS.
        /// </summary>
        private DbCommand m_sendbatchmsg;
        /// <summary>
        /// Busy flag for SendRemindMsg.
        /// </summary>
        private bool RemindMsg_IsSending;
        /// <summary>
        /// Busy flag for CheckObjectShare.
        /// </summary>
        private bool isClearObjectShare;
        #endregion

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        public ScheduleTaskService()
        {
            // Only sets CanPauseAndContinue; configuration and the database are not touched until
            // OnStart calls StartAll.
            InitializeComponent();
            // Resolved against the executable's directory, not the current working directory, so
            // it works when started by the service manager.
            iniPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ScheduleServiceConfigFileName);
            // Turns on debug and error logging for every later Log call in the process.
            Log.DebugEnabled = true;
            Log.ErrorEnabled = true;
        }
        #endregion
        #region "app_config配置相关"
        /// <summary>
        /// 从配置文件里读取默认值
        /// </summary>
        private void GetConfig()
        {
            string iniFile = "";
            // When the ini file exists, its FileName value names the setting file; an empty
            // default makes the existence check below fail.
            if (File.Exists(iniPath))
            {
                IniFile SetupIni = new IniFile(iniPath);
                // Reads key FileName from section Config, falling back to an empty string.
                iniFile = SetupIni.GetString("Config", "FileName", "");
            }
            else
            {
                // Without the ini file, setup.config two levels above the executable under webroot
                // is used.
                iniFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"..\..\webroot\setup.config");
            }
            // A missing setting file is logged and thrown; StartAll rethrows it, so the service
            // fails to start.
            if (!File.Exists(iniFile))
            {
                Log.Error("云启CRM数据库连接文件" + iniFile + "不存在无法启动服务！");
                throw new Exception("云启CRM数据库连接文件" + iniFile + "不存在无法启动服务！");
            }
            // Deserialises the XML into Setting, which supplies the encrypted connection strings
            // and ServiceConfigFile.
            Setting setconfig = XmlSerializerHelper<Setting>.GetSettings(iniFile);
            //设置数据库连接
            m_constr = DbConfig.Decrypt(setconfig.DBConfigInfo.ConStr);
            // The ERP string is optional: any exception while decrypting it leaves it empty, and
            // the sync workers then mark their tasks as failed.
            try
            {
                m_erpconstr = DbConfig.Decrypt(setconfig.DBConfigInfo.ErpDbConstr);
            }
            catch
            {
                m_erpconstr = string.Empty;
            }
            // Every later query in the class goes through this SqlDatabase instance.
            db = new SqlDatabase(m_constr);

            // Convert.ToString turns a missing row into an empty string, so WeiXin stays disabled
            // unless the value is exactly '1'.
            using (DbCommand cmd = db.GetSqlStringCommand("select value from dbo.CRM_SystemParameter where parameter='EnabledWeiXin'"))
            {
                var value = Convert.ToString(db.ExecuteScalar(cmd));
                if (value == "1")
                {
                    _EnabledWeiXin = true;
                }
                else
                    _EnabledWeiXin = false;
            }
            
            // The callback URL and the message application are loaded only when WeiXin is enabled;
            // otherwise both stay unset and every WeiXin method returns early.
            if (_EnabledWeiXin)
            {
                _weixincallbackurl = GetWeiXinCallBackBaseUrl();
                // GetAppInfo returns null when no CRM_WeiXinApp row matches the key.
                CRMWeiXinAppInfo app = GetAppInfo("WeiXinApp_Message");
                _messageweixinapp = new WeiXinApp(app);
            }

            // The provider type picks how ISMSService is bound; Convert.ToInt32 turns a null
            // scalar into 0, which falls to the default branch.
            int SMSProviderType = 1;
            using (DbCommand cmd = db.GetSqlStringCommand("select value from dbo.CRM_SystemParameter where parameter='SMSProviderType'"))
            {
                SMSProviderType = Convert.ToInt32(db.ExecuteScalar(cmd));
            }



            // Stays null unless a branch builds a module, and then sms is null too.
            ServiceModuleContext objServiceModuleContext = null;
            switch (SMSProviderType)
            {
                // Type 1 builds an in-memory module document that binds ISMSService to the
                // DefaultSMS type by assembly-qualified name.
                case 1:
                    XDocument xSMSDoc = new XDocument();
                    xSMSDoc.Declaration = new XDeclaration("1.0", "utf-8", null);
                    XElement xSMSmodulenode = new XElement("module", new XAttribute("name", "CRMSMSService"));
                    xSMSmodulenode.Add(new XElement("bind",
                        new XAttribute("service", "ZalvoLio.Frame.SMSService.ISMSService,ZalvoLio.Frame.ISMSService,Version=2.0.0.0,Culture=neutral,PublicKeyToken=3f568ce6dbf23a3a"),
                        new XAttribute("to", "ZalvoLio.Frame.SMSService.DefaultSMS,ZalvoLio.Frame.DefaultSMS,Version=2.0.0.0,Culture=neutral,PublicKeyToken=3f568ce6dbf23a3a")
                        ));
                    xSMSDoc.Add(xSMSmodulenode);
                    objServiceModuleContext = new ServiceModuleContext(xSMSDoc);
                    break;
                // Type 2 builds the same document shape but binds ISMSService to the TencentSMS
                // type.
                case 2:
                    XDocument xTecentSMSDoc = new XDocument();
                    xTecentSMSDoc.Declaration = new XDeclaration("1.0", "utf-8", null);
                    XElement xTecentSMSmodulenode = new XElement("module", new XAttribute("name", "CRMSMSService"));
                    xTecentSMSmodulenode.Add(new XElement("bind",
                        new XAttribute("service", "ZalvoLio.Frame.SMSService.ISMSService,ZalvoLio.Frame.ISMSService,Version=2.0.0.0,Culture=neutral,PublicKeyToken=3f568ce6dbf23a3a"),
                        new XAttribute("to", "ZalvoLio.Frame.SMSService.TencentSMS,ZalvoLio.Frame.TencentSMS,Version=2.0.0.0,Culture=neutral,PublicKeyToken=3f568ce6dbf23a3a")
                        ));
                    xTecentSMSDoc.Add(xTecentSMSmodulenode);
                    objServiceModuleContext = new ServiceModuleContext(xTecentSMSDoc);
                    break;
                // Any other type loads the module file named by ServiceConfigFile in the setting
                // file.
                default:
                    string filename = setconfig.ServiceConfigFile;
                    // Strips a leading '~/' so the name can be combined as a relative path; e.g.
                    // '~/Config/sms.xml' becomes 'Config/sms.xml'.
                    if (filename.StartsWith("~/"))
                    {
                        filename = filename.Substring(2);
                    }
                    // Resolves the name under webroot two levels above the executable, the same
                    // base the fallback setup.config uses.
                    filename = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"..\..\webroot\" + filename);
                    // A missing module file leaves the context null, so SMS sending is switched
                    // off rather than failing startup.
                    if (File.Exists(filename))
                    {
                        objServiceModuleContext = new ServiceModuleContext(filename);
                    }
                    break;
            }

            // With no module there is no SMS service; SendRemindMsg checks for null before
            // sending.
            if (objServiceModuleContext == null)
            {
                this.sms = null;
            }
            else
            {
                // Resolves the bound implementation from the module's kernel.
                sms = objServiceModuleContext.Kernel.Get<ISMSService>();
            }

            // Auto-sync settings are read once per start, so a change to IsAuto or AutoTime only
            // takes effect on the next StartAll.
            GetXTAutoTime(out _autoSync, out _autoTime);
            // Must come after db is created: IniSMS reads the SMS credentials and prepares
            // m_sendbatchmsg.
            this.IniSMS();
        }
        #endregion
        #region "定时类操作"

        /// <summary>
        /// 检查日常任务类的例行工作
        /// </summary>
        /// <param name="stateInfo"></param>
        private void CheckRoutineTask(object stateInfo)
        {
            // Skips a tick while the previous one is still running; finally resets the flag so an
            // exception cannot block later ticks.
            if (isRoutine)
                return;
            isRoutine = true;
            try
            {

                // Work is due when RoutineExec holds a date at least one calendar day before now
                // shifted back by ExtraInfo hours. E.g. with ExtraInfo 6 and a value stamped
                // yesterday, at 05:00 the shifted time is still yesterday (difference 0), and from
                // 06:00 it is today (difference 1). A NULL ExtraInfo makes the shifted time NULL,
                // so no row returns.
                string strSql = @"DECLARE @hourSpan INT
                                SELECT @hourSpan=CAST(ExtraInfo AS INT) FROM CRM_SystemParameter WHERE Parameter = 'RoutineExec'
                                SELECT 1 FROM CRM_SystemParameter WHERE (Parameter = 'RoutineExec') AND (isdate([Value]) = 1) AND (DATEDIFF(d, [Value], DATEADD(hh,-@hourSpan,GETDATE())) >= 1)";
                // ExecuteScalar yields null when no row qualifies, and the procedure is then not
                // called.
                object value = db.ExecuteScalar(CommandType.Text, strSql);
                if (value != null && Convert.ToInt32(value) == 1)
                {
                    // Runs the routine job; this method never writes RoutineExec, so the date
                    // check above depends only on what the database holds.
                    DbCommand cmd = db.GetStoredProcCommand("spCRM_RoutineToSechdule");
                    db.ExecuteNonQuery(cmd);
                }
            }
            catch (Exception ex)
            {
                Log.Error("检查例行工作发生错误：" + ex.Message);
            }
            finally
            {
                isRoutine = false;
            }
        }
        /// <summary>
        /// 清除过期登陆信息
        /// </summary>
        /// <param name="stateInfo"></param>
        private void ClearExpiredMessage(object stateInfo)
        {
            // Same busy-flag pattern as CheckRoutineTask.
            if (isLoginInfo)
                return;
            isLoginInfo = true;
            try
            {
                // The whole cleanup lives in spCRM_DelSystemOverMaxMsg; errors are only logged and
                // retried on the next five-minute tick.
                DbCommand cmd = db.GetStoredProcCommand("spCRM_DelSystemOverMaxMsg");
                db.ExecuteNonQuery(cmd);
            }
            catch (Exception ex)
            {
                Log.Error("清除过期登陆信息发生错误：" + ex.Message);
            }
            finally
            {
                isLoginInfo = false;
            }
        }

        /// <summary>
        /// 初始化发送系统消息的参数
        /// </summary>
        private void IniSMS()
        {
            // Credentials are read once per start; Convert.ToString turns a missing row into an
            // empty string.
            m_Account = System.Convert.ToString(db.ExecuteScalar(CommandType.Text, "SELECT Value FROM CRM_SystemParameter WHERE Parameter='MobileUserName'"));
            m_Pwd = System.Convert.ToString(db.ExecuteScalar(CommandType.Text, "SELECT Value FROM CRM_SystemParameter WHERE Parameter='MobileUserPassword'"));
            // The batch-message command is built once and kept; fixed parameters get values here
            // (mode Normal, type System, a fixed sender id) and the rest are filled per message in
            // SendRemindMsg.
            m_sendbatchmsg = db.GetStoredProcCommand("spCRM_MsgSendBatch");
            db.AddInParameter(m_sendbatchmsg, "chvMode", DbType.AnsiString, "Normal");
            db.AddInParameter(m_sendbatchmsg, "chvSenderTypeID", DbType.AnsiString, "0000000000");
            db.AddInParameter(m_sendbatchmsg, "chvReceiverTypeIDList", DbType.AnsiString);
            db.AddInParameter(m_sendbatchmsg, "chvContent", DbType.AnsiString);
            db.AddInParameter(m_sendbatchmsg, "chvType", DbType.AnsiString, "System");
            // Declared without values; SendRemindMsg sets them before each execution.
            db.AddInParameter(m_sendbatchmsg, "dtmBeginDate", DbType.DateTime);
            db.AddInParameter(m_sendbatchmsg, "chvSource", DbType.AnsiString);
            db.AddInParameter(m_sendbatchmsg, "chvSourceTypeID", DbType.AnsiString);
        }

        /// <summary>
        /// 检查并发送系统消息
        /// </summary>
        private void SendRemindMsg(object stateInfo)
        {
            // Same busy-flag pattern; RemindMsg_IsSending is reset in finally even when the method
            // returns early.
            if (RemindMsg_IsSending)
                return;
            RemindMsg_IsSending = true;

            try
            {

                // Each returned row is one pending alert carrying a mobile number, message text,
                // receiver ids and the object it came from.
                using (DbCommand cmd = db.GetStoredProcCommand("spCRM_CheckSystemAlertMessage"))
                {
                    DataTable dt = db.ExecuteDataSet(cmd).Tables[0];
                    string error;
                    // With no SMS service the alerts are fetched but not sent; the return inside
                    // try still runs finally and clears the flag.
                    if (this.sms == null)
                        return;
                    foreach (DataRow row in dt.Rows)
                    {
                        var objecttype = row["ObjectType"].ToString();
                        // DBNull columns become null so the whitespace check below skips rows that
                        // lack a phone number or text.
                        var objecttypeid = row["ObjectTypeID"] == DBNull.Value ? null : row["ObjectTypeID"].ToString();
                        var mobileno = row["MobilePhone"] == DBNull.Value ? null : row["MobilePhone"].ToString();
                        var Content = row["MsgContent"] == DBNull.Value ? null : row["MsgContent"].ToString();
                        var ReceiverTypeIDList = row["ReciveTypeID"] == DBNull.Value ? null : row["ReciveTypeID"].ToString();
                        if (!string.IsNullOrWhiteSpace(mobileno) && !string.IsNullOrWhiteSpace(Content))
                        {
                            // A successful send records nothing here; only failures produce an
                            // in-system message.
                            bool flag = this.sms.SendSMS(m_Account, m_Pwd, mobileno, Content, out error);
                            if (!flag)
                            {
                                var strSource = "";
                                // On failure the object type selects the source label of the
                                // fallback message; e.g. 'ServiceNotice' gives 'Service',
                                // 'CarYearDetection' gives 'Car', and an unknown type is passed
                                // through unchanged.
                                switch (objecttype.ToLower())
                                {
                                    case "schedule":
                                        strSource = "Schedule";
                                        break;
                                    case "servicenotice":
                                        strSource = "Service";
                                        break;
                                    case "caryeardetection":
                                        strSource = "Car";
                                        break;
                                    case "meet":
                                        strSource = "Meet";
                                        break;
                                    default:
                                        strSource = objecttype;
                                        break;
                                }

                                // Reuses the shared command, so only these five values change
                                // between failures; the message text carries both the original
                                // content and the provider's error.
                                db.SetParameterValue(m_sendbatchmsg, "chvReceiverTypeIDList", ReceiverTypeIDList);
                                db.SetParameterValue(m_sendbatchmsg, "chvContent", string.Format("发送短信提醒消息“{0}”时出现错误：{1}", Content, error));
                                db.SetParameterValue(m_sendbatchmsg, "dtmBeginDate", DateTime.Now);
                                db.SetParameterValue(m_sendbatchmsg, "chvSource", strSource);
                                db.SetParameterValue(m_sendbatchmsg, "chvSourceTypeID", objecttypeid);
                                // Sends the in-system message; an exception here ends the loop,
                                // and the remaining alerts wait for the next tick.
                                db.ExecuteNonQuery(m_sendbatchmsg);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error("检查系统提醒消息发生错误：" + ex.Message);
            }
            finally
            {
                RemindMsg_IsSending = false;
            }
        }
        /// <summary>
        /// 检查并执行任务
        /// </summary>
        /// <param name="stateInfo"></param>
        private void CheckMailTask(object stateInfo)
        {
            // Shares isProcess with CheckTaskForMasses, so only one of the two checkers runs at a
            // time.
            if (isProcess)
                return;
            isProcess = true;
            // Once per start, tasks left in Status 1 with fewer than three errors go back to
            // Status 0, except action 4; iniStatus turns true only when this update succeeds, so a
            // failure is retried on the next tick.
            if (!iniStatus)
            {
                try
                {
                    db.ExecuteNonQuery(CommandType.Text, "update CRM_DispatchTask set Status=0 where Status=1 and ErrCount<3 and ExecuteAction <>4");
                    // The flag is written under m_lock, while the check above reads it without the
                    // lock.
                    lock (m_lock)
                    {
                        iniStatus = true;
                    }
                }
                catch (Exception ex)
                {
                    Log.Error(ex.Message);
                }
            }
            try
            {
                // spCRM_getTask with TaskType 1 and isAutoSync false returns the pending tasks;
                // only the four mail actions are dispatched and other rows are ignored.
                DbCommand cmd = db.GetStoredProcCommand("spCRM_getTask");
                db.AddInParameter(cmd, "TaskType", DbType.Int32, 1);
                db.AddInParameter(cmd, "isAutoSync", DbType.Boolean, false);
                DataSet ds = db.ExecuteDataSet(cmd);
                // An empty result or no tables means nothing is dispatched this tick.
                if (db != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    foreach (DataRow dr in ds.Tables[0].Rows)
                    {
                        switch ((BehindTaskType)Convert.ToInt32(dr["ExecuteAction"]))
                        {
                            case (BehindTaskType.SendEmail):
                            case (BehindTaskType.ReceiveEmail):
                            case (BehindTaskType.OfficialSendEmail):
                            case (BehindTaskType.SSL_ReceiveEmail):
                                // Each mail task runs on the thread pool with its TaskId as state,
                                // so this tick returns without waiting and several mail tasks may
                                // run at once.
                                ThreadPool.QueueUserWorkItem(new WaitCallback(ExecuteEmailTask), dr["TaskId"]);
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error("检查任务发生错误：" + ex.Message);
            }
            finally
            {
                isProcess = false;
            }
        }

        /// <summary>
        /// 获取系统高级设置版本号的自动同步的参数
        /// </summary>
        /// <param name="isAuto"></param>
        /// <param name="autoTime"></param>
        public void GetXTAutoTime(out bool isAuto, out string autoTime)
        {
            // Defaults mean no auto sync, with time '00:00'.
            isAuto = false;
            autoTime = "00:00";
            // Two statements give two result tables: table 0 holds IsAuto and table 1 holds
            // AutoTime.
            String sql = "select value from CRM_SystemParameter  where parameter= 'IsAuto';" +
                "select value from CRM_SystemParameter  where parameter= 'AutoTime'";
            using (DbCommand mycmd = db.GetSqlStringCommand(sql))
            {
                DataSet ds = db.ExecuteDataSet(mycmd);
                // AutoTime is read only when IsAuto is '1'; otherwise autoTime stays '00:00'.
                if (ds.Tables[0] != null && ds.Tables[0].Rows.Count > 0 && ds.Tables[0].Rows[0][0].ToString() == "1")
                {
                    isAuto = true;
                    if (ds.Tables[1] != null && ds.Tables[1].Rows.Count > 0)
                    {
                        autoTime = ds.Tables[1].Rows[0][0].ToString();
                    }
                }
            }

        }
        /// <summary>
        /// 检查并执行任务
        /// </summary>
        /// <param name="stateInfo"></param>
        private void CheckSyncTask(object stateInfo)
        {
            // Same busy-flag pattern; the flag is cleared in finally at the end.
            if (isSyncProcess)
                return;
            isSyncProcess = true;
            bool isAutoSync = false;
            // Auto sync is requested only during the minute named by AutoTime; e.g. '23:05'
            // matches ticks from 23:05:00 to 23:05:59, and with a one-minute period usually one
            // tick falls there.
            if (_autoSync)
            {
                // The value must have the form hour:minute for the two int.Parse calls that
                // follow.
                string[] timeParts = _autoTime.Split(new char[] { ':' });
                int xtHour = int.Parse(timeParts[0]);
                int xtMinute = int.Parse(timeParts[1]);
                int hour = DateTime.Now.Hour;
                int minute = DateTime.Now.Minute;
                if (xtHour == hour && xtMinute == minute)
                {
                    isAutoSync = true;
                }
                else
                {
                    isAutoSync = false;
                }
            }
            // Once per start, finished temporary sync tasks are deleted and every action-4 task is
            // reset to Status 0 with ErrCount 0; the flag turns true only when this succeeds.
            if (!syncIniStatus)
            {
                try
                {
                    // Both statements run in one batch; the delete runs first, so a temporary task
                    // that had finished is not revived by the reset.
                    db.ExecuteNonQuery(CommandType.Text, @" delete CRM_DispatchTask where Status=2 and ExecuteAction=4 and IsTempTask = 1
                                                            update CRM_DispatchTask set Status=0,ErrCount = 0 where ExecuteAction=4                                                            
                                                        ");
                    lock (sync_lock)
                    {
                        syncIniStatus = true;
                    }
                }
                catch (Exception ex)
                {
                    Log.Error(ex.Message);
                }

            }

            try
            {
                // TaskType 3 plus the auto flag asks the procedure for sync tasks; only DataSync
                // rows are dispatched.
                DbCommand cmd = db.GetStoredProcCommand("spCRM_getTask");
                db.AddInParameter(cmd, "TaskType", DbType.Int32, 3);
                db.AddInParameter(cmd, "isAutoSync", DbType.Boolean, isAutoSync);
                DataSet ds = db.ExecuteDataSet(cmd);
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    DataTable dt = ds.Tables[0];
                    foreach (DataRow dr in dt.Rows)
                    {
                        // ExecuteAction is cast to BehindTaskType; values outside the enum simply
                        // match no case.
                        BehindTaskType type = (BehindTaskType)Convert.ToInt32(dr["ExecuteAction"]);
                        switch (type)
                        {
                            case (BehindTaskType.DataSync):
                                // Queued with its TaskId; ExecuteDataSyncTask then takes a lock,
                                // so queued sync tasks run one after another.
                                ThreadPool.QueueUserWorkItem(new WaitCallback(ExecuteDataSyncTask), dr["TaskId"]);
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error("检查任务发生错误：" + ex.Message);
            }
            finally
            {
                isSyncProcess = false;
            }
        }
        /// <summary>
        /// 同步执行
        /// </summary>
        /// <param name="state"></param>
        private void ExecuteDataSyncTask(Object state)
        {
            // Locking the service instance runs sync tasks one at a time, because they all share
            // the DataSync field.
            lock (this)
            {
                try
                {
                int taskid = Convert.ToInt32(state);
                // Without an ERP connection the task gets ErrCount 3 and an error row with code
                // -2, and nothing else runs.
                if (String.IsNullOrEmpty(m_erpconstr))
                {
                    db.ExecuteNonQuery(CommandType.Text, "update CRM_DispatchTask set ErrCount=3 where TaskID=" + taskid.ToString());
                    DbCommand cmd1 = db.GetStoredProcCommand("spCRM_SaveTaskErrMsg");
                    db.AddInParameter(cmd1, "TaskID", DbType.Int32, taskid);
                    db.AddInParameter(cmd1, "ErrCode", DbType.Int32, -2);
                    db.AddInParameter(cmd1, "ObjectID", DbType.Int32, 0);
                    db.AddInParameter(cmd1, "ErrMsg", DbType.String, "连接ERP数据库没有设置，无法数据同步！");
                    db.ExecuteNonQuery(cmd1);
                    return;
                }

                // spCRM_getTaskDetail returns the sync parameters; only the first row is used.
                DbCommand cmd = db.GetStoredProcCommand("spCRM_getTaskDetail");
                db.AddInParameter(cmd, "TaskID", DbType.Int32, taskid);
                DataSet ds = db.ExecuteDataSet(cmd);
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    // Reads direction, type ids, objects, department and the VIP flag as passed to
                    // the sync call.
                    DataRow dr = ds.Tables[0].Rows[0];
                    int status, executeaction, direction;
                    string dep, errmsg, erpnodetypeid, crmtypeid, objects = "", syncType, isSyncVip;
                    bool hasError = false; //出错标记

                    //调用数据接口
                    errmsg = "";
                    int errcode = 0;
                    executeaction = Convert.ToInt32(dr["ExecuteAction"]);
                    direction = Convert.ToInt32(dr["Direction"]);
                    crmtypeid = dr["CRMTypeid"].ToString();
                    erpnodetypeid = dr["ErpNodeTypeid"].ToString();
                    objects = dr["Object"].ToString();
                    syncType = dr["SyncType"].ToString();
                    dep = dr["Dep"].ToString();
                    isSyncVip = dr["isSyncVip"].ToString();
                    try
                    {
                        if (executeaction == (int)BehindTaskType.DataSync)
                        {
                            // SyncType is parsed case-insensitively into DataSyncType; an unknown
                            // name throws, and the catch below records the task as failed.
                            switch ((DataSyncType)Enum.Parse(typeof(DataSyncType), syncType, true))
                            {

                                // Each supported type follows one pattern: build the sync class
                                // with both connection strings, check the product version, and
                                // synchronise only when that check passes; a failed check leaves
                                // its message in errmsg. Only this C6 case passes isSyncVip, as 0
                                // when empty.
                                case DataSyncType.CRMMassesC6:
                                    {
                                        DataSync = new ZalvoLio.Frame.DataSync.ECT2V3(m_constr, m_erpconstr);
                                        bool b = (DataSync as ZalvoLio.Frame.DataSync.ECT2V3).ProductVerIsOK(out errmsg);
                                        if (!b)
                                            break;
                                        (DataSync as ZalvoLio.Frame.DataSync.ECT2V3).Synchronization(direction, crmtypeid, erpnodetypeid, objects, dep, out errmsg, out errcode, string.IsNullOrEmpty(isSyncVip) ? 0 : int.Parse(isSyncVip));
                                        break;
                                    }
                                // Same pattern as above with a fixed last argument of 0, as in
                                // every case after the first.
                                case DataSyncType.CRMMassesHH:
                                    {
                                        this.DataSync = new ZalvoLio.Frame.DataSync.ECT2HH(m_constr, m_erpconstr);
                                        bool b = (DataSync as ZalvoLio.Frame.DataSync.ECT2HH).ProductVerIsOK(out errmsg);
                                        if (!b)
                                            break;
                                        (DataSync as ZalvoLio.Frame.DataSync.ECT2HH).Synchronization(direction, crmtypeid, erpnodetypeid, objects, dep, out errmsg, out errcode,0);
                                        break;
                                    }
                                case DataSyncType.CRMMassesA8:
                                    {
                                        this.DataSync = new ZalvoLio.Frame.DataSync.ECT2A8(m_constr, m_erpconstr);
                                        bool b = (DataSync as ZalvoLio.Frame.DataSync.ECT2A8).ProductVerIsOK(out errmsg);
                                        if (!b)
                                            break;
                                        (DataSync as ZalvoLio.Frame.DataSync.ECT2A8).Synchronization(direction, crmtypeid, erpnodetypeid, objects, dep, out errmsg, out errcode,0);
                                        break;
                                    }
                                case DataSyncType.CRMMassesCM:
                                    {
                                        this.DataSync = new ZalvoLio.Frame.DataSync.ECTCMSQ(m_constr, m_erpconstr);
                                        bool b = (DataSync as ZalvoLio.Frame.DataSync.ECTCMSQ).ProductVerIsOK(out errmsg);
                                        if (!b)
                                            break;
                                        (DataSync as ZalvoLio.Frame.DataSync.ECTCMSQ).Synchronization(direction, crmtypeid, erpnodetypeid, objects, dep, out errmsg, out errcode,0);
                                        break;
                                    }
                                case DataSyncType.CRMMassesGM:
                                    {
                                        this.DataSync = new ZalvoLio.Frame.DataSync.ECTGM(m_constr, m_erpconstr);
                                        bool b = (DataSync as ZalvoLio.Frame.DataSync.ECTGM).ProductVerIsOK(out errmsg);
                                        if (!b)
                                            break;
                                        (DataSync as ZalvoLio.Frame.DataSync.ECTGM).Synchronization(direction, crmtypeid, erpnodetypeid, objects, dep, out errmsg, out errcode, 0);
                                        break;
                                    }
                                case DataSyncType.CRMMassesK3:
                                    {
                                        this.DataSync = new ZalvoLio.Frame.DataSync.ECTK3(m_constr, m_erpconstr);
                                        bool b = (DataSync as ZalvoLio.Frame.DataSync.ECTK3).ProductVerIsOK(out errmsg);
                                        if (!b)
                                            break;
                                        (DataSync as ZalvoLio.Frame.DataSync.ECTK3).Synchronization(direction, crmtypeid, erpnodetypeid, objects, dep, out errmsg, out errcode, 0);
                                        break;
                                    }
                                case DataSyncType.CRMMassesQP3S:
                                    {
                                        this.DataSync = new ZalvoLio.Frame.DataSync.ECT2QP3S(m_constr, m_erpconstr);
                                        bool b = (DataSync as ZalvoLio.Frame.DataSync.ECT2QP3S).ProductVerIsOK(out errmsg);
                                        if (!b)
                                            break;
                                        (DataSync as ZalvoLio.Frame.DataSync.ECT2QP3S).Synchronization(direction, crmtypeid, erpnodetypeid, objects, dep, out errmsg, out errcode, 0);
                                        break;
                                    }
                                case DataSyncType.CRMMassesU8:
                                    {
                                        this.DataSync = new ZalvoLio.Frame.DataSync.ECTU6(m_constr, m_erpconstr);
                                        bool b = (DataSync as ZalvoLio.Frame.DataSync.ECTU6).ProductVerIsOK(out errmsg);
                                        if (!b)
                                            break;
                                        (DataSync as ZalvoLio.Frame.DataSync.ECTU6).Synchronization(direction, crmtypeid, erpnodetypeid, objects, dep, out errmsg, out errcode, 0);
                                        break;
                                    }
                                // An unsupported type is not treated as an error: the task ends
                                // with Status 2 and this text as its message.
                                default:
                                    errmsg = "暂时没有实现数据同步";
                                    break;
                            }
                        }
                        else
                        {
                            // A task whose action is not DataSync returns here without a status
                            // update, and the temporary-task cleanup below is skipped as well.
                            return;
                        }

                        //调用数据接口完成
                        status = 2; //成功
                    }
                    catch (Exception ex)
                    {
                        // Any exception from parsing or syncing marks the task failed (Status 0,
                        // Flag 1) with the exception text as its message.
                        Log.Error("执行任务[" + taskid.ToString() + "]时发生错误：" + ex.Message);
                        errmsg = "执行任务[" + taskid.ToString() + "]时发生错误：" + ex.Message;
                        hasError = true;
                        status = 0; //失败
                    }
                    // Error code -1 from the sync call is logged here in addition to being saved
                    // below.
                    if (errcode == -1)
                        Log.Error(errmsg);
                    // Status 2 with Flag 0 after normal completion, Status 0 with Flag 1 after an
                    // exception; a failed version check still counts as completion.
                    DbCommand cmd2 = db.GetStoredProcCommand("spCRM_updateTaskStatus");
                    db.AddInParameter(cmd2, "TaskID", DbType.Int32, taskid);
                    db.AddInParameter(cmd2, "Status", DbType.Int32);
                    db.AddInParameter(cmd2, "Flag", DbType.Int32);
                    db.SetParameterValue(cmd2, "Status", status);
                    if (!hasError)
                    {
                        db.SetParameterValue(cmd2, "Flag", 0);
                    }
                    else
                    {
                        db.SetParameterValue(cmd2, "Flag", 1);
                    }
                    db.ExecuteNonQuery(cmd2);

                    // The result text is saved on every run, with code 0 unless the sync call
                    // reported one.
                    DbCommand cmd3 = db.GetStoredProcCommand("spCRM_SaveTaskErrMsg");
                    db.AddInParameter(cmd3, "TaskID", DbType.Int32, taskid);
                    db.AddInParameter(cmd3, "ErrCode", DbType.Int32, errcode);
                    db.AddInParameter(cmd3, "ObjectID", DbType.Int32, 0);
                    db.AddInParameter(cmd3, "ErrMsg", DbType.String, errmsg);
                    db.ExecuteNonQuery(cmd3);
                }
                else
                {
                    // A task without detail rows is deleted and recorded with code -1.
                    db.ExecuteNonQuery(CommandType.Text, "delete CRM_DispatchTask where TaskID=" + taskid.ToString());
                    DbCommand cmd1 = db.GetStoredProcCommand("spCRM_SaveTaskErrMsg");
                    db.AddInParameter(cmd1, "TaskID", DbType.Int32, taskid);
                    db.AddInParameter(cmd1, "ErrCode", DbType.Int32, -1);
                    db.AddInParameter(cmd1, "ObjectID", DbType.Int32, 0);
                    db.AddInParameter(cmd1, "ErrMsg", DbType.String, "指定的任务明细不存在！");
                    db.ExecuteNonQuery(cmd1);
                }
                // Temporary tasks that ended with Status 2 are removed along with their detail
                // rows; failed temporary tasks are kept for inspection or retry.
                string deletestr = @" IF EXISTS(SELECT 1 FROM CRM_DispatchTask WHERE TaskID=@TaskID AND Status = 2 AND IsTempTask = 1)
                                BEGIN
	                                DELETE CRM_DispatchTask WHERE TaskID=@TaskID
	                                DELETE dbo.CRM_DataSyncTaskDetail WHERE TaskID=@TaskID
                                END";
                DbCommand deletecmd = db.GetSqlStringCommand(deletestr);
                db.AddInParameter(deletecmd, "TaskID", DbType.Int32, taskid);
                db.ExecuteNonQuery(deletecmd);
                }
                catch (Exception ex)
                {
                    // Outer catch so an error in a thread-pool worker is logged and never escapes
                    // the callback.
                    Log.Error("执行任务[" + Convert.ToString(state) + "]时发生错误：" + ex.Message);
                }
            }
        }

        /// <summary>
        /// 检查并执行邮件和同步任务
        /// </summary>
        /// <param name="stateInfo"></param>
        private void CheckTaskForMasses(object stateInfo)
        {
            // Same flow as CheckMailTask, except the startup reset also covers action 4 and
            // DataSync rows go to ExecuteDataSyncTask_M.
            if (isProcess)
                return;
            isProcess = true;
            if (!iniStatus)
            {
                try
                {
                    // Unlike CheckMailTask, this reset does not exclude action 4, so interrupted
                    // sync tasks are also returned to Status 0.
                    db.ExecuteNonQuery(CommandType.Text, "update CRM_DispatchTask set Status=0 where Status=1 and ErrCount<3");
                    lock (m_lock)
                    {
                        iniStatus = true;
                    }
                }
                catch (Exception ex)
                {
                    Log.Error(ex.Message);
                }
            }
            try
            {
                // Only TaskType is passed here; isAutoSync is not set.
                DbCommand cmd = db.GetStoredProcCommand("spCRM_getTask");
                db.AddInParameter(cmd, "TaskType", DbType.Int32, 1);
                DataSet ds = db.ExecuteDataSet(cmd);
                if (db != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    foreach (DataRow dr in ds.Tables[0].Rows)
                    {
                        switch ((BehindTaskType)Convert.ToInt32(dr["ExecuteAction"]))
                        {
                            case (BehindTaskType.SendEmail):
                            case (BehindTaskType.ReceiveEmail):
                            case (BehindTaskType.OfficialSendEmail):
                            case (BehindTaskType.SSL_ReceiveEmail):
                                ThreadPool.QueueUserWorkItem(new WaitCallback(ExecuteEmailTask), dr["TaskId"]);
                                break;
                            case (BehindTaskType.DataSync):
                                // The sync variant used here reports its result to the operator as
                                // an in-system message instead of the task error log.
                                ThreadPool.QueueUserWorkItem(new WaitCallback(ExecuteDataSyncTask_M), dr["TaskId"]);
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error("检查任务发生错误：" + ex.Message);
            }
            finally
            {
                isProcess = false;
            }
        }

        /// <summary>
        /// 同步执行，结果以站内消息通知操作人
        /// </summary>
        /// <param name="state"></param>
        private void ExecuteDataSyncTask_M(Object state)
        {
            // Outer try so nothing thrown by this thread-pool worker escapes.
            try
            {
            // Writes a trace line through Log.Error each time a task starts.
            Log.Error("执行同步。");
            int taskid = Convert.ToInt32(state);
            // Without an ERP connection the task gets ErrCount 3 and the problem is only logged;
            // no message is sent.
            if (String.IsNullOrEmpty(m_erpconstr))
            {
                db.ExecuteNonQuery(CommandType.Text, "update CRM_DispatchTask set ErrCount=3 where TaskID=" + taskid.ToString());
                Log.Error("连接ERP数据库没有设置，无法数据同步");
                return;
            }
            // Detail lookup as in ExecuteDataSyncTask; this variant takes no lock.
            DbCommand cmd = db.GetStoredProcCommand("spCRM_getTaskDetail");
            db.AddInParameter(cmd, "TaskID", DbType.Int32, taskid);
            DataSet ds = db.ExecuteDataSet(cmd);
            string curOperatorID = string.Empty;
            if (db != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                DataRow dr = ds.Tables[0].Rows[0];
                int status, executeaction, direction, errcode;
                string crmtypeid, erpnodetypeid, objects, errmsg, dep, isSyncVip, createor, syncType;
                bool hasError = false; //出错标记
                errmsg = "";
                errcode = 0;
                executeaction = Convert.ToInt32(dr["ExecuteAction"]);
                direction = Convert.ToInt32(dr["Direction"]);
                crmtypeid = dr["CRMTypeid"].ToString();
                erpnodetypeid = dr["ErpNodeTypeid"].ToString();
                objects = dr["Object"].ToString();
                syncType = dr["SyncType"].ToString();
                dep = dr["Dep"].ToString();
                isSyncVip = dr["isSyncVip"].ToString();
                // Createor is passed to Synchronization_M.
                createor = dr["Createor"].ToString();
                // CurOperatorID is both sender and receiver of the result message below.
                curOperatorID = dr["CurOperatorID"].ToString();
                try
                {
                    if (executeaction == (int)BehindTaskType.DataSync)
                    {
                        // Only the HH and CM types are handled on this path, through
                        // Synchronization_M; other types end with the unsupported message.
                        switch ((DataSyncType)Enum.Parse(typeof(DataSyncType), syncType, true))
                        {
                            case DataSyncType.CRMMassesHH:
                                {
                                    ZalvoLio.Frame.DataSync.CRMMassesHH hhSync = new ZalvoLio.Frame.DataSync.CRMMassesHH(m_constr, m_erpconstr);
                                    if (!hhSync.ProductVerIsOK(out errmsg))
                                        break;
                                    hhSync.Synchronization_M(direction, crmtypeid, erpnodetypeid, objects, dep, createor, out errmsg, out errcode);
                                    break;
                                }
                            case DataSyncType.CRMMassesCM:
                                {
                                    ZalvoLio.Frame.DataSync.CRMMassesCM cmSync = new ZalvoLio.Frame.DataSync.CRMMassesCM(m_constr, m_erpconstr);
                                    if (!cmSync.ProductVerIsOK(out errmsg))
                                        break;
                                    cmSync.Synchronization_M(direction, crmtypeid, erpnodetypeid, objects, dep, createor, out errmsg, out errcode);
                                    break;
                                }
                            default:
                                errmsg = "暂时没有实现数据同步";
                                break;
                        }
                    }
                    else
                    {
                        return;
                    }
                    // Reached after a finished call, a failed version check or an unsupported
                    // type, all recorded as Status 2.
                    status = 2; //成功
                }
                catch (Exception ex)
                {
                    Log.Error("执行任务[" + taskid.ToString() + "]时发生错误：" + ex.Message);
                    errmsg = "执行任务[" + taskid.ToString() + "]时发生错误：" + ex.Message;
                    hasError = true;
                    status = 0; //失败
                }
                // Error code -1 is logged here as well as being sent in the message.
                if (errcode == -1)
                    Log.Error(errmsg);
                DbCommand cmd2 = db.GetStoredProcCommand("spCRM_updateTaskStatus");
                db.AddInParameter(cmd2, "TaskID", DbType.Int32, taskid);
                db.AddInParameter(cmd2, "Status", DbType.Int32);
                db.AddInParameter(cmd2, "Flag", DbType.Int32);
                db.SetParameterValue(cmd2, "Status", status);
                if (!hasError)
                {
                    db.SetParameterValue(cmd2, "Flag", 0);
                }
                else
                {
                    db.SetParameterValue(cmd2, "Flag", 1);
                }
                db.ExecuteNonQuery(cmd2);

                // The result reaches the operator as an in-system message of type 1; MsgID is
                // declared as an output parameter and not read.
                DbCommand cmd3 = db.GetStoredProcCommand("spCRM_CRM_Message_Inert");
                db.AddInParameter(cmd3, "Sender", DbType.Int32, curOperatorID);
                db.AddInParameter(cmd3, "Content", DbType.String, errmsg);
                db.AddInParameter(cmd3, "Receiver", DbType.Int32, curOperatorID);
                db.AddInParameter(cmd3, "Type", DbType.Int32, 1);
                db.AddInParameter(cmd3, "ObjectType", DbType.Int32);
                db.AddInParameter(cmd3, "ObjectID", DbType.Int32);
                db.AddOutParameter(cmd3, "MsgID", DbType.Int32, 4);
                db.ExecuteNonQuery(cmd3);
            }
            else
            {
                // Missing detail: the task gets ErrCount 3 and the operator is sent a message
                // saying the detail does not exist.
                db.ExecuteNonQuery(CommandType.Text, "update CRM_DispatchTask set ErrCount=3 where TaskID=" + taskid.ToString());
                DbCommand cmd1 = db.GetStoredProcCommand("spCRM_CRM_Message_Inert");
                db.AddInParameter(cmd1, "Sender", DbType.Int32, curOperatorID);
                db.AddInParameter(cmd1, "Content", DbType.String, "指定的任务明细不存在！");
                db.AddInParameter(cmd1, "Receiver", DbType.Int32, curOperatorID);
                db.AddInParameter(cmd1, "Type", DbType.Int32, 1);
                db.AddInParameter(cmd1, "ObjectType", DbType.Int32);
                db.AddInParameter(cmd1, "ObjectID", DbType.Int32);
                db.AddOutParameter(cmd1, "MsgID", DbType.Int32, 4);
                db.ExecuteNonQuery(cmd1);
            }
            }
            catch (Exception ex)
            {
                Log.Error("执行任务[" + Convert.ToString(state) + "]时发生错误：" + ex.Message);
            }
        }

        /// <summary>
        /// 执行任务
        /// </summary>
        /// <param name="state"></param>
        private void ExecuteEmailTask(Object state)
        {
            // Outer try so a failure in this thread-pool worker is only logged.
            try
            {
            int taskid = Convert.ToInt32(state);
            DbCommand cmd = db.GetStoredProcCommand("spCRM_getTaskDetail");
            db.AddInParameter(cmd, "TaskID", DbType.Int32, taskid);
            DataSet ds = db.ExecuteDataSet(cmd);
            // The first detail row holds the account and message settings that
            // MailReceiveParameter or MailSendParameter read.
            if (db != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                DataRow dr = ds.Tables[0].Rows[0];
                int status, executeaction, errcode;
                string errmsg;
                int EmailID = 0;
                executeaction = Convert.ToInt32(dr["ExecuteAction"]);
                errcode = 0;
                errmsg = "";
                try
                {
                    // ReceiveEmail fetches mail; SendEmail and OfficialSendEmail both send. Any
                    // other action returns without writing a status.
                    switch (executeaction)
                    {
                        case (int)BehindTaskType.ReceiveEmail:
                            {
                                MailReceiveParameter MailReceivePar = new MailReceiveParameter(dr);
                                GetEmail(MailReceivePar, ref errmsg, out errcode);
                            }
                            break;
                        case (int)BehindTaskType.SendEmail:
                        case (int)BehindTaskType.OfficialSendEmail:
                            {
                                // The second argument tells MailSendParameter whether this is the
                                // OfficialSendEmail action.
                                MailSendParameter MailSendPar = new MailSendParameter(dr, (executeaction == (int)BehindTaskType.OfficialSendEmail));
                                // EmailID is kept so the saved result row can point at the sent
                                // mail.
                                EmailID = MailSendPar.EmailID;
                                SendEmail(MailSendPar, ref errmsg, out errcode);
                            }
                            break;
                        default: return;
                    }

                    status = 2; //成功
                }
                catch (Exception ex)
                {
                    // An exception from the parameter classes or the mail calls marks the task
                    // failed with code -2.
                    status = 0; //失败
                    errcode = -2;
                    errmsg = string.Format("执行任务[{0}]时发生错误：{1}", taskid, ex.Message);
                    Log.Error(errcode);
                }

                // GetEmail and SendEmail report whole-run failures as -2, which turns the status
                // into 0; code -1 (a partial receive) keeps Status 2 but, like any non-zero code,
                // sets Flag 1.
                if (errcode == -2)
                    status = 0;
                DbCommand cmd1 = db.GetStoredProcCommand("spCRM_updateTaskStatus");
                db.AddInParameter(cmd1, "TaskID", DbType.Int32, taskid);
                db.AddInParameter(cmd1, "Status", DbType.Int32);
                db.AddInParameter(cmd1, "Flag", DbType.Int32);
                db.SetParameterValue(cmd1, "Status", status);

                // Flag is 0 only when errcode is 0, so a receive with some failed messages still
                // raises the flag.
                if (errcode == 0)
                {
                    db.SetParameterValue(cmd1, "Flag", 0);
                }
                else
                {
                    db.SetParameterValue(cmd1, "Flag", 1);
                }
                db.ExecuteNonQuery(cmd1);

                // The outcome text is saved on every run; ObjectID is the mail id for sends and 0
                // for receives.
                DbCommand cmd2 = db.GetStoredProcCommand("spCRM_SaveTaskErrMsg");
                db.AddInParameter(cmd2, "TaskID", DbType.Int32, taskid);
                db.AddInParameter(cmd2, "ErrCode", DbType.Int32, errcode);
                if (executeaction == (int)BehindTaskType.ReceiveEmail)
                {
                    db.AddInParameter(cmd2, "ObjectID", DbType.Int32, 0);
                }
                else
                {
                    db.AddInParameter(cmd2, "ObjectID", DbType.Int32, EmailID);
                }
                db.AddInParameter(cmd2, "ErrMsg", DbType.String, errmsg);
                db.ExecuteNonQuery(cmd2);
            }
            else
            {
                // Missing detail: the task gets ErrCount 3 and an error row with code -2.
                db.ExecuteNonQuery(CommandType.Text, "update CRM_DispatchTask set ErrCount=3 where TaskID=" + taskid.ToString());
                DbCommand cmd1 = db.GetStoredProcCommand("spCRM_SaveTaskErrMsg");
                db.AddInParameter(cmd1, "TaskID", DbType.Int32, taskid);
                db.AddInParameter(cmd1, "ErrCode", DbType.Int32, -2);
                db.AddInParameter(cmd1, "ObjectID", DbType.Int32, 0);
                db.AddInParameter(cmd1, "ErrMsg", DbType.String, "指定的任务明细不存在！");
                db.ExecuteNonQuery(cmd1);
            }
            }
            catch (Exception ex)
            {
                Log.Error("执行任务[" + Convert.ToString(state) + "]时发生错误：" + ex.Message);
            }
        }

        /// <summary>
        /// 设置共享信息失效
        /// </summary>
        /// <param name="stateInfo"></param>
        private void CheckObjectShare(object stateInfo)
        {
            // Same busy-flag pattern as the other checkers.
            if (isClearObjectShare)
                return;
            isClearObjectShare = true;
            try
            {
                // Expiry rules live in the procedure; this callback only runs it once an hour.
                DbCommand cmd = db.GetStoredProcCommand("spCRM_ClearObjectShareForTimer");
                db.ExecuteNonQuery(cmd);
            }
            catch (Exception ex)
            {
                Log.Error("清除过期的共享信息发生错误：" + ex.Message);
            }
            finally
            {
                isClearObjectShare = false;
            }
        }

        /// <summary>
        /// 获得公历生日
        /// </summary>
        /// <param name="stateInfo"></param>
        public void ConvertBirthDay(object stateInfo)
        {
            try
            {
                // The timer fires hourly, so on 1 January the recalculation runs on each tick of
                // that day; the inputs are the same every time, so each run writes the same
                // values.
                if (DateTime.Now.Month == 1)
                {
                    if (DateTime.Now.Day == 1)
                    {
                        //每年的1月1号重新计算公历生日
                        DbCommand cmd = db.GetSqlStringCommand(@"
                    DECLARE @Year INT;
	                SET @Year=YEAR(GETDATE());
	
	                UPDATE dbo.CRM_LinkMan 
	                SET BirthDay=dateadd(d,b.presumdays+datepart(d,a.LunarBirthDay),'1900-1-30')
	                FROM dbo.CRM_LinkMan AS a 
	                INNER JOIN dbo.CRM_SolarMonthData b ON a.IsSL = 0 AND a.LunarBirthDay IS NOT NULL AND datepart(m,a.LunarBirthDay) = b.monthid AND b.Leap=0  and b.yearid=@Year
                    
                    UPDATE dbo.CRM_DefaultLinkman 
	                SET BirthDay=dateadd(d,b.presumdays+datepart(d,a.LunarBirthDay),'1900-1-30')
	                FROM dbo.CRM_DefaultLinkman AS a 
	                INNER JOIN dbo.CRM_SolarMonthData b ON a.IsSL = 0 AND a.LunarBirthDay IS NOT NULL AND datepart(m,a.LunarBirthDay) = b.monthid AND b.Leap=0  and b.yearid=@Year
                    ");
                        // For contacts with IsSL 0 and a LunarBirthDay, the lunar month is matched
                        // to the non-leap CRM_SolarMonthData row of the current year, and BirthDay
                        // becomes '1900-1-30' plus that row's presumdays plus the lunar day; e.g.
                        // presumdays 40000 and day 15 give the base date plus 40015 days.
                        // CRM_LinkMan and CRM_DefaultLinkman are updated alike.
                        db.ExecuteNonQuery(cmd);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error("计算公历生日出错：" + ex.Message);
            }
        }

        /// <summary>
        /// 执行公共定时任务
        /// </summary>
        /// <param name="stateInfo"></param>
        public void execCommonTimeTask(object stateInfo)
        {
            try
            {
                // All the work is inside spCrm_CommonTimeTask; errors are only logged, and the
                // next run follows ten minutes later.
                db.ExecuteNonQuery(CommandType.StoredProcedure, "spCrm_CommonTimeTask");
            }
            catch (Exception ex)
            {
                Log.Error("执行公共定时任务出错：" + ex.Message);
            }
        }
        /// <summary>
        /// 取邮件数据
        /// </summary>
        /// <param name="par">收取参数</param>
        /// <param name="ErrMsg">返回收取结果或错误信息</param>
        /// <param name="ErrCode">错误代码 0正确收取  -1部分消息收取出错  -2 收取出错</param>
        private void GetEmail(MailReceiveParameter par, ref string ErrMsg, out int ErrCode)
        {
            // The client is disconnected in finally on every path, including the early return for
            // a missing attachment folder.
            POP3_Client pop = new POP3_Client();
            try
            {
                // Connect uses the account's server, port and SSL flag; a connect or login failure
                // lands in the outer catch with code -2.
                pop.Connect(par.Pop3Server, par.Port, par.EnabledSL);
                pop.Login(par.UserName, par.Pswd);
                // ErrCode starts at 0 and becomes -1 after any per-message failure, or -2 for
                // failures of the whole run.
                ErrCode = 0;
                // The attachment root must exist; no message is read otherwise.
                if (!Directory.Exists(par.AttachPath))
                {
                    ErrCode = -2;
                    ErrMsg = @"附件存放路径不存在！";
                    return;
                }

                string from, to, cc, bc, subject, date, content;
                StringBuilder attachFileNames = new StringBuilder();
                StringBuilder attachFileSizes = new StringBuilder();
                StringBuilder attachFileTypes = new StringBuilder();
                int messageSize;

                bool errFlag = false;
                int errCount = 0; //出错封数

                #region 获得收邮件存放的目录
                // Makes the root end in a backslash before paths are combined with it.
                if (par.AttachPath[par.AttachPath.Length - 1] != '\\')
                    par.AttachPath += "\\";
                // The virtual upload folder defaults to '/UploadFolder/' and is replaced by the
                // FileFolder appSetting of a Web.config found in the attachment root.
                string setConfig = Path.Combine(par.AttachPath, "Web.config");
                string attachReceiveAddress = "/UploadFolder/";
                if (File.Exists(setConfig))
                {
                    ConfigXmlDocument doc = new ConfigXmlDocument();
                    doc.Load(setConfig);
                    XmlNode fileFolderVirAddress = doc.SelectSingleNode("configuration/appSettings/add[@key=\"FileFolder\"]");
                    if (fileFolderVirAddress != null && fileFolderVirAddress.Attributes["value"] != null)
                    {
                        attachReceiveAddress = fileFolderVirAddress.Attributes["value"].Value;
                    }
                }
                // Adds a dated Mail subfolder; e.g. '/UploadFolder/' becomes '/UploadFolder/Mail/'
                // followed by the yyyyMMdd date and a '/'.
                attachReceiveAddress = string.Format("{0}/Mail/{1}/", attachReceiveAddress.TrimEnd(new char[] { '/' }), DateTime.Now.ToString("yyyyMMdd"));
                // The physical folder mirrors the virtual one under the root, e.g.
                // UploadFolder\Mail\ plus the dated folder, and is created when missing.
                string attachSaveAddress = Path.Combine(par.AttachPath, attachReceiveAddress.TrimStart(new char[] { '/' }).Replace("/", "\\"));
                if (!Directory.Exists(attachSaveAddress))
                {
                    Directory.CreateDirectory(attachSaveAddress);
                }
                #endregion
                // Lookup used to skip messages already stored for this mail account, keyed by the
                // POP3 UID.
                DbCommand cmdExist = db.GetSqlStringCommand("select 1 from CRM_ExPanMailBox where MailSettingID=@MailSettingID and UniqueId=@UniqueId");
                db.AddInParameter(cmdExist, "MailSettingID", DbType.Int32, par.MailAccountID);
                db.AddInParameter(cmdExist, "UniqueId", DbType.AnsiString);
                // spCRM_SaveOutMail is prepared once with the receiver, account, mail type 1 and
                // virtual path fixed; the per-message fields are set inside the loop.
                DbCommand Cmd = db.GetStoredProcCommand("spCRM_SaveOutMail");
                db.AddInParameter(Cmd, "ReciveTypeID", DbType.AnsiString, par.EmployeeTypeId);
                db.AddInParameter(Cmd, "MailCountID", DbType.Int32, par.MailAccountID);//EmailId
                db.AddInParameter(Cmd, "Subject", DbType.AnsiString);
                db.AddInParameter(Cmd, "Content", DbType.String);
                db.AddInParameter(Cmd, "ReciveMan", DbType.String);
                db.AddInParameter(Cmd, "SendDate", DbType.AnsiString);
                db.AddInParameter(Cmd, "SendMan", DbType.AnsiString);
                db.AddInParameter(Cmd, "MailType", DbType.Int32, 1);//1为收邮件
                db.AddInParameter(Cmd, "MailSize", DbType.Int32);
                db.AddInParameter(Cmd, "CcListAddress", DbType.String);
                db.AddInParameter(Cmd, "BcListAddress", DbType.String);
                db.AddInParameter(Cmd, "AttachFileNames", DbType.String);
                db.AddInParameter(Cmd, "AttachVirPath", DbType.AnsiString, attachReceiveAddress);
                db.AddInParameter(Cmd, "AttachFileNamesSize", DbType.String);
                db.AddInParameter(Cmd, "AttachFileNamesContentType", DbType.String);
                db.AddInParameter(Cmd, "AllAttachFiles", DbType.String);
                db.AddInParameter(Cmd, "UniqueId", DbType.String);
                StringBuilder attachFiles = new StringBuilder();
                int successCount = 0;
                // Messages are handled one at a time; a failure in one is appended to ErrMsg and
                // counted, and the loop moves on to the next.
                foreach (POP3_ClientMessage pop3message in pop.Messages)
                {
                    try
                    {
                        db.SetParameterValue(cmdExist, "UniqueId", pop3message.UID);
                        // Already-saved UIDs are skipped and counted neither as success nor as
                        // error.
                        if (db.ExecuteScalar(cmdExist) != null)
                        {
                            continue;
                        }
                        var uid = pop3message.UID;
                        // The raw bytes give the stored mail size and are parsed into a
                        // Mail_Message.
                        byte[] data = pop3message.MessageToByte();
                        messageSize = data.Length;
                        Mail_Message msg = Mail_Message.ParseFromByte(data);
                        // Only the first From address is kept; To, Cc and Bcc are joined with ';'
                        // and become empty when absent.
                        if (msg.From != null && msg.From.Count > 0)
                        {
                            from = msg.From[0].Address;
                        }
                        else
                        {
                            from = string.Empty;
                        }
                        if (msg.To != null && msg.To.Count > 0)
                        {
                            to = string.Join(";", (from ff in msg.To.Cast<LumiSoft.Net.Mail.Mail_t_Address>() select ff.ToString()));
                        }
                        else
                        {
                            to = string.Empty;
                        }
                        if (msg.Cc != null && msg.Cc.Count > 0)
                        {
                            cc = string.Join(";", (from ff in msg.Cc.Cast<LumiSoft.Net.Mail.Mail_t_Address>() select ff.ToString()));
                        }
                        else
                        {
                            cc = string.Empty;
                        }
                        if (msg.Bcc != null && msg.Bcc.Count > 0)
                        {
                            bc = string.Join(";", (from ff in msg.Bcc.Cast<LumiSoft.Net.Mail.Mail_t_Address>() select ff.ToString()));
                        }
                        else
                        {
                            bc = string.Empty;
                        }

                        // A blank subject is stored as a fixed placeholder text.
                        subject = string.IsNullOrWhiteSpace(msg.Subject) ? "空主题" : msg.Subject;
                        date = msg.Date.ToString();

                        // The HTML body is preferred, plain text is wrapped in pre tags, and a
                        // mail with neither gets empty content.
                        if (!string.IsNullOrWhiteSpace(msg.BodyHtmlText))
                        {
                            content = msg.BodyHtmlText;
                        }
                        else if (!string.IsNullOrWhiteSpace(msg.BodyText))
                        {
                            content = "<pre>" + msg.BodyText + "<pre>";
                        }
                        else
                        {
                            content = "";
                        }

                        // The four builders are reused across messages and cleared here before
                        // this message's parts are added.
                        attachFiles.Clear();//文件路径
                        attachFileNames.Clear();//文件名
                        attachFileSizes.Clear();//文件大小
                        attachFileTypes.Clear();//文件类型

                        string attachName = string.Empty;
                        int attachCount = 0;
                        // Walks attachments and inline parts; only single-part bodies are written
                        // to disk.
                        foreach (MIME_Entity entity in msg.GetAttachments(true, true))
                        {
                            // Each saved part gets a GUID file name, so files from different mails
                            // never share a name.
                            if (entity.Body is MIME_b_SinglepartBase)
                            {
                                byte[] dataSP = ((MIME_b_SinglepartBase)entity.Body).Data;                                
                                attachName = Guid.NewGuid().ToString();
                                if (entity.ContentDisposition != null
                                    && entity.ContentDisposition.DispositionType == LumiSoft.Net.MIME.MIME_DispositionTypes.Attachment)
                                {
                                    // Removes CR, LF and the literal 'FTN APAC FULL' from the file
                                    // name; a missing name becomes empty, so Path.GetExtension
                                    // gives '' and the GUID gets no extension.
                                    entity.ContentDisposition.Param_FileName = (entity.ContentDisposition.Param_FileName ?? "").Replace("\r", "").Replace("\n", "").Replace("FTN APAC FULL", "");
                                    // The saved file keeps the original extension, while the
                                    // original name itself is stored only in attachFileNames.
                                    attachName += Path.GetExtension(entity.ContentDisposition.Param_FileName);
                                    // The four lists are joined with CRLF, so line n of each list
                                    // describes the same file.
                                    if (attachCount > 0)
                                    {
                                        attachFileNames.Append("\r\n");
                                        attachFileNames.Append(entity.ContentDisposition.Param_FileName);
                                        attachFileSizes.Append("\r\n");
                                        attachFileSizes.Append(entity.ContentDisposition.Param_Size);
                                        attachFileTypes.Append("\r\n");
                                        attachFileTypes.Append(entity.Body.MediaType);
                                        attachFiles.Append("\r\n");
                                        attachFiles.Append(attachReceiveAddress + attachName);
                                    }
                                    else
                                    {
                                        attachFileNames.Append(entity.ContentDisposition.Param_FileName);
                                        attachFileSizes.Append(entity.ContentDisposition.Param_Size);
                                        attachFileTypes.Append(entity.Body.MediaType);
                                        attachFiles.Append(attachReceiveAddress + attachName);
                                    }

                                }
                                else if (entity.ContentDisposition == null
                                    && entity.ContentType != null
                                    || (entity.ContentDisposition != null
                                    && entity.ContentDisposition.DispositionType == LumiSoft.Net.MIME.MIME_DispositionTypes.Inline))
                                {
                                    // Inline parts, and parts with a content type but no
                                    // disposition, take an extension from their media type instead
                                    // of a file name.
                                    attachName += MIME_Utils.GetExtension(entity.ContentType.TypeWithSubtype);
                                    entity.ContentID = string.IsNullOrWhiteSpace(entity.ContentID) ? "" : entity.ContentID.Replace("<", "").Replace(">", "");
                                    // Rewrites the part's cid: reference in the HTML to '~' plus
                                    // the virtual path, so the stored page loads the saved copy.
                                    content = content.Replace("cid:" + entity.ContentID, "~" + attachReceiveAddress + attachName);
                                }
                                else
                                    continue;
                                // Writes the decoded part data into the dated folder;
                                // FileMode.Create replaces any file of the same name.
                                using (FileStream fs = new FileStream(Path.Combine(attachSaveAddress, attachName), FileMode.Create, FileAccess.ReadWrite))
                                {
                                    fs.Position = 0L;
                                    fs.Write(dataSP, 0, dataSP.Length);
                                    fs.Close();
                                    fs.Dispose();
                                }
                                // Counts every written part, inline ones included.
                                attachCount++;
                            }

                        }
                        // All fields are set on the shared command before it runs once for this
                        // message.
                        db.SetParameterValue(Cmd, "Subject", subject);
                        db.SetParameterValue(Cmd, "Content", content);
                        db.SetParameterValue(Cmd, "ReciveMan", to);
                        db.SetParameterValue(Cmd, "SendDate", date);
                        db.SetParameterValue(Cmd, "SendMan", from);
                        db.SetParameterValue(Cmd, "MailSize", messageSize);
                        db.SetParameterValue(Cmd, "CcListAddress", cc);
                        db.SetParameterValue(Cmd, "BcListAddress", bc);
                        db.SetParameterValue(Cmd, "AttachFileNames", attachFileNames.ToString());
                        db.SetParameterValue(Cmd, "AttachFileNamesSize", attachFileSizes.ToString());
                        db.SetParameterValue(Cmd, "AttachFileNamesContentType", attachFileTypes.ToString());
                        db.SetParameterValue(Cmd, "AllAttachFiles", attachFiles.ToString());
                        // The UID is stored so the lookup above skips this message on later runs.
                        db.SetParameterValue(Cmd, "UniqueId", uid);
                        db.ExecuteNonQuery(Cmd);
                        //删除邮件
                        if (par.DelFromServer)
                        {
                            // Only marks the message; POP3 removes marked messages when the
                            // session is closed normally.
                            pop3message.MarkForDeletion();//将邮件标注为删除状态
                        }
                        // Counted only after the save succeeded.
                        successCount++;
                    }
                    catch (Exception err)
                    {
                        // Each failure appends its text after a '<br>' separator.
                        ErrMsg = ErrMsg + "<br>" + err.Message;
                        errFlag = true;
                        errCount++;
                    }
                }
                // Summary text, e.g. 5 saved and 2 failed report 7 mails, 2 with errors, followed
                // by the collected messages; with no failure only the saved count is reported.
                if (errFlag)
                {
                    ErrCode = -1;
                    ErrMsg = "接收邮件" + (successCount + errCount).ToString() + "封,其中" + errCount.ToString() + "有错误发生,错误消息如下:<br>" + ErrMsg;
                }
                else
                {
                    ErrMsg = "接收邮件" + successCount + "封，没有错误发生!";
                }
            }
            catch (Exception err)
            {
                // A whole-run failure replaces any partial text with the exception message and
                // sets code -2.
                ErrMsg = "收邮件发生错误" + err.Message;
                ErrCode = -2;
            }
            finally
            {
                // Disconnects even after a failed connect or login.
                pop.Disconnect();
                pop = null;
            }
        }
         
        /// <summary>
        /// 发送邮件
        /// </summary>
        /// <param name="par">发送参数</param>
        /// <param name="ErrMsg">返回错误信息,只有ErrCode为-2时才有意义</param>
        /// <param name="ErrCode">错误代码0正确发送 -2发送失败</param>
        private void SendEmail(MailSendParameter par, ref string ErrMsg, out int ErrCode)
        {
            // Starts as success; the catch replaces both code and message.
            ErrCode = 0;
            ErrMsg = string.Format("【{0}】邮箱发送【{1}】邮件成功。", par.EmailAddress, string.IsNullOrWhiteSpace(par.Subject) ? "空主题" : par.Subject);
            // WebVirDir gets a trailing '/' ('/crm' becomes '/crm/', blank becomes '/'), and a
            // blank WebAppDir becomes a single backslash.
            par.WebVirDir = string.IsNullOrWhiteSpace(par.WebVirDir) ? "/" : (Regex.IsMatch(par.WebVirDir, @"/$") ? par.WebVirDir : par.WebVirDir + "/");
            par.WebAppDir = string.IsNullOrWhiteSpace(par.WebAppDir) ? @"\" : par.WebAppDir;
            // Connect runs before the try, so a connection failure propagates to ExecuteEmailTask,
            // whose catch records code -2.
            SMTP_Client smtpclient = new SMTP_Client(par.IsHelo);
            smtpclient.Connect(par.SMTPServer, par.Port, par.EnabledSL);
            try
            {
                List<string> toList = new List<string>();
                List<string> ccList = new List<string>();
                List<string> bcList = new List<string>();
                // Address lists are split on ';' with blank entries dropped; the same is done for
                // Cc and Bcc.
                if (!string.IsNullOrWhiteSpace(par.ToAddress))
                {
                    toList = (from str in par.ToAddress.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                              where !string.IsNullOrWhiteSpace(str)
                              select str).ToList();
                }
                if (!string.IsNullOrWhiteSpace(par.CcListAddress))
                {
                    ccList = (from str in par.CcListAddress.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                              where !string.IsNullOrWhiteSpace(str)
                              select str).ToList();
                }
                if (!string.IsNullOrWhiteSpace(par.BcListAddress))
                {
                    bcList = (from str in par.BcListAddress.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                              where !string.IsNullOrWhiteSpace(str)
                              select str).ToList();
                }
                // CoObjectMailAddress adds further To recipients.
                if (!string.IsNullOrWhiteSpace(par.CoObjectMailAddress))
                {
                    toList.AddRange((from str in par.CoObjectMailAddress.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                                     where !string.IsNullOrWhiteSpace(str)
                                     select str).ToList());
                }
                //收件人为空时将抄送人作为收件人
                if (toList.Count == 0 && ccList.Count > 0)
                {
                    toList.Add(ccList[0]);
                }
                //收件人和抄送人都为空时将暗抄送人作为收件人
                if (toList.Count == 0 && bcList.Count > 0)
                {
                    toList.Add(bcList[0]);
                }

                // With no recipient at all the exception below turns into code -2 in the catch.
                if (toList.Count == 0)
                    throw new Exception("没有指定邮件的接收者。");
                //Mail_Message
                Mail_Message msg = new Mail_Message();
                // The sender is the employee's name and address, and the date is the local send
                // time.
                msg.Subject = par.Subject;
                msg.MimeVersion = "1.0";
                // A fresh message id is generated for every send.
                msg.MessageID = MIME_Utils.CreateMessageID();
                msg.Date = System.DateTime.Now;//发信日期
                msg.From = new Mail_t_MailboxList();
                msg.From.Add(new Mail_t_Mailbox(par.EmployeeName, par.EmailAddress));
                msg.To = new Mail_t_AddressList();
                foreach (string s in toList)
                {
                    msg.To.Add(new Mail_t_Mailbox(null, s));
                }
                if (ccList.Count > 0)
                {
                    msg.Cc = new Mail_t_AddressList();

                    foreach (string s in ccList)
                    {
                        msg.Cc.Add(new Mail_t_Mailbox(null, s));
                    }
                }
                if (bcList.Count > 0)
                {
                    msg.Bcc = new Mail_t_AddressList();

                    foreach (string s in bcList)
                    {
                        msg.Bcc.Add(new Mail_t_Mailbox(null, s));
                    }
                }
                // The body is multipart/mixed with a GUID-based boundary, holding inline images,
                // the HTML part and attachments, in that order.
                MIME_h_ContentType contentDescr = new MIME_h_ContentType(MIME_MediaTypes.Multipart.mixed);
                contentDescr.Param_Boundary = Guid.NewGuid().ToString().Replace('-', '.');
                MIME_b_MultipartMixed mainPart = new MIME_b_MultipartMixed(contentDescr);
                msg.Body = mainPart;
                //处理HTML中图片加附件
                Regex reg = new Regex(ImageReg);
                // Collects distinct src values from the HTML in order of appearance.
                Match match = reg.Match(par.Content);
                if (match.Success)
                {
                    List<string> filelist = new List<string>();
                    while (match.Success)
                    {
                        // Each src is kept once, so an image used twice is embedded once and
                        // String.Replace later rewrites every occurrence.
                        if (filelist.IndexOf(match.Groups["src"].Value) == -1)
                        {
                            filelist.Add(match.Groups["src"].Value);
                        }
                        match = match.NextMatch();
                    }
                    RegexOptions options = ((RegexOptions.IgnoreCase | RegexOptions.Multiline));

                    foreach (string url in filelist)
                    {
                        var text = string.Empty;
                        // The URL is lowercased before it is turned into a file path.
                        var phyurl = url.ToLower();
                        if (!phyurl.StartsWith("http://"))
                        {
                            phyurl = Regex.Replace(phyurl, @"\b(..\/)+\b", "~/", options);
                            phyurl = Regex.Replace(phyurl, "~/", "", options);
                            text = Path.Combine(par.WebAppDir, phyurl.Replace("/", @"\"));
                            
                            // The file is embedded only when it exists and IsPathUnder confirms it
                            // resolves inside WebAppDir.
                            if (text != string.Empty && IsPathUnder(text, par.WebAppDir) && File.Exists(text))
                            {
                                MIME_Entity entity = new MIME_Entity();
                                entity.ContentDisposition = new MIME_h_ContentDisposition(MIME_DispositionTypes.Inline);
                                // A random content id ending in a fixed domain part identifies the
                                // inline image.
                                entity.ContentID = Guid.NewGuid().ToString().Replace("-", "")+"@zalvoliowy";
                                MIME_b_Image body = new MIME_b_Image(MIME_Utils.GetMimeType(text));
                                entity.Body = body;
                                body.SetDataFromFile(text, MIME_TransferEncodings.Base64);
                                mainPart.BodyParts.Add(entity);
                                // The HTML refers to the image as 'cid:' plus the bare id.
                                par.Content = par.Content.Replace(url, "cid:" + entity.ContentID);
                                // Only after the HTML is rewritten is the header value wrapped in
                                // angle brackets, so the cid: reference and the Content-ID header
                                // take their different forms.
                                entity.ContentID = string.Format("<{0}>", entity.ContentID);
                            }
                        }
                    }
                }
                // The HTML part follows the images and is encoded quoted-printable in UTF-8.
                MIME_Entity entityBody = new MIME_Entity();
                MIME_b_Text subpart = new MIME_b_Text(MIME_MediaTypes.Text.html);
                entityBody.Body = subpart;
                // par.Content already has local image URLs replaced by cid references at this
                // point.
                subpart.SetText(MIME_TransferEncodings.QuotedPrintable, System.Text.Encoding.UTF8, par.Content);
                mainPart.BodyParts.Add(entityBody);
                //添加带附件的邮件
                if (!par.IsCoMail)
                {
                    // Regular mails take attachments from CRM_UploadFile rows linked to the mail
                    // id; co-mails use the path list in AttachFiles instead.
                    using (IDataReader dr = db.ExecuteReader(CommandType.Text, "select FilePath,fileName from CRM_UploadFile where Coobject='OutEmail' and CoObjectTypeID='" + par.EmailID.ToString() + "'"))
                    while (dr.Read())
                    {
                        string attachFile = dr["FilePath"].ToString();
                        if (!string.IsNullOrWhiteSpace(attachFile))
                        {
                            // Stored paths are made relative (slashes to backslashes, leading
                            // backslash removed) and resolved under WebAppDir; e.g.
                            // '/Upload/x.doc' becomes WebAppDir plus 'Upload\x.doc'. Missing files
                            // are skipped.
                            attachFile = attachFile.Replace("/", @"\");
                            if (attachFile.StartsWith(@"\"))
                            {
                                attachFile = attachFile.Substring(1);
                            }
                            attachFile = Path.Combine(par.WebAppDir, attachFile);
                            if (File.Exists(attachFile))
                            {
                                // The display name is the stored fileName, or the name on disk
                                // when that column is NULL.
                                var fileName = dr["fileName"] == DBNull.Value ? (new FileInfo(attachFile)).Name : dr["fileName"].ToString();
                                mainPart.BodyParts.Add(MIME_Message.CreateAttachment(new FileStream(attachFile, FileMode.Open), fileName));
                            }
                        }
                    }
                }
                else if (par.AttachFiles.Length > 0)
                {

                    foreach (string s in par.AttachFiles)
                    {
                        if (!string.IsNullOrWhiteSpace(s))
                        {
                            // AttachFiles entries may start with '~', which is trimmed before the
                            // same resolution under WebAppDir.
                            var attachFile = s.TrimStart(new char[] { '~' }).Replace("/", @"\");
                            if (attachFile.StartsWith(@"\"))
                            {
                                attachFile = attachFile.Substring(1);
                            }
                            attachFile = Path.Combine(par.WebAppDir, attachFile);
                            if (File.Exists(attachFile))
                            {
                                mainPart.BodyParts.Add(MIME_Message.CreateAttachment(attachFile));
                            }
                        }
                    }
                }

                // The whole message is serialised to memory first, so its length can be announced
                // in MAIL FROM.
                using (MemoryStream stream = new MemoryStream())
                {
                    // Bcc is cleared before serialisation so the header is not part of the sent
                    // copy; bcList still supplies envelope recipients below.
                    msg.Bcc = null;
                    // Headers use Q-encoded UTF-8 words; the stream is rewound before it is sent.
                    msg.ToStream(stream, new MIME_Encoding_EncodedWord(MIME_EncodedWordEncoding.Q, System.Text.Encoding.UTF8), System.Text.Encoding.UTF8);
                    stream.Position = 0L;
                    smtpclient.EhloHelo(par.SMTPServer);
                    // STARTTLS is used only when the connection is not already SSL and the server
                    // lists that feature; authentication follows, over the upgraded channel.
                    if (!par.EnabledSL && smtpclient.EsmtpFeatures != null && smtpclient.EsmtpFeatures.Any(f => f != null && f.Trim().Equals("STARTTLS", StringComparison.OrdinalIgnoreCase)))
                    {
                        smtpclient.StartTLS();
                    }
                    if (par.Authenticate)
                    {
                        // Uses the strongest mechanism the server offers for these credentials.
                        smtpclient.Auth(smtpclient.AuthGetStrongestMethod(par.AuthUuserName, par.AuthPwd));
                    }
                    // The envelope sender is the From address, given with the message size.
                    smtpclient.MailFrom(msg.From[0].Address, stream.Length);
                    // Issues one RCPT TO per address across To, Cc and Bcc, with duplicates
                    // removed case-insensitively, so the same address differing only in case is
                    // sent once.
                    foreach (string address in toList.Concat(ccList).Concat(bcList).Distinct(StringComparer.OrdinalIgnoreCase))
                    {
                        smtpclient.RcptTo(address);
                    }
                    smtpclient.SendMessage(stream);
                }
            }
            catch (Exception err)
            {
                // Any failure from building or sending gives code -2 and a message naming the
                // mailbox, the subject and the error.
                ErrMsg = string.Format("【{0}】邮箱发送【{1}】邮件失败:{2}。", par.EmailAddress, string.IsNullOrWhiteSpace(par.Subject) ? "空主题" : par.Subject, err.Message);
                ErrCode = -2;
            }
            finally
            {
                // Disconnects whether sending succeeded or not.
                smtpclient.Disconnect();
            }
        }

        /// <summary>
        /// Returns true only when path resolves inside baseDir; any exception from GetFullPath
        /// gives false.
        /// </summary>
        private static bool IsPathUnder(string path, string baseDir)
        {
            try
            {
                // The root gets exactly one trailing separator, so a base of 'C:\web' does not
                // accept 'C:\webold\x' as a prefix match.
                string root = Path.GetFullPath(baseDir.Replace('\\', Path.DirectorySeparatorChar)).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                return Path.GetFullPath(path.Replace('\\', Path.DirectorySeparatorChar)).StartsWith(root, StringComparison.OrdinalIgnoreCase);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Returns at most ten queued WeiXin messages in id order, or null after logging an error.
        /// </summary>
        public DataTable GetWeiXinMessageData()
        {
            try
            {
                // The ten-row limit bounds the work done in one DoWeiXinMessageTask tick;
                // remaining rows wait for later ticks.
                using (DbCommand cmd = db.GetSqlStringCommand("SELECT top 10 * from crm_WeiXinMessage order by id "))
                {
                    return db.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (Exception ex)
            {
                Log.Error(string.Format("{0}\r\n{1}", "取微信提醒消息发送错误", ex));
            }
            return null;
        }
        /// <summary>
        /// Removes one queued message by id; errors are logged and not rethrown.
        /// </summary>
        public void DelWeiXinMessageData(int id)
        {
            try
            {
                using (DbCommand cmd = db.GetSqlStringCommand("delete crm_WeiXinMessage where id=@id "))
                {
                    db.AddInParameter(cmd, "id", DbType.Int32, id);
                    db.ExecuteNonQuery(cmd);
                }
            }
            catch (Exception ex)
            {
                Log.Error(string.Format("{0}\r\n{1}", "删除微信消息发生错误", ex));
            }
        }
        /// <summary>
        /// Reads the callback base URL and makes sure it ends in '/'; an empty result becomes '/',
        /// and a failure returns null.
        /// </summary>
        private string GetWeiXinCallBackBaseUrl()
        {
            try
            {
                using (DbCommand cmd = db.GetSqlStringCommand("select CallBackBaseUrl from CRM_WeiXinCompany"))
                {
                    string url = Convert.ToString(db.ExecuteScalar(cmd));
                    // The trailing slash lets GetWeiXinUrl append 'mp/...' directly.
                    if (!url.EndsWith("/"))
                    {
                        url = url + "/";
                    }
                    return url;
                }
            }
            catch (Exception ex)
            {
                Log.Error(string.Format("{0}\r\n{1}", "取微信回调地址发生错误", ex));
            }
            return null;
        }
        /// <summary>
        /// Joins each app with its company row to add CorpSecret, filtered by appkey.
        /// </summary>
        private DataTable SelectAppInfo(string appkey)
        {
            using (DbCommand cmd = db.GetSqlStringCommand(@"select a.*,b.CorpSecret from CRM_WeiXinApp AS a
                                                                        INNER JOIN dbo.CRM_WeiXinCompany AS b ON a.CorpID = b.CorpID AND a.appkey=@appkey"))
            {
                db.AddInParameter(cmd, "appkey", DbType.String, appkey);
                return db.ExecuteDataSet(cmd).Tables[0];
            }
        }
        /// <summary>
        /// 根据Key获取一个应用
        /// </summary>
        /// <param name="appKey"></param>
        /// <returns></returns>
        private CRMWeiXinAppInfo GetAppInfo(string appKey)
        {
            // Maps the first matching row to CRMWeiXinAppInfo, or returns null when none matches.
            DataTable dt = SelectAppInfo(appKey);
            if (dt != null && dt.Rows.Count > 0)
            {
                // Text fields for corp id, token and secret are trimmed; ID and AppID must parse
                // as integers or this throws.
                CRMWeiXinAppInfo App = new CRMWeiXinAppInfo()
                {
                    ID = Convert.ToInt32(dt.Rows[0]["ID"].ToString()),
                    WeiXinAppID = Convert.ToInt32(dt.Rows[0]["AppID"].ToString()),
                    WeiXinAppName = dt.Rows[0]["AppName"].ToString(),
                    WeiXinAppDesscription = dt.Rows[0]["AppDesscription"].ToString(),
                    WeiXinAppLogic = dt.Rows[0]["AppLogic"].ToString(),
                    WeiXinAppEncodingAESKey = dt.Rows[0]["AppEncodingAESKey"].ToString(),
                    WeiXinCorID = dt.Rows[0]["CorpID"].ToString().Trim(),
                    WeiXinAppToken = dt.Rows[0]["AppToken"].ToString().Trim(),
                    WeiXinAppKey = dt.Rows[0]["AppKey"].ToString(),
                    WeiXinAppSecret = dt.Rows[0]["CorpSecret"].ToString().Trim(),
                };
                return App;
            }
            return null;
        }
        /// <summary>
        /// 微信URL地址
        /// </summary>
        /// <param name="AppName"></param>
        /// <param name="actioname"></param>
        /// <param name="controllername"></param>
        /// <param name="parameter"></param>
        /// <returns></returns>
        private string GetWeiXinUrl(string AppName, string actioname, string controllername, List<KeyValuePair<string, string>> parameter = null)
        {
            // An empty action gives an empty string; a missing base URL gives null after logging,
            // and callers treat both as no link.
            if (string.IsNullOrEmpty(actioname)) return string.Empty;

            // _weixincallbackurl is set only in GetConfig when WeiXin is enabled.
            if (string.IsNullOrEmpty(_weixincallbackurl))
            {
                Log.Error("无效的CRM访问路径");
                return null;
            }
            // Leading '~' and '/' are removed from the action so the path has no double slash.
            actioname = actioname.TrimStart(new char[] { '~', '/' });
            string querystr = string.Empty;
            // Builds 'key=value' pairs joined by '&' with URL-encoded values, e.g. typeid 7 gives
            // '?typeid=7'.
            if (parameter != null && parameter.Count > 0)
            {
                parameter.ForEach(item =>
                {
                    if (!string.IsNullOrEmpty(querystr))
                    {
                        querystr += "&";
                    }
                    querystr += string.Format("{0}={1}", item.Key, System.Web.HttpUtility.UrlEncode(item.Value));
                });
                querystr = "?" + querystr;
            }

            // The result is the base plus 'mp/controller/action/app/' plus the query, e.g. the
            // base followed by 'mp/WeiXinApp_Remind/RemindDetail/CRM/?typeid=7'.
            return string.Format(@"{0}{1}/{2}/{3}/{4}/{5}", _weixincallbackurl, "mp", controllername, actioname, AppName, querystr);
        }
        /// <summary>
        /// 返回微信图文消息的URL地址
        /// </summary>
        /// <param name="pagepath"></param>
        /// <param name="parameter"></param>
        /// <returns></returns>
        protected string MakeWeiXinNewsSourceUrl(string pagepath, List<KeyValuePair<string, string>> parameter = null)
        {
            // Returns pagepath unchanged when it is empty or no parameter list is given; an empty
            // but non-null list still appends a bare '?'.
            if (string.IsNullOrEmpty(pagepath) || parameter == null) return pagepath;
            string querystr = string.Empty;
            parameter.ForEach(item =>
            {
                if (!string.IsNullOrEmpty(querystr)) querystr += "&";
                querystr += string.Format("{0}={1}", item.Key, System.Web.HttpUtility.UrlEncode(item.Value));
            });
            querystr = "?" + querystr;
            // The query always follows a slash: 'page' becomes 'page/?a=1' and 'page/' becomes
            // 'page/?a=1'.
            if (pagepath.EndsWith("/"))
            {
                return pagepath + string.Format("{0}", querystr);
            }
            else
            {
                return pagepath + string.Format(@"/{0}", querystr);
            }
        }

        /// <summary>
        /// Sends one news card through the message app; every guard and API error is only logged,
        /// never thrown.
        /// </summary>
        public void SendAppGraphicMessage(CRMWeiXinNewsInfo info)
        {
            if (!_EnabledWeiXin)
            {
                Log.Error("微信没有启用");
                return;
            }
            // Needs at least one recipient.
            if (info == null || info.toUser == null || info.toUser.Count == 0)
            {
                Log.Error("微信参数不对");
                return;
            }

            if (_messageweixinapp == null)
            {
                Log.Error("微信消息应用无效");
                return;
            }
            // A news message with exactly one article; recipients are joined with '|'.
            WeiXinSendNewsMessage newsMessage = new WeiXinSendNewsMessage();
            newsMessage.agentid = _messageweixinapp.AppInfo.WeiXinAppID;
            // toUser entries are used as given, so a list built from 'a,b' is sent as 'a|b'.
            newsMessage.touser = string.Join("|", info.toUser);
            newsMessage.news = new WeiXinSendNewsArticle();
            newsMessage.news.articles = new List<WeiXinSendNewsArticleItem>();
            newsMessage.news.articles.Add(new WeiXinSendNewsArticleItem
            {
                title = info.Title,
                description = info.messagecontent,
                url = MakeWeiXinNewsSourceUrl(info.JumpPageUrl, info.Parameter),
                picurl = info.picurl,
            });
            // Sends with the message app's access token; a non-zero errcode is logged as mapped
            // text and not retried.
            WeiXinErrResult result = WeiXinAppMessageManager.SendMessage(_messageweixinapp.AccessToken.Access_Token, newsMessage);
            if (result.errcode != 0)
            {
                Log.Error("发送微信消息发生错误：<br/>" + WeiXinErrCodeMessageMap.getErrMsg(result.errcode));
            }
        }
        /// <summary>
        /// 发送微信提醒消息
        /// </summary>
        /// <param name="stateInfo"></param>
        private void DoWeiXinMessageTask(object stateInfo)
        {
            // Returns before taking the lock when WeiXin is disabled, and logs this on every tick.
            if (!_EnabledWeiXin)
            {
                Log.Error("微信没有启用");
                return;
            }
            // Held for the whole batch so overlapping ticks wait instead of processing the same
            // rows.
            lock (_weixinmessagelockob)
            {
                try
                {
                    DataTable dt = GetWeiXinMessageData();
                    if (dt != null)
                    {
                        foreach (var dr in dt.Rows.Cast<DataRow>())
                        {
                            // ObjectType must name a CrmBizObjectType; a bad value throws, the
                            // catch ends this batch, and the remaining rows wait for the next
                            // tick.
                            CrmBizObjectType typeId = (CrmBizObjectType)Enum.Parse(typeof(CrmBizObjectType), dr["ObjectType"].ToString());
                            CRMWeiXinNewsInfo info = null;
                            #region 任务相干的
                            // Only workflow task rows produce a message; rows of other types are
                            // deleted without sending.
                            if (typeId == CrmBizObjectType.WF_Task)
                            {
                                info = (new CRMWeiXinNewsInfo()
                                {
                                    AppKey = "WeiXinApp_Message",
                                    JumpPageUrl = GetWeiXinUrl(AppType.CRM.ToString(), "RemindDetail", "WeiXinApp_Remind", new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>("typeid", dr["ObjectTypeID"].ToString()) }),
                                });
                                // A null or empty jump URL skips the send, but the row is still
                                // deleted below.
                                if (!string.IsNullOrEmpty(info.JumpPageUrl))
                                {
                                    info.messagecontent = dr["MessageContent"].ToString();
                                    info.Title = dr["Title"].ToString();
                                    // The toUser column is a comma-separated list of recipients.
                                    info.toUser = dr["toUser"].ToString().Split(new char[] { ',' }).ToList();
                                    SendAppGraphicMessage(info);
                                }
                            }
                            #endregion 
                            // The row is deleted after handling even when the API reported an
                            // error, so a failed message is not retried.
                            DelWeiXinMessageData(Convert.ToInt32(dr["id"]));
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.Error(ex);
                }
            }
        }
        #endregion
        #region 静态方法
        /// <summary>
        /// One argument selects the mode, case-insensitively: /I installs, /U stops and then
        /// uninstalls, /R runs in the console, /S runs as a service; anything else prints help.
        /// </summary>
        public static void Main(string[] args)
        {
            // Zero or several arguments also print help.
            if (args.Length == 1)
            {
                switch (args[0].ToUpper())
                {
                    case "/I":
                        serviceInstall();
                        break;

                    case "/U":
                        StopServcice();
                        serviceUninstall();
                        break;
                    case "/R":
                        runConsole();
                        break;
                    case "/S":
                        runService();
                        break;
                    default:
                        help();
                        break;
                }
            }
            else
            {
                help();
            }
        }
        /// <summary>
        /// 命令行提示
        /// </summary>
        private static void help()
        {
            // Does not list /s, the switch serviceInstall writes into the service command line.
            Console.WriteLine("命令行参数:");
            Console.WriteLine("\t/i\t安装服务");
            Console.WriteLine("\t/u\t卸载服务");
            Console.WriteLine("\t/r\t运行程序");
        }
        /// <summary>
        /// 运行服务
        /// </summary>
        private static void runService()
        {
            // Entry used when the service manager starts the process with /s.
            Log.Debug("启动" + ServiceConst.ServiceInfo.ScheduleTaskDisplayName + ".");
            ScheduleTaskService s = new ScheduleTaskService();
            Run(s);
        }

        /// <summary>
        /// 运行程序
        /// </summary>
        private static void runConsole()
        {
            // Runs the same start sequence as the service without the service manager.
            ScheduleTaskService s = new ScheduleTaskService();
            // Calls OnStart directly; the timers keep firing on pool threads until Enter is
            // pressed and the process exits.
            s.OnStart(null);
            Console.WriteLine("按回车键中止程序！");
            Console.ReadLine();
        }
        /// <summary>
        /// 卸载服务
        /// </summary>
        private static void serviceUninstall()
        {
            DirectServiceInstaller ds = new DirectServiceInstaller();
            try
            {
                // Prints the outcome; exceptions are logged only, not printed.
                bool b = ds.UnInstallService(ServiceConst.ServiceInfo.ScheduleTaskServiceName);
                if (b)
                {
                    Console.WriteLine(ServiceConst.ServiceInfo.ScheduleTaskDisplayName + "被卸载.");
                }
                else
                {
                    Console.WriteLine("卸载" + ServiceConst.ServiceInfo.ScheduleTaskDisplayName + "发生错误.");
                }
            }
            catch (Exception e)
            {
                Log.Error("卸载" + ServiceConst.ServiceInfo.ScheduleTaskDisplayName + "发生错误：" + e.Message);
            }
        }

        /// <summary>
        /// 安装服务
        /// </summary>
        private static void serviceInstall()
        {
            DirectServiceInstaller ds = new DirectServiceInstaller();
            try
            {
                // Registers the executable's quoted path followed by /s, so a start by the service
                // manager enters runService.
                bool b = ds.InstallService("\"" + Assembly.GetExecutingAssembly().Location + "\" /s", ServiceConst.ServiceInfo.ScheduleTaskServiceName,
                    ServiceConst.ServiceInfo.ScheduleTaskDisplayName, "云启CRM定时服务");
                if (b)
                {
                    Console.WriteLine(ServiceConst.ServiceInfo.ScheduleTaskDisplayName + "安装完成.");
                }
                else
                {
                    Console.WriteLine("安装" + ServiceConst.ServiceInfo.ScheduleTaskDisplayName + "服务发生错误.");
                }
            }
            catch (Exception e)
            {
                Log.Error("安装" + ServiceConst.ServiceInfo.ScheduleTaskDisplayName + "发生错误：" + e.Message);
            }
        }
        #endregion
        #region 实例方法区
        /// <summary>
        /// 设计需要的方法
        /// </summary>
        private void InitializeComponent()
        {
            this.CanPauseAndContinue = true;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components is never assigned in the shown code, so only base disposal takes effect.
            if (disposing)
            {
                if (components != null) components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// 启动服务
        /// </summary>
        /// <param name="args"></param>
        protected override void OnStart(string[] args)
        {
            // StartAll rethrows on failure, so the success line is logged only after all timers
            // were created.
            StartAll();
            Log.Debug(ServiceConst.ServiceInfo.ScheduleTaskDisplayName + "启动成功!");
        }

        /// <summary>
        /// 停止服务
        /// </summary>
        protected override void OnStop()
        {
            // Disposes the timers and drops the database and SMS references.
            StopAll();
        }

        /// <summary>
        /// 暂停服务
        /// </summary>
        protected override void OnPause()
        {
            // Pausing does the same as stopping; OnContinue rebuilds everything through StartAll.
            StopAll();
        }

        #region 实现方法区
        /// <summary>
        /// 停止所有的执行方法
        /// </summary>
        private void StopAll()
        {
            // Timer.Dispose() returns without waiting for callbacks already in progress.
            if (timerTaskCheck != null)
            {
                timerTaskCheck.Dispose();
                timerTaskCheck = null;
            }

            if (timerTaskCheckSync != null)
            {
                timerTaskCheckSync.Dispose();
                timerTaskCheckSync = null;
            }

            if (timerRoutine != null)
            {
                timerRoutine.Dispose();
                timerRoutine = null;
            }
            if (timerLoginInfo != null)
            {
                timerLoginInfo.Dispose();
                timerLoginInfo = null;
            }
            if (timerWorkFlow != null)
            {
                timerWorkFlow.Dispose();
                timerWorkFlow = null;
            }
            if (timerSystemAlertMsg != null)
            {
                timerSystemAlertMsg.Dispose();
                timerSystemAlertMsg = null;
            }

            if (timerClearObjectShare != null)
            {
                timerClearObjectShare.Dispose();
                timerClearObjectShare = null;

            }
            if (_birthDayTimer != null)
            {
                _birthDayTimer.Dispose();
                _birthDayTimer = null;
            }
            if (_commonTimer != null)
            {
                _commonTimer.Dispose();
                _commonTimer = null;
            }
            if (_weixinmessage != null)
            {
                _weixinmessage.Dispose();
                _weixinmessage = null;
            }

            // Dropping sms and db makes the next StartAll rebuild them in GetConfig.
            if (this.sms != null)
            {
                this.sms = null;
            }
            // Set last, after every timer is disposed, so no new tick is scheduled once it is
            // null.
            if (db != null)
            {
                db = null;
            }
        }

        /// <summary>
        /// 启动服务的方法
        /// </summary>
        private void StartAll()
        {
            try
            {
                // Configuration comes first because every callback uses db and the SMS settings.
                GetConfig();
                // Clearing both flags makes CheckMailTask and CheckSyncTask repeat their startup
                // reset after this start.
                lock (m_lock)
                {
                    iniStatus = false;
                }

                lock (sync_lock)
                {
                    syncIniStatus = false;
                }

                // Mail tasks are checked every 5 seconds after a 60-second delay.
                this.timerTaskCheck = new Timer(new TimerCallback(CheckMailTask), null, 60000, _checkInterval);
                // Sync tasks are checked each minute, first after six seconds.
                this.timerTaskCheckSync = new Timer(new TimerCallback(CheckSyncTask), null, 6000, 1000 * 60); //多长时间检查查看有没同步任务每分钟检查一次吧

                // The other timers start between 5 and 10 seconds apart, with periods from one
                // minute up to one hour.
                this.timerRoutine = new Timer(new TimerCallback(CheckRoutineTask), null, 5000, 1000 * 60); //每分钟刷新一次
                // Workflow timeouts every ten minutes.
                this.timerWorkFlow = new Timer(new TimerCallback(CheckWFOverTime), null, 6000, 10 * 1000 * 60); //每10分钟刷新一次

                // Expired share entries are cleared hourly.
                this.timerClearObjectShare = new Timer(new TimerCallback(CheckObjectShare), null, 8000, 60 * 1000 * 60);//每小时刷新一次

                // Hourly ticks mean the birthday recalculation runs 24 times on 1 January.
                this._birthDayTimer = new Timer(new TimerCallback(ConvertBirthDay), null, 9000, 60 * 1000 * 60);
                // The common procedure runs every ten minutes.
                this._commonTimer = new Timer(new TimerCallback(execCommonTimeTask), null, 10000, 10 * 60 * 1000);
                //每5分钟刷新一次
                this.timerLoginInfo = new Timer(new TimerCallback(ClearExpiredMessage), null, 5000, 5 * 1000 * 60);
                // Reminder SMS are checked every minute.
                this.timerSystemAlertMsg = new Timer(new TimerCallback(SendRemindMsg), null, 7000, 1 * 60 * 1000);
                // Queued WeiXin messages are processed every minute, at most ten per tick.
                this._weixinmessage= new Timer(new TimerCallback(DoWeiXinMessageTask), null, 6000, 1 * 60 * 1000);//每分钟检查
            }
            catch (Exception error)
            {
                // A GetConfig failure occurs before any timer exists; the rethrow makes OnStart,
                // OnContinue or the custom command fail.
                Log.Error("启动服务发生错误" + error.Message);
                throw;
            }
        }
        #endregion

        /// <summary>
        /// 继续执行
        /// </summary>
        protected override void OnContinue()
        {
            // Rereads configuration, so parameter changes made while paused apply once the service
            // resumes.
            StartAll();
        }

        /// <summary>
        /// 执行自定义命令
        /// </summary>
        /// <param name="command"></param>
        protected override void OnCustomCommand(int command)
        {
            base.OnCustomCommand(command);
            // Custom command 188 restarts all timers and reloads configuration without stopping
            // the service.
            if (command == 188)
            {
                StopAll();
                StartAll();
            }
        }

        /// <summary>
        /// 停止服务
        /// </summary>
        public static void StopServcice()
        {
            // Searches the installed services for the schedule service; nothing happens when it is
            // not found.
            ServiceController scheduleService = null;
            ServiceController[] services = ServiceController.GetServices();
            for (int i = 0; i < services.Length; i++)
            {
                // The name comparison ignores case.
                if (services[i].ServiceName.ToLower() == ServiceConst.ServiceInfo.ScheduleTaskServiceName.ToLower())
                {
                    scheduleService = services[i];
                    break;
                }
            }
            try
            {
                if (scheduleService != null)
                {
                    // ServiceController.Stop sends the request and returns without waiting for the
                    // stopped state; errors are logged only.
                    scheduleService.Stop();
                }
            }
            catch (Exception error)
            {
                Log.Error("停止服务发生错误" + error.Message);
            }
        }
        #endregion

        //工作流超时检查
        private bool isWF;
        /// <summary>
        /// 检查工作流超时
        /// </summary>
        /// <param name="stateInfo"></param>
        private void CheckWFOverTime(object stateInfo)
        {
            // Same busy-flag pattern as the other checkers; isWF is reset in finally.
            if (isWF)
                return;
            isWF = true;
            try
            {
                // The timeout rules live in spCRM_WFUpdateTimeout; this callback only triggers it
                // every ten minutes.
                DbCommand cmd = db.GetStoredProcCommand("spCRM_WFUpdateTimeout");
                db.ExecuteNonQuery(cmd);
            }
            catch (Exception ex)
            {
                Log.Error("检查工作流超时发生错误：" + ex.Message);
            }
            finally
            {
                isWF = false;
            }
        }
    }
}
