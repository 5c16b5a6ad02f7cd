using ZalvoLio.Model;
namespace ZalvoLio.Plugin.LorleVik
{
    /// <summary>
    /// 拒绝原因筛选类
    /// </summary>
    public class RefuseReasonFilter : FilterBaseWithPager
    {

    }

    /// <summary>
    /// 拒绝原因实体类
    /// </summary>
    public class RefuseReasonInfo
    {
        /// <summary>
        /// 主键
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// 标题
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// 拒绝原因
        /// </summary>
        public string Reason { get; set; }
    }
}
