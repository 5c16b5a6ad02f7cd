namespace ZalvoLio.Model
{
    /// <summary>
    /// 工作流节点类型
    /// </summary>
    public enum WorkFlowNodeType
    {
        /// <summary>
        ///开始节点
        /// </summary>
        BeginNode = 0,
        /// <summary>
        ///办理节点
        /// </summary>
        TaskNode = 1,
        /// <summary>
        ///结束节点
        /// </summary>
        EndNode = -1
    }
}
