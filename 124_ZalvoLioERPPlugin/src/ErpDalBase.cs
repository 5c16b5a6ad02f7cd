/*
 * Gives ERP data-access classes a SQL Server database handle that is built on first use from the
 * configured ERP connection string and cached for later calls.
 */
using System;

using ZalvoLio.Frame.Db;
using ZalvoLio.Frame.Const;
using Microsoft.Practices.EnterpriseLibrary.Data;
using ZalvoLio.Frame.Configuration;
using System.Threading;
using ZalvoLio.Common;
using static ZalvoLio.Common.Resources.UILang;

namespace ZalvoLio.ERP.Plugin
{
    public class ErpDalBase : CrmDalBase
    {
        protected override Database DbInstance
        {
            get
            {
                // Once a handle is cached, this returns it at once, without taking the lock or
                // reading the configuration again.
                if (_DbInstance != null)
                {
                    return _DbInstance;
                }
                lock (_lock)
                {
                    // If the ERP connection string is null or empty, this throws with the
                    // localized not-configured message instead of building a handle.
                    if (string.IsNullOrEmpty(Configuration.Instance.Setting.DBConfigInfo.ErpDbConstr))
                    {
                        throw new Exception(SystemManage.ERP_NOT_CONFIG_DB);
                    }
                    Database db = DbFactory.CreateDatabaseInstance(SupportDBType.MSSql, Configuration.Instance.Setting.DBConfigInfo.ErpDbConstr);
                    Interlocked.Exchange(ref _DbInstance, db);
                }
                return _DbInstance;
            }
        }
    }
}
