using System.Collections.Generic;

using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Plugin.WorkAttendance
{
    /// <summary>
    /// 当天可用班次集合
    /// </summary>
    public class AttendaceSignShiftInfo
    {
        /// <summary>
        /// 考勤方案ID
        /// </summary>
        public int SchemeId { get; set; }
        /// <summary>
        /// 考勤方案名
        /// </summary>
        public string SchemeName { get; set; }
        /// <summary>
        /// 是否固定班制
        /// </summary>
        public bool IsFixTimeScheme { get; set; }

        /// <summary>
        /// 排班集合
        /// </summary>
        public List<WorkShiftInfo> ShiftList { get; set; }
    }
}
