/*
 * Handles WeChat service-account messaging in both directions. Outbound mass messaging posts UTF-8
 * JSON with null properties dropped to the mass-send endpoints; some of these throw on an error
 * reply and others return it. Inbound, LoadFromXml parses the callback XML. When the XML carries
 * an Encrypt element, it verifies the signature and AES-decrypts the payload, then pulls out the
 * message type, event and key. Passive replies serialize a message object under a bare <xml> root
 * and encrypt it through the app's WXBizMsgCrypt when an EncodingAESKey is set. The reply methods
 * reuse the timestamp and nonce of the incoming request's validate parameters.
 */
using ZalvoLio.Frame.Http;
using ZalvoLio.Frame.WeixinFWH.Model;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

using H = ZalvoLio.Frame.Http;

namespace ZalvoLio.Frame.WeixinFWH
{
    /// <summary>
    /// 微信消息管理类
    /// </summary>
    public class WeiXinMessageManager
    {
        #region 将素材库里的视频转换为群发视频消息
        /// <summary>
        /// This endpoint is on the file.api host, unlike the other message endpoints, which use
        /// api.weixin.qq.com.
        /// </summary>
        private const string conTransferVideoMaterial2SendAllMessageVideo = @"https://file.api.weixin.qq.com/cgi-bin/media/uploadvideo?access_token={0}";
        /// <summary>
        /// 将素材库里的视频转换为群发视频消息
        /// </summary>
        /// <param name="accesstoken"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public static ZalvoLio.Frame.WeixinFWH.Model.WeiXinSendAllMessageUploadMaterialResult TransferVideoMaterial2SendAllMessageVideo(string accesstoken, WeiXinUploadSendAllVideoMessage data)
        {
            JsonSerializerSettings setting = new JsonSerializerSettings();
            setting.NullValueHandling = NullValueHandling.Ignore;
            // Null fields of data are omitted, so only the video fields that were set are sent.
            string jsonstring = JsonConvert.SerializeObject(data, setting);

            using (MemoryStream post = new MemoryStream())
            {
                byte[] content = Encoding.UTF8.GetBytes(jsonstring);
                post.Write(content, 0, content.Length);
                post.Seek(0, SeekOrigin.Begin);
                string rmsg = H.HttpUtil.HttpPost(string.Format(conTransferVideoMaterial2SendAllMessageVideo, accesstoken), post);
                // An error reply throws with errmsg only; on success the reply is read as the
                // upload result.
                if (WeiXinErrResult.isErrResult(rmsg))
                {
                    throw new Exception(JsonConvert.DeserializeObject<WeiXinErrResult>(rmsg).errmsg);
                }
                return JsonConvert.DeserializeObject<ZalvoLio.Frame.WeixinFWH.Model.WeiXinSendAllMessageUploadMaterialResult>(rmsg);
            }
        }
        #endregion

