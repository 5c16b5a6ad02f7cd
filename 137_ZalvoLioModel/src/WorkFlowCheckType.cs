namespace ZalvoLio.Model
{
    /// <summary>
    /// 工作流判断类型
    /// </summary>
    public enum WorkFlowCheckType
    {
        /// <summary>
        ///判断之前
        /// </summary>
        checkBefore = 0,
        /// <summary>
        ///投票
        /// </summary>
        vote = 2,
        /// <summary>
        ///会签
        /// </summary>
        agree = 4
    }
}
