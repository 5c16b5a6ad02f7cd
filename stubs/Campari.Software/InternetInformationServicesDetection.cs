// Stand-in for Campari.Software's InternetInformationServicesDetection (detects which IIS version is
// installed), which no registry serves. Written from the project's callers: only the members they
// call. The three spellings of the versions are the ones the parts use (they were written against
// different releases of the library).
using System;
using Microsoft.Win32;

namespace Campari.Software
{
    public enum InternetInformationServicesVersion
    {
        IIS4, IIS5, IIS51, IIS6, IIS7, IIS75, IIS8,
        IIS_4 = IIS4, IIS_5 = IIS5, IIS_5_1 = IIS51, IIS_6 = IIS6, IIS_7 = IIS7, IIS_7_5 = IIS75, IIS_8 = IIS8,
        Iis4 = IIS4, Iis5 = IIS5, Iis51 = IIS51, Iis6 = IIS6, Iis7 = IIS7, Iis75 = IIS75, Iis8 = IIS8
    }

    /// <summary>
    /// Reads the installed IIS version where IIS records it (HKLM\SOFTWARE\Microsoft\InetStp,
    /// MajorVersion and MinorVersion). Where that key is missing, as on this machine, no version
    /// is installed.
    /// </summary>
    public static class InternetInformationServicesDetection
    {
        public static bool IsInstalled(InternetInformationServicesVersion version)
        {
            int major, minor;
            if (!TryGetInstalledVersion(out major, out minor))
            {
                return false;
            }
            switch (version)
            {
                case InternetInformationServicesVersion.IIS4: return major == 4;
                case InternetInformationServicesVersion.IIS5: return major == 5 && minor == 0;
                case InternetInformationServicesVersion.IIS51: return major == 5 && minor == 1;
                case InternetInformationServicesVersion.IIS6: return major == 6;
                case InternetInformationServicesVersion.IIS7: return major == 7 && minor == 0;
                case InternetInformationServicesVersion.IIS75: return major == 7 && minor == 5;
                case InternetInformationServicesVersion.IIS8: return major == 8;
            }
            return false;
        }

        private static bool TryGetInstalledVersion(out int major, out int minor)
        {
            major = 0;
            minor = 0;
            try
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\InetStp"))
                {
                    if (key == null)
                    {
                        return false;
                    }
                    major = Convert.ToInt32(key.GetValue("MajorVersion", 0));
                    minor = Convert.ToInt32(key.GetValue("MinorVersion", 0));
                    return major > 0;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
