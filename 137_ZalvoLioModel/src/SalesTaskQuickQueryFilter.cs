using System;

namespace ZalvoLio.Model
{
    /// <summary>
    /// Quick-query filter. Unlike SalesTaskTransferFilter, it is not marked Serializable.
    /// </summary>
    public class SalesTaskQuickQueryFilter
    {
        /// <summary>
        /// 签约结束时间
        /// </summary>
        public DateTime? Enddate { get; set; }

        /// <summary>
        /// 签约起始时间
        /// </summary>
        public DateTime? Startdate { get; set; }

        /// <summary>
        /// 业绩 -- 部门
        /// </summary>
        public string Department { get; set; }

        /// <summary>
        /// 业绩 -- 商品类型
        /// </summary>
        public string Style { get; set; }

        /// <summary>
        /// 业绩类型
        /// </summary>
        public string Reporttype { get; set; }

        /// <summary>
        /// 员工类型
        /// </summary>
        public string EmployeeTypeID { get; set; }

        /// <summary>
        /// 标标签
        /// </summary>
        public string Lableid { get; set; }

        /// <summary>
        /// 时间
        /// </summary>
        public int day { get; set; }

        /// <summary>
        /// 时间范围
        /// </summary>
        public string dayName { get; set; }

        /// <summary>
        /// 业绩 -- 排序字段
        /// </summary>

        public string SortField { get; set; }
    }
}
