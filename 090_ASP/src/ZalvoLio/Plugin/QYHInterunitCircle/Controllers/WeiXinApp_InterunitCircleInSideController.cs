/*
 * Serves the internal-side WeChat app pages and AJAX endpoints for the interunit circle: a company
 * brief, a community news feed with its column list and paged data, a list of registered interunit
 * records, and a communicate page. Page actions return null when UserExists fails, otherwise fill
 * ViewBag and render a view, and send any exception to the error page. JSON actions wrap either
 * the data or the caught exception in CrmJson. The Community page carries paging and filter state
 * in ViewBag, and CommunityDataList renders the page of items for a posted filter.
 */
using System.Web.Mvc;
using ZalvoLio.Plugin.LorleVik;
using ZalvoLio.Plugin.QYHInterunitCircleCommunity;
using ZalvoLio.WeiXinWeb;
using ZalvoLio.Frame.Const;
using ZalvoLio.PubBusiness.ProductModules;
using ZalvoLio.Business.Flow;
using ZalvoLio.PubBusiness.RightManage;
using ZalvoLio.Business.WeiXinManage;
using ZalvoLio.Business.SystemManage;
using ZalvoLio.PubBusiness.Comment;
using ZalvoLio.PubBusiness.CoObject;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.UserFavorite;
using System;
using System.Collections.Generic;
using ZalvoLio.Common.Resources;
using ZalvoLio.PubBusiness.Configuration;

namespace ZalvoLio.Plugin.QYHInterunitCircle.Controllers
{
    public partial class WeiXinApp_InterunitCircleInSideController : CRMWeiXinAppBaseController
    {
        /// <summary>
        /// Runs the base module check first, then also requires the Interunit module among all
        /// enabled modules, throwing a BusinessException with the disabled-module message
        /// otherwise.
        /// </summary>
        protected override void CheckHasMoudle()
        {
            base.CheckHasMoudle();

            if (!ModuleValidateManager.Instance.GetAllModules().Contains(SoftWareMoudle.Interunit))
            {
                throw new ZalvoLio.Common.Exception.BusinessException(UILang.Base.CRMVersion_DisabledInterunitModule);
            }
        }

        /// <summary>
        /// 默认首页
        /// </summary>
        /// <returns></returns>
        public ActionResult Index()
        {
            // The default action renders nothing; the usable pages are the named actions below.
            return Content(string.Empty);
        }

