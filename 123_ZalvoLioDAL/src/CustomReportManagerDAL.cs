/*
 * Reads and writes custom report definitions through the shared `DbInstance` from `CrmDalBase`.
 * Reports are listed, looked up, saved and deleted, and there are lookups for the forms, workflow
 * usage and condition fields that a report depends on. Some methods call stored procedures and
 * others run inline SQL, but every method uses the same error handling. Custom CRM exceptions pass
 * through unchanged. Database and other errors are logged with their full text and then rethrown
 * as a `ProgramException` that carries only the message. Each method opens and disposes its own
 * command, so the methods share no state and can be called in any order.
 */
using System;
using System.Collections.Generic;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Model;
using System.Linq;
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Common;

namespace ZalvoLio.DAL
{
    /// <summary>
    /// 自定义报表数据处理器
    /// </summary>
    public class CustomReportManagerDAL : CrmDalBase
    {
        /// <summary>
        /// 获取报表列表
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public DataTable SelectReportList(CustomReportFilter filter)
        {
            // The order of the catch blocks matters: `CrmCustomException` is caught first so the
            // general `Exception` handler never wraps it. The same pattern is repeated in every
            // method below.
            try
            { 
                using (DbCommand sqlCmd = DbInstance.GetStoredProcCommand("spCRM_FormReport_ReportList"))
                {
                    DbInstance.AddInParameter(sqlCmd, "@ReportName", DbType.String, filter.ReportName);
                    // Both filter values are passed as they are, so any matching on them is done
                    // by the procedure.
                    DbInstance.AddInParameter(sqlCmd, "@CoObject", DbType.String, filter.CoObject);  
                    // Only the first result set is returned; if the procedure returns none,
                    // indexing `Tables[0]` throws, and the general handler turns that into a
                    // `ProgramException`.
                    return DbInstance.ExecuteDataSet(sqlCmd).Tables[0];
                }   
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(
                    String.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex.ToString()));

                // The new exception gets no inner exception, so the stack trace survives only in
                // the log entry written just above.
                throw new ProgramException(ex.Message, null);
            }
            catch (Exception ex)
            {
                Logger.Write(
                    String.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message, null);
            }
        }
        /// <summary>
        /// 获取报表信息
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public DataTable SelectReportInfo(int id)
        {
           
            try
            {
                // The inner joins mean a report without a matching employee (`CreatorTypeID` to
                // `TypeID`) or form (`FormID`) yields an empty table. The left join to `WF_Main`
                // keeps the report but leaves `FlowName` null when `ValueID` has no flow. `ID` is
                // selected twice, the second time as `ReportID`.
                string sql = @"SELECT e.Name AS CreatorName, f.Name AS FormName, w.FlowName, r.ID,r.ID as ReportID,
                                  r.ReportName, r.CreateDate, r.comment, r.CoObject, r.ModifiedDate,r.FormID,r.ValueID,MoudleName
                                  FROM dbo.CRM_FormReport r INNER JOIN
                                  dbo.CRM_Employee e ON r.CreatorTypeID = e.TypeID INNER JOIN
                                  dbo.CRM_CustomHtml f ON r.FormID = f.ID LEFT OUTER JOIN
                                   dbo.WF_Main w ON r.ValueID = w.FlowID where r.id=@id";
                using (DbCommand sqlCmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(sqlCmd, "id", DbType.Int32, id);
                    // Filtering on the primary key gives at most one row.
                    return DbInstance.ExecuteDataSet(sqlCmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(
                    String.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex.ToString()));

                throw new ProgramException(ex.Message, null);
            }
            catch (Exception ex)
            {
                Logger.Write(
                    String.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message, null);
            }
        }
        /// <summary>
        /// 新增或更新
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public int Edit(CustomReportInfo item)
        {
            try
            { 
                // The procedure both adds and updates reports. The caller gets the report's ID
                // back through the output parameter.
                using (DbCommand sqlCmd = DbInstance.GetStoredProcCommand("spCRM_FormReport_SaveReport"))
                { 
                    
                    DbInstance.AddInParameter(sqlCmd, "EmployeeTypeID", DbType.String, item.CreatorTypeID);
                    DbInstance.AddInParameter(sqlCmd, "ReportID", DbType.Int32, item.ID);
                    DbInstance.AddInParameter(sqlCmd, "ReportName", DbType.String, item.ReportName);
                    // The `FormID` parameter is filled from `item.FromID`.
                    DbInstance.AddInParameter(sqlCmd, "FormID", DbType.Int32, item.FromID);
                    DbInstance.AddInParameter(sqlCmd, "MoudleName", DbType.String, item.MoudleName);
                    DbInstance.AddInParameter(sqlCmd, "Coobject", DbType.String, item.CoObject);
                    DbInstance.AddInParameter(sqlCmd, "ValueID", DbType.Int32, item.ValueID);
                    DbInstance.AddInParameter(sqlCmd, "Comment", DbType.String, item.Comment);
                    DbInstance.AddOutParameter(sqlCmd, "@newReportID", DbType.Int32, 0); 
                    DbInstance.ExecuteNonQuery(sqlCmd);
                    // The output parameter is read only after `ExecuteNonQuery` completes, because
                    // its value is not set until the command has run.
                    return Convert.ToInt32(DbInstance.GetParameterValue(sqlCmd, "@newReportID"));
                }   
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(
                    String.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex.ToString()));

                throw new ProgramException(ex.Message, null);
            }
            catch (Exception ex)
            {
                Logger.Write(
                    String.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message, null);
            }
        }

