namespace ZalvoLio.Model
{
    /// <summary>
    /// 明细字段所在明细表的表前缀序号（字段的 TablePrefix）
    /// </summary>
    public enum TableNamePrefix
    {
        /// <summary>
        /// 业务对象的（第一张）明细表；明细字段未指定表前缀时用它
        /// </summary>
        CrmBizObjectDetail = 1
    }
}
