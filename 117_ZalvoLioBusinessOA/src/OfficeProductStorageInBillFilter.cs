using System;
using ZalvoLio.Model;

namespace ZalvoLio.Business.OA
{
    /// <summary>
    /// 【办公用品管理系统】查询物品入库单的过滤器
    /// </summary>
    public class OfficeProductStorageInBillFilter : OfficeProductBillFilter
    {
        #region 属性集

        #region 物品入库申请->供应商ID
        /// <summary>
        /// 物品入库申请->供应商ID
        /// </summary>
        public string SupplierTypeID { get; set; }
        #endregion

        #region 物品入库申请->经手人ID
        /// <summary>
        /// 物品入库申请->经手人ID
        /// </summary>
        public string HandPersonTypeID { get; set; }
        #endregion

        #region 物品入库申请->登记时间 起始时间
        /// <summary>
        /// 物品入库申请->登记时间 起始时间
        /// </summary>
        public DateTime? StartRegisterTime { get; set; }
        #endregion

        #region 物品入库申请->登记时间 截止时间
        /// <summary>
        /// 物品入库申请->登记时间 截止时间
        /// </summary>
        public DateTime? EndRegisterTime { get; set; }
        #endregion

        #endregion
    }
}
