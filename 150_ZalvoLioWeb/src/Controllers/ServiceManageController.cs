/*
 * Serves the web pages and JSON endpoints for service records: category trees, paged lists, detail
 * and add/edit forms, removal, process steps, periodic reminders, statistics, export, parameter
 * settings and serial-number lookup. Page actions fill ViewBag from business managers and return a
 * view, and any exception becomes a redirect to the error page. Data actions wrap either the
 * result or the caught exception in CrmJson. The detail and add/edit pages first read
 * ServiceConfigInfo, and when FormEnable is set they redirect to the form-model variants, which
 * make their own right checks. Per-record rights arrive as an integer, are cast to
 * OperationRightType flags and are tested bit by bit to decide which buttons the views show.
 */
using ZalvoLio.PubBusiness.Dict;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using ZalvoLio.Model;
using ZalvoLio.BLL;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using System.Data;
using System.IO;
using ZalvoLio.DAL;
using ZalvoLio.Frame.Const;
using ZalvoLio.ProductModules;
using Newtonsoft.Json;
using DoddleReport;
using DoddleReport.OpenXml;
using Resources = ZalvoLio.Common.Resources;
using ServiceInfo = ZalvoLio.Model.ServiceInfo;
namespace ZalvoLio.Web.Controllers
{
    /// <summary>
    /// The class declares no fields, and each action creates its managers afresh. The only state
    /// the actions share comes from the base controller, such as CurrentUserInfo and the CrmJson
    /// and RedirectToErrorPage helpers.
    /// </summary>
    public class ServiceManageController : ServiceManageBaseController
    {
        #region 服务管理
        /// <summary>
        ///  获取服务大类列表,供Index页面上的DropDownTree控件显示用
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult Index()
        {
            // Any failure while building the tree sends the user to the error page with the
            // exception message, so the view renders only when the tree data was built in full.
            try
            {
                var serviceTypes = new ServiceManager().GetServiceStyleList();
                // The same tree type info supplies RootID to the converter below, so the DAL query
                // and the JSON conversion agree on which node is the root.
                var treeTypeInfo = TreeCommonManager.GetTreeTypeInfo(CurrentUserInfo, TreeType.ServiceCategory, 1);
                var dt = new TreeCommonManagerDAL().SelectList(treeTypeInfo, CurrentUserInfo);
                // The query result has no Url column, so one is added here to give every node a
                // link to its own service list. The converter reads it through the Url option
                // below.
                dt.Columns.Add("Url", typeof(string));
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // For a row whose TypeID is 7, the link becomes ServiceIndex/?styleID=7. This
                    // relative path opens ServiceIndex with that category selected.
                    dt.Rows[i]["Url"] = "ServiceIndex/?styleID=" + dt.Rows[i]["TypeID"];
                }
                // Builds the tree by matching ParentID to TypeID, starting from nodes whose parent
                // equals the root id. The first five levels are expanded.
                ViewBag.ds = ConvertDataTableToJsonTreeData(dt, new CrmBaseController.DataTableToJsonTreeOption()
                   {
                       RootNodeParentValue = treeTypeInfo.RootID,
                       ParentFieldName = "ParentID",
                       ValueFieldName = "TypeID",
                       TextFieldName = "Name",
                       UsetempletFieldName = "UsetempletID",
                       Url = "Url",
                       IsExpendFirstLevel = true,
                       IsExpendSecondLevel = true,
                       IsExpendThirdLevel = true,
                       IsExpendFourthLevel = true,
                       IsExpendFifthLevel = true
                   }
                  );
            }
            catch (Exception exp)
            {
                return RedirectToErrorPage(exp.Message);
            }
            return View();
            
        }

        /// <summary>
        /// 服务列表
        /// </summary>
        /// <param name="styleID"></param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult ServiceIndex(string styleID)
        {
            try
            {
                // Module-level rights that are not tied to any record. Each flag is tested with a
                // mask, so other bits set in the same value do not change the result.
                var rightType = new RightManager().GetOperationRight(RightModuleOpType.ServiceManageOper, "");

                // Example: if rightType holds Add and Export, both ViewBag values are true. If it
                // holds only Add, Export is false because the masked value is zero.
                ViewBag.Add = (rightType & OperationRightType.Add) == OperationRightType.Add;
                ViewBag.Export = (rightType & OperationRightType.Export) == OperationRightType.Export;
                // A null, empty or whitespace styleID falls back to the fixed category id 00001,
                // so the list always opens on some category.
                ViewBag.style = string.IsNullOrWhiteSpace(styleID) ? "00001" : styleID;
                //附件列名
                List<ConstDefineCustomSettingInfo> fields = new TemplateFieldManager().GetFieldList(new FieldTemplateListQueryFilter() { CobjectType = CrmBizObjectType.Service, TemplateUsedType = FieldTemplateUsedType.ListUiUsed });
                // The grid column template is built from the list-layout field template, so the
                // columns follow whatever fields are configured for list use.
                ViewBag.ColumnTemplate = DataViewHelper.GetServiceColumnBindString(fields);
                var treeTypeInfo = TreeCommonManager.GetTreeTypeInfo(CurrentUserInfo, TreeType.ServiceCategory, 1);
                var dt = new TreeCommonManagerDAL().SelectList(treeTypeInfo, CurrentUserInfo);
                // Unlike the tree in Index, this tree carries HasRight per node and has no Url
                // column. It also reopens the nodes the current user left expanded, read from
                // personal settings.
                ViewBag.StyleList = ConvertDataTableToJsonTreeData(dt, new CrmBaseController.DataTableToJsonTreeOption()
                {
                    RootNodeParentValue = treeTypeInfo.RootID,
                    ParentFieldName = "ParentID",
                    ValueFieldName = "TypeID",
                    TextFieldName = "Name",
                    UsetempletFieldName = "UsetempletID",
                    HasRightFieldName = "HasRight",
                    IsExpendFirstLevel = true,
                    IsExpendSecondLevel = true,
                    IsExpendThirdLevel = true,
                    IsExpendFourthLevel = true,
                    IsExpendFifthLevel = true,
                    ExpandNodes = new PersonalManager().GetExpandStyles(TreeType.ServiceCategory)
                });
                return View();
            }
            catch (Exception exp)
            {
                return RedirectToErrorPage(exp.Message);
            }

        }

