using System.Runtime.Serialization;
using ZalvoLio.Mobile.Model.Domain;

namespace ZalvoLio.Mobile.Model
{
    // <summary>
    //  流程信息
    // </summary>
    public class FlowInfo : AnnexBase
    {
        // <summary>
        // 操作记录本id
        // </summary>
        [DataMember]
        [Field("CheckOrSing", DataType.String, false, true)]
        public int CheckOrSing { get; set; }

        // <summary>
        // 对象Id
        // </summary>
        [DataMember]
        [Field("CoObjectID", DataType.String, false, true)]
        public string CoObjectID { get; set; }

        // <summary>
        // 单据类型
        // </summary>
        [DataMember]
        [Field("TypeId", DataType.String, false, true)]
        public string TypeId { get; set; }

        // <summary>
        // 操作类型
        // </summary>
        [DataMember]
        [Field("CheckOrSingActionType", DataType.String, false, true)]
        public int CheckOrSingActionType { get; set; }

        // <summary>
        // CRM对象类型
        // </summary>
        [DataMember]
        [Field("CrmBizObjectType", DataType.String, false, true)]
        public int CrmBizObjectType { get; set; }

        // <summary>
        // 备注
        // </summary>
        [DataMember]
        [Field("Remark", DataType.String, false, true)]
        public string Remark { get; set; }
        // <summary>
        // 更新日期
        // </summary>
        [DataMember]
        [Field("LastModifyDate", DataType.String, false, true)]
        public string LastModifyDate { get; set; }

        /// <summary>
        /// 是否允许费用审核
        /// </summary>
        [DataMember]
        [Field("IsFeeCheck", DataType.Boolean)]
        public bool IsFeeCheck { get; set; }
    }
}
