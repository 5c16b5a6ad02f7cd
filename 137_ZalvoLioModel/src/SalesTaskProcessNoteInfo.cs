using System;
using ZalvoLio.Common.DataReader;
using ZalvoLio.Common;

namespace ZalvoLio.Model
{
    /// <summary>
    /// Process note for one sales task. It is marked serializable, so every member must serialize
    /// for binary formatting to succeed. That includes the nullable CheckStateType and
    /// SignStateType values and whatever EntityBase holds. The auxiliary members are nullable and
    /// stay null until set, so callers must check HasValue before use.
    /// </summary>
    [Serializable]
    public class SalesTaskProcessNoteInfo : EntityBase
    {
        #region 属性定义

        /// <summary>
        /// 营销任务ID
        /// </summary>
        public string SaleTaskID { get; set; }

        /// <summary>
        /// 执行方式ID
        /// </summary>
        public string StyleTypeID { get; set; }
   
        /// <summary>
        /// 营销任务等级
        /// </summary>
        public int SaleTaskLevel { get; set; }

        /// <summary>
        /// 间隔时间ID，用指字典取出所对应的时间间隔
        /// </summary>
        public string InterunitTypeID { get; set; }

        /// <summary>
        /// 等级调整时间
        /// </summary>
        public DateTime? SaleTaskLevelModifDate { get; set; }

        /// <summary>
        /// 是否预安排时间
        /// </summary>
        public bool ToSchedule { get; set; }

        /// <summary>
        /// 描述
        /// </summary>
        public string Description { get; set; }
        /// <summary>
        /// 上次资金
        /// </summary>
        public decimal? LastMoney { get; set; }

        /// <summary>
        /// 执行状态
        /// </summary>
        public string SaleTaskState { get; set; }
        #endregion

        #region 辅助属性，用于完成签到和执行两个模块的功能
        /// <summary>
        /// 计划ID
        /// </summary>
        public int? ID { get; set; }
        /// <summary>
        /// 审批状态
        /// </summary>
        public CheckStateType? CheckStatus { get; set; }
        /// <summary>
        /// 签收状态
        /// </summary>
        public SignStateType? SingStatus { get; set; }

        /// <summary>
        /// 考核表ID
        /// </summary>
        public int? FormID { get; set; }

        /// <summary>
        /// 是否是移动端提交的
        /// </summary>
        public int? MobilePostData { get; set; }
        #endregion
  
    }



}
