/*
 * Builds WeChat customer-service messages as JSON and posts them to the send endpoint. Each
 * concrete message class derives from the abstract base, sets msgtype in its constructor and adds
 * one payload property (text, image, voice, video, music or news) whose small wrapper class holds
 * that payload's fields. The base serializes the whole object with Newtonsoft.Json and leaves null
 * properties out. PostData writes that JSON as UTF-8 into a memory stream and hands it to
 * HttpUtil.HttpPost, using a URL that carries the current access token. Callers fill touser and
 * the payload before calling PostData.
 */
namespace ZalvoLio.Frame.Weixin
{
    using ZalvoLio.Frame.Http;
    using System.Collections.Generic;
    using System.Text;
    using System.IO;
    using Newtonsoft.Json;

    #region 客服接口

    /// <summary>
    /// 消息体模板
    /// </summary>
    public abstract class WeiXinBaseServiceMessage
    {
        /// <summary>
        /// PostData fills the {0} placeholder with the access token through string.Format.
        /// </summary>
        public const string PostUrl = "https://api.weixin.qq.com/cgi-bin/message/custom/send?access_token={0}";

        /// <summary>
        /// Created once in the constructor and reused by every toString call on this instance.
        /// </summary>
        JsonSerializerSettings setting;

        /// <summary>
        /// 要推送的用户的openid
        /// </summary>
        public string touser { get; set; }

        /// <summary>
        /// 响应类型
        /// </summary>
        public ResponseMsgType msgtype { get; protected set; }

        public WeiXinBaseServiceMessage()
        {
            setting = new JsonSerializerSettings();
            // Properties left unset, such as a payload that was never assigned, are omitted from
            // the JSON instead of being written as null.
            setting.NullValueHandling = NullValueHandling.Ignore;
            setting.Formatting = Formatting.Indented;
        }

        /// <summary>
        /// 转换成json字符串
        /// </summary>
        /// <returns>PostData</returns>
        public string toString()
        {
            // Serializes the runtime type, so the derived payload property is included next to
            // touser and msgtype. msgtype is written as its name because ResponseMsgType carries
            // StringEnumConverter. For example, a text message with touser "abc" and content "hi"
            // yields an object with touser "abc", msgtype "text" and text.content "hi".
            return JsonConvert.SerializeObject(this, setting);
        }

        /// <summary>
        /// Sends this message and returns the reply string from HttpUtil.HttpPost unchanged. The
        /// reply is not inspected for an error result here.
        /// </summary>
        public string PostData()
        {
            using (MemoryStream ms = new MemoryStream())
            {
                byte[] bytes = System.Text.Encoding.UTF8.GetBytes(this.toString());
                ms.Write(bytes, 0, bytes.Length);
                // Write leaves the position at the end of the stream, so it is rewound to let the
                // post read the body from the first byte.
                ms.Seek(0, SeekOrigin.Begin);
                // The token is read from the shared WeiXinAccessToken instance on every call, not
                // cached in the message.
                var tempUrl = string.Format(PostUrl, WeiXinAccessToken.Instance.Access_Token);
                return HttpUtil.HttpPost(tempUrl, ms, null);
            }
        }

    }

    #region 文本消息

    /// <summary>
    /// 消息内容
    /// </summary>
    public class ServiceMsgContent
    {
        /// <summary>
        /// 文本消息内容
        /// </summary>
        public string content { get; set; }
    }

    /// <summary>
    /// 文本
    /// </summary>
    public class WeiXinTextServiceMessage : WeiXinBaseServiceMessage
    {
        /// <summary>
        /// 文本消息体
        /// </summary>
        public ServiceMsgContent text { get; set; }

        /// <summary>
        /// Each derived constructor sets msgtype to the value whose name matches its payload
        /// property, here text, so the two agree in the JSON.
        /// </summary>
        public WeiXinTextServiceMessage()
        {
            msgtype = ResponseMsgType.text;
        }
    }
    #endregion 文本消息

    #region 图片消息

    public class ServiceMsgImage
    {
        /// <summary>
        /// 图片媒体文件id，可以调用上传媒体文件接口获取
        /// </summary>
        public string media_id { get; set; }
    }

    public class WeiXinImageServiceMessage : WeiXinBaseServiceMessage
    {

        public ServiceMsgImage image { get; set; }

        public WeiXinImageServiceMessage()
        {
            msgtype = ResponseMsgType.image;
        }
    }
    #endregion 图片消息

    #region 语音消息

    public class ServiceMsgVoice
    {
        /// <summary>
        /// 语音文件 id，可以调用上传媒体文件接口获取
        /// </summary>
        public string media_id { get; set; }
    }

    public class WeiXinVoiceServiceMessage : WeiXinBaseServiceMessage
    {
        public ServiceMsgVoice voice { get; set; }

        public WeiXinVoiceServiceMessage()
        {
            msgtype = ResponseMsgType.voice;
        }
    }
    #endregion 语音消息

    #region 视频消息

    public class ServiceMsgVideo
    {
        /// <summary>
        /// 媒体文件 id，可以调用上传媒体文件接口获取
        /// </summary>
        public string media_id { get; set; }

        /// <summary>
        /// 视频消息的标题
        /// </summary>
        public string title { get; set; }

        /// <summary>
        /// 视频消息的描述
        /// </summary>
        public string description { get; set; }
    }

    public class WeiXinVideoServiceMessage : WeiXinBaseServiceMessage
    {
        public ServiceMsgVideo video { get; set; }

        public WeiXinVideoServiceMessage()
        {
            msgtype = ResponseMsgType.video;
        }
    }
    #endregion  视频消息

    #region 音乐消息

    public class ServiceMsgMusic
    {
        /// <summary>
        /// 音乐标题
        /// </summary>
        public string title { get; set; }

        /// <summary>
        /// 音乐描述
        /// </summary>
        public string description { get; set; }

        /// <summary>
        /// 音乐链接
        /// </summary>
        public string musicurl { get; set; }

        /// <summary>
        /// 高品质音乐链接，wifi环境优先使用该链接播放音乐
        /// </summary>
        public string hqmusicurl { get; set; }

        /// <summary>
        /// 缩略图的媒体文件 id，可以通过素材管理接口获取
        /// </summary>
        public string thumb_media_id { get; set; }
    }

    public class WeiXinMusicServiceMessage : WeiXinBaseServiceMessage
    {
        /// <summary>
        /// 音乐消息体
        /// </summary>
        public ServiceMsgMusic music { get; set; }

        public WeiXinMusicServiceMessage()
        {
            msgtype = ResponseMsgType.music;
        }
    }
    #endregion 音乐消息

    #region 图文
    /// <summary>
    /// 图文消息体
    /// </summary>
    public class ServiceMsgArticles
    {
        /// <summary>
        /// The list of WeiXinNewsItem entries is serialized under news.articles. Left null, it is
        /// dropped by the base class's null handling.
        /// </summary>
        public List<WeiXinNewsItem> articles { get; set; }
    }

    /// <summary>
    /// 图文消息
    /// </summary>
    public class WeiXinNewsServiceMessage : WeiXinBaseServiceMessage
    {

        /// <summary>
        /// 图文消息包
        /// </summary>
        public ServiceMsgArticles news { get; set; }

        public WeiXinNewsServiceMessage()
        {
            msgtype = ResponseMsgType.news;

        }
    }
    #endregion 图文


    #endregion 客服接口
}
