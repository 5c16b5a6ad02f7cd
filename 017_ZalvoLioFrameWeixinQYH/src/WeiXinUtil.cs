/*
 * Shared helpers for the corp API: XML deserialization with DTDs refused, UNIX time conversions, a
 * SHA1 hex digest, and random alphanumeric strings for callback tokens and AES keys.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace ZalvoLio.Frame.WeixinQYH
{
    /// <summary>
    /// 企业号接口的公用方法
    /// </summary>
    public static class WeiXinUtil
    {
        private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        private const string KeyChars = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";

        /// <summary>
        /// 把 xml 反序列化成对象
        /// </summary>
        public static T DeserializeObjectFromXml<T>(string xml)
        {
            XmlSerializer xs = new XmlSerializer(typeof(T));
            // With DtdProcessing.Prohibit, input carrying a DTD makes the reader throw rather than
            // being processed.
            var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
            using (var sr = new StringReader(xml))
            using (var reader = XmlReader.Create(sr, settings))
            {
                return (T)xs.Deserialize(reader);
            }
        }

        /// <summary>
        /// 按 XPath 取节点
        /// </summary>
        public static XmlNodeList GetXmlNodes(XmlDocument doc, string xpath)
        {
            return doc.SelectNodes(xpath);
        }

        /// <summary>
        /// 当前的 UNIX 时间戳（秒）
        /// </summary>
        public static long GetUnixTimestamp()
        {
            // The cast truncates toward zero: 12.9 seconds since the epoch gives 12.
            return (long)(DateTime.UtcNow - UnixEpoch).TotalSeconds;
        }

        /// <summary>
        /// 微信的 UNIX 时间戳（秒）换算成本地时间
        /// </summary>
        public static DateTime ConvertWeiXinDateTime2Net(long createTime)
        {
            // The seconds are added in UTC and only then shifted to the machine's time zone; 0
            // gives the epoch in local time.
            return UnixEpoch.AddSeconds(createTime).ToLocalTime();
        }

        /// <summary>
        /// SHA1 摘要的小写十六进制（UTF-8）
        /// </summary>
        public static string SHA1HashCode(string str)
        {
            using (SHA1 sha = SHA1.Create())
            {
                // A null input is hashed as the empty string.
                byte[] digest = sha.ComputeHash(Encoding.UTF8.GetBytes(str ?? ""));
                StringBuilder sb = new StringBuilder(digest.Length * 2);
                foreach (byte b in digest)
                    sb.Append(b.ToString("x2"));
                return sb.ToString();
            }
        }

        /// <summary>
        /// 新的回调 EncodingAESKey：43位字母数字
        /// </summary>
        public static string GetAppAESKey()
        {
            return RandomString(43);
        }

        /// <summary>
        /// 新的回调 Token：32位字母数字
        /// </summary>
        public static string GetAppToken()
        {
            return RandomString(32);
        }

        private static string RandomString(int length)
        {
            byte[] bytes = new byte[length];
            // The bytes come from a cryptographic generator rather than System.Random.
            using (var rng = new RNGCryptoServiceProvider())
            {
                rng.GetBytes(bytes);
            }
            StringBuilder sb = new StringBuilder(length);
            foreach (byte b in bytes)
                sb.Append(KeyChars[b % KeyChars.Length]);
            return sb.ToString();
        }
    }
}
