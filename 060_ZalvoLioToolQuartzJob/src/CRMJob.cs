/*
 * Provides an abstract Quartz job base whose CheckTriggerData builds a CRMContext once per job and
 * caches it in the job's JobDataMap. On the first run it reads the settings file path from the
 * map, loads and decrypts the connection strings, and, when SMS is enabled, picks an SMS provider
 * from a database parameter and resolves ISMSService through a Ninject module. Later runs return
 * the cached context directly. Subclasses implement Execute and should treat a null context as a
 * failed, already-logged setup.
 */
using System;
using System.Data.Common;
using System.IO;
using System.Xml.Linq;
using ZalvoLio.Frame.Common;
using ZalvoLio.Frame.Config;
using ZalvoLio.Frame.Log;
using ZalvoLio.Frame.SeviceIOC;
using ZalvoLio.Frame.SMSService;
using Ninject;
using Ninject.Modules;
using Quartz;
using Quartz.Util;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Microsoft.Practices.EnterpriseLibrary.Data.Sql;

namespace ZalvoLio.Tool.QuartzJob
{
    /// <summary>
    /// Only one instance per job key runs at a time, and the JobDataMap is saved after each run,
    /// which lets the context added by CheckTriggerData be found on later runs.
    /// </summary>
    [DisallowConcurrentExecution]
    [PersistJobDataAfterExecution]
    public abstract class CRMJob : IJob
    {
        #region 属性

        /// <summary>
        /// CheckTriggerData caches the built context under this key; a non-null value here skips
        /// all setup.
        /// </summary>
        protected const string CRMContextKey = "zalvolio_context";

        /// <summary>
        /// The JobDataMap key holding the settings file path; if the key is missing, no context is
        /// built.
        /// </summary>
        public const string CRMConfigFileKey = "zalvolio_ConfigFile";

        /// <summary>
        /// Its value goes through Convert.ToBoolean straight into CRMContext.EabledSMS, so true
        /// turns SMS on.
        /// </summary>
        public const string CRMDisabledSMSKey = "zalvolio_DisableSMS";

        public const string CRMJobFile = "crmjobs.xml";

        public const string CRMJobFileKey = "zalvolio_JobFile";

        public const string CRMJobFileDefaultKey = "zalvolio_JobFileDefault";

        /// <summary>
        /// Created from the decrypted main connection string when a context is first built, and
        /// used for the SMS provider lookup.
        /// </summary>
        private Database db;

        #endregion

        #region 重载

        /// <summary>
        /// Holds the subclass job body; the explicit interface method below calls it and then
        /// returns an already completed Task.
        /// </summary>
        public abstract void Execute(IJobExecutionContext context);

        // Quartz 3: IJob.Execute returns a Task; the jobs run synchronously
        System.Threading.Tasks.Task IJob.Execute(IJobExecutionContext context) { Execute(context); return System.Threading.Tasks.Task.CompletedTask; }

        #endregion

        #region 方法

