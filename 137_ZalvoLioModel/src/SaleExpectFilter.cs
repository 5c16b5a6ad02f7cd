/*
 * Gathers criteria for a sales-expectation statistics query: optional ranges for the expected date
 * and the creation date, plus text filters for department, unit, staff and goods.
 */
using System;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 销售预计（预计成交）统计查询条件
    /// </summary>
    public class SaleExpectFilter
    {
        public DateTime? ExpectBeginDate { get; set; }

        public DateTime? ExpectEndDate { get; set; }

        public DateTime? CreateBeginDate { get; set; }

        public DateTime? CreateEndDate { get; set; }

        public string Department { get; set; }

        public string InterunitStyle { get; set; }

        public string InterunitTypeID { get; set; }

        public string Excutor { get; set; }

        public string CoExcutor { get; set; }

        public string Commodity { get; set; }

        public string CommodityStyle { get; set; }

        /// <summary>
        /// Unlike the other criteria, selectType is a plain int, so it starts at 0 when not set.
        /// </summary>
        public int selectType { get; set; }

        public string EmployeeTypeId { get; set; }
    }
}
