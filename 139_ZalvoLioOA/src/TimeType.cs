/*
 * Status of one time slot on the meeting-room booking chart, with fixed numeric values.
 */
namespace ZalvoLio.OA
{
    /// <summary>
    /// 会议室预定图上时间段的状态（已过去的时段记为 9）
    /// </summary>
    public enum TimeType
    {
        Now = 0,
        Future = 1,
        Past = 9,
    }
}
