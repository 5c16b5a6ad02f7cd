namespace ZalvoLio.Plugin.LorleVik
{
    /// <summary>
    /// 小区圈模块的类型
    /// </summary>
    public enum InterunitCircleModuleType
    {
        /// <summary>
        /// 服务请求
        /// </summary>
        ServiceRequest = 0,
        /// <summary>
        /// 联络单
        /// </summary>
        Communicate = 1,
        /// <summary>
        /// 社区圈
        /// </summary>
        Community = 2,

        /// <summary>
        /// 会员中心
        /// </summary>
        Member = 3
    }
}
