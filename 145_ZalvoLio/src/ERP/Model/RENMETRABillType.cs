namespace ZalvoLio.ERP.Model
{
    /// <summary>
    /// 单据类型
    /// </summary>
    public enum RENMETRABillType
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
        /// 采购单
        /// </summary>
        Purchase = 34,
        /// <summary>
        /// 采购退货
        /// </summary>
        ReturnedPurchase = 6,
        /// <summary>
        /// 收款单
        /// </summary>
        Income = 4,
        /// <summary>
        /// 付款单
        /// </summary>
        Payment = 66
    }
}
