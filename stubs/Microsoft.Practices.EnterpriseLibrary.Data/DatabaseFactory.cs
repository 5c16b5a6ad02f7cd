// Stand-in for Enterprise Library Data (Microsoft.Practices.EnterpriseLibrary.Data.DatabaseFactory),
// which no registry serves; written from the project's callers: only the members they call.
using System;
using System.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Data.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Data.Oracle;
using Microsoft.Practices.EnterpriseLibrary.Data.Sql;

namespace Microsoft.Practices.EnterpriseLibrary.Data
{
    /// <summary>Databases named by the &lt;connectionStrings&gt; of the application's config.</summary>
    public static class DatabaseFactory
    {
        /// <summary>
        /// The database named by the dataConfiguration section's defaultDatabase; without it, the
        /// last connection string (the application's own entries follow those of machine.config).
        /// </summary>
        public static Database CreateDatabase()
        {
            var settings = ConfigurationManager.GetSection(DatabaseSettings.SectionName) as DatabaseSettings;
            if (!string.IsNullOrEmpty(settings?.DefaultDatabase))
                return CreateDatabase(settings.DefaultDatabase);

            ConnectionStringSettingsCollection all = ConfigurationManager.ConnectionStrings;
            if (all.Count == 0)
                throw new InvalidOperationException("No connection string is configured.");
            return Create(all[all.Count - 1]);
        }

        public static Database CreateDatabase(string name)
        {
            ConnectionStringSettings settings = ConfigurationManager.ConnectionStrings[name];
            if (settings == null)
                throw new InvalidOperationException(string.Format("The connection string \"{0}\" is not configured.", name));
            return Create(settings);
        }

        private static Database Create(ConnectionStringSettings settings)
        {
            switch (settings.ProviderName)
            {
                case null:
                case "":
                case "System.Data.SqlClient":
                    return new SqlDatabase(settings.ConnectionString);
                case "System.Data.OracleClient":
                    return new OracleDatabase(settings.ConnectionString);
                default:
                    throw new NotSupportedException(string.Format(
                        "The provider \"{0}\" of connection string \"{1}\" is not supported.", settings.ProviderName, settings.Name));
            }
        }
    }
}
