using System;
using System.Runtime.Serialization;
using ZalvoLio.Mobile.Model.Domain;

namespace ZalvoLio.Mobile.Model {
    /// <summary>
    /// Im消息
    /// </summary>
    public class CrmImMessageInfo : EntityBase {
        /// <summary>
        /// 消息类型
        /// </summary>
        [DataMember]
        [Field("MsgType", DataType.String, false, true)]
        public int? MsgType { get; set; }

        /// <summary>
        /// 消息内容 待办时为GUID 目标时为json格式
        /// </summary>
        [DataMember]
        [Field("Content", DataType.String, false, true)]
        public string Content { get; set; }

        /// <summary>
        /// 对象类型
        /// </summary>
        [DataMember]
        [Field("ObjectType", DataType.Int32, false, true)]
        public int ObjectType { get; set; }

        /// <summary>
        /// 单据Id
        /// </summary>
        [DataMember]
        [Field("TypeId", DataType.String, false, true)]
        public string TypeId { get; set; }

        /// <summary>
        /// 消息发送时间
        /// </summary>
        [DataMember]
        [Field("BeginSendTime", DataType.DateTime, false, true)]
        public string BeginSendTime { get; set; }

        /// <summary>
        /// 消息记录时间
        /// </summary>
        [DataMember]
        [Field("CreateTime", DataType.DateTime, false, true)]
        public string CreateTime { get; set; }

        /// <summary>
        /// 发送者TypeID
        /// </summary>
        [DataMember]
        [Field("SenderTypeID", DataType.String, false, true)]
        public string SenderTypeID { get; set; }

        /// <summary>
        /// 发送者名称
        /// </summary>
        [DataMember]
        [Field("SenderName", DataType.String, false, true)]
        public string SenderName { get; set; }

        /// <summary>
        /// 接收者TypeID
        /// </summary>
        [DataMember]
        [Field("ReceiverTypeID", DataType.String, false, true)]
        public string ReceiverTypeID { get; set; }

        /// <summary>
        /// 接收者TypeName
        /// </summary>
        [DataMember]
        [Field("ReceiverName", DataType.String, false, true)]
        public string ReceiverName { get; set; }

        /// <summary>
        /// 消息标题
        /// </summary>
        [DataMember]
        [Field("Subject", DataType.String, false, true)]
        public string Subject { get; set; }


        /// <summary>
        /// 待办详情
        /// </summary>
        [DataMember]
        [Field("FlowObj", DataType.String, false, true)]
        public ToDoInfo FlowObj { get; set; }

        /// <summary>
        /// 目标提醒
        /// </summary>
        [DataMember]
        [Field("GoalObj", DataType.String, false, true)]
        public GoalContentInfo GoalObj { get; set; }


        /// <summary>
        /// 是否已读
        /// </summary>
        [DataMember]
        [Field("IsRead", DataType.Boolean, false, true)]
        public bool IsRead { get; set; }

        /// <summary>
        /// 头像地址
        /// </summary>
        [DataMember]
        [Field("HeadPhoto", DataType.String, false, true)]
        public string HeadPhoto { get; set; }
        

    }
}
