/*
 * Adds picker endpoints to the shared controller, plus a paged search for tasks. Fees, activities,
 * services and price lists each get a GET action and a POST action. The GET action checks that the
 * module is enabled for the current user's type, works out from the user's operation right whether
 * an add entry should show, and puts the calling object's type, its ID and the single-select flag
 * into ViewBag for the view. The POST action URL-decodes the free-text filter fields, asks the
 * matching manager for one page of rows plus a total count, and returns the result through
 * CrmJson. On failure, GET actions redirect to the error page, while POST actions return the
 * exception through CrmJson.
 */
using ZalvoLio.BLL;
using ZalvoLio.Frame;
using ZalvoLio.Frame.Const;
using ZalvoLio.Model;
using ZalvoLio.ProductModules;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using System;
using System.Web;
using System.Web.Mvc;


namespace ZalvoLio.Web.Controllers
{
    public partial class CommonController : CrmBaseController
    {

        /// <summary>
        /// 检索co关联的任务
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="PageIndex"></param>
        /// <param name="PageSize"></param>
        /// <returns></returns>
        [HttpPost]
        [CrmHandleError]
        public ActionResult MyTaskSearch(MyTaskFilter filter, int PageIndex, int PageSize)
        {
            try
            {
                // Keywords arrive URL-encoded, so "a%20b" becomes "a b". Null or blank keywords
                // are skipped and reach the manager unchanged.
                if (!string.IsNullOrWhiteSpace(filter.Keywords))
                {
                    filter.Keywords = Server.UrlDecode(filter.Keywords);
                }
                // PageIndex and PageSize go to the manager unchecked. The result carries both the
                // page of rows and the total count, so the client can page through results.
                ListAndTotalCount<MyTaskBaseInfo> result = new MyTaskManager().GetCoMyTaskList(filter, PageIndex, PageSize);

                return CrmJson(result);
            }
            catch (Exception ex)
            {
                // Exceptions are not rethrown here. The caller gets a JSON body whether the search
                // succeeds or fails.
                return CrmJson(ex);
            }
        }

