/*
 * Models an attendance scheme and the staff it schedules. AttendanceNewSchemeInfo fills its scalar
 * columns from a DataRow, but its fixed-shift staff and flexible schedule lists are never read
 * from the row, so callers attach them. ScheduleWorkShiftCoUserInfo holds one user's shifts for a
 * scheduled date.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common;
using ZalvoLio.Common.DataReader;


namespace ZalvoLio.Plugin.WorkAttendance
{
    /// <summary>
    /// 考勤模式
    /// </summary>
    public class AttendanceNewSchemeInfo
    {
        /// <summary>
        /// Leaves every property at its default, including null for both staff lists.
        /// </summary>
        public AttendanceNewSchemeInfo()
        {

        }

        public AttendanceNewSchemeInfo(DataRow row)
        {
            ISqlDbFieldReader rd = DbFieldReaderFactory.CreateReader(row);
            // ID stays nullable, so a null from the reader passes straight through.
            this.ID = rd.ReadInt("ID");
            this.Name = rd.ReadString("Name");
            // A missing flag reads as false, so the scheme is treated as not fixed.
            this.IsFixTimeScheme = rd.ReadBool("IsFixTimeScheme") ?? false;
            this.CreatorTypeID = rd.ReadString("CreatorTypeID");
            this.CreatorName = rd.ReadString("CreatorName");
            this.CreateDate = rd.ReadDateTime("CreateDate");
            this.EditorTypeID = rd.ReadString("EditorTypeID");
            this.EditorName = rd.ReadString("EditorName");
            this.ModifyDate = rd.ReadDateTime("ModifyDate");

            // A null year or month becomes 0. A value of 0 therefore means no schedule period was
            // read.
            this.ScheduleYear = rd.ReadInt("ScheduleYear") ?? 0;
            this.ScheduleMonth = rd.ReadInt("ScheduleMonth") ?? 0;


        }

        public int? ID { get; set; }

        /// <summary>
        /// 考勤模式名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 是否固定班制
        /// </summary>
        public bool IsFixTimeScheme { get; set; }

        /// <summary>
        /// 创建者类型为系统时此字段才有意义
        /// </summary>
        public string CreatorTypeID { get; set; }

        /// <summary>
        /// 创建人
        /// </summary>
        public string CreatorName { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime? CreateDate { get; set; }

        /// <summary>
        /// 编辑者类型为系统时此字段才有意义
        /// </summary>
        public string EditorTypeID { get; set; }

        /// <summary>
        /// 编辑者
        /// </summary>
        public string EditorName { get; set; }

        /// <summary>
        /// 修改时间
        /// </summary>
        public DateTime? ModifyDate { get; set; }

        /// <summary>
        /// 固定排班人员
        /// </summary>
        public FixWorkShiftCoUserList FixWorkShiftCoUserList { get; set; }

        /// <summary>
        /// 排班年
        /// </summary>
        public int ScheduleYear { get; set; }

        /// <summary>
        /// 排班月
        /// </summary>
        public int ScheduleMonth { get; set; }

        /// <summary>
        /// 灵活排班员工
        /// </summary>
        public List<ScheduleWorkShiftCoUserInfo> ScheduleWorkShiftCoUserList { get; set; }

    }

    /// <summary>
    /// 灵活排班人员
    /// </summary>
    public class ScheduleWorkShiftCoUserInfo
    {
        public ScheduleWorkShiftCoUserInfo()
        {
            // The list is created here so shifts can be added without a null check.
            this.ScheduleWorkShiftList = new List<WorkShiftInfo>();
        }

        /// <summary>
        /// This reads nothing from the row and, unlike the parameterless constructor, leaves
        /// ScheduleWorkShiftList null.
        /// </summary>
        public ScheduleWorkShiftCoUserInfo(DataRow row)
        {
        }

        /// <summary>
        /// 考勤人
        /// </summary>
        public string AttendanceUser { get; set; }

        /// <summary>
        /// 班次信息
        /// </summary>
        public List<WorkShiftInfo> ScheduleWorkShiftList { get; set; }

        /// <summary>
        /// 排班日期
        /// </summary>
        public DateTime? ScheduleDate { get; set; }

    }
}
