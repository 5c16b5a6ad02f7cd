/*
 * Reads the column lists and row data for employee and interunit exports by calling stored
 * procedures and returning the first result table of each. Callers first get the available
 * columns, then pass the chosen column ids back as integer lists. ColToXML turns those lists into
 * a small XML string, which is sent as a string parameter. Id lists are sent as one string after
 * ReplaceSqlInjectChar. Every method shares one error pattern: CrmCustomException passes through
 * unchanged, and any other exception is logged with a localized prefix and rethrown as
 * ProgramException with code -1.
 */
using System;
using System.Data;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using System.Collections.Generic;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.DAL
{
    /// <summary>
    /// 自定义数据导出数据访问层
    /// </summary>
    public class DataExportManagerDAL : CrmDalBase
    {
        /// <summary>
        /// Returns the employee columns that can be exported, taken from the first table of the
        /// procedure's result set; the procedure takes no parameters.
        /// </summary>
        public DataTable SelectEmployeeExportCols()
        {
            try
            {
                using (var dbComm = DbInstance.GetStoredProcCommand("spCRM_SelectEmployeeExportCols"))
                {
                    var ds = DbInstance.ExecuteDataSet(dbComm);
                    return ds.Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                // Catch clauses are matched in order, so this one must stay first; a custom
                // exception that is already typed reaches the caller unchanged and is not logged a
                // second time.
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                // The log gets the localized data-access text followed by the full exception on a
                // new line, but the ProgramException keeps only the message.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// employeeIds travels as a single string, so its separator format is whatever the
        /// procedure parses. exportCols is sent as XML; an empty list sends an empty string instead
        /// of an empty root element.
        /// </summary>
        public DataTable SelectEmployeeExportData(string employeeIds, List<int> exportCols)
        {
            try
            {
                using (var dbComm = DbInstance.GetStoredProcCommand("spCRM_SelectEmployeeExportData"))
                {
                    DbInstance.AddInParameter(dbComm, "@EmployeeIds", DbType.String, employeeIds.ReplaceSqlInjectChar());
                    // Example: exportCols [3, 7] becomes <root><col id="3" /><col id="7"
                    // /></root>.
                    DbInstance.AddInParameter(dbComm, "@ExportCols", DbType.String, ColToXML(exportCols));
                    var ds = DbInstance.ExecuteDataSet(dbComm);
                    return ds.Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        public DataTable SelectInterunitExportData(string interunitIds, List<int> exportCols, List<int> contactCols)
        {
            try
            {
                using (var dbComm = DbInstance.GetStoredProcCommand("spCRM_SelectInterunitExportData"))
                {
                    DbInstance.AddInParameter(dbComm, "@InterunitIds", DbType.String, interunitIds.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbComm, "@ExportCols", DbType.String, ColToXML(exportCols));
                    DbInstance.AddInParameter(dbComm, "@ContactCols", DbType.String, ColToXML(contactCols));

                    var ds = DbInstance.ExecuteDataSet(dbComm);
                    return ds.Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        public DataTable SelectInterunitExportData(string interunitIds, List<int> exportCols)
        {
            return SelectInterunitExportData(interunitIds, exportCols, new List<int>());
        }

        /// <summary>
        /// Returns the interunit columns that can be exported for one template id; the id is passed
        /// to the procedure as an Int32 without further checks.
        /// </summary>
        public DataTable SelectInterunitExportCols(int coTempletId)
        {
            {
                try
                {
                    using (var dbComm = DbInstance.GetStoredProcCommand("spCrm_SelectInterunitExportCols"))
                    {
                        DbInstance.AddInParameter(dbComm, "@CoTempletID", DbType.Int32, coTempletId);
                        var ds = DbInstance.ExecuteDataSet(dbComm);
                        return ds.Tables[0];
                    }
                }
                catch (CrmCustomException)
                {
                    throw;
                }
                catch (System.Data.Common.DbException ex)
                {
                    Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                    throw new ProgramException(ex.Message, null, -1);
                }
                catch (Exception ex)
                {
                    Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                    throw new ProgramException(ex.Message, null, -1);
                }
            }
        }

        /// <summary>
        /// A null list throws at Count, and that exception is wrapped by the caller's generic
        /// catch. Ids are ints, so each id is written as digits with an optional minus sign and
        /// needs no XML escaping.
        /// </summary>
        private string ColToXML(List<int> cols)
        {
            if (cols.Count < 1)
            {
                return string.Empty;
            }

            var sb = new System.Text.StringBuilder();
            sb.Append("<root>");
            foreach (int t in cols)
            {
                sb.AppendFormat("<col id=\"{0}\" />", t);
            }

            sb.Append("</root>");
            return sb.ToString();
        }
    }
}
