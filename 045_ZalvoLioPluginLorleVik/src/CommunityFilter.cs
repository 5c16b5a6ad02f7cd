using ZalvoLio.Model;

namespace ZalvoLio.Plugin.LorleVik
{
    /// <summary>
    /// 社区Filter类
    /// </summary>
    public class CommunityFilter : FilterBaseWithPager
    {
        /// <summary>
        /// 当前登录雇员编号
        /// </summary>
        public string CurrEmployeeTypeID { get; set; }
        /// <summary>
        /// 板块类型ID
        /// </summary>
        public string ColumnStyleID { get; set; }
    }

}
