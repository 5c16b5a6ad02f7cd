using System;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 服务费查询过滤信息
    /// </summary>
    public class ServiceFeeFilter : FilterBaseWithPager
    {
        /// <summary>
        /// 服务费范围
        /// </summary>
        public FlowType? ServiceFeeRange { get; set; }

        /// <summary>
        /// 收款日期查询开始时间，为null表示没限制
        /// </summary>
        public DateTime? ChargeDateStart { get; set; }
        /// <summary>
        /// 收款日期查询结束时间，为null表示没限制
        /// </summary>
        public DateTime? ChargeDateEnd { get; set; }

        /// <summary>
        /// 审核状态，为null表示没有筛选条件
        /// </summary>
        public CheckStateType? CheckStatus { get; set; }

        /// <summary>
        /// 签收状态。为null表示没有筛选条件
        /// </summary>
        public SignStateType? SignStatus { get; set; }

        /// <summary>
        /// 收款人TypeId，为null或为empty时，表示没有筛选条件
        /// </summary>
        public string ChargeEmployeeTypeId { get; set; }

        /// <summary>
        /// 部门TypeId，为null或为empty时，表示没有筛选条件
        /// </summary>
        public string DepartmentTypeId { get; set; }

        /// <summary>
        /// 合同TypeId，为null或为empty时，表示没有筛选条件
        /// </summary>
        public string ContractTypeId { get; set; }

        /// <summary>
        /// 往来单位TypeId，为null或为empty时，表示没有筛选条件
        /// </summary>
        public string InterunitTypeId { get; set; }

        /// <summary>
        /// 创建者TypeId，为null或为empty时，表示没有筛选条件
        /// </summary>
        public string CreatorTypeId { get; set; }

        /// <summary>
        /// 当前员工，为null或为empty时，表示没有筛选条件
        /// </summary>
        public string CurrentUserTypeId { get; set; }

        /// <summary>
        /// 审核操作，为null表示没有审核
        /// </summary>
        public CheckActionType? CheckActionType { get; set; }

        /// <summary>
        /// 签收操作，为null表示没有审核
        /// </summary>
        public SignActionType? SignActionType { get; set; }

        /// <summary>
        /// 产品归类，为null或为empty时，表示没有筛选条件
        /// </summary>
        public string ProductStyle { get; set; }
        /// <summary>
        /// 产品TypeId，为null或为empty时，表示没有筛选条件
        /// </summary>
        public string ProductTypeId { get; set; }
        /// <summary>
        /// 产品类别，为null或为empty时，表示没有筛选条件
        /// </summary>
        public string FeeType { get; set; }

        /// <summary>
        /// 单据创建日期查询开始时间，为null表示没限制
        /// </summary>
        public DateTime? CreateDateStart { get; set; }
        /// <summary>
        /// 单据创建日期查询结束时间，为null表示没限制
        /// </summary>
        public DateTime? CreateDateEnd { get; set; }
    }
}
