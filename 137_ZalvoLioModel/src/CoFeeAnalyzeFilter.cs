/*
 * A serializable set of optional search conditions with no logic; the nullable members stay null
 * when a condition is not given.
 */
using System;
using System.Collections.Generic;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 列表查询条件（CoFeeAnalyzeFilter）
    /// </summary>
    [Serializable]
    public class CoFeeAnalyzeFilter
    {
        public int? Classification1 { get; set; }

        public string Classification2 { get; set; }

        public string CreatorName { get; set; }

        /// <summary>
        /// DateLowerLimit and DateUpperLimit form one range and RealDateLowerLimit and
        /// RealDateUpperLimit another; nothing here checks that the lower limit is below the upper
        /// one.
        /// </summary>
        public DateTime? DateLowerLimit { get; set; }

        public DateTime? DateUpperLimit { get; set; }

        public string Department { get; set; }

        public string EmployeeTypeID { get; set; }

        public string InterunitName { get; set; }

        public int? IshasCoInter { get; set; }

        public string Keywords { get; set; }

        /// <summary>
        /// The amount limits are kept as text and are not parsed here.
        /// </summary>
        public string MaxAmount { get; set; }

        public string MinAmount { get; set; }

        public DateTime? RealDateLowerLimit { get; set; }

        public DateTime? RealDateUpperLimit { get; set; }

        public string SortField { get; set; }

        public CheckStateType? Status { get; set; }

        public string Style { get; set; }
    }
}
