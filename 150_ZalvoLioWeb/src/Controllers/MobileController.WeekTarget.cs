/*
 * Builds the mobile page for one employee's weekly target. It first works out a target date from
 * optional week and interval offsets. It then loads the weekly task, either by task ID or by
 * employee and date. When a task is found, it adds the target form, summary form and comment lists
 * to the ViewBag. Last, it sets schedule rights, a seven-day date range from the date's
 * SundayDate, work-detail comments and the schedule list, and renders the view with the task as
 * model.
 */
using ZalvoLio.BLL;
using ZalvoLio.Frame.Const;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace ZalvoLio.Web.Controllers
{
    public partial class MobileController : MobileBaseController
    {
        #region 查看日周目标

        /// <summary>
        /// A null taskTypeID, blank employeeTypeID or null targetDate is filled in below. Passing
        /// week or interval with a null targetDate makes .Value throw, so the request ends on the
        /// error page.
        /// </summary>
        public ActionResult ViewWeekTarget(int? interval, int? week, DateTime? targetDate, string employeeTypeID = "", bool isDialog = false,string taskTypeID="")
        {
            try
            {
                // Each flag is placed on the ViewBag for the view to read. This action itself only
                // checks EnabledRC, which decides whether schedules are loaded.
                var modulesOfHasRight = ZalvoLio.ProductModules.ModuleValidateManager.Instance.ModulesOfHasRight(this.CurrentUserInfo.TypeID);

                this.ViewBag.EnabledRC = modulesOfHasRight.Contains(SoftWareMoudle.CRM);
                this.ViewBag.EnabledBJ = modulesOfHasRight.Contains(SoftWareMoudle.DataExport);
                this.ViewBag.EnabledHT = modulesOfHasRight.Contains(SoftWareMoudle.ContractManagement);
                this.ViewBag.EnabledFY = modulesOfHasRight.Contains(SoftWareMoudle.ApprovalProcess);
                this.ViewBag.EnabledFW = modulesOfHasRight.Contains(SoftWareMoudle.Repair);
                this.ViewBag.EnabledHD = modulesOfHasRight.Contains(SoftWareMoudle.Activity);
                this.ViewBag.EnabledKH = modulesOfHasRight.Contains(SoftWareMoudle.Customer);
                this.ViewBag.EnabledMB = modulesOfHasRight.Contains(SoftWareMoudle.Promotion);
                this.ViewBag.EnabledGZL = modulesOfHasRight.Contains(SoftWareMoudle.SalaryManagement);
                this.ViewBag.EnabledGSPT = modulesOfHasRight.Contains(SoftWareMoudle.ExpenseManagement);
                this.ViewBag.EnabledXS = modulesOfHasRight.Contains(SoftWareMoudle.Grasp);


                #region 初始化时间

                if (week != null)
                {
                    targetDate = targetDate.Value.FirstSundayDate();

                    // Weeks are counted from 1. For example, week 3 adds 14 days to
                    // FirstSundayDate of the given date.
                    targetDate = targetDate.Value.AddDays((week.Value - 1) * 7);
                }

                if (interval != null)
                {
                    // This runs after the week step, so the two offsets add up. For example,
                    // interval -1 moves the date back 7 days.
                    targetDate = targetDate.Value.AddDays(interval.Value * 7);
                }

                #endregion

                var mtbll = new MyTaskManager();

                var mtsbll = new MyTaskSummaryManager();

                MyTaskDetailInfo taskModel = null;

                // A blank employee ID falls back to the current user.
                employeeTypeID = string.IsNullOrWhiteSpace(employeeTypeID) ? CurrentUserInfo.TypeID : employeeTypeID;

                this.ViewBag.TaskTypeID = "";

                // An explicit task ID takes priority over any date lookup. Only the date lookup
                // falls back to today when no date is given.
                if (!string.IsNullOrWhiteSpace(taskTypeID))
                {
                    taskModel = mtbll.GetMyTask(taskTypeID);
                }
                else
                {
                    targetDate = targetDate ?? DateTime.Today;
                    taskModel = mtbll.GetMyTask(employeeTypeID, TaskType.Weekly, targetDate.Value);
                }
                

                if (taskModel != null)
                {
                    // From here on, the employee is the task's creator, whatever was passed in.
                    taskTypeID = taskModel.TypeID;
                    employeeTypeID = taskModel.CreatorTypeID;
                    this.ViewBag.TaskTypeID = taskModel.TypeID;

                    // Replaces the requested date with the task's own target date, converted by
                    // TaskDateTranslate. Comments, the date range and schedules all use this
                    // value.
                    targetDate = MyTaskManager.TaskDateTranslate(TaskType.Weekly, taskModel.TargetDate.Value);//统一标准时间

                    ViewBag.TaskCommentList = mtbll.GetMyTaskCommentList(taskTypeID, employeeTypeID, targetDate.Value, TaskType.Weekly);

                    #region 目标表单取值

                    if (taskModel.ContentForm.HasValue)
                    {
                        // A form ID of zero or less means there is no target form, so nothing is
                        // loaded.
                        if (taskModel.ContentForm.Value > 0)
                        {
                            var contentFormList = new List<MobileFormInfo>();
                            var contentDt = new DataTable();

                            GetFormData(taskModel.ContentForm.Value, taskModel.TypeID, FormDataType.Target,
                                out contentFormList, out contentDt);

                            ViewBag.ContentChildForm = contentDt;
                            ViewBag.ContentParentForm = contentFormList;
                        }
                    }

                    #endregion

                    #region 总结表单取值

                    var taskSummeryModel =  mtsbll.GetMyTaskSummary(taskModel.TypeID);

                    
                    // Enters when a summary record exists or a positive summary form is set.
                    if (taskSummeryModel!=null||(taskModel.SummeryForm.HasValue && taskModel.SummeryForm.Value > 0))
                    {
                        // With a summary form, comments are looked up by task ID and form ID.
                        // Without one, they are looked up by summary ID.
                        if(taskModel.SummeryForm!=null&&taskModel.SummeryForm.Value>0)
                        {
                            ViewBag.SummaryCommentList = mtbll.GetMyTaskSummaryCommentList(0, taskModel.TypeID, taskModel.SummeryForm.Value, employeeTypeID, targetDate.Value, TaskType.WeeklySummary);

                            var summeryFormList = new List<MobileFormInfo>();
                            var summeryDt= new DataTable();

                            GetFormData(taskModel.SummeryForm.Value, taskModel.TypeID, FormDataType.Summary,
                                out summeryFormList, out summeryDt);

                            ViewBag.SummeryChildForm = summeryDt;
                            ViewBag.SummeryParentForm = summeryFormList;
                        }
                        else
                        {
                            ViewBag.SummaryCommentList = mtbll.GetMyTaskSummaryCommentList(taskSummeryModel.ID, "", 0, employeeTypeID, targetDate.Value, TaskType.WeeklySummary);
                        }

                        ViewBag.TaskSummary = taskSummeryModel;
                    }

                    #endregion
                }
                else
                {
                    // With no task found, the requested date is still converted with
                    // TaskDateTranslate, so the range below uses the same rule.
                    targetDate = MyTaskManager.TaskDateTranslate(TaskType.Weekly, targetDate.Value);
                }
                #region 日程相关控制

                var rbll = new RightManager();

                int scheduleAddRight = 0;

                // Adding schedules is offered unless the day-schedule view right is None.
                ViewBag.ScheduleAdd = !(rbll.GetViewRight(RightModuleViewType.DaySchedule) == ViewRightType.None);

                if (!string.IsNullOrWhiteSpace(taskTypeID))
                {
                    // With a task ID, employeeTypeID is an out argument here, so it is overwritten
                    // for the work-detail and schedule queries below.
                    rbll.GetSingleRecordRight(CrmBizObjectType.Task,
                        RightModuleOpType.AddNew,
                        RightModuleViewType.MyWeeklyTarget,
                        taskTypeID,
                        out scheduleAddRight, out employeeTypeID);
                }
                else
                {
                    rbll.CheckEmptyTaskRight(CurrentUserInfo.TypeID, employeeTypeID);

                    rbll.GetOperationRight(RightModuleOpType.AddNew, "");
                }

                #endregion

                DateTime? beginDate, endDate;

                beginDate = targetDate;
                endDate = targetDate;
                // The range starts at the date SundayDate returns and ends six days later. For
                // example, a Sunday of 2 June gives 2 June to 8 June.
                beginDate = targetDate.Value.SundayDate();
                endDate = beginDate.Value.AddDays(6);

                ViewBag.StartDate = beginDate.Value.ToString("yyyy-MM-dd");
                ViewBag.EndDate = endDate.Value.ToString("yyyy-MM-dd");

                ViewBag.week = targetDate.Value.CurrentWeek();

                ViewBag.TargetDate = targetDate.Value.ToString("yyyy-MM-dd");

                ViewBag.WorkDetails = mtbll.SelectEmployeeWorkDeatilComment(employeeTypeID, beginDate.Value,
                    endDate.Value);

                // Without the CRM module, ScheduleList is set to null, so the view receives no
                // schedules.
                if (ViewBag.EnabledRC)
                {
                    var scheduleList = GetTaskScheduleList(TaskType.Weekly, beginDate.Value, endDate.Value, ScheduleViewRangeType.Weekly, employeeTypeID);

                    ViewBag.ScheduleList = scheduleList;
                }
                else
                {
                    ViewBag.ScheduleList = null;
                }

                // This is 0 when there is no task or no summary form, and the form ID otherwise.
                ViewBag.SummaryForm = (taskModel==null?0 : taskModel.SummeryForm.HasValue? taskModel.SummeryForm.Value:0);

                ViewBag.IsDialog = isDialog;

                ViewBag.EmployeeTypeID = employeeTypeID;



                return View(taskModel);
            }
            catch (Exception ex)
            {
                // Any exception above, including a null date being read, sends the user to the
                // error page with the exception message.
                return RedirectToErrorPage(ex.Message);
            }
        }

        #endregion

    }
}
