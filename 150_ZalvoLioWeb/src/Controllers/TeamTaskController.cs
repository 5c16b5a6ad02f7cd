/*
 * Serves the team task pages. Each GET action works out a period (year, quarter, month, week or
 * day), stores the period's bounds and the current user's edit and delete rights in ViewBag, and
 * renders a view. The POST action with the same name receives a MyTaskFilter from that page, fixes
 * its TaskStyle to the period, URL-decodes its text fields and returns one page of rows from
 * TeamTaskManager as JSON. A second group builds the team work summary, whose items are filtered
 * by the software modules the user's type has rights to, plus inspection report, examinee and
 * group-member actions. GET failures go to RedirectToErrorPage with the exception message, while
 * POST failures are handed to CrmJson, and every action creates its own manager objects, so no
 * state is kept on the controller between requests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.EnterpriseLibrary.Logging;
using System.Data;
using System.IO;
using Newtonsoft.Json;
using ZalvoLio.Frame.Const;
using ZalvoLio.Frame;
using ZalvoLio.DAL;
using ZalvoLio.BLL;
using ZalvoLio.Model;
using ZalvoLio.Frame.Configuration;
using System.Web.Mvc;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.ProductModules;
using ZalvoLio.CheckAndSign;
using DoddleReport;
namespace ZalvoLio.Web.Controllers
{
    public class TeamTaskController : MyTaskBaseController
    {
        #region 团队目标

        /// <summary>
        /// 团队包含的所有目标
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult AllWork()
        {
            // Renders the view named after the action, with no model and no ViewBag values set.
            return View();
        }

        /// <summary>
        /// 团队年目标界面
        /// </summary>
        /// <param name="year"></param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult Year(int? yearinterval, int? year)
        {
            // Any exception below ends on the error page rather than propagating, including the
            // one DateTime throws for a year outside 1 to 9999.
            try
            {
                RightManager rmBLL = new RightManager();
                // Every team page in this controller reads the rights for RightModuleOpType.MyTaskOper,
                // whichever period it shows. The edit and delete flags are therefore the same
                // across year, quarter, month, week, day and event pages.
                OperationRightType right = rmBLL.GetOperationRight(RightModuleOpType.MyTaskOper, "");

                // Each flag tests one bit of the combined rights value and is stored as the
                // lowercase text "true" or "false" rather than a bool. For example, a right
                // holding EditSelf and DelAll gives EditSelf "true", EditAll "false", DeleteSelf
                // "false" and DeleteAll "true".
                ViewBag.EditSelf = ((right & OperationRightType.EditSelf) == OperationRightType.EditSelf).ToString().ToLower();
                ViewBag.EditAll = ((right & OperationRightType.EditAll) == OperationRightType.EditAll).ToString().ToLower();
                ViewBag.DeleteSelf = ((right & OperationRightType.DelSelf) == OperationRightType.DelSelf).ToString().ToLower();
                ViewBag.DeleteAll = ((right & OperationRightType.DelAll) == OperationRightType.DelAll).ToString().ToLower();
                ViewBag.curUserTypeID = CurrentUserInfo.TypeID;
                // Without a year parameter, the current calendar year is used.
                if (year != null)
                {
                    ViewBag.Year = year.Value;
                }
                else
                    ViewBag.Year = DateTime.Now.Year;
                
                // ViewBag is dynamic, so += adds the offset to the int already stored. An interval
                // of -1 moves the page one year back, and +2 moves it two years forward.
                if (yearinterval != null)
                    ViewBag.Year += yearinterval.Value;

                // The range covers the whole year. It starts on January 1, and adding one year
                // then subtracting one day lands on December 31 of the same year.
                DateTime mindt = new DateTime(ViewBag.Year, 1, 1);
                DateTime maxdt = mindt.AddYears(1).AddDays(-1);
                ViewBag.mindt = mindt;
                ViewBag.maxdt = maxdt;
                return View();
            }
            catch (Exception exp)
            {
                return RedirectToErrorPage(exp.Message);
            }
        }

        [CrmHandleError]
        [HttpPost]
        public ActionResult Year(MyTaskFilter filter, int pageIndex, int pageSize)
        {
            try
            {
                // Overwrites whatever TaskStyle the client posted, so this endpoint lists only
                // team year tasks whatever the filter says.
                filter.TaskStyle = (int)TaskType.TeamYear;//此条件固定
                // The three text fields arrive URL-encoded from the page. Null or empty values
                // become string.Empty, so the manager never receives null for them.
                filter.Keywords = string.IsNullOrEmpty(filter.Keywords) ? string.Empty : Server.UrlDecode(filter.Keywords);
                filter.ExcutorName = string.IsNullOrEmpty(filter.ExcutorName) ? string.Empty : Server.UrlDecode(filter.ExcutorName);
                filter.CreatorName = string.IsNullOrEmpty(filter.CreatorName) ? string.Empty : Server.UrlDecode(filter.CreatorName);
                // Every GetTeamTaskList call in this controller passes string.Empty as its last
                // argument. The result holds one page of rows together with the total count.
                ListAndTotalCount<MyTaskBaseInfo> result = new TeamTaskManager().GetTeamTaskList(filter, pageIndex, pageSize, string.Empty);
                return CrmJson(result);
            }
            catch (Exception exp)
            {
                // Unlike the GET action, an error here goes back through CrmJson as the response
                // body, not to the error page.
                return CrmJson(exp);
            }
        }
        #endregion

        #region 团队月目标
        [HttpGet]
        public ActionResult Month(int? interval, int? year, int? month)
        {
            try
            {

                // The same four rights flags as the year page, built the same way.
                RightManager rmBLL = new RightManager();
                OperationRightType right = rmBLL.GetOperationRight(RightModuleOpType.MyTaskOper, "");
                ViewBag.EditSelf = ((right & OperationRightType.EditSelf) == OperationRightType.EditSelf).ToString().ToLower();
                ViewBag.EditAll = ((right & OperationRightType.EditAll) == OperationRightType.EditAll).ToString().ToLower();
                ViewBag.DeleteSelf = ((right & OperationRightType.DelSelf) == OperationRightType.DelSelf).ToString().ToLower();
                ViewBag.DeleteAll = ((right & OperationRightType.DelAll) == OperationRightType.DelAll).ToString().ToLower();
                ViewBag.curUserTypeID = CurrentUserInfo.TypeID;


                // If either year or month is missing, both are ignored and the first of the
                // current month is used. A request carrying only a year therefore still opens on
                // this month.
                DateTime dt;
                if (year != null && month != null)
                    dt = new DateTime(year.Value, month.Value, 1);
                else
                    dt = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);

                // AddMonths handles the year change. Month 12 with interval 1 becomes month 1 of
                // the next year, and month 1 with interval -1 becomes month 12 of the year before.
                if (interval != null)
                    dt = dt.AddMonths(interval.Value);

                // Year and Month are read back from the shifted date, not from the parameters, so
                // they always describe the month actually shown.
                ViewBag.Year = dt.Year;
                ViewBag.Month = dt.Month;
                ViewBag.mindt = dt;
                // The range ends on the last day of the month. For month 2 of a non-leap year,
                // adding a month gives the 1st of month 3, and subtracting a day gives the 28th.
                ViewBag.maxdt = dt.AddMonths(1).AddDays(-1);
                return View();
            }
            catch (Exception exp)
            {
                return RedirectToErrorPage(exp.Message);
            }
        }

        /// <summary>
        /// 异步请求月目标数据，填充区域
        /// </summary>
        /// <returns></returns>
        [CrmHandleError]
        [HttpPost]
        public ActionResult Month(MyTaskFilter filter, int pageIndex, int pageSize)
        {
            try
            {
                // Fixed to TeamMonth whatever the client posted; the text fields are then decoded
                // as on the year endpoint.
                filter.TaskStyle = (int)TaskType.TeamMonth;//此条件固定
                filter.Keywords = string.IsNullOrEmpty(filter.Keywords) ? string.Empty : Server.UrlDecode(filter.Keywords);
                filter.ExcutorName = string.IsNullOrEmpty(filter.ExcutorName) ? string.Empty : Server.UrlDecode(filter.ExcutorName);
                filter.CreatorName = string.IsNullOrEmpty(filter.CreatorName) ? string.Empty : Server.UrlDecode(filter.CreatorName);
                ListAndTotalCount<MyTaskBaseInfo> result = new TeamTaskManager().GetTeamTaskList(filter, pageIndex, pageSize, string.Empty);
                return CrmJson(result);
            }
            catch (Exception exp)
            {
                return CrmJson(exp);
            }
        }
        #endregion

        /// <summary>
        /// 团队周目标视图
        /// </summary>
        /// <param name="year"></param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult Week(int? interval, int? year, int? month, int? week)
        {
            try
            {
                // All three of year, month and week are needed to pick a week. Otherwise the page
                // starts from today, moved by SundayDate.
                DateTime dt;
                if (year != null && month != null && week != null)
                {
                    dt = new DateTime(year.Value, month.Value, 1);
                    // Week numbers count from the date FirstSundayDate returns for that month.
                    // Week 1 is that date itself, and week 3 is 14 days later. Nothing clamps the
                    // week, so a large number simply lands in a later month.
                    dt = dt.FirstSundayDate();
                    dt = dt.AddDays((week.Value - 1) * 7);
                }
                else
                {
                    dt = DateTime.Now;
                    dt = dt.SundayDate();
                }

                // Each interval step is seven days, so -1 shows the previous week. The year and
                // month then follow from the shifted date.
                if (interval != null)
                    dt = dt.AddDays(interval.Value * 7);

                
                // Here the rights are read after the date work, but the flags are computed exactly
                // as on the other period pages.
                RightManager rmBLL = new RightManager();
                OperationRightType right = rmBLL.GetOperationRight(RightModuleOpType.MyTaskOper, "");
                ViewBag.EditSelf = ((right & OperationRightType.EditSelf) == OperationRightType.EditSelf).ToString().ToLower();
                ViewBag.EditAll = ((right & OperationRightType.EditAll) == OperationRightType.EditAll).ToString().ToLower();
                ViewBag.DeleteSelf = ((right & OperationRightType.DelSelf) == OperationRightType.DelSelf).ToString().ToLower();
                ViewBag.DeleteAll = ((right & OperationRightType.DelAll) == OperationRightType.DelAll).ToString().ToLower();
                ViewBag.curUserTypeID = CurrentUserInfo.TypeID;


                // Year, Month and Week all come from the start date. A week that begins in one
                // month and ends in the next is therefore reported under the month it begins in.
                ViewBag.Year = dt.Year;
                ViewBag.Month = dt.Month;
                ViewBag.Week = dt.CurrentWeek();
                ViewBag.mindt = dt;
                // The range is seven days inclusive: the start date plus six.
                ViewBag.maxdt = dt.AddDays(6);

                // Unlike the year, month and quarter pages, this view receives an ActionConfigInfo
                // model built by ConfigBuilder.Create.
                return View(ConfigBuilder.Create<ActionConfigInfo>(true));
            }
            catch (Exception exp)
            {
                return RedirectToErrorPage(exp.Message);
            }
        }

        /// <summary>
        /// 异步请求周目标数据，填充区域
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [CrmHandleError]
        public ActionResult Week(MyTaskFilter filter, int pageIndex, int pageSize)
        {
            try
            {
                // Fixed to TeamWeek whatever the client posted.
                filter.TaskStyle = (int)TaskType.TeamWeek;//此条件固定
                filter.Keywords = string.IsNullOrEmpty(filter.Keywords) ? string.Empty : Server.UrlDecode(filter.Keywords);
                filter.ExcutorName = string.IsNullOrEmpty(filter.ExcutorName) ? string.Empty : Server.UrlDecode(filter.ExcutorName);
                filter.CreatorName = string.IsNullOrEmpty(filter.CreatorName) ? string.Empty : Server.UrlDecode(filter.CreatorName);
                ListAndTotalCount<MyTaskBaseInfo> result = new TeamTaskManager().GetTeamTaskList(filter, pageIndex, pageSize, string.Empty);
                return CrmJson(result);
            }
            catch (Exception exp)
            {
                return CrmJson(exp);
            }
        }

        /// <summary>
        /// 团队事件目标
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult Event()
        {
            try
            {
                // Event and All share one view through TeamTaskList. Passing "Event" selects the
                // event title and the TeamEvent task type.
                return TeamTaskList("Event");
            }
            catch (Exception exp)
            {
                return RedirectToErrorPage(exp.Message);
            }

        }

        #region 团队页面-巡检通知列表及详情
        /// <summary>
        /// 巡检通知页面
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult InspectNoticeList()
        {
            return View();
        }

        /// <summary>获取巡检通知列表</summary>
        [CrmHandleError]
        [HttpPost]
        public ActionResult GetInspectNoticeDataList(InspectNoticeFilter filter)
        {
            try
            {
                // The inspection filter is passed to InspectManager as bound, without the
                // URL-decoding the task list endpoints apply.
                return CrmJson(new InspectManager().GetInspectNoticeList(filter));
            }
            catch (Exception exp)
            {
                return CrmJson(exp);
            }
        }
        #endregion
        #region 团队页面-巡检通告列表及详情
        /// <summary>
        /// 巡检结果页面
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult InspectResultList()
        {
            return View();
        }
        /// <summary>获取巡检结果列表</summary>
        [CrmHandleError]
        [HttpPost]
        public ActionResult GetInspectResultDataList(InspectResultFilter filter)
        {
            try
            {
                // Same pattern as the notice list, returning inspection results instead.
                return CrmJson(new InspectManager().GetInspectResultList(filter));
            }
            catch (Exception exp)
            {
                return CrmJson(exp);
            }
        }
        #endregion

        #region 团队季度目标
        /// <summary>
        /// 团队季度目标
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult Quarter(int? interval, int? year, int? quarter)
        {
            try
            {
                RightManager rmBLL = new RightManager();
                OperationRightType right = rmBLL.GetOperationRight(RightModuleOpType.MyTaskOper, "");
                ViewBag.EditSelf = ((right & OperationRightType.EditSelf) == OperationRightType.EditSelf).ToString().ToLower();
                ViewBag.EditAll = ((right & OperationRightType.EditAll) == OperationRightType.EditAll).ToString().ToLower();
                ViewBag.DeleteSelf = ((right & OperationRightType.DelSelf) == OperationRightType.DelSelf).ToString().ToLower();
                ViewBag.DeleteAll = ((right & OperationRightType.DelAll) == OperationRightType.DelAll).ToString().ToLower();
                ViewBag.curUserTypeID = CurrentUserInfo.TypeID;
                
                // DateTime.Now is read once, so the default year and the default quarter come from
                // the same moment.
                DateTime current = DateTime.Now;
                if (year != null)
                    ViewBag.Year = year.Value;
                else
                    ViewBag.Year = current.Year;

                // Without a quarter parameter, the quarter is taken from CurrentQuarter of that
                // moment.
                if (quarter != null)
                    ViewBag.Quarter = quarter.Value;
                else
                    ViewBag.Quarter = current.CurrentQuarter();

                // The wrap checks handle a one-step move. Quarter 4 with interval 1 becomes 5,
                // which turns into quarter 1 of the next year. Quarter 1 with interval -1 becomes
                // 0, which turns into quarter 4 of the previous year.
                if (interval != null)
                {
                    ViewBag.Quarter += interval.Value;

                    if (ViewBag.Quarter > 4)
                    {
                        ViewBag.Year++;
                        ViewBag.Quarter = 1;
                    }
                    if (ViewBag.Quarter < 1)
                    {
                        ViewBag.Year--;
                        ViewBag.Quarter = 4;
                    }
                }

                // Quarter q starts in month (q-1)*3+1, so quarter 3 starts in month 7. Adding
                // three months and subtracting a day ends the range on the last day of month 9. A
                // quarter of 5 passed directly, with no interval, gives month 13, and the
                // constructor throws.
                DateTime mindt = new DateTime(ViewBag.Year, (ViewBag.Quarter - 1) * 3 + 1, 1);
                DateTime maxdt = mindt.AddMonths(3).AddDays(-1);
                ViewBag.mindt = mindt;
                ViewBag.maxdt = maxdt;
                return View();
            }
            catch (Exception exp)
            {
                return RedirectToErrorPage(exp.Message);
            }
        }

        /// <summary>
        /// 异步请求季度目标数据，填充区域
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [CrmHandleError]
        public ActionResult Quarter(MyTaskFilter filter, int pageIndex, int pageSize)
        {
            try
            {
                // Fixed to TeamQuarter whatever the client posted.
                filter.TaskStyle = (int)TaskType.TeamQuarter;//此条件固定
                filter.Keywords = string.IsNullOrEmpty(filter.Keywords) ? string.Empty : Server.UrlDecode(filter.Keywords);
                filter.ExcutorName = string.IsNullOrEmpty(filter.ExcutorName) ? string.Empty : Server.UrlDecode(filter.ExcutorName);
                filter.CreatorName = string.IsNullOrEmpty(filter.CreatorName) ? string.Empty : Server.UrlDecode(filter.CreatorName);
                ListAndTotalCount<MyTaskBaseInfo> result = new TeamTaskManager().GetTeamTaskList(filter, pageIndex, pageSize, string.Empty);
                return CrmJson(result);
            }
            catch (Exception exp)
            {
                return CrmJson(exp);
            }
        }
        #endregion

        #region 团队日目标
        /// <summary>
        /// 团队日目标视图
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult Day(int? interval, int? year, int? month, int? day)
        {
            try
            {
                // Passes the inherited EnabledSchedule setting through to the view. Of the period
                // pages, only Day does this.
                ViewBag.EnabledSchedule = EnabledSchedule;



                RightManager rmBLL = new RightManager();
                OperationRightType right = rmBLL.GetOperationRight(RightModuleOpType.MyTaskOper, "");
                ViewBag.EditSelf = ((right & OperationRightType.EditSelf) == OperationRightType.EditSelf).ToString().ToLower();
                ViewBag.EditAll = ((right & OperationRightType.EditAll) == OperationRightType.EditAll).ToString().ToLower();
                ViewBag.DeleteSelf = ((right & OperationRightType.DelSelf) == OperationRightType.DelSelf).ToString().ToLower();
                ViewBag.DeleteAll = ((right & OperationRightType.DelAll) == OperationRightType.DelAll).ToString().ToLower();
                ViewBag.curUserTypeID = CurrentUserInfo.TypeID;


                DateTime dt;

                // A requested day past the month's end is clamped to dt.DayCount(). If DayCount
                // gives 30, a request for day 31 opens on the 30th. Year and month themselves are
                // not checked, so invalid values throw and lead to the error page.
                if (year != null && month != null && day != null)
                {
                    dt = new DateTime(year.Value, month.Value, 1);
                    if (day.Value > dt.DayCount())
                        dt = new DateTime(year.Value, month.Value, dt.DayCount());
                    else
                        dt = new DateTime(year.Value, month.Value, day.Value);
                }
                else
                {
                    // Today's value keeps its time of day, while the parameter path yields
                    // midnight. ViewBag.Now carries whichever of the two was built.
                    dt = DateTime.Now;
                }

                // The interval is counted in days, and AddDays rolls over month and year
                // boundaries.
                if (interval != null)
                    dt = dt.AddDays(interval.Value);

                ViewBag.Year = dt.Year;
                ViewBag.Month = dt.Month;
                ViewBag.Day = dt.Day;
                ViewBag.Now = dt;

                // Uses the same ActionConfigInfo model as the week page.
                return View(ConfigBuilder.Create<ActionConfigInfo>(true));
            }
            catch (Exception exp)
            {
                return RedirectToErrorPage(exp.Message);
            }

        }

        [HttpPost]
        [CrmHandleError]
        public ActionResult Day(MyTaskFilter filter, int pageIndex, int pageSize)
        {
            try
            {
                // Fixed to TeamDay whatever the client posted.
                filter.TaskStyle = (int)TaskType.TeamDay;//此条件固定
                filter.Keywords = string.IsNullOrEmpty(filter.Keywords) ? string.Empty : Server.UrlDecode(filter.Keywords);
                filter.ExcutorName = string.IsNullOrEmpty(filter.ExcutorName) ? string.Empty : Server.UrlDecode(filter.ExcutorName);
                filter.CreatorName = string.IsNullOrEmpty(filter.CreatorName) ? string.Empty : Server.UrlDecode(filter.CreatorName);
                // The day list comes from GetTeamDayTaskList and holds TeamDayTaskInfo rows, not
                // the MyTaskBaseInfo rows of the other periods.
                ListAndTotalCount<TeamDayTaskInfo> result = new TeamTaskManager().GetTeamDayTaskList(filter, pageIndex, pageSize, string.Empty);
                return CrmJson(result);
            }
            catch (Exception exp)
            {
                return CrmJson(exp);
            }
        }

        [HttpPost]
        [CrmHandleError]
        public ActionResult NoDaySummaryEmployees(MyTaskFilter filter)
        {
            try
            {
                // Same filter preparation as the Day endpoint, including the fixed TeamDay style.
                filter.TaskStyle = (int)TaskType.TeamDay;//此条件固定
                filter.Keywords = string.IsNullOrEmpty(filter.Keywords) ? string.Empty : Server.UrlDecode(filter.Keywords);
                filter.ExcutorName = string.IsNullOrEmpty(filter.ExcutorName) ? string.Empty : Server.UrlDecode(filter.ExcutorName);
                filter.CreatorName = string.IsNullOrEmpty(filter.CreatorName) ? string.Empty : Server.UrlDecode(filter.CreatorName);
                // The DAL reader is fully loaded into the DataTable inside the using block, so the
                // reader is disposed before any row is mapped.
                DataTable employees = new DataTable();
                using (IDataReader reader = new TeamTaskManageDAL().SlectNoSummaryEmployees(filter)) employees.Load(reader);
                // Each row becomes an EmployeeInfo through its DataRow constructor. An empty
                // result gives an empty list, which still renders the partial view.
                List<EmployeeInfo> result = employees.Rows.Cast<DataRow>().Select(row => new EmployeeInfo(row)).ToList();
                // Success returns HTML from the partial view, but a failure returns JSON through
                // CrmJson. The caller can therefore receive either kind of response.
                return View("NoDaySummaryEmployees_Partial", result);
            }
            catch (Exception exp)
            {
                return CrmJson(exp);
            }
        }
        #endregion

        #region  团队事件视图
        /// <summary>
        /// 所有团队目标
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult All()
        {
            try
            {
                // Passing "All" clears the task type, so every team task is listed.
                return TeamTaskList("All");
            }
            catch (Exception exp)
            {
                return RedirectToErrorPage(exp.Message);
            }

        }


        #endregion

        #region 获取任务完成情况
        [HttpPost]
        [CrmHandleError]
        public CrmJsonResult GetTaskSummary(string taskid)
        {
            try
            {
                // A task with no summary yields an empty string, not an error. Otherwise the
                // stored content goes through ViewHelper.LocalImageDecode before it is returned.
                MyTaskSummaryInfo info = new MyTaskSummaryManager().GetMyTaskSummary(taskid);
                if (info == null)
                    return CrmJson("");
                return CrmJson(ViewHelper.LocalImageDecode(info.Content));
            }
            catch (Exception exp)
            {
                return CrmJson(exp);
            }
        }
        #endregion

        #region 团队工作汇总

        /// <summary>
        /// 团队目标生成私有页面
        /// </summary>
        /// <param name="action"></param>
        /// <returns></returns>
        [NonAction]
        private ActionResult TeamTaskList(string action)
        {
            // Null, blank or "All" shows every team task with no TaskType. Any other value, not
            // only "Event", selects team event tasks.
            if (string.IsNullOrWhiteSpace(action) || action == "All")
            {
                ViewBag.Title = "所有团队目标";
                ViewBag.TaskType = null;
            }
            else
            {
                ViewBag.Title = "团队事件目标";
                ViewBag.TaskType = TaskType.TeamEvent;
            }


            // The same rights flags as the period pages.
            RightManager rmBLL = new RightManager();
            OperationRightType right = rmBLL.GetOperationRight(RightModuleOpType.MyTaskOper, "");
            ViewBag.EditSelf = ((right & OperationRightType.EditSelf) == OperationRightType.EditSelf).ToString().ToLower();
            ViewBag.EditAll = ((right & OperationRightType.EditAll) == OperationRightType.EditAll).ToString().ToLower();
            ViewBag.DeleteSelf = ((right & OperationRightType.DelSelf) == OperationRightType.DelSelf).ToString().ToLower();
            ViewBag.DeleteAll = ((right & OperationRightType.DelAll) == OperationRightType.DelAll).ToString().ToLower();
            ViewBag.curUserTypeID = CurrentUserInfo.TypeID;


            // The view is named explicitly so that both Event and All render the same TeamTaskList
            // template.
            return View("TeamTaskList");
        }

        [HttpPost]
        [CrmHandleError]
        public ActionResult TeamTaskList(MyTaskFilter filter, int pageIndex, int pageSize)
        {
            try
            {
                // Unlike the period endpoints, this one leaves TaskStyle untouched, so the task
                // style is whatever the client posted in the filter.
                filter.Keywords = string.IsNullOrEmpty(filter.Keywords) ? string.Empty : Server.UrlDecode(filter.Keywords);
                filter.ExcutorName = string.IsNullOrEmpty(filter.ExcutorName) ? string.Empty : Server.UrlDecode(filter.ExcutorName);
                filter.CreatorName = string.IsNullOrEmpty(filter.CreatorName) ? string.Empty : Server.UrlDecode(filter.CreatorName);
                ListAndTotalCount<MyTaskBaseInfo> result = new TeamTaskManager().GetTeamTaskList(filter, pageIndex, pageSize, string.Empty);
                return CrmJson(result);
            }
            catch (Exception exp)
            {
                return CrmJson(exp);
            }
        }

        /// <summary>
        /// 团队工作汇总
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult TeamWorkCollect()
        {
            try
            {
                #region 【显示信息定制】

                // Modules the current user's type has rights to. Each display item below is kept
                // only if its module is among them.
                var modules = ModuleValidateManager.Instance.ModulesOfHasRight(this.CurrentUserInfo.TypeID);

                // Items the summary settings mark as viewable, keyed by item key.
                Dictionary<string, string> dicInfoItems = new WorkCollectSettingManager().GetCanViewItems();

                Dictionary<string, string> dicCheckReviewItems = new Dictionary<string, string>();

                // Each check below ends with continue, so a key whose module is missing is dropped
                // before the resource lookup. Keys tied to no module go straight to that lookup.
                foreach (var item in dicInfoItems)
                {
                    var key = item.Key;

                    // Three keys depend on the Contacts module. The quotation and sales checks
                    // below likewise cover several keys each.
                    if (key == "interunit" || key == "tel" || key == "linkman")// 联系人模块 
                    {
                        if (!modules.Contains(SoftWareMoudle.Contacts))
                        {
                            continue;
                        }
                    }
                    if (key == "Schedule")// 行事历 模块 
                    {
                        if (!modules.Contains(SoftWareMoudle.Schedule))
                        {
                            continue;
                        }
                    }
                    if (key == "mytask")// 个人工作 模块 
                    {
                        if (!modules.Contains(SoftWareMoudle.WorkLog))
                        {
                            continue;
                        }
                    }
                    if (key == "Activity")// 活动管理模块 
                    {
                        if (!modules.Contains(SoftWareMoudle.Exhibition))
                        {
                            continue;
                        }
                    }
                    if (key == "ProPrice" || key == "Price")// 报价管理 
                    {
                        if (!modules.Contains(SoftWareMoudle.BJ_Moudle))
                        {
                            continue;
                        }
                    }
                    if (key == "Fee")// 费用管理 
                    {
                        if (!modules.Contains(SoftWareMoudle.FY_Moudle))
                        {
                            continue;
                        }
                    }
                    if (key == "Contract")// 合同管理 
                    {
                        if (!modules.Contains(SoftWareMoudle.Contract))
                        {
                            continue;
                        }
                    }
                    if (key == "allcanreport")// 报表管理 
                    {
                        if (!modules.Contains(SoftWareMoudle.Report))
                        {
                            continue;
                        }
                    }
                    if (key == "SalesTask" || key == "SaleTaskRecord" || key == "SalesRegister")// 销售管理 
                    {
                        if (!modules.Contains(SoftWareMoudle.XS_Moudle))
                        {
                            continue;
                        }
                    }
                    if (key == "Service")// 售后服务 
                    {
                        if (!modules.Contains(SoftWareMoudle.FW_Moudle))
                        {
                            continue;
                        }
                    }
                    if (key == "bbs")// 论坛 
                    {
                        if (!modules.Contains(SoftWareMoudle.BBS))
                        {
                            continue;
                        }
                    }

                    // Only keys with an entry in the WorkCollectSetting_Items resource are kept.
                    // dicInfoItems is a Dictionary, so its keys are unique and Add never meets a
                    // duplicate.
                    if (ZalvoLio.Common.Resources.UILang.ActionManage.WorkCollectSetting_Items.ContainsKey(key))
                    {
                        dicCheckReviewItems.Add(item.Key, item.Value);
                    }
                }

                // The same examinee list is also given to the personal-mode and inspection report
                // pages.
                ViewBag.ExamineeList = new TaskAssessScoreManager().GetExamineeByOwnerList();

                // 本周一至周日
                DayOfWeek dayOfWeek = DateTime.Now.DayOfWeek;
                // The week here runs Monday to Sunday, with Sunday treated as day 7. On a
                // Wednesday dayIndex is 3, so weekStart is two days back; on a Sunday it is six
                // days back. This differs from the Week page, which starts from SundayDate.
                int dayIndex = dayOfWeek == DayOfWeek.Sunday ? 7 : (int)dayOfWeek;
                // weekStart keeps the current time of day, and EndDate is six days later at the
                // same time.
                DateTime weekStart = DateTime.Now.AddDays(1 - dayIndex);
                ViewBag.StartDate = weekStart;
                ViewBag.EndDate = weekStart.AddDays(6);

                // The filtered dictionary of item keys and values is the view's model.
                return View(dicCheckReviewItems);

                #endregion
            }
            catch (Exception exp)
            {
                return RedirectToErrorPage(exp.Message);
            }

        }

        [HttpPost]
        [CrmHandleError]
        public CrmJsonResult TeamWorkCollect(WorkCollectFilter filter)
        {
            try
            {
                DataTable dt = new TeamTaskManager().GetWorkCollectList(filter);

                ListAndTotalCount<object> result = new ListAndTotalCount<object>();

                // Each row becomes an anonymous object with a fixed set of columns, matching the
                // display item keys filtered on the GET page. A result table lacking any of these
                // columns throws, and the client receives the error as JSON.
                result.List = dt.Rows.Cast<DataRow>().Select(row => new
                {
                    CreatorTypeID = row["CreatorTypeID"],
                    CreatorName = row["CreatorName"],   // 制定人
                    interunit = row["interunit"],
                    tel = row["tel"],
                    Schedule = row["Schedule"],
                    mytask = row["mytask"],
                    Activity = row["Activity"],
                    ProPrice = row["ProPrice"],
                    Fee = row["Fee"],
                    Contract = row["Contract"],
                    allcanreport = row["allcanreport"],
                    SalesTask = row["SalesTask"],
                    SaleTaskRecord = row["SaleTaskRecord"],
                    SalesRegister = row["SalesRegister"],
                    Service = row["Service"],
                    bbs = row["bbs"],
                    linkman = row["linkman"]
                }).ToList<object>();

                // TotalCount is just the number of rows returned, so this result is not paged.
                result.TotalCount = result.List.Count;

                return CrmJson(result);
            }
            catch (Exception exp)
            {
                return CrmJson(exp);
            }
        }

        /// <summary>
        /// 每个人所有条目的情况
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult WorkDetail(string creator, string objecttype, DateTime startDate, DateTime endDate)
        {
            try
            {



                MyTaskManager mtBLL = new MyTaskManager();
                ViewBag.WorkType = objecttype;
                // Rows for one creator, one item type and one date range.
                DataTable dataTable = mtBLL.SelectEmployeeWorkDeatil(creator, objecttype, startDate, endDate);

                // Only the mytask item type gets an extra TaskType column, filled in row by row.
                if (objecttype == "mytask")
                {
                    dataTable.Columns.Add("TaskType");

                    foreach (DataRow row in dataTable.Rows)
                    {

                        // Each row's task is fetched by its typeid, one call per row. Flag is read
                        // through .Value, so a task whose Flag is null throws and the whole page
                        // goes to the error page.
                        MyTaskDetailInfo info = mtBLL.GetMyTask(row["typeid"].ToString());
                        row["TaskType"] = (int)info.Flag.Value;

                    }

                }
                // The DataTable itself is the model, and ViewBag.WorkType tells the view which
                // item type it holds.
                return View(dataTable);
            }
            catch (Exception exp)
            {
                return RedirectToErrorPage(exp.Message);
            }
        }



        /// <summary>
        /// 工作回顾设置
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult WorkCollectSetting()
        {
            try
            {
                #region
                StringWriter writer = new StringWriter();
                JsonSerializer js = new JsonSerializer();
                // Reads every setting row through GetItems, whereas TeamWorkCollect reads only
                // viewable items through GetCanViewItems.
                DataTable checkDt = new WorkCollectSettingManager().GetItems();
                var modules = ModuleValidateManager.Instance.ModulesOfHasRight(this.CurrentUserInfo.TypeID);
                List<object> lsObj = new List<object>();
                // A null table leaves lsObj empty, which serializes as an empty JSON array.
                if (checkDt != null)
                {
                    foreach (DataRow item in checkDt.Rows)
                    {
                        // These are the same module checks as in TeamWorkCollect, applied here to
                        // the DataType column. Changing the module mapping in one place without
                        // the other makes the settings page and the summary page list different
                        // items.
                        string DataType = item["DataType"].ToString();
                        if (DataType == "interunit" || DataType == "tel" || DataType == "linkman")// 联系人模块 
                        {
                            if (!modules.Contains(SoftWareMoudle.Contacts))
                            {
                                continue;
                            }
                        }
                        if (DataType == "Schedule")// 行事历 模块 
                        {
                            if (!modules.Contains(SoftWareMoudle.Schedule))
                            {
                                continue;
                            }
                        }
                        if (DataType == "mytask")// 个人工作 模块 
                        {
                            if (!modules.Contains(SoftWareMoudle.WorkLog))
                            {
                                continue;
                            }
                        }
                        if (DataType == "Activity")// 活动管理模块 
                        {
                            if (!modules.Contains(SoftWareMoudle.Exhibition))
                            {
                                continue;
                            }
                        }
                        if (DataType == "ProPrice" || DataType == "Price")// 报价管理 
                        {
                            if (!modules.Contains(SoftWareMoudle.BJ_Moudle))
                            {
                                continue;
                            }
                        }
                        if (DataType == "Fee")// 费用管理 
                        {
                            if (!modules.Contains(SoftWareMoudle.FY_Moudle))
                            {
                                continue;
                            }
                        }
                        if (DataType == "Contract")// 合同管理 
                        {
                            if (!modules.Contains(SoftWareMoudle.Contract))
                            {
                                continue;
                            }
                        }
                        if (DataType == "allcanreport")// 报表管理 
                        {
                            if (!modules.Contains(SoftWareMoudle.Report))
                            {
                                continue;
                            }
                        }
                        if (DataType == "SalesTask" || DataType == "SaleTaskRecord" || DataType == "SalesRegister")// 销售管理 
                        {
                            if (!modules.Contains(SoftWareMoudle.XS_Moudle))
                            {
                                continue;
                            }
                        }
                        if (DataType == "Service")// 售后服务 
                        {
                            if (!modules.Contains(SoftWareMoudle.FW_Moudle))
                            {
                                continue;
                            }
                        }
                        if (DataType == "bbs")// 论坛 
                        {
                            if (!modules.Contains(SoftWareMoudle.BBS))
                            {
                                continue;
                            }
                        }

                        // Rows whose DataType has no resource entry are left out. chn takes the
                        // display name from that resource, while check and sort carry the row's
                        // IsShow and SortOrder values.
                        if (ZalvoLio.Common.Resources.UILang.ActionManage.WorkCollectSetting_Items.ContainsKey(DataType))
                        {
                            var tem = new
                            {
                                key = DataType,
                                chn = ZalvoLio.Common.Resources.UILang.ActionManage.WorkCollectSetting_Items[DataType],//中文名称
                                @check = item["IsShow"],
                                sort = item["SortOrder"]
                            };
                            lsObj.Add(tem);
                        }
                    }
                }
                // Json.NET writes the anonymous objects using their property names, so @check
                // appears in the JSON as check.
                js.Serialize(writer, lsObj);
                // The JSON reaches the view as text in ViewBag.GVDS, not as a model.
                ViewBag.GVDS = writer.ToString();
                #endregion

                return View();
            }
            catch (Exception exp)
            {
                return RedirectToErrorPage(exp.Message);
            }
        }

        /// <summary>
        /// 工作回顾设置保存触发
        /// </summary>
        /// <param name="setting">键值集合-JSON</param>
        /// <returns></returns>
        [CrmHandleError]
        [HttpPost]
        public CrmJsonResult WorkCollectSettingSave(string setting)
        {
            try
            {
                // The posted setting string is HTML-decoded before SaveSetting, so entity-encoded
                // JSON from the page is restored first. On success the client receives true.
                new WorkCollectSettingManager().SaveSetting(Server.HtmlDecode(setting));
                return CrmJson(true);

            }
            catch (Exception exp)
            {
                return CrmJson(exp);
            }
        }
        #endregion

        #region 团队任务
        [HttpGet]
        public ActionResult PersonalModeOfTeamTaskView(TaskType tasktype)
        {
            try
            {
                // tasktype is bound to the TaskType enum from the request. It reaches the view
                // through ViewBag along with the examinee list and EnabledSchedule.
                ViewBag.ExamineeList = new TaskAssessScoreManager().GetExamineeByOwnerList();
                ViewBag.EnabledSchedule = EnabledSchedule;
                ViewBag.TaskType = tasktype;
                return View();
            }
            catch (Exception exp)
            {
                return RedirectToErrorPage(exp.Message);
            }
        }

        #endregion

        #region 任务巡查
        /// <summary>
        /// 任务巡查报表
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult WeekTaskInspection(int year, int? quarter, int? month, string employeeids, TaskInspectionReportType reportType, TaskType tasktype, bool chkall = false)
        {
            try
            {
                // chkall is false when the request does not carry it.
                ViewBag.chkall = chkall;
                DateTime mindt;
                DateTime maxdt;
                //QuarterReport
                if (quarter != null)
                {
                    // A quarter takes priority over a month. Quarter q spans months 3q-2 to 3q, so
                    // quarter 2 starts at month 4, and maxdt begins as the 1st of month 6.
                    ViewBag.QuarterReport = true;
                    mindt = new DateTime(year, quarter.Value * 3 - 2, 1);
                    maxdt = new DateTime(year, quarter.Value * 3, 1);
                }
                else
                {
                    ViewBag.QuarterReport = false;
                    // Without a quarter the month is required. A missing month makes month.Value
                    // throw, and the request goes to the error page.
                    mindt = new DateTime(year, month.Value, 1);
                    maxdt = new DateTime(year, month.Value, 1);
                }
                // Moves maxdt from the first to the last day of its month, so the 1st of month 6
                // becomes the 30th.
                maxdt = maxdt.AddMonths(1).AddDays(-1);
                if (reportType == TaskInspectionReportType.WeekReport)
                {
                    // Week reports widen the range to whole weeks. The start moves by
                    // FirstSundayDate, and the end moves forward to Saturday, since DayOfWeek
                    // counts Sunday as 0. An end on Wednesday (3) gains 3 days, and an end already
                    // on Saturday (6) gains none.
                    mindt = mindt.FirstSundayDate();
                    maxdt = maxdt.AddDays(6 - (int)maxdt.DayOfWeek);
                }

                DataTable dataTable = null;
                // Defaults give the view an empty selection and a null table when no employees
                // were chosen.
                ViewBag.SelectedEmps = new string[] { };
                ViewBag.TeportType = reportType;
                ViewBag.Tasktype = tasktype;
                if (!String.IsNullOrWhiteSpace(employeeids))
                {
                    // Comma-separated employee IDs are split and duplicates removed before the
                    // query. The same array is sent back to the view as the selection.
                    string[] empIdStr = employeeids.Split(',').Distinct().ToArray();

                    // The report is requested with the ReportAndActivity display type for the
                    // computed range.
                    dataTable = new TeamTaskManageDAL().SelectTaskInspectionReport(mindt, maxdt, empIdStr, reportType, TaskInspectionReportDisplayType.ReportAndActivity);
                    ViewBag.SelectedEmps = empIdStr;
                }

                ViewBag.Year = year;
                // month and quarter default to 1 only after the range is built. The view therefore
                // gets a value for both, even for the mode not in use.
                if (month == null)
                    month = 1;
                ViewBag.Month = month;
                if (quarter == null)
                    quarter = 1;
                ViewBag.Quarter = quarter;

                ViewBag.ExamineeList = new TaskAssessScoreManager().GetExamineeByOwnerList();
                return View(dataTable);
            }
            catch (Exception exp)
            {
                return RedirectToErrorPage(exp.Message);
            }
        }
        [CrmHandleError]
        [HttpPost]
        public CrmJsonResult ExamineeSave(string employees)
        {
            try
            {
                // The comma-separated list is split as given. A null employees string throws
                // inside the try block and comes back as a JSON error.
                new TaskAssessScoreManager().SaveExaminee(employees.Split(','));
                return CrmJson(true);
            }
            catch (Exception exp)
            {
                return CrmJson(exp);
            }
        }

        [CrmHandleError]
        [HttpPost]
        public CrmJsonResult RemoveExaminee(string employeeid)
        {
            try
            {
                // Removes the single examinee with this employee ID and reports true on success.
                new TaskAssessScoreManager().RemoveExaminee(employeeid);
                return CrmJson(true);
            }
            catch (Exception exp)
            {
                return CrmJson(exp);
            }
        }

        /// <summary>
        /// 人员管理——用户常用组成员
        /// </summary>
        /// <param name="groupid"></param>
        /// <returns></returns>
        [HttpPost]
        [CrmHandleError]
        public CrmJsonResult GetContactGroupMembers(int groupid)
        {
            try
            {
                // Returns the members of the personal group groupid as JSON.
                return CrmJson(new PersonalGroupManager().GetGroupMembers(groupid));
            }
            catch (Exception exp)
            {
                return CrmJson(exp);
            }
        }
        #endregion

        /// <summary>
        /// Returns the week label 周 for TeamWeek and the day label 日 for every other task type.
        /// </summary>
        private string GetName(TaskType tasktype)
        {
            string name = "日";
            if (tasktype == TaskType.TeamWeek)
                name = "周";
            return name;
        }
    }
}
