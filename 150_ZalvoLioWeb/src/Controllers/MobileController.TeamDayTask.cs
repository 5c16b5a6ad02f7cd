/*
 * Serves the mobile page that lists a team's scheduled tasks for one day, ten per page. The action
 * works out the target date from an optional base date plus a day offset and narrows the incoming
 * filter to schedule-type tasks on that date. It fetches one page from the team task manager and
 * adds each task's schedule list and summary. It then builds pager links and returns the view, and
 * any exception redirects to the error page with its message.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using ZalvoLio.Web.Models;
using ZalvoLio.Model;
using ZalvoLio.BLL;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.DAL;
using System.Web.Security;

namespace ZalvoLio.Web.Controllers
{
    public partial class MobileController: MobileBaseController
    {

        public ActionResult TeamDayTask(MyTaskFilter filter, int pageIndex, int? interval, DateTime? taskDate)
        {
            try
            {
                interval = interval == null ? 0 : interval;
                // A missing interval counts as 0, so the offset is added either to today or to the
                // given date. For example, no taskDate with interval -1 gives yesterday.
                taskDate = taskDate == null ? DateTime.Today.AddDays(interval.Value) : taskDate.Value.AddDays(interval.Value);
                List<TeamDayTaskModel> list = new List<TeamDayTaskModel>();

                int pageSize = 10;
                filter.TaskStyle = (int)TaskType.Schedule;
                // Start and end are the same date, so the query covers a single day.
                filter.StartCreateDate = taskDate;
                filter.EndCreateDate = taskDate;

                // Text filters may arrive URL-encoded from the query string. Null values become
                // empty strings.
                filter.Keywords = string.IsNullOrEmpty(filter.Keywords) ? string.Empty : Server.UrlDecode(filter.Keywords);
                filter.ExcutorName = string.IsNullOrEmpty(filter.ExcutorName) ? string.Empty : Server.UrlDecode(filter.ExcutorName);
                filter.CreatorName = string.IsNullOrEmpty(filter.CreatorName) ? string.Empty : Server.UrlDecode(filter.CreatorName);
                ListAndTotalCount<TeamDayTaskInfo> myTasks = new TeamTaskManager().GetTeamDayTaskList(filter, pageIndex, pageSize, string.Empty);
                if (myTasks != null && myTasks.TotalCount > 0)
                {
                    foreach (TeamDayTaskInfo item in myTasks.List)
                    {
                        TeamDayTaskModel model = new TeamDayTaskModel();
                        model.TaskInfo = item;
                        // Each task costs two more lookups, both keyed by its TypeID.
                        model.ScheduleList = new ScheduleManager().GetTaskScheduleList(item.TypeID);
                        model.TaskSummary = new MyTaskSummaryManager().GetMyTaskSummary(item.TypeID);
                        list.Add(model);
                    }
                }
                ViewBag.PersonalGroup = new CommonPersonalGroupManager().GetList(CommonPersonalGroupType.DayTaskOfTeam);
                ViewBag.TaskDate = taskDate.Value.ToString("yyyy-MM-dd");

                MobilePagerModel pagerModel = new MobilePagerModel();
                pagerModel.TotalCount = myTasks.TotalCount;
                pagerModel.PageIndex = pageIndex;
                pagerModel.PageSize = pageSize;
                // Both links carry the resolved date and no interval, so the next request keeps
                // the same day with the offset back at 0.
                pagerModel.PreviousURL = ResourceRef.Url("~/m/Task/TeamDayTask/") + "?taskDate=" + taskDate + "&pageIndex=" + (pageIndex - 1).ToString() + "&GroupID=" + filter.GroupID;
                pagerModel.NextURL = ResourceRef.Url("~/m/Task/TeamDayTask/") + "?taskDate=" + taskDate + "&pageIndex=" + (pageIndex + 1).ToString() + "&GroupID=" + filter.GroupID;
                ViewBag.PagerModel = pagerModel;

                ViewBag.GroupID = filter.GroupID;
                return View(list);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }      
    }
}
