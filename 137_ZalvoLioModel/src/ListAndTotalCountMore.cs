namespace ZalvoLio.Model
{
    /// <summary>
    /// 列表和记录总数存储实体，另带一个合计值（如对账单最后一行的期末余额）
    /// </summary>
    /// <typeparam name="T">列表数据类型</typeparam>
    public class ListAndTotalCountMore<T> : ListAndTotalCount<T>
    {
        /// <summary>
        /// 合计值
        /// </summary>
        public decimal ZeroTotal { get; set; }
    }
}
