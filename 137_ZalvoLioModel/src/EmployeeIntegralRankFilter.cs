/*
 * Carries the criteria of an employee points ranking query: an optional date range, department,
 * employee ID, point bounds, a hasActive flag and nullable paging and total-count values. It has
 * no logic of its own.
 */
namespace ZalvoLio.Model
{
    using System;

    [Serializable]
    public class EmployeeIntegralRankFilter
    {
        public DateTime? BeginDate { get; set; }

        public string Department { get; set; }

        public DateTime? EndDate { get; set; }

        public string EmployeeID { get; set; }

        public bool hasActive { get; set; }

        public int? PageIndex { get; set; }

        public int? PageSize { get; set; }

        public float StartIntegral { get; set; }

        public int? TotalCount { get; set; }

        public float EndIntegral
        {
            get;
            set;
        }
    }
}
