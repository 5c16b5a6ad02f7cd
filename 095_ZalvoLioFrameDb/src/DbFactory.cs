/*
 * Turns a SupportDBType value and connection string into an Enterprise Library Database: MSSql
 * gives SqlDatabase, Oracle gives OracleDatabase.
 */
using ZalvoLio.Frame.Const;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Microsoft.Practices.EnterpriseLibrary.Data.Oracle;
using Microsoft.Practices.EnterpriseLibrary.Data.Sql;
using System;

namespace ZalvoLio.Frame.Db
{
    public class DbFactory
    {
        public static Database CreateDatabaseInstance(SupportDBType dbtype, string constr)
        {
            switch (dbtype)
            {
                case SupportDBType.MSSql:
                    return new SqlDatabase(constr);
                case SupportDBType.Oracle:
                    return new OracleDatabase(constr);
                // Other values, including undefined integers cast to the enum, throw a plain
                // Exception instead of returning null.
                default:
                    throw new Exception("不支持的数据库类型");
            }
        }
    }
}
