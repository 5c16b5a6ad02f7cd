/*
 * These types are the preview mass-message bodies, each sent to a single user given in touser. The
 * base class fixes msgtype through a protected setter, and each subclass sets it in its
 * constructor. The payload types are reused from the send-all messages:
 * WeiXinSendAllMessageMediaItem for media and WeiXinSendAllTextMessageItem for text.
 */
namespace ZalvoLio.Frame.WeixinFWH 
{
    /// <summary>
    /// 预览群发消息
    /// </summary>
    public abstract class WeiXinPreviewMessageBase
    {
        /// <summary>
        /// Only subclasses can set this, so a preview message always carries the type chosen by its
        /// constructor.
        /// </summary>
        public string msgtype { get; protected set; }
        
        /// <summary>
        /// Unlike the OpenID-list messages, this takes a single recipient string and not a list.
        /// </summary>
        public string touser { get; set; }
    }

    /// <summary>
    /// 预览群发图片消息
    /// </summary>
    public class WeiXinPreviewImageMessage : WeiXinPreviewMessageBase
    {
        /// <summary>
        /// The payload goes in image, and its media_id must come from an earlier upload.
        /// </summary>
        public WeiXinPreviewImageMessage()
        {
            this.msgtype = "image";
        }

        /// <summary>
        /// 图片媒体
        /// </summary>
        public WeiXinSendAllMessageMediaItem image { get; set; }
    }
    /// <summary>
    /// 预览群发文本消息
    /// </summary>
    public class WeiXinPreviewTextMessage : WeiXinPreviewMessageBase
    {
        public WeiXinPreviewTextMessage()
        {
            this.msgtype = "text";
        }

        /// <summary>
        /// 文本消息
        /// </summary>
        public WeiXinSendAllTextMessageItem text { get; set; }
    }
    /// <summary>
    /// 预览群发视频消息
    /// </summary>
    public class WeiXinPreviewVideoMessage : WeiXinPreviewMessageBase
    {
        /// <summary>
        /// Video uses the type string "mpvideo" rather than "video", and the payload property has
        /// the same name.
        /// </summary>
        public WeiXinPreviewVideoMessage()
        {
            this.msgtype = "mpvideo";
        }

        /// <summary>
        /// 视频媒体
        /// </summary>
        public WeiXinSendAllMessageMediaItem mpvideo { get; set; }
    }

    /// <summary>
    /// 预览群发语音消息
    /// </summary>
    public class WeiXinPreviewVoiceMessage : WeiXinPreviewMessageBase
    {
        /// <summary>
        /// This fixes the type to "voice"; the uploaded media ID goes in voice.
        /// </summary>
        public WeiXinPreviewVoiceMessage()
        {
            this.msgtype = "voice";
        }

        /// <summary>
        /// 语音媒体
        /// </summary>
        public WeiXinSendAllMessageMediaItem voice { get; set; }
    }
}
