/*
 * Stops or starts Windows services whose names appear in a given list, matching names without
 * regard to case. It also offers shortcuts that apply both actions to a fixed list of names. Each
 * call enumerates every installed service through ServiceController.GetServices and acts only on
 * those found in the list, so listed names that are not installed are skipped silently. Starting a
 * service also sets its start type to automatic through an sc command run by
 * ProcessUtility.RunCmd. It then waits up to 60 seconds for the service to reach Running.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceProcess;
using ZalvoLio.Frame.Common;

namespace AutoUpLogic
{
    /// <summary>
    /// Equality comparer for the service-name lookups below; Equals lowercases both strings before
    /// comparing, so "MyService" and "myservice" match.
    /// </summary>
    public class StringComparer : IEqualityComparer<string>
    {
        public bool Equals(string x, string y)
        {
            return x.ToLower() == y.ToLower();
        }

        public int GetHashCode(string obj)
        {
            if (Object.ReferenceEquals(obj, null)) return 0;
            return obj.GetHashCode();
        }
    }

    public static class CRMServiceUtility
    {
        /// <summary>
        /// Fixed service names acted on by StartCrmServices and StopCrmServices; any entry not
        /// installed on the machine is ignored by the lookups.
        /// </summary>
        static string[] crmServiceLst = new string[] {
            "任我行CRM数据库备份服务", "ZalvoLioBakFileService",
            "任我行CRM定时服务", "任我行CRM任我搜索引服务",
            "任我行CRM大众S数据库备份服务", "ZalvoLio_PUBSBakFileService",
            "任我行CRM大众S定时服务"
        };

        public static void StopServices(params string[] servicenames)
        {
            if (servicenames == null || servicenames.Length <= 0) return;
            var c = new StringComparer();
            var services = ServiceController.GetServices();
            foreach (var s in services)
            {
                // A service is stopped only if it accepts stop requests and is not already
                // stopped; Stop is issued without waiting for the service to finish stopping.
                if (servicenames.Contains(s.ServiceName, c) && s.CanStop && s.Status != ServiceControllerStatus.Stopped)
                {
                    s.Stop();
                }
            }
        }

        public static void StartServices(params string[] servicenames)
        {
            if (servicenames == null || servicenames.Length <= 0) return;
            var c = new StringComparer();
            var services = ServiceController.GetServices();
            foreach (var s in services)
            {
                if (servicenames.Contains(s.ServiceName, c))
                {
                    // Quotes are stripped from the name before it is wrapped in quotes for the
                    // command line; sc expects the space after "start=".
                    ProcessUtility.RunCmd(string.Format("sc config \"{0}\" start= auto", s.ServiceName.Replace("\"", "")));
                    if (s.Status != ServiceControllerStatus.Running)
                    {
                        s.Start();
                        // A timeout is swallowed, so the loop moves on to the next service even if
                        // this one is still starting.
                        try
                        {
                            s.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(60));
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
}
