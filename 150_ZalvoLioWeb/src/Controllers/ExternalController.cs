/*
 * Signs a user in from a GET link whose query string carries the login fields, stores the
 * resulting cache key in session under CRM_USERINFO, and redirects to the main page. The two
 * actions follow the same path and differ only in how the password is prepared: one URL-decodes it
 * as given, the other passes it through CRMBusinessUtil.Dencrypt and then GetMd5HashCode. Any
 * exception raised on the way is rendered through the Error view with its message as the model.
 */
using System;
using System.Web;
using System.Web.Mvc;
using ZalvoLio.Business.SystemManage;
using ZalvoLio.Common.Web;
using ZalvoLio.PubBusiness.UserLoginProcess;
using ZalvoLio.Model;
using ZalvoLio.Common.Resources;
using System.Web.UI;
using ZalvoLio.Common.Util;
using System.Web.UI.WebControls;

namespace ZalvoLio.Web.Controllers
{
    public class ExternalController : Controller
    {
        [HttpGet]
        public ActionResult RedirectByMd5(LoginModel loginInfo)
        {
            try
            {
                //ip
                string clientIP = UserHelper.GetClientIP();
                // Both fields are URL-decoded before login, and the decoded password goes to
                // UserLogin as it stands.
                loginInfo.AccountName = Server.UrlDecode(loginInfo.AccountName);
                loginInfo.Password = Server.UrlDecode(loginInfo.Password);
                //type     
                LoginUserInfo entity = UserLoginProcess.UserLogin(loginInfo, LoginStyle.PCWeb, clientIP);
                Session["CRM_USERINFO"] = entity.CacheKey;
                return new RedirectResult(ResourceRef.Url(ConstDefined.MainPageUrl));
            }
            catch (Exception ex)
            {
                return View("Error", null, ex.Message);
            }
        }





        [HttpGet]
        public ActionResult RedirectByCrmPwd(LoginModel loginInfo)
        {
            try
            {
                //ip
                string clientIP = UserHelper.GetClientIP();
                loginInfo.AccountName = Server.UrlDecode(loginInfo.AccountName);
                // A blank password is left untouched so Dencrypt is never called on it; otherwise
                // the decrypted text is hashed with GetMd5HashCode. Unlike RedirectByMd5, the
                // password is not URL-decoded here.
                if (!string.IsNullOrWhiteSpace(loginInfo.Password))
                { 
                    loginInfo.Password = CRMBusinessUtil.Dencrypt(loginInfo.Password).GetMd5HashCode();
                }

                //type                 
                LoginUserInfo entity = UserLoginProcess.UserLogin(loginInfo, LoginStyle.PCWeb, clientIP);
                Session["CRM_USERINFO"] = entity.CacheKey;
                return new RedirectResult(ResourceRef.Url(ConstDefined.MainPageUrl));
            }
            catch (Exception ex)
            {
                return View("Error", null, ex.Message);
            }
        }
    }
}
