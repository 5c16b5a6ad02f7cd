/*
 * Holds one line of a service fee, linked to its parent by ServiceFeeId, and loads it from a
 * DataRow through ISqlDbFieldReader. Every property is nullable or a string, so missing column
 * values stay null instead of turning into 0 or an empty string.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 服务费明细项对象
    /// </summary>
    [Serializable]
    public class ServiceFeeItem
    {
        //-----------------------------------------------------
        //对应T_CRM_ServiceFeeItem表中的相关字段
        //-----------------------------------------------------
        /// <summary>
        /// ID
        /// </summary>
        public int? Id { get; set; }

        /// <summary>
        /// 服务费Id
        /// </summary>
        public int? ServiceFeeId { get; set; }

        /// <summary>
        /// 服务费明细项目类型Id
        /// </summary>
        public int? ServiceFeeType { get; set; }

        /// <summary>
        /// 服务费明细项目名称
        /// </summary>
        public string ServiceFeeName { get; set; }

        /// <summary>
        /// 合同金额
        /// </summary>
        public decimal? Total { get; set; }

        /// <summary>
        /// --开始时间--
        /// </summary>
        public DateTime? StartDate { get; set; }

        /// <summary>
        /// --结束时间--
        /// </summary>
        public DateTime? DueDate { get; set; }

        /// <summary>
        /// 合同明细Id
        /// </summary>
        public string ProductTypeId { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }

        //---------------------------
        //显示属性
        //---------------------------
        /// <summary>
        /// 对应的产品名称
        /// </summary>
        public string ProductName { get; set; }

        /// <summary>
        /// 往来单位Id
        /// </summary>
        public string InterunitTypeId { get; set; }
        /// <summary>
        /// 往来单位名称
        /// </summary>
        public string InterunitName { get; set; }

        //------------------------------------------------------
        //方法定义
        //------------------------------------------------------
        public ServiceFeeItem()
        { }

        public ServiceFeeItem(DataRow row)
        {
            // A null row leaves every property null.
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                this.Id = reader.ReadInt("Id");
                // ServiceFeeId refers to the parent service fee's Id; the constructor does not
                // check that the parent exists.
                this.ServiceFeeId = reader.ReadInt("ServiceFeeId");
                this.ServiceFeeType = reader.ReadInt("ServiceFeeType");
                // Total is decimal?, the same type as ServiceFeeInfo.Total, so sums over items
                // avoid binary rounding.
                this.Total = reader.ReadDecimal("Total");
                // StartDate and DueDate keep their time of day, unlike ServiceFeeInfo, which
                // truncates ChargeDate to the date.
                this.StartDate = reader.ReadDateTime("StartDate");
                this.DueDate = reader.ReadDateTime("DueDate");
                this.ProductTypeId = reader.ReadString("ProductTypeId");
                this.Remark = reader.ReadString("Remark");

                // ProductName and ServiceFeeName are display values copied as read; nothing here
                // checks them against ProductTypeId or ServiceFeeType.
                this.ProductName = reader.ReadString("ProductName");
                this.ServiceFeeName = reader.ReadString("ServiceFeeName");

                // InterunitTypeId and InterunitName are read from the item row itself,
                // independently of the parent record's own interunit fields.
                this.InterunitTypeId = reader.ReadString("InterunitTypeId");
                this.InterunitName = reader.ReadString("InterunitName");
            }
        }
    }

}
