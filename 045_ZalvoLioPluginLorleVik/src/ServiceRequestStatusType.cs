using System.ComponentModel;

namespace ZalvoLio.Plugin.LorleVik
{
    /// <summary>
    /// 服务请求状态
    /// </summary>
    public enum ServiceRequestStatusType
    {
        /// <summary>
        /// 未分派
        /// </summary>
        [Description("未分派")]
        Untreated = 0,
        /// <summary>
        /// 正在派工中
        /// </summary>
        [Description("正在派工中")]
        Intreatment = 1,
        /// <summary>
        /// 已派工
        /// </summary>
        [Description("已派工")]
        Dispatching = 2,
        /// <summary>
        /// 处理完成
        /// </summary>
        [Description("处理完成")]
        Completed = 3,
        /// <summary>
        /// 已评价
        /// </summary>
        [Description("已评价")]
        AlreadyEvaluated = 4,
        /// <summary>
        /// 终止
        /// </summary>
        [Description("终止")]
        Cancel = 5,
        待提交,
    }
}
