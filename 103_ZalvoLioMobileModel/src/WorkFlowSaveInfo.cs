using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using ZalvoLio.Mobile.Model.Domain;

namespace ZalvoLio.Mobile.Model {
    /// <summary>
    /// 审核参数
    /// </summary>
    public class WorkFlowSaveInfo : AnnexBase {

        /// <summary>
        /// 单据Id
        /// </summary>
        [DataMember]
        [Field("SignId", DataType.Int32)]
        public int SignId { get; set; }

        /// <summary>
        /// 审核类型
        /// </summary>
        [DataMember]
        [Field("AuditAction", DataType.Int32)]
        public int AuditAction { get; set; }

        /// <summary>
        /// 审批意见
        /// </summary>
        [DataMember]
        [Field("Remark", DataType.String)]
        public string Remark { get; set; }

        /// <summary>
        /// 是否手动逆向
        /// </summary>
        [DataMember]
        [Field("IsHand", DataType.Int32)]
        public int? IsHand { get; set; }

        /// <summary>
        /// (手动逆向时,选择的节点人员) 下一步审核员
        /// </summary>
        [DataMember]
        [Field("NextEmployees", DataType.String)]
        public List<LightEmployeeInfo> NextEmployees { get; set; }

        /// <summary>
        /// 下一节点Id
        /// </summary>
        [DataMember]
        [Field("NextNodeId", DataType.Int32)]
        public int NextNodeId { get; set; }

        /// <summary>
        /// (手动逆向时,选择的节点类型)审核模式
        /// </summary>
        [DataMember]
        [Field("Style", DataType.String)]
        public string Style { get; set; }

        /// <summary>
        /// (手动逆向时,选择的节点人员)下一步审核员类型
        /// </summary>
        [DataMember]
        [Field("TypeId", DataType.String)]
        public string TypeId { get; set; }

        /// <summary>
        /// 当前节点Id
        /// </summary>
        [DataMember]
        [Field("NodeId", DataType.Int32)]
        public int NodeId { get; set; }

        /// <summary>
        /// 当前流程Id
        /// </summary>
        [DataMember]
        [Field("FlowId", DataType.Int32)]
        public int FlowId { get; set; }


        /// <summary>
        /// 是否费用验证
        /// </summary>
        [DataMember]
        [Field("IsFeeCheck", DataType.Boolean)]
        public bool IsFeeCheck { get; set; }


    }
}
