using System;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 服务费用到期提醒的费用信息（替换提醒短信中的变量）
    /// </summary>
    [Serializable]
    public class ServiceFeeWarningInfo
    {
        /// <summary>
        /// 客户名称
        /// </summary>
        public string InterunitName { get; set; }

        /// <summary>
        /// 产品名称
        /// </summary>
        public string ProductName { get; set; }

        /// <summary>
        /// 费用类型名称
        /// </summary>
        public string ServiceFeeName { get; set; }

        /// <summary>
        /// 费用开始日期
        /// </summary>
        public DateTime? StartDate { get; set; }

        /// <summary>
        /// 费用到期日期
        /// </summary>
        public DateTime? DueDate { get; set; }
    }
}
