/*
 * A query filter with two text conditions; unlike CustomerComplaintFilter, it has no pager base.
 */
using System;
using System.Collections.Generic;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 列表查询条件（CustomReportFilter）
    /// </summary>
    [Serializable]
    public class CustomReportFilter
    {
        public string CoObject { get; set; }

        public string ReportName { get; set; }
    }
}
