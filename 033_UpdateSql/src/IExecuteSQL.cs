namespace ZalvoLio.Sql
{
    /// <summary>
    /// 执行数据库脚本工具（CRMExeSQL）加载的脚本提供者：说明、适用产品和要执行的脚本。
    /// </summary>
    public interface IExecuteSQL
    {
        /// <summary>
        /// 脚本说明
        /// </summary>
        string Description { get; }

        /// <summary>
        /// 适用的产品名称
        /// </summary>
        string ProductName { get; }

        /// <summary>
        /// 要执行的脚本
        /// </summary>
        string SQL { get; }
    }
}
