/*
 * Turns one attendance query row into a flat record of a user's day: scheme and shift, shift
 * times, start and end sign-in times, places, notes, late, early and leave flags, coordinates,
 * device types, leave periods and a no-attendance marker. All the work happens in the constructor.
 * It reads each column by name through a field reader and normalizes the value: dates become
 * fixed-format text, blank numbers become sentinels and blank flags become defaults. Nothing is
 * caught, so a column that fails to parse surfaces as an exception from the constructor. Public
 * setters let callers change any value afterwards.
 */
using System;
using System.Data;

using ZalvoLio.Common.DataReader;
using ZalvoLio.Model;


namespace ZalvoLio.Plugin.WorkAttendance
{
    /// <summary>
    /// 考勤明细
    /// </summary>
    public class AttendanceDetailInfo
    {
        /// <summary>
        /// This is the only constructor, so every instance starts from a DataRow. If any column
        /// holds text that the Convert calls below cannot parse, a FormatException escapes and no
        /// object is built.
        /// </summary>
        public AttendanceDetailInfo(DataRow row)
        {
            // Every field below is fetched from this reader by column name, so renaming a column
            // in the query means changing the matching string here.
            ISqlDbFieldReader rd = DbFieldReaderFactory.CreateReader(row);
            this.id = rd.ReadString("ID");
            this.attendanceUser = rd.ReadString("AttendanceUser");
            // userName is read from the column called Name, not from one named after the property.
            this.userName = rd.ReadString("Name");

            string isFixTimeScheme = rd.ReadString("IsFixTimeScheme");
            // Blank means true here, which is the opposite default to the two flags further down.
            // Empty or whitespace gives true, and "False" gives false. Convert.ToBoolean accepts
            // only true/false text, in any letter case, so a stored value such as "1" throws
            // FormatException.
            this.isFixTimeScheme = string.IsNullOrWhiteSpace(isFixTimeScheme) || Convert.ToBoolean(isFixTimeScheme);
            // Only the date part is kept, as yyyy-MM-dd text. .Value throws
            // InvalidOperationException if the reader returns no date, so every row must carry
            // CurTime.
            this.curTime = rd.ReadDateTime("CurTime").Value.ToString("yyyy-MM-dd");
            this.isAdd = rd.ReadString("IsAdd");
            string strSchemeID = rd.ReadString("SchemeID");
            // -1 marks a row with no scheme: "12" gives 12, blank gives -1, and non-numeric text
            // throws FormatException. shiftID on the next lines follows the same rule.
            this.schemeID = string.IsNullOrWhiteSpace(strSchemeID) ? -1 : Convert.ToInt32(strSchemeID);
            string strShiftID = rd.ReadString("ShiftID");
            this.shiftID = string.IsNullOrWhiteSpace(strShiftID) ? -1 : Convert.ToInt32(strShiftID);
            this.shiftName = rd.ReadString("ShiftName");

            //班次考勤开始时间
            this.workStartTime = rd.ReadString("WorkStartTime");

            //班次考勤结束时间
            this.workEndTime = rd.ReadString("WorkEndTime");


            string isWorkStartTime = rd.ReadString("IsWorkStartTime");
            // Blank or whitespace defaults to false, and only true/false text parses. For example,
            // "True" sets the flag; isWorkEndTime below works the same way.
            this.isWorkStartTime = !string.IsNullOrWhiteSpace(isWorkStartTime) && Convert.ToBoolean(isWorkStartTime);

            string isWorkEndTime = rd.ReadString("IsWorkEndTime");
            this.isWorkEndTime = !string.IsNullOrWhiteSpace(isWorkEndTime) && Convert.ToBoolean(isWorkEndTime);

            //上班签到时间
            string signWorkStartTime = rd.ReadString("SignWorkStartTime");
            // Convert.ToDateTime parses with the current culture, and the result is rewritten as
            // yyyy-MM-dd HH:mm:ss, so callers always get one text layout whatever form was stored.
            // Blank gives an empty string, and unparsable text throws FormatException.
            this.signWorkStartTime = string.IsNullOrWhiteSpace(signWorkStartTime) ? "" : Convert.ToDateTime(signWorkStartTime).ToString("yyyy-MM-dd HH:mm:ss");

            //下班签到时间
            string signWorkEndTime = rd.ReadString("SignWorkEndTime");
            // Uses the same conversion as the start time, so a missing end sign-in reaches callers
            // as an empty string rather than null.
            this.signWorkEndTime = string.IsNullOrWhiteSpace(signWorkEndTime) ? "" : Convert.ToDateTime(signWorkEndTime).ToString("yyyy-MM-dd HH:mm:ss");

            //上班签到ip
            this.signStartIpAddress = rd.ReadString("SignStartIpAddress");

            //上班签到地址
            this.signStartAddressName = rd.ReadString("SignStartAddressName");

            //上班签到备注
            this.signStartNote = rd.ReadString("SignStartNote");


            //下班签到ip
            this.signEndIPAddress = rd.ReadString("SignEndIPAddress");

            //下班签到地址
            this.signEndAddressName = rd.ReadString("SignEndAddressName");

            //下班签到备注
            this.signEndNote = rd.ReadString("SignEndNote");

            //是否上班迟到
            this.isLate = rd.ReadString("isLate");

            //是否下班早退
            this.isEarly = rd.ReadString("isEarly");

            //是否上班离开
            this.isLeaveStart = rd.ReadString("isLeaveStart");

            //是否下班离开
            this.isLeaveEnd = rd.ReadString("isLeaveEnd");




            string signStartLatitude = rd.ReadString("SignStartLatitude");
            this.signStartLatitude = string.IsNullOrWhiteSpace(signStartLatitude) ? 0 : Convert.ToDouble(signStartLatitude);

            string signStartLongitude = rd.ReadString("SignStartLongitude");
            this.signStartLongitude = string.IsNullOrWhiteSpace(signStartLongitude) ? 0 : Convert.ToDouble(signStartLongitude);


            string signEndLatitude = rd.ReadString("SignEndLatitude");
            this.signEndLatitude = string.IsNullOrWhiteSpace(signEndLatitude) ? 0 : Convert.ToDouble(signEndLatitude);

            string signEndLongitude = rd.ReadString("SignEndLongitude");
            this.signEndLongitude = string.IsNullOrWhiteSpace(signEndLongitude) ? 0 : Convert.ToDouble(signEndLongitude);



            string signInDeviceType = rd.ReadString("SignInDeviceType");
            // Blank maps to 0 before the cast to LoginStyle. An enum cast does no range check, so
            // any integer text yields a LoginStyle value even if no named member has that number.
            // signOutDeviceType repeats this.
            this.signInDeviceType = (LoginStyle)(string.IsNullOrWhiteSpace(signInDeviceType) ? 0 : Convert.ToInt32(signInDeviceType));

            string signOutDeviceType = rd.ReadString("SignOutDeviceType");
            this.signOutDeviceType = (LoginStyle)(string.IsNullOrWhiteSpace(signOutDeviceType) ? 0 : Convert.ToInt32(signOutDeviceType));


            string startworkleavestarttime = rd.ReadString("startworkleavestarttime");
            // Whitespace-only or blank text becomes "", while any other text is kept as read,
            // untrimmed. The three leave-time fields below use the same rule.
            this.startworkleavestarttime = string.IsNullOrWhiteSpace(startworkleavestarttime) ? "" : startworkleavestarttime;
            string startworkleaveendtime = rd.ReadString("startworkleaveendtime");
            this.startworkleaveendtime = string.IsNullOrWhiteSpace(startworkleaveendtime) ? "" : startworkleaveendtime;
            string endworkleavestarttime = rd.ReadString("endworkleavestarttime");
            this.endworkleavestarttime = string.IsNullOrWhiteSpace(endworkleavestarttime) ? "" : endworkleavestarttime;
            string endworkleaveendtime = rd.ReadString("endworkleaveendtime");
            this.endworkleaveendtime = string.IsNullOrWhiteSpace(endworkleaveendtime) ? "" : endworkleaveendtime;


            // Unlike the leave times, these six strings are stored exactly as the reader returns
            // them, with no blank-to-empty step.
            this.startsubjectStr = rd.ReadString("startsubjectStr");
            this.startTypeIdStr = rd.ReadString("startTypeIdStr");
            this.startBizTypeStr = rd.ReadString("startBizTypeStr");
            this.endsubjectStr = rd.ReadString("endsubjectStr");
            this.endTypeIdStr = rd.ReadString("endTypeIdStr");
            this.endBizTypeStr = rd.ReadString("endBizTypeStr");

            string noNeedAttendance = rd.ReadString("NoNeedAttendance");
            // Only the exact empty string maps to 0 here. Convert.ToInt32 also returns 0 for a
            // null string, while whitespace or non-numeric text throws FormatException.
            this.noNeedAttendance = noNeedAttendance == "" ? 0 : Convert.ToInt32(noNeedAttendance);
        }


