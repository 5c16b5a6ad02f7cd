/*
 * Builds the personal task page for one task or one creator, type and date. It first records which
 * product modules the user may use, then settles the date, task type and creator either from a
 * stored task or from the request. Once a task is found, its own id, creator, date and flag
 * replace the request values, so every later query uses them. The rights lookup that follows may
 * replace the creator once more. The method then fills the ViewBag with rights, work-detail rows
 * for a date range, summary, attachments and KPI data, and renders the view with the task, which
 * can be null.
 */
using ZalvoLio.BLL;
using ZalvoLio.DAL;
using ZalvoLio.Frame.Const;
using ZalvoLio.Model;
using ZalvoLio.ProductModules;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using System;
using System.Data;
using System.Web.Mvc;
namespace ZalvoLio.Web.Controllers
{
	/// <summary>
	/// 我的任务控制器
	/// </summary>
	public partial class PersonalTaskController : MyTaskBaseController
	{
		/// <summary>
		/// 我的任务界面
		/// </summary>
		/// <param name="taskType"></param>
		/// <param name="TargetDate"></param>
		/// <param name="olddate"></param>
		/// <param name="creatortypeid"></param>
		/// <param name="taskTypeId"></param>
		/// <returns></returns>
		[HttpGet]
		public ActionResult TaskViewer(TaskType taskType, DateTime? TargetDate, DateTime? olddate, string creatortypeid, string taskTypeId)
		{
			ActionResult result;
			try
			{
				// Each Enabled flag below is true only when this set, resolved for the current
				// user, holds that module. The view reads the flags directly.
				global::System.Collections.Generic.HashSet<SoftWareMoudle> softWareMoudles = ModuleValidateManager.Instance.ModulesOfHasRight(CurrentUserInfo.TypeID);

				base.ViewBag.EnabledRC = softWareMoudles.Contains(SoftWareMoudle.PersonalManage);
				base.ViewBag.EnabledBJ = softWareMoudles.Contains(SoftWareMoudle.Marketing);
				base.ViewBag.EnabledHT = softWareMoudles.Contains(SoftWareMoudle.HT_Moudle);
				base.ViewBag.EnabledFY = softWareMoudles.Contains(SoftWareMoudle.PerformanceManage);
				base.ViewBag.EnabledFW = softWareMoudles.Contains(SoftWareMoudle.FW_Moudle);
				base.ViewBag.EnabledHD = softWareMoudles.Contains(SoftWareMoudle.ArchivesManagement);
				base.ViewBag.EnabledKH = softWareMoudles.Contains(SoftWareMoudle.KH_Moudle);
				base.ViewBag.EnabledMB = softWareMoudles.Contains(SoftWareMoudle.XS_Moudle);
				base.ViewBag.EnabledGZL = softWareMoudles.Contains(SoftWareMoudle.WorkflowDesigner);
				base.ViewBag.EnabledGSPT = softWareMoudles.Contains(SoftWareMoudle.EnterpriseWeibo);
				base.ViewBag.EnabledXS = softWareMoudles.Contains(SoftWareMoudle.Chance);
				// A missing TargetDate falls back to today, so every later TargetDate.Value read
				// has a value.
				if (!TargetDate.HasValue)
				{
					TargetDate = DateTime.Today;
				}
				DateTime date;
				if (olddate.HasValue)
				{
					date = olddate.Value;
					// This only applies to Day pages whose olddate lies in a different year or
					// month than TargetDate. For example, an olddate in one month and a TargetDate
					// in the next replace TargetDate with its FirstSundayDate().
					if (date.Year != TargetDate.Value.Year || date.Month != TargetDate.Value.Month)
					{
						if (taskType == TaskType.Day)
						{
							TargetDate = new DateTime?(TargetDate.Value.FirstSundayDate());
						}
					}
				}
				if (string.IsNullOrWhiteSpace(creatortypeid))
				{
					creatortypeid = CurrentUserInfo.TypeID;
				}
				MyTaskManager myTaskManager = new MyTaskManager();
				MyTaskDetailInfo myTaskDetailInfo = null;
				// These ViewBag entries are set to null up front so the view finds them even when
				// no task or KPI scheme is found later.
				base.ViewBag.TaskSummary = null;
				base.ViewBag.TaskPostilList = null;
				base.ViewBag.TaskSummaryPostilList = null;
				base.ViewBag.Config = ConfigBuilder.Create<ActionConfigInfo>(true);
				base.ViewBag.KPIScheme = null;
				base.ViewBag.KPISchemeItems = null;
				base.ViewBag.UserID = CurrentUserInfo.TypeID;
				// An explicit taskTypeId takes priority. Only without one is the task looked up by
				// creator, type and date.
				if (!string.IsNullOrWhiteSpace(taskTypeId))
				{
					myTaskDetailInfo = myTaskManager.GetMyTask(taskTypeId);
					if (myTaskDetailInfo != null)
					{
						// A task whose Flag is None is shown by the generic details page instead.
						// The redirect passes along the caller's dlgUID.
						if (myTaskDetailInfo.Flag == TaskType.None)
						{
							return base.Redirect(string.Concat(new string[]
							{
								"~/ActionManage/Personal/GetTaskDetailsUI/?taskTypeId=",taskTypeId ,
								"&dlgUID=",
								base.Request["dlgUID"]
							}));
						}
						taskType = myTaskDetailInfo.Flag.Value;
					}
				}
				else
				{
					myTaskDetailInfo = myTaskManager.GetMyTask(creatortypeid, taskType, TargetDate.Value);
				}
				if (myTaskDetailInfo != null)
				{
					taskTypeId = myTaskDetailInfo.TypeID;
					creatortypeid = myTaskDetailInfo.CreatorTypeID;
					// On the id path taskType already equals the task's Flag here. On the lookup
					// path it is still the requested type when the date is translated.
					TargetDate = new DateTime?(MyTaskManager.TaskDateTranslate(taskType, myTaskDetailInfo.TargetDate.Value));
					taskType = myTaskDetailInfo.Flag.Value;
					SetParamDefaultValue(taskType, TargetDate.Value, myTaskDetailInfo.CreatorTypeID);
				}
				else
				{
					TargetDate = new DateTime?(MyTaskManager.TaskDateTranslate(taskType, TargetDate.Value));
					SetParamDefaultValue(taskType, TargetDate.Value, creatortypeid);
				}
				RightManager rightManager = new RightManager();
				int operateRight = 0;
				OperationRightType operationRight;
				if (!string.IsNullOrWhiteSpace(taskTypeId))
				{
					// The out argument overwrites creatortypeid with the value the rights lookup
					// returns, so IsSelf and later queries use it.
					rightManager.GetSingleRecordRight(CrmBizObjectType.MyTask, RightModuleOpType.MyTaskOper, RightModuleViewType.MyTaskView, taskTypeId, out operateRight, out creatortypeid);
					operationRight = (OperationRightType)operateRight;
				}
				else
				{
					rightManager.CheckEmptyTaskRight(CurrentUserInfo.TypeID, creatortypeid);
					operationRight = rightManager.GetOperationRight(RightModuleOpType.MyTaskOper, "");
				}
				base.ViewBag.IsSelf = (creatortypeid == CurrentUserInfo.TypeID);
				// Rights are bit flags. For example, a right holding EditSelf but not EditAll
				// allows editing only when the viewer is the creator.
				base.ViewBag.CanAdd = (base.ViewBag.IsSelf && (operationRight & OperationRightType.Add) == OperationRightType.Add);
				base.ViewBag.Edit = ((operationRight & OperationRightType.EditSelf) == OperationRightType.EditSelf && base.ViewBag.IsSelf || (operationRight & OperationRightType.EditAll) == OperationRightType.EditAll);
				base.ViewBag.Delete = ((operationRight & OperationRightType.DelSelf) == OperationRightType.DelSelf && base.ViewBag.IsSelf || (operationRight & OperationRightType.DelAll) == OperationRightType.DelAll);
				ViewRightType viewRight = rightManager.GetViewRight(RightModuleViewType.MyTaskMemberView);
				SpecialRightType specialRight = rightManager.GetSpecialRight(RightModuleSpecialType.TaskInviteMember);
				// Inviting needs both some member-view right and the TaskInviteMember special
				// right.
				base.ViewBag.Invite = (viewRight != ViewRightType.None && specialRight == SpecialRightType.HasRight);
				MyTaskSummaryManager myTaskSummaryManager = new MyTaskSummaryManager();
				DataTable dataTable = null;
				switch (taskType)
				{
				// For example, a start on the 1st of a 31-day month gives AddMonths(1) as the 1st
				// of the next month and AddDays(-1) as the 31st, ended at ToLateNight().
				case TaskType.Month:
					{
						DateTime startDate = TargetDate.Value;
						DateTime endDate = startDate.AddMonths(1).AddDays(-1.0).ToLateNight();
						dataTable = myTaskManager.SelectEmployeeWorkDeatilComment(creatortypeid, startDate, endDate);
						base.ViewBag.StartDate = startDate;
						base.ViewBag.EndDate = endDate;
						break;
					}
				case TaskType.Day:
					{
						// The range begins at SundayDate() of the target and ends at ToLateNight()
						// six days later, seven days in all.
						DateTime startDate = TargetDate.Value.SundayDate();
						DateTime endDate = startDate.AddDays(6.0).ToLateNight();
						dataTable = myTaskManager.SelectEmployeeWorkDeatilComment(creatortypeid, startDate, endDate);
						base.ViewBag.StartDate = startDate;
						base.ViewBag.EndDate = endDate;
						break;
					}
				case TaskType.Week:
					{
						DateTime startDate = TargetDate.Value;
						// Here start and end share the same day, the end pushed to ToLateNight().
						DateTime endDate = TargetDate.Value.ToLateNight();
						dataTable = myTaskManager.SelectEmployeeWorkDeatilComment(creatortypeid, startDate, endDate);
						base.ViewBag.StartDate = startDate;
						base.ViewBag.EndDate = endDate;
						break;
					}
				}
				base.ViewBag.WorkDetails = dataTable;
				base.ViewBag.TargetDate = TargetDate.Value;
				base.ViewBag.TaskType = taskType;
				if (myTaskDetailInfo != null)
				{
					// The task is marked read only when someone other than its creator opens it.
					if (CurrentUserInfo.TypeID != myTaskDetailInfo.CreatorTypeID)
					{
						myTaskManager.SetRead(myTaskDetailInfo.TypeID);
					}
					MyTaskSummaryInfo myTaskSummary = myTaskSummaryManager.GetMyTaskSummary(myTaskDetailInfo.TypeID);
					base.ViewBag.TaskSummary = myTaskSummary;
					base.ViewBag.Attention = new BasicObjectManagerDAL().IsConcern(CrmBizObjectType.MyTask, myTaskDetailInfo.TypeID);
					base.ViewBag.AnnexList = new AnnexManager().GetList(new AnnexFilter
					{
						CobjectType = CrmBizObjectType.MyTask,
						CobjectTypeID = myTaskDetailInfo.TypeID
					});
				}
				// Without a task an empty id is passed. The type is always TaskType.Week, whatever
				// taskType is.
				SetTaskCoObjectViewBag((myTaskDetailInfo == null) ? string.Empty : myTaskDetailInfo.TypeID, new TaskType?(TaskType.Week));

				if (taskType == TaskType.Day || taskType == TaskType.Week)
				{
					TaskAssessSchemeManager taskAssessSchemeManager = new TaskAssessSchemeManager();
					TaskAssessType taskAssessType = TaskAssessType.Week;
					if (taskType == TaskType.Week)
					{
						taskAssessType = TaskAssessType.Week;
					}
					else if (taskType == TaskType.Day)
					{
						taskAssessType = TaskAssessType.Day;
					}
					// Scheme, score and scorer flag are looked up for the resolved creator. With
					// no scheme, KPIScheme and KPISchemeItems stay null.
					TaskAssessSchemeInfo kpiScheme = taskAssessSchemeManager.GetKPIScheme(taskAssessType, creatortypeid);
					if (kpiScheme != null)
					{
						base.ViewBag.KPIScheme = kpiScheme;
						if (taskAssessType == TaskAssessType.Week)
						{
							base.ViewBag.KPISchemeItems = kpiScheme.DayKPIList;
						}
						else if (taskAssessType == TaskAssessType.Day)
						{
							base.ViewBag.KPISchemeItems = kpiScheme.WeekKPIList;
						}
						// The score is looked up by target date, creator, scheme id and the task's
						// own type.
						base.ViewBag.Score = new TaskAssessScoreManager().GetKpiScore(TargetDate.Value, creatortypeid, kpiScheme.TypeID, taskType);
						base.ViewBag.IsScorer = taskAssessSchemeManager.IsScorer(kpiScheme.TypeID, CurrentUserInfo.TypeID);
					}
				}
				base.ViewBag.AnnexConfigInfo = ConfigBuilder.Create<AnnexConfigInfo>(true);
				base.ViewBag.CurrentUserInfo = CurrentUserInfo;
				base.ViewBag.SM = base.Request["sm"];
				// A missing or blank "sm" request value defaults to "calender".
				if (string.IsNullOrWhiteSpace(base.ViewBag.SM))
				{
					base.ViewBag.SM = "calender";
				}
				result = base.View(myTaskDetailInfo);
			}
			catch (Exception ex)
			{
				// Any exception, including a missing Flag or TargetDate value on the task, ends
				// here and shows the error page with its message.
				result = RedirectToErrorPage(ex.Message);
			}
			return result;
		}
	}
}
