namespace ZalvoLio.Model
{
    /// <summary>
    /// 默认模板（字段模板编号，默认模板为 1）
    /// </summary>
    public enum DefaultTemplateType
    {
        Default = 1,
    }
}
