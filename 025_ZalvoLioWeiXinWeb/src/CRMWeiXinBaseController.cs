/*
 * Provides the shared base for the WeiXin web controllers. Initialize works out the client mode
 * from the appname route value, takes AppKey and the current action from the controller type and
 * the route, and puts both on ViewBag. UserExists is the login check: in WeiXin mode it adds the
 * JS-SDK config and the access token to ViewBag and sends users with no session through the WeiXin
 * OAuth code redirect, while in MobileApp mode a missing user raises an exception. Settings such
 * as whether WeiXin is disabled or IM is enabled are read from the CRMWeixinAppManager singleton
 * on each access.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using System.Web.Security;
using ZalvoLio.Model;
using ZalvoLio.Frame.WeixinQYH;
//NameSpace
using System.Web.Routing;
//自定义
using ZalvoLio.Business.WeiXinManage;

using ZalvoLio.Common.Web;
using ZalvoLio.Common;
using ZalvoLio.Frame.Log;
using ZalvoLio.Frame.WeixinQYH.Model;
using AppType = ZalvoLio.Model.AppType;
using WeiXinOAuthManager = ZalvoLio.Frame.WeixinFWH.WeiXinOAuthManager;
using static ZalvoLio.Common.Resources.UILang;

namespace ZalvoLio.WeiXinWeb
{
    /// <summary>
    /// 微信企业号应用的基类
    /// </summary>
    public class CRMWeiXinBaseController : CrmBaseController
    {
        /// <summary>
        /// 当前应用模式
        /// </summary>
        protected AppType AppName;
        /// <summary>
        /// Controller名称 如WeiXinApp_ModelController
        /// </summary>
        protected string AppKey = string.Empty;
        /// <summary>
        /// 当前访问Controller名称不包含以_及其后面的，例如当前访问WeiXinApp_ModelController，则当前名称为WeiXinApp
        /// </summary>
        protected string curController = string.Empty;
        /// <summary>
        /// 当前Controller访问的Action名称
        /// </summary>
        protected string CurAction = "";


        /// <summary>
        /// 写入日志
        /// </summary>
        /// <param name="message"></param>
        protected void WriteLog(string message)
        {
            // Prefixes every entry with the full request URL, so it needs Request and works only
            // while a request is being handled.
            CrmLogger.Write(string.Format("微信企业号应用：\r\nurl\r\n{0}\r\n{1}", Request.Url.ToString(), message));
        }


        /// <summary>
        /// Renders the ErrorForWeiXin view with errorMsg as its model.
        /// </summary>
        public ActionResult RedirectToErrorPage(string errorMsg)
        {
            return View("ErrorForWeiXin", null, errorMsg);
        }




        /// <summary>
        /// 获取微信是否关闭
        /// </summary>
        /// <returns></returns>
        protected static bool DisabledWeiXin
        {
            // Not cached; each read asks the app manager, so a change to the setting takes effect
            // on the next access.
            get
            {
                return CRMWeixinAppManager.Instance.DisabledWeiXin;
            }
        }
        /// <summary>
        /// 获取微信会话是否开启
        /// </summary>
        /// <returns></returns>
        public bool EnabledWeiXinIM
        {
            get
            {
                return CRMWeixinAppManager.Instance.EnabledWeiXinIM;
            }
        }

        protected override void Initialize(System.Web.Routing.RequestContext requestContext)
        {
            // Runs base.Initialize first so that RouteData is filled before the route values are
            // read.
            base.Initialize(requestContext);
            #region 取当前身份
            if (RouteData.Values != null && RouteData.Values.ContainsKey("appname"))
            {
                // Matched ignoring case; any other appname value, or no value at all, leaves
                // AppName at the enum's default.
                switch (RouteData.Values["appname"].ToString().ToLower())
                {
                    case "weixin":
                        AppName = AppType.WeiXin;
                        break;
                    case "mobileapp":
                        AppName = AppType.MobileApp;
                        break;
                }
            }
            #endregion
            // Removes every "Controller" in the type name, so for example
            // WeiXinApp_MyTaskController gives "WeiXinApp_MyTask" for both curController and
            // AppKey.
            curController = AppKey = this.GetType().Name.Replace("Controller", string.Empty);
            // Null when the route has no action value; otherwise lower-cased, so the comparisons
            // below use lower-case literals.
            CurAction = RouteData.Values.ContainsKey("action") ? RouteData.Values["action"].ToString().ToLower() : null;
            ViewBag.AppName = AppName.ToString();
            // The MyTask controller gives its two sign actions separate keys: for example the
            // action schedulesign turns AppKey into "weixinapp_mytaskschedulesign", with the base
            // part lower-cased, while other actions keep "WeiXinApp_MyTask".
            if (AppKey.ToLower() == "WeiXinApp_MyTask".ToLower())
            {
              
                switch (CurAction.ToLower())
                {
                    case "schedulesign":
                        AppKey = AppKey.ToLower() + "schedulesign";
                        break;
                    case "worktracesign":
                        AppKey = AppKey.ToLower() + "worktracesign";
                        break;
                }
            }
            // Set after the MyTask change so that views see the same key the derived controllers
            // use to look up the app.
            ViewBag.AppKey = AppKey;

        }

        /// <summary>
        /// 获取Layout
        /// </summary>
        /// <returns></returns>
        protected string GetLayout()
        {
            // Returns the same shared layout in every mode; the static overload below also ignores
            // its AppName argument.
            return "~/Views/Shared/WeiXinLayoutBase.cshtml";
        }

        public static string GetLayout(AppType AppName)
        {
            return "~/Views/Shared/WeiXinLayoutBase.cshtml";
        }

        protected virtual WeiXinJsSdkConfig WeiXinGetJsSdkConfig()
        {
            // The default signs with the address-book token; the app base controller overrides
            // this with its own app.
            return WeiXinJS.GetJsSdkConfig(CRMWeixinAppManager.Instance.GetAddressBookMenuAccessToken, Request.Url.AbsoluteUri);
        }
        /// <summary>
        /// 把应用地址规范化
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        private string AppUrl(string url)
        {
            // Null or empty input gives an empty string.
            if (string.IsNullOrEmpty(url))
            {
                return string.Empty;
            }
            // Replaces every "~/" with the configured callback base URL and lower-cases the whole
            // result, base included; for example "~/OAuth/WeiXinOAuthLogin/" becomes the base
            // followed by "oauth/weixinoauthlogin/", all in lower case.
            string basepath = CRMWeixinAppManager.Instance.WeiXinCallBackBaseUrl;
            return url.Replace("~/", basepath).ToLower();
        }
        /// <summary>
        /// 权限检查是否包含权限
        /// </summary>
        protected virtual void CheckHasMoudle()
        {
            // Outside users are rejected by throwing an exception with the localized message, not
            // by returning a value.
            if (!CurrentUserInfo.IsInSide)
            {
                throw new Exception(Base.CRMCircle_OutSideCannotAccess);
            }
        }
        /// <summary>
        /// 用户存在性检查
        /// </summary>
        /// <returns></returns>
        protected virtual bool UserExists()
        {
            // The disabled flag and the layout go on ViewBag before any mode check, so views get
            // them in every mode.
            ViewBag.DisabledWeiXin = DisabledWeiXin;
            ViewBag.Layout = GetLayout();

            LoginUserInfo currentUserInfo = null;
            // Returns true when the user is present, and also when AppName is neither WeiXin nor
            // MobileApp or WeiXin is disabled, since those paths do no check.
            switch (AppName)
            {
                case AppType.WeiXin://微信端
                    {
                        if (!DisabledWeiXin)
                        {
                            #region JSDK配置
                            ViewBag.jsSdkConfig = WeiXinGetJsSdkConfig();
                            #endregion
                            #region AccessToken
                            ViewBag.AccessToken = GetAccessToken();
                            #endregion

                            // Any exception from reading the session user is swallowed and handled
                            // the same as having no user.
                            try
                            {
                                currentUserInfo = WebCurrentUserInfo.CurrentUserInfo;
                            }
                            catch { }
                            if (currentUserInfo == null)
                            {
                                string redirect_uri = HttpUtility.UrlEncode(AppUrl("~/OAuth/WeiXinOAuthLogin/"));
                                // Saves the current URL and AppKey, joined by a newline, with the
                                // app manager, and passes what SavePath returns as the back path
                                // of the OAuth code request.
                                string backpath = CRMWeixinAppManager.Instance.SavePath(Request.Url.ToString() + "\n" + AppKey);
                                WriteLog("登录信息不存在，取微信身份code");
                                // Clears the buffered output, redirects to the WeiXin OAuth code
                                // request for the corp with redirect_uri as the login callback,
                                // and ends the request.
                                Response.Clear();
                                Response.Redirect(WeiXinOAuthManager.GetCodeTransfer(CRMWeixinAppManager.Instance.GetAddressBookMenuAccessToken.CorpId, redirect_uri, backpath));
                                Response.End();
                                return false;
                            }
                            // Runs only when a user exists, and throws for outside users.
                            CheckHasMoudle();
                        }
                        break;
                    }
                case AppType.MobileApp:
                    try
                    {
                        currentUserInfo = WebCurrentUserInfo.CurrentUserInfo;
                    }
                    catch { }
                    if (currentUserInfo == null)
                    {
                        // MobileApp has no redirect flow, so a missing user raises an exception
                        // instead of returning false.
                        throw new Exception("用户身份信息丢失，请重新登录！");
                    }
                    break;
            }
            return true;
        }

        private string GetAccessToken()
        {
            // In enterprise mode the token belongs to each application: it is looked up by AppKey
            // and is empty when no app matches. Otherwise the single address-book token is used.
            if (CRMWeixinAppManager.Instance.isQyWeiXin)
            {
                //日历、待办、知识、工作
                WeiXinApp currentapp = CRMWeixinAppManager.Instance.GetApp(AppKey);
                if (currentapp != null)
                {
                    return currentapp.AccessToken.Access_Token;
                }
                return string.Empty;
            }
            //通讯录
            return CRMWeixinAppManager.Instance.GetAddressBookMenuAccessToken.Access_Token;
        }

        /// <summary>
        /// 把Action及参数转换成微信页面访问地址
        /// </summary>
        /// <param name="actioname">Action名称</param>
        /// <param name="controllername">Controller名称</param>
        /// <param name="parameter">参数</param>
        /// <returns>返回相对访问微信服务地址的URL</returns>
        public static string GetWeiXinUrl(string AppName, string actioname, string controllername, List<KeyValuePair<string, string>> parameter = null)
        {
            return CRMWeixinAppManager.Instance.GetWeiXinUrl(AppName, actioname, controllername, parameter);
        }
    }
}
