namespace ZalvoLio.Frame.Const
{
    /// <summary>
    /// 常量
    /// </summary>
    public static class CrmConstants
    {
        /// <summary>
        /// 逗号（多个ID之间的分隔符）
        /// </summary>
        public const string COMMA = ",";
    }
}
