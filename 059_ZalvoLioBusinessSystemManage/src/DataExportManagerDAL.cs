/*
 * Runs the export queries for employees and units. Two stored procedures return the columns that
 * can be exported, and two more return the export data itself. One inline SQL query reads a
 * template's customer dynamic fields. Selected column ids reach the data procedures as a small XML
 * string built by ColToXML, and record ids reach them as one comma-separated string. Every method
 * returns only the first table of its result set, and all of them log and wrap failures in the
 * same way.
 */
using ZalvoLio.Common;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;

using ZalvoLio.Common.Resources;
using System.Data.SqlClient;


namespace ZalvoLio.Business.SystemManage
{
	public class DataExportManagerDAL : CrmDalBase
	{
        #region 员工数据导出

        /// <summary>
        /// 员工导出列查询
        /// </summary>
        /// <returns></returns>
        public DataTable SelectEmployeeExportCols()
        {
            try
            {
                // The using block disposes the command even when execution throws; the returned
                // table is already filled and stays usable after disposal.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_SelectEmployeeExportCols"))
                {
                    // If the procedure returns no result set, Tables[0] throws, and that lands in
                    // the general catch as an unknown error rather than a data access error.
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (DbException dex)
            {
                // The log gets the full exception with its stack trace, while the thrown
                // ProgramException keeps only the message text.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dex));
                throw new Common.Exception.ProgramException(dex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }


        /// <summary>
        /// 查询员工导出数据
        /// </summary>
        /// <param name="employeeIds">以逗号分隔的员工Id</param>
        /// <param name="exportCols"></param>
        /// <returns></returns>
        public DataTable SelectEmployeeExportData(string employeeIds, List<int> exportCols)
        {
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_SelectEmployeeExportData"))
                {
                    // The id string passes through StringExt.ReplaceSqlInjectChar before binding;
                    // the column ids skip that step because ColToXML builds their text from
                    // integers.
                    DbInstance.AddInParameter(cmd, "@EmployeeIds", DbType.String, Common.Util.StringExt.ReplaceSqlInjectChar(employeeIds));

                    // With no columns selected, @ExportCols receives an empty string rather than
                    // an empty root element.
                    DbInstance.AddInParameter(cmd, "@ExportCols", DbType.String, ColToXML(exportCols));



                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (DbException dex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dex));
                throw new Common.Exception.ProgramException(dex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }

        #endregion

        #region 单位数据导出

        /// <summary>
        /// 单位数据导出
        /// </summary>
        /// <param name="interunitIds"></param>
        /// <param name="exportCols"></param>
        /// <param name="contactCols"></param>
        /// <returns></returns>
        public DataTable SelectInterunitExportData(string interunitIds, List<int> exportCols, List<int> contactCols)
        {
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_SelectInterunitExportData"))
                {
                    DbInstance.AddInParameter(cmd, "@InterunitIds", DbType.String, Common.Util.StringExt.ReplaceSqlInjectChar(interunitIds));
                    DbInstance.AddInParameter(cmd, "@ExportCols", DbType.String, ColToXML(exportCols));
                    DbInstance.AddInParameter(cmd, "@ContactCols", DbType.String, ColToXML(contactCols));

                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (DbException dex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dex));
                throw new Common.Exception.ProgramException(dex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }


        public DataTable SelectInterunitExportData(string interunitIds, List<int> exportCols)
        {
            // Overload for exports without contact columns; the empty list makes ColToXML send an
            // empty string for @ContactCols.
            return SelectInterunitExportData(interunitIds, exportCols, new List<int>());
        }

        /// <summary>
        /// 查询客户导出列
        /// </summary>
        /// <returns></returns>
        public DataTable SelectInterunitExportCols(int coTempletId)
        {
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCrm_SelectInterunitExportCols"))
                {
                    DbInstance.AddInParameter(cmd, "@CoTempletID", DbType.Int32, coTempletId);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (DbException dex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dex));
                throw new Common.Exception.ProgramException(dex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询客户动态列
        /// </summary>
        /// <returns></returns>
        public DataTable SelectInterunitDynamicExportCols(int coTempletId)
        {
            try
            {
                // The subquery takes one ID from CRM_CustomHtml for the template with FieldType 19
                // and uses it as the ConfigType to match. If no such row exists, the comparison
                // with NULL matches nothing and the result is an empty table. Among the matched
                // fields, rows with ShowType 30 or 34 are dropped, and only those with IsShowinadd
                // = 1 are kept.
                string strSql = @"SELECT [Name],[DisplayName],[ShowType] FROM [dbo].[CRM_CustomFieldConfig] WHERE [ConfigType] = "
                + "(SELECT TOP 1 [ID] FROM [dbo].[CRM_CustomHtml] WHERE [CoTemplateID] = @CoTempletID AND [FieldType] = 19) AND [ShowType] NOT IN(30,34) AND [IsShowinadd] = 1";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(cmd, "@CoTempletID", DbType.Int32, coTempletId);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (DbException dex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dex));
                throw new Common.Exception.ProgramException(dex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }
        #endregion

        /// <summary>
        /// 将集合转化成XML
        /// </summary>
        /// <param name="cols"></param>
        /// <returns></returns>
        private string ColToXML(List<int> cols)
        {
            // An empty list yields string.Empty rather than "<root></root>". A null list throws
            // here, and callers then receive it as a ProgramException from their general catch.
            if (cols.Count < 1)
            {
                return string.Empty;
            }

            StringBuilder xml = new StringBuilder();
            xml.Append("<root>");
            foreach (int col in cols)
            {
                // Example: cols [5, 12] gives <root><col id="5" /><col id="12" /></root>; list
                // order is kept and duplicates are written twice.
                xml.AppendFormat("<col id=\"{0}\" />", col);
            }
            xml.Append("</root>");

            return xml.ToString();
        }
    }
}