        #region 微信消息群发
        #region 微信消息群发
        /// <summary>
        /// Mass send to all users or a group; the JSON body comes entirely from the data object.
        /// </summary>
        private const string conSendMessageToAll = @"https://api.weixin.qq.com/cgi-bin/message/mass/sendall?access_token={0}";
        /// <summary>
        /// 微信消息群发
        /// </summary>
        /// <param name="accesstoken"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public static ZalvoLio.Frame.WeixinFWH.Model.WeiXinSendAllMessageResult SendMessageToAll<T>(string accesstoken, T data) where T : WeiXinSendAllMessageBase
        {
            JsonSerializerSettings setting = new JsonSerializerSettings();
            setting.NullValueHandling = NullValueHandling.Ignore;
            // JsonConvert serializes the runtime type of data, so properties of the concrete
            // message subclass are included, not only those of WeiXinSendAllMessageBase.
            string jsonstring = JsonConvert.SerializeObject(data, setting);

            using (MemoryStream post = new MemoryStream())
            {
                byte[] content = Encoding.UTF8.GetBytes(jsonstring);
                post.Write(content, 0, content.Length);
                post.Seek(0, SeekOrigin.Begin);
                string rmsg = H.HttpUtil.HttpPost(string.Format(conSendMessageToAll, accesstoken), post);
                // Errors throw; a returned WeiXinSendAllMessageResult always comes from a
                // non-error reply.
                if (WeiXinErrResult.isErrResult(rmsg))
                {
                    throw new Exception(JsonConvert.DeserializeObject<WeiXinErrResult>(rmsg).errmsg);
                }
                return JsonConvert.DeserializeObject<ZalvoLio.Frame.WeixinFWH.Model.WeiXinSendAllMessageResult>(rmsg);
            }
        }
        #endregion
        #region 根据openid群发
        /// <summary>
        /// Targets users by openid list instead of to all users, and shares the result type with
        /// SendMessageToAll.
        /// </summary>
        private const string conSendMessageToOpendId = @"https://api.weixin.qq.com/cgi-bin/message/mass/send?access_token={0}";
        /// <summary>
        /// 根据openid群发
        /// </summary>
        /// <param name="accesstoken"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public static ZalvoLio.Frame.WeixinFWH.Model.WeiXinSendAllMessageResult SendMessageToOpenId<T>(string accesstoken, T data) where T : WeiXinSendOpenIdMessageBase
        {
            JsonSerializerSettings setting = new JsonSerializerSettings();
            setting.NullValueHandling = NullValueHandling.Ignore;
            // As in SendMessageToAll, the concrete subclass's properties are serialized.
            string jsonstring = JsonConvert.SerializeObject(data, setting);

            using (MemoryStream post = new MemoryStream())
            {
                byte[] content = Encoding.UTF8.GetBytes(jsonstring);
                post.Write(content, 0, content.Length);
                post.Seek(0, SeekOrigin.Begin);
                string rmsg = H.HttpUtil.HttpPost(string.Format(conSendMessageToOpendId, accesstoken), post);
                if (WeiXinErrResult.isErrResult(rmsg))
                {
                    throw new Exception(JsonConvert.DeserializeObject<WeiXinErrResult>(rmsg).errmsg);
                }
                return JsonConvert.DeserializeObject<ZalvoLio.Frame.WeixinFWH.Model.WeiXinSendAllMessageResult>(rmsg);
            }
        }
        #endregion
        #region 删除群发微信消息
        private const string conDelMessage = @"https://api.weixin.qq.com/cgi-bin/message/mass/delete?access_token={0}";
        /// <summary>
        /// 删除群发微信消息
        /// </summary>
        /// <param name="accesstoken"></param>
        /// <param name="msg_id"></param>
        /// <returns></returns>
        public static WeiXinErrResult DelMessage(string accesstoken, int msg_id)
        {
            // msg_id is an int and is serialized as a JSON number, for example {"msg_id":123}.
            var obj = new
            {
                msg_id = msg_id
            };

            JsonSerializerSettings setting = new JsonSerializerSettings();
            setting.NullValueHandling = NullValueHandling.Ignore;
            string jsonstring = JsonConvert.SerializeObject(obj, setting);

            using (MemoryStream post = new MemoryStream())
            {
                byte[] content = Encoding.UTF8.GetBytes(jsonstring);
                post.Write(content, 0, content.Length);
                post.Seek(0, SeekOrigin.Begin);
                string rmsg = H.HttpUtil.HttpPost(string.Format(conDelMessage, accesstoken), post);
                // The reply is not checked for an error and is returned as is.
                return JsonConvert.DeserializeObject<WeiXinErrResult>(rmsg);
            }
        }
        #endregion
        #region 预览群发消息
        private const string conPreviewMessage = @"https://api.weixin.qq.com/cgi-bin/message/mass/preview?access_token={0}";
        /// <summary>
        /// 预览群发消息
        /// </summary>
        /// <param name="accesstoken"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public static WeiXinErrResult PreviewMessage<T>(string accesstoken, T data) where T : WeiXinPreviewMessageBase
        {
            JsonSerializerSettings setting = new JsonSerializerSettings();
            setting.NullValueHandling = NullValueHandling.Ignore;
            // Preview uses the same serialize, rewind and post steps as mass sending, but returns
            // only the status result.
            string jsonstring = JsonConvert.SerializeObject(data, setting);

            using (MemoryStream post = new MemoryStream())
            {
                byte[] content = Encoding.UTF8.GetBytes(jsonstring);
                post.Write(content, 0, content.Length);
                post.Seek(0, SeekOrigin.Begin);
                string rmsg = H.HttpUtil.HttpPost(string.Format(conPreviewMessage, accesstoken), post);
                return JsonConvert.DeserializeObject<WeiXinErrResult>(rmsg);
            }
        }
        #endregion
        #region 查询群发消息发送状态
        private const string conQueryMessgaeStatus = @"https://api.weixin.qq.com/cgi-bin/message/mass/get?access_token={0}";
        /// <summary>
        /// 查询群发消息发送状态
        /// </summary>
        /// <param name="accesstoken"></param>
        /// <param name="msg_id"></param>
        /// <returns></returns>
        public static ZalvoLio.Frame.WeixinFWH.Model.WeiXinQueryMessageStatusResult QueryMessgaeStatus(string accesstoken, int msg_id)
        {
            // Same body shape as DelMessage: a single msg_id field.
            var obj = new
            {
                msg_id = msg_id
            };

            JsonSerializerSettings setting = new JsonSerializerSettings();
            setting.NullValueHandling = NullValueHandling.Ignore;
            string jsonstring = JsonConvert.SerializeObject(obj, setting);

            using (MemoryStream post = new MemoryStream())
            {
                byte[] content = Encoding.UTF8.GetBytes(jsonstring);
                post.Write(content, 0, content.Length);
                post.Seek(0, SeekOrigin.Begin);
                string rmsg = H.HttpUtil.HttpPost(string.Format(conQueryMessgaeStatus, accesstoken), post);
                // Deserialized without an error check, so an error reply gives a status object
                // with unset fields.
                return JsonConvert.DeserializeObject<WeiXinQueryMessageStatusResult>(rmsg);
            }
        }
        #endregion
        #endregion

