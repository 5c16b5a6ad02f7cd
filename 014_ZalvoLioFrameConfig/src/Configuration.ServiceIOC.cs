using ZalvoLio.Frame.SeviceIOC;

namespace ZalvoLio.Frame.Configuration
{
    public partial class Configuration
    {
        private ServiceModuleContext m_ZalvoLioService;

        /// <summary>
        /// 服务组件的 IOC 容器, loaded on first use from the file that setup.config names in
        /// ServiceConfigFile ("~/CRMServiceConfig.config" as DbConfigTool writes it).
        /// </summary>
        public ServiceModuleContext ZalvoLioService
        {
            get
            {
                lock (m_lockobject)
                {
                    if (m_ZalvoLioService == null)
                    {
                        m_ZalvoLioService = new ServiceModuleContext(MapPath(Setting.ServiceConfigFile));
                    }
                    return m_ZalvoLioService;
                }
            }
        }
    }
}
