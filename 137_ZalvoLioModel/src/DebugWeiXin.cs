using System.Collections.Generic;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 调用微信应用时的微信的级参数
    /// </summary>
    public class DebugWeiXin
    {
        /// <summary>
        /// 微信是否可用
        /// </summary>
        public bool DisabledWeiXin { get; set; }

        /// <summary>
        /// 公司的微信信息
        /// </summary>
        public CRMWeiXinCompanyInfo Company { get; set; }
        /// <summary>
        /// 公司的微信应用信息
        /// </summary>
        public List<CRMWeiXinAppInfo> Apps { get; set; }
    }
}
