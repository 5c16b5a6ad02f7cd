/*
 * Base for business-logic classes. It gives each subclass a logger that is created on first use,
 * the logged-in user read from the web session, and small helpers for null strings, empty tables
 * and reversed ranges. CurrentUserInfo works only inside an HTTP request that has session state.
 */
using System.Data;
using System.Web;
using ZalvoLio.Frame.Configuration;
using ZalvoLio.Model;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using System.Web.Security;

namespace ZalvoLio.BLL
{
    public abstract class CrmBllBase
    {
        private CrmLogger _logger;

        protected CrmLogger Logger
        {
            get
            {
                if (_logger == null)
                {
                    _logger = new CrmLogger();
                }
                return _logger;
            }
        }

        protected LoginUserInfo CurrentUserInfo
        {
            get
            {
                // When the session holds no user, the forms-authentication ticket is cleared
                // before the exception is thrown, so the client is signed out as well as rejected.
                var objSession = HttpContext.Current.Session;
                if (objSession[ConstDefined.UserSessionName] != null)
                {
                    return (LoginUserInfo)objSession[ConstDefined.UserSessionName];
                }
                FormsAuthentication.SignOut();
                throw new BusinessException(UILang.Base.USER_SESSION_LOST);
            }
        }

        protected static string ConvertNullToEmptyString(string obj)
        {
           return string.IsNullOrEmpty(obj) ? string.Empty : obj;
        }
        protected bool ChkDataTableHasRow(DataTable dt)
        {
            return dt != null && dt.Rows.Count > 0;
        }
        /// <summary>
        /// Swaps the pair when it is reversed, so lower &lt;= upper afterwards. For example, lower
        /// 10 and upper 5 become 5 and 10. Equal values stay as they are.
        /// </summary>
        protected static void ChkChange(ref decimal lower, ref decimal upper)
        {
            if (lower > upper)
            {
                decimal tmp = upper;
                upper = lower;
                lower = tmp;
            }
        }
        protected static void ChkChange(ref System.DateTime lower, ref System.DateTime upper)
        {
            if (lower > upper)
            {
                System.DateTime tmp = upper;
                upper = lower;
                lower = tmp;
            }
        }
    }

}
