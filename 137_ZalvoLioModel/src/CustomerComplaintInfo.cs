/*
 * Holds one customer complaint record and fills it from a data row through the shared field
 * reader. The row constructor reads each column by name into a property. Some properties take
 * their values from columns with different names. The parameterless constructor leaves every field
 * at its default.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    [Serializable]
    public class CustomerComplaintInfo
    {
        /// <summary>
        /// 自动编号
        /// </summary>
        public int? ID { get; set; }

        public string Subject { get; set; }

        /// <summary>
        /// 投诉内容
        /// </summary>
        public string AlertReason { get; set; }

        /// <summary>
        /// 投诉内容长度
        /// </summary>
        public int AlertReasonLen { get; set; }

        /// <summary>
        /// 对应被投诉人客户编号
        /// </summary>
        public string InterunitTypeID { get; set; }

        /// <summary>
        /// 投诉的客户名称
        /// </summary>
        public string ReportCustomer { get; set; }

        /// <summary>
        /// 创建人编号
        /// </summary>
        public string CreatorTypeID { get; set; }

        /// <summary>
        /// 投诉人名称
        /// </summary>
        public string Informer { get; set; }

        /// <summary>
        /// 投诉日期
        /// </summary>
        public DateTime? ReportDate { get; set; }

        /// <summary>
        /// 创建人
        /// </summary>
        public string InterunitCreator { get; set; }

        
        public CustomerComplaintInfo() { }

        public CustomerComplaintInfo(DataRow row)
        {
            // A null row yields an empty object: ID, ReportDate and the strings stay null, and
            // AlertReasonLen stays 0.
            if (row == null)
            {
                return;
            }
            var reader = DbFieldReaderFactory.CreateReader(row);
            this.ID = reader.ReadInt("ID");
            this.Subject = reader.ReadString("Subject");
            this.AlertReason = reader.ReadString("AlertReason");
            // This is the only non-nullable read, so the AlertReasonLen column must hold a value;
            // calling Value on a null result throws InvalidOperationException.
            this.AlertReasonLen = reader.ReadInt("AlertReasonLen").Value;
            this.InterunitTypeID = reader.ReadString("InterunitTypeID");
            // Reads the InterunitName column, not a same-named one; likewise Informer reads
            // AlertName and ReportDate reads CreateDate.
            this.ReportCustomer = reader.ReadString("InterunitName");
            this.CreatorTypeID = reader.ReadString("CreatorTypeID");
            this.Informer = reader.ReadString("AlertName");
            this.ReportDate = reader.ReadDateTime("CreateDate");
            this.InterunitCreator = reader.ReadString("interunitCreator");
        }
    }
}
