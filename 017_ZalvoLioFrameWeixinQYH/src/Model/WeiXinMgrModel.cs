/*
 * Configuration and callback models for one application. WeiXinAppInfo gathers the application's
 * identity, token, AES key, corp id, secret and the IWeiXinAccessTokenReader that supplies its
 * access token. WeiXinAppCallBackInfo is filled by XmlSerializer from the outer "xml" element of a
 * callback. Only ToUserName, AgentID and Encrypt come from the XML; the members marked XmlIgnore
 * keep their defaults until code sets them. WeiXinAsyncTaskCallBackInfo holds the url, token and
 * encodingaeskey used for async task callbacks.
 */
using System;

namespace ZalvoLio.Frame.WeixinQYH.Model
{
    /// <summary>
    /// Because of [Serializable], runtime serialization of this class also serializes the object
    /// assigned to WeiXinAccessTokenReader. That implementation must therefore be serializable too.
    /// </summary>
    [Serializable]
    public class WeiXinAppInfo
    {

        /// <summary>
        /// 是否是企业号
        /// </summary>
        private bool m_isQYWeiXin = false;
        /// <summary>
        /// The explicit backing field starts as false, which is the same as a bool's default.
        /// </summary>
        public bool isQyWeiXin
        {
            get
            {
                return m_isQYWeiXin;
            }
            set
            {
                m_isQYWeiXin = value;
            }
        }

        /// <summary>
        /// 应用类型
        /// </summary>
        public AppType WeiXinAppType { get; set; }
               
        /// <summary>
        /// 应用名称
        /// </summary>
        public string WeiXinAppName { get; set; }

        /// <summary>
        /// 应用描述
        /// </summary>
        public string WeiXinAppDesscription { get; set; }

        /// <summary>
        /// 应用Token
        /// </summary>
        public string WeiXinAppToken { get; set; }

        /// <summary>
        /// 应用EncodingAESKey
        /// </summary>
        public string WeiXinAppEncodingAESKey { get; set; }

        /// <summary>
        /// 应用逻辑
        /// </summary>
        public string WeiXinAppLogic { get; set; }

        /// <summary>
        /// 通用api AccessToken实现方式
        /// </summary>
       
        public IWeiXinAccessTokenReader WeiXinAccessTokenReader { get; set; }

        /// <summary>
        /// 微信企业ID
        /// </summary>
        public string WeiXinCorID { get; set; }

        /// <summary>
        /// 微信应用Secret
        /// </summary>
        public string WeiXinAppSecret { get; set; }

        /// <summary>
        /// 微信应用ID
        /// </summary>
        public int WeiXinAppID { get; set; }
    }

    /// <summary>
    /// MsgType, EventName, MessageKey, MessageXml and LogicID stay null or 0 after deserialization,
    /// because they are never read from the XML.
    /// </summary>
    [System.Xml.Serialization.XmlRoot("xml")]
    public class WeiXinAppCallBackInfo
    {
        public string ToUserName { get; set; }

        /// <summary>
        /// AgentID is a string here, whereas the message classes use an int AgentID.
        /// </summary>
        public string AgentID { get; set; }

        /// <summary>
        /// 加密内容
        /// </summary>
        public string Encrypt { get; set; }

        /// <summary>
        /// 消息类型Text、Image、Voice、Video、Location、Link、Event
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public string MsgType { get; set; }

        /// <summary>
        /// 事件类型Event、change_contact
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public string EventName { get; set; }
        /// <summary>
        /// 消息关键字，根据消息类型不同，可能是账户ID或Event
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public string MessageKey { get; set; }

        /// <summary>
        /// 消息XML内容
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public string MessageXml { get; set; }

        /// <summary>
        /// 逻辑ID
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public int LogicID { get; set; }
    }

    /// <summary>
    /// No attributes: a plain container for the three callback settings.
    /// </summary>
    public class WeiXinAsyncTaskCallBackInfo
    {
        public string url { get; set; }

        public string token { get; set; }

        public string encodingaeskey { get; set; }
    }
}
