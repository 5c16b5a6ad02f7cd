/*
 * Holds one form field read from a DataRow: its name, label, raw value, type and optional decimal
 * length.
 */
using ZalvoLio.Common.DataReader;
using System;
using System.Data;

namespace ZalvoLio.Model
{
    [Serializable]
    public class MobileFormInfo
    {
        public string FieldName { get; set; }
        public string DisplayName { get; set; }
        public object FieldValue { get; set; }
        public string FieldType { get; set; }
        public int? DecimalLength { get; set; }
        public MobileFormInfo(DataRow row)
        {
            // A null row leaves every property at its default.
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);

                FieldName = reader.ReadString("FieldName");
                // The value is taken straight from the row, so it keeps its database type and may
                // be DBNull.
                FieldValue = row["FieldValue"];
                DisplayName = reader.ReadString("DisplayName");
                FieldType = reader.ReadString("FieldType");
                DecimalLength = reader.ReadInt("DecimalLength");
            }
        }
    }
}
