namespace ZalvoLio.IISComponent
{
    public enum DotNetVersion
    {
        V1,
        V2,
        V4
    }

    /// <summary>
    /// IIS版本类型枚举
    /// </summary>
    public enum IISVersionType
    {
        /// <summary>
        /// IIS 4
        /// </summary>
        IIS4,
        /// <summary>
        /// IIS 5
        /// </summary>
        IIS5,
        /// <summary>
        /// IIS 5.1
        /// </summary>
        IIS5_1,
        /// <summary>
        /// IIS 6
        /// </summary>
        IIS6,
        /// <summary>
        /// IIS 7
        /// </summary>
        IIS7,
        /// <summary>
        /// Values after IIS7 are only counted in order; Unknow and NotInstall are pinned to 99 and
        /// 100 so new versions can be inserted before them.
        /// </summary>
        IIS8,
        Unknow = 99,
        NotInstall = 100
    }
}
