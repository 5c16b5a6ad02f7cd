/*
 * Gives the sales register export its database connection, built on first use from the ERP
 * connection string in configuration and then cached in _DbInstance.
 */
using System;
using Microsoft.Practices.EnterpriseLibrary.Data;
using ZalvoLio.Common;
using ZalvoLio.Frame.Db;
using ZalvoLio.Frame.Const;
using ZalvoLio.Frame.Config;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.PubBusiness.SalesRegisterDataExport
{
    public class OrderDB : CrmDalBase
    {
        protected override Database DbInstance
        {
            get
            {
                // Once an instance is cached, it is returned without taking the lock.
                if (_DbInstance != null)
                {
                    return _DbInstance;
                }

                lock (_lock)
                {
                    if (
                        string.IsNullOrEmpty(
                            ZalvoLio.Frame.Configuration.Configuration.Instance.Setting.DBConfigInfo.ErpDbConstr))
                    {
                        // Nothing is cached when the string is missing, so every access throws
                        // until it is configured.
                        throw new Exception(UILang.SystemManage.ERP_NOT_CONFIG_DB);
                    }

                    // The connection is always created as SQL Server, whatever database the other
                    // settings name.
                    Database dbins = DbFactory.CreateDatabaseInstance(
                        SupportDBType.MSSql,
                        ZalvoLio.Frame.Configuration.Configuration.Instance.Setting.DBConfigInfo.ErpDbConstr);

                    System.Threading.Interlocked.Exchange(ref _DbInstance, dbins);
                }

                return _DbInstance;
            }
        }
    }
}
