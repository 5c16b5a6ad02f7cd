using System;
using System.Collections.Generic;
using System.Web;
using ZalvoLio.Model;
namespace ZalvoLio.Web.Models
{
    /// <summary>
    /// 团队任务查看界面的viewmodel
    /// </summary>
    [Serializable]
    public class TeamDayTaskModel
    {
        /// <summary>
        /// 当天的安排
        /// </summary>
        public List<ScheduleBaseInfo> ScheduleList { get; set; }
        /// <summary>
        /// 任务完成摘要
        /// </summary>
        public MyTaskSummaryInfo TaskSummary { get; set; }

        /// <summary>
        /// 当天电子任务单数据
        /// </summary>
        public TeamDayTaskInfo TaskInfo { get; set; }
    }
}
