namespace ZalvoLio.Model
{
    /// <summary>
    /// 工作流接收人类型
    /// </summary>
    public enum WorkFlowReceiverType
    {
        /// <summary>
        ///普通人
        /// </summary>
        ForWard = 0,
        /// <summary>
        ///会签人
        /// </summary>
        Signer =1
    }
}