        /// <summary>
        /// id
        /// </summary>
        public string id { get; set; }

        /// <summary>
        /// 考勤人
        /// </summary>
        public string attendanceUser { get; set; }

        /// <summary>
        /// 考勤人姓名
        /// </summary>
        public string userName { get; set; }

        /// <summary>
        /// 是否固定班制
        /// </summary>
        public bool isFixTimeScheme { get; set; }

        /// <summary>
        /// 考勤时间
        /// </summary>
        public string curTime { get; set; }


        /// <summary>
        /// 是否补录
        /// </summary>
        public string isAdd { get; set; }

        /// <summary>
        /// 排班方案id
        /// </summary>
        public int schemeID { get; set; }

        /// <summary>
        /// 班次id
        /// </summary>
        public int shiftID { get; set; }


        /// <summary>
        /// 班次名称
        /// </summary>
        public string shiftName { get; set; }

        /// <summary>
        /// 班次考勤开始时间
        /// </summary>
        public string workStartTime { get; set; }

        /// <summary>
        /// 班次考勤结束时间
        /// </summary>
        public string workEndTime { get; set; }


        /// <summary>
        /// 是否允许上班前签到
        /// </summary>
        public bool isWorkStartTime { get; set; }

        /// <summary>
        /// 是否允许下班后签退
        /// </summary>
        public bool isWorkEndTime { get; set; }

