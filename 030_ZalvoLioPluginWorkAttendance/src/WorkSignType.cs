namespace ZalvoLio.Plugin.WorkAttendance
{
    /// <summary>
    /// 考勤签到签退类型
    /// </summary>
    public enum WorkSignType
    {
        /// <summary>
        /// 下班1
        /// </summary>
        WorkOff = 0,

        /// <summary>
        /// 上班1
        /// </summary>
        WorkOn = 1,

        /// <summary>
        /// 下班2
        /// </summary>
        WorkOff1 = 2,

        /// <summary>
        /// 上班2
        /// </summary>
        WorkOn1 = 3,
    }
}
