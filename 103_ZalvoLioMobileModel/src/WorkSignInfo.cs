using System.Runtime.Serialization;
using ZalvoLio.Mobile.Model.Domain;

namespace ZalvoLio.Mobile.Model {
    /// <summary>
    /// 事务信息
    /// </summary>
    [DataContract]
    public class WorkSignInfo : EntityBase {
        /// <summary>
        /// 签到类型：1 出勤 2签退 3未签 4上下班重复
        /// </summary>
        [DataMember]
        public int SignType { get; set; }


    }
}
