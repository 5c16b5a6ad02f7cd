using System.Runtime.Serialization;
using ZalvoLio.Mobile.Model.Domain;

namespace ZalvoLio.Mobile.Model
{
    /// <summary>
    /// 节点详情
    /// </summary>
    public class WorkFlowNodeDetailInfo : AnnexBase
    {

        /// <summary>
        /// 节点Id
        /// </summary>
        [DataMember]
        [Field("NodeId", DataType.Int32, false, false)]
        public int? NodeId { get; set; }

        /// <summary>
        /// 审批意见
        /// </summary>
        [DataMember]
        [Field("Opinion", DataType.Int32, false, false)]
        public int? Opinion { get; set; }

        /// <summary>
        /// 弃审办理人员ID
        /// </summary>
        [DataMember]
        [Field("DisOpinion", DataType.String, false, false)]
        public string DisOpinion { get; set; }

        /// <summary>
        /// 处理意见
        /// </summary>
        [DataMember]
        [Field("Remark", DataType.String, false, false)]
        public string Remark { get; set; }

        /// <summary>
        /// 对象类型(手动/...)
        /// </summary>
        [DataMember]
        [Field("Style", DataType.String, false, false)]
        public string Style { get; set; }

        /// <summary>
        /// 审批对象
        /// 节点任务对象类型 0/无此类成员,1/人员,2/角色
        /// </summary>
        [DataMember]
        [Field("AuditOrWritor", DataType.Int32, false, false)]
        public int? AuditOrWritor { get; set; }

        /// <summary>
        /// 审批方式 0/单签；1/会签
        /// </summary>
        [DataMember]
        [Field("WritorMode", DataType.Int32, false, false)]
        public int? WritorMode { get; set; }

        /// <summary>
        /// 节点名称
        /// </summary>
        [DataMember]
        [Field("NodeName", DataType.String, false, false)]
        public string NodeName { get; set; }

    }
}
