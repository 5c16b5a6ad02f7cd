/*
 * Maps a partner organisation with an Id, a Code, a Name, an Enable flag and a Remark. It is the
 * only class in this set marked DataContract and given a Table attribute, which ties it to
 * CRM_PartnerCorp.
 */
using System.Runtime.Serialization;
using ZalvoLio.Mobile.Model.Domain;

namespace ZalvoLio.Mobile.Model
{
    /// <summary>
    /// 协办单位
    /// </summary>
    [DataContract]
    [Table("CRM_PartnerCorp")]
    public class PartnerCorp : EntityBase
    {
        /// <summary>
        /// Id
        /// </summary>
        [DataMember]
        [Field("Id", DataType.String, true, true, false)]
        public string Id
        {
            // Unlike the Id members of the AnnexBase models, this Field tag ends in false, so its
            // flags read true, true, false.
            get;
            set;
        }

        /// <summary>
        /// 编码
        /// </summary>
        [DataMember]
        [Field("Code", DataType.String, false, true, false)]
        public string Code
        {
            get;
            set;
        }

        /// <summary>
        /// 名称
        /// </summary>
        [DataMember]
        [Field("Name", DataType.String, false, true, false)]
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// Enable
        /// </summary>
        [DataMember]
        [Field("Enable", DataType.Boolean, false, true, false)]
        public bool Enable
        {
            // Defaults to false, so a new instance starts with Enable false until it is set.
            get;
            set;
        }

        /// <summary>
        /// Remark
        /// </summary>
        [DataMember]
        [Field("Remark", DataType.String, false, true, false)]
        public string Remark
        {
            get;
            set;
        }
    }
}
