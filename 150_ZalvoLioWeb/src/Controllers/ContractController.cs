/*
 * Serves the contract screens and their AJAX endpoints: list pages, paged list and column-sum
 * queries, detail and print views, create and edit forms, check and sign steps, progress records,
 * removal, export and contract settings. Page actions catch any exception and send the user to the
 * error page. JSON actions return the exception through CrmJson instead. Per-record pages first
 * ask RightManager for a rights bitmask and the record's owner id, then turn single flag bits into
 * ViewBag booleans that the views read. When the contract configuration has form mode on, the
 * detail and edit actions redirect to FormModel counterparts that load less data on the server,
 * and GetContractRelationCheckSign fills the check and sign lists that several of these views
 * share.
 */
using ZalvoLio.OA;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Data;
using ZalvoLio.Frame.BehindTask;
using ZalvoLio.BLL;
using ZalvoLio.DAL;
using ZalvoLio.Common.Resources;
using ZalvoLio.Frame.Const;
using ZalvoLio.Frame.Configuration;
using System.Web.Mvc;
using System.Web.Routing;
using System.IO;
using DoddleReport;
using Newtonsoft.Json;
namespace ZalvoLio.Web.Controllers
{
    /// <summary>
    /// Relies on inherited members it does not declare here, such as CrmJson, RedirectToErrorPage,
    /// SetDefaultPageIndex_Size, UploadAnnex, DeleteAnnex and CurrentUserInfo; every action builds
    /// its managers fresh per call, so no state is kept between requests.
    /// </summary>
    public class ContractController : ContractBaseController
    {
        [HttpGet]
        public ActionResult MyContractIndex()
        {
            try
            {
                // Module-level rights only, with no record id: the result is a flag mask that
                // gates the Add and Export buttons on the list page.
                RightManager rightManager = new RightManager();
                var rights = rightManager.GetOperationRight(RightModuleOpType.ContractOper, "");
                // A flag counts only when all of its bits are present in the mask, so a mask
                // holding Add and Print gives Add true and Export false.
                ViewBag.Add = ((rights & OperationRightType.Add) == OperationRightType.Add);
                ViewBag.Export = ((rights & OperationRightType.Export) == OperationRightType.Export);
                #region 字段菜单

                // Loads the contract fields for the new/edit layout so the list page can offer its
                // field menu.
                TemplateFieldManager templateFieldManager = new TemplateFieldManager();
                var listField = new List<ConstDefineCustomSettingInfo>();
                var condition = new FieldTemplateListQueryFilter();
                condition.CobjectType =CrmBizObjectType.Contract;
                condition.TemplateUsedType = FieldTemplateUsedType.NewOrEditUiUsed;
                listField = templateFieldManager.GetFieldList(condition);
                ViewBag.template = listField;
                // Template 1 is the only one asked for here; the ViewBag key keeps the spelling
                // FiledNameDicts because the view reads it under that name.
                ViewBag.FiledNameDicts = templateFieldManager.GetFieldNameDicts(new FieldTemplateFilterBase() { CobjectType = CrmBizObjectType.Contract, TemplateId = 1 });
                #endregion

                // With no view name, MVC renders the view named after this action, which is what
                // tells the four index actions apart.
                return base.View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        [HttpGet]
        public ActionResult ContractCheckIndex()
        {
            try
            {
                // Same setup as MyContractIndex; only the rendered view differs, chosen by this
                // action's name.
                RightManager rightManager = new RightManager();
                var rights = rightManager.GetOperationRight(RightModuleOpType.ContractOper, "");
                ViewBag.Add = ((rights & OperationRightType.Add) == OperationRightType.Add);
                ViewBag.Export = ((rights & OperationRightType.Export) == OperationRightType.Export);
                #region 字段菜单

                TemplateFieldManager templateFieldManager = new TemplateFieldManager();
                var listField = new List<ConstDefineCustomSettingInfo>();
                var condition = new FieldTemplateListQueryFilter();
                condition.CobjectType = CrmBizObjectType.Contract;
                condition.TemplateUsedType = FieldTemplateUsedType.NewOrEditUiUsed;
                listField = templateFieldManager.GetFieldList(condition);
                ViewBag.template = listField;
                ViewBag.FiledNameDicts = templateFieldManager.GetFieldNameDicts(new FieldTemplateFilterBase() { CobjectType = CrmBizObjectType.Contract, TemplateId = 1 });
                #endregion


                return base.View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        [HttpGet]
        public ActionResult ContractSignIndex()
        {
            try
            {
                // Same setup as MyContractIndex; only the rendered view differs, chosen by this
                // action's name.
                RightManager rightManager = new RightManager();
                var rights = rightManager.GetOperationRight(RightModuleOpType.ContractOper, "");
                ViewBag.Add = ((rights & OperationRightType.Add) == OperationRightType.Add);
                ViewBag.Export = ((rights & OperationRightType.Export) == OperationRightType.Export);
                #region 字段菜单

                TemplateFieldManager templateFieldManager = new TemplateFieldManager();
                var listField = new List<ConstDefineCustomSettingInfo>();
                var condition = new FieldTemplateListQueryFilter();
                condition.CobjectType =CrmBizObjectType.Contract;
                condition.TemplateUsedType = FieldTemplateUsedType.NewOrEditUiUsed;
                listField = templateFieldManager.GetFieldList(condition);
                ViewBag.template = listField;
                ViewBag.FiledNameDicts = templateFieldManager.GetFieldNameDicts(new FieldTemplateFilterBase() { CobjectType = CrmBizObjectType.Contract, TemplateId = 1 });
                #endregion

                return base.View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        [HttpGet]
        public ActionResult MyAllContractIndex()
        {
            try
            {
                // Same setup as MyContractIndex; only the rendered view differs, chosen by this
                // action's name.
                RightManager rightManager = new RightManager();
                var rights = rightManager.GetOperationRight(RightModuleOpType.ContractOper, "");
                ViewBag.Add = ((rights & OperationRightType.Add) == OperationRightType.Add);
                ViewBag.Export = ((rights & OperationRightType.Export) == OperationRightType.Export);
                #region 字段菜单

                TemplateFieldManager templateFieldManager = new TemplateFieldManager();
                var listField = new List<ConstDefineCustomSettingInfo>();
                var condition = new FieldTemplateListQueryFilter();
                condition.CobjectType = CrmBizObjectType.Contract;
                condition.TemplateUsedType = FieldTemplateUsedType.NewOrEditUiUsed;
                listField = templateFieldManager.GetFieldList(condition);
                ViewBag.template = listField;
                ViewBag.FiledNameDicts = templateFieldManager.GetFieldNameDicts(new FieldTemplateFilterBase() { CobjectType = CrmBizObjectType.Contract, TemplateId = 1 });
                #endregion

                return base.View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        #region 列表增删改查

        [CrmHandleError]
        [HttpGet]
        public ActionResult GetContractDataList(ContractSearchFilter searchFilter, int? pageIndex, int? pageSize)
        {
            try
            {
                // Fills in pageIndex and pageSize when the request leaves them out; the .Value
                // reads below depend on both holding values after this call.
                SetDefaultPageIndex_Size(ref pageIndex, ref pageSize);

                // FlowType chooses which list query runs: check, receive and all each have their
                // own query, and any other value, including an unset one, falls to the current
                // user's own contracts. All four receive the same trailing 0.
                switch (searchFilter.FlowType)
                {
                    case FlowType.Check: return CrmJson(new ContractManager().GetCheckContractList(searchFilter, pageIndex.Value, pageSize.Value, 0));
                    case FlowType.Receive: return CrmJson(new ContractManager().GetReceiveContractList(searchFilter, pageIndex.Value, pageSize.Value, 0));
                    case FlowType.All: return CrmJson(new ContractManager().GetAllContractList(searchFilter, pageIndex.Value, pageSize.Value, 0));
                    default: return CrmJson(new ContractManager().GetMyContractList(searchFilter, pageIndex.Value, pageSize.Value, 0));
                }
            }
            catch (Exception ex)
            {

                return CrmJson(ex);
            }
        }

        [HttpPost]
        public ActionResult GetContractDataList_ColTotal(ContractSearchFilter searchFilter)
        {
            try
            {
                // Uses the same FlowType routing as GetContractDataList, so the sum always matches
                // the list the user is viewing.
                DataTable data = null;
                switch (searchFilter.FlowType)
                {
                    case FlowType.Check:
                        data = new ContractManager().GetCheckContractList_ColTotal(searchFilter);
                        break;
                    case FlowType.Receive:
                        data = new ContractManager().GetReceiveContractList_ColTotal(searchFilter);
                        break;
                    case FlowType.All:
                        data = new ContractManager().GetAllContractList_ColTotal(searchFilter);
                        break;
                    default:
                        data = new ContractManager().GetMyContractList_ColTotal(searchFilter);
                        break;
                }

                // A null table yields the sum "0". A non-null table must have at least one row,
                // because the first cell of its first row is sent back as the sum.
                var str = "0";

                if (data != null)
                {
                    str = data.Rows[0][0].ToString();
                }
                // The sum travels as a string inside an object, for example { sum = "12500.00" }
                // when the query returns that cell.
                return this.CrmJson(new { sum = str });
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        [HttpGet]
        public ActionResult GetContractDetailsUI(string typeId)
        {
            try
            {
                // When form mode is on, this action only redirects. The dialog id and flow type
                // are read from the raw request and passed on so the form view keeps the same
                // dialog context.
                var formConfig = ConfigBuilder.Create<ContractConfigInfo>();

                if (formConfig.FormEnabled)
                {
                    return RedirectToAction("FormModelContractDetailsUI", new RouteValueDictionary
                    {
                        { "typeId", typeId },
                        { "dlgUID", Request["dlgUID"] },
                        { "flowtype", Request["flowtype"] }
                    });
                }

                var rightManager = new RightManager();
                int operationRight = 0;
                string ownerId = "";
                // Returns the caller's rights on this one record as an int mask, plus the record
                // owner's id, which the Self variants of the flags compare against.
                rightManager.GetSingleRecordRight(CrmBizObjectType.Contract, RightModuleOpType.ContractOper, RightModuleViewType.ContractView, typeId, out operationRight, out ownerId);
                OperationRightType rights = (OperationRightType)operationRight;

                // Edit and Delete are granted either outright through the All flag, or through the
                // Self flag when the current user owns the record. For example, a user holding
                // only EditSelf gets Edit on record owned by "E1" only if their TypeID is "E1".
                ViewBag.Edit = ((rights & OperationRightType.EditAll) == OperationRightType.EditAll) || ((rights & OperationRightType.EditSelf) == OperationRightType.EditSelf && ownerId == CurrentUserInfo.TypeID);
                ViewBag.Delete = ((rights & OperationRightType.DelAll) == OperationRightType.DelAll) || ((rights & OperationRightType.DelSelf) == OperationRightType.DelSelf && ownerId == CurrentUserInfo.TypeID);
                ViewBag.Export = ((rights & OperationRightType.Export) == OperationRightType.Export);
                ViewBag.Print = ((rights & OperationRightType.Print) == OperationRightType.Print);
                // Owners can always see confidential fields, whether or not SeeSecrecy is set.
                ViewBag.SeeSecret = ((rights & OperationRightType.SeeSecrecy) == OperationRightType.SeeSecrecy || ownerId == CurrentUserInfo.TypeID);
                ViewBag.isCheck = ((rights & OperationRightType.Audit) == OperationRightType.Audit);
                ViewBag.isSign = ((rights & OperationRightType.SignPerson) == OperationRightType.SignPerson);
                #region 审核签收信息
                // Must run before the view renders, because it fills checkId, signId, flowIsStart
                // and the check/sign JSON lists that the view reads from ViewBag.
                GetContractRelationCheckSign(typeId);
                #endregion
                #region 自定义详细页面信息

                var managerTplField = new TemplateFieldManager();
                var fields = managerTplField.GetFieldList(new FieldTemplateListQueryFilter()
                {
                    CobjectType = CrmBizObjectType.Contract,
                    TemplateUsedType = FieldTemplateUsedType.DetailsUiUsed
                });
                // Builds a name dictionary restricted to these six commodity tags. It uses the
                // SupplierScore object type and keys by NameZh, as written.
                ViewBag.DetailFields = managerTplField.GetFieldNameDicts(new FieldTemplateFilterBase()
                {
                    CobjectType = CrmBizObjectType.SupplierScore,
                    FieldTemplateKeyType = FieldTemplateKeyType.NameZh,
                    TemplateId = 1
                }, new List<string>() { "TAG_COMMODITY_SERIALNUMBER", "TAG_COMMODITY_NAME", "TAG_COMMODITY_PRICE", "TAG_COMMODITY_FIELD1", "TAG_COMMODITY_CLASSIFICATION1", "TAG_COMMODITY_UNIT" });

                #region 基本信息

                // Base fields are the non-system detail fields, minus the product, clause and two
                // append blocks, which go into otherFields, and minus executor, receiver, create
                // date and creator name, which appear in neither list.
                var baseFields = fields.FindAll(item => item.Flag != FormFieldFlagType.System && item.TagObjectName != "合同产品" && item.TagObjectName != "合同条款" && item.TagObjectName != "TAG_Contract_Append1" && item.TagObjectName != "TAG_Contract_Append2" && item.TagObjectName != "TAG_Contract_Excutor" && item.TagObjectName != "TAG_Contract_Receiver" && item.TagObjectName != "TAG_Contract_CreateDate" && item.TagObjectName != "TAG_Contract_CreatorName");

                // Renames some column names in place so they match ContractDetail property names
                // such as Amount, SignEmployeeName and CoInterunit_Name. Those are the keys of
                // ValueDicts built below, and the view presumably looks values up by them. Any
                // column not listed keeps its name.
                baseFields.ForEach(item =>
                {
                    switch (item.CoTableField)
                    {
                        case "OrderOfSign":
                            item.CoTableField = "CheckTypeName";
                            break;
                        case "CustName":
                            item.CoTableField = "CoInterunit_Name";
                            break;
                        case "EmployeeName":
                            item.CoTableField = "SignEmployeeName";
                            break;
                        case "StatusName":
                            item.CoTableField = "ExecuteStatusName";
                            break;
                        case "ContractMoney":
                            item.CoTableField = "Amount";
                            break;
                        case "TypeName":
                            item.CoTableField = "ClassName";
                            break;
                    }
                });
                #endregion

                #region 其他信息

                // Picks the four block fields that baseFields leaves out. The System flag is not
                // checked here, so a system field with one of these tags still lands in this list.
                var otherFields = fields.FindAll(item => item.TagObjectName == "合同条款" || item.TagObjectName == "合同产品"
                    || item.TagObjectName == "TAG_Contract_Append1" || item.TagObjectName == "TAG_Contract_Append2");

                ViewBag.baseFields = baseFields;
                // The key is spelled oterFields, and the detail and print views read it under that
                // spelling; ContractOperation uses otherFields instead.
                ViewBag.oterFields = otherFields;

                #endregion

                #endregion
                var managerAnnex = new AnnexManager();
                var managerContract = new ContractManager();

                #region 加载进展记录

                // ContractRecord is dynamic in ViewBag, so each item is cast back to
                // ContractProgressRecordInfo before its lists are filled in.
                ViewBag.ContractRecord = managerContract.GetProgressRecordList(typeId);

                foreach (var item in ViewBag.ContractRecord)
                {
                    var record = (ContractProgressRecordInfo)item;
                    // Attachments of a progress record are stored under the ProgressRecord object
                    // type, keyed by the record id as a string.
                    record.AnnexList = managerAnnex.GetList(new AnnexFilter
                    {
                        CobjectType = CrmBizObjectType.ProgressRecord,
                        CobjectTypeID = record.ID.ToString()
                    });
                    // record.ID.Value throws if a record comes back without an id, and the catch
                    // then redirects to the error page.
                    record.ccList = managerContract.GetProgressRecord_CCList(typeId, record.ID.Value);
                }
                #endregion

                //产品记录
                ViewBag.ContractProductList = new ProductManager().GetProductList(typeId, CrmBizObjectType.Contract);

                // Tells the view whether the current user follows this contract.
                ViewBag.IsConcern = new BasicObjectManagerDAL().IsConcern(CrmBizObjectType.Contract, typeId);

                ViewBag.CurrentUserInfo = CurrentUserInfo;

                //详细页面值对应的字典
                Dictionary<string, object> valDict= new Dictionary<string, object>();
                // A null contract would fail on the first property read below, and the exception
                // ends in the error redirect.
                ContractDetail   contract=managerContract.GetConractDetails(typeId);
                // Every public instance property of ContractDetail becomes a key in valDict.
                // Property names are unique on the type, so Add does not collide.
                System.Reflection.PropertyInfo[] propertyInfos = typeof(ContractDetail).GetProperties(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public);
                foreach (var item in propertyInfos)
                {
                    if (item.Name == "Amount")
                    {
                        // Currency format with two decimals under the current culture; under
                        // en-US, 1500 becomes "$1,500.00". A missing amount becomes an empty
                        // string, not null.
                        valDict.Add(item.Name, contract.Amount.HasValue ? contract.Amount.Value.ToString("C2") : "");
                    }
                    else if (item.Name == "SignDate")
                    {
                        // Dates show only the day part, so 5 March 2020 at 14:00 becomes
                        // "2020-03-05".
                        valDict.Add(item.Name, contract.SignDate.HasValue ? contract.SignDate.Value.ToString("yyyy-MM-dd") : "");
                    }
                    else if (item.Name == "NullityDate")
                    {
                        valDict.Add(item.Name, contract.NullityDate.HasValue ? contract.NullityDate.Value.ToString("yyyy-MM-dd") : "");
                    }
                    else if (item.Name == "Date1")
                    {

                        valDict.Add(item.Name, contract.Date1.HasValue ? contract.Date1.Value.ToString("yyyy-MM-dd") : "");
                    }
                    else if (item.Name == "Date2")
                    {
                        valDict.Add(item.Name, contract.Date2.HasValue ? contract.Date2.Value.ToString("yyyy-MM-dd") : "");
                    }
                    else if (item.Name == "Num1")
                    {
                        // N2 adds group separators and two decimals, so 1234.5 becomes "1,234.50"
                        // under en-US.
                        valDict.Add(item.Name, contract.Num1.HasValue ? contract.Num1.Value.ToString("N2") : "");
                    }
                    else if (item.Name == "Num2")
                    {
                        valDict.Add(item.Name, contract.Num2.HasValue ? contract.Num2.Value.ToString("N2") : "");
                    }
                    else if (item.Name == "Num3")
                    {
                        valDict.Add(item.Name, contract.Num3.HasValue ? contract.Num3.Value.ToString("N2") : "");
                    }
                    else {
                        // Every other property goes in as its raw value, which may be null, and
                        // the view formats it itself.
                        valDict.Add(item.Name, item.GetValue(contract, null));
                    }
                  
                }
                ViewBag.ValueDicts = valDict;

                // The view is named explicitly and gets the loaded contract as its model, while
                // formatted values travel separately in ValueDicts.
                return View("ContractDetailsUI", contract);
            }
            catch (Exception ex)
            {

                return RedirectToErrorPage(ex.Message);
            }
        }

        [HttpGet]
        public ActionResult FormModelContractDetailsUI(string typeId)
        {
            try
            {
                // Form-mode detail page: it computes the same rights flags as GetContractDetailsUI
                // but skips the field templates, the products and the value dictionary.
                var rightManager = new RightManager();
                int operationRight = 0;
                string ownerId = "";
                rightManager.GetSingleRecordRight(CrmBizObjectType.Contract, RightModuleOpType.ContractOper, RightModuleViewType.ContractView, typeId, out operationRight, out ownerId);
                OperationRightType rights = (OperationRightType)operationRight;

                ViewBag.Edit = ((rights & OperationRightType.EditAll) == OperationRightType.EditAll) || ((rights & OperationRightType.EditSelf) == OperationRightType.EditSelf && ownerId == CurrentUserInfo.TypeID);
                ViewBag.Delete = ((rights & OperationRightType.DelAll) == OperationRightType.DelAll) || ((rights & OperationRightType.DelSelf) == OperationRightType.DelSelf && ownerId == CurrentUserInfo.TypeID);
                ViewBag.Export = ((rights & OperationRightType.Export) == OperationRightType.Export);
                ViewBag.Print = ((rights & OperationRightType.Print) == OperationRightType.Print);
                ViewBag.SeeSecret = ((rights & OperationRightType.SeeSecrecy) == OperationRightType.SeeSecrecy || ownerId == CurrentUserInfo.TypeID);
                ViewBag.isCheck = ((rights & OperationRightType.Audit) == OperationRightType.Audit);
                ViewBag.isSign = ((rights & OperationRightType.SignPerson) == OperationRightType.SignPerson);
                var managerContract = new ContractManager();

                #region 加载进展记录
                // Fills the check and sign ViewBag entries before the progress records are loaded.
                GetContractRelationCheckSign(typeId);

                ViewBag.ContractRecord = managerContract.GetProgressRecordList(typeId);
                // Holds the same follow flag as IsConcern on the non-form page, but under the key
                // isAttention, which this view reads.
                ViewBag.isAttention = new BasicObjectManagerDAL().IsConcern(CrmBizObjectType.Contract, typeId);
                #region 加载图片
                var annexManager = new AnnexManager();
                // Attaches the attachment list and cc list to each progress record, as in
                // GetContractDetailsUI.
                foreach (var item in ViewBag.ContractRecord)
                {
                    var record = (ContractProgressRecordInfo)item;
                    record.AnnexList = annexManager.GetList(new AnnexFilter
                    {
                        CobjectType = CrmBizObjectType.ProgressRecord,
                        CobjectTypeID = record.ID.ToString()
                    });
                    record.ccList = managerContract.GetProgressRecord_CCList(typeId, record.ID.Value);
                }
                #endregion
                #endregion
                ViewBag.CurrentUserInfo = CurrentUserInfo;
                // Renders the view named after this action, with the contract as its model.
                return View(managerContract.GetConractDetails(typeId));
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        #endregion
        #region 合同操作

        [HttpGet]
        public ActionResult ContractOperation(string typeId, CrmBizObjectType? crmObjectType, string coObjectID, string coObjectOP)
        {
            try
            {
                // In form mode the request is forwarded with all its arguments, plus dlgUID and
                // "_" copied from the raw query string.
                var formConfig = ConfigBuilder.Create<ContractConfigInfo>();
                if (formConfig.FormEnabled)
                {
                    return RedirectToAction("FormModelContractOperation", new RouteValueDictionary
                    {
                        { "typeId", typeId },
                        { "crmObjectType", crmObjectType},
                        { "coObjectID", coObjectID },
                        { "coObjectOP", coObjectOP },
                        { "dlgUID", Request["dlgUID"] },
                        { "_", Request["_"] }
                    });
                }
                // Runs for both new and existing contracts. For a new one, typeId may be empty,
                // and flowIsStart is reset to false further down.
                GetContractRelationCheckSign(typeId);
                #region 字段

                #region 模板字段

                var objTemplateField = new TemplateFieldManager();
                var managerAnnex = new AnnexManager();
                var fields = objTemplateField.GetFieldList(new FieldTemplateListQueryFilter()
                {
                    CobjectType = CrmBizObjectType.Contract,
                    TemplateUsedType = FieldTemplateUsedType.NewOrEditUiUsed
                });
                // Uses the same split as the detail page (non-system fields minus the block and
                // bookkeeping tags), but the edit layout is the source.
                ViewBag.baseFields = fields.FindAll(item => item.Flag != FormFieldFlagType.System && item.TagObjectName != "合同产品" && item.TagObjectName != "合同条款" && item.TagObjectName != "TAG_Contract_Append1" && item.TagObjectName != "TAG_Contract_Append2" && item.TagObjectName != "TAG_Contract_CreateDate" && item.TagObjectName != "TAG_Contract_Excutor" && item.TagObjectName != "TAG_Contract_Receiver" && item.TagObjectName != "TAG_Contract_CreatorName");

                var otherFields = fields.FindAll(item => item.TagObjectName == "合同条款" || item.TagObjectName == "合同产品"
                    || item.TagObjectName == "TAG_Contract_Append1" || item.TagObjectName == "TAG_Contract_Append2");

                // Here the key is otherFields, unlike the oterFields key used by the detail and
                // print pages.
                ViewBag.otherFields = otherFields;


                ViewBag.DetailFields = objTemplateField.GetFieldNameDicts(new FieldTemplateFilterBase()
                {
                    CobjectType = CrmBizObjectType.SupplierScore,
                    FieldTemplateKeyType = FieldTemplateKeyType.NameZh,
                    TemplateId = 1
                }, new List<string>() { "TAG_COMMODITY_SERIALNUMBER", "TAG_COMMODITY_NAME", "TAG_COMMODITY_PRICE", "TAG_COMMODITY_FIELD1", "TAG_COMMODITY_CLASSIFICATION1", "TAG_COMMODITY_UNIT" });
                #endregion

                ViewBag.crmObjectType = crmObjectType;
                ViewBag.CoObjectID = coObjectID;
                ViewBag.coObjectOP = coObjectOP;
                // For a new contract typeId is empty or null, and the annex query is still made
                // with that value.
                ViewBag.AnnexList = managerAnnex.GetList(new AnnexFilter()
                {
                    CobjectType = CrmBizObjectType.Contract,
                    CobjectTypeID = typeId
                });
                #endregion

                #region 业务逻辑
                // A non-blank typeId means editing an existing contract; anything else, including
                // whitespace, is treated as creating one.
                if (!string.IsNullOrWhiteSpace(typeId))
                {
                    // The edit right is checked before any data is loaded for this record. Its
                    // return value is not read here.
                    new RightManager().HasSingleRecordEditRight(CrmBizObjectType.Contract, RightModuleOpType.ContractOper, RightModuleViewType.ContractView, typeId);
                    #region 数据载入

                    // Products are passed to the view as a JSON string, not as objects, so the
                    // client script can parse them.
                    ViewBag.ContractProduct = new ProductManager().GetProductList(typeId, CrmBizObjectType.Contract).ToJsonString();

                    var managerContract = new ContractManager();
                    var contract = managerContract.GetConractDetails(typeId);
                    return View(contract);

                    #endregion
                }
                else
                {
                    // New contracts need only the module-level Add right, as there is no record to
                    // check against yet.
                    new RightManager().HasOperationRight(RightModuleOpType.ContractOper, OperationRightType.Add);
                    #region 数据载入

                    // Default product list, taken from coObjectID read as a price. The Price case
                    // below sets the same list again, and the SalesTask case replaces it.
                    ViewBag.ContractProduct = new ProductManager().GetProductList(coObjectID, CrmBizObjectType.Price).ToJsonString();
                    // Overrides the flowIsStart value set by GetContractRelationCheckSign above,
                    // so a new contract always starts with no flow.
                    ViewBag.flowIsStart = false;
                    var contract = new ContractDetail();

                    #region 自动赋值

                    // Copies the check and sign types from the current user's most recent
                    // contract, if there is one. Otherwise both keep their defaults.
                    var contractDetail = new ContractManager().GetConractDetailOfMyLast(CurrentUserInfo.TypeID);
                    if (contractDetail != null)
                    {
                        contract.CheckType = contractDetail.CheckType;
                        contract.SignType = contractDetail.SignType;
                    }

                    // Pre-fills serial number, signer, creator and department from the current
                    // user. The user can still change them in the form before saving.
                    contract.SerialNumber = UtilityManager.GetSerialNumber(CrmBizObjectType.Contract, CurrentUserInfo.TypeID);
                    contract.SignEmployeeID = CurrentUserInfo.TypeID;
                    contract.SignEmployeeName = CurrentUserInfo.Name;
                    contract.CreatorName = CurrentUserInfo.Name;
                    contract.Department = CurrentUserInfo.DepartmentTypeId;
                    contract.DepartmentName = CurrentUserInfo.DepartmentName;
                    #endregion

                    #region 关联对象业务功能

                    ViewBag.crmObjectType = crmObjectType;
                    ViewBag.coObjectID = coObjectID;

                    // Pre-filling from a linked object needs both a type and a non-blank id; types
                    // other than the three cases below add nothing.
                    if (crmObjectType != null && !string.IsNullOrWhiteSpace(coObjectID))
                    {
                        switch (crmObjectType)
                        {
                            #region 报价
                            case CrmBizObjectType.Price:
                                {
                                    var priceInfo = new PriceManager().GetDetailsInfo(coObjectID);
                                    // The subject wraps the quote's subject in brackets; for a
                                    // quote subject "Q1" it reads 报价【Q1】转入合同. The customer and
                                    // amount are copied over from the quote.
                                    contract.Subject = string.Format("报价【{0}】转入合同", priceInfo.Subject);
                                    contract.CoInterunit_TypeID = priceInfo.CoInterunit_TypeID;
                                    contract.CoInterunit_Name = priceInfo.CoInterunit_Name;
                                    contract.Amount = priceInfo.PriceAmount;
                                    ViewBag.ContractProduct = new ProductManager().GetProductList(coObjectID, CrmBizObjectType.Price).ToJsonString();
                                }
                                break;
                            #endregion
                            #region 带单
                            case CrmBizObjectType.SalesTask:
                                {
                                    // A sales task gives the subject, customer and Sum as the
                                    // amount, and its own product list replaces the default one.
                                    var TradeOrderInfo = new SalesTaskManager().GetSalesTaskDetail(coObjectID);
                                    contract.Subject = string.Format("跟单【{0}】转入合同", TradeOrderInfo.Subject);
                                    contract.CoInterunit_TypeID = TradeOrderInfo.InterunitTypeID;
                                    contract.CoInterunit_Name = TradeOrderInfo.InterunitName;
                                    contract.Amount = TradeOrderInfo.Sum;
                                    ViewBag.ContractProduct = new ProductManager().GetProductList(coObjectID, CrmBizObjectType.SalesTask).ToJsonString();
                                }
                                break;
                            #endregion
                            #region 往来单位
                            // The Contact type is resolved through InterunitManager, and only the
                            // counterpart unit's id and name are copied; subject, amount and
                            // products stay as they were.
                            case CrmBizObjectType.Contact:
                                {
                                    var interunitInfo = new InterunitManager().GetInterunitInfo(coObjectID);
                                    contract.CoInterunit_TypeID = interunitInfo.TypeID;
                                    contract.CoInterunit_Name = interunitInfo.Name;
                                }
                                break;
                                #endregion
                        }
                    }
                    #endregion

                    // The unsaved, pre-filled ContractDetail is the model, so the form opens with
                    // these values already in it.
                    return View(contract);

                    #endregion
                }
                #endregion

            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
        [HttpGet]
        public ActionResult FormModelContractOperation(string typeId, CrmBizObjectType? crmObjectType, string coObjectID, string coObjectOP)
        {
            try
            {

                // In form mode, the view receives the raw arguments and loads the contract itself;
                // only the rights check and the attachments happen on the server.
                ViewBag.typeId = typeId;
                ViewBag.crmObjectType = crmObjectType;
                ViewBag.coObjectID = coObjectID;
                ViewBag.coObjectOP = coObjectOP;


                // Same split as ContractOperation: a non-blank typeId needs the edit right on that
                // record, otherwise the Add right is needed.
                if (!string.IsNullOrWhiteSpace(typeId))
                {
                    new RightManager().HasSingleRecordEditRight(CrmBizObjectType.Contract, RightModuleOpType.ContractOper, RightModuleViewType.ContractView, typeId);
                    var managerAnnex = new AnnexManager();
                    ViewBag.AnnexList = managerAnnex.GetList(new AnnexFilter()
                    {
                        CobjectType = CrmBizObjectType.Contract,
                        CobjectTypeID = typeId
                    });
                }
                else
                {
                    new RightManager().HasOperationRight(RightModuleOpType.ContractOper, OperationRightType.Add);
                }
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
        /// <summary>
        /// Input validation is off so that HTML in fields such as Description can be posted.
        /// Description is then run through LocalImageEncode before saving.
        /// </summary>
        [ValidateInput(false)]
        [CrmHandleError]
        [HttpPost]
        public ActionResult ContractOperationSave(ContractDetail contract, string AddAnnexLst, string DeletedAnnexLst, CrmBizObjectType? crmObjectType, string coObjectID, string coObjectOP, RelationInfo relation, string productjson)
        {
            try
            {
                List<ProductSelectInfo> plist = null;
                // A blank productjson leaves plist null, and Save is called with no product list.
                if (!string.IsNullOrWhiteSpace(productjson))
                {
                    // The client sends products as a JSON array, which is read here into a List of
                    // ProductSelectInfo; malformed JSON throws and is returned through CrmJson.
                    plist = (List<ProductSelectInfo>)Newtonsoft.Json.JsonConvert.DeserializeObject(productjson, typeof(List<ProductSelectInfo>));
                }
                contract.Description = ViewHelper.LocalImageEncode(contract.Description);
               
                // Save runs first because it returns the contract's id, and for a new contract
                // that id exists only after saving. Attachments are then linked to it.
                string typeid = new ContractManager().Save(contract, crmObjectType, coObjectOP, relation, coObjectID, plist);
                // New attachments are attached before removed ones are deleted. A failure in
                // either comes after the contract is already saved.
                UploadAnnex(AddAnnexLst, typeid, CrmBizObjectType.Contract);
                DeleteAnnex(DeletedAnnexLst, CrmBizObjectType.Contract);
                // The client receives the saved contract's id as the JSON result.
                return CrmJson(typeid);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        #endregion

        #region 合同审核、签收操作



        [HttpGet]
        public ActionResult ContractCheckOperation(int id)
        {
            try
            {
                // Loads one flow-participant entry by its numeric id for the check dialog; the
                // manager is scoped to contracts.
                var managerFlow = new FlowCoEmployeeManager(CrmBizObjectType.Contract);
                var check = managerFlow.GetDetails(id);
                return View(check);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
        [HttpGet]
        public ActionResult ContractSignOperation(int id)
        {
            try
            {
                // Loads the same kind of flow-participant entry for the sign dialog; only the view
                // differs from ContractCheckOperation.
                var managerFlow = new FlowCoEmployeeManager(CrmBizObjectType.Contract);
                var sign = managerFlow.GetDetails(id);
                return View(sign);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        [HttpPost]
        [CrmHandleError]
        public ActionResult ContractCheckOperationSave(FlowCoEmployeeInfo model, CheckActionType checkActionType)
        {
            try
            {

                // The chosen action is stored in Opinion as its database string. The employee,
                // flow type and object type are then set on the server, whatever the client
                // posted.
                model.Opinion = CheckActionTypeDBMap.ToDBString(checkActionType);
                model.EmployeeTypeID = CurrentUserInfo.TypeID;
                model.FlowCoEmployeeType = FlowCoEmployeeType.Check;
                model.CoObjectType = CrmBizObjectType.Contract;
                var managerFlow = new FlowCoEmployeeManager(CrmBizObjectType.Contract);
                // The entry is saved before the notification is sent, so the message is based on
                // the stored check result.
                managerFlow.Save(model);
                var managerMsg = new FlowSendMsgManager();
                managerMsg.ContractCheckSend(model);
                return CrmJson("OK");
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        [HttpPost]
        [CrmHandleError]
        public ActionResult ContractSignOperationSave(FlowCoEmployeeInfo model, SignActionType signActionType)
        {
            try
            {
                // Same steps as ContractCheckOperationSave, but for signing: the sign action's
                // database string, the Sign flow type and the sign notification.
                model.Opinion = SignActionTypeDBMap.ToDBString(signActionType);
                model.EmployeeTypeID = CurrentUserInfo.TypeID;
                model.FlowCoEmployeeType = FlowCoEmployeeType.Sign;
                model.CoObjectType = CrmBizObjectType.Contract;
                var managerFlow = new FlowCoEmployeeManager(CrmBizObjectType.Contract);
                managerFlow.Save(model);
                var managerMsg = new FlowSendMsgManager();
                managerMsg.ContractSignSend(model);
                return CrmJson("OK");
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        [CrmHandleError]
        [HttpPost]
        public ActionResult ContractRemove(string typeIds)
        {
            try
            {
                // An empty or whitespace id list removes nothing and still answers "OK".
                if (!string.IsNullOrWhiteSpace(typeIds))
                {
                    List<string> cantRemoveNames;
                    // Ids are comma separated with empty entries dropped, so "a,,b," gives [a, b].
                    List<string> deleteIds = typeIds.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList<string>();
                    // Splits the ids into those the user may remove, which are returned, and the
                    // display names of those they may not, which come back through
                    // cantRemoveNames.
                    deleteIds = new RightManager().GetHasRemoveRightObjects(CrmBizObjectType.Contract, deleteIds, out cantRemoveNames);
                    if (deleteIds != null && deleteIds.Count > 0)
                    {
                        // The permitted contracts are removed before any refusal is reported. A
                        // mixed request therefore deletes part of the list and still ends in an
                        // error.
                        new ContractManager().Remove(deleteIds);
                    }
                    if (cantRemoveNames != null && cantRemoveNames.Count > 0)
                    {
                        // The rights exception carries a message listing the refused contracts and
                        // is turned into the JSON error response by the catch below.
                        throw new CrmRightException(ViewHelper.GetNoRemoveRightObjNameTip(CrmBizObjectType.Contract, cantRemoveNames), null, -1);
                    }
                }
                return CrmJson("OK");
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        [HttpGet]
        public ActionResult ContractExecute(string contractTypeId, int? recordId)
        {
            try
            {
                // Defaults for a new progress record: editable, with an empty cc list serialized
                // as a JSON array.
                ViewBag.Editable = true;
                ViewBag.ccList = "[]";
                ContractProgressRecordInfo record;
                
                if (recordId != null)
                {
                    // Opening an existing record makes the form read-only and loads its content,
                    // attachments and cc list.
                    ViewBag.Editable = false;
                    var managerContract = new ContractManager();
                    record = managerContract.GetProgressRecordById(recordId.Value);
                    ViewBag.annexList = new AnnexManager().GetList(new AnnexFilter
                    {
                        CobjectType = CrmBizObjectType.ProgressRecord,
                        CobjectTypeID = recordId.Value.ToString()
                    });
                    var ccList = managerContract.GetProgressRecord_CCList(contractTypeId,recordId.Value);
                    // Reduces each cc entry to an id and name pair, so the view gets JSON such as
                    // [{"id":"E1","name":"Li"}].
                    var temp = ccList.Select(item => new { id = item.EmployeeTypeID, name = item.EmployeeName }).ToList<object>();
                    var sw = new StringWriter();
                    var js = new JsonSerializer();
                    js.Serialize(sw, temp);
                    ViewBag.ccList = sw.ToString();
                    sw.Close();
                }
                else
                {
                    // A new record starts blank, with an empty attachment list so the view can
                    // iterate it without a null check.
                    record = new ContractProgressRecordInfo();
                    ViewBag.annexList = new List<AnnexInfo>();
                }
                #region 编辑合同进展记录

                // ID is 0 for a new record, and the record's id otherwise.
                ViewBag.ID = recordId.HasValue ? recordId.Value : 0;
                ViewBag.contractTypeId = contractTypeId;
                #endregion
                return View(record);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        [HttpPost]
        [CrmHandleError]
        public ActionResult ContractExecuteSave(ContractProgressRecordInfo record, int? contractState, string jsonAnnex,string cc)
        {
            try
            {
                // The content arrives URL-encoded, so it is decoded first and then passed through
                // LocalImageEncode, in that order.
                record.Content =ViewHelper.LocalImageEncode(Server.UrlDecode(record.Content));
                // Saves the record with the optional new contract state and the raw cc string. The
                // attachment step below reads record.ID as this call leaves it.
                new ContractManager().AddProgressRecord(record, contractState,cc);
                if (!string.IsNullOrWhiteSpace(jsonAnnex))
                {
                    // Attachments are stored under the ProgressRecord type, keyed by the record
                    // id; a blank jsonAnnex skips the upload.
                    UploadAnnex(jsonAnnex, record.ID.ToString(), CrmBizObjectType.ProgressRecord);
                }
                return CrmJson(true);
            }
            catch (Exception ex)
            {

                return CrmJson(ex);
            }
        }
        #endregion

        #region 合同导出
        /// <summary>
        /// 导出
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult ContractDataExport(string typeId)
        {
            try
            {
                // Prepares the export dialog: whether the customer module is valid for this user,
                // the export field list for template 1, the contract id for a single-record
                // export, and the page-count limit from system settings.
                ViewBag.InterunitEnabled = ProductModules.ModuleValidateManager.Instance.IsValid(SoftWareMoudle.KH_Moudle, CurrentUserInfo.TypeID);
                ViewBag.template = new TemplateFieldManager().GetFieldList(
                    new FieldTemplateListQueryFilter
                    {
                        CobjectType = CrmBizObjectType.Contract,
                        FieldType = FieldTemplateFieldType.System,
                        TemplateId = 1,
                        TemplateUsedType = FieldTemplateUsedType.Export
                    });

                ViewBag.contractTypeId = typeId;
                #region 导出数据量控制
                var configInfo = ConfigBuilder.Create<SystemConfigInfo>();
                ViewBag.AllowExportMaxPageCount = configInfo.AllowExportMaxPageCount;
                #endregion
                return base.View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        [HttpPost]
        [CrmHandleError]
        public void ContractDataExportExe(string JSONFilter, System.Collections.Generic.List<string> columnName, DataExportType exportType, string typeId, int pageIndex, int pageSize)
        {
            // Writes its outcome as a redirect rather than returning a result: a download link on
            // success, a failure page on error.
            try
            {
                Report report;
                // A non-empty typeId exports just that contract; otherwise JSONFilter is read as a
                // ContractSearchFilter and the chosen page range is exported.
                if (!string.IsNullOrEmpty(typeId))
                {
                    // HTML is stripped from the data table before the report is built, so cells
                    // hold plain text.
                    report = DataExportHelper.CreateReportFromDataTable(DataExportHelper.RemoveHtmlFromDt(new ContractManager().GetExportData(typeId, columnName)));
                }
                else
                {
                    JsonSerializer serializer = new JsonSerializer();
                    ContractSearchFilter searchFilter = (ContractSearchFilter)serializer.Deserialize(new JsonTextReader(new StringReader(JSONFilter)), typeof(ContractSearchFilter));
                    report = DataExportHelper.CreateReportFromDataTable(DataExportHelper.RemoveHtmlFromDt(new ContractManager().GetAllExportData(columnName, searchFilter, pageIndex, pageSize)));
                }
                // endResponse is false, so Redirect does not abort the thread. Aborting would
                // raise an exception that the catch below would turn into a failure redirect.
                Response.Redirect(DataExportHelper.SuccessUrlWrapin(DataExportHelper.GetDownloadFileDisplayName(exportType, ZalvoLio.Common.Resources.UILang.FlowManage.CONTRACT_DATA_CSVNAME), DataExportHelper.BuildReportFile(report, exportType)), false);
            }
            catch (Exception ex)
            {
                // On failure the user goes back to the referring page, with the error message
                // wrapped into the failure URL.
                Response.Redirect(DataExportHelper.FailedUrlWrapin(ex.Message, Request.UrlReferrer.PathAndQuery));
            }
        }
        #endregion

        #region 下藏方法

        /// <summary>
        /// Fills ViewBag for the current user on this contract: the ids of their own check and sign
        /// entries, both participant lists as JSON, and whether the flow has started.
        /// </summary>
        void GetContractRelationCheckSign(string typeId)
        {
            int checkId = 0;
            int signId = 0;
            //获取合同相关审核签收信息
            new FlowCoEmployeeManager(CrmBizObjectType.Contract).GetCoCheckAndSignInfoForEmployee(typeId, CurrentUserInfo.TypeID, out checkId, out signId);
            // Both ids stay 0 when the lookup sets nothing else, for example when the user takes
            // no part in the flow.
            ViewBag.checkId = checkId;
            ViewBag.signId = signId;
            // Each entry in this list goes into the check list, the sign list, or neither,
            // depending on its FlowCoEmployeeType.
            var list = new FlowCoEmployeeManager(CrmBizObjectType.Contract).GetList(typeId);
            var checkList = new List<object>();
            var signList = new List<object>();
            var isStartFlow = false;
            foreach (FlowCoEmployeeInfo info in list)
            {
                if (info.FlowCoEmployeeType == FlowCoEmployeeType.Check)
                {
                    // Each entry becomes an id, a display name combining the employee and their
                    // opinion, and a datetime text from the matching ViewHelper call.
                    checkList.Add(new { id = info.EmployeeTypeID, name = ViewHelper.GetCoEmployeeNameString(info.EmployeeName, info.Opinion), datetime = ViewHelper.GetCheckAnndxInfo(info) });
                }
                if (info.FlowCoEmployeeType == FlowCoEmployeeType.Sign)
                {
                    signList.Add(new { id = info.EmployeeTypeID, name = ViewHelper.GetCoEmployeeNameString(info.EmployeeName, info.Opinion), datetime = ViewHelper.GetSignAnnexInfo(info) });
                }
                // The flow counts as started as soon as any entry's Opinion differs from the
                // literal string "Null". An empty list leaves it false.
                if (info.Opinion != "Null")
                {
                    isStartFlow = true;
                }
            }
            ViewBag.flowIsStart = isStartFlow;
            // Both lists are serialized to JSON strings for the view's script; with no
            // participants each is "[]".
            ViewBag.checkList = checkList.ToJsonString();
            ViewBag.signList = signList.ToJsonString();
        }


        /// <summary>
        /// 操作关联关系
        /// </summary>
        /// <param name="relation"></param>
        /// <param name="typeId"></param>
        /// <returns></returns>
        [HttpPost]
        [CrmHandleError]
        public ActionResult ContractRelationObjectOperation(RelationInfo relation, string typeId)
        {
            try
            {
                // A null relation does nothing and still answers "OK".
                if (relation != null)
                {
                    new FlowCoEmployeeManager(CrmBizObjectType.Contract).RelationObject(relation, typeId);
                }
                return CrmJson("OK");
            }
            catch (Exception ex)
            {

                return CrmJson(ex);
            }

        }
        #endregion
        [HttpGet]
        public ActionResult ContractTemplateIndex()
        {
            try
            {
                // Opens the shared template settings view for contracts, template 1, using the
                // export field list. EnabledKH tells the view whether the customer module is valid
                // for this user.
                ViewBag.TemplateId = 1;
                ViewBag.CoObject = CrmBizObjectType.Contract;
                ViewBag.EnabledKH = ProductModules.ModuleValidateManager.Instance.IsValid(SoftWareMoudle.KH_Moudle, CurrentUserInfo.TypeID);
                return View("ObjectTemplateSetting", new TemplateFieldManager().GetFieldList(new FieldTemplateListQueryFilter()
                {
                    CobjectType = CrmBizObjectType.Contract,
                    FieldType = FieldTemplateFieldType.System,
                    TemplateId = 1,
                    TemplateUsedType = FieldTemplateUsedType.Export
                }));
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
        /// <summary>
        /// 合同参数设置
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult ContractParameterSetting()
        {
            try
            {
                // Shows the current contract configuration, the same ContractConfigInfo whose
                // FormEnabled switches the detail and edit pages into form mode.
                return View(ZalvoLio.BLL.ConfigBuilder.Create<ZalvoLio.Model.ContractConfigInfo>());
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 保存合同参数设置
        /// </summary>
        /// <param name="cfg"></param>
        /// <returns></returns>
        [HttpPost]
        [CrmHandleError]
        public CrmJsonResult ContractParameterSetting(ContractConfigInfo cfg)
        {
            try
            {
                // Stores the posted settings in the database. FormEnabled and the other values
                // then drive later requests that call ConfigBuilder.Create.
                ConfigUpdater.SaveToDatabase<ContractConfigInfo>(cfg);
                return CrmJson(true);

            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// 打印合同
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult Printcontract(string typeId)
        {
            try
            {
                // Print view: it computes the same rights flags and field split as
                // GetContractDetailsUI and fills ValueDicts from the stored contract.
                var rightManager = new RightManager();
                int operationRight = 0;
                string ownerId = "";
                rightManager.GetSingleRecordRight(CrmBizObjectType.Contract, RightModuleOpType.ContractOper, RightModuleViewType.ContractView, typeId, out operationRight, out ownerId);
                OperationRightType rights = (OperationRightType)operationRight;

                ViewBag.Edit = ((rights & OperationRightType.EditAll) == OperationRightType.EditAll) || ((rights & OperationRightType.EditSelf) == OperationRightType.EditSelf && ownerId == CurrentUserInfo.TypeID);
                ViewBag.Delete = ((rights & OperationRightType.DelAll) == OperationRightType.DelAll) || ((rights & OperationRightType.DelSelf) == OperationRightType.DelSelf && ownerId == CurrentUserInfo.TypeID);
                ViewBag.Export = ((rights & OperationRightType.Export) == OperationRightType.Export);
                ViewBag.Print = ((rights & OperationRightType.Print) == OperationRightType.Print);
                ViewBag.SeeSecret = ((rights & OperationRightType.SeeSecrecy) == OperationRightType.SeeSecrecy || ownerId == CurrentUserInfo.TypeID);
                ViewBag.isCheck = ((rights & OperationRightType.Audit) == OperationRightType.Audit);
                ViewBag.isSign = ((rights & OperationRightType.SignPerson) == OperationRightType.SignPerson);
                #region 自定义详细页面信息

                var managerTplField = new TemplateFieldManager();
                var fields = managerTplField.GetFieldList(new FieldTemplateListQueryFilter()
                {
                    CobjectType = CrmBizObjectType.Contract,
                    TemplateUsedType = FieldTemplateUsedType.DetailsUiUsed
                });

                #region 基本信息

                var  baseFields = fields.FindAll(item => item.Flag != FormFieldFlagType.System && item.TagObjectName != "合同产品" && item.TagObjectName != "合同条款" && item.TagObjectName != "TAG_Contract_Append1" && item.TagObjectName != "TAG_Contract_Append2" && item.TagObjectName != "TAG_Contract_Excutor" && item.TagObjectName != "TAG_Contract_Receiver" && item.TagObjectName != "TAG_Contract_CreateDate" && item.TagObjectName != "TAG_Contract_CreatorName");

                var otherFields = fields.FindAll(item => item.TagObjectName == "合同条款" || item.TagObjectName == "合同产品"
                    || item.TagObjectName == "TAG_Contract_Append1" || item.TagObjectName == "TAG_Contract_Append2");

                baseFields.ForEach(item =>
                {
                    switch (item.CoTableField)
                    {
                        case "OrderOfSign":
                            item.CoTableField = "CheckTypeName";
                            break;
                        case "CustName":
                            item.CoTableField = "CoInterunit_Name";
                            break;
                        case "EmployeeName":
                            item.CoTableField = "SignEmployeeName";
                            break;
                        case "StatusName":
                            item.CoTableField = "ExecuteStatusName";
                            break;
                        case "ContractMoney":
                            item.CoTableField = "Amount";
                            break;
                        case "TypeName":
                            item.CoTableField = "ClassName";
                            break;
                    }
                });
                #endregion

                ViewBag.baseFields = baseFields;
                ViewBag.oterFields = otherFields;

                #endregion

                #region 合同具体信息
                // The model passed to the view is a new ContractDetail filled from the current
                // user with a fresh serial number, not the stored contract. The stored contract's
                // values reach the view only through ValueDicts.
                var model = new ContractDetail();
                model.SerialNumber = UtilityManager.GetSerialNumber(CrmBizObjectType.Contract, CurrentUserInfo.TypeID);
                model.SignEmployeeID = CurrentUserInfo.TypeID;
                model.SignEmployeeName = CurrentUserInfo.Name;
                model.CreatorName = CurrentUserInfo.Name;
                model.Department = CurrentUserInfo.DepartmentTypeId;
                model.DepartmentName = CurrentUserInfo.DepartmentName;
               
                var managerContract = new ContractManager();
                //详细页面值对应的字典
                Dictionary<string, object> valDict = new Dictionary<string, object>();
                // Same property-to-text conversion as in GetContractDetailsUI: C2 for Amount,
                // yyyy-MM-dd for the dates, N2 for Num1 to Num3, raw values otherwise.
                ContractDetail contract = managerContract.GetConractDetails(typeId);
                System.Reflection.PropertyInfo[] propertyInfos = typeof(ContractDetail).GetProperties(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public);
                foreach (var item in propertyInfos)
                {
                    if (item.Name == "Amount")
                    {
                        valDict.Add(item.Name, contract.Amount.HasValue ? contract.Amount.Value.ToString("C2") : "");
                    }
                    else if (item.Name == "SignDate")
                    {
                        valDict.Add(item.Name, contract.SignDate.HasValue ? contract.SignDate.Value.ToString("yyyy-MM-dd") : "");
                    }
                    else if (item.Name == "NullityDate")
                    {
                        valDict.Add(item.Name, contract.NullityDate.HasValue ? contract.NullityDate.Value.ToString("yyyy-MM-dd") : "");
                    }
                    else if (item.Name == "Date1")
                    {

                        valDict.Add(item.Name, contract.Date1.HasValue ? contract.Date1.Value.ToString("yyyy-MM-dd") : "");
                    }
                    else if (item.Name == "Date2")
                    {
                        valDict.Add(item.Name, contract.Date2.HasValue ? contract.Date2.Value.ToString("yyyy-MM-dd") : "");
                    }
                    else if (item.Name == "Num1")
                    {
                        valDict.Add(item.Name, contract.Num1.HasValue ? contract.Num1.Value.ToString("N2") : "");
                    }
                    else if (item.Name == "Num2")
                    {
                        valDict.Add(item.Name, contract.Num2.HasValue ? contract.Num2.Value.ToString("N2") : "");
                    }
                    else if (item.Name == "Num3")
                    {
                        valDict.Add(item.Name, contract.Num3.HasValue ? contract.Num3.Value.ToString("N2") : "");
                    }
                    else
                    {
                        valDict.Add(item.Name, item.GetValue(contract, null));
                    }
                }
                ViewBag.ValueDicts = valDict;

                #endregion
                // Renders the view named after this action with the blank, user-filled model built
                // above.
                return View(model);
            }
            catch (Exception ex)
            {
                // Unlike the other page actions, a failure here returns the exception as JSON
                // instead of redirecting to the error page.
                return CrmJson(ex);
            }

        }

        /// <summary>
        /// 打印合同表单
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult PrintContractForm(string typeId)
        {
            // Passes only the id; the form view loads the rest itself.
            ViewBag.TypeID = typeId;
            return View();
        }

        /// <summary>
        /// 合同相关公司信息
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult coContractDetails(string typeId)
        {
            try
            {
                ViewBag.TypeID = typeId;
                // Reads the customer configuration to find which related object types apply to
                // this contract's company page.
                var ccConfigInfo = ZalvoLio.BLL.ConfigBuilder.Create<ZalvoLio.Model.CustomerConfigInfo>();
                // true returns only the checked object types, and false returns all of them; the
                // view receives both lists.
                ViewBag.CheckedCoObjectTypes = ccConfigInfo.GetCoObjectTypes(true);
                ViewBag.AllCoObjectTypes = ccConfigInfo.GetCoObjectTypes(false);
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
    }
}