        /// <summary>
        /// Deletes reports by ID, together with their condition fields and field rows, which are
        /// linked to a report by `masterid`.
        /// </summary>
        public void Delete(List<int> lstId)
        {
            
            try
            { 
                // The IDs are joined into the SQL text rather than bound as parameters. For
                // example, [3, 7] gives `id in(3,7)` in each of the three statements. An empty
                // list gives `in()`, which the database rejects; the resulting `DbException`
                // surfaces as a `ProgramException`.
                string sql = "Delete from CRM_FormReport where id in(" + string.Join(",", lstId) + "); Delete CRM_FormReportConditionalField where masterid in(" + string.Join(",", lstId) + ");Delete CRM_FormReportField where masterid in(" + string.Join(",", lstId) + ")";
                using (DbCommand sqlCmd = DbInstance.GetSqlStringCommand(sql))
                {
                    // The three deletes are sent as one batch in a single call.
                    DbInstance.ExecuteNonQuery(sqlCmd);
                }   
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(
                    String.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex.ToString()));

                throw new ProgramException(ex.Message, null);
            }
            catch (Exception ex)
            {
                Logger.Write(
                    String.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message, null);
            }
        }

        public DataTable SelectForm()
        {
            
            try
            {
                // Lists only custom HTML entries with `Flag=1`, `visible=1` and `CoObject`
                // `'Form'`, newest `id` first.
                string sql = "select * from CRM_CustomHtml where Flag=1 and visible=1 and CoObject='Form' order by id desc";
                using (DbCommand sqlCmd = DbInstance.GetSqlStringCommand(sql))
                {
                    return DbInstance.ExecuteDataSet(sqlCmd).Tables[0];
                }   
            }
            catch (CrmCustomException)
            { 
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(
                    String.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex.ToString()));

                throw new ProgramException(ex.Message, null);
            }
            catch (Exception ex)
            {
                Logger.Write(
                    String.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message, null);
            }
        }
        /// <summary>
        /// 获取自定义表单的相关reference的值信息
        /// </summary> 
        /// <returns></returns>
        public DataTable SelectWorkFlow(int id)
        {
            try
            {
                // Given a form ID, returns what the procedure reports about where that form is
                // used.
                using (DbCommand sqlCmd = DbInstance.GetStoredProcCommand("spCRM_FormReport_FromUsedInfo"))
                {
                    DbInstance.AddInParameter(sqlCmd, "FormID", DbType.Int32, id);
                    return DbInstance.ExecuteDataSet(sqlCmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(
                    String.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex.ToString()));

                throw new ProgramException(ex.Message, null);
            }
            catch (Exception ex)
            {
                Logger.Write(
                    String.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message, null);
            }
        }

        public DataTable SelectReport(string TypeID, string coObject, int IsFlow, string report)
        {
            
            try
            {   
               // The table function's rows are wrapped in a derived table, so the name filter and
               // the sort by `createDate` (newest first) apply to its output.
               string sql = "select* from (select * from dbo.fn_getUserFormReport(@TypeID,@CoObject,@IsFlow)) tb where reportname like '%' + @Report + '%' order by createDate desc";
               using (DbCommand sqlCmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(sqlCmd, "TypeID", DbType.String, TypeID);
                    DbInstance.AddInParameter(sqlCmd, "CoObject", DbType.String, coObject);
                    DbInstance.AddInParameter(sqlCmd, "IsFlow", DbType.Int32, IsFlow);
                    // Apostrophes are stripped before matching. For example, "O'Neil" searches for
                    // '%ONeil%', and an empty string gives '%%', which matches any non-null name.
                    // A null `report` throws `NullReferenceException`, which is logged and
                    // rethrown as a `ProgramException`.
                    DbInstance.AddInParameter(sqlCmd, "Report", DbType.String, report.Replace("'", ""));
                    return DbInstance.ExecuteDataSet(sqlCmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(
                    String.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex.ToString()));

                throw new ProgramException(ex.Message, null);
            }
            catch (Exception ex)
            {
                Logger.Write(
                    String.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message, null);
            }
        }

        public DataTable SelectConditionFields(int reportId)
        {
            try
            {
                // Returns the condition fields stored for one report, using the same `ReportID`
                // value that `Edit` returns and `SelectReportInfo` exposes.
                using (DbCommand sqlCmd = DbInstance.GetStoredProcCommand("spCRM_FormQueryReport_GetConditionFields"))
                {
                    DbInstance.AddInParameter(sqlCmd, "ReportID", DbType.Int32, reportId);
                    return DbInstance.ExecuteDataSet(sqlCmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(
                    String.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex.ToString()));

                throw new ProgramException(ex.Message, null);
            }
            catch (Exception ex)
            {
                Logger.Write(
                    String.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message, null);
            }
        }

        public DataTable SelectConditionFieldsValue(int FieldType, int FormID, int FieldID)
        {
            try
            {
                // Returns the values available for one condition field. All three IDs go to the
                // procedure, which decides how `FieldType` selects them.
                using (DbCommand sqlCmd = DbInstance.GetStoredProcCommand("spCRM_FormQueryReport_GetFieldsValue"))
                {
                    DbInstance.AddInParameter(sqlCmd, "FieldType", DbType.Int32, FieldType);
                    DbInstance.AddInParameter(sqlCmd, "FormID", DbType.Int32, FormID);
                    DbInstance.AddInParameter(sqlCmd, "FieldID", DbType.Int32, FieldID);
                    return DbInstance.ExecuteDataSet(sqlCmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(
                    String.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex.ToString()));

                throw new ProgramException(ex.Message, null);
            }
            catch (Exception ex)
            {
                Logger.Write(
                    String.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message, null);
            }
        }
    }
}
