/*
 * Holds one shared configuration object for the process. The object is built on first access and
 * can be rebuilt by calling RefreshConfig. Each load reads an XML settings file whose path comes
 * from the ConfigFile app setting, resolved through the current HTTP request. It copies the
 * database and message values, decrypting the connection string, and then asks the licence key in
 * Dog for trial status and user count. Because the path is resolved through HttpContext.Current,
 * the first access to Instance and every later RefreshConfig call need a live web request.
 */
using System;
using System.Xml.Serialization;
using System.Reflection;
using ZalvoLio.Frame.Common;
using ZalvoLio.Frame.Const;
using System.Web;
using System.Configuration;

namespace ZalvoLio.Frame.Config
{
    public sealed class CurConfigInfo
    {
        private string m_defaultconstr = string.Empty;
        private string m_constr = string.Empty;
        private string m_DALClass = string.Empty;
        private static CurConfigInfo m_RunTimeConfigSingleton;
        private static object m_lockobject = new object();

        private SupportDBType m_DBType;
        private string m_dbname;
        private int m_CheckNewMsgInterval = 30;

        private int m_ProductType = 0;
        private int m_UserCount = 0;
        private bool m_isTrialVer = true;
        public int ProductType { get { return m_ProductType; } }
        public string DBName { get { return m_dbname; } }
        public int UserCount { get { return m_UserCount; } }
        public bool isTrialVer { get { return m_isTrialVer; } }

        private CurConfigInfo()
        {
            RefreshConfig();
        }
        private static string GetSettingsFile()
        {
            return System.Web.HttpContext.Current.Server.MapPath(ConfigurationManager.AppSettings["ConfigFile"]);
        }
        /// <summary>
        /// Settings fields are assigned before the licence key is consulted. If a key check below
        /// throws, the settings are already updated, while trial status and user count keep the
        /// reset values set just before the checks.
        /// </summary>
        public void RefreshConfig()
        {
            Settings settings = XmlSerializerHelper<Settings>.GetSettings(GetSettingsFile());
            m_DBType = settings.DBConfigInfo.CurrDbType;
            m_constr = settings.DBConfigInfo.Decrypt(settings.DBConfigInfo.ConStr);
            m_DALClass = settings.DBConfigInfo.DALClass;
            m_dbname = settings.DBConfigInfo.DbName;
            // Trial mode with zero users is set before the key is read, so any exception thrown
            // further down leaves exactly these values in place.
            m_isTrialVer = true; m_ProductType = settings.DBConfigInfo.ProductVer;
            m_UserCount = 0;
            bool usinguse; bool isreg; string useDate; DateTime dt;
            m_CheckNewMsgInterval = settings.MessageConfigInfo.CheckNewMsgInterval;
            // A present and recognised key is checked in stages. A key whose use flag is not set
            // gets the flag and a use date written. A used but unregistered key is rejected once
            // its stored date is more than 30 days old. For example, a date stored 32 days ago is
            // earlier than Now minus 30 days, so the code throws.
            if (Dog.DogExists() && Dog.isRightDog())
            {
                // If the use flag cannot be read, the use and registration checks are skipped and
                // only the user count is read.
                if (Dog.CheckDogUse(out usinguse))
                {
                    if (!usinguse)
                        Dog.WriteUseDate();
                    else
                    {
                        if (Dog.isRegister(out isreg))
                        {
                            if (!isreg)
                            {
                                if (!Dog.GetDogUseDate(out useDate)) throw new Exception("取软件狗信息发生错误！");
                                if (!DateTime.TryParse(useDate, out dt)) throw new Exception("错误的软件狗信息！");
                                if (DateTime.Now.AddDays(-30) > dt)
                                    throw new Exception("软件狗开始使用到现在超过一个月没有注册，无法继续使用，请注册软件狗！");
                            }
                        }
                        else throw new Exception("取软件狗注册信息发生错误！");
                    }
                }
                // Trial status is the inverse of whether a count was read. A failed read leaves
                // the count at the 5 that GetUserCount assigns first. Text that does not parse
                // leaves 0, because int.TryParse sets it.
                m_isTrialVer = !Dog.GetUserCount(out m_UserCount);
            }
            else
            {
                // When no key answers or the key is not recognised, the code runs in trial mode
                // with 5 users.
                m_isTrialVer = true; m_UserCount = 5;
            }
        }
        public static string GetPublicKey()
        {
            byte[] b1 = Assembly.GetExecutingAssembly().GetName(true).GetPublicKey();
            return System.Convert.ToBase64String(b1);
        }
        #region Instance
        public static CurConfigInfo Instance
        {
            get
            {
                // The lock makes the null check and the construction one atomic step, so
                // concurrent first callers share a single instance. If the constructor throws, the
                // field stays null and the next access tries again.
                lock (m_lockobject)
                {
                    if (m_RunTimeConfigSingleton == null)
                    {
                        m_RunTimeConfigSingleton = new CurConfigInfo();
                    }

                    return m_RunTimeConfigSingleton;
                }
            }
        }
        #endregion
        public SupportDBType CurrentDBType { get { return m_DBType; } }
        public string Constr { get { return m_constr; } }
        public string DALClass { get { return m_DALClass; } }
        public int CheckNewMsgInterval { get { return m_CheckNewMsgInterval; } }
    }
}
