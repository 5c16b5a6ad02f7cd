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

        /// <summary>
        /// 按属性名给对象赋值，属性的 set 可以是非公开的（如消息类只在构造时设定的 msgtype）；
        /// 值按属性类型转换（枚举按名称解析）。没有该属性时抛出 ArgumentException。
        /// </summary>
        public static void SetValueByRef(object obj, string propertyName, object value)
        {
            var property = obj.GetType().GetProperty(propertyName, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
            if (property == null)
            {
                throw new System.ArgumentException(propertyName);
            }
            object converted = value;
            if (value != null && !property.PropertyType.IsInstanceOfType(value))
            {
                System.Type target = System.Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                converted = target.IsEnum ? System.Enum.Parse(target, value.ToString(), true) : System.Convert.ChangeType(value, target);
            }
            property.SetValue(obj, converted, null);
        }

        /// <summary>
        /// 列表转换: each item cast to TOut (the mobile map's entity lists).
        /// </summary>
        public static System.Collections.Generic.List<TOut> ToList<TIn, TOut>(System.Collections.Generic.IEnumerable<TIn> list)
        {
            var result = new System.Collections.Generic.List<TOut>();
            foreach (TIn item in list)
            {
                result.Add((TOut)(object)item);
            }
            return result;
        }
    }
}
