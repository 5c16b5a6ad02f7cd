/*
 * Serves the WeChat mobile pages of the activity module: the user's activity list, the to-do pages
 * for check-in and supervision, their paged data, and the form for adding an activity.
 * CheckHasMoudle extends the base module check so that a user whose TypeID lacks the activity
 * module gets a BusinessException. The page-rendering GET actions first call UserExists and return
 * null when it fails. Every action catches exceptions and passes the message to
 * RedirectToErrorPage. ActivityDo forwards to ActivityDoCheck, which links to ActivityDoSign and
 * back, while list rows are fetched by separate POST actions that take a page index and page size.
 */
namespace ZalvoLio.Web.Controllers
{
    using ZalvoLio.Business.Flow;
    using ZalvoLio.Business.UserHome;
    using ZalvoLio.Common.Exception;
    using ZalvoLio.CodeRule;
    using ZalvoLio.Common.GenericsEnumManager;
    using ZalvoLio.Common.Resources;
    using ZalvoLio.Common.Util;
    using ZalvoLio.Common.Web;
    using ZalvoLio.Frame.Const;
    using ZalvoLio.Model;
    using ZalvoLio.PubBusiness.CommonBusiness;
    using ZalvoLio.PubBusiness.Dict;
    using ZalvoLio.PubBusiness.ProductModules;
    using ZalvoLio.PubBusiness.RightManage;
    using ZalvoLio.WeiXinWeb;
    using System;
    using System.Collections.Generic;
    using System.Web;
    using System.Web.Mvc;

    /// <summary>
    /// 活动。
    /// </summary>
    public partial class WeiXinApp_ActivityController : CRMWeiXinAppBaseController
    {

        /// <summary>
        /// 校验是否有活动模块
        /// </summary>
        protected override void CheckHasMoudle()
        {
            // The base module check runs first, so its failure is raised before the activity
            // module is looked at.
            base.CheckHasMoudle();
            if (!ModuleValidateManager.Instance.IsValid(SoftWareMoudle.ModuleActivity, base.CurrentUserInfo.TypeID))
            {
                // The activity module is not valid for the current user's TypeID, so a localized
                // business error with code -1 is thrown.
                throw new BusinessException(UILang.Base.CRMVersion_DisabledActivityModule, null, -1);
            }
        }

        /// <summary>
        /// 微信端首页。
        /// </summary>
        /// <returns>空内容</returns>
        public ActionResult Index()
        {
            // The entry action renders nothing, and the real pages are reached through the other
            // actions.
            return Content(string.Empty);
        }

        #region 活动

