/*
 * Members after Content are unnumbered, so Employee through Leader take 2 to 5.
 */
namespace ZalvoLio.Model
{
    /// <summary>
    /// 总结/内容 类型
    /// </summary>
    public enum TaskMemberType
    {
        Summary = 0,
        Content = 1,
        Employee,
        MasterEmployees,
        Executor,
        Leader,
    }
}
