using System.Collections.Generic;

namespace ZalvoLio.Frame.Plugin
{
    /// <summary>
    /// 插件安装包描述
    /// </summary>
    public class PlugInstallInfo
    {
        /// <summary>
        /// 插件唯一码
        /// </summary>
        public string PlugTag { get; set; }
        /// <summary>
        /// 插件安装包压缩文件名,格式:插件名34.0.0.5424.fcrmmdl
        /// </summary>
        public string PlugFileName { get; set; }
        /// <summary>
        /// 插件脚本文件名,格式:插件名34.0.0.5424.fcrmsql
        /// </summary>
        public string PlugSqlFileName { get; set; }
        /// <summary>
        /// 可安装的带宽模块专业版，如:("标准版1.0","专业版",...
        /// </summary>
        public List<string> ProductVer { get; set; }
        /// <summary>
        /// 可安装的带宽模块产品类型
        /// </summary>
        public List<string> ProductType { get; set; }
        /// <summary>
        /// 插件名称
        /// </summary>
        public string PlugName { get; set; }
        /// <summary>
        /// 插件描述
        /// </summary>
        public string PlugDescription { get; set; }
    }
}
