/*
 * Records one employee's attendance sign-in and sign-out. It holds the times, the IP address, and
 * the coordinates, place name and device type of each sign, both for the main shift and for a
 * second shift suffixed 1. The DataRow constructor reads every column through an
 * ISqlDbFieldReader. Coordinates and times stay nullable, and null device-type columns become
 * LoginStyle value 0. SignType is not read from the row and keeps its default until a caller sets
 * it.
 */
using System;
using ZalvoLio.Common.DataReader;
using ZalvoLio.Model;
using System.Data;

namespace ZalvoLio.Plugin.WorkAttendance
{
    /// <summary>
    /// 签到信息(ZalvoLio)
    /// </summary>
    [Serializable]
    public class WorkSignInfo
    {
        /// <summary>
        /// 编号
        /// </summary>
        public int? ID { set; get; }

        /// <summary>
        /// 员工编号
        /// </summary>
        public string EmployeeTypeID { set; get; }

        /// <summary>
        /// 员工名称
        /// </summary>
        public string EmployeeName { set; get; }

        /// <summary>
        /// 签到时间
        /// </summary>
        public DateTime? SignTime { set; get; }

        /// <summary>
        /// 签出时间
        /// </summary>
        public DateTime? CheckTime { set; get; }

        /// <summary>
        /// 是上班签到还是下班签出
        /// </summary>
        public WorkSignType SignType { set; get; }

        /// <summary>
        /// ip
        /// </summary>
        public string IPAddress { set; get; }

        /// <summary>
        /// 上班地址经度
        /// </summary>
        public Double? SignStartLongitude { set; get; }
        /// <summary>
        /// 上班地址纬度
        /// </summary>
        public Double? SignStartLatitude { set; get; }
        /// <summary>
        /// 上班签名地址
        /// </summary>
        public string SignStartAdressName { set; get; }

        /// <summary>
        /// 下班地址经度
        /// </summary>
        public Double? SignEndLongitude { set; get; }
        /// <summary>
        /// 下班地址纬度
        /// </summary>
        public Double? SignEndLatitude { set; get; }
        /// <summary>
        /// 下班签名地址
        /// </summary>
        public string SignEndAdressName { set; get; }

        /// <summary>
        /// 上班签到设备的类型
        /// </summary>
        public LoginStyle SignInDeviceType { set; get; }

        /// <summary>
        /// 下班签出设备的类型
        /// </summary>
        public LoginStyle SignOutDeviceType { set; get; }


        /// <summary>
        /// 班次1上班地址经度
        /// </summary>
        public Double? SignStartLongitude1 { set; get; }
        /// <summary>
        /// 班次1上班地址纬度
        /// </summary>
        public Double? SignStartLatitude1 { set; get; }
        /// <summary>
        /// 班次1上班签名地址
        /// </summary>
        public string SignStartAdressName1 { set; get; }

        /// <summary>
        /// 班次1下班地址经度
        /// </summary>
        public Double? SignEndLongitude1 { set; get; }
        /// <summary>
        /// 班次1下班地址纬度
        /// </summary>
        public Double? SignEndLatitude1 { set; get; }
        /// <summary>
        /// 班次1下班签名地址
        /// </summary>
        public string SignEndAdressName1 { set; get; }

        /// <summary>
        /// 班次1上班签到设备的类型
        /// </summary>
        public LoginStyle SignInDeviceType1 { set; get; }

        /// <summary>
        /// 班次1下班签出设备的类型
        /// </summary>
        public LoginStyle SignOutDeviceType1 { set; get; }
        /// <summary>
        /// Leaves SignType and the four device types at enum value 0, and every other property
        /// null.
        /// </summary>
        public WorkSignInfo()
        { }
        /// <summary>
        /// Column names match the property names one for one.
        /// </summary>
        public WorkSignInfo(DataRow row)
        {

            ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);

            ID = reader.ReadInt("ID");
            EmployeeTypeID = reader.ReadString("EmployeeTypeID");
            EmployeeName = reader.ReadString("EmployeeName");
            // SignTime and CheckTime stay null when their columns are null, so either can be
            // absent independently of the other.
            SignTime = reader.ReadDateTime("SignTime");
            CheckTime = reader.ReadDateTime("CheckTime");
            IPAddress = reader.ReadString("IPAddress");
            SignStartLongitude = reader.ReadDouble("SignStartLongitude");
            SignStartLatitude = reader.ReadDouble("SignStartLatitude");
            SignStartAdressName = reader.ReadString("SignStartAdressName");
            SignEndLongitude = reader.ReadDouble("SignEndLongitude");
            SignEndLatitude = reader.ReadDouble("SignEndLatitude");
            SignEndAdressName = reader.ReadString("SignEndAdressName");
            // A null device type becomes (LoginStyle)0, so a missing value cannot be told apart
            // from a stored 0. The cast does not check that the number is a defined LoginStyle
            // member.
            SignInDeviceType = (LoginStyle)(reader.ReadInt("SignInDeviceType") ?? 0);
            SignOutDeviceType = (LoginStyle)(reader.ReadInt("SignOutDeviceType") ?? 0);

            // The second shift's coordinates, place names and device types come from the columns
            // with the 1 suffix. They are read independently of the first shift and follow the
            // same null rules.
            SignStartLongitude1 = reader.ReadDouble("SignStartLongitude1");
            SignStartLatitude1 = reader.ReadDouble("SignStartLatitude1");
            SignStartAdressName1 = reader.ReadString("SignStartAdressName1");
            SignEndLongitude1 = reader.ReadDouble("SignEndLongitude1");
            SignEndLatitude1 = reader.ReadDouble("SignEndLatitude1");
            SignEndAdressName1 = reader.ReadString("SignEndAdressName1");
            SignInDeviceType1 = (LoginStyle)(reader.ReadInt("SignInDeviceType1") ?? 0);
            SignOutDeviceType1 = (LoginStyle)(reader.ReadInt("SignOutDeviceType1") ?? 0);

        }
    }
}
