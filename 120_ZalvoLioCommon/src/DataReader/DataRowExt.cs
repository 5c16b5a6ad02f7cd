using System.Data;

namespace ZalvoLio.Common.DataReader
{
    /// <summary>
    /// 按字段名读取DataRow的值, with the rules of <see cref="SqlDbFieldReader"/>: a null row, a
    /// missing column or DBNull gives null.
    /// </summary>
    public static class DataRowExt
    {
        public static string ReadString(this DataRow row, string fieldName)
        {
            return new SqlDbFieldReader(row).ReadString(fieldName);
        }

        public static double? ReadDouble(this DataRow row, string fieldName)
        {
            return new SqlDbFieldReader(row).ReadDouble(fieldName);
        }

        public static int? ReadInt(this DataRow row, string fieldName)
        {
            return new SqlDbFieldReader(row).ReadInt(fieldName);
        }

        public static System.DateTime? ReadDateTime(this DataRow row, string fieldName)
        {
            return new SqlDbFieldReader(row).ReadDateTime(fieldName);
        }
    }
}
