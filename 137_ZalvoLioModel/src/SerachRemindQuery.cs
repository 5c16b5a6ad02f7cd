using System;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 提醒列表查询条件（分页）
    /// </summary>
    [Serializable]
    public class SerachRemindQuery : FilterBaseWithPager
    {
        /// <summary>
        /// 提醒所属对象类型，为空时不限
        /// </summary>
        public CrmBizObjectType? MainCoObject { get; set; }

        /// <summary>
        /// 主题关键字
        /// </summary>
        public string Keywords { get; set; }

        /// <summary>
        /// 提醒日期起
        /// </summary>
        public DateTime StartRemindDate { get; set; }

        /// <summary>
        /// 提醒日期止
        /// </summary>
        public DateTime EndRemindDate { get; set; }

        /// <summary>
        /// 创建人
        /// </summary>
        public string CreatorTypeID { get; set; }

        /// <summary>
        /// 提醒类型
        /// </summary>
        public int RemindType { get; set; }
    }
}
