using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace ZalvoLio.IMServer.Installation
{
    /// <summary>
    /// 直接通过服务控制管理器（advapi32）安装、卸载 Windows 服务，不需要 InstallUtil。
    /// 只在 Windows 上可用；别处调用时 advapi32 不存在，抛出 DllNotFoundException。
    /// </summary>
    public class DirectServiceInstaller
    {
        private const int SC_MANAGER_ALL_ACCESS = 0xF003F;
        private const int SERVICE_ALL_ACCESS = 0xF01FF;
        private const int SERVICE_WIN32_OWN_PROCESS = 0x00000010;
        private const int SERVICE_AUTO_START = 0x00000002;
        private const int SERVICE_ERROR_NORMAL = 0x00000001;
        private const int SERVICE_CONFIG_DESCRIPTION = 1;
        private const int DELETE = 0x10000;

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct SERVICE_DESCRIPTION
        {
            public string lpDescription;
        }

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr OpenSCManager(string lpMachineName, string lpDatabaseName, int dwDesiredAccess);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr CreateService(IntPtr hSCManager, string lpServiceName, string lpDisplayName, int dwDesiredAccess,
            int dwServiceType, int dwStartType, int dwErrorControl, string lpBinaryPathName, string lpLoadOrderGroup,
            IntPtr lpdwTagId, string lpDependencies, string lpServiceStartName, string lpPassword);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr OpenService(IntPtr hSCManager, string lpServiceName, int dwDesiredAccess);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool ChangeServiceConfig2(IntPtr hService, int dwInfoLevel, ref SERVICE_DESCRIPTION lpInfo);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool DeleteService(IntPtr hService);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool CloseServiceHandle(IntPtr hSCObject);

        /// <summary>
        /// 以自动启动、本地系统账户安装服务；path 是服务的完整命令行。
        /// 打不开服务控制管理器时抛出 Win32Exception；创建服务失败（如已存在）返回 false。
        /// </summary>
        public bool InstallService(string path, string serviceName, string displayName, string description)
        {
            IntPtr scm = OpenSCManager(null, null, SC_MANAGER_ALL_ACCESS);
            if (scm == IntPtr.Zero)
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }
            try
            {
                IntPtr service = CreateService(scm, serviceName, displayName, SERVICE_ALL_ACCESS, SERVICE_WIN32_OWN_PROCESS,
                    SERVICE_AUTO_START, SERVICE_ERROR_NORMAL, path, null, IntPtr.Zero, null, null, null);
                if (service == IntPtr.Zero)
                {
                    return false;
                }
                try
                {
                    SERVICE_DESCRIPTION sd = new SERVICE_DESCRIPTION() { lpDescription = description };
                    ChangeServiceConfig2(service, SERVICE_CONFIG_DESCRIPTION, ref sd);
                }
                finally
                {
                    CloseServiceHandle(service);
                }
                return true;
            }
            finally
            {
                CloseServiceHandle(scm);
            }
        }

        /// <summary>
        /// 删除服务；服务不存在或删除失败返回 false。
        /// </summary>
        public bool UnInstallService(string serviceName)
        {
            IntPtr scm = OpenSCManager(null, null, SC_MANAGER_ALL_ACCESS);
            if (scm == IntPtr.Zero)
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }
            try
            {
                IntPtr service = OpenService(scm, serviceName, DELETE);
                if (service == IntPtr.Zero)
                {
                    return false;
                }
                try
                {
                    return DeleteService(service);
                }
                finally
                {
                    CloseServiceHandle(service);
                }
            }
            finally
            {
                CloseServiceHandle(scm);
            }
        }
    }
}
