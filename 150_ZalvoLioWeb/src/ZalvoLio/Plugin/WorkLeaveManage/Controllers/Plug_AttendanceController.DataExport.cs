/*
 * Exports one page of monthly attendance detail as an Excel download. The headers are chosen from
 * the AttendanceConfigInfo flags for start and end punches. Each row returned by
 * WorkAttendanceManager.GetAttendanceDetail becomes one comma-joined text line, plus a second line
 * when the day has an overtime period. Each cell is decided from the sign-in times, device types,
 * lateness and early-leave values, the day's leave intervals, and whether the day lies after the
 * current time. The text is then split back into a DataTable whose columns take their names from
 * the header list by position, so every line must have exactly as many cells as that list. The
 * table becomes a report file through ExcelUtility, the export is logged, and the response
 * redirects to a download URL; any exception is returned through CrmJson.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.IO;

using ZalvoLio.Common.Util;
using ZalvoLio.Web;
using ZalvoLio.PubBusiness.LogManage;
using ZalvoLio.PubBusiness.OpenXml;
using System.Data;
using ZalvoLio.Model;
using ZalvoLio.Plugin.WorkAttendance;
using ZalvoLio.PubBusiness.Configuration;
using DoddleReport;

namespace ZalvoLio.Plugin.WorkLeaveManage.Controllers
{
    /// <summary>
    /// 考勤数据统计
    /// </summary>
    public partial class Plug_AttendanceController : CrmBaseController
    {
        #region 考勤明细
        /// <summary>
        /// 考勤明细数据导出
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult AttendanceDetailDataExport(int year,
            int month,
            string department,
            string employeeStyle,
            string employee,
            bool isDetailQuery = false,
            int pageIndex = 1,
            int pageSize = 5)
        {
            // Every step runs inside this try: the parse of year and month, the config load, the
            // query, and every Convert call on row values. A single unparseable cell therefore
            // aborts the whole export, and the client gets CrmJson(ex) instead of a file.
            try
            {
                // dt is filled only at the end, from the text collected in writer. Its columns are
                // named from columnname by position and its rows come from the split lines.
                DataTable dt = new DataTable();
                // columnname holds the header text in display order, and its length fixes the
                // table width. Every record built below must add cells in the same order and
                // number: employee, date, four start-punch cells if IsWorkStartTime, four
                // end-punch cells if IsWorkEndTime, and one leave cell. With both flags on that is
                // 1 + 1 + 4 + 4 + 1 = 11 cells, matching the eleven headers below.
                List<string> columnname = new List<string>();
                // The header choice here and every per-record choice further down read
                // IsWorkStartTime and IsWorkEndTime from this one aci instance. That shared
                // instance is what keeps the header layout and the row layout in step.
                AttendanceConfigInfo aci = SystemConfigManager.Create<AttendanceConfigInfo>(true);
                // The branches differ only in which four-cell punch groups they include. Splitting
                // on the ASCII comma turns each literal into one header per item. The last header
                // joins its three words with 、 rather than a comma, so it stays a single item.
                if (aci.IsWorkStartTime && aci.IsWorkEndTime)
                {
                    // This gives eleven headers: employee, punch date, start time, start method,
                    // late, late note, end time, end method, early leave, early-leave note, and
                    // the combined leave/outing/business-trip header.
                    columnname.AddRange("职员,打卡日期,上班打卡时间,上班打卡方式,上班迟到,上班迟到说明,下班打卡时间,下班打卡方式,下班早退,下班早退说明,请假、外出、出差".Split(','));
                }
                else if (aci.IsWorkStartTime)
                {
                    // This gives seven headers for the start-only layout: employee, date, the four
                    // start-punch cells and the leave cell, matching the record shape built when
                    // only IsWorkStartTime is set.
                    columnname.AddRange("职员,打卡日期,上班打卡时间,上班打卡方式,上班迟到,上班迟到说明,请假、外出、出差".Split(','));
                }
                else if (aci.IsWorkEndTime)
                {
                    // This gives seven headers for the end-only layout: employee, date, the four
                    // end-punch cells and the leave cell, matching the record shape built when
                    // only IsWorkEndTime is set.
                    columnname.AddRange("职员,打卡日期,下班打卡时间,下班打卡方式,下班早退,下班早退说明,请假、外出、出差".Split(','));
                }

                // period is the first day of the requested month, built from text with no zero
                // padding on the month. A month outside 1 to 12 makes Parse throw, and the export
                // ends in the catch with CrmJson.
                DateTime period = DateTime.Parse(year + "-" + month + "-01");
                // recordCount only receives the out value of the query below.
                Int32 recordCount = 0;
                // The filters, pageIndex and pageSize are passed straight to GetAttendanceDetail,
                // so the export holds only the rows that call returns. Only Tables[0] is read.
                // Each of its rows carries an employee name, a day in curtime, and columns for
                // both the regular punches and the overtime punches, which have the suffix 1.
                DataSet ds = new WorkAttendanceManager(CurrentUserInfo).GetAttendanceDetail(period, employee, department, employeeStyle, pageIndex, pageSize, out recordCount);
                // writer collects one text line per output record, with cells joined by ASCII
                // commas. The text is split back on those commas before the DataTable is built.
                // That is why every free-text value placed in a cell has its commas swapped for
                // the full-width ，.
                StringWriter writer = new StringWriter();

                int mCount = DateTimeExt.DayCount(period);//本月天数；
                // dCount drives the loop below. An empty Tables[0] means no line is written.
                int dCount = ds.Tables[0].Rows.Count;

                #region 处理数据
                DataRow dr = null;
                string employeeName = null; //职员的名字;
                string taskDay = null;//打卡日期;
                string isAddNotice = null; //当天在公司考勤规则制度中是否添加了公告;
                string isLeave = null;//当天是否有请假;
                string startWorkTime = null; //上班时间;
                string endWorkTime = null; //下班时间;
                string morningSignInTime = null;//上班签到时间
                LoginStyle morningDeviceType;//上班签到设备类型
                double morningLongitude;//上班签到经度
                double morningLatitude;//上班签到纬度
                string morningAddress;//上班签到地址
                string AfternoonSignInTime = null;//下班签退时间
                LoginStyle noondeviceType;//下班签退设备类型
                double noonLongitude;//下班签退经度
                double noonLatitude;//下班签退纬度
                string noonAddress;//下班签退地址

                string overtimeStartWorkTime = null; //加班上班时间;
                string overtimeEndWorkTime = null; //加班下班时间;
                string OvertimemorningSignInTime = null;//加班上班签到时间
                LoginStyle morningDeviceType1;//加班上班签到设备类型
                double morningLongitude1;//加班上班签到经度
                double morningLatitude1;//加班上班签到纬度
                string morningAddress1;//加班上班签到地址
                string OvertimeAfternoonSignInTime = null;//加班下班签退时间
                LoginStyle noondeviceType1;//加班下班签退设备类型
                double noonLongitude1;//加班下班签退经度
                double noonLatitude1;//加班下班签退纬度
                string noonAddress1;//加班下班签退地址

                string signStartNote = null;//上班打卡备注;
                string signEndNote = null;//下班打卡备注;
                string signStartNote1 = null;//加班上班打卡备注;
                string signEndNote1 = null;//加班下班打卡备注;

                // leaveStartTimes, leaveEndTimes and subjectStrArr are parallel arrays: index j in each one describes the
                // same leave entry. They are refilled only on days with leave, and are read only
                // on those days.
                string[] leaveStartTimes = null;//请假开始时间;
                string[] leaveEndTimes = null;//请假结束时间;
                string[] subjectStrArr = null;//请假主题;

                int noAttendanceNeeded = 0;//是否是无考勤的职员(1是，0不是);

                // Each source row yields oneRecord, and also bothRecord when the row has an
                // overtime period. Both lists are created fresh for each row, so no cell carries
                // over from the previous row. The leave arrays do keep old values between rows,
                // but they are read only when isLeave is set for the current row, after being
                // refilled.
                for (int i = 0; i < dCount; i++)
                {
                    //重置变量;
                    List<string> oneRecord = new List<string>();
                    List<string> bothRecord = new List<string>();

                    // All values below are read through dr[...].ToString(). A DBNull cell
                    // therefore becomes an empty string rather than null, and the blank checks
                    // that follow cover missing data.
                    dr = ds.Tables[0].Rows[i];
                    string signEUID = dr["attendanceUser"].ToString();
                    employeeName = dr["name"].ToString();
                    // taskDay is normalised to yyyy-MM-dd so the date cell has one fixed form. The
                    // same string is parsed back a few lines below to find the weekday.
                    taskDay = Convert.ToDateTime(dr["curtime"]).ToString("yyyy-MM-dd");
                    // isadd is compared later to the exact string "0". An empty value from DBNull
                    // is not "0", so such a row takes the normal path with filled punch cells.
                    isAddNotice = dr["isadd"].ToString();
                    // isleave is only ever tested for blank or not blank. Any non-blank value
                    // means the day has leave, which loads the leave intervals and switches every
                    // punch cell to the leave-aware rules below.
                    isLeave = dr["isleave"].ToString();
                    // startWorkTime and endWorkTime are the scheduled times that are tested
                    // against the leave intervals. When one is blank, its coverage flag stays
                    // false.
                    startWorkTime = dr["workstartTime"].ToString();
                    endWorkTime = dr["workendtime"].ToString();
                    {
                        // A blank sign-in becomes "". Anything else is parsed and rewritten as
                        // yyyy-MM-dd HH:mm:ss, and unparseable text throws. The blank form
                        // matters: later code picks no device label for it and shows × for a
                        // reached day with no sign-in, and both checks rely on the value being
                        // blank rather than a formatted time.
                        morningSignInTime = dr["SignWorkStartTime"].ToString();
                        if (string.IsNullOrWhiteSpace(morningSignInTime))
                        {
                            morningSignInTime = "";
                        }
                        else
                        {
                            morningSignInTime = Convert.ToDateTime(morningSignInTime).ToString("yyyy-MM-dd HH:mm:ss");
                        }
                        // A blank device type becomes 0 cast to LoginStyle, and non-numeric text
                        // makes Convert.ToInt32 throw. The device label is only built when a
                        // sign-in time exists, so this value has no effect on days without a start
                        // punch.
                        morningDeviceType = string.IsNullOrWhiteSpace(dr["SignInDeviceType"].ToString()) ? 0 : (LoginStyle)Convert.ToInt32(dr["SignInDeviceType"].ToString());
                        morningLongitude = string.IsNullOrWhiteSpace(dr["SignStartLongitude"].ToString()) ? 0 : Convert.ToDouble(dr["SignStartLongitude"].ToString());
                        morningLatitude = string.IsNullOrWhiteSpace(dr["SignStartLatitude"].ToString()) ? 0 : Convert.ToDouble(dr["SignStartLatitude"].ToString());
                        morningAddress = dr["SignStartAdressName"].ToString();

                        // The end punch is normalised the same way as the start punch. Blank stays
                        // "", and anything else is reformatted to yyyy-MM-dd HH:mm:ss.
                        AfternoonSignInTime = dr["SignWorkEndTime"].ToString();
                        if (string.IsNullOrWhiteSpace(AfternoonSignInTime))
                        {
                            AfternoonSignInTime = "";
                        }
                        else
                        {
                            AfternoonSignInTime = Convert.ToDateTime(AfternoonSignInTime).ToString("yyyy-MM-dd HH:mm:ss");
                        }
                        // The same rules hold for the end punch's device type and coordinates.
                        // Blank becomes 0, and non-numeric text throws.
                        noondeviceType = string.IsNullOrWhiteSpace(dr["SignOutDeviceType"].ToString()) ? 0 : (LoginStyle)Convert.ToInt32(dr["SignOutDeviceType"].ToString());
                        noonLongitude = string.IsNullOrWhiteSpace(dr["SignEndLongitude"].ToString()) ? 0 : Convert.ToDouble(dr["SignEndLongitude"].ToString());
                        noonLatitude = string.IsNullOrWhiteSpace(dr["SignEndLatitude"].ToString()) ? 0 : Convert.ToDouble(dr["SignEndLatitude"].ToString());
                        noonAddress = dr["SignEndAdressName"].ToString();
                    }
                    {
                        // The suffix-1 columns describe the overtime period of the same day.
                        // overtimeStartWorkTime and overtimeEndWorkTime also choose the record
                        // shape: if either is non-blank, a second line is written for the overtime
                        // punches.
                        overtimeStartWorkTime = dr["workstartTime1"].ToString();
                        overtimeEndWorkTime = dr["workendtime1"].ToString();
                        // The overtime start sign-in gets the same blank-or-reformat treatment as
                        // the regular punches, so later blank checks work the same way for it.
                        OvertimemorningSignInTime = dr["SignWorkStartTime1"].ToString();
                        if (string.IsNullOrWhiteSpace(OvertimemorningSignInTime))
                        {
                            OvertimemorningSignInTime = "";
                        }
                        else
                        {
                            OvertimemorningSignInTime = Convert.ToDateTime(OvertimemorningSignInTime).ToString("yyyy-MM-dd HH:mm:ss");
                        }
                        morningDeviceType1 = string.IsNullOrWhiteSpace(dr["SignInDeviceType1"].ToString()) ? 0 : (LoginStyle)Convert.ToInt32(dr["SignInDeviceType1"].ToString());
                        morningLongitude1 = string.IsNullOrWhiteSpace(dr["SignStartLongitude1"].ToString()) ? 0 : Convert.ToDouble(dr["SignStartLongitude1"].ToString());
                        morningLatitude1 = string.IsNullOrWhiteSpace(dr["SignStartLatitude1"].ToString()) ? 0 : Convert.ToDouble(dr["SignStartLatitude1"].ToString());
                        morningAddress1 = dr["SignStartAdressName1"].ToString();

                        // The overtime end sign-in is normalised in the same way, ending as "" or
                        // a yyyy-MM-dd HH:mm:ss string.
                        OvertimeAfternoonSignInTime = dr["SignWorkEndTime1"].ToString();
                        if (string.IsNullOrWhiteSpace(OvertimeAfternoonSignInTime))
                        {
                            OvertimeAfternoonSignInTime = "";
                        }
                        else
                        {
                            OvertimeAfternoonSignInTime = Convert.ToDateTime(OvertimeAfternoonSignInTime).ToString("yyyy-MM-dd HH:mm:ss");
                        }
                        noondeviceType1 = string.IsNullOrWhiteSpace(dr["SignOutDeviceType1"].ToString()) ? 0 : (LoginStyle)Convert.ToInt32(dr["SignOutDeviceType1"].ToString());
                        noonLongitude1 = string.IsNullOrWhiteSpace(dr["SignEndLongitude1"].ToString()) ? 0 : Convert.ToDouble(dr["SignEndLongitude1"].ToString());
                        noonLatitude1 = string.IsNullOrWhiteSpace(dr["SignEndLatitude1"].ToString()) ? 0 : Convert.ToDouble(dr["SignEndLatitude1"].ToString());
                        noonAddress1 = dr["SignEndAdressName1"].ToString();
                    }

                    // The four notes are raw text that may hold line breaks, paragraph tags and
                    // commas. Each note is cleaned only at the point where it is written into a
                    // cell, and only on the branches that show it.
                    signStartNote = dr["signStartNote"].ToString();
                    signEndNote = dr["signEndNote"].ToString();
                    signStartNote1 = dr["signStartNote1"].ToString();
                    signEndNote1 = dr["signEndNote1"].ToString();

                    // An empty NoNeedAttendance counts as 0, and non-numeric text throws. Only the
                    // value 1 switches the single-line record to the no-attendance form.
                    noAttendanceNeeded = dr["NoNeedAttendance"].ToString() == "" ? 0 : Convert.ToInt32(dr["NoNeedAttendance"].ToString());

                    string week = string.Empty;
                    // The weekday is taken from the reformatted date string, so it matches the
                    // date shown in the cell.
                    DateTime dateWeek = Convert.ToDateTime(taskDay);
                    DayOfWeek item = dateWeek.DayOfWeek;
                    // DayOfWeek.ToString gives the English day name, and all seven names have a
                    // case here, so week always gets a suffix. The suffix is appended to the date
                    // cell; for example, a Monday is shown as the date followed by (一), and a
                    // Sunday ends in (日).
                    switch (item.ToString())
                    {
                        case "Monday":
                            week = "(一)";
                            break;
                        case "Tuesday":
                            week = "(二)";
                            break;
                        case "Wednesday":
                            week = "(三)";
                            break;
                        case "Thursday":
                            week = "(四)";
                            break;
                        case "Friday":
                            week = "(五)";
                            break;
                        case "Saturday":
                            week = "(六)";
                            break;
                        case "Sunday":
                            week = "(日)";
                            break;
                        default:
                            break;
                    }

                    //MorningRemark
                    string MorningAddress = !string.IsNullOrWhiteSpace(morningAddress) || morningLongitude != 0 || morningLatitude != 0 ? "(" + morningAddress.Replace(",", "，") + ")" : "";
                    //NoonRemark
                    string NoonAddress = !string.IsNullOrWhiteSpace(noonAddress) || noonLongitude != 0 || noonLatitude != 0 ? "(" + noonAddress.Replace(",", "，") + ")" : "";
                    //OverTimeMorningRemark
                    string Overtime1MorningAddress = !string.IsNullOrWhiteSpace(morningAddress1) || morningLongitude1 != 0 || morningLatitude1 != 0 ? "(" + morningAddress1.Replace(",", "，") + ")" : "";
                    //OverTimeNoonRemark
                    string Overtime1NoonAddress = !string.IsNullOrWhiteSpace(noonAddress1) || noonLongitude1 != 0 || noonLatitude1 != 0 ? "(" + noonAddress1.Replace(",", "，") + ")" : "";

                    //Morning打卡方式;
                    string morningET = "";
                    // The bracketed address is built when the address text is non-blank or either
                    // coordinate is non-zero; for example, a blank address with a non-zero
                    // latitude gives "()". Its commas become ， so the label stays one cell. Only
                    // Android, iPhone and WeChat app punches attach the address; PC web, desktop
                    // client and mobile web labels carry none. A LoginStyle value with no case
                    // here gives 未知设备. With no sign-in time the label stays "".
                    if (!string.IsNullOrWhiteSpace(morningSignInTime))
                    {
                        switch (morningDeviceType)
                        {
                            case LoginStyle.Android:
                                morningET = "Android手机" + MorningAddress;
                                break;
                            case LoginStyle.Iphone:
                                morningET = "Iphone手机" + MorningAddress;
                                break;
                            case LoginStyle.PCWeb:
                                morningET = "PC网页";
                                break;
                            case LoginStyle.PCClient:
                                morningET = "桌面客户端";
                                break;
                            case LoginStyle.MobileWeb:
                                morningET = "手机版网页";
                                break;
                            case LoginStyle.WeiXinApp:
                                morningET = "微信应用" + MorningAddress;
                                break;
                            default:
                                morningET = "未知设备";
                                break;
                        }
                    }

                    //Noon打卡方式;
                    string noonET = "";
                    // The end punch uses the same device-to-label mapping, with its own device
                    // type and NoonAddress. The label is "" when there was no sign-out.
                    if (!string.IsNullOrWhiteSpace(AfternoonSignInTime))
                    {
                        switch (noondeviceType)
                        {
                            case LoginStyle.Android:
                                noonET = "Android手机" + NoonAddress;
                                break;
                            case LoginStyle.Iphone:
                                noonET = "Iphone手机" + NoonAddress;
                                break;
                            case LoginStyle.PCWeb:
                                noonET = "PC网页";
                                break;
                            case LoginStyle.PCClient:
                                noonET = "桌面客户端";
                                break;
                            case LoginStyle.MobileWeb:
                                noonET = "手机版网页";
                                break;
                            case LoginStyle.WeiXinApp:
                                noonET = "微信应用" + NoonAddress;
                                break;
                            default:
                                noonET = "未知设备";
                                break;
                        }
                    }

                    //OverTimeMorning打卡方式;
                    string OvertimeMorningET = "";
                    // The overtime start punch uses the same mapping. Its label is only placed in
                    // the second line, and only when overtimeStartWorkTime is set.
                    if (!string.IsNullOrWhiteSpace(OvertimemorningSignInTime))
                    {
                        switch (morningDeviceType1)
                        {
                            case LoginStyle.Android:
                                OvertimeMorningET = "Android手机" + Overtime1MorningAddress;
                                break;
                            case LoginStyle.Iphone:
                                OvertimeMorningET = "Iphone手机" + Overtime1MorningAddress;
                                break;
                            case LoginStyle.PCWeb:
                                OvertimeMorningET = "PC网页";
                                break;
                            case LoginStyle.PCClient:
                                OvertimeMorningET = "桌面客户端";
                                break;
                            case LoginStyle.MobileWeb:
                                OvertimeMorningET = "手机版网页";
                                break;
                            case LoginStyle.WeiXinApp:
                                OvertimeMorningET = "微信应用" + Overtime1MorningAddress;
                                break;
                            default:
                                OvertimeMorningET = "未知设备";
                                break;
                        }
                    }

                    //OverTimeNoon打卡方式;
                    string OvertimeNoonET = "";
                    // The overtime end punch uses the same mapping. Its label is only placed in
                    // the second line, and only when overtimeEndWorkTime is set.
                    if (!string.IsNullOrWhiteSpace(OvertimeAfternoonSignInTime))
                    {
                        switch (noondeviceType1)
                        {
                            case LoginStyle.Android:
                                OvertimeNoonET = "Android手机" + Overtime1NoonAddress;
                                break;
                            case LoginStyle.Iphone:
                                OvertimeNoonET = "Iphone手机" + Overtime1NoonAddress;
                                break;
                            case LoginStyle.PCWeb:
                                OvertimeNoonET = "PC网页";
                                break;
                            case LoginStyle.PCClient:
                                OvertimeNoonET = "桌面客户端";
                                break;
                            case LoginStyle.MobileWeb:
                                OvertimeNoonET = "手机版网页";
                                break;
                            case LoginStyle.WeiXinApp:
                                OvertimeNoonET = "微信应用" + Overtime1NoonAddress;
                                break;
                            default:
                                OvertimeNoonET = "未知设备";
                                break;
                        }
                    }

                    // The four coverage flags start false for every row and can only turn true on
                    // a leave day. A flag is true when its scheduled time falls inside any of the
                    // day's leave intervals. A true flag turns a missing punch into an empty cell
                    // instead of × and blanks that punch's lateness or early-leave cells.
                    bool isWorkS = false;//上班时间在请假时段内;
                    bool isWorkE = false;//下班时间在请假时段内;
                    bool isOvertimeWorkS = false;//加班上班时间在请假时段内;
                    bool isOvertimeWorkE = false;//加班下班时间在请假时段内;
                    /*
                     * 1=>表示当天没有加班时段，只输出一行;
                     * 2=>表示当天有加班时段，另起一行输出加班考勤;
                     */
                    int workOrRest = 1;

                    if (!string.IsNullOrWhiteSpace(isLeave))
                    {
                        // leaveStartTimes and leaveEndTimes must hold the same number of entries in the same order. The
                        // checks below index leaveEndTimes with every index of leaveStartTimes.
                        leaveStartTimes = dr["workleavestarttime"].ToString().Split(',');
                        // Convert.ToDateTime is run on these entries below, so on a leave day
                        // every start and end entry must be a parseable time. An empty column
                        // splits into one empty entry, which fails to parse and ends the export in
                        // the catch.
                        leaveEndTimes = dr["workleaveEndTime"].ToString().Split(',');
                        string[] typeIdStrArr = dr["TypeIdStr"].ToString().Split(',');
                        // The subjects are only read to build the leave cell, one per leave entry.
                        // Because the source column is itself comma-separated, the subjects are
                        // re-joined with spaces there.
                        subjectStrArr = dr["subjectStr"].ToString().Split(',');
                        string[] leaveReasonStrArr = dr["BizTypeStr"].ToString().Split(',');

                        // The coverage test is inclusive at both ends and stops at the first
                        // matching interval. For example, with a scheduled start of 9:00 and leave
                        // entries 8:30–12:00 and 14:00–18:00 on the same day, index 0 contains
                        // 9:00, so isWorkS becomes true. A start exactly equal to 8:30 or 12:00
                        // would also count as covered.
                        if (!string.IsNullOrWhiteSpace(startWorkTime))
                        {
                            for (int j = 0; j < leaveStartTimes.Length; j++)
                            {
                                if (Convert.ToDateTime(startWorkTime) >= Convert.ToDateTime(leaveStartTimes[j]) && Convert.ToDateTime(startWorkTime) <= Convert.ToDateTime(leaveEndTimes[j]))
                                {
                                    isWorkS = true;
                                    break;
                                }
                            }
                        }

                        // The scheduled end time gets the same inclusive test. For example, an end
                        // of 18:00 against leave entries 8:30–12:00 and 14:00–18:00 matches index
                        // 1, so isWorkE is true.
                        if (!string.IsNullOrWhiteSpace(endWorkTime))
                        {
                            for (int j = 0; j < leaveStartTimes.Length; j++)
                            {
                                if (Convert.ToDateTime(endWorkTime) >= Convert.ToDateTime(leaveStartTimes[j]) && Convert.ToDateTime(endWorkTime) <= Convert.ToDateTime(leaveEndTimes[j]))
                                {
                                    isWorkE = true;
                                    break;
                                }
                            }
                        }

                        // The overtime start gets the same test and is only checked when it is
                        // set. Its flag hides the × and lateness cells of the second line.
                        if (!string.IsNullOrWhiteSpace(overtimeStartWorkTime))
                        {
                            for (int j = 0; j < leaveStartTimes.Length; j++)
                            {
                                if (Convert.ToDateTime(overtimeStartWorkTime) >= Convert.ToDateTime(leaveStartTimes[j]) && Convert.ToDateTime(overtimeStartWorkTime) <= Convert.ToDateTime(leaveEndTimes[j]))
                                {
                                    isOvertimeWorkS = true;
                                    break;
                                }
                            }
                        }

                        // The overtime end gets the same test. Its flag hides the × and
                        // early-leave cells of the second line.
                        if (!string.IsNullOrWhiteSpace(overtimeEndWorkTime))
                        {
                            for (int j = 0; j < leaveStartTimes.Length; j++)
                            {
                                if (Convert.ToDateTime(overtimeEndWorkTime) >= Convert.ToDateTime(leaveStartTimes[j]) && Convert.ToDateTime(overtimeEndWorkTime) <= Convert.ToDateTime(leaveEndTimes[j]))
                                {
                                    isOvertimeWorkE = true;
                                    break;
                                }
                            }
                        }
                    }

                    //这里需要重新判断加班是否加班，需要依据加班上下班时间判断;
                    if (string.IsNullOrWhiteSpace(overtimeStartWorkTime) && string.IsNullOrWhiteSpace(overtimeEndWorkTime))
                    {
                        // With both overtime times blank, the row produces one line only and
                        // bothRecord stays empty.
                        workOrRest = 1;
                    }
                    else
                    {
                        // A single non-blank overtime time is enough to choose the two-line shape.
                        // The second line then shows blank cells for the missing half.
                        workOrRest = 2;
                    }

                    // Shape 1 writes a single line per row. Within it, the isadd "0" case writes
                    // only the employee and date, the no-attendance case writes ○ marks, and
                    // otherwise each enabled punch group is filled from sign-in data and leave
                    // coverage.
                    if (workOrRest == 1)
                    {
                        //添加考勤员;
                        oneRecord.Add(employeeName);

                        // When isadd is exactly "0", every punch cell and the leave cell are
                        // blank. The blanks are added per enabled flag so the cell count still
                        // matches columnname; for example, 2 + 4 + 4 + 1 = 11 with both flags on.
                        if ("0" == isAddNotice)
                        {
                            oneRecord.Add(taskDay + week);
                            if (aci.IsWorkStartTime)
                            {
                                oneRecord.Add(" ");
                                oneRecord.Add(" ");
                                oneRecord.Add(" ");
                                oneRecord.Add(" ");
                            }
                            if (aci.IsWorkEndTime)
                            {
                                oneRecord.Add(" ");
                                oneRecord.Add(" ");
                                oneRecord.Add(" ");
                                oneRecord.Add(" ");
                            }

                            oneRecord.Add(" ");
                        }
                        else
                        {
                            oneRecord.Add(taskDay + week);
                            // For a no-attendance employee, only the time cell of each enabled
                            // group carries a mark. It is ○ once the day's ToMorning value is not
                            // after DateTime.Now, and blank before that. The method, lateness and
                            // note cells stay blank, and the leave cell is still added after this
                            // block.
                            if (noAttendanceNeeded == 1)
                            {
                                //无需考勤的职员;
                                if (aci.IsWorkStartTime)
                                {
                                    // The comparison uses the local DateTime.Now. A day whose
                                    // ToMorning value is later than now gets a blank instead of ○.
                                    if (DateTimeExt.ToMorning(dateWeek) > DateTime.Now)
                                    {
                                        oneRecord.Add(" ");//上班打卡时间
                                    }
                                    else
                                    {
                                        oneRecord.Add("○");//上班打卡时间
                                    }
                                    oneRecord.Add(" ");//上班打卡方式
                                    oneRecord.Add(" ");//上班迟到
                                    oneRecord.Add(" ");//上班迟到说明
                                }

                                if (aci.IsWorkEndTime)
                                {
                                    if (DateTimeExt.ToMorning(dateWeek) > DateTime.Now)
                                    {
                                        oneRecord.Add(" ");//下班打卡时间
                                    }
                                    else
                                    {
                                        oneRecord.Add("○");//下班打卡时间
                                    }
                                    oneRecord.Add(" ");//下班打卡方式
                                    oneRecord.Add(" ");//下班早退
                                    oneRecord.Add(" ");//下班早退说明
                                }
                            }
                            else
                            {
                                //上班时间;
                                if (aci.IsWorkStartTime)
                                {
                                    // Without leave, the start-time cell holds the formatted
                                    // sign-in if there is one. Otherwise it holds × once the day's
                                    // ToMorning value is not after now, and a blank before that.
                                    // For example, no sign-in on an earlier day gives ×.
                                    if (string.IsNullOrWhiteSpace(isLeave))
                                    {
                                        if (string.IsNullOrWhiteSpace(morningSignInTime))
                                        {
                                            //规定的上班时间在当前之后;
                                            if (DateTimeExt.ToMorning(dateWeek) > DateTime.Now)
                                            {
                                                oneRecord.Add(" ");
                                            }
                                            else
                                            {
                                                oneRecord.Add("×");
                                            }
                                        }
                                        else
                                        {
                                            oneRecord.Add(morningSignInTime);
                                        }
                                    }
                                    else
                                    {
                                        // With leave, a day whose ToMorning value is after now is
                                        // blank even when a sign-in exists. Otherwise a covered
                                        // start shows the sign-in as is, which is "" when there
                                        // was none, so leave turns the × into an empty cell. An
                                        // uncovered start falls back to × or the sign-in time.
                                        if (DateTimeExt.ToMorning(dateWeek) > DateTime.Now)
                                        {
                                            oneRecord.Add(" ");
                                        }
                                        else
                                        {
                                            if (isWorkS)
                                            {
                                                oneRecord.Add(morningSignInTime);
                                            }
                                            else if (string.IsNullOrWhiteSpace(morningSignInTime))
                                            {
                                                oneRecord.Add("×");
                                            }
                                            else
                                            {
                                                oneRecord.Add(morningSignInTime);
                                            }
                                        }
                                    }

                                    // The method cell is added without a condition, so the group
                                    // always has four cells. It is "" when there was no sign-in.
                                    oneRecord.Add(morningET);

                                    //上班迟到状态;
                                    if (string.IsNullOrWhiteSpace(isLeave))
                                    {
                                        // Without leave, only a positive islate is shown; for
                                        // example, 12 gives "12", while blank, zero or negative
                                        // values give a blank. The blank test comes first in the
                                        // ||, so Convert.ToInt32 never runs on an empty value.
                                        // Non-numeric text still throws.
                                        if (string.IsNullOrWhiteSpace(dr["islate"].ToString()) || Convert.ToInt32(dr["islate"]) < 0)
                                        {
                                            oneRecord.Add(" ");
                                        }
                                        else if (Convert.ToInt32(dr["islate"]) > 0)
                                        {
                                            oneRecord.Add(dr["islate"].ToString());
                                        }
                                        else
                                        {
                                            oneRecord.Add(" ");
                                        }
                                    }
                                    else
                                    {
                                        // On a leave day, a covered start hides the lateness.
                                        // Otherwise the raw islate text is written whatever its
                                        // sign. No conversion runs on this path, so a blank islate
                                        // simply becomes an empty cell.
                                        if (isWorkS)
                                        {
                                            oneRecord.Add(" ");
                                        }
                                        else
                                        {
                                            oneRecord.Add(dr["islate"].ToString());
                                        }
                                    }

                                    //上班迟到说明;
                                    if (string.IsNullOrWhiteSpace(isLeave))
                                    {
                                        // The late note uses the same gate as the late cell: it
                                        // appears for a positive islate, or on a leave day when
                                        // the start is not covered. Cleaning removes CR and LF so
                                        // the record stays on one writer line, strips paragraph
                                        // tag pieces, and swaps commas for ， so the note stays in
                                        // one cell after the later split.
                                        if (string.IsNullOrWhiteSpace(dr["islate"].ToString()) || Convert.ToInt32(dr["islate"]) < 0)
                                        {
                                            oneRecord.Add(" ");
                                        }
                                        else if (Convert.ToInt32(dr["islate"]) > 0)
                                        {
                                            oneRecord.Add(signStartNote.Replace("\r\n", "").Replace("\n", "").Replace("<p", "").Replace("<P", "").Replace("</p>", "").Replace("</P>", "").Replace(",", "，"));
                                        }
                                        else
                                        {
                                            oneRecord.Add(" ");
                                        }
                                    }
                                    else
                                    {
                                        // On a leave day, a covered start also blanks the note. An
                                        // uncovered start writes the cleaned signStartNote
                                        // whatever islate holds.
                                        if (isWorkS)
                                        {
                                            oneRecord.Add(" ");
                                        }
                                        else
                                        {
                                            oneRecord.Add(signStartNote.Replace("\r\n", "").Replace("\n", "").Replace("<p", "").Replace("<P", "").Replace("</p>", "").Replace("</P>", "").Replace(",", "，"));
                                        }
                                    }
                                }

                                //下班时间;
                                if (aci.IsWorkEndTime)
                                {
                                    // The end-time cell follows the start-time rules, using
                                    // AfternoonSignInTime and isWorkE. A reached day with no
                                    // sign-out gets ×, a day whose ToMorning value is after now
                                    // gets a blank, and a covered end shows the sign-out as is.
                                    if (string.IsNullOrWhiteSpace(isLeave))
                                    {
                                        if (string.IsNullOrWhiteSpace(AfternoonSignInTime))
                                        {
                                            if (DateTimeExt.ToMorning(dateWeek) > DateTime.Now)
                                            {
                                                oneRecord.Add(" ");
                                            }
                                            else
                                            {
                                                oneRecord.Add("×");
                                            }
                                        }
                                        else
                                        {
                                            oneRecord.Add(AfternoonSignInTime);
                                        }
                                    }
                                    else
                                    {
                                        if (DateTimeExt.ToMorning(dateWeek) > DateTime.Now)
                                        {
                                            oneRecord.Add(" ");
                                        }
                                        else
                                        {
                                            if (isWorkE)
                                            {
                                                oneRecord.Add(AfternoonSignInTime);
                                            }
                                            else if (string.IsNullOrWhiteSpace(AfternoonSignInTime))
                                            {
                                                oneRecord.Add("×");
                                            }
                                            else
                                            {
                                                oneRecord.Add(AfternoonSignInTime);
                                            }
                                        }
                                    }

                                    // As with the start group, the end method cell is always added
                                    // so the group keeps its four cells.
                                    oneRecord.Add(noonET);

                                    //下班早退状态;
                                    if (string.IsNullOrWhiteSpace(isLeave))
                                    {
                                        // Early leave mirrors lateness with the sign reversed:
                                        // without leave, only a negative isearly is shown. For
                                        // example, -20 gives "-20", while blank, zero or positive
                                        // values give a blank. Blank is checked before the
                                        // conversion, so only non-numeric text throws.
                                        if (string.IsNullOrWhiteSpace(dr["isearly"].ToString()))
                                        {
                                            oneRecord.Add(" ");
                                        }
                                        else if (Convert.ToInt32(dr["isearly"]) < 0)
                                        {
                                            oneRecord.Add(dr["isearly"].ToString());
                                        }
                                        else
                                        {
                                            oneRecord.Add(" ");
                                        }
                                    }
                                    else
                                    {
                                        // On a leave day, a covered end or a positive isearly
                                        // gives a blank. Anything else, including blank, zero and
                                        // negative values, is written as raw text. The && checks
                                        // for blank before converting.
                                        if (isWorkE)
                                        {
                                            oneRecord.Add(" ");
                                        }
                                        else if (!string.IsNullOrWhiteSpace(dr["isearly"].ToString()) && Convert.ToInt32(dr["isearly"]) > 0)
                                        {
                                            oneRecord.Add(" ");
                                        }
                                        else
                                        {
                                            oneRecord.Add(dr["isearly"].ToString());
                                        }
                                    }

                                    //下班早退说明;
                                    if (string.IsNullOrWhiteSpace(isLeave))
                                    {
                                        // The early-leave note uses the same gate as the
                                        // early-leave cell: without leave, it appears only when
                                        // isearly is negative. It is cleaned the same way as the
                                        // late note, so it stays on one line and in one cell.
                                        if (string.IsNullOrWhiteSpace(dr["isearly"].ToString()))
                                        {
                                            oneRecord.Add(" ");
                                        }
                                        else if (Convert.ToInt32(dr["isearly"]) < 0)
                                        {
                                            oneRecord.Add(signEndNote.Replace("\r\n", "").Replace("\n", "").Replace("<p", "").Replace("<P", "").Replace("</p>", "").Replace("</P>", "").Replace(",", "，"));
                                        }
                                        else
                                        {
                                            oneRecord.Add(" ");
                                        }
                                    }
                                    else
                                    {
                                        // On a leave day, the note is blank for a covered end or a
                                        // positive isearly. In every other case the cleaned
                                        // signEndNote is written.
                                        if (isWorkE)
                                        {
                                            oneRecord.Add(" ");
                                        }
                                        else if (!string.IsNullOrWhiteSpace(dr["isearly"].ToString()) && Convert.ToInt32(dr["isearly"]) > 0)
                                        {
                                            oneRecord.Add(" ");
                                        }
                                        else
                                        {
                                            oneRecord.Add(signEndNote.Replace("\r\n", "").Replace("\n", "").Replace("<p", "").Replace("<P", "").Replace("</p>", "").Replace("</P>", "").Replace(",", "，"));
                                        }
                                    }
                                }
                            }

                            // The leave column lists every leave subject of the day with a space
                            // after each. It has one entry per leaveStartTimes item, so subjectStrArr needs at
                            // least as many entries as leaveStartTimes.
                            if (!string.IsNullOrWhiteSpace(isLeave))
                            {
                                // typeDescStr grows by concatenation, one subject per leave entry.
                                // Joining with spaces instead of commas keeps the whole list
                                // inside one cell; for example, subjects A,B become "A B ".
                                string typeDescStr = "";
                                for (int j = 0; j < leaveStartTimes.Length; j++)
                                {
                                    typeDescStr += subjectStrArr[j] + " ";
                                }
                                oneRecord.Add(typeDescStr);
                            }
                            else
                            {
                                // On a day without leave, a single blank keeps the leave cell in
                                // place, so the line still matches the width of columnname.
                                oneRecord.Add(" ");
                            }
                        }
                    }
                    else
                    {
                        //有加班时段，第一行为正常考勤;
                        //添加考勤员;
                        oneRecord.Add(employeeName);

                        // Shape 2, first line: it holds the regular punches, with the same isadd
                        // "0" blanking as shape 1. NoNeedAttendance is not checked in this shape,
                        // so the punch cells follow the sign-in and leave rules even when that
                        // flag is 1.
                        if ("0" == isAddNotice)
                        {
                            oneRecord.Add(taskDay + week);
                            if (aci.IsWorkStartTime)
                            {
                                oneRecord.Add(" ");
                                oneRecord.Add(" ");
                                oneRecord.Add(" ");
                                oneRecord.Add(" ");
                            }
                            if (aci.IsWorkEndTime)
                            {
                                oneRecord.Add(" ");
                                oneRecord.Add(" ");
                                oneRecord.Add(" ");
                                oneRecord.Add(" ");
                            }
                            oneRecord.Add(" ");
                        }
                        else
                        {
                            // The date cell again carries the weekday suffix. The second line of
                            // this shape leaves its date cell empty.
                            oneRecord.Add(taskDay + week);

                            //上班时间;
                            if (aci.IsWorkStartTime)
                            {
                                // The regular start-time cell in the two-line shape follows the
                                // shape 1 rules. It shows the sign-in time, × on a reached day
                                // without one, or a blank for a day whose ToMorning value is after
                                // now. Leave coverage turns the × into an empty value.
                                if (string.IsNullOrWhiteSpace(isLeave))
                                {
                                    if (string.IsNullOrWhiteSpace(morningSignInTime))
                                    {
                                        //规定的上班时间在当前之后;
                                        if (DateTimeExt.ToMorning(dateWeek) > DateTime.Now)
                                        {
                                            oneRecord.Add(" ");
                                        }
                                        else
                                        {
                                            oneRecord.Add("×");
                                        }
                                    }
                                    else
                                    {
                                        oneRecord.Add(morningSignInTime);
                                    }
                                }
                                else
                                {
                                    // With leave, the rules match shape 1: a day not yet reached
                                    // is blank, and a covered start shows the sign-in as is. An
                                    // uncovered start shows × or the sign-in.
                                    if (DateTimeExt.ToMorning(dateWeek) > DateTime.Now)
                                    {
                                        oneRecord.Add(" ");
                                    }
                                    else
                                    {
                                        if (isWorkS)
                                        {
                                            oneRecord.Add(morningSignInTime);
                                        }
                                        else if (string.IsNullOrWhiteSpace(morningSignInTime))
                                        {
                                            oneRecord.Add("×");
                                        }
                                        else
                                        {
                                            oneRecord.Add(morningSignInTime);
                                        }
                                    }
                                }

                                // The method cell is always added, keeping four cells in the start
                                // group.
                                oneRecord.Add(morningET);

                                //上班迟到状态;
                                if (string.IsNullOrWhiteSpace(isLeave))
                                {
                                    // Lateness follows shape 1, except that a zero islate writes
                                    // "" instead of " " here. Both display as an empty cell.
                                    if (string.IsNullOrWhiteSpace(dr["islate"].ToString()) || Convert.ToInt32(dr["islate"]) < 0)
                                    {
                                        oneRecord.Add(" ");
                                    }
                                    else if (Convert.ToInt32(dr["islate"]) > 0)
                                    {
                                        oneRecord.Add(dr["islate"].ToString());
                                    }
                                    else
                                    {
                                        oneRecord.Add("");
                                    }
                                }
                                else
                                {
                                    if (isWorkS)
                                    {
                                        oneRecord.Add(" ");
                                    }
                                    else
                                    {
                                        oneRecord.Add(dr["islate"].ToString());
                                    }
                                }

                                //上班迟到说明;
                                if (string.IsNullOrWhiteSpace(isLeave))
                                {
                                    // The late note in this shape uses the same gate and cleaning
                                    // as in shape 1. It also writes "" for a zero islate.
                                    if (string.IsNullOrWhiteSpace(dr["islate"].ToString()) || Convert.ToInt32(dr["islate"]) < 0)
                                    {
                                        oneRecord.Add(" ");
                                    }
                                    else if (Convert.ToInt32(dr["islate"]) > 0)
                                    {
                                        oneRecord.Add(signStartNote.Replace("\r\n", "").Replace("\n", "").Replace("<p", "").Replace("<P", "").Replace("</p>", "").Replace("</P>", "").Replace(",", "，"));
                                    }
                                    else
                                    {
                                        oneRecord.Add("");
                                    }
                                }
                                else
                                {
                                    if (isWorkS)
                                    {
                                        oneRecord.Add(" ");
                                    }
                                    else
                                    {
                                        oneRecord.Add(signStartNote.Replace("\r\n", "").Replace("\n", "").Replace("<p", "").Replace("<P", "").Replace("</p>", "").Replace("</P>", "").Replace(",", "，"));
                                    }
                                }
                            }

                            //下班时间;
                            if (aci.IsWorkEndTime)
                            {
                                // The regular end-time cell in the two-line shape repeats the
                                // shape 1 rules with AfternoonSignInTime and isWorkE.
                                if (string.IsNullOrWhiteSpace(isLeave))
                                {
                                    if (string.IsNullOrWhiteSpace(AfternoonSignInTime))
                                    {
                                        if (DateTimeExt.ToMorning(dateWeek) > DateTime.Now)
                                        {
                                            oneRecord.Add(" ");
                                        }
                                        else
                                        {
                                            oneRecord.Add("×");
                                        }
                                    }
                                    else
                                    {
                                        oneRecord.Add(AfternoonSignInTime);
                                    }
                                }
                                else
                                {
                                    if (DateTimeExt.ToMorning(dateWeek) > DateTime.Now)
                                    {
                                        oneRecord.Add(" ");
                                    }
                                    else
                                    {
                                        if (isWorkE)
                                        {
                                            oneRecord.Add(AfternoonSignInTime);
                                        }
                                        else if (string.IsNullOrWhiteSpace(AfternoonSignInTime))
                                        {
                                            oneRecord.Add("×");
                                        }
                                        else
                                        {
                                            oneRecord.Add(AfternoonSignInTime);
                                        }
                                    }
                                }

                                // The end method cell is always added, keeping four cells in the
                                // end group.
                                oneRecord.Add(noonET);

                                //下班早退状态;
                                if (string.IsNullOrWhiteSpace(isLeave))
                                {
                                    // Early leave in this shape matches shape 1: without leave,
                                    // only a negative isearly is shown.
                                    if (string.IsNullOrWhiteSpace(dr["isearly"].ToString()))
                                    {
                                        oneRecord.Add(" ");
                                    }
                                    else if (Convert.ToInt32(dr["isearly"]) < 0)
                                    {
                                        oneRecord.Add(dr["isearly"].ToString());
                                    }
                                    else
                                    {
                                        oneRecord.Add(" ");
                                    }
                                }
                                else
                                {
                                    // On a leave day, a covered end or a positive isearly blanks
                                    // the cell; any other value is written as raw text.
                                    if (isWorkE)
                                    {
                                        oneRecord.Add(" ");
                                    }
                                    else if (!string.IsNullOrWhiteSpace(dr["isearly"].ToString()) && Convert.ToInt32(dr["isearly"]) > 0)
                                    {
                                        oneRecord.Add(" ");
                                    }
                                    else
                                    {
                                        oneRecord.Add(dr["isearly"].ToString());
                                    }
                                }

                                //下班早退说明;
                                if (string.IsNullOrWhiteSpace(isLeave))
                                {
                                    // The early-leave note uses the same gate and cleaning as in
                                    // shape 1.
                                    if (string.IsNullOrWhiteSpace(dr["isearly"].ToString()))
                                    {
                                        oneRecord.Add(" ");
                                    }
                                    else if (Convert.ToInt32(dr["isearly"]) < 0)
                                    {
                                        oneRecord.Add(signEndNote.Replace("\r\n", "").Replace("\n", "").Replace("<p", "").Replace("<P", "").Replace("</p>", "").Replace("</P>", "").Replace(",", "，"));
                                    }
                                    else
                                    {
                                        oneRecord.Add(" ");
                                    }
                                }
                                else
                                {
                                    if (isWorkE)
                                    {
                                        oneRecord.Add(" ");
                                    }
                                    else if (!string.IsNullOrWhiteSpace(dr["isearly"].ToString()) && Convert.ToInt32(dr["isearly"]) > 0)
                                    {
                                        oneRecord.Add(" ");
                                    }
                                    else
                                    {
                                        oneRecord.Add(signEndNote.Replace("\r\n", "").Replace("\n", "").Replace("<p", "").Replace("<P", "").Replace("</p>", "").Replace("</P>", "").Replace(",", "，"));
                                    }
                                }
                            }

                            // The leave subjects are listed only on the regular line of the pair.
                            // subjectStrArr is indexed by leaveStartTimes positions here too.
                            if (!string.IsNullOrWhiteSpace(isLeave))
                            {
                                string typeDescStr = "";
                                for (int j = 0; j < leaveStartTimes.Length; j++)
                                {
                                    typeDescStr += subjectStrArr[j] + " ";
                                }
                                oneRecord.Add(typeDescStr);
                            }
                            else
                            {
                                oneRecord.Add(" ");
                            }
                        }

                        //第二行为加班考勤，职员列添加空值;
                        bothRecord.Add("");

                        // Second line: the employee and date cells are "", so the overtime line
                        // reads as a continuation of the line above. When isadd is "0", every
                        // other cell is blank as well, added in the same per-flag counts so both
                        // lines keep the header width.
                        if ("0" == isAddNotice)
                        {
                            bothRecord.Add("");
                            if (aci.IsWorkStartTime)
                            {
                                bothRecord.Add(" ");
                                bothRecord.Add(" ");
                                bothRecord.Add(" ");
                                bothRecord.Add(" ");
                            }
                            if (aci.IsWorkEndTime)
                            {
                                bothRecord.Add(" ");
                                bothRecord.Add(" ");
                                bothRecord.Add(" ");
                                bothRecord.Add(" ");
                            }
                            bothRecord.Add(" ");
                        }
                        else
                        {
                            // On the overtime line the date cell is empty. The punch groups follow
                            // in the same per-flag layout as the headers, and the line ends with a
                            // blank leave cell, so with both flags on it has 2 + 4 + 4 + 1 = 11
                            // cells.
                            bothRecord.Add("");

                            //加班上班时间;
                            if (aci.IsWorkStartTime)
                            {
                                // The overtime start cell only carries data when
                                // overtimeStartWorkTime is set. Otherwise every cell of this group
                                // is blank, since the two-line shape can come from an overtime end
                                // alone.
                                if (string.IsNullOrWhiteSpace(isLeave))
                                {
                                    if (!string.IsNullOrWhiteSpace(overtimeStartWorkTime))
                                    {
                                        if (string.IsNullOrWhiteSpace(OvertimemorningSignInTime))
                                        {
                                            //规定的上班时间在当前之后;
                                            if (DateTimeExt.ToMorning(dateWeek) > DateTime.Now)
                                            {
                                                bothRecord.Add(" ");
                                            }
                                            else
                                            {
                                                bothRecord.Add("×");
                                            }
                                        }
                                        else
                                        {
                                            bothRecord.Add(OvertimemorningSignInTime);
                                        }
                                    }
                                    else
                                    {
                                        bothRecord.Add(" ");
                                    }
                                }
                                else
                                {
                                    // With leave, a day whose ToMorning value is after now is
                                    // blank. A covered overtime start shows the sign-in as is,
                                    // empty if missing, and an uncovered one shows × or the
                                    // sign-in time.
                                    if (DateTimeExt.ToMorning(dateWeek) > DateTime.Now)
                                    {
                                        bothRecord.Add(" ");
                                    }
                                    else
                                    {
                                        //必须有加班上班时间;
                                        if (!string.IsNullOrWhiteSpace(overtimeStartWorkTime))
                                        {
                                            if (isOvertimeWorkS)
                                            {
                                                bothRecord.Add(OvertimemorningSignInTime);
                                            }
                                            else if (string.IsNullOrWhiteSpace(OvertimemorningSignInTime))
                                            {
                                                bothRecord.Add("×");
                                            }
                                            else
                                            {
                                                bothRecord.Add(OvertimemorningSignInTime);
                                            }
                                        }
                                        else
                                        {
                                            bothRecord.Add(" ");
                                        }
                                    }
                                }

                                // The overtime start method is shown only when an overtime start
                                // exists; otherwise the cell is "".
                                if (!string.IsNullOrWhiteSpace(overtimeStartWorkTime))
                                {
                                    bothRecord.Add(OvertimeMorningET);
                                }
                                else
                                {
                                    bothRecord.Add("");
                                }

                                //加班上班迟到状态;
                                if (string.IsNullOrWhiteSpace(isLeave))
                                {
                                    // Overtime lateness without leave: a blank islate1 gives a
                                    // blank, and a positive value gives its text. Zero or negative
                                    // values give "". The blank test comes before Convert.ToInt32.
                                    if (!string.IsNullOrWhiteSpace(overtimeStartWorkTime))
                                    {
                                        if (string.IsNullOrWhiteSpace(dr["islate1"].ToString()))
                                        {
                                            bothRecord.Add(" ");
                                        }
                                        else if (Convert.ToInt32(dr["islate1"]) > 0)
                                        {
                                            bothRecord.Add(dr["islate1"].ToString());
                                        }
                                        else
                                        {
                                            bothRecord.Add("");
                                        }
                                    }
                                    else
                                    {
                                        bothRecord.Add(" ");
                                    }
                                }
                                else
                                {
                                    // With leave, a covered overtime start gives a blank.
                                    // Otherwise the raw islate1 text is written with no
                                    // conversion.
                                    if (!string.IsNullOrWhiteSpace(overtimeStartWorkTime))
                                    {
                                        if (isOvertimeWorkS)
                                        {
                                            bothRecord.Add(" ");
                                        }
                                        else
                                        {
                                            bothRecord.Add(dr["islate1"].ToString());
                                        }
                                    }
                                    else
                                    {
                                        bothRecord.Add(" ");
                                    }
                                }

                                //加班上班迟到说明;
                                if (string.IsNullOrWhiteSpace(isLeave))
                                {
                                    // The overtime late note appears only for a positive islate1
                                    // without leave, or for an uncovered overtime start on a leave
                                    // day. It is cleaned like the other notes.
                                    if (!string.IsNullOrWhiteSpace(overtimeStartWorkTime))
                                    {
                                        if (string.IsNullOrWhiteSpace(dr["islate1"].ToString()))
                                        {
                                            bothRecord.Add(" ");
                                        }
                                        else if (Convert.ToInt32(dr["islate1"]) > 0)
                                        {
                                            bothRecord.Add(signStartNote1.Replace("\r\n", "").Replace("\n", "").Replace("<p", "").Replace("<P", "").Replace("</p>", "").Replace("</P>", "").Replace(",", "，"));
                                        }
                                        else
                                        {
                                            bothRecord.Add("");
                                        }
                                    }
                                    else
                                    {
                                        bothRecord.Add(" ");
                                    }
                                }
                                else
                                {
                                    if (!string.IsNullOrWhiteSpace(overtimeStartWorkTime))
                                    {
                                        if (isOvertimeWorkS)
                                        {
                                            bothRecord.Add(" ");
                                        }
                                        else
                                        {
                                            bothRecord.Add(signStartNote1.Replace("\r\n", "").Replace("\n", "").Replace("<p", "").Replace("<P", "").Replace("</p>", "").Replace("</P>", "").Replace(",", "，"));
                                        }
                                    }
                                    else
                                    {
                                        bothRecord.Add(" ");
                                    }
                                }
                            }

                            //加班下班时间;
                            if (aci.IsWorkEndTime)
                            {
                                // The overtime end cell only carries data when overtimeEndWorkTime
                                // is set. It then shows the sign-out, or × for a reached day with
                                // none, or a blank for a day whose ToMorning value is after now.
                                if (string.IsNullOrWhiteSpace(isLeave))
                                {
                                    if (!string.IsNullOrWhiteSpace(overtimeEndWorkTime))
                                    {
                                        if (string.IsNullOrWhiteSpace(OvertimeAfternoonSignInTime))
                                        {
                                            if (DateTimeExt.ToMorning(dateWeek) > DateTime.Now)
                                            {
                                                bothRecord.Add(" ");
                                            }
                                            else
                                            {
                                                bothRecord.Add("×");
                                            }
                                        }
                                        else
                                        {
                                            bothRecord.Add(OvertimeAfternoonSignInTime);
                                        }
                                    }
                                    else
                                    {
                                        bothRecord.Add(" ");
                                    }
                                }
                                else
                                {
                                    // With leave, the overtime end is blank for a day not yet
                                    // reached. Otherwise it shows the sign-out when covered, and ×
                                    // or the sign-out when not covered.
                                    if (DateTimeExt.ToMorning(dateWeek) > DateTime.Now)
                                    {
                                        bothRecord.Add(" ");
                                    }
                                    else
                                    {
                                        //必须有加班下班时间;
                                        if (!string.IsNullOrWhiteSpace(overtimeEndWorkTime))
                                        {
                                            if (isOvertimeWorkE)
                                            {
                                                bothRecord.Add(OvertimeAfternoonSignInTime);
                                            }
                                            else if (string.IsNullOrWhiteSpace(OvertimeAfternoonSignInTime))
                                            {
                                                bothRecord.Add("×");
                                            }
                                            else
                                            {
                                                bothRecord.Add(OvertimeAfternoonSignInTime);
                                            }
                                        }
                                        else
                                        {
                                            bothRecord.Add(" ");
                                        }
                                    }
                                }

                                // The overtime end method is shown only when an overtime end
                                // exists; otherwise the cell is "".
                                if (!string.IsNullOrWhiteSpace(overtimeEndWorkTime))
                                {
                                    bothRecord.Add(OvertimeNoonET);
                                }
                                else
                                {
                                    bothRecord.Add("");
                                }

                                //加班下班早退状态;
                                if (string.IsNullOrWhiteSpace(isLeave))
                                {
                                    // Overtime early leave without leave: only a negative isearly1
                                    // is shown. Blank gives " ", and zero or positive values give
                                    // "".
                                    if (!string.IsNullOrWhiteSpace(overtimeEndWorkTime))
                                    {
                                        if (string.IsNullOrWhiteSpace(dr["isearly1"].ToString()))
                                        {
                                            bothRecord.Add(" ");
                                        }
                                        else if (Convert.ToInt32(dr["isearly1"]) < 0)
                                        {
                                            bothRecord.Add(dr["isearly1"].ToString());
                                        }
                                        else
                                        {
                                            bothRecord.Add("");
                                        }
                                    }
                                    else
                                    {
                                        bothRecord.Add(" ");
                                    }
                                }
                                else
                                {
                                    // With leave, a covered overtime end or a positive isearly1
                                    // gives a blank. Any other value is written as raw text.
                                    if (!string.IsNullOrWhiteSpace(overtimeEndWorkTime))
                                    {
                                        if (isOvertimeWorkE)
                                        {
                                            bothRecord.Add(" ");
                                        }
                                        else if (!string.IsNullOrWhiteSpace(dr["isearly1"].ToString()) && Convert.ToInt32(dr["isearly1"]) > 0)
                                        {
                                            bothRecord.Add(" ");
                                        }
                                        else
                                        {
                                            bothRecord.Add(dr["isearly1"].ToString());
                                        }
                                    }
                                    else
                                    {
                                        bothRecord.Add(" ");
                                    }
                                }

                                //加班下班早退说明;
                                if (string.IsNullOrWhiteSpace(isLeave))
                                {
                                    // The overtime early-leave note appears for a negative
                                    // isearly1 without leave, or for an uncovered, non-positive
                                    // case on a leave day. It is cleaned like the other notes.
                                    if (!string.IsNullOrWhiteSpace(overtimeEndWorkTime))
                                    {
                                        if (string.IsNullOrWhiteSpace(dr["isearly1"].ToString()))
                                        {
                                            bothRecord.Add(" ");
                                        }
                                        else if (Convert.ToInt32(dr["isearly1"]) < 0)
                                        {
                                            bothRecord.Add(signEndNote1.Replace("\r\n", "").Replace("\n", "").Replace("<p", "").Replace("<P", "").Replace("</p>", "").Replace("</P>", "").Replace(",", "，"));
                                        }
                                        else
                                        {
                                            bothRecord.Add(" ");
                                        }
                                    }
                                    else
                                    {
                                        bothRecord.Add(" ");
                                    }
                                }
                                else
                                {
                                    if (!string.IsNullOrWhiteSpace(overtimeEndWorkTime))
                                    {
                                        if (isOvertimeWorkE)
                                        {
                                            bothRecord.Add(" ");
                                        }
                                        else if (!string.IsNullOrWhiteSpace(dr["isearly1"].ToString()) && Convert.ToInt32(dr["isearly1"]) > 0)
                                        {
                                            bothRecord.Add(" ");
                                        }
                                        else
                                        {
                                            bothRecord.Add(signEndNote1.Replace("\r\n", "").Replace("\n", "").Replace("<p", "").Replace("<P", "").Replace("</p>", "").Replace("</P>", "").Replace(",", "，"));
                                        }
                                    }
                                    else
                                    {
                                        bothRecord.Add(" ");
                                    }
                                }
                            }
                            // The overtime line never lists leave subjects. This trailing blank is
                            // its leave cell, which completes the header width.
                            bothRecord.Add(" ");
                        }
                    }

                    // The first line of each row is always written. Cells are joined with ASCII
                    // commas and no quoting, so the comma swaps done on notes and addresses are
                    // what keep each value in its own cell.
                    writer.WriteLine(string.Join(",", oneRecord));
                    //写入第二行;
                    if (bothRecord.Count > 0)
                    {
                        // bothRecord only has cells in the two-line shape, so it is written
                        // directly after its regular line and nowhere else.
                        writer.WriteLine(string.Join(",", bothRecord));
                    }
                }

                //由于Html内容直接以String形式通过DateTable显示到Excel中记为效果不理想;
                //例如看到的是以String形式的<p></p>内容等;
                string[] split = { "\n" };
                // The collected text is split back into lines on \n, and each line is then split
                // into cells on ASCII commas below.
                string[] arr = writer.ToString().Split(split, StringSplitOptions.None);
                // Split always returns at least one element, so this test always passes. With no
                // source rows, arr is a single empty string, which gives one column named from
                // columnname[0] and one row with an empty cell.
                if (arr.Length > 0)
                {
                    // The column count comes from the first line's cell count, and each column
                    // takes the header at the same position. The first line must therefore not
                    // have more cells than columnname, or the index throws and the export ends in
                    // the catch.
                    for (int i = 0; i < arr[0].Split(',').Length; i++)
                    {
                        //列头绑定为columnname内容;
                        dt.Columns.Add(columnname[i]);
                    }

                    foreach (var item in arr)
                    {
                        string[] cells = item.Split(',');
                        // Rows.Add places the cells in column order. A line with more cells than
                        // columns throws, while a shorter line leaves its remaining columns at
                        // their default value.
                        dt.Rows.Add(cells);
                    }
                }
                #endregion
                //创建单种报表实例;
                var rpt = ExcelUtility.CreateReportFromDataTable(ExcelUtility.RemoveHtmlFromDt(dt));

                // The export is logged only after the table and report have been built, so a
                // failure earlier in the method leaves no log entry.
                LogInfoManager.Singleton.AddLog(CurrentUserInfo, LogAction.Export, CrmBizObjectType.None, "导出考勤明细数据");//导出日志记录;

                //创建某种类型数据处理完毕然后跳出;
                Response.Redirect(DataExportHelper.SuccessUrlWrapin(ExcelUtility.GetDownloadFileDisplayName(ZalvoLio.PubBusiness.OpenXml.DataExportType.Excel, "考勤明细数据"), ExcelUtility.BuildReportFile(rpt, ZalvoLio.PubBusiness.OpenXml.DataExportType.Excel)));

                // View() is returned after the redirect call; the file itself reaches the client
                // through the redirect URL built from the report file and its display name.
                return View();

            }
            catch (Exception ex)
            {
                // Any exception from the steps above is returned through CrmJson instead of
                // reaching the framework. This includes format errors from parsing dates, numbers
                // or device types, and index errors from mismatched leave arrays or header counts.
                return CrmJson(ex);
            }
        }
        #endregion
    }
}
