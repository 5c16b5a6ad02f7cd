/*
 * Holds how many shifts one attendance user has on one day, either filled from a query row or set
 * directly.
 */
using System.Data;
using ZalvoLio.Common.DataReader;


namespace ZalvoLio.Plugin.WorkAttendance
{
    /// <summary>
    /// 考勤人员班次数量
    /// </summary>
    public class AttendanceUserShiftNumModel
    {
        public AttendanceUserShiftNumModel()
        {

        }

        public AttendanceUserShiftNumModel(DataRow row)
        {
            ISqlDbFieldReader rd = DbFieldReaderFactory.CreateReader(row);

            // The date is kept as yyyy-MM-dd text. Both .Value calls, here and on ShiftNum, throw
            // InvalidOperationException if the reader returns null.
            this.CurTime = rd.ReadDateTime("CurTime").Value.ToString("yyyy-MM-dd");
            this.AttendanceUser = rd.ReadString("AttendanceUser");
            this.ShiftNum = rd.ReadInt("ShiftNum").Value;
        }

        /// <summary>
        ///  考勤时间
        /// </summary>
        public string CurTime { get; set; }

        /// <summary>
        /// 考勤人
        /// </summary>
        public string AttendanceUser { get; set; }

        /// <summary>
        /// 班次数量
        /// </summary>
        public int ShiftNum { get; set; }
    }
}
