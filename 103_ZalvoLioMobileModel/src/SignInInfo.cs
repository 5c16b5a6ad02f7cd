/*
 * Describes one check-in: who made it (Creator and TypeID, both noted as employee type IDs, plus
 * CreatorName), when (CreateDate as a string), and where (Longitude and Latitude held as double
 * though tagged Decimal, plus Address). Reply and like counts, SupportID and IsSupport give the
 * current user's like state. ObjectType and InterunitList link the check-in to other records.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using ZalvoLio.Mobile.Model.Domain;
using ZalvoLio.Model;

namespace ZalvoLio.Mobile.Model
{
    /// <summary>
    /// 签到信息
    /// </summary>
    public class SignInInfo : AnnexBase
    {
        /// <summary>
        /// 主键
        /// </summary>
        [DataMember]
        [Field("ID", DataType.Int32)]
        public int ID { set; get; }

        /// <summary>
        /// 员工类型ID
        /// </summary>
        [DataMember]
        [Field("Creator", DataType.String)]
        public string Creator { set; get; }

        /// <summary>
        /// 员工姓名
        /// </summary>
        [DataMember]
        [Field("CreatorName", DataType.String)]
        public string CreatorName { set; get; }

        /// <summary>
        /// 签到日期
        /// </summary>
        [DataMember]
        [Field("CreateDate", DataType.DateTime)]
        public string CreateDate { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [DataMember]
        [Field("Description", DataType.String)]
        public string Description { get; set; }

        /// <summary>
        /// 回复数量
        /// </summary>
        [DataMember]
        [Field("ReplyAmount", DataType.Int32)]
        public int ReplyAmount { get; set; }

        /// <summary>
        /// 点赞数量
        /// </summary>
        [DataMember]
        [Field("SupportAmount", DataType.Int32)]
        public int SupportAmount { get; set; }

        /// <summary>
        /// 经度
        /// </summary>
        [DataMember]
        [Field("Longitude", DataType.Decimal)]
        public double Longitude { get; set; }

        /// <summary>
        /// 纬度
        /// </summary>
        [DataMember]
        [Field("Latitude", DataType.Decimal)]
        public double Latitude { get; set; }

        /// <summary>
        /// 地址
        /// </summary>
        [DataMember]
        [Field("Address", DataType.String)]
        public string Address { get; set; }

        /// <summary>
        /// 点赞记录ID
        /// </summary>
        [DataMember]
        [Field("SupportID", DataType.Int32)]
        public int SupportID { get; set; }

        /// <summary>
        /// 当前用户是否已点赞（true：是，false：否）
        /// </summary>
        [DataMember]
        [Field("IsSupport", DataType.Boolean)]
        public bool IsSupport { get; set; }

        /// <summary>
        /// 头像地址
        /// </summary>
        [DataMember]
        [Field("HeadPhoto", DataType.String)]
        public string HeadPhoto { get; set; }

        /// <summary>
        /// 员工类型ID
        /// </summary>
        [DataMember]
        [Field("TypeID", DataType.String)]
        public string TypeID { set; get; }

        /// <summary>
        /// Has no summary. It is the only member of this class given the extra false, true Field
        /// arguments, and it reads 0 until set.
        /// </summary>
        [DataMember]
        [Field("ObjectType", DataType.Int32, false, true)]
        public int ObjectType { set; get; }

        /// <summary>
        /// Customer entries as key/value string pairs, tagged String with false, false. Because it
        /// is a list rather than a dictionary, order is kept and duplicate keys are allowed. It is
        /// null until assigned.
        /// </summary>
        [DataMember]
        [Field("InterunitList", DataType.String, false, false)]
        public List<KeyValuePair<string, string>> InterunitList { set; get; }
    }
}
