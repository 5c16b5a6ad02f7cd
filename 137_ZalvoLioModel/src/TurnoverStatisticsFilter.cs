/*
 * Carries turnover-statistics query criteria: a statistics kind, department, employee, executor,
 * commodity and date range, plus a sort field and paging. Nullable members can stay unset, while
 * PageIndex and PageSize default to 0.
 */
using System;

namespace ZalvoLio.Model
{
    [Serializable]
    public class TurnoverStatisticsFilter
    {
        public TurnoverStatisticsType Flag { get; set; }
        public string Style { get; set; }
        public int? Classification1 { get; set; }
        public string CommodityTypeID { get; set; }
        public string Department { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public string EmployeeTypeID { get; set; }
        public string ExcutorTypeID { get; set; }
        public string Orderfield { get; set; }

        public int PageIndex { get; set; }
        public int PageSize { get; set; }

        public string ProductStyle { get; set; }
    }
}