        #region 服务号微信用户请求消息解析
        /// <summary>
        /// 服务号微信用户请求消息解析
        /// </summary>
        /// <param name="xml"></param>
        /// <param name="app"></param>
        /// <returns></returns>
        public static WeiXinAppCallBackInfo LoadFromXml(String xml, WeiXinFWHApp app, WeiXinAuthorizeValidateParam urlValidateParam)
        {
            string receivedXml = "";
            // First parses the outer envelope. A non-null Encrypt means the callback arrived in
            // encrypted mode.
            WeiXinAppCallBackInfo rootobj = WeiXinUtil.DeserializeObjectFromXml<WeiXinAppCallBackInfo>(xml);

            if (rootobj.Encrypt != null)
            {
                // The check covers the app token, the request's timestamp and nonce, and the
                // encrypted payload. A non-zero result means a mismatch, and the message is
                // rejected before any decryption.
                if (Tencent.WXBizMsgCrypt.VerifySignature(app.WeiXinAppToken, urlValidateParam.Timestamp, urlValidateParam.Nonce, rootobj.Encrypt, urlValidateParam.Signature) != 0)
                {
                    // The exception text echoes the signature, timestamp, nonce and ciphertext for
                    // diagnosis.
                    throw new Exception(string.Format("无法解析接收的消息：\n:Signature{0}\nTimestamp:{1}\nNonce:{2}\nmsg:{3}",
                        urlValidateParam.Signature, urlValidateParam.Timestamp, urlValidateParam.Nonce, rootobj.Encrypt));
                }
                string appID = "";
                // Decryption returns the inner plaintext XML and fills appID with the app id
                // carried inside the payload.
                receivedXml = Tencent.Cryptography.AES_decrypt(rootobj.Encrypt, app.WeiXinAppEncodingAESKey, ref appID);
                // A payload whose embedded app id differs from this app's configured id is
                // rejected even though its signature matched.
                if (appID != app.WeiXinAppID)
                {
                    throw new Exception(string.Format("无法解析接收的消息：\n:Signature{0}\nTimestamp:{1}\nNonce:{2}\nmsg:{3}",
                        urlValidateParam.Signature, urlValidateParam.Timestamp, urlValidateParam.Nonce, rootobj.Encrypt));
                }
            }
            else
            {
                // In plain mode the raw XML is used unchanged, and this method performs no
                // signature check on it.
                receivedXml = xml;
            }
            string msgtype;
            string eventName;
            string msgkey;
            // Type, event and key are read from the plaintext, so for encrypted messages they come
            // from the inner message, not the envelope.
            WeiXinUtil.GetMsgTypeAndEvent(receivedXml, out msgtype, out eventName, out msgkey);
            rootobj.EventName = eventName;
            rootobj.MsgType = msgtype;
            // The plaintext is kept so callers can deserialize it into the specific message type
            // indicated by MsgType.
            rootobj.MessageXml = receivedXml;
            rootobj.MessageKey = msgkey;
            return rootobj;
        }
        #endregion

