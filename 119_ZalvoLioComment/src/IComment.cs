namespace ZalvoLio.Comment
{
    /// <summary>
    /// 内部UOM：ZalvoLio.Comment. IComment的接口.
    /// </summary>
    public interface IComment
    {
        /// <summary>
        /// 增加批注后发送信息
        /// </summary>
        void AfterAddComnentSendMsg(string cobjectId, string commentContent, string creatorTypeID, string creatorName);

    }
}
