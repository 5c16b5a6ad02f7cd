/*
 * 文件摘要：客户报表表与表之间的 JOIN 关系
*/

using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 客户报表表之间的关系
    /// </summary>
    public class CustomReportFormJoinInfo
    {
        public int ID { get; set; }

        public int ReportID { get; set; }

        /// <summary>
        /// LeftFormID with LeftFormField and RightFormID with RightFormField give the two sides of
        /// one join between report tables.
        /// </summary>
        public int LeftFormID { get; set; }

        public string LeftFormField { get; set; }

        public int RightFormID { get; set; }

        public string RightFormField { get; set; }

        public string DisplayString { get; set; }


        public CustomReportFormJoinInfo()
        {
        }

        /// <summary>
        /// 从 DataRow 创建对象
        /// </summary>
        public CustomReportFormJoinInfo(DataRow row)
        {
            // A null row leaves the ids at 0 and the strings null.
            if (row != null)
            {
                var reader = DbFieldReaderFactory.CreateReader(row);
                // Each id is assigned only when its column is non-null, so a null ID, ReportID,
                // LeftFormID or RightFormID keeps the default 0.
                int? value = reader.ReadInt("ID");
                if (value != null)
                {
                    ID = (int) value;
                }
                value = reader.ReadInt("ReportID");
                if (value != null)
                {
                    ReportID = (int) value;
                }
                value = reader.ReadInt("LeftFormID");
                if (value != null)
                {
                    LeftFormID = (int) value;
                }
                value = reader.ReadInt("RightFormID");
                if (value != null)
                {
                    RightFormID = (int) value;
                }

                // The field names and DisplayString are assigned as read, so nulls stay null.
                LeftFormField = reader.ReadString("LeftFormField");
                RightFormField = reader.ReadString("RightFormField");
                DisplayString = reader.ReadString("DisplayString");
            }
        }
    }
}
