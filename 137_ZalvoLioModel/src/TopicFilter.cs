/*
 * Holds the filters for listing discussion topics: creator type, a creation date range, and the
 * paging inherited from FilterBaseWithPager. Each end of the date range has a second read-only
 * property that widens the stored date, through the ToMorning and ToLateNight extensions, to the
 * start or the end of its day.
 */
using System;
using ZalvoLio.Common.Util;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 讨论区筛选。
    /// </summary>
    public class TopicFilter : FilterBaseWithPager
    {
        /// <summary>
        /// 创建人类型（employee或contact）。
        /// </summary>
        public string CreatorTypeID { get; set; }
        /// <summary>
        /// 开始创建日期。
        /// </summary>
        public DateTime? StartCreateTime { get; set; }

        /// <summary>
        /// 开始创建日期(0:00)。
        /// </summary>
        public DateTime? StartCreateTime_Morning
        {
            get
            {
                // Computed on every get from StartCreateTime, so it follows later changes to that
                // property; no start date means no lower bound, returned as null.
                if (!this.StartCreateTime.HasValue)
                    return null;
                else
                    return this.StartCreateTime.Value.ToMorning();
            }
        }

        /// <summary>
        /// 截止创建日期。
        /// </summary>
        public DateTime? EndCreateTime { get; set; }

        /// <summary>
        /// 截止创建日期(23:59:59)。
        /// </summary>
        public DateTime? EndCreateTime_LateNight
        {
            get
            {
                // Same rule for the upper bound: null EndCreateTime passes through as null,
                // otherwise ToLateNight is applied to its value.
                if (!this.EndCreateTime.HasValue)
                    return null;
                else
                    return this.EndCreateTime.Value.ToLateNight();
            }
        }
    }
    
}
