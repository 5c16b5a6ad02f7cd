/*
 * Loads and saves the field setup of custom form reports in the CRM database, and runs a report's
 * query. Lookups and the report query go through stored procedures and return the first table of
 * the result. Saving conditional fields builds one batched SQL text that replaces a report's rows
 * in a single command. Each method opens its own command from the inherited DbInstance, so calls
 * share no state and need no order. Failures follow one pattern: CrmCustomException passes through
 * unchanged, and any other exception is logged with a resource message and rethrown as
 * ProgramException.
 */
namespace ZalvoLio.DAL
{
    using ZalvoLio.Model;
    using ZalvoLio.Common.Util;
    using ZalvoLio.Common.Exception;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.Runtime.CompilerServices;
    using System.Text;
    using static ZalvoLio.Common.Resources.UILang;

    public class CustomReportConditionalManagerDAL : CrmDalBase
    {
 
        /// <summary>
        /// Only Tables[0] of the returned DataSet is used. FromID is sent as the FormID parameter,
        /// and the enum is sent as its integer value in Flag.
        /// </summary>
        public DataTable SelectField(int FromID, CustomReportFieldType type, int reportid)
        {
            try
            {
                using (DbCommand command = DbInstance.GetStoredProcCommand("spCRM_FormReport_GetFields"))
                {
                    DbInstance.AddInParameter(command, "FormID", DbType.Int32, FromID);
                    DbInstance.AddInParameter(command, "Flag", DbType.Int32, (int)type);
                    DbInstance.AddInParameter(command, "ReportID", DbType.Int32, reportid);
                    return DbInstance.ExecuteDataSet(command).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                // This clause comes first so a CrmCustomException leaves unwrapped; otherwise the
                // general Exception clause below would log it and wrap it.
                throw;
            }
            catch (DbException exception)
            {
                // The log gets the full exception text, but the ProgramException thrown next keeps
                // only the message, so the stack trace is kept only in the log.
                base.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, exception));
                throw new ProgramException(exception.Message);
            }
            catch (Exception exception2)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, exception2));
                throw new ProgramException(exception2.Message);
            }
            
        }
 
        /// <summary>
        /// Replaces every conditional field row of one report with the list's items. MasterID and
        /// FormID come from the first item and are applied to every row, so those values on later
        /// items are ignored. An empty list does nothing and leaves existing rows in place, while a
        /// null list throws and is rethrown as ProgramException.
        /// </summary>
        public void InsertCondionl(List<CustomFormReportConditionalFieldInfo> lst)
        {
            try
            {
                StringBuilder builder = new StringBuilder();
                if (lst.Count > 0)
                {
                    // The delete runs in the same batch, ahead of the inserts, so saving the same
                    // list twice leaves no duplicate rows.
                    builder.Append("delete CRM_FormReportConditionalField where masterid=@ReportID;");
                    for (int i = 0; i < lst.Count; i++)
                    {
                        // Each insert gets index-suffixed parameter names. For two items the text
                        // is the delete, then one insert using @FieldID0 and @SortOrder0, then one
                        // using @FieldID1 and @SortOrder1.
                        builder.Append("insert CRM_FormReportConditionalField(MasterID,FieldID,FormID,SortOrder) values(@ReportID,@FieldID" + i.ToString() + ",@FormID,@SortOrder" + i.ToString() + ");");
                    }
                    using (DbCommand command = DbInstance.GetSqlStringCommand(builder.ToString()))
                    {
                        DbInstance.AddInParameter(command, "ReportID", DbType.Int32, lst[0].MasterID);
                        DbInstance.AddInParameter(command, "FormID", DbType.Int32, lst[0].FormID);
                        // The parameter names built here must match the suffixes used in the SQL
                        // text, which uses the same indexes 0 to Count-1.
                        for (int j = 0; j < lst.Count; j++)
                        {
                            DbInstance.AddInParameter(command, "FieldID" + j.ToString(), DbType.Int32, lst[j].FieldID);
                            DbInstance.AddInParameter(command, "SortOrder" + j.ToString(), DbType.Int32, lst[j].SortOrder);
                        }
                        DbInstance.ExecuteNonQuery(command);
                    }
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exception)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, exception));
                throw new ProgramException(exception.Message);
            }
            catch (Exception exception2)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, exception2));
                throw new ProgramException(exception2.Message);
            }
        }
 
        public DataTable SelectFormReport(string employeeTypeID, int ReportID, string conditionSql)
        {
            try
            {
                using (DbCommand command = base.DbInstance.GetStoredProcCommand("spCRM_FormQueryReport_Query"))
                {
                    base.DbInstance.AddInParameter(command, "ReportID", DbType.Int32, ReportID);
                    DbInstance.AddInParameter(command, "chvEmployeeTypeID", DbType.String, employeeTypeID);
                    // conditionSql is handed to the stored procedure as a plain string value; how
                    // it is applied depends on the procedure.
                    DbInstance.AddInParameter(command, "conditionSql", DbType.String, conditionSql);
                    return base.DbInstance.ExecuteDataSet(command).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exception)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, exception));
                throw new ProgramException(exception.Message);
            }
            catch (Exception exception2)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, exception2));
                throw new ProgramException(exception2.Message);
            }
        }
 
        /// <summary>
        /// Flag is passed through as a raw integer, unlike SelectField, which takes the enum.
        /// </summary>
        public DataTable SelectQueryField(int reportId, int Flag)
        {
            try
            {
                using (DbCommand command = base.DbInstance.GetStoredProcCommand("spCRM_FormQueryReport_GetReportFields"))
                {
                    base.DbInstance.AddInParameter(command, "ReportID", DbType.Int32, reportId);
                    base.DbInstance.AddInParameter(command, "Flag", DbType.Int32, Flag);
                    return base.DbInstance.ExecuteDataSet(command).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exception)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, exception));
                throw new ProgramException(exception.Message);
            }
            catch (Exception exception2)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, exception2));
                throw new ProgramException(exception2.Message);
            }
            
        }

    }
}
