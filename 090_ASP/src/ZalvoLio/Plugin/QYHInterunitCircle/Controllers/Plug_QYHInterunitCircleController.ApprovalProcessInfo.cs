/*
 * Renders the approval-process page for one registration. The register id and checked status go
 * into ViewBag, and refuse reasons are fetched for the current user and passed to the view as its
 * model. Any exception returns JSON instead of the view.
 */
using ZalvoLio.Business.MyTask;
using ZalvoLio.Frame;
using ZalvoLio.Frame.WeixinQYH;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.CoObject;
using ZalvoLio.Web;
using ZalvoLio.Plugin.LorleVik;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;

namespace ZalvoLio.Plugin.QYHInterunitCircle.Controllers
{
    public partial class Plug_QYHInterunitCircleController : CrmBaseController
    {
        #region 4.0 自定义审批流审批过程显示

        /// <summary>
        /// 调派返回原因列表
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult ApprovalProcessInfo(string registerId, CheckedStatusType Checked)
        {
            try
            {
                ViewBag.RegisterId = registerId;
                // The enum is cast to its numeric value before the view gets it.
                ViewBag.Checked = (int)Checked;
                ZalvoLio.Plugin.QYHInterunitCircleCommunity.CommunityManager communityManager = new ZalvoLio.Plugin.QYHInterunitCircleCommunity.CommunityManager(CurrentUserInfo);
                #region 获取返回模型列表
                RefuseReasonFilter filter = new RefuseReasonFilter();
                filter.PageIndex = 1;
                // Only the first page is requested, so any reasons past 10000 are left out.
                filter.PageSize = 10000;
                ListAndTotalCount<RefuseReasonInfo> model = communityManager.GetRefuseReasonList(filter);
                #endregion
                return View(model.List);
            }
            catch (Exception e)
            {
                // On failure the caller gets a JSON response, not HTML.
                return CrmJson(e);
            }
        }

        #endregion
    }
}
