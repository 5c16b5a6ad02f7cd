// Stand-in for Enterprise Library Data (Microsoft.Practices.EnterpriseLibrary.Data.Sql.SqlDatabase),
// which no registry serves; written from the project's callers: only the members they call.
using System.Data.Common;
using System.Data.SqlClient;

namespace Microsoft.Practices.EnterpriseLibrary.Data.Sql
{
    /// <summary>SQL Server through System.Data.SqlClient; parameter names get '@' when they lack it.</summary>
    public class SqlDatabase : Database
    {
        public SqlDatabase(string connectionString)
            : base(connectionString, SqlClientFactory.Instance)
        {
        }

        /// <summary>Discovered parameters start with @RETURN_VALUE, which takes no caller value.</summary>
        protected override int UserParametersStartIndex => 1;

        protected override string BuildParameterName(string name)
        {
            if (string.IsNullOrEmpty(name) || name[0] == '@')
                return name;
            return "@" + name;
        }

        protected override void DeriveParameters(DbCommand discoveryCommand)
        {
            SqlCommandBuilder.DeriveParameters((SqlCommand)discoveryCommand);
        }
    }
}
