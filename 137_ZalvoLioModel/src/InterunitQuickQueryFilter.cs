/*
 * Paged quick-query conditions on top of FilterBaseWithPager. The dates and IsAudit are nullable,
 * while days is a plain int that stays 0 unless set.
 */
using System;
using System.Collections.Generic;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 列表查询条件（InterunitQuickQueryFilter）
    /// </summary>
    [Serializable]
    public class InterunitQuickQueryFilter : FilterBaseWithPager
    {
        public DateTime? EndDate { get; set; }

        public int? IsAudit { get; set; }

        public string LableId { get; set; }

        public string QueryType { get; set; }

        public DateTime? StartDate { get; set; }

        public string StyleTypeId { get; set; }

        public int days { get; set; }
    }
}
