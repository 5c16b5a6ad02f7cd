/*
 * Gives Dapper-based data-access classes a logger and a database object, both created on first use
 * and kept per instance. The database getter reads the connection string and database type from
 * the shared configuration. It builds the database through DbFactory under a lock and keeps it in
 * _DbInstance for later calls.
 */
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Common.Util;
using ZalvoLio.Frame.Configuration;
using ZalvoLio.Frame.DapperDB;
using System;
using System.Threading;

namespace ZalvoLio.BaseClass
{
    /// <summary>
    /// Dapper数据访问层基类
    /// </summary>
    public abstract class CrmDapperDalBase
    {   /// <summary>
            /// 数据库对象
            /// </summary>
        protected DapperDataBase _DbInstance;

        private CrmLogger _logger;
        /// <summary>
        /// 日志
        /// </summary>
        protected CrmLogger Logger
        {
            get
            {
                // The logger is built on the first read, and the same object is returned after
                // that.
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
        protected virtual DapperDataBase DbInstance
        {
            get
            {
                // Once a database has been stored, it is returned without taking the lock or
                // reading the configuration again.
                if (_DbInstance != null)
                {
                    return _DbInstance;
                }
                lock (_lock)
                {
                    var strConn = Configuration.Instance.Setting.DBConfigInfo.ConStr;
                    // A blank or whitespace-only connection string throws a BusinessException
                    // before anything is stored, so _DbInstance stays null and the next call tries
                    // again.
                    if (string.IsNullOrWhiteSpace(strConn))
                    {
                        throw new BusinessException(Base.CONNSTRING_ISEMPTY);
                    }

                    var database = DbFactory.CreateDatabaseInstance(Configuration.Instance.Setting.DBConfigInfo.CurrDbType, strConn);
                    Interlocked.Exchange(ref _DbInstance, database);
                }
                return _DbInstance;
            }
        }
        /// <summary>
        /// This lock object belongs to each instance, so it orders DbInstance reads only within a
        /// single object.
        /// </summary>
        private Object _lock = new Object();
    }
}
