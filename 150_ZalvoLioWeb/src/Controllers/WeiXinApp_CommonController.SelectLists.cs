/*
 * Serves the WeChat enterprise app with selection lists (employees or many kinds of CRM records)
 * and HTML fragments for new detail rows. Every action first calls UserExists and returns null
 * when it fails, which MVC turns into an empty response. Paging and selection options go into
 * ViewBag, and the data from a business manager becomes the view model. SelectCrmObjectList maps
 * the incoming object type to a filter and manager for that type. GetAddProductHtml relies on
 * ServiceCommonFileds, which picks a template, loads its fields, removes those not shown on add
 * pages, renames product fields and sorts them.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using ZalvoLio.Common;
using ZalvoLio.Common.Util;
using ZalvoLio.Model;
using ZalvoLio.Business.BBS;
using ZalvoLio.Web.Models;
using ZalvoLio.Business.InterunitManage;
using ZalvoLio.Business.SalesManage;
using ZalvoLio.Business.ServiceManage;
using ZalvoLio.Business.Flow;
using ZalvoLio.Business.MyTask;
using ZalvoLio.Business.OA;
using ZalvoLio.PubBusiness.CommonBusiness;
using ZalvoLio.Business.SystemManage;
using ZalvoLio.PubBusiness.Dict;
using ZalvoLio.PubBusiness.Template;
using ZalvoLio.PubBusiness.TreeManage;

namespace ZalvoLio.Web.Controllers
{
    /// <summary>
    /// 微信企业号CRM系统通用控制器
    /// </summary>
    public partial class WeiXinApp_CommonController: ZalvoLio.WeiXinWeb.CRMWeiXinBaseController
    {
        /// <summary>
        /// 选择人员数据集合
        /// </summary>
        /// <param name="multiple">选择是否为多选</param>
        [HttpPost]
        public ActionResult SelectEmployeeList(EmployeeSearchFilter2 filter, bool multiple, SelectEmployeeType selectEmployeeType, CrmBizObjectType? crmBizObjectType=null,bool isContacts=false)
        {
            if (!UserExists()) { return null; }
            // PageIndex, PageSize and Multiple are copied to ViewBag straight from the request,
            // before the query runs, so the view shows exactly what was asked for.
            ViewBag.PageIndex = filter.PageIndex;
            ViewBag.PageSize = filter.PageSize;
            ViewBag.Multiple = multiple;
            // Keywords arrive URL-encoded and are decoded only when they contain non-whitespace
            // text; null or blank keywords pass through unchanged.
            if (!string.IsNullOrWhiteSpace(filter.Keywords))
            {
                filter.Keywords = Server.UrlDecode(filter.Keywords);
            }
            // The filter carries the signed-in user's TypeID into the employee query.
            filter.CurrentUserID = CurrentUserInfo.TypeID;
            List<EmployeeInfo> employeeList = new List<EmployeeInfo>();
            // The assessment-score case passes only Keywords and ExcludeIds to its manager, so the
            // paging and other filter fields have no effect on that query.
            if (selectEmployeeType == SelectEmployeeType.TasAssessScore)
            {
                TaskAssessScoreManager manager = new TaskAssessScoreManager(CurrentUserInfo);
                employeeList = manager.GetExamineeByOwnerList(false, filter.Keywords, filter.ExcludeIds);
            }
            else
            {
                EmployeeManager manager = new EmployeeManager(CurrentUserInfo);
                // The whole filter, including paging, goes to the manager. ViewBag.Total is read
                // from filter.TotalCount after this call, so the total must be on the filter by
                // the time the call returns.
                employeeList = manager.GetEmployeeListForCommonSelect(filter, false);
            }
            ViewBag.selectEmployeeType = selectEmployeeType;
            ViewBag.Total = filter.TotalCount;
            ViewBag.IsContacts = isContacts;
            return View(employeeList);
        }

        /// <summary>
        /// This action is not limited to POST. Each case copies the decoded keywords into a filter
        /// built for its type. In most cases ObjectB and ObjectBTypeID pass through to that filter,
        /// and an unsupported type throws. Each case returns the manager's result directly as the
        /// model of the same view.
        /// </summary>
        public ActionResult SelectCrmObjectList(CrmBizObjectType objectType, FilterBaseWithPager filter, bool multiple, string interunitTypeId,CrmBizObjectType? ObjectB,string ObjectBTypeID,string styleTypeId)
        {
            if (!UserExists()) { return null; }
            ViewBag.PageIndex = filter.PageIndex;
            ViewBag.PageSize = filter.PageSize;
            ViewBag.Multiple = multiple;
            if (!string.IsNullOrWhiteSpace(filter.Keywords))
            {
                filter.Keywords = Server.UrlDecode(filter.Keywords);
            }
            switch (objectType)
            {
                #region 我的任务
                case CrmBizObjectType.MyTask:
                    MyTaskFilter mytaskFilter = new MyTaskFilter();
                    mytaskFilter.Keywords = filter.Keywords;
                    // ObjectA is fixed to Task here, while ObjectB and its type id come from the
                    // request.
                    mytaskFilter.ObjectA = CrmBizObjectType.Task;
                    mytaskFilter.ObjectB = ObjectB;
                    mytaskFilter.ObjectBTypeID = ObjectBTypeID;
                    ZalvoLio.BLL.MyTaskManager mytaskManager = new ZalvoLio.BLL.MyTaskManager();
                    return View(mytaskManager.GetCoMyTaskList(mytaskFilter, filter.PageIndex, filter.PageSize));
                #endregion

                #region 日程
                case CrmBizObjectType.Schedule:
                    ScheduleFilter scheduleFilter = new ScheduleFilter();
                    scheduleFilter.Keywords = filter.Keywords;
                    scheduleFilter.ObjectB = ObjectB;
                    scheduleFilter.ObjectBTypeID = ObjectBTypeID;
                    ScheduleManager scheduleManager = new ScheduleManager(CurrentUserInfo);
                    return View(scheduleManager.GetCoScheduleList(scheduleFilter, filter.PageIndex, filter.PageSize));
                #endregion

                #region 往来单位
                case CrmBizObjectType.Interunit:
                    // Unlike most cases, paging is set on the filter itself rather than passed as
                    // separate arguments.
                    InterunitSearchFilter unitFilter = new InterunitSearchFilter();
                    unitFilter.Keywords = filter.Keywords;
                    unitFilter.PageIndex = filter.PageIndex;
                    unitFilter.PageSize = filter.PageSize;
                    InterunitManager unitManager = new InterunitManager(CurrentUserInfo);
                    return View(unitManager.GetCoInterunitList(unitFilter));
                #endregion

                #region 联系人
                case CrmBizObjectType.Contact:
                    LinkManSearchFilter linkmanFilter = new LinkManSearchFilter();
                    linkmanFilter.Keywords = filter.Keywords;
                    // Contacts are narrowed by interunitTypeId instead of ObjectB, and the manager
                    // gets a fixed 0 as its last argument.
                    linkmanFilter.InterunitTypeID = interunitTypeId;
                    LinkMananager linkManManager = new LinkMananager(CurrentUserInfo);
                    return View(linkManManager.GetLinkManList(linkmanFilter, filter.PageIndex, filter.PageSize, 0));
                #endregion

                #region 销售机会
                case CrmBizObjectType.Opportunity:
                    SalesTaskFilter salesTaskFilter = new SalesTaskFilter();
                    salesTaskFilter.Keywords = filter.Keywords;
                    salesTaskFilter.ObjectB = ObjectB;
                    salesTaskFilter.ObjectBTypeID = ObjectBTypeID;
                    return View(new SalesTaskManager(CurrentUserInfo).GetCoSalesTaskList(salesTaskFilter, filter.PageIndex, filter.PageSize));
                #endregion

                #region 销售沟通
                case CrmBizObjectType.SalesRegister:
                    ExchangeLogListFilter exchangeLogListFilter = new ExchangeLogListFilter();
                    exchangeLogListFilter.Keywords = filter.Keywords;
                    exchangeLogListFilter.ObjectB = ObjectB;
                    exchangeLogListFilter.ObjectBTypeID = ObjectBTypeID;
                    return View(new SalesRegisterManager(CurrentUserInfo).GetCoList(exchangeLogListFilter, filter.PageIndex, filter.PageSize));
                #endregion

                #region 服务单
                case CrmBizObjectType.Service:
                    ServiceFilter Servicefilter = new ServiceFilter();
                    // The service filter takes the keywords in its Key member rather than
                    // Keywords.
                    Servicefilter.Key = filter.Keywords;
                    Servicefilter.ObjectB = ObjectB;
                    Servicefilter.ObjectBTypeID = ObjectBTypeID;
                    return View(new ServiceManager(CurrentUserInfo).GetCoService(Servicefilter, filter.PageIndex, filter.PageSize));
                #endregion

                #region 活动
                case CrmBizObjectType.Activity:
                    ActivityAllFilter allfilter = new ActivityAllFilter()
                    {
                         ChvKeywords  = filter.Keywords,
                        ObjectB=ObjectB,
                        ObjectBTypeID=ObjectBTypeID
                    };
                    return View(new ZalvoLio.BLL.ActivityManager().GetCoActivityList(allfilter, filter.PageIndex, filter.PageSize));
                #endregion

                #region 费用支出
                case CrmBizObjectType.Fee:
                    FeeSearchFilter feefilter = new FeeSearchFilter();
                    feefilter.Keywords = filter.Keywords;
                    feefilter.ObjectB = ObjectB;
                    feefilter.ObjectBTypeID = ObjectBTypeID;
                    // Fees are listed newest first through the explicit "CreateDate DESC" order
                    // argument.
                    return View(new FeeManager(CurrentUserInfo).GetCoFeeList(feefilter, filter.PageIndex, filter.PageSize, "CreateDate DESC"));
                #endregion

                #region 采购申请
                case CrmBizObjectType.Price:
                    // The price filter gets only the keywords, so ObjectB and ObjectBTypeID are
                    // not applied to this list.
                    PriceMineFilter Pricefilter = new PriceMineFilter()
                    {
                        ChvKeywords =filter.Keywords
                    };
                    return View(new ZalvoLio.BLL.PriceManager().GetCoPriceList(Pricefilter, filter.PageIndex, filter.PageSize));
                #endregion

                #region 合同
                case CrmBizObjectType.Contract:
                    ContractSearchFilter contractsearch = new ContractSearchFilter();
                    contractsearch.Keywords = filter.Keywords;
                    contractsearch.ObjectB = ObjectB;
                    contractsearch.ObjectBTypeID = ObjectBTypeID;
                    return View(new ContractManager(CurrentUserInfo).GetCoContractList(contractsearch, filter.PageIndex, filter.PageSize));
                #endregion

                #region 审批单
                case CrmBizObjectType.WorkFlow:
                    // Workflow selection is limited to a one-month window ending now. A request
                    // made on 15 March covers 15 February to 15 March, with FlowId 0.
                    CoWorkFlowFilter workFilter = new CoWorkFlowFilter()
                    {
                        Keywords = filter.Keywords,
                        FlowId = 0,
                        BeginDate = DateTime.Now.AddMonths(-1),
                        EndDate = DateTime.Now
                    }; 
                    // The page size is fixed at 30 here, whatever filter.PageSize holds, although
                    // ViewBag.PageSize still shows the requested value.
                    var result = new WorkFlowManager(CurrentUserInfo).GetWorkFlowSelect(workFilter, filter.PageIndex, 30);
                    return View(result);
                #endregion

                #region 产品
                case CrmBizObjectType.Product:
                    // Products are filtered by styleTypeId, and an empty string is passed as the
                    // last argument.
                    ProductSearchFilter productFilter = new ProductSearchFilter()
                    {
                        Keywords = filter.Keywords,
                        StyleTypeId = styleTypeId
                    };
                    return View(new ProductManager(CurrentUserInfo).GetCoProductList(productFilter, filter.PageIndex, filter.PageSize, ""));
                #endregion

                #region 往来单位产品
                case CrmBizObjectType.InterunitProduct:
                    // Interunit products are filtered only by interunitTypeId and paging. Keywords
                    // are not passed on.
                    ListAndTotalCount<InterunitProductInfo> resultlList =
                        new InterunitManager(CurrentUserInfo).GetInterunitProductListAndTotal
                        (new InterunitProductFilter()
                        {
                            InterunitTypeId = interunitTypeId,
                            PageIndex = filter.PageIndex,
                            PageSize = filter.PageSize
                        });
                    return View(resultlList);
                #endregion

                default:
                    // Any object type without a case throws, so a new selectable type needs its
                    // own case here.
                    throw new Exception("不支持查询数据类型。");
            };
        }

        #region 子表新增，获取Html

        [HttpGet]
        public ActionResult GetAddProductHtml(CrmBizObjectType objectType, int rowId,string style)
        {
            // RowID lets the returned fragment identify the detail row the client is adding.
            // CoObject tells the view which parent object type the row belongs to.
            if (!UserExists()) { return null; }
            ViewBag.RowID = rowId;
            ViewBag.CoObject = objectType;
            // This list is only a placeholder; ServiceCommonFileds replaces it through the out
            // parameter, and it throws for types other than Service and Opportunity.
            List<ConstDefineCustomSettingInfo> detailFileds = new List<ConstDefineCustomSettingInfo>();
            ServiceCommonFileds(objectType, style, out  detailFileds);
            return View(detailFileds);
        }

        [HttpGet]
        public ActionResult GetAddServiceFeeHtml(int rowId)
        {
            if (!UserExists()) { return null; }
            ViewBag.RowID = rowId;
            // The fee-type choices come from the ServiceFeeType enum dictionary for the current
            // user. NullShowFirst is set for the view alongside them.
            ViewBag.ServiceFeeTypeList = new ZalvoLio.PubBusiness.Dict.EnumManager(EnumType.ServiceFeeType, CurrentUserInfo).GetList().List;
            ViewBag.NullShowFirst = true;
            return View();
        }

        /// <summary>
        /// 和模板有关的
        /// </summary>
        /// <param name="objectType"></param>
        /// <param name="style"></param>
        /// <param name="detailFileds"></param>
        private void ServiceCommonFileds(CrmBizObjectType objectType, string style, out List<ConstDefineCustomSettingInfo> detailFileds)
        {
            int templateID = 0;
            // The out parameter is assigned at the start, as C# requires, before the switch
            // replaces it.
            detailFileds = new List<ConstDefineCustomSettingInfo>();
            TemplateFieldManager manager = new TemplateFieldManager(CurrentUserInfo);
            switch (objectType)
            {
                case CrmBizObjectType.Service:
                    ServiceManager service = new ServiceManager(CurrentUserInfo);
                    // For service rows the template depends on the style argument, and fields are
                    // loaded for the WeChat-app add page type.
                    templateID = service.GetServiceTemplateID(style);
                    detailFileds = manager.GetDetailFiled(objectType, templateID, (int)PageType.AddWeiXinApp);
                    // The guard skips the removal when GetDetailFiled returns null or an empty
                    // list. In either case the result is still handed to SetProductFiledNames
                    // unchanged.
                    if (detailFileds != null && detailFileds.Count > 0)
                    {
                        // Fields whose IsShowInAdd equals PageType.None do not appear on add
                        // pages, so they are dropped before renaming and sorting.
                        detailFileds.RemoveAll(item => item.IsShowInAdd == (int)PageType.None);
                    }
                    detailFileds = service.SetProductFiledNames(detailFileds);
                    // The sort order comes from the service manager's comparison, applied in place
                    // to the list that SetProductFiledNames returned.
                    detailFileds.Sort(service.SortCoTempleate);
                    break;

                case CrmBizObjectType.Opportunity:
                    // Opportunity rows ignore style and always use the default CRM template for
                    // this object type, with fields for the CRM add page type.
                    templateID = new CRMSystemTemplateManager(CurrentUserInfo).GetDefaultTemplate(objectType).TempletID;
                    detailFileds = manager.GetDetailFiled(objectType, templateID, (int)PageType.CrmAdd);
                    if (detailFileds != null && detailFileds.Count > 0)
                    {
                        detailFileds.RemoveAll(item => item.IsShowInAdd == (int)PageType.None);
                    }
                    SalesTaskManager salesManager = new SalesTaskManager(CurrentUserInfo);
                    detailFileds = salesManager.SetProductFiledNames(detailFileds);
                    // Sorting uses the sales task manager's comparison, matching the service case
                    // but with its own ordering rules.
                    detailFileds.Sort(salesManager.SortCoTempleate);
                    break;

                // Only service and opportunity detail rows are supported; any other type throws,
                // which GetAddProductHtml does not catch.
                default: throw new Exception("不支持子表类型。");
            }
        }

        #endregion 
    }
}
