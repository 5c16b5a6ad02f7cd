/*
 * Request bodies for sending to IM chats and managing them. WeiXinIMSendMessage is the abstract
 * base for the chat messages. It holds receiver, sender and msgtype. Each concrete message (file,
 * image, text) fixes msgtype in its constructor and adds one nested item for its body. The other
 * classes are standalone bodies for chat operations: clearing notifications, creating, quitting,
 * muting and updating. WeiXinIMSendMessageChatReceiver addresses a target by type and id, both in
 * messages and in WeiXinIMSendMessageClearNotify. Property names are lowercase, such as media_id,
 * and any serializer that maps by member name writes them exactly as spelled.
 */
namespace ZalvoLio.Frame.WeixinQYH.IMMessage
{
    public abstract class WeiXinIMSendMessage
    {
        public WeiXinIMSendMessageChatReceiver receiver { get; set; }

        public string sender { get; set; }

        /// <summary>
        /// The setter is protected, so only subclass constructors assign it. A new message kind
        /// needs its own subclass that sets its msgtype string.
        /// </summary>
        public string msgtype { get; protected set; }
    }

    public class WeiXinIMSendMessageChatReceiver
    {
        public string type { get; set; }

        public string id { get; set; }
    }

    public class WeiXinIMSendMessageClearNotify
    {
        public string op_user { get; set; }

        public WeiXinIMSendMessageChatReceiver chat { get; set; }
    }

    public class WeiXinIMSendMessageCreateChat
    {
        public string chatid { get; set; }

        public string name { get; set; }

        public string owner { get; set; }

        public System.Collections.Generic.List<string> userlist { get; set; }
    }

    public class WeiXinIMSendMessageFileItem
    {
        public string media_id { get; set; }
    }

    public class WeiXinIMSendMessageFile : WeiXinIMSendMessage
    {
        public WeiXinIMSendMessageFileItem file { get; set; }

        /// <summary>
        /// Setting msgtype here means every instance has its type before any other property is
        /// filled. The image and text constructors do the same.
        /// </summary>
        public WeiXinIMSendMessageFile()
        {
            msgtype = "file";
        }
    }

    public class WeiXinIMSendMessageImageItem
    {
        public string media_id { get; set; }
    }

    public class WeiXinIMSendMessageImage : WeiXinIMSendMessage
    {
        public WeiXinIMSendMessageImageItem image { get; set; }

        public WeiXinIMSendMessageImage()
        {
            msgtype = "image";
        }
    }

    public class WeiXinIMSendMessageQuitChat
    {
        public string chatid { get; set; }

        public string op_user { get; set; }
    }

    /// <summary>
    /// One entry per user. WeiXinIMSendMessageSetMute collects these entries in user_mute_list.
    /// </summary>
    public class WeiXinIMSendMessageSetMuteItem
    {
        public string userid { get; set; }

        public int status { get; set; }
    }

    public class WeiXinIMSendMessageSetMute
    {
        public System.Collections.Generic.List<WeiXinIMSendMessageSetMuteItem> user_mute_list { get; set; }
    }

    public class WeiXinIMSendMessageTextItem
    {
        public string content { get; set; }
    }

    public class WeiXinIMSendMessageText : WeiXinIMSendMessage
    {
        public WeiXinIMSendMessageTextItem text { get; set; }

        public WeiXinIMSendMessageText()
        {
            msgtype = "text";
        }
    }

    /// <summary>
    /// add_user_list and del_user_list are separate lists, so one request can both add and remove
    /// members. Fields left null are still present on the object.
    /// </summary>
    public class WeiXinIMSendMessageUpdateChat
    {
        public string chatid { get; set; }

        public string op_user { get; set; }

        public System.Collections.Generic.List<string> add_user_list { get; set; }

        public System.Collections.Generic.List<string> del_user_list { get; set; }

        public string name { get; set; }

        public string owner { get; set; }
    }
}
