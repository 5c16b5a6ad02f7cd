/*
 * Each member reuses a BbsRightType value, so a cast between the two enums keeps the same right.
 */
namespace ZalvoLio.Model
{
    /// <summary>
    /// 文章操作对应的论坛权限位（BbsRightType 的位）
    /// </summary>
    public enum BbsOpType
    {
        EditTopic = BbsRightType.Edit,
        WriteNew = BbsRightType.CreateArticle,
        HandleWrite = BbsRightType.WriteBack
    }
}
