/*
 * XML-serializable shapes of items posted by the enterprise chat callback. A common base holds
 * sender, send time, message type and receiver, and derived types add the link, location and
 * update-chat fields. Each is rooted at an Item element, so XmlSerializer can read one item into
 * the type matching its kind. ReceivedMessageChatInfo carries a chat's details with its members
 * joined in one '|'-separated string.
 */
using System;
using System.Xml.Serialization;

namespace ZalvoLio.Frame.WeixinQYH.IMMessage
{
    /// <summary>
    /// 企业会话回调里的一条消息（Item）的公共字段
    /// </summary>
    [XmlRoot("Item")]
    public class WeiXinIMReceivedMessageItem
    {
        /// <summary>
        /// The epoch is in UTC, and CreateTime counts seconds from it.
        /// </summary>
        private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public string FromUserName { get; set; }

        /// <summary>
        /// 消息创建时间（UNIX时间戳，秒）
        /// </summary>
        public long CreateTime { get; set; }

        public string MsgType { get; set; }

        /// <summary>
        /// 接收方：单聊（single）为成员，群聊（group）为会话
        /// </summary>
        public WeiXinReceivedMessageReceiver Receiver { get; set; }

        /// <summary>
        /// CreateTime 换算成的本地时间
        /// </summary>
        [XmlIgnore]
        public DateTime MessageCreateDate
        {
            // The seconds are added in UTC and then converted to the machine's zone: CreateTime 0
            // is 1970-01-01 00:00 UTC, which reads 08:00 on a UTC+8 server.
            get { return UnixEpoch.AddSeconds(CreateTime).ToLocalTime(); }
        }
    }

    /// <summary>
    /// 会话信息；UserList 为以 | 分隔的成员列表
    /// </summary>
    public class ReceivedMessageChatInfo
    {
        public string ChatId { get; set; }

        public string Name { get; set; }

        public string Owner { get; set; }

        /// <summary>
        /// The members stay one string here; callers split on '|' to get them.
        /// </summary>
        public string UserList { get; set; }
    }

    /// <summary>
    /// 修改会话事件；AddUserList、DelUserList 为以 | 分隔的成员列表
    /// </summary>
    [XmlRoot("Item")]
    public class WeiXinIMReceivedMessageEventItem_update_chat : WeiXinIMReceivedMessageEventItem
    {
        public string ChatId { get; set; }

        public string Name { get; set; }

        public string Owner { get; set; }

        /// <summary>
        /// Both lists use the same '|'-separated form as ReceivedMessageChatInfo.UserList.
        /// </summary>
        public string AddUserList { get; set; }

        public string DelUserList { get; set; }
    }

    [XmlRoot("Item")]
    public class WeiXinIMReceivedMessageItem_link : WeiXinIMReceivedMessageItem
    {
        public string Title { get; set; }

        public string Description { get; set; }

        public string Url { get; set; }

        public string PicUrl { get; set; }
    }

    [XmlRoot("Item")]
    public class WeiXinIMReceivedMessageItem_location : WeiXinIMReceivedMessageItem
    {
        /// <summary>
        /// The coordinates and scale are kept as doubles exactly as sent, with no conversion.
        /// </summary>
        public double Location_X { get; set; }

        public double Location_Y { get; set; }

        public double Scale { get; set; }

        public string Label { get; set; }
    }
}
