/*
 * Turnover prediction query conditions on top of FilterBaseWithPager: a date range, department,
 * employee, executor, commodity type, Classification1, a sort field, and Style next to a separate
 * productStyle.
 */
using System;
using System.Collections.Generic;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 列表查询条件（TurnoverPredictFilter）
    /// </summary>
    [Serializable]
    public class TurnoverPredictFilter : FilterBaseWithPager
    {
        public int? Classification1 { get; set; }

        public string CommodityTypeID { get; set; }

        public string Department { get; set; }

        public string EmployeeTypeID { get; set; }

        public DateTime? EndDate { get; set; }

        public string ExcutorTypeID { get; set; }

        /// <summary>
        /// SortField is a free string; nothing in this type limits which names it may hold.
        /// </summary>
        public string SortField { get; set; }

        public DateTime? StartDate { get; set; }

        public string Style { get; set; }

        /// <summary>
        /// 产品类型
        /// </summary>
        public string productStyle { get; set; }
    }
}
