using System;

using ZalvoLio.Model;

namespace ZalvoLio.Business.OA
{
    /// <summary>
    /// 用车申请单（审批用）过滤条件
    /// </summary>
    public class CarUseApplyBillFilter_ForSign : CarUseApplyBillFilter
    {
        /// <summary>
        /// 审批状态
        /// </summary>
        public SignActionType? SignState { get; set; }
    }

    /// <summary>
    /// 用车申请单-过滤条件
    /// </summary>
    public class CarUseApplyBillFilter : FilterBaseWithPager
    {
        #region filter

        /// <summary>
        ///  车辆ID
        /// </summary>
        public int? CarID { get; set; }

        /// <summary>
        /// 审核状态
        /// </summary>
        public CheckStateType? CheckState { get; set; }

        /// <summary>
        /// 审批状态
        /// </summary>
        public SignActionType? SignState { get; set; }

        /// <summary>
        /// 执行状态
        /// </summary>
        public CarUseApplyBillExecuteStateType? ExecuteStateType { get; set; }

        /// <summary>
        /// 部门类型ID
        /// </summary>
        public string DeptTypeID { get; set; }

        /// <summary>
        /// 用车时间 起始
        /// </summary>
        public DateTime? UseTime_Start { get; set; }

        /// <summary>
        /// 用车时间 终止
        /// </summary>
        public DateTime? UseTime_End { get; set; }

        /// <summary>
        /// 预计费用 最小值
        /// </summary>
        public decimal? PredictCost_Min { get; set; }

        /// <summary>
        /// 预计费用 最大值
        /// </summary>
        public decimal? PredictCost_Max { get; set; }

        /// <summary>
        /// 预计里程 最小值
        /// </summary>
        public decimal? PredictDistance_Min { get; set; }

        /// <summary>
        /// 预计里程 最大值
        /// </summary>
        public decimal? PredictDistance_Max { get; set; }

        /// <summary>
        /// 实际里程 最小值
        /// </summary>
        public decimal? ActualDistance_Min { get; set; }

        /// <summary>
        /// 实际里程  最大值
        /// </summary>
        public decimal? ActualDistance_Max { get; set; }

        /// <summary>
        /// 申请人ID
        /// </summary>
        public string ApplyTypeID { get; set; }

        /// <summary>
        /// 记录创建人ID
        /// </summary>
        public string CreatorTypeID { get; set; }

        /// <summary>
        /// 记录创建时间 起始
        /// </summary>
        public Nullable<DateTime> CreateTime_Min { get; set; }

        /// <summary>
        /// 记录创建时间 终止
        /// </summary>
        public Nullable<DateTime> CreateTime_Max { get; set; }
        #endregion
    }

    /// <summary>
    /// 车辆保养单（审批用）过滤条件
    /// </summary>
    public class CarMaintainBillFilter_ForSign : CarMaintainBillFilter
    {
        /// <summary>
        /// 审批状态
        /// </summary>
        public SignActionType? SignState { get; set; }
    }
}
