namespace ZalvoLio.Model
{
    /// <summary>
    /// An unset field defaults to 0, which reads as BatchDep, the department batch update.
    /// </summary>
    public enum WeiXinAsyncTaskType
    {
        /// <summary>
        /// 批量更新部门
        /// </summary>
        BatchDep = 0,
        /// <summary>
        /// 批量更新人员
        /// </summary>
        BatchUser = 1,
        /// <summary>
        /// 更新关注状态
        /// </summary>
        BatchCallAttention = 2,
        CreateEmplys,
        External,
    }
}
