/*
 * Describes a work shift: its name, start and end times, check-in location with radius, switches
 * for early sign-in, late sign-out and address checks, and who created or edited it. The row
 * constructor fills these columns. The sign-in state properties at the end (IsStartSign through
 * SignEndAddressName) are never read from the row, so they keep their defaults unless a caller
 * sets them. Instances built with the parameterless constructor have every property at its
 * default.
 */
using System;
using System.Data;

using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Plugin.WorkAttendance
{
    /// <summary>
    /// 班次方案
    /// </summary>
    public class WorkShiftInfo
    {
        public WorkShiftInfo()
        {

        }

        public WorkShiftInfo(DataRow row)
        {
            // Each property below is read from the column with the same name.
            ISqlDbFieldReader rd = DbFieldReaderFactory.CreateReader(row);
            this.ID = rd.ReadInt("ID");
            this.Name = rd.ReadString("Name");
            // Start and end times stay as raw text and are not parsed into time values here.
            this.WorkStartTime = rd.ReadString("WorkStartTime");
            this.WorkEndTime = rd.ReadString("WorkEndTime");
            this.AttendanceAddress = rd.ReadString("AttendanceAddress");
            // Latitude, longitude and range stay nullable, so a null from the reader passes
            // through instead of becoming 0.
            this.AttendanceLatitude = rd.ReadDouble("AttendanceLatitude");
            this.AttendanceLongitude = rd.ReadDouble("AttendanceLongitude");
            this.AttendanceRange = rd.ReadInt("AttendanceRange");
            // The four boolean switches default to false when the reader returns null. A missing
            // value therefore turns address checks and early or late signing off.
            this.IsWorkOnUseAddress = rd.ReadBool("IsWorkOnUseAddress") ?? false;
            this.IsWorkOffUseAddress = rd.ReadBool("IsWorkOffUseAddress") ?? false;
            this.IsWorkStartTime = rd.ReadBool("IsWorkStartTime") ?? false;
            this.IsWorkEndTime = rd.ReadBool("IsWorkEndTime") ?? false;
            this.CreatorTypeID = rd.ReadString("CreatorTypeID");
            this.CreatorName = rd.ReadString("CreatorName");
            this.CreateDate = rd.ReadDateTime("CreateDate");
            this.EditorTypeID = rd.ReadString("EditorTypeID");
            this.EditorName = rd.ReadString("EditorName");
            this.ModifyDate = rd.ReadDateTime("ModifyDate");
            // The shift date stays nullable, so a row without one keeps null rather than a default
            // date.
            this.AttendanceDate = rd.ReadDateTime("AttendanceDate");
        }

        /// <summary>
        /// 考勤时间段ID信息
        /// </summary>
        public int? ID { get; set; }

        /// <summary>
        /// 考勤时间段名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 是否允许上班前签到
        /// </summary>
        public bool IsWorkStartTime { get; set; }

        /// <summary>
        /// 是否允许下班后签退
        /// </summary>
        public bool IsWorkEndTime { get; set; }

        /// <summary>
        /// 考勤开始时间
        /// </summary>
        public string WorkStartTime { get; set; }

        /// <summary>
        /// 考勤结束时间
        /// </summary>
        public string WorkEndTime { get; set; }

        /// <summary>
        /// 考勤地址
        /// </summary>
        public string AttendanceAddress { get; set; }

        /// <summary>
        ///  纬度
        /// </summary>
        public double? AttendanceLatitude { get; set; }


        /// <summary>
        /// 经度
        /// </summary>
        public double? AttendanceLongitude { get; set; }


        /// <summary>
        /// 半径
        /// </summary>
        public int? AttendanceRange { get; set; }


        /// <summary>
        /// 是否开启上班校验考勤地点
        /// </summary>
        public bool IsWorkOnUseAddress { get; set; }


        /// <summary>
        /// 是否开启下班校验考勤地点
        /// </summary>
        public bool IsWorkOffUseAddress { get; set; }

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
        /// 班次日期
        /// </summary>
        public DateTime? AttendanceDate { get; set; }



        /// <summary>
        /// true启用上班考勤；false不启用上班考勤；
        /// </summary>
        public bool IsStartSign { get; set; }

        /// <summary>
        /// 上班考勤时间；
        /// </summary>
        public string SignWorkStartTime { get; set; }

        /// <summary>
        /// 上班考勤地址；
        /// </summary>
        public string SignStartAddressName { get; set; }

        /// <summary>
        /// true启用下班考勤；false不启用下班考勤；
        /// </summary>
        public bool IsEndSign { get; set; }

        /// <summary>
        /// 下班考勤时间；
        /// </summary>
        public string SignWorkEndTime { get; set; }

        /// <summary>
        /// 下班考勤地址；
        /// </summary>
        public string SignEndAddressName { get; set; }
    }
}
