using System;
using System.Runtime.Serialization;
using ZalvoLio.Mobile.Model.Domain;

namespace ZalvoLio.Mobile.Model
{
    /// <summary>
    /// 审批操作参数
    /// </summary>
    public class WorkFlowParameterInfo : AnnexBase
    {
        /// <summary>
        /// 智否弃审操作(节点审批意见0)
        /// </summary>
        [DataMember]
        [Field("Dismiss", DataType.Boolean, false, false)]
        public bool Dismiss { get; set; }

        /// <summary>
        /// 智否审批操作(节点审批意见1)
        /// </summary>
        [DataMember]
        [Field("Veto", DataType.Boolean, false, false)]
        public bool Veto { get; set; }

        /// <summary>
        /// 智否通过审批操作（节点审批意见2）
        /// </summary>
        [DataMember]
        [Field("Pass", DataType.Boolean, false, false)]
        public bool Pass { get; set; }

        /// <summary>
        /// 智否通过审批操作（节点审批意见2）（审批类型为 会签）
        /// </summary>
        [DataMember]
        [Field("AllPass", DataType.Boolean, false, false)]
        public bool AllPass { get; set; }

        /// <summary>
        /// 节点id（节点ID）
        /// </summary>
        [DataMember]
        [Field("NodeId", DataType.Int32, false, false)]
        public int? NodeId { get; set; }

        /// <summary>
        /// 节点类型ID（类型ID）
        /// </summary>
        [DataMember]
        [Field("TypeId", DataType.String, false, false)]
        public string TypeId { get; set; }

        /// <summary>
        /// 对应工作流ID
        /// </summary>
        [DataMember]
        [Field("SignId", DataType.Int32, false, false)]
        public int? SignId { get; set; }

        /// <summary>
        /// 审批流ID
        /// </summary>
        [DataMember]
        [Field("FlowId", DataType.Int32, false, false)]
        public int? FlowID { get; set; }

        /// <summary>
        /// 智否什么都没有了(这个变量看起来只做显示最后一个节点处理人的选择界面用的,
        /// 当下一个处理人是最后一个节点的处理人，而当前节点下一个节点是null时，由它控制界面的显示与否)
        /// </summary>
        [DataMember]
        [Field("IsLastExecutor", DataType.Boolean, false, false)]
        public bool IsLastExecutor { get; set; }

        /// <summary>
        /// 是否可选其他同事处理反馈
        /// </summary>
        [DataMember]
        [Field("IsShowOtherWiterBtn", DataType.Boolean, false, false)]
        public bool IsShowOtherWiterBtn { get; set; }

        /// <summary>
        /// 是否可选其他同事审批
        /// </summary>
        [DataMember]
        [Field("IsShowOtherCheckBtn", DataType.Boolean, false, false)]
        public bool IsShowOtherCheckBtn { get; set; }
    }
}
