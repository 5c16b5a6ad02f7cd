namespace ZalvoLio.Model
{
    /// <summary>
    /// 视图统计选中子项
    /// </summary>
    public enum ViewSelectedItem
    {
        /// <summary>
        /// 往来单位类别子项
        /// </summary>
        InterunitStleySNode = 0,

        /// <summary>
        /// 往来单位视图父项
        /// </summary>
        InterunitMyViewSNode = 1,

        /// <summary>
        /// 销售计划类别子项
        /// </summary>
        SaleTaskSelectedStyle = 2,

        /// <summary>
        /// 服务管理类别子项
        /// </summary>
        ServiceSelectedStyle = 3,

        /// <summary>
        /// 往来单位视图子项
        /// </summary>
        InterunitView = 4
    }
}
