/*
 * Gives derived classes a lazily created logger and the logged-in user read from the HTTP session.
 * When the session holds no user, the forms-authentication sign-out runs and a BusinessException
 * carrying the session-lost message is thrown.
 */
using ZalvoLio.Common.Util;
using System.Web;
using System.Web.SessionState;
using ZalvoLio.Common.Exception;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Common.Model;

namespace ZalvoLio.Common
{
    /// <summary>
    /// CRM系统内BLL基类
    /// </summary>
    public abstract class CrmBllBase
    {

        #region 属性

        private CrmLogger _logger;
        /// <summary>
        /// 日志工具
        /// </summary>
        protected CrmLogger Logger
        {
            get
            {
                // Created on first access and then reused by the same instance.
                if (_logger == null)
                {
                    _logger = new CrmLogger();
                }
                return _logger;
            }
        }
        /// <summary>
        /// 当前会话中的登录用户信息
        /// </summary>
        protected LoginUserInfo CurrentUserInfo
        {
            get
            {
                //不用CurrentLoginUser.Get();因为部分代码catch(BusinessException be)
                //然后把异常的message与页面/AJAX一起响应，所以要抛出BusinessException
                HttpSessionState Session = HttpContext.Current.Session;
                if (Session[Resources.ConstDefined.UserSessionName] != null)
                    return (LoginUserInfo)Session[Resources.ConstDefined.UserSessionName];

                // Signing out before throwing removes the forms-authentication ticket, so a
                // request with no session user does not stay signed in.
                System.Web.Security.FormsAuthentication.SignOut();
                throw new BusinessException(Resources.UILang.Base.USER_SESSION_LOST);
            }

        }

        #endregion

    }
}
