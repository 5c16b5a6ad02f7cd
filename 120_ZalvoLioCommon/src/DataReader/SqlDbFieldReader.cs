/*
 * Reads typed values from one DataRow by column name. Each Read method fetches the raw value
 * through GetValue and hands it to DbValueConvert, so a missing column, null or DBNull comes back
 * as null. The row is set once in the constructor and only read afterwards.
 */
using System;
using System.Data;
using ZalvoLio.Common.TypeConvert;

namespace ZalvoLio.Common.DataReader
{
    /// <summary>
    /// 从DataRow读取字段值. Column names are matched without regard to case, as DataRow does.
    /// The conversion rules are those of <see cref="DbValueConvert"/>.
    /// </summary>
    public class SqlDbFieldReader : ISqlDbFieldReader
    {
        private readonly DataRow _row;

        public SqlDbFieldReader(DataRow row)
        {
            _row = row;
        }

        /// <summary>
        /// 取字段原值; a null row or a column the row does not have gives null.
        /// </summary>
        private object GetValue(string fieldName)
        {
            // An empty field name or a column not in the row's table gives null rather than the
            // ArgumentException the DataRow indexer throws for an unknown column.
            if (_row == null || string.IsNullOrEmpty(fieldName) || !_row.Table.Columns.Contains(fieldName))
            {
                return null;
            }
            return _row[fieldName];
        }

        public string ReadString(string fieldName)
        {
            // Unlike the numeric reads, blank text comes back as stored, not as null.
            return DbValueConvert.ToString(GetValue(fieldName));
        }

        public int? ReadInt(string fieldName)
        {
            // Text such as "12a" throws FormatException; only a missing value gives null.
            return DbValueConvert.ToInt(GetValue(fieldName));
        }

        public uint? ReadUInt(string fieldName)
        {
            return DbValueConvert.ToUInt(GetValue(fieldName));
        }

        public long? ReadLong(string fieldName)
        {
            return DbValueConvert.ToLong(GetValue(fieldName));
        }

        public decimal? ReadDecimal(string fieldName)
        {
            return DbValueConvert.ToDecimal(GetValue(fieldName));
        }

        public double? ReadDouble(string fieldName)
        {
            return DbValueConvert.ToDouble(GetValue(fieldName));
        }

        public float? ReadFloat(string fieldName)
        {
            return DbValueConvert.ToFloat(GetValue(fieldName));
        }

        public bool? ReadBool(string fieldName)
        {
            // Text "1" gives true through the decimal fallback of DbValueConvert.ToBool, while
            // "yes" throws.
            return DbValueConvert.ToBool(GetValue(fieldName));
        }

        public DateTime? ReadDateTime(string fieldName)
        {
            return DbValueConvert.ToDateTime(GetValue(fieldName));
        }
    }
}
