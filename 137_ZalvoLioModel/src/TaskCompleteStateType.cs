/*
 * Task completion states; UnStart has no explicit number, so it equals 8.
 */
namespace ZalvoLio.Model
{
    public enum TaskCompleteStateType
    {
        NotCompleted = 0,
        Completed = 1,
        Cancel = 2,
        // 以下名称供 116/123 的业务与数据访问层使用（在上面的成员之后编号）
        未醒目 = 5,
        Doing = 7,
        UnStart,
    }
}
