/*
 * Bundles one team day's data, meaning schedule entries, a task summary and task details, into one
 * serializable object with no logic of its own.
 */
using System;
using System.Collections.Generic;

using ZalvoLio.Model;

namespace ZalvoLio.Web.Models
{
    /// <summary>
    /// Binary serialization of this class also needs each non-null member's type to be
    /// serializable.
    /// </summary>
    [Serializable]
    public class TeamDayTaskModel
    {
        /// <summary>
        /// 日程信息
        /// </summary>
        public List<ScheduleBaseInfo> ScheduleList { get; set; }

        /// <summary>
        /// 当天任务统计
        /// </summary>
        public MyTaskSummaryInfo TaskSummary { get; set; }

        /// <summary>
        /// 任务信息
        /// </summary>
        public TeamDayTaskInfo TaskInfo { get; set; }
    }
}
