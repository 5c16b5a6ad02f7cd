/*
 * Decrypts and parses incoming chat callback XML into typed items, and wraps the chat management
 * and send calls as static HTTP helpers. LoadMessageFromXml reads the outer envelope and verifies
 * its signature with the app token, timestamp and nonce. It then AES-decrypts the payload,
 * deserializes the plaintext header, and walks each Item node: CheckItemMsgTypeEvent classifies
 * the node, and a switch picks the class it is deserialized into. Every outbound method follows
 * one pattern. It serializes the request to JSON with nulls omitted, posts it as a UTF-8 stream to
 * an endpoint with the access token formatted in, and deserializes the JSON reply. No state is
 * shared between calls.
 */
using ZalvoLio.Frame.Http;
using ZalvoLio.Frame.WeixinQYH.IMMessage;
using ZalvoLio.Frame.WeixinQYH.Model;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

namespace ZalvoLio.Frame.WeixinQYH
{
    public class WeiXinIMManager
    {
        #region   消息模板地址
        /// <summary>
        /// 创建群聊会话
        /// </summary>
        private const string CreateChatUrl = @"https://qyapi.weixin.qq.com/cgi-bin/chat/create?access_token={0}";

        /// <summary>
        /// 获取群聊会话
        /// </summary>
        private const string GetChatUrl = @"https://qyapi.weixin.qq.com/cgi-bin/chat/get?access_token={0}&chatid={1}";

        /// <summary>
        /// 修改群聊会话
        /// </summary>
        private const string UpdateChatUrl = @"https://qyapi.weixin.qq.com/cgi-bin/chat/update?access_token={0}";

        /// <summary>
        /// 退出群聊会话
        /// </summary>
        private const string QuitChatUrl = @"https://qyapi.weixin.qq.com/cgi-bin/chat/quit?access_token={0}";

        /// <summary>
        /// 清除会话红点
        /// </summary>
        private const string ClearNotifyUrl = @"https://qyapi.weixin.qq.com/cgi-bin/chat/clearnotify?access_token={0}";

        /// <summary>
        /// 应用推送消息
        /// </summary>
        private const string SendMessageUrl = @"https://qyapi.weixin.qq.com/cgi-bin/chat/send?access_token={0}";

        /// <summary>
        /// 设置会话消息免打扰
        /// </summary>
        private const string SetMuteUrl = @"https://qyapi.weixin.qq.com/cgi-bin/chat/setmute?access_token={0}";
        #endregion

        #region  消息处理

        /// <summary>
        /// 检查node,是否MsgType，是否为Event，并返回MsgType,EventName
        /// </summary>
        /// <param name="node"></param>
        /// <param name="msgtype"></param>
        /// <param name="eventname"></param>
        /// <returns></returns>
        private static bool CheckItemMsgTypeEvent(XmlNode node, out string msgtype, out string eventname)
        {
            // Both out values are cleared first so every early false return leaves them defined;
            // eventname stays null for any non-event item.
            msgtype = null;
            eventname = null;
            if (node == null)
                return false;

            // The relative path looks only at a direct MsgType child of this Item, not at MsgType
            // nodes elsewhere in the document.
            XmlNode MsgTypenodeItem = node.SelectSingleNode("./MsgType");

            if (MsgTypenodeItem == null)
                return false;

            msgtype = MsgTypenodeItem.InnerText;

            // The comparison is case-insensitive through ToLower. Only event items need an Event
            // child, and a missing one returns false so the caller skips the item.
            if (msgtype.ToLower() == "event")
            {
                XmlNode nodeItemEvent = node.SelectSingleNode("./Event");

                if (nodeItemEvent == null)
                    return false;

                eventname = nodeItemEvent.InnerText;
            }
            // True is returned for any item that has a MsgType, including types the caller's
            // switch does not recognize.
            return true;
        }

