/*
 * Holds shared constants for IIS configuration: a metabase root path format with one placeholder,
 * integer result codes grouped by hundreds per area (site creation 1xx, site update 2xx, virtual
 * directories 3xx, ISAPI filters 4xx, wildcard maps 5xx, SSL 6xx, application pools 7xx, then
 * environment and unknown errors), three script-map lists for framework versions 1.1, 2.0 and 4.0,
 * and a table of user-facing messages. Each script-map entry is a single comma-separated string:
 * extension, handler DLL path, a numeric field, then the allowed verbs. The static constructor
 * fills the message table with one entry per result code, keyed by the code's decimal string, plus
 * "0" for success. Callers translate a code with ErrorMessage[code.ToString()].
 */
using System;
using System.Collections;

namespace ZalvoLio.IISComponent
{
    /// <summary>
    /// ConstDef 的摘要说明
    /// </summary>
    public static class ConstDef
    {
        /// <summary>
        /// Web站点根路径
        /// </summary>
        public const string WebRootPrefix = "IIS://{0}/w3svc";

        #region 错误信息编码
        //站点名称为空
        public const int Site_Name_Create_IsEmpty = 100;
        //站点名称已被使用
        public const int Site_Name_Create_IsUsed = 101;
        //站点绑定信息已被使用
        public const int Site_BindInfo_Create_IsUsed = 102;
        //站点根目录为空
        public const int Site_RootPath_Create_IsEmpty = 103;

        //更新站点名称已被使用
        public const int Site_Name_Update_IsUsed = 202;
        //更新站点绑定信息已被使用
        public const int Site_BindInfo_Update_IsUsed = 203;
        //更新站点根目录为空
        public const int Site_RootPath_Update_IsEmpty = 204;

        //虚拟目录名称为空
        public const int VDIRName_Create_IsEmpty = 301; 
        //虚拟目录名称已被使用
        public const int VDIRName_Create_IsUsed = 302; 
        //虚拟目录根路径为空
        public const int VDIRRootPath_Create_IsEmpty = 303; 
        
        //ISAPI过滤器文件路径为空
        public const int ISAPIFilterPath_IsEmpty = 401;
        //ISAPI过滤器文件路径不存在
        public const int ISAPIFilterPath_NotFound = 402;

        //通配符映射文件路径为空
        public const int WildcardMapFilterPath_IsEmpty = 501;
        //通配符映射文件路径不存在
        public const int WildcardMapFilterPath_NotFound = 502;

        //服务器证书路径为空
        public const int SSLinfo_CertPath_IsEmpty = 601;
        //服务器证书路径不存在
        public const int SSLinfo_CertPath_NotFound = 602;
        //SSL绑定信息已被使用
        public const int SSLinfo_BindInfo_IsUsed = 603;
        //服务器证书导入失败
        public const int SSLinfo_Cert_ImportFailed = 604;

        //应用程序池名称为空
        public const int AppPool_Name_IsEmpty = 701;
        //应用程序池名称已被使用
        public const int AppPool_Name_IsUsed = 702;

        //IIS没有安装
        public const int IIS_NotInstall = 800;
        //IIS版本不支持
        public const int IISVersion_NotSupport = 900; 
        //框架版本不支持
        public const int DotNet4_NotInstall = 1000;
        //未知错误
        public const int UnknowError = 2000;
    
        #endregion

