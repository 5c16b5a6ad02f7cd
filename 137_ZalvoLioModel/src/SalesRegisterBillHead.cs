/*
 * Header fields of a sales quotation bill: type ids, quantity and money totals, dates and text
 * fields, with no constructor logic.
 */
using System;

namespace ZalvoLio.Model
{
    #region  ErpHead

    /// <summary>
    /// 销售报价实体类
    /// </summary>
    public class SalesRegisterBillHead
    {
        #region  Member Variables

        public string BtypeId { get; set; }

        public string EtypeId { get; set; }

        public string KtypeId { get; set; }

        /// <summary>
        /// The decimal totals and Rate start at 0 until they are set.
        /// </summary>
        public decimal TotalQty { get; set; }

        public decimal TotalMoney { get; set; }

        public int BillNumberId { get; set; }

        public string BillCode { get; set; }

        public string DtypeId { get; set; }

        public string StypeId { get; set; }

        public string CID { get; set; }

        public decimal Rate { get; set; }

        /// <summary>
        /// ReachDate and ToDate are not nullable, so an unset date is DateTime.MinValue rather than
        /// null.
        /// </summary>
        public DateTime ReachDate { get; set; }

        public string Summary { get; set; }

        public string comment { get; set; }

        public decimal accounte { get; set; }

        public DateTime ToDate { get; set; }

        public string Unit { get; set; }

        public string GoodsNum { get; set; }

        public string PackWay { get; set; }

        public string WayBillcode { get; set; }

        public string Explain { get; set; }

        public string entryCode { get; set; }

        /// <summary>
        /// preTotal is held as a string, not as a decimal like TotalMoney, so no numeric checks
        /// apply to it here.
        /// </summary>
        public string preTotal { get; set; }
        #endregion
    }

    #endregion ErpHead
}
