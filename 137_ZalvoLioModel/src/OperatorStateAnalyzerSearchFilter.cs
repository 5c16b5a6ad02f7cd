/*
 * List search conditions for the operator state analysis: a department, keywords, a sort field, an
 * employee type ID, a date range, a total online time and three pairs of lower and upper decimal
 * sums.
 */
using System;
using System.Collections.Generic;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 列表查询条件（OperatorStateAnalyzerSearchFilter）
    /// </summary>
    [Serializable]
    public class OperatorStateAnalyzerSearchFilter
    {
        public string ChvDepartment { get; set; }

        public string ChvKeywords { get; set; }

        public string ChvSortField { get; set; }

        public DateTime? DtmDateLowerLimit { get; set; }

        public DateTime? DtmDateUpperLimit { get; set; }

        /// <summary>
        /// Every condition is nullable or a string, so a new filter starts with all of them null.
        /// </summary>
        public int? IntTotalOnlineTime { get; set; }

        public decimal? NumLowerSum { get; set; }

        public decimal? NumLowerSum1 { get; set; }

        public decimal? NumLowerSum2 { get; set; }

        public decimal? NumUpperSum { get; set; }

        public decimal? NumUpperSum1 { get; set; }

        public decimal? NumUpperSum2 { get; set; }

        public string SzEmployeeTypeID { get; set; }
    }
}
