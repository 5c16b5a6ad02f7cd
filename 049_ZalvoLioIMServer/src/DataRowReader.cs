namespace ZalvoLio.IMServer
{
    using System;
    using System.Data;

    /// <summary>
    /// DataRow扩展.
    /// </summary>
    public static class DataRowReader
    {
        /// <summary>
        /// 检查<see cref="DataTable"/>是否可迭代(不为null，不为空).
        /// </summary>
        /// <param name="dt">要检查的<see cref="DataTable"/>.</param>
        /// <returns>可迭代返回True，否则返回False.</returns>
        public static bool IsNotNullOrEmpty(this DataTable dt)
        {
            return dt != null && dt.Rows.Count > 0;
        }

        /// <summary>
        /// Null row, a column missing from the table, DBNull and a null value all count as absent,
        /// so every reader returns its default instead of throwing.
        /// </summary>
        private static bool IsNull(DataRow row, string filedName)
        {
            return row == null || row.Table.Columns.Contains(filedName) == false || row[filedName] == DBNull.Value || row[filedName] == null;
        }

        /// <summary>
        /// A DateTime value is taken as is; any other value is parsed from its text.
        /// </summary>
        private static bool TryReadDateTime(object value, out DateTime dt)
        {
            if (value is DateTime)
            {
                dt = (DateTime)value;
                return true;
            }

            return DateTime.TryParse(value.ToString(), out dt);
        }

        /// <summary>
        /// 读取Int类型值.
        /// </summary>
        /// <param name="dr">DataRow对象.</param>
        /// <param name="filedName">字段名.</param>
        /// <returns>转换成的值.</returns>
        public static int ReadInt(this DataRow dr, string filedName)
        {
            // Absent values read as 0; a value that is present but not numeric still throws from
            // Convert.ToInt32.
            int value = 0;
            if (IsNull(dr, filedName) == false)
            {
                value = Convert.ToInt32(dr[filedName]);
            }

            return value;
        }

        /// <summary>
        /// 读取可空Int类型值.
        /// </summary>
        /// <param name="dr">DataRow对象.</param>
        /// <param name="filedName">字段名.</param>
        /// <returns>转换成的值.</returns>
        public static int? ReadIntNullable(this DataRow dr, string filedName)
        {
            int? value = null;
            if (IsNull(dr, filedName) == false)
            {
                value = Convert.ToInt32(dr[filedName]);
            }

            return value;
        }

        /// <summary>
        /// 读取Long类型值.
        /// </summary>
        /// <param name="dr">DataRow对象.</param>
        /// <param name="filedName">字段名.</param>
        /// <returns>转换成的值.</returns>
        public static long ReadLong(this DataRow dr, string filedName)
        {
            long value = 0;
            if (IsNull(dr, filedName) == false)
            {
                value = Convert.ToInt64(dr[filedName]);
            }

            return value;
        }

        /// <summary>
        /// 读取可空Long类型值.
        /// </summary>
        /// <param name="dr">DataRow对象.</param>
        /// <param name="filedName">字段名.</param>
        /// <returns>转换成的值.</returns>
        public static long? ReadLongNullable(this DataRow dr, string filedName)
        {
            long? value = null;
            if (IsNull(dr, filedName) == false)
            {
                value = Convert.ToInt64(dr[filedName]);
            }

            return value;
        }

        /// <summary>
        /// 读取Decimal类型值.
        /// </summary>
        /// <param name="dr">DataRow对象.</param>
        /// <param name="filedName">字段名.</param>
        /// <returns>转换成的值.</returns>
        public static decimal ReadDecimal(this DataRow dr, string filedName)
        {
            decimal value = 0;
            if (IsNull(dr, filedName) == false)
            {
                value = Convert.ToDecimal(dr[filedName]);
            }

            return value;
        }

        /// <summary>
        /// 读取可空Decimal类型值.
        /// </summary>
        /// <param name="dr">DataRow对象.</param>
        /// <param name="filedName">字段名.</param>
        /// <returns>转换成的值.</returns>
        public static decimal? ReadDecimalNullable(this DataRow dr, string filedName)
        {
            decimal? value = null;
            if (IsNull(dr, filedName) == false)
            {
                value = Convert.ToDecimal(dr[filedName]);
            }

            return value;
        }

        /// <summary>
        /// 读取Double类型值.
        /// </summary>
        /// <param name="dr">DataRow对象.</param>
        /// <param name="filedName">字段名.</param>
        /// <returns>转换成的值.</returns>
        public static double ReadDouble(this DataRow dr, string filedName)
        {
            double value = 0;
            if (IsNull(dr, filedName) == false)
            {
                value = Convert.ToDouble(dr[filedName]);
            }

            return value;
        }

        /// <summary>
        /// 读取可空Double类型值.
        /// </summary>
        /// <param name="dr">DataRow对象.</param>
        /// <param name="filedName">字段名.</param>
        /// <returns>转换成的值.</returns>
        public static double? ReadDoubleNullable(this DataRow dr, string filedName)
        {
            double? value = null;
            if (IsNull(dr, filedName) == false)
            {
                value = Convert.ToDouble(dr[filedName]);
            }

            return value;
        }

        /// <summary>
        /// 读取Boolean类型值.
        /// </summary>
        /// <param name="dr">DataRow对象.</param>
        /// <param name="filedName">字段名.</param>
        /// <returns>转换成的值.</returns>
        public static bool ReadBoolean(this DataRow dr, string filedName)
        {
            // The value is read as an integer, so a bit column gives true for any non-zero value;
            // a string such as "true" fails Convert.ToInt32 and throws.
            bool value = false;
            if (IsNull(dr, filedName) == false)
            {
                value = Convert.ToInt32(dr[filedName]) != 0;
            }

            return value;
        }

        /// <summary>
        /// 读取可空Boolean类型值.
        /// </summary>
        /// <param name="dr">DataRow对象.</param>
        /// <param name="filedName">字段名.</param>
        /// <returns>转换成的值.</returns>
        public static bool? ReadBooleanNullable(this DataRow dr, string filedName)
        {
            bool? value = null;
            if (IsNull(dr, filedName) == false)
            {
                value = Convert.ToInt32(dr[filedName]) != 0;
            }

            return value;
        }

        /// <summary>
        /// 读取Byte类型值.
        /// </summary>
        /// <param name="dr">DataRow对象.</param>
        /// <param name="filedName">字段名.</param>
        /// <returns>转换成的值.</returns>
        public static byte ReadByte(this DataRow dr, string filedName)
        {
            byte value = 0;
            if (IsNull(dr, filedName) == false)
            {
                value = Convert.ToByte(dr[filedName]);
            }

            return value;
        }

        /// <summary>
        /// 读取可空Byte类型值.
        /// </summary>
        /// <param name="dr">DataRow对象.</param>
        /// <param name="filedName">字段名.</param>
        /// <returns>转换成的值.</returns>
        public static byte? ReadByteNullable(this DataRow dr, string filedName)
        {
            byte? value = null;
            if (IsNull(dr, filedName) == false)
            {
                value = Convert.ToByte(dr[filedName]);
            }

            return value;
        }

        /// <summary>
        /// 读取Byte数组类型值.
        /// </summary>
        /// <param name="dr">DataRow对象.</param>
        /// <param name="filedName">字段名.</param>
        /// <returns>转换成的值.</returns>
        public static byte[] ReadByteArr(this DataRow dr, string filedName)
        {
            byte[] value = null;
            if (IsNull(dr, filedName) == false)
            {
                // A direct cast, so a present value that is not a byte array throws
                // InvalidCastException.
                value = (byte[])dr[filedName];
            }

            return value;
        }

        /// <summary>
        /// 读取DateTime类型值.
        /// </summary>
        /// <param name="dr">DataRow对象.</param>
        /// <param name="filedName">字段名.</param>
        /// <returns>转换成的值.</returns>
        public static DateTime ReadDateTime(this DataRow dr, string filedName)
        {
            // Absent or unparsable values give the current local time, not DateTime.MinValue, so
            // callers cannot tell a missing date from "now".
            DateTime value = DateTime.Now;
            DateTime dt;
            // A DateTime value is used as is; other values go through ToString and TryParse under
            // the current culture, so text columns depend on the machine's date format.
            if (IsNull(dr, filedName) == false && TryReadDateTime(dr[filedName], out dt))
            {
                value = dt;
            }
            
            return value;
        }

        /// <summary>
        /// 读取可空DateTime类型值.
        /// </summary>
        /// <param name="dr">DataRow对象.</param>
        /// <param name="filedName">字段名.</param>
        /// <returns>转换成的值.</returns>
        public static DateTime? ReadDateTimeNullable(this DataRow dr, string filedName)
        {
            DateTime? value = null;
            DateTime dt;
            // Unlike ReadDateTime, an unparsable value gives null rather than the current time.
            if (IsNull(dr, filedName) == false && TryReadDateTime(dr[filedName], out dt))
            {
                value = dt;
            }

            return value;
        }

        /// <summary>
        /// 读取String类型值.
        /// </summary>
        /// <param name="dr">DataRow对象.</param>
        /// <param name="filedName">字段名.</param>
        /// <returns>转换成的值.</returns>
        public static string ReadString(this DataRow dr, string filedName)
        {
            // Absent values give an empty string, never null.
            string value = string.Empty;
            if (IsNull(dr, filedName) == false)
            {
                value = dr[filedName].ToString();
            }

            return value;
        }

        /// <summary>
        /// 读取枚举值.
        /// </summary>
        /// <typeparam name="T">枚举类型.</typeparam>
        /// <param name="dr">DataRow对象.</param>
        /// <param name="filedName">字段名.</param>
        /// <returns>转换成对应的枚举值.</returns>
        public static T ReadEnum<T>(this DataRow dr, string filedName)
            where T : struct, IConvertible
        {
            // The column is always read as Int32 and boxed into T, so T must be an enum whose
            // underlying type is int; any other T throws InvalidCastException. Values with no
            // matching member are kept as raw numbers.
            T value = default(T);
            if (IsNull(dr, filedName) == false)
            {
                value = (T)(object)Convert.ToInt32(dr[filedName]);
            }

            return value;
        }

        /// <summary>
        /// 读取可空枚举值.
        /// </summary>
        /// <typeparam name="T">枚举类型.</typeparam>
        /// <param name="dr">DataRow对象.</param>
        /// <param name="filedName">字段名.</param>
        /// <returns>转换成对应的枚举值.</returns>
        public static T? ReadEnumNullable<T>(this DataRow dr, string filedName)
            where T : struct, IConvertible
        {
            if (IsNull(dr, filedName) == false)
            {
                return (T)(object)Convert.ToInt32(dr[filedName]);
            }

            return null;
        }
    }
}
