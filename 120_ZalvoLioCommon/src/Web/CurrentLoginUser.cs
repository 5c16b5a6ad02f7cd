/*
 * Reads the logged-in user from the HTTP session. When no user is there, it either throws
 * BusinessException or returns null, depending on the flag; unlike CrmBllBase, it does not sign
 * out.
 */
using ZalvoLio.Common.Model;
using ZalvoLio.Model;
using ZalvoLio.Common.Exception;
using System.Web;
using System.Web.SessionState;
using static ZalvoLio.Common.Resources.UILang;

namespace ZalvoLio.Common.Web
{
    public static class CurrentLoginUser
    {
        public static LoginUserInfo Get(bool throwNotLoginException = true)
        {
            HttpSessionState Session = HttpContext.Current.Session;
            if (Session[Resources.ConstDefined.UserSessionName] != null)
                return (LoginUserInfo)Session[Resources.ConstDefined.UserSessionName];

            if (throwNotLoginException)
                throw new BusinessException(Resources.UILang.Base.USER_SESSION_LOST);
            return null;
        }

        public static bool IsAuthenticated()
        {
            HttpSessionState Session = HttpContext.Current.Session;
            // Checks only the session entry; forms-authentication state is not consulted.
            return (Session[Resources.ConstDefined.UserSessionName] != null);
        }
    }
}
