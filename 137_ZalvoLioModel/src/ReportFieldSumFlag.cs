namespace ZalvoLio.Model
{
    /// <summary>
    /// 自定义报表字段的汇总方式（CRM_FormReportField.SumFlag）
    /// </summary>
    public enum ReportFieldSumFlag
    {
        /// <summary>
        /// 不汇总
        /// </summary>
        None = 0
    }
}
