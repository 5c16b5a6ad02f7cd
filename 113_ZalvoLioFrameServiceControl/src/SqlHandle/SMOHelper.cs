/*
 * Does server-level SQL Server work with one set of login details: building connection strings,
 * testing a connection, listing and checking databases, backing up, restoring with file
 * relocation, and running GO-separated scripts. Each method opens its own connection from
 * GetConnectionString and closes it before returning. So an instance holds no open connection, and
 * its methods can be called in any order. Backup and restore paths name files as the database
 * server sees them. Server discovery is static and needs no instance.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Sql;
using System.Data.SqlClient;
using System.Text;
using System.Text.RegularExpressions;

namespace ZalvoLio.Frame.SqlHandle
{
    /// <summary>
    /// SQL Server 管理帮助类：连接服务器、列出数据库、备份、还原和执行脚本。
    /// The tools (backup service setup, data import/export, DB install, install and upgrade) use it
    /// for server-level work. It talks to the server through ADO.NET with T-SQL statements; every
    /// value is passed as a parameter.
    /// </summary>
    public class SMOHelper
    {
        /// <summary>
        /// Login details are fixed at construction, and every connection string built later uses
        /// them.
        /// </summary>
        private readonly string m_Server;
        private readonly string m_User;
        private readonly string m_Password;
        private readonly bool m_WindowsAuth;

        /// <param name="server">服务器（名称或地址，可带实例名）</param>
        /// <param name="user">登录名</param>
        /// <param name="password">密码</param>
        /// <param name="windowsAuth">true 用 Windows 身份验证，false 用 SQL Server 登录名和密码</param>
        public SMOHelper(string server, string user, string password, bool windowsAuth)
        {
            m_Server = server;
            m_User = user;
            m_Password = password;
            m_WindowsAuth = windowsAuth;
        }

        /// <summary>连接 master 库的连接字符串（或指定数据库）。</summary>
        public string GetConnectionString(string database)
        {
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
            builder.DataSource = m_Server;
            // A null or empty database connects to master, which the sys.databases queries, backup
            // and restore run against.
            builder.InitialCatalog = string.IsNullOrEmpty(database) ? "master" : database;
            if (m_WindowsAuth)
            {
                // With Windows authentication the user and password are ignored.
                builder.IntegratedSecurity = true;
            }
            else
            {
                builder.UserID = m_User;
                builder.Password = m_Password;
            }
            // Connection attempts give up after 15 seconds.
            builder.ConnectTimeout = 15;
            return builder.ConnectionString;
        }

        /// <summary>连接服务器；连接不上时抛出异常。</summary>
        public void Connect()
        {
            // Opening the connection and closing it at once proves that the server and login work;
            // any failure surfaces as the exception from Open.
            using (SqlConnection con = new SqlConnection(GetConnectionString(null)))
            {
                con.Open();
            }
        }

        /// <summary>服务器上的用户数据库名称（不含系统库），按名称排序。</summary>
        public List<string> GetDatabaseNameList()
        {
            List<string> names = new List<string>();
            // database_id values 1 to 4 are the system databases master, tempdb, model and msdb,
            // so the filter keeps only user databases.
            using (SqlConnection con = new SqlConnection(GetConnectionString(null)))
            using (SqlCommand cmd = new SqlCommand("select name from sys.databases where database_id > 4 order by name", con))
            {
                con.Open();
                using (SqlDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        names.Add(reader.GetString(0));
                    }
                }
            }
            return names;
        }

        /// <summary>数据库是否已经存在。</summary>
        public bool CheckDatabaseExists(string dbName)
        {
            using (SqlConnection con = new SqlConnection(GetConnectionString(null)))
            using (SqlCommand cmd = new SqlCommand("select count(*) from sys.databases where name=@name", con))
            {
                cmd.Parameters.AddWithValue("@name", dbName);
                con.Open();
                // Any count above zero means the name already exists on the server.
                return Convert.ToInt32(cmd.ExecuteScalar()) > 0;
            }
        }

        /// <summary>
        /// 从备份文件还原数据库：备份里的每个文件移到 dataPath 下，以新库名加原扩展名命名。
        /// </summary>
        public void RestoreDB(string dbName, string bakFileName, string dataPath)
        {
            using (SqlConnection con = new SqlConnection(GetConnectionString(null)))
            {
                con.Open();
                List<string[]> files = new List<string[]>();
                // RESTORE FILELISTONLY reads the backup's file list without restoring anything.
                // Each row's LogicalName and Type (L for a log file) decide the MOVE targets built
                // below.
                using (SqlCommand list = new SqlCommand("restore filelistonly from disk=@file", con))
                {
                    list.Parameters.AddWithValue("@file", bakFileName);
                    using (SqlDataReader reader = list.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            string logicalName = Convert.ToString(reader["LogicalName"]);
                            string type = Convert.ToString(reader["Type"]);
                            files.Add(new string[] { logicalName, type });
                        }
                    }
                }
                using (SqlCommand restore = new SqlCommand())
                {
                    restore.Connection = con;
                    // 0 means no time limit, because a restore can run far longer than the command
                    // default of 30 seconds.
                    restore.CommandTimeout = 0;
                    // WITH RECOVERY leaves the restored database online and usable at once.
                    StringBuilder sql = new StringBuilder("restore database @db from disk=@file with recovery");
                    restore.Parameters.AddWithValue("@db", dbName);
                    restore.Parameters.AddWithValue("@file", bakFileName);
                    int dataIndex = 0;
                    int logIndex = 0;
                    for (int i = 0; i < files.Count; i++)
                    {
                        string ext;
                        // Files are named in backup order. The first data file gets .mdf and later
                        // ones get _1.ndf, _2.ndf; logs get _log.ldf, then _log1.ldf. For database
                        // Sales with files D, L, D the targets are Sales.mdf, Sales_log.ldf and
                        // Sales_1.ndf in dataPath. Any type other than L is named as a data file.
                        if (files[i][1] == "L")
                        {
                            ext = logIndex == 0 ? "_log.ldf" : "_log" + logIndex + ".ldf";
                            logIndex++;
                        }
                        else
                        {
                            ext = dataIndex == 0 ? ".mdf" : "_" + dataIndex + ".ndf";
                            dataIndex++;
                        }
                        // Each logical name and target path is its own numbered parameter pair, so
                        // no name read from the backup is pasted into the SQL text.
                        sql.AppendFormat(", move @l{0} to @p{0}", i);
                        restore.Parameters.AddWithValue("@l" + i, files[i][0]);
                        restore.Parameters.AddWithValue("@p" + i, System.IO.Path.Combine(dataPath, dbName + ext));
                    }
                    restore.CommandText = sql.ToString();
                    restore.ExecuteNonQuery();
                }
            }
        }

        /// <summary>完整备份数据库到文件（覆盖同名备份文件）。</summary>
        public void BackupDatabase(string dbName, string bakFileName)
        {
            using (SqlConnection con = new SqlConnection(GetConnectionString(null)))
            using (SqlCommand cmd = new SqlCommand("backup database @db to disk=@file with init", con))
            {
                // There is no time limit, since a full backup of a large database can take a long
                // time. WITH INIT overwrites the backup sets already in the file.
                cmd.CommandTimeout = 0;
                cmd.Parameters.AddWithValue("@db", dbName);
                cmd.Parameters.AddWithValue("@file", bakFileName);
                con.Open();
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 在指定数据库上执行脚本。脚本按单独成行的 GO 分批执行；出错时停止，返回 false，
        /// errMsg 为错误信息。
        /// </summary>
        public bool ExecuteSql(string dbName, string sql, out string errMsg)
        {
            // errMsg stays empty on success.
            errMsg = string.Empty;
            try
            {
                using (SqlConnection con = new SqlConnection(GetConnectionString(dbName)))
                {
                    con.Open();
                    // All batches share one connection, so session settings made in one batch
                    // carry into the next. No transaction wraps them, so batches before a failing
                    // one stay executed.
                    foreach (string batch in SplitBatches(sql))
                    {
                        using (SqlCommand cmd = new SqlCommand(batch, con))
                        {
                            cmd.CommandTimeout = 0;
                            cmd.ExecuteNonQuery();
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                // Failures, including a failed connection, come back as false with the message
                // instead of as an exception.
                errMsg = ex.Message;
                return false;
            }
        }

        /// <summary>把脚本按单独成行的 GO（不分大小写）分成批，去掉空批。</summary>
        public static List<string> SplitBatches(string sql)
        {
            List<string> batches = new List<string>();
            // The pattern matches a whole line holding only GO, with optional blanks and an
            // optional -- comment. Multiline makes ^ and $ match at each line, so GO at the start
            // of GOTO or inside a statement is not a separator. A null script yields no batches.
            foreach (string part in Regex.Split(sql ?? string.Empty, @"^\s*GO\s*(?:--[^\r\n]*)?$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
            {
                // Blank pieces, such as the text after a final GO, are dropped; kept batches are
                // not trimmed.
                if (part.Trim().Length > 0)
                {
                    batches.Add(part);
                }
            }
            return batches;
        }

        /// <summary>
        /// 网络上可见的 SQL Server 服务器（服务器名\实例名）。localOnly 为 true 时只列本机的。
        /// 找不到任何服务器（或本机不能枚举）时返回空列表。
        /// </summary>
        public static List<string> GetAllServer(bool localOnly)
        {
            List<string> servers = new List<string>();
            // Any exception is swallowed and the list gathered so far is returned, often empty.
            try
            {
                // Enumeration lists the servers that answer the SQL Server Browser broadcast, so
                // the result depends on the network and firewall settings.
                DataTable table = SqlDataSourceEnumerator.Instance.GetDataSources();
                foreach (DataRow row in table.Rows)
                {
                    string serverName = Convert.ToString(row["ServerName"]);
                    string instanceName = Convert.ToString(row["InstanceName"]);
                    // The local filter compares the server name with this machine's name, ignoring
                    // case.
                    if (localOnly && !string.Equals(serverName, Environment.MachineName, StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }
                    // A default instance appears as the bare server name and a named instance as
                    // server\instance.
                    servers.Add(string.IsNullOrEmpty(instanceName) ? serverName : serverName + "\\" + instanceName);
                }
            }
            catch (Exception)
            {
            }
            return servers;
        }
    }
}