        /// <summary>
        /// 解析消息
        /// </summary>
        /// <param name="xml"></param>
        /// <param name="app"></param>
        /// <param name="urlValidateParam"></param>
        /// <returns></returns>
        public static WeiXinIMReceivedMessage LoadMessageFromXml(string xml, WeiXinApp app, WeiXinAuthorizeValidateParam urlValidateParam)
        {
            // The outer envelope is read only for its Encrypt field; the real message is inside
            // that encrypted text.
            WeiXinIMReceivedOrignalMessage receivedMessage = WeiXinUtil.DeserializeObjectFromXml<WeiXinIMReceivedOrignalMessage>(xml);
            // A nonzero result means the signature did not match, and the method throws instead of
            // going on to decrypt.
            if (Tencent.WXBizMsgCrypt.VerifySignature(app.AppInfo.WeiXinAppToken, urlValidateParam.Timestamp, urlValidateParam.Nonce, receivedMessage.Encrypt, urlValidateParam.Signature) != 0)
            {
                // The exception text carries the signature, timestamp, nonce and encrypted payload
                // so a failed callback can be inspected.
                throw new Exception(string.Format("无法解析接收的消息：\n:Signature{0}\nTimestamp:{1}\nNonce:{2}\nmsg:{3}", urlValidateParam.Signature, urlValidateParam.Timestamp, urlValidateParam.Nonce, receivedMessage.Encrypt));
            }
            // Decryption uses the app's AES key and corp id; the result is the plaintext XML of
            // the message.
            string decodemsg = Tencent.Cryptography.AES_decrypt(receivedMessage.Encrypt, app.AppInfo.WeiXinAppEncodingAESKey, app.AppInfo.WeiXinCorID);

            // The plaintext is deserialized a second time to get header fields such as ItemCount.
            WeiXinIMReceivedMessage wxreceivemessage = WeiXinUtil.DeserializeObjectFromXml<WeiXinIMReceivedMessage>(decodemsg);

            // The decrypted XML is kept on the result so it can be reparsed node by node below and
            // read by callers.
            wxreceivemessage.MessgaeXml = decodemsg;

            // With ItemCount 0 the method returns before Messages is assigned here, so callers get
            // whatever the deserializer left in it rather than a fresh empty list.
            if (wxreceivemessage.ItemCount == 0)
                return wxreceivemessage;

            // The same plaintext is loaded into an XmlDocument because each Item must be
            // dispatched by its own MsgType, which a single typed deserialization cannot do.
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(wxreceivemessage.MessgaeXml);
            XmlNodeList nodeItemList = WeiXinUtil.GetXmlNodes(xmlDoc, "/xml/Item");

            // This new list replaces anything the deserializer may have put into Messages.
            wxreceivemessage.Messages = new List<WeiXinIMReceivedItem>();

            foreach (XmlNode nodeItem in nodeItemList)
            {
                string msgtype, eventname;
                // Items without a MsgType, and event items without an Event, are skipped silently
                // and never reach the list.
                if (CheckItemMsgTypeEvent(nodeItem, out msgtype, out eventname))
                {
                    WeiXinIMReceivedItem itemBaseMessage = new WeiXinIMReceivedItem();
                    // EventName starts as None so that non-event items and unrecognized events
                    // still carry a defined value.
                    itemBaseMessage.EventName = IMEventType.None;

                    // For a MsgType matching no case, the item is still added, with MessageType at
                    // its default value and Message null.
                    switch (msgtype.ToLower())
                    {
                        case "event":
                            itemBaseMessage.MessageType = IMMessageType.Event;

                            // An event name outside these five leaves EventName None and Message
                            // null while MessageType is already Event.
                            switch (eventname.ToLower())
                            {
                                case "create_chat":
                                    itemBaseMessage.EventName = IMEventType.CreatechatEvent;
                                    // Each item's own OuterXml is deserialized on its own, so
                                    // fields are read from that Item alone.
                                    itemBaseMessage.Message = WeiXinUtil.DeserializeObjectFromXml<WeiXinIMReceivedMessageEventItem_create_chat>(nodeItem.OuterXml);
                                    break;
                                case "update_chat":
                                    itemBaseMessage.EventName = IMEventType.UpdatechatEvent;
                                    itemBaseMessage.Message = WeiXinUtil.DeserializeObjectFromXml<WeiXinIMReceivedMessageEventItem_update_chat>(nodeItem.OuterXml);
                                    break;
                                case "quit_chat":
                                    itemBaseMessage.EventName = IMEventType.QuitchatEvent;
                                    itemBaseMessage.Message = WeiXinUtil.DeserializeObjectFromXml<WeiXinIMReceivedMessageEventItem_quit_chat>(nodeItem.OuterXml);
                                    break;
                                // Subscribe and unsubscribe carry no chat-specific fields, so both
                                // use the generic event item class.
                                case "subscribe":
                                    itemBaseMessage.EventName = IMEventType.SubscribeEvent;
                                    itemBaseMessage.Message = WeiXinUtil.DeserializeObjectFromXml<WeiXinIMReceivedMessageEventItem>(nodeItem.OuterXml);
                                    break;
                                case "unsubscribe":
                                    itemBaseMessage.EventName = IMEventType.UnsubscribeEvent;
                                    itemBaseMessage.Message = WeiXinUtil.DeserializeObjectFromXml<WeiXinIMReceivedMessageEventItem>(nodeItem.OuterXml);
                                    break;
                            }
                            break;
                        case "text":
                            itemBaseMessage.MessageType = IMMessageType.TxtMessage;
                            itemBaseMessage.Message = WeiXinUtil.DeserializeObjectFromXml<WeiXinIMReceivedMessageItem_text>(nodeItem.OuterXml);
                            break;
                        case "image":
                            itemBaseMessage.MessageType = IMMessageType.ImageMessage;
                            itemBaseMessage.Message = WeiXinUtil.DeserializeObjectFromXml<WeiXinIMReceivedMessageItem_image>(nodeItem.OuterXml);
                            break;
                        case "voice":
                            itemBaseMessage.MessageType = IMMessageType.VoiceMessage;
                            itemBaseMessage.Message = WeiXinUtil.DeserializeObjectFromXml<WeiXinIMReceivedMessageItem_voicefile>(nodeItem.OuterXml);
                            break;
                        // File items are deserialized into the same class as voice items.
                        case "file":
                            itemBaseMessage.MessageType = IMMessageType.FileMessage;
                            itemBaseMessage.Message = WeiXinUtil.DeserializeObjectFromXml<WeiXinIMReceivedMessageItem_voicefile>(nodeItem.OuterXml);
                            break;
                        case "link":
                            itemBaseMessage.MessageType = IMMessageType.LinkMessage;
                            itemBaseMessage.Message = WeiXinUtil.DeserializeObjectFromXml<WeiXinIMReceivedMessageItem_link>(nodeItem.OuterXml);
                            break;
                        case "location":
                            itemBaseMessage.MessageType = IMMessageType.LocationMessage;
                            itemBaseMessage.Message = WeiXinUtil.DeserializeObjectFromXml<WeiXinIMReceivedMessageItem_location>(nodeItem.OuterXml);
                            break;
                    }

                    // The item is added whether or not a case matched, so the list keeps one entry
                    // per valid Item node in document order.
                    wxreceivemessage.Messages.Add(itemBaseMessage);
                }
            }


            return wxreceivemessage;
        }
        #endregion