        #region 扩展名与动态脚本映射项参数设置
        //.NET 1.1框架脚本映射
        public static object[] NET_11_SCRIPTMAPS = new object[] {
            ".shtm,C:\\WINDOWS\\system32\\inetsrv\\ssinc.dll,5,GET",
            ".shtml,C:\\WINDOWS\\system32\\inetsrv\\ssinc.dll,5,GET",
            ".asax,c:\\windows\\microsoft.net\\framework\\v1.1.4322\\aspnet_isapi.dll,5,GET,POST",
            ".ascx,c:\\windows\\microsoft.net\\framework\\v1.1.4322\\aspnet_isapi.dll,5,GET,POST",
            ".ashx,c:\\windows\\microsoft.net\\framework\\v1.1.4322\\aspnet_isapi.dll,1,GET,POST",
            ".asmx,c:\\windows\\microsoft.net\\framework\\v1.1.4322\\aspnet_isapi.dll,1,GET,POST",
            ".aspx,c:\\windows\\microsoft.net\\framework\\v1.1.4322\\aspnet_isapi.dll,1,GET,POST",
            ".axd,c:\\windows\\microsoft.net\\framework\\v1.1.4322\\aspnet_isapi.dll,1,GET,POST",
            ".config,c:\\windows\\microsoft.net\\framework\\v1.1.4322\\aspnet_isapi.dll,5,GET,POST",
            ".cs,c:\\windows\\microsoft.net\\framework\\v1.1.4322\\aspnet_isapi.dll,5,GET,POST",
            ".licx,c:\\windows\\microsoft.net\\framework\\v1.1.4322\\aspnet_isapi.dll,5,GET,POST",
            ".rem,c:\\windows\\microsoft.net\\framework\\v1.1.4322\\aspnet_isapi.dll,1,GET,POST",
            ".resources,c:\\windows\\microsoft.net\\framework\\v1.1.4322\\aspnet_isapi.dll,5,GET,POST",
            ".resx,c:\\windows\\microsoft.net\\framework\\v1.1.4322\\aspnet_isapi.dll,5,GET,POST",
            ".soap,c:\\windows\\microsoft.net\\framework\\v1.1.4322\\aspnet_isapi.dll,1,GET,POST",
            ".webinfo,c:\\windows\\microsoft.net\\framework\\v1.1.4322\\aspnet_isapi.dll,5,GET,POST"
        };

        //.NET 2.0框架脚本映射
        public static object[] NET_20_SCRIPTMAPS = new object[] {
            ".shtm,C:\\WINDOWS\\system32\\inetsrv\\ssinc.dll,5,GET",
            ".shtml,C:\\WINDOWS\\system32\\inetsrv\\ssinc.dll,5,GET",
            ".aspx,c:\\windows\\microsoft.net\\framework\\v2.0.50727\\aspnet_isapi.dll,1,GET,POST",
            ".asax,c:\\windows\\microsoft.net\\framework\\v2.0.50727\\aspnet_isapi.dll,5,GET,POST",
            ".ascx,c:\\windows\\microsoft.net\\framework\\v2.0.50727\\aspnet_isapi.dll,5,GET,POST",
            ".ashx,c:\\windows\\microsoft.net\\framework\\v2.0.50727\\aspnet_isapi.dll,1,GET,POST",
            ".asmx,c:\\windows\\microsoft.net\\framework\\v2.0.50727\\aspnet_isapi.dll,1,GET,POST",
            ".config,c:\\windows\\microsoft.net\\framework\\v2.0.50727\\aspnet_isapi.dll,5,GET,POST",
            ".webinfo,c:\\windows\\microsoft.net\\framework\\v2.0.50727\\aspnet_isapi.dll,5,GET,POST",
            ".axd,c:\\windows\\microsoft.net\\framework\\v2.0.50727\\aspnet_isapi.dll,1,GET,POST",
            ".jsl,c:\\windows\\microsoft.net\\framework\\v2.0.50727\\aspnet_isapi.dll,5,GET,POST",
            ".ldf,c:\\windows\\microsoft.net\\framework\\v2.0.50727\\aspnet_isapi.dll,5,GET,POST",
            ".mdb,c:\\windows\\microsoft.net\\framework\\v2.0.50727\\aspnet_isapi.dll,5,GET,POST",
            ".mdf,c:\\windows\\microsoft.net\\framework\\v2.0.50727\\aspnet_isapi.dll,5,GET,POST",
            ".resx,c:\\windows\\microsoft.net\\framework\\v2.0.50727\\aspnet_isapi.dll,5,GET,POST",
            ".skin,c:\\windows\\microsoft.net\\framework\\v2.0.50727\\aspnet_isapi.dll,5,GET,POST",
            ".sitemap,c:\\windows\\microsoft.net\\framework\\v2.0.50727\\aspnet_isapi.dll,5,GET,POST",
            ".master,c:\\windows\\microsoft.net\\framework\\v2.0.50727\\aspnet_isapi.dll,5,GET,POST"
        };

