/*
 * Paged criteria for the sales-target analysis, with a department, staff, a date span and year,
 * quarter, month and week numbers. These dates and numbers are non-nullable, so an unset one reads
 * as DateTime.MinValue or 0, not null.
 */
using System;
using System.Collections.Generic;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 列表查询条件（SaleTaskAnalyseFilter）
    /// </summary>
    [Serializable]
    public class SaleTaskAnalyseFilter : FilterBaseWithPager
    {
        public string CreatorName { get; set; }

        public string Department { get; set; }

        public string EmployeeTypeID { get; set; }

        public DateTime EndDate { get; set; }

        public int Month { get; set; }

        public int Quarter { get; set; }

        public DateTime StartDate { get; set; }

        public string TaskStyle { get; set; }

        public int Week { get; set; }

        public int Year { get; set; }

        /// <summary>
        /// 取第三方（ERP）数据的职员，每项“职员名|销售目标金额”，以逗号分隔
        /// </summary>
        public string names { get; set; }

        /// <summary>
        /// 回款数据来源（GatheringDataSrcType 的值，以文本传给存储过程的 @gatherType）；为空时不传
        /// </summary>
        public int? gatherSrc { get; set; }
    }
}
