using System;
using System.Collections.Generic;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 列表查询条件（ProductExchangeStatisticsFilter）
    /// </summary>
    [Serializable]
    public class ProductExchangeStatisticsFilter : FilterBaseWithPager
    {
        public int? Classification1 { get; set; }

        public int? Classification2 { get; set; }

        public int? Classification3 { get; set; }

        public DateTime? CompleteEndDate { get; set; }

        public DateTime? CompleteStartDate { get; set; }

        public int Dimension { get; set; }

        public string EmployeeTypeID { get; set; }

        public string Flag { get; set; }

        public int? LowerSum { get; set; }

        public string Order { get; set; }

        public string SortField { get; set; }

        public int? TopNo { get; set; }

        public long? UpperSum { get; set; }
    }
}