        #region  功能
        /// <summary>
        /// 创建群聊会话。
        /// </summary>
        /// <param name="accesstoken"></param>
        /// <param name="msg"></param>
        public static WeiXinErrResult WeiXinImCreateChat(string accesstoken, WeiXinIMSendMessageCreateChat msg)
        {
            // Null properties are left out of the JSON, so optional fields the caller did not set
            // are not sent at all.
            var settings = new JsonSerializerSettings();
            settings.NullValueHandling = NullValueHandling.Ignore;  //忽略null值
            var message = JsonConvert.SerializeObject(msg, settings);
            // The body is written into a MemoryStream and rewound to position 0; without the Seek,
            // reading would start at the end and find no bytes.
            using (MemoryStream stream = new MemoryStream())
            {
                var data = Encoding.UTF8.GetBytes(message);
                stream.Write(data, 0, data.Length);
                stream.Seek(0, SeekOrigin.Begin);

                // The token is formatted into the URL and the JSON reply is parsed into
                // WeiXinErrResult; the stream is disposed only after the response has been read.
                return JsonConvert.DeserializeObject<WeiXinErrResult>(HttpUtil.HttpPost(string.Format(CreateChatUrl, accesstoken), stream));
            }
        }

        /// <summary>
        /// 获取群聊会话
        /// </summary>
        /// <param name="accesstoken"></param>
        /// <param name="chatid"></param>
        /// <returns></returns>
        public static WeiXinIMSendMessageGetChatInfoErrResult WeiXinImGetChat(string accesstoken, string chatid)
        {
            // This is the only GET helper: the token and chat id both go into the query string,
            // and the reply parses into a result type that also holds the chat details.
            return JsonConvert.DeserializeObject<WeiXinIMSendMessageGetChatInfoErrResult>(HttpUtil.HttpGet(string.Format(GetChatUrl, accesstoken, chatid)));
        }


