using ZalvoLio.Common;
using ZalvoLio.Common.DataReader;
using System;
using System.Collections.Generic;

namespace ZalvoLio.Model
{
    /// <summary>
    /// Header of a purchase or purchase-return bill read from the ERP; the lines are in Items.
    /// BillTypeName tells the two kinds apart, since both share this shape.
    /// </summary>
    public class PurchaseORReturnedPurchaseBillInfo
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
        /// 仓库编码
        /// </summary>
        public string KTypeId { get; set; }
        /// <summary>
        /// 仓库
        /// </summary>
        public string KName { get; set; }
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
        public List<PurchaseORReturnedPurchaseBillInfoItem> Items { get; set; }
    }
}
