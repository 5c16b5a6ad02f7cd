/*
 * Base class for data-access classes. It creates the database connection object on first use and
 * keeps it for the life of the instance. The connection string comes from configuration and is
 * decrypted at that point, and the configured database type is passed along with it. It also
 * creates a logger on first use and reads the logged-in user from the HTTP session. When no user
 * is in the session, it signs the client out and throws.
 */
using System;
using System.Data.Common;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Frame.Configuration;
using ZalvoLio.Frame.Db;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Web.Security;
using System.Web;
using System.Web.SessionState;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Model;

namespace ZalvoLio.Common
{
    /// <summary>
    /// 数据访问层基础类（所有数据访问类的继承的广义父类，在创建所有数据访问层过程中尽量继承于该类）。
    /// </summary>
    public abstract class CrmDalBase
    {
        /// <summary>
        /// Cached database object, built on the first DbInstance read and reused by every later
        /// read on the same instance.
        /// </summary>
        private Database _DbInstance;
        private CrmLogger _logger;

        /// <summary>
        /// 日志记录器。
        /// </summary>
        protected CrmLogger Logger
        {
            get
            {
                if (this._logger == null)
                {
                    this._logger = new CrmLogger();
                }
                return this._logger;
            }
        }

        /// <summary>
        /// 获取当前登录用户。
        /// </summary>
        /// <returns></returns>
        public LoginUserInfo CurrentUserInfo
        {
            get
            {
                HttpSessionState session = HttpContext.Current.Session;
                // Needs a current HTTP request with session state; the stored value is cast
                // straight to LoginUserInfo.
                if (session[Resources.ConstDefined.UserSessionName] != null)
                {
                    return (LoginUserInfo)session[Resources.ConstDefined.UserSessionName];
                }
                else
                {
                    // The forms-authentication ticket is cleared before the exception, so the
                    // client is no longer treated as signed in.
                    FormsAuthentication.SignOut();
                    throw new ZalvoLio.Common.Exception.BusinessException(Resources.UILang.Base.USER_SESSION_LOST, null, -1);
                }
            }
        }

        /// <summary>
        /// 获取私有的数据库实例  
        /// </summary>
        protected virtual Database DbInstance
        {
            get
            {
                if (this._DbInstance == null)
                {
                    string connStr = Configuration.Instance.Setting.DBConfigInfo.ConStr;
                    // An empty or whitespace-only setting fails here with a business exception,
                    // before the factory or decryption is reached.
                    if (string.IsNullOrWhiteSpace(connStr))
                    {
                        throw new ZalvoLio.Common.Exception.BusinessException(Resources.UILang.Base.CONNSTRING_ISEMPTY, null, -1);
                    }
                    // The configured string is kept encrypted and only decrypted for this call;
                    // the property is virtual so a subclass can supply another database.
                    this._DbInstance = DbFactory.CreateDatabaseInstance(Configuration.Instance.Setting.DBConfigInfo.CurrDbType, Frame.Config.DbConfig.Decrypt(connStr));
                }
                return this._DbInstance;
            }
        }

    }

}
