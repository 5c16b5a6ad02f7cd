// Stand-in for Enterprise Library Data (Microsoft.Practices.EnterpriseLibrary.Data.Oracle.OracleDatabase),
// which no registry serves; written from the project's callers: only the members they call.
using System.Data.Common;
using System.Data.OracleClient;

namespace Microsoft.Practices.EnterpriseLibrary.Data.Oracle
{
    /// <summary>Oracle through System.Data.OracleClient; parameter names are used as given.</summary>
    public class OracleDatabase : Database
    {
        public OracleDatabase(string connectionString)
            : base(connectionString, OracleClientFactory.Instance)
        {
        }

        protected override void DeriveParameters(DbCommand discoveryCommand)
        {
            OracleCommandBuilder.DeriveParameters((OracleCommand)discoveryCommand);
        }
    }
}
