/*
 * Criteria for sales-task stage statistics. Unlike the neighbouring filters it has no paging base,
 * so it carries its own Keywords; all of its criteria can stay null.
 */
using System;
using System.Collections.Generic;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 列表查询条件（SaleTaskStageStatisticsFilter）
    /// </summary>
    [Serializable]
    public class SaleTaskStageStatisticsFilter
    {
        public int? Classification1 { get; set; }

        public string CreatorName { get; set; }

        public string Department { get; set; }

        public string EmployeeTypeID { get; set; }

        public string ExcutorName { get; set; }

        public string Keywords { get; set; }

        public DateTime? PlanEndTimeEndDate { get; set; }

        public DateTime? PlanEndTimeStartDate { get; set; }

        public string SortField { get; set; }

        public string Style { get; set; }
    }
}
