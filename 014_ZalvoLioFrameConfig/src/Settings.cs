/*
 * Defines the object graph that XmlSerializer fills from the configuration file: a root element in
 * a fixed namespace that holds a database section and a message section. Each section getter
 * creates a default object when the file omits that section, so CurConfigInfo can dereference both
 * without null checks. The database section also builds SQL Server connection strings and tests
 * them by opening a connection. It encrypts and decrypts connection strings through
 * DataProtectionProxy.
 */
using System.Xml.Serialization;
using System.Security.Cryptography;
using ZalvoLio.Frame.Common;
using ZalvoLio.Frame.Const;

namespace ZalvoLio.Frame.Config
{
    /// <summary>
    /// Deserialisation matches only a root element named configuration in exactly this namespace
    /// URI, because XML namespace comparison is case-sensitive.
    /// </summary>
    [XmlRoot("configuration", Namespace = "Http://www.config-schema.example", IsNullable = false)]
    public sealed class Settings
    {
        DBConfigInfo m_dbinfo;
        MessageConfigInfo m_Msginfo;
        public DBConfigInfo DBConfigInfo
        {
            get
            {
                if (m_dbinfo == null)
                {
                    m_dbinfo = new DBConfigInfo();
                }

                return m_dbinfo;
            }
            set { m_dbinfo = value; }
        }

        public MessageConfigInfo MessageConfigInfo
        {
            get
            {
                if (m_Msginfo == null)
                {
                    m_Msginfo = new MessageConfigInfo();
                }

                return m_Msginfo;
            }
            set { m_Msginfo = value; }
        }
    }

    public class DBConfigInfo
    {
        /// <summary>
        /// Creates a new DataProtectionProxy on each call. RefreshConfig passes ConStr through this
        /// method on every reload, so the file stores the encrypted form.
        /// </summary>
        public string Decrypt(string connStr)
        {
            DataProtectionProxy dataProtectionProxy = new DataProtectionProxy();
            return dataProtectionProxy.Decrypt(connStr);
        }
        public string Encrypt(string connStr)
        {
            DataProtectionProxy dataProtectionProxy = new DataProtectionProxy();
            return dataProtectionProxy.Encrypt(connStr);
        }
        private string m_ConStr;
        /// <summary>
        /// Has no XmlAttribute, so XmlSerializer reads and writes it as a child element rather than
        /// an attribute.
        /// </summary>
        public string ConStr { get { return m_ConStr; } set { m_ConStr = value; } }

        /// <summary>
        /// NoSupportDB remains the value when the file has no CurrDbType attribute.
        /// </summary>
        private SupportDBType m_CurrDbType = SupportDBType.NoSupportDB;

        [XmlAttribute]
        public SupportDBType CurrDbType { get { return m_CurrDbType; } set { m_CurrDbType = value; } }

        private string m_DbName;
        [XmlAttribute]
        public string DbName { get { return m_DbName; } set { m_DbName = value; } }

        /// <summary>
        /// This type name is used when the DALClass attribute is absent from the file.
        /// </summary>
        private string m_DALClass = "ZalvoLio.Frame.Data.Sql.SqlDatabase";
        [XmlAttribute]
        public string DALClass { get { return m_DALClass; } set { m_DALClass = value; } }
        private int m_ProductVer = 0;
        [XmlAttribute]
        public int ProductVer { get { return m_ProductVer; } set { m_ProductVer = value; } }
        public string GetConnStr(string sqlServer, string database)
        {
            // Integrated Security uses the Windows identity of the running process. Both overloads
            // set a 120-second connect timeout.
            return string.Format("Integrated Security =sspi;Data Source={0};Initial Catalog={1};Connect Timeout=120", sqlServer, database);
        }
        public string GetConnStr(string sqlServer, string database, string userID, string password)
        {
            return string.Format("Persist Security Info=True;Data Source={0};Initial Catalog={1};User ID={2};Password={3};Connect Timeout=120", sqlServer, database, userID, password);
        }
        /// <summary>
        /// Returns true only when Open succeeds. Any exception, including one thrown by the
        /// SqlConnection constructor for a malformed connection string, yields false.
        /// </summary>
        public bool TestDBConnect(string connStr)
        {
            bool flag = false;
            try
            {
                using (System.Data.SqlClient.SqlConnection conn = new System.Data.SqlClient.SqlConnection(connStr))
                {
                    conn.Open();
                    conn.Close();
                    flag = true;
                }
            }
            catch { flag = false; }
            return flag;
        }
    }
}
