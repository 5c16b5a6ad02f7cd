using System;
using ZalvoLio.Frame.Plugin;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 插件对象
    /// </summary>
    [Serializable]
    public class PlugInfo
    {
        /// <summary>
        /// 插件标签 插件统一编码
        /// </summary>
        public string PlugTag { get; set; }

        /// <summary>
        /// 插件名称
        /// </summary>
        public string PlugName { get; set; }

        /// <summary>
        /// 插件状态
        /// </summary>
        public PluginInvalidateType PlugState { get; set; }

        /// <summary>
        /// 插件升级的授权码（新的授权码）
        /// </summary>
        public string ClientMAC_New { get; set; }

        /// <summary>
        /// 已注册插件的授权码
        /// </summary>
        public string ClientMAC_Old { get; set; }

        /// <summary>
        /// 授权码
        /// </summary>
        public string AuthInfo { get; set; }

        /// <summary>
        /// CRM注册码
        /// </summary>
        public string CrmLicenseKey { get; set; }

        /// <summary>
        /// ApplicationId
        /// </summary>
        public string ApplicationId { get; set; }

        /// <summary>
        /// 插件描述
        /// </summary>
        public string PlugDescription { get; set; }
    }
}
