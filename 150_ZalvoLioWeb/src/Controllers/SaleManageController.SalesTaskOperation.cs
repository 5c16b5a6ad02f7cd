/*
 * Serves the form for creating or editing a sales task and saves what the form posts back. The GET
 * action puts field templates, commodity field names, attachments and the linked-object parameters
 * into ViewBag. For "edit" with an id, it checks record edit rights and loads the task, its
 * products and its assistors as JSON. Otherwise it checks add rights and prefills a new task,
 * optionally from an Interunit record. The POST action saves through SalesTaskManager, handles
 * attachments and an optional reminder schedule, and returns JSON with the id and a notify flag.
 */
namespace ZalvoLio.Web.Controllers
{
    using ZalvoLio.BLL;
    using ZalvoLio.DAL;
    using ZalvoLio.Model;
    using ZalvoLio.Common.Util;
    using ZalvoLio.Common.Exception;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Web.Mvc;

    public partial class SaleManageController : SaleManageBaseController
    {
        //
        // GET: /SaleManage/

        #region 新增修改销售跟单
        [HttpGet]
        public ActionResult SaleTaskOperation(string opaction, string typeId, CrmBizObjectType? coObjectA, string coObjectOP, string coObjectATypeId, string style = "")
        {
            // Any exception thrown while rights are checked or data is loaded ends in a redirect
            // to the error page with its message.
            try
            {
                // Flag telling the view whether the schedule module is enabled for the current
                // user's TypeID.
                ViewBag.EnableSchedule = ZalvoLio.ProductModules.ModuleValidateManager.Instance.IsValid(ZalvoLio.Frame.Const.SoftWareMoudle.Schedule, CurrentUserInfo.TypeID);

                TemplateFieldManager templateFieldManager = new TemplateFieldManager();
                ViewBag.isAdmin = CurrentUserInfo.IsAdmin;
                ViewBag.opaction = opaction;
                ViewBag.LinkmanSecrecyFields = templateFieldManager.GetLinkmanSecrecyFields();
                //获取销售跟单的字段
                ViewBag.templates = templateFieldManager.GetFieldList(new FieldTemplateListQueryFilter()
                {
                    CobjectType = CrmBizObjectType.SalesTask,
                    FieldType = FieldTemplateFieldType.All,
                    TemplateId = 1,
                    TemplateUsedType = FieldTemplateUsedType.ListUiUsed,
                }, null, null, null);


                //商品字段
                ViewBag.DetailFields = templateFieldManager.GetFieldNameDicts(new FieldTemplateFilterBase()
                {
                    CobjectType = CrmBizObjectType.Commodity,
                    FieldTemplateKeyType = FieldTemplateKeyType.Logic,
                    TemplateId = 1
                }, new List<string>
                {   "TAG_COMMODITY_SERIALNUMBER",
                    "TAG_COMMODITY_NAME",
                    "TAG_COMMODITY_PRICE",
                    "TAG_COMMODITY_FIELD1",
                    "TAG_COMMODITY_CLASSIFICATION1",
                    "TAG_COMMODITY_UNIT" 
                });

                // Attachments are looked up by typeId, which is the task id when editing.
                ViewBag.AnnexList = new AnnexManager().GetList(new AnnexFilter()
                {
                    CobjectType = CrmBizObjectType.SalesTask,
                    CobjectTypeID = typeId
                });
                // The linked-object values are kept under the same names that the POST action
                // takes as parameters.
                ViewBag.coObjectA = coObjectA;
                ViewBag.coObjectATypeId = coObjectATypeId;
                ViewBag.coObjectOP = coObjectOP;

                RightManager rightManager = new RightManager();
                ViewBag.styleId = style;
                //修改销售跟单
                if (opaction == "edit" && !string.IsNullOrEmpty(typeId))
                {
                    // Edit right on this one record is checked before its detail is read.
                    rightManager.HasSingleRecordEditRight(CrmBizObjectType.SalesTask, RightModuleOpType.SalesTaskOper, RightModuleViewType.SalesTaskView, typeId);
                    SalesTaskInfo info = new SalesTaskManager().GetSalesTaskDetail(typeId);
                    ViewBag.typeId = typeId;
                    // The level list is chosen by the loaded task's Style and handed to the view
                    // as JSON text.
                    ViewBag.data = new SelectSaleTaskLevelManager().GetSaleTaskLevelList(info.Style, false).ToJsonString();
                    //获取销售跟单已选择的商品条码Json
                    ViewBag.ProductData = new ProductManager().GetProductList(typeId, CrmBizObjectType.SalesTask).ToJsonString();
                    //参与人信息

                    JsonSerializer json = new JsonSerializer();
                    // Assistors are serialized with Newtonsoft into this writer, so the view
                    // receives JSON text rather than objects.
                    StringWriter sw = new StringWriter();
                    json.Serialize(sw, new SalesTaskManager().GetSalesTaskAssistor(typeId));

                    // Empty serializer output falls back to "[]", so the view always gets array
                    // text.
                    ViewBag.AssistorData = string.IsNullOrEmpty(sw.ToString()) ? "[]" : sw.ToString();
                    return View(info);
                }
                else
                {
                    // A new task needs the add right on the sales task module.
                    rightManager.HasOperationRight(RightModuleOpType.SalesTaskOper, OperationRightType.Add);
                    SalesTaskInfo info = new SalesTaskInfo();
                    // A new task starts in the current user's department, with empty product and
                    // assistor arrays.
                    info.Department = this.CurrentUserInfo.DepartmentTypeId;
                    ViewBag.ProductData = "[]";
                    ViewBag.AssistorData = "[]";
                    //新建销售跟单 
                    if (coObjectA != null && !string.IsNullOrWhiteSpace(coObjectATypeId))
                    {
                        switch (coObjectA)
                        {
                            case CrmBizObjectType.Interunit:
                                {
                                    // The unit's id and name are copied, and its contact person,
                                    // office phone, mobile and job go into Field1, Field3, Field4
                                    // and Field5.
                                    InterunitInfo interunit = new InterunitManager().GetInterunitInfo(coObjectATypeId);
                                    info.InterunitTypeID = interunit.TypeID;
                                    info.InterunitName = interunit.Name;
                                    info.LinkManTypeID = interunit.LinkManTypeId;
                                    info.Field1 = interunit.LinkMan;
                                    info.Field3 = interunit.LinkManOfficePhone;
                                    info.Field4 = interunit.MobilePhone;
                                    info.Field5 = interunit.LinkManJob;
                                }
                                break;
                        }
                    }
                    return View(info);
                }
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// ValidateInput(false) stops MVC request validation from rejecting posted values that
        /// contain markup.
        /// </summary>
        [HttpPost, ValidateInput(false), CrmHandleError]
        public ActionResult SalesTaskOperation(string opaction, SalesTaskInfo salesTask, string productjson, CrmBizObjectType? coObjectA, string coObjectATypeId, string coObjectOP, RelationInfo relationInfo,string NotifyTime )
        {
            try
            {
                SalesTaskManager manager = new SalesTaskManager();
                bool issend = true;
                // For a new task issend stays true; when editing, it becomes true only if the
                // submitted status differs from the stored one (stored 3, submitted 3 gives
                // false).
                if (opaction == "edit")//编辑状态的时候判断编辑的状态是否发生变化
                {
                    SalesTaskInfo info = manager.GetSalesTaskDetail(salesTask.TypeID);
                    // StatusID.Value throws if either status is null; the catch then returns the
                    // error as JSON.
                    issend = !(info.StatusID.Value == salesTask.StatusID.Value);
                }
                // This value is compared with the submitted status at the end to decide whether to
                // notify.
                int alertstate = new SaleTaskLevelManageDAL().SelectSaleTaskLevelOfAlert(salesTask.Style);
                List<ProductSelectInfo> productData = null;
                if (!string.IsNullOrEmpty(productjson))
                {
                    // If productjson is empty, productData stays null and that null is passed to
                    // the manager.
                    productData = (List<ProductSelectInfo>)Newtonsoft.Json.JsonConvert.DeserializeObject(productjson, typeof(List<ProductSelectInfo>));
                }

                string createdId = string.Empty;
                // Field1 arrives URL-encoded from the form and is decoded before saving.
                salesTask.Field1 = Server.UrlDecode(salesTask.Field1);
                // The manager reports the task's id through createdId, and the steps below rely on
                // it.
                manager.SalesTaskOperation(opaction, salesTask, productData, coObjectA, coObjectATypeId, coObjectOP, relationInfo, out createdId);
                //附件的上传和删除
                UploadAnnex(salesTask.AddAnnexLst, createdId, CrmBizObjectType.SalesTask);
                DeleteAnnex(salesTask.DeletedAnnexLst, CrmBizObjectType.SalesTask);
                //日程提醒
                if (!string.IsNullOrWhiteSpace(NotifyTime))
                {
                        // These lists are passed empty; the only executor is the current user, set
                        // through ExecutorTypeID.
                        List<string> executorTypeIds = new List<string>();
                        List<string> coExecutorTypeIds = new List<string>();
                        List<string> addUserTypeIds = new List<string>();
                        List<string> delUserTypeIds = new List<string>();
                        ScheduleDetailInfo schedule = new ScheduleDetailInfo();
                        schedule.Type = ScheduleType.Customize;
                        schedule.CreateDate = DateTime.Now;
                        schedule.Subject = "新增销售跟单【" + salesTask.Subject + "】下次联系";
                        schedule.Content = "新增销售跟单下次联系";
                        schedule.IsRemind = true;
                        schedule.HaveSendAlert = false;
                        // One parsed time serves as the start of reminders, the planned end and
                        // the actual end.
                        schedule.BeginRemindDate = schedule.PlanEndTime = schedule.ActualEndTime = Convert.ToDateTime(NotifyTime);
                        schedule.IsCycleRemind = true;
                        schedule.CycleDay = 0;
                        schedule.CycleTime = Convert.ToDateTime("2002-01-01 00:00:01");
                        schedule.Status = TaskCompleteStateType.UnStart;
                        schedule.ExecutorTypeID = CurrentUserInfo.TypeID;
                        schedule.CruciformStatus = "00";
                        schedule.IsRemindToMobile = false;
                        // The schedule runs from today's midnight to tomorrow's midnight.
                        schedule.BeginDate = DateTime.Now.Date;
                        schedule.EndDate = DateTime.Now.AddDays(1).Date;
                        // The reminder message starts, ends and was last sent at the same notify
                        // time.
                        RemindMessageInfo message = new RemindMessageInfo();
                        message.BeginRemindDate = schedule.BeginRemindDate.Value;
                        message.CreatDate = DateTime.Now;
                        message.CreatorTypeID = CurrentUserInfo.TypeID;
                        message.CreatorName = CurrentUserInfo.Name;
                        message.EndRemindDate = schedule.BeginRemindDate.Value;
                        message.LastRemindDate = schedule.BeginRemindDate.Value;
                        // Passing createdId with the SalesTask type links the schedule to the
                        // saved task.
                        new ScheduleManager().CreateSchedule(schedule, executorTypeIds, coExecutorTypeIds, addUserTypeIds, delUserTypeIds, message, createdId, CrmBizObjectType.SalesTask, "");
                }
                //消息通知
                bool isnotify = (issend && alertstate == salesTask.StatusID.Value);
                return CrmJson(new { TypeId = createdId, IsNotify = isnotify });
            }
            catch (Exception ex)
            {
                // Errors go back as JSON instead of an error page, so the posting page can show
                // them.
                return CrmJson(ex);
            }
        }
        #endregion
    }
}
