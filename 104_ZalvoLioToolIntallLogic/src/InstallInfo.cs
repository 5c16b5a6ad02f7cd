using System;
using System.Collections.Generic;

namespace ZalvoLio.Tool.IntallLogic
{
    /// <summary>
    /// Describes one installed CRM web application: where it lives, its URL, and the product and
    /// version read from its database.
    /// </summary>
    public class CrmSiteInfo
    {
        //物理地址(文件夹路径)
        public string PhysicalPath { get; set; }
        //WEB站点的名称
        public string WebSiteName { get; set; }
        //WEB站点的URL
        public string WebUrl { get; set; }
        //安装路径
        public string InstallPath { get; set; }
        public string AppName { get; set; }
        //产品类型(版标 , 是标准版 , 医疗版 ., 流通版 等 )
        public string ProductType { get; set; }
        //版本号
        public decimal Ver { get; set; }
        //补丁版本号
        public decimal PackVer { get; set; }
        /// <summary>
        /// 返回当前WEB应用程序的 类型+WEB站点的URL
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return string.Format("{0}({1})", AppName, WebUrl);
        }
        public CrmSiteInfo()
        {
            // Stays at this text until a product type is read from the database.
            ProductType = "未知版本";
        }
    }
    public class DbConnectionInfo
    {
        //服务器地址 数据库名 用户名 密码
        public string Server { get; set; }
        public string DatabaseName { get; set; }
        public string UserName { get; set; }
        public string pwd { get; set; }
    }
    public class CrmAppInfo
    {
        //app名称  app_xiaoshou
        public string Type { get; set; }
        /// <summary>
        /// 项目名称(CRM标准版 , CRM流通版 , CRM医疗版 , 电费销售 , 氯化钾 等)
        /// </summary>
        public string Name { get; set; }
        //版本号
        public decimal Ver { get; set; }
        //升级时需要的版本号
        public decimal LevelupNeedVer { get; set; }
        /// <summary>
        ///升级时是否需要锁
        /// </summary>
        public bool NeedLevelUpDog { get; set; }
        /// <summary>
        ///自动安装IIS
        /// </summary>
        public bool AutoInstallIIS { get; set; }
        /// <summary>
        /// 自动安装数据库服务器
        /// </summary>
        public bool AutoInstallDbServer { get; set; }
        /// <summary>
        /// app的下载路径
        /// </summary>
        public string PackageUrl { get; set; }
        /// <summary>
        /// 驱动包的下载路径
        /// </summary>
        public string DriveUrl { get; set; }
        /// <summary>
        /// 需要的数据库版本
        /// </summary>
        public int NeedSQLVer { get; set; }
        /// <summary>
        /// 补丁版本(SP1/2/3)
        /// </summary>
        public decimal PackVer { get; set; }
        /// <summary>
        /// 返回 名称+版本号(+补丁版本)
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // A zero patch version drops the SP suffix. Name "X", Ver 5, PackVer 2 gives "X5SP2".
            // The decimals print as stored, so a Ver of 5.0m shows as "5.0".
            if (PackVer != 0)
            {
                return string.Format("{0}{1}SP{2}", Name, Ver, PackVer);
            }
            return string.Format("{0}{1}", Name, Ver);
        }
    }
    /// <summary>
    /// 封装logic层的操作
    /// </summary>
    public static class InstallInfo
    {


        /// <summary>
        /// Every list and object starts non-null so callers can add to it without checks. App
        /// starts null, which marks the install as not a fresh one. Properties not set here, such
        /// as backUpPath and DriveFile, start null.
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
        /// <summary>
        /// Shared wizard state. Being static, every value lasts for the whole process and is seen
        /// by all callers.
        /// </summary>
        public static string backUpPath { get; set; }
        public static string backUpName { get; set; }
        /// <summary>
        /// 下载地址列表
        /// </summary>
        public static System.Collections.Generic.List<string> packs { get; set; }
        /// <summary>
        /// 服务端下载的压缩包文件
        /// </summary>
        public static string PackZipFile
        {
            get;
            set;
        }

        /// <summary>
        /// 驱动包的下载路径
        /// </summary>
        public static string DriveFile
        {
            get;
            set;
        }
        /// <summary>
        /// 驱动包的下载路径
        /// </summary>
        public static string DriveCheckFile
        {
            get;
            set;
        }
        /// <summary>
        /// 如果是全新安装 , 这个属性
        /// 会是一个CrmAppInfo的指针 , 指向serverapps集合中的一个成员。 
        /// 如果不是全新安装 , 这个属性会是 NULL.
        /// 
        /// 新租服务器时 ,如果此属性不为空 ,  则 DBUtility.GETDBString 的方法将不可用 .
        /// 因为此时安装向导正在进入安装新的应用程序的阶段。  无法获取到以前的数据库连接信息。
        /// 需要向导直接通过DbConnection 属性获取 .当此属性为空, DBUtility.GETDBString 方法
        /// 才可用 .
        /// </summary>
        public static CrmAppInfo App { get; set; }
        /// <summary>
        /// 安装目标
        /// </summary>
        public static CrmSiteInfo Target { get; set; }
        /// <summary>
        /// 数据库连接信息
        /// </summary>
        public static DbConnectionInfo DbConnection
        {
            get;
            set;
        }
        public static bool isUpgrade { get; set; }
        /// <summary>
        /// 当客户端调用到软件命名服务器的LIST命令时,服务器读取自己的
        /// WEB站点 , 然后读取每个WEB站点上的CRM程序信息 , 并保存到此属性
        /// </summary>
        public static List<CrmSiteInfo> LocalSites { get; set; }
        public static bool InstalledDbServer
        {
            get;
            set;
        }
        public static bool InstalledWebServer { get; set; }
        /// <summary>
        /// 本机可用的数据库服务器
        /// </summary>
        public static List<string> DbServers { get; set; }
        /// <summary>
        /// 此属性保存从服务器上下载的 APPLST.XML文件中的内容
        /// </summary>
        public static List<CrmAppInfo> ServerApps { get; set; }
    }

}
