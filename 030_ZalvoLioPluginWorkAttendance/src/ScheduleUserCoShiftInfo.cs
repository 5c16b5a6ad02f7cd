/*
 * Holds one user's schedule for a year and month. Its PlanList holds ScheduleShiftDatePlan
 * entries, each tagged with a Day number and its own shift list.
 */
using System.Collections.Generic;

namespace ZalvoLio.Plugin.WorkAttendance
{
    public class ScheduleUserCoShiftInfo
    {

        public ScheduleUserCoShiftInfo()
        {

            // PlanList starts empty rather than null, so day plans can be added straight away.
            PlanList = new List<ScheduleShiftDatePlan>();

        }



        /// <summary>

        /// 年份

        /// </summary>

        public int ScheduleYear { get; set; }



        /// <summary>

        /// 月份

        /// </summary>

        public int ScheduleMonth { get; set; }



        /// <summary>

        /// 排班人员

        /// </summary>

        public string AttendanceUser { get; set; }



        /// <summary>

        /// 排班人员名称

        /// </summary>

        public string AttendanceUserName { get; set; }



        /// <summary>

        /// 排班数据

        /// </summary>

        public List<ScheduleShiftDatePlan> PlanList { get; set; }

    }
}
