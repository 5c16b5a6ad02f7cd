/*
 * Backs the WeChat app's sales task pages. Each request first passes the module check, which stops
 * it when the sales task module is not enabled for the user's TypeID. SalesTaskList builds default
 * filters and redirects to SalesTaskAllList. SalesTaskAllList and SalesTaskAttentionList copy the
 * same paging, date and style filters into ViewBag, and each sets ClickOtherUrl to the other list
 * so the view can switch between them. Any exception sends the user to the error page with its
 * message.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using ZalvoLio.Business.SalesManage;
using ZalvoLio.Common;
using ZalvoLio.PubBusiness.CommonBusiness;
using ZalvoLio.Common.Exception;
using ZalvoLio.Frame.Common;
using ZalvoLio.Frame.Const;
using ZalvoLio.Common.Resources;
using ZalvoLio.WeiXinWeb;
using ZalvoLio.Business.MyTask;

namespace ZalvoLio.Web.Controllers
{
    public partial class WeiXinApp_SalesTaskController : CRMWeiXinAppBaseController
    {
        protected override void CheckHasMoudle()
        {
            // The base checks run first, and the module check throws a BusinessException carrying
            // the disabled-module message.
            base.CheckHasMoudle();
            if (!ZalvoLio.PubBusiness.ProductModules.ModuleValidateManager.Instance.IsValid(SoftWareMoudle.SalesTask, base.CurrentUserInfo.TypeID))
                throw new BusinessException(UILang.Base.CRMVersion_DisabledSalesTaskModule);
        }

        public ActionResult Index()
        {
            // Returns an empty content body and renders no view.
            return Content(string.Empty);
        }

        /// <summary>
        /// 销售任务
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult SalesTaskList()
        {
            try
            {
                // Defaults are page 1, no earlier data, and a window from three months ago to
                // today; AddMonths clamps the day, so a 31st becomes the last day of a shorter
                // month.
                var paramList = new List<KeyValuePair<string, object>>();
                paramList.Add(new KeyValuePair<string, object>("lastPageIndex", 1));
                // Sent as the string "false" so model binding can parse it into the bool
                // parameter.
                paramList.Add(new KeyValuePair<string, object>("loadLastBeforeData", false.ToString().ToLower()));
                paramList.Add(new KeyValuePair<string, object>("s_time", DateTime.Today.AddMonths(-3).ToString("yyyy-MM-dd")));
                paramList.Add(new KeyValuePair<string, object>("e_time", DateTime.Today.ToString("yyyy-MM-dd")));
                // The single-space style values are trimmed to an empty StyleTypeId in the target
                // action.
                paramList.Add(new KeyValuePair<string, object>("styleTypeId", " "));
                paramList.Add(new KeyValuePair<string, object>("styleTypeName", " "));
                return Redirect2Action("SalesTaskAllList", paramList);
            }
            catch (Exception ex)
            {

                // Only the exception message reaches the error page.
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 销售任务
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult SalesTaskAllList(int lastPageIndex, bool loadLastBeforeData, DateTime s_time, DateTime e_time, string styleTypeId, string styleTypeName = "全部", string managerTypeId = "", string managerTypeName = "全部")
        {
            try
            {
                // Without a current user the action returns null, which MVC renders as an empty
                // response.
                if (!UserExists())
                    return null;

                ViewBag.LastPageIndex = lastPageIndex;
                ViewBag.LoadLastBeforeData = loadLastBeforeData;
                // Dates are passed back in the same yyyy-MM-dd form the redirect used.
                ViewBag.STime = s_time.ToString("yyyy-MM-dd");
                ViewBag.ETime = e_time.ToString("yyyy-MM-dd");
                // A null id becomes "" and surrounding spaces are removed.
                ViewBag.StyleTypeId = styleTypeId != null ? styleTypeId.Trim() : "";
                // The name arrives URL-encoded and is decoded before display.
                ViewBag.styleTypeName = Server.UrlDecode(styleTypeName);
                ViewBag.managerTypeId = managerTypeId;
                ViewBag.managerTypeName = managerTypeName;
                // Links to the attention list, the counterpart of this all-tasks view.
                ViewBag.ClickOtherUrl = GetWeiXinUrl("SalesTaskAttentionList");

                ViewBag.SalesTaskDetailUrl = GetWeiXinUrl("SalesTaskDetail");
                ViewBag.AddSalesTaskUrl = GetWeiXinUrl("AddSalesTask");

                return View();
            }
            catch (Exception ex)
            {

                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 销售任务
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult SalesTaskAttentionList(int lastPageIndex, bool loadLastBeforeData, DateTime s_time, DateTime e_time, string styleTypeId, string styleTypeName)
        {
            try
            {
                if (!UserExists())
                    return null;

                ViewBag.LastPageIndex = lastPageIndex;
                ViewBag.LoadLastBeforeData = loadLastBeforeData;
                ViewBag.STime = s_time.ToString("yyyy-MM-dd");
                ViewBag.ETime = e_time.ToString("yyyy-MM-dd");
                ViewBag.StyleTypeId = styleTypeId != null ? styleTypeId.Trim() : "";
                ViewBag.styleTypeName = Server.UrlDecode(styleTypeName);

                // Links back to the all-tasks list.
                ViewBag.ClickOtherUrl = GetWeiXinUrl("SalesTaskAllList");

                ViewBag.SalesTaskDetailUrl = GetWeiXinUrl("SalesTaskDetail");
                ViewBag.AddSalesTaskUrl = GetWeiXinUrl("AddSalesTask");

                return View();
            }
            catch (Exception ex)
            {

                return RedirectToErrorPage(ex.Message);
            }
        }
    }
}
