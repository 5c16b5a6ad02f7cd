/*
 * Outgoing message kinds; StringEnumConverter writes each as its lowercase member name, such as
 * "mpnews", not its number.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace ZalvoLio.Frame.WeixinQYH
{
    /// <summary>
    /// 发送消息类型
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum WeiXinSendMsgType
    {
        text,
        image,
        voice,
        video,
        file,
        news,
        mpnews
    }
}
