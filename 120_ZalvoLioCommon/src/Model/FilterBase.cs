namespace ZalvoLio.Common.Model
{
    /// <summary>
    /// Common search criteria; SortColumn and SortOrder are passed as plain strings and are not
    /// checked here.
    /// </summary>
    public class FilterBase
    {
        /// <summary>
        /// 搜索的关键字
        /// </summary>
        public string Keywords { get; set; }
        /// <summary>
        /// 要排序的列的名称
        /// </summary>
        public string SortColumn { get; set; }
        /// <summary>
        /// 排序方向 ASC or DESC
        /// </summary>
        public string SortOrder { get; set; }
    }
}
