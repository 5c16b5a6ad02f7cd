using System;
using System.Runtime.Serialization;
using ZalvoLio.Mobile.Model.Domain;


namespace ZalvoLio.Mobile.Model {
    /// <summary>
    /// 提醒信息
    /// </summary>
    public class RemindMessageInfo : EntityBase {

        /// <summary>
        /// 提醒时间
        /// </summary>
        [DataMember]
        [Field("RemindDate", DataType.String, false, true)]
        public DateTime RemindDate { get; set; }

        /// <summary>
        /// 提前几天
        /// </summary>
        [DataMember]
        [Field("AdvanceDay", DataType.String, false, true)]
        public int? AdvanceDay { get; set; }

        /// <summary>
        /// 提前几小时
        /// </summary>
        [DataMember]
        [Field("AdvanceHours", DataType.String, false, true)]
        public int? AdvanceHours { get; set; }

        /// <summary>
        /// 提前几分钟
        /// </summary>
        [DataMember]
        [Field("AdvanceMinute", DataType.String, false, true)]
        public int? AdvanceMinute { get; set; }

        /// <summary>
        /// 是否循环提醒
        /// </summary>
        [DataMember]
        [Field("IsInterval", DataType.String, false, true)]
        public bool IsInterval { get; set; }

        /// <summary>
        /// 间隔多久提醒一次
        /// </summary>
        [DataMember]
        [Field("IntervalMinute", DataType.String, false, true)]
        public int? IntervalMinute { get; set; }

        /// <summary>
        /// 手机是否提醒
        /// </summary>
        [DataMember]
        [Field("IsRemindToMobile", DataType.String, false, true)]
        public bool IsRemindToMobile { get; set; }

        /// <summary>
        /// 提醒类型
        /// </summary>
        [DataMember]
        [Field("UseRemindType", DataType.String, false, true)]
        public int UseRemindType { get; set; }


    }
}
