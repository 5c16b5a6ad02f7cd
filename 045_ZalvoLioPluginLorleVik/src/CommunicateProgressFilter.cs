using System;

namespace ZalvoLio.Plugin.LorleVik
{
    /// <summary>
    /// 联络单进度筛选类
    /// </summary>
    public class CommunicateProgressFilter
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
        /// 联络单Id
        /// </summary>
        public int CommunicateId { get; set; }
        /// <summary>
        /// 是否首次加载（页面用：首次加载无数据时的提示）
        /// </summary>
        public bool IsFirstLoad { get; set; }
    }
}
