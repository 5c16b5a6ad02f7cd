/*
 * Stores and reads task summaries in CRM_MyTaskSummary, and records which summary form a task type
 * uses in CRM_MyTask. New summaries go through the stored procedure spCRM_MyTaskSummary, which
 * hands back the new ID in an output parameter. The lookups map a task type ID to its summary row
 * or summary ID, and a summary ID back to its task type ID. The update either refreshes or
 * replaces the form setting on every CRM_MyTask row of a type. Each method shares one error
 * policy: CrmCustomException passes through, and other failures are logged and rethrown as
 * ProgramException carrying only the message.
 */
using System;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using System.Data.Common;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Frame.Db;

namespace ZalvoLio.DAL
{
    /// <summary>
    /// 我的任务小结DAL
    /// </summary>
    public class MyTaskSummaryManageDAL : CrmDalBase
    {
        /// <summary>
        /// 加入任务小结
        /// </summary>
        public int InsertMyTaskSummary(MyTaskSummaryInfo summary)
        {
            try
            {
                using (DbCommand commandText = base.DbInstance.GetStoredProcCommand("spCRM_MyTaskSummary"))
                {
                    base.DbInstance.AddInParameter(commandText, "@Flag", DbType.Int32, summary.Flag);
                    // The length is counted in UTF-16 characters of Content. A null Content throws
                    // here, before any database call, and ends up as a ProgramException from the
                    // general handler.
                    base.DbInstance.AddInParameter(commandText, "@ContentLen", DbType.Int32, summary.Content.Length);
                    base.DbInstance.AddInParameter(commandText, "@Content", DbType.String, summary.Content);
                    // The creator is taken from the logged-in user held by the base class, not
                    // from the summary object.
                    base.DbInstance.AddInParameter(commandText, "@CreatorTypeID", DbType.String, base.CurrentUserInfo.TypeID);
                    base.DbInstance.AddInParameter(commandText, "@TaskTypeID", DbType.String, summary.TaskTypeID);
                    // The output parameter's value is readable only after ExecuteNonQuery has run.
                    base.DbInstance.AddOutParameter(commandText, "@ID", DbType.Int32, 0);
                    base.DbInstance.ExecuteNonQuery(commandText);
                    // If the procedure leaves @ID unset, the value is DBNull, and Convert.ToInt32
                    // throws InvalidCastException, which reaches the caller as a ProgramException.
                    return Convert.ToInt32(base.DbInstance.GetParameterValue(commandText, "@ID"));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Returns the first CRM_MyTaskSummary row for the task type, or null when none exists. The
        /// query has no ORDER BY, so when several rows share a TaskTypeID, which one comes back is
        /// not fixed.
        /// </summary>
        public DataRow SelectMyTaskSummary(string taskTypeId)
        {
            try
            {
                string strSql = "select * from CRM_MyTaskSummary where TaskTypeID=@TaskTypeID";

                using (DbCommand commandText = base.DbInstance.GetSqlStringCommand(strSql))
                {
                    base.DbInstance.AddInParameter(commandText, "@TaskTypeID", DbType.String, taskTypeId);

                    DataTable dt = base.DbInstance.ExecuteDataSet(commandText).Tables[0];
                    // For example, with zero rows found the method returns null. With two rows
                    // found, it returns only dt.Rows[0].
                    return dt.Rows.Count > 0 ? dt.Rows[0] : null;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Finds the task type of a summary by its ID. The ID is passed as a string and compared
        /// against the ID column.
        /// </summary>
        public string SelectMyTaskTypeID(string SummaryID)
        {
            try
            {
                string strSql = "select TaskTypeID from CRM_MyTaskSummary where ID=@SummaryID";
                using (DbCommand commandText = this.DbInstance.GetSqlStringCommand(strSql))
                {
                    this.DbInstance.AddInParameter(commandText, "@SummaryID", DbType.String, SummaryID);

                    // ExecuteScalar returns null when no row matches, so ToString throws here and
                    // the caller gets a ProgramException rather than a null result.
                    return this.DbInstance.ExecuteScalar(commandText).ToString();
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Finds a summary ID from a task type ID. If several summaries share the type, only the
        /// first value the server returns is used.
        /// </summary>
        public string SelectMyTaskSummaryID(string taskTypeId)
        {
            try
            {
                string strSql = "select ID from CRM_MyTaskSummary where TaskTypeID=@TaskTypeID";

                using (DbCommand commandText = base.DbInstance.GetSqlStringCommand(strSql))
                {
                    base.DbInstance.AddInParameter(commandText, "@TaskTypeID", DbType.String, taskTypeId);

                    // As in SelectMyTaskTypeID, no matching row makes ExecuteScalar return null,
                    // and the call ends in a ProgramException.
                    return base.DbInstance.ExecuteScalar(commandText).ToString();
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// If any row of the type already holds this form number, only SummeryFormModifyDate is
        /// refreshed. Otherwise the form is written and both dates are reset. For example, with
        /// form 2 stored, passing 2 touches only the modify date, while passing 3 sets the form to
        /// 3 and restarts the create date. A type with no rows updates nothing and raises no error.
        /// </summary>
        public void UpdateSummaryForm(string taskTypeid, int summeryForm)
        {
            try
            {
                string sql = @"
                                IF EXISTS ( SELECT  1
                                            FROM    dbo.CRM_MyTask
                                            WHERE   TypeID = @TypeID
                                                    AND SummeryForm =@SummeryForm ) 
                                    BEGIN
                                        UPDATE  dbo.CRM_MyTask
                                        SET     SummeryFormModifyDate = GETDATE()
                                        WHERE   TypeID = @TypeID ;
                                    END
                                ELSE 
                                    BEGIN
                                        UPDATE  dbo.CRM_MyTask
                                        SET     SummeryForm = @SummeryForm ,
                                                SummeryFormCreateDate = GETDATE() ,
                                                SummeryFormModifyDate = GETDATE()
                                        WHERE   TypeID = @TypeID ;
                                    END";
                using (DbCommand commandText = base.DbInstance.GetSqlStringCommand(sql))
                {
                    base.DbInstance.AddInParameter(commandText, "TypeID", DbType.String, taskTypeid);
                    base.DbInstance.AddInParameter(commandText, "SummeryForm", DbType.Int32, summeryForm);
                    // The number of affected rows is ignored, so callers cannot tell whether any
                    // CRM_MyTask row existed for the type.
                    base.DbInstance.ExecuteNonQuery(commandText);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }

        }
    }
}