        #region 货款选择
        /// <summary>
        /// 货款选择界面加载
        /// </summary>
        /// <param name="objectA">CRM对象类型</param>
        /// <param name="objectATypeId">关联对象ID</param>
        /// <param name="isSingle">是否单选</param>
        /// <returns>视图</returns>
        [HttpGet]
        public ActionResult CoFeeSelectIndex(CrmBizObjectType objectA,string objectATypeId,bool isSingle)
        {
            // Any failure, including a disabled module, sends the user to the error page rather
            // than rendering a partial view.
            try
            {
                //检查模块可用
                if (!ModuleValidateManager.Instance.IsValid(SoftWareMoudle.货款, this.CurrentUserInfo.TypeID))
                {
                    // The throw is caught just below, so a disabled fee module becomes an
                    // error-page redirect showing this localized message.
                    throw new BusinessException(UILang.Base.CRMVersion_DisabledFeeModule);
                }

                RightManager rightManager = new RightManager();

                // The right for the fee module is read with an empty second argument. The result
                // is a flags value, which is tested below.
                OperationRightType right = rightManager.GetOperationRight(RightModuleOpType.SaleFee, "");

                // Rights are bit flags, so only the Add bit is tested. For example, Add|EditSelf still
                // gives true, while EditSelf alone gives false.
                ViewBag.AddFee = (right & OperationRightType.Add) == OperationRightType.Add;//添加货款 权限
                // The enum goes to the view as its integer value rather than its name.
                ViewBag.CoObjectType = (int)objectA;
                // A null or whitespace ID is normalised to an empty string, so the view never gets
                // null here.
                ViewBag.CoObjectTypeId = string.IsNullOrWhiteSpace(objectATypeId) ? string.Empty : objectATypeId;
                ViewBag.IsSingle = isSingle;

                return View();
            }
            catch (Exception ex)
            {
                // Only the message reaches the error page. The exception object and its stack are
                // not passed along.
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 货款检索
        /// </summary>
        /// <param name="filter">货款查询条件</param>
        /// <returns>货款列表</returns>
        [CrmHandleError]
        [HttpPost]
        public ActionResult CoFeeSelectSearch(FeeSearchFilter filter, int PageIndex, int PageSize)
        {
            try
            {

                // Keywords and CreatorName are each decoded on their own, so either one may be
                // blank while the other is still decoded.
                if (!string.IsNullOrWhiteSpace(filter.Keywords))
                {
                    filter.Keywords = Server.UrlDecode(filter.Keywords);
                }

                if (!string.IsNullOrWhiteSpace(filter.CreatorName))
                {
                    filter.CreatorName = Server.UrlDecode(filter.CreatorName);
                }

                // The fourth argument is always an empty string from this action. Only the filter
                // and paging come from the request.
                ListAndTotalCount<FeeInfo> result = new FeeManager().GetCoFeeList(filter, PageIndex, PageSize,string.Empty);

                return CrmJson(result);

            }
            catch (Exception ex)
            {
                // As in the other searches, errors are returned as JSON instead of being thrown.
                return CrmJson(ex);
            }


        }
        #endregion



        #region 活动选择

        /// <summary>
        /// 活动选择界面加载
        /// </summary>
        /// <param name="objectA">关联委托单据类型</param>
        /// <param name="objectATypeId">关联委托单据ID</param>
        /// <param name="isSingle">是否是单选</param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult CoActivitySelectIndex(CrmBizObjectType objectA,string objectATypeId,bool isSingle)
        {
            try
            {
                //检查模块可用
                if (!ModuleValidateManager.Instance.IsValid(SoftWareMoudle.活动, this.CurrentUserInfo.TypeID))
                {
                    // This follows the same pattern as the fee picker, but checks the activity
                    // module and uses its own localized message.
                    throw new BusinessException(UILang.Base.CRMVersion_DisabledActivityModule);
                }

                RightManager rightManager = new RightManager();

                // The add-activity flag comes from the SaleActivity right, not from the fee or
                // service rights.
                OperationRightType rightActivity = rightManager.GetOperationRight(RightModuleOpType.SaleActivity, "");

                // Shows the add-activity entry only when the Add bit is present in the activity
                // right.
                ViewBag.AddActivity = (rightActivity & OperationRightType.Add) == OperationRightType.Add;//添加活动权限
                // These three ViewBag values match the ones set by the other pickers, so the views
                // receive the same calling-object context.
                ViewBag.CoObjectType = (int)objectA;
                ViewBag.CoObjectTypeId = string.IsNullOrWhiteSpace(objectATypeId) ? string.Empty : objectATypeId;
                ViewBag.IsSingle = isSingle;

                return View();
            }
            catch (Exception ex)
            {
                // A disabled module or a failed rights lookup both end in a redirect carrying the
                // exception message.
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 活动检索
        /// </summary>
        /// <param name="filter">相关活动查询</param>
        /// <returns></returns>
        [CrmHandleError]
        [HttpPost]
        public ActionResult CoActivitySelectSearch(ActivityAllFilter filter, int PageIndex, int PageSize)
        {
            try
            {
                // This filter keeps its keyword text in ChvKeywords. Only a non-blank value is
                // decoded.
                if (!string.IsNullOrWhiteSpace(filter.ChvKeywords))
                {
                    filter.ChvKeywords = Server.UrlDecode(filter.ChvKeywords);
                }
                // The activity manager applies the filter and paging, and returns rows with a
                // total count.
                ListAndTotalCount<ActivityInfo> result = new ActivityManager().GetCoActivityList(filter, PageIndex, PageSize);

                return CrmJson(result);

            }
            catch (Exception ex)
            {
                // The exception is returned as JSON so the picker's search call always gets a
                // response.
                return CrmJson(ex);
            }


        }

        #endregion

        #region 服务选择

        /// <summary>
        /// 服务选择界面加载
        /// </summary>
        /// <param name="objectA">CRM对象类型</param>
        /// <param name="isSingle">是否单选</param>
        /// <returns>视图</returns>
        [HttpGet]
        public ActionResult CoServiceSelectIndex(CrmBizObjectType objectA,string objectATypeId,bool isSingle)
        {
            try
            {
                //检查模块可用
                if (!ModuleValidateManager.Instance.IsValid(SoftWareMoudle.服务, this.CurrentUserInfo.TypeID))
                {
                    // When the service module is not enabled for the current user's type, the
                    // action stops before any rights lookup.
                    throw new BusinessException(UILang.Base.CRMVersion_DisabledServiceModule);
                }
                
                RightManager rightManager = new RightManager();

                // The add-service flag is based on the SaleService right. Like the other pickers,
                // only the Add bit matters.
                OperationRightType right = rightManager.GetOperationRight(RightModuleOpType.SaleService, "");

                ViewBag.AddService = (right & OperationRightType.Add) == OperationRightType.Add;//添加服务权限
                ViewBag.CoObjectType = (int)objectA;
                // Blank IDs become an empty string, as in the other picker views.
                ViewBag.CoObjectTypeId = string.IsNullOrWhiteSpace(objectATypeId) ? string.Empty : objectATypeId;
                ViewBag.IsSingle = isSingle;

                return View();
            }
            catch (Exception ex)
            {
                // Errors leave the page through the error redirect, never through a JSON response.
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 服务检索
        /// </summary>
        /// <param name="filter">过滤条件</param>
        /// <returns>查询结果集</returns>
        [CrmHandleError]
        [HttpPost]
        public ActionResult CoServiceSelectSearch(ServiceFilter filter, int PageIndex, int PageSize)
        {
            try
            {
                // The service filter's search text is in Key, and it is decoded only when it is
                // not blank.
                if (!string.IsNullOrWhiteSpace(filter.Key))
                {
                    filter.Key = Server.UrlDecode(filter.Key);
                }

                // ServiceInfo is qualified with ZalvoLio.Model, so the model namespace's type is
                // the one used in the result.
                ListAndTotalCount<ZalvoLio.Model.ServiceInfo> result = new ServiceManager().GetCoService(filter, PageIndex, PageSize);

                return CrmJson(result);
            }
            catch (Exception ex)
            {
                // Search failures are reported to the client as JSON.
                return CrmJson(ex);
            }
        }

        #endregion

        #region 价目表选择

        /// <summary>
        /// 价目表选择界面加载
        /// </summary>
        /// <param name="objectA">CRM对象类型</param>
        /// <param name="isSingle">是否单选</param>
        /// <returns>视图</returns>
        [HttpGet]
        public ActionResult CoPriceSelectIndex(CrmBizObjectType objectA,string objectATypeId,bool isSingle)
        {
            try
            {
                //检查模块可用
                if (!ModuleValidateManager.Instance.IsValid(SoftWareMoudle.价目表, this.CurrentUserInfo.TypeID))
                {
                    // When the price-list module is unavailable, the action throws its own
                    // localized message into the catch below.
                    throw new BusinessException(UILang.Base.CRMVersion_DisabledPriceModule);
                }
                
                RightManager rightManager = new RightManager();

                // The add-price flag is read from the IndustryExpert right module.
                OperationRightType right = rightManager.GetOperationRight(RightModuleOpType.IndustryExpert, "");

                // Same Add-bit test as the other pickers. Other bits in the price right do not
                // affect this flag.
                ViewBag.AddPrice = (right & OperationRightType.Add) == OperationRightType.Add;//添加价目表 权限
                ViewBag.CoObjectType = (int)objectA;
                ViewBag.CoObjectTypeId = string.IsNullOrWhiteSpace(objectATypeId) ? string.Empty : objectATypeId;
                // The single-select flag goes to the view unchanged.
                ViewBag.IsSingle = isSingle;

                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 价目表检索
        /// </summary>
        /// <param name="filter">过滤条件</param>
        /// <returns>查询结果集</returns>
        [HttpPost]
        [CrmHandleError]
        public ActionResult CoPriceSelectSearch(PriceMineFilter filter, int PageIndex, int PageSize)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(filter.ChvKeywords))
                {
                    filter.ChvKeywords = Server.UrlDecode(filter.ChvKeywords);
                }
                // ChvEmployeeTypeID is URL-decoded in the same way as the keywords, whenever it is
                // not blank.
                if (!string.IsNullOrWhiteSpace(filter.ChvEmployeeTypeID))
                {
                    filter.ChvEmployeeTypeID = Server.UrlDecode(filter.ChvEmployeeTypeID);
                }

                // The price manager receives the decoded filter together with the unchecked paging
                // values.
                ListAndTotalCount<PriceInfo> result = new PriceManager().GetCoPriceList(filter, PageIndex, PageSize);

                return CrmJson(result);
            }
            catch (Exception ex)
            {
                // Failures are returned as JSON here as well, so every search in this file reports
                // errors in the same way.
                return CrmJson(ex);
            }
        }

        #endregion

    }
}
