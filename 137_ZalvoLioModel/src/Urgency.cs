namespace ZalvoLio.Model
{
    /// <summary>
    /// The member suffixes count from 1 but the values count from 0. urgent1 is 0 and is also the
    /// default.
    /// </summary>
    public enum Urgency
    {
        /// <summary>
        /// 普通
        /// </summary>
        urgent1 = 0,
        /// <summary>
        /// 加急
        /// </summary>
        urgent2 = 1,
        /// <summary>
        /// 特急
        /// </summary>
        urgent3 = 2,
    }

}
