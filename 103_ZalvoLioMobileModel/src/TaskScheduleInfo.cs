/*
 * Extends ScheduleBaseInfo with an int Status and a CreatorTypeIDS string kept apart from the
 * inherited CreatorTypeID.
 */
using System.Runtime.Serialization;

namespace ZalvoLio.Mobile.Model
{
    /// <summary>
    /// 同客户端TaskScheduleInfo
    /// </summary>
    public class TaskScheduleInfo : ScheduleBaseInfo
    {
        /// <summary>
        /// (已开始 = Exec，暂停=Suspend,已完成=Complete,未开始=Plan,启动=Active,创建=Create,删除=Canceled，挂起=HangUp)
        /// </summary>
        [DataMember]
        [Field("Status", DataType.Int32, false, false, false)]
        public int Status
        {
            // The summary names the states as words, but the value is an int, and this class does
            // not define which number stands for which state.
            get;
            set;
        }

        /// <summary>
        /// 创建人id
        /// </summary>
        [DataMember]
        [Field("CreatorTypeIDS", DataType.String, false, false, false)]
        public string CreatorTypeIDS
        {
            get;
            set;
        }
    }
}
