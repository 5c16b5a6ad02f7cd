/*
 * Gathers compile-time constants used across the program: session key names, app-relative page
 * paths, a default page size, a required database version and admin identity values. Being const,
 * each value is compiled into any code that reads it, so a change here reaches other assemblies
 * only after they are rebuilt.
 */
using System;

namespace ZalvoLio.Common.Resources
{
    /// <summary>
    /// 常量
    /// </summary>
    public static class ConstDefined
    {
        /// <summary>
        /// Session使用的Key名称
        /// </summary>
        public const String UserSessionName = "CRM_USERINFO";
        public const String WeiXinUserSessionName = "CRM_WEIXINUSERINFO";
        public const String WeiXinUserSecretKey = "WeiXinUserSecret";
        public const String FWHAccessToken = "FWHAAfterServiceAccessToken";

        /// <summary>
        /// 登录sessionService中登录成功返回的结果页
        /// </summary>
        public const String LoginPageUrl = "~/login";
        
        public const String LogoutPageUrl = "~/logout";

        public const String MainPageUrl = "~/main";

        public const String MobileIndexUrl = "~/m/Index/";


        public const Int32 DEFAULT_PAGESIZE = 30;

        /// <summary>
        /// 数据库版本要求
        /// </summary>
        public const String NeedDBVersion = "10.0";

        public const String AdminTypeID = "0000000000";

        public const String AdminName = "管理员";

        public const String EmployeeDefaultHeadPicture = "/Resources/imgs/nophoto_weixin_single.png";

    }
}
