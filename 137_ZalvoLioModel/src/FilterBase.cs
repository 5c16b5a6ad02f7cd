using System.ComponentModel.DataAnnotations;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 基础列表查询条件（带排序）
    /// </summary>
    public class FilterBase
    {
        /// <summary>
        /// 搜索关键词
        /// </summary>
        public string Keywords { get; set; }

        /// <summary>
        /// 排序列
        /// </summary>
        public string SortColumn { get; set; }

        /// <summary>
        /// 排序方式（asc/desc）
        /// </summary>
        public string SortOrder { get; set; }
    }
}
