using System;

namespace ZalvoLio.Common.DataReader
{
    /// <summary>
    /// 数据库字段读取器.
    /// Every Read method gives null when the row is null, the column is missing from the row or
    /// the value is DBNull; value types come back nullable, so callers decide the default.
    /// </summary>
    public interface ISqlDbFieldReader
    {
        /// <summary>读取字符串</summary>
        string ReadString(string fieldName);

        /// <summary>读取整数</summary>
        int? ReadInt(string fieldName);

        /// <summary>读取无符号整数</summary>
        uint? ReadUInt(string fieldName);

        /// <summary>读取长整数</summary>
        long? ReadLong(string fieldName);

        /// <summary>读取Decimal</summary>
        decimal? ReadDecimal(string fieldName);

        /// <summary>读取Double</summary>
        double? ReadDouble(string fieldName);

        /// <summary>读取Float</summary>
        float? ReadFloat(string fieldName);

        /// <summary>读取布尔值</summary>
        bool? ReadBool(string fieldName);

        /// <summary>读取日期时间</summary>
        DateTime? ReadDateTime(string fieldName);
    }
}
