/*
 * Builds the sales task detail page from rights, configuration and task data. It first reads which
 * software modules the current user's type holds and which related object types are set up as
 * co-objects of a sales task. It then works out the per-record rights for this task and the
 * module-wide Add rights for related objects. Next it loads the task and, if its status is
 * FailFinished, narrows Edit, Delete and WriteLog by global sales settings. Finally it collects
 * the extend fields, assistors, product lines, recent changes and attachments into ViewBag and
 * renders SalesTaskDetailUI. Any exception along the way ends in a redirect to the error page.
 */
#region
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Web;
using System.Web.Mvc;
using DoddleReport;
using DoddleReport.OpenXml;
using ZalvoLio.Comment;
using ZalvoLio.Frame.BehindTask;
using ZalvoLio.Frame.Const;
using System.Xml.XPath;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.BLL;
using ZalvoLio.DAL;
using ZalvoLio.Model;
using ZalvoLio.ProductModules;
using Newtonsoft.Json;
using System.Web.Security;
#endregion

namespace ZalvoLio.Web.Controllers
{
   /// <summary>
   /// 销售管理控制器
   /// </summary>
   public partial class SaleManageController : SaleManageBaseController
   {


        /// <summary>
        /// 获取销售任务详细
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult GetSalesTaskDetail(string typeId)
        {

            try
            {
                // The module set is kept in a local because it is used twice: for the Enabled
                // flags below and again when filtering the recent changes near the end.
                HashSet<SoftWareMoudle> hashset = ModuleValidateManager.Instance.ModulesOfHasRight(CurrentUserInfo.TypeID);
               
                // Each Enabled flag is true only when the user type's module set contains that
                // module; the view reads these to decide which features to show.
                ViewBag.EnabledRC = hashset.Contains(SoftWareMoudle.RC_Moudle);
                ViewBag.EnabledBJ = hashset.Contains(SoftWareMoudle.BJ_Moudle);
                ViewBag.EnabledHT = hashset.Contains(SoftWareMoudle.Contract);
                ViewBag.EnabledFY = hashset.Contains(SoftWareMoudle.FY_Moudle);
                ViewBag.EnabledFW = hashset.Contains(SoftWareMoudle.Service);
                ViewBag.EnabledHD = hashset.Contains(SoftWareMoudle.Activity);
                ViewBag.EnabledKH = hashset.Contains(SoftWareMoudle.Customer);
                ViewBag.EnabledMB = hashset.Contains(SoftWareMoudle.MB_Moudle);
                ViewBag.EnabledGZL = hashset.Contains(SoftWareMoudle.GZL_Moudle);
                ViewBag.EnabledGSPT = hashset.Contains(SoftWareMoudle.GSPT_Moudle);
                ViewBag.EnabledXS= hashset.Contains(SoftWareMoudle.Schedule);
                // Takes the co-object items configured for sales tasks, leaving out the entry
                // whose EnName is BasicInfo, so only related object types remain.
                var salesTaskConfig = UserHelper.CurrentUserConfigInfo.SalesTaskCoObjectItems.FindAll(item => item.EnName != "BasicInfo");

                // Find returns null when no item of that type exists, so each Co flag is true when
                // at least one configured co-object has the given type.
                ViewBag.CoPrice = !(salesTaskConfig.Find(p => p.Type == CrmBizObjectType.Price) == null);
                ViewBag.CoContract = !(salesTaskConfig.Find(p => p.Type == CrmBizObjectType.Contract) == null);
                ViewBag.CoSchedule = !(salesTaskConfig.Find(p => p.Type == CrmBizObjectType.Schedule) == null);
                ViewBag.CoFee = !(salesTaskConfig.Find(p => p.Type == CrmBizObjectType.Fee) == null);
                ViewBag.CoActivity = !(salesTaskConfig.Find(p => p.Type == CrmBizObjectType.Activity) == null);
                ViewBag.CoService = !(salesTaskConfig.Find(p => p.Type == CrmBizObjectType.Service) == null);
                ViewBag.hasSms = RightHelper.SmsEnable();

                RightManager rightManager = new RightManager();
                int right = 0;
                string strMemo = "";
                // The right comes back as a bit set in right, and strMemo holds the user ID that
                // the EditSelf and DelSelf checks compare against.
                rightManager.GetSingleRecordRight(CrmBizObjectType.SalesTask, RightModuleOpType.SalesTaskOper, RightModuleViewType.SalesTaskView, typeId, out right, out strMemo);

                OperationRightType opRight = (OperationRightType)right;
                // Edit is granted by the EditAll bit, or by EditSelf only when the memo
                // returned with the right equals the current user's TypeID, so a personal right
                // never unlocks another user's record.
                ViewBag.Edit = (opRight & OperationRightType.EditAll) == OperationRightType.EditAll || ((opRight & OperationRightType.EditSelf) == OperationRightType.EditSelf && strMemo == CurrentUserInfo.TypeID);
                // Delete follows the same rule as Edit: the DelAll bit, or DelSelf
                // with a memo matching the current user's TypeID.
                ViewBag.Delete = (opRight & OperationRightType.DelAll) == OperationRightType.DelAll || ((opRight & OperationRightType.DelSelf) == OperationRightType.DelSelf && strMemo == CurrentUserInfo.TypeID);
                // Export, Print and ChangeOwner each test only their own bit and have no self/all
                // split, so the memo is not checked for them.
                ViewBag.Export = (opRight & OperationRightType.Export) == OperationRightType.Export;
                ViewBag.Print = (opRight & OperationRightType.Print) == OperationRightType.Print;
                ViewBag.ChangeOwner = (opRight & OperationRightType.ChangeOwner) == OperationRightType.ChangeOwner;
                // WriteLog starts out allowed for everyone who reaches this page; it can only be
                // turned off by the failed-status check below.
                ViewBag.WriteLog = true;

                //价目表权限
                opRight = rightManager.GetOperationRight(RightModuleOpType.PriceOper, "");
                // These Add flags come from the module-wide operation right (empty second
                // argument), not from this record, and test only the Add bit.
                ViewBag.PriceAdd = ((opRight & OperationRightType.Add) == OperationRightType.Add);

                //合同权限
                opRight = rightManager.GetOperationRight(RightModuleOpType.ContractOper, "");
                ViewBag.ContractAdd = ((opRight & OperationRightType.Add) == OperationRightType.Add);

                //登记表权限
                opRight = rightManager.GetOperationRight(RightModuleOpType.SalesRegisterOper, "");
                ViewBag.SalesRegisterAdd = ((opRight & OperationRightType.Add) == OperationRightType.Add);

                //客户交互权限
                ViewBag.ScheduleAdd = rightManager.GetViewRight(RightModuleViewType.ScheduleView) > ViewRightType.None;

                //费用权限
                opRight = rightManager.GetOperationRight(RightModuleOpType.FeeManageOper, "");
                ViewBag.FeeAdd = ((opRight & OperationRightType.Add) == OperationRightType.Add);

                //活动权限
                opRight = rightManager.GetOperationRight(RightModuleOpType.ActivityOper, "");
                ViewBag.ActivityAdd = ((opRight & OperationRightType.Add) == OperationRightType.Add);


                //服务权限
                opRight = rightManager.GetOperationRight(RightModuleOpType.Service, "");
                ViewBag.ServiceAdd = ((opRight & OperationRightType.Add) == OperationRightType.Add);


                var salesTaskManager = new SalesTaskManager();

                // The task is loaded only after all rights are set, because its status may narrow
                // them.
                var model = salesTaskManager.GetSalesTaskDetail(typeId);
                if(model.StatusID == (int)SalesTaskStatus.FailFinished)
                {//如果是失败状态 （流程不管用）
                    var globalConfig = ConfigBuilder.Create<SalesConfigInfo>(true);
                    // For a failed, finished task each right survives only if the global setting
                    // also allows it; the AND can remove a right but never grant one the user
                    // lacked.
                    ViewBag.Edit = ViewBag.Edit && globalConfig.IfCanEditSaleTaskAt9;
                    ViewBag.Delete = ViewBag.Delete && globalConfig.IfCanDelSaleTaskAt9;
                    ViewBag.WriteLog = ViewBag.WriteLog && globalConfig.IfCanReplySaleTaskAt9;
                }
                var templateManager = new TemplateFieldManager();
                #region 详细页面的附加控件设置
                // Reads the extend fields of template 1 that are used on the detail UI for sales
                // tasks; the view uses them for the extra controls.
                ViewBag.template = templateManager.GetFieldList(new FieldTemplateListQueryFilter
                {
                    CobjectType = CrmBizObjectType.SalesTask,
                    FieldType = FieldTemplateFieldType.ExtendField,
                    TemplateId = 1,
                    TemplateUsedType = FieldTemplateUsedType.DetailsUiUsed,
                }, null, null, null);
                StringWriter sw = new StringWriter();
                JsonSerializer serializer = new JsonSerializer();
                serializer.Serialize(sw, salesTaskManager.GetSalesTaskAssistor(typeId));
                // The serialized assistor list is passed as JSON text; the "[]" fallback is used
                // only when the writer holds no text at all.
                ViewBag.AssistorData = (!string.IsNullOrEmpty(sw.ToString())) ? sw.ToString() : "[]";
                ViewBag.IsConcern = new BasicObjectManagerDAL().IsConcern(CrmBizObjectType.SalesTask, typeId);
                #endregion
                #region 详细页面的附表设置
                // Maps display names for just the six listed product field tags from the Key1
                // fields of template 1; these are the columns of the product sub-table.
                ViewBag.DetailFields = templateManager.GetFieldNameDicts(new FieldTemplateFilterBase
                {
                    CobjectType = CrmBizObjectType.Product,
                    FieldTemplateKeyType = FieldTemplateKeyType.Key1Fields,
                    TemplateId = 1,
                }, new List<string>
                {
                    "TAG_COMMODITY_SERIALNUMBER",
                    "TAG_COMMODITY_NAME",
                    "TAG_COMMODITY_PRICE",
                    "TAG_COMMODITY_FIELD1",
                    "TAG_COMMODITY_CLASSIFICATION1",
                    "TAG_COMMODITY_UNIT",
                });
                // Loads the product lines linked to this sales task by its typeId.
                ViewBag.SalesTaskProductList = new ProductManager().GetProductList(typeId,  CrmBizObjectType.SalesTask);
                ViewBag.CurrentUserInfo = CurrentUserInfo;
                // The same module set from the start is passed in together with this task's typeId
                // and the arguments 1 and 10.
                ViewBag.SalesTaskRecentChange = FilterRecentChangeOfAvailModules(hashset,typeId,1,10);
                ViewBag.AnnexList = new AnnexManager().GetList(new AnnexFilter { CobjectType = CrmBizObjectType.SalesTask, CobjectTypeID = typeId });
                // The view is named explicitly, so the page renders SalesTaskDetailUI whatever the
                // action is called.
                return View("SalesTaskDetailUI", model);
                #endregion
            }
            catch (Exception ex)
            {
                // Only the exception message goes to the error page, so the stack trace is not
                // passed on.
                return RedirectToErrorPage(ex.Message);
            }
        }
   }
}
