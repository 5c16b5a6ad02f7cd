using System;

namespace ZalvoLio.Model.Mobile
{
    /// <summary>
    /// 移动端的销售跟单阶段处理记录：处理记录加上是否全天、全天日期和该阶段是否需要审批签收
    /// </summary>
    [Serializable]
    public class SalesTaskProcessNoteInfoMobile : SalesTaskProcessNoteInfo
    {
        /// <summary>
        /// 预安排的日程是否全天
        /// </summary>
        public bool AllDay { get; set; }

        /// <summary>
        /// 全天日程的日期（通用格式文本）
        /// </summary>
        public string AllDayDate { get; set; }

        /// <summary>
        /// 该阶段是否需要审批和签收
        /// </summary>
        public bool CheckAndSign { get; set; }
    }
}
