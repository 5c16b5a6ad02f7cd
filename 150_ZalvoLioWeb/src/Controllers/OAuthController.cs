/*
 * Signs CRM users in through WeChat in two flows. WeiXinOAuthLogin takes the code from an app's
 * OAuth redirect, finds the stored path for state, resolves the user ID with an access token, logs
 * in, issues a random secret, and redirects to the path's target. WeiXinLogin sends the browser to
 * a URL built by CRMWeixinAppManager with WeiXinLoginCallBack as the return address. That callback
 * checks state, resolves the user from auth_code and logs in as PC web.
 */
using System;
using System.Web;
using System.Web.Mvc;
using ZalvoLio.Frame.WeixinQYH.Model;
using ZalvoLio.Frame.WeixinQYH;
using ZalvoLio.Common.Util;
using ZalvoLio.PubBusiness.UserLoginProcess;
using ZalvoLio.Model;
using ZalvoLio.Common.Resources;
using System.Text;
using System.Web.UI;
using ZalvoLio.Business.WeiXinManage;
using ZalvoLio.PubBusiness.OnlineUser;
using System.Data;
using ZalvoLio.Common.Web;
using ZalvoLio.PubBusiness.Configuration;
namespace ZalvoLio.Web.Controllers
{
    public class OAuthController : Controller
    {
        [NonAction]
        private ActionResult RedirectToErrorPage(string errorMsg)
        {           
            return View("ErrorForWeiXin", null, errorMsg);
        }


        #region  企业微信--应用调用方法

        public ActionResult WeiXinOAuthLogin(string code, string state)
        {
            try
            {
                //state应用id
                var path = CRMWeixinAppManager.Instance.GetPath(state);


                if (string.IsNullOrEmpty(path))
                { throw new Exception("无效的地址跳转数据，无法继续"); }

                // The stored path is split on newlines: element 0 is the redirect target, and
                // element 1 is the app id used for enterprise WeChat. For example, "X\nY" gives
                // target X and app id Y.
                var pathstr = path.Split('\n');//应用id


                string access_token;

                //是否是企业微信
                if (CRMWeixinAppManager.Instance.isQyWeiXin)
                {
                    // Enterprise WeChat needs the app id, so a path without a newline, which
                    // yields one element, is rejected. The other branch uses the address-book
                    // token and ignores element 1.
                    if (pathstr.Length <= 1)
                    { throw new Exception("无效的地址跳转数据，无法继续"); }
                    access_token = CRMWeixinAppManager.Instance.GetApp(pathstr[1]).AccessToken.Access_Token;
                }
                else
                {
                    access_token = CRMWeixinAppManager.Instance.GetAddressBookMenuAccessToken.Access_Token;
                }               

                WeiXinGetUserByCodeErrResult result = WeiXinOAuthManager.GetUserByCode(access_token, code);

                if (string.IsNullOrEmpty(result.UserId))
                {
                    throw new Exception(string.Format("微信身份验证失败:{0},{1}", result.errcode, result.errmsg));
                }


                string clientIP = UserHelper.GetClientIP();

                LoginUserInfo loginInfo = UserLoginProcess.WeiXinUserLogin(new LoginModel() { AccountName = result.UserId }, LoginStyle.WeiXinApp, clientIP);

                Session["CRM_USERINFO"] = loginInfo.CacheKey;

                //用于识别微信访问者身份 更安全           
                var tokenBytes = new byte[16];
                // The 16 random bytes become a 32-character lowercase hex string. BitConverter
                // writes them as "0A-FF-…", and Replace strips the dashes, giving "0aff…".
                using (var rng = new System.Security.Cryptography.RNGCryptoServiceProvider())
                {
                    rng.GetBytes(tokenBytes);
                }
                var token = BitConverter.ToString(tokenBytes).Replace("-", "").ToLower();


                // The same token is kept in session, in the WeiXinUserSecret cookie and, through
                // SaveWeiXinAuthInfo, alongside the WeChat user ID, which links all three.
                Session["CRM_WEIXINUSERINFO"] = token;

                //存入cookies
                Response.Cookies.Add(new HttpCookie("WeiXinUserSecret", token));
                //更新标识
                OnlineUserManager.Instance.SaveWeiXinAuthInfo(token, result.UserId);

                // Login and token issue have already happened by this point, so an empty target is
                // reported as a successful check that has no redirect address.
                if (!string.IsNullOrEmpty(pathstr[0]))
                {

                    return Redirect(pathstr[0]);

                }


                throw new Exception("微信身份验证成功，企业应用跳转地址为空，无法继续");

            }
            catch (Exception e)
            {
                return RedirectToErrorPage(e.Message);
            }
        }

        #endregion

        #region 专为通讯录提供的微信登录

        [HttpGet]
        public ActionResult WeiXinLoginCallBack(string auth_code, string state, int expires_in)
        {
            if (CRMWeixinAppManager.Instance.GetPath(state) == null)
                return RedirectToErrorPage("安全信息验证失败，无法继续微信身份登录！");

            string errorMsg;

            WeiXinLoginUser user = WeiXinOAuthManager.GetWeiXinLoginUser(CRMWeixinAppManager.Instance.GetAddressBookMenuAccessToken.Access_Token, auth_code, out errorMsg);

            if (user == null)
                return RedirectToErrorPage(errorMsg);

            if (string.IsNullOrEmpty(user.user_info.userid))
                return RedirectToErrorPage("微信身份验证失败，不是有效的企业内部员工");



            string clientIP = UserHelper.GetClientIP();

            // Unlike the app flow, this login is recorded as LoginStyle.PCWeb and issues no
            // WeiXinUserSecret token.
            LoginUserInfo loginInfo = UserLoginProcess.WeiXinUserLogin(new LoginModel() { AccountName = user.user_info.userid }, LoginStyle.PCWeb, clientIP);

            Session["CRM_USERINFO"] = loginInfo.CacheKey;

            return new RedirectResult(ResourceRef.Url(ConstDefined.MainPageUrl));

        }

        #endregion

        [HttpGet]
        public ActionResult WeiXinLogin()
        {
            string errorMsg;
            //设置通讯录接口工具跳转地址
            return new RedirectResult(CRMWeixinAppManager.Instance.getWeiXinLoginUrl("~/OAuth/WeiXinLoginCallBack/", out errorMsg));
        }
    }
}
