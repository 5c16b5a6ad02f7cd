/*
 * Holds message-polling settings read from an XML attribute; the value is 30 when the attribute is
 * absent.
 */
using System.Xml.Serialization;

namespace ZalvoLio.Frame.Config
{
    public class MessageConfigInfo
    {
        private int m_CheckNewMsgInterval = 30;
        [XmlAttribute]
        public int CheckNewMsgInterval
        {
            get { return m_CheckNewMsgInterval; }
            set { m_CheckNewMsgInterval = value; }
        }
    }
}
