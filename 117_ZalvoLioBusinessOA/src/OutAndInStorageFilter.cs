using System;
using ZalvoLio.Model;

namespace ZalvoLio.Business.OA
{
    /// <summary>
    /// 出入库统计表过滤器
    /// </summary>
    public class OutAndInStorageFilter : FilterBaseWithPager
    {
        #region 物品类型ID
        /// <summary>
        /// 物品类型ID
        /// </summary>
        public string ProductTypeID { get; set; }
        #endregion

        #region 出入库单据类型
        /// <summary>
        /// 出入库单据类型
        /// </summary>
        public OfficeProductBillType? BillType { get; set; }
        #endregion

        #region 统计时间 起始日期
        /// <summary>
        /// 统计时间 起始日期
        /// </summary>
        public DateTime? StartTime { get; set; }
        #endregion

        #region 统计时间 截止日期
        /// <summary>
        /// 统计时间 截止日期
        /// </summary>
        public DateTime? EndTime { get; set; }
        #endregion
    }
}
