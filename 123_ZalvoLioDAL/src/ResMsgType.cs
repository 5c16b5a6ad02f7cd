namespace ZalvoLio.DAL
{
    /// <summary>
    /// 错误代码：数据访问层抛出的 ProgramException 带出的代码（与其它处的 -1 相同）
    /// </summary>
    public static class ResMsgType
    {
        /// <summary>
        /// 出错
        /// </summary>
        public const int Error = -1;
    }
}
