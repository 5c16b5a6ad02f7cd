/*
 * Paged filter for product exchange statistics. On top of FilterBaseWithPager it adds
 * classification, completion date range, dimension, employee, flag, sum bounds, ordering and top-N
 * conditions, plus a second group of string conditions for product sales statistics.
 */
using System;
using System.Collections.Generic;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 列表查询条件（ProductExchangeStatisticsFilter）
    /// </summary>
    [Serializable]
    public class ProductExchangeStatisticsFilter : FilterBaseWithPager
    {
        public int? Classification1 { get; set; }

        public int? Classification2 { get; set; }

        public int? Classification3 { get; set; }

        public DateTime? CompleteEndDate { get; set; }

        public DateTime? CompleteStartDate { get; set; }

        /// <summary>
        /// Dimension is the only non-nullable condition, and it starts at 0 when left unset.
        /// </summary>
        public int Dimension { get; set; }

        public string EmployeeTypeID { get; set; }

        public string Flag { get; set; }

        /// <summary>
        /// LowerSum is an int while UpperSum is a long, so the upper bound can take values beyond
        /// the int range.
        /// </summary>
        public int? LowerSum { get; set; }

        public string Order { get; set; }

        public string SortField { get; set; }

        public int? TopNo { get; set; }

        public long? UpperSum { get; set; }

        // 以下供 096 的产品销售统计（SalesLogManagerDAL）使用
        public string CommodityTypeId { get; set; }

        public string CreatorTypeId { get; set; }

        public string Department { get; set; }

        public string UStyle { get; set; }

        public string UClassification1 { get; set; }

        public string UClassification2 { get; set; }

        public string UClassification3 { get; set; }

        public string UClassification4 { get; set; }

        public string InterunitTypeId { get; set; }

        public string HandlerTypeID { get; set; }
    }
}
