/*
 * Paged criteria for sales-task state statistics: buyer, goods name, creator, department, staff,
 * style, product style and a nullable date range. All four classifications are kept as text,
 * IntClassification1 included.
 */
using System;
using System.Collections.Generic;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 列表查询条件（SaleTaskStateStatisticsFilter）
    /// </summary>
    [Serializable]
    public class SaleTaskStateStatisticsFilter : FilterBaseWithPager
    {
        public string Buyer { get; set; }

        public string Classification1 { get; set; }

        public string Classification2 { get; set; }

        public string Classification3 { get; set; }

        public string Classification4 { get; set; }

        public string CommonityName { get; set; }

        public string CreatorName { get; set; }

        public string Department { get; set; }

        public string EmployeeTypeID { get; set; }

        /// <summary>
        /// EndDate and StartDate are nullable, so either bound of the range can be left open.
        /// </summary>
        public DateTime? EndDate { get; set; }

        public string IntClassification1 { get; set; }

        public string SortField { get; set; }

        public DateTime? StartDate { get; set; }

        public string Style { get; set; }

        /// <summary>
        /// 产品类型
        /// </summary>
        public string ProductStyle { get; set; }
    }
}
