/*
 * Carries a keyword search and optional paging values. TotalRowCount is a plain int, so it starts
 * at 0 rather than null.
 */
using System;
using System.Collections.Generic;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 列表查询条件（RoutineFilter）
    /// </summary>
    [Serializable]
    public class RoutineFilter
    {
        public string Keywords { get; set; }

        public int? PageIndex { get; set; }

        public int? PageSize { get; set; }

        public int TotalRowCount { get; set; }
    }
}