        /// <summary>
        /// Returns JSON for the grid. CrmHandleError is applied as well as the local catch, which
        /// already turns any exception into a CrmJson payload.
        /// </summary>
        [CrmHandleError, HttpGet]
        public ActionResult GetServiceDataList(ServiceFilter filter, int? pageIndex, int? pageSize)
        {
            // pageIndex.Value and pageSize.Value are read below, so this call must leave both
            // non-null; a null left here would make .Value throw. This call sits outside the try,
            // so such a failure is not caught locally.
            SetDefaultPageIndex_Size(ref pageIndex, ref pageSize);
         
            try
            {
                // These four text filters arrive URL-encoded and are decoded one by one before the
                // query. All other filter fields are passed on as bound.
                filter.CreatorName = Server.UrlDecode(filter.CreatorName);
                filter.Key = Server.UrlDecode(filter.Key);
                filter.OperateEmployee = Server.UrlDecode(filter.OperateEmployee);
                filter.CoEmployee = Server.UrlDecode(filter.CoEmployee);
                // The result holds one page of rows plus the total count, which lets the grid draw
                // its pager.
                ListAndTotalCount<ServiceInfo> list = new ServiceManager().GetServiceList(filter, pageIndex.Value, pageSize.Value);

                return CrmJson(list);
            }
            catch (Exception exp)
            {
                return CrmJson(exp);
            }
           
        }

        /// <summary>
        /// 服务详细
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult GetServiceDetail(string typeId)
        {
            try
            {
                // When form mode is on, the request goes to FromModelServiceDetail and nothing
                // below runs. dlgUID is copied from the raw request into the route values.
                var genConfig = ConfigBuilder.Create<ServiceConfigInfo>(true);
                if (genConfig.FormEnable)
                {
                    return RedirectToAction("FromModelServiceDetail", new RouteValueDictionary { { "typeId", typeId }, { "dlgUID", Request["dlgUID"] } });
                }

                RightManager rightBLL = new RightManager();
                int intRightValue = 0;
                string creatorTypeId = "";
                // Fills two out values: the record's right flags as an int, and the creator's
                // TypeID. The creator id decides the self-only edit and delete rights below.
                rightBLL.GetSingleRecordRight(CrmBizObjectType.Service, RightModuleOpType.ServiceManageOper,
                    RightModuleViewType.ServiceManageView, typeId, out intRightValue, out creatorTypeId);
                OperationRightType opType = (OperationRightType)intRightValue;
                ViewBag.Add = (opType & OperationRightType.Add) == OperationRightType.Add;
                // Edit is granted by EditAll alone, or by EditSelf only when the current user
                // created the record. Example: flags holding EditSelf on a record whose creator
                // equals CurrentUserInfo.TypeID give true, and the same flags on another user's
                // record give false.
                ViewBag.Edit = (opType & OperationRightType.EditAll) == OperationRightType.EditAll ||
                    ((opType & OperationRightType.EditSelf) == OperationRightType.EditSelf && creatorTypeId == CurrentUserInfo.TypeID);
                // Delete follows the same rule as Edit, using DelAll and DelSelf.
                ViewBag.Delete = (opType & OperationRightType.DelAll) == OperationRightType.DelAll ||
                    ((opType & OperationRightType.DelSelf) == OperationRightType.DelSelf && creatorTypeId == CurrentUserInfo.TypeID);
                ViewBag.Export = (opType & OperationRightType.Export) == OperationRightType.Export;
                ViewBag.Print = (opType & OperationRightType.Print) == OperationRightType.Print;
                // hasMobile holds the same RightHelper.SmsEnable result that the reminder page
                // stores as SmsEnable.
                ViewBag.hasMobile = RightHelper.SmsEnable();
                ViewBag.CurrentUserInfo = CurrentUserInfo;
                //附件服务人
                var bll = new ServiceManager();
                // Co-assistors of the service are serialized to a JSON string for the view's
                // script.
                ViewBag.AssistorData = bll.GetServiceAssistor(typeId).ToJsonString();
                //动态标签
                var tfBll = new TemplateFieldManager();
                // Detail-layout field template. It is handed to the view and also searched for the
                // ProductAll field.
                var labels = tfBll.GetFieldList(new FieldTemplateListQueryFilter() { CobjectType = CrmBizObjectType.Service, TemplateUsedType = FieldTemplateUsedType.DetailsUiUsed });
                ViewBag.FormFieldList = labels;
                //是否关注
                ViewBag.isAttention = new BasicObjectManagerDAL().IsConcern(CrmBizObjectType.Service, typeId);
                // Find returns null when no detail field maps to ProductAll, and that null later
                // stops the product list from being loaded.
                var pfield = labels.Find(item => item.CoTableField == "ProductAll");
                ViewBag.ProductField = pfield;
                // Labels for the product grid come from template 1 of ContractHandBack, limited to
                // the six commodity tags listed and keyed by tag object name.
                ViewBag.DetailFields = tfBll.GetFieldNameDicts(new FieldTemplateFilterBase()
                {
                    CobjectType = CrmBizObjectType.ContractHandBack,
                    FieldTemplateKeyType = FieldTemplateKeyType.TagObjectName,
                    TemplateId = 1
                }, new List<string>
                {
                    "TAG_COMMODITY_SERIALNUMBER",
                    "TAG_COMMODITY_NAME",
                    "TAG_COMMODITY_PRICE",
                    "TAG_COMMODITY_FIELD1",
                    "TAG_COMMODITY_CLASSIFICATION1",
                    "TAG_COMMODITY_UNIT"
                });
                // Products are queried only when the detail template contains the ProductAll
                // field. Otherwise ServiceProductList stays unset.
                if (ViewBag.ProductField != null)
                    ViewBag.ServiceProductList = new ProductManager().GetProductList(typeId, CrmBizObjectType.Service);

                ViewBag.ServiceProcess = bll.GetServiceProcessList(typeId);

                // Renders the shared ServiceDetailUI view rather than a view named after this
                // action.
                return View("ServiceDetailUI", bll.GetServiceDetails(typeId));
            }
            catch (Exception exp)
            {
                return RedirectToErrorPage(exp.Message);
            }
        }

