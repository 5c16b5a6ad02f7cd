using System;
using ZalvoLio.Model;

namespace ZalvoLio.Business.OA
{
    /// <summary>
    /// 【办公用品管理系统】查询物品领用单的过滤器
    /// </summary>
    public class OfficeProductStorageOutBillFilter : OfficeProductBillFilter
    {
        #region 属性集

        #region 物品领用单属性->物品领用->申请人
        /// <summary>
        /// 物品领用单属性->物品领用->申请人
        /// </summary>
        public string ApplicantTypeID { get; set; }
        #endregion

        #region 物品领用单属性->物品领用->申请时间 起始日期
        /// <summary>
        /// 物品领用单属性->物品领用->申请时间 起始日期
        /// </summary>
        public DateTime? StartApplicantTime { get; set; }
        #endregion

        #region 物品领用单属性->物品领用->申请时间 截止日期
        /// <summary>
        /// 物品领用单属性->物品领用->申请时间 截止日期
        /// </summary>
        public DateTime? EndApplicantTime { get; set; }
        #endregion

        #endregion
    }
}
