using System;

namespace ZalvoLio.Model
{
    /// <summary>
    /// A file attached to a chat message: its media id, display name and storage path.
    /// </summary>
    [Serializable]
    public class CrmImFileMsgInfo
    {
        /// <summary>
        /// 媒体ID
        /// </summary>
        public string MediaId { get; set; }

        /// <summary>
        /// 文件名
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// 文件NAS路径
        /// </summary>
        public string FileAddressUrl { get; set; }
    }
}
