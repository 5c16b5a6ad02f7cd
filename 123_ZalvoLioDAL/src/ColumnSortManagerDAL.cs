/*
 * Reads and rewrites the display order of columns kept per resource type and template. The
 * constructor fixes both keys once, and both methods use them to choose the rows they touch.
 * SelectColumns returns the stored rows sorted by SortOrder. UpdateOrderSetting turns a compact
 * "id:order" list into an XML document and passes it to a stored procedure. Both methods log
 * database and unexpected errors, then rethrow them as ProgramException, while CrmCustomException
 * passes through untouched.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using Microsoft.Practices.EnterpriseLibrary.Data;
using ZalvoLio.Model;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;

namespace ZalvoLio.DAL
{
    public class ColumnSortManagerDAL : CrmDalBase
    {
        /// <summary>
        /// Sent to the database as its ToString() text, so the stored key must match that text
        /// exactly.
        /// </summary>
        private CrmBizObjectType ResourceType;
        private int TemplateId;
        public ColumnSortManagerDAL(CrmBizObjectType resourceType, int templateId)
        {
            ResourceType = resourceType;
            TemplateId = templateId;
        }

        public DataTable SelectColumns()
        {
            try
            {
                // Rows come back with the lowest SortOrder first, so callers can show them in
                // table order without sorting again.
                string sqlQuery = 
                               @"SELECT ID,TagObjectValue,SortOrder
                               FROM [CRM_ConstDefineCusSetting]
                               WHERE [CoObject] = @CoObject 
                                    AND CoTempletID=@CoTempletID ORDER BY [SortOrder] ASC";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sqlQuery))
                {
                    DbInstance.AddInParameter(cmd, "@CoObject", DbType.String, ResourceType.ToString());
                    DbInstance.AddInParameter(cmd, "@CoTempletID", DbType.Int32, TemplateId);

                    // The query yields one result set; when nothing matches, the table is empty
                    // rather than null.
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                // Custom exceptions are rethrown with their stack trace and are not logged or
                // wrapped; this clause must stay first or the general handler would catch them.
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, e));
                // Callers receive only the message text; the full exception, with its stack,
                // survives only in the log entry.
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// Expects comma-separated "id:order" pairs; for example "12:1,15:2" becomes
        /// &lt;Fields&gt;&lt;Field ID="12" SortOrder="1"/&gt;&lt;Field ID="15"
        /// SortOrder="2"/&gt;&lt;/Fields&gt;. An empty string or an entry with no colon makes
        /// pair[1] throw IndexOutOfRangeException, which the general handler wraps. A null argument
        /// fails on Split in the same way.
        /// </summary>
        public void UpdateOrderSetting(string orderSetting)
        {
            try
            {
                StringBuilder sbOrderSetting = new StringBuilder(512);
                sbOrderSetting.Append("<Fields>");
                foreach (string oneCol in orderSetting.Split(','))
                {
                    string[] pair = oneCol.Split(':');
                    sbOrderSetting.AppendFormat(@"<Field ID=""{0}"" SortOrder=""{1}""/>", pair[0], pair[1]);
                }
                sbOrderSetting.Append("</Fields>");

                // The procedure receives the XML as plain string text together with the two keys
                // fixed at construction.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_SortColumn"))
                {
                    DbInstance.AddInParameter(cmd, "@ResourceType", DbType.String, ResourceType.ToString());
                    DbInstance.AddInParameter(cmd, "@TemplateId", DbType.Int32, TemplateId);
                    DbInstance.AddInParameter(cmd, "@OrderSetting", DbType.String, sbOrderSetting.ToString());

                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }
    }
}