        /// <summary>
        /// 修改群聊会话。
        /// </summary>
        /// <param name="accesstoken"></param>
        /// <param name="msg"></param>
        public static WeiXinErrResult WeiXinImUpdateChat(string accesstoken, WeiXinIMSendMessageUpdateChat msg)
        {
            // Same serialize, rewind and POST steps as chat creation, aimed at the update
            // endpoint.
            var settings = new JsonSerializerSettings();
            settings.NullValueHandling = NullValueHandling.Ignore;  //忽略null值
            var message = JsonConvert.SerializeObject(msg, settings);
            using (MemoryStream stream = new MemoryStream())
            {
                var data = Encoding.UTF8.GetBytes(message);
                stream.Write(data, 0, data.Length);
                stream.Seek(0, SeekOrigin.Begin);

                return JsonConvert.DeserializeObject<WeiXinErrResult>(HttpUtil.HttpPost(string.Format(UpdateChatUrl, accesstoken), stream));
            }
        }


        /// <summary>
        /// 退出群聊会话。
        /// </summary>
        /// <param name="accesstoken"></param>
        /// <param name="msg"></param>
        public static WeiXinErrResult WeiXinImQuitChat(string accesstoken, WeiXinIMSendMessageQuitChat msg)
        {
            // Same pattern again; the request body identifies the chat being left.
            var settings = new JsonSerializerSettings();
            settings.NullValueHandling = NullValueHandling.Ignore;  //忽略null值
            var message = JsonConvert.SerializeObject(msg, settings);
            using (MemoryStream stream = new MemoryStream())
            {
                var data = Encoding.UTF8.GetBytes(message);
                stream.Write(data, 0, data.Length);
                stream.Seek(0, SeekOrigin.Begin);

                return JsonConvert.DeserializeObject<WeiXinErrResult>(HttpUtil.HttpPost(string.Format(QuitChatUrl, accesstoken), stream));
            }
        }

        /// <summary>
        /// 消除会话红点。
        /// </summary>
        /// <param name="accesstoken"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        public static WeiXinErrResult WeiXinImSetClearChatNotify(string accesstoken, WeiXinIMSendMessageClearNotify msg)
        {
            // Same pattern, posting to the clear-notification endpoint.
            var settings = new JsonSerializerSettings();
            settings.NullValueHandling = NullValueHandling.Ignore;  //忽略null值
            var message = JsonConvert.SerializeObject(msg, settings);
            using (MemoryStream stream = new MemoryStream())
            {
                var data = Encoding.UTF8.GetBytes(message);
                stream.Write(data, 0, data.Length);
                stream.Seek(0, SeekOrigin.Begin);

                return JsonConvert.DeserializeObject<WeiXinErrResult>(HttpUtil.HttpPost(string.Format(ClearNotifyUrl, accesstoken), stream));
            }
        }

