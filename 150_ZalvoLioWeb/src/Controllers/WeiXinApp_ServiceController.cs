/*
 * Serves the WeiXin mobile pages of the service module. CheckHasMoudle blocks the module when the
 * product is the essence edition or the current user's type lacks the Service module. ServiceList
 * builds a default filter set and redirects to ServiceAllList, which copies the filters and
 * related page URLs into ViewBag for its view. When no user is found, an action returns null and
 * renders no view. Exceptions in an action go to RedirectToErrorPage with their message.
 */
using System;
using System.Collections.Generic;
using ZalvoLio.WeiXinWeb;
using System.Web.Mvc;
using ZalvoLio.Business.ServiceManage;
using ZalvoLio.PubBusiness.CoObject;
using ZalvoLio.Common;
using ZalvoLio.Business.OA;
using ZalvoLio.Business.MyTask;
using static ZalvoLio.Common.Resources.UILang;

namespace ZalvoLio.Web.Controllers
{
    public partial class WeiXinApp_ServiceController : CRMWeiXinAppBaseController
    {
        protected override void CheckHasMoudle()
        {
            // The base check runs first, so its own failure surfaces before the service-specific
            // test.
            base.CheckHasMoudle();

            PubBusiness.ProductModules.ModuleValidateManager dic_validate = PubBusiness.ProductModules.ModuleValidateManager.Instance;

            // Either condition alone disables the module, so the essence edition is blocked even
            // when IsValid would pass.
            if (dic_validate.IsEssenceCRM || !dic_validate.IsValid(Frame.Const.SoftWareMoudle.Service, CurrentUserInfo.TypeID))
            {
                throw new Common.Exception.BusinessException(Base.CRMVersion_DisabledServiceModule);
            }
        }

        public ActionResult Index()
        {
            // Always returns empty content, so the entry URL shows no page of its own.
            return this.Content(string.Empty);
        }

 
        #region 服务


        [HttpGet]
        public ActionResult ServiceTreatList()//服务 我的待办 
        {
            try
            {
                if (!this.UserExists())
                {
                    return null;
                }

                // The view gets the detail URL from GetWeiXinUrl instead of building it itself.
                ViewBag.ServiceDetailUrl = GetWeiXinUrl("ServiceDetail", null);

                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }


        [HttpGet]
        public ActionResult ServiceList()
        {
            try
            {
                // These pairs become ServiceAllList's query parameters and must match its
                // parameter names.
                List<KeyValuePair<string, object>> pair_list = new List<KeyValuePair<string, object>>();
                pair_list.Add(new KeyValuePair<string, object>("lastPageIndex", 1));
                pair_list.Add(new KeyValuePair<string, object>("loadLastBeforeData", false.ToString().ToLower()));
                // The default window covers the last three months up to today, for example from
                // the 15th three months earlier to today's 15th.
                pair_list.Add(new KeyValuePair<string, object>("s_time", DateTime.Today.AddMonths(-3).ToString("yyyy-MM-dd")));
                pair_list.Add(new KeyValuePair<string, object>("e_time", DateTime.Today.ToString("yyyy-MM-dd")));
                pair_list.Add(new KeyValuePair<string, object>("styleTypeId", "00001"));
                pair_list.Add(new KeyValuePair<string, object>("styleTypeName", "全部"));

                return Redirect2Action("ServiceAllList", pair_list);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 全部服务 是从统计进来的参数
        /// </summary>
        [HttpGet]
        public ActionResult ServiceAllList(int lastPageIndex, bool loadLastBeforeData, DateTime s_time, DateTime e_time, string styleTypeId, string styleTypeName, string state = "", string stateName = "全部")
        {
            try
            {
                if (!this.UserExists())
                {
                    return null;
                }

                ViewBag.LastPageIndex = lastPageIndex;
                ViewBag.LoadLastBeforeData = loadLastBeforeData;
                ViewBag.STime = s_time.ToString("yyyy-MM-dd");
                ViewBag.ETime = e_time.ToString("yyyy-MM-dd");
                // A null type id becomes an empty string, and any other id is trimmed.
                ViewBag.StyleTypeId = styleTypeId != null ? styleTypeId.Trim() : "";
                // The style name may arrive URL-encoded from the redirect, so it is decoded before
                // display.
                ViewBag.styleTypeName = Server.UrlDecode(styleTypeName); 
                ViewBag.ClickOtherUrl = GetWeiXinUrl("ServiceAttentionList", null);
                ViewBag.ServiceDetailUrl = GetWeiXinUrl("ServiceDetail", null);
                ViewBag.AddServiceUrl = GetWeiXinUrl("AddService", null);
                // An empty state, the default, is passed on unchanged as the query condition.
                ViewBag.ServiveState = state;//查询条件 
                ViewBag.ServiveStateName = stateName;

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
