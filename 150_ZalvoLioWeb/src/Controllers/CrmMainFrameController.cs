/*
 * Runs the CRM login and logout flow. The GET login page turns away older desktop browsers, checks
 * that Web.config exists and calls the database version check before rendering. The POST and GET
 * login actions run a chain of private checks that share settings from ConfigBuilder and
 * Configuration.Instance, and each check reports failure as a BusinessException. The calling
 * action turns that exception into JSON or an error-page redirect. Only after every check passes
 * is the user stored in session and the online-user list, and logout clears the per-user state
 * keyed by the user's TypeID.
 */
using ZalvoLio.Common.Web;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using ZalvoLio.Model;
using ZalvoLio.BLL;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Web.Models;
using ZalvoLio.PubBusiness.UserLoginProcess;
using ZalvoLio.Common.Resources;
using System.IO;
using ZalvoLio.Frame.Configuration;

using ZalvoLio.ProductModules;


namespace ZalvoLio.Web.Controllers
{
	/// <summary>
	/// 主框架控制器类
	/// </summary>
    public partial class CrmMainFrameController : CrmBaseController
    {

        /// <summary>
        /// 主界面默认首页，跳转到登录界面
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult Index()
        {
            // The bare controller URL always lands on the GET Login page.
            return RedirectToAction("Login");
        }

