/*
 * Supplies the ERP database to data-access classes derived from this one by overriding DbInstance.
 * It builds an MSSql Database from the configured ERP connection string on first use and caches it
 * in a shared field.
 */
using System;
using System.Threading;
using ZalvoLio.Common;
using ZalvoLio.Frame.Configuration;
using ZalvoLio.Frame.Const;
using ZalvoLio.Frame.Db;
using static ZalvoLio.Common.Resources.UILang;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace ZalvoLio.PubBusiness.ERP
{
    public class ErpDalBase : CrmDalBase
    {
        protected override Database DbInstance
        {
            get
            {
                // Fast path: once an instance is cached, it is returned without taking the lock.
                if (_DbInstance != null)
                {
                    return _DbInstance;
                }

                lock (_lock)
                {
                    // A missing or empty ERP connection string throws a localized error. Nothing
                    // is cached in that case, so every later access checks again.
                    if (string.IsNullOrEmpty(ZalvoLio.Frame.Configuration.Configuration.Instance.Setting.DBConfigInfo.ErpDbConstr))
                    {
                        throw new Exception(SystemManage.ERP_NOT_CONFIG_DB);
                    }

                    var db = DbFactory.CreateDatabaseInstance(SupportDBType.MSSql, ZalvoLio.Frame.Configuration.Configuration.Instance.Setting.DBConfigInfo.ErpDbConstr);
                    // Publishes the new instance atomically, so readers on the fast path see
                    // either null or a fully built instance.
                    Interlocked.Exchange(ref _DbInstance, db);
                }

                return _DbInstance;
            }
        }
    }
}
