/*
 * Reads a site's database connection string from its Setup.config and queries product and version
 * parameters from that database. It also tests SQL Server logins, runs arbitrary SQL against a
 * site, and checks the registry for an installed SQL Server of at least a given major version.
 * GetDbConnectionString is the shared entry point for the site-based methods: GetLocalAppInfo and
 * ExecSQL call it before any try block, so a missing config file throws from them. TestConnection
 * and CheckDbExists instead build their own SQL-authentication string to master with a 5-second
 * connect timeout. Each method opens and closes its own connection.
 */
using System;
using System.Data.SqlClient;
using ZalvoLio.Frame.Common;
using System.IO;
using ZalvoLio.Frame.Config;
using Microsoft.Win32;

namespace AutoUpLogic
{
    public static class DbUtility
    {
        #region 连接检查检测
        /// <summary>
        /// 通过路径获取数据库连接串
        /// </summary>
        /// <param name="webpath">站点路径</param>
        public static string GetDbConnectionString(string webpath)
        {
            // The config file is expected directly inside the site folder.
            string f = Path.Combine(webpath, "Setup.config");
            if (File.Exists(f))
            {
                var setting = XmlSerializerHelper<ZalvoLio.Frame.Config.Setting>.GetSettings(f);
                // The stored connection string is encrypted and must be decrypted before it can be
                // inspected or used.
                string con = DbConfig.Decrypt(setting.DBConfigInfo.ConStr);

                // If neither "ConnectTimeout" nor "Timeout" appears (case-sensitive), a 5-second
                // timeout is appended, e.g. "Server=a;Database=b" becomes
                // "Server=a;Database=b;Connect Timeout=5;".
                if (con.IndexOf("ConnectTimeout") < 0 && con.IndexOf("Timeout") < 0)
                {
                    if (con.EndsWith(";"))
                        con += "Connect Timeout=5;";
                    else
                        con += ";Connect Timeout=5;";
                }
                else
                {
                    // Otherwise the first segment containing "Timeout" gets its value replaced,
                    // e.g. "Server=a;Connect Timeout=30" becomes "Server=a;Connect Timeout=5"; a
                    // matching segment without exactly one '=' is rejoined unchanged, and later
                    // segments are not examined.
                    string[] parts = con.Split(';');
                    for (int i = 0; i < parts.Length; i++)
                    {
                        if (parts[i].IndexOf("ConnectTimeout") >= 0 || parts[i].IndexOf("Timeout") >= 0)
                        {
                            string[] pair = parts[i].Split('=');
                            if (pair.Length == 2)
                                pair[1] = "5";
                            parts[i] = string.Join("=", pair);
                            break;
                        }
                    }
                    con = string.Join(";", parts);
                }
                return con;
            }
            // Reached only when Setup.config does not exist in the site folder.
            throw new Exception("无法找到CRM系统的数据库配置文件。");
        }

