/*
 * Holds one Database built by DbFactory at construction and runs SQL text through it.
 */
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data;

namespace ZalvoLio.Frame.Db
{
    public class DbQuery
    {
        private Database db;

        public DbQuery(Frame.Const.SupportDBType dbtype, string constr)
        {
            db = DbFactory.CreateDatabaseInstance(dbtype, constr);
        }

        public object ExecuteScalar(string Sql)
        {
            // Returns the first column of the first row; Sql is sent as unparameterized text.
            return db.ExecuteScalar(CommandType.Text, Sql);
        }       
    }
}