        //.NET 4.0框架脚本映射
        public static object[] NET_40_SCRIPTMAPS = new object[] {
            ".shtm,C:\\WINDOWS\\system32\\inetsrv\\ssinc.dll,5,GET",
            ".shtml,C:\\WINDOWS\\system32\\inetsrv\\ssinc.dll,5,GET",
            ".aspx,c:\\windows\\microsoft.net\\framework\\v4.0.30319\\aspnet_isapi.dll,1,GET,POST",
            ".asax,c:\\windows\\microsoft.net\\framework\\v4.0.30319\\aspnet_isapi.dll,5,GET,POST",
            ".ascx,c:\\windows\\microsoft.net\\framework\\v4.0.30319\\aspnet_isapi.dll,5,GET,POST",
            ".ashx,c:\\windows\\microsoft.net\\framework\\v4.0.30319\\aspnet_isapi.dll,1,GET,POST",
            ".asmx,c:\\windows\\microsoft.net\\framework\\v4.0.30319\\aspnet_isapi.dll,1,GET,POST",
            ".config,c:\\windows\\microsoft.net\\framework\\v4.0.30319\\aspnet_isapi.dll,5,GET,POST",
            ".webinfo,c:\\windows\\microsoft.net\\framework\\v4.0.30319\\aspnet_isapi.dll,5,GET,POST",
            ".axd,c:\\windows\\microsoft.net\\framework\\v4.0.30319\\aspnet_isapi.dll,1,GET,POST",
            ".jsl,c:\\windows\\microsoft.net\\framework\\v4.0.30319\\aspnet_isapi.dll,5,GET,POST",
            ".ldf,c:\\windows\\microsoft.net\\framework\\v4.0.30319\\aspnet_isapi.dll,5,GET,POST",
            ".mdb,c:\\windows\\microsoft.net\\framework\\v4.0.30319\\aspnet_isapi.dll,5,GET,POST",
            ".mdf,c:\\windows\\microsoft.net\\framework\\v4.0.30319\\aspnet_isapi.dll,5,GET,POST",
            ".resx,c:\\windows\\microsoft.net\\framework\\v4.0.30319\\aspnet_isapi.dll,5,GET,POST",
            ".skin,c:\\windows\\microsoft.net\\framework\\v4.0.30319\\aspnet_isapi.dll,5,GET,POST",
            ".sitemap,c:\\windows\\microsoft.net\\framework\\v4.0.30319\\aspnet_isapi.dll,5,GET,POST",
            ".master,c:\\windows\\microsoft.net\\framework\\v4.0.30319\\aspnet_isapi.dll,5,GET,POST"
        };
        #endregion

        #region 错误信息
        /// <summary>
        /// Backing store for ErrorMessage; the static constructor fills it before ErrorMessage can
        /// be read, so the getter normally finds the table already populated.
        /// </summary>
        private static Hashtable _ErrorMessage = null;
        /// <summary>
        /// Lookups must use string keys. ErrorMessage["101"] yields the name-in-use message, but
        /// ErrorMessage[101] finds nothing because a boxed int never equals a string key. A
        /// Hashtable returns null for a missing key rather than throwing.
        /// </summary>
        public static Hashtable ErrorMessage
        {
            get
            {
                // Creates an empty table only if the field was cleared after static construction;
                // in that case every lookup returns null.
                if (_ErrorMessage == null)
                {
                    _ErrorMessage = new Hashtable();
                }
                // Returns the shared instance, so any caller that adds or removes entries changes
                // the messages for the whole process.
                return ConstDef._ErrorMessage;
            }
        }

