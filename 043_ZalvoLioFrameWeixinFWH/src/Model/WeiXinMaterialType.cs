using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace ZalvoLio.Frame.WeixinFWH.Model
{
    /// <summary>
    /// 素材类型，按名称写入请求（JSON 与 URL）
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum WeiXinMaterialType
    {
        /// <summary>
        /// 图片
        /// </summary>
        image,
        /// <summary>
        /// 语音
        /// </summary>
        voice,
        /// <summary>
        /// 视频
        /// </summary>
        video,
        /// <summary>
        /// 缩略图
        /// </summary>
        thumb,
        /// <summary>
        /// 图文
        /// </summary>
        news
    }
}
