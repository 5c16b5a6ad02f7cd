using System;
using System.Collections.Generic;
using ZalvoLio.Model;
using System.ComponentModel;

namespace ZalvoLio.Plugin.LorleVik
{
    /// <summary>
    /// 实体类CommunicateInfo 
    /// </summary>
    public class CommunicateInfo
    {
        /// <summary>
        /// 编号
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// 联络单主题
        /// </summary>
        public string Subject { get; set; }

        /// <summary>
        /// 联络单原因
        /// </summary>
        public string Content { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime? CreateDate { get; set; }

        /// <summary>
        /// 创建人编号
        /// </summary>
        public string CreaterTypeId { get; set; }

        /// <summary>
        /// 创建人姓名
        /// </summary>
        public string CreaterName { get; set; }

        /// <summary>
        /// 联络单组编号
        /// </summary>
        public string GroupId { get; set; }

        /// <summary>
        /// 联络单状态
        /// </summary>
        public CommunicateStatusType Status { get; set; }

        /// <summary>
        /// Null until assigned; callers must check before iterating.
        /// </summary>
        public List<CommunicateEmployeeInfo> CommunicateEmployeeList { get; set; }

        /// <summary>
        /// 联络对象：小区、客户
        /// 由后台统一组织
        /// </summary>
        public string Communicator { get; set; }

        /// <summary>
		/// 该联络单最后跟进时间
		/// </summary>
		public DateTime? LastProgressDate { get; set; }

    }

    /// <summary>
    /// 审批状态
    /// 0：未审批 1：审批通过 2：审批未通过 3：重新提交 4：审批中 5：删除
    /// </summary>
    public enum CheckedStatusType
    {
        /// <summary>
        /// Values 0 to 5 are the stored codes listed above and must not be renumbered.
        /// </summary>
        [Description("未审批")]
        NotApproved = 0,
        [Description("审批通过")]
        PassApproved = 1,
        [Description("审批未通过")]
        FailApproved = 2,
        [Description("重新提交")]
        PostApproved = 3,
        [Description("审批中")]
        StartApproved = 4,
        [Description("删除")]
        DelApproved = 5,
    }

    /// <summary>
    /// 联络单状态
    /// 1：洽谈中 2：完成 3：取消
    /// </summary>
    public enum CommunicateStatusType
    {
        /// <summary>
        /// 洽谈中
        /// </summary>
        Communicating = 1,
        /// <summary>
        /// 完成
        /// </summary>
        Complete = 2,

        /// <summary>
        /// 取消
        /// </summary>
        Cancel = 3
    }

    /// <summary>
    /// Values start at 1, so 0 matches no channel.
    /// </summary>
    public enum InterunitCircleMessageType
    {
        Sms = 1,
        WeiXin = 2
    }
}