        /// <summary>
        /// Form-model detail page, reached by redirect from GetServiceDetail. It repeats that
        /// page's right calculation but loads no product, assistor or label data.
        /// </summary>
        [HttpGet]
        public ActionResult FromModelServiceDetail(string typeId)
        {
            try
            {
                RightManager rightBLL = new RightManager();
                int intRightValue = 0;
                string creatorTypeId = "";
                rightBLL.GetSingleRecordRight(CrmBizObjectType.Service, RightModuleOpType.ServiceManageOper,
                    RightModuleViewType.ServiceManageView, typeId, out intRightValue, out creatorTypeId);
                OperationRightType opType = (OperationRightType)intRightValue;
                ViewBag.Add = (opType & OperationRightType.Add) == OperationRightType.Add;
                ViewBag.Edit = (opType & OperationRightType.EditAll) == OperationRightType.EditAll ||
                    ((opType & OperationRightType.EditSelf) == OperationRightType.EditSelf && creatorTypeId == CurrentUserInfo.TypeID);
                ViewBag.Delete = (opType & OperationRightType.DelAll) == OperationRightType.DelAll ||
                    ((opType & OperationRightType.DelSelf) == OperationRightType.DelSelf && creatorTypeId == CurrentUserInfo.TypeID);
                ViewBag.Export = (opType & OperationRightType.Export) == OperationRightType.Export;
                ViewBag.Print = (opType & OperationRightType.Print) == OperationRightType.Print;
                ViewBag.isAttention = new BasicObjectManagerDAL().IsConcern(CrmBizObjectType.Service, typeId);
                ViewBag.CurrentUserInfo = CurrentUserInfo;
                //服务流程
                var bll = new ServiceManager();
                ViewBag.ServiceProcess = bll.GetServiceProcessList(typeId);


                // Tags passed with the process field request. The executor and response-date tags
                // are always included, and four more are added only when their field is shown on
                // the add form.
                var ignoreFields=new List<string>();
                ignoreFields.Add("TAG_Service_ExcutorTypeID");
                ignoreFields.Add("TAG_Service_ResponseDate");
                var fieldTemplateManager = new TemplateFieldManager();
                var fieldLst = fieldTemplateManager.GetFieldList(new FieldTemplateListQueryFilter { CobjectType = CrmBizObjectType.Service, TemplateUsedType = FieldTemplateUsedType.DetailsUiUsed});
                // For example, if only TAG_Service_FeeType has isShowInAdd equal to 1, the list
                // ends with three entries. Any isShowInAdd value other than 1 leaves the tag out
                // of the list.
                foreach (var field in fieldLst)
                {
                    if (field.TagObjectName == "TAG_Service_FeeType")
                    {
                        if (field.isShowInAdd == 1)
                        {

                            ignoreFields.Add("TAG_Service_FeeType");
                        }

                    }
                    if (field.TagObjectName == "TAG_Service_Classification1")
                    {
                        if (field.isShowInAdd == 1)
                        {

                            ignoreFields.Add("TAG_Service_Classification1");

                        }

                    }
                    if (field.TagObjectName == "TAG_Service_ServicePrice")
                    {

                        if (field.isShowInAdd == 1)
                        {
                            ignoreFields.Add("TAG_Service_ServicePrice");

                        }
                    }
                    if (field.TagObjectName == "TAG_Service_ServiceResult")
                    {

                        if (field.isShowInAdd == 1)
                        {
                            ignoreFields.Add("TAG_Service_ServiceResult");

                        }
                    }



                }

                // The list built above is passed as the second argument of GetFieldNameDicts. That
                // is the same parameter that receives the commodity tag list in the detail and
                // edit actions.
                var filter = new FieldTemplateFilterBase { CobjectType = CrmBizObjectType.Service, TemplateId = 1 };
                ViewBag.ServiceProcessFields = new TemplateFieldManager().GetFieldNameDicts(filter,ignoreFields);



                // Uses the default view for this action, with the same service details model as
                // the classic page.
                return View(bll.GetServiceDetails(typeId));

            }
            catch (Exception exp)
            {
                return RedirectToErrorPage(exp.Message);
            }

        }

        /// <summary>
        /// 服务删除
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        [CrmHandleError, HttpPost]
        public ActionResult ServiceRemove(string typeId)
        {
            try
            {
                // A blank id removes nothing and still returns OK.
                if (!string.IsNullOrWhiteSpace(typeId))
                {
                    List<string> noRemoveRightObjNameLst;
                    // Accepts a comma-separated list and drops empty pieces, so "a,,b," yields the
                    // ids a and b.
                    var objIdLst = typeId.Split(",".ToArray(), StringSplitOptions.RemoveEmptyEntries).ToList();

                    // Splits the ids into two groups. The ids the user may remove come back as the
                    // new list, and the names of the rest come back through the out list.
                    objIdLst = new RightManager().GetHasRemoveRightObjects(CrmBizObjectType.Service, objIdLst, out noRemoveRightObjNameLst);
                    // Permitted records are removed before the right error is raised. A mixed
                    // request therefore deletes what it can and then reports the names it could
                    // not remove.
                    if (objIdLst != null && objIdLst.Count > 0)
                        new ServiceManager().ServiceRemove(objIdLst);

                    // The exception is caught below and returned as JSON, so the client receives
                    // the tip naming the records that were kept.
                    if (noRemoveRightObjNameLst != null && noRemoveRightObjNameLst.Count > 0)
                        throw new CrmRightException(ViewHelper.GetNoRemoveRightObjNameTip(CrmBizObjectType.Service, noRemoveRightObjNameLst));
                   


                }
                return CrmJson("OK");
            }
            catch (Exception exp)
            {
                return CrmJson(exp);
            }

        }
      
        /// <summary>
        /// 服务周期提醒
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult ServiceRemindIndex(string typeId)
        {
            return View();
        }
     
        /// <summary>
        /// 服务回访计划
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult ServiceCoScheduleIndex(string typeId)
        {
            return View();
        }
      
