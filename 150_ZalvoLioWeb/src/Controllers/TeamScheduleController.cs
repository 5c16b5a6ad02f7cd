/*
 * Serves the team schedule calendar and its statistics. Each action comes as a GET/POST pair. The
 * GET renders a view with a date or module-availability flags in ViewBag. The POST URL-decodes
 * three text fields of a ScheduleFilter, queries TeamTaskManager and returns the result through
 * CrmJson. GET failures redirect to an error page, while POST failures come back as JSON.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using ZalvoLio.ProductModules;
using ZalvoLio.Frame.Const;
using System.Web.Mvc;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.BLL;

namespace ZalvoLio.Web.Controllers
{
    /// <summary>
    /// 行事历控制器类
    /// </summary>
    public class TeamScheduleController : ScheduleBaseController
    {
        [HttpGet]
        public ActionResult Schedule(int? interval, int? year, int? month, int? day)
        {
            try
            {
                // Tells the view whether the Knowledge module is enabled for this user type.
                ViewBag.EnabledKH = ModuleValidateManager.Instance.IsValid(SoftWareMoudle.Knowledge,
                   CurrentUserInfo.TypeID);
                #region 页面时间跳转

                DateTime dateTime;
                // All three parts must be present; if any one is missing, the current time is used
                // and the others are ignored.
                if (year != null && month != null && day != null)
                {
                    // The first of the month is built only to read DayCount, and the requested day
                    // is clamped to it: month 2 with day 31 in a 28-day February gives day 28. An
                    // invalid month, such as 13, makes the DateTime constructor throw, which lands
                    // on the error page.
                    dateTime = new DateTime((int)year, (int)month, 1);
                    if ((int)day > dateTime.DayCount())
                    {
                        dateTime = new DateTime((int)year, (int)month, dateTime.DayCount());
                    }
                    else
                    {
                        dateTime = new DateTime((int)year, (int)month, (int)day);
                    }
                }
                else
                {
                    dateTime = DateTime.Now;
                }

                #endregion

                #region 上下月按钮跳转

                // The offset applies after the date is resolved, and AddMonths clamps the day
                // itself, so day 31 moved one month into a 30-day month becomes day 30.
                if (interval != null)
                {
                    // Interval is a count of months; a negative value moves back.
                    dateTime = dateTime.AddMonths((int)interval);
                }

                #endregion

                ViewBag.Year = dateTime.Year;
                ViewBag.Month = dateTime.Month;
                ViewBag.Day = dateTime.Day;
                ViewBag.Now = dateTime;
                return View(ConfigBuilder.Create<ActionConfigInfo>(true));
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// Request validation is off for this action so that filter text is not rejected for
        /// markup-like characters; the text fields arrive URL-encoded and are decoded below.
        /// </summary>
        [ValidateInput(false)]
        [HttpPost]
        [CrmHandleError]
        public ActionResult Schedule(ScheduleFilter filter, int pageIndex, int pageSize)
        {
            try
            {
                // Null or empty values become string.Empty, so the manager never receives null for
                // these three fields.
                filter.Keywords = string.IsNullOrEmpty(filter.Keywords) ? string.Empty : Server.UrlDecode(filter.Keywords);
                filter.CoInterunitName = string.IsNullOrEmpty(filter.CoInterunitName) ? string.Empty : Server.UrlDecode(filter.CoInterunitName);
                filter.CreatorName = string.IsNullOrEmpty(filter.CreatorName) ? string.Empty : Server.UrlDecode(filter.CreatorName);
                var scheduleList = new TeamTaskManager().GetTeamScheduleList(filter, pageIndex, pageSize, "2");
                return CrmJson(scheduleList);
            }
            catch (Exception ex)
            {
                // The caller expects JSON, so the exception goes back through CrmJson instead of a
                // redirect.
                return CrmJson(ex);
            }
        }
        [HttpGet]
        public ActionResult Statistics()
        {
            try
            {
                // The module list is fetched once and both flags are checked against it.
                var result = ModuleValidateManager.Instance.ModulesOfHasRight(CurrentUserInfo.TypeID);
                ViewBag.EnabledKH = result.Contains(SoftWareMoudle.Knowledge);
                ViewBag.EnabledMB = result.Contains(SoftWareMoudle.Template);
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 待办统计
        /// </summary>
        [HttpPost]
        [CrmHandleError]
        public ActionResult Statistics(ScheduleFilter filter)
        {
            try
            {
                filter.Keywords = string.IsNullOrEmpty(filter.Keywords) ? string.Empty : Server.UrlDecode(filter.Keywords);
                filter.CoInterunitName = string.IsNullOrEmpty(filter.CoInterunitName) ? string.Empty : Server.UrlDecode(filter.CoInterunitName);
                filter.CreatorName = string.IsNullOrEmpty(filter.CreatorName) ? string.Empty : Server.UrlDecode(filter.CreatorName);
                var list = new TeamTaskManager().GetTeamScheduleStatisticsList(filter);
                // TotalCount is just the length of the returned list, so this result has no
                // paging.
                return CrmJson(new ListAndTotalCount<TeamScheduleStatisticsInfo>
                {
                    List = list,
                    TotalCount = list.Count
                });
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }
    }
}
