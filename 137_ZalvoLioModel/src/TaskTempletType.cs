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
        WeekTemplet=4
    }
}
