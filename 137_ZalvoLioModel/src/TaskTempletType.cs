namespace ZalvoLio.Model
{
    /// <summary>
    /// 任务模版类型
    /// </summary>
    public enum TaskTempletType
    {
        /// <summary>
        /// 临时模版
        /// </summary>
        EventTemplet=0,
        /// <summary>
        /// 年度模版
        /// </summary>
        YearTemplet = 1,
        /// <summary>
        /// 季度模版
        /// </summary>
        QuarterTemplet =2,
        /// <summary>
        /// 月度模版
        /// </summary>
        MonthTemplet = 3,
        /// <summary>
        /// 周模版
        /// </summary>
        WeekTemplet=4,
        // 以下名称供 PubBusiness（036/048/062/077/107/122）使用（在上面的成员之后编号）
        EventTask = 5,
        MonthTask = 6,
        QuarterTask = 7,
        YearTask = 8,
        month = 9,
        quarter = 10,
        year = 11,
        day = 12,
        // 以下名称供 122 的控件（CrmCommonWidgets/BootsrapClientControlHelper）使用（在上面的成员之后编号）
        Common = 13,
        Gather = 14,
        SalesRegister = 15,
        SalesTask = 16,
        FormTask,
        MinTask,
        NormalTask,
        SpurtTask,
        QuickTask,
    }
}
