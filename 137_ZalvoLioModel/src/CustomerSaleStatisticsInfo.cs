/*
 * Builds one row of customer sales statistics from a DataRow. It maps database column names onto
 * customer, department, region and trade fields plus four amounts. Two ratios are derived from
 * those amounts each time they are read.
 */
using System;
using System.Data;
using ZalvoLio.Model;
using ZalvoLio.Common.DataReader;
using System.Linq.Expressions;

namespace ZalvoLio.Model
{
    [Serializable]
    public class CustomerSaleStatisticsInfo
    {
        public CustomerSaleStatisticsInfo() { }
        public CustomerSaleStatisticsInfo(DataRow row)
        {
            // A null row leaves every string null and every amount at zero, the same as the
            // parameterless constructor.
            if (row == null) return;
            var reader = DbFieldReaderFactory.CreateReader(row);
            TypeID = reader.ReadString("InterunitTypeID");
            CustomerName = reader.ReadString("Name");
            DepartmentTypeID = reader.ReadString("Department");
            DepartmentName = reader.ReadString("DepartmentName");
            RegionTypeID = reader.ReadString("Classification3");
            RegionName = reader.ReadString("Classification3Name");
            TradeTypeID = reader.ReadString("Classification2");
            TradeName = reader.ReadString("Classification2Name");
            // Null decimal columns become 0, so the amounts are never null and the ratio
            // properties can compare them directly.
            TotalAmount = reader.ReadDecimal("Total").HasValue ? reader.ReadDecimal("Total").Value : 0;
            ReceivedAmount = reader.ReadDecimal("PayMoney").HasValue ? reader.ReadDecimal("PayMoney").Value : 0;
            SumAmount = reader.ReadDecimal("Sum").HasValue ? reader.ReadDecimal("Sum").Value : 0;
            YSAmount = reader.ReadDecimal("ysMoney").HasValue ? reader.ReadDecimal("ysMoney").Value : 0;
        }
        public string TypeID { get; set; }
        public string CustomerName { get; set; }
        public string DepartmentTypeID { get; set; }
        public string DepartmentName { get; set; }
        public string RegionTypeID { get; set; }
        public string RegionName { get; set; }
        public string TradeTypeID { get; set; }
        public string TradeName { get; set; }
        public decimal TotalAmount { get; set; }
        public decimal YSAmount { get; set; }
        public decimal ReceivedAmount { get; set; }
        public decimal SumAmount { get; set; }
        /// <summary>
        /// This is the ratio of SumAmount to TotalAmount, not multiplied by 100. For example, a Sum
        /// of 250 over a Total of 1000 gives 0.25. It is 0 when either amount is zero or negative,
        /// which also avoids dividing by zero.
        /// </summary>
        public float PercentTotalAmount
        {
            get
            {
                if (this.SumAmount > 0 && this.TotalAmount > 0)
                    return (float)(this.SumAmount / this.TotalAmount);
                else return 0;
            }
        }

        /// <summary>
        /// This is the share of SumAmount already received. For example, 150 received out of 250
        /// gives 0.6. It is 0 unless both amounts are positive.
        /// </summary>
        public float PercentReceivedAmount
        {
            get
            {
                if (this.ReceivedAmount > 0 && this.SumAmount > 0)
                    return (float)(this.ReceivedAmount / this.SumAmount);
                else return 0;
            }
        }
    }

}
