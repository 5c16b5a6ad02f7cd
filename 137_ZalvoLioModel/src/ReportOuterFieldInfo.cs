/*
 * Holds one custom field of a custom report, either set by hand through the empty constructor or
 * read from a data row. The row constructor reads six columns named like the properties through a
 * field reader, and a null row leaves every property null.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 自定义报表的自定义字段（CRM_FormReportOuterFields 的一行）
    /// </summary>
    [Serializable]
    public class ReportOuterFieldInfo
    {
        /// <summary>
        /// The number properties are nullable, and ReadInt's nullable result is assigned as is, so
        /// no value is turned into 0 here.
        /// </summary>
        public int? ID { get; set; }

        /// <summary>
        /// 所属报表ID
        /// </summary>
        public int? ReportID { get; set; }

        /// <summary>
        /// 字段类型
        /// </summary>
        public string FieldType { get; set; }

        public int? Flag { get; set; }

        /// <summary>
        /// 文本内容
        /// </summary>
        public string TextContent { get; set; }

        /// <summary>
        /// 样式（位置）
        /// </summary>
        public string Style { get; set; }

        public ReportOuterFieldInfo()
        {
        }

        public ReportOuterFieldInfo(DataRow row)
        {
            // A null row skips all reading, so the instance matches one made by the empty
            // constructor.
            if (row != null)
            {
                ISqlDbFieldReader dr = DbFieldReaderFactory.CreateReader(row);
                this.ID = dr.ReadInt("ID");
                this.ReportID = dr.ReadInt("ReportID");
                this.FieldType = dr.ReadString("FieldType");
                this.Flag = dr.ReadInt("Flag");
                this.TextContent = dr.ReadString("TextContent");
                this.Style = dr.ReadString("Style");
            }
        }
    }
}
