/*
 * Criteria for a sales-target list query: creator, department, employee, date span, period, week
 * and task style, with nullable check and sign states and paging values.
 */
using System;
using System.Collections.Generic;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 列表查询条件（SalesTargetFilter）
    /// </summary>
    [Serializable]
    public class SalesTargetFilter
    {
        public string CreatorTypeID { get; set; }

        public string Department { get; set; }

        public string EmployeeTypeID { get; set; }

        public DateTime EndDate { get; set; }

        /// <summary>
        /// Year, Quarter and Month are plain ints, so a filter that never set them carries 0,
        /// unlike the nullable CheckState and SignState.
        /// </summary>
        public int Month { get; set; }

        public int Quarter { get; set; }

        public DateTime StartDate { get; set; }

        public string TaskStyle { get; set; }

        public string WeekDate { get; set; }

        public int Year { get; set; }

        // 以下供 096 的销售目标列表查询（SalesTaskManagerDAL）使用
        public CheckStateType? CheckState { get; set; }

        public SignStateType? SignState { get; set; }

        public string t { get; set; }

        public int PageIndex { get; set; }

        public int PageSize { get; set; }

        public int TotalCount { get; set; }
    }
}