        /// <summary>
        /// 服务评论
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult ServiceComment(string typeId)
        {
            try
            {
                // A null or empty id goes to the error page with a localized message instead of
                // rendering a comment view with no service.
                if (!string.IsNullOrEmpty(typeId))
                {
                    ViewBag.typeId = typeId;
                    return View();
                }

                return RedirectToErrorPage(Resources.UILang.ServiceManage.SERVICETYPEID_ISNOTEXIST);
            }
            catch (Exception exp)
            {
                return RedirectToErrorPage(exp.Message);
            }
        }

      
        /// <summary>
        /// 服务新增(编辑合并),新增时typeId为空
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult ServiceOperation(string opaction, string typeId, CrmBizObjectType? mainCobjectType, string mainObjectId, string coObjectOP,string styleId)
        {
            try
            {
                // In form mode the request is passed on to FormModelServiceOperation with every
                // incoming argument. It also carries dlgUID and the "_=" value read from the raw
                // request. The route key is typeid in lower case, which model binding matches to
                // that action's typeid parameter regardless of case.
                var genConfig = ConfigBuilder.Create<ServiceConfigInfo>(true);
                if (genConfig.FormEnable)
                {
                    return RedirectToAction("FormModelServiceOperation", "ServiceManage", new RouteValueDictionary { { "typeid", typeId }, { "styleId", styleId }, { "mainCobjectType", mainCobjectType }, { "mainObjectId", mainObjectId }, { "coObjectOP", coObjectOP }, { "dlgUID", Request["dlgUID"] }, { "_=", Request["_="] } });
                }

                var templateManager = new TemplateFieldManager();
                // Secrecy settings for linkman fields go to the view along with the add/edit field
                // template.
                ViewBag.LinkmanSecrecyFields = templateManager.GetLinkmanSecrecyFields();
                var list = templateManager.GetFieldList(new FieldTemplateListQueryFilter { CobjectType = CrmBizObjectType.Service, TemplateUsedType = FieldTemplateUsedType.NewOrEditUiUsed });

                ViewBag.FormFieldList = list;
                // This is null when the edit template has no ProductAll field. In that case the
                // edit branch sends an empty JSON array instead of querying products.
                ViewBag.ProductField = list.Find(item => item.CoTableField == "ProductAll");
                // The same commodity label dictionary as the detail page, so both views label
                // product columns alike.
                ViewBag.DetailFields = templateManager.GetFieldNameDicts(new FieldTemplateFilterBase()
                {
                    CobjectType = CrmBizObjectType.ContractHandBack,
                    FieldTemplateKeyType = FieldTemplateKeyType.TagObjectName,
                    TemplateId = 1
                }, new List<string>
                {
                    "TAG_COMMODITY_SERIALNUMBER",
                    "TAG_COMMODITY_NAME",
                    "TAG_COMMODITY_PRICE",
                    "TAG_COMMODITY_FIELD1",
                    "TAG_COMMODITY_CLASSIFICATION1",
                    "TAG_COMMODITY_UNIT"
                });

                var rightManager = new RightManager();
                ViewBag.typeId = typeId;
                ViewBag.styleId = styleId;
                //编辑时
                if (opaction == "edit" && !string.IsNullOrEmpty(typeId))
                {
                    // Checks the user's edit right on this one record before any of its data is
                    // loaded.
                    rightManager.HasSingleRecordEditRight(CrmBizObjectType.Service, RightModuleOpType.ServiceManageOper,
               RightModuleViewType.ServiceManageView, typeId);
                    ViewBag.opaction = "edit";
                    if (ViewBag.ProductField != null)
                        ViewBag.ProductData = new ProductManager().GetProductList(typeId, CrmBizObjectType.Service).ToJsonString();
                    else
                        ViewBag.ProductData = "[]";
                    var bll = new ServiceManager();
                    // Assistors are serialized with a JsonSerializer into a StringWriter. An empty
                    // result string falls back to "[]", so the view always receives an array
                    // literal.
                    var json = new Newtonsoft.Json.JsonSerializer();
                    var write = new StringWriter();
                    json.Serialize(write, bll.GetServiceAssistor(typeId));
                    ViewBag.AssistorData = !string.IsNullOrEmpty((write.ToString())) ? write.ToString() : "[]";
                    //附件
                    ViewBag.AnnexList = new AnnexManager().GetList(new AnnexFilter
                    {
                        CobjectType =
                            CrmBizObjectType.Service,
                        CobjectTypeID = typeId
                    });
                    // Returns early, so none of the add defaults below touch an edited record.
                    return View(bll.GetServiceDetails(typeId));
                }
                //新增
                rightManager.HasOperationRight(RightModuleOpType.ServiceManageOper, OperationRightType.Add);
                //默认当前用户为服务人
                var serviceInfo = new ServiceInfo();
                // A new service starts with the current user's department and the current user as
                // executor.
                serviceInfo.Department = CurrentUserInfo.DepartmentTypeId;
                serviceInfo.DepartmentName = CurrentUserInfo.DepartmentName;
                serviceInfo.ExcutorTypeID = CurrentUserInfo.TypeID;
                serviceInfo.ExcutorName = CurrentUserInfo.Name;
                ViewBag.opaction = "add";
                // Product and assistor data start as empty JSON arrays. Only a sales-task source
                // replaces the product list below.
                ViewBag.ProductData = "[]";
                ViewBag.AssistorData = "[]";
                // The source object type, id and operation are stored for the view exactly as
                // received, even when the switch below does not use them.
                ViewBag.MainCoBjectType = mainCobjectType;
                ViewBag.MainObjectId = mainObjectId;
                ViewBag.coObjectOP = coObjectOP;
                //来源类型，则根据来源自动带出客户下拉数据

                if (mainCobjectType.HasValue && !string.IsNullOrWhiteSpace(mainObjectId))
                {
                    switch (mainCobjectType.Value)
                    {
                        case CrmBizObjectType.Interunit:

                            // From a customer record, the customer and its main contact's id,
                            // name, department and both phones are copied onto the new service.
                            var interunit = new InterunitManager().GetInterunitInfo(mainObjectId);
                            serviceInfo.InterunitTypeID = interunit.TypeID;
                            serviceInfo.InterunitName = interunit.Name;
                            serviceInfo.LinkManTypeID = interunit.LinkManTypeId;
                            serviceInfo.LinkManName = interunit.LinkMan;
                            serviceInfo.LinkManDepartment = interunit.LinkManDepartment;
                            serviceInfo.LinkManMobilePhone = interunit.MobilePhone;
                            serviceInfo.LinkManPhone = interunit.LinkManOfficePhone;
                            break;
                        case CrmBizObjectType.SalesTask:
                            // From a sales task, the customer is copied, and the contact only when
                            // the task names one. The task's products become the initial product
                            // list.
                            var bizChance = new SalesTaskManager().GetSalesTaskDetail(mainObjectId);
                            serviceInfo.InterunitTypeID = bizChance.InterunitTypeID;
                            serviceInfo.InterunitName = bizChance.InterunitName;
                            // A task with no contact id skips the contact lookup and leaves the
                            // contact fields empty.
                            if (!string.IsNullOrEmpty(bizChance.LinkManTypeID))
                            {
                                var linkMan = new LinkMananager().GetLinkManInfo(bizChance.LinkManTypeID); //查询业务机会的主要联系人
                                serviceInfo.LinkManName = linkMan.Name;
                                serviceInfo.LinkManPhone = linkMan.OfficePhone;
                                serviceInfo.LinkManMobilePhone = linkMan.MobilePhone;
                                serviceInfo.LinkManTypeID = bizChance.LinkManTypeID;
                                serviceInfo.LinkManDepartment = linkMan.Department;

                            }
                            ViewBag.ProductData = new ProductManager().GetProductList(mainObjectId, CrmBizObjectType.SalesTask).ToJsonString();
                            break;
                    }

                }
                // The add path renders the same view as edit. Its model is the prefilled
                // ServiceInfo, which is not yet saved.
                return View(serviceInfo);

            }
            catch (Exception exp)
            {
                return RedirectToErrorPage(exp.Message);
            }
        }
        /// <summary>
        /// Form-model add/edit page. A non-blank typeid means edit and is checked against the
        /// record's edit right; otherwise the add right is checked. The view gets only the raw
        /// arguments and, for edit, the attachment list.
        /// </summary>
        public ActionResult FormModelServiceOperation(string typeid,string styleId,  CrmBizObjectType? mainCobjectType, string mainObjectId, string coObjectOP)
        {
            
            try
            {
                ViewBag.typeId = typeid;
                ViewBag.styleId = styleId;
                ViewBag.mainCobjectType = mainCobjectType;
                ViewBag.mainObjectId = mainObjectId;
                ViewBag.coObjectOP = coObjectOP;
                var rightManager = new RightManager();
                //编辑时
                if (!string.IsNullOrWhiteSpace(typeid))
                {
                    rightManager.HasSingleRecordEditRight(CrmBizObjectType.Service, RightModuleOpType.ServiceManageOper,
               RightModuleViewType.ServiceManageView, typeid);
                    //附件
                    ViewBag.AnnexList = new AnnexManager().GetList(new AnnexFilter
                    {
                        CobjectType =
                            CrmBizObjectType.Service,
                        CobjectTypeID = typeid
                    });
                }
                //新增
                else
                {
                    rightManager.HasOperationRight(RightModuleOpType.ServiceManageOper, OperationRightType.Add);
                }

                return View();
            }
            catch (Exception exp)
            {
                return RedirectToErrorPage(exp.Message);
            }
        }

