using System;
using ZalvoLio.Model;

namespace ZalvoLio.Plugin.LorleVik
{
    /// <summary>
    /// 社区人员注册Filter类
    /// </summary>
    public class CommunityRegisterFilter : FilterBaseWithPager
    {
        /// <summary>
        /// 编号
        /// </summary>
        public int? ID { get; set; }
        /// <summary>
        /// 推荐员工编号
        /// </summary>
        public string SuggestEmployeeTypeID { get; set; }
        /// <summary>
        /// 申请日期
        /// </summary>
        public DateTime? CreateDate { get; set; }
        /// <summary>
        /// 联系人姓名
        /// </summary>
        public string LinkManName { get; set; }
        /// <summary>
        /// 联系人职称
        /// </summary>
        public string LinkManJob { get; set; }
        /// <summary>
        /// 联系人手机
        /// </summary>
        public string LinkManMobilePhone { get; set; }
        /// <summary>
        /// 外勤员工编号
        /// </summary>
        public string OutSideEmployeeTypeID { get; set; }
        /// <summary>
        /// 小区/企业名称
        /// </summary>
        public string InterunitName { get; set; }
        /// <summary>
        /// 小区/企业电话
        /// </summary>
        public string InterunitPhone { get; set; }
        /// <summary>
        /// 审批状态0未审批，1审批通过，2未通过
        /// </summary>
        public CheckedStatusType? Checked { get; set; }

        /// <summary>
        /// 外部包含成员
        /// </summary>
        public string IncludeMember { get; set; }
        /// <summary>
        /// 小区微信账户
        /// </summary>
        public string WeiXinNumber { get; set; }
        /// <summary>
        /// 小区类型
        /// </summary>
        public string InterunitStyle { get; set; }

        /// <summary>
        /// 类型：0 内部员工 1 小区业主
        /// </summary>
        public int EmployeeStyle { get; set; }
    }

}
