/*
 * Base entity that adds the header fields shared by master records: business, branch, creating
 * department and user ids, plus nullable create, begin and end dates. Deriving types get these in
 * addition to what EntityBase supplies.
 */
using System;
using System.Runtime.Serialization;

namespace ZalvoLio.Mobile.Model.Domain {
    /// <summary>
    /// [DataContract] makes DataContractSerializer opt-in, so only members marked [DataMember] are
    /// written, and a new property here needs that attribute to travel. The dates are DateTime?, so
    /// an unknown date stays null instead of taking DateTime.MinValue.
    /// </summary>
    [DataContract]
    public class MasterBase : EntityBase {

        /// <summary>
        /// BusinessId
        /// </summary>
        [DataMember]
        [Field("BusinessId", DataType.String, false, true)]
        public string BusinessId { get; set; }

        /// <summary>
        /// BranchId
        /// </summary>
        [DataMember]
        [Field("BranchId", DataType.String, false, true)]
        public string BranchId { get; set; }

        /// <summary>
        /// BelongDeptID
        /// </summary>
        [DataMember]
        [Field("CreateDeptId", DataType.String, false, true)]
        public string CreateDeptId { get; set; }

        /// <summary>
        /// UserID
        /// </summary>
        [DataMember]
        [Field("UserId", DataType.String, false, true)]
        public string UserId { get; set; }

        /// <summary>
        /// CreateDate
        /// </summary>
        [DataMember]
        [Field("CreateDate", DataType.DateTime, false, true)]
        public DateTime? CreateDate { get; set; }

        /// <summary>
        /// BeginDate
        /// </summary>
        [DataMember]
        [Field("BeginDate", DataType.DateTime, false, false)]
        public DateTime? BeginDate { get; set; }

        /// <summary>
        /// EndDate
        /// </summary>
        [DataMember]
        [Field("EndDate", DataType.DateTime, false, false)]
        public DateTime? EndDate { get; set; }
    }
}
