/*
 * These types are the passive reply messages: image, music, news, text, video and voice. Each is
 * built on WeiXinMessageBase and gets a fixed MsgType from its constructor. The media reply types
 * carry a MediaId through WeiXinPassivityMediaItem or WeiXinPassivityVideoItem. The news reply
 * carries a list of items together with a separate article count.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
namespace ZalvoLio.Frame.WeixinFWH 
{
    #region 公用类型

    /// <summary>
    /// 消息-被动回复消息-媒体项
    /// </summary>
    public class WeiXinPassivityMediaItem
    {
        /// <summary>
        /// 媒体文件id，可以调用上传媒体文件接口获取
        /// </summary>
        public string MediaId { get; set; }
    }

    #endregion

    #region 被动回复消息
    /// <summary>
    /// 消息-被动回复消息-图片
    /// </summary>
    [Serializable]
    public class WeiXinPassivityImageMessage : WeiXinMessageBase
    {
        /// <summary>
        /// Each reply class sets its type string in its constructor, so the caller only fills in
        /// the content.
        /// </summary>
        public WeiXinPassivityImageMessage()
        {
            this.MsgType = "image";
        }

        /// <summary>
        /// This MsgType is declared again on the subclass with a private setter, so after
        /// construction only the constructor's value remains.
        /// </summary>
        public string MsgType { get; private set; }
        /// <summary>
        /// 图片其他信息
        /// </summary>
        public WeiXinPassivityMediaItem Image { get; set; }
    }

    /// <summary>
    /// 消息-被动回复消息-音乐
    /// </summary>
    public class WeiXinPassivityMusicMessage : WeiXinMessageBase
    {
        /// <summary>
        /// This constructor fixes the type to "music"; the track details go in Music.
        /// </summary>
        public WeiXinPassivityMusicMessage()
        {
            this.MsgType = "music";
        }

        public string MsgType { get; private set; }

        /// <summary>
        /// 音乐其他信息
        /// </summary>
        public WeiXinPassivityMusicItem Music { get; set; }

    }

    /// <summary>
    /// 消息-被动回复消息-图文
    /// </summary>
    [Serializable]
    public class WeiXinPassivityNewsMessage : WeiXinMessageBase
    {
        /// <summary>
        /// This constructor also creates an empty Articles list, so callers can add items at once
        /// without a null check.
        /// </summary>
        public WeiXinPassivityNewsMessage()
        {
            this.MsgType = "news";
            // The list starts empty, but ArticleCount is not derived from it. A caller that adds
            // three items must also set ArticleCount to 3 itself.
            Articles = new List<WeiXinPassivityNewsItem>();
        }

        /// <summary>
        /// As in the other reply classes, the private setter leaves the constructor's "news" value
        /// as the only one.
        /// </summary>
        public string MsgType { get; private set; }

        /// <summary>
        /// 图文消息个数，限制为8条以内
        /// </summary>
        public int ArticleCount { get; set; }

        /// <summary>
        /// 多条图文消息信息，默认第一个item为大图
        /// </summary>
        [XmlArrayItem("item")]
        public List<WeiXinPassivityNewsItem> Articles { get; set; }
    }

    /// <summary>
    /// 消息-被动回复消息-文本
    /// </summary>
    [XmlRoot("xml")]
    [Serializable]
    public class WeiXinPassivityTextMessage : WeiXinMessageBase
    {
        /// <summary>
        /// This is the only reply class here that also has [XmlRoot("xml")], so it serializes with
        /// a root element named xml.
        /// </summary>
        public WeiXinPassivityTextMessage()
        {
            this.MsgType = "text";
        }

        public string MsgType { get; private set; }

        /// <summary>
        /// 回复的消息内容（换行：在content中能够换行，微信客户端就支持换行显示）
        /// </summary>
        public string Content { get; set; }
    }

    /// <summary>
    /// 消息-被动回复消息-视频项
    /// </summary>
    public class WeiXinPassivityVideoItem
    {
        /// <summary>
        /// 视频媒体文件id，可以调用上传媒体文件接口获取
        /// </summary>
        public string MediaId { get; set; }

        /// <summary>
        /// 视频消息的标题
        /// </summary>
        public string Title { get; set; }


        /// <summary>
        /// 视频消息的描述
        /// </summary>
        public string Description { get; set; }
    }

    /// <summary>
    /// 消息-被动回复消息-视频
    /// </summary>
    [Serializable]
    public class WeiXinPassivityVideoMessage : WeiXinMessageBase
    {
        /// <summary>
        /// The video reply uses the richer WeiXinPassivityVideoItem, which adds a title and
        /// description to the MediaId.
        /// </summary>
        public WeiXinPassivityVideoMessage()
        {
            this.MsgType = "video";
        }
        public string MsgType { get; private set; }


        /// <summary>
        /// 视频项
        /// </summary>
        public WeiXinPassivityVideoItem Video { get; set; }
    }

    /// <summary>
    /// 消息-被动回复消息-语音
    /// </summary>
    [Serializable]
    public class WeiXinPassivityVoiceMessage : WeiXinMessageBase
    {
        /// <summary>
        /// The voice reply reuses the same single-MediaId item that the image reply uses.
        /// </summary>
        public WeiXinPassivityVoiceMessage()
        {
            this.MsgType = "voice";
        }
        public string MsgType { get; private set; }

        /// <summary>
        /// 语音媒体项
        /// </summary>
        public WeiXinPassivityMediaItem Voice { get; set; }
    }
    #endregion
}
