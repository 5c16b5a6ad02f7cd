/*
 * Sends app messages to members as JSON and handles the app's callback: it verifies and decrypts
 * incoming XML and builds encrypted passive replies. Incoming and outgoing callback XML both use
 * the app's token, EncodingAESKey and CorpID from WeiXinApp, with the timestamp and nonce taken
 * from the request's WeiXinAuthorizeValidateParam.
 */
using ZalvoLio.Frame.Http;
using ZalvoLio.Frame.WeixinQYH.Model;
using Newtonsoft.Json;
using System.IO;
using System.Text;

namespace ZalvoLio.Frame.WeixinQYH
{
    /// <summary>
    /// 企业号应用消息：向成员发送应用消息（文本、图文、图片、文件等 WeiXinSendMessage 的子类）。
    /// 发送方式与 WeiXinIMManager 的会话消息相同，只是接口地址为 message/send，返回带不合法成员列表的结果。
    /// </summary>
    public static class WeiXinAppMessageManager
    {
        private const string SendMessageUrl = @"https://qyapi.weixin.qq.com/cgi-bin/message/send?access_token={0}";

        /// <summary>
        /// 发送应用消息
        /// </summary>
        /// <param name="accesstoken">应用的 AccessToken</param>
        /// <param name="msg">消息（按其实际类型序列化，忽略 null 值）</param>
        public static WeiXinSendMessageErrResult SendMessage(string accesstoken, WeiXinSendMessage msg)
        {
            var settings = new JsonSerializerSettings();
            settings.NullValueHandling = NullValueHandling.Ignore;
            // Serializing with the runtime type writes the subclass's own fields, and skipping
            // nulls leaves unset optional fields out of the body.
            var message = JsonConvert.SerializeObject(msg, msg.GetType(), settings);
            using (MemoryStream stream = new MemoryStream())
            {
                var data = Encoding.UTF8.GetBytes(message);
                stream.Write(data, 0, data.Length);
                // Rewinding after the write lets HttpPost read the body from its first byte;
                // without it the stream would be read from its end and send nothing.
                stream.Seek(0, SeekOrigin.Begin);
                return JsonConvert.DeserializeObject<WeiXinSendMessageErrResult>(HttpUtil.HttpPost(string.Format(SendMessageUrl, accesstoken), stream));
            }
        }
    

        /// <summary>
        /// 应用回调消息解析: the signature over the encrypted payload must verify against the app
        /// token before the payload is decrypted; MsgType, Event and EventKey (else FromUserName)
        /// are read from the decrypted XML.
        /// </summary>
        public static WeiXinAppCallBackInfo LoadFromXml(string xml, WeiXinApp app, WeiXinAuthorizeValidateParam urlValidateParam)
        {
            WeiXinAppCallBackInfo rootobj = WeiXinUtil.DeserializeObjectFromXml<WeiXinAppCallBackInfo>(xml);
            // Verification runs on the still-encrypted payload, and any nonzero code ends the call
            // before decryption is tried.
            if (Tencent.WXBizMsgCrypt.VerifySignature(app.AppInfo.WeiXinAppToken, urlValidateParam.Timestamp, urlValidateParam.Nonce, rootobj.Encrypt, urlValidateParam.Signature) != 0)
            {
                throw new System.Exception(string.Format("无法解析接收的消息：\n:Signature{0}\nTimestamp:{1}\nNonce:{2}\nmsg:{3}", urlValidateParam.Signature, urlValidateParam.Timestamp, urlValidateParam.Nonce, rootobj.Encrypt));
            }
            string recievedXml = Tencent.Cryptography.AES_decrypt(rootobj.Encrypt, app.AppInfo.WeiXinAppEncodingAESKey, app.AppInfo.WeiXinCorID);
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            // With no resolver, external resources referenced by the decrypted XML are not fetched
            // while loading.
            doc.XmlResolver = null;
            doc.LoadXml(recievedXml);
            rootobj.MsgType = NodeText(doc, "MsgType");
            rootobj.EventName = NodeText(doc, "Event");
            // NodeText gives null for a missing or empty element, so an empty EventKey also falls
            // back to FromUserName.
            rootobj.MessageKey = NodeText(doc, "EventKey") ?? NodeText(doc, "FromUserName");
            rootobj.MessageXml = recievedXml;
            return rootobj;
        }

        private static string NodeText(System.Xml.XmlDocument doc, string name)
        {
            System.Xml.XmlNode node = doc.DocumentElement.SelectSingleNode(name);
            // An element holding only whitespace is not empty by this test and its text is
            // returned as is.
            return node == null || node.InnerText == string.Empty ? null : node.InnerText;
        }

        /// <summary>
        /// 被动响应消息: the reply as &lt;xml&gt;, encrypted with the app's key for the request's
        /// timestamp and nonce.
        /// </summary>
        public static string SendPassivityMessage<T>(WeiXinApp app, WeiXinAuthorizeValidateParam urlValidateParam, T messageobj) where T : WeiXinMessageBase
        {
            WeiXinPassivityNewsMessage news = messageobj as WeiXinPassivityNewsMessage;
            if (news != null)
            {
                // ArticleCount is filled from the list just before serializing, so the count sent
                // matches the articles sent.
                news.ArticleCount = news.Articles.Count;
            }
            System.Xml.Serialization.XmlSerializer xs = new System.Xml.Serialization.XmlSerializer(messageobj.GetType());
            string message;
            using (var m = new MemoryStream())
            {
                System.Xml.XmlDocument xdoc = new System.Xml.XmlDocument();
                xs.Serialize(m, messageobj);
                m.Position = 0;
                xdoc.Load(m);
                // Only the serializer's root element is replaced, whatever it is named: its
                // children are wrapped in a plain xml element, e.g. a root with ToUserName and
                // MsgType children becomes
                // <xml><ToUserName>…</ToUserName><MsgType>…</MsgType></xml>.
                message = string.Format("<xml>{0}</xml>", xdoc.DocumentElement.InnerXml);
            }
            string result = string.Empty;
            // A nonzero return from EncryptMsg means there is no usable reply, so the call throws
            // instead of returning the empty string.
            if (app.WXBizMsgCrypt.EncryptMsg(message, urlValidateParam.Timestamp, urlValidateParam.Nonce, ref result) != 0)
            {
                throw new System.Exception("加密微信消息发送错误");
            }
            return result;
        }
    }
}
