/*
 * Exposes an upgrade SQL script via IExecuteSQL by reading text embedded in this assembly, with
 * fixed description and product-name strings.
 */
using System.Text;
using ZalvoLio.Sql;
using System.IO;
using System.Reflection;

namespace UpdateSql
{
    public class SQl : IExecuteSQL
    {
        public string Description
        {
            get
            {
                return "任我行CRM升级脚本";
            }
        }

        public string ProductName
        {
            get
            {
                return "任我行ECT";
            }
        }

        public string SQL
        {
            get
            {
                // The resource name is built from this class's namespace, so renaming the
                // namespace breaks the lookup; the text is decoded with the system default
                // encoding.
                StreamReader streamReader = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream(this.GetType().Namespace + ".UpdateSQL.sql"), Encoding.Default);
                return streamReader.ReadToEnd();
            }
        }
    }
}
