/*
 * Replaces the inherited database property so that data access goes to the ERP database named in
 * the application settings, connecting as MSSql, and keeps that instance cached in the shared
 * _DbInstance field.
 */
using System;
using ZalvoLio.Common;
using ZalvoLio.Common.Resources;
using ZalvoLio.Frame.Config;
using ZalvoLio.Frame.Configuration;
using ZalvoLio.Frame.Const;
using ZalvoLio.Frame.Db;
using ZalvoLio.Model;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace ZalvoLio.PubBusiness.SalesRegisterDataExport
{
    /// <summary>
    /// 对接的数据库基类
    /// </summary>
    public class OrderDbBase : CrmDalBase
    {
        /// <summary>
        /// 进销存数据库实例
        /// </summary>
        protected override Database DbInstance
        {
            get
            {
                // Once an instance has been published, this fast path returns it without taking
                // the lock.
                if (_DbInstance != null)
                {
                    return _DbInstance;
                }

                lock (_lock)
                {
                    // An empty or null ERP connection string stops the property with an exception
                    // that carries the localized "not configured" message, so no database object
                    // is made.
                    if (string.IsNullOrEmpty(ZalvoLio.Frame.Configuration.Configuration.Instance.Setting.DBConfigInfo.ErpDbConstr))
                    {
                        throw new Exception(UILang.SystemManage.ERP_NOT_CONFIG_DB);
                    }
                  
                    var dbInstance = DbFactory.CreateDatabaseInstance(SupportDBType.MSSql, ZalvoLio.Frame.Configuration.Configuration.Instance.Setting.DBConfigInfo.ErpDbConstr);

                    // Interlocked.Exchange publishes the new instance atomically, so other threads
                    // on the fast path see either null or a fully built object.
                    System.Threading.Interlocked.Exchange(ref _DbInstance, dbInstance);
                } 
                return _DbInstance;
            }
        }
    }
}
