/*
 * Turns an XML string back into an object of the given type with XmlSerializer, reversing
 * Utility.Object2Xml.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace ZalvoLio.Common.Util
{
    /// <summary>
    /// XML 反序列化（与 Utility.Object2Xml 相对）
    /// </summary>
    public static class XmlUtil
    {
        /// <summary>
        /// 把 XML 字符串反序列化为指定类型的对象
        /// </summary>
        public static object Deserialize(Type type, string xml)
        {
            // Null or empty text returns null instead of reaching the serializer.
            if (string.IsNullOrEmpty(xml))
                return null;
            using (StringReader reader = new StringReader(xml))
            {
                // The root element must match what XmlSerializer writes for this type.
                return new XmlSerializer(type).Deserialize(reader);
            }
        }
    }
}
