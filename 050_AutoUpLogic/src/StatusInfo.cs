/*
 * Holds the shared state of an install or upgrade run. Static InstallInfo properties describe the
 * local sites, the chosen target, the database connection and the packages offered by the server.
 * CrmSiteInfo, DbConnectionInfo and CrmAppInfo are plain data records. Because InstallInfo is
 * static, all code in the process reads and writes the same values.
 */
using System;
using System.Collections.Generic;

namespace AutoUpLogic
{
    /// <summary>
    /// 安装软件包的信息
    /// </summary>
    public static class InstallInfo
    {
        /// <summary>
        /// Runs once before first use; lists start empty and objects new so callers can add to them
        /// without null checks, while backUpPath, backUpName, DriveFile, DriveCheckFile, isUpgrade
        /// and InstalledDbServer keep their defaults of null or false.
        /// </summary>
        static InstallInfo()
        {
            LocalSites = new List<CrmSiteInfo>();
            DbServers = new List<string>();
            Target = new CrmSiteInfo();
            PackZipFile = "";
            DbConnection = new DbConnectionInfo();
            ServerApps = new List<CrmAppInfo>();
            App = null;
            InstalledWebServer = false;
            packs = new List<string>();
        }
        public static string backUpPath { get; set; }

        public static string backUpName { get; set; }

        /// <summary>
        /// Initialised to an empty list by the static constructor.
        /// </summary>
        public static List<string> packs { get; set; }
        /// <summary>
        /// 更新包的ZIP文件位置
        /// </summary>
        public static string PackZipFile { get; set; }

        public static string DriveFile { get; set; }

        public static string DriveCheckFile { get; set; }
        /// <summary>
        /// 服务器上版本信息
        /// </summary>
        public static CrmAppInfo App { get; set; }
        /// <summary>
        /// 要操作的目标站点
        /// </summary>
        public static CrmSiteInfo Target { get; set; }
        /// <summary>
        /// Starts as an instance with all fields null.
        /// </summary>
        public static DbConnectionInfo DbConnection { get; set; }
        /// <summary>
        /// 是否升级
        /// </summary>
        public static bool isUpgrade { get; set; }
        /// <summary>
        /// 本地已安装的站点
        /// </summary>
        public static List<CrmSiteInfo> LocalSites { get; set; }

        public static bool InstalledDbServer { get; set; }

        public static bool InstalledWebServer { get; set; }

        public static List<string> DbServers { get; set; }
        /// <summary>
        /// 服务器上所有的可以安全包
        /// </summary>
        public static List<CrmAppInfo> ServerApps { get; set; }
    }

    /// <summary>
    /// Describes one locally installed site; ProductType holds a placeholder text until it is set.
    /// </summary>
    public class CrmSiteInfo
    {
        public CrmSiteInfo()
        {
            ProductType = "未知版本";
        }
        /// <summary>
        /// 站点文件路径
        /// </summary>
        public string PhysicalPath { get; set; }
        public string WebSiteName { get; set; }
        public string WebUrl { get; set; }
        /// <summary>
        /// 安装目录
        /// </summary>
        public string InstallPath { get; set; }

        public string AppName { get; set; }
        /// <summary>
        /// 产品类型
        /// </summary>
        public string ProductType { get; set; }
        /// <summary>
        /// 数据库版本
        /// </summary>
        public decimal Ver { get; set; }
        /// <summary>
        /// 补丁版本
        /// </summary>
        public decimal PackVer { get; set; }

        public override string ToString()
        {
            return string.Format("{0}({1})", AppName, WebUrl);
        }
    }

    /// <summary>
    /// Connection details as separate fields; the password is kept as a plain string.
    /// </summary>
    public class DbConnectionInfo
    {
        public string Server { get; set; }
        public string DatabaseName { get; set; }
        public string UserName { get; set; }
        public string pwd { get; set; }
    }

    /// <summary>
    /// 服务上加载的版本信息
    /// </summary>
    public class CrmAppInfo
    {
        /// <summary>
        /// 产品类型 普通版 Pro版 Max版
        /// </summary>
        public string Type { get; set; }
        /// <summary>
        /// 名称 任我行CRM ZalvoLio PUB'S PROC
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 主版本 9.3 9.5
        /// </summary>
        public decimal Ver { get; set; }
        /// <summary>
        /// 需要升级时的最低版本 9.3
        /// </summary>
        public decimal LevelupNeedVer { get; set; }
        /// <summary>
        /// 是否需要升级加密锁
        /// </summary>
        public bool NeedLevelUpDog { get; set; }
        /// <summary>
        /// 是否自动安装IIS服务
        /// </summary>
        public bool AutoInstallIIS { get; set; }
        /// <summary>
        /// 是否自动安装数据库服务
        /// </summary>
        public bool AutoInstallDbServer { get; set; }
        /// <summary>
        /// 安装包下载路径
        /// </summary>
        public string PackageUrl { get; set; }

        public string DriveUrl { get; set; }

        public int NeedSQLVer { get; set; }
        /// <summary>
        /// 补丁版本
        /// </summary>
        public decimal PackVer { get; set; }

        /// <summary>
        /// Appends "SP" and the pack version only when it is nonzero, e.g. Name "X", Ver 9.5 and
        /// PackVer 2 give "X9.5SP2", while PackVer 0 gives "X9.5".
        /// </summary>
        public override string ToString()
        {
            if (PackVer != 0)
            {
                return string.Format("{0}{1}SP{2}", Name, Ver, PackVer);
            }
            return string.Format("{0}{1}", Name, Ver);
        } 
    }
}
