/*
 * Runs as a Windows service, or as a console program, that polls the CRM database on a set of
 * System.Threading timers and carries out the background work it finds there. This work is email
 * send/receive tasks, ERP data-sync tasks, routine-schedule, workflow-timeout and share-cleanup
 * procedures, login-message cleanup, a lunar-to-solar birthday update, SMS alerts and queued
 * WeChat messages. StartAll must call GetConfig before it creates any timer, because GetConfig
 * sets up db, the connection strings, the SMS service and the WeChat settings that every callback
 * reads. Most callbacks skip a tick while their previous run is still busy by using a per-job bool
 * flag, and they log exceptions rather than rethrow them. Task outcomes go back to
 * CRM_DispatchTask through spCRM_updateTaskStatus and spCRM_SaveTaskErrMsg.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Microsoft.Practices.EnterpriseLibrary.Data.Sql;
using System.ServiceProcess;
using System.IO;
using ZalvoLio.Frame.Config;
using ZalvoLio.Frame.Common;
using System.Xml;
using ZalvoLio.Frame.DataSync;
using ZalvoLio.Frame.BehindTask;
using System.Threading;
using LumiSoft.Net.Mail;
using LumiSoft.Net.MIME;
using ZalvoLio.Frame.Service.Installation;
using System.Configuration;
using ZalvoLio.Frame.SeviceIOC;
using Ninject;
using ZalvoLio.Frame.SMSService;
using System.Data.Common;
using System.Text.RegularExpressions;
using System.Web;
using ZalvoLio.Frame.WeixinQYH;
using ZalvoLio.Model.WeiXin;
using ZalvoLio.Frame.WeixinQYH.Model;
using ZalvoLio.Model;

namespace ZalvoLio.Frame.Service
{
    /// <summary>
    /// 任务计划服务。
    /// </summary>
    public class ScheduleTaskService : ServiceBase
    {
        // 定时任务服务配置文件
        public const string ScheduleServiceConfigFileName = "ScheduleServiceConfig.ini";
        /// <summary>
        /// Disposed in Dispose only when non-null; nothing in this class assigns it, so it stays
        /// null unless a designer-style initializer is added.
        /// </summary>
        private System.ComponentModel.Container components = null;
        #region 定时器定义
        /// <summary>
        /// Used only as the repeat period of the mail-task timer, so email tasks are polled every 5
        /// seconds once that timer's 60-second start delay has passed.
        /// </summary>
        private int _checkInterval = 5 * 1000;  //检查间隔  单位：毫秒
        /// <summary>
        /// Each timer field is created in StartAll and disposed and nulled in StopAll. Holding the
        /// reference in a field keeps the System.Threading.Timer from being garbage collected while
        /// the service runs.
        /// </summary>
        private Timer timerTaskCheck;
        private Timer timerTaskCheckSync;
        private Timer timerRoutine;
        private Timer timerLoginInfo;
        private Timer timerWorkFlow;
        private Timer timerSystemAlertMsg;
        private Timer timerClearObjectShare;
        private Timer _birthDayTimer;
        private Timer _commonTimer;        
        private Timer _weixinmessage;  // 定时增加微信定时发送消息判断
        #endregion

        /// <summary>
        /// Guards writes to iniStatus; sync_lock below guards syncIniStatus. The flags are read
        /// without these locks.
        /// </summary>
        private object m_lock = new object();
        private object sync_lock = new object();
        /// <summary>
        /// Set in the constructor to the INI file next to the executable; GetConfig reads the
        /// connection-file path from it when it exists.
        /// </summary>
        private string iniPath;
        private string m_constr;
        private string m_erpconstr;
        private Database db;
        /// <summary>
        /// Re-entrancy flag shared by CheckMailTask and CheckTaskForMasses: while one pass is
        /// running, a tick of either method returns at once.
        /// </summary>
        private bool isProcess = false;
        /// <summary>
        /// False until the one-time reset of mail tasks stuck at Status 1 succeeds; StartAll sets
        /// it back to false so each start repeats the reset.
        /// </summary>
        private bool iniStatus = false;
        /// <summary>
        /// Same role as iniStatus, but for the one-time cleanup of data-sync tasks in
        /// CheckSyncTask.
        /// </summary>
        private bool syncIniStatus = false;
        private bool isSyncProcess = false;
        /// <summary>
        /// Time of day in "HH:mm" form, taken from the AutoTime system parameter; CheckSyncTask
        /// splits it on ':' and compares it with the clock.
        /// </summary>
        private string _autoTime = string.Empty;
        /// <summary>
        /// Holds the sync implementation that ExecuteDataSyncTask created last; it is replaced for
        /// every task, inside that method's lock.
        /// </summary>
        private IDataSync DataSync;
        /// <summary>
        /// True only when the IsAuto system parameter equals "1", as read by GetXTAutoTime.
        /// </summary>
        private bool _autoSync;
        /// <summary>
        /// Resolved from a Ninject kernel in GetConfig, or null when the service config file is
        /// absent; when null, SendRemindMsg still runs the alert procedure but sends nothing.
        /// </summary>
        private ISMSService sms;
        private WeiXinApp _doworkweixinapp = null;  // 微信待办应用
        private object _weixinmessagelockob = new object();  // 微信消息发送用的锁
        private bool _EnabledWeiXin = false;  //是否启用微信
        private string _weixincallbackurl = string.Empty;  // 微信回调地址

        /// <summary>
        /// Only prepares the instance: the database and all settings are loaded later, when
        /// StartAll calls GetConfig.
        /// </summary>
        public ScheduleTaskService()
        {
            // Turns on CanPauseAndContinue, so the service control manager delivers OnPause and
            // OnContinue to this service.
            InitializeComponent();
            // 指定初始化参数
            this.iniPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ScheduleServiceConfigFileName);
            // 初始化日志组件
            Logging.Log.DebugEnabled = true;
            // Both debug and error logging are on for the whole process life.
            Logging.Log.ErrorEnabled = true;
        }

        #region 配置启动参数
        /// <summary>
        /// Finds the encrypted connection file, decrypts the CRM and ERP connection strings,
        /// creates db and then reads every database-backed setting. Because later steps query the
        /// database, db must be assigned before GetXTAutoTime, IniSMS, GetAppInfo and the other
        /// queries run. A missing connection file throws, and StartAll rethrows that, so the
        /// service fails to start.
        /// </summary>
        private void GetConfig()
        {
            // 优先从启动参数指定的INI读数据库连接参数文件路径，INI不存在则按默认路径读取
            string dbconstrfilepath = "";
            // With the INI present, the path comes from key FileName in section Config; if that
            // key is missing the empty path fails the existence check below.
            if (System.IO.File.Exists(iniPath))   // 指定启动参数
            {
                IniFile ini = new IniFile(iniPath);
                dbconstrfilepath = ini.GetString("Config", "FileName", "");
            }
            else   // 根据默认参数读取
            {
                // Fallback location: two folders up from the executable, then
                // webroot\setup.config.
                dbconstrfilepath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"..\..\webroot\setup.config");
            }
            // Logged and thrown so that StartAll aborts before any timer exists.
            if (!System.IO.File.Exists(dbconstrfilepath))
            {
                Logging.Log.Error("星云CRM数据库连接文件" + dbconstrfilepath + "不存在无法启动服务！");
                throw new Exception("星云CRM数据库连接文件" + dbconstrfilepath + "不存在无法启动服务！");
            }
            // Deserializes the connection file into Setting, which carries the encrypted strings
            // and the service-config path.
            Setting setting = XmlSerializerHelper<Setting>.GetSettings(dbconstrfilepath);
            // The CRM connection string is required: a failure to decrypt it here is not caught
            // and stops the start.
            m_constr = DbConfig.Decrypt(setting.DBConfigInfo.ConStr);   // 数据库连接串已加密所以先要解密
            try
            {
                // The ERP connection is optional: any failure leaves it empty, and the sync task
                // methods then mark each sync task as failed instead of running it.
                m_erpconstr = DbConfig.Decrypt(setting.DBConfigInfo.ErpDbConstr);
            }
            catch
            {
                m_erpconstr = string.Empty;
            }
            
            // 短信
            if (File.Exists(dbconstrfilepath))
            {
                // 服务配置文件路径
                string configpath = setting.ServiceConfigFile;

                // A leading "~/" is stripped so the path can be combined under webroot; for
                // example "~/Config/Service.config" becomes "Config/Service.config".
                if (configpath.StartsWith("~/"))
                {
                    configpath = configpath.Substring(2);
                }
                // Resolved relative to the executable, in the same webroot that holds the
                // connection file's default location.
                configpath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"..\..\webroot\" + configpath);

                if (File.Exists(configpath))
                {
                    // ServiceModuleContext loads the bindings from that file into a Ninject
                    // kernel, and Get<ISMSService> asks that kernel for the SMS implementation.
                    ServiceModuleContext ctx = new ServiceModuleContext(configpath);
                    sms = ctx.Kernel.Get<ISMSService>();
                }
                else
                {
                    // Without the service config there is no SMS sender; the alert pass tests for
                    // null and stops before sending.
                    sms = null;
                }
            }


            //取数据库对象
            db = new SqlDatabase(m_constr);            
            // 自动同步
            GetXTAutoTime(out _autoSync, out _autoTime);
            // 短信
            IniSMS();
            // 微信:取微信连接信息
            ZalvoLio.Model.WeiXin.CRMWeiXinAppInfo getdoworkappinfo = GetAppInfo("WeiXinApp_DoWork");
            // Wraps the app record keyed "WeiXinApp_DoWork"; SendAppGraphicMessage takes the agent
            // id and access token from this object.
            _doworkweixinapp = new WeiXinApp(getdoworkappinfo);
            // 微信是否启用
            using (DbCommand comenable = db.GetSqlStringCommand("select value from dbo.CRM_SystemParameter where parameter='EnabledWeiXin'"))
            {
                // Convert.ToString turns a missing row (null scalar) into an empty string, so
                // WeChat is on only when the stored value is exactly "1".
                string strenabled = Convert.ToString(db.ExecuteScalar(comenable));
                if (strenabled != "1")
                {
                    _EnabledWeiXin = false;
                }
                else
                {
                    _EnabledWeiXin = true;
                }
            }
            // 应用回调路径
            _weixincallbackurl = GetWeiXinCallBackBaseUrl();
        }
        #endregion

        #region 例行工作调度
        /// <summary>
        /// Busy flag for CheckRoutineTask, so an overlapping tick returns at once instead of
        /// running the procedure twice.
        /// </summary>
        private bool isRoutine;
        /// <summary>
        /// Runs every minute, but calls spCRM_RoutineToSechdule only when the query finds that
        /// RoutineExec's date value lies at least one calendar day before "now minus ExtraInfo
        /// hours". For example, with ExtraInfo 6 a check at 05:00 compares against 23:00 of the
        /// previous day, so a new day only counts from 06:00. Updating RoutineExec after a run is
        /// left to the database side.
        /// </summary>
        private void CheckRoutineTask(object stateInfo)
        {
            if (isRoutine)
            {
                return;
            }
            isRoutine = true;
            try
            {
                const string SQL = @"DECLARE @hourSpan INT
                                SELECT @hourSpan=CAST(ExtraInfo AS INT) FROM CRM_SystemParameter WHERE Parameter = 'RoutineExec'
                                SELECT 1 FROM CRM_SystemParameter WHERE (Parameter = 'RoutineExec') AND (isdate([Value]) = 1) AND (DATEDIFF(d, [Value], DATEADD(hh,-@hourSpan,GETDATE())) >= 1)";

                // 执行SQL语句 每天执行一次
                object res = db.ExecuteScalar(CommandType.Text, SQL);
                // ExecuteScalar yields null when the condition selects no row, which means it is
                // not yet time to run.
                if (res != null && Convert.ToInt32(res) == 1)
                {
                    DbCommand cmd = db.GetStoredProcCommand("spCRM_RoutineToSechdule");
                    db.ExecuteNonQuery(cmd);
                }
            }
            catch (Exception exp)
            {
                Logging.Log.Error("检查例行工作发生错误：" + exp.Message);
            }
            finally
            {
                // Cleared in finally, so a failed pass does not block later ticks.
                isRoutine = false;
            }
        }

        /// <summary>
        /// 清除过期的登录信息
        /// </summary>
        /// <param name="stateInfo"></param>
        private bool isLoginInfo;
        /// <summary>
        /// Runs spCRM_DelSystemOverMaxMsg every five minutes, with the same skip-if-busy flag
        /// pattern as the other periodic jobs.
        /// </summary>
        private void ClaerExpiredMessage(object stateInfo)
        {
            if (isLoginInfo)
            {
                return;
            }
            isLoginInfo = true;
            try
            {
                DbCommand cmd = db.GetStoredProcCommand("spCRM_DelSystemOverMaxMsg");
                db.ExecuteNonQuery(cmd);
            }
            catch (Exception exp)
            {
                Logging.Log.Error("清除过期登陆信息发生错误：" + exp.Message);
            }
            finally
            {
                isLoginInfo = false;
            }
        }

        /// <summary>
        /// SMS gateway account name, read from the MobileUserName system parameter in IniSMS and
        /// passed to every SendSMS call.
        /// </summary>
        private string m_Account;
        private string m_Pwd;
        /// <summary>
        /// Built once in IniSMS and reused by every failed send in SendShortMessage; only the
        /// per-message parameters are overwritten each time.
        /// </summary>
        private DbCommand m_sendbatchmsg;
        private bool RemindMsg_IsSending = false;
        /// <summary>
        /// Reads the SMS credentials and prepares the spCRM_MsgSendBatch command that records
        /// failed sends as system messages. Mode, sender type and message type are fixed here,
        /// while receivers, content, date, source and source id are left empty for SendShortMessage
        /// to fill. GetConfig calls it after db exists.
        /// </summary>
        private void IniSMS()
        {
            m_Account = Convert.ToString(db.ExecuteScalar(CommandType.Text, @"SELECT Value FROM CRM_SystemParameter WHERE Parameter='MobileUserName'"));
            m_Pwd = Convert.ToString(db.ExecuteScalar(CommandType.Text, @"SELECT Value FROM CRM_SystemParameter WHERE Parameter='MobileUserPassword'"));
            m_sendbatchmsg = db.GetStoredProcCommand("spCRM_MsgSendBatch");
            db.AddInParameter(m_sendbatchmsg, "chvMode", DbType.AnsiString, "Normal");
            db.AddInParameter(m_sendbatchmsg, "chvSenderTypeID", DbType.AnsiString, "0000000000");
            db.AddInParameter(m_sendbatchmsg, "chvReceiverTypeIDList", DbType.AnsiString);
            db.AddInParameter(m_sendbatchmsg, "chvContent", DbType.AnsiString);
            db.AddInParameter(m_sendbatchmsg, "chvType", DbType.AnsiString, "System");
            db.AddInParameter(m_sendbatchmsg, "dtmBeginDate", DbType.DateTime);
            db.AddInParameter(m_sendbatchmsg, "chvSource", DbType.AnsiString);
            db.AddInParameter(m_sendbatchmsg, "chvSourceTypeID", DbType.AnsiString);
        }
        /// <summary>
        /// 短信提醒消息通知
        /// </summary>
        /// <param name="stateInfo"></param>
        private void SendRemindMsg(object stateInfo)
        {
            // Busy flag: an overlapping one-minute tick returns without touching the database.
            if (RemindMsg_IsSending)
                return;
            RemindMsg_IsSending = true;
            try
            {
                using (DbCommand cmd = db.GetStoredProcCommand("spCRM_CheckSystemAlertMessage"))
                {
                    // The alert procedure runs before the SMS check, so it is executed every pass
                    // even when no SMS service is configured.
                    DataTable data = db.ExecuteDataSet(cmd).Tables[0];

                    // Returning inside try still runs finally, so the busy flag is cleared.
                    if (sms == null)
                        return;

                    foreach (DataRow row in data.Rows)
                    {
                        string objectType = row["ObjectType"].ToString();  // 对象类型
                        // DBNull columns become null; SendShortMessage skips rows with no phone
                        // number or no content.
                        string objectTypeID = row["ObjectTypeID"] == DBNull.Value ? null : row["ObjectTypeID"].ToString(); // 对象ID
                        string telephone = row["MobilePhone"] == DBNull.Value ? null : row["MobilePhone"].ToString();  // 手机号码
                        string content = row["MsgContent"] == DBNull.Value ? null : row["MsgContent"].ToString();  //消息内容
                        string rid = row["ReciveTypeID"] == DBNull.Value ? null : row["ReciveTypeID"].ToString();  //接收者对象
                        SendShortMessage(telephone, content, objectType, rid, objectTypeID);

                    }
                }
            }
            catch (Exception exp)
            {
                Logging.Log.Error("检查系统提醒消息发生错误：" + exp.Message);
            }
            finally
            {
                RemindMsg_IsSending = false;
            }
        }

        /// <summary>
        /// Sends one SMS through the resolved service. Only when SendSMS reports failure does it
        /// store a system message for the receiver list that quotes the content and the gateway's
        /// error text. The object type is mapped to a source name; for example "ServiceNotice"
        /// becomes "Service" and "CarYearDetection" becomes "Car", while other types pass through
        /// unchanged. Blank phone or content returns before any send.
        /// </summary>
        private void SendShortMessage(string phone, string content, string objectType, string receiveTypeId, string objectTypeId)
        {
            if (string.IsNullOrWhiteSpace(phone) || string.IsNullOrWhiteSpace(content))
                return;
            string msg;
            bool sRes = sms.SendSMS(m_Account, m_Pwd, phone, content, out msg);
            if (!sRes)
            {
                string source;
                // The type comes from DataRow.ToString, which gives an empty string for DBNull, so
                // the default branch covers that case too.
                switch (objectType.ToLower())
                {
                    case "schedule":
                        source = "Schedule";
                        break;
                    case "servicenotice":
                        source = "Service";
                        break;
                    case "caryeardetection":
                        source = "Car";
                        break;
                    case "meet":
                        source = "Meet";
                        break;
                    default:
                        source = objectType;
                        break;
                }
                // Parameters of the shared command are overwritten per call, so values from an
                // earlier failure never carry over.
                db.SetParameterValue(m_sendbatchmsg, "chvReceiverTypeIDList", receiveTypeId);
                db.SetParameterValue(m_sendbatchmsg, "chvContent", string.Format("发送短信提醒消息“{0}”时出现错误：{1}", content, msg));
                db.SetParameterValue(m_sendbatchmsg, "dtmBeginDate", DateTime.Now);
                db.SetParameterValue(m_sendbatchmsg, "chvSource", source);
                db.SetParameterValue(m_sendbatchmsg, "chvSourceTypeID", objectTypeId);
                db.ExecuteNonQuery(m_sendbatchmsg);
            }
        }
        #endregion

        #region 邮件定时任务
        /// <summary>
        /// Email-task poller: every 5 seconds it asks spCRM_getTask for type-1 tasks and queues
        /// each email action on the thread pool. The first successful pass after a start sets tasks
        /// stuck at Status 1 with fewer than three errors back to Status 0, leaving ExecuteAction 4
        /// (sync) tasks to CheckSyncTask.
        /// </summary>
        private void CheckMailTask(object stateInfo)
        {
            if (isProcess)
            {
                return;
            }
            isProcess = true;
            // If the reset query throws, iniStatus stays false and the reset is tried again on the
            // next tick, while the task fetch below still goes ahead.
            if (!iniStatus)
            {
                try
                {
                    db.ExecuteNonQuery(CommandType.Text, @"update CRM_DispatchTask set Status=0 where Status=1 and ErrCount<3 and ExecuteAction <>4");
                    lock (m_lock)
                    {
                        iniStatus = true;
                    }
                }
                catch (Exception e)
                {
                    Logging.Log.Error(e.Message);
                }
            }
            try
            {
                DbCommand cmd = db.GetStoredProcCommand("spCRM_getTask");
                // TaskType 1 with isAutoSync false asks the procedure for the email task set.
                db.AddInParameter(cmd, "TaskType", DbType.Int32, 1);
                db.AddInParameter(cmd, "isAutoSync", DbType.Boolean, false);
                DataSet dataSet = db.ExecuteDataSet(cmd);
                if (db != null)
                {
                    if (dataSet.Tables.Count > 0)
                    {
                        if (dataSet.Tables[0].Rows.Count > 0)
                        {
                            foreach (DataRow dr in dataSet.Tables[0].Rows)
                            {
                                // Only the four email actions are handled here; every other action
                                // in the result is ignored by this poller.
                                switch ((BehindTaskType)Convert.ToInt32(dr["ExecuteAction"]))
                                {
                                    case BehindTaskType.ReceiveEmail:
                                    case BehindTaskType.SendEmail:
                                    case BehindTaskType.SendCoEmail:
                                    case BehindTaskType.EmailToContact:
                                        {
                                            // Each task runs on a pool thread with its TaskId as
                                            // state. The tick does not wait for it, so the busy
                                            // flag is cleared as soon as queuing ends.
                                            ThreadPool.QueueUserWorkItem(ExecuteEmailTask, dr["TaskId"]);
                                            break;
                                        }
                                    default: break;
                                }
                            }
                        }

                    }
                }
            }
            catch (Exception exp)
            {
                Logging.Log.Error("检查任务发生错误：" + exp.Message);
            }
            finally
            {
                isProcess = false;
            }
        }

        /// <summary>
        /// Runs one email task: loads its detail, dispatches on ExecuteAction (1 receive, 2 and 3
        /// send, with 3 meaning a co-mail), then writes status and message back. An unknown action
        /// returns without any update. Status is 2 when the switch finishes and 0 when it throws or
        /// errCode is -2; Flag is 0 only when errCode is 0. So a partial receive error (-1) gives
        /// status 2 with Flag 1, and a failed send (-2) gives status 0 with Flag 1.
        /// </summary>
        private void ExecuteEmailTask(object state)
        {
            try
            {
            int taskID = Convert.ToInt32(state);
            DbCommand cmd = db.GetStoredProcCommand("spCRM_getTaskDetail");
            db.AddInParameter(cmd, "TaskID", DbType.Int32, taskID);
            DataSet detailDS = db.ExecuteDataSet(cmd);
            if (db != null)
            {
                if (detailDS.Tables.Count > 0 && detailDS.Tables[0].Rows.Count > 0)
                {
                    DataRow dr = detailDS.Tables[0].Rows[0];
                    int executeAction = Convert.ToInt32(dr["ExecuteAction"]);
                    int errCode = 0;
                    int mailID = 0;
                    string errMsg = "";
                    int status;
                    // The inner try catches failures of the mail work itself, so they still get a
                    // status update; database errors in the bookkeeping fall to the outer catch
                    // and are only logged.
                    try
                    {

                        switch (executeAction)
                        {
                            //收邮件
                            case 1:
                                {
                                    MailReceiveParameter receiveMailPar = new MailReceiveParameter(dr);
                                    GetEmail(receiveMailPar, ref errMsg, out errCode);
                                    break;
                                }
                            //发邮件
                            case 2:
                            case 3:
                                {
                                    // The second argument marks co-mail sending, which changes
                                    // where SendEmail takes attachments from.
                                    MailSendParameter sendMailPar = new MailSendParameter(dr, executeAction == 3);
                                    mailID = sendMailPar.EmailID;
                                    SendEmail(sendMailPar, ref errMsg, out errCode);
                                    break;
                                }
                            // Returning here skips both the status update and the error record for
                            // this task.
                            default:
                                return;
                        }
                        // CRM 发送和接收邮件
                        status = 2;
                    }
                    catch (Exception exp)
                    {
                        status = 0;
                        errCode = -2;
                        errMsg = string.Format("执行任务[{0}]时发生错误：{1}", taskID, exp.Message);
                        Logging.Log.Error(errMsg);
                    }
                    // Forces status 0 even when the mail method returned normally but reported -2
                    // through errCode.
                    if (errCode == -2)
                    {
                        status = 0;
                    }
                    // 更新CRM_DispatchTask
                    DbCommand cmdUpdateTask = db.GetStoredProcCommand("spCRM_updateTaskStatus");
                    db.AddInParameter(cmdUpdateTask, "TaskID", DbType.Int32, taskID);
                    db.AddInParameter(cmdUpdateTask, "Status", DbType.Int32);
                    db.AddInParameter(cmdUpdateTask, "Flag", DbType.Int32);
                    db.SetParameterValue(cmdUpdateTask, "Status", status);
                    // Flag separates clean runs (0) from runs with any error code (1), independent
                    // of status.
                    if (errCode == 0)
                    {
                        db.SetParameterValue(cmdUpdateTask, "Flag", 0);
                    }
                    else
                    {
                        db.SetParameterValue(cmdUpdateTask, "Flag", 1);
                    }
                    db.ExecuteNonQuery(cmdUpdateTask);

                    DbCommand saveMsg = db.GetStoredProcCommand("spCRM_SaveTaskErrMsg");
                    db.AddInParameter(saveMsg, "TaskID", DbType.Int32, taskID);
                    db.AddInParameter(saveMsg, "ErrCode", DbType.Int32, errCode);
                    // Received mail has no single mail id, so 0 is stored; sends store the EmailID
                    // of the mail sent.
                    if (executeAction == 1)
                    {
                        db.AddInParameter(saveMsg, "ObjectID", DbType.Int32, 0);
                    }
                    else
                    {
                        db.AddInParameter(saveMsg, "ObjectID", DbType.Int32, mailID);
                    }
                    db.AddInParameter(saveMsg, "ErrMsg", DbType.String, errMsg);
                    db.ExecuteNonQuery(saveMsg);
                }
                else
                {
                    // With no detail row the task gets ErrCount 3, which takes it out of the
                    // ErrCount<3 reset, and it gets an error record with code -2.
                    DbCommand setErrCount = db.GetSqlStringCommand(@"update CRM_DispatchTask set ErrCount=3 where TaskID=@TaskID");
                    db.AddInParameter(setErrCount, "TaskID", DbType.Int32, taskID);
                    db.ExecuteNonQuery(setErrCount);
                    DbCommand saveMsg = db.GetStoredProcCommand("spCRM_SaveTaskErrMsg");
                    db.AddInParameter(saveMsg, "TaskID", DbType.Int32, taskID);
                    db.AddInParameter(saveMsg, "ErrCode", DbType.Int32, -2);
                    db.AddInParameter(saveMsg, "ObjectID", DbType.Int32, 0);
                    db.AddInParameter(saveMsg, "ErrMsg", DbType.String, "指定的任务明细不存在！");
                    db.ExecuteNonQuery(saveMsg);
                }

            }
            }
            catch (Exception ex)
            {
                Logging.Log.Error("执行任务[" + Convert.ToString(state) + "]时发生错误：" + ex.Message);
            }
        }

        /// <summary>
        /// Reads IsAuto and AutoTime with one two-statement batch, so the DataSet holds two tables
        /// in that order. It defaults to false and "00:00", and reads AutoTime only when IsAuto is
        /// "1"; an enabled flag with no AutoTime row keeps "00:00".
        /// </summary>
        public void GetXTAutoTime(out bool isAuto, out string autoTime)
        {
            isAuto = false;
            autoTime = "00:00";
            string sql = @"select value from CRM_SystemParameter  where parameter= 'IsAuto';select value from CRM_SystemParameter  where parameter= 'AutoTime'";
            using (DbCommand cmd = db.GetSqlStringCommand(sql))
            {
                //CRM_SystemParameter表中IsAuto自动同步，AutoTime自动同步时间
                DataSet ds = db.ExecuteDataSet(cmd);
                // Only the exact string "1" in the first table's first cell turns auto sync on.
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
        /// Sync-task poller, every minute. It sets isAutoSync to true only when the current hour
        /// and minute equal _autoTime, so spCRM_getTask is asked for scheduled sync work only in
        /// that minute. It fetches type-3 tasks and queues each SyncFromDB task to
        /// ExecuteDataSyncTask.
        /// </summary>
        private void CheckSyncTask(object stateInfo)
        {
            if (isSyncProcess)
            {
                return;
            }
            isSyncProcess = true;
            #region 自动同步

            bool isAutoSync = false;
            if (_autoSync)
            {
                // For example "08:30" gives iHour 8 and iMinute 30; a tick at 08:30:xx matches,
                // and one at 08:31 does not.
                string[] strAuto = _autoTime.Split(':');
                int iHour = int.Parse(strAuto[0]);
                int iMinute = int.Parse(strAuto[1]);

                int iCurHour = DateTime.Now.Hour;
                int iCurMinute = DateTime.Now.Minute;
                if (iHour == iCurHour && iMinute == iCurMinute)
                {
                    isAutoSync = true;
                }
                else
                {
                    isAutoSync = false;
                }
            }
            #endregion

            // The first successful pass after a start deletes completed temporary sync tasks and
            // resets every action-4 task to Status 0 with ErrCount 0. Unlike the mail reset, this
            // also clears the error counters.
            if (!syncIniStatus)
            {
                try
                {

                    db.ExecuteNonQuery(CommandType.Text, @" delete CRM_DispatchTask where Status=2 and ExecuteAction=4 and IsTempTask = 1
                                                            update CRM_DispatchTask set Status=0,ErrCount = 0 where ExecuteAction=4                                                            
                                                        ");
                    lock (sync_lock)
                    {
                        syncIniStatus = true;
                    }
                }
                catch (Exception e)
                {
                    Logging.Log.Error(e.Message);
                }
            }
            try
            {
                DbCommand cmd = db.GetStoredProcCommand("spCRM_getTask");
                // TaskType 3 selects sync tasks, and isAutoSync tells the procedure whether this
                // is the scheduled minute.
                db.AddInParameter(cmd, "TaskType", DbType.Int32, 3);
                db.AddInParameter(cmd, "isAutoSync", DbType.Boolean, isAutoSync);
                DataSet dataSet = db.ExecuteDataSet(cmd);
                if (db != null)
                {
                    if (dataSet.Tables.Count > 0)
                    {
                        if (dataSet.Tables[0].Rows.Count > 0)
                        {
                            DataTable dt;
                            dt = dataSet.Tables[0];
                            foreach (DataRow dr in dt.Rows)
                            {
                                BehindTaskType executeAction = (BehindTaskType)Convert.ToInt32(dr["ExecuteAction"]);
                                // Other action types returned for type 3 are not dispatched by
                                // this poller.
                                if (executeAction == BehindTaskType.SyncFromDB)
                                {
                                    ThreadPool.QueueUserWorkItem(ExecuteDataSyncTask, dr["TaskId"]);
                                }
                            }
                        }

                    }
                }
            }
            catch (Exception exp)
            {
                Logging.Log.Error("检查任务发生错误：" + exp.Message);
            }
            finally
            {
                isSyncProcess = false;
            }
        }

        /// <summary>
        /// Runs one ERP sync task under lock(this), so sync tasks queued at the same time run one
        /// after another and share the DataSync field safely. It picks the implementation from the
        /// task's SyncType, checks the product version, then synchronizes. Status is 2 unless an
        /// exception occurs, and Flag reflects exceptions only, not errCode. Afterwards a completed
        /// temporary task is deleted along with its detail rows.
        /// </summary>
        private void ExecuteDataSyncTask(object state)
        {
            lock (this)
            {
                try
                {
                int taskID = Convert.ToInt32(state);
                // Without an ERP connection the task gets ErrCount 3 and an error record with code
                // -2, and nothing is synchronized.
                if (string.IsNullOrEmpty(m_erpconstr))
                {
                    DbCommand setErrCount = db.GetSqlStringCommand(@"update CRM_DispatchTask set ErrCount=3 where TaskID=@TaskID");
                    db.AddInParameter(setErrCount, "TaskID", DbType.Int32, taskID);
                    db.ExecuteNonQuery(setErrCount);
                    DbCommand saveErrmsg = db.GetStoredProcCommand("spCRM_SaveTaskErrMsg");
                    db.AddInParameter(saveErrmsg, "TaskID", DbType.Int32, taskID);
                    db.AddInParameter(saveErrmsg, "ErrCode", DbType.Int32, -2);
                    db.AddInParameter(saveErrmsg, "ObjectID", DbType.Int32, 0);
                    db.AddInParameter(saveErrmsg, "ErrMsg", DbType.String, "连接ERP数据库没有设置，无法数据同步！");
                    db.ExecuteNonQuery(saveErrmsg);
                    return;
                }
                DbCommand cmd = db.GetStoredProcCommand("spCRM_getTaskDetail");
                db.AddInParameter(cmd, "TaskID", DbType.Int32, taskID);
                DataSet detailDS = db.ExecuteDataSet(cmd);
                if (db != null)
                {
                    if (detailDS.Tables.Count > 0 && detailDS.Tables[0].Rows.Count > 0)
                    {
                        DataRow dr = detailDS.Tables[0].Rows[0];
                        bool erroccur = false;
                        string errMsg = "";
                        int errCode = 0;
                        int status;
                        BehindTaskType executeAction = (BehindTaskType)Convert.ToInt32(dr["ExecuteAction"]);
                        int direction = Convert.ToInt32(dr["Direction"]);
                        string CRMTypeid = dr["CRMTypeid"].ToString();
                        string ErpNodeTypeid = dr["ErpNodeTypeid"].ToString();
                        string Object = dr["Object"].ToString();
                        string syncType = dr["SyncType"].ToString();
                        string dep = dr["Dep"].ToString();
                        string isSyncVip = dr["isSyncVip"].ToString();
                        try
                        {
                            switch (executeAction)
                            {
                                //同步
                                case BehindTaskType.SyncFromDB:
                                    {
                                        // Parsing ignores case; an unknown name throws
                                        // ArgumentException, which the inner catch records as
                                        // status 0 and Flag 1.
                                        DataSyncType syncTypeEnum = (DataSyncType)Enum.Parse(typeof(DataSyncType), syncType, true);
                                        switch (syncTypeEnum)
                                        {
                                            case DataSyncType.ECT2V3:
                                                {
                                                    DataSync = new ECT2V3(m_constr, m_erpconstr);
                                                    // When the version check fails, Synchronization is
                                                    // skipped and the check's errMsg is what gets saved;
                                                    // status is still 2.
                                                    if (DataSync.ProductVerIsOK(out errMsg))
                                                    {
                                                        // Only this implementation receives isSyncVip: an
                                                        // empty value becomes 0 and "1" becomes 1, while a
                                                        // non-numeric value throws into the inner catch.
                                                        DataSync.Synchronization(direction, CRMTypeid, ErpNodeTypeid, Object, dep, out errMsg, out errCode, int.Parse(string.IsNullOrEmpty(isSyncVip) ? "0" : isSyncVip));
                                                    }
                                                } break;
                                            case DataSyncType.ECT2HH:
                                                {
                                                    DataSync = new ECT2HH(m_constr, m_erpconstr);
                                                    if (DataSync.ProductVerIsOK(out errMsg))
                                                    {
                                                        DataSync.Synchronization(direction, CRMTypeid, ErpNodeTypeid, Object, dep, out errMsg, out errCode, 0);
                                                    }
                                                } break;
                                            case DataSyncType.ECT2A8:
                                                {
                                                    DataSync = new ECT2A8(m_constr, m_erpconstr);
                                                    if (DataSync.ProductVerIsOK(out errMsg))
                                                    {
                                                        DataSync.Synchronization(direction, CRMTypeid, ErpNodeTypeid, Object, dep, out errMsg, out errCode, 0);
                                                    }
                                                } break;
                                            case DataSyncType.ECTCMSQ:
                                                {
                                                    DataSync = new ECTCMSQ(m_constr, m_erpconstr);
                                                    if (DataSync.ProductVerIsOK(out errMsg))
                                                    {
                                                        DataSync.Synchronization(direction, CRMTypeid, ErpNodeTypeid, Object, dep, out errMsg, out errCode, 0);
                                                    }
                                                } break;
                                            case DataSyncType.ECTGM:
                                                {
                                                    DataSync = new ECTGM(m_constr, m_erpconstr);
                                                    if (DataSync.ProductVerIsOK(out errMsg))
                                                    {
                                                        DataSync.Synchronization(direction, CRMTypeid, ErpNodeTypeid, Object, dep, out errMsg, out errCode, 0);
                                                    }
                                                } break;
                                            case DataSyncType.ECTK3:
                                                {
                                                    DataSync = new ECTK3(m_constr, m_erpconstr);
                                                    if (DataSync.ProductVerIsOK(out errMsg))
                                                    {
                                                        DataSync.Synchronization(direction, CRMTypeid, ErpNodeTypeid, Object, dep, out errMsg, out errCode, 0);
                                                    }
                                                } break;
                                            case DataSyncType.ECT2QP3S:
                                                {
                                                    DataSync = new ECT2QP3S(m_constr, m_erpconstr);
                                                    if (DataSync.ProductVerIsOK(out errMsg))
                                                    {
                                                        DataSync.Synchronization(direction, CRMTypeid, ErpNodeTypeid, Object, dep, out errMsg, out errCode, 0);
                                                    }
                                                } break;
                                            case DataSyncType.ECTU6:
                                                {
                                                    DataSync = new ECTU6(m_constr, m_erpconstr);
                                                    if (DataSync.ProductVerIsOK(out errMsg))
                                                    {
                                                        DataSync.Synchronization(direction, CRMTypeid, ErpNodeTypeid, Object, dep, out errMsg, out errCode, 0);
                                                    }
                                                } break;
                                            // An enum value with no implementation is not an
                                            // exception, so the task is recorded as status 2 and
                                            // Flag 0 with this message.
                                            default:
                                                errMsg = "暂时没有实现数据同步";
                                                break;
                                        }
                                        break;
                                    }
                                default:
                                    return;
                            }
                            // 数据同步完成
                            status = 2;
                        }
                        catch (Exception exp)
                        {
                            Logging.Log.Error("执行任务[" + taskID + "]时发生错误：" + exp.Message);
                            errMsg = "执行任务[" + taskID + "]时发生错误：" + exp.Message;
                            erroccur = true;
                            status = 0;
                        }
                        // An errCode of -1 from the implementation is only logged here; it does
                        // not change status or Flag.
                        if (errCode == -1)
                        {
                            Logging.Log.Error(errMsg);
                        }

                        // 更新CRM_DispatchTask
                        DbCommand cmdUpdateTask = db.GetStoredProcCommand("spCRM_updateTaskStatus");
                        db.AddInParameter(cmdUpdateTask, "TaskID", DbType.Int32, taskID);
                        db.AddInParameter(cmdUpdateTask, "Status", DbType.Int32);
                        db.AddInParameter(cmdUpdateTask, "Flag", DbType.Int32);
                        db.SetParameterValue(cmdUpdateTask, "Status", status);
                        if (!erroccur)
                        {
                            db.SetParameterValue(cmdUpdateTask, "Flag", 0);
                        }
                        else
                        {
                            db.SetParameterValue(cmdUpdateTask, "Flag", 1);
                        }
                        db.ExecuteNonQuery(cmdUpdateTask);

                        DbCommand saveMsg = db.GetStoredProcCommand("spCRM_SaveTaskErrMsg");
                        db.AddInParameter(saveMsg, "TaskID", DbType.Int32, taskID);
                        db.AddInParameter(saveMsg, "ErrCode", DbType.Int32, errCode);
                        db.AddInParameter(saveMsg, "ObjectID", DbType.Int32, 0);
                        db.AddInParameter(saveMsg, "ErrMsg", DbType.String, errMsg);
                        db.ExecuteNonQuery(saveMsg);
                    }
                    else
                    {
                        // Unlike the email path, a sync task with no detail row is deleted
                        // outright and an error record with code -1 is written.
                        DbCommand delTask = db.GetSqlStringCommand(@"delete CRM_DispatchTask where TaskID=@TaskID");
                        db.AddInParameter(delTask, "TaskID", DbType.Int32, taskID);
                        db.ExecuteNonQuery(delTask);
                        DbCommand saveErrmsg = db.GetStoredProcCommand("spCRM_SaveTaskErrMsg");
                        db.AddInParameter(saveErrmsg, "TaskID", DbType.Int32, taskID);
                        db.AddInParameter(saveErrmsg, "ErrCode", DbType.Int32, -1);
                        db.AddInParameter(saveErrmsg, "ObjectID", DbType.Int32, 0);
                        db.AddInParameter(saveErrmsg, "ErrMsg", DbType.String, "指定的任务明细不存在！");
                        db.ExecuteNonQuery(saveErrmsg);
                    }
                    // Runs after both branches: a task that is temporary and completed is removed
                    // along with its CRM_DataSyncTaskDetail rows, so temporary sync jobs do not
                    // pile up.
                    const string emptyTask = @" IF EXISTS(SELECT 1 FROM CRM_DispatchTask WHERE TaskID=@TaskID AND Status = 2 AND IsTempTask = 1)
                                BEGIN
	                                DELETE CRM_DispatchTask WHERE TaskID=@TaskID
	                                DELETE dbo.CRM_DataSyncTaskDetail WHERE TaskID=@TaskID
                                END";
                    //删除空任务
                    DbCommand delEmptyTask = db.GetSqlStringCommand(emptyTask);
                    db.AddInParameter(delEmptyTask, "TaskID", DbType.Int32, taskID);
                    db.ExecuteNonQuery(delEmptyTask);
                }
                }
                catch (Exception ex)
                {
                    Logging.Log.Error("执行任务[" + Convert.ToString(state) + "]时发生错误：" + ex.Message);
                }
            }
        }

        #region 新版数据同步
        /// <summary>
        /// Combined poller for the newer sync: it shares isProcess and iniStatus with
        /// CheckMailTask, so neither runs while the other is busy, and the first pass resets stuck
        /// tasks. Its reset includes action-4 tasks, and it calls spCRM_getTask without isAutoSync.
        /// Email actions go to ExecuteEmailTask and SyncFromDB goes to ExecuteDataSyncTask_M.
        /// </summary>
        private void CheckTaskForMasses(object stateInfo)
        {
            if (isProcess)
            {
                return;
            }
            isProcess = true;
            if (!iniStatus)
            {
                try
                {
                    db.ExecuteNonQuery(CommandType.Text, @"update CRM_DispatchTask set Status=0 where Status=1 and ErrCount<3");
                    lock (m_lock)
                    {
                        iniStatus = true;
                    }
                }
                catch (Exception e)
                {
                    Logging.Log.Error(e.Message);
                }
            }
            try
            {
                DbCommand cmd = db.GetStoredProcCommand("spCRM_getTask");
                // Only TaskType is passed here, so isAutoSync is left to the procedure's own
                // default.
                db.AddInParameter(cmd, "TaskType", DbType.Int32, 1); //TaskType=1
                DataSet dataSet = db.ExecuteDataSet(cmd);
                if (db != null)
                {
                    if (dataSet.Tables.Count > 0)
                    {
                        if (dataSet.Tables[0].Rows.Count > 0)
                        {
                            foreach (DataRow dr in dataSet.Tables[0].Rows)
                            {
                                //任务类型
                                BehindTaskType executeAction = (BehindTaskType)Convert.ToInt32(dr["ExecuteAction"]);
                                switch (executeAction)
                                {
                                    case BehindTaskType.ReceiveEmail:
                                    case BehindTaskType.SendEmail:
                                    case BehindTaskType.SendCoEmail:
                                    case BehindTaskType.EmailToContact:
                                        {
                                            ThreadPool.QueueUserWorkItem(ExecuteEmailTask, dr["TaskId"]);
                                            break;
                                        }
                                    case BehindTaskType.SyncFromDB:
                                        {
                                            // SyncFromDB tasks from this poller use the
                                            // operator-notifying variant instead of
                                            // ExecuteDataSyncTask.
                                            ThreadPool.QueueUserWorkItem(ExecuteDataSyncTask_M, dr["TaskId"]);
                                            break;
                                        }
                                    default: break;
                                }
                            }
                        }

                    }
                }
            }
            catch (Exception exp)
            {
                Logging.Log.Error("检查任务发生错误：" + exp.Message);
            }
            finally
            {
                isProcess = false;
            }
        }
        /// <summary>
        /// 数据同步
        /// </summary>
        /// <param name="state"></param>
        private void ExecuteDataSyncTask_M(object state)
        {
            try
            {
            Logging.Log.Error("执行同步。");
            int taskID = Convert.ToInt32(state);
            // A missing ERP connection sets ErrCount 3 and is only logged; no message is sent to
            // anyone.
            if (string.IsNullOrEmpty(m_erpconstr))
            {
                DbCommand setErrCount = db.GetSqlStringCommand(@"update CRM_DispatchTask set ErrCount=3 where TaskID=@TaskID");
                db.AddInParameter(setErrCount, "TaskID", DbType.Int32, taskID);
                db.ExecuteNonQuery(setErrCount);
                Logging.Log.Error("连接ERP数据库没有设置，无法数据同步");
                return;
            }
            DbCommand cmd = db.GetStoredProcCommand("spCRM_getTaskDetail");
            db.AddInParameter(cmd, "TaskID", DbType.Int32, taskID);
            DataSet detailDS = db.ExecuteDataSet(cmd);
            // Filled from the detail row; in the missing-detail branch below it is still empty
            // when passed as Sender and Receiver.
            string CurOperatorID = string.Empty;
            if (db != null)
            {
                if (detailDS.Tables.Count > 0 && detailDS.Tables[0].Rows.Count > 0)
                {
                    DataRow dr = detailDS.Tables[0].Rows[0];
                    bool erroccur = false;
                    string errMsg = "";
                    int errCode = 0;
                    int status;
                    BehindTaskType executeAction = (BehindTaskType)Convert.ToInt32(dr["ExecuteAction"]);
                    int direction = Convert.ToInt32(dr["Direction"]);
                    string CRMTypeid = dr["CRMTypeid"].ToString();
                    string ErpNodeTypeid = dr["ErpNodeTypeid"].ToString();
                    string Object = dr["Object"].ToString();
                    string syncType = dr["SyncType"].ToString();
                    string dep = dr["Dep"].ToString();
                    string isSyncVip = dr["isSyncVip"].ToString();
                    string Createor = dr["Createor"].ToString();
                    //执行人
                    CurOperatorID = dr["CurOperatorID"].ToString();
                    try
                    {
                        switch (executeAction)
                        {
                            //新版数据同步
                            case BehindTaskType.SyncFromDB:
                                {
                                    DataSyncType syncTypeEnum = (DataSyncType)Enum.Parse(typeof(DataSyncType), syncType, true);
                                    switch (syncTypeEnum)
                                    {
                                        case DataSyncType.ECT2HH:
                                            {
                                                CRMMassesHH crmh = new CRMMassesHH(m_constr, m_erpconstr);
                                                if (crmh.ProductVerIsOK(out errMsg))
                                                {
                                                    crmh.Synchronization_M(direction, CRMTypeid, ErpNodeTypeid, Object, dep, Createor, out errMsg, out errCode);
                                                }
                                            } break;
                                        case DataSyncType.ECTCMSQ:
                                            {
                                                CRMMassesCM crmcm = new CRMMassesCM(m_constr, m_erpconstr);
                                                if (crmcm.ProductVerIsOK(out errMsg))
                                                {
                                                    crmcm.Synchronization_M(direction, CRMTypeid, ErpNodeTypeid, Object, dep, Createor, out errMsg, out errCode);
                                                }
                                            } break;
                                        default:
                                            errMsg = "暂时没有实现数据同步";
                                            break;
                                    }
                                    break;
                                }
                            default:
                                return;
                        }
                        // 数据同步完成
                        status = 2;
                    }
                    catch (Exception exp)
                    {
                        Logging.Log.Error("执行任务[" + taskID + "]时发生错误：" + exp.Message);
                        errMsg = "执行任务[" + taskID + "]时发生错误：" + exp.Message;
                        erroccur = true;
                        status = 0;
                    }
                    // As in the older path, errCode -1 is logged but does not change status or
                    // Flag.
                    if (errCode == -1)
                    {
                        Logging.Log.Error(errMsg);
                    }
                    // 更新CRM_DispatchTask
                    DbCommand cmdUpdateTask = db.GetStoredProcCommand("spCRM_updateTaskStatus");
                    db.AddInParameter(cmdUpdateTask, "TaskID", DbType.Int32, taskID);
                    db.AddInParameter(cmdUpdateTask, "Status", DbType.Int32);
                    db.AddInParameter(cmdUpdateTask, "Flag", DbType.Int32);
                    db.SetParameterValue(cmdUpdateTask, "Status", status);
                    if (!erroccur)
                    {
                        db.SetParameterValue(cmdUpdateTask, "Flag", 0);
                    }
                    else
                    {
                        db.SetParameterValue(cmdUpdateTask, "Flag", 1);
                    }
                    db.ExecuteNonQuery(cmdUpdateTask);
                    //发消息给操作人
                    DbCommand sendmessage = db.GetStoredProcCommand("spCRM_CRM_Message_Inert");
                    // Sender and Receiver are both the operator, so the operator receives the
                    // outcome as a message from themselves.
                    db.AddInParameter(sendmessage, "Sender", DbType.Int32, CurOperatorID);                   //发送人 为操作人ID
                    db.AddInParameter(sendmessage, "Content", DbType.String, errMsg);
                    db.AddInParameter(sendmessage, "Receiver", DbType.Int32, CurOperatorID);               //接收人
                    // Type 1 marks the message as a system message, according to the comment on
                    // this line.
                    db.AddInParameter(sendmessage, "Type", DbType.Int32, 1);                               //系统消息
                    db.AddInParameter(sendmessage, "ObjectType", DbType.Int32);
                    db.AddInParameter(sendmessage, "ObjectID", DbType.Int32);
                    db.AddOutParameter(sendmessage, "MsgID", DbType.Int32, 4);
                    db.ExecuteNonQuery(sendmessage);
                }
                else
                {
                    // A missing detail row sets ErrCount 3, so the reset no longer picks the task
                    // up, and the operator is told the detail does not exist.
                    DbCommand setErrCount = db.GetSqlStringCommand(@"update CRM_DispatchTask set ErrCount=3 where TaskID=@TaskID");
                    db.AddInParameter(setErrCount, "TaskID", DbType.Int32, taskID);
                    db.ExecuteNonQuery(setErrCount);
                    //发消息给操作人
                    DbCommand sendmessage = db.GetStoredProcCommand("spCRM_CRM_Message_Inert");
                    db.AddInParameter(sendmessage, "Sender", DbType.Int32, CurOperatorID);                   //发送人 为操作人ID
                    db.AddInParameter(sendmessage, "Content", DbType.String, "指定的任务明细不存在！");
                    db.AddInParameter(sendmessage, "Receiver", DbType.Int32, CurOperatorID);               //接收人
                    db.AddInParameter(sendmessage, "Type", DbType.Int32, 1);                               //系统消息
                    db.AddInParameter(sendmessage, "ObjectType", DbType.Int32);
                    db.AddInParameter(sendmessage, "ObjectID", DbType.Int32);
                    db.AddOutParameter(sendmessage, "MsgID", DbType.Int32, 4);
                    db.ExecuteNonQuery(sendmessage);
                }

            }
            }
            catch (Exception ex)
            {
                Logging.Log.Error("执行任务[" + Convert.ToString(state) + "]时发生错误：" + ex.Message);
            }
        }
        #endregion
        #endregion

        /// <summary>
        /// 清除过期的共享信息
        /// </summary>
        /// <param name="stateInfo"></param>
        private bool isClearObjectShare = false;
        /// <summary>
        /// Hourly run of spCRM_ClearObjectShareForTimer, guarded by its own busy flag.
        /// </summary>
        private void CheckObjectShare(object stateInfo)
        {
            if (isClearObjectShare)
            {
                return;
            }
            isClearObjectShare = true;
            try
            {
                DbCommand cmd = db.GetStoredProcCommand("spCRM_ClearObjectShareForTimer");
                db.ExecuteNonQuery(cmd);
            }
            catch (Exception exp)
            {
                Logging.Log.Error("清除过期的共享信息发生错误：" + exp.Message);
            }
            finally
            {
                isClearObjectShare = false;
            }
        }

        /// <summary>
        /// 1月1日执行公历生日算法
        /// </summary>
        public void ConvertBirthDay(object stateInfo)
        {
            // Called hourly, but it changes data only on January 1, so on that day each hourly
            // tick repeats the same update for the current year. For contacts with IsSL = 0 and a
            // lunar birthday, it joins the non-leap CRM_SolarMonthData row for that lunar month
            // and year, and sets BirthDay to the SQL's fixed base date plus presumdays plus the
            // lunar day. For example presumdays 100 and lunar day 5 give 105 days after the base
            // date.
            try
            {
                if (DateTime.Now.Month == 1)
                {
                    if (DateTime.Now.Day == 1)
                    {
                        DbCommand Command = db.GetSqlStringCommand(@"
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
                        db.ExecuteNonQuery(Command);
                    }
                }
            }
            catch (Exception ex)
            {
                Logging.Log.Error("计算公历生日出错：" + ex.Message);
            }
        }

        /// <summary>
        /// 公共时间定时任务执行入口
        /// </summary>
        /// <param name="stateInfo"></param>
        public void execCommonTimeTask(object stateInfo)
        {
            // Runs spCrm_CommonTimeTask every ten minutes; there is no busy flag, so a slow run
            // can overlap the next tick.
            try
            {
                db.ExecuteNonQuery(CommandType.StoredProcedure, "spCrm_CommonTimeTask");
            }
            catch (Exception ex)
            {
                Logging.Log.Error("执行公共定时任务出错："+ex.Message);
            }
        }

        /// <summary>
        /// Receives mail over POP3 into CRM_ExPanMailBox for one account. It skips messages whose
        /// UID is already stored, saves attachments and inline images under a dated folder with
        /// GUID file names, and rewrites cid: references to those files. One row is stored per
        /// message, and messages are marked for deletion when configured. ErrCode 0 means all
        /// saved, -1 means some messages failed, and -2 means a connection, login or folder
        /// failure; ErrMsg summarizes the outcome.
        /// </summary>
        private void GetEmail(MailReceiveParameter par, ref string ErrMsg, out int ErrCode)
        {
            var pop3Client = new LumiSoft.Net.POP3.Client.POP3_Client();
            LumiSoft.Net.Mail.Mail_Message mailMessage = null;
            try
            {
                // The third argument is the account's SSL switch for the connection.
                pop3Client.Connect(par.Pop3Server, par.Port, par.EnabledSL);
                pop3Client.Login(par.UserName, par.Pswd);
                // Set only once login succeeded; an earlier failure jumps to the catch, which sets
                // -2.
                ErrCode = 0;
                // Directory.Exists is false for an empty or null path, so the index into
                // AttachPath below never sees an empty string.
                if (!Directory.Exists(par.AttachPath))
                {
                    ErrCode = -2;
                    ErrMsg = "附件存放路径不存在！";
                    return;
                }
                string sender;
                string receiver;
                string ccList;
                string bccList;
                string subject;
                string date;
                string content;
                var attachFileNames = new StringBuilder();
                var attachFileNamesSize = new StringBuilder();
                var attachFileNamesContentType = new StringBuilder();
                int mailSize;
                var hasError = false;
                var successCount = 0;
                var errorCount = 0;
                // Ensures a trailing backslash before paths are combined with this root.
                if (par.AttachPath[par.AttachPath.Length - 1] != '\\')
                {
                    par.AttachPath += '\\';
                }
                var configFileName = Path.Combine(par.AttachPath, "Web.config");
                var attachVirPath = "/UploadFolder/";
                // A Web.config in the attachment root may override the virtual folder with its
                // FileFolder appSetting; otherwise "/UploadFolder/" is used.
                if (File.Exists(configFileName))
                {
                    var script = new ConfigXmlDocument();
                    script.Load(configFileName);
                    var node = script.SelectSingleNode(@"configuration/appSettings/add[@key=""FileFolder""]");
                    if (node != null && node.Attributes["value"] != null)
                    {
                        attachVirPath = node.Attributes["value"].Value;
                    }
                }
                // Adds a Mail folder and a per-day folder; for example FileFolder "/Files/"
                // becomes "/Files/Mail/<today as yyyyMMdd>/".
                attachVirPath = string.Format("{0}/Mail/{1}/", attachVirPath.TrimEnd('/'), DateTime.Now.ToString("yyyyMMdd"));
                // Turns the virtual path into a physical one under the attachment root, e.g.
                // "Files\Mail\<yyyyMMdd>\" appended to AttachPath.
                var attachActualPath = Path.Combine(par.AttachPath, attachVirPath.TrimStart('/').Replace("/", "\\"));
                if (!Directory.Exists(attachActualPath))
                {
                    Directory.CreateDirectory(attachActualPath);
                }

                #region 保存收邮件信息
                // Duplicate check, prepared once; only the UniqueId value changes per message.
                var cmdExists = db.GetSqlStringCommand(@"select 1 from CRM_ExPanMailBox where MailSettingID=@MailSettingID and UniqueId=@UniqueId");
                db.AddInParameter(cmdExists, "MailSettingID", DbType.Int32, par.MailAccountID);
                db.AddInParameter(cmdExists, "UniqueId", DbType.AnsiString);

                // Save command, prepared once with the account and folder values fixed; the
                // per-message values are set before each execute.
                var cmd = db.GetStoredProcCommand("spCRM_SaveOutMail");
                db.AddInParameter(cmd, "ReciveTypeID", DbType.AnsiString, par.EmployeeTypeId);
                db.AddInParameter(cmd, "MailCountID", DbType.Int32, par.MailAccountID);
                db.AddInParameter(cmd, "Subject", DbType.AnsiString);
                db.AddInParameter(cmd, "Content", DbType.String);
                db.AddInParameter(cmd, "ReciveMan", DbType.String);
                db.AddInParameter(cmd, "SendDate", DbType.AnsiString);
                db.AddInParameter(cmd, "SendMan", DbType.AnsiString);
                db.AddInParameter(cmd, "MailType", DbType.Int32, 1);
                db.AddInParameter(cmd, "MailSize", DbType.Int32);
                db.AddInParameter(cmd, "CcListAddress", DbType.String);
                db.AddInParameter(cmd, "BcListAddress", DbType.String);
                db.AddInParameter(cmd, "AttachFileNames", DbType.String);
                db.AddInParameter(cmd, "AttachVirPath", DbType.AnsiString, attachVirPath);
                db.AddInParameter(cmd, "AttachFileNamesSize", DbType.String);
                db.AddInParameter(cmd, "AttachFileNamesContentType", DbType.String);
                db.AddInParameter(cmd, "AllAttachFiles", DbType.String);
                db.AddInParameter(cmd, "UniqueId", DbType.String);
                var attachFiles = new StringBuilder();
                foreach (var message in pop3Client.Messages)
                {
                    // Counts the parts saved for this message, inline ones included, and decides
                    // whether a "\r\n" separator goes before the next attachment entry.
                    var i = 0;
                    try
                    {
                        db.SetParameterValue(cmdExists, "UniqueId", message.UID);
                        // A non-null scalar means this account already has a row with this UID, so
                        // the message is neither saved nor deleted again.
                        if (db.ExecuteScalar(cmdExists) != null)
                        {
                            continue;
                        }


                        var uId = message.UID;
                        // The message is downloaded in full; its byte length is stored as
                        // MailSize.
                        var messageData = message.MessageToByte();
                        mailSize = messageData.Length;
                        mailMessage = Mail_Message.ParseFromByte(messageData);
                        sender = mailMessage.From != null && mailMessage.From.Count > 0
                                 ? mailMessage.From[0].Address
                                 : string.Empty;

                        // All To, Cc and Bcc addresses are joined with ";" into one string each;
                        // empty lists give an empty string.
                        receiver = mailMessage.To != null && mailMessage.To.Count > 0
                                   ? string.Join(";", mailMessage.To.Cast<Mail_t_Address>().Select(ff => ff.ToString()))
                                   : string.Empty;
                        ccList = mailMessage.Cc != null && mailMessage.Cc.Count > 0
                                 ? string.Join(";", mailMessage.Cc.Cast<Mail_t_Address>().Select(ff => ff.ToString()))
                                 : string.Empty;
                        bccList = mailMessage.Bcc != null && mailMessage.Bcc.Count > 0
                                  ? string.Join(";", mailMessage.Bcc.Cast<Mail_t_Address>().Select(ff => ff.ToString()))
                                  : string.Empty;
                        // A blank subject is stored with a fixed placeholder subject.
                        subject = string.IsNullOrWhiteSpace(mailMessage.Subject) ? "空主题" : mailMessage.Subject;
                        date = mailMessage.Date.ToString();
                        // HTML is preferred; a plain-text body is wrapped in pre tags so it keeps
                        // its line breaks when shown as HTML.
                        if (!string.IsNullOrWhiteSpace(mailMessage.BodyHtmlText))
                        {
                            content = mailMessage.BodyHtmlText;
                        }
                        else
                        {
                            content = !string.IsNullOrWhiteSpace(mailMessage.BodyText) ? "<pre>" + mailMessage.BodyText + "<pre>" : "";
                        }
                        // The builders are shared by every message in the loop, so they are
                        // emptied before each one.
                        attachFileNames.Clear();
                        attachFileNamesSize.Clear();
                        attachFileNamesContentType.Clear();
                        attachFiles.Clear();
                        foreach (var entity in mailMessage.GetAttachments(true, true))
                        {
                            // Only single-part bodies carry data that can be written to a file;
                            // multipart entities are passed over.
                            if (entity.Body is MIME_b_SinglepartBase)
                            {
                                var data = ((MIME_b_SinglepartBase)entity.Body).Data;
                                // Files are saved under a GUID name so equal attachment names
                                // never overwrite each other; the original name is kept in
                                // AttachFileNames.
                                var attachName = Guid.NewGuid().ToString();
                                if (entity.ContentDisposition != null && entity.ContentDisposition.DispositionType == MIME_DispositionTypes.Attachment)
                                {
                                    // Line breaks and a fixed marker text are removed from the
                                    // declared file name before its extension is taken.
                                    entity.ContentDisposition.Param_FileName = (entity.ContentDisposition.Param_FileName ?? "").Replace("\r", "").Replace("\n", "").Replace("FTN APAC FULL", "");
                                    attachName += Path.GetExtension(entity.ContentDisposition.Param_FileName);

                                    if (i > 0)
                                    {
                                        attachFileNames.Append("\r\n");
                                        attachFileNames.Append(entity.ContentDisposition.Param_FileName);
                                        attachFileNamesSize.Append("\r\n");
                                        attachFileNamesSize.Append(entity.ContentDisposition.Param_Size);
                                        attachFileNamesContentType.Append("\r\n");
                                        attachFileNamesContentType.Append(entity.Body.MediaType);
                                        attachFiles.Append("\r\n");
                                        attachFiles.Append(attachVirPath + attachName);
                                    }
                                    else
                                    {
                                        attachFileNames.Append(entity.ContentDisposition.Param_FileName);
                                        attachFileNamesSize.Append(entity.ContentDisposition.Param_Size);
                                        attachFileNamesContentType.Append(entity.Body.MediaType);
                                        attachFiles.Append(attachVirPath + attachName);
                                    }
                                }
                                else if (entity.ContentDisposition == null && entity.ContentType != null || entity.ContentDisposition != null && entity.ContentDisposition.DispositionType == MIME_DispositionTypes.Inline)
                                {
                                    attachName += MIME_Utils.GetExtension(entity.ContentType.TypeWithSubtype);
                                    entity.ContentID = string.IsNullOrWhiteSpace(entity.ContentID) ? "" : entity.ContentID.Replace("<", "").Replace(">", "");
                                    content = content.Replace("cid:" + entity.ContentID, "~" + attachVirPath + attachName);
                                }
                                else
                                {
                                    // Parts that are neither attachment nor inline are not written
                                    // and do not advance the counter.
                                    continue;
                                }
                                // FileMode.Create overwrites any existing file of the same name,
                                // though GUID names make that unlikely.
                                using (var attachFile = new FileStream(Path.Combine(attachActualPath, attachName), FileMode.Create, FileAccess.ReadWrite))
                                {
                                    attachFile.Position = 0;
                                    attachFile.Write(data, 0, data.Length);
                                    attachFile.Close();
                                }
                                i++;
                            }
                        }

                        db.SetParameterValue(cmd, "Subject", subject);
                        db.SetParameterValue(cmd, "Content", content);
                        db.SetParameterValue(cmd, "ReciveMan", receiver);
                        db.SetParameterValue(cmd, "SendDate", date);
                        db.SetParameterValue(cmd, "SendMan", sender);
                        db.SetParameterValue(cmd, "MailSize", mailSize);
                        db.SetParameterValue(cmd, "CcListAddress", ccList);
                        db.SetParameterValue(cmd, "BcListAddress", bccList);
                        db.SetParameterValue(cmd, "AttachFileNames", attachFileNames.ToString());
                        db.SetParameterValue(cmd, "AttachFileNamesSize", attachFileNamesSize.ToString());
                        db.SetParameterValue(cmd, "AttachFileNamesContentType", attachFileNamesContentType.ToString());
                        db.SetParameterValue(cmd, "AllAttachFiles", attachFiles.ToString());
                        db.SetParameterValue(cmd, "UniqueId", uId);
                        db.ExecuteNonQuery(cmd);
                        // Deletion is marked only after the row is saved; POP3 applies marked
                        // deletions when the session ends normally.
                        if (par.DelFromServer)
                        {
                            message.MarkForDeletion();
                        }
                        successCount++;
                    }
                    catch (Exception ex)
                    {
                        // A failing message does not stop the loop; its error text is appended
                        // with an HTML line break.
                        ErrMsg += "<br>" + ex.Message;
                        hasError = true;
                        errorCount++;
                    }
                }
                if (hasError)
                {
                    ErrCode = -1;
                    // The total counts only messages that were processed, not skipped duplicates:
                    // for example 5 saved and 2 failed reports 7 received with 2 in error.
                    ErrMsg = "接收邮件" + (successCount + errorCount) + "封,其中" + errorCount + "有错误发生,错误消息如下:<br>" + ErrMsg;
                }
                else
                {
                    ErrMsg = "接收邮件" + successCount + "封，没有错误发生!";
                }
                #endregion
            }
            catch (Exception e)
            {
                // Replaces any per-message messages already collected, since the whole session
                // counts as failed.
                ErrMsg = "收邮件发生错误" + e.Message;
                ErrCode = -2;
                return;
            }
            finally
            {
                // Runs on every exit path, including the early return when the attachment folder
                // is missing.
                pop3Client.Disconnect();
                pop3Client = null;
            }
        }

        /// <summary>
        /// Finds image-like tags and captures their source value in the group "src", whether it is
        /// double-quoted, single-quoted or bare.
        /// </summary>
        private const string ImageReg = @"<[I|iM|mG|g][^>.]*?[s|Sr|Rc|C]=(""(?<src>[^""]+)""|'(?<src>[^']+)'|(?<src>\S+))[^>]*>";
        /// <summary>
        /// Builds and sends one outgoing mail over SMTP with LumiSoft. It normalizes the
        /// directories, collects the recipients, embeds local images as inline parts, adds the HTML
        /// body and the attachments, and then sends. ErrMsg starts as the success text and is
        /// replaced with a failure text and ErrCode -2 when anything in the try throws. Connect
        /// runs before the try, so a connection failure leaves this method and is recorded by
        /// ExecuteEmailTask's own catch.
        /// </summary>
        private void SendEmail(MailSendParameter par, ref string ErrMsg, out int ErrCode)
        {
            ErrCode = 0;
            ErrMsg = string.Format("【{0}】邮箱发送【{1}】邮件成功。", par.EmailAddress, string.IsNullOrWhiteSpace(par.Subject) ? "空主题" : par.Subject);
            // Ensures the virtual directory ends with "/", e.g. "crm" becomes "crm/", and a blank
            // value becomes "/".
            par.WebVirDir = string.IsNullOrWhiteSpace(par.WebVirDir) ? "/" : Regex.IsMatch(par.WebVirDir, @"/$") ? par.WebVirDir : par.WebVirDir + @"/";
            // A blank application directory falls back to "\", so file paths are combined under
            // the drive root.
            par.WebAppDir = string.IsNullOrWhiteSpace(par.WebAppDir) ? "\\" : par.WebAppDir;
            //构造LumiSoft发送邮件
            var smtpClient = new LumiSoft.Net.SMTP.Client.SMTP_Client(par.IsHelo);
            smtpClient.Connect(par.SMTPServer, par.Port, par.EnabledSL);
            try
            {
                //收件人               
                var toList = new List<string>();
                var ccList = new List<string>();
                var bccList = new List<string>();
                if (!string.IsNullOrWhiteSpace(par.ToAddress))
                {
                    // Addresses are separated by ";"; empty and whitespace-only entries are
                    // dropped.
                    var toArray = par.ToAddress.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                    toList = toArray.Where(str => !string.IsNullOrWhiteSpace(str)).ToList();
                }
                if (!string.IsNullOrWhiteSpace(par.CcListAddress))
                {
                    var ccArray = par.CcListAddress.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                    ccList = ccArray.Where(str => !string.IsNullOrWhiteSpace(str)).ToList();
                }
                if (!string.IsNullOrWhiteSpace(par.BcListAddress))
                {
                    var bccArray = par.BcListAddress.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                    bccList = bccArray.Where(str => !string.IsNullOrWhiteSpace(str)).ToList();
                }
                // For shared mailboxes the extra addresses are added to the To list.
                if (!string.IsNullOrWhiteSpace(par.CoObjectMailAddress))
                {
                    //如果来自共享邮箱，则加上当前操作人的邮箱
                    toList.AddRange(par.CoObjectMailAddress.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Where(str => !string.IsNullOrWhiteSpace(str)).ToList());
                }
                // With no To address, the first Cc (or else the first Bcc) address is copied into
                // To. The SMTP recipient loop later removes the duplicate with Distinct.
                if (toList.Count == 0 && ccList.Count > 0)
                {
                    toList.Add(ccList[0]);
                }
                if (toList.Count == 0 && bccList.Count > 0)
                {
                    toList.Add(bccList[0]);
                }
                // Throwing here lands in the catch below, which reports the mail as failed with
                // ErrCode -2.
                if (toList.Count == 0)
                {
                    throw new Exception("没有指定邮件的接收者。");
                }

                var mailMessage = new Mail_Message();
                mailMessage.Subject = par.Subject;
                mailMessage.MimeVersion = "1.0";
                mailMessage.MessageID = MIME_Utils.CreateMessageID();
                mailMessage.Date = DateTime.Now;

                mailMessage.From = new Mail_t_MailboxList();
                mailMessage.From.Add(new Mail_t_Mailbox(par.EmployeeName, par.EmailAddress));

                mailMessage.To = new Mail_t_AddressList();
                foreach (var toAddress in toList)
                {
                    mailMessage.To.Add(new Mail_t_Mailbox(null, toAddress));
                }

                if (ccList.Count > 0)
                {
                    mailMessage.Cc = new Mail_t_AddressList();
                    foreach (var ccAddress in ccList)
                    {
                        mailMessage.Cc.Add(new Mail_t_Mailbox(null, ccAddress));
                    }
                }
                if (bccList.Count > 0)
                {
                    mailMessage.Bcc = new Mail_t_AddressList();
                    foreach (var bccAddress in bccList)
                    {
                        mailMessage.Bcc.Add(new Mail_t_Mailbox(null, bccAddress));
                    }
                }


                // The top-level body is multipart/mixed; its boundary is a GUID with dashes
                // replaced by dots.
                var boundaryMsg = new MIME_b_MultipartMixed(new MIME_h_ContentType(MIME_MediaTypes.Multipart.mixed)
                {
                    Param_Boundary = (Guid.NewGuid().ToString().Replace('-', '.'))
                });
                mailMessage.Body = boundaryMsg;
                #region 拖图片引起有附件，上传附件两个中任意一个为真，没将图片属于附件这一情况考虑
                var r = new Regex(ImageReg);
                // Collects each distinct src value once, so an image used twice is embedded only
                // once and all its references are replaced together.
                Match m = r.Match(par.Content);
                if (m.Success)
                {
                    var Matches = new List<string>();
                    for (; m.Success; m = m.NextMatch())
                    {
                        if (Matches.IndexOf(m.Groups["src"].Value) == -1)
                            Matches.Add(m.Groups["src"].Value);
                    }
                    var rOptions = RegexOptions.IgnoreCase | RegexOptions.Multiline;
                    foreach (string item in Matches)
                    {
                        // The path is lowercased for lookup only; the replacement below uses the
                        // original item text, so it still matches the body.
                        string strRef = item.ToLower();
                        string filePath = string.Empty;
                        if (!strRef.StartsWith("http://"))
                        {
                            // Leading "../" segments become "~/", which is then removed; for
                            // example "../../upload/a.png" becomes "upload/a.png" under WebAppDir.
                            strRef = Regex.Replace(strRef, @"\b(..\/)+\b", "~/", rOptions);
                            strRef = Regex.Replace(strRef, @"~/", "", rOptions);
                            filePath = Path.Combine(par.WebAppDir, strRef.Replace("/", "\\"));
                            // The image is embedded only when the file exists and its full path
                            // lies inside WebAppDir's full path; anything resolving outside that
                            // folder stays as the original reference.
                            if (filePath != string.Empty && File.Exists(filePath) && Path.GetFullPath(filePath.Replace('\\', Path.DirectorySeparatorChar)).StartsWith(Path.GetFullPath(par.WebAppDir.Replace('\\', Path.DirectorySeparatorChar)).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
                            {
                                var mime_mixPic = new MIME_Entity();
                                mime_mixPic.ContentDisposition = new MIME_h_ContentDisposition(MIME_DispositionTypes.Inline);
                                // The Content-ID is a dash-free GUID with a fixed suffix, so each
                                // embedded image gets its own id.
                                mime_mixPic.ContentID = Guid.NewGuid().ToString().Replace("-", "") + "@zalvoliowy";
                                var mimeMediaType = new MIME_b_Image(MIME_Utils.GetMimeType(filePath));
                                mime_mixPic.Body = mimeMediaType;
                                mimeMediaType.SetDataFromFile(filePath, MIME_TransferEncodings.Base64);
                                boundaryMsg.BodyParts.Add(mime_mixPic);
                                // The body refers to the bare id, and the header then receives the
                                // same id in angle brackets, as Content-ID headers require.
                                par.Content = par.Content.Replace(item, "cid:" + mime_mixPic.ContentID);
                                mime_mixPic.ContentID = string.Format("<{0}>", mime_mixPic.ContentID);
                            }
                        }
                    }
                }
                #endregion

                var mixTOne = new MIME_Entity();
                var textPartPic = new MIME_b_Text(MIME_MediaTypes.Text.html);
                mixTOne.Body = textPartPic;
                // The HTML part is added after the embedded images and sent as quoted-printable
                // UTF-8, with the cid: references already in place.
                textPartPic.SetText(MIME_TransferEncodings.QuotedPrintable, Encoding.UTF8, par.Content);
                boundaryMsg.BodyParts.Add(mixTOne);
                #region 附件

                string fileName;
                // Normal mail takes its attachments from CRM_UploadFile rows linked to this
                // EmailID; co-mail uses the paths carried in par.AttachFiles.
                if (!par.IsCoMail)
                {
                    var objectTypeId = par.EmailID.ToString();
                    DbCommand fileCmd = db.GetSqlStringCommand("select FilePath,fileName from CRM_UploadFile where Coobject='OutEmail' and CoObjectTypeID=@CoObjectTypeID");
                    db.AddInParameter(fileCmd, "CoObjectTypeID", DbType.String, objectTypeId);
                    using (var dr = db.ExecuteReader(fileCmd))
                    {
                        while (dr.Read())
                        {
                            var filePath1 = dr["FilePath"].ToString();
                            if (!string.IsNullOrWhiteSpace(filePath1))
                            {
                                // Stored paths are web-style; they become relative Windows paths
                                // under WebAppDir, e.g. "/upload/a.doc" becomes "upload\a.doc".
                                filePath1 = filePath1.Replace("/", "\\");
                                if (filePath1.StartsWith("\\"))
                                {
                                    filePath1 = filePath1.Substring(1);
                                }
                                filePath1 = Path.Combine(par.WebAppDir, filePath1);
                                if (File.Exists(filePath1))
                                {
                                    // The stored display name is preferred; a NULL name falls back
                                    // to the file's own name on disk.
                                    fileName = dr["fileName"] == DBNull.Value ? new FileInfo(filePath1).Name : dr["fileName"].ToString();
                                    boundaryMsg.BodyParts.Add(MIME_Message.CreateAttachment(new FileStream(filePath1, FileMode.Open), fileName));
                                }
                            }
                        }
                    }
                }
                else if (par.AttachFiles.Length > 0)
                {
                    foreach (var attachFile in par.AttachFiles)
                    {
                        if (!string.IsNullOrWhiteSpace(attachFile))
                        {
                            // Co-mail paths may start with "~" and "/"; both are stripped before
                            // combining with WebAppDir.
                            var filePath1 = attachFile.TrimStart('~').Replace("/", "\\");
                            if (filePath1.StartsWith("\\"))
                            {
                                filePath1 = filePath1.Substring(1);
                            }
                            filePath1 = Path.Combine(par.WebAppDir, filePath1);
                            if (File.Exists(filePath1))
                            {
                                boundaryMsg.BodyParts.Add(MIME_Message.CreateAttachment(filePath1));
                            }
                        }
                    }
                }
                #endregion

                var smtpMessageStream = new MemoryStream();
                // Bcc is removed before serializing so those addresses do not appear in the
                // headers; they still receive the mail through RCPT TO below.
                mailMessage.Bcc = null;
                // Non-ASCII header text is Q-encoded as UTF-8 encoded-words.
                mailMessage.ToStream(smtpMessageStream, new MIME_Encoding_EncodedWord(MIME_EncodedWordEncoding.Q, Encoding.UTF8), Encoding.UTF8);
                smtpMessageStream.Position = 0;               

                smtpClient.EhloHelo(par.SMTPServer);
                // STARTTLS is used when the server advertises it and the connection is not secure
                // already.
                if (!smtpClient.IsSecureConnection && smtpClient.EsmtpFeatures != null && smtpClient.EsmtpFeatures.Any(f => string.Equals(f, "STARTTLS", StringComparison.OrdinalIgnoreCase)))
                {
                    smtpClient.StartTLS();
                }

                // Authenticates with the strongest method the server offers, and only when the
                // account is configured to require authentication.
                if (par.Authenticate)
                {
                    smtpClient.Auth(smtpClient.AuthGetStrongestMethod(par.AuthUuserName, par.AuthPwd));
                }
                // The envelope sender is the From address, with the serialized size passed along
                // with it.
                smtpClient.MailFrom(mailMessage.From[0].Address, smtpMessageStream.Length);
                // Every To, Cc and Bcc address is given once, compared without regard to case.
                foreach (string to in toList.Concat(ccList).Concat(bccList).Distinct(StringComparer.OrdinalIgnoreCase))
                {
                    smtpClient.RcptTo(to);
                }
                smtpClient.SendMessage(smtpMessageStream);
            }
            catch (Exception e)
            {
                ErrMsg = string.Format("【{0}】邮箱发送【{1}】邮件失败:{2}。", par.EmailAddress, string.IsNullOrWhiteSpace(par.Subject) ? "空主题" : par.Subject, e.Message);
                ErrCode = -2;
                return;
            }
            finally
            {
                smtpClient.Disconnect();
            }
        }

        /// <summary>
        /// Busy flag for the ten-minute workflow timeout check.
        /// </summary>
        private bool isWF = false;
        /// <summary>
        /// 定时检查工作流有效期
        /// </summary>
        /// <param name="stateInfo"></param>
        private void CheckWFOverTime(object stateInfo)
        {
            if (isWF)
            {
                return;
            }
            isWF = true;
            try
            {
                DbCommand cmd = db.GetStoredProcCommand("spCRM_WFUpdateTimeout");
                db.ExecuteNonQuery(cmd);
            }
            catch (Exception exp)
            {
                Logging.Log.Error("检查工作流超时发生错误：" + exp.Message);
            }
            finally
            {
                isWF = false;
            }
        }

        /// <summary>
        /// 微信数据处理
        /// 微信待办模块取待发送信息
        /// </summary>
        public DataTable GetWeiXinMessageData()
        {
            try
            {
                using (DbCommand com = db.GetSqlStringCommand("SELECT top 10 * from crm_WeiXinMessage order by id "))
                {
                    DataSet ds = db.ExecuteDataSet(com);
                    return ds.Tables[0];
                }
            }
            catch (Exception ex)
            {
                Logging.Log.Error(string.Format("{0}\r\n{1}", "取微信提醒消息发送错误", ex));
                return null;
            }
        }

        /// <summary>
        /// 微信模块:删除消息信息
        /// </summary>
        /// <param name="id"></param>
        public void DelWeiXinMessageData(int id)
        {
            try
            {
                using (DbCommand com = db.GetSqlStringCommand("delete crm_WeiXinMessage where id=@id "))
                {
                    db.AddInParameter(com, "id", DbType.Int32, id);
                    db.ExecuteNonQuery(com);
                }
            }
            catch (Exception ex)
            {
                Logging.Log.Error(string.Format("{0}\r\n{1}", "删除微信消息发生错误", ex));
            }
        }

        /// <summary>
        /// 微信模块:取微信应用回调url
        /// </summary>
        /// <returns>回调url</returns>
        private string GetWeiXinCallBackBaseUrl()
        {
            try
            {
                using (DbCommand com = db.GetSqlStringCommand("select CallBackBaseUrl from CRM_WeiXinCompany"))
                {
                    return Convert.ToString(db.ExecuteScalar(com));
                }
            }
            catch (Exception ex)
            {
                Logging.Log.Error(string.Format("{0}\r\n{1}", "取微信回调地址发生错误", ex));
                return null;
            }
        }

        /// <summary>
        /// 微信模块:取微信应用信息
        /// </summary>
        /// <param name="appkey">应用唯一标识</param>
        /// <returns>微信应用信息</returns>
        private DataTable SelectAppInfo(string appkey)
        {
            using (DbCommand com = db.GetSqlStringCommand(@"select a.*,b.CorpSecret from CRM_WeiXinApp AS a
                                                                        INNER JOIN dbo.CRM_WeiXinCompany AS b ON a.CorpID = b.CorpID AND a.appkey=@appkey"))
            {
                db.AddInParameter(com, "appkey", DbType.String, appkey);
                return db.ExecuteDataSet(com).Tables[0];
            }
        }

        /// <summary>
        /// 微信模块:取微信应用信息
        /// </summary>
        /// <param name="appKey">应用唯一标识</param>
        /// <returns>微信应用信息</returns>
        private ZalvoLio.Model.WeiXin.CRMWeiXinAppInfo GetAppInfo(string appKey)
        {
            DataTable dt = SelectAppInfo(appKey);
            if (dt != null && dt.Rows.Count > 0)
            {
                CRMWeiXinAppInfo result = new CRMWeiXinAppInfo();
                result.ID = Convert.ToInt32(dt.Rows[0]["ID"].ToString());
                result.WeiXinAppID = Convert.ToInt32(dt.Rows[0]["AppID"].ToString());
                result.WeiXinAppName = dt.Rows[0]["AppName"].ToString();
                result.WeiXinAppDesscription = dt.Rows[0]["AppDesscription"].ToString();
                result.WeiXinAppLogic = dt.Rows[0]["AppLogic"].ToString();
                result.WeiXinAppEncodingAESKey = dt.Rows[0]["AppEncodingAESKey"].ToString();
                result.WeiXinCorID = dt.Rows[0]["CorpID"].ToString().Trim();
                result.WeiXinAppToken = dt.Rows[0]["AppToken"].ToString().Trim();
                result.WeiXinAppKey = dt.Rows[0]["AppKey"].ToString();
                result.WeiXinAppSecret = dt.Rows[0]["CorpSecret"].ToString().Trim();
                return result;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 微信模块:取微信应用链接
        /// </summary>
        /// <returns>微信应用链接</returns>
        private string GetWeiXinUrl(string AppName, string actioname, string controllername, List<KeyValuePair<string, string>> parameter = null)
        {
            if (string.IsNullOrEmpty(actioname))
            {
                return string.Empty;
            }
            if (string.IsNullOrEmpty(_weixincallbackurl))
            {
                Logging.Log.Error("无效的CRM访问路径");
                return null;
            }
            // Leading "~" and "/" are removed so the action does not produce a double slash.
            actioname = actioname.TrimStart(new char[] { '~', '/' });
            string querystr = string.Empty;
            if (parameter != null && parameter.Count > 0)
            {
                parameter.ForEach(item =>
                    {
                        if (!string.IsNullOrEmpty(querystr))
                        {
                            querystr += "&";
                        }
                        // Values are URL-encoded and keys are used as given; pairs are joined with
                        // "&".
                        querystr += string.Format("{0}={1}", item.Key, HttpUtility.UrlEncode(item.Value));
                    });
                querystr = "?" + querystr;
            }
            return string.Format("{0}{1}/{2}/{3}/{4}/{5}", _weixincallbackurl, "mp", controllername, actioname, AppName, querystr);
        }

        /// <summary>
        /// 微信模块:产生外链
        /// </summary>
        /// <returns>微信应用链接</returns>
        protected string MakeWeiXinNewsSourceUrl(string pagepath, List<KeyValuePair<string, string>> parameter = null)
        {
            if (string.IsNullOrEmpty(pagepath) || parameter == null)
            {
                return pagepath;
            }
            string querystr = string.Empty;
            parameter.ForEach(item =>
            {
                if (!string.IsNullOrEmpty(querystr))
                {
                    querystr += "&";
                }
                querystr += string.Format("{0}={1}", item.Key, HttpUtility.UrlEncode(item.Value));
            });
            querystr = "?" + querystr;
            if (pagepath.EndsWith("/"))
            {
                return pagepath + string.Format("{0}", querystr);
            }
            else
            {
                return pagepath + string.Format("/{0}", querystr);
            }
        }

        /// <summary>
        /// 微信模块:发送图文消息
        /// </summary>
        /// <param name="info">图文消息信息</param>
        public void SendAppGraphicMessage(CRMWeiXinNewsInfo info)
        {
            if (!_EnabledWeiXin)
            {
                Logging.Log.Error("微信没有启用");
                return;
            }
            if (info.TaskType == TaskType.Schedule || info.TaskType == TaskType.ReceiveEmail)  //不处理日程和收邮件
            {
                Logging.Log.Error("业务类型不支持发生微信");
                return;
            }
            if (info == null || info.toUser == null || info.toUser.Count == 0)
            {
                Logging.Log.Error("微信参数不对");
                return;
            }
            if (_doworkweixinapp == null)
            {
                Logging.Log.Error("微信待办应用无效");
                return;
            }

            WeiXinSendNewsMessage sendmsg = new WeiXinSendNewsMessage();
            sendmsg.agentid = _doworkweixinapp.AppInfo.WeiXinAppID;
            // Recipients are joined with "|", e.g. ["u1","u2"] becomes "u1|u2".
            sendmsg.touser = string.Join("|", info.toUser);
            sendmsg.news = new WeiXinSendNewsArticle();
            sendmsg.news.articles = new List<WeiXinSendNewsArticleItem>();
            // The article link comes from MakeWeiXinNewsSourceUrl, so the task's parameters end up
            // in the query string.
            sendmsg.news.articles.Add(new WeiXinSendNewsArticleItem() { title = info.Title, description = info.messagecontent, url = this.MakeWeiXinNewsSourceUrl(info.JumpPageUrl, info.Parameter), picurl = info.picurl });
            var result = WeiXinAppMessageManager.SendMessage(_doworkweixinapp.AccessToken.Access_Token, sendmsg);
            if (result.errcode != 0)
            {
                Logging.Log.Error("发送微信消息发生错误：<br/>" + WeiXinErrCodeMessageMap.getErrMsg(result.errcode));
            }
        }

        /// <summary>
        /// 微信模块:对微信消息发送
        /// </summary>
        /// <param name="stateInfo"></param>
        private void DoWeiXinMessageTask(object stateInfo)
        {
            bool lockflag = false;
            try
            {
                Monitor.Enter(_weixinmessagelockob, ref lockflag);
                try
                {
                    DataTable outdt = GetWeiXinMessageData();   //从数据库中取待发送数据
                    if (outdt != null)
                    {
                        foreach (DataRow dr in outdt.Rows)
                        {
                            // Enum.Parse accepts the member name or its numeric text; an unknown
                            // value throws, and the outer catch ends this batch.
                            CrmBizObjectType objtype = (CrmBizObjectType)Enum.Parse(typeof(CrmBizObjectType), dr["ObjectType"].ToString());
                            CRMWeiXinNewsInfo sendmodel = null;
                            switch (objtype)
                            {
                                // Only standard workflow items are turned into messages; other
                                // object types are just removed from the queue.
                                case CrmBizObjectType.StandardWorkFlow:   // 非业务工作流对象处理
                                    sendmodel = new CRMWeiXinNewsInfo();
                                    sendmodel.AppKey = "WeiXinApp_DoWork";
                                    sendmodel.JumpPageUrl = GetWeiXinUrl(AppType.CRM.ToString(), "RemindDetail", "WeiXinApp_Remind", new List<KeyValuePair<string, string>>() { new KeyValuePair<string, string>("typeid", dr["ObjectTypeID"].ToString()) });
                                    // An empty or null link, from a missing callback base, means
                                    // the row is dropped without sending.
                                    if (!string.IsNullOrEmpty(sendmodel.JumpPageUrl))
                                    {
                                        (sendmodel).messagecontent = dr["MessageContent"].ToString();
                                        (sendmodel).Title = dr["Title"].ToString();
                                        (sendmodel).toUser = dr["toUser"].ToString().Split(',').ToList<string>();
                                        SendAppGraphicMessage(sendmodel);
                                    }
                                    break;
                                default:
                                    break;
                            }
                            // 从数据中删除
                            DelWeiXinMessageData(Convert.ToInt32(dr["id"]));
                        }   // end 循环每个send message
                    }
                }
                catch (Exception ex)
                {
                    Logging.Log.Error(ex);
                }
            }
            finally
            {
                if (lockflag)
                    Monitor.Exit(_weixinmessagelockob);
            }
        }
        #region 启动参数
        /// <summary>
        /// 命令行任务分配
        /// </summary>
        public static void Main(string[] args)
        {
            if (args.Length == 1)
            {
                switch (args[0].ToUpper())
                {
                    // /I：安装服务
                    case "/I":
                        {
                            serviceInstall();
                            return;
                        }
                    // /U：卸载服务 
                    case "/U":
                        {
                            StopServcice();
                            serviceUninstall();
                            return;
                        }
                    // /R：命令行运行
                    case "/R":
                        {
                            runConsole();
                            return;
                        }
                    // /S：系统服务运行
                    case "/S":
                        {
                            runService();
                            return;
                        }
                    // 无参数 显示帮助
                    case "/?":
                    case "/H":
                    default:
                        {
                            help();
                            break;
                        }
                }
            }
            else
            {
                help();
            }
        }

        /// <summary>
        /// 显示帮助信息
        /// </summary>
        private static void help()
        {
            // Lists /i, /u and /r; /s is the switch serviceInstall writes into the service's own
            // command line.
            Console.WriteLine("命令行参数:");
            Console.WriteLine("\t/i\t安装服务");
            Console.WriteLine("\t/u\t卸载服务");
            Console.WriteLine("\t/r\t运行程序");
        }

        /// <summary>
        /// 作为Windows服务运行
        /// </summary>
        private static void runService()
        {
            // ServiceBase.Run blocks until the service is stopped, and the service control manager
            // calls OnStart and OnStop.
            Logging.Log.Debug("启动" + ServiceConst.ServiceInfo.ScheduleTaskDisplayName + ".");
            ServiceBase.Run(new ScheduleTaskService());
        }

        /// <summary>
        /// 作为命令行程序运行
        /// </summary>
        private static void runConsole()
        {
            // Calls OnStart directly, so the timers run on pool threads until Enter is pressed;
            // the process then ends without OnStop being called.
            ScheduleTaskService point = new ScheduleTaskService();
            point.OnStart(null);
            Console.WriteLine("按回车键中止程序！");
            Console.ReadLine();
        }

        private static void serviceUninstall()
        {
            // Removes the registration by service name; StopServcice is called first in Main, so a
            // running instance gets a stop request beforehand.
            DirectServiceInstaller dsi = new DirectServiceInstaller();
            try
            {
                bool res = dsi.UnInstallService(ServiceConst.ServiceInfo.ScheduleTaskServiceName);
                if (res)
                {
                    Console.WriteLine(ServiceConst.ServiceInfo.ScheduleTaskDisplayName + "被卸载.");
                }
                else
                {
                    Console.WriteLine("卸载" + ServiceConst.ServiceInfo.ScheduleTaskDisplayName + "发生错误.");
                }
            }
            catch (Exception ex)
            {
                Logging.Log.Error("卸载" + ServiceConst.ServiceInfo.ScheduleTaskDisplayName + "发生错误：" + ex.Message);
            }
        }

        private static void serviceInstall()
        {
            DirectServiceInstaller dsi = new DirectServiceInstaller();
            try
            {
                // Registers the quoted path of this executable followed by " /s", so the service
                // control manager starts it through Main's /S branch.
                bool res = dsi.InstallService("\"" + System.Reflection.Assembly.GetExecutingAssembly().Location + "\" /s",
                    ServiceConst.ServiceInfo.ScheduleTaskServiceName, ServiceConst.ServiceInfo.ScheduleTaskDisplayName, @"星云CRM定时服务");
                if (res)
                {
                    Console.WriteLine(ServiceConst.ServiceInfo.ScheduleTaskDisplayName + "安装完成.");
                }
                else
                {
                    Console.WriteLine("安装" + ServiceConst.ServiceInfo.ScheduleTaskDisplayName + "服务发生错误.");
                }
            }
            catch (Exception ex)
            {
                Logging.Log.Error("安装" + ServiceConst.ServiceInfo.ScheduleTaskDisplayName + "发生错误：" + ex.Message);
            }
        }
        #endregion

        #region 组件初始化
        /// <summary>
        /// CanPauseAndContinue lets the service be paused and resumed; here pause is a full stop
        /// and resume a full restart.
        /// </summary>
        private void InitializeComponent()
        {
            this.CanPauseAndContinue = true;
        }

        /// <summary>
        /// Disposes the component container when present, then lets ServiceBase release its own
        /// resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion


        #region 服务启动，结束，暂停，继续
        protected override void OnStart(string[] args)
        {
            // A configuration or database failure in StartAll is rethrown here, so the service
            // reports a failed start.
            StartAll();
            Logging.Log.Debug(ServiceConst.ServiceInfo.ScheduleTaskDisplayName + "启动成功!");
        }

        protected override void OnStop()
        {
            StopAll();
        }

        protected override void OnPause()
        {
            // Pausing disposes every timer just as stopping does; OnContinue then rebuilds
            // everything with StartAll.
            StopAll();
        }

        /// <summary>
        /// 停止所有线程
        /// </summary>
        private void StopAll()
        {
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
            if (sms != null)
            {
                // Dropping these references makes the next StartAll build fresh ones through
                // GetConfig, so configuration changes take effect on restart.
                sms = null;
            }
            if (db != null)
            {
                db = null;
            }
        }

        /// <summary>
        /// 启动所有线程
        /// </summary>
        private void StartAll()
        {
            try
            {
                GetConfig();

                lock (m_lock)
                {
                    iniStatus = false;
                }

                lock (sync_lock)
                {
                    syncIniStatus = false;
                }

                // Mail tasks: first run after 60 seconds, then every 5 seconds.
                timerTaskCheck = new System.Threading.Timer(new TimerCallback(CheckMailTask), null, 60 * 1000, _checkInterval);
                // Sync tasks: first run after 6 seconds, then every minute, which lets
                // CheckSyncTask match the auto-sync minute.
                timerTaskCheckSync = new System.Threading.Timer(new TimerCallback(CheckSyncTask), null, 6 * 1000, 60 * 1000);
                // Routine schedule check every minute; the SQL allows at most one procedure run
                // per day.
                timerRoutine = new System.Threading.Timer(new TimerCallback(CheckRoutineTask), null, 5 * 1000, 60 * 1000);
                // Workflow timeouts every 10 minutes; share cleanup, birthday conversion and the
                // common task follow at hourly, hourly and 10-minute periods.
                timerWorkFlow = new System.Threading.Timer(new TimerCallback(CheckWFOverTime), null, 6 * 1000, 10 * 60 * 1000);
                timerClearObjectShare = new Timer(new TimerCallback(CheckObjectShare), null, 8 * 1000, 60 * 60 * 1000);
                _birthDayTimer = new Timer(new TimerCallback(ConvertBirthDay), null, 9 * 1000, 60 * 60 * 1000);
                _commonTimer = new Timer(new TimerCallback(execCommonTimeTask), null, 10 * 1000, 60 * 1000 * 10);
                // Login-message cleanup every 5 minutes; SMS alerts and WeChat messages every
                // minute.
                timerLoginInfo = new Timer(new TimerCallback(ClaerExpiredMessage), null, 5 * 1000, 5 * 60 * 1000);
                timerSystemAlertMsg = new Timer(new TimerCallback(SendRemindMsg), null, 7 * 1000, 60 * 1000);
                _weixinmessage = new Timer(new TimerCallback(DoWeiXinMessageTask), null, 6 * 1000, 60 * 1000); // 微信消息处理
            }
            catch (Exception exp)
            {
                Logging.Log.Error("启动服务发生错误" + exp.Message);
                throw;
            }
        }

        protected override void OnContinue()
        {
            // Rebuilds the whole service after a pause, reloading configuration from disk.
            StartAll();
        }

        /// <summary>
        /// Custom command 188, sent for example through ServiceController.ExecuteCommand, restarts
        /// all timers and reloads configuration without stopping the process.
        /// </summary>
        protected override void OnCustomCommand(int command)
        {
            base.OnCustomCommand(command);
            switch (command)
            {
                // 重启服务
                case 188:
                    {
                        StopAll();
                        StartAll();
                        break;
                    }
                default:
                    break;
            }
        }

        /// <summary>
        /// Finds this service by a case-insensitive name match and requests a stop.
        /// ServiceController.Stop returns without waiting for the service to finish stopping, and
        /// failures are only logged.
        /// </summary>
        public static void StopServcice()
        {
            ServiceController controller = null;
            ServiceController[] services = ServiceController.GetServices();
            for (int i = 0; i < services.Length; i++)
            {
                if (services[i].ServiceName.ToLower() == ServiceConst.ServiceInfo.ScheduleTaskServiceName.ToLower())
                {
                    controller = services[i];
                    break;
                }
            }
            try
            {
                if (controller != null)
                {
                    controller.Stop();
                }
            }
            catch (Exception exp)
            {
                Logging.Log.Error("停止服务发生错误" + exp.Message);
            }
        }
        #endregion

    }
}
