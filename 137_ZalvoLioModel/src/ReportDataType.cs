namespace ZalvoLio.Model
{
    /// <summary>
    /// 自定义报表字段的位置（CRM_FormReportField.Attribute）
    /// </summary>
    public enum ReportDataType
    {
        /// <summary>
        /// 行
        /// </summary>
        Row = 0,

        /// <summary>
        /// 状态（数据）
        /// </summary>
        State = 1,

        /// <summary>
        /// 列
        /// </summary>
        Col = 2
    }
}
