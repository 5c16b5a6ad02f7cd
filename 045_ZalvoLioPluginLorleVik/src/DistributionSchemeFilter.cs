using ZalvoLio.Model;
namespace ZalvoLio.Plugin.LorleVik
{
    /// <summary>
    /// 派工方案的筛选类
    /// </summary>
    public class DistributionSchemeFilter : FilterBaseWithPager
    {
    }
}
