/*
 * Starts and stops one Windows service found by name. The constructor looks the service up once,
 * and each start or stop call refreshes its status first, acting only when ServiceUtilities
 * reports the action is possible.
 */
using System.ServiceProcess;

namespace AutoUpLogic
{
    public class UWSServiceUtility
    {
        private const string UwsServiceName = "UltiDev Web Server Pro";
        private ServiceController service;

        private void InitService()
        {
            // When this lookup gives null, both Can properties return false.
            service = ServiceUtilities.ServiceFromName(UwsServiceName);
        }

        /// <summary>
        /// 如果服务已安装并且可启动，则返回 true；否则返回 false。
        /// </summary>
        public bool CanStartService
        {
            get
            {
                if (service == null)
                {
                    return false;
                }
                return ServiceUtilities.CanStartService(service);
            }
        }

        /// <summary>
        /// 如果服务已安装并且可停止，则返回 true；否则返回 false。
        /// </summary>
        public bool CanStopService
        {
            get
            {
                if (service == null)
                {
                    return false;
                }
                return ServiceUtilities.CanStopService(service);
            }
        }

        public UWSServiceUtility()
        {
            CheckService();
        }

        private void CheckService()
        {
            // The first call looks the service up, and later calls Refresh, because a
            // ServiceController caches its status until refreshed. The properties do not refresh,
            // so they report the status as of the last lookup or refresh.
            if (service == null)
            {
                InitService();
            }
            else
            {
                service.Refresh();
            }
        }

        /// <summary>
        /// 启动服务。
        /// </summary>
        public void StartService()
        {
            CheckService();
            if (ServiceUtilities.CanStartService(service))
            {
                service.Start();
            }
        }

        /// <summary>
        /// 停止服务。
        /// </summary>
        public void StopService()
        {
            CheckService();
            if (ServiceUtilities.CanStopService(service))
            {
                service.Stop();
            }
        }
    }
}
