using ZalvoLio.Common.DataReader;
using System;

namespace ZalvoLio.Model
{
    /// <summary>
    /// One bill line in a receivables statement. The nullable amounts are null when a bill has no
    /// entry on that side. Total is not nullable, so it is 0 when unset.
    /// </summary>
    public class VerificationOfAccount
    {
        /// <summary>
        /// 单据日期
        /// </summary>
        public DateTime BillDate { get; set; }
        /// <summary>
        /// 单据流水号
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        /// 单据类型编码
        /// </summary>
        public string BillType { get; set; }
        /// <summary>
        /// 单据类型名称
        /// </summary>
        public string BillName { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Summary { get; set; }

        /// <summary>
        /// 应收减少
        /// </summary>
        public decimal? YingShouJian { get; set; }

        /// <summary>
        /// 应收增加
        /// </summary>
        public decimal? YingShouZeng { get; set; }

        /// <summary>
        /// 应收余额
        /// </summary>
        public decimal? YingShouYu { get; set; }

        /// <summary>
        /// 总应收余额
        /// </summary>
        public decimal Total { get; set; }

        /// <summary>
        /// 单据ID
        /// </summary>
        public string BillNumberId { get; set; }
    }
}
