namespace ZalvoLio.Model
{
    /// <summary>
    ///     报表单据过滤器
    /// </summary>
    public class ReportFormFilter
    {
        /// <summary>
        /// 业务对象
        /// </summary>
        public string ReportObject { get; set; }
        /// <summary>
        ///     销售任务分类ID
        /// </summary>
        public int? ValueID { get; set; }
        /// <summary>
        ///     销售任务分类
        /// </summary>
        public string SaleTaskCategory { get; set; }
        /// <summary>
        ///     销售任务提成
        /// </summary>
        public int? SaleTaskBonus { get; set; }
    }
}
