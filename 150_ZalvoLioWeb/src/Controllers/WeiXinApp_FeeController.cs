/*
 * Serves the WeChat app pages for expense (fee) forms: the user's own fee list, the approval to-do
 * lists and the pre-filled form for a new fee. GET actions render page shells and put the URLs of
 * related actions into ViewBag, and POST actions return the paged data views those pages load.
 * Each action catches every exception and passes its message to RedirectToErrorPage.
 * CheckHasMoudle adds a license check for the fee reimbursement module on top of the base checks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Web.Mvc;
using System.Web.Security;
using ZalvoLio.Business.Flow;
using ZalvoLio.Model;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Business.UserHome;
using ZalvoLio.Business.SalesManage;
using ZalvoLio.PubBusiness.CommonBusiness;
using ZalvoLio.PubBusiness.ProductModules;
using ZalvoLio.PubBusiness.RightManage;
using ZalvoLio.CodeRule;
using ZalvoLio.WeiXinWeb;
using ZalvoLio.PubBusiness.Dict;
using Microsoft.CSharp.RuntimeBinder;
using System.Dynamic;
using System.Web.Caching;
using System.Linq.Expressions;
using System.Web.Routing;
using ZalvoLio.Frame.Common;
using ZalvoLio.Frame.Const;
using ZalvoLio.PubBusiness.Integral;
using ZalvoLio.PubBusiness.Configuration;
using ZalvoLio.Web.Controllers;

namespace ZalvoLio.Web.Controllers
{
    /// <summary>
    /// 工作流（费用）Controller
    /// </summary>
    public partial class WeiXinApp_FeeController : CRMWeiXinAppBaseController
    {
       /// <summary>
        /// 检查是否模块是否授权
        /// </summary>
        protected override void CheckHasMoudle()
        {
            // Base checks run first, so any failure there surfaces before the fee module license
            // is looked at.
            base.CheckHasMoudle();
            // An unlicensed fee module for the current user's type raises a BusinessException with
            // the localized "fee module disabled" text.
            if (!ModuleValidateManager.Instance.IsValid(SoftWareMoudle.费用报销授权,
                CurrentUserInfo.TypeID))
                throw new BusinessException(UILang.Base.CRMVersion_DisabledFeeModule);
        }

        public ActionResult Index()
        {
            // Returns an empty body; the usable entry points are the actions below.
            return Content("");
        }

        #region 费用单

        /// <summary>
        /// 费用单列表
        /// </summary>
        /// <returns></returns>        
        [HttpGet]
        public ActionResult FeeList()
        {
            try
            {
                // When no user is found the action returns null, which MVC turns into an empty
                // result rather than an error page.
                if (!UserExists())
                    return null;
                // The list page links to AddFee and FeeDetail through these URLs, built by
                // GetWeiXinUrl from the action names.
                ViewBag.AddFeeUrl = this.GetWeiXinUrl("AddFee");
                ViewBag.FeeDetailUrl = this.GetWeiXinUrl("FeeDetail");
                return View();
            }
            catch (Exception exp)
            {
                return RedirectToErrorPage(exp.Message);
            }
        }
        [HttpPost]
        public ActionResult FeeDataList(FeeSearchFilter filter, int pageIndex, int pageSize)
        {
            try
            {
                // The type is forced to 费用单 whatever the client posted, so this list only returns
                // fee forms.
                filter.FeeType = FlowType.费用单;

                ViewBag.PageIndex = pageIndex;
                ViewBag.PageSize = pageSize;
                // The trailing 0 is passed unchanged to GetMyFeeList.
                return View(new FeeManager(this.CurrentUserInfo).GetMyFeeList(filter, pageIndex, pageSize, 0));
            }
            catch (Exception exp)
            {
                return RedirectToErrorPage(exp.Message);
            }
        }
        #region 签核

        /// <summary>
        /// 签核
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult FeeDo()
        {
            try
            {
                // Starts the approval flow on the check page at page 1 without reloading earlier
                // pages; "false" is sent lowercased and model binding turns it back into the bool
                // parameter.
                return Redirect2Action("FeeDoCheck", new List<KeyValuePair<string, object>>() 
                { 
                new KeyValuePair<string, object>("lastPageIndex", 1),
                new KeyValuePair<string, object>("loadLastBeforeData", false.ToString().ToLower())
                });
            }
            catch (Exception exp)
            {
                return RedirectToErrorPage(exp.Message);
            }
        }
        /// <summary>
        /// 显示签办页面
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult FeeDoCheck(int lastPageIndex, bool loadLastBeforeData)
        {
            try
            {
                if (!UserExists())
                    return null;
                // These two values are echoed into the view so the page can reload from the page
                // it had reached.
                ViewBag.LastPageIndex = lastPageIndex;
                ViewBag.LoadLastBeforeData = loadLastBeforeData;
                // FeeDoCheck and FeeDoSign each point ClickOtherUrl at the other, letting the user
                // switch between the two lists while the paging values are kept.
                ViewBag.ClickOtherUrl = GetWeiXinUrl("FeeDoSign");
                return View();
            }
            catch (Exception exp)
            {
                return RedirectToErrorPage(exp.Message);
            }
        }

        /// <summary>
        /// todo对象列表
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult FeeDoSign(int lastPageIndex, bool loadLastBeforeData)
        {
            try
            {
                if (!UserExists())
                    return null;
                ViewBag.LastPageIndex = lastPageIndex;
                ViewBag.LoadLastBeforeData = loadLastBeforeData;
                ViewBag.ClickOtherUrl = GetWeiXinUrl("FeeDoCheck");
                return View();
            }
            catch (Exception exp)
            {
                return RedirectToErrorPage(exp.Message);
            }
        }

        [HttpPost]
        public ActionResult FeeDoDataList(int toDoType, int pageIndex, int pageSize, CrmBizObjectType? bizType, bool LoadLastBeforeData = false)
        {
            try
            {
                // ViewBag keeps the caller's original paging even when the query below is widened.
                ViewBag.PageIndex = pageIndex;
                ViewBag.PageSize = pageSize;
                ViewBag.ShowCheckTitle = false;
                //显示最近几天的签办列表
                if (LoadLastBeforeData)
                {
                    // Reloads everything up to the requested page in one query: pageIndex 3 with
                    // pageSize 10 becomes pageIndex 1 with pageSize 30, so rows 1 to 30 come back
                    // together.
                    pageSize = pageIndex * pageSize;
                    pageIndex = 1;
                }
                return View("~/Views/WeiXinApp_Common/WeiXinDoDataList.cshtml",
                    new PersonalManager(CurrentUserInfo).GetTODOList(CurrentUserInfo.TypeID,
                     toDoType, pageIndex, pageSize, true, true, bizType, true));
            }
            catch (Exception exp)
            {
                return RedirectToErrorPage(exp.Message);
            }
        }

        #endregion

        #region 增加费用单
        /// <summary>
        /// 增加费用单
        /// </summary>
        /// <param name="style"></param>
        /// <param name="TypeId"></param>
        /// <param name="Name"></param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult AddFee(string style, string TypeId, string Name)
        {
            try
            {
                if (!this.UserExists())
                    return null;
                LoginUserInfo userInfo = this.CurrentUserInfo;
                // The create right is checked before any form data is prepared.
                new RightManager(userInfo).HasOperationRight(RightModuleOpType.Fee_Create, OperationRightType.Add);
                FeeDetail fee = new FeeDetail();
                // EssenceCRM installs always use template input; other installs take the input
                // format from the fee configuration.
                fee.EditMethod = ModuleValidateManager.Instance.IsEssenceCRM ? FeeInputFormat.通过模板填写 : SystemConfigManager.Create<FeeConfigInfo>(true).FeeInputFormat;
                // Stays empty when no style is given, so FeeCommon then receives an empty style
                // id.
                string styleId = "";
                if (!String.IsNullOrEmpty(style))
                {
                    fee.StyleID = style;
                    // The style key is resolved through the fee process style enum to get its ID
                    // and display name.
                    EnumItemInfo<ZalvoLio.Common.Util.EnumType> enumInfo = new ZalvoLio.PubBusiness.Dict.EnumManager(ZalvoLio.Common.Util.EnumType.Fee_FeeProcess_Style, userInfo).GetItem(style);
                    styleId = enumInfo.ID;
                    fee.StyleName = enumInfo.Name;
                }
                // Tries the configured code rule for fee numbers first.
                fee.SerialNumber = new SerialNumberRuleManager(userInfo).BuildSerialNumber(CrmBizObjectType.Fee, 0);
                // A blank result means no usable code rule; a number is then generated by
                // UtilityManager and the view is told the code rule is off.
                if (string.IsNullOrWhiteSpace(fee.SerialNumber))
                {
                    fee.SerialNumber = UtilityManager.GetSerialNumber(CrmBizObjectType.Fee,CurrentUserInfo.TypeID);
                    ViewBag.EnableCodeRule = false;
                }
                else
                {
                    ViewBag.EnableCodeRule = true;
                }
                // The current user is pre-filled as department and fee user, and FormID 0 marks a
                // form that has not been saved yet.
                fee.Department = userInfo.DepartmentTypeId;
                fee.DepartmentName = userInfo.DepartmentName;
                fee.FeeUseTypeID = userInfo.TypeID;
                fee.FeeUseName = userInfo.Name;
                fee.FormID = 0;
                // The time the cost occurred defaults to the server's current local time.
                fee.ActualOccurTime = DateTime.Now;
                if (!string.IsNullOrWhiteSpace(TypeId))
                {
                    // TempData carries TypeId and Name to the next request; nothing is stored when
                    // TypeId is blank or whitespace.
                    TempData["TypeId"] = TypeId;
                    TempData["Name"] = Name;
                }
                // FeeCommon gets the pre-filled fee and the resolved style id and produces the
                // response.
                return FeeCommon(fee, styleId);
            }
            catch (Exception exp)
            {
                // Any failure above, including the right check or the enum lookup, ends on the
                // error page with the exception message.
                return RedirectToErrorPage(exp.Message);
            }
        }
        #endregion
        #endregion
    }
}
