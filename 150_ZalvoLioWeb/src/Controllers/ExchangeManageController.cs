/*
 * Serves the sales-record ("exchange") pages of the web app: the list, detail, print, create/edit,
 * save, export and delete actions, plus customer-sales, customer-activity and product-trade
 * statistics. The statistics come as JSON lists, column totals, Excel files, print views and PNG
 * bar charts. Every action builds its business managers (SalesRegisterManager, RightManager,
 * TemplateFieldManager and others) fresh for the call. It hands their results to the view through
 * ViewBag or to the caller through CrmJson, so no state is kept in the controller between
 * requests. Page-rendering actions send any exception's message to the error page through
 * RedirectToErrorPage. JSON actions wrap the exception itself in CrmJson, and the export actions
 * answer with a redirect to a success or failure URL built by DataExportHelper.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Mvc;
using System.Web.UI.DataVisualization.Charting;
using DoddleReport;
using ZalvoLio.BLL;
using ZalvoLio.Model;
using ZalvoLio.ProductModules;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using Newtonsoft.Json;
using ZalvoLio.Frame.Const;
using ZalvoLio.Frame.Configuration;
using ZalvoLio.Common.Resources;
namespace ZalvoLio.Web.Controllers
{
    /// <summary>
    /// 销售流水管理
    /// </summary>
    public class ExchangeManageController : SaleManageBaseController
    {
        #region 视图
        /// <summary>
        /// 设置客户列表搜索框查询字段的中文显示名称
        /// </summary>
        private void SetCustomerListSearchBarFieldShowName(int templateId)
        {
            // Looks up the display names that the interunit template identified by templateId
            // gives to its four classification fields and three expansion fields. It stores each
            // under its own ViewBag entry, so the list view's search bar can label those fields as
            // that template does.
            TemplateFieldManager templateFieldManager = new TemplateFieldManager();
            var fieldfilter = new FieldTemplateFilterBase()
            {
                CobjectType = CrmBizObjectType.Interunit,
                TemplateId = templateId
            };
            // GetFieldNameDicts returns a lookup keyed by the same tag strings passed in here, and
            // the seven reads below index it by exactly these keys.
            var tagFieldInfos = templateFieldManager.GetFieldNameDicts(fieldfilter, new List<string> { "TAG_INTERUNIT_CLASSIFICATION1", "TAG_INTERUNIT_CLASSIFICATION2", "TAG_INTERUNIT_CLASSIFICATION3", "TAG_INTERUNIT_CLASSIFICATION4", 
                                                                       "TAG_INTERUNIT_EXPANFIELD1","TAG_INTERUNIT_EXPANFIELD2","TAG_INTERUNIT_EXPANFIELD3"});
            // Each tag is copied to a ViewBag property with a shorter name; the view reads these
            // property names, not the tag strings.
            ViewBag.Classification1Name = tagFieldInfos["TAG_INTERUNIT_CLASSIFICATION1"];
            ViewBag.Classification2Name = tagFieldInfos["TAG_INTERUNIT_CLASSIFICATION2"];
            ViewBag.Classification3Name = tagFieldInfos["TAG_INTERUNIT_CLASSIFICATION3"];
            ViewBag.Classification4Name = tagFieldInfos["TAG_INTERUNIT_CLASSIFICATION4"];
            ViewBag.ExpandField1Name = tagFieldInfos["TAG_INTERUNIT_EXPANFIELD1"];
            ViewBag.ExpandField2Name = tagFieldInfos["TAG_INTERUNIT_EXPANFIELD2"];
            ViewBag.ExpandField3Name = tagFieldInfos["TAG_INTERUNIT_EXPANFIELD3"];
        }

        /// <summary>
        /// 销售流水管理列表
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult SalesLogList(string interunitStyle)
        {
            // Prepares the list page: toolbar rights, the customer style, its template's field
            // names and whether the payment column is shown.
            try
            {
                var opRightBLL = new RightManager();
                // GetOperationRight is called with an empty record id, so it yields the
                // module-wide rights rather than the rights on one record.
                OperationRightType opRight = opRightBLL.GetOperationRight(RightModuleOpType.SalesRegisterOper, string.Empty);
                // OperationRightType is a bit-flag set; a button is enabled only when its flag bit
                // is present in opRight, e.g. a value holding Add but not Export shows the add
                // button and hides export.
                ViewBag.Add = (opRight & OperationRightType.Add) == OperationRightType.Add;
                ViewBag.Export = (opRight & OperationRightType.Export) == OperationRightType.Export;
                // A missing, empty or all-blank style falls back to "00001", so the template
                // lookup and the view always get a style value.
                if (string.IsNullOrWhiteSpace(interunitStyle))
                {
                    interunitStyle = "00001";
                }

                ViewBag.interunitStyle = interunitStyle;

                // When no template is configured for the style, GetUseTemplate yields null and
                // template 1 is used, so SetCustomerListSearchBarFieldShowName always receives a
                // number.
                ViewBag.interunitTemplateID = new InterunitManager().GetUseTemplate(interunitStyle) ?? 1;
                this.SetCustomerListSearchBarFieldShowName(ViewBag.interunitTemplateID);

                // The payment-amount column is shown only when sales-record auditing is switched
                // on in the sales configuration.
                ViewBag.PayMoneyIsDisplay = ConfigBuilder.Create<SalesConfigInfo>(true).SalesRegisterIsAudit;                  //设置页面的回款金额是否显示。
                return View();
            }
            catch (Exception e)
            {
                return RedirectToErrorPage(e.Message);
            }
        }
        #endregion

        #region 数据操作
        /// <summary>
        /// Returns one page of sales records matching the posted filter as JSON; a failure is
        /// returned as a JSON error instead of a page.
        /// </summary>
        [CrmHandleError]
        [HttpPost]
        public ActionResult GetDataList(ExchangeLogListFilter filter, int? pageIndex, int? pageSize)
        {
            try
            {
                // pageIndex and pageSize are passed by reference so defaults can be filled in; the
                // .Value reads on the next line rely on both holding a value after this call.
                this.SetDefaultPageIndex_Size(ref pageIndex, ref pageSize);
                var result = new SalesRegisterManager().GetList(filter, pageIndex.Value, pageSize.Value);
                return this.CrmJson(result);
            }
            catch (Exception ex)
            {
                return this.CrmJson(ex);
            }
        }

        /// <summary>
        /// Returns the column totals for the same filter that drives the list, so the list footer
        /// can show sums over every matching record, not just the current page.
        /// </summary>
        [HttpPost]
        [CrmHandleError]
        public ActionResult GetDataList_ColTotal(ExchangeLogListFilter filter)
        {
            try
            {
                DataTable dtTotal = new SalesRegisterManager().GetList_ColTotal(filter);
                // Only the first row of the totals table is read, by six fixed column names; an
                // empty table makes Rows[0] throw, and that exception is returned as a JSON error
                // by the catch below.
                return this.CrmJson(new { Sum = dtTotal.Rows[0]["Sum"], PayMoney = dtTotal.Rows[0]["PayMoney"], ArMoney = dtTotal.Rows[0]["ArMoney"], VirtualProfit = dtTotal.Rows[0]["VirtualProfit"], AuditPayMoney = dtTotal.Rows[0]["AuditPayMoney"], NotAuditPayMoney = dtTotal.Rows[0]["NotAuditPayMoney"] });
            }
            catch (Exception ex)
            {
                return this.CrmJson(ex);
            }
        }

        /// <summary>
        /// 销售流水详情
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult GetSalesLogDetail(string typeId)
        {
            try
            {
                // The id is passed through ReplaceSqlInjectChar before any use, so every lookup
                // below receives the processed value rather than the raw query string.
                typeId = typeId.ReplaceSqlInjectChar();
                ViewBag.hasSms = RightHelper.SmsEnable();
                //控制详情页面右上角 修改 删除 导出按钮的显示和隐藏
                var opRightBLL = new RightManager();
                int operationRight;
                string ownerId;
                // Fetches the current user's rights on this one record together with its owner id;
                // both are written to the out variables and drive the buttons below.
                opRightBLL.GetSingleRecordRight(CrmBizObjectType.Exchange, RightModuleOpType.SalesRegisterOper, RightModuleViewType.XchangeApply, typeId, out operationRight, out ownerId);
                OperationRightType opRight = (OperationRightType)operationRight;
                // Edit is allowed with the EditAll bit, or with the EditSelf bit when the record's
                // owner is the current user; e.g. EditSelf alone on a record owned by someone else
                // hides the edit button. Delete below follows the same rule with DelAll and
                // DelSelf.
                ViewBag.Edit = (opRight & OperationRightType.EditAll) == OperationRightType.EditAll
                    || ((opRight & OperationRightType.EditSelf) == OperationRightType.EditSelf && ownerId == base.CurrentUserInfo.TypeID);
                ViewBag.Delete = (opRight & OperationRightType.DelAll) == OperationRightType.DelAll
                    || ((opRight & OperationRightType.DelSelf) == OperationRightType.DelSelf && ownerId == base.CurrentUserInfo.TypeID);
                ViewBag.Export = (opRight & OperationRightType.Export) == OperationRightType.Export;
                ViewBag.Print = (opRight & OperationRightType.Print) == OperationRightType.Print;
                SystemConfigInfo configInfo = ConfigBuilder.Create<SystemConfigInfo>(true);
                // The Jxc button needs both the Jxc right bit and a system product type of
                // Crm_Jxc_Net or Crm_Standard; any other product type hides it even with the
                // right.
                ViewBag.Jxc = (opRight & OperationRightType.Jxc) == OperationRightType.Jxc && (configInfo.GraspProductType == GraspProductType.Crm_Jxc_Net || configInfo.GraspProductType == GraspProductType.Crm_Standard);
                // Tells the view whether this record is currently in the user's concern (followed)
                // state.
                ViewBag.ConcernMode = new ZalvoLio.DAL.BasicObjectManagerDAL().IsConcern(CrmBizObjectType.Exchange, typeId);

                //获取详细页面每个字段的中文名称
                ViewBag.DetailFields = new TemplateFieldManager().GetFieldNameDicts(new FieldTemplateFilterBase() { CobjectType = CrmBizObjectType.Product, FieldTemplateKeyType = FieldTemplateKeyType.TagObjectName, TemplateId = 1 }, new List<string> { "TAG_COMMODITY_SERIALNUMBER", "TAG_COMMODITY_NAME", "TAG_COMMODITY_PRICE",
                    "TAG_COMMODITY_FIELD1", "TAG_COMMODITY_CLASSIFICATION1", "TAG_COMMODITY_UNIT"});

                //获取基本信息面板字段
                SalesRegisterManager bll = new SalesRegisterManager();
                // The record's base fields feed the basic-information panel; the ViewBag name
                // salsesLogInfo is the one the view reads.
                ExchangeLogInfo exchangeLogInfo = bll.GetDetailBy(typeId);
                ViewBag.salsesLogInfo = exchangeLogInfo;

                //获取产品列表面板字段
                List<ProductSelectInfo> productList = new ProductManager().GetProductList(typeId, CrmBizObjectType.Exchange);
                // The products attached to this record, looked up by the record id under the
                // Exchange object type, fill the product panel.
                ViewBag.priceProductList = productList;

                // The view is named explicitly because this action's name differs from the view's
                // name.
                return View("SalesLogDetail");
            }
            catch (Exception exception)
            {
                return RedirectToErrorPage(exception.Message);
            }
        }

        /// <summary>
        /// 直接打印销售活动
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult PrintExchange(string typeId)
        {
            try
            {

                // Same id processing as the detail page, so the printed view is built from the
                // same lookups.
                typeId = typeId.ReplaceSqlInjectChar();
                //控制详情页面右上角 修改 删除 导出按钮的显示和隐藏
                var opRightBLL = new RightManager();
                int operationRight;
                string ownerId;
                // The same per-record right checks as the detail page are repeated so the print
                // view can show or hide the same buttons.
                opRightBLL.GetSingleRecordRight(CrmBizObjectType.Exchange, RightModuleOpType.SalesRegisterOper, RightModuleViewType.XchangeApply, typeId, out operationRight, out ownerId);
                OperationRightType opRight = (OperationRightType)operationRight;
                ViewBag.Edit = (opRight & OperationRightType.EditAll) == OperationRightType.EditAll
                    || ((opRight & OperationRightType.EditSelf) == OperationRightType.EditSelf && ownerId == base.CurrentUserInfo.TypeID);
                ViewBag.Delete = (opRight & OperationRightType.DelAll) == OperationRightType.DelAll
                    || ((opRight & OperationRightType.DelSelf) == OperationRightType.DelSelf && ownerId == base.CurrentUserInfo.TypeID);
                ViewBag.Export = (opRight & OperationRightType.Export) == OperationRightType.Export;
                ViewBag.Print = (opRight & OperationRightType.Print) == OperationRightType.Print;
                SystemConfigInfo configInfo = ConfigBuilder.Create<SystemConfigInfo>(true);
                ViewBag.Jxc = (opRight & OperationRightType.Jxc) == OperationRightType.Jxc && (configInfo.GraspProductType == GraspProductType.Crm_Jxc_Net || configInfo.GraspProductType == GraspProductType.Crm_Standard);

                // The corporation name from the system configuration is handed to the print view.
                SystemConfigInfo systemInfo = ConfigBuilder.Create<SystemConfigInfo>(true);
                ViewBag.CorpName = systemInfo.CorpName;

                //获取基本信息面板字段
                SalesRegisterManager bll = new SalesRegisterManager();
                // Loads the record's base fields for the printed page.
                ExchangeLogInfo exchangeLogInfo = bll.GetDetailBy(typeId);
                ViewBag.salsesLogInfo = exchangeLogInfo;

                // Product field captions come from product template 1, keyed by tag object name,
                // matching the detail page.
                ViewBag.DetailFields = new TemplateFieldManager().GetFieldNameDicts(new FieldTemplateFilterBase() { CobjectType = CrmBizObjectType.Product, FieldTemplateKeyType = FieldTemplateKeyType.TagObjectName, TemplateId = 1 }, new List<string> { "TAG_COMMODITY_SERIALNUMBER", "TAG_COMMODITY_NAME", "TAG_COMMODITY_PRICE",
                    "TAG_COMMODITY_FIELD1", "TAG_COMMODITY_CLASSIFICATION1", "TAG_COMMODITY_UNIT"});

                //获取产品列表面板字段
                ViewBag.priceProductList = new ProductManager().GetProductList(typeId, CrmBizObjectType.Exchange);
                // The view name follows the action name, PrintExchange.
                return View();
            }
            catch (Exception exception)
            {
                return RedirectToErrorPage(exception.Message);
            }
        }

        /// <summary>
        /// 销售活动登记新建或编辑
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult SalesLogOperation(string typeId, string isQuickLink, string coInterunitTypeID, bool? IsToSalesLog, string coObjectID,CrmBizObjectType? crmBizObject,string coObjectOP )
        {
            // Builds the create or edit form; an empty typeId means a new record, otherwise the
            // existing record is loaded for editing.
            try
            {
                //所属单位、日期、负责人为新建销售活动的必选项
                LoginUserInfo curUserInfo = this.CurrentUserInfo;
                // All three string ids are processed with ReplaceSqlInjectChar before use;
                // coObjectID is not, and it is the id used for the customer and sales-task lookups
                // below.
                typeId = typeId.ReplaceSqlInjectChar();
                isQuickLink = isQuickLink.ReplaceSqlInjectChar();
                coInterunitTypeID = coInterunitTypeID.ReplaceSqlInjectChar();
                // Whether sales-record auditing is on is passed to the form as NeedAudit.
                var configInfo = ConfigBuilder.Create<SalesConfigInfo>(true);
                ViewBag.NeedAudit = configInfo.SalesRegisterIsAudit;       //是否开启销售机会登记审核

                // The product list is handed to the view as a JSON array literal; "[]" is the
                // default so the form always gets valid array text even when no branch below
                // replaces it.
                ViewBag.priceProduct = "[]";                //价格产品列表
                ViewBag.CanEditPayMoney = true;

                // Captions for the product grid columns, taken from product template 1 keyed by
                // tag object name.
                ViewBag.DetailFields = new TemplateFieldManager().GetFieldNameDicts(new FieldTemplateFilterBase() { CobjectType = CrmBizObjectType.Product, FieldTemplateKeyType = FieldTemplateKeyType.TagObjectName, TemplateId = 1 }, new List<string> { "TAG_COMMODITY_SERIALNUMBER", "TAG_COMMODITY_NAME", "TAG_COMMODITY_PRICE",
                    "TAG_COMMODITY_FIELD1", "TAG_COMMODITY_CLASSIFICATION1", "TAG_COMMODITY_UNIT"});
                var rightbll = new RightManager();
                // New record: the Add right is checked, then a default model is built; any
                // exception from the right check ends in the catch below and the error page.
                if (string.IsNullOrEmpty(typeId))
                {
                    //验证新建权限
                    rightbll.HasOperationRight(RightModuleOpType.SalesRegisterOper, OperationRightType.Add);

                    // Defaults for a new record: all amounts 0, delivery and collection dates set
                    // to today's short date string, selling date to now, and department and
                    // creator taken from the logged-in user.
                    ExchangeLogInfo exchangeLogInfo = new ExchangeLogInfo();
                    exchangeLogInfo.Sum = 0;            //默认总金额为0
                    exchangeLogInfo.PayMoney = 0;
                    exchangeLogInfo.ArMoney = 0;
                    exchangeLogInfo.DeliveryDate = DateTime.Now.ToShortDateString();
                    exchangeLogInfo.SellingDate = DateTime.Now;
                    exchangeLogInfo.GetMoneyDate = DateTime.Now.ToShortDateString();
                    exchangeLogInfo.Department = curUserInfo.DepartmentTypeId;
                    exchangeLogInfo.CreatorName = curUserInfo.Name;
                    exchangeLogInfo.CreatorTypeID = curUserInfo.TypeID;

                    // When opened from a customer (crmBizObject is Interunit and coObjectID is not
                    // blank), buyer and link-man fields are pre-filled from that customer, with
                    // link-man job, office phone and mobile phone going to Field3, Field4 and
                    // Field5.
                    if (crmBizObject != null && !string.IsNullOrWhiteSpace(coObjectID) &&  crmBizObject.Value == CrmBizObjectType.Interunit)
                    {
                        var interunit = new InterunitManager().GetInterunitInfo(coObjectID);
                        exchangeLogInfo.BuyerTypeID = interunit.TypeID;
                        exchangeLogInfo.BuyerName = interunit.Name;
                        exchangeLogInfo.LinkManTypeID = interunit.LinkManTypeId;
                        exchangeLogInfo.LinkManName = interunit.LinkMan;
                        exchangeLogInfo.Field3 = interunit.LinkManJob;
                        exchangeLogInfo.Field4 = interunit.LinkManOfficePhone;
                        exchangeLogInfo.Field5 = interunit.MobilePhone;
                    }
                    // When opened to register a sales task, fields are filled from that task;
                    // because this runs after the customer block, any field set by both ends up
                    // with the task's value.
                    if (IsToSalesLog == true)
                    {
                        // 登记销售活动的权限
                        if ((new RightManager().GetOperationRight(RightModuleOpType.SalesRegisterOper, string.Empty) & OperationRightType.Add) == 0)
                        {
                            // The Add right is checked again here; a value with no Add bit throws
                            // an exception carrying the localized message, which leads to the
                            // error page.
                            throw new Exception(ZalvoLio.Common.Resources.UILang.SalesLogManage.ISSALETASKTOREGISTER);
                        }
                        // The task's products become the form's initial product list; an empty or
                        // blank serialization keeps the "[]" default.
                        string list = new ProductManager().GetProductList(coObjectID, CrmBizObjectType.SalesTask).ToJsonString();
                        ViewBag.priceProduct = string.IsNullOrWhiteSpace(list) ? "[]" : list;

                        // The same coObjectID is read here as a sales-task id, and the task's
                        // subject, buyer, link man, department and sum overwrite the new model.
                        SalesTaskInfo st = new SalesTaskManager().GetSalesTaskDetail(coObjectID);
                        exchangeLogInfo.Subject = st.Subject;
                        exchangeLogInfo.BuyerName = st.InterunitName;
                        exchangeLogInfo.BuyerTypeID = st.InterunitTypeID;
                        exchangeLogInfo.LinkManName = st.Field1;
                        exchangeLogInfo.LinkManTypeID = st.LinkManTypeID;
                        exchangeLogInfo.Department = st.Department;
                        exchangeLogInfo.Sum = st.Sum;
                        // The task's extra fields map crosswise: task Field5 to Field3, task
                        // Field3 to Field4, task Field4 to Field5, filling the same three slots
                        // the customer block fills.
                        exchangeLogInfo.Field3 = st.Field5;
                        exchangeLogInfo.Field4 = st.Field3;
                        exchangeLogInfo.Field5 = st.Field4;
                    }
                    // A sales task can leave Sum null, so it is reset to 0.00 to give the form a
                    // number.
                    if (!exchangeLogInfo.Sum.HasValue)
                    {
                        exchangeLogInfo.Sum = 0.00m;
                    }
                    // The new or pre-filled model is what the form binds to.
                    ViewBag.model = exchangeLogInfo;
                }
                else
                {
                    //验证编辑权限
                    rightbll.HasSingleRecordEditRight(CrmBizObjectType.Exchange, RightModuleOpType.SalesRegisterOper, RightModuleViewType.XchangeApply, typeId);
                    // Edit path: HasSingleRecordEditRight runs first; any exception it raises
                    // skips the rest and goes to the error page.
                    SalesRegisterManager bll = new SalesRegisterManager();
                    // Whether the payment amount may still be changed on this record is decided by
                    // SalesRegisterManager.CanEditPayMoney and passed to the form.
                    ViewBag.CanEditPayMoney = bll.CanEditPayMoney(typeId);
                    ExchangeLogInfo exchangeLogInfo = bll.GetDetailBy(typeId);
                    ViewBag.model = exchangeLogInfo;
                    // The record's products are serialized with Newtonsoft.Json into a string
                    // writer to give the form its initial product array.
                    StringWriter sw = new StringWriter();
                    JsonSerializer json = new JsonSerializer();

                    json.Serialize(sw, (new ProductManager().GetProductList(typeId, CrmBizObjectType.Exchange)));

                    // If the writer produced empty text, the "[]" literal is used so the form
                    // still receives an array.
                    ViewBag.priceProduct = (string.IsNullOrEmpty(sw.ToString())) ? "[]" : sw.ToString();
                }
                // 是否为登记销售活动
                ViewBag.IsToSalesLog = IsToSalesLog == true;
                // IsToSalesLog is stored as a plain bool: null and false both become false.
                return View();
            }
            catch (Exception exception)
            {
                return RedirectToErrorPage(exception.Message);
            }
        }

        /// <summary>
        /// 销售活动登记保存
        /// </summary>
        /// <returns></returns>
        [CrmHandleError]
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult SalesLogOperationSave(ExchangeLogInfo model, string productjson, CrmBizObjectType? crmBizObject, string coObjectID, string coObjectOP)
        {
            // Saves a posted sales record with its product lines, then reports whether the current
            // user may edit the buyer customer.
            try
            {
                // productjson is optional; when it is null or empty, a null list is passed to
                // Save.
                List<ProductSelectInfo> productList = null;
                if (!string.IsNullOrEmpty(productjson))
                {
                    // The posted product JSON is parsed into ProductSelectInfo items.
                    productList = JsonConvert.DeserializeObject(productjson, typeof(List<ProductSelectInfo>)) as List<ProductSelectInfo>;
                }
                var bll = new SalesRegisterManager();
                // The linked object type, id and operation are passed through so Save can relate
                // the record to the object it was opened from.
                bll.Save(model, productList,crmBizObject,coObjectID,coObjectOP);
                var rbll = new RightManager();
                int operationRight;
                string ownerId;
                // Rights are read for the buyer customer, not for the sales record, using the
                // customer module and view.
                rbll.GetSingleRecordRight(CrmBizObjectType.Interunit, RightModuleOpType.InterUnitOper, RightModuleViewType.InterUnitView, model.BuyerTypeID, out operationRight, out ownerId);
                OperationRightType opRight = (OperationRightType)operationRight;
                // The same rule as elsewhere: the EditAll bit, or the EditSelf bit when the
                // customer's owner is the current user.
                bool hasRight = (opRight & OperationRightType.EditAll) == OperationRightType.EditAll
                    || ((opRight & OperationRightType.EditSelf) == OperationRightType.EditSelf && ownerId == base.CurrentUserInfo.TypeID);
                // The caller gets the buyer id and that edit flag as JSON.
                return this.CrmJson(new { TypeID = model.BuyerTypeID, HasRight = hasRight });
            }
            catch (Exception ex)
            {
                return this.CrmJson(ex);
            }
        }

        /// <summary>
        /// 销售活动数据Excel导出
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult SalesLogDataExport(string typeId)
        {
            try
            {
                // Tells the export dialog whether the customer module is valid for the current
                // user.
                ViewBag.InterunitEnabled = ZalvoLio.ProductModules.ModuleValidateManager.Instance.IsValid(SoftWareMoudle.Customer, CurrentUserInfo.TypeID);
                // The exportable columns are the normal fields of exchange template 1 that are
                // used in list views; they are the view's model.
                var templateinfolist = new TemplateFieldManager().GetFieldList(new FieldTemplateListQueryFilter() { CobjectType = CrmBizObjectType.Exchange, FieldType = FieldTemplateFieldType.Normal, TemplateId = 1, TemplateUsedType = FieldTemplateUsedType.ListUiUsed });
                ViewBag.typeId = typeId;
                // The configured maximum page count for export is handed to the dialog.
                ViewBag.AllowExportMaxPageCount = ConfigBuilder.Create<SystemConfigInfo>(true).AllowExportMaxPageCount;
                return View(templateinfolist);
            }
            catch (Exception exception)
            {
                return RedirectToErrorPage(exception.Message);
            }
        }

        /// <summary>
        /// Builds an export file and answers with a redirect instead of a view, which is why the
        /// method returns void; a non-empty typeId exports that one record, otherwise the JSON
        /// filter selects records page by page.
        /// </summary>
        [CrmHandleError]
        [HttpPost]
        public void SalesLogDataExportExe(string JSONFilter, List<string> loginfo, List<string> linkmaninfo, DataExportType exportType, string typeId, int pageIndex, int pageSize)
        {
            try
            {
                Report reportDoc;
                // Single-record export: the record's data, limited by the loginfo and linkmaninfo
                // column lists, has HTML removed and becomes a report.
                if (!string.IsNullOrEmpty(typeId))
                {
                    reportDoc = DataExportHelper.CreateReportFromDataTable(DataExportHelper.RemoveHtmlFromDt(new SalesRegisterManager().GetExportData(typeId, loginfo, linkmaninfo)));
                }
                else
                {
                    JsonSerializer serializer = new JsonSerializer();
                    // List export: the filter arrives as a JSON string and is deserialized with
                    // Newtonsoft's JsonSerializer.
                    var filter = serializer.Deserialize<ExchangeLogListFilter>(new JsonTextReader(new StringReader(JSONFilter)));
                    // pageIndex and pageSize select which page of matching records is exported.
                    reportDoc = DataExportHelper.CreateReportFromDataTable(DataExportHelper.RemoveHtmlFromDt(new SalesRegisterManager().GetAllExportData(filter, loginfo, linkmaninfo, pageIndex, pageSize)));
                }
                // The download name comes from the localized sales-log resource text with every
                // "。" removed; passing false to Redirect leaves the response running after the
                // redirect is set.
                Response.Redirect(DataExportHelper.SuccessUrlWrapin(DataExportHelper.GetDownloadFileDisplayName(exportType, ZalvoLio.Common.Resources.UILang.SalesLogManage.SALESLOG_DATA.Replace("。", "")), DataExportHelper.BuildReportFile(reportDoc, exportType)), false);
            }
            catch (Exception ex)
            {
                // On any failure the browser is sent to the failure URL, which carries the error
                // message and the path and query of the referring page.
                Response.Redirect(DataExportHelper.FailedUrlWrapin(ex.Message, Request.UrlReferrer.PathAndQuery));
            }
        }

        /// <summary>
        /// 删除销售活动登记
        /// </summary>
        /// <param name="ids"></param>
        [HttpPost]
        [CrmHandleError]
        public ActionResult SalesLogRemove(string ids)
        {
            try
            {
                List<string> lackRightObjs;
                // The ids arrive comma-separated; empty pieces are dropped, so "a,,b," yields two
                // ids.
                List<string> removeIds = ids.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList<string>();
                // The ids are split into those the user may remove, returned here, and those
                // without the remove right, written to lackRightObjs.
                removeIds = new RightManager().GetHasRemoveRightObjects(CrmBizObjectType.Exchange, removeIds, out lackRightObjs);
                if (removeIds != null && removeIds.Count > 0)
                {
                    // Permitted ids are deleted before the missing-right case is reported, so a
                    // partly permitted batch still deletes its allowed records.
                    new SalesRegisterManager().RemoveById(removeIds);
                }
                // If any id lacked the right, a CrmRightException naming those records is thrown;
                // the catch returns it as JSON even though the other deletions already happened.
                if (lackRightObjs != null && lackRightObjs.Count > 0)
                {
                    throw new CrmRightException(ViewHelper.GetNoRemoveRightObjNameTip(CrmBizObjectType.Exchange, lackRightObjs));
                }
                // "OK" is returned only when every id was removable.
                return this.CrmJson("OK");
            }
            catch (Exception ex)
            {
                return this.CrmJson(ex);
            }
        }

        /// <summary>
        /// 销售活动明细表
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult coExchageDetails(string typeId)
        {
            try
            {
                // The record id is handed to the view, with the configured related object types:
                // those checked in the customer configuration and all of them.
                ViewBag.TypeID = typeId;
                CustomerConfigInfo configInfo = ConfigBuilder.Create<CustomerConfigInfo>(true);
                ViewBag.CheckedCoObjectTypes = configInfo.GetCoObjectTypes(true);
                ViewBag.AllCoObjectTypes = configInfo.GetCoObjectTypes(false);
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 业绩统计表导出
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult DATAOUT1(string typeId)
        {
            try
            {
                // Renders its view with no model and no ViewBag data; DATAOUT2 to DATAOUT4 below
                // do the same.
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 客户拜访记录统计表
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult DATAOUT2(string typeId)
        {
            try
            {
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 库存销售统计导出
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult DATAOUT3(string typeId)
        {
            try
            {
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 发展新客户统计导出
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult DATAOUT4(string typeId)
        {
            try
            {
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
        #endregion

        #region 函数

        #region 客户销售统计
        /// <summary>
        /// 客户销售统计
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult CustomerSaleRank()
        {
            // Renders the customer sales ranking page.
            return View();
        }

        [HttpGet]
        public ActionResult CustomerSaleRankPicture(CustomerSaleStatisticsFilter filter, int width)
        {
            try
            {
                // Page 1 with int.MaxValue rows fetches every matching customer in one call so the
                // chart covers them all.
                filter.PageIndex = 1;
                filter.PageSize = int.MaxValue;
                ListAndTotalCount<CustomerSaleStatisticsInfo> result = new SalesRegisterManager().GetCustomerSaleStatisticsList(filter);
                if (result.TotalCount > 0)
                {
                    // Chart height grows with the row count at 30 px per bar plus 100 px; e.g. 12
                    // customers give 12 * 30 + 100 = 460 px, while width comes from the caller.
                    Chart chart = new Chart()
                    {
                        Width = width,
                        Height = Convert.ToInt32(result.TotalCount) * 30 + 100,
                        RenderType = RenderType.ImageTag,
                        Palette = ChartColorPalette.BrightPastel
                    };
                    // One flat (non-3D) chart area named area1 holds the series and the legend
                    // dock.
                    chart.ChartAreas.Add(new ChartArea() { Name = "area1", Area3DStyle = new ChartArea3DStyle() { Enable3D = false } });
                    ChartArea area = chart.ChartAreas[0];
                    //ChartArea区域横坐标反向
                    area.AxisX.IsReversed = true;
                    //横坐标不显示网格线
                    area.AxisX.MajorGrid.Enabled = false;
                    //副坐标不显示网格线
                    area.AxisY.MajorGrid.Enabled = false;
                    // Position values are percentages of the chart, so the plot fills the top-left
                    // 80% by 80%.
                    area.Position.Width = 80;
                    area.Position.Height = 80;
                    area.Position.X = 0;
                    area.Position.Y = 0;
                    //绑定数据
                    chart.Series.Add(new Series() { Name = "Series1", ChartType = SeriesChartType.Bar, ChartArea = "area1", YValuesPerPoint = 3, YValueType = ChartValueType.Double });
                    foreach (CustomerSaleStatisticsInfo item in result.List)
                    {
                        double y = 0;
                        // The bar value follows the sort field: a field containing "Sum" plots the
                        // total amount, one containing "PayMoney" plots the received amount, and
                        // any other sort field plots 0 for every customer.
                        if (filter.SortField.Contains("Sum"))
                        {
                            y = Convert.ToDouble(item.SumAmount);
                        }
                        else if (filter.SortField.Contains("PayMoney"))
                        {
                            y = Convert.ToDouble(item.ReceivedAmount);
                        }
                        // The label keyword shows the customer name and its share of the series
                        // total to two decimals; e.g. sums of 50, 30 and 20 label the first bar
                        // with about 50.00%. Only the first of the three Y values carries data.
                        chart.Series[0].Points.Add(new DataPoint()
                        {
                            Label = "#LEGENDTEXT(#PERCENT{P2})",
                            LegendText = item.CustomerName,
                            LabelBackColor = Color.White,
                            YValues = new double[] { y, 0, 0 }
                        });
                    }
                    // The legend is disabled, yet each point's LegendText still feeds the
                    // #LEGENDTEXT label keyword.
                    chart.Legends.Add(new Legend() { Name = "Legend1", DockedToChartArea = "area1", IsDockedInsideChartArea = false, Enabled = false });

                    // The chart is rendered to PNG in memory and returned as image bytes.
                    using (MemoryStream ms = new MemoryStream())
                    {
                        chart.SaveImage(ms, ChartImageFormat.Png);
                        return new FileContentResult(ms.ToArray(), "image/png");
                    }
                }
                // With no rows, a width-by-100 PNG carrying a Chinese no-data message is returned
                // instead of a chart.
                return new FileContentResult(ViewHelper.GetBitmap("没有查询到客户销售数据，无法生成图形报表。", width, 100, ImageFormat.Png).ToArray(), "image/png");
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
        #endregion

        #region 客户活跃统计
        /// <summary>
        /// 客户活跃统计
        /// </summary>
        /// <returns></returns>
        public ActionResult CustomerActiveRank()
        {
            return View();
        }

        /// <summary>
        /// 客户活跃统计图形报表
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="width"></param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult CustomerActiveRankPicture(CustomerActiveStatisticsFilter filter, int width)
        {
            try
            {
                // As with the sales chart, every matching customer is fetched on one page.
                filter.PageIndex = 1;
                filter.PageSize = int.MaxValue;
                ListAndTotalCount<CustomerActiveStatisticsInfo> result = new SalesRegisterManager().GetCustomerActiveStatisticsList(filter);
                // Built the same way as the sales chart (height 30 px per row plus 100, reversed
                // axis, 80% plot area).
                if (result.TotalCount > 0)
                {
                    Chart chart = new Chart()
                    {
                        Width = width,
                        Height = Convert.ToInt32(result.TotalCount) * 30 + 100,
                        RenderType = RenderType.ImageTag,
                        Palette = ChartColorPalette.BrightPastel
                    };
                    chart.ChartAreas.Add(new ChartArea() { Name = "area1", Area3DStyle = new ChartArea3DStyle() { Enable3D = false } });
                    ChartArea area = chart.ChartAreas[0];
                    //ChartArea区域横坐标反向
                    area.AxisX.IsReversed = true;
                    //横坐标不显示网格线
                    area.AxisX.MajorGrid.Enabled = false;
                    //副坐标不显示网格线
                    area.AxisY.MajorGrid.Enabled = false;
                    area.Position.Width = 80;
                    area.Position.Height = 80;
                    area.Position.X = 0;
                    area.Position.Y = 0;
                    //绑定数据
                    chart.Series.Add(new Series() { Name = "Series1", ChartType = SeriesChartType.Bar, ChartArea = "area1", YValuesPerPoint = 3, YValueType = ChartValueType.Double });
                    foreach (CustomerActiveStatisticsInfo item in result.List)
                    {
                        // Each bar's length is the customer's exchange count, and the label shows
                        // its share of the total of all counts.
                        chart.Series[0].Points.Add(new DataPoint()
                        {
                            Label = "#LEGENDTEXT(#PERCENT{P2})",
                            LegendText = item.CustomerName,
                            LabelBackColor = Color.White,
                            YValues = new double[] { Convert.ToDouble(item.ExchangeCount), 0, 0 }
                        });
                    }
                    chart.Legends.Add(new Legend() { Name = "Legend1", DockedToChartArea = "area1", IsDockedInsideChartArea = false, Enabled = false });

                    using (MemoryStream ms = new MemoryStream())
                    {
                        chart.SaveImage(ms, ChartImageFormat.Png);
                        return new FileContentResult(ms.ToArray(), "image/png");
                    }
                }
                // With no rows, a no-activity-data message image is returned in place of the
                // chart.
                return new FileContentResult(ViewHelper.GetBitmap("没有查询到客户活跃度数据，无法生成图形报表。", width, 100, ImageFormat.Png).ToArray(), "image/png");
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
        #endregion

        #region 产品交易统计
        /// <summary>
        /// 产品交易统计
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult ProductExchangeRank()
        {
            return View();
        }

        /// <summary>
        /// 产品交易统计图形报表
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="width"></param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult ProductExchangeRankPicture(ProductExchangeStatisticsFilter filter, int width)
        {
            try
            {
                // Every matching product is fetched on one page for the chart.
                filter.PageIndex = 1;
                filter.PageSize = int.MaxValue;
                ListAndTotalCount<ProductExchangeStatisticsInfo> result = new SalesRegisterManager().GetProductExchangeStatisticsList(filter);
                if (result.TotalCount > 0)
                {
                    Chart chart = new Chart()
                    {
                        Width = width,
                        Height = Convert.ToInt32(result.TotalCount) * 30 + 100,
                        RenderType = RenderType.ImageTag,
                        Palette = ChartColorPalette.BrightPastel
                    };
                    chart.ChartAreas.Add(new ChartArea() { Name = "area1", Area3DStyle = new ChartArea3DStyle() { Enable3D = false } });
                    ChartArea area = chart.ChartAreas[0];
                    // Unlike the customer charts, the primary X axis is forced on and the
                    // secondary X axis off.
                    area.AxisX.Enabled = AxisEnabled.True;
                    //横坐标不显示网格线
                    area.AxisX.MajorGrid.Enabled = false;
                    //副坐标不显示网格线
                    area.AxisY.MajorGrid.Enabled = false;
                    area.AxisX.IsReversed = true;
                    area.AxisX2.Enabled = AxisEnabled.False;
                    area.Position.Width = 80;
                    area.Position.Height = 80;
                    area.Position.X = 0;
                    area.Position.Y = 0;
                    //绑定数据
                    chart.Series.Add(new Series() { Name = "Series1", ChartType = SeriesChartType.Bar, ChartArea = "area1", YValuesPerPoint = 3, YValueType = ChartValueType.Double });
                    foreach (ProductExchangeStatisticsInfo item in result.List)
                    {
                        double y = 0;
                        // Dimension selects the plotted measure: 1 is product quantity, 2 is total
                        // amount, 3 is exchange count; any other value plots 0 for every product.
                        if (filter.Dimension == 1)
                        {
                            y = (double)item.ProductCount;
                        }
                        else if (filter.Dimension == 2)
                        {
                            y = Convert.ToDouble(item.ProductTotalAmount);
                        }
                        else if (filter.Dimension == 3)
                        {
                            y = item.ExchangeCount;
                        }
                        chart.Series[0].Points.Add(new DataPoint()
                        {
                            Label = "#LEGENDTEXT(#PERCENT{P2})",
                            LegendText = item.ProductName,
                            LabelBackColor = Color.White,
                            YValues = new double[] { y, 0, 0 }
                        });
                    }
                    chart.Legends.Add(new Legend() { Name = "Legend1", DockedToChartArea = "area1", IsDockedInsideChartArea = false, Enabled = false });

                    using (MemoryStream ms = new MemoryStream())
                    {
                        chart.SaveImage(ms, ChartImageFormat.Png);
                        return new FileContentResult(ms.ToArray(), "image/png");
                    }
                }
                // With no rows, a no-product-data message image is returned.
                return new FileContentResult(ViewHelper.GetBitmap("没有查询到产品交易数据，无法生成图形报表。", width, 100, ImageFormat.Png).ToArray(), "image/png");

            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
        #endregion

        #region 客户销售统计
        /// <summary>
        /// 客户销售统计
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult CustomerSaleStatistics(string customerStyleID)
        {
            try
            {
                // With no template configured for the customer style, template 1 is used.
                int? templateId = new InterunitManager().GetUseTemplate(customerStyleID);
                if (!templateId.HasValue)
                {
                    templateId = 1;
                }
                TemplateFieldManager templateFieldManager = new TemplateFieldManager();
                var fieldfilter = new FieldTemplateFilterBase()
                {
                    CobjectType = CrmBizObjectType.Interunit,
                    TemplateId = templateId.Value
                };
                // The four classification field names of that template become the view's model.
                var tagFieldInfos = templateFieldManager.GetFieldNameDicts(fieldfilter, new List<string> { "TAG_INTERUNIT_CLASSIFICATION1", "TAG_INTERUNIT_CLASSIFICATION2", "TAG_INTERUNIT_CLASSIFICATION3", "TAG_INTERUNIT_CLASSIFICATION4" });
                
                ViewBag.Template = templateId;
                ViewBag.Style = customerStyleID;
                // The chosen template and style are also kept in ViewBag for the page.
                return View(tagFieldInfos);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 客户销售统计Excel导出
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult CustomerSaleDataExport(CustomerSaleStatisticsFilter filter)
        {
            try
            {
                Report reportDoc;
                // Builds the export from the statistics rows with HTML removed, as an Excel
                // report.
                reportDoc = DataExportHelper.CreateReportFromDataTable(DataExportHelper.RemoveHtmlFromDt(new SalesRegisterManager().GetCustomerSaleStatisticsExportData(filter)));
                // The browser is redirected to the success URL for the generated file; the file's
                // display name is a fixed Chinese title.
                Response.Redirect(DataExportHelper.SuccessUrlWrapin(DataExportHelper.GetDownloadFileDisplayName(DataExportType.Excel,"导出客户销售统计数据"), DataExportHelper.BuildReportFile(reportDoc, DataExportType.Excel)));
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        [CrmHandleError]
        [HttpPost]
        public ActionResult CustomerSaleStatisticsData(CustomerSaleStatisticsFilter filter)
        {
            try
            {
                // Returns the statistics rows for the filter as JSON, paged by the filter's own
                // settings.
                var list = new SalesRegisterManager().GetCustomerSaleStatisticsList(filter);
                return this.CrmJson(list);
            }
            catch (Exception ex)
            {
                return this.CrmJson(ex);
            }
        }
        #endregion
        
        #region 客户销售统计列小计
        /// <summary>
        /// 客户销售统计列小计
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [CrmHandleError]
        public ActionResult CustomerSaleStatisticsData_ColTotal(CustomerSaleStatisticsFilter filter)
        {
            try
            {
                // Column totals for the same filter, returned as JSON.
                var list = new SalesRegisterManager().GetCustomerSaleStatisticsList_ColTotal(filter);
                return this.CrmJson(list);
            }
            catch (Exception ex)
            {
                return this.CrmJson(ex);
            }
        }
        #endregion

        #region 直接打印客户销售统计
        /// <summary>
        /// 直接打印客户销售统计表
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult PrintCustomerSta(CustomerSaleStatisticsFilter filter)
        {
            try
            {
                // The print view gets only the row list, without the total count.
                var list = new SalesRegisterManager().GetCustomerSaleStatisticsList(filter);
                ViewBag.DataList = list.List;
                return View();
            }
            catch (Exception ex)
            {
                return this.CrmJson(ex);
            }
        }
        #endregion

        #region 客户活跃统计
        /// <summary>
        /// 客户活跃统计
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult CustomerActiveStatistics(string customerStyleID)
        {
            try
            {
                // Same template fallback to 1 and classification names as the customer sales page.
                int? templateId = new InterunitManager().GetUseTemplate(customerStyleID);
                if (!templateId.HasValue)
                {
                    templateId = 1;
                }
                TemplateFieldManager templateFieldManager = new TemplateFieldManager();
                var fieldfilter = new FieldTemplateFilterBase()
                {
                    CobjectType = CrmBizObjectType.Interunit,
                    TemplateId = templateId.Value
                };
                var tagFieldInfos = templateFieldManager.GetFieldNameDicts(fieldfilter, new List<string> { "TAG_INTERUNIT_CLASSIFICATION1", "TAG_INTERUNIT_CLASSIFICATION2", "TAG_INTERUNIT_CLASSIFICATION3", "TAG_INTERUNIT_CLASSIFICATION4" });

                ViewBag.Template = templateId;
                ViewBag.Style = customerStyleID;
                return View(tagFieldInfos);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
            
        }

        /// <summary>
        /// 客户活跃统计Excel导出
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult CustomerActiveDataExport(CustomerActiveStatisticsFilter filter)
        {
            try
            {
                Report reportDoc;
                // Excel export of the activity statistics, followed by the same success redirect.
                reportDoc = DataExportHelper.CreateReportFromDataTable(DataExportHelper.RemoveHtmlFromDt(new SalesRegisterManager().GetCustomerActiveStatisticsExportData(filter)));
                Response.Redirect(DataExportHelper.SuccessUrlWrapin(DataExportHelper.GetDownloadFileDisplayName(DataExportType.Excel,"导出客户活跃统计数据"), DataExportHelper.BuildReportFile(reportDoc, DataExportType.Excel)));
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 客户活跃统计数据
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        [CrmHandleError]
        [HttpPost]
        public ActionResult CustomerActiveStatisticsData(CustomerActiveStatisticsFilter filter)
        {
            try
            {
                // Activity rows for the filter as JSON.
                var list = new SalesRegisterManager().GetCustomerActiveStatisticsList(filter);
                return this.CrmJson(list);
            }
            catch (Exception ex)
            {
                return this.CrmJson(ex);
            }
        }

        #endregion

        #region 客户活跃统计列小计
        /// <summary>
        /// 客户活跃统计列小计
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [CrmHandleError]
        public ActionResult CustomerActiveStatisticsData_ColTotal(CustomerActiveStatisticsFilter filter)
        {
            try
            {
                // Activity column totals as JSON.
                var list = new SalesRegisterManager().GetCustomerActiveStatisticsList_ColTotal(filter);
                return this.CrmJson(list);
            }
            catch (Exception ex)
            {
                return this.CrmJson(ex);
            }
        }
        #endregion

        #region 直接打印客户活跃度统计
        /// <summary>
        /// 直接打印客户活跃度统计
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult PrintCustomerActivity(CustomerActiveStatisticsFilter filter)
        {
            try
            {
                // The print view receives only the rows.
                var list = new SalesRegisterManager().GetCustomerActiveStatisticsList(filter).List;
                ViewBag.DataList = list;
                return View();
            }
            catch (Exception ex)
            {
                return this.CrmJson(ex);
            }
        }
        #endregion

        #region 产品交易统计
        /// <summary>
        /// 产品交易统计
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult ProductExchangeStatistics()
        {
            try
            {
                // Product Field1 to Field5 captions are read so the search hint can name them.
                List<ConstDefineCustomSettingInfo> fields = new TemplateFieldManager().GetFieldsRange(new FieldTemplateFilterBase() { CobjectType = CrmBizObjectType.Product }, new List<string> { "TAG_COMMODITY_FIELD1", "TAG_COMMODITY_FIELD2", "TAG_COMMODITY_FIELD3", "TAG_COMMODITY_FIELD4", "TAG_COMMODITY_FIELD5" }, false);
                StringBuilder stringBuilder = new StringBuilder();
                // The search hint starts with product number, name and description, and each field
                // caption is appended after a "、" separator.
                stringBuilder.Append("产品编号、名称、描述");
                foreach (var item in fields)
                {
                    stringBuilder.Append("、" + item.TagObjectValue);
                }
                // The assembled hint text reaches the page as ViewBag.keywords.
                ViewBag.keywords = stringBuilder.ToString();
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }



        /// <summary>
        /// 产品交易统计Excel导出
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult ProductExchangeDataExport(ProductExchangeStatisticsFilter filter)
        {
            try
            {
                // Excel export of the product trade statistics with the same success redirect.
                Report reportDoc;
                reportDoc = DataExportHelper.CreateReportFromDataTable(DataExportHelper.RemoveHtmlFromDt(new SalesRegisterManager().GetProductExchangeStatisticsExportData(filter)));
                Response.Redirect(DataExportHelper.SuccessUrlWrapin(DataExportHelper.GetDownloadFileDisplayName(DataExportType.Excel,"导出产品交易统计数据"), DataExportHelper.BuildReportFile(reportDoc, DataExportType.Excel)));
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 产品交易统计数据
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        [CrmHandleError]
        [HttpPost]
        public ActionResult ProductExchangeStatisticsData(ProductExchangeStatisticsFilter filter)
        {

            try
            {
                // Product fields used in summary queries are read to build a keyword hint string.
                List<ConstDefineCustomSettingInfo> fields = new TemplateFieldManager().GetFieldList(new FieldTemplateListQueryFilter() { CobjectType = CrmBizObjectType.Product, TemplateUsedType = FieldTemplateUsedType.SummaryQuery });
                // Only fields whose table column contains "Field" with a number of 5 or less are
                // kept; e.g. "Field3" stays and "Field12" is dropped.
                fields = fields.FindAll(item => item.CoTableField.Contains("Field") && Convert.ToInt32(item.CoTableField.Replace("Field", "")) <= 5);
                StringBuilder stringBuilder = new StringBuilder();
                stringBuilder.Append("产品编号、名称、描述");
                foreach (var item in fields)
                {
                    stringBuilder.Append("、" + item.TagObjectValue);
                }
                ViewBag.keywords = stringBuilder.ToString();
                // The JSON answer contains only the statistics list; the keyword text is set in
                // ViewBag and is not part of the response.
                var list = new SalesRegisterManager().GetProductExchangeStatisticsList(filter);
                return this.CrmJson(list);
            }
            catch (Exception ex)
            {
                return this.CrmJson(ex);
            }
        }
        #endregion

        #region 产品交易统计列小计
        /// <summary>
        /// 产品交易统计列小计
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [CrmHandleError]
        public ActionResult ProductExchangeStatisticsData_ColTotal(ProductExchangeStatisticsFilter filter)
        {
            try
            {
                // The same keyword string is assembled as in the data action before the column
                // totals are fetched.
                List<ConstDefineCustomSettingInfo> fields = new TemplateFieldManager().GetFieldList(new FieldTemplateListQueryFilter() { CobjectType = CrmBizObjectType.Product, TemplateUsedType = FieldTemplateUsedType.SummaryQuery });
                fields = fields.FindAll(item => item.CoTableField.Contains("Field") && Convert.ToInt32(item.CoTableField.Replace("Field", "")) <= 5);
                StringBuilder stringBuilder = new StringBuilder();
                stringBuilder.Append("产品编号、名称、描述");
                foreach (var item in fields)
                {
                    stringBuilder.Append("、" + item.TagObjectValue);
                }
                ViewBag.keywords = stringBuilder.ToString();

                // Column totals of the product trade statistics, returned as JSON.
                var list = new SalesRegisterManager().GetProductExchangeStatisticsList_ColTotal(filter);
                return this.CrmJson(list);
            }
            catch (Exception ex)
            {
                return this.CrmJson(ex);
            }
            
        }
        #endregion
        
        #region 直接打印产品交易统计
        /// <summary>
        /// 直接打印产品交易统计表
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult PrintProductSta(ProductExchangeStatisticsFilter filter)
        {
            try
            {
                // The print view receives only the rows.
                var list = new SalesRegisterManager().GetProductExchangeStatisticsList(filter).List;
                ViewBag.DataList = list;
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
        #endregion

        #region 查看交易明细
        /// <summary>
        /// 产品交易统计查看交易明细
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult ExchangeDetails(string productTypeId, string startDate, string endDate)
        {
            try
            {
                // The product id and date range are handed to the view.
                ViewBag.ProductTypeID = productTypeId;
                ViewBag.startDate = startDate;
                ViewBag.endDate = endDate;
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }


        /// <summary>
        /// 单品交易统计查看 单品交易情况详细
        /// </summary>
        /// <returns></returns>
        [CrmHandleError]
        [HttpPost]
        public ActionResult ProductExchangeDetails(string productTypeId, string startDate, string endDate)
        {
            try
            {
                // Details are fetched for this product, the current user's id and the date range
                // as given, without paging.
                var list = new SalesRegisterManager().ProductDetails(productTypeId, base.CurrentUserInfo.TypeID, startDate, endDate);
                // The whole list is returned at once, so TotalCount is simply its length.
                return this.CrmJson(new ListAndTotalCount<ProductExchangeDetails>() { List = list, TotalCount = list.Count });
            }
            catch (Exception ex)
            {
                return this.CrmJson(ex);
            }
        }

        #endregion

        #region 客户统计查看交易详情
        /// <summary>
        /// 客户统计查看交易详情
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult ExchangeCustomerDetails(string TypeID, string startDate, string endDate)
        {
            try
            {
                // The customer id and date range are handed to the view.
                ViewBag.TypeID = TypeID;
                ViewBag.startDate = startDate;
                ViewBag.endDate = endDate;
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }



        /// <summary>
        /// 客户统计查看 交易明细
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [CrmHandleError]
        public ActionResult CustomerDetailsData(string TypeID, string startDate, string endDate)
        {
            try
            {
                // Customer details are fetched for the id and date range; TotalCount equals the
                // list length since nothing is paged.
                var list = new SalesRegisterManager().CustomerDetails(TypeID, startDate, endDate);
                return this.CrmJson(new ListAndTotalCount<CustomerExchangeDetails>() { List = list, TotalCount = list.Count });
            }
            catch (Exception ex)
            {
                return this.CrmJson(ex);
            }
        }
        #endregion
        #endregion
    }
}
