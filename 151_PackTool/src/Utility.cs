/*
 * Static helpers for an installer-style tool, grouped into independent calls that share no state.
 * Native entry points are declared for two external DLLs. Windows Installer is run on a package
 * file. A SQL Server connection string is built and tested. Windows services are looked up by
 * name, and a service's executable path is read from the registry. External processes are started
 * with or without waiting for them to exit. Three registry probes decide whether an MSXML 6.0
 * parser, SQL Server shared management objects and a SQL Server native client of at least a given
 * major version are present.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Data.Common;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Windows.Forms;

namespace PackTool
{
    public class Utility
    {
        /// <summary>
        /// The StringBuilder arguments are marshaled as writable native character buffers, so the
        /// native side may change their contents.
        /// </summary>
        [DllImport("PackUtility.dll")]
        public static extern void DelComClass(StringBuilder ComName);

        [DllImport("PackUtility.dll")]
        public static extern int KillTask(StringBuilder FileName);

        /// <summary>
        /// 获取当前加密锁类型
        /// </summary>
        /// <returns></returns>
        [DllImport("ZalvoLioDogCheck.dll")]
        public static extern int GetZalvoLioDogType();

        /// <summary>
        /// Runs msiexec with /i to install the package and /qb for a basic, non-interactive UI,
        /// then blocks until it ends. The quotes around the file name keep a path with spaces as
        /// one argument. Any nonzero exit code gives false.
        /// </summary>
        public static bool InstallCom(string FileName)
        {
            ProcessStartInfo processStartInfo = new ProcessStartInfo();
            processStartInfo.FileName = "msiexec.exe";
            processStartInfo.Arguments = string.Format(@"/i ""{0}"" /qb", FileName);

            Process process = new Process();
            process.StartInfo = processStartInfo;
            process.Start();
            process.WaitForExit();
            if (process.ExitCode != 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The arguments fill the placeholders by index, not in parameter order. For example,
        /// ("srv", "db", "usr", "pw") yields "Password=pw;Persist Security Info=True;User
        /// ID=usr;Initial Catalog=db;Data Source=srv;", which uses SQL Server authentication.
        /// </summary>
        public static string GetConnStrForNet(string sqlServer, string database, string userID, string password)
        {
            string ConnStr = @"Password={0};Persist Security Info=True;User ID={1};Initial Catalog={2};Data Source={3};";
            ConnStr = string.Format(ConnStr, password, userID, database, sqlServer);
            return ConnStr;
        }

        /// <summary>
        /// Opening and closing a connection is the whole test. Any exception gives false, including
        /// one from SqlConnection rejecting a malformed string, because the constructor runs inside
        /// the try.
        /// </summary>
        public static bool TestDBConnect(string connStr)
        {
            bool bok = false;
            try
            {
                using (DbConnection conn = new SqlConnection(connStr))
                {
                    conn.Open();
                    conn.Close();
                    bok = true;
                }
            }
            catch { return false; }
            return bok;
        }

        /// <summary>
        /// Compares against ServiceName, not the display name, after lowering both sides, so
        /// "MySvc" matches "mysvc". A null name throws when ToLower is called on it.
        /// </summary>
        public static bool isServiceInstalled(string strServiceName)
        {
            foreach (ServiceController service in ServiceController.GetServices())
            {
                if (service.ServiceName.ToLower().Equals(strServiceName.ToLower()))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 根据服务名获取服务对象
        /// </summary>
        /// <param name="strServiceName"></param>
        /// <returns></returns>
        public static ServiceController GetWinService(string strServiceName)
        {
            System.ServiceProcess.ServiceController[] Services = System.ServiceProcess.ServiceController.GetServices();
            for (int i = 0; i < Services.Length; i++)
            {
                if (Services[i].ServiceName.ToLower().Equals(strServiceName.ToLower()))
                {
                    return Services[i];
                }
            }
            return null;
        }

        /// <summary>
        /// 获取服务路径
        /// </summary>
        /// <param name="strServiceName"></param>
        /// <returns></returns>
        public static string GetServiceExeFilePath(string strServiceName)
        {
            // The registry is read only for a service that isServiceInstalled finds. Any other
            // name returns an empty string without touching the registry.
            if (isServiceInstalled(strServiceName))
            {
                try
                {

                    // Walks HKLM\System\CurrentControlSet\Services\<name>. A missing key leaves a
                    // null that throws on the next call, and the catch below turns that failure
                    // into an empty result.
                    Microsoft.Win32.RegistryKey SystemKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("System");
                    Microsoft.Win32.RegistryKey CCSKey = SystemKey.OpenSubKey("CurrentControlSet");
                    Microsoft.Win32.RegistryKey ServicesKey = CCSKey.OpenSubKey("Services");
                    Microsoft.Win32.RegistryKey serviceKey = ServicesKey.OpenSubKey(strServiceName, false);
                    //只读打开此键
                    string imagePath = System.Convert.ToString(serviceKey.GetValue("ImagePath", string.Empty));
                    // Cuts the path at the first "/" only when that character is past position 0.
                    // For example, "C:\svc\app.exe /run" becomes "C:\svc\app.exe " with its
                    // trailing space kept, and any quotes around the path are kept too.
                    if (imagePath != string.Empty && imagePath.IndexOf("/") > 0)
                    {
                        imagePath = imagePath.Substring(0, imagePath.IndexOf("/"));
                    }
                    return imagePath;
                }
                catch { }
            }
            return string.Empty;
        }

        /// <summary>
        /// Blocks until the started process exits. Exceptions propagate to the caller, and the
        /// finally block releases the Process object either way.
        /// </summary>
        public static void RunProcess(string fileName, string arguments)
        {
            Process process = new Process();
            try
            {
                ProcessStartInfo processStartInfo = new ProcessStartInfo(fileName, arguments);
                // With UseShellExecute set, fileName may be a document or a command the shell
                // resolves. Output redirection must stay off in this mode, or Start throws.
                processStartInfo.UseShellExecute = true;
                processStartInfo.RedirectStandardOutput = false;
                processStartInfo.WindowStyle = ProcessWindowStyle.Normal;
                process.StartInfo = processStartInfo;
                process.Start();
                process.WaitForExit();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                process.Close();
            }
        }

        /// <summary>
        /// Same as RunProcess, but reports success as exit code 0.
        /// </summary>
        public static bool RunProcessIsOK(string fileName, string arguments)
        {
            Process process = new Process();
            try
            {
                ProcessStartInfo processStartInfo = new ProcessStartInfo(fileName, arguments);
                processStartInfo.UseShellExecute = true;
                processStartInfo.RedirectStandardOutput = false;
                processStartInfo.WindowStyle = ProcessWindowStyle.Normal;
                process.StartInfo = processStartInfo;
                process.Start();
                process.WaitForExit();
                // The return value is evaluated before the finally block runs, so ExitCode is read
                // while the Process is still open; after Close it can no longer be read.
                return process.ExitCode == 0;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                process.Close();
            }
        }

        /// <summary>
        /// Starts the process without waiting. Close in the finally block only frees this Process
        /// object's handle; the started program keeps running.
        /// </summary>
        public static void StartProcess(string fileName, string arguments)
        {
            Process process = new Process();
            try
            {
                ProcessStartInfo processStartInfo = new ProcessStartInfo(fileName, arguments);
                processStartInfo.UseShellExecute = true;
                processStartInfo.RedirectStandardOutput = false;
                processStartInfo.WindowStyle = ProcessWindowStyle.Normal;
                process.StartInfo = processStartInfo;
                process.Start();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                process.Close();
            }
        }

        /// <summary>
        /// 检测microsoft XML 组件是否达到升级版本。
        /// </summary>
        /// <returns></returns>
        public static bool CheckMSXML60Installed()
        {
            // A missing key gives false. The using statement accepts the null key and disposes the
            // key when one is found.
            using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\MSXML 6.0 Parser and SDK\CurrentVersion"))
            {
                if (key == null)
                {
                    return false;
                }
                string xml_version = System.Convert.ToString(key.GetValue("PatchLevel", string.Empty));
                if (xml_version.Length == 0)
                {
                    return false;
                }
                // At least two dot-separated parts are needed, and the first must parse as an
                // integer of 6 or more. For example, "6.1" is true, "5.9" is false, and "6" alone
                // is false because it has only one part.
                string[] v = xml_version.Split('.');
                if (v.Length < 2)
                {
                    return false;
                }
                int num;
                if (int.TryParse(v[0], out num))
                {
                    return num >= 6;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Reads the Version value of the shared management objects key and uses the same rule as
        /// the MSXML check, with a minimum major version of 10. For example, "10.5" is true and
        /// "9.1" is false.
        /// </summary>
        public static bool Check2008SMOInstalled()
        {
            using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Microsoft SQL Server\SharedManagementObjects\CurrentVersion"))
            {
                if (key == null)
                {
                    return false;
                }
                string version = System.Convert.ToString(key.GetValue("Version", string.Empty));
                if (version.Length == 0)
                {
                    return false;
                }
                string[] v = version.Split('.');
                if (v.Length < 2)
                {
                    return false;
                }
                int num;
                if (int.TryParse(v[0], out num))
                {
                    return num >= 10;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Applies the same two-part, major-version-of-at-least-10 rule to the Version value under
        /// the SQLNCLI10 key. A missing key or empty value gives false.
        /// </summary>
        public static bool CheckSQL2008NClientInstalled()
        {
            using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Microsoft SQL Server\SQLNCLI10\CurrentVersion"))
            {
                if (key == null)
                {
                    return false;
                }
                string version = System.Convert.ToString(key.GetValue("Version", string.Empty));
                if (version.Length == 0)
                {
                    return false;
                }
                string[] v = version.Split('.');
                if (v.Length < 2)
                {
                    return false;
                }
                int num;
                if (int.TryParse(v[0], out num))
                {
                    return num >= 10;
                }
                else
                {
                    return false;
                }
            }
        }
    }
}
