using System;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 费用统计过滤器
    /// </summary>
    [Serializable]
    public class FeeStatisticsFilter : FilterBaseWithPager
    {
        /// <summary>
        /// 创建开始时间
        /// </summary>
        public DateTime? CreateDateStart { get; set; }

        /// <summary>
        /// 创建结束时间
        /// </summary>
        public DateTime? CreateDateEnd { get; set; }

        /// <summary>
        /// 发生开始时间
        /// </summary>
        public DateTime? RealDateStart { get; set; }

        /// <summary>
        /// 发生结束时间
        /// </summary>
        public DateTime? RealDateEnd { get; set; }

        /// <summary>
        /// 关联的对象类型(1：客户 2：项目 3：费用 4：合同批文 [0：不限])
        /// </summary>
        public int? AssociatedObjectType { get; set; }

        /// <summary>
        /// 费用类型
        /// </summary>
        public string FeeType { get; set; }

        /// <summary>
        /// 经办人
        /// </summary>
        public string CreateTypeID { get; set; }

        /// <summary>
        /// 费用用途
        /// </summary>
        public string FeeUseTypeID { get; set; }

        /// <summary>
        /// 部门
        /// </summary>
        public string Department { get; set; }

        /// <summary>
        /// 是否选择子部门
        /// </summary>
        public int SelectChild { get; set; }

        /// <summary>
        /// 关联客户
        /// </summary>
        public string AssociatedCustomer { get; set; }

        /// <summary>
        /// 当前用户类型
        /// </summary>
        public string CurrUserTypeID { get; set; }

        /// <summary>
        /// 周期类型List
        /// </summary>
        public string CountTypeList { get; set; }

        /// <summary>
        /// 周期类型显示List
        /// </summary>
        public string CountTypeDisplayList { get; set; }

        /// <summary>
        /// 存储过程第一个Table中的WhereSql
        /// </summary>
        public string WhereSql { get; set; }

        /// <summary>
        /// Query conditions for the expense statistics. Null dates and empty strings are meant to
        /// leave that condition out.
        /// </summary>
        public FeeStatisticsFilter()
        {
        }
    }
}
