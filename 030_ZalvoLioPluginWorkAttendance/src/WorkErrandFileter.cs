using System;
using ZalvoLio.Model;

namespace ZalvoLio.Plugin.WorkAttendance
{
    /// <summary>
    /// Paged search filter for business-trip records. The nullable members can be left unset.
    /// </summary>
    public class WorkErrandFileter : FilterBaseWithPager
    {
        #region 工作外出设计
        /// <summary>
        /// 审批工作类型
        /// </summary>
        public FlowType? FlowType { set; get; }
        /// <summary>
        /// 审批状态
        /// </summary>
        public CheckStateType? CheckState { set; get; }
        ///<summary>
        ///签到状态
        ///</summary>
        public SignStateType? SignState { set; get; }
        /// <summary>
        /// 工作外出开始时间
        /// </summary>
        public DateTime? WorkErrandStartTime { set; get; }
        /// <summary>
        /// 工作外出结束时间
        /// </summary>
        public DateTime? WorkErrandEndTime { set; get; }
        /// <summary>
        /// 外出人
        /// </summary>
        public string WorkErrandUser { set; get; }
        /// <summary>
        /// 审批动作
        /// </summary>
        public CheckActionType? CheckActionType { set; get; }
        /// <summary>
        /// 签报动作
        /// </summary>
        public SignActionType? SignActionType { set; get; }
        /// <summary>
        /// 审批人
        /// </summary>
        public string CheckorTypeID { set; get; }
        /// <summary>
        /// 签收人
        /// </summary>
        public string ReceiveTypeID { set; get; }
        /// <summary>
        /// 创建人
        /// </summary>
        public string CreateTypeID { set; get; }
        /// <summary>
        /// 共享类型A
        /// </summary>
        public CrmBizObjectType CoObjectType { set; get; }
        /// <summary>
        /// 共享类型id
        /// </summary>
        public string CoObjectTypeId { set; get; }
        /// <summary>
        /// 共享类型b
        /// </summary>
        public CrmBizObjectType? ObjectB { set; get; }
        /// <summary>
        /// 共享类型Bid
        /// </summary>
        public string ObjectBTypeID { set; get; }
        /// <summary>
        /// 排除的
        /// </summary>
        public string excelueds { set; get; }
        #endregion
    }
}
