namespace ZalvoLio.Model
{
    /// <summary>
    /// No member has value 4 or 0. default(WFPicFieldShowType) and a cast of 4 both give values
    /// that match no chart.
    /// </summary>
    public enum WFPicFieldShowType
    {
        /// <summary>
        /// 饼图
        /// </summary>
        Pie = 1,

        /// <summary>
        /// 折线图
        /// </summary>
        Line = 2,

        /// <summary>
        /// 柱状图
        /// </summary>
        Column = 3,

        /// <summary>
        /// 雷达图
        /// </summary>
        Radar = 5
    }
}
