// Stand-in for Enterprise Library Data (Microsoft.Practices.EnterpriseLibrary.Data.Configuration.DatabaseSettings),
// which no registry serves; written from the project's callers: only what DatabaseFactory reads.
using System.Configuration;

namespace Microsoft.Practices.EnterpriseLibrary.Data.Configuration
{
    /// <summary>The &lt;dataConfiguration defaultDatabase="..."/&gt; section of the application's config.</summary>
    public class DatabaseSettings : ConfigurationSection
    {
        public const string SectionName = "dataConfiguration";

        [ConfigurationProperty("defaultDatabase", IsRequired = false)]
        public string DefaultDatabase
        {
            get { return (string)this["defaultDatabase"]; }
            set { this["defaultDatabase"] = value; }
        }
    }
}
