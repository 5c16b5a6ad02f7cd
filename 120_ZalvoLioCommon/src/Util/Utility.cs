using System.IO;
using System.Runtime.Serialization;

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
    }
}
