using System;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 服务费提醒查询过滤条件
    /// </summary>
    public class ServiceFeeWarningFilter : FilterBaseWithPager
    {
        /// <summary>
        /// 往来单位TypeID,为空表示没有筛选条件
        /// </summary>
        public string InterunitTypeId { get; set; }
        /// <summary>
        /// 产品提醒TypeID,为空表示没有筛选条件
        /// </summary>
        public string ProductTypeId { get; set; }
        /// <summary>
        /// 服务费提醒类型ID,为空表示没有筛选条件
        /// </summary>
        public int? ServiceFeeType { get; set; }

        /// <summary>
        /// 服务费提醒日期查询开始时间，null表示没有这个参数
        /// </summary>
        public DateTime? DueDateStart { get; set; }
        /// <summary>
        /// 服务费提醒日期查询结束时间，null表示没有这个参数
        /// </summary>
        public DateTime? DueDateEnd { get; set; }
    }
}