        /// <summary>
        /// 从一个站点下获取其产品相关的版本信息
        /// </summary>
        /// <param name="webpath">站点路径</param>
        /// <param name="pt">返回版本类型</param>
        /// <param name="ver">返回数据库版本</param>
        /// <param name="packver">返回补丁版本</param>
        /// <returns>是否获取成功</returns>
        public static bool GetLocalAppInfo(string webpath, out string pt, out decimal ver, out decimal packver)
        {
            // The out values are reset first, so a false result leaves them at 0 or empty unless
            // the failure happened after some were set.
            packver = 0;
            ver = 0;
            pt = string.Empty;

            SqlConnection oConn = new SqlConnection(GetDbConnectionString(webpath));
            try
            {
                oConn.Open();
                using (var cmd = oConn.CreateCommand())
                {
                    cmd.CommandType = System.Data.CommandType.Text;
                    // All three parameters are read in one batch into output variables; a missing
                    // row leaves its variable NULL.
                    cmd.CommandText = @"SELECT @pt=Value FROM dbo.CRM_SystemParameter WHERE Parameter='SoftwareStyle';
                                SELECT @ver=Value FROM dbo.CRM_SystemParameter WHERE Parameter='DBVersion';
                                SELECT @packver=Value FROM dbo.CRM_SystemParameter WHERE Parameter='PackVersion';";
                    cmd.Parameters.Add(new SqlParameter("@pt", System.Data.SqlDbType.VarChar, 200, System.Data.ParameterDirection.Output, false, 0, 0, null, System.Data.DataRowVersion.Default, null));
                    cmd.Parameters.Add(new SqlParameter("@ver", System.Data.SqlDbType.VarChar, 200, System.Data.ParameterDirection.Output, false, 0, 0, null, System.Data.DataRowVersion.Default, null));
                    cmd.Parameters.Add(new SqlParameter("@packver", System.Data.SqlDbType.VarChar, 200, System.Data.ParameterDirection.Output, false, 0, 0, null, System.Data.DataRowVersion.Default, null));
                    cmd.ExecuteNonQuery();
                    // A NULL SoftwareStyle becomes an empty string here, while a NULL or
                    // non-numeric DBVersion makes Convert.ToDecimal throw, which the catch turns
                    // into a false result with pt already set.
                    pt = cmd.Parameters["@pt"].Value.ToString();

                    ver = Convert.ToDecimal(cmd.Parameters["@ver"].Value);
                    // Pack versions such as "SP2" or "sp2" are lowercased and stripped of "sp",
                    // giving 2; text that still fails to parse yields 0 instead of failing.
                    string pv = (cmd.Parameters["@packver"].Value.ToString()).ToLower().Replace("sp", "");
                    if (!decimal.TryParse(pv, out packver))
                        packver = 0;
                }
                return true;
            }
            catch (Exception exp)
            {
                // Any failure while opening or querying is reported only as false.
                return false;
            }
            finally
            {
                if (oConn.State == System.Data.ConnectionState.Open)
                    oConn.Close();
                oConn = null;
            }
        }

        /// <summary>
        /// 测试数据库连接
        /// </summary>
        public static int TestConnection(string server, string uname, string pwd, out string error)
        {
            // Null arguments become empty strings so the builder always gets a value.
            var builder = new SqlConnectionStringBuilder();
            builder.DataSource = server ?? string.Empty;
            builder.InitialCatalog = "master";
            builder.UserID = uname ?? string.Empty;
            builder.Password = pwd ?? string.Empty;
            builder.ConnectTimeout = 5;
            string constr = builder.ConnectionString;
            error = string.Empty;

            SqlConnection oConn = new SqlConnection(constr);
            try
            {
                oConn.Open();
                using (var cmd = oConn.CreateCommand())
                {
                    cmd.CommandType = System.Data.CommandType.Text;
                    // The first two characters of the product version give the major version:
                    // "10.50.1600.1" yields "10", and "9.00.1399.06" yields "9.", which TrimEnd
                    // reduces to 9.
                    cmd.CommandText = "SET @ver=CONVERT(VARCHAR(2),SERVERPROPERTY('productversion'));";
                    cmd.Parameters.Add(new SqlParameter("@ver", System.Data.SqlDbType.VarChar, 100, System.Data.ParameterDirection.Output, false, 0, 0, null, System.Data.DataRowVersion.Default, null));
                    cmd.ExecuteNonQuery();
                    return Convert.ToInt32(cmd.Parameters["@ver"].Value.ToString().TrimEnd('.'));
                }
            }
            catch (Exception exp)
            {
                // On any failure the result is 0 and the exception message is returned through
                // error.
                error = exp.Message;
                return 0;
            }
            finally
            {
                if (oConn.State == System.Data.ConnectionState.Open)
                    oConn.Close();
                oConn = null;
            }
        }
        #endregion

