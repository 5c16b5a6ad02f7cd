/*
 * Query conditions as plain properties: string codes, a CheckStateType status, a date range and
 * two integer classifications. All of them are nullable, so each can be left unset.
 */
using System;
using System.Collections.Generic;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 列表查询条件（InterCoActivityAnalyzeFilter）
    /// </summary>
    [Serializable]
    public class InterCoActivityAnalyzeFilter
    {
        public string ChvDelFlag { get; set; }

        public string ChvDepartment { get; set; }

        public string ChvInterunitTypeID { get; set; }

        public string ChvKeywords { get; set; }

        public string ChvSortField { get; set; }

        /// <summary>
        /// Nullable, unlike a plain enum, so it can carry no status at all.
        /// </summary>
        public CheckStateType? ChvStatus { get; set; }

        public string ChvStyle { get; set; }

        public string CreatorName { get; set; }

        /// <summary>
        /// DtmDateLowerLimit and DtmDateUpperLimit are independent, and nothing here checks that
        /// the lower one is earlier.
        /// </summary>
        public DateTime? DtmDateLowerLimit { get; set; }

        public DateTime? DtmDateUpperLimit { get; set; }

        public string EmployeeTypeID { get; set; }

        public int? IntClassification1 { get; set; }

        public int? IntClassification2 { get; set; }

        public int? IsHasCoInter { get; set; }
    }
}
