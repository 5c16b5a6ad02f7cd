/*
 * Maps the outer "xml" element of an incoming IM packet: the Encrypt text plus the recipient and
 * agent type.
 */
namespace ZalvoLio.Frame.WeixinQYH.IMMessage
{
      [System.Xml.Serialization.XmlRoot("xml")]
    public class WeiXinIMReceivedOrignalMessage
    {
        public string Encrypt { get; set; }

        public string ToUserName { get; set; }
        public string AgentType { get; set; }
    }


}