        #region 指定的站点下执行一个sql
        /// <summary>
        /// 在指定站点的数据库中执行一个sql
        /// </summary>
        /// <param name="webpath">站点路径</param>
        public static void ExecSQL(string webpath, string sql)
        {
            // The SQL text is executed as given; any exception reaches the caller after the
            // finally block has closed the connection.
            SqlConnection oConn = new SqlConnection(GetDbConnectionString(webpath));
            try
            {
                oConn.Open();
                using (var cmd = oConn.CreateCommand())
                {
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.CommandText = sql;
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception exp)
            {
                throw;
            }
            finally
            {
                if (oConn.State == System.Data.ConnectionState.Open)
                    oConn.Close();
                oConn = null;
            }
        }
        #endregion

        /// <summary>
        /// Returns -1 when the key or its CurrentVersion value is absent; otherwise takes the first
        /// two characters without a dot, e.g. "10.50.1600.1" gives 10 and "9.00.1399" gives 9.
        /// </summary>
        static int ReadRegistryKeySQLVersion(Microsoft.Win32.RegistryKey key)
        {
	        if (key == null) return -1;
	        var versionObj = key.GetValue("CurrentVersion");
            if (versionObj == null) return -1;
	        return Convert.ToInt32(versionObj.ToString().Substring(0,2).Replace(".", ""));
        }

        /// <summary>
        /// 检查是否已安装指定版本的数据库服务器
        /// </summary>
        /// <returns>是否已安装</returns>
        public static bool InstallDbServer(int ver)
        {
            using (var key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\MSSQLServer\MSSQLServer\CurrentVersion"))
            {
                // A non-blank CSDVersion under this key counts only when ver is 8; no version
                // comparison is made for it.
                if (key != null)
                {
                    var obj = key.GetValue("CSDVersion");
                    if (obj != null && !string.IsNullOrWhiteSpace(obj.ToString()) && ver == 8)
                        return true;
                }
            }

            // Under Instance Names\SQL, each value name is an instance name and its data an
            // instance id; both are tried as the folder that holds MSSQLServer\CurrentVersion.
            using (var regKeyInstanceName = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Microsoft SQL Server\Instance Names\SQL"))
            {
                if (regKeyInstanceName != null)
                {
                    string[] instances = regKeyInstanceName.GetValueNames();
                    if (instances != null)
                    {
                        foreach (string instance in instances)
                        {
                            using (var regKeyVersion = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Microsoft SQL Server\" + instance + @"\MSSQLServer\CurrentVersion"))
                            {
                                // The first instance whose major version is at least ver ends the
                                // search with true.
                                if (ReadRegistryKeySQLVersion(regKeyVersion) >= ver)
                                    return true;
                            }

                            using (var regKeyVersion = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Microsoft SQL Server\" + regKeyInstanceName.GetValue(instance) + @"\MSSQLServer\CurrentVersion"))
                            {
                                if (ReadRegistryKeySQLVersion(regKeyVersion) >= ver)
                                    return true;
                            }
                        }
                    }
                }

                // Registry.LocalMachine follows the process's registry view, so on a 64-bit OS the
                // 64-bit view is opened explicitly to also reach instances registered there.
                if (Environment.Is64BitOperatingSystem)
                {
                    using (RegistryKey x64HKLM = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
                    {
                        using (var regKeyInstanceNamex64 = x64HKLM.OpenSubKey(@"SOFTWARE\Microsoft\Microsoft SQL Server\Instance Names\SQL"))
                        {
                            if (regKeyInstanceNamex64 != null)
                            {
                                var instancesx64 = regKeyInstanceNamex64.GetValueNames();
                                if (instancesx64 != null)
                                {
                                    foreach (var instance in instancesx64)
                                    {
                                        using (var regKeyVersion = x64HKLM.OpenSubKey(@"SOFTWARE\Microsoft\Microsoft SQL Server\" + instance + @"\MSSQLServer\CurrentVersion"))
                                        {
                                            if (ReadRegistryKeySQLVersion(regKeyVersion) >= ver)
                                                return true;
                                        }

                                        using (var regKeyVersion = x64HKLM.OpenSubKey(@"SOFTWARE\Microsoft\Microsoft SQL Server\" + regKeyInstanceNamex64.GetValue(instance).ToString() + @"\MSSQLServer\CurrentVersion"))
                                        {
                                            if (ReadRegistryKeySQLVersion(regKeyVersion) >= ver)
                                                return true;
                                        }
                                    }
                                }
                            }
                        }

                        // The Wow6432Node branch of the 64-bit view holds the registrations of
                        // 32-bit instances.
                        using (var regKeyInstanceNamex32 = x64HKLM.OpenSubKey(@"SOFTWARE\Wow6432Node\Microsoft\Microsoft SQL Server\Instance Names\SQL"))
                        {
                            if (regKeyInstanceNamex32 != null)
                            {
                                var instancesx32 = regKeyInstanceNamex32.GetValueNames();
                                if (instancesx32 != null)
                                {
                                    foreach (var instance in instancesx32)
                                    {
                                        using (var regKeyVersion = x64HKLM.OpenSubKey(@"SOFTWARE\Wow6432Node\Microsoft\Microsoft SQL Server\" + instance + @"\MSSQLServer\CurrentVersion"))
                                        {
                                            if (ReadRegistryKeySQLVersion(regKeyVersion) >= ver)
                                                return true;
                                        }

                                        using (var regKeyVersion = x64HKLM.OpenSubKey(@"SOFTWARE\Wow6432Node\Microsoft\Microsoft SQL Server\" + regKeyInstanceNamex32.GetValue(instance).ToString() + @"\MSSQLServer\CurrentVersion"))
                                        {
                                            if (ReadRegistryKeySQLVersion(regKeyVersion) >= ver)
                                                return true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // Reached only when no checked location reports a high enough version.
                return false;
            }
        }

        /// <summary>
        /// Maps major version numbers 8 to 11 to display names; any other number gets a fixed
        /// fallback text.
        /// </summary>
        public static string GetSQLNameByVer(int ver)
        {
            switch (ver)
            {
                case 8:
                    return "Microsoft SQL Server 2000";
                case 9:
                    return "Microsoft SQL Server 2005";
                case 10:
                    return "Microsoft SQL Server 2008";
                case 11:
                    return "Microsoft SQL Server 2012";
                default:
                    return "未知数据库版本";
            }
        }

        /// <summary>
        /// Unlike TestConnection this has no catch, so login or query errors reach the caller.
        /// </summary>
        public static bool CheckDbExists(string server, string uname, string pwd,string dbName)
        {
            var builder = new SqlConnectionStringBuilder();
            builder.DataSource = server ?? string.Empty;
            builder.InitialCatalog = "master";
            builder.UserID = uname ?? string.Empty;
            builder.Password = pwd ?? string.Empty;
            builder.ConnectTimeout = 5;
            string constr = builder.ConnectionString;

            SqlConnection oConn = new SqlConnection(constr);
            try
            {
                oConn.Open();
                using (var cmd = oConn.CreateCommand())
                {
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.CommandText = "SET @dbid=DB_ID(@dbname);";
                    cmd.Parameters.Add(new SqlParameter("@dbid", System.Data.SqlDbType.SmallInt, 0, System.Data.ParameterDirection.Output, true, 0, 0, null, System.Data.DataRowVersion.Current, null));
                    cmd.Parameters.Add(new SqlParameter("@dbname", System.Data.SqlDbType.VarChar, 128, System.Data.ParameterDirection.Input, true, 0, 0, null, System.Data.DataRowVersion.Current, dbName));
                    cmd.ExecuteNonQuery();
                    // DB_ID returns NULL when no database has that name, so a DBNull output means
                    // the database is absent.
                    return cmd.Parameters["@dbid"].Value != DBNull.Value;
                }
            }
            finally
            {
                if (oConn.State == System.Data.ConnectionState.Open)
                    oConn.Close();
                oConn = null;
            }
        }
    }
}
