/*
 * Filter objects that carry a search keyword and, in the paged variant, the page position and
 * counts.
 */
namespace ZalvoLio.BLL
{
    public class FilterBase
    {
        public string Keywords { get; set; }

        public FilterBase()
        {
        }
    }

    public class FilterBaseWithPager : FilterBase
    {
        public int PageIndex { get; set; }
        public int PageSize { get; set; }
        public int TotalCount { get; set; }
        /// <summary>
        /// Defaults are the first page with 30 rows per page.
        /// </summary>
        public FilterBaseWithPager()
        {
            PageIndex = 1;
            PageSize = 30;
            TotalCount = 1;
        }
    }
}
