using System.Xml.Serialization;

namespace ZalvoLio.Frame.WeixinFWH.Model
{
    /// <summary>
    /// 消息回调-加密消息体
    /// </summary>
    [XmlRoot("xml")]
    public class WeiXinAppCallBackInfo
    {
        /// <summary>
        /// 接收方
        /// </summary>
        public string ToUserName { get; set; }

        /// <summary>
        /// 加密后的消息
        /// </summary>
        public string Encrypt { get; set; }

        /// <summary>
        /// 消息类型
        /// </summary>
        [XmlIgnore]
        public string MsgType { get; set; }

        /// <summary>
        /// 事件名称
        /// </summary>
        [XmlIgnore]
        public string EventName { get; set; }

        /// <summary>
        /// 消息KEY
        /// </summary>
        [XmlIgnore]
        public string MessageKey { get; set; }

        /// <summary>
        /// 消息XML
        /// </summary>
        [XmlIgnore]
        public string MessageXml { get; set; }

        /// <summary>
        /// 逻辑ID
        /// </summary>
        [XmlIgnore]
        public int LogicID { get; set; }
    }
}
