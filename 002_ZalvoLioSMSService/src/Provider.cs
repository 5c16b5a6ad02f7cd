/*
 * Supplies one shared SMS service, resolved from a Ninject kernel held by a ServiceModuleContext.
 * The constructor, and each later Refresh, runs LoadConfig, which reads the configured SMS
 * provider type. For two types it builds an in-memory XML module that binds ISMSService to a
 * chosen implementation; any other type loads a module file named in the framework settings. A
 * ReaderWriterLock lets many callers resolve the service at once, while Refresh replaces the
 * context under the writer lock.
 */
using System;
using System.Threading;
using ZalvoLio.Frame.SeviceIOC;
using ZalvoLio.Frame.SMSService;
using ZalvoLio.Model;
using Ninject;

namespace ZalvoLio.SMSService
{
    /// <summary>
    /// 服务提供者
    /// </summary>
    public class Provider
    {
        ServiceModuleContext m_ServiceModuleContext = null;

        /// <summary>
        /// Readers are SMS calls and the writer is Refresh; both go through this lock to touch
        /// m_ServiceModuleContext.
        /// </summary>
        private ReaderWriterLock lockob;
        
        private Provider()
        {
            // The lock must exist before any caller can reach the instance. LoadConfig runs here
            // without the lock because the object is not yet published.
            lockob = new ReaderWriterLock();
            LoadConfig();

        }
        private void LoadConfig()
        {
            var smsType = ZalvoLio.PubBusiness.Configuration.SystemConfigManager.Create<SmsConfigInfo>(true).SMSProviderType;
            switch (smsType)
            {
                case SMSProviderType.Aliyun:
                    {
                        // The two named cases build the same one-binding module, named
                        // CRMSMSService, and differ only in the "to" implementation type.
                        var doc = new System.Xml.Linq.XDocument();
                        doc.Declaration = new System.Xml.Linq.XDeclaration("1.0", "utf-8", null);

                        var moduleElement = new System.Xml.Linq.XElement("module", new System.Xml.Linq.XAttribute("name", "CRMSMSService"));

                        moduleElement.Add(new System.Xml.Linq.XElement("bind",
                            new System.Xml.Linq.XAttribute("service", "ZalvoLio.Frame.SMSService.ISMSService,ZalvoLio.Frame.ISMSService,Version=2.0.0.0,Culture=neutral,PublicKeyToken=3f568ce6dbf23a3a"),
                            new System.Xml.Linq.XAttribute("to", "ZalvoLio.Frame.SMSService.DefaultSMS,ZalvoLio.Frame.DefaultSMS,Version=2.0.0.0,Culture=neutral,PublicKeyToken=3f568ce6dbf23a3a")));

                        doc.Add(moduleElement);
                        m_ServiceModuleContext = new ServiceModuleContext(doc);
                    }
                    break;
                case SMSProviderType.Tencent:
                    {
                        var doc = new System.Xml.Linq.XDocument();
                        doc.Declaration = new System.Xml.Linq.XDeclaration("1.0", "utf-8", null);

                        var moduleElement = new System.Xml.Linq.XElement("module", new System.Xml.Linq.XAttribute("name", "CRMSMSService"));

                        moduleElement.Add(new System.Xml.Linq.XElement("bind",
                            new System.Xml.Linq.XAttribute("service", "ZalvoLio.Frame.SMSService.ISMSService,ZalvoLio.Frame.ISMSService,Version=2.0.0.0,Culture=neutral,PublicKeyToken=3f568ce6dbf23a3a"),
                            new System.Xml.Linq.XAttribute("to", "ZalvoLio.Frame.SMSService.TencentSMS,ZalvoLio.Frame.TencentSMS,Version=2.0.0.0,Culture=neutral,PublicKeyToken=3f568ce6dbf23a3a")));

                        doc.Add(moduleElement);
                        m_ServiceModuleContext = new ServiceModuleContext(doc);
                    }
                    break;

                // Example: "~/Config/ioc.xml" becomes "/Config/ioc.xml", then "\Config\ioc.xml",
                // then "Config\ioc.xml". The leading backslash must go, because Path.Combine
                // returns a rooted second argument unchanged, which would drop the root directory.
                default:
                    {
                        // 从配置文件获取IOC容器的初始化配置文件
                        string configFile = ZalvoLio.Frame.Configuration.Configuration.Instance.Setting.ServiceConfigFile;
                        // 对文件名称格式进行转换
                        configFile = configFile.TrimStart(new char[] { '~' });
                        configFile = configFile.Replace('/', '\\');
                        configFile = configFile.TrimStart(new char[] { '\\' });

                        configFile = System.IO.Path.Combine(ZalvoLio.Common.WebUtility.RootPhysicalDir, configFile);
                        m_ServiceModuleContext = new ServiceModuleContext(configFile);
                    }
                    break;
            }   
                     
            
            return;
        }
        /// <summary>
        /// 刷新自身的配置
        /// </summary>
        public void Refresh()
        {
            // If the writer lock is not granted within 1000 ms, ApplicationException is thrown
            // before the try block, so no release is attempted.
            lockob.AcquireWriterLock(1000);
            try
            {
                // If LoadConfig throws after this, the context stays null, and later SMS reads
                // fail until a Refresh succeeds.
                m_ServiceModuleContext = null;
                LoadConfig();
            }
            finally
            {
                lockob.ReleaseWriterLock();
            }
        }

        /// <summary>
        /// The static initializer runs once per type, so every caller shares this single instance.
        /// </summary>
        static readonly Provider _instance = new Provider();

        /// <summary>
        /// 服务提供者
        /// </summary>
        public static Provider Instance 
        {
            get
            {
                return _instance;
            }
        }

        /// <summary>
        /// SMS服务
        /// </summary>
        public ISMSService SMS
        {
            get
            {
                // Waits up to 5000 ms for the reader lock, then throws ApplicationException.
                lockob.AcquireReaderLock(5000);
                try
                {
                    return m_ServiceModuleContext.Kernel.Get<ISMSService>();
                }
                finally
                {
                    lockob.ReleaseReaderLock();
                }
            }
        }

    }
}
