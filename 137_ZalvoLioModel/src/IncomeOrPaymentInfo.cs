using ZalvoLio.Common;
using ZalvoLio.Common.DataReader;
using System;
using System.Collections.Generic;

namespace ZalvoLio.Model
{
    /// <summary>
    /// Header of an income or payment bill. It has no stock location, because its lines are
    /// accounting subjects and not goods.
    /// </summary>
    public class IncomeOrPaymentBillInfo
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
        /// 业务员编码
        /// </summary>
        /// 
        public string BranchTypeId { get; set; }
        /// <summary>
        /// 业务员
        /// </summary>
        public string BranchName { get; set; }
        /// <summary>
        /// 往来单位编码
        /// </summary>
        public string BTypeId { get; set; }
        /// <summary>
        /// 往来单位
        /// </summary>
        public string BName { get; set; }
        /// <summary>
        /// 经手人编码
        /// </summary>
        public string HandlerTypeID { get; set; }
        /// <summary>
        /// 经手人
        /// </summary>
        public string HandlerName { get; set; }
        /// <summary>
        /// 部门编码
        /// </summary>
        public string DTypeId { get; set; }
        /// <summary>
        /// 部门
        /// </summary>
        public string DName { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Summary { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public string BillTypeName { get; set; }

        /// <summary>
        /// 单据列表
        /// </summary>
        public List<IncomeOrPaymentItem> Items { get; set; }
    }
    
    /// <summary>
    /// One line of an income or payment bill: an accounting subject and the amount booked to it.
    /// Price here holds that line amount.
    /// </summary>
    public class IncomeOrPaymentItem
    {
        /// <summary>
        /// 会计科目编码
        /// </summary>
        public string AUserCode { get; set; }
        /// <summary>
        /// 会计科目名称
        /// </summary>
        public string AFullName { get; set; }
        /// <summary>
        /// 金额
        /// </summary>
        public decimal Price { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Note { get; set; }
    }
}
