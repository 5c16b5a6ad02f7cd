/*
 * Starts and stops the three CRM Windows services named in ServiceInfo by matching them against
 * the services installed on the machine. Names are compared ignoring case through the
 * StringComparer defined below, and names with no installed service are ignored.
 */
using ServiceConst;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceProcess;

namespace ZalvoLio.Tool.IntallLogic
{
    public static class CRMServiceUtility
    {
        /// <summary>
        /// Used by StartCrmServices and StopCrmServices, which AutoUpgrade calls around an install.
        /// </summary>
        private static string[] crmServiceLst = new string[]
        {
            ServiceInfo.BackFileServiceName,
            ServiceInfo.BackSQLServiceName,
            ServiceInfo.ScheduleTaskServiceName
        };
        /// <summary>
        /// 停止服务
        /// </summary>
        /// <param name="servicenames"></param>
        public static void StopServices(params string[] servicenames)
        {
            // A null or empty list does nothing.
            if (servicenames == null || servicenames.Length==0) return;
            IEnumerable<string> serviceNamesEnum = servicenames;
            StringComparer cps = new StringComparer();

            foreach (ServiceController controller in ServiceController.GetServices())
            {
                if (serviceNamesEnum.Contains(controller.ServiceName, cps)) //匹配
                {
                    if (controller.CanStop)
                    {
                        if (controller.Status != ServiceControllerStatus.Stopped)
                        {
                            // Stop is requested without waiting, so a service may still be
                            // stopping when this returns; services that report CanStop as false
                            // are left running.
                            controller.Stop();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 启动服务
        /// </summary>
        /// <param name="servicenames"></param>
        public static void StartServices(params string[] servicenames)
        {
            if (servicenames == null || servicenames.Length == 0) return;
            IEnumerable<string> serviceNamesEnum = servicenames;
            StringComparer cps = new StringComparer();

            foreach (ServiceController controller in ServiceController.GetServices())
            {
                if (serviceNamesEnum.Contains(controller.ServiceName, cps)) //匹配
                {
                    // Each matched service is set to automatic start through sc, even if it is
                    // already running.
                    ProcessUtility.RunCmd(string.Format("sc config {0} start= auto", controller.ServiceName));
                    if (controller.Status != ServiceControllerStatus.Running)
                    {
                        controller.Start();
                        
                        try
                        {
                            // Waits up to 60 seconds per service; a timeout is ignored and the
                            // loop moves on.
                            controller.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(60));
                        }
                        catch (System.ServiceProcess.TimeoutException)
                        {
                        }
                    }
                }
            }
        }

        public static void StartCrmServices()
        {
            StartServices(crmServiceLst);
        }

        public static void StopCrmServices()
        {
            StopServices(crmServiceLst);
        }

    }

    /// <summary>
    /// Matches strings ignoring case. Code in this namespace that writes StringComparer gets this
    /// class rather than System.StringComparer.
    /// </summary>
    public class StringComparer : IEqualityComparer<string>
    {
        public bool Equals(string x, string y)
        {
            // Both arguments must be non-null, because each is lower-cased.
            return x.ToLower() == y.ToLower();
        }

        public int GetHashCode(string obj)
        {
            if (obj == null) return 0;
            return obj.GetHashCode();
        }
    }
}
