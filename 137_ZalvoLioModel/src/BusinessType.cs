namespace ZalvoLio.Model
{
    /// <summary>
    /// 发送短信所在的业务
    /// </summary>
    public enum BusinessType
    {
        /// <summary>
        /// 未指定
        /// </summary>
        None = 0,

        /// <summary>
        /// 客户管理
        /// </summary>
        InterunitMgr = 1,

        /// <summary>
        /// 产品管理
        /// </summary>
        ProductMgr = 2
    }
}
