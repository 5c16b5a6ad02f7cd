namespace ZalvoLio.ERP.Model
{
    /// <summary>
    /// V3 单据类型
    /// </summary>
    public enum V3BillType
    {
        /// <summary>
        /// 销售单
        /// </summary>
        Sell = 11,
        /// <summary>
        /// 退货
        /// </summary>
        ReturnedSell = 45,
        /// <summary>
        /// 收款单
        /// </summary>
        Income = 4
    }
}
