using System;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 插件注册实体 用于投送插件
    /// </summary>
    public class PlugRegisterModel
    {
        /// <summary>
        /// 插件唯一说明标记
        /// </summary>
        public string PlugTag { get; set; }

        /// <summary>
        /// 插件名称
        /// </summary>
        public string PlugName { get; set; }

        /// <summary>
        /// 插件授权码（安装授权码）
        /// </summary>
        public string AuthInfo { get; set; }

        /// <summary>
        /// 新MAC地址 维护用
        /// </summary>
        public string ClientMAC_New { get; set; }

        /// <summary>
        /// 旧Mac地址 维护用
        /// </summary>
        public string ClientMAC_Old { get; set; }

        /// <summary>
        /// ApplicationId 维护用
        /// </summary>
        public string ApplicationId { get; set; }

        /// <summary>
        /// CRM注册码
        /// </summary>
        public string CrmLicenseKey { get; set; }

        /// <summary>
        /// 许可方式
        /// </summary>
        public RegisterType RegisterType { get; set; }
    }
}
