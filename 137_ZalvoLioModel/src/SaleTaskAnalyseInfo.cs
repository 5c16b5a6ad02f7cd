using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 实体信息（SaleTaskAnalyseInfo）：一个职员的销售目标分析行
    /// </summary>
    [Serializable]
    public class SaleTaskAnalyseInfo
    {
        /// <summary>
        /// 职员名
        /// </summary>
        public string EmployeeName { get; set; }

        /// <summary>
        /// 销售目标金额
        /// </summary>
        public decimal? SaleTaskAmount { get; set; }

        public SaleTaskAnalyseInfo()
        {
        }

        /// <summary>
        /// Reads the row's columns, named like the properties; a missing column or DBNull leaves the
        /// property at its default.
        /// </summary>
        public SaleTaskAnalyseInfo(DataRow dr)
        {
            if (dr != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(dr);
                this.EmployeeName = reader.ReadString("EmployeeName");
                this.SaleTaskAmount = reader.ReadDecimal("SaleTaskAmount");
            }
        }

        /// <summary>
        /// The same reading, for the callers that hand the sales settings along (or null); the
        /// columns read do not depend on them.
        /// </summary>
        public SaleTaskAnalyseInfo(DataRow dr, SalesConfigInfo config)
            : this(dr)
        {
        }
    }
}
