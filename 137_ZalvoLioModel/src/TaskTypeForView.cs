namespace ZalvoLio.Model
{
    /// <summary>
    /// 任务类型枚举 用于界面展示
    /// </summary>
    public enum TaskTypeForView
    {
        /// <summary>
        /// 年任务
        /// </summary>
        Year = 1,
        /// <summary>
        /// 季度任务
        /// </summary>
        Quarter = 2,
        /// <summary>
        /// 月任务
        /// </summary>
        Month = 3,
        /// <summary>
        /// 周任务
        /// </summary>
        Week = 4,
    }
}
