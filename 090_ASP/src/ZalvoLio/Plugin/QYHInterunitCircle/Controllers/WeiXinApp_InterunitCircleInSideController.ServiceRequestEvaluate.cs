/*
 * Serves the WeChat pages for rating a service request the user reported: one action renders the
 * rating form with the values its view needs, and the other loads an existing rating's details for
 * display; both send any exception's message to the error page.
 */
using ZalvoLio.Business.BBS;
using ZalvoLio.Business.InterunitManage;
using ZalvoLio.Business.Flow;
using ZalvoLio.Business.MyTask;
using ZalvoLio.Business.SystemManage;
using ZalvoLio.Common;
using ZalvoLio.Common.Web;
using ZalvoLio.Frame.Const;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.CommonBusiness;
using ZalvoLio.PubBusiness.CoObject;
using ZalvoLio.PubBusiness.Comment;
using ZalvoLio.PubBusiness.Message;
using ZalvoLio.PubBusiness.Template;
using ZalvoLio.Plugin.QYHInterunitCircleCommunicate;
using ZalvoLio.Plugin.LorleVik;
using ZalvoLio.Plugin.TaldaTro;
using ZalvoLio.WeiXinWeb;
using System;
using System.Web;
using System.Web.Mvc;

namespace ZalvoLio.Plugin.QYHInterunitCircle.Controllers
{
    /// <summary>
    /// 企业内企业通/在线服务——微信应用
    /// </summary>
    public partial class WeiXinApp_InterunitCircleInSideController : CRMWeiXinAppBaseController
    {
        #region 我提报的服务请求

        #region 评价

        /// <summary>
        /// 评价
        /// </summary>
        /// <param name="serviceRequestId">服务请求Id</param>
        public ActionResult ServiceRequestEvaluateOperate(int serviceRequestId)
        {
            try
            {
                // When no user is found the action returns null instead of a view, so nothing is
                // rendered.
                if (!UserExists())
                {
                    return null;
                }

                ViewBag.AppKey = AppKey;
                ViewBag.ServiceRequestId = serviceRequestId;
                // The detail page link is built with no route values; the view gets the request id
                // separately through ViewBag.
                ViewBag.ServiceRequestDetailUrl = GetWeiXinUrl("ServiceRequestDetail", null);

                return View();
            }
            catch (Exception ex)
            {
                // Any failure, including one inside UserExists, shows the error page with the
                // exception message.
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 评价详情
        /// </summary>
        /// <param name="serviceRequestId">服务请求Id</param>
        [HttpPost]
        [CrmHandleError]
        public ActionResult ServiceRequestEvaluateDetail(int serviceRequestId)
        {
            try
            {
                // The manager is scoped to the current user's info, and the loaded detail becomes
                // the view's model.
                var evaluateDetail = new ServiceRequestManager(CurrentUserInfo).GetServiceRequestEvaluateDetail(serviceRequestId);
                return View(evaluateDetail);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        #endregion

        #endregion
    }
}
