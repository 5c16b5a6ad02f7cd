/*
 * Builds the mobile daily work-plan page for one employee and one day. The action first finds the
 * day's task, either by an explicit task ID or by employee and date, and then runs the rights
 * checks. It then turns the resolved date into a whole-day time window and uses that window to
 * load work details, summary comments, form data and schedules. All of these go to the view
 * through ViewBag, with the task itself, which may be null, as the model.
 */
using ZalvoLio.BLL;
using ZalvoLio.Model;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using DoddleReport;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using System.Web.Security;
using ZalvoLio.Frame.Const;
using ZalvoLio.ProductModules;
using Newtonsoft.Json.Linq;
using ZalvoLio.Frame.Configuration;

namespace ZalvoLio.Web.Controllers
{
    public partial class MobileController : MobileBaseController
    {
        /// <summary>
        /// A null days counts as zero, and a blank employeeTypeID falls back to the current user.
        /// Any exception thrown inside sends the user to the error page with the exception message.
        /// </summary>
        public ActionResult ViewDailyTarget(int? days, DateTime? taskDate, string employeeTypeID = "", bool isDialog = false,string taskTypeID="")
        {
            try
            {
                // The module set comes from the current user, and each flag below tells the view
                // whether one module is available. EnabledRC also decides later whether schedules
                // are loaded.
                HashSet<SoftWareMoudle> mm = ModuleValidateManager.Instance.ModulesOfHasRight(CurrentUserInfo.TypeID);
                ViewBag.EnabledRC = mm.Contains(SoftWareMoudle.RC);
                ViewBag.EnabledBJ = mm.Contains(SoftWareMoudle.BJ);
                ViewBag.EnabledHT = mm.Contains(SoftWareMoudle.HT);
                ViewBag.EnabledFY = mm.Contains(SoftWareMoudle.FY);
                ViewBag.EnabledFW = mm.Contains(SoftWareMoudle.FW);
                ViewBag.EnabledHD = mm.Contains(SoftWareMoudle.HD);
                ViewBag.EnabledKH = mm.Contains(SoftWareMoudle.KH);
                ViewBag.EnabledMB = mm.Contains(SoftWareMoudle.MB);
                ViewBag.EnabledGZL = mm.Contains(SoftWareMoudle.GZL);
                ViewBag.EnabledGSPT = mm.Contains(SoftWareMoudle.GSPT);
                ViewBag.EnabledXS = mm.Contains(SoftWareMoudle.XS);
                employeeTypeID = string.IsNullOrWhiteSpace(employeeTypeID) ? CurrentUserInfo.TypeID : employeeTypeID;

                ViewBag.TaskTypeID = "";
                days = !days.HasValue ? 0 : days;
                // The day shown is the base date shifted by days, and the base is today when no
                // taskDate is given. For example, days = -1 with no taskDate shows yesterday's
                // plan.
                taskDate = !taskDate.HasValue ? DateTime.Today.AddDays(days.Value) : DateTime.Parse(taskDate.ToString()).AddDays(days.Value);

                MyTaskManager manager = new MyTaskManager();
                MyTaskSummaryManager managerSummary = new MyTaskSummaryManager();
                MyTaskDetailInfo taskModel = null;
                // An explicit task ID takes precedence over looking up the work-plan task by
                // employee and date.
                if (!string.IsNullOrWhiteSpace(taskTypeID))
                {
                    taskModel = manager.GetMyTask(taskTypeID);
                }
                else
                {
                    taskModel = manager.GetMyTask(employeeTypeID, TaskType.Work_Plan,  taskDate.Value);
                }
                // When a task is found, its own ID, creator and target date replace the request
                // values. This lets a task opened by ID show its creator's day rather than the
                // requested one.
                if (taskModel != null)
                {
                    taskTypeID = taskModel.TypeID;
                    employeeTypeID = taskModel.CreatorTypeID;
                    taskDate = MyTaskManager.TaskDateTranslate(TaskType.Work_Plan, taskModel.TargetDate.Value);
                }
                else
                {
                    taskDate = MyTaskManager.TaskDateTranslate(TaskType.Work_Plan, taskDate.Value);
                }

                RightManager managerRight = new RightManager();
                int opCode = 0;
                ViewBag.ScheduleAdd = managerRight.GetViewRight(RightModuleViewType.ScheduleTarget) != ViewRightType.None;
                if (!string.IsNullOrWhiteSpace(taskTypeID))
                {
                    // employeeTypeID is an out argument here, so the value set by this rights call
                    // is the one every later query uses.
                    managerRight.GetSingleRecordRight(CrmBizObjectType.MyTask, RightModuleOpType.ADD, RightModuleViewType.QuickModuleView, taskTypeID, out opCode, out employeeTypeID);
                }
                else
                {
                    managerRight.CheckEmptyTaskRight(CurrentUserInfo.TypeID, employeeTypeID);
                    managerRight.GetOperationRight(RightModuleOpType.ADD, "");
                }

                // The window runs from 00:00:00 to 23:59:59 on the date part of taskDate, so the
                // time of day in taskDate is dropped.
                DateTime startDateTime = Convert.ToDateTime(string.Format("{0} 00:00:00", DateTime.Parse(taskDate.ToString()).ToString("yyyy-MM-dd")));
                DateTime endDateTime = Convert.ToDateTime(string.Format("{0} 23:59:59", DateTime.Parse(taskDate.ToString()).ToString("yyyy-MM-dd")));
                DateTime nowDateTime = DateTime.Now;
                ViewBag.TodayIsRange = false;
                // TodayIsRange is true only when the current time falls inside the displayed day's
                // window, with both ends included.
                if (nowDateTime >= startDateTime && nowDateTime <= endDateTime)
                {
                    ViewBag.TodayIsRange = true;
                }
                else
                {
                    ViewBag.TodayIsRange = false;
                }
                //查询查看人员的每日工作进度list

                ViewBag.WorkDetails = manager.SelectEmployeeWorkDeatilComment(employeeTypeID
                    , startDateTime, endDateTime);

                //要找到日任务对应的表单
                if (taskModel != null)
                {
                    MyTaskSummaryInfo sumInfo = managerSummary.GetMyTaskSummary(taskModel.TypeID);
                    // Summary data is loaded when either a summary record exists or the task has a
                    // positive summary form ID.
                    if (sumInfo != null || (taskModel.SummeryForm.HasValue && taskModel.SummeryForm.Value > 0)) //启用了日自动选择表单的计算
                    {
                        // A positive summary form takes priority over the summary record. In the
                        // else branch sumInfo cannot be null, because the outer condition then
                        // requires it.
                        if (taskModel.SummeryForm.HasValue && taskModel.SummeryForm.Value > 0)
                        {
                            ViewBag.CommentList = manager.GetMyTaskSummaryCommentList(0, taskModel.TypeID,
                                taskModel.SummeryForm.Value, employeeTypeID, taskDate.Value, TaskType.Work_Plan);
                            //导入子表单数据
                            List<MobileFormInfo> lstParentForm = new List<MobileFormInfo>();
                            DataTable dtChildForm = new DataTable();
                            // The parent-form list and the child-form table come back through out
                            // parameters, so the empty instances created above are replaced.
                            GetFormData(taskModel.SummeryForm.Value, taskModel.TypeID, FormDataType.TYPE_DAILY, out lstParentForm, out dtChildForm);
                            ViewBag.ChildForm = dtChildForm;
                            ViewBag.ParentForm = lstParentForm;
                        }
                        else
                        {
                            ViewBag.CommentList = manager.GetMyTaskSummaryCommentList(sumInfo.ID
                                , "", 0, employeeTypeID, taskDate.Value, TaskType.Work_Plan);
                        }
                        ViewBag.TaskSummary = sumInfo;
                    }

                    ViewBag.TaskTypeID = taskModel.TypeID;
                }

                // Schedules are queried by due date within the same day window, and only when the
                // RC module is enabled. Otherwise the view receives null.
                if (ViewBag.EnabledRC)
                {
                    List<ScheduleBaseInfo> lstSchedule = GetTaskScheduleList(TaskType.Work_Plan
                       , startDateTime, endDateTime, ScheduleViewRangeType.DueDate, employeeTypeID);
                    ViewBag.ScheduleList = lstSchedule;
                }
                else
                {
                    ViewBag.ScheduleList = null;
                }

                ViewBag.TaskDate = DateTime.Parse(taskDate.ToString()).ToString("yyyy-MM-dd");
                // The view gets 0 when there is no task or the task has no summary form.
                ViewBag.SummaryForm = taskModel == null ? 0 : (taskModel.SummeryForm.HasValue ? taskModel.SummeryForm.Value : 0);
                ViewBag.IsDialog = isDialog;
                ViewBag.EmployeeTypeID = employeeTypeID;
                return View(taskModel);
            }
            catch (Exception e)
            {
                return RedirectToErrorPage(e.Message);
            }
        }
    }
}
