/*
 * Holds one day's schedule counts for a month view: an owner Id, the day, and the numbers of all,
 * not-started and finished schedules. All members are plain auto-properties with DataMember and
 * Field tags, so each count is whatever the producer assigned.
 */
using System.Runtime.Serialization;
using ZalvoLio.Mobile.Model.Domain;

namespace ZalvoLio.Mobile.Model
{
    /// <summary>
    /// 轻量级 的 按月显示各日日程统计信息
    /// </summary>
    public class LightMonthScheduleInfo : AnnexBase
    {
        /// <summary>
        /// ID,客户联系人或自己的Id
        /// </summary>
        [DataMember]
        [Field("Id", DataType.String, true, true, true)]
        public string Id
        {
            get;
            set;
        }

        /// <summary>
        /// 日期
        /// </summary>
        [DataMember]
        [Field("DayDate", DataType.DateTime, false, false, false)]
        public string DayDate
        {
            // The day is kept as text even though its Field tag declares DateTime, so readers
            // parse and format it themselves.
            get;
            set;
        }

        /// <summary>
        /// 共接收几个日程 ModuleCommon日程完成度里总共几个
        /// </summary>
        [DataMember]
        [Field("Total", DataType.Int32, false, false, false)]
        public int Total
        {
            // Total is not computed from NotFinish and Finish, and nothing here keeps the three
            // consistent; each reads 0 until set.
            get;
            set;
        }

        /// <summary>
        /// 未开始几个 PlanSignTag
        /// </summary>
        [DataMember]
        [Field("NotFinish", DataType.Int32, false, false, false)]
        public int NotFinish
        {
            get;
            set;
        }

        /// <summary>
        /// 已完成几个  FinishSignTag
        /// </summary>
        [DataMember]
        [Field("Finish", DataType.Int32, false, false, false)]
        public int Finish
        {
            get;
            set;
        }
    }
}
