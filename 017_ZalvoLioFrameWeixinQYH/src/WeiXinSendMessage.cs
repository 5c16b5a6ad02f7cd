/*
 * Bodies for messages sent to users, parties or tags. The abstract WeiXinSendMessage holds the
 * addressing fields (touser, toparty, totag), agentid and msgtype. msgtype is an enum value with a
 * protected setter. Each concrete class sets msgtype in its constructor and adds one body
 * property. Most concrete classes also carry safe, an int that stays 0 unless set.
 */
using System;
using System.Collections.Generic;

namespace ZalvoLio.Frame.WeixinQYH
{
    #region --发送IM消息
    [Serializable]
    public abstract class WeiXinSendMessage
    {
        public string touser { get; set; }

        public string toparty { get; set; }

        public string totag { get; set; }


        /// <summary>
        /// Only subclass constructors can assign msgtype. Callers pick the type by choosing a
        /// class, not by setting this property.
        /// </summary>
        public WeiXinSendMsgType msgtype { get; protected set; }

        public int agentid { get; set; }
    }

    public class WeiXinSendFileMessage : WeiXinSendMessage
    {
        public WeiXinSendMediaItem file { get; set; }

        public int safe { get; set; }

        public WeiXinSendFileMessage()
        {
            msgtype = WeiXinSendMsgType.file;
        }
    }

    public class WeiXinSendMediaItem
    {
        public string media_id { get; set; }
    }

    public class WeiXinSendImageMessage : WeiXinSendMessage
    {
        public WeiXinSendMediaItem image { get; set; }

        /// <summary>
        /// 消息是否是保密消息 0表示可对外分享，1表示保密不能分享且内容显示水印。默认为0。
        /// </summary>
        public int safe { get; set; }

        public WeiXinSendImageMessage()
        {
            msgtype = WeiXinSendMsgType.image;
        }
    }



    /// <summary>
    /// The body here is a full WeiXinNewsArticles object.
    /// </summary>
    public class WeiXinSendmpnewsMessage : WeiXinSendMessage
    {
        public ZalvoLio.Frame.WeixinQYH.Model.WeiXinNewsArticles mpnews { get; set; }

        public int safe { get; set; }

        public WeiXinSendmpnewsMessage()
        {
            msgtype = WeiXinSendMsgType.mpnews;
        }
    }


    /// <summary>
    /// This second mpnews form sends only a media_id. Both mpnews classes set msgtype to mpnews, so
    /// msgtype alone does not tell them apart.
    /// </summary>
    public class WeiXinSendmpnewsMessage2 : WeiXinSendMessage
    {
        public WeiXinSendMediaItem mpnews { get; set; }

        /// <summary>
        /// 消息是否是保密消息 0表示可对外分享，1表示保密不能分享且内容显示水印。默认为0。
        /// </summary>
        public int safe { get; set; }

        public WeiXinSendmpnewsMessage2()
        {
            msgtype = WeiXinSendMsgType.mpnews;
        }
    }

    /// <summary>
    /// Wraps the article list in an object, so the body nests articles under news.
    /// </summary>
    public class WeiXinSendNewsArticle
    {
        public List<WeiXinSendNewsArticleItem> articles { get; set; }

    }

    /// <summary>
    /// This is one of the classes without a safe property.
    /// </summary>
    public class WeiXinSendNewsMessage : WeiXinSendMessage
    {
        public WeiXinSendNewsArticle news { get; set; }

        public WeiXinSendNewsMessage()
        {
            msgtype = WeiXinSendMsgType.news;
        }
    }
    public class WeiXinSendTextItem
    {
        public string content { get; set; }
    }

    public class WeiXinSendTextMessage : WeiXinSendMessage
    {
        public WeiXinSendTextItem text { get; set; }

        /// <summary>
        /// 文本消息是否是保密消息 0表示可对外分享，1表示保密不能分享且内容显示水印。默认为0。
        /// </summary>
        public int safe { get; set; }

        public WeiXinSendTextMessage()
        {
            msgtype = WeiXinSendMsgType.text;
        }
    }

    public class WeiXinSendVideoItem
    {
        public string media_id { get; set; }

        public string title { get; set; }

        public string description { get; set; }
    }

    public class WeiXinSendVideoMessage : WeiXinSendMessage
    {
        public WeiXinSendVideoItem video { get; set; }

        public int safe { get; set; }

        public WeiXinSendVideoMessage()
        {
            msgtype = WeiXinSendMsgType.video;
        }
    }

    public class WeiXinSendVoiceMessage : WeiXinSendMessage
    {
        /// <summary>
        /// Voice reuses WeiXinSendMediaItem, the same body type as file, image and the second
        /// mpnews form.
        /// </summary>
        public WeiXinSendMediaItem voice { get; set; }
        public int safe { get; set; }
        public WeiXinSendVoiceMessage()
        {
            msgtype = WeiXinSendMsgType.voice;
        }
    }
    #endregion
}
