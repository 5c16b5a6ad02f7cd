namespace ZalvoLio.Model
{
    /// <summary>
    /// 字段模板中明细表的序号（GetDetailFiled 的第三个参数；商品明细为 1）
    /// </summary>
    public enum ConstDefineTagRelateTableIndex
    {
        Product = 1,
    }
}
