using System.Collections.Generic;

namespace ZalvoLio.Model.WeiXin
{
    /// <summary>
    /// Debug settings: the on/off switch, company account settings and the apps this system uses.
    /// </summary>
    public class DebugWeiXin
    {
        /// <summary>
        /// 是否关闭微信功能
        /// </summary>　　
        public bool DisabledWeiXin { get; set; }

        /// <summary>
        /// 微信配置信息。
        /// </summary>　　　
        public CRMWeiXinCompanyInfo Company { get; set; }

        /// <summary>
        /// 本系统对应的微信应用
        /// </summary>
        public List<CRMWeiXinAppInfo> Apps { get; set; }
    }
}
