using System.Data.SqlClient;

using ZalvoLio.Frame.Const;
using ZalvoLio.Frame.Common;


namespace ZalvoLio.Frame.Config
{
	/// <summary>
	/// DbConfig
	/// </summary>	
	public class DbConfig
	{
		private string m_ConStr;
		private string m_DbNullConStr;
		SupportDBType m_CurrDbType;

		public static string Decrypt(string connStr)
		{
			DataProtectionProxy des = new DataProtectionProxy();
            // Null or empty input comes back unchanged without being decrypted. Encrypt has no
            // such check.
            if (!string.IsNullOrEmpty(connStr))
            {
                return des.Decrypt(connStr); 
            }
			return connStr;
		}
		public static string Encrypt(string connStr)
		{
			DataProtectionProxy des = new DataProtectionProxy();
			return des.Encrypt(connStr); 
		}
		
		/// <summary>
		/// 缺省链接字符串，
		/// 登录后的缺省连接地址
		/// </summary>	
		public string ConStr
		{
			get{ return m_ConStr; }
			set{ m_ConStr = value; }
		}

		/// <summary>
		/// 没有Database的链接字符串
		/// 只允许登陆的管理员去连接master
		/// 这是以后用户自建帐套创建数据库的解决方法
		/// </summary>	
		public string DbNullConStr
		{
			get{ return m_DbNullConStr; }
			set{ m_DbNullConStr = value; }
		}

		/// <summary>
		/// Stored as an XML attribute rather than as a child element.
		/// </summary>
		[System.Xml.Serialization.XmlAttribute]
		public SupportDBType CurrDbType
		{
			get{ return m_CurrDbType; }
			set{ m_CurrDbType = value; }
		}



        /// <summary>
        /// 获取集成验证连接字符串
        /// </summary>
        /// <param name="sqlServer">主机</param>
        /// <param name="database">数据库</param>
        /// <returns>连接字符串</returns>
        public static string GetConnStr(string sqlServer, string database)
		{
			return string.Format("Integrated Security =sspi;Data Source={0};Initial Catalog={1};Connect Timeout=120;Max Pool Size=36727;Enlist=false" , sqlServer,database);
		}

		/// <summary>
		/// 获取SA用户连接字符串
		/// </summary>
		/// <param name="sqlServer">主机</param>
		/// <param name="database">数据库</param>
		/// <param name="userID">用户ID</param>
		/// <param name="password">密码</param>
		/// <returns>连接字符串</returns>
		public static string GetConnStr(string sqlServer, string database, string userID, string password)
		{
				// userID and password are set through the builder, which quotes them as needed.
				SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(string.Format("Persist Security Info=True;Data Source={0};Initial Catalog={1};Connect Timeout=120;Max Pool Size=36727;Enlist=false" , sqlServer,database));
				builder.UserID = userID ?? string.Empty;
				builder.Password = password ?? string.Empty;
				return builder.ConnectionString;
		}

		/// <summary>
		/// 获取SA用户连接字符串
		/// </summary>
		/// <param name="sqlServer">主机</param>
		/// <param name="userID">用户ID</param>
		/// <param name="password">密码</param>
		/// <returns>连接字符串</returns>
		public static string GetDbNullConnStr(string sqlServer, string userID, string password)
		{
				// The doubled braces leave a literal "{0}" as the Initial Catalog, so callers must
				// run string.Format on the result to name a database. For example, Format(result,
				// "master") gives "Initial Catalog=master". userID and password are set through the
				// builder, which quotes them as needed.
				SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(string.Format("Persist Security Info=True;Data Source={0};Initial Catalog={{0}};Connect Timeout=120;Max Pool Size=36727;Enlist=false" , sqlServer));
				builder.UserID = userID ?? string.Empty;
				builder.Password = password ?? string.Empty;
				return builder.ConnectionString;
		}

		public static bool TestDBConnect(string connStr)
		{
			bool IsSuccess = false;
			try
			{
				using(SqlConnection conn = new SqlConnection(connStr))
				{
					conn.Open();
					conn.Close();
					IsSuccess = true;
				}
			}
			catch
			{
				// A malformed connection string or any failure to open, whatever its cause, is
				// reported only as false. The using block still disposes the connection.
				return false;
			}
			return IsSuccess;
		}
        public string ErpDbConstr
        {
            get;
            set;
        }
	}
}
