/*
 * Serializable settings object carrying every option GZipManager.Enable writes into IIS
 * compression settings. It holds the web service extension name, the cache folder, switches for
 * static, dynamic and disk-limited compression, the disk cap in megabytes, both extension lists
 * and both compression levels. The constructor fills working defaults, so a caller changes only
 * the fields it needs.
 */
using System;

namespace ZalvoLio.IISComponent
{
    /// <summary>
    /// GZip配置参数类
    /// </summary>
    [Serializable]
    public class GZipConfigInfo {
        /// <summary>
        /// 压缩服务名称
        /// </summary>
        public string WebServiceExtName { get; set; }

        #region 压缩参数设置
        /// <summary>
        /// 压缩临时存储目录
        /// </summary>
        public string CachePath { get; set; }
        #endregion

        #region GZip设置
        /// <summary>
        /// 允许用户从IIS删除该Web服务扩展
        /// </summary>
        public bool IsAllowDeleteByUI { get; set; }
        /// <summary>
        /// 是否启用
        /// </summary>
        public bool IsEnable { get; set; }

        /// <summary>
        /// 是否启用动态压缩
        /// </summary>
        public bool DynamicCompressionEnable { get; set; }

        /// <summary>
        /// 是否启动静态压缩
        /// </summary>
        public bool StaticCompressionEnable { get; set; }

        /// <summary>
        /// 是否启用磁盘限制空间
        /// </summary>
        public bool DiskSpaceLimitingEnable { get; set; }

        /// <summary>
        /// 磁盘限制空间(MB)
        /// </summary>
        public int MaxDiskSpaceUsage { get; set; }

        /// <summary>
        /// 静态压缩后缀集合
        /// </summary>
        public object[] StaticFileExtensions { get; set; }

        /// <summary>
        /// 动态压缩后缀集合
        /// </summary>
        public object[] DynamicFileExtensions { get; set; }

        /// <summary>
        /// 动态压缩级别
        /// </summary>
        public int DynamicCompressionLevel { get; set; }

        /// <summary>
        /// 静态压缩级别
        /// </summary>
        public int StaticCompressionLevel { get; set; }
        #endregion

        /// <summary>
        /// 构造函数
        /// </summary>
        public GZipConfigInfo()
        {
            // This name is used only when the gzip DLL is not yet registered as a web service
            // extension; an existing registration keeps its own name.
            WebServiceExtName = "GZIP Service Ext";
            IsEnable = true;
            IsAllowDeleteByUI = false;
            DynamicCompressionEnable = false;
            // By default only static files are compressed; dynamic output stays uncompressed until
            // DynamicCompressionEnable is set.
            StaticCompressionEnable = true;
            // CachePath is not set here and stays null, so Enable skips creating a folder and
            // leaves the current compression directory unchanged.
            DiskSpaceLimitingEnable = true;
            // Megabytes, not bytes: Enable multiplies by 1024 * 1024, so 500 becomes 524,288,000
            // bytes.
            MaxDiskSpaceUsage = 500;
            // Extensions are given without a leading dot and as object[], the form that is
            // assigned directly to the metabase list property.
            StaticFileExtensions = new object[] { "html", "htm", "shtml", "shtm", "js", "css", "xml", "txt" };
            DynamicFileExtensions = new object[] { "asp", "aspx", "ashx" };
            // Both levels default to 9 and are written unchanged into the gzip and deflate scheme
            // entries.
            DynamicCompressionLevel = 9;
            StaticCompressionLevel = 9;
        }
    }
}
