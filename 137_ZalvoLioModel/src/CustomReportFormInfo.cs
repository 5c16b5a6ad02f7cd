/*
 * Maps one row to a form that a report uses. The row constructor reads FormID and TablePrefix as
 * nullable ints, so a missing column or DBNull gives null, and a null row leaves both null.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 自定义报表使用的一个表单（CRM_FormReportForms 的一行）
    /// </summary>
    [Serializable]
    public class CustomReportFormInfo
    {
        public int? FormID { get; set; }

        /// <summary>
        /// 表单在报表中的表前缀序号
        /// </summary>
        public int? TablePrefix { get; set; }

        public CustomReportFormInfo()
        {
        }

        public CustomReportFormInfo(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                this.FormID = reader.ReadInt("FormID");
                this.TablePrefix = reader.ReadInt("TablePrefix");
            }
        }
    }
}
