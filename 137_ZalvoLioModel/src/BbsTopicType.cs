namespace ZalvoLio.Model
{
    /// <summary>
    /// 论坛记录类型（CRM_BBS.DataType 的值）
    /// </summary>
    public enum BbsTopicType
    {
        /// <summary>
        /// 文章回复
        /// </summary>
        TopicReply = 2
    }
}
