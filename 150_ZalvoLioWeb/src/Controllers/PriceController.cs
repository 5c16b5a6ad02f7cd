/*
 * Serves the quotation module of an ASP.NET MVC site: four list pages with their paged JSON data
 * and column totals, the create/edit form and its save, detail and print views, the check and
 * co-sign steps, deletion, data export and module settings. Page actions read the user's rights
 * from RightManager as OperationRightType bit flags and turn them into ViewBag booleans, then load
 * field templates from TemplateFieldManager to decide which columns a view shows. Data actions
 * pass filters to PriceManager and wrap either the result or the caught exception with CrmJson,
 * while most page actions send exceptions to RedirectToErrorPage. When PriceConfigInfo.FormEnabled
 * is set, the edit and detail entry points redirect to their FORM-mode counterparts.
 * GetPriceRelationCheckSign is shared by the edit, detail and FORM-mode detail actions and fills
 * the check and sign opinion lists as JSON for the views.
 */
using DoddleReport;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using ZalvoLio.BLL;
using ZalvoLio.DAL;
using ZalvoLio.Frame.Const;
using ZalvoLio.Model;
using ZalvoLio.ProductModules;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.PubBusiness.Dict;

namespace ZalvoLio.Web.Controllers
{
    /// <summary>
    /// 报价 UI Request/Response处理Controller
    /// </summary>
    public class PriceController : PriceBaseController
    {
        #region 我的报价
        /// <summary>
        /// “我的报价” Web页面加载或页面数据刷新时的异步处理Action入口
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult MyPriceIndex()
        {
            // Everything, the rights lookup included, runs inside the try, so any failure becomes
            // a redirect to the error page instead of an unhandled error.
            try
            {
                var rm = new RightManager();
                // GetOperationRight returns the user's rights on quotation operations as one flag
                // set, with an empty string as its second argument. Each ViewBag switch below
                // tests a single bit: (right & flag) == flag is true only when that bit is set, so
                // a value holding Add but not Export shows the add control and hides export.
                var right = rm.GetOperationRight(RightModuleOpType.PriceOper, string.Empty);

                ViewBag.Add = (right & OperationRightType.Add) == OperationRightType.Add;
                ViewBag.Export = ((right & OperationRightType.Export) == OperationRightType.Export);

                var templeteManager = new TemplateFieldManager();//获取可显示字段列表
                // FiledNameDicts (the name the view reads) is the field-name lookup for the
                // quotation list template; TemplateId receives the integer value of ListUiUsed,
                // while the query below passes the same usage through TemplateUsedType.
                ViewBag.FiledNameDicts = templeteManager.GetFieldNameDicts(
                    new FieldTemplateFilterBase()
                    {
                        CobjectType = CrmBizObjectType.Price,
                        TemplateId = (int)FieldTemplateUsedType.ListUiUsed,
                    }
                );

                // The view model is the configured list column set, so the grid is built from
                // template settings rather than fixed columns.
                return View(templeteManager.GetFieldList(new FieldTemplateListQueryFilter
                {
                    CobjectType = CrmBizObjectType.Price,
                    TemplateUsedType = FieldTemplateUsedType.ListUiUsed
                }));
            }
            catch (Exception ex)
            {
                // Only ex.Message is handed to RedirectToErrorPage; the exception object itself
                // goes no further.
                return RedirectToErrorPage(ex.Message);
            }
        }
        #region 报价审核
        /// <summary>
        /// “报价审核” Web页面加载或页面数据刷新时的异步处理Action入口
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult PriceCheckIndex()
        {
            try
            {
                // Same rights and template setup as MyPriceIndex; only the view resolved for this
                // action name differs, so a change to the list column setup has to be repeated in
                // all four list entry pages.
                var rm = new RightManager();
                var right = rm.GetOperationRight(RightModuleOpType.PriceOper, string.Empty);

                ViewBag.Add = (right & OperationRightType.Add) == OperationRightType.Add;
                ViewBag.Export = ((right & OperationRightType.Export) == OperationRightType.Export);

                var templeteManager = new TemplateFieldManager();//获取可显示字段列表
                ViewBag.FiledNameDicts = templeteManager.GetFieldNameDicts(
                    new FieldTemplateFilterBase()
                    {
                        CobjectType = CrmBizObjectType.Price,
                        TemplateId = (int)FieldTemplateUsedType.ListUiUsed,
                    }
                );



                // Same ListUiUsed column list as the other list pages.
                return View(templeteManager.GetFieldList(new FieldTemplateListQueryFilter
                {
                    CobjectType = CrmBizObjectType.Price,
                    TemplateUsedType = FieldTemplateUsedType.ListUiUsed
                }));
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }

        }
        #endregion
        #region 报价会签
        /// <summary>
        /// “报价会签” Web页面加载或页面数据刷新时的异步处理Action入口
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult PriceSignIndex()
        {
            try
            {
                // Same setup as MyPriceIndex and PriceCheckIndex; the Add and Export flags still
                // come from quotation operation rights, not from a separate sign right.
                var rm = new RightManager();
                var right = rm.GetOperationRight(RightModuleOpType.PriceOper, string.Empty);

                ViewBag.Add = (right & OperationRightType.Add) == OperationRightType.Add;
                ViewBag.Export = ((right & OperationRightType.Export) == OperationRightType.Export);

                var templeteManager = new TemplateFieldManager();//获取可显示字段列表
                ViewBag.FiledNameDicts = templeteManager.GetFieldNameDicts(
                    new FieldTemplateFilterBase()
                    {
                        CobjectType = CrmBizObjectType.Price,
                        TemplateId = (int)FieldTemplateUsedType.ListUiUsed,
                    }
                );

                // Same ListUiUsed column list as the other list pages.
                return View(templeteManager.GetFieldList(new FieldTemplateListQueryFilter
                {
                    CobjectType = CrmBizObjectType.Price,
                    TemplateUsedType = FieldTemplateUsedType.ListUiUsed
                }));
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }

        }
        #endregion
        #endregion
        #region 全部报价
        /// <summary>
        /// “全部报价” Web页面加载或页面数据刷新时的异步处理Action入口
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult MyAllPriceIndex()
        {
            try
            {
                // Fourth copy of the list-page setup; keep it in step with the other three.
                var rm = new RightManager();
                var right = rm.GetOperationRight(RightModuleOpType.PriceOper, string.Empty);

                ViewBag.Add = (right & OperationRightType.Add) == OperationRightType.Add;
                ViewBag.Export = ((right & OperationRightType.Export) == OperationRightType.Export);

                var templeteManager = new TemplateFieldManager();//获取可显示字段列表
                ViewBag.FiledNameDicts = templeteManager.GetFieldNameDicts(
                    new FieldTemplateFilterBase()
                    {
                        CobjectType = CrmBizObjectType.Price,
                        TemplateId = (int)FieldTemplateUsedType.ListUiUsed,
                    }
                );

                // Same ListUiUsed column list as the other list pages.
                return View(templeteManager.GetFieldList(new FieldTemplateListQueryFilter
                {
                    CobjectType = CrmBizObjectType.Price,
                    TemplateUsedType = FieldTemplateUsedType.ListUiUsed
                }));
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
        #endregion

        #region 列表显示数据

        /// <summary>
        /// 用户（员工）查看自己的报价
        /// </summary>
        /// <param name="search"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        [HttpGet]
        [CrmHandleError]
        public ActionResult GetMyPriceDataList(PriceMineFilter search, int? pageIndex, int? pageSize)
        {
            try
            {
                // pageIndex and pageSize are passed by ref so the base helper can replace missing
                // values; the .Value reads below throw InvalidOperationException if either is
                // still null, and that exception is returned as JSON by the catch.
                this.SetDefaultPageIndex_Size(ref pageIndex, ref pageSize);
                // GetListMine receives the filter, the page values and a literal 0 as its last
                // argument; whatever it returns goes unchanged to CrmJson for the grid.
                var result = new PriceManager().GetListMine(search, pageIndex.Value, pageSize.Value, 0);
                return CrmJson(result);
            }
            catch (Exception exp)
            {
                // Failures are answered as JSON through CrmJson rather than a redirect, so the
                // asynchronous grid request always gets a JSON reply.
                return CrmJson(exp);
            }
        }
        /// <summary>
        /// 用户（员工）查看自己的报价 - 合计值
        /// </summary>
        /// <param name="search"></param>
        /// <returns></returns>
        [CrmHandleError]
        [HttpPost]
        public ActionResult GetMyPriceDataList_ColTotal(PriceMineFilter search)
        {
            try
            {
                // The totals query returns a table whose first cell holds the summed value for the
                // current filter.
                var dataTable = new PriceManager().GetMyPriceDataList_ColTotal(search);
                // An empty table makes Rows[0] throw IndexOutOfRangeException, which ends as a
                // JSON error; a DBNull cell becomes an empty string through ToString.
                var value = dataTable.Rows[0][0].ToString();
                // Wrapped as an object with one property named value, so the client reads the
                // total from that property.
                return CrmJson(new { value = value });
            }
            catch (Exception exp)
            {
                return CrmJson(exp);
            }
        }
        #region 报价审核
        /// <summary>
        /// 用户（员工）查看自己的报价审核
        /// </summary>
        /// <param name="search"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        [CrmHandleError]
        [HttpGet]
        public ActionResult GetMyPriceCheckDataList(PriceMineCheckFilter search, int? pageIndex, int? pageSize)
        {
            try
            {
                // Same page-value handling as GetMyPriceDataList: the helper may replace the
                // values by ref, and a value still null makes .Value throw into the catch.
                this.SetDefaultPageIndex_Size(ref pageIndex, ref pageSize);
                // Check list for the current filter; the trailing 0 is passed to GetListMineCheck
                // as it stands.
                var result = new PriceManager().GetListMineCheck(search, pageIndex.Value, pageSize.Value, 0);
                return CrmJson(result);
            }
            catch (Exception exp)
            {
                return CrmJson(exp);
            }
        }
        /// <summary>
        /// 用户（员工）查看自己的报价审核 - 合计值
        /// </summary>
        /// <param name="search"></param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult GetMyPriceCheckDataList_CoTotal(PriceMineCheckFilter search)
        {
            try
            {
                // First row, first column of the returned table is the total; no rows means an
                // exception and a JSON error reply.
                var dataTable = new PriceManager().GetListMineCheck_CoTotal(search);
                var value = dataTable.Rows[0][0].ToString();
                return CrmJson(new { value = value });
            }

            catch (Exception exp)
            {
                // Exception returned as JSON; this action carries no CrmHandleError attribute, so
                // the try/catch is its only error handling.
                return CrmJson(exp);
            }
        }
        #endregion
        #region 报价会签
        /// <summary>
        /// 用户（员工）查看自己的报价会签
        /// </summary>
        /// <param name="search"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        [CrmHandleError]
        [HttpGet]
        public ActionResult GetMyPriceSignDataList(PriceMineSignFilter search, int? pageIndex, int? pageSize)
        {
            try
            {
                // Same ref-based defaulting of page values as the other list data actions.
                this.SetDefaultPageIndex_Size(ref pageIndex, ref pageSize);
                // Sign list for the filter, with the same trailing 0 argument as the other list
                // queries.
                var result = new PriceManager().GetListMineSign(search, pageIndex.Value, pageSize.Value, 0);
                return CrmJson(result);
            }
            catch (Exception exp)
            {
                return CrmJson(exp);
            }
        }
        /// <summary>
        /// 用户（员工）查看自己的报价会签 - 合计数据
        /// </summary>
        /// <param name="search"></param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult GetMyPriceSignDataList_CoTotal(PriceMineSignFilter search)
        {
            try
            {
                // Same single-cell total as the other _CoTotal and _ColTotal actions, taken from
                // GetListMineSign_ColTotal.
                var dataTable = new PriceManager().GetListMineSign_ColTotal(search);
                var value = dataTable.Rows[0][0].ToString();
                return CrmJson(new { value = value });
            }
            catch (Exception exp)
            {
                // Any failure, including an empty table, comes back as JSON from CrmJson.
                return CrmJson(exp);
            }
        }
        #endregion
        #region 全部报价
        /// <summary>
        /// 用户（员工）查看全部报价
        /// </summary>
        /// <param name="search"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        [HttpGet]
        [CrmHandleError]
        public ActionResult GetMyPriceAllDataList(PriceMineAllFilter search, int? pageIndex, int? pageSize)
        {
            try
            {
                // Same ref-based defaulting of page values as the other list data actions.
                this.SetDefaultPageIndex_Size(ref pageIndex, ref pageSize);
                // List of all quotations visible to the user under the filter, paged by the
                // resolved values.
                var result = new PriceManager().GetListMineAll(search, pageIndex.Value, pageSize.Value, 0);
                return CrmJson(result);
            }
            catch (Exception exp)
            {
                return CrmJson(exp);
            }
        }

        /// <summary>
        /// 用户（员工）查看全部报价 - 合计值
        /// </summary>
        /// <param name="search"></param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult GetMyPriceAllDataList_ColTotal(PriceMineAllFilter search)
        {
            try
            {
                var dataTable = new PriceManager().GetListMineAll_ColTotal(search);
                // Unlike the other total actions, the raw cell object is passed without ToString,
                // so the JSON keeps the cell's own type; a DBNull cell is serialized however
                // CrmJson treats DBNull.
                var value = dataTable.Rows[0][0];
                return CrmJson(new { value = value });
            }

            catch (Exception exp)
            {
                // Empty result tables and query failures both end here as JSON.
                return CrmJson(exp);
            }
        }
        #endregion
        #endregion

        #region 报价操作状态加载
        /// <summary>
        /// 报价操作(新建/编辑)Web页面加载或页面数据刷新时的异步处理Action入口
        /// </summary>
        /// <param name="typeId">
        /// 报价（TypeID）
        /// </param>
        /// <param name="crmBizObject">
        /// 协办者的业务模块（CrmBizObjectType）
        /// </param>
        /// <param name="coObjectID">
        /// 被协办报价独有标识（CoObjectID）
        /// </param>
        /// <param name="coObjectOP">
        /// 被协办报价（报价）操作方式（CoObjectOP）
        /// 增编值：，且值区分大小写
        /// </param>
        /// <param name="IsToPrice">
        /// 是否商机转入报价（IsToPrice）
        /// </param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult PriceOperation(string typeId, CrmBizObjectType? crmBizObject, string coObjectID, string coObjectOP, bool? IsToPrice)
        {
            try
            {
                // LinkmanSecrecyFs is filled before the FORM-mode check below, so that lookup runs
                // even for requests that are then redirected.
                var priceManager = new PriceManager();
                var fieldMgr = new TemplateFieldManager();
                ViewBag.LinkmanSecrecyFs = fieldMgr.GetLinkmanSecrecyFields();
                // In FORM mode every argument is forwarded unchanged to FormModelPriceOperation,
                // together with the dlgUID value read from the request, and nothing else in this
                // method runs.
                if (ConfigBuilder.Create<PriceConfigInfo>().FormEnabled)
                {
                    return RedirectToAction("FormModelPriceOperation", new RouteValueDictionary
                    {
                        {"typeId", typeId},
                        {"crmBizObject", crmBizObject},
                        {"coObjectID", coObjectID},
                        {"coObjectOP", coObjectOP},
                        {"IsToPrice", IsToPrice},
                        { "dlgUID", Request["dlgUID"] }
                    });
                }
                // TypeId is set only for a non-blank id; for a new quotation the view sees no
                // TypeId at all.
                if (typeId != null && !string.IsNullOrWhiteSpace(typeId))
                {
                    ViewBag.TypeId = typeId;
                }
                var attachmentManager = new AnnexManager();
                // Attachments are looked up by quotation id even when typeId is null or blank, as
                // it is for a new quotation.
                ViewBag.AnnexList = attachmentManager.GetList(new AnnexFilter
                {
                    CobjectType = CrmBizObjectType.Price,
                    CobjectTypeID = typeId
                });

                #region -- 可显示自定义字段初始化 --
                // Edit-form columns come from the NewOrEditUiUsed template; the creator name and
                // create date tags are passed as GetFieldList's second argument. Both branches
                // below share these columns.
                ViewBag.DetailConstDefineColumn = fieldMgr.GetFieldList(new FieldTemplateListQueryFilter
                {
                    CobjectType = CrmBizObjectType.Price,
                    TemplateUsedType = FieldTemplateUsedType.NewOrEditUiUsed
                },
                new List<string>() { "TAG_Price_CreatorName", "TAG_Price_CreateDate" });

                // Product field names come from the product object's template with TemplateId 1,
                // keyed by TagObjectName and limited to the six listed commodity tags.
                ViewBag.DetailFields = fieldMgr.GetFieldNameDicts(new FieldTemplateFilterBase()
                {
                    CobjectType = CrmBizObjectType.Product,
                    FieldTemplateKeyType = FieldTemplateKeyType.TagObjectName,
                    TemplateId = 1
                }, new List<string> { "TAG_COMMODITY_SERIALNUMBER", "TAG_COMMODITY_NAME", "TAG_COMMODITY_PRICE", "TAG_COMMODITY_FIELD1", "TAG_COMMODITY_CLASSIFICATION1", "TAG_COMMODITY_UNIT" });
                #endregion
                // A non-blank typeId means editing an existing quotation; a blank one means
                // creating a new one.
                if (!string.IsNullOrWhiteSpace(typeId))
                {
                    // No return value is used here; if the edit-right check throws, the catch
                    // redirects to the error page before any record data is loaded.
                    new RightManager().HasSingleRecordEditRight(CrmBizObjectType.Price, RightModuleOpType.PriceOper,
                        RightModuleViewType.PriceView, typeId);
                    // Fills checkId, signId, checkList, signList and flowIsStart in ViewBag for
                    // this record.
                    GetPriceRelationCheckSign(typeId);
                    // The quotation's products are handed to the view as a JSON string, not as
                    // objects.
                    ViewBag.priceProduct = new ProductManager().GetProductList(typeId, CrmBizObjectType.Price).ToJsonString();
                    // The existing record's details are the view model.
                    return View(priceManager.GetDetailsInfo(typeId));
                }
                else
                {
                    // Creating a quotation needs the Add right on quotation operations; a throwing
                    // check ends in the catch.
                    new RightManager().HasOperationRight(RightModuleOpType.PriceOper, OperationRightType.Add);
                    // The PriceState enumeration for the current user supplies the status list for
                    // a new quotation.
                    var value = new EnumManager(EnumType.PriceState, CurrentUserInfo).GetList();
                    // The first status entry becomes the default; with an empty list item is null,
                    // so the status id stays null and its name becomes string.Empty.
                    var item = value.TotalCount > 0 ? value.List[0] : null;
                    // A new quotation gets a generated serial number for this object type and
                    // user, the current time as its date, Sequence as check type, and the user's
                    // own department.
                    var detail = new PriceDetail
                    {
                        SerialNumber = UtilityManager.GetSerialNumber(CrmBizObjectType.Price, CurrentUserInfo.TypeID),
                        PriceDate = DateTime.Now,
                        PriceStatus = (item == null) ? (int?)null : Convert.ToInt32(item.ID),
                        PriceStatusName = item == null ? string.Empty : item.Name,
                        CheckType = CheckMethodType.Sequence,
                        Department = CurrentUserInfo.DepartmentTypeId,
                        DepartmentName = CurrentUserInfo.DepartmentName
                    };
                    // When the user has saved a quotation before, its check and sign types replace
                    // the defaults; with no earlier record the CheckType stays Sequence and
                    // SignType is left unset.
                    var lastDetail = priceManager.GetPriceDetailOfMyLast(CurrentUserInfo.TypeID);
                    if (lastDetail != null)
                    {
                        detail.CheckType = lastDetail.CheckType;
                        detail.SignType = lastDetail.SignType;
                    }
                    // Literal empty JSON arrays and flowIsStart false stand in for what
                    // GetPriceRelationCheckSign supplies on the edit path, since a new record has
                    // no check or sign entries yet.
                    ViewBag.signList = "[]";
                    ViewBag.checkList = "[]";
                    ViewBag.priceProduct = "[]";
                    ViewBag.flowIsStart = false;
                    // The cooperating-object arguments are kept in ViewBag for the view.
                    ViewBag.crmBizObject = crmBizObject;
                    ViewBag.coObjectID = coObjectID;
                    ViewBag.coObjectOP = coObjectOP;
                    if (crmBizObject != null)
                    {
                        // Only Custom and SalesTask prefill the new quotation; any other object
                        // type leaves the defaults above.
                        switch (crmBizObject)
                        {
                            case CrmBizObjectType.Custom:
                                // Custom: the counterparty, its contact and its email, fax and
                                // telephone are copied from the interunit record whose id is
                                // coObjectID. If the lookup returns null, the property reads throw
                                // and the user lands on the error page.
                                var custMgr = new InterunitManager();
                                var cust = custMgr.GetInterunitInfo(coObjectID);
                                detail.CoInterunit_TypeID = cust.TypeID;
                                detail.CoInterunit_Name = cust.Name;
                                detail.CoContact_TypeID = cust.LinkManTypeId;
                                detail.CoContact_Name = cust.LinkMan;
                                detail.CoInterunit_Email = cust.Email;
                                detail.CoInterunit_Fax = cust.Fax;
                                detail.CoInterunit_Telphone = cust.Telephone;
                                break;
                            //商机转入报价记录
                            case CrmBizObjectType.SalesTask:
                                // SalesTask: the task's products replace the empty product JSON,
                                // with a blank coObjectID turned into an empty string before the
                                // lookup.
                                ViewBag.priceProduct = new ProductManager()
                                    .GetProductList(
                                        string.IsNullOrWhiteSpace(coObjectID) ? "" : coObjectID
                                        , CrmBizObjectType.SalesTask
                                    ).ToJsonString();
                                // Contact, counterparty and amount come from the sales task, with
                                // PriceAmount taken from task.Sum and the subject built by
                                // inserting the task subject into the fixed text.
                                var task = new SalesTaskManager().GetSalesTaskDetail(coObjectID);
                                detail.CoContact_Name = task.Field1;
                                detail.CoContact_TypeID = task.LinkManTypeID;
                                detail.Subject = string.Format("跟单【{0}】转入报价", task.Subject);
                                detail.CoInterunit_TypeID = task.InterunitTypeID;
                                detail.CoInterunit_Name = task.InterunitName;
                                detail.PriceAmount = task.Sum;
                                break;
                            // Other object types change nothing.
                            default: break;
                        }
                    }

                    // The prefilled, unsaved detail is the view model.
                    return View(detail);

                }
            }
            catch (Exception ex)
            {
                // Both branches share this catch, so right checks and lookups that fail end on the
                // error page.
                return RedirectToErrorPage(ex.Message);
            }
        }
        /// <summary>
        /// 保存商机报价
        /// </summary>
        /// <param name="model"></param>
        /// <param name="AddAnnexLst"></param>
        /// <param name="DeletedAnnexLst"></param>
        /// <param name="crmBizObject"></param>
        /// <param name="coObjectID"></param>
        /// <param name="coObjectOP"></param>
        /// <param name="relation"></param>
        /// <param name="productjson"></param>
        /// <returns></returns>
        [HttpPost]
        [ValidateInput(false)]
        [CrmHandleError]
        public ActionResult PriceOperationSave(PriceDetail model, string AddAnnexLst, string DeletedAnnexLst
            ,CrmBizObjectType? crmBizObject, string coObjectID, string coObjectOP, RelationInfo relation, string productjson)
        {
            try
            {
                // Null, empty or the literal [] give an empty product list without calling the
                // JSON parser.
                List<ProductSelectInfo> list = null;
                if (string.IsNullOrEmpty(productjson) || productjson == "[]")
                {
                    list = new List<ProductSelectInfo>();
                }
                else
                {
                    // Any other text has to be a JSON array of ProductSelectInfo; malformed JSON
                    // throws into the catch, and the JSON literal null yields a null list that is
                    // passed on to Save.
                    list = JsonConvert.DeserializeObject(productjson, typeof(List<ProductSelectInfo>)) as List<ProductSelectInfo>;
                }

                //解决图片无法发送过来

                model.Description = ViewHelper.LocalImageEncode(model.Description);
                // Save runs before the attachment steps because they need the quotation id it
                // returns, for a new record as well as an edited one.
                var typeId = new PriceManager().Save(model, crmBizObject, coObjectID, coObjectOP, relation,list);

                // New attachments are tied to the returned id, then deleted ones are removed; if
                // either step throws, the quotation stays saved and the client still gets an error
                // reply.
                UploadAnnex(AddAnnexLst, typeId, CrmBizObjectType.Price);
                DeleteAnnex(DeletedAnnexLst, CrmBizObjectType.Price);
                // The id goes back to the client as JSON.
                return CrmJson(typeId);
            }
            catch (Exception ex)
            {
                // Parse, save and attachment failures all come back as JSON.
                return CrmJson(ex);
            }
        }
        #region FORM表单模式
        /// <summary>
        /// 报价操作(新建/编辑)Web页面加载或页面数据刷新时的异步处理Action入口（FORM表单模式）
        /// </summary>
        /// <param name="typeId">
        /// 报价（TypeID）
        /// </param>
        /// <param name="crmBizObject">
        /// 协办者的业务模块（CrmBizObjectType）
        /// </param>
        /// <param name="coObjectID">
        /// 被协办报价独有标识（CoObjectID）
        /// </param>
        /// <param name="coObjectOP">
        /// 被协办报价（报价）操作方式（CoObjectOP）
        /// 增编值：，且值区分大小写
        /// </param>
        /// <param name="IsToPrice">
        /// 是否商机转入报价（IsToPrice）
        /// </param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult FormModelPriceOperation(string typeId, CrmBizObjectType? crmBizObject, string coObjectID, string coObjectOP, bool? IsToPrice)
        {
            try
            {
                // All route values are copied to ViewBag and no model is passed, so the FORM-mode
                // view works from these values and, for an existing record, the annex list.
                ViewBag.typeId = typeId;
                ViewBag.crmBizObject = crmBizObject;
                ViewBag.coObjectID = coObjectID;
                ViewBag.coObjectOP = coObjectOP;
                ViewBag.IsToPrice = IsToPrice;

                // An existing record needs the single-record edit right and gets its attachment
                // list; a new one needs the Add right.
                if (typeId != null && !string.IsNullOrWhiteSpace(typeId))
                {
                    new RightManager().HasSingleRecordEditRight(CrmBizObjectType.Price, RightModuleOpType.PriceOper,
                        RightModuleViewType.PriceView, typeId);
                    var attachmentManager = new AnnexManager();
                    ViewBag.AnnexList = attachmentManager.GetList(new AnnexFilter
                    {
                        CobjectType = CrmBizObjectType.Price,
                        CobjectTypeID = typeId
                    });
                }
                else
                {
                    new RightManager().HasOperationRight(RightModuleOpType.PriceOper, OperationRightType.Add);
                }
                // View without a model.
                return View();
            }
            catch (Exception ex)
            {
                // Failed right checks end here and redirect to the error page.
                return RedirectToErrorPage(ex.Message);
            }
        }

        #region 报价详情页面
        /// <summary>
        /// 报价明细(详细)Web页面加载或页面数据刷新时的异步处理Action入口（FORM表单模式）
        /// </summary>
        /// <param name="typeId">
        /// 报价（TypeID）
        /// </param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult FromModelPriceDetails(string typeId, FlowType flowType)
        {
            try
            {
                var rm = new RightManager();
                int rType;
                string creatorTypeId;
                // GetSingleRecordRight returns the rights on this single record as an int, plus
                // the record's creator id; casting the int to OperationRightType lets the bit
                // tests below work.
                rm.GetSingleRecordRight(CrmBizObjectType.Price, RightModuleOpType.PriceOper, RightModuleViewType.PriceView, typeId, out rType, out creatorTypeId);
                var right = (OperationRightType)rType;

                // Edit and Delete each allow two ways: the All bit, or the Self bit when the
                // creator is the current user. Example: rights holding EditSelf only, on a record
                // created by another employee, give Edit false; the same rights on the user's own
                // record give true.
                ViewBag.Edit = ((right & OperationRightType.EditAll) == OperationRightType.EditAll || ((right & OperationRightType.EditSelf) == OperationRightType.EditSelf && creatorTypeId == CurrentUserInfo.TypeID));
                ViewBag.Delete = ((right & OperationRightType.DelAll) == OperationRightType.DelAll || ((right & OperationRightType.DelSelf) == OperationRightType.DelSelf && creatorTypeId == CurrentUserInfo.TypeID));
                ViewBag.Export = ((right & OperationRightType.Export) == OperationRightType.Export);
                ViewBag.Print = ((right & OperationRightType.Print) == OperationRightType.Print);
                // isCheck and isSign reflect the Audit and SignPerson bits on this record.
                ViewBag.isCheck = ((right & OperationRightType.Audit) == OperationRightType.Audit);
                ViewBag.isSign = ((right & OperationRightType.SignPerson) == OperationRightType.SignPerson);
                // Secret fields are visible with the SeeSecrecy bit, or always to the record's
                // creator.
                ViewBag.SeeSecret = ((right & OperationRightType.SeeSecrecy) == OperationRightType.SeeSecrecy || creatorTypeId == CurrentUserInfo.TypeID);
                // right is reused for another module here: contract operation rights decide
                // bContractAdd.
                right = rm.GetOperationRight(RightModuleOpType.ContractOper, string.Empty);
                ViewBag.bContractAdd = ((right & OperationRightType.Add) == OperationRightType.Add);
                // EnabledHT is the module validation result for SoftWareMoudle.Product and the
                // current user.
                ViewBag.EnabledHT = ProductModules.ModuleValidateManager.Instance.IsValid(SoftWareMoudle.Product, CurrentUserInfo.TypeID);

                // Fills the check and sign opinion lists for this record.
                GetPriceRelationCheckSign(typeId);
                var priceManager = new PriceManager();
                // The favourite state is stored as ConcernMode here, whereas GetPriceDetailsUI
                // stores it as IsConcern.
                ViewBag.ConcernMode = new DAL.BasicObjectManagerDAL().IsConcern(ZalvoLio.Model.CrmBizObjectType.Price, typeId);
                ViewBag.CurrentUserInfo = CurrentUserInfo;

                // Model is the quotation's detail info.
                return View(priceManager.GetDetailsInfo(typeId));
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
        #endregion

        #region 校验及会签
        /// <summary>
        /// 取回会签、校验意见列表
        /// </summary>
        /// <param name="typeId"></param>
        private void GetPriceRelationCheckSign(string typeId)
        {
            //判断当前员工是否需要进行会签或审核操作
            int checkId, signId;
            // The out values are this employee's check and sign entry ids for the quotation; they
            // are stored for the view as checkId and signId.
            new FlowCoEmployeeManager(CrmBizObjectType.Price).GetCoCheckAndSignInfoForEmployee(typeId, CurrentUserInfo.TypeID, out checkId, out signId);
            ViewBag.checkId = checkId;
            ViewBag.signId = signId;

            //============================================================
            //获取审核与会签意见供前台展示
            var list = new FlowCoEmployeeManager(CrmBizObjectType.Price).GetList(typeId);
            // Check and sign entries are split into two lists, and flowIsStart records whether any
            // entry already holds an opinion.
            var checkList = new List<object>();
            var signList = new List<object>();
            var flowIsStart = false;
            // Each entry of Check type goes to checkList and each of Sign type to signList,
            // carrying the employee id, a display name built from name plus opinion, and annex
            // info from the matching ViewHelper method.
            foreach (var pco in list)
            {
                if (pco.FlowCoEmployeeType == FlowCoEmployeeType.Check)
                {
                    checkList.Add(new
                    {
                        EmployeeTypeId = pco.EmployeeTypeID,
                        Name = ViewHelper.GetCoEmployeeNameString(pco.EmployeeName, pco.Opinion),
                        AnndxInfo = ViewHelper.GetCheckAnndxInfo(pco)
                    });
                }
                if (pco.FlowCoEmployeeType == FlowCoEmployeeType.Sign)
                {
                    signList.Add(new
                    {
                        EmployeeTypeId = pco.EmployeeTypeID,
                        Name = ViewHelper.GetCoEmployeeNameString(pco.EmployeeName, pco.Opinion),
                        AnndxInfo = ViewHelper.GetSignAnnexInfo(pco)
                    });
                }
                // Only the exact text Null counts as no opinion; any other value, a null reference
                // included, sets flowIsStart. Example: opinions Null, Null and one recorded
                // opinion give true.
                if (pco.Opinion != "Null")
                {
                    flowIsStart = true;
                }
            }
            // The views receive both lists as JSON strings alongside the flag.
            ViewBag.flowIsStart = flowIsStart;
            ViewBag.checkList = checkList.ToJsonString();
            ViewBag.signList = signList.ToJsonString();
        }
        #endregion
        #endregion
        #endregion

        #region 报价删除
        /// <summary>
        /// 报价删除操作
        /// </summary>
        /// <param name="ids">报价iD列表</param>
        /// <returns>删除结果是否成功</returns>
        [HttpPost]
        [CrmHandleError]
        public ActionResult PriceRemove(string ids)
        {
            try
            {
                // A blank or whitespace-only id string deletes nothing and still answers OK.
                if (!string.IsNullOrWhiteSpace(ids)) //非空字符串进行删除操作
                {
                    List<string> noRightIDs;
                    // Ids are split on CrmConstants.COMMA; empty pieces from doubled or trailing
                    // separators are dropped.
                    var list = ids.Split(new[] { CrmConstants.COMMA }, StringSplitOptions.RemoveEmptyEntries).ToList();
                    // The list is narrowed to ids the user may delete; refused ids come back
                    // through noRightIDs.
                    list = new RightManager().GetHasRemoveRightObjects(CrmBizObjectType.Price, list, out noRightIDs);
                    if (list != null && list.Count > 0)
                    {
                        // Permitted ids are deleted before refused ones are reported, so a mixed
                        // request deletes part of the set and still answers with an error.
                        new PriceManager().Remove(list);
                    }
                    if (noRightIDs != null && noRightIDs.Count > 0)
                    {
                        // The right exception carries a tip built from the refused ids and is
                        // returned as JSON by the catch below.
                        throw new CrmRightException(ViewHelper.GetNoRemoveRightObjNameTip(CrmBizObjectType.Price, noRightIDs));
                    }
                }
                // OK is returned only when no id was refused.
                return CrmJson("OK"); //返回删除操作结果
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }
        #endregion

        #region 报价详细信息
        /// <summary>
        /// 报价明细(详细)Web页面加载或页面数据刷新时的异步处理Action入口
        /// </summary>
        /// <param name="typeId">
        /// 报价（TypeID）
        /// </param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult GetPriceDetailsUI(string typeId, FlowType flowType)
        {
            try
            {
                // In FORM mode the request goes to FromModelPriceDetails with typeId, flowType and
                // the request's dlgUID value; nothing below runs.
                if (ConfigBuilder.Create<PriceConfigInfo>().FormEnabled)
                {
                    return RedirectToAction("FromModelPriceDetails", new RouteValueDictionary
                    {
                        {"typeId", typeId},
                        {"flowType", flowType},
                        { "dlgUID", Request["dlgUID"] }
                    });
                }

                // Module validation result for the Product module and current user, stored as
                // EnabledHT.
                ViewBag.EnabledHT = ProductModules.ModuleValidateManager.Instance.IsValid(SoftWareMoudle.Product, CurrentUserInfo.TypeID);

                var rm = new RightManager();
                #region 按（实体/用户权利）获取操作权限
                int rType;
                string creatorTypeId;
                // Rights on this single record plus its creator id; the same flag tests as
                // FromModelPriceDetails follow.
                rm.GetSingleRecordRight(CrmBizObjectType.Price, RightModuleOpType.PriceOper, RightModuleViewType.PriceView, typeId, out rType, out creatorTypeId);
                var right = (OperationRightType)rType;

                // Edit needs EditAll, or EditSelf on a record the current user created; Delete
                // follows the same pattern with DelAll and DelSelf.
                ViewBag.Edit = ((right & OperationRightType.EditAll) == OperationRightType.EditAll || ((right & OperationRightType.EditSelf) == OperationRightType.EditSelf && creatorTypeId == CurrentUserInfo.TypeID));
                ViewBag.Delete = ((right & OperationRightType.DelAll) == OperationRightType.DelAll || ((right & OperationRightType.DelSelf) == OperationRightType.DelSelf && creatorTypeId == CurrentUserInfo.TypeID));
                ViewBag.Export = ((right & OperationRightType.Export) == OperationRightType.Export);
                ViewBag.Print = ((right & OperationRightType.Print) == OperationRightType.Print);
                ViewBag.isCheck = ((right & OperationRightType.Audit) == OperationRightType.Audit);
                ViewBag.isSign = ((right & OperationRightType.SignPerson) == OperationRightType.SignPerson);
                // Secret fields are shown with the SeeSecrecy bit or to the creator.
                ViewBag.SeeSecret = ((right & OperationRightType.SeeSecrecy) == OperationRightType.SeeSecrecy || creatorTypeId == CurrentUserInfo.TypeID);

                #endregion

                #region 获取按用户权利的操作权限
                // Contract operation rights, reused in the same variable, decide whether the
                // contract add control appears.
                right = rm.GetOperationRight(RightModuleOpType.ContractOper, string.Empty);

                ViewBag.bContractAdd = ((right & OperationRightType.Add) == OperationRightType.Add);
                #endregion
                //获取会签，校验
                GetPriceRelationCheckSign(typeId);

                // The ManageUiUsed template supplies the detail columns, with the executor,
                // receiver and create date tags passed as the second argument.
                var priceManager = new PriceManager();
                var fieldManager = new TemplateFieldManager();
                // Select runs lazily, so its ViewBag assignments happen only when ToList
                // enumerates the sequence. The three fields matched by TagObjectName are lifted
                // into ViewBag and replaced by null, Where drops the nulls, and the remaining
                // fields keep template order.
                ViewBag.Templates = fieldManager.GetFieldList(new FieldTemplateListQueryFilter()
                {
                    CobjectType = CrmBizObjectType.Price,
                    TemplateUsedType = FieldTemplateUsedType.ManageUiUsed
                }, new List<string> { "TAG_Price_Excutor", "TAG_Price_Receiver", "TAG_Price_CreateDate" }).Select(vt =>
                {
                    // Matching is on the exact tag text; if a template renames one of these tags,
                    // that field stays in the general list and its ViewBag entry is not set.
                    if (vt.TagObjectName == "备注")
                    {
                        ViewBag.CommodityDescriptionField = vt;
                        return null;
                    }
                    else if (vt.TagObjectName == "报价条款")
                    {
                        ViewBag.DescriptionField = vt;
                        return null;
                    }
                    else if (vt.TagObjectName == "产品")
                    {
                        ViewBag.ProductField = vt;
                        return null;
                    }
                    else return vt;
                })
                .Where(v => v != null).Concat(new List<ConstDefineCustomSettingInfo>()
                {
                    new ConstDefineCustomSettingInfo()
                        {
                            // A constructed list-field column bound to CheckStatusName is always
                            // appended after the template fields.
                            TagObjectValue = "审批状态",
                            CoTableField = "CheckStatusName",
                            ShowType = FormFieldShowType.ListField,
                        }
                }).ToList();
                //判断是否已经收藏
                ViewBag.IsConcern = new DAL.BasicObjectManagerDAL().IsConcern(ZalvoLio.Model.CrmBizObjectType.Price, typeId);

                #region 给详细界面模板用到的变量赋值

                // Same product field names as the edit page: product template 1, keyed by
                // TagObjectName, limited to the six commodity tags.
                ViewBag.DetailFields = fieldManager.GetFieldNameDicts(new FieldTemplateFilterBase()
                {
                    CobjectType = CrmBizObjectType.Product,
                    FieldTemplateKeyType = FieldTemplateKeyType.TagObjectName,
                    TemplateId = 1
                }, new List<string> { "TAG_COMMODITY_SERIALNUMBER", "TAG_COMMODITY_NAME", "TAG_COMMODITY_PRICE", "TAG_COMMODITY_FIELD1", "TAG_COMMODITY_CLASSIFICATION1", "TAG_COMMODITY_UNIT" });
                // Products are passed here as a list object, not as the JSON string the edit page
                // uses.
                ViewBag.priceProductList = new ProductManager().GetProductList(typeId, CrmBizObjectType.Price);
                ViewBag.CurrentUserInfo = CurrentUserInfo;

                // The detail record feeds both the view model and the value dictionary built
                // below.
                var detail = priceManager.GetDetailsInfo(typeId);
                //这里主要完成注释和枚举类型的转换
                var values = new Dictionary<string, object>();
                string newKey;
                // Every public instance property of PriceDetail goes into ValueDicts; the switch
                // renames some to the keys the detail template reads, the rest keep their property
                // name.
                var props = typeof(PriceDetail).GetProperties(BindingFlags.Instance | BindingFlags.Public);

                foreach (var propty in props)
                {
                    newKey = string.Empty;
                    switch (propty.Name)
                    {
                        // Example: CoInterunit_Name is stored under CustName and PriceAmount under
                        // ProvidePriceSum. Dictionary.Add throws on a repeated key, so a new key
                        // must not equal another property's name.
                        case "CheckTypeName": newKey = "OrderOfSign"; break;
                        case "PriceAmount": newKey = "ProvidePriceSum"; break;
                        case "PriceStatusName": newKey = "StatusName"; break;
                        case "CoInterunit_Email": newKey = "Email"; break;
                        case "CoInterunit_Fax": newKey = "CompanyFax"; break;
                        case "CoInterunit_Telphone": newKey = "CompanyTelphone"; break;
                        case "CoContact_Name": newKey = "LinkManName"; break;
                        case "CoInterunit_Name": newKey = "CustName"; break;
                        default: newKey = propty.Name; break;
                    }

                    // The three date properties become year-month-day text, dropping the time of
                    // day; a null value becomes an empty string.
                    if (propty.Name == "PriceDate" || propty.Name == "Date1" || propty.Name == "Date2")
                    {
                        var value = propty.GetValue(detail, null);
                        if (value == null)
                            values.Add(newKey, string.Empty);
                        else
                            values.Add(newKey, Convert.ToDateTime(value).ToString("yyyy-MM-dd"));
                    }
                    //对报价金额作特殊处理，显示金额
                    else if (propty.Name == "PriceAmount")
                    {
                        // Convert.ToDecimal turns null into 0, and C2 formats with the current
                        // culture's currency symbol and two decimals, so 1234.5 shows as the
                        // symbol plus 1,234.50 under comma grouping.
                        values.Add(newKey, Convert.ToDecimal(propty.GetValue(detail, null)).ToString("C2"));
                    }
                    else
                    {
                        // All other properties go in as raw values, null included.
                        values.Add(newKey, propty.GetValue(detail, null));
                    }
                }

                ViewBag.ValueDicts = values;
                #endregion
                // The view name is given explicitly because it differs from the action name.
                return View("PriceDetailsUI", detail);
            }
            catch (Exception ex)
            {
                // Rights, template or reflection failures redirect to the error page.
                return RedirectToErrorPage(ex.Message);
            }
        }
        #endregion

        #region 报价校验操作
        /// <summary>
        /// 报价校验操作显示 Web页面加载或页面数据刷新时的异步处理Action入口
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult PriceCheckOperation(int id)
        {
            try
            {
                // Loads the check entry with this id as the model.
                return View(new FlowCoEmployeeManager(CrmBizObjectType.Price).GetDetails(id));

            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
        #endregion

        #region 报价校验操作保存
        /// <summary>
        /// 报价校验操作保存 - Web页面加载的异步处理Action入口
        /// </summary>
        /// <returns>保存操作是否成功</returns>
        [HttpPost]
        [CrmHandleError]
        public ActionResult PriceCheckOperationSave(FlowCoEmployeeInfo model, CheckActionType checkActionType)
        {
            try
            {
                // The posted opinion, employee, entry type and object type are all overwritten on
                // the server, so the saved row belongs to the current user as a quotation check
                // entry; ToDBString turns the chosen action into the stored opinion text.
                model.Opinion = checkActionType.ToDBString();
                model.EmployeeTypeID = CurrentUserInfo.TypeID;
                model.FlowCoEmployeeType = FlowCoEmployeeType.Check;
                model.CoObjectType = CrmBizObjectType.Price;

                // Notification follows Save; if Save throws, no message is sent and the error
                // returns as JSON.
                new FlowCoEmployeeManager(CrmBizObjectType.Price).Save(model);

                //发送邮件或消息到下一个会签或校验对象
                new FlowSendMsgManager().PriceCheckSend(model);

                // OK after both the save and the notification succeed.
                return CrmJson("OK");
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }
        #endregion

        #region 报价会签操作
        /// <summary>
        /// 报价会签操作显示 - Web页面加载的异步处理Action入口
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult PriceSignOperation(int id)
        {
            try
            {
                // Loads the sign entry with this id as the model.
                return View(new FlowCoEmployeeManager(CrmBizObjectType.Price).GetDetails(id));
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
        #endregion

        #region 报价会签操作前台保存
        /// <summary>
        /// 报价会签操作保存 - Web页面保存的异步处理Action入口
        /// </summary>
        /// <returns>保存操作是否成功</returns>
        [HttpPost]
        [CrmHandleError]
        public ActionResult PriceSignOperationSave(FlowCoEmployeeInfo model, SignActionType signActionType)
        {
            try
            {
                // As in PriceCheckOperationSave, the opinion comes from the chosen sign action and
                // the other identifying fields are set on the server.
                model.Opinion = signActionType.ToDBString();

                model.EmployeeTypeID = CurrentUserInfo.TypeID;

                // Marking the entry as Sign keeps it out of checkList in
                // GetPriceRelationCheckSign.
                model.FlowCoEmployeeType = FlowCoEmployeeType.Sign;

                model.CoObjectType = CrmBizObjectType.Price;

                // Saved before PriceSignSend so the next party is notified only of a stored
                // opinion.
                new FlowCoEmployeeManager(CrmBizObjectType.Price).Save(model);

                /****发送邮件或消息到下一个会签或校验对象****/
                new FlowSendMsgManager().PriceSignSend(model);

                // OK only after save and notification both return.
                return CrmJson("OK");
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }
        #endregion

        #region 报价条件报价校验及会签
        /// <summary>
        /// Links the posted relation info to quotation typeId through RelationObject; a null
        /// relation makes the call a no-op that still answers OK.
        /// </summary>
        [HttpPost]
        [CrmHandleError]
        public ActionResult PriceRelationObjectOperation(string opAction, RelationInfo relation, string typeId)
        {
            try
            {
                if (relation != null)
                {
                    // The manager is scoped to the Price object type, like every other
                    // FlowCoEmployeeManager in this controller.
                    new FlowCoEmployeeManager(CrmBizObjectType.Price).RelationObject(relation, typeId);
                }
                return CrmJson("OK");
            }
            catch (Exception ex)
            {
                // Relation failures come back as JSON.
                return CrmJson(ex);
            }
        }
        #endregion

        #region 报价-数据导出
        /// <summary>
        /// Prepares the export dialog: customer-module availability, the target id, the
        /// ManageUiUsed columns to choose from and the configured page limit.
        /// </summary>
        [HttpGet]
        public ActionResult PriceDataExport(string typeId)
        {
            try
            {
                // InterunitEnabled is the module validation result for SoftWareMoudle.客户管理 and the
                // current user.
                ViewBag.InterunitEnabled = ModuleValidateManager.Instance.IsValid(SoftWareMoudle.客户管理, CurrentUserInfo.TypeID);
                ViewBag.typeId = typeId;
                //所有表头信息
                var configColumns = new TemplateFieldManager().GetFieldList(new FieldTemplateListQueryFilter
                {
                    CobjectType = CrmBizObjectType.Price,
                    TemplateUsedType = FieldTemplateUsedType.ManageUiUsed
                });
                // All ManageUiUsed columns are offered for selection, with no tags excluded.
                ViewBag.cols = configColumns;
                var configInfo = ConfigBuilder.Create<SystemConfigInfo>();
                // The system-wide export page limit is passed to the view from SystemConfigInfo.
                ViewBag.AllowExportMaxPageCount = configInfo.AllowExportMaxPageCount;
                return View();
            }
            catch (Exception exp)
            {
                return RedirectToErrorPage(exp.Message);
            }
        }

        /// <summary>
        /// Answers by redirecting the browser rather than returning a result, on both success and
        /// failure.
        /// </summary>
        [HttpPost]
        [CrmHandleError]
        public void PriceDataExportExe(FlowFilter filter, List<string> columnName, DataExportType exportType, string typeId, int pageIndex, int pageSize)
        {
            try
            {
                Report rpt;
                // A typeId exports that single quotation; without one, the filter and page values
                // select the rows.
                if (!string.IsNullOrEmpty(typeId))
                {
                    var exportData = new PriceManager().GetExportData(typeId, columnName);
                    // HTML is removed from the data table before the report is built, for both
                    // paths.
                    rpt = DataExportHelper.CreateReportFromDataTable(DataExportHelper.RemoveHtmlFromDt(exportData));
                }
                else
                {
                    var exportData = new PriceManager().GetAllExportData(filter, columnName, pageIndex, pageSize);
                    rpt = DataExportHelper.CreateReportFromDataTable(DataExportHelper.RemoveHtmlFromDt(exportData));
                }
                // The report file is built for the chosen type and the browser is sent to a
                // success URL carrying the display name and the built file; endResponse false lets
                // the request finish without Response.End.
                Response.Redirect(DataExportHelper.SuccessUrlWrapin(DataExportHelper.GetDownloadFileDisplayName(exportType, FlowManage.PRICE_DATA), DataExportHelper.BuildReportFile(rpt, exportType)), false);
            }
            catch (Exception exp)
            {
                // On failure the user is sent to a failure URL that carries the message and the
                // path and query of the referring page.
                Response.Redirect(
                        DataExportHelper.FailedUrlWrapin(exp.Message, Request.UrlReferrer.PathAndQuery));
            }
        }
        #endregion

        #region 模块参数设置
        /// <summary>
        /// 设置参数页面
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult PriceParameterSetting()
        {
            try
            {
                // The form shows the current PriceConfigInfo values.
                return View(ConfigBuilder.Create<PriceConfigInfo>());
            }
            catch (Exception exp)
            {
                return RedirectToErrorPage(exp.Message);
            }
        }

        /// <summary>
        /// 保存设置参数
        /// </summary>
        /// <param name="cfg"></param>
        /// <returns></returns>
        [HttpPost]
        [CrmHandleError]
        public ActionResult PriceParameterSetting(PriceConfigInfo cfg)
        {
            try
            {

                // The posted settings are written to the database; FormEnabled read by
                // PriceOperation and GetPriceDetailsUI comes from this config type.
                ConfigUpdater.SaveToDatabase(cfg);
                // true tells the client the save went through; failures return the exception as
                // JSON.
                return CrmJson(true);
            }
            catch (Exception exp)
            {

                return CrmJson(exp);
            }
        }

        #endregion

        #region 模块打印
        /// <summary>
        /// 模块打印
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult PrintPrice(string typeId)
        {
            try
            {
                #region 按（实体/用户权利）获取操作权限
                var rm = new RightManager();
                int rType;
                string creatorTypeId;
                // Same single-record rights and flag tests as GetPriceDetailsUI, so the print view
                // sees the same switches.
                rm.GetSingleRecordRight(CrmBizObjectType.Price, RightModuleOpType.PriceOper, RightModuleViewType.PriceView, typeId, out rType, out creatorTypeId);
                var right = (OperationRightType)rType;

                ViewBag.Edit = ((right & OperationRightType.EditAll) == OperationRightType.EditAll || ((right & OperationRightType.EditSelf) == OperationRightType.EditSelf && creatorTypeId == CurrentUserInfo.TypeID));
                ViewBag.Delete = ((right & OperationRightType.DelAll) == OperationRightType.DelAll || ((right & OperationRightType.DelSelf) == OperationRightType.DelSelf && creatorTypeId == CurrentUserInfo.TypeID));
                ViewBag.Export = ((right & OperationRightType.Export) == OperationRightType.Export);
                ViewBag.Print = ((right & OperationRightType.Print) == OperationRightType.Print);
                ViewBag.isCheck = ((right & OperationRightType.Audit) == OperationRightType.Audit);
                ViewBag.isSign = ((right & OperationRightType.SignPerson) == OperationRightType.SignPerson);
                ViewBag.SeeSecret = ((right & OperationRightType.SeeSecrecy) == OperationRightType.SeeSecrecy || creatorTypeId == CurrentUserInfo.TypeID);
                #endregion

                #region 获取按用户权利的操作权限
                // Contract Add right, as on the detail page.
                right = rm.GetOperationRight(RightModuleOpType.ContractOper, string.Empty);
                ViewBag.bContractAdd = ((right & OperationRightType.Add) == OperationRightType.Add);
                #endregion

                var filter = new FieldTemplateListQueryFilter()
                {
                    CobjectType = CrmBizObjectType.Price,
                    TemplateUsedType = FieldTemplateUsedType.ManageUiUsed,
                };
                var templeteManager = new TemplateFieldManager();
                // Same template handling as GetPriceDetailsUI: the three special fields move into
                // ViewBag when ToList runs, and the CheckStatusName column is appended.
                ViewBag.Templates = templeteManager.GetFieldList(filter, new List<string> { "TAG_Price_Excutor", "TAG_Price_Receiver", "TAG_Price_CreateDate" })
                    .Select(vt =>
                    {
                        if (vt.TagObjectName == "备注")
                        {
                            ViewBag.CommodityDescriptionField = vt;
                            return null;
                        }
                        else if (vt.TagObjectName == "报价条款")
                        {
                            ViewBag.DescriptionField = vt;
                            return null;
                        }
                        else if (vt.TagObjectName == "产品")
                        {
                            ViewBag.ProductField = vt;
                            return null;
                        }
                        else return vt;
                    })
                    .Where(v => v != null).Concat(new List<ConstDefineCustomSettingInfo>()
                        {
                            new ConstDefineCustomSettingInfo()
                            {
                                TagObjectValue = "审批状态",
                                CoTableField = "CheckStatusName",
                                ShowType = FormFieldShowType.ListField,
                            }
                        }).ToList();

                var priceManager = new PriceManager();
                // The detail record feeds both the model and ValueDicts.
                var detail = priceManager.GetDetailsInfo(typeId);
                var values = new Dictionary<string, object>();
                string newKey;
                var props = typeof(PriceDetail).GetProperties(BindingFlags.Instance | BindingFlags.Public);

                // Same rename and format rules as the detail page: dates as year-month-day or
                // empty, PriceAmount as C2 currency, everything else raw.
                foreach (var propty in props)
                {
                    newKey = string.Empty;
                    switch (propty.Name)
                    {
                        case "CheckTypeName": newKey = "OrderOfSign"; break;
                        case "PriceAmount": newKey = "ProvidePriceSum"; break;
                        case "PriceStatusName": newKey = "StatusName"; break;
                        case "CoInterunit_Email": newKey = "Email"; break;
                        case "CoInterunit_Fax": newKey = "CompanyFax"; break;
                        case "CoInterunit_Telphone": newKey = "CompanyTelphone"; break;
                        case "CoContact_Name": newKey = "LinkManName"; break;
                        case "CoInterunit_Name": newKey = "CustName"; break;
                        default: newKey = propty.Name; break;
                    }

                    if (propty.Name == "PriceDate" || propty.Name == "Date1" || propty.Name == "Date2")
                    {
                        var value = propty.GetValue(detail, null);
                        if (value == null)
                            values.Add(newKey, string.Empty);
                        else
                            values.Add(newKey, Convert.ToDateTime(value).ToString("yyyy-MM-dd"));
                    }
                    //对报价金额作特殊处理，显示金额
                    else if (propty.Name == "PriceAmount")
                    {
                        values.Add(newKey, Convert.ToDecimal(propty.GetValue(detail, null)).ToString("C2"));
                    }
                    else
                    {
                        values.Add(newKey, propty.GetValue(detail, null));
                    }
                }

                ViewBag.ValueDicts = values;
                // The view is resolved by this action's name and gets the detail as its model.
                return View(detail);
            }
            catch (Exception ex)
            {
                // Errors here come back as JSON from CrmJson instead of a redirect to the error
                // page.
                return CrmJson(ex);
            }
        }
        #endregion

        #region 模块固定格式打印
        /// <summary>
        /// 模块固定格式打印
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult PrintPriceForm(string typeId)
        {
            // Only the id goes to the fixed-format print view; no model is passed.
            ViewBag.TypeID = typeId;
            return View();
        }
        #endregion

        #region 匿名模块显示
        /// <summary>
        /// 匿名模块显示
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult coPriceDetails(string typeId)
        {
            try
            {
                ViewBag.TypeID = typeId;
                // The customer configuration supplies two co-object type lists, one from
                // GetCoObjectTypes(true) and one from GetCoObjectTypes(false).
                var config = ConfigBuilder.Create<CustomerConfigInfo>();
                ViewBag.CheckedCoObjectTypes = config.GetCoObjectTypes(true);
                ViewBag.AllCoObjectTypes = config.GetCoObjectTypes(false);
                // View without a model; the id and both type lists travel in ViewBag.
                return View();
            }
            catch (Exception ex)
            {
                // A failing config load redirects to the error page.
                return RedirectToErrorPage(ex.Message);

            }
        }
        #endregion
    }
}
