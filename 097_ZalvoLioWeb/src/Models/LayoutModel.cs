namespace ZalvoLio.Web.Models
{
    /// <summary>
    /// Each of the three regions may be null, and its Height and Width may be null on their own
    /// too.
    /// </summary>
    public class LayoutModel
    {
        /// <summary>
        /// 顶部
        /// </summary>
        public LayoutParameter Top { get; set; }

        /// <summary>
        /// 中间
        /// </summary>
        public LayoutParameter Middle { get; set; }

        /// <summary>
        /// 底部
        /// </summary>
        public LayoutParameter Bottom { get; set; }
    }

    /// <summary>
    /// Height and Width are nullable, so null means the value was not given, which is distinct from
    /// 0.
    /// </summary>
    public class LayoutParameter
    {
        /// <summary>
        /// 高度
        /// </summary>
        public int? Height { get; set; }

        /// <summary>
        /// 宽度
        /// </summary>
        public int? Width { get; set; }
    }
}
