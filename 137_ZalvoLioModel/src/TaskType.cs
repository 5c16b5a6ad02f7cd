/*
 * Integer codes for task kinds: periods, plans, team kinds and summaries. Event = 0 is the default
 * value, not None.
 */
namespace ZalvoLio.Model
{
    public enum TaskType
    {
        Event = 0,
        Year = 1,
        Quarter = 2,
        Month = 3,
        Week = 4,
        Day = 5,
        // 以下名称供 116/123 的业务与数据访问层使用（在上面的成员之后编号）
        Schedule = 9,
        Normal = 11,
        Sales = 12,
        AnnualSummary = 18,
        QuarterSummary = 19,
        MonthPlan = 20,
        WeekPlan = 21,
        DailyAffair = 22,
        // 以下名称供 057 的考核评分使用（CRM_KpiScore.Flag）
        KpiScore = 23,
        /// <summary>
        /// From here every member is unnumbered and counts up from KpiScore = 23, so PersonalTask
        /// is 24, None is 31 and SpurtTask is 53. Inserting a line shifts every later code.
        /// </summary>
        PersonalTask,
        WeeklyTask,
        DayPlan,
        LastWeekPlan,
        NextWeekPlan,
        TomorrowWorkPlan,
        OtherTask,
        None,
        Issue,
        TeamWeek,
        TeamMonth,
        TeamQuarter,
        TeamDay,
        TeamEvent,
        TeamYear,
        CommonTask,
        DailyTarget,
        FlowTask,
        Handle,
        OutSideAlert,
        WeekTarget,
        Weekly,
        WeeklySummary,
        Work_Plan,
        我的周日程安排,
        All,
        NormalTask,
        FormTask,
        MinTask,
        SpurtTask,
    }
}
