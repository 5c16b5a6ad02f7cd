/*
 * Holds one day of a schedule: the day number and the shifts planned for it.
 */
using System.Collections.Generic;

namespace ZalvoLio.Plugin.WorkAttendance
{
    /// <summary>

    /// 某一天的班次信息

    /// </summary>

    public class ScheduleShiftDatePlan
    {

        public ScheduleShiftDatePlan()
        {

            // Created empty so shifts can be appended at once.
            ScheduleWorkShiftList = new List<WorkShiftInfo>(); 

        }



        /// <summary>

        /// 排班班次信息

        /// </summary>

        public List<WorkShiftInfo> ScheduleWorkShiftList { get; set; }



        /// <summary>
        ///  排班日

        /// </summary>

        public int Day { get; set; }



    }
}
