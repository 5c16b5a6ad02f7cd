using System;
using System.Configuration;
using System.IO;
using System.Web.Hosting;
using ZalvoLio.Frame.Common;
using ZalvoLio.Frame.Config;
using ZalvoLio.Frame.Const;

namespace ZalvoLio.Frame.Configuration
{
    /// <summary>
    /// 系统配置：数据库等设置（网站根目录下的 setup.config）和软件狗（Rockey 加密锁）的授权状态。
    /// Loaded once per process through Instance. The licence state comes only from the key: with
    /// no key, or a key whose info does not match, the program runs as the unregistered five-user
    /// trial, as CurConfigInfo does.
    /// </summary>
    public partial class Configuration
    {
        /// <summary>
        /// The settings file when the ConfigFile appSetting is absent: setup.config in the web
        /// root, the file DbConfigTool and the installer write.
        /// </summary>
        public const string DefaultSettingFile = "~/setup.config";

        /// <summary>
        /// Users allowed while no key is registered to this program.
        /// </summary>
        public const int TrialPersonCount = 5;

        private static Configuration m_Instance;
        private static readonly object m_lockobject = new object();

        /// <summary>
        /// Reads the settings file and the key once. A missing or unreadable settings file gives
        /// the defaults of Setting (no connection string, CheckHardDog true).
        /// </summary>
        /// <param name="settingFile">setup.config 的物理路径</param>
        public Configuration(string settingFile)
        {
            Setting = XmlSerializerHelper<Setting>.GetSettings(settingFile);
            // The file keeps the connection strings encrypted; callers read them ready to use.
            Setting.DBConfigInfo.ConStr = DbConfig.Decrypt(Setting.DBConfigInfo.ConStr);
            Setting.DBConfigInfo.ErpDbConstr = DbConfig.Decrypt(Setting.DBConfigInfo.ErpDbConstr);
            ReadDog();
        }

        #region Instance
        /// <summary>
        /// Built under the lock on first use. If loading throws, nothing is kept and the next
        /// access tries again.
        /// </summary>
        public static Configuration Instance
        {
            get
            {
                lock (m_lockobject)
                {
                    if (m_Instance == null)
                    {
                        m_Instance = new Configuration(GetSettingFile());
                    }
                    return m_Instance;
                }
            }
        }
        #endregion

        /// <summary>
        /// The ConfigFile appSetting names the settings file as a virtual path ("~/setup.config"),
        /// as for CurConfigInfo. Outside a web host the path is taken from the application's base
        /// directory.
        /// </summary>
        private static string GetSettingFile()
        {
            string file = ConfigurationManager.AppSettings["ConfigFile"];
            if (string.IsNullOrWhiteSpace(file))
            {
                file = DefaultSettingFile;
            }
            return MapPath(file);
        }

        private static string MapPath(string file)
        {
            if (file.StartsWith("~") && HostingEnvironment.IsHosted)
            {
                return HostingEnvironment.MapPath(file);
            }
            file = file.TrimStart('~').Replace('/', Path.DirectorySeparatorChar).TrimStart(Path.DirectorySeparatorChar);
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file);
        }

        /// <summary>
        /// setup.config 的内容，连接字符串已解密
        /// </summary>
        public Setting Setting { get; private set; }

        #region 授权信息
        /// <summary>
        /// 试用版：没有软件狗，或读不到狗中的用户数
        /// </summary>
        public bool isTrialVer { get; private set; }

        /// <summary>
        /// 软件狗已注册
        /// </summary>
        public bool isDogRegistered { get; private set; }

        /// <summary>
        /// 授权已过期. The Rockey key holds no expiry date, so this stays false.
        /// </summary>
        public bool Expired { get; private set; }

        /// <summary>
        /// 授权用户数
        /// </summary>
        public int PersonCount { get; private set; }

        /// <summary>
        /// 软件狗开始使用日期 (short date text as written to the key; empty without a key)
        /// </summary>
        public string StartUseDate { get; private set; }

        /// <summary>
        /// 软件狗序列号 (empty without a key)
        /// </summary>
        public string DogNo { get; private set; }

        /// <summary>
        /// 产品类型. The Rockey key names no product, so this is the enum's first member.
        /// </summary>
        public ProductType ProductType { get; private set; }

        /// <summary>
        /// 产品名称, the title shown before the database version.
        /// </summary>
        public string ProductName { get { return "CRM "; } }

        /// <summary>
        /// 分模块授权的版本. The Rockey key carries no module list, so every edition it (or the
        /// trial) gives is the whole product and this is false.
        /// </summary>
        public bool isMoudle { get; private set; }

        /// <summary>
        /// 模块是否授权. Outside a moduleable edition every module belongs to the product.
        /// </summary>
        public bool Moudle(SoftWareMoudle moudle)
        {
            return !isMoudle;
        }

        /// <summary>
        /// 模块授权用户数. Outside a moduleable edition it is the licence's user count.
        /// </summary>
        public int MoudleUser(SoftWareMoudle moudle)
        {
            return isMoudle ? 0 : PersonCount;
        }
        #endregion

        /// <summary>
        /// Reads the licence from the Rockey key the way CurConfigInfo does. Where no Rockey
        /// driver is installed (Ry4SForZalvoLio.dll missing, as on every machine without the key's
        /// setup) the native call cannot be made, which means no key is present.
        /// </summary>
        private void ReadDog()
        {
            isTrialVer = true;
            isDogRegistered = false;
            Expired = false;
            isMoudle = false;
            PersonCount = TrialPersonCount;
            StartUseDate = string.Empty;
            DogNo = string.Empty;

            bool dogFound;
            try
            {
                dogFound = Dog.DogExists() && Dog.isRightDog();
            }
            catch (DllNotFoundException)
            {
                dogFound = false;
            }
            catch (EntryPointNotFoundException)
            {
                dogFound = false;
            }
            catch (BadImageFormatException)
            {
                dogFound = false;
            }
            if (!dogFound)
            {
                return;
            }

            DogNo = Dog.GetSN2();
            bool isUse;
            if (Dog.CheckDogUse(out isUse))
            {
                string useDate;
                // On first use the key gets "UD" and today's date, which starts the 30-day window
                // that the login checks while the key is unregistered.
                if (!isUse)
                {
                    Dog.WriteUseDate();
                    StartUseDate = DateTime.Now.ToShortDateString();
                }
                else if (Dog.GetDogUseDate(out useDate))
                {
                    StartUseDate = useDate;
                }
            }
            bool isReg;
            if (Dog.isRegister(out isReg))
            {
                isDogRegistered = isReg;
            }
            int count;
            // If the count cannot be read, the program stays a trial (count 5 when the read
            // failed, 0 when the text was not a number), as in CurConfigInfo.
            isTrialVer = !Dog.GetUserCount(out count);
            PersonCount = count;
        }
    }
}
