namespace ZalvoLio.Frame.CodeRule
{
    /// <summary>
    /// 种子存储：按种子键取得下一个种子值(流水号)
    /// </summary>
    public interface ISeedStore
    {
        /// <summary>
        /// 获取下一个种子值
        /// </summary>
        /// <param name="seedKey">种子键</param>
        /// <returns></returns>
        int NextSeed(string seedKey);
    }
}
