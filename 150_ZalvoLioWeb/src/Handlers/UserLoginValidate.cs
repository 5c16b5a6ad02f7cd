/*
 * Validates a posted login form and replies with JSON for mobile clients, or with a script calling
 * top.login_ok for the PC page. It reads the account, password hash, captcha, hardware MAC and
 * client flags, refreshes the KeySecuryConfigInfo configuration, and runs a login-limit check
 * first when the hardware-binding plugin is present and valid. That check can stop the login with
 * a bind prompt, allow it and queue the MAC for binding, or throw. The login itself runs through
 * UserLoginProcess.UserLogin, and the cache key lands in session under CRM_USERINFO.
 */
using System;
using System.Linq;
using System.Text;
using System.Web;
using ZalvoLio.PubBusiness.UserLoginProcess;
using ZalvoLio.Model;
using System.Web.SessionState;
using ZalvoLio.Business.SystemManage;
using ZalvoLio.Business.MyTask;
using ZalvoLio.Common.Exception;
using ZalvoLio.PubBusiness.Configuration;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Resources;
using System.Web.Mvc;
using ZalvoLio.Common.Web;
namespace ZalvoLio.Web.Handlers
{
    public class UserLoginValidate : IHttpHandler, IRequiresSessionState
    {
        public void ProcessRequest(HttpContext context)
        {
            HttpRequest request = context.Request;
            // A GET request is refused with a 404 before any response header is set; every other
            // verb continues.
            if (request.RequestType.ToUpper() == "GET")
            {
                throw new HttpException(404, "必须以POST方式提交登录验证请求");
            }
            HttpSessionState session = context.Session;
            HttpResponse response = context.Response;
            response.Clear();
            response.ContentEncoding = Encoding.UTF8;
            response.ContentType = "text/html";

            bool isMobile = false;
            // IsMobile is parsed outside the try block because the catch needs it to choose the
            // reply format. As a result, a value other than true or false throws FormatException
            // out of the handler instead of going through ProcessReturn.
            if (!string.IsNullOrWhiteSpace(request.Form["IsMobile"]))
            {             
                isMobile = bool.Parse(request.Form["IsMobile"].ToString());
            }

            try
            {
                LoginModel loginModel = new LoginModel();
                // Each field is read only when it is non-blank. The account, password and captcha
                // are trimmed, while HardwareMAC is kept as sent.
                if (!string.IsNullOrWhiteSpace(request.Form["AccountName"]))
                    loginModel.AccountName = request.Form["AccountName"].Trim();
                if (!string.IsNullOrWhiteSpace(request.Form["PasswordMD5"]))
                    loginModel.Password = request.Form["PasswordMD5"].Trim();
                //是否需要验证码
                if (!string.IsNullOrWhiteSpace(request.Form["ValidateCode"]))
                    loginModel.ValidateCode = request.Form["ValidateCode"].Trim();
                //硬件验证
                if (!string.IsNullOrWhiteSpace(request.Form["HardwareMAC"]))
                    loginModel.HardwareMAC = request.Form["HardwareMAC"];


                // A blank account stops here with the localized REQUIRED_ACCOUNTNAME message,
                // which the catch block reports.
                if (string.IsNullOrWhiteSpace(loginModel.AccountName))
                {
                    throw new Exception(UILang.Login.REQUIRED_ACCOUNTNAME);
                }


                string strLockNum = String.Empty;
                int nUserRank = 0;
                bool isIE = false;

                if (!string.IsNullOrWhiteSpace(request.Form["strLockNum"]))
                    strLockNum = request.Form["strLockNum"].Trim();

                // nUserRank stays 0 when it is absent. A non-numeric value makes Convert.ToInt32
                // throw, and that message is reported as the error.
                if (!string.IsNullOrWhiteSpace(request.Form["nUserRank"]))
                    nUserRank = Convert.ToInt32(request.Form["nUserRank"]);

                // isIE is true only for the exact text "true"; "True" leaves it false.
                if (!string.IsNullOrWhiteSpace(request.Form["isIE"]))
                    isIE = request.Form["isIE"] == "true";

                string errorMsg = string.Empty;

                //首次刷新系统配置
                SystemConfigManager.Create<KeySecuryConfigInfo>(true);//必须刷新配置，刷新配置第一才加载     

                // isContinue records that the hardware check has already written a reply, which
                // skips the normal login below. bindMacUserType, when set, is the user type whose
                // MAC is bound after a successful login.
                bool isContinue = false;
                string bindMacUserType = null;

                #region 加入对硬件的验证
                // The hardware block runs only when the binding service exists and the plugin with
                // this id passes CheckPlugIsValidate; otherwise login proceeds without it.
                if (OutSidePlugInterfaceManager.Manager.Instance.CheckServiceExists(typeof(OutSidePlugInterface.IPlugin_BindHardwareInfo)))
                {
                    if (OutSidePlugInterfaceManager.Manager.Instance.CheckPlugIsValidate(OutSidePlugInterfaceManager.Manager.Instance.GetPlugin("3a8b26b20c34456cb8b53d512426ec29")))
                    {
                        //检查用户登录限制
                        var userInnerObjectTypeID = new UserManagerDAL().SelectUserTypeID(loginModel.AccountName);
                        if (userInnerObjectTypeID!=null)
                        {
                            var userType = userInnerObjectTypeID["InnerObjectTypeID"].ToString();

                            var isWork = new ExceptionTimeManager(new LoginUserInfo() { TypeID = userType }).CheckWorkday(DateTime.Today, userType);

                            var result = OutSidePlugInterfaceManager.Manager.Instance.BindHardwareInfoPlug.CheckLoginLimit(userType, isWork, isMobile, loginModel.HardwareMAC);

                            if (result != null)
                            {
                                // With code 1, BindMac set to "true" stores the user type and lets
                                // login continue. Code 1 without BindMac writes the plugin's error
                                // as a bind reply with errorCode 1 and skips login. Any other code
                                // throws the plugin's error, and a null result leaves login
                                // unaffected.
                                if (Convert.ToInt32(result["code"]) == 1)
                                {
                                    if (request.Form["BindMac"] == "true")//绑定
                                    {
                                        bindMacUserType = userType;//登录验证通过后绑定Mac
                                    }
                                    else
                                    {
                                        isContinue = true;
                                        errorMsg = result["error"].ToString();
                                        response.Write(ProcessReturn(errorMsg, ResourceRef.Url(isMobile ? "~/m/Index/" : ConstDefined.MainPageUrl), isMobile,true));
                                    }
                                }                               
                                else
                                {
                                    throw new Exception(result["error"].ToString());
                                }
                            }
                        }   
                    }
                }
                #endregion

                if (!isContinue)
                {
                    LoginStyle style = isMobile ? LoginStyle.MobileWeb : LoginStyle.PCWeb;
                    string clientIP = UserHelper.GetClientIP();
                    LoginUserInfo loginInfo = UserLoginProcess.UserLogin(loginModel, style, isMobile, clientIP, strLockNum, isIE, nUserRank, out errorMsg);
                    // The MAC is bound only once UserLogin has returned a user, so a rejected
                    // login binds nothing.
                    if (bindMacUserType != null && loginInfo != null)
                    {
                        OutSidePlugInterfaceManager.Manager.Instance.BindHardwareInfoPlug.AddMac(bindMacUserType, loginModel.HardwareMAC, 1);//绑定Mac
                    }

                    //更新Session
                    session["CRM_USERINFO"] = loginInfo.CacheKey;
                    // A non-empty errorMsg from UserLogin is still sent together with the target
                    // URL, so the client receives both a message and a destination.
                    if (string.IsNullOrWhiteSpace(errorMsg))
                    {
                        response.Write(ProcessReturn(null, ResourceRef.Url(isMobile ? "~/m/Index/" : ConstDefined.MainPageUrl), isMobile));
                    }
                    else
                    {
                        response.Write(ProcessReturn(errorMsg, ResourceRef.Url(isMobile ? "~/m/Index/" : ConstDefined.MainPageUrl), isMobile));
                    }
                }
            }
            catch (Exception ex)
            {
                response.Write(ProcessReturn(ex.Message, null, isMobile));
            }
        }