        #region 服务号被动响应消息
        /// <summary>
        /// Serializes a reply object to the XML shape WeChat expects. The serializer output is
        /// reloaded into an XmlDocument, and its root's children are rewrapped in a bare
        /// &lt;xml&gt; root, which replaces the root element name the serializer chose. For
        /// example, &lt;SomeRoot ...&gt;&lt;ToUserName&gt;u&lt;/ToUserName&gt;&lt;/SomeRoot&gt;
        /// becomes &lt;xml&gt;&lt;ToUserName&gt;u&lt;/ToUserName&gt;&lt;/xml&gt;.
        /// </summary>
        private static string Message2Xml<T>(T obj) where T : WeiXinMessageBase
        {
            // obj.GetType() makes the serializer use the concrete reply type, so subclass fields
            // are written.
            XmlSerializer xs = new XmlSerializer(obj.GetType());
            using (var m = new MemoryStream())
            {
                XmlDocument xdoc = new XmlDocument();
                xs.Serialize(m, obj);
                // The stream is rewound after serializing so Load reads the document from its
                // start.
                m.Position = 0;
                xdoc.Load(m);
                return string.Format("<xml>{0}</xml>", xdoc.DocumentElement.InnerXml);
            }
        }
        /// <summary>
        /// 服务号被动响应图片消息
        /// </summary>
        /// <param name="app"></param>
        /// <param name="urlValidateParam"></param>
        /// <param name="messageobj"></param>
        /// <returns></returns>
        public static string SendPassivityMessage(WeiXinFWHApp app, WeiXinAuthorizeValidateParam urlValidateParam, WeiXinPassivityImageMessage messageobj)
        {
            var message = Message2Xml(messageobj);

            // With no EncodingAESKey configured, the plain XML is returned as the reply.
            if (string.IsNullOrEmpty(app.WeiXinAppEncodingAESKey))
            {
                return message;
            }

            string result = string.Empty;
            // Encryption reuses the incoming request's timestamp and nonce. A non-zero return code
            // means failure, and the encrypted reply is delivered through result.
            int rlt = app.WXBizMsgCrypt.EncryptMsg(message, urlValidateParam.Timestamp, urlValidateParam.Nonce, ref result);
            if (rlt != 0)
            {
                throw new Exception("加密微信消息发送错误");
            }
            return result;
        }