        /// <summary>
        /// Runs once per AppDomain before the first access to ErrorMessage or to any static array.
        /// Reading a const does not trigger it, because consts are compiled into the caller.
        /// </summary>
        static ConstDef()
        {
            // Resets the field so the table is always rebuilt from scratch here; the null check
            // below therefore always creates a new Hashtable.
            _ErrorMessage = null;
            if (_ErrorMessage == null)
            {
                _ErrorMessage = new Hashtable();
            }
            // Keys are built with Convert.ToString, so code 100 becomes "100". Hashtable.Add
            // throws on a duplicate key. If two constants shared a value, the type initializer
            // would fail and every later use of ConstDef would throw TypeInitializationException.
            _ErrorMessage.Add(Convert.ToString(Site_Name_Create_IsEmpty), "网站名称为空，无法创建网站。");
            _ErrorMessage.Add(Convert.ToString(Site_Name_Create_IsUsed), "网站名称已被占用，无法创建网站。");
            _ErrorMessage.Add(Convert.ToString(Site_BindInfo_Create_IsUsed), "网站绑定信息已被占用，无法创建网站。");
            _ErrorMessage.Add(Convert.ToString(Site_RootPath_Create_IsEmpty), "网站根路径为空，无法创建网站。");

            // Update codes start at 202, so there is no 200 or 201 entry; looking either of those
            // up returns null.
            _ErrorMessage.Add(Convert.ToString(Site_Name_Update_IsUsed), "网站名称已被占用，无法更新网站。");
            _ErrorMessage.Add(Convert.ToString(Site_BindInfo_Update_IsUsed), "网站绑定信息已被占用，无法更新网站。");
            _ErrorMessage.Add(Convert.ToString(Site_RootPath_Update_IsEmpty), "网站根路径为空，无法更新网站。");
            
            // Each constant is paired with its text by its own Add call; a new constant needs a
            // matching Add here, or its lookup yields null.
            _ErrorMessage.Add(Convert.ToString(VDIRName_Create_IsEmpty), "虚拟目录名称为空，无法完成创建。");
            _ErrorMessage.Add(Convert.ToString(VDIRName_Create_IsUsed), "虚拟目录名称已被占用，无法完成创建。");
            _ErrorMessage.Add(Convert.ToString(VDIRRootPath_Create_IsEmpty), "虚拟目录根路径为空，无法完成创建。");

            _ErrorMessage.Add(Convert.ToString(ISAPIFilterPath_IsEmpty), "ISAPI过滤器文件路径为空，无法安装ISAPI过滤器。");
            _ErrorMessage.Add(Convert.ToString(ISAPIFilterPath_NotFound), "ISAPI过滤器文件不存在，无法安装ISAPI过滤器。");

            _ErrorMessage.Add(Convert.ToString(WildcardMapFilterPath_IsEmpty), "通配符映射文件路径为空，无法安装通配符过滤器。");
            _ErrorMessage.Add(Convert.ToString(WildcardMapFilterPath_NotFound), "通配符映射文件路径不存在，无法安装通配符过滤器。");

            _ErrorMessage.Add(Convert.ToString(SSLinfo_CertPath_IsEmpty), "服务器证书文件路径为空，无法开启网站SSL功能。");
            _ErrorMessage.Add(Convert.ToString(SSLinfo_CertPath_NotFound), "服务器证书文件不存在，无法开启网站SSL功能。");
            _ErrorMessage.Add(Convert.ToString(SSLinfo_BindInfo_IsUsed), "SSL绑定信息已被占用，无法开启网站SSL功能。");
            _ErrorMessage.Add(Convert.ToString(SSLinfo_Cert_ImportFailed), "服务器整数导入失败，无法开启网站SSL功能。(详细错误信息参考错误日志)");

            _ErrorMessage.Add(Convert.ToString(AppPool_Name_IsEmpty), "应用程序池名称为空，无法继续创建。");
            _ErrorMessage.Add(Convert.ToString(AppPool_Name_IsUsed), "应用程序池名称已被占用，无法继续创建。");

            // The environment codes are added in a different order from their declarations. Order
            // does not matter, because Hashtable lookups go by key.
            _ErrorMessage.Add(Convert.ToString(DotNet4_NotInstall), "Net4.0框架还未安装");
            _ErrorMessage.Add(Convert.ToString(IISVersion_NotSupport), "不支持当前所安装的IIS版本");
            _ErrorMessage.Add(Convert.ToString(IIS_NotInstall), "IIS未安装");
            _ErrorMessage.Add(Convert.ToString(UnknowError), "未知错误");
            // Success has no named constant, only the literal key "0". No constant above may take
            // the value 0, or this Add would throw.
            _ErrorMessage.Add("0", "配置成功");
        }
        #endregion
    }
}
