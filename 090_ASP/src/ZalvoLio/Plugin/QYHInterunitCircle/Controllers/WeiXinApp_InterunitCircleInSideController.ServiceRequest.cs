/*
 * Three actions of the inside WeChat app prepare the service-request views: the list page, the
 * fill-in or edit page and the dispatch page. Each first calls UserExists and stops with a null
 * result when it fails. It then puts the URLs and settings its view needs into ViewBag and reads
 * request data through a ServiceRequestManager built on CurrentUserInfo. Any exception becomes a
 * redirect to the error page with the exception message. The list action loads no rows itself; it
 * only normalizes the filter and hands it to the view.
 */
using ZalvoLio.Model;
using ZalvoLio.Plugin.LorleVik;
using ZalvoLio.Plugin.TaldaTro;
using ZalvoLio.PubBusiness.CommonBusiness;
using ZalvoLio.PubBusiness.Configuration;
using ZalvoLio.WeiXinWeb;
using System;
using System.Web.Mvc;

namespace ZalvoLio.Plugin.QYHInterunitCircle.Controllers
{
    /// <summary>
    /// 企业内往来互动（微信应用）：服务请求的填写与派单页
    /// </summary>
    public partial class WeiXinApp_InterunitCircleInSideController : CRMWeiXinAppBaseController
    {
        /// <summary>
        /// 服务请求（ServiceRequestOperate 保存后回到的列表页；与 WeiXinApp_InterunitCircleOutSide/ServiceRequest 同一视图，列表由 ServiceRequestDataList 取）
        /// </summary>
        public ActionResult ServiceRequest(ServiceRequestFilter filter)
        {
            try
            {
                if (!UserExists())
                {
                    // A null action result makes MVC send an empty response, so no view is
                    // rendered when UserExists fails.
                    return null;
                }

                ViewBag.AppKey = AppKey;
                ViewBag.OperateServiceRequestUrl = GetWeiXinUrl("ServiceRequestOperate");
                ViewBag.ServiceRequestDetailUrl = GetWeiXinUrl("ServiceRequestDetail");

                // Missing bounds default to the last three months ending now: with neither given,
                // StartTime becomes now minus 3 months and EndTime becomes now.
                filter.StartTime = filter.StartTime == null ? DateTime.Now.AddMonths(-3) : filter.StartTime;
                filter.EndTime = filter.EndTime == null ? DateTime.Now : filter.EndTime;
                // 0, the int value when the request omits the field, becomes 1, so the view starts
                // on the first page.
                filter.LastPageIndex = filter.LastPageIndex == 0 ? 1 : filter.LastPageIndex;
                // The type name is URL-decoded before the view sees it; text without escapes
                // passes through unchanged.
                filter.QuestionStyleTypeName = Server.UrlDecode(filter.QuestionStyleTypeName);

                // A null from GetServiceRequestRightInfo is replaced by an empty
                // ServiceRequestRightInfo, so the view never reads properties of null.
                ViewBag.ServiceRequestRight = new ServiceRequestManager(CurrentUserInfo)
                    .GetServiceRequestRightInfo(CurrentUserInfo.TypeID, InterunitCircleRightObjectType.User) ?? new ServiceRequestRightInfo();
                ViewBag.CurrentUserIsInSide = CurrentUserInfo.IsInSide;

                return View(filter);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 服务请求信息（与 WeiXinApp_InterunitCircleOutSide/ServiceRequestOperate 同一视图；外部人员的控制器不让内部人员进入，保存在 Plug_QYHInterunitCircle/SaveServiceRequest）
        /// </summary>
        public ActionResult ServiceRequestOperate(int serviceRequestId = 0)
        {
            try
            {
                if (!UserExists())
                {
                    return null;
                }

                ViewBag.AppKey = AppKey;
                ViewBag.IsInSide = CurrentUserInfo.IsInSide;
                ViewBag.ServiceRequestListUrl = GetWeiXinUrl("ServiceRequest");
                ViewBag.MapKey = System.Configuration.ConfigurationManager.AppSettings["BaiDuMapKey"];

                ServiceRequestInfo info = new ServiceRequestInfo();
                // Id 0, the default, means a new request: the empty info is shown and nothing is
                // looked up.
                if (serviceRequestId > 0)
                {
                    info = new ServiceRequestManager(CurrentUserInfo).GetServiceRequestInfo(serviceRequestId);
                    // When InterunitProductId is 0, the ProductName shown in the view is taken
                    // from ExtendProductName.
                    if (info.InterunitProductId == 0)
                    {
                        info.ProductName = info.ExtendProductName;
                    }
                }
                // Attachments are listed for the ServiceRequest object type and the id as text, so
                // a new request queries with "0".
                ViewBag.AnnnexList = new AnnexManager(CurrentUserInfo).GetList(new AnnexFilter()
                {
                    CobjectType = CrmBizObjectType.ServiceRequest,
                    CobjectTypeID = serviceRequestId.ToString()
                });

                return View(info);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 服务请求派单（派单结果在 Plug_QYHInterunitCircle/DistributionResult，完善产品在 Plug_QYHInterunitCircle/UpdateInterunitProduct）
        /// </summary>
        public ActionResult ServiceRequestDistributionOperate(int serviceRequestId)
        {
            try
            {
                if (!UserExists())
                {
                    return null;
                }

                ViewBag.AllowUpdateProduct = SystemConfigManager.Create<ServiceRequestConfigInfo>(true).ServiceRequestIsUpdateProduct;
                ViewBag.ServiceRequestDetailUrl = GetWeiXinUrl("ServiceRequestDetail");

                // Unlike ServiceRequestOperate, this reads the request through the overload that
                // takes an extra empty-string argument, and a missing request gets no special
                // handling here.
                return View(new ServiceRequestManager(CurrentUserInfo).GetServiceRequestInfo(serviceRequestId, ""));
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
    }
}
