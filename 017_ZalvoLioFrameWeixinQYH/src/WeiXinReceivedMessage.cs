/*
 * Classes for messages received from WeiXin and for the passive replies sent back, all built on
 * WeiXinMessageBase. The incoming classes map the outer "xml" element. Event messages derive from
 * WeiXinEventMessage, which holds AgentID and Event, and each layer adds one event's fields; menu
 * events, for example, add EventKey and then scan, photo or location data. Ordinary messages
 * derive from the abstract WeiXinReceivedMessage, which adds AgentID and MsgId. Reply classes set
 * MsgType in their constructors, and callers fill in the body.
 */
using System;
using System.Collections.Generic;

namespace ZalvoLio.Frame.WeixinQYH
{
    #region --来自微信的消息--
    [System.Xml.Serialization.XmlRoot("xml")]
    public class WeiXinEventMessage : WeiXinMessageBase
    {
        public int AgentID { get; set; }

        public string Event { get; set; }
    }

    [System.Xml.Serialization.XmlRoot("xml")]
    public class WeiXinAsyncEventMessage : WeiXinEventMessage
    {
        public WeiXinAsyncInfo BatchJob { get; set; }

        /// <summary>
        /// The new keyword makes this AgentID a separate property from the inherited one. Code that
        /// reads the object through a WeiXinEventMessage reference sees the base property, not this
        /// one. XmlIgnore keeps the serializer from filling this one.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public new int AgentID { get; set; }

        public WeiXinAsyncEventMessage()
        {
            // Assigns 0 to the hiding property, which is already an int's default value.
            this.AgentID = 0;
        }
    }

    [System.Xml.Serialization.XmlRoot("xml")]
    public class WeiXinMenuEventMessage : WeiXinEventMessage
    {
        public string EventKey { get; set; }
    }

    [System.Xml.Serialization.XmlRoot("xml")]
    public class WeiXinMenuLocationEventMessage : WeiXinMenuEventMessage
    {
        public WeiXinLocationInfo SendLocationInfo { get; set; }
    }

    public class WeiXinScanCodeInfo
    {
        public string ScanType { get; set; }

        public string ScanResult { get; set; }
    }

    [System.Xml.Serialization.XmlRoot("xml")]
    public class WeiXinMenuScanCodeEventMessage : WeiXinMenuEventMessage
    {
        public WeiXinScanCodeInfo ScanCodeInfo { get; set; }
    }

    public class WeiXinPhotoItem
    {
        public string PicMd5Sum { get; set; }
    }

    public class WeiXinPhotoInfo
    {
        /// <summary>
        /// Count is read as its own element and is not checked against PicList.
        /// </summary>
        public int Count { get; set; }

        /// <summary>
        /// Each picture is read from an &lt;item&gt; child of &lt;PicList&gt;.
        /// </summary>
        [System.Xml.Serialization.XmlArrayItem("item")]
        public List<WeiXinPhotoItem> PicList { get; set; }
    }

    [System.Xml.Serialization.XmlRoot("xml")]
    public class WeiXinMenuTakephotosEventMessage : WeiXinMenuEventMessage
    {
        public WeiXinPhotoInfo SendPicsInfo { get; set; }
    }

    /// <summary>
    /// This class is abstract and has no XmlRoot, so only its concrete subclasses are deserialized.
    /// </summary>
    public abstract class WeiXinReceivedMessage : WeiXinMessageBase
    {
        public int AgentID { get; set; }

        /// <summary>
        /// MsgId is a long, which holds message ids that do not fit in an int.
        /// </summary>
        public long MsgId { get; set; }
    }

    [System.Xml.Serialization.XmlRoot("xml")]
    public class WeiXinReceivedImageMessage : WeiXinReceivedMessage
    {
        public string PicUrl { get; set; }

        public string MediaId { get; set; }
    }

