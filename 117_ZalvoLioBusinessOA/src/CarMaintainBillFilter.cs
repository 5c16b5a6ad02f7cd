using System;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
namespace ZalvoLio.Business.OA
{
    /// <summary>
    /// 用车维修申请单的搜索条件封装
    /// </summary>
    public class CarMaintainBillFilter : FilterBaseWithPager
    {
        /// <summary>
        /// 车辆ID过滤器
        /// </summary>
        public int? CarID
        {
            get;
            set;
        }
        /// <summary>
        /// 审核状态
        /// </summary>
        public CheckStateType? CheckState
        {
            // Nullable so that leaving it unset means any check state, not a default state.
            get;
            set;
        }
        /// <summary>
        /// 单据执行状态过滤器
        /// </summary>
        public CarMaintainBillExecuteStateType? ExecuteStateType
        {
            get;
            set;
        }
        /// <summary>
        /// 维修时间开始过滤器
        /// </summary>
        public DateTime? MaintainDate_Start
        {
            // Maintenance date range. Each end is optional, and a null end leaves that side of the
            // range open.
            get;
            set;
        }
        /// <summary>
        /// 维修时间截止过滤器
        /// </summary>
        public DateTime? MaintainDate_End
        {
            get;
            set;
        }
        /// <summary>
        /// 维修费用下限过滤器
        /// </summary>
        public decimal? PredictCost_Min
        {
            // Predicted cost bounds. Null leaves the range open on that side, so setting only
            // PredictCost_Min matches every bill at or above it.
            get;
            set;
        }
        /// <summary>
        /// 维修费用上限过滤器
        /// </summary>
        public decimal? PredictCost_Max
        {
            get;
            set;
        }
        /// <summary>
        /// 维修类型过滤器
        /// </summary>
        public CarMaintainType? MaintainType
        {
            get;
            set;
        }
        /// <summary>
        /// 创建人过滤器
        /// </summary>
        public String CreatorTypeID { get; set; }
        /// <summary>
        /// 车辆负责人过滤器
        /// </summary>
        public String HandPersonTypeID { get; set; }
        /// <summary>
        /// 部门ID过滤器
        /// </summary>
        public String DeptTypeID { get; set; }
        /// <summary>
        /// 创建时间下限过滤器
        /// </summary>
        public DateTime? CreateTimeMin
        {
            // Creation-time bounds for the bill. Null means no bound on that side. Both can be set
            // together to give a range.
            get;
            set;
        }
        /// <summary>
        /// 创建时间上限过滤器
        /// </summary>
        public DateTime? CreateTimeMax
        {
            get;
            set;
        }
    }
}
