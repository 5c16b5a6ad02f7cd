/*
 * Provides the database helpers for the installer. It reads and decrypts the connection string
 * stored in Setup.config under a web path and forces a 5-second connect timeout onto it. That
 * string is then used to read the product type and version parameters, or to run any SQL batch.
 * Separate helpers build their own connection strings to master from a server, user and password,
 * either to test connectivity or to check whether a database exists. Local SQL Server installs are
 * detected from registry keys, including the explicit 64-bit view and Wow6432Node. No state is
 * shared; each method opens and closes its own connection or keys.
 */
using System;
using System.Linq;
using Microsoft.Win32;
using System.Data.SqlClient;
using System.Data;
using ZalvoLio.Frame.Config;
using ZalvoLio.Frame.Common;
using System.IO;
namespace ZalvoLio.Tool.IntallLogic
{
    public static class DbUtility
    {
        /// <summary>
        /// 读取  crm  数据库安装路径下, Setup.Config 文件的数据库连接字符串 (他是加密的, 这里返回的是解密
        /// 后的数据库连接字符串 )
        /// </summary>
        /// <returns></returns>
        public static string GetDbConnectionString(string webpath)
        {
            // Setup.config is looked for directly inside webpath; if it is absent the method
            // throws at the end rather than returning null or an empty string.
            string setupconfig = Path.Combine(webpath, "Setup.config");
            if (File.Exists(setupconfig))
            {
                // The file is deserialized as a Setting, and its DBConfigInfo carries the
                // encrypted string in ConStr, which Decrypt turns back into a plain connection
                // string.
                DbConfig setup = XmlSerializerHelper<Setting>.GetSettings(setupconfig).DBConfigInfo;
                string conn = DbConfig.Decrypt(setup.ConStr);
                // The test is a case-sensitive substring match, and any match on "ConnectTimeout"
                // also contains "Timeout". So keys such as "Connect Timeout" or "Connection
                // Timeout" go to the rewrite branch, and only strings without "Timeout" get a
                // timeout appended.
                if (conn.IndexOf("ConnectTimeout") < 0 && conn.IndexOf("Timeout") < 0)
                {
                    // The separator is added only when needed, e.g. "Server=a;Database=b" becomes
                    // "Server=a;Database=b;Connect Timeout=5;".
                    if (conn.EndsWith(";"))
                        conn += "Connect Timeout=5;";
                    else
                        conn += ";Connect Timeout=5;";
                }
                else
                {
                    // Rewrite branch: the string is split on ';' and only the first segment that
                    // mentions Timeout has its value replaced with 5.
                    string[] parts = conn.Split(new char[] { ';' });
                    for (int i = 0; i < parts.Length; i++)
                    {
                        if (parts[i].IndexOf("ConnectTimeout") >= 0 || parts[i].IndexOf("Timeout") >= 0)
                        {
                            string[] pair = parts[i].Split(new char[] { '=' });
                            // Only a plain key=value segment is changed, e.g. "Connect Timeout=30"
                            // splits to two parts and is rejoined as "Connect Timeout=5". A
                            // segment with extra '=' signs is rejoined unchanged.
                            if (pair.Length == 2)
                                pair[1] = "5";
                            parts[i] = string.Join("=", pair);
                            break;
                        }
                    }
                    // Splitting and rejoining on ';' keeps empty segments, so a trailing ';' in
                    // the original string is preserved.
                    conn = string.Join(";", parts);
                }
               
                return conn;
            }
            // Reached only when Setup.config is missing; callers must be ready for an exception
            // here.
            throw new Exception("无法找到CRM系统的数据库配置文件。");
        }
        /// <summary>
        /// 获取当前产品类型和版本号  和 补丁版本号
        /// </summary>
        /// <param name="pt"></param>
        /// <param name="ver"></param>
        /// <returns></returns>
        public static bool GetLocalAppInfo(string webpath, out string pt, out decimal ver,out   decimal packver)
        {
            // Out values are defaulted first so they are assigned on every path. If an exception
            // happens partway through, values already read keep them even though the method
            // returns false.
            packver = 0;
            ver = 0;
            pt = string.Empty;
            // The connection string is built outside the try block, so a missing Setup.config
            // throws to the caller instead of producing a false result.
            SqlConnection sqlconn = new SqlConnection(DbUtility.GetDbConnectionString(webpath));
            try
            {
                sqlconn.Open();
                using (SqlCommand cmd = sqlconn.CreateCommand())
                {
                    cmd.CommandType = CommandType.Text;
                    // One batch of three SELECT assignments fills the output parameters. If a
                    // Parameter row is absent, its variable stays NULL and comes back as DBNull.
                    cmd.CommandText = @"SELECT @pt=Value FROM dbo.CRM_SystemParameter WHERE Parameter='SoftwareStyle';
                                SELECT @ver=Value FROM dbo.CRM_SystemParameter WHERE Parameter='DBVersion';
                                SELECT @packver=Value FROM dbo.CRM_SystemParameter WHERE Parameter='PackVersion';";
                    // All three outputs are VarChar(200) because the Value column is read as text;
                    // the numeric conversion happens afterwards in C#.
                    cmd.Parameters.Add(new SqlParameter("@pt", SqlDbType.VarChar, 200, ParameterDirection.Output, false, 0, 0, null, DataRowVersion.Default, null));
                    cmd.Parameters.Add(new SqlParameter("@ver", SqlDbType.VarChar, 200, ParameterDirection.Output, false, 0, 0, null, DataRowVersion.Default, null));
                    cmd.Parameters.Add(new SqlParameter("@packver", SqlDbType.VarChar, 200, ParameterDirection.Output, false, 0, 0, null, DataRowVersion.Default, null));
                    cmd.ExecuteNonQuery();
                    // DBNull.ToString() yields an empty string, so a missing SoftwareStyle row
                    // gives pt = "".
                    pt = cmd.Parameters["@pt"].Value.ToString();
                    // Convert.ToDecimal throws on DBNull or on non-numeric text, so a missing or
                    // malformed DBVersion ends in the catch and a false return.
                    ver = Convert.ToDecimal(cmd.Parameters["@ver"].Value);
                    //补丁版本号  中可能会现  "test002"这类的
                    if (!decimal.TryParse(cmd.Parameters["@packver"].Value.ToString().ToLower().Replace("sp", ""), out packver))
                        packver = 0;
                }
                // True is returned only after all three values have been read and converted.
                return true;
            }
            catch (Exception ex)
            {
                // Any failure to open, query or convert is reported only as false; the exception
                // detail is not passed on.
                return false; 
            }
            finally
            {
                // Runs on both success and failure, so the connection is closed before the result
                // reaches the caller.
                if (sqlconn.State == ConnectionState.Open)
                    sqlconn.Close();
                sqlconn = null;
            }
        }
        /// <summary>
        /// 检测某服务器上指定的数据库是否已经存在
        /// </summary>
        /// <param name="server"></param>
        /// <param name="uname"></param>
        /// <param name="pwd"></param>
        /// <param name="dbName"></param>
        /// <returns></returns>
        public static bool CheckDbExists(string server, string uname, string pwd, string dbName)
        {
            // Connects to master using SQL authentication with a 5-second connect timeout. No
            // database is selected, so only the server and credentials must be valid.
            string constr = string.Format("data source={0};initial catalog=master;user id={1};password={2};Connection Timeout=5;",
                server, uname, pwd);
            SqlConnection sqlconn = new SqlConnection(constr);
            // There is no catch here: a connection or query failure propagates to the caller, and
            // the finally block still closes the connection.
            try
            {
                sqlconn.Open();
                using (SqlCommand cmd = sqlconn.CreateCommand())
                {
                    cmd.CommandType = CommandType.Text;
                    // DB_ID returns NULL for an unknown name, so the output parameter is DBNull
                    // exactly when the database does not exist on that server.
                    cmd.CommandText = "SET @dbid=DB_ID(@dbname);";
                    cmd.Parameters.Add(new SqlParameter("@dbid", SqlDbType.SmallInt, 0, ParameterDirection.Output, true, 0, 0, null,
                        DataRowVersion.Current, null));
                    cmd.Parameters.Add(new SqlParameter("@dbname", SqlDbType.VarChar, 128, ParameterDirection.Input, true, 0, 0, null,
                        DataRowVersion.Current, dbName));
                    cmd.ExecuteNonQuery();
                    return (cmd.Parameters["@dbid"].Value != DBNull.Value);
                }

            }
            finally
            {
                if (sqlconn.State == ConnectionState.Open)
                    sqlconn.Close();
                sqlconn = null;
            }
        }
        /// <summary>
        /// Returns the SQL Server major version as an int, or 0 with error set to the exception
        /// message when connecting or querying fails.
        /// </summary>
        public static int TestConnection(string server, string uname, string pwd, out string error)
        {
            string constr = string.Format("data source={0};initial catalog=master;user id={1};password={2};Connection Timeout=5;",
                server, uname, pwd);
            error = string.Empty;
            SqlConnection sqlconn = new SqlConnection(constr);
            try
            {
                sqlconn.Open();
                using (SqlCommand cmd = sqlconn.CreateCommand())
                {
                    cmd.CommandType = CommandType.Text;
                    // CONVERT to VARCHAR(2) keeps only the first two characters of productversion.
                    // "10.50.1600.1" gives "10", and "9.00.5000.00" gives "9.", which TrimEnd
                    // below turns into "9". They parse as 10 and 9.
                    cmd.CommandText = "SET @ver=CONVERT(VARCHAR(2),SERVERPROPERTY('productversion'));";
                    cmd.Parameters.Add(new SqlParameter("@ver", SqlDbType.VarChar,100, ParameterDirection.Output, false, 0, 0, null, 
                        DataRowVersion.Default, null));                    
                    cmd.ExecuteNonQuery();
                    return Convert.ToInt32(cmd.Parameters["@ver"].Value.ToString().TrimEnd(new char[] {'.'}));
                }
            }
            catch (Exception ex)
            {
                // error stays empty on success, so callers can test either the return value for 0
                // or error for content.
                error = ex.Message;
                return 0;
            }
            finally
            {
                if (sqlconn.State == ConnectionState.Open)
                    sqlconn.Close();
                sqlconn = null;
            }
        }
        /// <summary>
        /// Runs sql as a single text batch on the connection from Setup.config. Nothing is
        /// returned; failures are rethrown after the finally block closes the connection.
        /// </summary>
        public static void ExecSQL(string webpath, string sql)
        {
            SqlConnection sqlconn = new SqlConnection(DbUtility.GetDbConnectionString(webpath));
            try
            {
                sqlconn.Open();
                using (SqlCommand cmd = sqlconn.CreateCommand())
                {
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = sql;
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                if (sqlconn.State == ConnectionState.Open)
                    sqlconn.Close();
                sqlconn = null;
            }
        }
        /// <summary>
        /// 读链表中的 SQlVersion , 然后返回该值。  如果未找到该项则返回 -1
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        static int ReadRegistryKeySQLVersion(RegistryKey key)
        {
            // A missing key or a missing CurrentVersion value gives -1, which is below any version
            // number InstallDbServer compares against, so the caller simply moves on.
            if (key == null)
                return -1;
            object val = key.GetValue("CurrentVersion");
            if (val == null)
                return -1;
            // Only the first two characters are kept, with any dot removed: "10.50.1600.1" gives
            // "10" (10), and "9.00.1399.06" gives "9." and then "9" (9).
            return Convert.ToInt32(val.ToString().Substring(0, 2).Replace(".", ""));
        }
        /// <summary>
        /// 检测当前机器是否已安装指定版本和版本以上的数据库引擎
        /// </summary>
        /// <param name="ver">
        /// ver 传入 8 代表 sql server 2000 以上的版本 (包含sqlserver 2000)
        /// ver 传入 9 代表 sql server 2005 以上的版本 (包含sqlserver 2005)
        /// ver 传入 10 代表 sql server 2008 以上的版本 (包含sqlserver 2008) .
        ///
        /// 固 : 传入 9 , 方法返回 true, 则代表机器装有 2005或 2008 亦或更高的数据库版本。
        ///       传入 10, 方法返回 true, 则代表机器装有2008 或更高的数据库版本。
        /// 
        /// </param>
        /// <returns></returns>
        public static bool InstallDbServer(int ver)
        {
            //先去 regedit 中查询是否安装数据库
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\MSSQLServer\MSSQLServer\CurrentVersion"))
            {
                //如果链表不是空 , 那么检测 CSDVersion 是否存在该项 , 并且值不是空。
                //链表存在该值 , 和它有值代表安装了SQLSERVER2000 
                if (key != null)
                {
                    // In the legacy MSSQLServer key, a non-blank CSDVersion counts as a match only
                    // when ver is 8. For any other ver the search continues with the instance
                    // lookups below.
                    object csdverobj = key.GetValue("CSDVersion");
                    if (csdverobj != null && !string.IsNullOrWhiteSpace(csdverobj.ToString()) && ver == 8)
                        return true;
                }
            }
            // Every value under Instance Names\SQL is tried twice, once by its value name and once
            // by its value data, as a folder under Microsoft SQL Server. The version is found
            // whichever of the two names the instance folder uses.
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Microsoft SQL Server\Instance Names\SQL"))
            {
                if (key != null)
                {
                    string[] valnames = key.GetValueNames();
                    if (valnames != null)
                    {
                        foreach (string valname in valnames)
                        {
                            using (RegistryKey subkey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Microsoft SQL Server\" + valname + @"\MSSQLServer\CurrentVersion"))
                            {
                                if (ReadRegistryKeySQLVersion(subkey) >= ver)
                                    return true;
                            }
                            using (RegistryKey subkey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Microsoft SQL Server\" +
                                key.GetValue(valname) + @"\MSSQLServer\CurrentVersion"))
                            {
                                if (ReadRegistryKeySQLVersion(subkey) >= ver)
                                    return true;
                            }
                        }
                    }
                }
            }
            //下面还是WOW64下的 . 64位操作系统下会和他的。
            if (Environment.Is64BitOperatingSystem)
            {
                using (RegistryKey key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
                {
                    using (RegistryKey subkey = key.OpenSubKey(@"SOFTWARE\Microsoft\Microsoft SQL Server\Instance Names\SQL"))
                    {
                        if (subkey != null)
                        {
                            string[] valnames = subkey.GetValueNames();
                            if (valnames != null)
                            {
                                foreach (string valname in valnames)
                                {
                                    using (RegistryKey impkey = key.OpenSubKey(@"SOFTWARE\Microsoft\Microsoft SQL Server\" + valname + @"\MSSQLServer\CurrentVersion"))
                                    {
                                        if (ReadRegistryKeySQLVersion(impkey) >= ver)
                                            return true;
                                    }
                                    using (RegistryKey impkey = key.OpenSubKey(@"SOFTWARE\Microsoft\Microsoft SQL Server\" +
                                                                               subkey.GetValue(valname).ToString() +@"\MSSQLServer\CurrentVersion"))
                                    {
                                        if (ReadRegistryKeySQLVersion(impkey) >= ver)
                                            return true;
                                    }
                                }
                            }
                        }
                    }

                    using (RegistryKey subkey = key.OpenSubKey(@"SOFTWARE\Wow6432Node\Microsoft\Microsoft SQL Server\Instance Names\SQL"))
                    {
                        if (subkey != null)
                        {
                            string[] valnames = subkey.GetValueNames();
                            if (valnames != null)
                            {
                                foreach (string valname in valnames)
                                {
                                    using (RegistryKey impkey = key.OpenSubKey(@"SOFTWARE\Wow6432Node\Microsoft\Microsoft SQL Server\" + valname + @"\MSSQLServer\CurrentVersion"))
                                    {
                                        if (ReadRegistryKeySQLVersion(impkey) >= ver)
                                            return true;
                                    }
                                    using (RegistryKey impkey = key.OpenSubKey(@"SOFTWARE\Wow6432Node\Microsoft\Microsoft SQL Server\" +
                                                                               subkey.GetValue(valname).ToString() + @"\MSSQLServer\CurrentVersion"))
                                    {
                                        if (ReadRegistryKeySQLVersion(impkey) >= ver)
                                            return true;
                                    }
                                }
                            }
                        }
                    }
                }
            }            
            // Reached only when no checked key reports a major version of at least ver.
            return false;
        }
        /// <summary>
        /// Maps major versions 8 to 11 to a display name; any other number returns a fixed "unknown
        /// database version" text.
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
    }
}
