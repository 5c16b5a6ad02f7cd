namespace ZalvoLio.Model
{
    /// <summary>
    /// 已阅与未阅
    /// </summary>
    public enum WriteStateType
    {
        /// <summary>
        /// 已阅
        /// </summary>
        writed = 1,
        /// <summary>
        /// 未阅
        /// </summary>
        write = 0,
    }
}
