namespace ZalvoLio.Model
{
    /// <summary>
    /// 销售登记导出到账套的单据明细行（与 SalesRegisterBillHead 配对）。
    /// </summary>
    public class SalesRegisterBillDetail
    {
        /// <summary>
        /// 所属单据ID（SalesRegisterBillHead.BillNumberId）
        /// </summary>
        public int BillNumberId { get; set; }

        /// <summary>
        /// 商品ID
        /// </summary>
        public string PtypeId { get; set; }

        public decimal Qty { get; set; }

        public decimal Price { get; set; }

        /// <summary>
        /// 金额
        /// </summary>
        public decimal Sum { get; set; }

        public decimal Total { get; set; }

        /// <summary>
        /// 折扣率
        /// </summary>
        public decimal Discount { get; set; }

        /// <summary>
        /// 折后单价
        /// </summary>
        public decimal DiscountPrice { get; set; }

        /// <summary>
        /// 折后金额
        /// </summary>
        public decimal DiscountTotal { get; set; }

        /// <summary>
        /// 税率
        /// </summary>
        public decimal TaxRate { get; set; }

        /// <summary>
        /// 含税单价
        /// </summary>
        public decimal TaxPrice { get; set; }

        /// <summary>
        /// 税额
        /// </summary>
        public decimal Tax { get; set; }

        /// <summary>
        /// 价税合计
        /// </summary>
        public decimal TaxTotal { get; set; }

        public string Summary { get; set; }
    }
}
