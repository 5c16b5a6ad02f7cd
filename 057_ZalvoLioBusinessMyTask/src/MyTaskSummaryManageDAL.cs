/*
 * Reads and writes task summaries in CRM_MyTaskSummary. One stored procedure inserts a summary and
 * hands back its new ID. Plain parameterized SQL looks a summary up by task type ID or by its own
 * ID, and stamps cleaned abstract and mobile text onto it. Most calls key rows by TaskTypeID, so
 * the task type ID is what links a task to its summary. Every method shares one error scheme:
 * CrmCustomException passes through unchanged, while database and other exceptions are logged with
 * a localized prefix and rethrown as ProgramException carrying only the original message.
 */
using System;
using System.Data;
using System.Data.Common;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Model;

namespace ZalvoLio.Business.MyTask
{
    /// <summary>
    ///我的任务总结
    /// </summary>
    public class MyTaskSummaryManageDAL : CrmDalBase
    {
        /// <summary>
        /// 添加我的任务总结
        /// </summary>
        /// <param name="usertypeid">创建人</param>
        /// <param name="summary">任务总结内容</param>
        /// <returns></returns>
        public int InsertMyTaskSummary(string usertypeid, MyTaskSummaryInfo summary)
        {
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_MyTaskSummary"))
                {
                    DbInstance.AddInParameter(cmd, "@Flag", DbType.Int32, summary.Flag);
                    // The text length is sent as its own parameter next to the text itself. A null
                    // Content throws here, and the general catch below turns that into a
                    // ProgramException.
                    DbInstance.AddInParameter(cmd, "@ContentLen", DbType.Int32, summary.Content.Length);
                    DbInstance.AddInParameter(cmd, "@Content", DbType.String, summary.Content);
                    DbInstance.AddInParameter(cmd, "@CreatorTypeID", DbType.String, usertypeid);
                    DbInstance.AddInParameter(cmd, "@TaskTypeID", DbType.String, summary.TaskTypeID);
                    DbInstance.AddInParameter(cmd, "@SummaryForm", DbType.Int32, summary.SummaryForm);
                    DbInstance.AddInParameter(cmd, "@ClearHtmlAbstract", DbType.String, summary.ClearHtmlAbstract);
                    DbInstance.AddInParameter(cmd, "@MobileDescription", DbType.String, summary.MobileDescription);
                    DbInstance.AddInParameter(cmd, "@DataCleaningOk", DbType.Boolean, summary.DataCleaningOk);
                    // The procedure writes the new row's ID into @ID. An output parameter can only
                    // be read after ExecuteNonQuery has run, which is why the read follows the
                    // execute.
                    DbInstance.AddOutParameter(cmd, "@ID", DbType.Int32, 0);
                    DbInstance.ExecuteNonQuery(cmd);
                    int ID = Convert.ToInt32(DbInstance.GetParameterValue(cmd, "@ID"));
                    // The new ID is stored back into the caller's object as well as returned, so
                    // the passed instance carries its key after the call.
                    summary.ID = ID;
                    return ID;
                }
            }
            catch (CrmCustomException)
            {
                // A bare throw keeps the original stack trace. This catch must come before the
                // Exception catch, or the general handler would wrap custom errors too.
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                // Only ex.Message travels in the ProgramException. The full exception, stack trace
                // included, survives only in the log entry written just above.
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 我的任务总结查询
        /// </summary>
        /// <param name="taskTypeId">我的任务Id，任务总结的类型</param>
        /// <returns></returns>
        public DataRow SelectMyTaskSummary(string taskTypeId)
        {
            try
            {
                string sql = "select * from CRM_MyTaskSummary where TaskTypeID=@TaskTypeID";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@TaskTypeID", DbType.String, taskTypeId);
                    DataTable dt = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    // Only the first matching row is returned, and null when the task type has no
                    // summary, so callers must check for null.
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
        /// 我的任务类型查询
        /// </summary>
        /// <param name="SummaryID">任务总结ID</param>
        /// <returns></returns>
        public string SelectMyTaskTypeID(string SummaryID)
        {
            try
            {
                string sql = "select TaskTypeID from CRM_MyTaskSummary where ID=@SummaryID";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@SummaryID", DbType.String, SummaryID);
                    // ExecuteScalar gives the first column of the first row. If that result is
                    // null, ToString throws, and the general catch reports it as a
                    // ProgramException rather than returning null.
                    object oResult = DbInstance.ExecuteScalar(cmd);
                    return oResult.ToString();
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
        /// 我的任务总结ID查询
        /// </summary>
        /// <param name="taskTypeId">我的任务Id，任务总结的类型</param>
        /// <returns></returns>
        public string SelectMyTaskSummaryID(string taskTypeId)
        {
            try
            {
                string sql = "select ID from CRM_MyTaskSummary where TaskTypeID=@TaskTypeID";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@TaskTypeID", DbType.String, taskTypeId);
                    object oResult = DbInstance.ExecuteScalar(cmd);
                    // Behaves like SelectMyTaskTypeID. A task type with no summary ends in a
                    // ProgramException, and with several matches only one ID comes back, since the
                    // query has no ORDER BY.
                    return oResult.ToString();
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
        /// 更新清洗过的任务总结
        /// </summary>
        /// <param name="topic">任务总结对象</param>
        /// <returns></returns>
        public void UpdateAbstractAndMobileDescption(MyTaskSummaryInfo topic)
        {
            try
            {
                // Rows are matched by TaskTypeID, not by the summary's own ID, so every summary
                // under that task type receives the same cleaned text.
                string sql = "update CRM_MyTaskSummary set ClearHtmlAbstract=@ClearHtmlAbstract,MobileDescription=@MobileDescription,DataCleaningOk=@DataCleaningOk where TaskTypeID=@typeid";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@ClearHtmlAbstract", DbType.String, topic.ClearHtmlAbstract);
                    DbInstance.AddInParameter(cmd, "@MobileDescription", DbType.String, topic.MobileDescription);
                    // DataCleaningOk is always written as true here, whatever topic.DataCleaningOk
                    // holds.
                    DbInstance.AddInParameter(cmd, "@DataCleaningOk", DbType.Boolean, true);
                    DbInstance.AddInParameter(cmd, "@typeid", DbType.String, topic.TaskTypeID);
                    DbInstance.ExecuteNonQuery(cmd);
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
