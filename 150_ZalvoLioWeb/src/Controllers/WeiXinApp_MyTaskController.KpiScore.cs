/*
 * Controller actions that back a set of task pages in the WeiXin app: KPI scoring, a score log, a
 * month calendar for picking dates, a schedule result page and a sign-in detail page. Each action
 * fills ViewBag with values the view needs and returns that view. Any exception is caught and its
 * message is passed to RedirectToErrorPage. The actions that check UserExists return null when it
 * fails, which MVC treats as an empty result.
 */
using System;
using System.Web.Mvc;
using System.Collections.Generic;
using System.Web;

using ZalvoLio.Model;
using ZalvoLio.Business.MyTask;
using System.Configuration;
namespace ZalvoLio.Web.Controllers
{
    public partial class WeiXinApp_MyTaskController : ZalvoLio.WeiXinWeb.CRMWeiXinAppBaseController
    {
        /// <summary>
        /// The scheme is fetched first because its ScorePattern is an input to the score lookup. If
        /// that lookup returns null, reading ScorePattern throws and the user lands on the error
        /// page.
        /// </summary>
        public ActionResult KpiScore(KPIScoreDetailInfo scoreDetail)
        {
            try
            {
                if (!this.UserExists()) return null;

                ViewBag.MyTaskDetailUrl = GetWeiXinUrl("TaskViewer", null);

                TaskAssessSchemeInfo schemeInfo = new TaskAssessSchemeManager(this.CurrentUserInfo).GetTaskAssessSchemeInfo(scoreDetail.KPITypeID, scoreDetail.CreatorTypeID);

                // KPISourceType arrives as a number and is cast to TaskAssessType to select which
                // KPI list the scheme returns.
                ViewBag.KPIItemList = new TaskAssessSchemeManager(this.CurrentUserInfo).GetSchemeKPIList(scoreDetail.KPITypeID, (TaskAssessType)scoreDetail.KPISourceType,scoreDetail.CreatorTypeID);
                ViewBag.Score = new TaskAssessScoreManager(this.CurrentUserInfo).GetKpiScore(scoreDetail.TargetDate, scoreDetail.CreatorTypeID, scoreDetail.KPITypeID, scoreDetail.TaskType, schemeInfo.ScorePattern);
                ViewBag.ScorePattern =schemeInfo.ScorePattern;
                return View(scoreDetail);
            }
            catch (Exception e)
            {
                return RedirectToErrorPage(e.Message);
            }
        }

        public ActionResult ScoreLog(string taskTypeID, string kpiTypeID, DateTime? targetDate, TaskType taskType, string taskCreatorTypeID)
        {
            try
            {
                if (!this.UserExists()) return null;

                TaskAssessSchemeManager manager = new TaskAssessSchemeManager(this.CurrentUserInfo);

                string parentID = string.Empty;
                // Picks the ParentID that the KPI items are filtered on. Any task type not listed
                // falls back to the same value as Day.
                switch (taskType)
                {
                    case TaskType.Day:
                        parentID = "001001";
                        break;
                    case TaskType.Week:
                        parentID = "001002";
                        break;
                    case TaskType.Month:
                        parentID = "001003";
                        break;
                    default:
                        parentID = "001001";
                        break;
                }

                // Only items under the chosen parent are kept. If none match, the view receives an
                // empty list rather than an error.
                List<TaskAssessKPIItemInfo> list = manager.GetSchemeKPIList(kpiTypeID, taskCreatorTypeID).List
                                                                .FindAll(p => p.ParentID == parentID);
                ViewBag.ScorePattern = manager.GetTaskAssessSchemeInfo(kpiTypeID, taskCreatorTypeID).ScorePattern;
                ViewBag.TaskTypeID = taskTypeID;
                ViewBag.TargetDate = targetDate;
                ViewBag.KPITypeID = kpiTypeID;
                ViewBag.TaskCreatorTypeID = taskCreatorTypeID;
                ViewBag.TaskType = taskType;
                return View(list);
            }
            catch (Exception e)
            {
                return RedirectToErrorPage(e.Message);
            }
        }

        public ActionResult SelectDateView(DateTime? targetDate, TaskType taskType)
        {
            try
            {
                // With no date supplied, today is translated by the task type, so the calendar
                // opens on the current day, week or month.
                if (targetDate == null)
                {
                    targetDate = MyTaskManager.TaskDateTranslate(taskType, DateTime.Today);
                }

                // The grid is built around the Month translation of the target date, whatever the
                // task type. The lines below treat AddMonths(1).AddDays(-1) from this date as the
                // last day of the month.
                DateTime startDate = MyTaskManager.TaskDateTranslate(TaskType.Month,targetDate.Value);

                DateTime gridStartDate = startDate;
                DateTime gridEndDate = startDate;
                // DayOfWeek counts from Sunday as 0, so this steps back to the Sunday on or before
                // startDate. For example, a Wednesday (3) moves back 3 days. The grid therefore
                // opens on a Sunday.
                gridStartDate = startDate.AddDays(0 - (int)startDate.DayOfWeek);
                // Moves the last day forward to the Saturday on or after it. For example, a
                // Thursday (4) gains 2 days. Together with the Sunday start, the grid covers whole
                // weeks.
                gridEndDate = startDate.AddMonths(1).AddDays(-1).AddDays(6 - (int)startDate.AddMonths(1).AddDays(-1).DayOfWeek);

                ViewBag.StartDate = gridStartDate;
                ViewBag.EndDate = gridEndDate;
                ViewBag.TargetDate = targetDate;
                ViewBag.TaskType = taskType;
                return View();
            }
            catch (Exception e)
            {
                return RedirectToErrorPage(e.Message);
            }
        }


        public ActionResult ScheduleResultOperation(string typeId,bool isLocation=false)
        {
            try
            {
                ViewBag.ScheduleTypeId = typeId;
                ViewBag.isLocation = isLocation;
                // This action skips the user check. If the BaiDuMapKey setting is missing, the
                // indexer yields null, ToString throws, and the catch redirects to the error page.
                ViewBag.MapKey = ConfigurationManager.AppSettings["BaiDuMapKey"].ToString();
                return View();
            }
            catch (Exception e)
            {
                return RedirectToErrorPage(e.Message);
            }

        }

        public ActionResult SignInDetail(int typeId)
        {
            try
            {
                if (!this.UserExists()) return null;
                // Tells the view whether the Customer module is valid for the current user's
                // TypeID, so the page can enable or hide the parts that depend on it.
                ViewBag.EnabledKH =ZalvoLio.PubBusiness.ProductModules.ModuleValidateManager.Instance.IsValid(ZalvoLio.Frame.Const.SoftWareMoudle.Customer, CurrentUserInfo.TypeID);
                ViewBag.CurrentUserInfoTypeID = CurrentUserInfo.TypeID;
                // The sign-in record for typeId becomes the view's model.
                return View(new SignInManager(this.CurrentUserInfo).GetSignIn(typeId));
            }
            catch (Exception e)
            {
                return RedirectToErrorPage(e.Message);
            }

        }
    }
}
