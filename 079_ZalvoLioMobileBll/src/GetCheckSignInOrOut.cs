/*
 * Tells the mobile client which attendance sign-in and sign-out controls to show and whether each
 * can still be used. The attendance configuration decides whether sign-in and sign-out are enabled
 * at all. The number of sign types returned for each then decides whether a second slot (the "1"
 * variants) is shown. For each shown slot the manager reports whether signing is still allowed and
 * the recorded time, formatted as HH:mm. Titles show the stored time windows, falling back to the
 * configured work start and end times when the manager returns none.
 */
using ZalvoLio.Mobile.Map;
using ZalvoLio.Mobile.Model;
using ZalvoLio.Plugin.WorkAttendance;
using ZalvoLio.PubBusiness.Configuration;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace ZalvoLio.Mobile.Bll
{
    public class GetCheckSignInOrOut : BllBase
    {
        public override FetchResult Excute(string cmdJson)
        {
            try
            {
                CmdLight cmdObj = JsonConvert.DeserializeObject<CmdLight>(cmdJson);
                WorkAttendanceManager mgr = new WorkAttendanceManager(this.CurrentUser);

                AttendanceConfigInfo configInfo = SystemConfigManager.Create<AttendanceConfigInfo>(true);

                #region
                //默认
                DateTime? signInTime = null;
                DateTime? signOutTime = null;

                DateTime? signInTimeMoring = null;
                DateTime? signOutTimeMoring = null;

                string actionDateInMoring = "";
                string actionDateInAfter = "";


                string actionDateOutMoring = "";
                string actionDateOutAfter = "";

                bool hasAuthSignIn = false;
                bool hasAuthSignOut = false;
                bool hasAuthSignIn1 = false;
                bool hasAuthSignOut1 = false;

                // For a hidden slot the canSign flag stays true, because it is replaced by the
                // manager's answer only when the matching checkbox is shown.
                bool canSignIn = true;//是否可以签到，未受限制。T表示可以
                bool canSignOut = true;
                bool canSignIn1 = true;
                bool canSignOut1 = true;
                #endregion

                if (configInfo.IsWorkStartTime == true)
                {
                    List<WorkSignType> inList = new WorkAttendanceManager(this.CurrentUser).GetSignInType();
                    if (inList != null && inList.Count > 0)
                    {
                        // One sign-in type shows only the first slot, and two or more show both; a
                        // null or empty list leaves both hidden.
                        if (inList.Count == 1)
                        {
                            hasAuthSignIn = true;
                            hasAuthSignIn1 = false;
                        }
                        else
                        {
                            hasAuthSignIn = true;
                            hasAuthSignIn1 = true;
                        }


                    }
                }

                if (configInfo.IsWorkEndTime == true)
                {
                    List<WorkSignType> outList = new WorkAttendanceManager(this.CurrentUser).GetSignOutType();
                    if (outList != null && outList.Count > 0)
                    {
                        // Sign-out follows the same rule: one type shows the first slot only, and
                        // more show both.
                        if (outList.Count == 1)
                        {
                            hasAuthSignOut = true;
                            hasAuthSignOut1 = false;
                        }
                        else
                        {
                            hasAuthSignOut = true;
                            hasAuthSignOut1 = true;
                        }

                    }
                }


                //检测是否已签到
                if (hasAuthSignIn == true)
                {
                    // The manager returns whether signing in is still possible, and it fills the
                    // recorded time and an action date through out parameters.
                    canSignIn = mgr.isSignIn(out signInTime, out actionDateInMoring);


                }
                if (hasAuthSignIn1 == true)
                {
                    // signInTimeMoring holds the second slot's recorded time and feeds
                    // SignStartTime1.
                    canSignIn1 = mgr.isSignIn1(out signInTimeMoring, out actionDateInAfter);
                }
                if (hasAuthSignOut == true)
                {
                    canSignOut = mgr.isSignOut(out signOutTime, out actionDateOutMoring);

                }

                if (hasAuthSignOut1 == true)
                {
                    canSignOut1 = mgr.isSignOut1(out signOutTimeMoring, out actionDateOutAfter);

                }

                var dic = mgr.GetSignInOrOutTime();
                // When no window times come back, the dictionary is filled with WorkStartTime,
                // WorkEndTime and empty second-slot entries, so the four lookups below find their
                // keys. A non-empty dictionary is used as it is, so a missing key makes the
                // indexer throw, and the catch reports that failure.
                if (dic == null || dic.Count == 0)
                {
                    if (dic == null)
                    {
                        dic = new Dictionary<string, string>();
                    }
                    dic.Add("SignInTime", configInfo.WorkStartTime);
                    dic.Add("SignInTime1", "");
                    dic.Add("SignOutTime", configInfo.WorkEndTime);
                    dic.Add("SignOutTime1", "");
                }

                // A slot with no recorded time gets an empty string. For example, a sign-in at
                // 08:57 with dic["SignInTime"] equal to "09:00" gives SignStartTime "08:57" and
                // SignInTitle 签到时间（09:00）.
                return new FetchResult()
                {
                    IsSuccess = true,
                    Entities = new List<object>()
                    {
                       new CheckSignInOrOutInfo(){ShowSignInCheckBox=hasAuthSignIn,ShowSignInCheckBox1=hasAuthSignIn1,ShowSignOutCheckBox=hasAuthSignOut,ShowSignOutCheckBox1=hasAuthSignOut1
                           ,SignIn=canSignIn,SignOut=canSignOut
                           ,SignStartTime=signInTime.HasValue?signInTime.Value.ToString("HH:mm"):""
                           ,SignEndTime=signOutTime.HasValue?signOutTime.Value.ToString("HH:mm"):""
                            ,SignIn1=canSignIn1,SignOut1=canSignOut1
                           ,SignStartTime1=signInTimeMoring.HasValue?signInTimeMoring.Value.ToString("HH:mm"):""
                           ,SignEndTime1=signOutTimeMoring.HasValue?signOutTimeMoring.Value.ToString("HH:mm"):""
                       ,SignInTitle="签到时间（"+dic["SignInTime"] +"）"
                       ,SignOutTitle="签退时间（"+dic["SignOutTime"]+"）"
                       ,SignInTitle1="签到时间1（"+dic["SignInTime1"] +"）"
                       ,SignOutTitle1="签退时间1（"+dic["SignOutTime1"]+"）" 
                       }
                    }
                };
            }
            catch(Exception e)
            {
                // Any failure, including a missing title key, is returned as IsSuccess false with
                // the exception message.
                return (new FetchResult() { 
                IsSuccess=false,
                Msg=e.Message
                });
            }
        }
    }
}
