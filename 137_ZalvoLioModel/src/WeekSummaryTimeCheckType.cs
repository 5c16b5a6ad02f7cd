namespace ZalvoLio.Model
{
    /// <summary>
    /// 周工作定义类型
    /// </summary>
    public enum WeekSummaryTimeCheckType
    {
        /// <summary>
        /// 本周
        /// </summary>
        LocalWeek = 0,
        /// <summary>
        /// 下周
        /// </summary>
        NextWeek = 1
    }
}