        /// <summary>
        /// 服务保存
        /// </summary>
        /// <param name="service">服务信息</param>
        /// <param name="productjson">产品列表json</param>
        /// <param name="mainCobjectType">服务所属对象类型[关系类型]</param>
        /// <param name="mainObjectId">服务所属对象id[关系类型]</param>
        /// <param name="coObjectOP">服务所属对象操作类型[关系类型]</param>
        /// <param name="remindMsg">相关的提醒</param>
        /// <returns></returns>
        [CrmHandleError,HttpPost,ValidateInput(false)]
        public ActionResult ServiceOperation(string opaction , ServiceInfo service, string productjson, CrmBizObjectType? mainCobjectType, string mainObjectId, string coObjectOP, RelationInfo relationInfo, string addAnnexLst, string deletedAnnexLst,ServiceRemindMessageInfo remindMsg, string receiverLst = "" )
        {
            // ValidateInput(false) lets the post carry markup-like text that ASP.NET request
            // validation would otherwise reject.
            try
            {
                // Products stay null when no product JSON is posted, and an empty string is
                // treated the same as a missing one.
                List<ProductSelectInfo> products = null;
                if (!string.IsNullOrEmpty(productjson))
                {  //json 转成List
                    // Deserializes the JSON into List<ProductSelectInfo>. Malformed JSON throws
                    // here, before anything is saved, and the catch below returns the exception to
                    // the client.
                    products = (List<ProductSelectInfo>)JsonConvert.DeserializeObject(productjson, typeof(List<ProductSelectInfo>));
                }

                // A reminder is passed only when its subject is non-blank, otherwise null is
                // passed. Receivers are split on commas, and a blank receiver list is passed as
                // null rather than as an empty array.
                new ServiceManager().ServiceOperation(opaction, service, products, mainCobjectType, mainObjectId, coObjectOP,relationInfo, string.IsNullOrWhiteSpace( remindMsg.RemindSubject)?null : remindMsg, string.IsNullOrWhiteSpace(receiverLst) ? null : receiverLst.Split(','));

                // Attachments are handled after the save, using service.TypeID as it stands once
                // ServiceOperation returns. A failing save therefore skips both attachment steps.
                UploadAnnex(addAnnexLst, service.TypeID, CrmBizObjectType.Service);

                DeleteAnnex(deletedAnnexLst, CrmBizObjectType.Service);
                // On success the client receives the service id.
                return CrmJson(service.TypeID);
            }
            catch (Exception exp)
            {
                return CrmJson(exp);
            }
            
        }

        [HttpGet]
        public ActionResult ServiceProcessOperation(string typeId)
        {
            try
            {
                // Without an id the action throws a BusinessException. The catch turns it into the
                // error page with that localized message.
                if (!string.IsNullOrEmpty(typeId))
                {
                    ViewBag.serviceTypeId = typeId;

                    // The process form uses the detail-layout field template, the same one
                    // ProcessDetails loads.
                    var fields = new TemplateFieldManager().GetFieldList(new FieldTemplateListQueryFilter()
                    {
                        CobjectType = CrmBizObjectType.Service,
                        TemplateUsedType = FieldTemplateUsedType.DetailsUiUsed
                    });
                    ViewBag.processField = fields;

                    return View();
                }
                throw new BusinessException(Resources.UILang.ServiceManage.SERVICETYPEID_ISNOTEXIST);
            }
            catch (Exception exp)
            {
                return RedirectToErrorPage(exp.Message);
            }
        }

        /// <summary>
        /// 服务流程保存
        /// </summary>
        /// <param name="processInfo">服务流程信息</param>
        /// <returns></returns>
        [HttpPost, CrmHandleError]
        public ActionResult ServiceProcessSave(ServiceProcessInfo processInfo, string AddAnnexLst, string DeletedAnnexLst)
        {
            try
            {
                //新增时
                string newTypeId = string.Empty;
                // A missing quality rating is stored as 0.
                if (!processInfo.ServiceQuality.HasValue)
                {
                    processInfo.ServiceQuality = 0;
                }
                // The new process id comes back through the out parameter, and new attachments are
                // attached to that id. Deleted attachments are handled by their own list and need
                // no id.
                new ServiceManager().ServiceProcessAdd(processInfo, out newTypeId);

                // Each attachment step is skipped when its list is null or empty.
                if (!string.IsNullOrEmpty(AddAnnexLst))
                {
                    UploadAnnex(AddAnnexLst, newTypeId, CrmBizObjectType.Service);
                }

                if (!string.IsNullOrEmpty(DeletedAnnexLst))
                {
                    DeleteAnnex(DeletedAnnexLst, CrmBizObjectType.Service);
                }
                return CrmJson("OK");
            }
            catch (Exception e)
            {
                return CrmJson(e);
            }
        }


