/*
 * Extends ScheduleBaseInfo with a single textual Status for a collaborator's completion state,
 * stored as the tag string rather than as a number or a flag.
 */
using System.Runtime.Serialization;

namespace ZalvoLio.Mobile.Model
{
    /// <summary>
    /// 含有完成状态的轻量级模型
    /// </summary>
    public class LightScheduleBaseDetailInfo : ScheduleBaseInfo
    {
        /// <summary>
        /// 协作人任务完成情状态: 未开始==PlanSignTag,未完成=NotStartSignTag,已完成=FinishSignTag
        /// </summary>
        [DataMember]
        [Field("Status", DataType.String, false, false, false)]
        public string Status
        {
            get;
            set;
        }


    }
}
