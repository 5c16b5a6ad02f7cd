/*
 * Prepares and renders the WeChat page for creating or editing a year, quarter, month, week or day
 * task. An empty typeid means a new task: the date defaults to today, the subject is composed from
 * that date, and the model row stays null. Otherwise the stored row and its items are loaded. Both
 * paths then resolve a task-set scheme, pick a template, decide whether review applies, and gather
 * custom fields, attachments and a back link into ViewBag/ViewData. Any exception redirects to the
 * error page with its message.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ZalvoLio.Common.Util;
using ZalvoLio.Frame.Const;
using ZalvoLio.Business.MyTask;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.Configuration;
using ZalvoLio.PubBusiness.ProductModules;
using ZalvoLio.PubBusiness.RightManage;
using ZalvoLio.PubBusiness.CommonBusiness;
using ZalvoLio.PubBusiness.Template;
using ZalvoLio.PubBusiness.Dict;
using ZalvoLio.WeiXinWeb;

namespace ZalvoLio.Web.Controllers
{
    /// <summary>
    /// 工作总结与工作计划的新增编辑查看控制器
    /// </summary>
    public partial class WeiXinApp_MyTaskController : CRMWeiXinAppBaseController
    {
        [HttpGet]
        public ActionResult TaskOperation(TaskType taskType, DateTime? targetDate, string typeid)
        {
            try
            {
                // Without a current user the action returns null instead of a view.
                if (!UserExists()) return null;

                // Module flags tell the view which related features (customer, service, sales and
                // the FY module) to offer for this user's type.
                var manager = ModuleValidateManager.Instance;
                var modules = manager.ModulesOfHasRight(this.CurrentUserInfo.TypeID);
                ViewBag.EnabledRC = modules.Contains(SoftWareMoudle.客户管理);
                ViewBag.EnabledFY = modules.Contains(SoftWareMoudle.FY_Moudle);
                ViewBag.EnabledKH = modules.Contains(SoftWareMoudle.客户服务);
                ViewBag.EnabledXS = modules.Contains(SoftWareMoudle.销售管理);
                ViewBag.IsEssenceCRM = manager.IsEssenceCRM;


                var rightManager = new RightManager(CurrentUserInfo);
                // Adding schedules is offered whenever the user has any schedule view right other
                // than None.
                ViewBag.ScheduleAdd = rightManager.GetViewRight(RightModuleViewType.Schedule) != ViewRightType.None;

                // The global action config supplies the fallback review flags used when no scheme
                // exists or when the scheme defers to defaults.
                var action = SystemConfigManager.Create<ActionConfigInfo>(true);
                MyTaskManager myTaskManager = new MyTaskManager(CurrentUserInfo);
                TaskSetSchemeManager taskSetSchemeManager = new TaskSetSchemeManager(CurrentUserInfo);

                // dr stays null for a new task; later steps test it to tell new from existing and
                // it is passed to View as the model.
                DataRow dr = null;

                string creatorTypeID = string.Empty;

                int? taskSetSchemeID = null;

                // IsCheck starts false, so Day tasks, which no switch below handles, keep it
                // false.
                ViewBag.IsCheck = false;

                bool allowModifyField = false;

                // Stays null unless an existing task has a scheme; then it holds only the scheme's
                // fields whose FormID is 0.
                ViewBag.AllowModifyField = null;

                int useFormID = 0;

                List<MyTaskItemInfo> myTaskItemList = new List<MyTaskItemInfo>();

                #region 有权限 新增
                ViewBag.TaskTitle = EnumNameConvert.GetNamedEnumItemDisplayName(taskType);     //页面标题
                if (string.IsNullOrWhiteSpace(typeid))
                {
                    rightManager.HasOperationRight(RightModuleOpType.ScheduleOper, OperationRightType.Add);

                    if (!targetDate.HasValue)
                    {
                        targetDate = DateTime.Today;
                    }
                    // The requested date, or today when none was given, is converted for the task
                    // type before it feeds the subject text and the back link.
                    targetDate = MyTaskManager.TaskDateTranslate(taskType, targetDate.Value);

                    creatorTypeID = CurrentUserInfo.TypeID;

                    ViewData["CreatorTypeID"] = CurrentUserInfo.TypeID;
                    ViewData["Flag"] = taskType;
                    ViewData["Status"] = 0; //是还没有审核，因为刚开始创建
                    ViewData["ContentForm"] = 0;

                    // The subject is built from the converted date; year, quarter and month use
                    // the enum display title, while week and day use fixed suffixes, and unknown
                    // types get an empty subject.
                    switch (taskType)
                    {
                        case TaskType.Year:
                            ViewData["Subject"] = (targetDate.Value.Year).ToString() + ViewBag.TaskTitle;
                            break;
                        case TaskType.Quarter:
                            ViewData["Subject"] = string.Format("{0}年第{1}{2}", targetDate.Value.Year, targetDate.Value.CurrentQuarter(), ViewBag.TaskTitle);
                            break;
                        case TaskType.Month:
                            ViewData["Subject"] = string.Format("{0}年第{1}{2}", targetDate.Value.Year, targetDate.Value.Month, ViewBag.TaskTitle);
                            break;
                        case TaskType.Week:
                            ViewData["Subject"] = string.Format("{0}年{1}月第{2}周目标", targetDate.Value.Year, targetDate.Value.Month, targetDate.Value.CurrentWeek());
                            break;
                        case TaskType.Day:
                            ViewData["Subject"] = string.Format("{0}年{1}月{2}日目标", targetDate.Value.Year, targetDate.Value.Month, targetDate.Value.Day);
                            break;
                        default:
                            ViewData["Subject"] = string.Empty;
                            break;
                    }
                }
                #endregion
                #region 有权限 未新增
                else
                {
                    // Editing path: the row is looked up by typeid and task type.
                    dr = myTaskManager.GetMyTaskDataRow(null, out allowModifyField, typeid, string.Empty, taskType);

                    // The date is recomputed from the stored Flag and TargetDate, not from the
                    // taskType argument, while ViewData["Flag"] below still reports the argument.
                    targetDate = MyTaskManager.TaskDateTranslate((TaskType)dr["Flag"], (DateTime)dr["TargetDate"]);

                    creatorTypeID = dr["CreatorTypeID"].ToString();

                    // A DBNull scheme column becomes null, which later selects the default
                    // template.
                    taskSetSchemeID = dr["TaskSetSchemeID"] == DBNull.Value ? null : (int?)dr["TaskSetSchemeID"];
                    if (taskSetSchemeID != null)
                    {
                        ViewBag.AllowModifyField = new AllowModifyFieldManager(CurrentUserInfo).GetFieldList(taskSetSchemeID.Value, taskType, CrmBizObjectType.MyTask, "0")
                            .FindAll(f => f.FormID == 0);
                    }
                    myTaskItemList = myTaskManager.GetMyTaskItemList(typeid);


                    ViewData["CreatorTypeID"] = creatorTypeID;
                    ViewData["Flag"] = taskType;
                    // A DBNull subject is passed on as null rather than an empty string.
                    ViewData["Subject"] = dr["Subject"] == DBNull.Value ? null : dr["Subject"].ToString();
                }
                #endregion



                // Placeholder only; it is overwritten at the end with taskSetSchemeID, which may
                // be null.
                ViewBag.TaskSetSchemeID = "";

                //设置模板的相关数据：
                CRMSystemTemplateInfo template = null;

                //整理相关系统模板数据
                MyTaskTemplateManager templateManager = new MyTaskTemplateManager(this.CurrentUserInfo);

                TaskSetSchemeInfo taskSchemeInfo = null;

                // Template choice: a new task looks up the scheme by its creator's type ID, an
                // existing one by its stored scheme ID; without a scheme, including a stored ID
                // that no longer resolves, the default template for the task type is used.
                if (dr == null)     //dr == null为新建操作
                {
                    taskSchemeInfo = taskSetSchemeManager.GetTaskSetSchemeInfo(creatorTypeID);
                    if (taskSchemeInfo == null)
                        template = templateManager.GetDefaultTemplate(CrmBizObjectType.MyTask, taskType);
                    else
                    {
                        template = templateManager.GetDefaultTemplate(CrmBizObjectType.MyTask, taskType, taskSchemeInfo.ID.ToString());
                        ViewBag.TaskSetSchemeID = taskSchemeInfo.ID;
                    }
                }
                else if (taskSetSchemeID == null)      //采用默认
                    template = templateManager.GetDefaultTemplate(CrmBizObjectType.MyTask, taskType);
                else            //使用报告方案
                {
                    taskSchemeInfo = taskSetSchemeManager.GetTaskSetSchemeInfo(taskSetSchemeID.Value);
                    if (taskSchemeInfo != null)
                    {
                        template = templateManager.GetDefaultTemplate(CrmBizObjectType.MyTask, taskType, taskSchemeInfo.ID.ToString());
                        ViewBag.TaskSetSchemeID = taskSchemeInfo.ID;
                    }
                    else
                        template = templateManager.GetDefaultTemplate(CrmBizObjectType.MyTask, taskType);
                }

                // Keeps taskSetSchemeID in step with the scheme actually found, so a new task also
                // gets the creator's scheme ID.
                if (taskSchemeInfo != null)
                {
                    taskSetSchemeID = taskSchemeInfo.ID;

                    //这里判断是否可以审阅
                    switch (taskType)
                    {
                        case TaskType.Year:
                            // If TaskDefaultSetting is null or false, the scheme's own per-type
                            // flag decides, with null read as false; only when it is true does the
                            // global config flag decide. For example, setting false and
                            // YearTaskIsAuditing null gives false.
                            ViewBag.IsCheck = !taskSchemeInfo.TaskDefaultSetting.HasValue ||
                                            (taskSchemeInfo.TaskDefaultSetting.HasValue &&
                                            !taskSchemeInfo.TaskDefaultSetting.Value) ? taskSchemeInfo.YearTaskIsAuditing == null ? false : taskSchemeInfo.YearTaskIsAuditing.Value : action.YearTaskIsAuditing;
                            break;
                        case TaskType.Quarter:
                            ViewBag.IsCheck = !taskSchemeInfo.TaskDefaultSetting.HasValue ||
                                            (taskSchemeInfo.TaskDefaultSetting.HasValue &&
                                            !taskSchemeInfo.TaskDefaultSetting.Value) ? taskSchemeInfo.QuarterTaskIsAuditing == null ? false : taskSchemeInfo.QuarterTaskIsAuditing.Value : action.QuarterTaskIsAuditing;
                            break;
                        case TaskType.Month:
                            ViewBag.IsCheck = !taskSchemeInfo.TaskDefaultSetting.HasValue ||
                                            (taskSchemeInfo.TaskDefaultSetting.HasValue &&
                                            !taskSchemeInfo.TaskDefaultSetting.Value) ? taskSchemeInfo.MonthTaskIsAuditing == null ? false : taskSchemeInfo.MonthTaskIsAuditing.Value : action.MonthTaskIsAuditing;
                            break;
                        case TaskType.Week:
                            ViewBag.IsCheck = !taskSchemeInfo.TaskDefaultSetting.HasValue ||
                                            (taskSchemeInfo.TaskDefaultSetting.HasValue &&
                                            !taskSchemeInfo.TaskDefaultSetting.Value) ? taskSchemeInfo.WeekTaskIsAuditing == null ? false : taskSchemeInfo.WeekTaskIsAuditing.Value : action.WeekTaskIsAuditing;
                            break;
                    }
                }

                // With no scheme the ID is cleared and review depends solely on the global config
                // for the task type.
                if (taskSchemeInfo == null)
                {
                    taskSetSchemeID = null;
                    switch (taskType)
                    {
                        case TaskType.Year:
                            ViewBag.IsCheck = action.YearTaskIsAuditing;
                            break;
                        case TaskType.Quarter:
                            ViewBag.IsCheck = action.QuarterTaskIsAuditing;
                            break;
                        case TaskType.Month:
                            ViewBag.IsCheck = action.MonthTaskIsAuditing;
                            break;
                        case TaskType.Week:
                            ViewBag.IsCheck = action.WeekTaskIsAuditing;
                            break;
                    }
                }

                // Only a new task takes its content form from the template; an existing one takes
                // it from the row further down.
                if (string.IsNullOrWhiteSpace(typeid))
                {
                    ViewData["ContentForm"] = template.UseFormID;
                    useFormID = template.UseFormID;
                }


                ViewBag.EnabledForm = template.EnabledForm;
                var templateID = template.TempletID;


                // Maps the task type to the form field type for custom values: Quarter uses
                // WorkMonth, Month uses WorkWeek, Week uses WorkYear, and Year and Day keep
                // WorkEveryDay.
                FormFieldType fieldType = FormFieldType.WorkEveryDay;
                switch (taskType)
                {
                    case TaskType.Year:
                        fieldType = FormFieldType.WorkEveryDay;
                        break;
                    case TaskType.Quarter:
                        fieldType = FormFieldType.WorkMonth;
                        break;
                    case TaskType.Month:
                        fieldType = FormFieldType.WorkWeek;
                        break;
                    case TaskType.Week:
                        fieldType = FormFieldType.WorkYear;
                        break;
                }

                #region 计算和获取自定义字段

                // Custom values are read with the default template's ID for this task type,
                // independent of any scheme template chosen above, and with typeid to select the
                // stored values.
                ViewBag.DynamicPropertys = new FormValueManager(CurrentUserInfo).GetValue(fieldType, templateManager.GetDefaultTemplate(CrmBizObjectType.MyTask, taskType).TempletID, typeid, FormDataType.DisplayDetail);

                ViewBag.FieldType = fieldType;

                // Fixed title fields of the chosen template; the first field's FormID becomes
                // TaskFormID, with 0 when that FormID is null or the list is empty.
                var formList = new TemplateFieldManager(CurrentUserInfo).GetFieldList(new FieldTemplateListQueryFilter() { CobjectType = CrmBizObjectType.MyTask, FieldType = FieldTemplateFieldType.WorkTitleInfo, TemplateId = templateID, TemplateUsedType = FieldTemplateUsedType.Use }, null, null);
                if (formList.Count > 0)
                {
                    ViewBag.TaskFormID = formList[0].FormID ?? 0;
                }
                else
                {
                    ViewBag.TaskFormID = 0;
                }

                //获取系统固定表单字段列表
                ViewBag.SystemField = formList;

                ViewBag.CustomerFields = templateManager.GetMyTaskFiledsToNewOrEdit(taskType, templateID);

                ViewBag.TemplateID = templateID;
                // For an existing task, an enabled template form sets the row's ContentForm to 0
                // before the row reaches the view; otherwise the stored form ID is kept.
                if (dr != null)
                {
                    if (dr["ContentForm"] == null || ViewBag.EnabledForm)
                    {
                        dr["ContentForm"] = 0;
                        useFormID = 0;
                    }
                    else
                        useFormID = (int)dr["ContentForm"];
                }
                #endregion

                ViewBag.TaskItemList = myTaskItemList;

                // Final scheme ID for the view: the resolved scheme's ID, or null when none was
                // found.
                ViewBag.TaskSetSchemeID = taskSetSchemeID;

                // Attachments are listed by the task's typeid.
                ViewBag.AnnexList = new AnnexManager(CurrentUserInfo).GetList(new AnnexFilter()
                {
                    CobjectType = CrmBizObjectType.MyTask,
                    CobjectTypeID = typeid
                });

                #region 返回地址设置

                // Year and Quarter fall through to the day list, the same as Day.
                var backPath = "TaskDayOwn";
                if (taskType == TaskType.Day)
                    backPath = "TaskDayOwn";
                else if (taskType == TaskType.Week)
                    backPath = "TaskWeekOwn";
                else if (taskType == TaskType.Month)
                    backPath = "TaskMonthOwn";

                // The back link carries the converted date as yyyy-MM-dd so the list page reopens
                // on the same period; both branches above set targetDate, so the today fallback
                // covers only a missing value.
                var queryParams = new List<KeyValuePair<string, string>>()
                {
                    new KeyValuePair<string, string>("TargetDate", targetDate.HasValue? targetDate.Value.ToString("yyyy-MM-dd") : DateTime.Today.ToString("yyyy-MM-dd"))
                };
                ViewBag.BackUrl = GetWeiXinUrl(backPath, queryParams);
                #endregion

                // Safe to read .Value here because both the new and edit branches assign
                // targetDate.
                ViewBag.targetDate = targetDate.Value;    //记录此次列表页面条件

                ViewBag.FormFieldList = null;
                ViewBag.contentForm = useFormID;

                // Link to the task viewer, built without query parameters.
                ViewBag.MyTaskDetailUrl = GetWeiXinUrl("TaskViewer", null);

                return View(dr);
            }
            catch (Exception ex)
            {
                // Every failure, including a missing or malformed row column, ends on the error
                // page showing only the exception message.
                return RedirectToErrorPage(ex.Message);
            }
        }
    }
}
