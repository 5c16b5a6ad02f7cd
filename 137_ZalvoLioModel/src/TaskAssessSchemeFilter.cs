/*
 * Keyword and paging conditions for listing assessment schemes, with TotalCount as a plain int
 * that starts at 0.
 */
using System;
using System.Collections.Generic;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 列表查询条件（TaskAssessSchemeFilter）
    /// </summary>
    [Serializable]
    public class TaskAssessSchemeFilter
    {
        public string Keywords { get; set; }

        public int? PageIndex { get; set; }

        public int? PageSize { get; set; }

        public bool? IsPage { get; set; }

        public int TotalCount { get; set; }
    }
}
