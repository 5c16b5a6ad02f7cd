/*
 * Base for data-access classes. It supplies a logger created on first use, the logged-in user from
 * the session, and one Enterprise Library Database per instance, plus an empty-table check.
 * Subclasses run their queries through DbInstance. Because DbInstance is virtual, a subclass can
 * override it to return a different database.
 */
using System.Web;
using ZalvoLio.Frame.Configuration;
using ZalvoLio.Frame.Db;
using ZalvoLio.Model;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data;
using ZalvoLio.Frame.Config;
using System.Web.Security;

namespace ZalvoLio.DAL
{
    public abstract class CrmDalBase
    {
        private Database _DbInstance;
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

        public LoginUserInfo CurrentUserInfo
        {
            get
            {
                // If the session holds no user, the code signs out of forms authentication and
                // then throws a BusinessException with the session-lost message, so callers never
                // receive a null user.
                var objSession = HttpContext.Current.Session;
                if (objSession[ConstDefined.UserSessionName] != null)
                {
                    return (LoginUserInfo)objSession[ConstDefined.UserSessionName];
                }
                FormsAuthentication.SignOut();
                throw new BusinessException(UILang.Base.USER_SESSION_LOST);
            }
        }

        protected virtual Database DbInstance
        {
            get
            {
                if (_DbInstance == null)
                {
                    // Built once per instance from the configured database type and the connection
                    // string (Configuration decrypts it when it reads setup.config), then reused.
                    _DbInstance = DbFactory.CreateDatabaseInstance(Configuration.Instance.Setting.DBConfigInfo.CurrDbType, Configuration.Instance.Setting.DBConfigInfo.ConStr);
                }
                return _DbInstance;
            }
        }

        /// <summary>
        /// Returns false for a null table as well as for one with zero rows, so callers need no
        /// separate null check.
        /// </summary>
        protected static bool ChkDataTableHasRow(DataTable dt)
        {
            return dt != null && dt.Rows.Count > 0;
        }
    }
}
