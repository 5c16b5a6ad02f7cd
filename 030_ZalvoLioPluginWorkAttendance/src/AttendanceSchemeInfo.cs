/*
 * Describes one attendance scheme: its name, a main and a second set of work times and check-in
 * locations, audit fields, and the employees, duties and departments it is assigned to. The
 * DataRow constructor fills the scalar properties through an ISqlDbFieldReader obtained from
 * DbFieldReaderFactory. Nullable reads stay null, except the four address-enable flags, which
 * become false when null. The three assignment lists are not read from the row and stay null until
 * a caller sets them.
 */
using System;
using ZalvoLio.Common.DataReader;
using System.Collections.Generic;
using ZalvoLio.Common.Model;
using System.Data;

namespace ZalvoLio.Plugin.WorkAttendance
{
    /// <summary>
    /// 考勤计划(ZalvoLio)
    /// </summary>
    public class AttendanceSchemeInfo
    {
        /// <summary>
        /// 编号
        /// </summary>
        public int? ID { set; get; }

        /// <summary>
        /// 考勤方案名称
        /// </summary>
        public string Name { set; get; }

        /// <summary>
        /// 上班时间
        /// </summary>
        public string WorkStartTime { set; get; }

        /// <summary>
        /// 下班时间
        /// </summary>
        public string WorkEndTime { set; get; }
        /// <summary>
        /// 班次1的上班时间（出勤起始时间(调整(+/-)分钟)）
        /// </summary>
        public string WorkStartTime1 { set; get; }
        /// <summary>
        /// 班次1的下班时间（出勤终止时间(调整(+/-)分钟)）
        /// </summary>
        public string WorkEndTime1 { set; get; }

        /// <summary>
        /// 上班签到考勤地点
        /// </summary>
        public string AttendanceAddress { set; get; }
        /// <summary>
        /// 上班签到考勤签到纬度
        /// </summary>
        public Double? AttendanceLatitude { set; get; }
        /// <summary>
        ///上班签到考勤签到经度
        /// </summary>
        public Double? AttendanceLongitude { set; get; }
        /// <summary>
        /// 上班签到考勤签到范围
        /// </summary>
        public int? AttendanceRange { set; get; }

        /// <summary>
        /// 班次1上班（出勤）签到考勤地点
        /// </summary>
        public string AttendanceAddress1 { set; get; }
        /// <summary>
        /// 班次1上班（出勤）签到考勤签到纬度
        /// </summary>
        public Double? AttendanceLatitude1 { set; get; }
        /// <summary>
        ///班次1上班（出勤）签到考勤签到经度
        /// </summary>
        public Double? AttendanceLongitude1 { set; get; }
        /// <summary>
        /// 班次1上班（出勤）签到考勤签到范围
        /// </summary>
        public int? AttendanceRange1 { set; get; }

        /// <summary>
        /// 上班签到考勤地点是否启用 0：不启用；1：启用
        /// </summary>
        public bool isWorkOnUseAddress { set; get; }

        /// <summary>
        /// 班次1上班（出勤）签到考勤地点是否启用 0：不启用；1：启用
        /// </summary>
        public bool isWorkOnUseAddress1 { set; get; }

        /// <summary>
        /// 下班签出考勤地点是否启用 0：不启用；1：启用
        /// </summary>
        public bool isWorkOffUseAddress { set; get; }

        /// <summary>
        /// 班次1下班签出考勤地点是否启用 0：不启用；1：启用
        /// </summary>
        public bool isWorkOffUseAddress1 { set; get; }

        /// <summary>
        /// 创建者职位ID
        /// </summary>
        public string CreatorTypeID { set; get; }

