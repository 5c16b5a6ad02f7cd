/*
 * Holds one result row of a customer activity statistic: customer, creator, department, region and
 * trade names, plus a count and a sum. The row constructor reads each column through a field
 * reader. The text values may stay null, while the count and sum default to zero.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 实体信息（CustomerActiveStatisticsInfo）
    /// </summary>
    [Serializable]
    public class CustomerActiveStatisticsInfo
    {
        public CustomerActiveStatisticsInfo()
        {
        }

        public CustomerActiveStatisticsInfo(DataRow dr)
        {
            if (dr != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(dr);

                // CreateTime is kept as a string, not as a DateTime.
                this.CreateTime = reader.ReadString("CreateTime");
                this.CreatorName = reader.ReadString("CreatorName");
                this.CustomerName = reader.ReadString("CustomerName");
                this.DepartmentName = reader.ReadString("DepartmentName");
                // ReadInt gives null for a missing or DBNull column and ?? 0 stores 0, so a
                // customer with no exchanges shows 0, not null; ExchangeSum does the same.
                this.ExchangeCount = reader.ReadInt("ExchangeCount") ?? 0;
                this.ExchangeSum = reader.ReadDecimal("ExchangeSum") ?? 0;
                this.RegionName = reader.ReadString("RegionName");
                this.TradeName = reader.ReadString("TradeName");
            }
        }

        public string CreateTime { get; set; }

        public string CreatorName { get; set; }

        public string CustomerName { get; set; }

        public string DepartmentName { get; set; }

        public int ExchangeCount { get; set; }

        public decimal ExchangeSum { get; set; }

        public string RegionName { get; set; }

        public string TradeName { get; set; }
    }
}
