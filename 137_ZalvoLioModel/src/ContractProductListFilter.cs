using System;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 合同产品明细过滤器
    /// </summary>
    public class ContractProductListFilter
    {
        /// <summary>
        /// 合同签订开始时间
        /// </summary>
        public DateTime? SignStartDate { get; set; }
        /// <summary>
        /// 合同签订结束时间
        /// </summary>
        public DateTime? SignEndDate { get; set; }

        /// <summary>
        /// 合同类型（批量合同或单个合同）
        /// </summary>
        public int? ContractType { get; set; }

        /// <summary>
        /// 合同状态
        /// </summary>
        public int? ContractStatus { get; set; }

        /// <summary>
        /// 负责人所属部门ID
        /// </summary>
        public string SignDepartmentID { get; set; }

        /// <summary>
        /// 负责人ID
        /// </summary>
        public string EmployeeTypeID { get; set; }

        /// <summary>
        /// 产品归类
        /// </summary>
        public string ProductClassification { get; set; }

        /// <summary>
        /// 产品ID
        /// </summary>
        public string ProductTypeID { get; set; }
        /// <summary>
        /// 作废开始日期
        /// </summary>
        public DateTime? NullityStartDate { get; set; }
        /// <summary>
        /// 作废结束日期
        /// </summary>
        public DateTime? NullityEndDate { get; set; }

        /// <summary>
        /// 主产品（点击后的明细还是1，1是主产品，0是相关产品）
        /// </summary>
        public int? isDetail { get; set; }
        /// <summary>
        /// 前台显示第几页
        /// </summary>
        public int pageIndex { get; set; }
        /// <summary>
        /// 显示几条
        /// </summary>
        public int pageSize { get; set; }
        /// <summary>
        /// 需要对哪个字段排序，为空、NULL表示无需排序
        /// </summary>
        public string SortField { get; set; }
    }
}
