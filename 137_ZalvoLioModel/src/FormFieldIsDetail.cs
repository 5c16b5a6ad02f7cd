namespace ZalvoLio.Model
{
    /// <summary>
    /// 表单字段属于主表还是明细表（字段的 isDetail 值）
    /// </summary>
    public enum FormFieldIsDetail
    {
        /// <summary>
        /// 主表字段
        /// </summary>
        Master = 0,

        /// <summary>
        /// 明细表字段
        /// </summary>
        Detail = 1
    }
}
