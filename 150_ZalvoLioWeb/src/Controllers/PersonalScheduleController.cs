/*
 * Serves the personal schedule pages and their JSON endpoints, plus the routine-work screens. GET
 * actions fill ViewBag with module flags, operation rights and related-object lists, then render a
 * view; POST actions URL-decode text fields, split comma-separated id strings into lists and hand
 * them to the manager classes. The calendar actions turn a task type and a target date into a date
 * window and query ScheduleManageDAL or ScheduleManager for it. Page actions send failures to the
 * error page with the exception message, while JSON actions return the exception through CrmJson.
 */
namespace ZalvoLio.Web.Controllers
{
    using ZalvoLio.BLL;
    using ZalvoLio.DAL;
    using ZalvoLio.Frame.Const;
    using ZalvoLio.Model;
    using ZalvoLio.ProductModules;
    using ZalvoLio.Common.Util;
    using ZalvoLio.Common.Exception;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Web;
    using System.Web.Mvc;

    /// <summary>
    /// 个人日程管理
    /// </summary>
    public class PersonalScheduleController : ScheduleBaseController
    {
        #region 日程排程管理

        /// <summary>
        /// 日程安排界面的显示
        /// </summary>
        [HttpGet]
        public ActionResult Schedule(int? dayinterval, int? year, int? month, int? day)
        {
            try
            {
                // EnableMB tells the view whether the RC module is valid for the current user,
                // which lets the page show or hide schedule features tied to that module.
                ViewBag.EnableMB = ModuleValidateManager.Instance.IsValid(SoftWareMoudle.RC_Moudle, this.CurrentUserInfo.TypeID);
                if (year.HasValue && month.HasValue && day.HasValue)
                {
                    // The date starts on day 1 so DayCount can be read for that month before the
                    // requested day is used. A day above that count is clamped to it, so day 31
                    // with a count of 30 becomes day 30. A month outside 1 to 12 makes the
                    // DateTime constructor throw, and the catch sends the user to the error page.
                    var crtDate = new DateTime(year.Value, month.Value, 1);

                    if (day.Value > crtDate.DayCount())
                        crtDate = new DateTime(year.Value, month.Value, crtDate.DayCount());
                    else
                        crtDate = new DateTime(year.Value, month.Value, day.Value);

                    ViewBag.Now = crtDate;
                }
                else
                    ViewBag.Now = System.DateTime.Now;

                // The day shift is applied after the clamp and works on either the requested date
                // or the current time. A negative interval moves the date backward, for example -7
                // goes one week back.
                if (dayinterval.HasValue)
                    ViewBag.Now = ((DateTime)ViewBag.Now).AddDays(dayinterval.Value);

                return View(ConfigBuilder.Create<ActionConfigInfo>());
            }
            catch (System.Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
        /// <summary>
        /// 显示日程安排信息
        /// </summary>
        [CrmHandleError]
        [HttpPost]
        public CrmJsonResult Schedule(DateTime beginTime, DateTime endTime)
        {
            try
            {
                // Both ends are widened with ToMorning and ToLateNight before the filter is built,
                // so the client can pass plain dates. TotalCount is simply the size of the
                // returned list, since there is no paging here.
                var result = new ScheduleManager().GetMyScheduleList(new ScheduleFilter()
                {
                    BeginDate = beginTime.ToMorning(),
                    EndDate = endTime.ToLateNight()
                });
                return this.CrmJson(new ListAndTotalCount<ScheduleBaseInfo>()
                {
                    List = result,
                    TotalCount = result.Count
                });
            }
            catch (Exception ex)
            {
                return this.CrmJson(ex);
            }
        }


        /// <summary>
        /// 日程安排的新建或查看编辑
        /// </summary>
        /// <param name="scheduleTypeId">日程标识</param>
        /// <param name="issave">保存过后返回界面是否关闭</param>
        /// <param name="coObjectID">被添加关联对象的标识</param>
        /// <param name="coObjectTitle">被添加关联对象的名称</param>
        /// <param name="coObjectType">访问"/PersonalSchedule/ScheduleOperation"可忽略该参数</param>
        /// <param name="coObjectOP">访问"/PersonalSchedule/ScheduleOperation"可忽略该参数</param>
        [HttpGet]
        public ActionResult ScheduleOperation(string scheduleTypeId, bool issave, DateTime? targetDate,
            string coObjectID = "", string coObjectTitle = "", CrmBizObjectType coObjectType= CrmBizObjectType.SalesTask, string coObjectOP="")
        {
            try
            {
                // The module set is fetched once and tested three times instead of validating each
                // module separately. The KH, RC and SalesTask flags decide which related-object
                // pickers the view shows.
                var modules = ModuleValidateManager.Instance.ModulesOfHasRight(this.CurrentUserInfo.TypeID);
                ViewBag.EnabledKH = modules.Contains(SoftWareMoudle.KH_Moudle);
                ViewBag.EnabledMB = modules.Contains(SoftWareMoudle.RC_Moudle);
                ViewBag.EnabledXS = modules.Contains(SoftWareMoudle.SalesTask);

                var rightManager = new RightManager();
                // The rights value is a bit mask, so the customer-link permission holds only when
                // the Add bit is set in it.
                var operationRight = rightManager.GetOperationRight(RightModuleOpType.ScheduleAndMemoAddInterunit, "");
                ViewBag.AddInterunit = ((operationRight & OperationRightType.Add) == OperationRightType.Add);
                ViewBag.hasMobile = RightHelper.SmsEnable();

                // IsSave is written as lower-case "true" or "false" so the view can drop it
                // straight into script as a literal.
                ViewBag.IsSave = issave.ToString().ToLower();
                RemindMessageInfo remindMessage = null;
                // Each related list starts as an empty JSON array, so the view always receives
                // valid JSON even when the branch below does not fill that list.
                ViewBag.ReceiverLst = "[]";
                ViewBag.InterunitLst = "[]";
                ViewBag.SalesTaskLst = "[]";
                ViewBag.EventTaskLst = "[]";

                ScheduleDetailInfo model = null;
                // An empty or whitespace id means a new schedule is being created; any other value
                // loads the stored schedule and its linked objects.
                if (string.IsNullOrWhiteSpace(scheduleTypeId))
                {
                    model = new ScheduleDetailInfo();
                    if (!targetDate.HasValue)
                    {
                        targetDate = DateTime.Now;
                    }
                    // The calendar day comes from the target date and the clock time from the
                    // current moment, with seconds set to zero. At 14:37 the new schedule begins
                    // at 14:37 on the target day and ends 30 minutes later at 15:07.
                    DateTime now = new DateTime(targetDate.Value.Year, targetDate.Value.Month, targetDate.Value.Day, DateTime.Now.Hour, DateTime.Now.Minute, 0);
                    model.BeginDate = now;
                    model.EndDate = now.AddMinutes(30);
                    model.Status = TaskCompleteStateType.NotCompleted;
                    model.IsOpen = true;
                    model.IsRemind = false;
                    model.IsRemindToMobile = false;
                    // The reminder window copies the schedule's begin and end times, so a reminder
                    // enabled later starts out covering the same span.
                    model.BeginRemindDate = model.BeginDate.Value;
                    model.EndRemindDate = model.EndDate;
                    model.Subject = this.Request["Subject"];
                    // A notepad id must parse as an integer because Convert.ToInt32 is applied to
                    // it. A non-numeric id throws, and the catch redirects to the error page.
                    if (coObjectType == CrmBizObjectType.Notepad && !string.IsNullOrWhiteSpace(coObjectID))
                    {
                        var notepad = new NotepadManager().GetNotepad(Convert.ToInt32(coObjectID));
                        model.Content = notepad.Content;
                    }

                    // Only the Interunit and SalesTask cases preselect a customer; a sales task
                    // supplies the customer it belongs to. Other object types leave InterunitLst
                    // as "[]". When the caller omits coObjectType, its default is SalesTask.
                    if (!string.IsNullOrWhiteSpace(coObjectID))
                    {
                        switch (coObjectType)
                        {
                            case CrmBizObjectType.Interunit:
                                var interunit = new InterunitManager().GetInterunitInfo(coObjectID);
                                ViewBag.InterunitLst = (new List<object>() { new { id = interunit.TypeID, text = interunit.Name } }).ToJsonString();
                                break;
                            case CrmBizObjectType.SalesTask:
                                var salesTask = new SalesTaskManager().GetSalesTaskDetail(coObjectID);
                                ViewBag.InterunitLst = (new List<object>() { new { id = salesTask.InterunitTypeID, text = salesTask.InterunitName } }).ToJsonString();
                                break;
                        }
                    }
                }
                else
                {
                    // For an existing schedule the record, its reminder settings and its four
                    // related lists are loaded through one ScheduleManager. Each list then gets
                    // its own StringWriter, while a single JsonSerializer is reused for all of
                    // them.
                    var scheduleManager = new ScheduleManager();
                    model = scheduleManager.GetSchedule(scheduleTypeId);
                    remindMessage = new RemindMessageManager().GetRemindMessage(RemindMessageType.Schedule, model.TypeID);
                    var coEmployeeList = scheduleManager.GetScheduleCoEmployeeList(scheduleTypeId, ActionCoEmployeeType.Normal);
                    var coInterunitList = scheduleManager.GetScheduleCoInterunitList(scheduleTypeId);
                    var coSalesTaskList = scheduleManager.GetScheduleCoSalesTaskList(scheduleTypeId);
                    var coMyTaskList = scheduleManager.GetScheduleCoMyTaskList(scheduleTypeId);
                    System.IO.StringWriter writer = new System.IO.StringWriter();
                    JsonSerializer ser = new JsonSerializer();
                    // Every list is shaped as {id, text}. Employees and customers take their text
                    // from Name, while sales tasks and events take it from Subject.
                    List<object> receiverItems = (from item in coEmployeeList select new { id = item.TypeID, text = item.Name }).ToList<object>();
                    ser.Serialize(writer, receiverItems);
                    ViewBag.ReceiverLst = writer.ToString();
                    writer.Close();

                    writer = new System.IO.StringWriter();
                    List<object> interunitItems = (from item in coInterunitList select new { id = item.TypeID, text = item.Name }).ToList<object>();
                    ser.Serialize(writer, interunitItems);
                    ViewBag.InterunitLst = writer.ToString();
                    writer.Close();

                    writer = new System.IO.StringWriter();
                    List<object> salesTaskItems = (from item in coSalesTaskList select new { id = item.TypeID, text = item.Subject }).ToList<object>();
                    ser.Serialize(writer, salesTaskItems);
                    ViewBag.SalesTaskLst = writer.ToString();
                    writer.Close();

                    writer = new System.IO.StringWriter();
                    List<object> eventTaskItems = (from item in coMyTaskList select new { id = item.TypeID, text = item.Subject }).ToList<object>();
                    ser.Serialize(writer, eventTaskItems);
                    ViewBag.EventTaskLst = writer.ToString();
                    writer.Close();
                }

                // A new schedule never loads a reminder, so it always falls into this branch. The
                // default is no reminder, with every period counter set to 1.
                if (remindMessage == null)
                {
                    remindMessage = new RemindMessageInfo() { RemindType = RemindType.NoRemind, IsOverRemind = false, 
                        RemindDay = 1, RemindYear = 1, RemindMonth = 1, RemindWeek = 1, RemindWeekSpace = 1 };
                }
                ViewBag.RemindMessage = remindMessage;

                // Attachments are looked up even when scheduleTypeId is empty. In that case the
                // filter carries an empty id.
                ViewBag.AnnexList = new AnnexManager().GetList(new AnnexFilter()
                {
                    CobjectType = CrmBizObjectType.Schedule,
                    CobjectTypeID = scheduleTypeId
                });

                // The related-object fields reach the view only when an id was supplied. The
                // display name comes from the enum item's configured name.
                if (!string.IsNullOrWhiteSpace(coObjectID))
                {
                    ViewBag.CoObjectTypeID = coObjectID;
                    ViewBag.CoObjectTitle = coObjectTitle;
                    ViewBag.CoObjectType = coObjectType;
                    ViewBag.coObjectOP = coObjectOP;
                    ViewBag.CoObjectTypeName = EnumNameConvert.GetNamedEnumItemDisplayName(coObjectType);
                }
                return this.View(model);
            }
            catch (System.Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 保存日程安排信息
        /// </summary>
        /// <param name="model">日程数据</param>
        /// <param name="receiverLst">提醒人标识列表</param>
        /// <param name="interunitLst">客户标识列表</param>
        /// <param name="salesTaskLst">销售任务标识列表</param>
        /// <param name="eventTaskLst">事件标识列表</param>
        /// <param name="remindMessage">提醒信息</param>
        /// <param name="addAnnexLst">添加附件列表</param>
        /// <param name="deletedAnnexLst">删除附件列表</param>
        [CrmHandleError]
        [HttpPost]
        [ValidateInput(false)]
        public CrmJsonResult ScheduleOperation(ScheduleDetailInfo model,
            string receiverLst, string interunitLst, string salesTaskLst, 
            string eventTaskLst, RemindMessageInfo remindMessage, string coObjectTypeID, 
            string addAnnexLst, string deletedAnnexLst,
            CrmBizObjectType coObjectType= CrmBizObjectType.SalesTask, string coObjectOP="")
        {
            try
            {
                var scheduleManager = new ScheduleManager();
                // ValidateInput(false) lets Content and Result carry markup. Both are URL-decoded
                // and then passed through LocalImageEncode, while Subject is only URL-decoded.
                model.Content = ViewHelper.LocalImageEncode(this.Server.UrlDecode(model.Content));
                model.Result = ViewHelper.LocalImageEncode(this.Server.UrlDecode(model.Result));
                model.Subject = this.Server.UrlDecode(model.Subject);
                //提醒人
                var receiverList = string.IsNullOrWhiteSpace(receiverLst) ? new List<string>() : receiverLst.Split(',').ToList();
                //客户列表
                var interunitList = string.IsNullOrWhiteSpace(interunitLst) ? new List<string>() : interunitLst.Split(',').ToList();
                //销售任务列表
                var salesTaskList = string.IsNullOrWhiteSpace(salesTaskLst) ? new List<string>() : salesTaskLst.Split(',').ToList();
                //事件列表
                var eventTaskList = string.IsNullOrWhiteSpace(eventTaskLst) ? new List<string>() : eventTaskLst.Split(',').ToList();

                // When no reminder end time is posted, it defaults to the schedule's end time.
                if (!model.EndRemindDate.HasValue)
                    model.EndRemindDate = model.EndDate;

                // The schedule type is always set to Self, whatever value was posted.
                model.Type = ScheduleType.Self;

                // An empty TypeID means a new schedule. Only the create path receives the
                // related-object id, type and operation, so a schedule can be linked to its source
                // object only when it is first created.
                if (string.IsNullOrWhiteSpace(model.TypeID))
                    scheduleManager.CreateSchedule(model, receiverList, interunitList, salesTaskList, eventTaskList, remindMessage, coObjectTypeID, coObjectType, coObjectOP);
                else
                    scheduleManager.EditSchedule(model, receiverList, interunitList, salesTaskList, eventTaskList, remindMessage);

                // The attachment calls and the JSON reply read model.TypeID after the save, so
                // they use whatever id the model holds by then. New attachments are added first
                // and the deleted ones are removed afterwards.
                this.UploadAnnex(addAnnexLst, model.TypeID, CrmBizObjectType.Schedule);
                this.DeleteAnnex(deletedAnnexLst, CrmBizObjectType.Schedule);
                return this.CrmJson(model.TypeID);
            }
            catch (Exception ex)
            {
                return this.CrmJson(ex);
            }
        }
        /// <summary>
        /// 保存日程关联对象
        /// </summary>
        [HttpPost]
        [CrmHandleError]
        public CrmJsonResult SaveScheduleCoObjects(string typeid , string receiverLst , string interunitLst , string salesTaskLst , string eventTaskLst)
        {
            try
            {
                //提醒人
                var receiverList = string.IsNullOrWhiteSpace(receiverLst) ? new List<string>() : receiverLst.Split(',').ToList();
                //客户列表
                var interunitList = string.IsNullOrWhiteSpace(interunitLst) ? new List<string>() : interunitLst.Split(',').ToList();
                //销售任务列表
                var salesTaskList = string.IsNullOrWhiteSpace(salesTaskLst) ? new List<string>() : salesTaskLst.Split(',').ToList();
                //事件列表
                var eventTaskList = string.IsNullOrWhiteSpace(eventTaskLst) ? new List<string>() : eventTaskLst.Split(',').ToList();

                var scheduleManager = new ScheduleManager();
                // The four id lists are split the same way as in ScheduleOperation. An empty
                // argument becomes an empty list, and "a,,b" becomes three items, the middle one
                // empty.
                scheduleManager.ChangeScheduleCoObjects(typeid, receiverList, interunitList, salesTaskList, eventTaskList);

                return this.CrmJson(true);
            }
            catch (Exception ex)
            {
                return this.CrmJson(ex);
            }
        }

        /// <summary>
        /// 打开日程详细列表
        /// </summary>
        [ValidateInput(false)]
        [HttpGet]
        public ActionResult SchedulDetailList(string createName, string beginDate, string endDate)
        {
            try
            {
                // The query values are passed to the view unchanged. The list itself is not loaded
                // here.
                this.ViewBag.CreateName = createName;
                this.ViewBag.BeginDate = beginDate;
                this.ViewBag.endDate = endDate;
                return this.View();
            }
            catch (System.Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
        /// <summary>
        /// 将日程标记为已完成
        /// </summary>
        [HttpPost]
        [CrmHandleError]
        public CrmJsonResult ScheduleSetCompleted(string typeid)
        {
            try
            {
                // The client receives true only if SetCompleted returns without throwing.
                new ScheduleManager().SetCompleted(typeid);
                return this.CrmJson(true);
            }
            catch (Exception ex)
            {
                return this.CrmJson(ex);
            }
        }

        /// <summary>
        /// 日程安排详细
        /// </summary>
        [HttpGet]
        public ActionResult ScheduleDetail(string typeId)
        {
            try
            {
                // These module flags are the same as on the edit page. Here they also decide
                // whether the customer, sales-task and event lists are loaded at all.
                var modules = ModuleValidateManager.Instance.ModulesOfHasRight(this.CurrentUserInfo.TypeID);
                ViewBag.EnabledKH = modules.Contains(SoftWareMoudle.KH_Moudle);
                ViewBag.EnabledMB = modules.Contains(SoftWareMoudle.RC_Moudle);
                ViewBag.EnabledXS = modules.Contains(SoftWareMoudle.SalesTask);

                this.ViewBag.ReceiverLst = "[]";
                this.ViewBag.InterunitLst = "[]";
                this.ViewBag.SalesTaskLst = "[]";
                this.ViewBag.EventTaskLst = "[]";
                // Attention reports whether the current user follows this schedule.
                ViewBag.Attention = new BasicObjectManagerDAL().IsConcern(CrmBizObjectType.Schedule, typeId);
                ScheduleManager scheduleManager = new ScheduleManager();
                var coEmployeeList = scheduleManager.GetScheduleCoEmployeeList(typeId, ActionCoEmployeeType.Normal);
                // A related list is queried only when its module is enabled; otherwise it stays
                // null. The null checks below then leave the matching ViewBag entry as "[]". The
                // employee list is always loaded.
                List<InterunitInfo> coInterunitList = ViewBag.EnabledKH ? scheduleManager.GetScheduleCoInterunitList(typeId) : null;
                List<SalesTaskInfo> coSalesTaskList = ViewBag.EnabledXS ? scheduleManager.GetScheduleCoSalesTaskList(typeId) : null;
                List<MyTaskBaseInfo> coMyTaskList = ViewBag.EnabledMB ? scheduleManager.GetScheduleCoMyTaskList(typeId) : null;

                System.IO.StringWriter writer = new System.IO.StringWriter();
                JsonSerializer ser = new JsonSerializer();
                List<object> receiverItems = (from item in coEmployeeList select new { id = item.TypeID, text = item.Name }).ToList<object>();
                ser.Serialize(writer, receiverItems);
                ViewBag.ReceiverLst = writer.ToString();
                writer.Close();

                if (coInterunitList != null)
                {
                    writer = new System.IO.StringWriter();
                    List<object> interunitItems = (from item in coInterunitList select new { id = item.TypeID, text = item.Name }).ToList<object>();
                    ser.Serialize(writer, interunitItems);
                    ViewBag.InterunitLst = writer.ToString();
                    writer.Close();
                }

                if (coSalesTaskList != null)
                {
                    writer = new System.IO.StringWriter();
                    List<object> salesTaskItems = (from item in coSalesTaskList select new { id = item.TypeID, text = item.Subject }).ToList<object>();
                    ser.Serialize(writer, salesTaskItems);
                    ViewBag.SalesTaskLst = writer.ToString();
                    writer.Close();
                }

                if (coMyTaskList != null)
                {
                    writer = new System.IO.StringWriter();
                    List<object> eventTaskItems = (from item in coMyTaskList select new { id = item.TypeID, text = item.Subject }).ToList<object>();
                    ser.Serialize(writer, eventTaskItems);
                    ViewBag.EventTaskLst = writer.ToString();
                    writer.Close();
                }

                ViewBag.CurrentUserInfo = CurrentUserInfo;
                int operationRightType = 0; string crmCreatorID = "";
                // The rights bit mask and the record creator's id come back through out
                // parameters. They are then tested against the current user and the Print, Edit
                // and Delete bits.
                new RightManager().GetSingleRecordRight(CrmBizObjectType.Schedule, RightModuleOpType.ScheduleOper, RightModuleViewType.ScheduleView, typeId, out operationRightType, out crmCreatorID);
                OperationRightType orType = (OperationRightType)operationRightType;
                ViewBag.Print = ((orType & OperationRightType.Print) == OperationRightType.Print);
                // Because && binds tighter than ||, editing is allowed when the user created the
                // record and holds EditSelf, or when the user holds EditAll. Delete rights follow
                // the same rule with DelSelf and DelAll.
                ViewBag.AllowEdit = (CurrentUserInfo.TypeID == crmCreatorID && ((orType & OperationRightType.EditSelf) != 0) || (orType & OperationRightType.EditAll) != 0);
                ViewBag.AllowDel = (CurrentUserInfo.TypeID == crmCreatorID && ((orType & OperationRightType.DelSelf) != 0) || (orType & OperationRightType.DelAll) != 0);
                ViewBag.AnnexList = new AnnexManager().GetList(new AnnexFilter()
                {
                    CobjectType = CrmBizObjectType.Schedule,
                    CobjectTypeID = typeId
                });
                ViewBag.ViewUser = CurrentUserInfo.TypeID;
                // The schedule is loaded again through a new ScheduleManager and rendered with the
                // ScheduleDetailUI view instead of the view named after the action.
                return View("ScheduleDetailUI", new ScheduleManager().GetSchedule(typeId));
            }
            catch (System.Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 协作日程详细
        /// </summary>
        [HttpGet]
        public ActionResult coScheduleDetail(string TypeId)
        {
            try
            {
                ViewBag.TypeID = TypeId;
                // The view gets two lists from the customer configuration: the related-object
                // types that are checked (true) and all types (false).
                var config = ConfigBuilder.Create<CustomerConfigInfo>();
                ViewBag.CheckedCoObjectTypes = config.GetCoObjectTypes(true);
                ViewBag.AllCoObjectTypes = config.GetCoObjectTypes(false);

                return View();
            }
            catch (System.Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 打印日程安排详细
        /// </summary>
        [HttpGet]
        public ActionResult PrintSchedule(string typeId)
        {
            // This action has no try/catch. A failure in GetSchedule is not turned into the
            // error-page redirect that the other page actions use.
            return this.View(new ScheduleManager().GetSchedule(typeId));
        }

        /// <summary>
        /// 删除个人日程安排
        /// </summary>
        /// <param name="typeids">个人日程安排标识</param>
        [CrmHandleError]
        [HttpPost]
        public CrmJsonResult ScheduleRemove(string typeids)
        {
            try
            {
                // An empty or whitespace id string removes nothing but still answers true.
                // Otherwise the ids are split on commas with empty entries kept.
                if (!string.IsNullOrWhiteSpace(typeids))
                {
                    new ScheduleManager().RemoveSchedules(typeids.Split(',').ToList());
                }
                return this.CrmJson(true);
            }
            catch (Exception ex)
            {
                return this.CrmJson(ex);
            }
        }

        /// <summary>
        /// 提醒日程列表
        /// </summary>
        [HttpGet]
        public ActionResult RemindSchedlueList()
        {
            try
            {
                // The KH module flag decides whether customer-related columns or filters are
                // offered on the reminder list page.
                ViewBag.EnabledKH = ModuleValidateManager.Instance.IsValid(SoftWareMoudle.KH_Moudle, this.CurrentUserInfo.TypeID);
                return this.View();
            }
            catch (System.Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
        /// <summary>
        /// 获取日程提醒列表
        /// </summary>
        [HttpPost]
        [CrmHandleError]
        public CrmJsonResult RemindSchedlueList(ScheduleFilter filter, int pageIndex, int pageSize)
        {
            try
            {
                // The three text filters arrive URL-encoded and are decoded before the query. The
                // page index and page size are passed through unchanged.
                filter.Keywords = this.Server.UrlDecode(filter.Keywords);
                filter.CoInterunitName = this.Server.UrlDecode(filter.CoInterunitName);
                filter.CreatorName = this.Server.UrlDecode(filter.CreatorName);
                var list = new ScheduleManager().GetRemindSchedlueList(filter, pageIndex, pageSize);
                return this.CrmJson(list);
            }
            catch (Exception ex)
            {
                return this.CrmJson(ex);
            }
        }

        /// <summary>
        /// 日程安排成果
        /// </summary>
        [HttpGet]
        public ActionResult ResultOperation(string typeid)
        {
            try
            {
                // The schedule is rendered so its result can be edited; the save goes to the POST
                // overload below.
                return View(new ScheduleManager().GetSchedule(typeid));
            }
            catch (System.Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 日程日程成果操作
        /// </summary>
        [HttpPost]
        [ValidateInput(false)]
        [CrmHandleError]
        public CrmJsonResult ResultOperation(string typeid, string content)
        {
            try
            {
                // The result text is passed through LocalImageEncode without URL decoding, unlike
                // the Result field in ScheduleOperation.
                new ScheduleManager().ModifyResult(typeid, ViewHelper.LocalImageEncode(content));
                return this.CrmJson(true);
            }
            catch (Exception ex)
            {
                return this.CrmJson(ex);
            }
        }

        /// <summary>
        /// 得到日程内容以及成果
        /// </summary>
        [HttpPost]
        [CrmHandleError]
        public CrmJsonResult GetContentAndResult(string typeId, bool getComment = false)
        {
            try
            {
                var scheduleManager = new ScheduleManager();
                // GetContentAndResult returns content in Text and the result in Value. Both are
                // reversed with LocalImageDecode, and a null Value stays null instead of becoming
                // a string.
                var result = scheduleManager.GetContentAndResult(typeId);
                result.Text = ViewHelper.LocalImageDecode(result.Text);
                result.Value = result.Value == null ? null : (ViewHelper.LocalImageDecode(result.Value.ToString()));
                // Without getComment the decoded pair is returned as it is. With it, the answer
                // also carries the schedule's comments, with each comment's content passed through
                // LongTextEncode.
                if (!getComment)
                    return this.CrmJson(result);
                else
                {
                    var comments = scheduleManager.GetScheduleCommentList(typeId);
                    foreach (var item in comments)
                    {
                        item.Content = ViewHelper.LongTextEncode(item.Content);
                    }
                    return this.CrmJson(new
                    {
                        Text = result.Text,
                        Value = result.Value,
                        Comments = comments
                    });
                }
            }
            catch (Exception ex)
            {
                return this.CrmJson(ex);
            }
        }

        /// <summary>
        /// 得到日程的评论列表
        /// </summary>
        [CrmHandleError]
        [HttpPost]
        public CrmJsonResult GetScheduleComments(string typeid)
        {
            try
            {
                // The comment contents go through the same LongTextEncode step as in
                // GetContentAndResult, so both endpoints return comments in the same form.
                var comments = new ScheduleManager().GetScheduleCommentList(typeid);
                foreach (var item in comments)
                {
                    item.Content = ViewHelper.LongTextEncode(item.Content);
                }
                 return this.CrmJson(comments);
            }
            catch (Exception ex)
            {
                return this.CrmJson(ex);
            }
        }

        /// <summary>
        /// Returns the schedule's customers, sales tasks and events in one object. Customers and
        /// sales tasks become null when their flag is false, and both flags default to true. Events
        /// are always fetched.
        /// </summary>
        [HttpPost]
        [CrmHandleError]
        public CrmJsonResult GetScheduleCoObjects(string typeid, bool enabledKH = true, bool enabledXS = true)
        {
            try
            {
                var scheduleManager = new ScheduleManager();
                return this.CrmJson(new
                {
                    Interunit = enabledKH ? scheduleManager.GetScheduleCoInterunitList(typeid) : null,
                    SalesTask = enabledXS ? scheduleManager.GetScheduleCoSalesTaskList(typeid) : null,
                    MyTask = scheduleManager.GetScheduleCoMyTaskList(typeid)
                });
            }
            catch (Exception ex)
            {
                return this.CrmJson(ex);
            }
        }
        /// <summary>
        /// Returns the schedule list that ScheduleManager links to the given id, serialized as it
        /// comes.
        /// </summary>
        [HttpPost]
        [CrmHandleError]
        public CrmJsonResult GetTaskSchedules(string typeid)
        {
            try
            {
                return this.CrmJson(new ScheduleManager().GetTaskScheduleList(typeid));
            }
            catch (Exception ex)
            {
                return this.CrmJson(ex);
            }
        }

        #endregion

        #region 获取指定时间的某个时间段的数据记录

        /// <summary>
        /// 显示我们的日程安排信息
        /// </summary>
        [HttpPost]
        public ActionResult GetTaskScheduleList(string createorid, TaskType taskType, DateTime TargetDate,
            ScheduleViewRangeType range = ScheduleViewRangeType.ByWeek)
        {
            // dt stays null when taskType is none of the three handled plans. In that case the
            // view is returned without a model.
            DataTable dt = null;
            try
            {
                ViewBag.UserID = CurrentUserInfo.TypeID;
                ViewBag.Config = ConfigBuilder.Create<ActionConfigInfo>();
                var rightManager = new RightManager();
                // Each right below is true when its bit is set in the mask; the view uses them to
                // offer edit and delete on own or all entries.
                OperationRightType orType = rightManager.GetOperationRight(RightModuleOpType.ScheduleOper, "");

                ViewBag.AllowEditSelf = !((orType & OperationRightType.EditSelf) == 0);
                ViewBag.AllowEditAll = !((orType & OperationRightType.EditAll) == 0);

                ViewBag.AllowDelSelf = !((orType & OperationRightType.DelSelf) == 0);
                ViewBag.AllowDelAll = !((orType & OperationRightType.DelAll) == 0);

                switch (taskType)
                {
                    case TaskType.MonthPlan:
                        // The month window runs from midnight on day 1 to late night on the last
                        // day. For a 30-day month, AddMonths(1) gives day 1 of the next month and
                        // AddDays(-1) steps back to day 30.
                        var monthBegin = new DateTime(TargetDate.Year, TargetDate.Month, 1, 0, 0, 0, 0);
                        var monthEnd = monthBegin.AddMonths(1).AddDays(-1).ToLateNight();
                        dt = new ScheduleManageDAL().SelectTaskScheduleList(createorid,
                            monthBegin, monthEnd, "", true, false, range);
                        break;
                    case TaskType.WeekPlan:
                        // The week window starts on the date SundayDate returns and ends six days
                        // later. No ToLateNight is applied to weekEnd, unlike the month and day
                        // windows.
                        var weekBegin = TargetDate.SundayDate();
                        var weekEnd = weekBegin.AddDays(6);
                        dt = new ScheduleManageDAL().SelectTaskScheduleList(createorid,
                            weekBegin, weekEnd, "", true, false, range);
                        break;
                    case TaskType.DayPlan:
                        var dayBegin = TargetDate.ToMorning();
                        var dayEnd = TargetDate.ToLateNight();
                        dt = new ScheduleManageDAL().SelectTaskScheduleList(createorid,
                            dayBegin, dayEnd, "", true, false, range);
                        break;
                }

                if (dt == null)
                    return View();

                List<ScheduleBaseInfo> scheduleBaseInfoLst = new List<ScheduleBaseInfo>();
                // Each DataRow is mapped by column name. The CreatorTypeIDs column fills
                // CreatorTypeID, and Status is cast from its integer value to
                // TaskCompleteStateType.
                foreach (DataRow row in dt.Rows)
                {
                    scheduleBaseInfoLst.Add(new ScheduleBaseInfo()
                    {
                        TypeID = row["TypeID"].ToString(),
                        IsRoutineWork = Convert.ToBoolean(row["IsRoutineWork"]),
                        BeginDate = Convert.ToDateTime(row["BeginDate"]),
                        EndDate = Convert.ToDateTime(row["EndDate"]),
                        Subject = row["Subject"].ToString(),
                        Status = (TaskCompleteStateType)Convert.ToInt32(row["Status"]),
                        CreatorTypeID = row["CreatorTypeIDs"].ToString()
                    });
                }

                return View(scheduleBaseInfoLst);
            }
            catch (Exception ex)
            {
                // An exception here is answered with CrmJson instead of a view.
                return this.CrmJson(ex);
            }
        }


        /// <summary>
        /// 以日历视图显示指定时间段的日程安排
        /// </summary>
        [HttpPost]
        public ActionResult ScheduleCalenderView(string createorid, TaskType taskType, DateTime TargetDate,
             ScheduleViewRangeType range = ScheduleViewRangeType.ByWeek)
        {
            DataTable dt = null;
            try
            {
                // The view receives the target date, the plan type and the user id so it can lay
                // out the calendar and mark the current user's entries.
                ViewBag.TargetDate = TargetDate;
                ViewBag.TaskType = taskType;
                ViewBag.UserID = CurrentUserInfo.TypeID;

                switch (taskType)
                {
                    case TaskType.MonthPlan:
                        var monthBegin = new DateTime(TargetDate.Year, TargetDate.Month, 1, 0, 0, 0, 0);
                        var monthEnd = monthBegin.AddMonths(1).AddDays(-1).ToLateNight();
                        dt = new ScheduleManageDAL().SelectTaskScheduleList(createorid,
                            monthBegin, monthEnd, "", true, false, range);
                        // The month query window is the calendar month. The displayed range starts
                        // on TargetDate.SundayDate() and ends on the last day of the month: with
                        // day 10 and a count of 30, AddDays(20) lands on day 30.
                        ViewBag.StartDate = TargetDate.SundayDate();
                        ViewBag.EndDate = TargetDate.AddDays(TargetDate.DayCount() - TargetDate.Day);
                        break;
                    case TaskType.WeekPlan:
                        var weekBegin = TargetDate.SundayDate();
                        var weekEnd = weekBegin.AddDays(6);
                        dt = new ScheduleManageDAL().SelectTaskScheduleList(createorid,
                            weekBegin, weekEnd, "", true, false, range);
                        ViewBag.StartDate = weekBegin;
                        ViewBag.EndDate = weekEnd;
                        break;
                    case TaskType.DayPlan:
                        var dayBegin = TargetDate.ToMorning();
                        var dayEnd = TargetDate.ToLateNight();
                        dt = new ScheduleManageDAL().SelectTaskScheduleList(createorid,
                            dayBegin, dayEnd, "", true, false, range);
                        ViewBag.StartDate = dayBegin;
                        ViewBag.EndDate = dayEnd;
                        break;
                }

                if (dt == null)
                    return View();

                List<ScheduleBaseInfo> scheduleBaseInfoLst = new List<ScheduleBaseInfo>();
                foreach (DataRow row in dt.Rows)
                {
                    // Same row mapping as in GetTaskScheduleList, with CreatorName added so the
                    // calendar can show who created each entry.
                    scheduleBaseInfoLst.Add(new ScheduleBaseInfo()
                    {
                        TypeID = row["TypeID"].ToString(),
                        IsRoutineWork = Convert.ToBoolean(row["IsRoutineWork"]),
                        BeginDate = Convert.ToDateTime(row["BeginDate"]),
                        EndDate = Convert.ToDateTime(row["EndDate"]),
                        Subject = row["Subject"].ToString(),
                        Status = (TaskCompleteStateType)Convert.ToInt32(row["Status"]),
                        CreatorTypeID = row["CreatorTypeIDs"].ToString(),
                        CreatorName = row["CreatorName"].ToString()
                    });
                }
                // ShowSheduleDeleteIcon from the action configuration decides whether delete icons
                // are drawn on calendar entries.
                ViewBag.ShowSheduleDeleteIcon = ConfigBuilder.Create<ActionConfigInfo>().ShowSheduleDeleteIcon;
                return View(scheduleBaseInfoLst);
            }
            catch (Exception ex)
            {
                // A failure is shown inside this view through ViewBag.Error instead of by
                // redirecting, so the calendar fragment still renders.
                ViewBag.Error = ex.Message;
                return View();
            }
        }

        /// <summary>
        /// 获取指定时间范围的日程列表
        /// </summary>
        /// <param name="range">指定获取的日程类型，我的日程、团队日程或提醒日程</param>
        /// <param name="method">获取日程的时间方式，如月计划、周计划</param>
        [HttpGet]
        public ActionResult CalenderMethodScheduleList(string range, TaskType method, DateTime targetdate,
            ScheduleFilter filter, int? interval, int? week)
        {
            try
            {
                // The KH module flag is set before anything else so the list view can show or hide
                // customer filters even when the range is defaulted.
                ViewBag.EnabledKH = ModuleValidateManager.Instance.IsValid(SoftWareMoudle.KH_Moudle, this.CurrentUserInfo.TypeID);
                if (string.IsNullOrWhiteSpace(range))
                {
                    // A missing range defaults to "my". It is compared in lower case below, so
                    // "My" and "MY" also work.
                    range = "my";
                }
                // Last-week and next-week plans are shown in the month layout, and tomorrow and
                // day plans in the week layout. After this remap only WeekPlan takes the week
                // branch; every other method takes the month branch.
                if (method == TaskType.LastWeekPlan || method == TaskType.NextWeekPlan)
                {
                    method = TaskType.MonthPlan;
                }
                else if (method == TaskType.TomorrowWorkPlan || method == TaskType.DayPlan)
                {
                    method = TaskType.WeekPlan;
                }
                // Without a GroupID the filter uses the user's default personal group for
                // schedules.
                if (!filter.GroupID.HasValue)
                {
                    filter.GroupID = new PersonalGroupManager().GetDefalutGroup(CommonPersonalGroupType.Schedule);
                }

                DateTime stdDate = targetdate, enDate = targetdate;
                if (method == TaskType.WeekPlan)
                {
                    // A week number counts from the date FirstSundayDate returns, so week 3 moves
                    // 14 days forward from it. An interval then adds whole weeks, for example -1
                    // goes one week back.
                    if (week.HasValue)
                    {
                        targetdate = targetdate.FirstSundayDate();
                        targetdate = targetdate.AddDays((week.Value - 1) * 7);
                    }
                    if (interval.HasValue)
                    {
                        targetdate = targetdate.AddDays((interval.Value * 7));
                    }
                    // The shown week is the seven days from the date SundayDate returns for the
                    // adjusted target. The week number is passed to the view for its navigation.
                    stdDate = targetdate.SundayDate();
                    enDate = stdDate.AddDays(6);

                    ViewBag.StartDate = stdDate;
                    ViewBag.EndDate = enDate;
                    ViewBag.week = targetdate.CurrentWeek();
                }
                else
                {
                    if (interval.HasValue)
                    {
                        // In the month layout the interval counts months. The grid starts on the
                        // date FirstSundayDate returns and spans WeekCount whole weeks, ending
                        // late at night; with a WeekCount of 5 it ends 34 days after the start.
                        targetdate = targetdate.AddMonths(interval.Value);
                    }
                    stdDate = targetdate.FirstSundayDate();
                    enDate = stdDate.AddDays(targetdate.WeekCount() * 7 - 1).ToLateNight();

                    ViewBag.StartDate = stdDate;
                    ViewBag.EndDate = enDate;
                }

                ViewBag.TargetDate = targetdate;
                ViewBag.TaskType = method;
                ViewBag.Range = range.ToLower();

                List<ScheduleBaseInfo> listResult = null;
                // An empty or null text filter becomes an empty string and is not decoded. Any
                // other value is URL-decoded once.
                filter.Keywords = string.IsNullOrEmpty(filter.Keywords) ? string.Empty : this.Server.UrlDecode(filter.Keywords);
                filter.CoInterunitName = string.IsNullOrEmpty(filter.CoInterunitName) ? string.Empty : this.Server.UrlDecode(filter.CoInterunitName);
                filter.CreatorName = string.IsNullOrEmpty(filter.CreatorName) ? string.Empty : this.Server.UrlDecode(filter.CreatorName);
                // The filter's dates are replaced by the computed grid window, whatever the client
                // sent.
                filter.BeginDate = stdDate;
                filter.EndDate = enDate;
                switch (range.ToLower())
                {
                    case "my":
                        // "my" is sorted by begin date in the query. "team" requests page -1 with
                        // size 100000 and the argument "2". "remind" decodes the three text
                        // filters a second time and takes page 1 with size 100000.
                        listResult = new ScheduleManager().GetMyScheduleList(filter, " a.[BeginDate] Asc ");
                        break;
                    case "team":
                        listResult = new TeamTaskManager().GetTeamScheduleList(filter, -1, 100000, "2").List;
                        break;
                    case "remind":
                        filter.Keywords = this.Server.UrlDecode(filter.Keywords);
                        filter.CoInterunitName = this.Server.UrlDecode(filter.CoInterunitName);
                        filter.CreatorName = this.Server.UrlDecode(filter.CreatorName);
                        listResult = new ScheduleManager().GetRemindSchedlueList(filter, 1, 100000).List;
                        break;
                }
                // The filter, with its decoded text and computed dates, goes back to the view so
                // the form can show the values in effect.
                ViewBag.Filter = filter;

                // A range other than the three cases leaves listResult null, so Sort throws and
                // the catch redirects to the error page. Otherwise the list is reordered with
                // ScheduleComparison.
                listResult.Sort(ScheduleComparison);

                ViewBag.ShowSheduleDeleteIcon = ConfigBuilder.Create<ActionConfigInfo>().ShowSheduleDeleteIcon;
                return this.View(listResult);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        #endregion

        #region 例行工作

        /// <summary>
        /// 例行工作
        /// </summary>
        [HttpGet]
        public ActionResult RoutineList()
        {
            try
            {
                // A user without the routine-operation right gets a CrmRightException. The catch
                // turns its message into the error page.
                if (!new RightManager().HasOperationRight(RightModuleSpecialType.RoutineOperation))
                {
                    throw new CrmRightException("对不起,您没有例行工作设置的权限。");
                }
                return View();
            }
            catch (System.Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 得到例行工作列表
        /// </summary>
        [HttpGet]
        [CrmHandleError]
        public ActionResult RoutineDataList(RoutineFilter filter)
        {
            try
            {
                // The whole list is returned as it is, with TotalCount equal to its size.
                var list = new RoutineManager().GetRoutineSampleList(filter);
                return this.CrmJson(new ListAndTotalCount<RoutineInfo>()
                {
                    List = list,
                    TotalCount = list.Count
                });
            }
            catch (System.Exception ex)
            {
                return this.CrmJson(ex);
            }
        }

        /// <summary>
        /// 新建和编辑例行工作
        /// </summary>
        [HttpGet]
        public ActionResult RoutineOperation(int? val)
        {
            try
            {
                // A value selects edit mode and loads that routine; without one the form opens
                // empty in add mode. The Action flag tells the posted form which mode to report
                // back.
                if (val.HasValue)
                {
                    ViewBag.ID = val.Value;
                    ViewBag.Action = "edit";
                    return View(new RoutineManager().GetRouineInfo(val.Value));
                }
                else
                {
                    ViewBag.Action = "add";
                    return View();
                }
            }
            catch (System.Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 保存例行工作
        /// </summary>
        [CrmHandleError]
        [HttpPost]
        public ActionResult RoutineOperation(int? val, FormCollection form)
        {
            try
            {
                // Edit mode comes from the "opaction" query value and not from the form. If that
                // key is missing, ToLower is called on null and throws, and the catch returns it
                // through CrmJson.
                bool isEdit = Request.QueryString["opaction"].ToLower() == "edit";
                var p = new RoutineInfo();
                // The ID is set only when editing, and it becomes 0 if no value was posted. A new
                // routine keeps the default ID.
                if (isEdit)
                    p.ID = val.HasValue ? val.Value : 0;
                p.Subject = form["txtSubject"];
                p.CreatorTypeID = this.CurrentUserInfo.TypeID;
                p.CreateTime = DateTime.Now;

                p.Details = new List<RoutineDetailInfo>();

                // Details are collected per type in the order Task, Appointment, Event. If no row
                // has a subject, Details is set to null instead of an empty list.
                this.CollectionDetails(p.Details, form, RoutineType.Task);
                this.CollectionDetails(p.Details, form, RoutineType.Appointment);
                this.CollectionDetails(p.Details, form, RoutineType.Event);
                if (p.Details.Count == 0)
                    p.Details = null;

                // Related employees come as comma-separated ids with empty entries dropped.
                // RelationPersonal stays unset when nothing is selected.
                var selected = form["selJoinEmployee"];
                if (!string.IsNullOrWhiteSpace(selected))
                {
                    p.RelationPersonal = new List<RoutineRelationPersonalInfo>();
                    var joindes = selected.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (var item in joindes)
                    {
                        p.RelationPersonal.Add(new RoutineRelationPersonalInfo()
                        {
                            TypeID = item
                        });
                    }
                }

                if (isEdit)
                    new RoutineManager().Edit(p);
                else
                    new RoutineManager().Add(p);
                return this.CrmJson("OK");
            }
            catch (System.Exception ex)
            {
                return this.CrmJson(ex);
            }
        }

        /// <summary>
        /// 删除例行工作
        /// </summary>
        [CrmHandleError]
        [HttpPost]
        public ActionResult RoutineRemove(string ids)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(ids))
                {
                    // Every id is converted before Remove is called. A non-numeric id throws
                    // during conversion, so nothing is passed to Remove and the error returns
                    // through CrmJson.
                    var idsNum = ids.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    if (idsNum.Length > 0)
                    {
                        var routineIds = new List<int>();
                        foreach (var item in idsNum)
                        {
                            routineIds.Add(Convert.ToInt32(item));
                        }
                        new RoutineManager().Remove(routineIds);
                    }
                }
                return this.CrmJson("OK");

            }
            catch (System.Exception ex)
            {
                return this.CrmJson(ex);
            }
        }
        #endregion

        #region 私有方法

        /// <summary>
        /// 得到详细项信息
        /// </summary>
        private void CollectionDetails(List<RoutineDetailInfo> dest, FormCollection form, RoutineType t)
        {
            // Form keys are built from the enum name, so Task reads "TaskRoutineTable_RowCount"
            // and row 2's subject reads "txtTaskSubject_2". A missing count converts to 0, and a
            // negative count is treated as 0.
            var count = Convert.ToInt32(form[t + "RoutineTable_RowCount"]);
            if (count < 0)
                count = 0;

            for (int i = 0; i < count; i++)
            {
                // Rows with a blank subject are skipped, so gaps in the numbering are allowed.
                // Task rows store -1 in Data; other types read their "sel" field as an integer.
                if (!string.IsNullOrWhiteSpace(form["txt" + t + "Subject_" + i]))
                {
                    dest.Add(new RoutineDetailInfo()
                    {
                        Type = t,
                        Data = t == RoutineType.Task ? -1 : Convert.ToInt32(form["sel" + t + "_" + i]),
                        Subject = form["txt" + t + "Subject_" + i],
                        StartTime = new DateTime(1900, 1, 1, Convert.ToInt32(form["txtStart" + t + "_h_" + i]), Convert.ToInt32(form["txtStart" + t + "_m_" + i]), 0),
                        EndTime = new DateTime(1900, 1, 1, Convert.ToInt32(form["txtEnd" + t + "_h_" + i]), Convert.ToInt32(form["txtEnd" + t + "_m_" + i]), 0)
                    });
                }
            }
        }

        /// <summary>
        /// NonAction keeps this public static method from being exposed as an action. It is used as
        /// the Comparison for List.Sort in CalenderMethodScheduleList.
        /// </summary>
        [NonAction]
        public static int ScheduleComparison(ScheduleBaseInfo a, ScheduleBaseInfo b)
        {
            // Entries without a begin date sort first, and two of them count as equal.
            if (!a.BeginDate.HasValue)
                return !b.BeginDate.HasValue ? 0 : -1;
            // 任何具体的时间都比无时间的大
            else if (!b.BeginDate.HasValue)
                return 1;
            // 两者都在同一天内开始和结束时视为相等
            else if ((a.EndDate.Value.ToMorning() - a.BeginDate.Value.ToMorning()).Days == 0 && (b.EndDate.Value.ToMorning() - b.BeginDate.Value.ToMorning()).Days == 0)
            {
                // If each entry starts and ends on the same calendar day, they compare equal
                // whatever their hours. For example, 09:00 to 10:00 and 08:00 to 08:30 on
                // different days still compare as 0.
                return 0;
            }
            // 否则比较开始时间
            else
            {
                // When either entry spans more than one day, the full begin timestamps decide the
                // order.
                return a.BeginDate.Value.CompareTo(b.BeginDate.Value);
            }
        }
        #endregion
    }
}
