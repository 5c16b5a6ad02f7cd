using System.Runtime.Serialization;

namespace ZalvoLio.Mobile.Model
{
    /// <summary>
    /// 轻量级 的 日程安排 信息
    /// </summary>
    public class LightScheduleBaseInfo : ScheduleBaseInfo
    {
        /// <summary>
        /// 状态：已完成为True，没有完成为False
        /// </summary>
        [DataMember]
        [Field("Status", DataType.Boolean, false, false, false)]
        public bool Status
        {
            // Here Status is a bool: true means finished. Other schedule subclasses use a string
            // or an int for it.
            get;
            set;
        }

        /// <summary>
        /// 是否是日常工作  月度工作计划用到的字段
        /// </summary>
        [DataMember]
        [Field("IsRoutineWork", DataType.Boolean, false, false, false)]
        public bool IsRoutineWork
        {
            get;
            set;
        }

        /// <summary>
        /// TotalCount数据库记录总数 输入计划需要 剩余量 和 完成量 字段
        /// </summary>
        [DataMember]
        [Field("TotalCount", DataType.Int32, false, false, false)]
        public int TotalCount
        {
            // Used by plan entry to work out what is left and what is done; for example TotalCount
            // 10 with 4 done leaves 6.
            get;
            set;
        }

        /// <summary>
        /// 数据库记录总数
        /// </summary>
        [DataMember]
        [Field("RecordCount", DataType.Int32, false, false, false)]
        public int RecordCount
        {
            // The total number of rows for the query, repeated on each item.
            get;
            set;
        }
    }

    /// <summary>
    /// 轻量级 的 日程安排 信息  带有 任务完成度
    /// </summary>
    public class LightScheduleBaseTdInfo : ScheduleBaseInfo
    {
        /// <summary>
        /// 协作人任务完成情状态: 未开始==PlanSignTag,未完成=NotStartSignTag,已完成=FinishSignTag
        /// </summary>
        [DataMember]
        [Field("Status", DataType.String, false, false, false)]
        public string Status
        {
            // Holds tag names such as PlanSignTag or FinishSignTag, not a bool like
            // LightScheduleBaseInfo.Status.
            get;
            set;
        }

        /// <summary>
        /// ModuleCommon日程完成度里总共几个
        /// </summary>
        [DataMember]
        [Field("RecordCount", DataType.Int32, false, false, false)]
        public int RecordCount
        {
            // The total number of collaborators used for completion, not a paging count.
            get;
            set;
        }
    }
}
