/*
 * Serves the back-office pages for approving circle articles, picking employee types and managing
 * circle customer types. It also serves service requests as a list, on a map and in the diagnosis
 * form. Page actions fill ViewBag and return a view, while GetServiceRequestList returns JSON.
 * Every action except CircleEmployeeStyle catches exceptions: pages redirect to the error page,
 * and the JSON action returns the exception through CrmJson. Data comes through managers built
 * from CurrentUserInfo.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Web.Mvc;
using ZalvoLio.Business.BBS;
using ZalvoLio.Model;
using ZalvoLio.Plugin.LorleVik;
using ZalvoLio.Plugin.TaldaTro;
using ZalvoLio.PubBusiness.Configuration;
using ZalvoLio.Web;

namespace ZalvoLio.Plugin.QYHInterunitCircle.Controllers
{
    /// <summary>
    /// 圈圈文章审批、职员类型选择、客户圈客户类型，服务请求列表、地图与诊断处理
    /// </summary>
    public partial class Plug_QYHInterunitCircleController : CrmBaseController
    {
        #region 圈圈文章审批

        /// <summary>
        /// 文章审批：查看范围，保存到 WeiXinApp_CompanyPlatform/EditCircleNewsSave 并给可查看的人发微信消息
        /// </summary>
        [HttpGet]
        public ActionResult CircleApprovalOperation(string typeId)
        {
            try
            {
                BBsTopicManager mgr = new BBsTopicManager(CurrentUserInfo);
                // The topic is fetched by its id. An empty or missing list is treated as a deleted
                // article.
                ListAndTotalCount<BbsTopicInfo> data = mgr.GetTopicInfo(typeId, true, 1, 10);

                if (data == null || data.List == null || data.List.Count == 0)
                    return RedirectToErrorPage("没有找到对应文章，可能被删除。");

                // Only the entry whose TypeID equals the requested id is used, and GetModel adds
                // its viewing scope before it reaches the view.
                BbsTopicInfo info = data.List.Find(p => p.TypeID == typeId);
                GetModel(mgr, info);
                ViewBag.TopicInfo = info;

                //微信消息：圈子成员的应用，点开是文章详情
                ViewBag.AppKey = WeiXinAppKeyName.WeiXinApp_InterunitCircleOutSide;
                ViewBag.AppName = AppName.ToString();
                // The detail link points at the DayNewsDetail action of WeiXinApp_DayNews under
                // the current AppName.
                ViewBag.NewsDetailUrl = WeiXinWeb.CRMWeiXinBaseController.GetWeiXinUrl(AppName.ToString(), "DayNewsDetail", "WeiXinApp_DayNews");
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 选择职员类型（查看范围）
        /// </summary>
        [HttpGet]
        public ActionResult SelectEmployeeStyleList()
        {
            try
            {
                // The view receives the employee types returned by the manager as the choices for
                // the viewing scope.
                return View(new BBsTopicManager(CurrentUserInfo).GetEmployeeStyle());
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        #endregion

        /// <summary>
        /// 客户圈客户类型管理
        /// </summary>
        [HttpGet]
        public ActionResult CircleEmployeeStyle()
        {
            return View();
        }

        #region 服务请求列表

        /// <summary>
        /// 服务请求列表
        /// </summary>
        [HttpGet]
        public ActionResult ServiceRequestList()
        {
            try
            {
                ViewBag.ServiceRequestConfig = SystemConfigManager.Create<ServiceRequestConfigInfo>(true);
                ViewBag.CurrentUser = CurrentUserInfo.TypeID;
                ServiceRequestRightInfo serviceRequestRight = new ServiceRequestManager(CurrentUserInfo).GetServiceRequestRightInfo(CurrentUserInfo.TypeID, InterunitCircleRightObjectType.User);
                // Without a rights record the view still gets an empty rights object, so it never
                // has to handle null.
                if (serviceRequestRight == null)
                {
                    serviceRequestRight = new ServiceRequestRightInfo();
                }
                ViewBag.ServiceRequestRight = serviceRequestRight;
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 服务请求列表数据
        /// </summary>
        public ActionResult GetServiceRequestList(ServiceRequestFilter filter)
        {
            try
            {
                // CurrentTypeId is always overwritten with the signed-in user, whatever value the
                // request posted.
                filter.CurrentTypeId = CurrentUserInfo.TypeID;
                return CrmJson(new ServiceRequestManager(CurrentUserInfo).GetServiceRequestList(filter));
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// 附近的服务请求（地图）
        /// </summary>
        [HttpGet]
        public ActionResult ServiceRequestMap(int serviceRequestId, bool isMapOP = false)
        {
            try
            {
                ServiceRequestManager manager = new ServiceRequestManager(CurrentUserInfo);
                ServiceRequestInfo info = manager.GetServiceRequestInfo(serviceRequestId, "");
                ViewBag.ServiceRequest = info;
                // Nearby requests are searched around the chosen request's longitude and latitude.
                // The query runs at once with ToList before being stored for the view.
                ViewBag.NearList = manager.GetServiceRequestNearList(new ServiceRequestFilter
                {
                    Longitude = info.Longitude,
                    Latitude = info.Latitude,
                    CurrentTypeId = CurrentUserInfo.TypeID,
                    ServiceRequestId = serviceRequestId
                }).ToList();
                // The map key comes from the BaiDuMapKey app setting, and isMapOP is passed to the
                // view unchanged.
                ViewBag.MapKey = ConfigurationManager.AppSettings["BaiDuMapKey"].ToString();
                ViewBag.IsMapOP = isMapOP;
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 诊断与处理（保存到 SaveServiceRequestProgress）
        /// </summary>
        [HttpGet]
        public ActionResult ServiceRequestProgressOperate(int serviceRequestId)
        {
            try
            {
                ViewBag.ServiceRequestId = serviceRequestId;
                // The form starts with an empty annex list, since nothing has been attached yet.
                ViewBag.AnnexList = new List<AnnexInfo>();
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        #endregion
    }
}
