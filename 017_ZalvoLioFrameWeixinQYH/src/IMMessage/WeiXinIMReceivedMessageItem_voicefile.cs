/*
 * Maps an "Item" element that carries only a media id.
 */
namespace ZalvoLio.Frame.WeixinQYH.IMMessage
{
     [System.Xml.Serialization.XmlRoot("Item")]
    public class WeiXinIMReceivedMessageItem_voicefile : WeiXinIMReceivedMessageItem
    {
        public string MediaId { get; set; }
    }
}
