using System;
using ZalvoLio.Model;

namespace ZalvoLio.Plugin.LorleVik
{
    /// <summary>
    /// 联络单列表筛选类（分页，TotalCount 由查询回填）
    /// </summary>
    public class CommunicateFilter : FilterBaseWithPager
    {
        /// <summary>
        /// 开始日期（为空不限）
        /// </summary>
        public DateTime? StartDate { get; set; }
        /// <summary>
        /// 结束日期（为空不限）
        /// </summary>
        public DateTime? EndDate { get; set; }
        /// <summary>
        /// 联络单状态（为空不限）
        /// </summary>
        public CommunicateStatusType? Status { get; set; }
        /// <summary>
        /// 创建人编号
        /// </summary>
        public string CreaterTypeId { get; set; }
        /// <summary>
        /// 联络人编号
        /// </summary>
        public string CommunicatorTypeID { get; set; }
    }
}
