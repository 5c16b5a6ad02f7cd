/*
 * Serves the WeiXin work-summary and schedule pages. Each "Own" action (day, week, month, quarter
 * and year) packs its period type, target date and creator type into parameter pairs and redirects
 * to TaskViewer. Each task "Other" action instead builds a decoded TaskViewer URL into ViewBag.Url
 * and renders its own view. The schedule actions first run CheckScheduleRight, which throws when
 * the user lacks the right, and then either redirect to ScheduleList or render a view carrying the
 * ScheduleDetail URL. Most actions follow one order: a UserExists check that returns null, then
 * parameter building, with any exception, including the right-check one, turned into an error-page
 * redirect that carries its message.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using ZalvoLio.Model;
using ZalvoLio.Common;
using ZalvoLio.Business.MyTask;
using ZalvoLio.Common.Web;
using ZalvoLio.PubBusiness.RightManage;
using ZalvoLio.Frame.Const;
using ZalvoLio.PubBusiness.ProductModules;

namespace ZalvoLio.Web.Controllers
{
    public partial class WeiXinApp_MyTaskController : ZalvoLio.WeiXinWeb.CRMWeiXinAppBaseController
    {        
        #region 月

        /// <summary>
        /// 月工作总结--自己的
        /// </summary>
        /// <returns></returns>
        public ActionResult TaskMonthOwn(DateTime? TargetDate, DateTime? olddate, string creatortypeid)
        {
            try
            {
                // Without a current user the action stops here; MVC turns a null ActionResult into
                // an empty response, so nothing renders and no redirect happens.
                if (!this.UserExists())
                {
                    return null;
                }

                // TargetDate is sent as "yyyy-MM-dd" text with the time dropped, so two requests
                // on the same day at different hours send the same string, and null stays null;
                // olddate goes through as the raw DateTime?; a null, empty or whitespace
                // creatortypeid falls back to the current user's TypeID, so TaskViewer always
                // receives a creator type.
                List<KeyValuePair<string, object>> urlParameterList = new List<KeyValuePair<string, object>> {
                    new KeyValuePair<string, object>("TaskType", TaskType.Month),
                    new KeyValuePair<string, object>("TargetDate", TargetDate == null ? null : TargetDate.Value.ToString("yyyy-MM-dd")),
                    new KeyValuePair<string, object>("olddate", olddate),
                    new KeyValuePair<string, object>("creatortypeid", string.IsNullOrWhiteSpace(creatortypeid) ? CurrentUserInfo.TypeID : creatortypeid)
                };

                // Redirect2Action gets the target action name and the pairs; the day, week, month,
                // quarter and year Own actions differ only in the TaskType placed first.
                return Redirect2Action("TaskViewer", urlParameterList);
            }
            catch (Exception exp)
            {
                // Exceptions are not rethrown to MVC; only the message text is passed on to the
                // error page.
                return RedirectToErrorPage(exp.Message);
            }
        }

        #endregion

        #region 年

        /// <summary>
        /// 年工作总结--自己的
        /// </summary>
        /// <returns></returns>
        public ActionResult TaskYearOwn(DateTime? TargetDate, DateTime? olddate, string creatortypeid)
        {
            try
            {
                if (!this.UserExists())
                {
                    return null;
                }

                // Same pairs as TaskMonthOwn, with TaskType.Year as the only difference.
                List<KeyValuePair<string, object>> urlParameterList = new List<KeyValuePair<string, object>> {
                    new KeyValuePair<string, object>("TaskType", TaskType.Year),
                    new KeyValuePair<string, object>("TargetDate", TargetDate == null ? null : TargetDate.Value.ToString("yyyy-MM-dd")),
                    new KeyValuePair<string, object>("olddate", olddate),
                    new KeyValuePair<string, object>("creatortypeid", string.IsNullOrWhiteSpace(creatortypeid) ? CurrentUserInfo.TypeID : creatortypeid)
                };

                return Redirect2Action("TaskViewer", urlParameterList);
            }
            catch (Exception exp)
            {
                return RedirectToErrorPage(exp.Message);
            }
        }

        #endregion

        #region 季度
        /// <summary>
        /// 季度工作总结--自己的
        /// </summary>
        /// <returns></returns>
        public ActionResult TaskQuarterOwn(DateTime? TargetDate, DateTime? olddate, string creatortypeid)
        {
            try
            {
                if (!this.UserExists())
                {
                    return null;
                }

                // Same pairs as TaskMonthOwn, with TaskType.Quarter as the only difference.
                List<KeyValuePair<string, object>> urlParameterList = new List<KeyValuePair<string, object>> {
                    new KeyValuePair<string, object>("TaskType", TaskType.Quarter),
                    new KeyValuePair<string, object>("TargetDate", TargetDate == null ? null : TargetDate.Value.ToString("yyyy-MM-dd")),
                    new KeyValuePair<string, object>("olddate", olddate),
                    new KeyValuePair<string, object>("creatortypeid", string.IsNullOrWhiteSpace(creatortypeid) ? CurrentUserInfo.TypeID : creatortypeid)
                };

                return Redirect2Action("TaskViewer", urlParameterList);
            }
            catch (Exception exp)
            {
                return RedirectToErrorPage(exp.Message);
            }
        }
        #endregion

        #region 周
        /// <summary>
        /// 周工作总结--自己的列表
        /// </summary>
        /// <returns></returns>
        public ActionResult TaskWeekOwn(DateTime? TargetDate, DateTime? olddate, string creatortypeid)
        {
            try
            {
                if (!this.UserExists())
                {
                    return null;
                }

                // Same pairs as TaskMonthOwn, with TaskType.Week as the only difference.
                List<KeyValuePair<string, object>> urlParameterList = new List<KeyValuePair<string, object>> {
                    new KeyValuePair<string, object>("TaskType", TaskType.Week),
                    new KeyValuePair<string, object>("TargetDate", TargetDate == null ? null : TargetDate.Value.ToString("yyyy-MM-dd")),
                    new KeyValuePair<string, object>("olddate", olddate),
                    new KeyValuePair<string, object>("creatortypeid", string.IsNullOrWhiteSpace(creatortypeid) ? CurrentUserInfo.TypeID : creatortypeid)
                };

                return Redirect2Action("TaskViewer", urlParameterList);
            }
            catch (Exception exp)
            {
                return RedirectToErrorPage(exp.Message);
            }
        }

        /// <summary>
        /// 周工作总结--同事的列表
        /// </summary>
        /// <returns></returns>
        public ActionResult TaskWeekOther()
        {
            try
            {
                if (!this.UserExists())
                {
                    return null;
                }

                // Values here are strings: TaskType.Week.ToString() gives the member name "Week",
                // targetDate is null and typeid is empty, so no date or creator type is fixed in
                // advance; the keys are lower-case, unlike the Own actions.
                List<KeyValuePair<string, string>> urlParameterList = new List<KeyValuePair<string, string>> {
                    new KeyValuePair<string, string>("taskType", TaskType.Week.ToString()),
                    new KeyValuePair<string, string>("targetDate", null),
                    new KeyValuePair<string, string>("typeid", "")
                };

                // GetWeiXinUrl builds the URL from the action name and pairs;
                // HttpUtility.UrlDecode then reverses percent-encoding, e.g. %2F back to / and +
                // to a space, so the view gets readable text.
                ViewBag.Url = HttpUtility.UrlDecode(GetWeiXinUrl("TaskViewer", urlParameterList));

                // Renders the view named after this action, which is handed the URL through
                // ViewBag.Url.
                return View();
            }
            catch (Exception exp)
            {
                return RedirectToErrorPage(exp.Message);
            }
        }
        #endregion

        #region 日

        /// <summary>
        /// 日工作总结--自己的
        /// </summary>
        /// <returns></returns>
        public ActionResult TaskDayOwn(DateTime? TargetDate, DateTime? olddate, string creatortypeid)
        {
            try
            {
                if (!this.UserExists())
                {
                    return null;
                }

                // Same pairs as TaskMonthOwn, with TaskType.Day as the only difference.
                List<KeyValuePair<string, object>> urlParameterList = new List<KeyValuePair<string, object>> {
                    new KeyValuePair<string, object>("TaskType", TaskType.Day),
                    new KeyValuePair<string, object>("TargetDate", TargetDate == null ? null : TargetDate.Value.ToString("yyyy-MM-dd")),
                    new KeyValuePair<string, object>("olddate", olddate),
                    new KeyValuePair<string, object>("creatortypeid", string.IsNullOrWhiteSpace(creatortypeid) ? CurrentUserInfo.TypeID : creatortypeid)
                };

                return Redirect2Action("TaskViewer", urlParameterList);
            }
            catch (Exception exp)
            {
                return RedirectToErrorPage(exp.Message);
            }
        }

        #endregion

        #region 月

        /// <summary>
        /// 月工作总结--同事的列表
        /// </summary>
        /// <returns></returns>
        public ActionResult TaskMonthOther()
        {
            try
            {
                if (!this.UserExists())
                {
                    return null;
                }

                // Same construction as TaskWeekOther, with "Month" as the task type name.
                List<KeyValuePair<string, string>> urlParameterList = new List<KeyValuePair<string, string>> {
                    new KeyValuePair<string, string>("taskType", TaskType.Month.ToString()),
                    new KeyValuePair<string, string>("targetDate", null),
                    new KeyValuePair<string, string>("typeid", "")
                };

                // Decoded for the same reason as in TaskWeekOther.
                ViewBag.Url = HttpUtility.UrlDecode(GetWeiXinUrl("TaskViewer", urlParameterList));

                return View();
            }
            catch (Exception exp)
            {
                return RedirectToErrorPage(exp.Message);
            }
        }

        #endregion

        #region 日

        /// <summary>
        /// 日工作总结--同事的列表
        /// </summary>
        /// <returns></returns>
        public ActionResult TaskDayOther()
        {
            try
            {
                if (!this.UserExists())
                {
                    return null;
                }

                // Same construction as TaskWeekOther, with "Day" as the task type name.
                List<KeyValuePair<string, string>> urlParameterList = new List<KeyValuePair<string, string>> {
                    new KeyValuePair<string, string>("taskType", TaskType.Day.ToString()),
                    new KeyValuePair<string, string>("targetDate", null),
                    new KeyValuePair<string, string>("typeid", "")
                };

                ViewBag.Url = HttpUtility.UrlDecode(GetWeiXinUrl("TaskViewer", urlParameterList));

                return View();
            }
            catch (Exception exp)
            {
                return RedirectToErrorPage(exp.Message);
            }
        }

        #endregion

        #region 日程

        /// <summary>
        /// 选择日程模板
        /// </summary>
        public ActionResult ScheduleSign(CoObjectTypeInfo coObjectType)
        {
            // The CoObjectTypeInfo instance is used as route values, so its public properties
            // become parameters of ScheduleTemplateChoose; unlike the other actions, this one has
            // no user check and no try block.
            return RedirectToAction("ScheduleTemplateChoose", coObjectType);
        }

        /// <summary>
        /// Throws when the user may not use schedules; callers run it inside their try block, so
        /// the thrown message ends up on the error page.
        /// </summary>
        private void CheckScheduleRight()
        {
            //添加日程权限校验
            RightManager rightManage = new RightManager(CurrentUserInfo);
            Hashtable rights = rightManage.GetAllModuleViewRights2();
            // Starts from the CallCenterModule view right: the value stored under that enum name
            // is cast to bool, and a missing key counts as false.
            bool hasRight1 = rights.ContainsKey(RightModuleViewType.CallCenterModule.ToString()) ? (bool)rights[RightModuleViewType.CallCenterModule.ToString()] : false;
            // Then requires the Schedule module among those enabled for the user's TypeID: if it
            // is present, admins pass regardless and other users need the call-center right; if it
            // is absent, everyone fails. E.g. an admin without the call-center right passes when
            // Schedule is enabled, while a non-admin with the right fails when it is not.
            hasRight1 = ModuleValidateManager.Instance.ModulesOfHasRight(CurrentUserInfo.TypeID).Contains(SoftWareMoudle.Schedule) ? CurrentUserInfo.IsAdmin || hasRight1 : false;

            if (!hasRight1)
            {
                // Callers pass this message text to the error page unchanged.
                throw new Exception("您无日程权限");
            }
        }


        /// <summary>
        /// 日程视图界面--自己的
        /// </summary>
        /// <returns></returns>
        public ActionResult ScheduleOwn(DateTime? scheduleDate)
        {
            try
            {
                if (!this.UserExists())
                {
                    return null;
                }

                // Runs after the user check and before any parameters are built, so a user without
                // the right never reaches ScheduleList.
                CheckScheduleRight();

                // The range value self is what separates this from ScheduleOwnForTome;
                // scheduleDate passes through unformatted and may be null.
                List<KeyValuePair<string, object>> urlParameterList = new List<KeyValuePair<string, object>> {
                    new KeyValuePair<string, object>("rangeType",  ScheduleViewRangeType.self),
                    new KeyValuePair<string, object>("scheduleDate", scheduleDate)
                };

                return Redirect2Action("ScheduleList", urlParameterList);
            }
            catch (Exception exp)
            {
                return RedirectToErrorPage(exp.Message);
            }
        }

        /// <summary>
        /// 日程视图界面--相关的
        /// </summary>
        /// <returns></returns>
        public ActionResult ScheduleOwnForTome(DateTime? scheduleDate)
        {
            try
            {
                if (!this.UserExists())
                {
                    return null;
                }

                // Same right check as ScheduleOwn, made before the PublicAndToMe range is sent.
                CheckScheduleRight();

                // PublicAndToMe is the only difference from ScheduleOwn's parameters.
                List<KeyValuePair<string, object>> urlParameterList = new List<KeyValuePair<string, object>> {
                    new KeyValuePair<string, object>("rangeType",  ScheduleViewRangeType.PublicAndToMe),
                    new KeyValuePair<string, object>("scheduleDate", scheduleDate)
                };

                return Redirect2Action("ScheduleList", urlParameterList);
            }
            catch (Exception exp)
            {
                return RedirectToErrorPage(exp.Message);
            }
        }


        /// <summary>
        /// 日程视图界面--同事的
        /// </summary>
        /// <returns></returns>
        public ActionResult ScheduleOther()
        {
            try
            {
                if (!this.UserExists())
                {
                    return null;
                }

                // The right is checked even though this action only renders a view and loads no
                // schedule data here.
                CheckScheduleRight();

                // Unlike the task Other actions, this URL is built without parameters and is not
                // URL-decoded before it goes to the view.
                ViewBag.ScheduleUrl = GetWeiXinUrl("ScheduleDetail");

                return View();
            }
            catch (Exception exp)
            {
                return RedirectToErrorPage(exp.Message);
            }
        }

        #endregion

        /// <summary>
        /// 任务打分时获取员工最近的日程安排
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ActionResult RecentlyScheduleView(DateTime scheduleDate, string employees)
        {
            // No UserExists or schedule right check runs here; because scheduleDate is not
            // nullable, a post without it fails in MVC binding before this try block is entered.
            try
            {
                // employees is passed on as the raw posted string; the manager is built for the
                // current user and returns the EmployeeInfo list that becomes the view model.
                List<EmployeeInfo> employeeList = new TaskAssessScoreManager(base.CurrentUserInfo).GetRecentlySchedule(scheduleDate, employees);

                return View(employeeList);
            }
            catch (Exception exp)
            {
                // A failed POST still answers with a redirect to the error page rather than an
                // error status.
                return RedirectToErrorPage(exp.Message);
            }
        }
    }
}
