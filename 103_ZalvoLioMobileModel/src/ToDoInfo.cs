using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using ZalvoLio.Mobile.Model.Domain;

namespace ZalvoLio.Mobile.Model
{
    /// <summary>
    /// 任务
    /// </summary>
    public class ToDoInfo : AnnexBase
    {
        /// <summary>
        /// 任务类型
        /// 1/啥也不是，非单据类
        /// 2/单据类
        /// 3/工作流
        /// </summary>
        [DataMember]
        [Field("TaskType", DataType.String)]
        public int TaskType { set; get; }

        /// <summary>
        /// 任务ID
        /// </summary>
        [DataMember]
        [Field("Id", DataType.String, true, true, true)]
        public string Id { set; get; }

        /// <summary>
        /// 类型ID
        /// </summary>
        [DataMember]
        [Field("TypeID", DataType.String)]
        public string TypeID { set; get; }

        /// <summary>
        /// 主题
        /// </summary>
        [DataMember]
        [Field("Subject", DataType.String)]
        public string Subject { set; get; }

        /// <summary>
        /// 备注
        /// </summary>
        [DataMember]
        [Field("Comment", DataType.String)]
        public string Comment { set; get; }

        /// <summary>
        /// 创建人类型ID
        /// </summary>
        [DataMember]
        [Field("CreatorTypeID", DataType.String)]
        public string CreatorTypeID { set; get; }

        /// <summary>
        /// 创建者
        /// </summary>
        [DataMember]
        [Field("CreatorName", DataType.String)]
        public string CreatorName { set; get; }

        /// <summary>
        /// 创建时间
        /// </summary>
        [DataMember]
        [Field("CreateDate", DataType.DateTime, false,false)]
        public string CreateDate { set; get; }

        /// <summary>
        /// 对象类型 ID
        /// </summary>
        [DataMember]
        [Field("ObjectTypeInt", DataType.Int32, false, true)]
        public int ObjectType { set; get; }

        /// <summary>
        /// 所属对象  显示名称
        /// </summary>
        [DataMember]
        [Field("Object", DataType.String)]
        public string ObjectDisplayName { set; get; }

        /// <summary>
        /// 对象类型  单据名称类型
        /// </summary>
        [DataMember]
        [Field("ObjectType", DataType.String)]
        public string ObjectName { set; get; }

        /// <summary>
        /// 单据简称
        /// </summary>
        [DataMember]
        [Field("jc", DataType.String)]
        public string ObjectShortName { set; get; }

        /// <summary>
        /// 状态
        /// </summary>
        [DataMember]
        [Field("statType", DataType.String)]
        public string StatusType { get; set; }

        /// <summary>
        /// 最后修改时间
        /// </summary>
        [DataMember]
        [Field("LastModifyDate", DataType.DateTime,false,false)]
        public string LastModifyDate { set; get; }

        /// <summary>
        /// 员工列表
        /// </summary>
        [DataMember]
        [Field("EmployeeList", DataType.String, false, false)]
        public List<LightEmployeeInfo> EmployeeList { set; get; }

        /// <summary>
        /// 签收人列表
        /// </summary>
        [DataMember]
        [Field("SignerList", DataType.String, false, false)]
        public List<LightEmployeeInfo> SignerList { set; get; }

        /// <summary>
        /// 数量
        /// </summary>
        [DataMember]
        [Field("recordcount", DataType.Int32, false, false)]
        public int RecordCount { set; get; }

        /// <summary>
        /// 流程ID
        /// </summary>
        [DataMember]
        [Field("FlowID", DataType.Int32, false, false)]
        public int FlowID { set; get; }

        /// <summary>
        /// 员工头像地址
        /// </summary>
        [DataMember]
        [Field("HeadPicture", DataType.String)]
        public string HeadPicture { get; set; }
    }
}
