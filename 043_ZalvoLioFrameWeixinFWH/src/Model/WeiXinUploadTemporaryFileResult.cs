using System;

namespace ZalvoLio.Frame.WeixinFWH.Model 
{
    /// <summary>
    /// 上传临时媒体返回结果类
    /// </summary>
    [Serializable]
    public class WeiXinUploadTemporaryFileResult 
    {
        /// <summary>
        /// 媒体文件类型，分别有图片（image）、语音（voice）、视频（video）和缩略图（thumb）
        /// </summary>
        public WeiXinMaterialType type { get; set; }
        /// <summary>
        /// 媒体文件ID
        /// </summary>
        public string media_id { get; set; }
        /// <summary>
        /// 媒体文件上传时间戳
        /// </summary>
        public long created_at { get; set; }
    }
}
