namespace ZalvoLio.Model
{
    /// <summary>
    /// 工作流执行结果
    /// </summary>
    public enum WorkFlowExecuteResult
    {
        /// <summary>
        ///执行其他的业务规则失败
        /// </summary>
        ExcuteOtherBusinessEventErr = -101,
        /// <summary>
        ///无法跳转到下一节点
        /// </summary>
        CantGotoNexErr = -100,
        /// <summary>
        ///已终止
        /// </summary>
        Veto = -1,
        /// <summary>
        ///超时终止
        /// </summary>
        TimeOutStop = -2,
        /// <summary>
        ///流程强制终止
        /// </summary>
        Stop = -3,
        /// <summary>
        ///等待处理
        /// </summary>
        Begin = 0,
        /// <summary>
        ///处理中
        /// </summary>
        Handling = 1,
        /// <summary>
        ///已完成
        /// </summary>
        End = 2
    }
}
