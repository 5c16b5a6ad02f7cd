using System.IO;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace ZalvoLio.Common.Util
{
    /// <summary>
    /// 通用工具.
    /// </summary>
    public static class Utility
    {
        /// <summary>
        /// 深层克隆: a DataContractSerializer round trip of the object's own type, so [DataContract]
        /// types copy their [DataMember]s, [Serializable] types their fields and plain types their
        /// public read-write properties; null gives null.
        /// </summary>
        public static object DeepClone(object obj)
        {
            if (obj == null)
            {
                return null;
            }
            DataContractSerializer serializer = new DataContractSerializer(obj.GetType());
            using (MemoryStream stream = new MemoryStream())
            {
                serializer.WriteObject(stream, obj);
                stream.Position = 0;
                return serializer.ReadObject(stream);
            }
        }

        /// <summary>
        /// 对象序列化为XML字符串: an XmlSerializer of T (public read-write members) written to a
        /// string, so the declaration says utf-16, which SQL Server reads from an nvarchar
        /// parameter; null gives null.
        /// </summary>
        public static string Object2Xml<T>(T obj)
        {
            if (obj == null)
            {
                return null;
            }
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            using (StringWriter writer = new StringWriter())
            {
                serializer.Serialize(writer, obj);
                return writer.ToString();
            }
        }
    }
}
