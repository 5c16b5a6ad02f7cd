/*
 * Records a clock-in or clock-out for the current user from the mobile client. It reads the
 * requested sign type from the command's first entity and picks a device type from the user's
 * login style. For each of the four supported types, it asks WorkAttendanceManager whether that
 * sign was already made today. If not, it builds an attendance record with the token's coordinates
 * and address on the start side for sign-ins or the end side for sign-outs. It saves the record
 * through SignTime and reports the local time with the record's CheckTime. A repeated sign is
 * reported as success with a notice; an empty entity list or an unknown type is reported as
 * failure.
 */
using System;
using System.Linq;
using ZalvoLio.Mobile.Map;
using ZalvoLio.Mobile.Model;
using ZalvoLio.Model;
using ZalvoLio.Plugin.WorkAttendance;
using Newtonsoft.Json;
using WorkSignInfo = ZalvoLio.Plugin.WorkAttendance.WorkSignInfo;

namespace ZalvoLio.Mobile.Bll
{
    /// <summary>
    /// 保存打卡信息
    /// </summary>
    public class SaveWorkSign : BllBase
    {
        /// <summary>
        /// 执行
        /// </summary>
        /// <param name="cmdJson">参数</param>
        /// <returns>结果</returns>
        public override FetchResult Excute(string cmdJson)
        {
            try
            {
                var cmd = JsonConvert.DeserializeObject<CmdLight<ZalvoLio.Mobile.Model.WorkSignInfo>>(cmdJson);
                // Only the first entity is read, and only its SignType; the location comes from
                // cmd.Token, not from the entity.
                var workSignInfo = cmd.Entities.FirstOrDefault();
                // An empty entity list gives null here and is refused.
                if (workSignInfo == null)
                {
                    return new FetchResult()
                    {
                        IsSuccess = false,
                        Msg = "参数错误。"
                    };
                }
                var attendanceManager = new WorkAttendanceManager(CurrentUser);
                DateTime? preSignInTime = null;
                DateTime? preSignOutTime = null;
                DateTime? preSignInTime1 = null;
                DateTime? preSignOutTime1 = null;

                string preSignInId = "";
                string preSignOutId = "";
                string preSignInId1 = "";
                string preSignOutId1 = "";
                // The displayed time is taken once, before saving, as hours and minutes (for
                // example "08:57"), and is also returned in Tag.
                var time = DateTime.Now.ToString("HH:mm");
                // The device type defaults to MobileWeb. When the login style is not exactly
                // WeiXinApp or MobileWeb, its bits are tested with MobileWeb first, so a style
                // carrying both bits records MobileWeb; every other case keeps the default.
                LoginStyle loginStyle = LoginStyle.MobileWeb;
                {
                    //过滤出可用的类型
                    if (CurrentUser.LoginStyle != LoginStyle.WeiXinApp && CurrentUser.LoginStyle != LoginStyle.MobileWeb)
                    {
                        if (((int)CurrentUser.LoginStyle & (int)LoginStyle.MobileWeb) == (int)LoginStyle.MobileWeb)
                        {
                            loginStyle = LoginStyle.MobileWeb;
                        }
                        else if (((int)CurrentUser.LoginStyle & (int)LoginStyle.WeiXinApp) == (int)LoginStyle.WeiXinApp)
                        {
                            loginStyle = LoginStyle.WeiXinApp;
                        }
                    }
                }
                // SignType arrives as an int and is compared with the enum's int values. The four
                // branches differ only in which check they call, which coordinate set (plain or
                // suffixed 1) they fill and which device field they set.
                if (workSignInfo.SignType == (int)WorkSignType.WorkOff)     //签退
                {
                    // The check runs before saving, so a second sign-out of this kind on the same
                    // day is not recorded; the out values are not read afterwards.
                    if (!attendanceManager.isSignOut(out preSignOutTime, out preSignOutId))
                    {
                        // For a sign-out, the start coordinates are zeroed and the caller's
                        // position fills the end side.
                        var output = new WorkSignInfo()
                        {
                            SignTime = DateTime.Now,
                            SignType = WorkSignType.WorkOff,
                            EmployeeTypeID = CurrentUser.TypeID,
                            IPAddress = string.Empty,
                            SignStartLongitude = 0,
                            SignStartLatitude = 0,
                            SignStartAdressName = string.Empty,

                            SignEndLongitude = cmd.Token.Longitude,
                            SignEndLatitude = cmd.Token.Latitude,
                            SignEndAdressName = cmd.Token.AdressName,
                            SignOutDeviceType = loginStyle,
                        };
                        // SignTime saves the record. The message then reads
                        // output.CheckTime.Value, so if CheckTime is still null after the call,
                        // the read throws and the catch returns a failure.
                        attendanceManager.SignTime(output);
                        return new FetchResult()
                        {
                            IsSuccess = true,
                            Msg = "签退时间：" + time + "(考勤：" + output.CheckTime.Value.ToString("HH:mm") + ")",
                            Tag = time
                        };
                    }
                    else
                    {
                        // An existing sign-out is reported with IsSuccess true, so the client can
                        // show it as a notice rather than an error.
                        return new FetchResult()
                        {
                            IsSuccess = true,
                            Msg = "今天已经签退了。(每天只能签退一次。)"
                        };
                    }
                }
                else if (workSignInfo.SignType == (int)WorkSignType.WorkOn)
                {
                    if (!attendanceManager.isSignIn(out preSignInTime, out preSignInId))
                    {
                        // For a sign-in, the caller's position fills the start side and the end
                        // side is zeroed.
                        var output = new WorkSignInfo()
                        {
                            SignTime = DateTime.Now,
                            SignType = WorkSignType.WorkOn,
                            EmployeeTypeID = CurrentUser.TypeID,
                            IPAddress = string.Empty,

                            SignStartLongitude = cmd.Token.Longitude,
                            SignStartLatitude = cmd.Token.Latitude,
                            SignStartAdressName = cmd.Token.AdressName,

                            SignEndLongitude = 0,
                            SignEndLatitude = 0,
                            SignEndAdressName = string.Empty,
                            SignInDeviceType = loginStyle,
                        };

                        attendanceManager.SignTime(output);
                        return new FetchResult()
                        {
                            IsSuccess = true,
                            Msg = "签到时间：" + time + "(考勤：" + output.CheckTime.Value.ToString("HH:mm") + ")",
                            Tag = time
                        };
                    }
                    else
                    {
                        return new FetchResult()
                        {
                            IsSuccess = true,
                            Msg = "今天已经签到了。(每天只能签到一次。)"
                        };
                    }
                }
                else if (workSignInfo.SignType == (int)WorkSignType.WorkOff1)        //2014年7月10日新增签退1
                {
                    // The "1" variants are checked by their own methods and fill the suffixed
                    // coordinate and device properties instead of the plain ones.
                    if (!attendanceManager.isSignOut1(out preSignOutTime1, out preSignOutId1))
                    {
                        var output = new WorkSignInfo()
                        {
                            SignTime = DateTime.Now,
                            SignType = WorkSignType.WorkOff1,
                            EmployeeTypeID = CurrentUser.TypeID,
                            IPAddress = string.Empty,

                            SignStartLongitude1 = 0,
                            SignStartLatitude1 = 0,
                            SignStartAdressName1 = string.Empty,

                            SignEndLongitude1 = cmd.Token.Longitude,
                            SignEndLatitude1 = cmd.Token.Latitude,
                            SignEndAdressName1 = cmd.Token.AdressName,
                            SignOutDeviceType1 = loginStyle,
                        };
                        attendanceManager.SignTime(output);
                        return new FetchResult()
                        {
                            IsSuccess = true,
                            Msg = "签退时间1：" + time + "(考勤：" + output.CheckTime.Value.ToString("HH:mm") + ")",
                            Tag = time
                        };
                    }
                    else
                    {
                        return new FetchResult()
                        {
                            IsSuccess = true,
                            Msg = "今天已经签退了。(每天只能签退一次。)"
                        };
                    }
                }
                else if (workSignInfo.SignType == (int)WorkSignType.WorkOn1)       //2014年7月10日新增签到1
                {
                    if (!attendanceManager.isSignIn1(out preSignInTime1, out preSignInId1))
                    {
                        var output = new WorkSignInfo()
                        {
                            SignTime = DateTime.Now,
                            SignType = WorkSignType.WorkOn1,
                            EmployeeTypeID = CurrentUser.TypeID,
                            IPAddress = string.Empty,

                            SignStartLongitude1 = cmd.Token.Longitude,
                            SignStartLatitude1 = cmd.Token.Latitude,
                            SignStartAdressName1 = cmd.Token.AdressName,

                            SignEndLongitude1 = 0,
                            SignEndLatitude1 = 0,
                            SignEndAdressName1 = string.Empty,
                            SignInDeviceType1 = loginStyle,
                        };

                        attendanceManager.SignTime(output);
                        return new FetchResult()
                        {
                            IsSuccess = true,
                            Msg = "签到时间1：" + time + "(考勤：" + output.CheckTime.Value.ToString("HH:mm") + ")",
                            Tag = time
                        };
                    }
                    else
                    {
                        return new FetchResult()
                        {
                            IsSuccess = true,
                            Msg = "今天已经签到了。(每天只能签到一次。)"
                        };
                    }

                }
                else
                {
                    // Any other SignType value is refused as an unknown operation.
                    return new FetchResult()
                    {
                        IsSuccess = false,
                        Msg = "未知操作。"
                    };
                }
            }
            catch (Exception ex)
            {
                // Exceptions, including a deserialization error or a null Token read in a branch,
                // come back as failures with the exception message.
                return new FetchResult()
                {
                    IsSuccess = false,
                    Msg = ex.Message
                };
            }


        }
    }
}
