/*
 * Simple id and name pair derived from EntityBase, both mapped to same-named fields and sent as
 * data members; Id's Field attribute passes extra flags that Name's does not.
 */
using System;
using System.Runtime.Serialization;
using ZalvoLio.Mobile.Model.Domain;

namespace ZalvoLio.Mobile.Model {
    public class EnumInfo : EntityBase {

        /// <summary>
        /// 支付方式Id
        /// </summary>
        [DataMember]
        [Field("Id", DataType.String, true, true,true)]
        public string Id { get; set; }

        /// <summary>
        /// 支付方式名称
        /// </summary>
        [DataMember]
        [Field("Name", DataType.String, false, true)]
        public string Name { get; set; }
    }
}