        /// <summary>
        /// 服务号被动响应图文消息
        /// </summary>
        /// <param name="app"></param>
        /// <param name="urlValidateParam"></param>
        /// <param name="messageobj"></param>
        /// <returns></returns>
        public static string SendPassivityMessage(WeiXinFWHApp app, WeiXinAuthorizeValidateParam urlValidateParam, WeiXinPassivityNewsMessage messageobj)
        {
            // ArticleCount is derived from Articles before serializing, so the caller need not set
            // it; for example, 3 articles give ArticleCount 3. A null Articles throws
            // NullReferenceException.
            messageobj.ArticleCount = messageobj.Articles.Count;
            var message = Message2Xml(messageobj);
            if (string.IsNullOrEmpty(app.WeiXinAppEncodingAESKey))
            {
                return message;
            }

            string result = string.Empty;
            int rlt = app.WXBizMsgCrypt.EncryptMsg(message, urlValidateParam.Timestamp, urlValidateParam.Nonce, ref result);
            if (rlt != 0)
            {
                throw new Exception("加密微信消息发送错误");
            }
            return result;
        }
        /// <summary>
        /// 服务号被动响应文本消息
        /// </summary>
        /// <param name="app"></param>
        /// <param name="urlValidateParam"></param>
        /// <param name="messageobj"></param>
        /// <returns></returns>
        public static string SendPassivityMessage(WeiXinFWHApp app, WeiXinAuthorizeValidateParam urlValidateParam, WeiXinPassivityTextMessage messageobj)
        {
            // Same as the other overloads: serialize, return plain text when no AES key is set,
            // otherwise encrypt.
            var message = Message2Xml(messageobj); if (string.IsNullOrEmpty(app.WeiXinAppEncodingAESKey))
            {
                return message;
            }

            string result = string.Empty;
            int rlt = app.WXBizMsgCrypt.EncryptMsg(message, urlValidateParam.Timestamp, urlValidateParam.Nonce, ref result);
            if (rlt != 0)
            {
                throw new Exception("加密微信消息发送错误");
            }
            return result;
        }
        /// <summary>
        /// 服务号被动响应视频消息
        /// </summary>
        /// <param name="app"></param>
        /// <param name="urlValidateParam"></param>
        /// <param name="messageobj"></param>
        /// <returns></returns>
        public static string SendPassivityMessage(WeiXinFWHApp app, WeiXinAuthorizeValidateParam urlValidateParam, WeiXinPassivityVideoMessage messageobj)
        {
            // The video reply follows the same serialize-then-optionally-encrypt steps.
            var message = Message2Xml(messageobj);
            if (string.IsNullOrEmpty(app.WeiXinAppEncodingAESKey))
            {
                return message;
            }

            string result = string.Empty;
            int rlt = app.WXBizMsgCrypt.EncryptMsg(message, urlValidateParam.Timestamp, urlValidateParam.Nonce, ref result);
            if (rlt != 0)
            {
                throw new Exception("加密微信消息发送错误");
            }
            return result;
        }
        /// <summary>
        /// 服务号被动响应语音消息
        /// </summary>
        /// <param name="app"></param>
        /// <param name="urlValidateParam"></param>
        /// <param name="messageobj"></param>
        /// <returns></returns> 
        public static string SendPassivityMessage(WeiXinFWHApp app, WeiXinAuthorizeValidateParam urlValidateParam, WeiXinPassivityVoiceMessage messageobj)
        {
            // The voice reply follows the same steps as the other reply types.
            var message = Message2Xml(messageobj);
            if (string.IsNullOrEmpty(app.WeiXinAppEncodingAESKey))
            {
                return message;
            }

            string result = string.Empty;
            int rlt = app.WXBizMsgCrypt.EncryptMsg(message, urlValidateParam.Timestamp, urlValidateParam.Nonce, ref result);
            if (rlt != 0)
            {
                throw new Exception("加密微信消息发送错误");
            }
            return result;
        }
        /// <summary>
        /// 服务号被动响应音乐消息
        /// </summary>
        /// <param name="app"></param>
        /// <param name="urlValidateParam"></param>
        /// <param name="messageobj"></param>
        /// <returns></returns>
        public static string SendPassivityMessage(WeiXinFWHApp app, WeiXinAuthorizeValidateParam urlValidateParam, WeiXinPassivityMusicMessage messageobj)
        {
            // The music reply is serialized first; encryption happens only when an AES key is
            // configured.
            var message = Message2Xml(messageobj);

            if (string.IsNullOrEmpty(app.WeiXinAppEncodingAESKey))
            {
                return message;
            }

            string result = string.Empty;
            int rlt = app.WXBizMsgCrypt.EncryptMsg(message, urlValidateParam.Timestamp, urlValidateParam.Nonce, ref result);
            if (rlt != 0)
            {
                throw new Exception("加密微信消息发送错误");
            }
            return result;
        }

        /// <summary>
        /// 服务号转发客服消息
        /// </summary>
        /// <param name="app"></param>
        /// <param name="urlValidateParam"></param>
        /// <param name="messageobj"></param>
        /// <returns></returns>
        public static string SendPassivityMessage(WeiXinFWHApp app, WeiXinAuthorizeValidateParam urlValidateParam, WeiXinTransferCustormServiceMessage messageobj)
        {
            // A transfer-to-customer-service reply uses the same XML wrapping and encryption path
            // as ordinary replies.
            var message = Message2Xml(messageobj);
            
            if (string.IsNullOrEmpty(app.WeiXinAppEncodingAESKey))
            {
                return message;
            }

            string result = string.Empty;
            int rlt = app.WXBizMsgCrypt.EncryptMsg(message, urlValidateParam.Timestamp, urlValidateParam.Nonce, ref result);
            if (rlt != 0)
            {
                // Any non-zero code from EncryptMsg becomes a generic Exception, and the numeric
                // code is not included.
                throw new Exception("加密微信消息发送错误");
            }
            return result;
        }
        #endregion
    }
}
