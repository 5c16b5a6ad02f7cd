/*
 * Adds paging fields to the search filter; a new instance starts at page 1 with 30 rows per page
 * and a total count of 1.
 */
namespace ZalvoLio.Common.Model
{
    public class FilterBaseWithPager : FilterBase
    {
        public int PageIndex { get; set; }
        public int PageSize { get; set; }
        public int TotalCount { get; set; }

        public FilterBaseWithPager()
        {
            PageIndex = 1;
            PageSize = 30;
            TotalCount = 1;
        }
    }
}
