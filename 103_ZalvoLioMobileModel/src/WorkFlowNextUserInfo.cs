using System.Runtime.Serialization;
using ZalvoLio.Mobile.Model.Domain;

namespace ZalvoLio.Mobile.Model
{
    /// <summary>
    /// 这里所给的流程对象
    /// 是为对应的业务提供工作流执行管理处理的工作对象的统称。
    /// 比如服务对象就可以提供为服务对象来执行工作流
    /// </summary>
    public class WorkFlowNextUserInfo : EntityBase
    {
        /// <summary>
        /// 工作流实例ID
        /// </summary>
        [DataMember]
        [Field("WFInstanceID", DataType.String)]
        public string WFInstanceID { set; get; }

        /// <summary>
        /// 强制设置下一级办理人（用于网页端签单）
        /// </summary>
        [DataMember]
        [Field("IsHandNext", DataType.Boolean)]
        public bool IsHandNext { set; get; }

        /// <summary>
        /// 对象类型ID
        /// </summary>
        [DataMember]
        [Field("Style", DataType.String)]
        public string Style { set; get; }

        /// <summary>
        /// 下一节点ID
        /// </summary>
        [DataMember]
        [Field("NextNodeID", DataType.Int32)]
        public int NextNodeID { set; get; }

        /// <summary>
        /// 当前节点ID
        /// </summary>
        [DataMember]
        [Field("CurrentNodeID", DataType.Int32)]
        public int CurrentNodeID { set; get; }

        /// <summary>
        /// 工作对象（意见来自的对象），比如客户对象，供应商对象，员工对象
        /// </summary>
        [DataMember]
        [Field("CoSysObject", DataType.Int32)]
        public int CoSysObject { set; get; }

        /// <summary>
        /// 工作对象的类型ID，比如客户就代表为客户类型ID
        /// </summary>
        [DataMember]
        [Field("CoTypeID", DataType.String)]
        public string CoTypeID { set; get; }

        /// <summary>
        /// 执行者ID
        /// </summary>
        [DataMember]
        [Field("Executors", DataType.String)]
        public string Executors { set; get; }

        /// <summary>
        /// 审批流ID
        /// </summary>
        [DataMember]
        [Field("FlowID", DataType.Int32)]
        public int FlowID { set; get; }
    }
}