        /// <summary>
        /// Every failure path logs a message and returns null: no JobDataMap, no settings-file key,
        /// a missing file, or any exception during setup.
        /// </summary>
        protected CRMContext CheckTriggerData(IJobExecutionContext context)
        {
            string JobName = string.Format("任务{0}", context.JobDetail.Key);
            CrmLogger.Write(string.Format("{0}数据检查", JobName));
            if (context.JobDetail.JobDataMap != null)
            {
                try
                {
                    #region 获取任务执行上下文信息

                    if (!context.JobDetail.JobDataMap.ContainsKey(CRMContextKey) || context.JobDetail.JobDataMap[CRMContextKey] == null)
                    {
                        #region 获取ZalvoLio对应的Web.config文件信息

                        if (!context.JobDetail.JobDataMap.ContainsKey(CRMConfigFileKey))
                        {
                            CrmLogger.Write(string.Format("{0}的Web配置文件信息没有设置", JobName));
                            return null;
                        }

                        // Defaults: SMS is off, there is no service, and Process is false unless
                        // later steps change them.
                        var _CRMContext = new CRMContext();
                        _CRMContext.EabledSMS = false;
                        _CRMContext.Job = JobName;
                        _CRMContext.SMS = null;
                        _CRMContext.Process = false;
                        
                        var rootwebconfigfile = (string) context.JobDetail.JobDataMap[CRMConfigFileKey];
                        if (!File.Exists(rootwebconfigfile))
                        {
                            CrmLogger.Write(string.Format("{0}对应的星云CRM数据库连接文件{1}不存在无法启动任务！", JobName, rootwebconfigfile));
                            return null;
                        }

                        // The settings file is deserialized, and the main connection string is
                        // decrypted. A failure here reaches the outer catch and aborts setup.
                        var setting = XmlSerializerHelper<Setting>.GetSettings(rootwebconfigfile);
                        _CRMContext.DbConnectionStr = DbConfig.Decrypt(setting.DBConfigInfo.ConStr);
                        db = new SqlDatabase(_CRMContext.DbConnectionStr);
                        // The ERP connection string is optional. Any exception while reading or
                        // decrypting it leaves an empty string instead of failing the job.
                        try
                        {
                            _CRMContext.ErpDbConnectionStr = DbConfig.Decrypt(setting.DBConfigInfo.ErpDbConstr); 
                        }
                        catch
                        {
                            _CRMContext.ErpDbConnectionStr = string.Empty;
                        }
                        _CRMContext.WebConfig = rootwebconfigfile;

                        #endregion

                        #region 判断实发是否启用手机短信

                        // A missing key is only logged, and SMS stays disabled.
                        if (!context.JobDetail.JobDataMap.ContainsKey(CRMDisabledSMSKey))
                        {
                            CrmLogger.Write(string.Format("{0}的实发启用手机短信没有设置", JobName));
                        }
                        else
                        {
                            _CRMContext.EabledSMS = Convert.ToBoolean(context.JobDetail.JobDataMap[CRMDisabledSMSKey]);
                        }
                        if (_CRMContext.EabledSMS)
                        {
                            int SMSServerType = 1;
                            using (var cmd = db.GetSqlStringCommand("select value from dbo.CRM_SystemParameter where parameter='SMSProviderType'"))
                            {
                                // ExecuteScalar returning null (no row) gives 0 and falls to the
                                // default branch. A DBNull value throws and ends in the outer
                                // catch. The initial 1 is always overwritten.
                                SMSServerType = Convert.ToInt32(db.ExecuteScalar(cmd));
                            }

                            // 默认服务
                            ServiceModuleContext smsModuleContext = null;
                            // Types 1 and 2 build an in-memory module binding ISMSService to a
                            // fixed implementation. Any other value loads a module definition file
                            // named by the settings.
                            switch (SMSServerType)
                            {
                                //默认的手机短信
                                case 1:
                                    XDocument defineDocument = new XDocument();
                                    defineDocument.Declaration = new XDeclaration("1.0", "utf-8", null);
                                    XElement element = new XElement("module", new XAttribute("name", "CRMSMSService"));
                                    element.Add(new XElement("bind", new XAttribute("service", "ZalvoLio.Frame.SMSService.ISMSService,ZalvoLio.Frame.ISMSService,Version=2.0.0.0,Culture=neutral,PublicKeyToken=3f568ce6dbf23a3a"),
                                                                     new XAttribute("to", "ZalvoLio.Frame.SMSService.DefaultSMS,ZalvoLio.Frame.DefaultSMS,Version=2.0.0.0,Culture=neutral,PublicKeyToken=3f568ce6dbf23a3a")));
                                    defineDocument.Add(element);
                                    smsModuleContext = new ServiceModuleContext(defineDocument);
                                    break;
                                //腾讯短信
                                case 2:
                                    XDocument defineDocument1 = new XDocument();
                                    defineDocument1.Declaration = new XDeclaration("1.0", "utf-8", null);
                                    XElement element1 = new XElement("module", new XAttribute("name", "CRMSMSService"));
                                    element1.Add(new XElement("bind", new XAttribute("service", "ZalvoLio.Frame.SMSService.ISMSService,ZalvoLio.Frame.ISMSService,Version=2.0.0.0,Culture=neutral,PublicKeyToken=3f568ce6dbf23a3a"),
                                                                      new XAttribute("to", "ZalvoLio.Frame.SMSService.TencentSMS,ZalvoLio.Frame.TencentSMS,Version=2.0.0.0,Culture=neutral,PublicKeyToken=3f568ce6dbf23a3a")));
                                    defineDocument1.Add(element1);
                                    smsModuleContext = new ServiceModuleContext(defineDocument1);
                                    break;
                                //客户自定义
                                default:
                                    // For example, "~/cfg/sms.xml" becomes "cfg/sms.xml" and is
                                    // then joined to the settings file's directory. A null
                                    // ServiceConfigFile throws here and aborts setup.
                                    string _webService = setting.ServiceConfigFile;
                                    if (_webService.StartsWith("~/"))
                                    {
                                        _webService = _webService.Substring(2);
                                    }
                                    _webService = Path.Combine(Path.GetDirectoryName(rootwebconfigfile), _webService);
                                    // If the module file is absent, SMS stays null even though
                                    // EabledSMS is true, and nothing is logged.
                                    if (File.Exists(_webService))
                                    {
                                        smsModuleContext = new ServiceModuleContext(_webService);
                                    }
                                    break;
                            }
                            if (smsModuleContext != null)
                            {
                                _CRMContext.SMS = smsModuleContext.Kernel.Get<ISMSService>();
                            }
                        }

                        #endregion

                        // Storing the context here is what makes later runs take the cached return
                        // below, which avoids reloading settings and reconnecting.
                        context.JobDetail.JobDataMap.Add(CRMContextKey, _CRMContext);
                        CrmLogger.Write(string.Format("{0}CRM上下文初始化完成", JobName));
                        return _CRMContext;
                    }
                    // The cached object is returned as is, so changes a job makes to it carry over
                    // into later runs.
                    return (CRMContext)context.JobDetail.JobDataMap[CRMContextKey];

                    #endregion
                }
                catch (Exception exp)
                {
                    // Only the exception message is logged, and the context is not cached, so the
                    // next run retries the whole setup.
                    CrmLogger.Write(string.Format("{0}初始化任务上下文发生错误：{1}", JobName, exp.Message));
                    return null;
                }   
            }
            CrmLogger.Write(string.Format("{0}JobDataMap属性为空", JobName));
            return null;
        }

        #endregion
    }

    /// <summary>
    /// Pairs a job name with the path of its settings file.
    /// </summary>
    public class CRMJobItem
    {
        public string JobName { get; set; }

        public string ConfigFile { get; set; }
    }

    /// <summary>
    /// Wraps a list of CRMJobItem entries under the property Job.
    /// </summary>
    public class CRMJobList
    {
        public System.Collections.Generic.List<CRMJobItem> Job { get; set; }
    }
}
