/*
 * Holds an optional date range and paging values for filtering inspection notices.
 */
namespace ZalvoLio.Model
{
    using System;

    [Serializable]
    public class InspectNoticeFilter
    {
        public InspectNoticeFilter()
        {
        }

        public DateTime? Inspect1_StartTime { get; set; }

        public DateTime? Inspect1_EndTime { get; set; }

        public int PageIndex { get; set; }

        public int PageSize { get; set; }
    }
}
