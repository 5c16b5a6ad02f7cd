using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using ZalvoLio.Mobile.Model.Domain;

namespace ZalvoLio.Mobile.Model {
    /// <summary>
    /// 工作事务ViewModel详细信息
    /// </summary>
    public class MyTaskWorkDetailInfo : EntityBase {

        /// <summary>
        /// 工作事务List
        /// </summary>
        [DataMember]
        [Field("MyWorkList", DataType.String, false, true)]
        public List<MyTaskWorkInfo> MyWorkList { get; set; }
    }
}