        #region 服务周期提醒

        /// <summary>
        /// 服务周期提醒
        /// </summary>
        /// <param name="typeId">服务编码</param>
        /// <param name="remindtypeid">提醒编码</param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult ServiceRemindOperation(string typeId, string remindtypeid)
        {

            try
            {
                ServiceRemindMessageInfo info;
                var bll = new ServiceManager();
                //新增时，如果 remindtypeid 为空
                if (string.IsNullOrWhiteSpace(remindtypeid))
                {
                    // A new reminder starts at the current time with a daily rule. Every interval
                    // count is set to 1, the end date equals the start date, and both the
                    // over-remind and mobile flags are off.
                    info = new ServiceRemindMessageInfo();
                    info.ServiceTypeID = typeId;
                    info.BeginRemindDate = DateTime.Now;
                    info.RemindType = RemindType.Day;
                    info.RemindDay = 1;
                    info.RemindMonth = 1;
                    info.RemindWeek = 1;
                    info.RemindYear = 1;
                    info.RemindWeekSpace = 1;
                    info.EndRemindDate = info.BeginRemindDate;
                    info.IsOverRemind = false;
                    info.IsRemindToMobile = false;
                }
                else //编辑
                {
                    // For edit, the stored reminder is found by remindtypeid alone and supplies
                    // its own ServiceTypeID.
                    info = bll.GetServiceRemindMsg(remindtypeid);
                }

                //根据服务编号查询联系
                InterunitInfo coInterunit = null;
                // The customer is looked up through the reminder's service. With no service id, an
                // empty InterunitInfo is used, so the view never receives null.
                if (!string.IsNullOrWhiteSpace(info.ServiceTypeID))
                {
                    coInterunit = bll.GetServiceInterunit(info.ServiceTypeID);
                }
                else
                {
                    coInterunit = new InterunitInfo();
                }

                ViewBag.coInterunit = coInterunit;
                // Receivers are loaded by the service typeId, not by the reminder id. An empty
                // serialization falls back to "[]". A whitespace-only remindtypeid counts as new
                // above but as edit here, because this test uses IsNullOrEmpty.
                if (!string.IsNullOrEmpty(remindtypeid))
                {
                    var json = new Newtonsoft.Json.JsonSerializer();
                    var write = new StringWriter();
                    json.Serialize(write, bll.GetServiceReceivers(typeId));
                    ViewBag.Receivers = !string.IsNullOrEmpty(write.ToString()) ? write.ToString() : "[]";
                }
                else
                {
                    ViewBag.Receivers = "[]";
                }
                ViewBag.coReceivers = null;
                ViewBag.SmsEnable = RightHelper.SmsEnable();
                return View(info);
            }
            catch (Exception exp)
            {
               return RedirectToErrorPage(exp.Message);
            }

        }

        /// <summary>
        /// Saves a reminder together with its receivers. Here a blank receiver list becomes an
        /// empty array, whereas the service save passes null in the same case.
        /// </summary>
        public CrmJsonResult SaveServiceRemindInfo(ServiceRemindMessageInfo msg, string receiverLst)
        {
            try
            {
                new ServiceManager().AppendRemindMessage(msg, string.IsNullOrWhiteSpace(receiverLst) ? new string[] { } : receiverLst.Split(','));
                // Returns JSON true on success; the catch returns the exception instead.
                return CrmJson(true);
            }
            catch (Exception exp)
            {
                return CrmJson(exp);
            }
        }

        #endregion

        #region 服务统计分析

        [HttpGet]
        public ActionResult ServiceStatistics()
        {
            return View();
        }

        #region 服务统计

        [HttpGet]
        public ActionResult ServiceProductOrderCastList()
        {
            return View();
        }

        /// <summary>
        /// Product totals for services matching the filter. The filter is passed as bound, with no
        /// paging arguments.
        /// </summary>
        [HttpGet, CrmHandleError]
        public ActionResult ProductOrderCastList(ServiceFilter filter)
        {
            try
            {
                return CrmJson(new ServiceManager().GetServiceProudctList(filter));
            }
            catch (Exception exp)
            {
                return CrmJson(exp);
            }
        }

        #endregion

        #region 统计详细

        [HttpGet]
        public ActionResult ServiceOrderCastDetailList()
        {
            return View();
        }

