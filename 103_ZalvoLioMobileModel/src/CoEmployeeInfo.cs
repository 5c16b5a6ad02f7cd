using System;
using System.Runtime.Serialization;
using ZalvoLio.Mobile.Model.Domain;

namespace ZalvoLio.Mobile.Model {
    /// <summary>
    /// 协同员工infoModel
    /// </summary>
    public class CoEmployeeInfo{
        /// <summary>
        /// 协同员工Id
        /// </summary>
        [DataMember]
        [Field("TypeId", DataType.String, false, true)]
        public string TypeId { get; set; }

        /// <summary>
        /// 协同人名称
        /// </summary>
        [DataMember]
        [Field("Name", DataType.String, false, true)]
        public string Name { get; set; }
    }



}
