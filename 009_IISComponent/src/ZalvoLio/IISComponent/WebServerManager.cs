/*
 * Controls the IIS admin service and reports the installed IIS version. Restart launches iisreset
 * and returns without waiting. Stop, Pause, Continue and Start each open the IISADMIN service and
 * act only when its current status allows that transition; otherwise they do nothing. None of them
 * waits for the service to reach its new state. GetIISVersion asks a detection helper about each
 * version from IIS 4 upward and returns the first one found.
 */
using System.Diagnostics;
using System.ServiceProcess;

namespace ZalvoLio.IISComponent
{
    /// <summary>
    /// Web服务器设置
    /// </summary>
    public sealed class WebServerManager{
        /// <summary>
        /// 重启IIS
        /// </summary>
        public void Restart()
        {
            //根据iis厂家官方提示msdn的介绍.如果你没有安装ftp ,iisadmin 无法使用,所以会返回一个找不到服务的异常
            System.Diagnostics.Process.Start("iisreset");  //使用 iisreset 重启iis  
        }

        /// <summary>
        /// 停止IIS
        /// </summary>
        public void Stop()
        {
            // Only a Running service is stopped; a paused or already stopping service is left
            // alone, and Stop returns as soon as the request is sent.
            ServiceController iisAdmin = new ServiceController("IISADMIN");
            if (iisAdmin.Status == ServiceControllerStatus.Running)
            {
                iisAdmin.Stop();
            }   

        }

        /// <summary>
        /// 暂停IIS
        /// </summary>
        public void Pause()
        {
            // Pause acts only on a Running service; it does not check whether the service accepts
            // pause requests before calling Pause.
            ServiceController iisAdmin = new ServiceController("IISADMIN");
            if (iisAdmin.Status == ServiceControllerStatus.Running)
            {
                iisAdmin.Pause();
            }
        }

        /// <summary>
        /// 恢复IIS
        /// </summary>
        public void Continue()
        {
            ServiceController iisAdmin = new ServiceController("IISADMIN");
            // Continue applies only to a Paused service; any other status is a no-op.
            if (iisAdmin.Status == ServiceControllerStatus.Paused)
            {
                iisAdmin.Continue();
            }
        }


        /// <summary>
        /// 启动IIS
        /// </summary>
        public void Start()
        {
            ServiceController iisAdmin = new ServiceController("IISADMIN");
            // Start acts only from Stopped, so a service that is still stopping is not restarted.
            if (iisAdmin.Status == ServiceControllerStatus.Stopped)
            {
                iisAdmin.Start();
            }
        }

        /// <summary>
        /// 获取当前IIS版本
        /// </summary>
        /// <returns></returns>
        public static IISVersionType GetIISVersion()
        {
            // Checks run oldest version first and return on the first hit, so if several versions
            // are reported installed, the lowest one wins.
            if (Campari.Software.InternetInformationServicesDetection.IsInstalled(Campari.Software.InternetInformationServicesVersion.IIS_4))
            {
                return IISVersionType.IIS4;
            }
            if (Campari.Software.InternetInformationServicesDetection.IsInstalled(Campari.Software.InternetInformationServicesVersion.IIS_5))
            {
                return IISVersionType.IIS5;
            }
            if (Campari.Software.InternetInformationServicesDetection.IsInstalled(Campari.Software.InternetInformationServicesVersion.IIS_5_1))
            {
                return IISVersionType.IIS5_1;
            }
            if (Campari.Software.InternetInformationServicesDetection.IsInstalled(Campari.Software.InternetInformationServicesVersion.IIS_6))
            {

                return IISVersionType.IIS6;
            }
            if (Campari.Software.InternetInformationServicesDetection.IsInstalled(Campari.Software.InternetInformationServicesVersion.IIS_7))
            {
                return IISVersionType.IIS7;
            }
            if (Campari.Software.InternetInformationServicesDetection.IsInstalled(Campari.Software.InternetInformationServicesVersion.IIS_8))
            {
                return IISVersionType.IIS8;
            }
            // Unknow covers both an unrecognised version and no IIS at all; NotInstall is never
            // returned here.
            return IISVersionType.Unknow;
        }
    }
}