    [System.Xml.Serialization.XmlRoot("xml")]
    public class WeiXinLocationEventMessage : WeiXinEventMessage
    {
        /// <summary>
        /// Latitude, Longitude and Precision are doubles, so XmlSerializer reads them in the
        /// invariant number format.
        /// </summary>
        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public double Precision { get; set; }
    }

    [System.Xml.Serialization.XmlRoot("xml")]
    public class WeiXinReceivedShortVideoMessage : WeiXinReceivedMessage
    {
        public string ThumbMediaId { get; set; }

        public string MediaId { get; set; }
    }

    [System.Xml.Serialization.XmlRoot("xml")]
    public class WeiXinReceivedTextMessage : WeiXinReceivedMessage
    {
        public string Content { get; set; }
    }

    [System.Xml.Serialization.XmlRoot("xml")]
    public class WeiXinReceivedVideoMessage : WeiXinReceivedMessage
    {
        public string ThumbMediaId { get; set; }

        public string MediaId { get; set; }
    }

    /// <summary>
    /// 地理位置消息 (MsgType location); its handlers read only what the base carries (AgentID).
    /// </summary>
    [System.Xml.Serialization.XmlRoot("xml")]
    public class WeiXinReceivedLocationMessage : WeiXinReceivedMessage
    {
    }

    [System.Xml.Serialization.XmlRoot("xml")]
    public class WeiXinReceivedVoiceMessage : WeiXinReceivedMessage
    {
        public string Format { get; set; }

        public string MediaId { get; set; }
    }
    #endregion

    #region --被动发送给微信消息--

    /// <summary>
    /// 发送图片
    /// </summary>
    public class WeiXinPassivityMediaItem
    {
        public string MediaId { get; set; }
    }
    /// <summary>
    /// 发送图片
    /// </summary>
    [Serializable]
    public class WeiXinPassivityImageMessage : WeiXinMessageBase
    {
        /// <summary>
        /// Image uses the same WeiXinPassivityMediaItem as Voice; only the property name and
        /// MsgType tell them apart.
        /// </summary>
        public WeiXinPassivityMediaItem Image { get; set; }

        /// <summary>
        /// Setting MsgType here means each reply carries its type before the body is filled. The
        /// news, text, video and voice constructors do the same.
        /// </summary>
        public WeiXinPassivityImageMessage()
        {
            this.MsgType = "image";
        }
    }

    /// <summary>
    /// 发送图文消息
    /// </summary>
    [Serializable]
    public class WeiXinPassivityNewsMessage : WeiXinMessageBase
    {
        /// <summary>
        /// ArticleCount is a separate property, and nothing here keeps it equal to Articles.Count.
        /// Callers set both.
        /// </summary>
        public int ArticleCount { get; set; }

        public List<WeiXinPassivityNewsItem> Articles { get; set; }

        public WeiXinPassivityNewsMessage()
        {
            this.MsgType = "news";
        }
    }
    /// <summary>
    /// 发送文本消息
    /// </summary>
    [Serializable]
    public class WeiXinPassivityTextMessage : WeiXinMessageBase
    {
        public string Content { get; set; }

        public WeiXinPassivityTextMessage()
        {
            this.MsgType = "text";
        }
    }

    /// <summary>
    /// 发送视频
    /// </summary>
    public class WeiXinPassivityVideoItem
    {
        public string MediaId { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }
    }
    /// <summary>
    /// 发送视频
    /// </summary>
    [Serializable]
    public class WeiXinPassivityVideoMessage : WeiXinMessageBase
    {
        public WeiXinPassivityVideoItem Video { get; set; }

        public WeiXinPassivityVideoMessage()
        {
            this.MsgType = "video";
        }
    }

    /// <summary>
    /// 发送语音
    /// </summary>
    [Serializable]
    public class WeiXinPassivityVoiceMessage : WeiXinMessageBase
    {
        public WeiXinPassivityMediaItem Voice { get; set; }

        public WeiXinPassivityVoiceMessage()
        {
            this.MsgType = "voice";
        }
    }
    #endregion
}
