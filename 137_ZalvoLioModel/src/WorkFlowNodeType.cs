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
        EndNode = -1,
        // 以下名称供 116/123 的业务与数据访问层使用（在上面的成员之后编号）
        WriteFormNode = 3,
    }
}
