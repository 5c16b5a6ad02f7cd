/*
 * Finds an installed Windows service by name and decides whether it can be started or stopped.
 * Each check re-reads the live status, and a null controller always answers false.
 */
using System;
using System.ServiceProcess;

/// <summary>
/// Windows 服务的查找和状态判断（安装和升级逻辑的 UWSServiceUtility 用它控制 UWS 服务）。
/// </summary>
public static class ServiceUtilities
{
    /// <summary>
    /// 按服务名（不分大小写）找已安装的服务；没有安装（或本机不能列出服务）时返回 null。
    /// </summary>
    public static ServiceController ServiceFromName(string serviceName)
    {
        // Any exception while listing services is swallowed, so callers get the same null as for a
        // missing service.
        try
        {
            foreach (ServiceController service in ServiceController.GetServices())
            {
                if (string.Equals(service.ServiceName, serviceName, StringComparison.OrdinalIgnoreCase))
                {
                    return service;
                }
            }
        }
        catch (Exception)
        {
        }
        return null;
    }

    /// <summary>
    /// 服务已停止时可以启动。
    /// </summary>
    public static bool CanStartService(ServiceController service)
    {
        if (service == null)
        {
            return false;
        }
        // A ServiceController caches Status from when it was last read, so without Refresh a stale
        // Stopped or Running could be returned.
        service.Refresh();
        return service.Status == ServiceControllerStatus.Stopped;
    }

    /// <summary>
    /// 服务正在运行并且接受停止时可以停止。
    /// </summary>
    public static bool CanStopService(ServiceController service)
    {
        if (service == null)
        {
            return false;
        }
        service.Refresh();
        return service.Status == ServiceControllerStatus.Running && service.CanStop;
    }
}
