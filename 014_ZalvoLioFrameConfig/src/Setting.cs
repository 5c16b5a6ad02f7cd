/*
 * Holds default settings read or written as the XML "configuration" root: database settings, a
 * service config file path and a flag that the constructor sets to true.
 */
using ZalvoLio.Frame.Common;

namespace ZalvoLio.Frame.Config
{
	/// <summary>
	/// 缺省配置
	/// </summary>
    [System.Xml.Serialization.XmlRoot("configuration", Namespace="Http://www.crmsuite.example", IsNullable=false)]
	public sealed class Setting
	{
		DbConfig	m_dbinfo;
        
        public DbConfig	DBConfigInfo 
		{ 
			get 
			{
				// Even after null is assigned, the getter creates a fresh DbConfig, so it never
				// returns null.
				if(m_dbinfo==null)
				{
					m_dbinfo = new DbConfig();
				}
				return m_dbinfo;
			}
			set
			{
				m_dbinfo = value;
			}
		}

        public string ServiceConfigFile
        {
            get;
            set;
        }

        public bool CheckHardDog
        {
            get;
            set;
        }

        public Setting()
		{
			CheckHardDog = true;
		}
	}
}