		/// <summary>
		/// 登录界面
		/// </summary>
		/// <returns></returns>
        [HttpGet]
        public ActionResult Login()
        {
            try
            {
                #region 浏览器判断

                // Browser version gating applies only to non-mobile clients; mobile requests go
                // straight to the configuration check.
                if (!ViewHelper.IsMobileDev())
                {
                    string strOtherInfo = "，不在CRM9.041支持范围内。";
                    HttpBrowserCapabilitiesBase objBrowserInfo = Request.Browser;
                    // The browser name is lower-cased before it is compared with the literal
                    // names; a browser not listed in these branches passes with no version check.
                    string browserType = objBrowserInfo.Browser.ToLower();
                    if (browserType == "ie")
                    {
                        if (objBrowserInfo.MajorVersion < 8)
                        {
                            ViewBag.Message = "当前你使用的是Internet Explorer " + objBrowserInfo.MajorVersion + strOtherInfo;
                            return View("BrowserNotSupport");
                        }
                    }
                    else if (browserType == "firefox")
                    {
                        // Firefox is rejected below major version 3, and at major 3 when the minor
                        // part is under 0.5, so 2.x and 3.0 are refused while 4.0 passes.
                        if (objBrowserInfo.MajorVersion < 3 || (objBrowserInfo.MajorVersion == 3 && objBrowserInfo.MinorVersion < 0.5))
                        {
                            // This branch shows the full Version string, while the other branches
                            // show only the major number.
                            ViewBag.Message = "当前你使用的是Firefox " + objBrowserInfo.Version + strOtherInfo;
                            return View("BrowserNotSupport");
                        }
                    }
                    else if (browserType == "opera")
                    {
                        if (objBrowserInfo.MajorVersion < 9)
                        {
                            ViewBag.Message = "当前你使用的是Opera " + objBrowserInfo.MajorVersion + strOtherInfo;
                            return View("BrowserNotSupport");
                        }
                    }
                    else if (browserType == "safari")
                    {
                        if (objBrowserInfo.MajorVersion < 4)
                        {
                            ViewBag.Message = "当前你使用的是Safari " + objBrowserInfo.MajorVersion + strOtherInfo;
                            return View("BrowserNotSupport");
                        }
                    }
                    else if (browserType == "chrome")
                    {
                        if (objBrowserInfo.MajorVersion < 10)
                        {
                            ViewBag.Message = "当前你使用的是Google Chrome " + objBrowserInfo.MajorVersion + strOtherInfo;
                            return View("BrowserNotSupport");
                        }
                    }
                }

                #endregion

                #region

                // A missing file is thrown as a BusinessException and reaches the error page
                // through the catch below.
                string filePath = Server.MapPath("~/Web.config");
                if (!System.IO.File.Exists(filePath))
                {

                    throw new BusinessException("未找到配置文件setup.config，请使用“系统工具”进行配置（配置后需重启IIS）。");
                }

                #endregion
                // This runs before any ViewBag data is set, so an exception from it becomes an
                // error-page redirect.
                UtilityManager.CheckCRMDBVersion();

                // The view gets the captcha flag so it can show the code input; the POST Login
                // enforces the same flag in ValidateCodeOverdue.
                ViewBag.ValidateCode = ConfigBuilder.Create<KeySecuryConfigInfo>().LoginShowValidateCode;

                ViewBag.CompanyName = ConfigBuilder.Create<SystemConfigInfo>().CorpName;
                return View();
            }
            catch (Exception ex)
            {
                // Every failure here, including the configuration check, becomes a redirect that
                // carries only the exception message.
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// Applies only when the install is neither a trial nor registered, and allows 30 days from
        /// StartUseDate. Past that, login is blocked; within it, the days left come back through
        /// error as a warning, not an exception. For example, a start 12 days ago reports 30-12=18,
        /// and exactly 30 days is not greater than 30, so it passes and reports 0.
        /// </summary>
        private void ValidateSoftwareDog(out string error)
        {
            error = null;
            if (!Configuration.Instance.isTrialVer && !Configuration.Instance.isDogRegistered)
            {
                DateTime now = DateTime.Today;
                DateTime startufseday = Convert.ToDateTime(Configuration.Instance.StartUseDate);
                if (now - startufseday > TimeSpan.FromDays(30))
                {
                    throw new BusinessException(UILang.Login.LOGIN_DOGREISTER_ERROR);
                }
                error = String.Format(UILang.Login.LOGIN_DOGREISTER_INFO, 30 - (now - startufseday).Days);
            }
        }

        /// <summary>
        /// When binding is on, an admin is rejected unless the IP's first three characters are
        /// "127" or it equals the bound address. Then anyone whose TypeID is already in the
        /// online-user list is rejected, so one account holds one active login.
        /// </summary>
        private void ValidateLoginIPLimit(LoginUserInfo userInfo, OnlineUserManager olUserMgr)
        {
            #region 3、登录IP限制

            if (userInfo.IsAdmin)
            {
                var systemInfo = ConfigBuilder.Create<SystemConfigInfo>();
                if (systemInfo.AdminAccountIsBindIp
                    && userInfo.LoginIP.Substring(0, 3) != "127"
                    && userInfo.LoginIP != systemInfo.AdminAccountIPBindAddress)
                {
                    throw new BusinessException(UILang.Login.ADMINIPADDRESS_ERROR);
                }
            }


            #endregion

            if (olUserMgr.IsExistOnlineUser(userInfo.TypeID))
            {
                throw new BusinessException(UILang.Login.LOGIN_REPEAT_ERROR);
            }
        }

        /// <summary>
        /// Non-admin passwords expire PasswordValidDayCount days after LastEditPassWordTime, and
        /// from three days before that the user is only flagged with IsNoticeEditPassWord. For
        /// example, with a 90-day period, login is blocked from day 90 and flagged from day 87;
        /// admins are exempt.
        /// </summary>
        private void ValidatePwdOverdue(LoginUserInfo userInfo, KeySecuryConfigInfo securyConfig)
        {

            #region 4、限定多久后强制修改（当期日期已经大于等于修改时间+有效期）








            if (securyConfig.IsRegularEditPassword && !userInfo.IsAdmin)
            {
                DateTime lastEditTime = userInfo.LastEditPassWordTime;
                if (lastEditTime.AddDays(securyConfig.PasswordValidDayCount) <= DateTime.Now)
                {
                    throw new BusinessException(UILang.Login.PASSWORDEXPIRE_ERROR);
                }
                else if (userInfo.LastEditPassWordTime.AddDays(securyConfig.PasswordValidDayCount - 3) <= DateTime.Now)
                {
                    userInfo.IsNoticeEditPassWord = true;
                }
            }

            #endregion
        }

        /// <summary>
        /// The captcha check runs only when the setting is on. The submitted code is looked up in
        /// the IdentifyingCodeManager instance and removed whether it is unknown, expired or valid,
        /// so a code cannot be reused after a lookup.
        /// </summary>
        private void ValidateCodeOverdue(LoginModel loginInfo, KeySecuryConfigInfo securyConfig)
        {
            if (securyConfig.LoginShowValidateCode)
            {
                if (string.IsNullOrWhiteSpace(loginInfo.ValidateCode))
                {
                    throw new BusinessException(UILang.Login.VALIDATECODE_EMPTY_ERROR);
                }

                var identifyingCodeMgr = IdentifyingCodeManager.GetInstance();
                var icode = identifyingCodeMgr.GetExistCode(loginInfo.ValidateCode);
                if (icode == null)
                {
                    identifyingCodeMgr.Remove(loginInfo.ValidateCode);
                    throw new BusinessException(UILang.Login.VALIDATECODE_ERROR);
                }
                if (icode.IsExpired)
                {
                    identifyingCodeMgr.Remove(loginInfo.ValidateCode);
                    throw new BusinessException(UILang.Login.VALIDATECODE_EXPIRED_ERROR);
                }

                identifyingCodeMgr.Remove(loginInfo.ValidateCode);
            }
        }

        /// <summary>
        /// ModuleValidateManager supplies the message that becomes the exception text when the
        /// per-module user count fails.
        /// </summary>
        private void ValidateModuleUserCountLimit(LoginUserInfo userInfo)
        {
            var moduleErrorMsg = string.Empty;
            if (!ModuleValidateManager.Instance.ValidateModulesUserCount(userInfo.TypeID, out moduleErrorMsg))
            {
                throw new BusinessException(moduleErrorMsg);
            }
        }

        /// <summary>
        /// Authenticates through UserManager.Login, passing an empty string for a blank password.
        /// Then, for non-admins on a non-module version, PersonCount caps both the online count and
        /// the total user count. For example, with PersonCount 10, 11 users throws, but exactly 10
        /// is allowed because only a positive difference fails.
        /// </summary>
        private LoginUserInfo ValidateAccountAndPwd(LoginModel loginInfo)
        {
            var userMgr = new UserManager();
            LoginUserInfo userInfo = userMgr.Login(loginInfo.AccountName, string.IsNullOrWhiteSpace(loginInfo.Password) ? "" : loginInfo.Password);

            #region 2、用户量限定

            // This OnlineUserManager serves only the count check; the callers create their own for
            // the repeat-login check and registration.
            var omgr = new OnlineUserManager();
            if (!userInfo.IsAdmin && !ModuleValidateManager.Instance.IsModuleableVersion)
            {
                int retval = omgr.GetOnlineUserCount();
                int maxCount = Configuration.Instance.PersonCount;
                if (retval - maxCount > 0)
                {
                    throw new BusinessException(String.Format(UILang.Login.LOGIN_ONLINEUSEROVER_INFO, retval, Configuration.Instance.PersonCount));
                }

                retval = userMgr.GetUserTotal();
                if (retval - maxCount > 0)
                {
                    throw new BusinessException(String.Format(UILang.Login.LOGIN_USEROVER_INFO, retval, Configuration.Instance.PersonCount));
                }
            }

            #endregion

            return userInfo;
        }

        /// <summary>
        /// 登录动作
        /// </summary>
        /// <param name="loginInfo">登录信息</param>
        /// <param name="strLockNum">加密锁序号</param>
        /// <param name="nUserRank">加密锁中同录的用户级别</param>
        /// <returns></returns>
        [CrmHandleError]
        [HttpPost]
        public ActionResult Login(LoginModel loginInfo, string strLockNum, Int32 nUserRank)
        {
            // The order matters: the captcha is checked before the account is touched, then the
            // grace period, credentials, password age, IP, lock and module limits. Session and the
            // online list are written only after all of these pass.
            try
            {
                string error = null;
                if (ModelState.IsValid)
                {
                    KeySecuryConfigInfo securyConfig = ConfigBuilder.Create<KeySecuryConfigInfo>();

                    ValidateCodeOverdue(loginInfo, securyConfig);

                    // error stays null unless the grace-period warning is set, and it is carried
                    // through to the success response below.
                    ValidateSoftwareDog(out error);

                    var userInfo = ValidateAccountAndPwd(loginInfo);
                    // LoginIP must be set before ValidateLoginIPLimit reads it.
                    userInfo.LoginIP = UserHelper.GetClientIP();

                    ValidatePwdOverdue(userInfo, securyConfig);


                    var omgr = new OnlineUserManager();
                    ValidateLoginIPLimit(userInfo, omgr);



                    // Users with OpenLock must supply a matching lock number, and this is accepted
                    // only from browsers reported as IE; any other browser fails. The literal
                    // "err" value gets a message with a driver download link.
                    if (userInfo.OpenLock)
                    {
                        if (string.IsNullOrWhiteSpace(userInfo.LockNum))
                        {
                            throw new BusinessException(UILang.Login.LOCKNUMEMPTY_ERROR);
                        }

                        if (Request.Browser.Browser.ToLower() == "ie")
                        {
                            if (strLockNum == "err")
                            {
                                throw new BusinessException(UILang.Login.REQUESTLOCKNUM_ERROR + "<a target=\"_blank\" href=\"" + ResourceRef.Url("~/Download/DoubleCheckSetup.zip") + "\">下载驱动</a>");
                            }
                            else if (string.IsNullOrWhiteSpace(strLockNum))
                            {
                                throw new BusinessException(UILang.Login.REQUESTLOCKNUM_EMPTY_ERROR);
                            }
                            else if (userInfo.LockNum != strLockNum)
                            {
                                throw new BusinessException(UILang.Login.LOCKNUM_CHECK_ERROR);
                            }
                            else if (userInfo.UserRank == 1 && nUserRank != 1)
                            {
                                throw new BusinessException(UILang.Login.LOCK_USERRANK_ERROR);
                            }

                        }
                        else
                        {
                            throw new BusinessException(UILang.Login.LOCKANDNOTIE_ERROR);
                        }
                    }

                    ValidateModuleUserCountLimit(userInfo);

                    // Session key CRM_USERINFO holds the logged-in user, and adding to the online
                    // list is what makes a later login for this TypeID fail the repeat check.
                    Session["CRM_USERINFO"] = userInfo;
                    omgr.Add(userInfo);

                    LogInfoManager.Singleton.AddLog(
                        LogAction.Login,
                        CrmBizObjectType.Login,
                        "登录");
                }
                else
                {
                    ThrowModelError(ModelState);
                }


                // A grace-period warning still logs the user in. The response carries the main URL
                // as value plus the warning as an error with code 100, leaving the client to show
                // the message.
                if (string.IsNullOrWhiteSpace(error))
                {
                    return CrmJson(ResourceRef.Url("~/main"));
                }
                else
                {
                    return new CrmJsonResult(new AjaxRequestResult()
                    {
                        value = ResourceRef.Url("~/main"),
                        error = new AjaxRequestErrorInfo()
                        {
                            message = error,
                            errorCode = 100,
                            errorType = CustomExceptionType.OtherExceptoin
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                // Any BusinessException from the checks is serialized as JSON for the AJAX caller.
                return CrmJson(ex);
            }
        }

		/// <summary>
		/// 登录并跳转
		/// </summary>
        /// <remarks>
        /// 行为同Login,其区别是
        /// Login返回Json,由ajax接受,
        /// 此处在登录失败和成功时,都直接返回
        /// ErrorPage或直接跳转
        /// </remarks>
		/// <param name="loginInfo"></param>
		/// <returns></returns>
		[HttpPost]
        [HttpGet]
        public ActionResult LoginAndRedirect(LoginModel loginInfo)
        {
            // This is the same chain as the POST Login minus the captcha, model-state and
            // lock-number checks. A grace-period warning in error is ignored, and the user is
            // redirected straight to main.
            try
            {
                string error = null;
                ValidateSoftwareDog(out error);

                var userInfo = ValidateAccountAndPwd(loginInfo);
                userInfo.LoginIP = UserHelper.GetClientIP();

                ValidatePwdOverdue(userInfo, ConfigBuilder.Create<KeySecuryConfigInfo>());
                
                var omgr = new OnlineUserManager();
                ValidateLoginIPLimit(userInfo, omgr);

                ValidateModuleUserCountLimit(userInfo);

                Session["CRM_USERINFO"] = userInfo;
                omgr.Add(userInfo);
                LogInfoManager.Singleton.AddLog(
                    LogAction.Login,
                    CrmBizObjectType.Login,
                    "登录");

                return new RedirectResult(ResourceRef.Url("~/main"));
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 注销动作，Ajax请求
        /// </summary>
        [CrmHandleError]
        [HttpGet]
        public void Logout()
        {
            // Logging comes first, while CurrentUserInfo is still in session, then the per-user
            // state keyed by TypeID is cleared before the session is abandoned. Any exception is
            // swallowed.
            try
            {
                LogInfoManager.Singleton.AddLog(LogAction.LoginOut, CrmBizObjectType.Login, "注销");

                string userTypeID = CurrentUserInfo.TypeID;
                new TopicPwdContainer(userTypeID).Destroy();
                new OnlineUserManager().Remove(userTypeID);
                PersonalManager.Configs.Remove(userTypeID);
                Session.Abandon();                
            }
            catch
            {

            }
        }

        /// <summary>
        /// 注销后登录，非Ajax请求，用于兼任支持FUIE
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult Logout2()
        {
            try
            {
                // Logout already swallows its own exceptions, and this view is returned
                // regardless.
                Logout();
            }
            catch
            {

            }
            return View();
        }

		/// <summary>
		/// 加载页面
		/// </summary>
		/// <returns></returns>
        [HttpGet]
        public ActionResult LoadingPage()
        {
            // Renders the view with no model or ViewBag data.
            return View();
        }
    }
}
