/*
 * Carries the paged query conditions for the personal work list. On top of the paging fields of
 * FilterBaseWithPager, it adds date windows for the whole range, the current month and the current
 * week, a view type, a schedule range and an optional overdue date.
 */
using System;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 我的工作(个人首页/手机端任务)查询条件,对应存储过程 spCRM_SelectMyWork 的参数
    /// </summary>
    [Serializable]
    public class MyWorkFilter : FilterBaseWithPager
    {
        /// <summary>
        /// None of these date fields is nullable, so any left unset hold DateTime.MinValue.
        /// </summary>
        public DateTime BeginDate { get; set; }

        public DateTime EndDate { get; set; }

        /// <summary>
        /// 包含的业务对象类型(逗号分隔)
        /// </summary>
        public string ObjectType { get; set; }

        public string EmployeeTypeID { get; set; }

        /// <summary>
        /// 是否显示已完成的工作
        /// </summary>
        public bool ShowCompletedWork { get; set; }

        public DateTime MonthBeginDate { get; set; }

        public DateTime MonthEndDate { get; set; }

        public DateTime WeekBeginDate { get; set; }

        public DateTime WeekEndDate { get; set; }

        /// <summary>
        /// 查看方式(日、周、月、季、年)
        /// </summary>
        public TaskType ViewType { get; set; }

        /// <summary>
        /// 日程查看范围
        /// </summary>
        public ScheduleViewRangeType Range { get; set; }

        /// <summary>
        /// 过期日期
        /// </summary>
        public DateTime? OverdueDate { get; set; }
    }
}
