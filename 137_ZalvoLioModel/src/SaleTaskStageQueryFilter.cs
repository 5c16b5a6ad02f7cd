/*
 * Paged criteria for querying sales tasks by stage: staff, creator, department and goods, a status
 * ID and a status choose type, a plan end date range, and an amount range. Every criterion is
 * nullable or a string, so an unset one stays null.
 */
using System;
using System.Collections.Generic;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 列表查询条件（SaleTaskStageQueryFilter）
    /// </summary>
    [Serializable]
    public class SaleTaskStageQueryFilter : FilterBaseWithPager
    {
        public string AssistorTypeID { get; set; }

        public int? Classification1 { get; set; }

        public string CommodityTypeID { get; set; }

        public string CreatorName { get; set; }

        public string Department { get; set; }

        public string EmployeeTypeID { get; set; }

        public string ExcutorName { get; set; }

        public int? IntStatusChooseType { get; set; }

        /// <summary>
        /// Lower bound of the amount range; UpperSum is the upper bound.
        /// </summary>
        public decimal? LowerSum { get; set; }

        public DateTime? PlanEndTimeEndDate { get; set; }

        public DateTime? PlanEndTimeStartDate { get; set; }

        public string SortField { get; set; }

        public int? StatusID { get; set; }

        public string Style { get; set; }

        public decimal? UpperSum { get; set; }

        /// <summary>
        /// 产品类型
        /// </summary>
        public string ProductStyle { get; set; }
    }
}
