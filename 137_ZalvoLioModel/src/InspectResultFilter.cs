/*
 * Paged query conditions CreatorTypeid, a date range, Reasult and ViewPelople, added to the paging
 * inherited from FilterBaseWithPager.
 */
using System;
using System.Collections.Generic;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 列表查询条件（InspectResultFilter）
    /// </summary>
    [Serializable]
    public class InspectResultFilter : FilterBaseWithPager
    {
        public string CreatorTypeid { get; set; }

        public DateTime? DateLowerLimit { get; set; }

        public DateTime? DateUpperLimit { get; set; }

        public string Reasult { get; set; }

        public string ViewPelople { get; set; }
    }
}
