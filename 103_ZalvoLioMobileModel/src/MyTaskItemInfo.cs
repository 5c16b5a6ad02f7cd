/*
 * Flat summary of one schedule entry for the user's own task list: weekday, content, start and end
 * times, related companies and reminder recipients. Company and recipient data each appear twice,
 * once as a single display string and once as a list of string pairs, and the class keeps the two
 * forms independent. All members are auto-properties on EntityBase with the Field flag pattern
 * false, true, false.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using ZalvoLio.Mobile.Model.Domain;

namespace ZalvoLio.Mobile.Model
{
    /// <summary>
    /// 我的日程简单信息
    /// </summary>
    public class MyTaskItemInfo : EntityBase
    {
        /// <summary>
        /// 星期我的日程明细用到
        /// </summary>
        [DataMember]
        [Field("WeekDay", DataType.Int32, false, true, false)]
        public  int WeekDay
        {
            // A plain int; the class sets no range and no mapping from numbers to weekdays.
            get;
            set;
        }

        /// <summary>
        /// 日程内容
        /// </summary>
        [DataMember]
        [Field("ScheduleContent",DataType.String,false,true,false)]
        public string ScheduleContent
        {
            get;
            set;
        }

        /// <summary>
        /// 开始时间
        /// </summary>
        [DataMember]
        [Field("ScheduleBeginDate",DataType.String,false,true,false)]
        public string ScheduleBeginDate
        {
            // Start and end times are strings tagged String rather than DateTime, so their text
            // format is whatever the producer writes.
            get;
            set;
        }

        /// <summary>
        /// 结束时间
        /// </summary>
        [DataMember]
        [Field("ScheduleEndDate",DataType.String,false,true,false)]
        public string ScheduleEndDate
        {
            get;
            set;
        }

        /// <summary>
        /// 日程关联关联企业名称
        /// </summary>
        [DataMember]
        [Field("ScheduleCoInterunit",DataType.String,false,true,false)]
        public string ScheduleCoInterunit
        {
            get;
            set;
        }

        /// <summary>
        /// 日程关联企业列表
        /// </summary>
        [DataMember]
        [Field("CoInterunitList",DataType.String,false,true,false)]
        public List<KeyValuePair<string, string>> CoInterunitList
        {
            // Each pair maps string to string, but which side holds the id and which the name is
            // not fixed here; the list is null until assigned.
            get;
            set;
        }

        /// <summary>
        /// 提醒人姓名
        /// </summary>
        [DataMember]
        [Field("ScheduleReceiver",DataType.String,false,true,false)]
        public string ScheduleReceiver
        {
            get;
            set;
        }
        
        /// <summary>
        /// '提醒人列表'
        /// </summary>
        [DataMember]
        [Field("ReceiverList",DataType.String,false,true,false)]
        public List<KeyValuePair<string, string>> ReceiverList
        {
            get;
            set;
        }

        /// <summary>
        /// 日程ID
        /// </summary>
        [DataMember]
        [Field("ScheduleTypeID",DataType.String,false,true,false)]
        public string ScheduleTypeID
        {
            get;
            set;
        }
    }
}
