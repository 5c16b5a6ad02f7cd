/*
 * These types are mass messages sent to an explicit list of OpenIDs rather than to a filter group.
 * Each subclass fixes msgtype in its constructor and adds one payload property named after that
 * type. The payload types are shared with the send-all and preview messages, so the same media_id
 * or text item can be used across all three ways of sending.
 */
using System.Collections.Generic;

namespace ZalvoLio.Frame.WeixinFWH
{
    /// <summary>
    /// 根据OpenID列表群发消息 http://mp.weixin.qq.com/wiki/15/40b6865b893947b764e2de8e4a1fb55f.html#2
    /// </summary>
    public abstract class WeiXinSendOpenIdMessageBase
    {
        /// <summary>
        /// 消息类型
        /// </summary>
        public string msgtype { get; protected set; }

        /// <summary>
        /// 接受者的OpenID
        /// </summary>
        public List<string> touser { get; set; }
    }
    /// <summary>
    /// 根据OpenID列表群发图片消息
    /// </summary>
    public class WeiXinSendOpenIdImageMessage : WeiXinSendOpenIdMessageBase
    {
        /// <summary>
        /// This fixes msgtype to "image"; set image to a media item holding an uploaded media_id.
        /// </summary>
        public WeiXinSendOpenIdImageMessage()
        {
            this.msgtype = "image";
        }

        /// <summary>
        /// 图片媒体
        /// </summary>
        public WeiXinSendAllMessageMediaItem image { get; set; }
    }
    
    /// <summary>
    /// 根据OpenID列表群发文本消息
    /// </summary>
    public class WeiXinSendOpenIdTextMessage : WeiXinSendOpenIdMessageBase
    {
        /// <summary>
        /// The text payload reuses the send-all text item, so the same content rules apply here.
        /// </summary>
        public WeiXinSendOpenIdTextMessage()
        {
            this.msgtype = "text";
        }

        /// <summary>
        /// 文本消息
        /// </summary>
        public WeiXinSendAllTextMessageItem text { get; set; }
    }
    /// <summary>
    /// 根据OpenID列表群发视频消息
    /// </summary>
    public class WeiXinSendOpenIdVideoMessage : WeiXinSendOpenIdMessageBase
    {
        /// <summary>
        /// The type string is "mpvideo", and the media goes in the mpvideo property, not in a
        /// property named video.
        /// </summary>
        public WeiXinSendOpenIdVideoMessage()
        {
            this.msgtype = "mpvideo";
        }

        /// <summary>
        /// 视频媒体
        /// </summary>
        public WeiXinSendAllMessageMediaItem mpvideo { get; set; }
    }

    /// <summary>
    /// 根据OpenID列表群发语音消息
    /// </summary>
    public class WeiXinSendOpenIdVoiceMessage : WeiXinSendOpenIdMessageBase
    {
        /// <summary>
        /// The voice payload is a WeiXinSendAllMessageMediaItem; nothing here checks that its
        /// media_id is set.
        /// </summary>
        public WeiXinSendOpenIdVoiceMessage()
        {
            this.msgtype = "voice";
        }

        /// <summary>
        /// 语音媒体
        /// </summary>
        public WeiXinSendAllMessageMediaItem voice { get; set; }
    }
}
