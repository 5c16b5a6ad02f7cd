/*
 * Prepares the mobile task summary page for the current user and hands everything to the view
 * through ViewBag. After a user check and module-right flags, it loads either a saved summary and
 * its task (when an id is given) or, for day tasks without an id, the user's favourite executors
 * and receivers. It then fetches schedules for the target date, resolves a task set scheme (from
 * the task, or else by the user's TypeID), and decides whether a summary template applies for the
 * task period. Finally it loads attachments and builds the back and detail links.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Data;
using ZalvoLio.WeiXinWeb;
using ZalvoLio.PubBusiness.ProductModules;
using ZalvoLio.Frame.Const;
using ZalvoLio.Model;
using ZalvoLio.Business.MyTask;
using ZalvoLio.PubBusiness.RightManage;
using ZalvoLio.PubBusiness.CommonBusiness;
using ZalvoLio.PubBusiness.UserFavorite;

namespace ZalvoLio.Web.Controllers
{
    /// <summary>
    /// 微信个人任务
    /// </summary>
    public partial class WeiXinApp_MyTaskController : CRMWeiXinAppBaseController
    {
        #region 任务
        /// <summary>
        /// 任务总结页
        /// </summary>
        /// <param name="taskType">任务类型</param>
        /// <param name="taskTypeId">任务id，如果isNew=true表示周计划或日程代办的Id。如果isNew=false表示任务总结Id</param>
        /// <param name="targetDate">目标时间，当isNew=false时传入</param>
        /// <param name="creatorId">创建人ID</param>
        /// <param name="isNew">true表示首次添加；falsel表示从周计划或日程代办添加。false表示编辑</param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult TaskSummary(TaskType taskType, string taskTypeId, DateTime? targetDate, string creatorId, bool isNew = true)
        {
            // Without a known user the action returns null before any ViewBag value is set, so no
            // view is rendered.
            if (!UserExists())
            {
                return null;
            }
            // Module rights are looked up by the user's TypeID; note that the EnabledFY flag is
            // driven by the BX module, not a module named FY.
            HashSet<SoftWareMoudle> hasrightmodules = ModuleValidateManager.Instance.ModulesOfHasRight(this.CurrentUserInfo.TypeID);
            ViewBag.EnabledKH = hasrightmodules.Contains(SoftWareMoudle.KH);
            ViewBag.EnabledFY = hasrightmodules.Contains(SoftWareMoudle.BX);
            ViewBag.Flag = taskType;
            ViewBag.TaskTypeID = taskTypeId;
            // Content starts empty so the view always has a string even when no saved summary is
            // found.
            ViewBag.Content = "";
            ViewBag.TaskCreator = creatorId;
            ViewBag.isNew = isNew;
            DataTable scheduleList = null;//行程代办列表
            int? taskSetSchemeID = null;
            // A missing date falls back to today, so every later targetDate.Value read is safe.
            if (!targetDate.HasValue)
            {
                targetDate = DateTime.Today;
            }
            ViewBag.targetDate = targetDate.Value;
            ViewBag.ExectorLst = null;
            ViewBag.ReceiverLst = null;
            // Zero is the starting form; it is replaced by a saved summary's SummaryForm or, when
            // no summary was found, by a template id further down.
            int summaryType = 0;
            MyTaskSummaryInfo taskSummary = null;
            // The same id is used to look up both the summary and the task, so one value
            // identifies both records.
            if (!string.IsNullOrWhiteSpace(taskTypeId))
            {
                taskSummary = new MyTaskSummaryManager(this.CurrentUserInfo).GetMyTaskSummary(taskTypeId);//任务总结
                var task = new MyTaskManager(this.CurrentUserInfo).GetMyTask(taskTypeId);//任务
                if (taskSummary != null)
                {
                    ViewBag.ID = taskSummary.ID;
                    ViewBag.Content = taskSummary.Content;
                    summaryType = taskSummary.SummaryForm;
                }
                // The task stores its scheme id as a string; an empty value becomes null, which
                // later makes the scheme fall back to the user's default, and a non-numeric value
                // would make int.Parse throw.
                taskSetSchemeID = string.IsNullOrEmpty(task.TaskSetSchemeID) ? (int?)null : int.Parse(task.TaskSetSchemeID);//方案ID
            }
            else if (taskType == TaskType.Day)   //从待办日程带出来
            {
                // Only reached for day tasks opened without an id; the two favourite lookups below
                // differ only in FavoriteDataType (ScheduleManage fills executors, All fills
                // receivers).
                UserExperienceManager experiencemananger = new UserExperienceManager(this.CurrentUserInfo);
                var userFavoriteData = experiencemananger.GetUserFavoriteData(CrmBizObjectType.Schedule, taskType.ToString(), FavoriteDataType.ScheduleManage);//读取保持的常用人
                if (userFavoriteData != null && userFavoriteData.Count > 0)
                {
                    List<ControlDataInfo> controldata = new List<ControlDataInfo>();
                    // Items come back untyped, so Name and TypeId are read by reflection on each
                    // item's runtime type; every item must expose both public properties for the
                    // lookup to succeed.
                    foreach (dynamic v in userFavoriteData)
                    {
                        Type t = v.GetType();
                        var nameProperty = t.GetProperty("Name");
                        var name = nameProperty.GetValue(v, null);
                        var typeIdProperty = t.GetProperty("TypeId");
                        var typeId = typeIdProperty.GetValue(v, null);
                        controldata.Add(new ControlDataInfo() { Text = name, Value = typeId });
                    }
                    ViewBag.ExectorLst = controldata;
                }
                // The same variable is reused; ExectorLst was already assigned, so overwriting
                // userFavoriteData does not affect it.
                userFavoriteData = experiencemananger.GetUserFavoriteData(CrmBizObjectType.Schedule, taskType.ToString(), FavoriteDataType.All);//读取保持的常用人
                if (userFavoriteData != null && userFavoriteData.Count > 0)
                {
                    List<ControlDataInfo> controldata = new List<ControlDataInfo>();
                    foreach (dynamic v in userFavoriteData)
                    {
                        Type t = v.GetType();
                        var nameProperty = t.GetProperty("Name");
                        var name = nameProperty.GetValue(v, null);
                        var typeIdProperty = t.GetProperty("TypeId");
                        var typeId = typeIdProperty.GetValue(v, null);
                        controldata.Add(new ControlDataInfo() { Text = name, Value = typeId });
                    }
                    ViewBag.ReceiverLst = controldata;
                }
            }
            RightManager right = new RightManager(this.CurrentUserInfo);
            // ScheduleAdd is true for any schedule view right other than None and also gates the
            // schedule query below.
            ViewBag.ScheduleAdd = right.GetViewRight(RightModuleViewType.ScheduleView) != ViewRightType.None;
            //计划与任务绑定
            bool bind = false;
            // Schedules are queried only for day tasks when the user has that right; bind becomes
            // true only if at least one row comes back, and it is exposed to the view as
            // ShowTitle.
            if (taskType == TaskType.Day && ViewBag.ScheduleAdd)
            {
                scheduleList = new ScheduleManageDAL().SelectSchedleNoWriteResult(targetDate.Value, creatorId);
                if (scheduleList != null && scheduleList.Rows.Count > 0)
                {
                    bind = true;
                }
            }
            // Stays null for non-day tasks or when the right is missing.
            ViewBag.ScheduleList = scheduleList;
            bool summaryTemplete = false;
            TaskSetSchemeInfo taskSetScheme = null;
            // No scheme came from the task, so the default scheme is looked up by the user's
            // TypeID; if none exists, TaskSetSchemeID stays null.
            if (!taskSetSchemeID.HasValue)//任务计划方案
            {
                taskSetScheme = new TaskSetSchemeManager(this.CurrentUserInfo).GetTaskSetSchemeInfo(CurrentUserInfo.TypeID);
                taskSetSchemeID = taskSetScheme == null ? default(int?) : taskSetScheme.ID;
            }
            else
            {
                // A scheme id taken from the task wins over the user's default.
                taskSetScheme = new TaskSetSchemeManager(this.CurrentUserInfo).GetTaskSetSchemeInfo(taskSetSchemeID.Value);
            }
            // Each period branch applies the same rule: a template is used only when the flag has
            // a value, is true and the template id is not blank. Example: Week with
            // WeekSummaryTemplete true and WeekSummaryTemplateId "3" and no saved summary gives
            // summaryTemplete true and summaryType 3; with a saved summary whose SummaryForm is 1,
            // summaryTemplete is still true but summaryType stays 1.
            if (taskType == TaskType.Week)
            {
                if (taskSetScheme != null)
                {
                    if (taskSetScheme.WeekSummaryTemplete.HasValue)
                    {
                        if (taskSetScheme.WeekSummaryTemplete.Value)
                        {
                            if (!string.IsNullOrWhiteSpace(taskSetScheme.WeekSummaryTemplateId))
                            {
                                summaryTemplete = true;
                                if (taskSummary == null)
                                {
                                    // Convert.ToInt32 throws on an id that is not numeric, so
                                    // template ids must hold integers.
                                    summaryType = Convert.ToInt32(taskSetScheme.WeekSummaryTemplateId);
                                }
                            }
                        }
                    }
                }
            }
            else if (taskType == TaskType.Day)
            {
                if (taskSetScheme != null)
                {
                    if (taskSetScheme.DaySummaryTemplete.HasValue)
                    {
                        if (taskSetScheme.DaySummaryTemplete.Value)
                        {
                            if (!string.IsNullOrWhiteSpace(taskSetScheme.DaySummaryTemplateId))
                            {
                                summaryTemplete = true;
                                if (taskSummary == null)
                                {
                                    summaryType = Convert.ToInt32(taskSetScheme.DaySummaryTemplateId);
                                }
                            }
                        }
                    }
                }
            }
            else if (taskType == TaskType.Month)
            {
                if (taskSetScheme != null)
                {
                    if (taskSetScheme.MonthSummaryTemplete.HasValue)
                    {
                        if (taskSetScheme.MonthSummaryTemplete.Value)
                        {
                            if (!string.IsNullOrWhiteSpace(taskSetScheme.MonthSummaryTemplateId))
                            {
                                summaryTemplete = true;
                                if (taskSummary == null)
                                {
                                    summaryType = Convert.ToInt32(taskSetScheme.MonthSummaryTemplateId);
                                }
                            }
                        }
                    }
                }
            }
            else if (taskType == TaskType.Quarter)
            {
                if (taskSetScheme != null)
                {
                    if (taskSetScheme.QuarterSummaryTemplete.HasValue)
                    {
                        if (taskSetScheme.QuarterSummaryTemplete.Value)
                        {
                            // Quarter and Year read properties spelled TempleteID, unlike the Day,
                            // Week and Month ones.
                            if (!string.IsNullOrWhiteSpace(taskSetScheme.QuarterSummaryTempleteID))
                            {
                                summaryTemplete = true;
                                if (taskSummary == null)
                                {
                                    summaryType = Convert.ToInt32(taskSetScheme.QuarterSummaryTempleteID);
                                }
                            }
                        }
                    }
                }
            }
            else if (taskType == TaskType.Year)
            {
                if (taskSetScheme != null)
                {
                    if (taskSetScheme.YearSummaryTemplete.HasValue)
                    {
                        if (taskSetScheme.YearSummaryTemplete.Value)
                        {
                            if (!string.IsNullOrWhiteSpace(taskSetScheme.YearSummaryTempleteID))
                            {
                                summaryTemplete = true;
                                if (taskSummary == null)
                                {
                                    summaryType = Convert.ToInt32(taskSetScheme.YearSummaryTempleteID);
                                }
                            }
                        }
                    }
                }
            }
            // summaryTemplete tells the view a template is configured even when an existing
            // summary's own form is kept.
            ViewBag.SummaryTemplete = summaryTemplete;
            ViewBag.TaskSetSchemeID = taskSetSchemeID;
            ViewBag.ShowTitle = bind;
            ViewBag.SummaryForm = summaryType;
            // Attachments are filtered by the TaskSummary object type and the incoming taskTypeId,
            // which may be null or empty for a page opened without an id.
            ViewBag.AnnexList = new AnnexManager(this.CurrentUserInfo).GetList(new AnnexFilter() { CobjectType = CrmBizObjectType.TaskSummary, CobjectTypeID = taskTypeId });
            // Day is the default back target, so Quarter and Year also return to TaskDayOwn.
            string action = "TaskDayOwn";
            if (taskType == TaskType.Day)
            {
                action = "TaskDayOwn";
            }
            else if (taskType == TaskType.Week)
            {
                action = "TaskWeekOwn";
            }
            else if (taskType == TaskType.Month)
            {
                action = "TaskMonthOwn";
            }
            List<KeyValuePair<string, string>> para = new List<KeyValuePair<string, string>>();
            para.Add(new KeyValuePair<string, string>("TargetDate", targetDate.HasValue ? targetDate.Value.ToString("yyyy-MM-dd") : DateTime.Today.ToString("yyyy-MM-dd")));
            // Both links are built by GetWeiXinUrl with no extra parameters, so the target date is
            // not carried into them.
            ViewBag.BackUrl = GetWeiXinUrl(action, null);
            ViewBag.MyTaskDetailUrl = GetWeiXinUrl("TaskViewer", null);
            // Renders the view matching this action's name, reading all values from ViewBag.
            return View();
        }
        #endregion
    }
}
