using ZalvoLio.Common;
using ZalvoLio.Common.DataReader;
using System;

namespace ZalvoLio.Model
{
    /// <summary>
    /// One line of a sale or sale-return bill. The amounts are kept as the ERP gives them and are
    /// not recomputed here, so Total, DiscountTotal and Taxtotal need not equal a product of the
    /// other fields.
    /// </summary>
    public class SellOrReturnedSellBillInfoItem
    {
        /// <summary>
        /// 商品编码
        /// </summary>
        public string PTypeId { get; set; }
        /// <summary>
        /// 商品代码
        /// </summary>
        public string PCode { get; set; }
        /// <summary>
        /// 商品名称
        /// </summary>
        public string PName { get; set; }
        /// <summary>
        /// 商品规格
        /// </summary>
        public string Standard { get; set; }
        /// <summary>
        /// 商品类型
        /// </summary>
        public string Type { get; set; }
        /// <summary>
        /// 仓库编码
        /// </summary>
        public string KTypeId { get; set; }
        /// <summary>
        /// 仓库代码
        /// </summary>
        public string KCode { get; set; }
        /// <summary>
        /// 仓库名称
        /// </summary>
        public string KName { get; set; }
        /// <summary>
        /// 单位件装换关系
        /// </summary>
        public string UnitName { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        public decimal Qty { get; set; }
        /// <summary>
        /// 单价
        /// </summary>
        public decimal Price { get; set; }
        /// <summary>
        /// 金额
        /// </summary>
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
        public decimal Tax { get; set; }
        /// <summary>
        /// 含税单价
        /// </summary>
        public decimal Taxprice { get; set; }
        /// <summary>
        /// 价税合计
        /// </summary>
        public decimal Taxtotal { get; set; }
        /// <summary>
        ///备注
        /// </summary>
        public string Note { get; set; }
    }
}
