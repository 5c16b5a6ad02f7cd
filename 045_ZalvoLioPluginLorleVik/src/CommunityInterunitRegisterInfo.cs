using System;

namespace ZalvoLio.Plugin.LorleVik
{
    /// <summary>
    /// 社区人员注册Info类
    /// </summary>
    public class CommunityInterunitRegisterInfo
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
        /// Default false.
        /// </summary>
        public bool IsSyncWeiXin { get; set; }
        /// <summary>
        /// 推荐员工姓名
        /// </summary>
        public string SuggestEmployeeName { get; set; }
        /// <summary>
        /// 申请日期
        /// </summary>
        public DateTime? CreateDate { get; set; }
        /// <summary>
        /// 联系人姓名
        /// </summary>
        public string LinkManName { get; set; }
        /// <summary>
        /// 联系人性别
        /// </summary>
        public string LinkManSex { get; set; }
        /// <summary>
        /// 性别名称
        /// </summary>
        public string SexName
        {
            get
            {
                // Any value other than exactly "Male", including null, case variants or empty,
                // shows as "女士".
                return this.LinkManSex == "Male" ? "先生" : "女士";
            }
        }
        /// <summary>
        /// 生日
        /// </summary>
        public DateTime? LinkManBirthDay { get; set; }
        /// <summary>
        /// 联系人职称
        /// </summary>
        public string LinkManJob { get; set; }
        /// <summary>
        /// 联系人手机
        /// </summary>
        public string LinkManMobilePhone { get; set; }
        /// <summary>
        /// 联系人Id
        /// </summary>
        public string LinkManTypeId { get; set; }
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
        /// 小区类型
        /// </summary>
        public string InterunitTypeId { get; set; }
        /// <summary>
        /// 审批状态0未审批，1审批通过，2未通过
        /// </summary>
        public CheckedStatusType? Checked { get; set; }
        /// <summary>
        /// 审批状态名称
        /// </summary>
        public string CheckedName
        {
            get
            {
                // An unset Checked is passed as null and so yields an empty string.
                return CommunityEntityTool.GetEnumDescription(this.Checked);
            }
        }

        /// <summary>
        /// 小区微信账户
        /// </summary>
        public string WXH { get; set; }

        /// <summary>
        /// 是否已经审批完毕 判断前端界面是否可以操作
        /// </summary>
        public bool IsCheck { get { return this.Checked == CheckedStatusType.NotApproved || this.Checked == CheckedStatusType.PostApproved; } }

        /// <summary>
        /// 未审批
        /// </summary>
        public bool IsNotApprove { get { return this.Checked == CheckedStatusType.NotApproved; } }

        /// <summary>
        /// 审批通过
        /// </summary>
        public bool IsPassApprove { get { return this.Checked == CheckedStatusType.PassApproved; } }

        /// <summary>
        /// 审批未通过原因
        /// </summary>
        public string CheckMessage { get; set; }

        /// <summary>
        /// 表示是否开启二级域名
        /// </summary>
        public bool IsOpenEmployType { get; set; }

        /// <summary>
        /// 表示该小区是否被关注
        /// </summary>
        public bool IsAttention { get; set; }

        
        /// <summary>
        /// 小区类型名称
        /// </summary>
        public string InterunitStyleName { get; set; }
        /// <summary>
        /// 类型名称
        /// </summary>
        public string EmployeeStyleName { get; set; }

    }
}
