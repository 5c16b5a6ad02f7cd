/*
 * Builds the model and view data for the personal task form, for either a new task or an existing
 * one. With no typeid, it checks the general task operation right, moves the requested date (today
 * if none) through TaskDateTranslate and composes a default subject from it; with a typeid, it
 * checks edit rights on that record and loads it. Both paths then set null form ids to 0 and load
 * co-object data and attachments. Any exception becomes a redirect to the error page.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ZalvoLio.BLL;
using ZalvoLio.Frame.Const;
using ZalvoLio.Model;
using ZalvoLio.ProductModules;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;

namespace ZalvoLio.Web.Controllers
{
    public partial class PersonalTaskController : MyTaskBaseController
    {
        [HttpGet]
        public ActionResult TaskOperation(TaskType taskType, DateTime? targetDate, string typeid)
        {
            try
            {
                // Module rights for the user's TypeID decide which sections the view enables;
                // EnabledRC also decides whether schedules are loaded for a week task.
                var hs = ModuleValidateManager.Instance.ModulesOfHasRight(CurrentUserInfo.TypeID);
                ViewBag.EnabledRC = hs.Contains(SoftWareMoudle.RC_Moudle);
                ViewBag.EnabledFY = hs.Contains(SoftWareMoudle.FY_Moudle);
                ViewBag.EnabledKH = hs.Contains(SoftWareMoudle.KH_Moudle);
                ViewBag.EnabledXS = hs.Contains(SoftWareMoudle.XS_Moudle);

                var rightManager = new RightManager();
                MyTaskDetailInfo model;

                if (string.IsNullOrWhiteSpace(typeid))
                {
                    rightManager.HasOperationRight(RightModuleOpType.MyTaskOper, OperationRightType.FunctionRight);
                    if (!targetDate.HasValue)
                    {
                        targetDate = DateTime.Today;
                    }

                    // The date is translated by task type before any later step reads it, so the
                    // schedule range, defaults and subject all use the translated date.
                    targetDate = MyTaskManager.TaskDateTranslate(taskType, targetDate.Value);

                    if (taskType == TaskType.Week && ViewBag.EnabledRC)
                    {
                        // The range covers seven days inclusive: a translated date of the 1st
                        // gives the 1st through the 7th.
                        ViewBag.ScheduleList = new ScheduleManager().GetMyScheduleList(
                            new ScheduleFilter
                            {
                                BeginDate = targetDate.Value,
                                EndDate = targetDate.Value.AddDays(6)
                            }, null);
                    }

                    // For a new task the current user is passed as owner; the edit path passes the
                    // task's creator instead.
                    SetParamDefaultValue(taskType, targetDate.Value, CurrentUserInfo.TypeID);
                    model = new MyTaskDetailInfo();
                    model.Flag = taskType;

                    model.Status = TaskCompleteStateType.NotCompleted;

                    // This reads ViewBag.TaskType rather than the taskType argument.
                    if (ViewBag.TaskType == TaskType.Week)
                    {
                        model.ContentForm = new TaskAssessSchemeManager().GetFormId(KPISchemeSourceType.PersonalScheme, TaskMemberType.Employee);
                    }

                    // Unlisted task types leave the subject empty.
                    switch (taskType)
                    {
                        case TaskType.Year:
                            model.Subject = targetDate.Value.Year.ToString() + ViewBag.TaskTitle;
                            break;
                        case TaskType.Quarter:
                            model.Subject = string.Format("{0}年第{1}{2}", targetDate.Value.Year, targetDate.Value.CurrentQuarter(), ViewBag.TaskTitle);
                            break;
                        case TaskType.Month:
                            model.Subject = string.Format("{0}年第{1}{2}", targetDate.Value.Year, targetDate.Value.Month, ViewBag.TaskTitle);
                            break;
                        case TaskType.Week:
                            model.Subject = string.Format("{0}年{1}月第{2}周目标", targetDate.Value.Year, targetDate.Value.Month, targetDate.Value.CurrentWeek(), ViewBag.TaskTitle);
                            break;
                        case TaskType.Day:
                            model.Subject = string.Format("{0}年{1}月{2}日目标", targetDate.Value.Year, targetDate.Value.Month, targetDate.Value.Day);
                            break;
                        default:
                            model.Subject = string.Empty;
                            break;
                    }
                }
                else
                {
                    // The edit right is checked for this specific record before it is loaded.
                    rightManager.HasSingleRecordEditRight(CrmBizObjectType.MyTask, RightModuleOpType.MyTaskOper, RightModuleViewType.MyTaskView, typeid);
                    model = new MyTaskManager().GetMyTask(typeid);

                    // Flag and TargetDate must both be set on the stored task; a null here throws
                    // and ends in the catch below.
                    targetDate = MyTaskManager.TaskDateTranslate(model.Flag.Value, model.TargetDate.Value);

                    // The query's taskType, not the stored Flag, is what this call and
                    // SetTaskCoObjectViewBag receive.
                    SetParamDefaultValue(taskType, targetDate.Value, model.CreatorTypeID);
                }

                // Null form ids become 0, so the view always gets a value for both.
                if (!model.ContentForm.HasValue) { model.ContentForm = 0; }
                if (!model.SummeryForm.HasValue) { model.SummeryForm = 0; }

                SetTaskCoObjectViewBag(model.TypeID, taskType);

                #region 附件

                // Attachments are those linked to the MyTask object with this model's TypeID.
                ViewBag.AnnexList = new AnnexManager().GetList(new AnnexFilter { CobjectType = CrmBizObjectType.MyTask, CobjectTypeID = model.TypeID });

                #endregion

                return View(model);
            }
            catch (Exception ex)
            {
                // Only the exception message reaches the error page.
                return RedirectToErrorPage(ex.Message);
            }
        }
    }
}
