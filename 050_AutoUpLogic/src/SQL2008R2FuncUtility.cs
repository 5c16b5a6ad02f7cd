/*
 * Uses the registry to check whether SQL Server client components are present, and installs
 * missing ones from PackDownloader.DownloadSaveDir. Each check opens HKLM in the 64-bit view on
 * 64-bit Windows and the 32-bit view otherwise. It reads a version value from a CurrentVersion key
 * and compares its leading number with a minimum. InstallFuncPack uses the checks to skip what is
 * present, then runs the installers one after another and stops at the first run that reports
 * failure.
 */
using System;
using Microsoft.Win32;

namespace AutoUpLogic
{
    /// <summary>
    /// SQLSever2008R2功能包
    /// </summary>
    public static class SQL2008R2FuncUtility
    {
        /// <summary>
        /// 检查SMO是否已安装
        /// </summary>
        /// <returns>如果是，则返回 true；否则返回 false</returns>
        public static bool SMOInstalled()
        {
            #region 通过注册表判断SMO是否安装完成
            // The view follows the OS, not the process, so a 32-bit process on 64-bit Windows
            // still reads the 64-bit registry.
            RegistryView view = Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32;

            using (var smoRegKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view))
            {
                using (var reg_SMO_10 = smoRegKey.OpenSubKey(@"SOFTWARE\Microsoft\Microsoft SQL Server\SharedManagementObjects\CurrentVersion"))
                {
                    // A missing key counts as not installed.
                    if (reg_SMO_10 == null) return false;

                    // A missing value is read as an empty string and returns false on the next
                    // line.
                    string version = Convert.ToString(reg_SMO_10.GetValue("Version", string.Empty));

                    if (version.Length == 0) return false;

                    string[] verTemp = version.Split('.');
                    // At least two dot-separated parts are required, so a bare 10 fails while
                    // 10.50.1600.1 passes; only the first part is compared.
                    if (verTemp.Length < 2) return false;

                    int vs;
                    if (int.TryParse(verTemp[0], out vs))
                    {
                        // A major of 10 or more counts. 10.50.1600.1 gives 10 and true; 9.00.4035
                        // gives 9 and false.
                        return vs >= 10;
                    }
                    return false;
                }
            }
            #endregion
        }
     /// <summary>
        /// 检查MSXML60是否已安装
        /// </summary>
        /// <returns>如果是，则返回 true；否则返回 false</returns>
        public static bool MSXML60Installed()
        {
            #region 通过注册表判断MSXML60是否安装完成
            RegistryView view = Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32;

            using (var xmlRegKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view))
            {
                using (var reg_msxml_10 = xmlRegKey.OpenSubKey(@"SOFTWARE\Microsoft\MSXML 6.0 Parser and SDK\CurrentVersion"))
                {
                    if (reg_msxml_10 == null) return false;

                    // This check reads PatchLevel rather than Version, with the same two-part
                    // rule.
                    string version = Convert.ToString(reg_msxml_10.GetValue("PatchLevel", string.Empty));

                    if (version.Length == 0) return false;

                    string[] verTemp = version.Split('.');
                    if (verTemp.Length < 2) return false;

                    int vs;
                    if (int.TryParse(verTemp[0], out vs))
                    {
                        // Any major of 6 or more counts.
                        return vs >= 6;
                    }
                    return false;
                }
            }
            #endregion
        }

        /// <summary>
        /// 检查SQLServer2005Client是否已安装
        /// </summary>
        /// <returns>如果是，则返回 true；否则返回 false</returns>
        public static bool SQL2005NClientInstalled()
        {
            #region 通过注册表判断Native是否安装完成
            RegistryView view = Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32;

            using (var smoRegKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view))
            {
                using (var reg_client_09 = smoRegKey.OpenSubKey(@"SOFTWARE\Microsoft\Microsoft SQL Native Client\CurrentVersion"))
                {
                    if (reg_client_09 == null) return false;

                    string version = Convert.ToString(reg_client_09.GetValue("Version", string.Empty));

                    if (version.Length == 0) return false;

                    string[] verTemp = version.Split('.');
                    if (verTemp.Length < 2) return false;

                    int vs;
                    if (int.TryParse(verTemp[0], out vs))
                    {
                        // Any major of 9 or more counts, so a newer client under this key also
                        // passes.
                        return vs >= 9;
                    }
                    return false;
                }
            }
            #endregion
        }

        /// <summary>
        /// 检查SQLServer2008Client是否已安装
        /// </summary>
        /// <returns>如果是，则返回 true；否则返回 false</returns>
        public static bool SQL2008NClientInstalled()
        {
            #region 通过注册表判断Native是否安装完成
            RegistryView view = Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32;

            using (var smoRegKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view))
            {
                // Looks under SQLNCLI10 instead of the older Native Client key.
                using (var reg_client_10 = smoRegKey.OpenSubKey(@"SOFTWARE\Microsoft\Microsoft SQL Server\SQLNCLI10\CurrentVersion"))
                {
                    if (reg_client_10 == null) return false;

                    string version = Convert.ToString(reg_client_10.GetValue("Version", string.Empty));

                    if (version.Length == 0) return false;

                    string[] verTemp = version.Split('.');
                    if (verTemp.Length < 2) return false;

                    int vs;
                    if (int.TryParse(verTemp[0], out vs))
                    {
                        // A major of 10 or more counts.
                        return vs >= 10;
                    }
                    return false;
                }
            }
            #endregion
        }

        /// <summary>
        /// 检查SQLServer2008CLRTypes是否已安装
        /// </summary>
        /// <returns>如果是，则返回 true；否则返回 false</returns>
        public static bool SQL2008CLRTypesInstalled()
        {
            #region 通过注册表判断CLRTypes是否安装完成
            RegistryView view = Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32;

            using (var smoRegKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view))
            {
                using (var reg_clrTypes_10 = smoRegKey.OpenSubKey(@"SOFTWARE\Microsoft\Microsoft SQL Server 2008 Redist\SQL Server System CLR Types\CurrentVersion"))
                {
                    if (reg_clrTypes_10 == null) return false;

                    string version = Convert.ToString(reg_clrTypes_10.GetValue("Version", string.Empty));

                    if (version.Length == 0) return false;

                    string[] verTemp = version.Split('.');
                    if (verTemp.Length < 2) return false;

                    int vs;
                    if (int.TryParse(verTemp[0], out vs))
                    {
                        // Same rule as the other checks, with a minimum major of 10.
                        return vs >= 10;
                    }
                    return false;
                }
            }
            #endregion
        }

        /// <summary>
        /// 安装功能包
        /// </summary>
        /// <returns>如果功能包成功安装，则返回 true；否则返回 false</returns>
        public static bool InstallFuncPack()
        {
            // If SMO is already present, nothing else is checked or installed and the result is
            // true.
            if (SMOInstalled())
                return true;
            // psp picks the installer file suffix. 64-bit Windows gives sqlncli_x64.msi, otherwise
            // sqlncli_x86.msi.
            string psp = Environment.Is64BitOperatingSystem ? "64" : "86";	

            // MSXML 6.0 is only considered on Windows with a major version below 6, that is before
            // Vista. Its installer is always the x86 package.
            if (Environment.OSVersion.Version.Major < 6&&!MSXML60Installed())
            {
                //安装MSXML60
                if (!ProcessUtility.WaitRun(System.IO.Path.Combine(PackDownloader.DownloadSaveDir, @"msxml6_x86.msi"), ""))
                    return false;
            }
            // Either Native Client generation is enough; the installer runs only if neither is
            // found.
            if (!SQL2005NClientInstalled() && !SQL2008NClientInstalled())
            {
                //安装Native
                if (!ProcessUtility.WaitRun(System.IO.Path.Combine(PackDownloader.DownloadSaveDir, string.Format(@"sqlncli_x{0}.msi", psp)), ""))
                    return false;
            }
            // The CLR types installer runs only when the check above finds them missing.
            if (!SQL2008CLRTypesInstalled())
            {
                //安装CLRTypes
                if (!ProcessUtility.WaitRun(System.IO.Path.Combine(PackDownloader.DownloadSaveDir, string.Format(@"SQLSysClrTypes_x{0}.msi", psp)), ""))
                    return false;
            }
            // The SMO installer always runs here, since SMO was found missing at the start.
            // Success is taken from WaitRun's result, and the registry is not checked again.
            if (!ProcessUtility.WaitRun(System.IO.Path.Combine(PackDownloader.DownloadSaveDir, string.Format(@"SharedManagementObjects_x{0}.msi", psp)), ""))
            {
                return false;
            }
            return true;
        }
    }
}
