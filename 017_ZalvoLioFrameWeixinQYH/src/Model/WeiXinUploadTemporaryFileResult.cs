/*
 * Result of a temporary file upload: the shared error result plus media type, media_id and
 * creation time.
 */
using System;

namespace ZalvoLio.Frame.WeixinQYH.Model
{
    [Serializable]
    public class WeiXinUploadTemporaryFileResult : WeiXinErrResult
    {
        public WeiXinMaterialType type { get; set; }
        public string media_id { get; set; }
        public long created_at { get; set; }
    }
}
