/*
 * Maps a database type to its DapperDataBase subclass; only MSSql is handled, and any other value
 * throws.
 */
using System;
using System.Data.SqlClient;
using ZalvoLio.Frame.Const; 

namespace ZalvoLio.Frame.DapperDB
{
    public class DbFactory
    {
        public static DapperDataBase CreateDatabaseInstance(SupportDBType dbtype,string constr)
        {
          switch(dbtype)
          {
              case SupportDBType.MSSql:
                  // No command timeout is passed, so Dapper's default applies.
                  return new MSSqlDapperDB(constr);
              default:
              throw new Exception("不支持的数据库类型");
          }
        }
    }
}
