/*
 * Search criteria for car use applications, set as properties on top of the paging base class.
 * Value-type criteria are nullable, so each can be left unset as null. The approval filter
 * redeclares SignState.
 */
using System;
using ZalvoLio.BLL;
using ZalvoLio.Model;

namespace ZalvoLio.OA
{
    /// <summary>
    /// 用车申请过滤器
    /// </summary>
    public class CarUseApplyBillFilter : FilterBaseWithPager
    {
        public int? CarID { get; set; }

        public CheckStateType? CheckState { get; set; }

        public SignActionType? SignState { get; set; }

        public CarUseApplyBillExecuteStateType? ExecuteStateType { get; set; }

        public string DeptTypeID { get; set; }

        public DateTime? UseTime_Start { get; set; }

        public DateTime? UseTime_End { get; set; }

        public decimal? PredictCost_Min { get; set; }

        public decimal? PredictCost_Max { get; set; }

        public decimal? PredictDistance_Min { get; set; }

        public decimal? PredictDistance_Max { get; set; }

        public string ApplyTypeID { get; set; }

        public string CreatorTypeID { get; set; }

        public DateTime? CreateTime_Min { get; set; }

        public DateTime? CreateTime_Max { get; set; }
    }

    /// <summary>
    /// 用车申请审批过滤器
    /// </summary>
    public class CarUseApplyBillFilter_ForSign : CarUseApplyBillFilter
    {
        /// <summary>
        /// The new keyword hides the base SignState instead of overriding it, so the two store
        /// separate values. A value set through a CarUseApplyBillFilter_ForSign reference is not
        /// seen by code that reads SignState through a CarUseApplyBillFilter reference.
        /// </summary>
        public new SignActionType? SignState { get; set; }
    }
}
