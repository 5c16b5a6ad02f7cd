/*
 * Result of a permanent media upload: the shared error result plus the issued media_id.
 */
using System;

namespace ZalvoLio.Frame.WeixinQYH.Model
{
    /// <summary>
    /// 上传永久媒体文件
    /// </summary>
    [Serializable]
    public class WeiXinUploadMaterialErrResult : WeiXinErrResult
    {
        public string media_id { get; set; }
    }
}
