/*
 * Adds a creator TypeID, a nullable Flag and a second nullable date range to the paging fields
 * inherited from FilterBaseWithPager.
 */
using System;
using System.Collections.Generic;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 列表查询条件（CustomerComplaintFilter）
    /// </summary>
    [Serializable]
    public class CustomerComplaintFilter : FilterBaseWithPager
    {
        public string CreatorTypeID { get; set; }

        public DateTime? DateLowerLimit2 { get; set; }

        public DateTime? DateUpperLimit2 { get; set; }

        public int? Flag { get; set; }
    }
}
