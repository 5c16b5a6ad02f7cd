using System;
using System.Globalization;

namespace ZalvoLio.Common.TypeConvert
{
    /// <summary>
    /// 数据库字段值类型转换.
    /// null, DBNull and blank text count as "no value" and give null; any other value is
    /// converted with the invariant culture, so text such as "12a" throws FormatException.
    /// </summary>
    public static class DbValueConvert
    {
        /// <summary>
        /// 值是否为空(null、DBNull或空白文本).
        /// </summary>
        public static bool IsEmpty(object value)
        {
            if (value == null || value is DBNull)
            {
                return true;
            }
            string text = value as string;
            return text != null && text.Trim().Length == 0;
        }

        /// <summary>
        /// 转换为字符串. null and DBNull give null; text is returned as stored (blank text stays blank).
        /// </summary>
        public static string ToString(object value)
        {
            if (value == null || value is DBNull)
            {
                return null;
            }
            return value.ToString();
        }

        /// <summary>
        /// 转换为可空整数. A decimal or double value is rounded by Convert.ToInt32 (to even).
        /// </summary>
        public static int? ToInt(object value)
        {
            if (IsEmpty(value)) return null;
            return Convert.ToInt32(Trim(value), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// 转换为可空无符号整数.
        /// </summary>
        public static uint? ToUInt(object value)
        {
            if (IsEmpty(value)) return null;
            return Convert.ToUInt32(Trim(value), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// 转换为可空长整数.
        /// </summary>
        public static long? ToLong(object value)
        {
            if (IsEmpty(value)) return null;
            return Convert.ToInt64(Trim(value), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// 转换为可空Decimal.
        /// </summary>
        public static decimal? ToDecimal(object value)
        {
            if (IsEmpty(value)) return null;
            return Convert.ToDecimal(Trim(value), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// 转换为可空Double.
        /// </summary>
        public static double? ToDouble(object value)
        {
            if (IsEmpty(value)) return null;
            return Convert.ToDouble(Trim(value), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// 转换为可空Float.
        /// </summary>
        public static float? ToFloat(object value)
        {
            if (IsEmpty(value)) return null;
            return Convert.ToSingle(Trim(value), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// 转换为可空布尔值. A bit column gives its value, a number gives true when it is not 0,
        /// and text may be "true"/"false" (any case) or a number.
        /// </summary>
        public static bool? ToBool(object value)
        {
            if (IsEmpty(value)) return null;
            string text = value as string;
            if (text != null)
            {
                bool b;
                if (bool.TryParse(text.Trim(), out b))
                {
                    return b;
                }
                return decimal.Parse(text.Trim(), NumberStyles.Number, CultureInfo.InvariantCulture) != 0;
            }
            return Convert.ToBoolean(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// 转换为可空日期. Text is parsed with the invariant culture, so "2020-03-05 14:20:00" and
        /// "2020/3/5" both read; a DateTimeOffset gives its clock time.
        /// </summary>
        public static DateTime? ToDateTime(object value)
        {
            if (IsEmpty(value)) return null;
            if (value is DateTimeOffset)
            {
                return ((DateTimeOffset)value).DateTime;
            }
            return Convert.ToDateTime(Trim(value), CultureInfo.InvariantCulture);
        }

        private static object Trim(object value)
        {
            string text = value as string;
            return text != null ? text.Trim() : value;
        }
    }
}