        /// <summary>
        /// 发送消息text
        /// </summary>
        /// <param name="accesstoken"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        public static WeiXinErrResult WeiXinImSendMessage(string accesstoken, WeiXinIMSendMessageText msg)
        {
            // The text, image and file overloads all post to the same send endpoint; the compiler
            // picks the overload from the declared type of msg, and the body format comes from
            // that type's serialization.
            var settings = new JsonSerializerSettings();
            settings.NullValueHandling = NullValueHandling.Ignore;  //忽略null值
            var message = JsonConvert.SerializeObject(msg, settings);
            using (MemoryStream stream = new MemoryStream())
            {
                var data = Encoding.UTF8.GetBytes(message);
                stream.Write(data, 0, data.Length);
                stream.Seek(0, SeekOrigin.Begin);

                return JsonConvert.DeserializeObject<WeiXinErrResult>(HttpUtil.HttpPost(string.Format(SendMessageUrl, accesstoken), stream));
            }
        }

        /// <summary>
        /// 发送消息image图片
        /// </summary>
        /// <param name="accesstoken"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        public static WeiXinErrResult  WeiXinImSendMessage(string accesstoken, WeiXinIMSendMessageImage msg)
        {
            var settings = new JsonSerializerSettings();
            settings.NullValueHandling = NullValueHandling.Ignore;  //忽略null值
            var message = JsonConvert.SerializeObject(msg, settings);
            using (MemoryStream stream = new MemoryStream())
            {
                var data = Encoding.UTF8.GetBytes(message);
                stream.Write(data, 0, data.Length);
                stream.Seek(0, SeekOrigin.Begin);

                return JsonConvert.DeserializeObject<WeiXinErrResult>(HttpUtil.HttpPost(string.Format(SendMessageUrl, accesstoken), stream));
            }
        }

        /// <summary>
        /// 发送消息file文件
        /// </summary>
        /// <param name="accesstoken"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        public static WeiXinErrResult WeiXinImSendMessage(string accesstoken, WeiXinIMSendMessageFile msg)
        {
            var settings = new JsonSerializerSettings();
            settings.NullValueHandling = NullValueHandling.Ignore;  //忽略null值
            var message = JsonConvert.SerializeObject(msg, settings);
            using (MemoryStream stream = new MemoryStream())
            {
                var data = Encoding.UTF8.GetBytes(message);
                stream.Write(data, 0, data.Length);
                stream.Seek(0, SeekOrigin.Begin);

                return JsonConvert.DeserializeObject<WeiXinErrResult>(HttpUtil.HttpPost(string.Format(SendMessageUrl, accesstoken), stream));
            }
        }

        /// <summary>
        /// 设置会话消息免打扰
        /// </summary>
        /// <param name="accesstoken"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        public static WeiXinIMSendMessageSetMuteErrResult WeiXinImSetMute(string accesstoken, WeiXinIMSendMessageSetMute msg)
        {
            // Same POST pattern, but the reply is parsed into a dedicated result type for the mute
            // setting rather than WeiXinErrResult.
            var settings = new JsonSerializerSettings();
            settings.NullValueHandling = NullValueHandling.Ignore;  //忽略null值
            var message = JsonConvert.SerializeObject(msg, settings);
            using (MemoryStream stream = new MemoryStream())
            {
                var data = Encoding.UTF8.GetBytes(message);
                stream.Write(data, 0, data.Length);
                stream.Seek(0, SeekOrigin.Begin);

                return JsonConvert.DeserializeObject<WeiXinIMSendMessageSetMuteErrResult>(HttpUtil.HttpPost(string.Format(SetMuteUrl, accesstoken), stream));
            }
        }


        #endregion
    }
}
