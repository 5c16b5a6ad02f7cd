/*
 * Base for data-access classes built on Enterprise Library's Database type, offering a logger and
 * a database object cached in _DbInstance. DbInstance reads the current database type and
 * connection string from the shared configuration. It builds the database through DbFactory while
 * holding _lock, and later calls return the stored instance. Since _lock is protected, subclasses
 * can lock on the same object.
 */
using ZalvoLio.Common.Exception;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Common.Util;
using ZalvoLio.Frame.Configuration;
using ZalvoLio.Frame.Db;
using System;
using System.Threading;

namespace ZalvoLio.Common
{
    /// <summary>
    /// 数据访问层基类
    /// </summary>
    public abstract class CrmDalBase
    {
        /// <summary>
        /// 锁
        /// </summary>
        protected Object _lock = new Object();

        /// <summary>
        /// 数据库对象
        /// </summary>
        protected Microsoft.Practices.EnterpriseLibrary.Data.Database _DbInstance;

        private CrmLogger _logger;
        /// <summary>
        /// 日志
        /// </summary>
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

        /// <summary>
        /// 数据库实例
        /// </summary>
        protected virtual Microsoft.Practices.EnterpriseLibrary.Data.Database DbInstance
        {
            get
            {
                // Once set, the cached database is returned without locking or rereading the
                // configuration.
                if (_DbInstance != null)
                {
                    return _DbInstance;
                }
                lock (_lock)
                {
                    var strConn = Configuration.Instance.Setting.DBConfigInfo.ConStr;
                    // An empty or whitespace-only connection string throws a BusinessException
                    // before anything is stored, leaving _DbInstance null.
                    if (string.IsNullOrWhiteSpace(strConn))
                    {
                        throw new BusinessException(Base.CONNSTRING_ISEMPTY);
                    }

                    var database = DbFactory.CreateDatabaseInstance(Configuration.Instance.Setting.DBConfigInfo.CurrDbType, strConn);
                    // Interlocked.Exchange stores the new reference atomically with a full memory
                    // barrier, so later unlocked reads on the fast path see it.
                    Interlocked.Exchange(ref _DbInstance, database);
                }

                // The field is returned, not the local, so the caller gets whatever reference was
                // stored last.
                return _DbInstance;
            }
        }
    }
}
