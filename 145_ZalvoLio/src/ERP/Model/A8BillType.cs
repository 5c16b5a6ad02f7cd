namespace ZalvoLio.ERP.Model
{
    /// <summary>
    /// A8 单据类型
    /// </summary>
    public enum A8BillType
    {
        /// <summary>
        /// 销售单
        /// </summary>
        Sell = 11,
        /// <summary>
        /// 退货单
        /// </summary>
        ReturnedSell = 45,
        /// <summary>
        /// 代销单
        /// </summary>
        AgentSell = 140,
        /// <summary>
        /// 代销结算单
        /// </summary>
        AgentBalance = 141,
        /// <summary>
        /// 代销退货单
        /// </summary>
        AgentRetuned = 142,
        /// <summary>
        /// 产品转换单
        /// </summary>
        ChangeSell = 502
    }
}
