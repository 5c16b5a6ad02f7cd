namespace ZalvoLio.Mobile.Model.Domain
{
    /// <summary>
    /// 放数据类型标识
    /// </summary>
    public enum DataFlag : int
    {
        /// <summary>
        /// 空
        /// </summary>
        None = 0,

        /// <summary>
        /// 标识为数据库主键
        /// </summary>
        IsDBPK = 6
    }
}
