using System.Runtime.Serialization;

namespace ZalvoLio.Mobile.Model
{
    /// <summary>
    /// 服务评价
    /// </summary>
    public class EvaluateInfo: ZalvoLio.Mobile.Model.Domain.EntityBase
    {
        /// <summary>
        /// ID
        /// </summary>
        [DataMember]
        [Field("ID", DataType.Int32, false, true)]
        public int ID { get; set; }
        
        /// <summary>
        /// 商机id
        /// </summary>
        [DataMember]
        [Field("CoObject", DataType.Int32, false, true)]
        public int CoObject { get; set; }

        /// <summary>
        /// 商机类型id
        /// </summary>
        [DataMember]
        [Field("CoObjectTypeID", DataType.String, false , true)]
        public string CoObjectTypeID { get; set; }

        /// <summary>
        /// 评价类型
        /// </summary>
        [DataMember]
        [Field("EvaluateType", DataType.Int32, false, true)]
        public int EvaluateType { get; set; }

        /// <summary>
        /// 评价人类型id
        /// </summary>
        [DataMember]
        [Field("CreateTypeID", DataType.String, false, true)]
        public string CreateTypeID { get; set; }

        /// <summary>
        /// 评价人
        /// </summary>
        [DataMember]
        [Field("CreateName", DataType.String, false, true)]
        public string CreateName { get; set; }

        /// <summary>
        /// 评价日期
        /// </summary>
        [DataMember]
        [Field("CreateDate", DataType.DateTime, false, true)]
        public string CreateDate { get; set; }

        /// <summary>
        /// 好评人数
        /// </summary>
        [DataMember]
        [Field("PraiseEvaluateCount", DataType.Int32, false, true)]
        public int PraiseEvaluateCount { get; set; }

        /// <summary>
        /// 差评人数
        /// </summary>
        [DataMember]
        [Field("PoorEvaluateCount", DataType.Int32, false, true)]
        public int PoorEvaluateCount { get; set; }

    }
}
