using System.Runtime.Serialization;
using ZalvoLio.Mobile.Model.Domain;

namespace ZalvoLio.Mobile.Model
{
    /// <summary>
    /// 首页数据
    /// </summary>
    public class IndexNumberInfo
    {
        /// <summary>
        /// 未读事项提醒总数
        /// </summary>       
        [DataMember]
        [Field("NoReadMessageTotal", DataType.Int32, false, true)]
        public int NoReadMessageTotal { get; set; }

        /// <summary>
        /// 未完成总数
        /// </summary>
        [DataMember]
        [Field("ToDoTotal", DataType.Int32, false, true)]
        public int ToDoTotal { get; set; }

        /// <summary>
        /// 未读请示邮件总数
        /// </summary>
        [DataMember]
        [Field("NoReadTopicTotal", DataType.Int32, false, true)]
        public int NoReadTopicTotal { get; set; }
    }
}
