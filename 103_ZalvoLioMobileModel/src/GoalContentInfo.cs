/*
 * Holds one goal or work task for the mobile side, mapped to the CRM_MyTask table. It combines the
 * task's own scalar fields with its related collections: task items, progress and summary
 * comments, schedule trail, work logs, events, work plans, the employees in each role and the
 * related units. None of the lists is initialized, so each stays null until assigned and readers
 * must check before iterating. Dates are kept as strings even where their Field type is DateTime.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using ZalvoLio.Mobile.Model.Domain;
using ZalvoLio.Model;

namespace ZalvoLio.Mobile.Model
{
    /// <summary>
    /// Several Field attributes declare a type that differs from the property. The List properties,
    /// EnableSaleTask and EnableEventTaskTitle are tagged DataType.String. TaskSetSchemeId is an
    /// int tagged String under the key TaskSetSchemeID. CreateDate, ModifyDate and TargetDate are
    /// strings tagged DateTime. Code that reads Field metadata sees these declared types, not the
    /// CLR ones. GoalContentList and GoalSummaryList share the CommentInfo type. GoalInterunitList
    /// holds InterunitBase records, so changes to InterunitBase reach this list too. The four role
    /// lists all use EmployeeBase and differ only by Field key.
    /// </summary>
    [DataContract]
    [Table("CRM_MyTask")]
    public class GoalContentInfo : AnnexBase
    {
        /// <summary>
        /// 主任务下的所有任务事项列表
        /// </summary>
        [DataMember]
        [Field("MyTaskItemList", DataType.String, false, true)]
        public List<MyTaskItemInfo> MyTaskItemList { get; set; }


        /// <summary>
        /// 任务id
        /// </summary>
        [DataMember]
        [Field("Id", DataType.String, true, true, true)]
        public string Id { get; set; }



        /// <summary>
        /// 对象的类型(类型为工作任务的时候填WortTask)
        /// </summary>
        [DataMember]
        [Field("TypeId", DataType.String)]
        public string TypeId { get; set; }

        /// <summary>
        /// 目标的标题
        /// </summary>
        [DataMember]
        [Field("Subject", DataType.String)]
        public string Subject { get; set; }

        /// <summary>
        /// 目标的内容
        /// </summary>
        [DataMember]
        [Field("Content", DataType.String)]
        public string Content { get; set; }

        /// <summary>
        /// 工作任务的进展情况
        /// </summary>
        [DataMember]
        [Field("GoalContentList", DataType.String)]
        public List<CommentInfo> GoalContentList { get; set; }


        /// <summary>
        /// 工作任务的轨迹列表
        /// </summary>
        [DataMember]
        [Field("GoalScheduleList", DataType.String)]
        public List<TaskScheduleInfo> GoalScheduleList { get; set; }

        /// <summary>
        /// 工作任务的日志列表
        /// </summary>
        [DataMember]
        [Field("TaskWorkList", DataType.String)]
        public List<MyTaskWorkInfo> TaskWorkList { get; set; }

        /// <summary>
        /// 工作任务的日志列表
        /// </summary>
        [DataMember]
        [Field("EventWorkList", DataType.String)]
        public List<MyTaskEventInfo> EventWorkList { get; set; }


        /// <summary>
        /// 工作任务计划列表
        /// </summary>
        [DataMember]
        [Field("GoalWorkList", DataType.String)]
        public List<WorkInfo> GoalWorkList { get; set; }

        /// <summary>
        /// 工作任务总结列表
        /// </summary>
        [DataMember]
        [Field("GoalSummaryList", DataType.String)]
        public List<CommentInfo> GoalSummaryList { get; set; }

        /// <summary>
        /// 创建人类型(员工，客户，供应商...)
        /// </summary>
        [DataMember]
        [Field("CreatorTypeID", DataType.String)]
        public string CreatorTypeID { get; set; }


        /// <summary>
        /// 创建人名称
        /// </summary>
        [DataMember]
        [Field("CreatorName", DataType.String)]
        public string CreatorName { get; set; }

        /// <summary>
        /// 修改人类型(员工，客户，供应商...)
        /// </summary>
        [DataMember]
        [Field("EditorTypeID", DataType.String)]
        public string EditorTypeID { get; set; }


        /// <summary>
        /// 修改人名称
        /// </summary>
        [DataMember]
        [Field("EditorName", DataType.String)]
        public string EditorName { get; set; }

        /// <summary>
        /// 创建日期
        /// </summary>
        [DataMember]
        [Field("CreateDate", DataType.DateTime)]
        public string CreateDate { get; set; }

        /// <summary>
        /// 修改日期
        /// </summary>
        [DataMember]
        [Field("ModifyDate", DataType.DateTime)]
        public string ModifyDate { get; set; }

        /// <summary>
        /// Nullable, so an absent value stays null instead of becoming 0; its Field type is Int32
        /// under the key ContentForm. TaskSetSchemeId, Flag and SummeryId, by contrast, are plain
        /// ints that default to 0 and cannot tell "not set" from zero. Nothing in this class
        /// restricts which numbers ContentForm may hold.
        /// </summary>
        [DataMember]
        [Field("ContentForm", DataType.Int32)]
        public int? ContentForm { get; set; }

        /// <summary>
        /// 任务的分类
        /// </summary>
        [DataMember]
        [Field("TaskSetSchemeID", DataType.String)]
        public int TaskSetSchemeId { get; set; }

        /// <summary>
        /// 任务标识
        /// </summary>
        [DataMember]
        [Field("Flag", DataType.Int32)]
        public int Flag { get; set; }

        /// <summary>
        /// 目标日期
        /// </summary>
        [DataMember]
        [Field("TargetDate", DataType.DateTime)]
        public string TargetDate { get; set; }


        /// <summary>
        /// 审核状态
        /// </summary>
        [DataMember]
        [Field("CheckStatus", DataType.String)]
        public string CheckStatus { get; set; }
       
        /// <summary>
        /// 总结的Id
        /// </summary>
        [DataMember]
        [Field("SummeryId", DataType.Int32)]
        public int SummeryId { get; set; }

        /// <summary>
        /// 目标的审批人列表
        /// </summary>
        [DataMember]
        [Field("GoalCheckList", DataType.String)]
        public List<EmployeeBase> GoalCheckList { get; set; }

        /// <summary>
        /// 目标的签收人列表
        /// </summary>
        [DataMember]
        [Field("GoalSignList", DataType.String)]
        public List<EmployeeBase> GoalSignList { get; set; }

        /// <summary>
        /// 目标的执行人列表
        /// </summary>
        [DataMember]
        [Field("GoalExectorList", DataType.String)]
        public List<EmployeeBase> GoalExectorList { get; set; }

        /// <summary>
        /// 目标的接受人列表
        /// </summary>
        [DataMember]
        [Field("GoalReceiverList", DataType.String)]
        public List<EmployeeBase> GoalReceiverList { get; set; }

        /// <summary>
        /// 目标的相关单位列表
        /// </summary>
        [DataMember]
        [Field("GoalInterunitList", DataType.String)]
        public List<InterunitBase> GoalInterunitList { get; set; }

        /// <summary>
        /// 目标的总结
        /// </summary>
        [DataMember]
        [Field("Summery", DataType.String)]
        public string Summery { get; set; }

        /// <summary>
        /// 头像地址
        /// </summary>
        [DataMember]
        [Field("HeadPicture", DataType.String, false, true)]
        public string HeadPicture { get; set; }

        /// <summary>
        /// 业务进展（true:允许 false:不允许）
        /// </summary>
        [DataMember]
        [Field("EnableSaleTask", DataType.String, false, true)]
        public bool EnableSaleTask { get; set; }

        /// <summary>
        /// 工作日志支持事项（true:允许 false:不允许）
        /// </summary>
        [DataMember]
        [Field("EnableEventTaskTitle", DataType.String, false, true)]
        public bool EnableEventTaskTitle { get; set; }
    }
}
