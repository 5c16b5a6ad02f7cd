/*
 * SQL Server implementation: each call to CreateOpenConnection opens a new SqlConnection from the
 * stored connection string.
 */
using System.Data.Common;
using System.Data.SqlClient;

namespace ZalvoLio.Frame.DapperDB
{
    public class MSSqlDapperDB: DapperDataBase
    {
        public MSSqlDapperDB(string constr, int? commandTimeout = null)
            : base(constr, commandTimeout) {}

        public override DbConnection CreateOpenConnection()
        {
            SqlConnection conn = new SqlConnection(this.ConnectionString);
            // Opened here because callers use the connection directly without opening it.
            conn.Open();
            return conn;
        }
    }
}
