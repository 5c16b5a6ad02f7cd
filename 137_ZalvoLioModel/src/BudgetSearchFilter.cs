/*
 * Carries the search settings for a budget list, with paging from FilterBaseWithPager; it only
 * holds values and does no filtering itself.
 */
using System;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 预算（及预算调整）列表查询条件
    /// </summary>
    public class BudgetSearchFilter : FilterBaseWithPager
    {
        /// <summary>当前用户</summary>
        public string CurrentUserTypeID { get; set; }

        /// <summary>审批人（待我审批）</summary>
        public string CheckorTypeID { get; set; }

        /// <summary>签收人（待我签收）</summary>
        public string SignorTypeID { get; set; }

        /// <summary>
        /// Flag and Nian are non-nullable, so an unset filter holds the zero enum and year 0 rather
        /// than null; the nullable state and action filters stay null when unset.
        /// </summary>
        public FeeTargetType Flag { get; set; }

        public int Nian { get; set; }

        public CheckStateType? CheckState { get; set; }

        public SignStateType? SignState { get; set; }

        public CheckActionType? CheckActionType { get; set; }

        public SignActionType? SignActionType { get; set; }

        public string ZtDepartmentTypeID { get; set; }

        public string ZtEmployeeTypeID { get; set; }

        /// <summary>列表范围：我的、待我审批、待我签收、全部</summary>
        public FlowType FlowType { get; set; }
    }
}
