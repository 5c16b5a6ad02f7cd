/*
 * Serves mobile pages for a team's weekly schedule and for signing in and out. TeamWeekTask turns
 * a target date, plus an optional week number and week offset, into a seven-day range starting on
 * a Sunday. It puts that range and the URL-decoded text fields into the task filter, fetches one
 * page of ten team tasks, and builds previous and next links. Login shows the sign-in view with
 * the configured company name. RemoveLogin logs the sign-out and clears per-user state before
 * abandoning the session, and LoginOut only renders a view.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using ZalvoLio.Model;
using ZalvoLio.BLL;
using ZalvoLio.Frame.Configuration;
using ZalvoLio.Web.Models;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;

namespace ZalvoLio.Web.Controllers
{
    public partial class MobileController : MobileBaseController
    {
        #region 小组周日程安排

        public ActionResult TeamWeekTask(MyTaskFilter filter, int pageIndex, int? interval, int? week, DateTime targetDate)
        {
            try
            {
                DateTime StartDate = targetDate;
                DateTime EndDate = targetDate;
                // When week is given, targetDate first moves to the date returned by
                // DateTimeExt.FirstSundayDate and then forward (week - 1) * 7 days, so week 3
                // lands 14 days after that date.
                if (week != null)
                {
                    targetDate = DateTimeExt.FirstSundayDate(targetDate);
                    targetDate = targetDate.AddDays((week.Value - 1) * 7);
                }
                // The interval is applied after the week step and in whole weeks, so a negative
                // value goes back; interval -1 moves targetDate 7 days earlier.
                if (interval != null)
                {
                    targetDate = targetDate.AddDays(interval.Value * 7);
                }
                // The range runs from the Sunday returned for the adjusted targetDate through the
                // sixth day after it.
                StartDate = DateTimeExt.SundayDate(targetDate);
                EndDate = StartDate.AddDays(6);

                ViewBag.week = DateTimeExt.CurrentWeek(targetDate);
                ViewBag.TargetDate = targetDate.ToString("yyyy-MM-dd");
                ViewBag.StartDate = StartDate.ToString("yyyy-MM-dd");
                ViewBag.EndDate = EndDate.ToString("yyyy-MM-dd");

                int pageSize = 10;

                filter.TaskStyle = (int)TaskType.我的周日程安排;
                filter.StartCreateDate = StartDate;
                filter.EndCreateDate = EndDate;
                filter.Keywords = string.IsNullOrEmpty(filter.Keywords) ? string.Empty : Server.UrlDecode(filter.Keywords);
                filter.ExcutorName = string.IsNullOrEmpty(filter.ExcutorName) ? string.Empty : Server.UrlDecode(filter.ExcutorName);
                filter.CreatorName = string.IsNullOrEmpty(filter.CreatorName) ? string.Empty : Server.UrlDecode(filter.CreatorName);

                ListAndTotalCount<MyTaskBaseInfo> list = new TeamTaskManager().GetTeamTaskList(filter, pageIndex, pageSize, string.Empty);

                ViewBag.PersonalGroup = new CommonPersonalGroupManager().GetList(CommonPersonalGroupType.小组周日程安排);
                ViewBag.GroupID = filter.GroupID;


                // The links carry only targetDate, pageIndex and GroupID, so keywords, names, week
                // and interval are not passed to other pages. pageIndex - 1 is built even when
                // pageIndex is the first page.
                MobilePagerModel pagerModel = new MobilePagerModel
                {
                    TotalCount = list.TotalCount,
                    PageIndex = pageIndex,
                    PageSize = pageSize,
                    PreviousURL = ResourceRef.Url("~/m/Task/TeamWeekTask/")
                                + "?targetDate=" + ViewBag.TargetDate + "&pageIndex=" + (pageIndex - 1).ToString()
                                + "&GroupID=" + filter.GroupID,
                    NextURL = ResourceRef.Url("~/m/Task/TeamWeekTask/")
                                + "?targetDate=" + ViewBag.TargetDate + "&pageIndex=" + (pageIndex + 1).ToString()
                                + "&GroupID=" + filter.GroupID,
                };
                ViewBag.PagerModel = pagerModel;
                return View(list);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        #endregion

        public ActionResult Login()
        {
            ViewBag.CompanyName = ConfigBuilder.Create<SystemConfigInfo>(true).CorpName;
            return View();
        }

        [HttpPost]
        public ActionResult RemoveLogin()
        {
            try
            {
                // The log entry is written first, then per-user state keyed by TypeID is cleared
                // before Session.Abandon. Any exception is swallowed, so the redirect to the
                // mobile login page always runs.
                LogInfoManager.Singleton.AddLog(ZalvoLio.Model.LogAction.LoginOut, ZalvoLio.Model.CrmBizObjectType.首页, "注销");
                string TypeID = CurrentUserInfo.TypeID;
                new TopicPwdContainer(TypeID).Destroy();
                new OnlineUserManager().Remove(TypeID);
                PersonalManager.Configs.Remove(TypeID);
                Session.Abandon();
            }
            catch { }
            return Redirect(ResourceRef.Url("~/m/Login/"));
        }

        [HttpGet]
        public ActionResult LoginOut()
        {
            return View();
        }
    }
}
