using System;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 论坛文章列表(我的、待审、待签、全部、审批中心)的查询条件
    /// </summary>
    [Serializable]
    public class BbsBaseFilter : FilterBaseWithPager
    {
        /// <summary>
        /// 关键字
        /// </summary>
        public string ChvKeywords { get; set; }

        public DateTime? DtmDateLowerLimit { get; set; }

        public DateTime? DtmDateUpperLimit { get; set; }

        /// <summary>
        /// 审核状态
        /// </summary>
        public CheckStateType? ChvStatus { get; set; }

        /// <summary>
        /// 签收状态
        /// </summary>
        public SignStateType? ChvSignState { get; set; }

        /// <summary>
        /// 待审列表的审核动作
        /// </summary>
        public CheckActionType? CheckActionType { get; set; }

        /// <summary>
        /// 待签列表的签收动作
        /// </summary>
        public SignActionType? SignActionType { get; set; }

        /// <summary>
        /// 审批中心的审批状态(ApproveStatusType 的整数值)
        /// </summary>
        public int? ApproveStatus { get; set; }

        public string CreatorTypeID { get; set; }

        public string CheckorTypeID { get; set; }

        public string ReceiveTypeID { get; set; }

        /// <summary>
        /// 当前用户
        /// </summary>
        public string CurrTypeID { get; set; }
    }
}
