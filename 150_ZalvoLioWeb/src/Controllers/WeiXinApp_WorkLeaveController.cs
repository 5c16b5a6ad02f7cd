/*
 * Serves the WeChat app pages for attendance sign-in and staff leave requests. Each GET action
 * first calls UserExists and returns null when it fails; any exception from an action goes to
 * RedirectToErrorPage with its message. WorkLeaveSign checks through WorkAttendanceManager whether
 * the user must take attendance and sends them to NoSignPage if not. Otherwise it renders the
 * user's attendance scheme, with a link to SignNote, which shows the chosen sign type and a
 * readable duration. WorkLeaveList supplies the add and detail links, and its data is posted to
 * WorkLeaveDataList, which pins the filter to the current user.
 */
using System;
using System.Web;
using System.Web.Mvc;
using ZalvoLio.Model;
using ZalvoLio.Plugin.WorkAttendance;
using ZalvoLio.Business.SystemManage;
using  ZalvoLio.Common;

namespace ZalvoLio.Web.Controllers
{
    /// <summary>
    /// 职员请假
    /// </summary>
    public partial class WeiXinApp_WorkLeaveController : ZalvoLio.WeiXinWeb.CRMWeiXinAppBaseController
    {

        /// <summary>
        /// Adds nothing beyond the base class check.
        /// </summary>
        protected override void CheckHasMoudle()
        {
            base.CheckHasMoudle();
        }

        public ActionResult Index()
        {
            // Renders an empty response, so this action shows no page of its own.
            return Content("");
        }

        #region//签到

        /// <summary>
        /// 员工考勤签到、签退页面（只是提醒考虑是否需要在后台进行相应的考勤时间范围设置，以确保每次打卡都可以打）
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult WorkLeaveSign()
        {
            try
            {
                // A null ActionResult produces an empty response in MVC, so a missing user gets a
                // blank page rather than a redirect.
                if (!UserExists())
                {
                    return null;
                }//检查用户是否存在        
                WorkAttendanceManager WorkAttendanceMan = new WorkAttendanceManager(base.CurrentUserInfo);
                if (!WorkAttendanceMan.HasAttendance())
                {
                    return Redirect2Action("NoSignPage");
                }//判断是否需要考勤
                // If the BaiDuMapKey setting is absent, the indexer yields null and ToString
                // throws, so the catch sends the user to the error page.
                ViewBag.MapKey = System.Configuration.ConfigurationManager.AppSettings["BaiDuMapKey"].ToString();//百度地图key
                ViewBag.SignNoteUrl = base.GetWeiXinUrl("SignNote");

                // The scheme is looked up by the current user's TypeID and becomes the view's
                // model.
                AttendanceSchemeInfo attendanceSchemeInfo= WorkAttendanceMan.GetUserAttendanceSchemeInfo(CurrentUserInfo.TypeID);               
                return View(attendanceSchemeInfo);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }


        /// <summary>
        /// 记录考勤信息
        /// </summary>
        /// <param name="attID"></param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult SignNote(int attID, double Second, WorkSignType SignType)
        {
            try
            {
                if (!UserExists())
                {
                    return null;
                }//检查用户是否存在        
                // The query values go to the view unchanged; only Second is also formatted for
                // display.
                ViewBag.attID = attID;
                ViewBag.Second = Second;
                ViewBag.SignType = SignType;
                ViewBag.WorkLeaveSignUrl = base.GetWeiXinUrl("WorkLeaveSign");
                ViewBag.ShowSecond = GetSecondToStr(Second);
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// Values under 60 are returned as the raw number, fractions and negatives included, e.g.
        /// 12.5 gives "12.5秒". Larger values are split into days, hours, minutes and seconds, and
        /// any zero part is omitted. For example, 3725 gives "1小时2分5秒" and 3600 gives "1小时".
        /// </summary>
        public string GetSecondToStr(Double scut)
        {
            if (scut < 60)
            {
                return scut + "秒";
            }
            TimeSpan ts = DateTime.Now.AddSeconds(scut) - DateTime.Now;
            String finalTime = "";
            if (ts.Days > 0)
            {
                finalTime = ts.Days + "天";
            }
            if (ts.Hours > 0)
            {
                finalTime += ts.Hours + "小时";
            }
            if (ts.Minutes > 0)
            {
                finalTime += ts.Minutes + "分";
            }
            if (ts.Seconds > 0)
            {
                finalTime += ts.Seconds + "秒";
            }
            return finalTime;
        }

        /// <summary>
        /// 无考勤记录提示窗口
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult NoSignPage()
        {
            try
            {
                if (!UserExists())
                {
                    return null;
                }//检查用户是否存在                                         
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }


        #endregion


        /// <summary>
        /// 请假管理数据列表
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult WorkLeaveList()
        {
            try
            {
                if (!UserExists())
                {
                    return null;
                }//检查用户是否存在                  

                ViewBag.WorkLeaveAddUrl = base.GetWeiXinUrl("AddWorkLeave");
                ViewBag.WorkLeaveDetailUrl = base.GetWeiXinUrl("WorkLeaveDetail");
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        [HttpPost]
        public ActionResult WorkLeaveDataList(WorkLeaveFileter filter)
        {
            try
            {
                // Paging values are copied to ViewBag so the list view can render pagination.
                ViewBag.PageIndex = filter.PageIndex;
                ViewBag.PageSize = filter.PageSize;
                // Whatever the client posted, the query is forced to the MyTask flow and to
                // records created by the current user.
                filter.FlowType = FlowType.MyTask;
                filter.CreateTypeID = CurrentUserInfo.TypeID;

                WorkLeaveManager mgr = new WorkLeaveManager(base.CurrentUserInfo);
                return View(mgr.GetListData(filter));
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

    }
}