        /// <summary>
        /// 查询。
        /// </summary>
        /// <returns>正常-栏目；异常-异常提示页</returns>
        [HttpGet]
        public ActionResult ActivityList()
        {
            try
            {
                if (!this.UserExists())
                {
                    // Returning null from an MVC action produces an empty result, so nothing is
                    // rendered for a user who fails UserExists.
                    return null;
                }

                // The add and detail URLs are handed to the view so the list page can link to
                // those actions.
                ViewBag.AddActivityUrl = base.GetWeiXinUrl("AddActivity", null);

                ViewBag.ActivityDetailUrl = base.GetWeiXinUrl("ActivityDetail", null);

                return View();
            }
            catch (Exception ex)
            {
                // Any failure, including ones raised while building URLs, ends on the error page
                // showing the exception message.
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 查询。
        /// </summary>
        /// <param name="filter">查询条件</param>
        /// <returns>正常-栏目；异常-异常提示页</returns>
        [HttpPost]
        public ActionResult ActivityDataList(ActivitySearchMyFilter filter, int pageIndex, int pageSize)
        {
            try
            {
                // This overwrites any CreatorTypeID posted by the client with the logged-in user's
                // TypeID.
                filter.CreatorTypeID = base.CurrentUserInfo.TypeID;
                if (filter.DtmDateLowerLimit.HasValue)
                {
                    // Each date bound is normalized only when it is supplied, and a missing bound
                    // stays null.
                    filter.DtmDateLowerLimit = filter.DtmDateLowerLimit.Value.ToMorning();
                }
                if (filter.DtmDateUpperLimit.HasValue)
                {
                    filter.DtmDateUpperLimit = filter.DtmDateUpperLimit.Value.ToLateNight();
                }
                // The view gets the page index and size exactly as they were posted.
                ViewBag.PageIndex = pageIndex;
                ViewBag.PageSize = pageSize;
                var activityListInfo = new ZalvoLio.BLL.ActivityManager().GetListMine(filter, pageIndex, pageSize, 0);
                return View(activityListInfo);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        #endregion

        #region 活动签到 - 主页

        /// <summary>
        /// 待办-活动。
        /// </summary>
        /// <returns>视图</returns>
        [HttpGet]
        public ActionResult ActivityDo()
        {
            try
            {
                List<KeyValuePair<string, object>> paramList = new List<KeyValuePair<string, object>>();
                paramList.Add(new KeyValuePair<string, object>("lastPageIndex", 1));
                // This yields the string "false", which model binding turns back into the bool
                // parameter of ActivityDoCheck.
                paramList.Add(new KeyValuePair<string, object>("loadLastBeforeData", false.ToString().ToLower()));
                // The check page is always opened at page 1 without reloading earlier pages.
                return Redirect2Action("ActivityDoCheck", paramList);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 待办-活动-签到。
        /// </summary>
        /// <param name="lastPageIndex">上一页码</param>
        /// <param name="loadLastBeforeData">是否加载之前的数据</param>
        /// <returns>视图</returns>
        [HttpGet]
        public ActionResult ActivityDoCheck(int lastPageIndex, bool loadLastBeforeData)
        {
            try
            {
                if (!this.UserExists())
                {
                    return null;
                }

                this.ViewBag.LastPageIndex = lastPageIndex;
                this.ViewBag.LoadLastBeforeData = loadLastBeforeData;
                // ClickOtherUrl points to ActivityDoSign, and ActivityDoSign points back here, so
                // the view can switch between the two to-do tabs.
                this.ViewBag.ClickOtherUrl = this.GetWeiXinUrl("ActivityDoSign", null);

                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 待办-活动-监督。
        /// </summary>
        /// <param name="lastPageIndex">上一页码</param>
        /// <param name="loadLastBeforeData">是否加载之前的数据</param>
        /// <returns>视图</returns>
        [HttpGet]
        public ActionResult ActivityDoSign(int lastPageIndex, bool loadLastBeforeData)
        {
            try
            {
                if (!this.UserExists())
                {
                    return null;
                }

                this.ViewBag.LastPageIndex = lastPageIndex;
                this.ViewBag.LoadLastBeforeData = loadLastBeforeData;
                // This mirrors ActivityDoCheck, and the link goes back to the check page.
                this.ViewBag.ClickOtherUrl = this.GetWeiXinUrl("ActivityDoCheck", null);

                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        #endregion

        #region 活动签到 - 列表

        /// <summary>
        /// 待办-活动-列表数据。
        /// </summary>
        /// <param name="toDoType">类型</param>
        /// <param name="pageIndex">页码</param>
        /// <param name="pageSize">页大小</param>
        /// <returns>视图</returns>
        [HttpPost]
        public ActionResult ActivityDoDataList(int toDoType, int pageIndex, int pageSize, CrmBizObjectType? bizType, bool LoadLastBeforeData = false)
        {
            try
            {
                // These are stored before the LoadLastBeforeData rewrite, so the view still sees
                // the page the client asked for.
                ViewBag.PageIndex = pageIndex;
                ViewBag.PageSize = pageSize;
                // ShowCheckTitle is always false for these activity to-do rows.
                ViewBag.ShowCheckTitle = false;
                if (LoadLastBeforeData)
                {
                    // One request reloads everything up to the current page. For example,
                    // pageIndex 3 with pageSize 10 becomes page 1 with size 30, which covers the
                    // rows of pages 1 to 3.
                    pageSize = pageIndex * pageSize;
                    pageIndex = 1;
                }
                var toDoInfoList = new PersonalManager(CurrentUserInfo)
                    .GetTODOList(CurrentUserInfo.TypeID, toDoType, pageIndex, pageSize, true, true, bizType, true);
                // The rows are rendered by the shared WeChat to-do list view, not by an
                // activity-specific one.
                return View("~/Views/WeiXinApp_Common/WeiXinDoDataList.cshtml", toDoInfoList);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        #endregion

        #region  添加活动
        /// <summary>
        /// 添加活动。
        /// </summary>
        /// <param name="style">活动样式</param>
        /// <returns>
        /// 正常 - 视图；
        /// 异常 - 错误提示页.
        /// </returns>
        [HttpGet]
        public ActionResult AddActivity(string style, string TypeId, string Name)
        {
            try
            {
                if (!this.UserExists())
                {
                    return null;
                }

                LoginUserInfo loginUserInfo = CurrentUserInfo;
                new RightManager(loginUserInfo).HasOperationRight(
                    RightModuleOpType.ModuleActivityList, OperationRightType.Add);

                ActivityDetail activityInfo = new ActivityDetail();
                // The serial number from the code rule manager is tested below, and a blank result
                // switches to the fallback numbering.
                activityInfo.SerialNumber = new SerialNumberRuleManager(loginUserInfo).BuildSerialNumber(CrmBizObjectType.Activity, 0);
                activityInfo.StyleID = style;
                // StyleName is filled only when a style is given and the enum lookup finds it.
                // Otherwise it stays unset while StyleID keeps the raw value.
                if (!string.IsNullOrEmpty(style))
                {
                    EnumItemInfo<EnumType> activityStyle =
                        new EnumManager(EnumType.ActivityStyle, loginUserInfo).GetItem(style);
                    if (activityStyle != null)
                    {
                        activityInfo.StyleName = activityStyle.Name;
                    }
                }
                // The new activity defaults to the logged-in user's department.
                activityInfo.Department = loginUserInfo.DepartmentTypeId;
                activityInfo.DepartmentName = loginUserInfo.DepartmentName;
                // A FormID of 0 marks this detail as a new record being built.
                activityInfo.FormID = 0;

                // 业务编码规则逻辑
                if (string.IsNullOrWhiteSpace(activityInfo.SerialNumber))
                {
                    // Without a rule-based number, a number is taken from UtilityManager, and
                    // EnableCodeRule false tells the view that the code rule did not produce it.
                    activityInfo.SerialNumber = UtilityManager.GetSerialNumber(CrmBizObjectType.Activity, base.CurrentUserInfo.TypeID);
                    ViewBag.EnableCodeRule = false;
                }
                else
                {
                    // The code rule produced the number, and the view is told so.
                    ViewBag.EnableCodeRule = true;
                }
                // 微信端绑定CRM联系人
                if (!string.IsNullOrWhiteSpace(TypeId))
                {
                    // The contact is kept in TempData only when TypeId is non-blank, so it lasts
                    // into the next request. Name is stored alongside it even when Name is empty.
                    base.TempData["TypeId"] = TypeId;
                    base.TempData["Name"] = Name;
                }
                // 微信端进入添加页面
                return this.ActivityCommon(activityInfo);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
        #endregion
    }
}
