using System.Xml.Serialization;

namespace ZalvoLio.Frame.WeixinFWH
{
    /// <summary>
    /// 消息回调-用户消息体
    /// </summary>
    public abstract class WeiXinReceivedMessage : WeiXinMessageBase
    {
        /// <summary>
        /// 消息id，64位整型
        /// </summary>
        public long MsgId { get; set; }
    }

    /// <summary>
    /// 消息回调-用户发图片消息
    /// </summary>
    [XmlRoot("xml")]
    public class WeiXinReceivedImageMessage : WeiXinReceivedMessage
    {
        /// <summary>
        /// 图片链接
        /// </summary>
        public string PicUrl { get; set; }
        /// <summary>
        /// 图片消息媒体id，可以调用获取临时素材接口拉取数据
        /// </summary>
        public string MediaId { get; set; }
    }

    /// <summary>
    /// 消息回调-用户发链接消息
    /// </summary>
    [XmlRoot("xml")]
    public class WeiXinReceivedLinkMessage : WeiXinReceivedMessage
    {
        /// <summary>
        /// 消息标题
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// 消息描述
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// 消息链接
        /// </summary>
        public string Url { get; set; }
    }

    /// <summary>
    /// 消息回调-用户发小视频
    /// </summary>
    [XmlRoot("xml")]
    public class WeiXinReceivedShortVideoMessage : WeiXinReceivedMessage
    {
        /// <summary>
        /// 视频消息缩略图的媒体ID
        /// </summary>
        public string ThumbMediaId { get; set; }
        /// <summary>
        /// 视频消息媒体id，可以调用获取临时素材接口拉取数据
        /// </summary>
        public string MediaId { get; set; }
    }

    /// <summary>
    /// 消息回调-用户发文本消息
    /// </summary>
    [XmlRoot("xml")]
    public class WeiXinReceivedTextMessage : WeiXinReceivedMessage
    {
        /// <summary>
        /// 文本消息
        /// </summary>
        public string Content { get; set; }
    }

    /// <summary>
    /// 消息回调-用户发视频
    /// </summary>
    [XmlRoot("xml")]
    public class WeiXinReceivedVideoMessage : WeiXinReceivedMessage
    {
        /// <summary>
        /// 视频消息缩略图的媒体ID
        /// </summary>
        public string ThumbMediaId { get; set; }
        /// <summary>
        /// 视频消息媒体id，可以调用获取临时素材接口拉取数据
        /// </summary>
        public string MediaId { get; set; }
    }

    /// <summary>
    /// 消息回调-用户发语音
    /// </summary>
    [XmlRoot("xml")]
    public class WeiXinReceivedVoiceMessage : WeiXinReceivedMessage
    {
        /// <summary>
        /// 语音格式，如amr，speex等
        /// </summary>
        public string Format { get; set; }

        /// <summary>
        /// 语音消息媒体id，可以调用获取临时素材接口拉取数据
        /// </summary>
        public string MediaId { get; set; }

        /// <summary>
        /// 语音识别结果，UTF8编码
        /// </summary>
        public string Recognition { get; set; }
    }
}
