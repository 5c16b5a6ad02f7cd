namespace ZalvoLio.Model
{
    /// <summary>
    /// 工作流超时类型
    /// </summary>
    public enum WorkFlowTimeoutType
    {
        /// <summary>
        ///未超时
        /// </summary>
        NoTimeout = 0,
        /// <summary>
        ///超时
        /// </summary>
        Timeout = 1,
        /// <summary>
        ///超时转交下一节点
        /// </summary>
        TimeoutToNext = 2,
        /// <summary>
        ///超时则流程终止
        /// </summary>
        TimeoutToEnd = 3
    }
}
