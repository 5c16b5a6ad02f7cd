/*
 * Wraps a connection string in an Enterprise Library SqlDatabase, so both DAL classes obtain their
 * Database the same way. Each DataFactory holds its own instance.
 */
using Microsoft.Practices.EnterpriseLibrary.Data;
using Microsoft.Practices.EnterpriseLibrary.Data.Sql;
using System.Data.SqlClient;

namespace ZalvoLio.FullIndex
{
    internal class DataFactory
    {
        private Database _instance = null;

        public DataFactory(string con)
        {
            _instance = new SqlDatabase(con);
        }

        public Database DbInstance
        {
            get
            {
                return _instance;
            }
        }
    }
}
