/*
 * Paged filter with optional customer, classification, date, department, region and owner
 * criteria. The classifications are strings here, unlike the int ones on InterunitInfo.
 */
using System;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 客户应收款（及其明细）查询条件
    /// </summary>
    public class InterunitReceivableFilter : FilterBaseWithPager
    {
        public string InterunitTypeID { get; set; }

        public string Classification1 { get; set; }

        public string Classification2 { get; set; }

        public string Classification3 { get; set; }

        public string Classification4 { get; set; }

        public DateTime? StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        public string Department { get; set; }

        public int? Region1 { get; set; }

        public int? Region2 { get; set; }

        public int? Region3 { get; set; }

        public int? Region4 { get; set; }

        public string ManagerTypeID { get; set; }

        /// <summary>
        /// HasTradPrice, HasContractPrice and DetailFlag are non-nullable, so they default to
        /// false, false and 0 rather than being unset.
        /// </summary>
        public bool HasTradPrice { get; set; }

        public bool HasContractPrice { get; set; }

        public int DetailFlag { get; set; }

        public string OrderField { get; set; }
    }
}
