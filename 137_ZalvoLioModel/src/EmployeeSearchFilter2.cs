/*
 * Carries the conditions for a paged employee-list search and takes its paging from
 * FilterBaseWithPager. The nullable bool and int conditions can be left out as null. Department,
 * current user, sort field and excluded ids are passed as strings.
 */
using System;
using System.Collections.Generic;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 列表查询条件（EmployeeSearchFilter2）
    /// </summary>
    [Serializable]
    public class EmployeeSearchFilter2 : FilterBaseWithPager
    {
        public string CheckRightTypeStr { get; set; }

        public int? CommonPersonalGroupID { get; set; }

        public CommonPersonalGroupType? CommonPersonalGroupType { get; set; }

        public string CurrentUserID { get; set; }

        public string DepartmentID { get; set; }

        public int? EmployeeClassID { get; set; }

        public string ExcludeIds { get; set; }

        /// <summary>
        /// IncludeAdmin and Includeself are plain bools rather than nullable ones, so an unset
        /// value is false.
        /// </summary>
        public bool IncludeAdmin { get; set; }

        public bool Includeself { get; set; }

        public bool? MyTaskExaminee { get; set; }

        public bool? OnlyHasCheckRight { get; set; }

        public bool? OnlyOperator { get; set; }

        public bool? OnlyActive { get; set; }

        public string SortField { get; set; }

        /// <summary>
        /// 姓名拼音(首字母)条件
        /// </summary>
        public string Pinyin { get; set; }

        /// <summary>
        /// 只显示内部职员(为空时按是处理)
        /// </summary>
        public bool? OnlyShowInnerEmployee { get; set; }
    }
}
