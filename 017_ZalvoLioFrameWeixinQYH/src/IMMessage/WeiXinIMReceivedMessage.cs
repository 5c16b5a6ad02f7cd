/*
 * Classes that XmlSerializer fills from incoming IM push packets. WeiXinIMReceivedMessage maps the
 * outer element named "xml". The item classes map an element named "Item", so each item can be
 * deserialized on its own into the class that fits its kind. WeiXinIMReceivedItem pairs each
 * parsed item with its message type and event name. Callers then read Message as the concrete
 * class.
 */
using System;
using System.Collections.Generic;

namespace ZalvoLio.Frame.WeixinQYH.IMMessage
{
     [System.Xml.Serialization.XmlRoot("xml")]
    public class WeiXinIMReceivedMessage
    {
        public string AgentType { get; set; }

        public string ToUserName { get; set; }

        public int ItemCount { get; set; }

        /// <summary>
        /// XmlIgnore: the serializer never fills Messages, so it stays null after deserialization
        /// until other code assigns the parsed items.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public List<WeiXinIMReceivedItem> Messages { get; set; }

        /// <summary>
        /// Also ignored by the serializer, so it only holds what code stores in it.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public string MessgaeXml { get; set; }

        public string PackageId { get; set; }
    }

    public class WeiXinIMReceivedItem
    {
        public IMMessageType MessageType { get; set; }

        public IMEventType EventName { get; set; }

        /// <summary>
        /// Typed as object, so readers must cast it to the item class that matches MessageType and
        /// EventName.
        /// </summary>
        public object Message { get; set; }
    }

    [System.Xml.Serialization.XmlRoot("Item")]
    public class WeiXinIMReceivedMessageEventItem : WeiXinIMReceivedMessageItem
    {
        public string Event { get; set; }
    }

    [System.Xml.Serialization.XmlRoot("Item")]
    public class WeiXinIMReceivedMessageEventItem_create_chat : WeiXinIMReceivedMessageEventItem
    {
        public ReceivedMessageChatInfo ChatInfo { get; set; }
    }

    [System.Xml.Serialization.XmlRoot("Item")]
    public class WeiXinIMReceivedMessageEventItem_quit_chat : WeiXinIMReceivedMessageEventItem
    {
        public string ChatId { get; set; }
    }

    [System.Xml.Serialization.XmlRoot("Item")]
    public class WeiXinIMReceivedMessageItem_image : WeiXinIMReceivedMessageItem
    {
        public string PicUrl { get; set; }

        public string MediaId { get; set; }
    }

    public class WeiXinReceivedMessageReceiver
    {
        public string Type { get; set; }

        public string Id { get; set; }
    }

    [System.Xml.Serialization.XmlRoot("Item")]
    public class WeiXinIMReceivedMessageItem_text : WeiXinIMReceivedMessageItem
    {
        public string Content { get; set; }
    }
}
