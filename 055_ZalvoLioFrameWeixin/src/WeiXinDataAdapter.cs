/*
 * Parses an XML document from a stream into a case-insensitive map of the root element's child
 * names and inner texts, then gives typed reads through TryGetValue. Values are stored as strings
 * and converted on demand by Convert. Convert tries, in order: direct assignment, Nullable
 * unwrapping, Type lookup, enum parsing, IConvertible change, Guid construction and finally
 * TypeDescriptor converters. Instances come only from Load because the constructor is private. Add
 * keeps the first value seen for a repeated key.
 */
namespace ZalvoLio.Frame.Weixin
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Text;
    using System.Reflection;
    using System.Xml;
    using System.Globalization;


    /// <summary>
    ///  响应Xml简易转换器
    /// </summary>
    public class WeiXinDataAdapter
    {
        /// <summary>
        /// Non-public constructors are included, so CreateInstance can also call private
        /// parameterless constructors.
        /// </summary>
        public static readonly BindingFlags InstanceFlag = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        private Dictionary<string, string> _dataAdapter;

        /// <summary>
        /// Only integral type codes count. Decimal, Double, Single, Char and Boolean return false,
        /// so Enum.ToObject below is reached only for integral inputs.
        /// </summary>
        private static bool isNumeric(object value)
        {
            switch (System.Convert.GetTypeCode(value))
            {
                case TypeCode.Byte:
                case TypeCode.SByte:
                case TypeCode.UInt16:
                case TypeCode.UInt32:
                case TypeCode.UInt64:
                case TypeCode.Int16:
                case TypeCode.Int32:
                case TypeCode.Int64:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Selects the constructor whose parameter types exactly match the runtime types of the
        /// given arguments, then invokes it with them.
        /// </summary>
        private static object CreateInstance(Type t, params object[] os)
        {
            Type[] types = new Type[os.Length];
            for (int i = 0; i < os.Length; i++)
            {
                types[i] = os[i].GetType();
            }
            return t.GetConstructor(InstanceFlag, null, types, null).Invoke(os);
        }

        private static object CreateInstance(Type t)
        {
            // Value types get their default value from Activator, for example 0 for int; reference
            // types go through their parameterless constructor.
            return t.IsValueType ? Activator.CreateInstance(t) : CreateInstance(t, new object[0]);
        }

        private static object Convert(object initialValue, CultureInfo culture, Type targetType)
        {
            if (targetType == null)
                throw new Exception("类型类型不能为null");
            if (initialValue == null)
                return targetType.IsValueType ? CreateInstance(targetType) : initialValue;
            // An empty string also becomes the default for a value type: "" converted to int gives
            // 0, not a format error.
            if (initialValue is string && ((string)initialValue).Length == 0 && targetType.IsValueType)
                return CreateInstance(targetType);
            if (initialValue == DBNull.Value)
                return initialValue;
            Type sourceType = initialValue.GetType();
            if (targetType == sourceType || targetType.IsAssignableFrom(sourceType))
                return initialValue;
            // For a Nullable target the underlying type is used, so "5" converted to int? goes
            // through int and yields 5.
            if (targetType.IsGenericType && targetType.GetGenericTypeDefinition() == typeof(Nullable<>))
            {
                targetType = Nullable.GetUnderlyingType(targetType);
            }
            if (targetType == sourceType || targetType.IsAssignableFrom(sourceType))
                return initialValue;
            // A string naming a type is resolved with Type.GetType, which throws if the type is
            // not found.
            if (initialValue is string && typeof(Type).IsAssignableFrom(targetType))
                return Type.GetType((string)initialValue, true);
            if (targetType.IsInterface || targetType.IsGenericTypeDefinition || targetType.IsAbstract)
            {
                throw new ArgumentException("参数类型错误");
            }
            if (initialValue is IConvertible && typeof(IConvertible).IsAssignableFrom(targetType))
            {
                if (targetType.IsEnum)
                {
                    // Strings are parsed ignoring case, so "TEXT" gives ResponseMsgType.text.
                    // Integral inputs map by value, so 2 gives image. Other inputs fall through to
                    // ChangeType.
                    if (initialValue is string)
                        return Enum.Parse(targetType, initialValue.ToString(), true);
                    else if (isNumeric(initialValue))
                        return Enum.ToObject(targetType, initialValue);
                }
                return System.Convert.ChangeType(initialValue, targetType, culture);
            }
            else if (initialValue is string && targetType == typeof(Guid))
                return new Guid((string)initialValue);
            // Last resort: the source type's converter is tried first, then the target type's
            // converter.
            TypeConverter tc = TypeDescriptor.GetConverter(sourceType);

            if (tc != null && tc.CanConvertTo(targetType))
            {
                return tc.ConvertTo(null, culture, initialValue, targetType);
            }
            tc = TypeDescriptor.GetConverter(targetType);
            if (tc != null && tc.CanConvertFrom(sourceType))
            {
                return tc.ConvertFrom(null, culture, initialValue);
            }
            // Null means no conversion was found; TryGetValue then keeps its default.
            return null;
        }

        public static object Convert(object initialValue, Type targetType)
        {
            // The invariant culture makes parsing independent of machine locale, so "1.5" to
            // double gives 1.5 everywhere.
            return Convert(initialValue, CultureInfo.InvariantCulture, targetType);
        }

        /// <summary>
        ///  将UTF-8流转换成适配器
        /// </summary>
        /// <param name="input">
        ///  UTF-8流
        /// </param>
        /// <returns>
        ///  响应适配器
        /// </returns>
        public static WeiXinDataAdapter Load(Stream input)
        {
            XmlDocument doc = new XmlDocument();
            // With no resolver, external resources referenced by the document are not fetched.
            doc.XmlResolver = null;
            doc.Load(input);
            WeiXinDataAdapter dataAdapter = new WeiXinDataAdapter();

            // Only direct children of the root become entries. A nested element yields one entry
            // holding its concatenated inner text, and <xml><MsgType>text</MsgType></xml> gives
            // key MsgType with value "text".
            foreach (XmlNode node in doc.DocumentElement.ChildNodes)
            {
                dataAdapter.Add(node.Name, node.InnerText);
            }
            return dataAdapter;
        }

        private WeiXinDataAdapter()
        {
            // Keys ignore case, so "msgtype" and "MsgType" refer to the same entry.
            _dataAdapter = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        }

        public void Add(string key, string value)
        {
            // A repeated key is ignored, so the first occurrence wins.
            if (!_dataAdapter.ContainsKey(key))
                _dataAdapter.Add(key, value);
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            foreach (var key in _dataAdapter.Keys)
            {
                sb.AppendLine(string.Format("{0}:{1}",key,_dataAdapter[key]));
            }
            return sb.ToString();

        }

        /// <summary>
        ///  尝试获取指定泛型类型的值
        /// </summary>
        /// <typeparam name="T">指定的泛型类型</typeparam>
        /// <param name="key">需要获取的值得键</param>
        /// <param name="defaultvalue">获取该泛型类型的默认值</param>
        /// <returns>
        ///  存放改键的返回值
        /// </returns>
        public T TryGetValue<T>(string key, T defaultvalue)
        {
            // A missing key returns the caller's default without attempting any conversion.
            if (!_dataAdapter.ContainsKey(key))
                return defaultvalue;
            T t = defaultvalue;
            object initialValue = _dataAdapter[key];
            if (initialValue != null)
            {
                try
                {
                    // With a stored value of "123" and T int, ChangeType gives 123. With "abc",
                    // the FormatException is swallowed below and the default is returned.
                    object converted = Convert(initialValue, typeof(T));
                    // A null conversion result leaves the default in place.
                    if (converted != null) t = (T)converted;
                }
                catch (Exception)
                {
                }
            }
            return t;

        }

    }
}
