/*
 * Extends the keyword and sort filter with a page number, a page size and a TotalCount slot for
 * the size of the whole result.
 */
using System.ComponentModel.DataAnnotations;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 基础列表查询条件（带分页及排序）
    /// </summary>
    public class FilterBaseWithPager : FilterBase
    {
        /// <summary>
        /// 当前页码
        /// </summary>
        [Required(ErrorMessage = "分页参数为空")]
        public int PageIndex { get; set; }

        /// <summary>
        /// 每页明细数
        /// </summary>
        [Required(ErrorMessage = "分页参数为空")]
        public int PageSize { get; set; }

        /// <summary>
        /// 当前列表数据总数
        /// </summary>
        /// <remarks>前端业务不应使用此属性的值指定每页明细数，而应在业务前端自行定义列表分页信息</remarks>
        public int TotalCount { get; set; }

        /// <summary>
        /// 默认构造函数
        /// </summary>
        public FilterBaseWithPager()
            : base()
        {
            // The defaults request page 1 with 30 rows per page, and TotalCount starts at 1 rather
            // than 0.
            this.PageIndex = 1;
            this.PageSize = 30;
            this.TotalCount = 1;
        }
    }
}
