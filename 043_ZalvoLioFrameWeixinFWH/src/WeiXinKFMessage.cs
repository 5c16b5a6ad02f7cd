using System.Collections.Generic;

namespace ZalvoLio.Frame.WeixinFWH
{
    /// <summary>
    /// Wrapper that serializes as {"media_id": ...}. Several customer-service message bodies reuse
    /// it.
    /// </summary>
    public class Mediaid
    {
        public string media_id { get; set; }
    }

    /// <summary>
    /// 客服接口 消息
    /// </summary>
    public abstract class WeixinKFMessage
    {
        /// <summary>
        /// 普通用户（openid）
        /// </summary>
        public string touser { get; set; }
        /// <summary>
        /// Only the derived constructors set this, so each subclass always sends its own fixed type
        /// string.
        /// </summary>
        public string msgtype { get; protected set; }
        /// <summary>
        /// 表示消息从某个客服人员处发出
        /// </summary>
        public CustomServicePerson customservice { get; set; }
    }
    /// <summary>
    /// 客服接口-图片消息
    /// </summary>
    public class WeixinKFImageMessage : WeixinKFMessage
    {
        /// <summary>
        /// The "image" payload goes in the image property.
        /// </summary>
        public WeixinKFImageMessage()
        { this.msgtype = "image"; }

        /// <summary>
        /// 图片
        /// </summary>
        public Mediaid image { get; set; }
    }
    /// <summary>
    /// 客服账号
    /// </summary>
    public class CustomServicePerson
    {
        /// <summary>
        /// 客服账号
        /// </summary>
        public string kf_account { get; set; }
    }
   
    /// <summary>
    /// 客服接口-图文消息（点击跳转到图文消息页面）
    /// </summary>
    public class WeixinKFMpNewsMessage : WeixinKFMessage
    {
        /// <summary>
        /// The type string must match the property name that carries the payload, here "mpnews".
        /// </summary>
        public WeixinKFMpNewsMessage()
        {
            this.msgtype = "mpnews";
        }
        /// <summary>
        /// 图文消息的媒体ID
        /// </summary>
        public Mediaid mpnews { get; set; }
    }
    /// <summary>
    /// 客服接口-音乐消息
    /// </summary>
    public class WeixinKFMusicMessage : WeixinKFMessage
    {
        /// <summary>
        /// The "music" payload goes in the music property.
        /// </summary>
        public WeixinKFMusicMessage()
        {
            this.msgtype = "music";
        }
        /// <summary>
        /// 音乐
        /// </summary>
        public WeixinKFMusicMessageItem music { get; set; }
    }

    
    /// <summary>
    /// 客服接口-图文消息列表
    /// </summary>
    public class WeixinKFNewsMessageArticles
    {
        /// <summary>
        /// 图文消息Item
        /// </summary>
        public List<WeixinKFNewsMessageArticleItem> articles { get; set; }
    }
    /// <summary>
    /// 客服接口-图文消息
    /// </summary>
    public class WeixinKFNewsMessage : WeixinKFMessage
    {
        /// <summary>
        /// The "news" payload is the article list in the news property.
        /// </summary>
        public WeixinKFNewsMessage()
        {
            this.msgtype = "news";
        }

        /// <summary>
        /// 图文消息
        /// </summary>
        public WeixinKFNewsMessageArticles news { get; set; }
    }
    /// <summary>
    /// 客服接口-文本消息（聊天对话框中发送的消息）
    /// </summary>
    public class WeixinKFTextMessageItem
    {
        /// <summary>
        /// 消息内容
        /// </summary>
        public string content { get; set; }
    }
    /// <summary>
    /// 客服接口-文本消息（聊天对话框中发送的消息）
    /// </summary>
    public class WeixinKFTextMessage : WeixinKFMessage
    {
        /// <summary>
        /// The "text" payload goes in the text.content property.
        /// </summary>
        public WeixinKFTextMessage()
        {
            this.msgtype = "text";
        }
        /// <summary>
        /// 文本消息
        /// </summary>
        public WeixinKFTextMessageItem text { get; set; }
    }
    /// <summary>
    /// 客服接口-视频消息
    /// </summary>
    public class WeixinKFVideoMessage : WeixinKFMessage
    {
        /// <summary>
        /// The "video" payload goes in the video property.
        /// </summary>
        public WeixinKFVideoMessage()
        {
            this.msgtype = "video";
        }

        /// <summary>
        /// 视频消息
        /// </summary>
        public WeixinKFVideoMessageItem video { get; set; }
    }

    /// <summary>
    /// 客服接口-语音消息
    /// </summary>
    public class WeixinKFVoiceMessage : WeixinKFMessage
    {
        /// <summary>
        /// The voice payload is sent as only a media id.
        /// </summary>
        public WeixinKFVoiceMessage()
        {
            this.msgtype = "voice";
        }
        /// <summary>
        /// 语音消息
        /// </summary>
        public Mediaid voice { get; set; }
    }
}