        /// <summary>
        /// 创建者名称
        /// </summary>
        public string CreatorName { set; get; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime? CreateDate { set; get; }

        /// <summary>
        /// 编辑者职位ID
        /// </summary>
        public string EditTypeID { set; get; }

        /// <summary>
        /// 编辑者名称
        /// </summary>
        public string EditorName { set; get; }
        /// <summary>
        /// 编辑修改日期
        /// </summary>
        public DateTime? ModifyDate { set; get; }
        /// <summary>
        /// 排班的员工
        /// </summary>
        public List<ListItem> employeeLst { set; get; }
        /// <summary>
        /// 排班的职位
        /// </summary>
        public List<ListItem> dutyLst { set; get; }
        /// <summary>
        /// 排班的部门
        /// </summary>
        public List<ListItem> departmentLst { set; get; }


        /// <summary>
        /// Leaves every property at its default: nullable values null, the four flags false, and
        /// the three lists null.
        /// </summary>
        public AttendanceSchemeInfo()
        { }
        /// <summary>
        /// Reads each column by name. The column names match the property names except in one case,
        /// noted below.
        /// </summary>
        public AttendanceSchemeInfo(DataRow row)
        {

            ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);

            ID = reader.ReadInt("ID");
            Name = reader.ReadString("Name");
            WorkStartTime = reader.ReadString("WorkStartTime");
            WorkEndTime = reader.ReadString("WorkEndTime");
            WorkStartTime1 = reader.ReadString("WorkStartTime1");
            WorkEndTime1 = reader.ReadString("WorkEndTime1");
            CreatorTypeID = reader.ReadString("CreatorTypeID");
            CreatorName = reader.ReadString("CreatorName");
            // CreateDate is read from the column named CreateTime, so a query feeding this
            // constructor must return that column name.
            CreateDate = reader.ReadDateTime("CreateTime");
            EditTypeID = reader.ReadString("EditTypeID");
            EditorName = reader.ReadString("EditorName");
            ModifyDate = reader.ReadDateTime("ModifyDate");
            AttendanceAddress = reader.ReadString("AttendanceAddress");
            // Coordinates are read as doubles and the range as an int, all nullable. A null column
            // therefore leaves the property null rather than zero.
            AttendanceLatitude = reader.ReadDouble("AttendanceLatitude");
            AttendanceLongitude = reader.ReadDouble("AttendanceLongitude");
            AttendanceRange = reader.ReadInt("AttendanceRange");

            // The second set of location settings, suffixed 1, is read the same way from its own
            // columns. It does not depend on the first set.
            AttendanceAddress1 = reader.ReadString("AttendanceAddress1");
            AttendanceLatitude1 = reader.ReadDouble("AttendanceLatitude1");
            AttendanceLongitude1 = reader.ReadDouble("AttendanceLongitude1");
            AttendanceRange1 = reader.ReadInt("AttendanceRange1");
            // ReadBool returns a nullable bool, and a null is mapped to false, so a scheme with no
            // stored flag acts as if the address check is off. The column is read twice: once for
            // the HasValue test and once for the value. For example, a stored true gives true and
            // a stored null gives false.
            if (reader.ReadBool("isWorkOnUseAddress").HasValue)//上班考勤地点是否启用 0：不启用；1：启用
            {
                isWorkOnUseAddress = reader.ReadBool("isWorkOnUseAddress").Value;
            }
            else
            {
                isWorkOnUseAddress = false;
            }

            // The same null-to-false rule applies to the second shift's check-in flag and to both
            // check-out flags below.
            if (reader.ReadBool("isWorkOnUseAddress1").HasValue)// 班次1上班（出勤）签到考勤地点是否启用 0：不启用；1：启用
            {
                isWorkOnUseAddress1 = reader.ReadBool("isWorkOnUseAddress1").Value;
            }
            else
            {
                isWorkOnUseAddress1 = false;
            }

            if (reader.ReadBool("isWorkOffUseAddress").HasValue)//下班考勤地点是否启用 0：不启用；1：启用
            {
                isWorkOffUseAddress = reader.ReadBool("isWorkOffUseAddress").Value;
            }
            else
            {
                isWorkOffUseAddress = false;
            }

            if (reader.ReadBool("isWorkOffUseAddress1").HasValue)// 班次1下班签出考勤地点是否启用 0：不启用；1：启用
            {
                isWorkOffUseAddress1 = reader.ReadBool("isWorkOffUseAddress1").Value;
            }
            else
            {
                isWorkOffUseAddress1 = false;
            }
        }
    }
}
