using System;
using System.Data;
using ZalvoLio.Common.DataReader;
using ZalvoLio.Model;

namespace ZalvoLio.Plugin.WorkAttendance
{
    /// <summary>
    /// 考勤签到信息封装类
    /// </summary>
    [Serializable]
    public class WorkSignNewInfo
    {
        /// <summary>
        /// Properties are nullable so a partial sign-in or sign-out can be represented.
        /// </summary>
        public WorkSignNewInfo()
        { }

        /// <summary>
        /// Nothing is read from the row, so every property keeps its
        /// default: nulls, and value 0 for SignType and both device types.
        /// </summary>
        public WorkSignNewInfo(DataRow row)
        {
        }

        /// <summary>
        /// ID
        /// </summary>
        public int? ID { get; set; }

        /// <summary>
        /// 员工类型ID
        /// </summary>
        public string EmployeeTypeID { get; set; }

        /// <summary>
        /// 员工姓名
        /// </summary>
        public string EmployeeName { get; set; }

        /// <summary>
        /// 排班方案id
        /// </summary>
        public int? SchemeID { get; set; }

        /// <summary>
        /// 是否固定班制
        /// </summary>
        public bool? IsFixTimeScheme { get; set; }

        /// <summary>
        /// 班次id
        /// </summary>
        public int? ShiftID { get; set; }

        /// <summary>
        /// 班次名称
        /// </summary>
        public string ShiftName { get; set; }

        /// <summary>
        /// 班次考勤开始时间
        /// </summary>
        public DateTime? WorkStartTime { get; set; }

        /// <summary>
        /// 班次考勤结束时间
        /// </summary>
        public DateTime? WorkEndTime { get; set; }

        /// <summary>
        /// 是否允许上班前签到
        /// </summary>
        public bool? IsWorkStartTime { get; set; }

        /// <summary>
        /// 是否允许下班后签退
        /// </summary>
        public bool? IsWorkEndTime { get; set; }

        /// <summary>
        /// 上班签到时间
        /// </summary>
        public DateTime? SignWorkStartTime { get; set; }

        /// <summary>
        /// 下班签到时间
        /// </summary>
        public DateTime? SignWorkEndTime { get; set; }

        /// <summary>
        /// 上班签到ip
        /// </summary>
        public string SignStartIpAddress { get; set; }

        /// <summary>
        /// 上班签到地址
        /// </summary>
        public string SignStartAddressName { get; set; }

        /// <summary>
        ///  纬度
        /// </summary>
        public double? SignStartLatitude { get; set; }

        /// <summary>
        /// 经度
        /// </summary>
        public double? SignStartLongitude { get; set; }

        /// <summary>
        /// 上班签到设备类型
        /// </summary>
        public LoginStyle SignInDeviceType { get; set; }

        /// <summary>
        /// 上班签到备注
        /// </summary>
        public string SignStartNote { get; set; }

        /// <summary>
        /// 下班签到ip
        /// </summary>
        public string SignEndIPAddress { get; set; }

        /// <summary>
        /// 下班签到地址
        /// </summary>
        public string SignEndAddressName { get; set; }

        /// <summary>
        /// 下班签到纬度
        /// </summary>
        public double? SignEndLatitude { get; set; }

        /// <summary>
        /// 下班签到经度
        /// </summary>
        public double? SignEndLongitude { get; set; }

        /// <summary>
        /// 下班签到设备类型
        /// </summary>
        public LoginStyle SignOutDeviceType { get; set; }

        /// <summary>
        /// 下班签到备注
        /// </summary>
        public string SignEndNote { get; set; }

        /// <summary>
        /// 考勤类型
        /// </summary>
        public WorkSignType SignType { get; set; }

        /// <summary>
        /// 考勤数据对应的时间信息（yyyy-MM-dd HH:mm:ss）
        /// </summary>
        public DateTime? AttendanceDate { get; set; }

        /// <summary>
        /// 客户端时间
        /// </summary>
        public DateTime? CheckTime { get; set; }
    }
}
