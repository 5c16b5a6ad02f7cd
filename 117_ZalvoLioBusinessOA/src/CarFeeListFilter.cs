using System;
using ZalvoLio.Model;

namespace ZalvoLio.Business.OA
{
    /// <summary>
    /// 用车费用单搜索条件
    /// </summary>
    public class CarFeeListFilter : FilterBaseWithPager
    {
        /// <summary>
        /// 用车申请单上预计费用下限过滤器
        /// </summary>
        public decimal? PredictCost_Start
        {
            // Bounds on the predicted cost. Null means no limit on that side.
            get;
            set;
        }
        /// <summary>
        /// 用车申请单上预计费用上限过滤器
        /// </summary>
        public decimal? PredictCost_End
        {
            get;
            set;
        }
        /// <summary>
        /// 用车申请人的员工代表ID
        /// </summary>
        public string EmployeeTypeID
        {
            get;
            set;
        }
        /// <summary>
        /// 用车申请人范围用户代表ID
        /// </summary>
        public string CurrentUserTypeID
        {
            // Sets the user whose scope of applicants is searched. This is separate from
            // EmployeeTypeID, which names a single applicant.
            get;
            set;
        }
        /// <summary>
        /// 车辆ID
        /// </summary>
        public int? CarID
        {
            get;
            set;
        }
        /// <summary>
        /// 过滤器的费用类型
        /// </summary>
        public CarFeeType? FeeType
        {
            get;
            set;
        }
        /// <summary>
        /// 用车申请单上实际费用下限过滤器
        /// </summary>
        public decimal? ActuaCost_Start
        {
            // Bounds on the actual cost, handled on their own apart from the predicted-cost
            // bounds.
            get;
            set;
        }
        /// <summary>
        /// 用车申请单上实际费用上限过滤器
        /// </summary>
        public decimal? ActuaCost_End
        {
            get;
            set;
        }
        /// <summary>
        /// 起始时间
        /// </summary>
        public DateTime? StartTime
        {
            // Time range for the search. Either end may be left null to leave that side open.
            get;
            set;
        }
        /// <summary>
        /// 结束时间
        /// </summary>
        public DateTime? EndTime
        {
            get;
            set;
        }
    }
}
