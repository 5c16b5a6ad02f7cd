namespace ZalvoLio.Plugin.LorleVik
{
    /// <summary>
    /// 呈现信息用
    /// </summary>
    public enum ServiceRequestProgressSourceType
    {
        /// <summary>
        /// 系统
        /// </summary>
        System = 1,
        /// <summary>
        /// 人工
        /// </summary>
        Input = 2,
        /// <summary>
        /// 客服
        /// </summary>
        Service = 3,
        /// <summary>
        /// 服务执行
        /// </summary>
        ServiceProcess = 4,
        InterunitReport = 5,
    }
}