        /// <summary>
        /// 上班签到时间
        /// </summary>
        public string signWorkStartTime { get; set; }

        /// <summary>
        /// 下班签到时间
        /// </summary>
        public string signWorkEndTime { get; set; }

        /// <summary>
        /// 上班签到ip
        /// </summary>
        public string signStartIpAddress { get; set; }

        /// <summary>
        /// 上班签到地址
        /// </summary>
        public string signStartAddressName { get; set; }

        /// <summary>
        /// 上班签到备注
        /// </summary>
        public string signStartNote { get; set; }

        /// <summary>
        /// 下班签到ip
        /// </summary>
        public string signEndIPAddress { get; set; }
        /// <summary>
        /// 下班签到地址
        /// </summary>
        public string signEndAddressName { get; set; }
        /// <summary>
        /// 下班签到备注
        /// </summary>
        public string signEndNote { get; set; }

        /// <summary>
        /// 是否上班迟到
        /// </summary>
        public string isLate { get; set; }

        /// <summary>
        /// 是否下班早退
        /// </summary>
        public string isEarly { get; set; }

        /// <summary>
        /// 是否上班离开
        /// </summary>
        public string isLeaveStart { get; set; }

        /// <summary>
        /// 是否下班离开
        /// </summary>
        public string isLeaveEnd { get; set; }


        /// <summary>
        /// 上班签到纬度
        /// </summary>
        public double signStartLatitude { get; set; }

        /// <summary>
        /// 上班签到经度
        /// </summary>
        public double signStartLongitude { get; set; }


        /// <summary>
        /// 下班签到纬度
        /// </summary>
        public double signEndLatitude { get; set; }

        /// <summary>
        /// 下班签到经度
        /// </summary>
        public double signEndLongitude { get; set; }



        /// <summary>
        /// 上班签到设备类型
        /// </summary>
        public LoginStyle signInDeviceType { get; set; }

        /// <summary>
        /// 下班签到设备类型
        /// </summary>
        public LoginStyle signOutDeviceType { get; set; }


        /// <summary>
        /// 【请假弹性休息】开始时间
        /// </summary>
        public string startworkleavestarttime { get; set; }

        /// <summary>
        /// 【请假弹性休息】结束时间
        /// </summary>
        public string startworkleaveendtime { get; set; }

        /// <summary>
        /// These carry no doc comments. The two end-of-work leave times hold "" when their column
        /// was blank, while the six ...Str properties hold the raw column text.
        /// </summary>
        public string endworkleavestarttime { get; set; }
        public string endworkleaveendtime { get; set; }
        public string startsubjectStr { get; set; }
        public string startTypeIdStr { get; set; }
        public string startBizTypeStr { get; set; }
        public string endsubjectStr { get; set; }
        public string endTypeIdStr { get; set; }
        public string endBizTypeStr { get; set; }

        /// <summary>
        /// 当日排班方案是否考勤
        /// </summary>
        public int noNeedAttendance { get; set; }
    }
}
