using System;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 销售漏斗报表过滤器
    /// </summary>
    public class SaleStaFilter
    {
        /// <summary>
        /// 销售类型
        /// </summary>
        public string SaleStyle { get; set; }

        /// <summary>
        /// 负责部门/订单部门
        /// </summary>
        public string Department { get; set; }

        /// <summary>
        /// 销售负责人（查询用的）
        /// </summary>
        public string Excutor { get; set; }

        /// <summary>
        /// 客户类型
        /// </summary>
        public string InterunitStyle { get; set; }

        /// <summary>
        ///客户类型ID
        /// </summary>
        public string InterunitTypeID { get; set; }

        /// <summary>
        /// 当前日期
        /// </summary>
        public DateTime curDate { get; set; }

        /// <summary>
        /// 查询的条件 阶段名称或回款状态
        /// </summary>
        public int stage { get; set; }

        /// <summary>
        /// 时间单位 年/季/月/周 1/2/3/4
        /// </summary>
        public int dateUnit { get; set; }

        /// <summary>
        /// 产品内容
        /// </summary>
        public string Commodity { get; set; }

        /// <summary>
        /// 按成交；按回款；
        /// </summary>
        public int? Data { get; set; }

        /// <summary>
        /// 为X轴的内容
        /// </summary>
        public string Col { get; set; }

        /// <summary>
        /// 是否包含子部门
        /// </summary>
        public bool? ChildDepart { get; set; }

        /// <summary>
        /// Employee id; separate from Excutor, which is used for querying.
        /// </summary>
        public string EmployeeTypeID { get; set; }

        /// <summary>
        /// Non-nullable flag, false when not set.
        /// </summary>
        public bool T { get; set; }

        /// <summary>
        /// 选择时间范围 --起
        /// </summary>
        public DateTime BeginDate { get; set; }

        /// <summary>
        /// 选择时间范围 --止
        /// </summary>
        public DateTime EndDate { get; set; }

        /// <summary>
        /// 业态类型
        /// </summary>
        public int ChainType { get; set; }

        /// <summary>
        /// 产品类型
        /// </summary>
        public string ProductStyle { get; set; }
    }
}
