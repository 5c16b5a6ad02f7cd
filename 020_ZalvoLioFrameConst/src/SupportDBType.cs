namespace ZalvoLio.Frame.Const
{
    /// <summary>
    /// 支持的数据库类型
    /// </summary>
    public enum SupportDBType
    {
        /// <summary>
        /// Microsoft SQL Server
        /// </summary>
        MSSql = 0,
        /// <summary>
        /// Oracle 
        /// </summary>
        Oracle = 1,
        /// <summary>
        /// FireBird
        /// </summary>
        FireBird = 2,
        /// <summary>
        /// 未设置（不支持的数据库）
        /// </summary>
        NoSupportDB = -1,
    }
}
