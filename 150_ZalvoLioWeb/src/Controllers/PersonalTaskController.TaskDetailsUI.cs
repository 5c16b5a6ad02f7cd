/*
 * Builds the detail page for a personal task whose flag is the event type, and redirects any other
 * task type to a general task viewer. It loads the task, fills ViewBag with module-access flags,
 * record-level and module-level operation rights, inspection state, actions, co-create menus, the
 * summary with its comments, attachments and configuration. It then marks the task read and
 * renders the TaskDetailsUI view. Any exception is turned into a redirect to the error page
 * carrying only the exception message.
 */
using System;
using System.Linq;
using System.Web.Mvc;
using ZalvoLio.Model;
using ZalvoLio.BLL;
using ZalvoLio.DAL;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Frame.Const;
using ZalvoLio.ProductModules;
using System.Web.UI.WebControls;
namespace ZalvoLio.Web.Controllers
{
    public partial class PersonalTaskController : MyTaskBaseController
    {

        /// <summary>
        /// The GET action takes the task id. All page state besides the model travels to the view
        /// through ViewBag.
        /// </summary>
        [HttpGet]
        public ActionResult GetTaskDetailsUI(string taskTypeId)
        {
            try
            {
                MyTaskManager myTaskManager = new MyTaskManager();
                MyTaskDetailInfo model = myTaskManager.GetMyTask(taskTypeId);
                //多媒体按钮权限
                ViewBag.EnabledSchedule = ModuleValidateManager.Instance.ModulesOfHasRight(CurrentUserInfo.TypeID).Contains(SoftWareMoudle.Schedule);
                // Like the flag above, each of these repeats the module-right lookup for the
                // current user. A flag is true only when its module is in the returned set.
                ViewBag.EnabledBJ = ModuleValidateManager.Instance.ModulesOfHasRight(CurrentUserInfo.TypeID).Contains(SoftWareMoudle.Marketing);
                ViewBag.EnabledHT = ModuleValidateManager.Instance.ModulesOfHasRight(CurrentUserInfo.TypeID).Contains(SoftWareMoudle.Contract);
                ViewBag.EnabledFY = ModuleValidateManager.Instance.ModulesOfHasRight(CurrentUserInfo.TypeID).Contains(SoftWareMoudle.TaskMgr);
                ViewBag.EnabledFW = ModuleValidateManager.Instance.ModulesOfHasRight(CurrentUserInfo.TypeID).Contains(SoftWareMoudle.Case);
                ViewBag.EnabledHD = ModuleValidateManager.Instance.ModulesOfHasRight(CurrentUserInfo.TypeID).Contains(SoftWareMoudle.Activity);
                ViewBag.EnabledKH = ModuleValidateManager.Instance.ModulesOfHasRight(CurrentUserInfo.TypeID).Contains(SoftWareMoudle.Account);
                ViewBag.EnabledGZL = ModuleValidateManager.Instance.ModulesOfHasRight(CurrentUserInfo.TypeID).Contains(SoftWareMoudle.GZL_Moudle);
                ViewBag.EnabledXS = ModuleValidateManager.Instance.ModulesOfHasRight(CurrentUserInfo.TypeID).Contains(SoftWareMoudle.Customer);
                // Non-event tasks leave here, before any right checks or SetRead. If Flag is null,
                // the comparison is still true and Flag.Value throws, which lands in the catch.
                if (model.Flag != TaskType.Event)
                {
                    return Redirect("~/ActionManage/Personal/TaskViewer/?taskType=" + model.Flag.Value.ToString() + "&creatortypeid=" + model.CreatorTypeID+"&taskTypeId="+taskTypeId);
                }
                RightManager bllRight = new RightManager();
                string ownerUser;
                int rightOwner = 0;
                // The call overwrites the zero initial value with this record's rights bitmask and
                // also returns the record owner's id.
                bllRight.GetSingleRecordRight(CrmBizObjectType.MyTask, RightModuleOpType.MyTaskOper, RightModuleViewType.MyTaskView, taskTypeId, out rightOwner, out ownerUser);
                OperationRightType op = (OperationRightType)rightOwner;
                ViewBag.IsSelf = ownerUser == CurrentUserInfo.TypeID;
                // Because && binds tighter than ||, holding the EditAll or DelAll bit grants that
                // right even to a non-owner. EditSelf or DelSelf grant it only when IsSelf is
                // true. For example, a bitmask with only EditSelf gives Edit = false for someone
                // else's task.
                ViewBag.CanAdd = (op & (OperationRightType.Add)) == OperationRightType.Add && ViewBag.IsSelf;
                ViewBag.Edit = (op & OperationRightType.EditSelf) == OperationRightType.EditSelf && ViewBag.IsSelf || (op & OperationRightType.EditAll) == OperationRightType.EditAll;
                ViewBag.Delete = (op & OperationRightType.DelSelf) == OperationRightType.DelSelf && ViewBag.IsSelf || (op & OperationRightType.DelAll) == OperationRightType.DelAll;
                //需要单独控制的权限
                ViewBag.Invite = bllRight.GetViewRight(RightModuleViewType.MyTaskMemberView) != ViewRightType.None && bllRight.GetSpecialRight(RightModuleSpecialType.TaskInviteMember) == SpecialRightType.HasRight;
                //市场活动转任务需要配置管理员权限
                OperationRightType taskBuiness = bllRight.GetOperationRight(RightModuleOpType.MyTaskOper, "");
                // These SC flags come from the module-wide operation right, queried with an empty
                // id, so they do not depend on this record.
                ViewBag.SC_AllowEditSelf = (taskBuiness & OperationRightType.EditSelf) != OperationRightType.None;
                ViewBag.SC_AllowEditAll = (taskBuiness & OperationRightType.EditAll) != OperationRightType.None;
                ViewBag.SC_AllowDelSelf = (taskBuiness & OperationRightType.DelSelf) != OperationRightType.None;
                ViewBag.SC_AllowDelAll = (taskBuiness & OperationRightType.DelAll) != OperationRightType.None;
                ViewBag.isChecker = model.Viewpeople == CurrentUserInfo.TypeID;
                ViewBag.isChecked = false;
                //判断任务是否审核或回退
                InspectInfo inspectInfo = new InspectManager().GetInspectInfo(CrmBizObjectType.MyTask, taskTypeId);
                if (inspectInfo != null)
                {
                    // A missing IsView value counts as not checked.
                    ViewBag.isChecked = inspectInfo.IsView == null ? false : inspectInfo.IsView.Value;
                }
                ViewBag.InspectInfo = inspectInfo;
                ViewBag.Actions = new MyTaskManageDAL().SelectActions(model.TypeID, true);
                ViewBag.CoObjectMenus = new AssociatedObjectManager().GetCoCreateMenus(CrmBizObjectType.MyTask);

                ViewBag.UserID = CurrentUserInfo.TypeID;
                // The task is marked read only after the task and its rights have loaded without
                // error.
                myTaskManager.SetRead(model.TypeID);
                SetTaskCoObjectViewBag(taskTypeId, model.Flag);
                MyTaskManager myTaskManage = new MyTaskManager();
                ViewBag.Attention = new BasicObjectManagerDAL().IsConcern(CrmBizObjectType.MyTask, taskTypeId);

                MyTaskSummaryInfo summary = new MyTaskSummaryManager().GetMyTaskSummary(taskTypeId);
                if (summary != null)
                {
                    ViewBag.Summary = summary.Content;
                    ViewBag.SummaryID = summary.ID;
                    ViewBag.SummaryCreateTime = summary.CrmCreateDate;
                    ViewBag.SummartUpdateTime = summary.CrmModifyDate;
                    // Comments load only when the summary has an id. This call reads
                    // TargetDate.Value, so a task without a target date throws here.
                    if (summary.ID != null)
                        ViewBag.TaskSummaryPostilList = myTaskManage.GetMyTaskSummaryCommentList(summary.ID, "", 0, model.CreatorTypeID, model.TargetDate.Value, model.Flag.Value);
                }
                ViewBag.CurrentUserInfo = CurrentUserInfo;
                ViewBag.AnnexConfigInfo = ConfigBuilder.Create<AnnexConfigInfo>(true);
                // Attachments are filtered by task object type and this task's id.
                ViewBag.AnnexList = new AnnexManager().GetList(new AnnexFilter() { CobjectType = CrmBizObjectType.MyTask, CobjectTypeID = taskTypeId });

                ViewBag.Config = ConfigBuilder.Create<ActionConfigInfo>(true);

                return View("TaskDetailsUI", model);
            }
            catch (Exception ex)
            {
                // Only ex.Message reaches the error page.
                return RedirectToErrorPage(ex.Message);
            }
        }
    }
}
