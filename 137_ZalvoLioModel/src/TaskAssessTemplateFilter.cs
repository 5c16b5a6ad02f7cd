/*
 * Keyword and nullable paging conditions for assessment templates; this type does not inherit
 * FilterBaseWithPager.
 */
using System;
using System.Collections.Generic;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 列表查询条件（TaskAssessTemplateFilter）
    /// </summary>
    [Serializable]
    public class TaskAssessTemplateFilter
    {
        public string Keywords { get; set; }

        public int? PageIndex { get; set; }

        public int? PageSize { get; set; }
    }
}
