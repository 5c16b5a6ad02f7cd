/*
 * Adds a list of AnnexInfo attachments to the EntityBase members, so a derived entity gets Id,
 * RowState, ToString, Clone and Annexs together.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using ZalvoLio.Model;
using ZalvoLio.Mobile.Model;


namespace ZalvoLio.Mobile.Model.Domain
{
    /// <summary>
    /// 支持附件的实体对应的附件基类
    /// </summary>
    [DataContract]
    public class AnnexBase : EntityBase
    {
        /// <summary>
        /// 附件
        /// </summary>
        [DataMember]
        [Field("Annexs", DataType.String, false,false,false)]
        public List<AnnexInfo> Annexs
        {
            get;
            set;
        }
    }
}
