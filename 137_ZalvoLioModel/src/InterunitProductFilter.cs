using System;

namespace ZalvoLio.Model
{
    /// <summary>
    /// Paged query filter for customer products. Every criterion is optional, and null means the
    /// condition is not applied.
    /// </summary>
    public class InterunitProductFilter : FilterBaseWithPager
    {
        /// <summary>
        /// 操作状态
        /// </summary>
        public int? OperationStatus { get; set; }

        /// <summary>
        /// 买入时间起
        /// </summary>
        public DateTime? BuyTimeStart { get; set; }

        /// <summary>
        /// 买入时间止
        /// </summary>
        public DateTime? BuyTimeEnd { get; set; }

        /// <summary>
        /// 往来单位
        /// </summary>
        public string InterunitTypeId { get; set; }

        /// <summary>
        /// 产品
        /// </summary>
        public string ProductTypeId { get; set; }

        /// <summary>
        /// 保修起
        /// </summary>
        public DateTime? GuaranteeTimeStart { get; set; }

        /// <summary>
        /// 保修止
        /// </summary>
        public DateTime? GuaranteeTimeEnd { get; set; }

        /// <summary>
        /// 报废起
        /// </summary>
        public DateTime? ConsumptionTimeStart { get; set; }

        /// <summary>
        /// 报废止
        /// </summary>
        public DateTime? ConsumptionTimeEnd { get; set; }

        /// <summary>
        /// 是否导出
        /// </summary>
        public bool? IsExport { get; set; }

    }
}
