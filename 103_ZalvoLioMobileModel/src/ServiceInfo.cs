/*
 * Holds the full detail of one service bill, adding contacts, scheduling, feedback, workflow
 * state, custom fields and selected material lines to the list-level members it inherits from
 * ServiceInfoForList, which in turn extends AnnexBase. Each member is an auto-property marked
 * DataMember plus a Field attribute whose first argument repeats the property name, so a rename
 * must change both. Most time values (RequestDate, ResponseDate, ReserveTime, LastExecTime,
 * HandleDate) are strings even though tagged DateTime, while Date1 and Date2 are nullable
 * DateTime. Int members start at 0, which already carries meaning in places: an unset FeeType
 * reads as no charge, Classification1 as a project problem and WFStatus as not started.
 * StatusColor is the one member here given only the name and type arguments.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using ZalvoLio.Mobile.Model.Domain;

namespace ZalvoLio.Mobile.Model
{
    /// <summary>
    /// 服务信息
    /// </summary>
    public class ServiceInfo : ServiceInfoForList
    {
        /// <summary>
        /// 物料列表
        /// </summary>
        [DataMember]
        [Field("ProductSelectList", DataType.String, false, true)]
        public List<ZalvoLio.Model.BillDetailProductInfo> ProductSelectList { get; set; }

        /// <summary>
        /// 单据ID
        /// </summary>
        [DataMember]
        [Field("ID", DataType.Int32, false, true)]
        public int ID { get; set; }

        /// <summary>
        /// 联系人电话
        /// </summary>
        [DataMember]
        [Field("LinkManMobilePhone", DataType.String, false, true)]
        public string LinkManMobilePhone { get; set; }

        /// <summary>
        /// 联系人部门
        /// </summary>
        [DataMember]
        [Field("LinkManDepartment", DataType.String, false, true)]
        public string LinkManDepartment { get; set; }

        /// <summary>
        /// 审批流ID
        /// </summary>
        [DataMember]
        [Field("WorkFlowID", DataType.String, false, true)]
        public string WorkFlowID { get; set; }

        /// <summary>
        /// 描述
        /// </summary>
        [DataMember]
        [Field("Description", DataType.String, false, true)]
        public string Description { get; set; }

        /// <summary>
        /// 请求时间（预约服务开始时间）
        /// </summary>
        [DataMember]
        [Field("RequestDate", DataType.DateTime, false, true)]
        public string RequestDate { get; set; }

        /// <summary>
        /// 响应时间
        /// </summary>
        [DataMember]
        [Field("ResponseDate", DataType.DateTime, false, true)]
        public string ResponseDate { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [DataMember]
        [Field("Note", DataType.String, false, true)]
        public string Note { get; set; }

        /// <summary>
        /// 协助人1类型ID
        /// </summary>
        [DataMember]
        [Field("Assistor1TypeID", DataType.String, false, true)]
        public string Assistor1TypeID { get; set; }

        /// <summary>
        /// 协助人2类型ID
        /// </summary>
        [DataMember]
        [Field("Assistor2TypeID", DataType.String, false, true)]
        public string Assistor2TypeID { get; set; }

        /// <summary>
        /// 服务态度
        /// </summary>
        [DataMember]
        [Field("Quality", DataType.Int32, false, true)]
        public int Quality { get; set; }

        /// <summary>
        /// 是否收费(0：不收费，1：收费)
        /// </summary>
        [DataMember]
        [Field("FeeType", DataType.Int32, false, true)]
        public int FeeType { get; set; }

        /// <summary>
        /// 客户建议
        /// </summary>
        [DataMember]
        [Field("Advise", DataType.String, false, true)]
        public string Advise { get; set; }

        /// <summary>
        /// 缺陷记录
        /// </summary>
        [DataMember]
        [Field("BugNote", DataType.String, false, true)]
        public string BugNote { get; set; }

        /// <summary>
        /// 客户反馈
        /// </summary>
        [DataMember]
        [Field("Feedback", DataType.String, false, true)]
        public string Feedback { get; set; }

        /// <summary>
        /// 序列号
        /// </summary>
        [DataMember]
        [Field("SerialNumber", DataType.String, false, true)]
        public string SerialNumber { get; set; }

        /// <summary>
        /// 问题级别（0为项目问题，1为系统问题）
        /// </summary>
        [DataMember]
        [Field("Classification1", DataType.Int32, false, true)]
        public int Classification1 { get; set; }

        /// <summary>
        /// 联系人类型ID
        /// </summary>
        [DataMember]
        [Field("LinkManTypeID", DataType.String, false, true)]
        public string LinkManTypeID { get; set; }

        /// <summary>
        /// 联系人电话
        /// </summary>
        [DataMember]
        [Field("LinkManPhone", DataType.String, false, true)]
        public string LinkManPhone { get; set; }

        /// <summary>
        /// 预约服务结束时间
        /// </summary>
        [DataMember]
        [Field("ReserveTime", DataType.DateTime, false, true)]
        public string ReserveTime { get; set; }

        /// <summary>
        /// 问题分类
        /// </summary>
        [DataMember]
        [Field("QuestionClassification", DataType.String, false, true)]
        public string QuestionClassification { get; set; }

        /// <summary>
        /// 系统类型
        /// </summary>
        [DataMember]
        [Field("QName", DataType.String, false, true)]
        public string QName { get; set; }

        /// <summary>
        /// 客户地址
        /// </summary>
        [DataMember]
        [Field("InterunitAddress", DataType.String, false, true)]
        public string InterunitAddress { get; set; }

        /// <summary>
        /// 模版ID
        /// </summary>
        [DataMember]
        [Field("templateID", DataType.Int32, false, true)]
        public int templateID { get; set; }

        /// <summary>
        /// 源单ID
        /// </summary>
        [DataMember]
        [Field("RequestID", DataType.Int32, false, true)]
        public int RequestID { get; set; }

        /// <summary>
        /// 源单类型
        /// </summary>
        [DataMember]
        [Field("CoBbsTypeId", DataType.String, false, true)]
        public string CoBbsTypeId { get; set; }

        /// <summary>
        /// 协助人姓名
        /// </summary>
        [DataMember]
        [Field("AssistorName", DataType.String, false, true)]
        public string AssistorName { get; set; }

        /// <summary>
        /// 服务负责人
        /// </summary>
        [DataMember]
        [Field("ServiceKowner", DataType.String, false, true)]
        public string ServiceKowner { get; set; }

        /// <summary>
        /// Open-ended values keyed by string, with object values, so readers must check or cast
        /// each value's type before using it. Like ProductSelectList, it is a collection tagged
        /// DataType.String, and it stays null until assigned, so callers should test for null
        /// before indexing or adding. A key that is already present is overwritten when set through
        /// the indexer, but Add throws on it. Unlike the other members it has no summary of its
        /// own.
        /// </summary>
        [DataMember]
        [Field("DynamicPropertys", DataType.String, false, true)]
        public Dictionary<string, object> DynamicPropertys { get; set; }


        /// <summary>
        /// 最后执行时间
        /// </summary>
        [DataMember]
        [Field("LastExecTime", DataType.DateTime, false, true)]
        public string LastExecTime { get; set; }

        /// <summary>
        /// 预警状态
        /// </summary>
        [DataMember]
        [Field("StatusColor", DataType.String)]
        public string StatusColor { get; set; }

        /// <summary>
        /// 联系人
        /// </summary>
        [DataMember]
        [Field("LinkManName", DataType.String, false, true)]
        public string LinkManName { get; set; }

        /// <summary>
        /// 服务态度名
        /// </summary>
        [DataMember]
        [Field("QualityName", DataType.String, false, true)]
        public string QualityName { get; set; }

        /// <summary>
        /// 开始时间
        /// </summary>
        [DataMember]
        [Field("Date1", DataType.DateTime, false, true)]
        public DateTime? Date1 { get; set; }

        /// <summary>
        /// 截至时间
        /// </summary>
        [DataMember]
        [Field("Date2", DataType.DateTime, false, true)]
        public DateTime? Date2 { get; set; }

        /// <summary>
        /// 项目名
        /// </summary>
        [DataMember]
        [Field("Combox1", DataType.Int32, false, true)]
        public int Combox1 { get; set; }

        /// <summary>
        /// 系统类型名
        /// </summary>
        [DataMember]
        [Field("Combox2", DataType.Int32, false, true)]
        public int Combox2 { get; set; }

        /// <summary>
        /// 项目名称
        /// </summary>
        [DataMember]
        [Field("Combox1Name", DataType.String, false, true)]
        public string Combox1Name { get; set; }

        /// <summary>
        /// 系统类型名
        /// </summary>
        [DataMember]
        [Field("Combox2Name", DataType.String, false, true)]
        public string Combox2Name { get; set; }

        /// <summary>
        /// 自定义字段1
        /// </summary>
        [DataMember]
        [Field("Field1", DataType.String, false, true)]
        public string Field1 { get; set; }

        /// <summary>
        /// 自定义字段2
        /// </summary>
        [DataMember]
        [Field("Field2", DataType.String, false, true)]
        public string Field2 { get; set; }

        /// <summary>
        /// 自定义字段3
        /// </summary>
        [DataMember]
        [Field("Field3", DataType.String, false, true)]
        public string Field3 { get; set; }

        /// <summary>
        /// 自定义字段4
        /// </summary>
        [DataMember]
        [Field("Field4", DataType.String, false, true)]
        public string Field4 { get; set; }

        /// <summary>
        /// 自定义字段5
        /// </summary>
        [DataMember]
        [Field("Field5", DataType.String, false, true)]
        public string Field5 { get; set; }

        /// <summary>
        /// 自定义数值1
        /// </summary>
        [DataMember]
        [Field("Num1", DataType.Decimal, false, true)]
        public decimal Num1 { get; set; }

        /// <summary>
        /// 自定义数值2
        /// </summary>
        [DataMember]
        [Field("Num2", DataType.Decimal, false, true)]
        public decimal Num2 { get; set; }

        /// <summary>
        /// 自定义数值3
        /// </summary>
        [DataMember]
        [Field("Num3", DataType.Decimal, false, true)]
        public decimal Num3 { get; set; }

        /// <summary>
        /// 自定义数值4
        /// </summary>
        [DataMember]
        [Field("Num4", DataType.Decimal, false, true)]
        public decimal Num4 { get; set; }

        /// <summary>
        /// 自定义数值5
        /// </summary>
        [DataMember]
        [Field("Num5", DataType.Decimal, false, true)]
        public decimal Num5 { get; set; }


        /// <summary>
        /// 执行结果
        /// </summary>
        [DataMember]
        [Field("ServiceResult", DataType.String, false, true)]
        public string ServiceResult { get; set; }

        /// <summary>
        /// 通过/不通过
        /// </summary>
        [DataMember]
        [Field("GotoNext", DataType.Int32, false, true)]
        public int GotoNext { get; set; }

        /// <summary>
        /// 工作流实例类型（T：代表主流程，CO：代表变更流程）
        /// </summary>
        [DataMember]
        [Field("WFInstanceTypeId", DataType.String, false, true)]
        public string WFInstanceTypeId { get; set; }
        /// <summary>
        /// 主审批流状态 0:未启动，1:执行中，2:已完成
        /// </summary>
        [DataMember]
        [Field("WFStatus", DataType.Int32, false, true)]
        public int WFStatus { get; set; }

        /// <summary>
        /// 是否已办理
        /// </summary>
        [DataMember]
        [Field("IsOK", DataType.Boolean, false, true)]
        public bool IsOK { get; set; }


        /// <summary>
        /// 办理时间
        /// </summary>
        [DataMember]
        [Field("HandleDate", DataType.DateTime, false, true)]
        public string HandleDate { get; set; }

    }
}