        /// <summary>
        /// Detail rows behind a statistic. type and typeId are passed to GetServiceDetailsList as
        /// they arrive, after paging defaults are filled in.
        /// </summary>
        public ActionResult CastDetailsList(ServiceFilter filter, string type, string typeId, int? pageIndex, int? pageSize)
        {
            try
            {
                SetDefaultPageIndex_Size(ref pageIndex, ref pageSize);
                return CrmJson(new ServiceManager().GetServiceDetailsList(filter, type, typeId, pageIndex.Value, pageSize.Value));
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }
        #endregion

        #region 导出
        /// <summary>
        /// Export setup page. It offers every list-layout field of template 1 as a column choice
        /// and passes AllowExportMaxPageCount from the system settings to the view.
        /// </summary>
        [HttpGet]
        public ActionResult ServiceDataExport(string typeId)
        {
            try
            {
                // Records for the view whether the customer module is valid for the current user.
                ViewBag.InterunitEnabled = ModuleValidateManager.Instance.IsValid(SoftWareMoudle.KH_Moudle, CurrentUserInfo.TypeID);
                ViewBag.typeId = typeId;

                var columns = new TemplateFieldManager().GetFieldList(new FieldTemplateListQueryFilter
                {
                    TemplateId = 1,
                    CobjectType = CrmBizObjectType.Service,
                    TemplateUsedType = FieldTemplateUsedType.ListUiUsed,
                    FieldType = FieldTemplateFieldType.All
                });
                ViewBag.AllowExportMaxPageCount = ConfigBuilder.Create<SystemConfigInfo>(true).AllowExportMaxPageCount;
                return View(columns);
            }
            catch (Exception exp)
            {
                return RedirectToErrorPage(exp.Message);
            }
        }
        /// <summary>
        /// Returns no action result. It answers by redirecting: to a download wrapper on success,
        /// or to a failure wrapper on error.
        /// </summary>
        [HttpPost, CrmHandleError]
        public void ServiceDataExportExe(string JSONFilter, List<string> columnName, DataExportType exportType, string typeId, int pageIndex, int pageSize)
        {
            try
            {
                Report rpt;
                // With a typeId, only that service is exported; otherwise the JSON filter and the
                // paging values select the rows. In both cases HTML is stripped from the table
                // before it becomes a report.
                if (!string.IsNullOrEmpty(typeId))
                { rpt = DataExportHelper.CreateReportFromDataTable(DataExportHelper.RemoveHtmlFromDt(new ServiceManager().GetExportData(typeId, columnName))); }
                else
                {
                    rpt = DataExportHelper.CreateReportFromDataTable(DataExportHelper.RemoveHtmlFromDt(new ServiceManager().GetAllExportData(columnName, JSONFilter, pageIndex, pageSize, 1)));
                }

                // The file is built in the requested format and named from a localized base name.
                // Passing false to Redirect keeps the response from ending at this call.
                Response.Redirect(DataExportHelper.SuccessUrlWrapin(DataExportHelper.GetDownloadFileDisplayName(exportType, Resources.UILang.ServiceManage.SERVICE_DATA_CSVNAME),
                    DataExportHelper.BuildReportFile(rpt, exportType)), false);
            }
            catch (System.Exception ex)
            {
                // On failure, the message and the referring page's path and query are wrapped into
                // the failure URL.
                Response.Redirect(DataExportHelper.FailedUrlWrapin(ex.Message, Request.UrlReferrer.PathAndQuery));
            }
        }



        #endregion

        #region 客服经理产品订单统计列表

        [HttpGet]
        public ActionResult ServiceInterunitOrderCastList()
        {

            return View();
        }
        /// <summary>
        /// Each statistics endpoint here follows the same pattern: create a ServiceManager, pass
        /// the filter, and wrap the result or the exception in CrmJson.
        /// </summary>
        [HttpGet, CrmHandleError]
        public ActionResult InterunitOrderCastList(ServiceFilter filter)
        {
            try
            {
                return CrmJson(new ServiceManager().GetServiceInterunitList(filter));
            }
            catch (Exception exp)
            {
                return CrmJson(exp);
            }
        }
        #endregion

        #region 服务人商机统计(已取消) 

        [HttpGet]
        public ActionResult ServicerOrderCastList()
        {
            return View();
        }
        [CrmHandleError, HttpGet]
        public ActionResult ExectorOrderCastList(ServiceFilter filter)
        {
            try
            {
                return CrmJson(new ServiceManager().GetServiceExcutorList(filter));
            }
            catch (Exception exp)
            {
                return CrmJson(exp);
            }
        }

        #endregion

        #endregion

        #region 服务选择统计

        [CrmHandleError, HttpGet]
        public ActionResult ServiceSelectStatistics(ServiceFilter filter, int? pageIndex, int? pageSize)
        {
            try
            {
                // Unlike GetServiceDataList, the paging defaults are filled inside the try, so a
                // failure in that call is also caught and returned as JSON.
                SetDefaultPageIndex_Size(ref pageIndex, ref pageSize);
                return CrmJson(new ServiceManager().GetServiceStatisticsList(filter, pageIndex.Value, pageSize.Value));
            }
            catch (Exception exp)
            {
                return CrmJson(exp);
            }
        }

        /// <summary>
        /// 合计
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult ServiceSelectStatistics_ColTotal(ServiceFilter filter)
        {
            try
            {
                // The totals query returns a table, and the total is read from its first cell.
                DataTable dt = new ServiceManager().GetServiceStatisticsList_ColTotal(filter);

                // Only row 0, column 0 is read. An empty table makes the indexer throw, and the
                // catch sends that exception back as JSON.
                object val = dt.Rows[0][0];

                // The value is wrapped in an anonymous object, so the JSON has a single property
                // named val.
                return CrmJson(new { val });
            }
            catch (Exception exp)
            {
                return CrmJson(exp);
            }
        }


        #endregion

        #region 服务流程状态操作     
       
        [HttpGet]
        public ActionResult ServiceProecssStateOperation(int? val)
        {          
            try
            {             
                // No value means add. A value means edit of the flow-state item with that id,
                // converted to a string for EnumManager.
                if (!val.HasValue)
                {
                    ViewBag.Action = "add";
                    return View();
                }
                ViewBag.Action = "edit";
                ViewBag.ID = val.Value;
                return View(new EnumManager(EnumType.ServiceFlowState, CurrentUserInfo).GetItem(val.Value.ToString()));
            }
            catch (Exception exp)
            {
                return RedirectToErrorPage(exp.Message);
            }
        }

        [HttpPost, CrmHandleError]
        public ActionResult ServiceProecssStateOperation(EnumItemInfo<EnumType> item) 
        {
            try
            {
                // Replaces any bound Params with a new dictionary that holds only Color, read
                // straight from the posted form. A missing Color field is stored as null.
                item.Params = new Dictionary<string, string>();
                item.Params.Add("Color", Request.Form["Color"]);
                // A blank ID adds a new flow state; otherwise the item with that ID is edited.
                if (string.IsNullOrWhiteSpace(item.ID))
                    new EnumManager(EnumType.ServiceFlowState, CurrentUserInfo).Add(item);
                else
                    new EnumManager(EnumType.ServiceFlowState, CurrentUserInfo).Edit(item);
                return CrmJson("OK");
            }
            catch (Exception exp)
            {
                return CrmJson(exp);
            }
        }

        #endregion

        #region 服务管理参数设置

        /// <summary>
        /// 服务管理参数设置
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult ServiceParameterSetting()
        {
            try
            {
                // Shows the current service configuration. Its FormEnable value switches the
                // detail and add/edit pages to form mode.
                return View(ConfigBuilder.Create<ServiceConfigInfo>(true));
            }
            catch (Exception exp)
            {
                return RedirectToErrorPage(exp.Message);
            }
        }

        /// <summary>
        ///  保存服务管理参数
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        [HttpPost, CrmHandleError]
        public ActionResult ServiceParameterSetting(ServiceConfigInfo config)
        {
            try
            {
                // Stores the bound configuration through ConfigUpdater and returns OK. Any failure
                // is returned as JSON.
                ConfigUpdater.SaveToDatabase<ServiceConfigInfo>(config);
                return CrmJson("OK");
            }
            catch (Exception exp)
            {
                return CrmJson(exp);
            }
        }
        #endregion

        #region 动态标签
        [HttpGet]
        public ActionResult TemplateSetting(int templateid = 1)
        {
            try
            {
              
                // templateid is only placed in ViewBag; the field list below is read with template
                // 1.
                ViewBag.TemplateId = templateid;
                ViewBag.CoObject = CrmBizObjectType.Service;
                ViewBag.EnabledKH = ProductModules.ModuleValidateManager.Instance.IsValid(SoftWareMoudle.KH_Moudle, CurrentUserInfo.TypeID);
                var tmManager = new TemplateFieldManager();
                var models = tmManager.GetFieldList(new FieldTemplateListQueryFilter()
                {
                    CobjectType = CrmBizObjectType.Service,
                    FieldType = FieldTemplateFieldType.All,
                    TemplateId = 1,
                    TemplateUsedType = FieldTemplateUsedType.ListUiUsed
                    
                }
                );
                // Renders the shared ObjectTemplateSetting view with the list-layout fields of the
                // service object type.
                return View("ObjectTemplateSetting", models);
            }
            catch (Exception exp)
            {
                return RedirectToErrorPage(exp.Message);
            }
        }
        #endregion


        #endregion

        #region 客服经理产品订单统计列表
        /// <summary>
        /// 客服经理产品订单统计列表
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult coServiceDetails(string typeId)
        {
            try
            { 
                ViewBag.TypeID = typeId;
                // Both lists come from the customer configuration. GetCoObjectTypes is called with
                // true for the checked set and with false for the full set.
                CustomerConfigInfo item = ConfigBuilder.Create<CustomerConfigInfo>(true);
                  ViewBag.CheckedCoObjectTypes = item.GetCoObjectTypes(true);
                ViewBag.AllCoObjectTypes = item.GetCoObjectTypes(false);
                 return View();
            }
            catch (Exception exp)
            {
                return RedirectToErrorPage(exp.Message);
            }
        }
        #endregion

        #region 服务流程详细
        [HttpGet]
        public ActionResult ProcessDetails(string typeId)
        {
            try
            {
                // Without an id, the view renders with no process, attachment or field data.
                if (!string.IsNullOrEmpty(typeId))
                {
                    ViewBag.AnnexList = new AnnexManager().GetList(new AnnexFilter { CobjectType = CrmBizObjectType.Service, CobjectTypeID = typeId });
                    // A single process is read here with GetServiceProcess, while the detail pages
                    // load the whole list with GetServiceProcessList.
                    ViewBag.ServiceProcess = new ServiceManager().GetServiceProcess(typeId);

                    var fields = new TemplateFieldManager().GetFieldList(new FieldTemplateListQueryFilter()
                    {
                        CobjectType = CrmBizObjectType.Service,
                        TemplateUsedType = FieldTemplateUsedType.DetailsUiUsed
                    });

                    ViewBag.processField = fields;
                }

                return View();
            }
            catch (Exception exp)
            {
                return RedirectToErrorPage(exp.Message);
            }
        }
        #endregion

        #region 服务提醒详细
        [HttpGet]
        public ActionResult ReminDetail(string typeId)
        {
            try
            {
                if (!string.IsNullOrEmpty(typeId))
                {
                    // Loads the reminder by this id and joins the names of its receivers with a
                    // full-width semicolon.
                    ViewBag.Remin = new ServiceManager().GetServiceRemindMsg(typeId);
                    var Name = "";
                    var result = new ServiceManagerDAL().SelectServiceReceivers(typeId);
                    if (result != null && result.Rows.Count > 0)
                    {
                        foreach (DataRow row in result.Rows)
                        {
                            // Each name is followed by the separator. For example, rows A and B
                            // build "A；B；", and the Trim below drops the trailing separator to
                            // give "A；B".
                            Name += row["Name"].ToString() + "；";
                        }

                    }
                    // With no receivers, Name stays an empty string.
                    ViewBag.Name = Name.Trim(new char[] { '；' });
                }

                return View();
            }
            catch (Exception exp)
            {
                return RedirectToErrorPage(exp.Message);
            }
        }
        #endregion

        #region 服务序列号
        [HttpGet]
        public ActionResult SerialNumberIndex()
        {
            // The configured product type decides access. No type configured, or any of the types
            // listed below, leads to the error page before the version check runs.
            var _system = ConfigBuilder.Create<SystemConfigInfo>(true);
            if (_system.GraspProductType == GraspProductType.None)
            {
                return RedirectToErrorPage("1、请到【系统向导】->【系统参数】->【数据同步】下设置同步连接参数后再操作；<br />2、请在闪电图标里配置财务数据库连接地址；<br/>3、序列号查询只支持辉煌Ⅱ V10.11及以上的版本。");
            }
            else if (_system.GraspProductType == GraspProductType.GraspV71 || _system.GraspProductType == GraspProductType.GraspV8)
            {
                return RedirectToErrorPage("对不起，当前版本不支持序列号查询，只支持辉煌Ⅱ V10.11及以上的版本。");
            }
            else if (_system.GraspProductType == GraspProductType.GraspⅡStandard || _system.GraspProductType == GraspProductType.GraspⅡLite || _system.GraspProductType == GraspProductType.GraspC)
            {
                return RedirectToErrorPage("对不起，当前版本不支持序列号查询，只支持辉煌Ⅱ V10.11及以上的版本。");
            }

            // The product version is queried only for types that pass the checks above. A failed
            // version check ends on the same error page.
            var snQuery = new SerialNumberQuery();
            bool ok = snQuery.ProductVerIsOK();
            if (!ok)
            {
                return RedirectToErrorPage("对不起，当前版本不支持序列号查询，只支持辉煌Ⅱ V10.11及以上的版本。");
            }


            return View();
        }

        [HttpPost, CrmHandleError]
        public ActionResult SerialNumberDataList(SerialNumberFilter filter)
        {
            try
            {
                var _system = ConfigBuilder.Create<SystemConfigInfo>(true);
                // Data is returned for only one product type; any other configured type gets the
                // string NO as JSON.
                if (_system.GraspProductType == GraspProductType.GraspⅡ)
                {
                    var result = new SerialNumberQuery().GetSerialNumberList(filter, GraspProductType.GraspⅡ);
                    return CrmJson(result);
                }
                return CrmJson("NO");
            }
            catch (Exception exp)
            {
                return CrmJson(exp);
            }
        }
        #endregion
    }
}