        /// <summary>
        /// 公司简报
        /// </summary>
        /// <returns></returns>
        public ActionResult Invitation()
        {
            try
            {
                if (!this.UserExists())
                {
                    // Returning null from an MVC action produces an empty response rather than a
                    // view.
                    return null;
                }

                var model = new CRMWeixin(this.CurrentUserInfo).GetCompanyInfo();
                // The QR code and corporate name come from system configuration, not from the
                // company info passed as the model.
                var systemSettingModel = SystemConfigManager.Create<SystemConfigInfo>();

                ViewBag.WeiXinQrCode = systemSettingModel.WeiXinQrCode;
                ViewBag.CompanyName = systemSettingModel.CorpName;

                return View(model);
            }
            catch (Exception ex)
            {
                return this.RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 新闻通告
        /// </summary>
        /// <returns></returns>
        public ActionResult Community(int lastPageIndex = 1, bool loadLastBeforeData = false, string styleTypeId = "", string styleTypeName = "", string keyWords = "")
        {
            try
            {
                if (!this.UserExists())
                {
                    return null;
                }

                ViewBag.AddBbsUrl = GetWeiXinUrl("AddNews", "WeiXinApp_CompanyPlatform");
                ViewBag.DayNewsDetailUrl = GetWeiXinUrl("DayNewsDetail", "WeiXinApp_DayNews");
                ViewBag.AppKey = AppKey;

                // Paging and filter values pass straight through to the view; lastPageIndex
                // defaults to 1 and styleTypeId is kept as received.
                ViewBag.LastPageIndex = lastPageIndex;
                ViewBag.LoadLastBeforeData = loadLastBeforeData;
                ViewBag.StyleTypeId = styleTypeId;
                // Only the type name and keywords are URL-decoded, since they may arrive encoded
                // as text.
                ViewBag.styleTypeName = Server.UrlDecode(styleTypeName);
                ViewBag.KeyWords = Server.UrlDecode(keyWords);

                return View();
            }
            catch (Exception ex)
            {
                return this.RedirectToErrorPage(ex.Message);
            }
        }

        [HttpPost]
        public ActionResult SelectCommunityColumnList()
        {
            try
            {
                if (!this.UserExists())
                {
                    return null;
                }

                //获取栏目
                var columnList = new CommunityManager(this.CurrentUserInfo).GetCommunityColumnList(true);
                // Stays "[]" when the column list is null or empty, so the client always receives
                // an array.
                string resultJson = "[]";

                if (columnList != null && columnList.Count > 0)
                {
                    List<string> ItemString = new List<string>();

                    foreach (CommunityColumnInfo item in columnList)
                    {
                        // Builds each entry by hand with unquoted keys; two columns with ids A and
                        // B and names X and Y give [{value:"A",text:"X"},{value:"B",text:"Y"}].
                        ItemString.Add(string.Format("{{value:\"{0}\",text:\"{1}\"}}", item.ColumnTypeId, item.ColumnName));
                    }

                    resultJson = "[" + string.Join(",", ItemString) + "]";
                }

                return this.CrmJson(resultJson);
            }
            catch (Exception ex)
            {
                return this.CrmJson(ex);
            }
        }

        [HttpPost]
        public ActionResult CommunityDataList(CommunityFilter filter, bool LoadLastBeforeData = false)
        {
            try
            {
                // Keywords are decoded before filtering so encoded search text matches stored
                // content.
                filter.Keywords = Server.UrlDecode(filter.Keywords);

                ViewBag.PageIndex = filter.PageIndex;
                ViewBag.PageSize = filter.PageSize;
                // IsCircle tells the shared day-news list view that it is rendering circle items.
                ViewBag.IsCircle = true;

                // The employee type comes from the logged-in user, replacing whatever value was
                // posted in the filter.
                filter.CurrEmployeeTypeID = this.CurrentUserInfo.TypeID;

                // Reuses the day-news data list view instead of a view of this controller.
                return View("~/Views/WeiXinApp_DayNews/DayNewsDataList.cshtml", new CommunityManager(this.CurrentUserInfo).GetCommunityList(filter));
            }
            catch (Exception ex)
            {
                return this.RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 获取社区往来单位注册列表
        /// </summary>
        /// <returns></returns>
        public ActionResult GetCommunityInterunitList(CommunityRegisterFilter filter)
        {
            try
            {
                filter.Keywords = Server.UrlDecode(filter.Keywords);
                // Returns both the page of registrations and the total count, so the client can
                // page through results.
                ListAndTotalCount<CommunityInterunitRegisterInfo> listInfo = new CommunityManager(this.CurrentUserInfo).GetCommunityRegisterList(filter);

                return this.CrmJson(listInfo);
            }
            catch (Exception ex)
            {
                return this.CrmJson(ex);
            }
        }

        public ActionResult Communicate()
        {
            try
            {
                if (!this.UserExists())
                {
                    return null;
                }

                // CurrentUser holds the user's TypeID, and IsInSide tells the view which side the
                // user is on.
                ViewBag.CurrentUser = this.CurrentUserInfo.TypeID;
                ViewBag.IsInSide = this.CurrentUserInfo.IsInSide;
                ViewBag.AppKey = AppKey;

                ViewBag.CommunicateOperateUrl = GetWeiXinUrl("CommunicateOperate");
                ViewBag.CommunicateDetailUrl = GetWeiXinUrl("CommunicateDetail");

                return View();
            }
            catch (Exception ex)
            {
                return this.RedirectToErrorPage(ex.Message);
            }
        }
    }
}
