using System;

namespace ZalvoLio.Frame.WeixinFWH.Model 
{
    /// <summary>
    /// 上传图文消息内的图片素材、 上传临时素材处理结果
    /// </summary>
    [Serializable]
    public class WeiXinUploadMaterialErrResult : WeiXinErrResult
    {
        /// <summary>
        /// 媒体文件ID
        /// </summary>
        public string media_id { get; set; }

        /// <summary>
        /// 图片URL
        /// </summary>
        public string url { get; set; }
    }
}
