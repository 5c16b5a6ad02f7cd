using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace ZalvoLio.Frame.WeixinFWH
{
    /// <summary>
    /// 服务号接口的公用方法
    /// </summary>
    public static class WeiXinUtil
    {
        private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// 把 xml 反序列化成对象
        /// </summary>
        public static T DeserializeObjectFromXml<T>(string xml)
        {
            XmlSerializer xs = new XmlSerializer(typeof(T));
            // DTD processing is prohibited and there is no resolver, so the XML never pulls in
            // external entities or documents.
            var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
            using (var sr = new StringReader(xml))
            using (var reader = XmlReader.Create(sr, settings))
            {
                // Throws InvalidOperationException when the XML does not fit the shape of T.
                return (T)xs.Deserialize(reader);
            }
        }

        /// <summary>
        /// 取消息的 MsgType、Event，以及消息关键字：事件消息为 EventKey，否则为发送方 FromUserName
        /// </summary>
        public static void GetMsgTypeAndEvent(string xml, out string msgtype, out string eventName, out string msgkey)
        {
            XmlDocument doc = new XmlDocument();
            // As in DeserializeObjectFromXml, external resources are never resolved while loading.
            doc.XmlResolver = null;
            doc.LoadXml(xml);
            XmlElement root = doc.DocumentElement;
            msgtype = GetNodeText(root, "MsgType");
            eventName = GetNodeText(root, "Event");
            // Non-event messages have no EventKey. An empty EventKey also falls back to the
            // sender.
            msgkey = GetNodeText(root, "EventKey");
            if (string.IsNullOrEmpty(msgkey))
                msgkey = GetNodeText(root, "FromUserName");
        }

        private static string GetNodeText(XmlElement root, string name)
        {
            // Only direct children of the root are searched. A missing node yields null, not an
            // exception.
            XmlNode node = root == null ? null : root.SelectSingleNode(name);
            return node == null ? null : node.InnerText;
        }

        /// <summary>
        /// 当前的 UNIX 时间戳（秒）
        /// </summary>
        public static long GetUnixTimestamp()
        {
            return GetUnixTimestamp(DateTime.Now);
        }

        /// <summary>
        /// 时间的 UNIX 时间戳（秒）；未指明种类的时间按本地时间算
        /// </summary>
        public static long GetUnixTimestamp(DateTime time)
        {
            // An unspecified kind counts as local. For example, 08:00 local in UTC+8 becomes 00:00
            // UTC.
            DateTime utc = time.Kind == DateTimeKind.Utc ? time : DateTime.SpecifyKind(time, DateTimeKind.Local).ToUniversalTime();
            // The long cast truncates fractional seconds. Times before 1970 give negative values.
            return (long)(utc - UnixEpoch).TotalSeconds;
        }

        /// <summary>
        /// SHA1 摘要的小写十六进制（UTF-8）
        /// </summary>
        public static string SHA1HashCode(string str)
        {
            using (SHA1 sha = SHA1.Create())
            {
                // null hashes as the empty string, so this never throws on null.
                byte[] digest = sha.ComputeHash(Encoding.UTF8.GetBytes(str ?? ""));
                StringBuilder sb = new StringBuilder(digest.Length * 2);
                foreach (byte b in digest)
                    sb.Append(b.ToString("x2"));
                return sb.ToString();
            }
        }
    }
}