        /// <summary>
        /// Builds the reply. error is set only for a non-empty message, with errorCode 1 for a bind
        /// prompt and 0 otherwise; value holds the URL or null. Mobile callers get the bare JSON,
        /// while PC callers get a script block wrapping the same JSON in top.login_ok(…).
        /// </summary>
        private string ProcessReturn(string errorMsg, string value,bool isMobile,bool isBindMac = false)
        {
            AjaxRequestResult result = new AjaxRequestResult();
            if (!string.IsNullOrEmpty(errorMsg))
            {
                result.error = new AjaxRequestErrorInfo()
                {
                    errorCode = isBindMac ? 1 : 0,
                    errorType = CustomExceptionType.SystemException,
                    message = errorMsg
                };
            }
            else
            {
                result.error = null;
            }
            if (!string.IsNullOrEmpty(value))
            {
                result.value = value;
            }
            else
            {
                result.value = null;
            }


            if (isMobile)
                return result.ToJsonString();
            else
            {
                StringBuilder script = new StringBuilder();
                script.AppendLine("<script type=\"text/javascript\">");
                script.Append("top.login_ok(");
                script.Append(result.ToJsonString());
                script.AppendLine(")");
                script.AppendLine("</script>");
                return script.ToString();
            }
        }



        public bool IsReusable
        {
            get
            {
                return false;
            }
        }
    }
}
