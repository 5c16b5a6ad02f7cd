/*
 * Reads and writes rows of the CRM_DispatchTask table through the inherited DbInstance helper, one
 * SQL command per call except for the list insert. The list insert splits its input into batches
 * and sends one multi-statement command per batch. The single insert returns the new identity
 * through an output parameter. The list insert returns nothing and, for one fixed set of task
 * types, skips a row when a row with the same CobjectTypeId and ExecuteAction already exists.
 * Every method handles errors the same way: CrmCustomException passes through unchanged, while
 * DbException and any other exception are written to Logger with a localized prefix and rethrown
 * as ProgramException carrying only the message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.Common;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Model;
using ZalvoLio.Frame.BehindTask;

namespace ZalvoLio.PubBusiness.CommonBusiness
{
    /// <summary>
    /// 后台任务数据访问类
    /// </summary>
    public class BehindTaskDAL : CrmDalBase
    {
        /// <summary>
        /// 单条命令可包含的任务数（每个任务最多6个参数，数据库单条命令参数上限为2100）
        /// </summary>
        private const int MaxTasksPerCommand = 2000 / 6;
        /// <summary>
        /// 添加后台任务
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public int InsertTask(BehindTaskInfo item)
        {
            // @@IDENTITY yields the last identity value generated in the session, and the same
            // batch copies it into the output parameter @TaskID, so the caller gets the new TaskID
            // without a second query. The Tasker column is filled from CreatorTypeID through
            // @EmployeeTypeID, and CreateDate comes from the server clock rather than from the
            // caller.
            string strsql = @"INSERT 
                                CRM_DispatchTask
                            (Tasker,
                            ExecuteAction,
                            CreateDate,
                            Status,
                            ErrCount,
                            CobjectTypeId) 
                                VALUES(
                            @EmployeeTypeID,
                            @ExecuteAction,
                            GETDATE(),
                            @Status,
                            @ErrCount,
                            @CobjectTypeId);

                            SET @TaskID=@@IDENTITY";
            try
            {
                using (DbCommand dbCommand = this.DbInstance.GetSqlStringCommand(strsql))
                {
                    this.DbInstance.AddInParameter(dbCommand, "@EmployeeTypeID", DbType.String, item.CreatorTypeID);
                    this.DbInstance.AddInParameter(dbCommand, "@ExecuteAction", DbType.Int32, item.TaskType);
                    this.DbInstance.AddInParameter(dbCommand, "@Status", DbType.Int32, item.TaskState);
                    this.DbInstance.AddInParameter(dbCommand, "@ErrCount", DbType.Int32, item.ErrorCount);
                    this.DbInstance.AddInParameter(dbCommand, "@CobjectTypeId", DbType.String, item.CobjectTypeId);
                    // The output parameter has to be declared before execution; its value is read
                    // back only after ExecuteNonQuery has run.
                    this.DbInstance.AddOutParameter(dbCommand, "@TaskID", DbType.Int32, 0);

                    this.DbInstance.ExecuteNonQuery(dbCommand);
                    // Convert.ToInt32 turns the boxed parameter value into the returned ID. Unlike
                    // the list overload, this insert does no existence check, so a caller that
                    // wants one (BehindTaskManager.Add does) calls Exist first.
                    return Convert.ToInt32(this.DbInstance.GetParameterValue(dbCommand, "@TaskID"));
                }
            }
            catch (CrmCustomException)
            {
                // This catch sits before the general catch so that exceptions already in the
                // application's own hierarchy reach the caller without being logged again or
                // rewrapped.
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                // Only e.Message goes into the ProgramException; the full exception text,
                // including the stack trace, is kept only in the log entry written above.
                throw new ProgramException(e.Message);
            }

            catch (Exception ex)
            {
                // Anything else, including a NullReferenceException from a null item, is logged as
                // an unknown error and wrapped the same way.
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 添加后台任务
        /// </summary>
        /// <param name="lst"></param>
        public void InsertTask(List<BehindTaskInfo> lst)
        {
            // An empty list runs no command at all; a null list throws on lst.Count and ends up in
            // the general catch below as a ProgramException.
            try
            {
                // Each pass handles the half-open range [start, end). Parameter suffixes use the
                // global index i rather than the position within the batch, so names stay unique;
                // the second batch of a 700-task list uses suffixes 333 to 665.
                for (int start = 0; start < lst.Count; start += MaxTasksPerCommand)
                {
                int end = Math.Min(start + MaxTasksPerCommand, lst.Count);
                // A fresh builder per batch means each command contains statements only for its
                // own range.
                StringBuilder sql = new StringBuilder(512);

                // The type test in this loop must match the one in the parameter loop below. The
                // guarded statement refers to @Action{i} and the plain one does not, so a mismatch
                // would leave a referenced parameter undeclared or declare one the SQL never uses.
                for (int i = start; i < end; i++)
                {
                    // 对特殊任务处理，对象类型ID相同，动作相同
                    if (lst[i].TaskType == BehindTaskType.Automation
                        || lst[i].TaskType == BehindTaskType.AutomationSchedule
                        || lst[i].TaskType == BehindTaskType.AutomationSchedulePreExecution
                        || lst[i].TaskType == BehindTaskType.DepartmentDelete
                        || lst[i].TaskType == BehindTaskType.EmployeCodeAdd
                        || lst[i].TaskType == BehindTaskType.EmployeCodeDelete
                        || lst[i].TaskType == BehindTaskType.EmployeCodeUpdate
                        || lst[i].TaskType == BehindTaskType.EmployeeAdd
                        || lst[i].TaskType == BehindTaskType.EmployeeDelete
                        || lst[i].TaskType == BehindTaskType.EmployeeUpdate
                        || lst[i].TaskType == BehindTaskType.TraceTask
                        || lst[i].TaskType == BehindTaskType.ReminderCenterAdd
                        || lst[i].TaskType == BehindTaskType.ReminderCenterDelete
                        || lst[i].TaskType == BehindTaskType.TaskAdd
                        || lst[i].TaskType == BehindTaskType.TaskAssign
                        || lst[i].TaskType == BehindTaskType.TaskDelete
                        || lst[i].TaskType == BehindTaskType.TaskStart
                        || lst[i].TaskType == BehindTaskType.TaskStop
                        || lst[i].TaskType == BehindTaskType.TaskUpdate
                        || lst[i].TaskType == BehindTaskType.UserOnline)
                    {
                        // For these types the IF NOT EXISTS guard skips the insert when any row
                        // with the same CobjectTypeId and ExecuteAction exists. The statements of
                        // a batch run in order, so this also collapses duplicates within one
                        // batch: if indexes 4 and 9 carry the same type and ID, statement 4
                        // inserts and statement 9 finds that row and does nothing.
                        sql.AppendFormat(@"
                        IF NOT EXISTS (SELECT 1 FROM CRM_DispatchTask WHERE [CobjectTypeId]=@CobjectTypeId{0}  AND [ExecuteAction] = @Action{0} ) 
                        BEGIN
	                        INSERT CRM_DispatchTask
		                        (Tasker, ExecuteAction, CreateDate, Status, ErrCount, CobjectTypeId) 
	                        VALUES
		                        (@Tasker{0}, @ExecuteAction{0}, GETDATE(), @Status{0}, @ErrCount{0}, @CobjectTypeId{0})
                        END
                        ", i);
                    }
                    else
                    {
                        // All other types insert unconditionally, so repeated entries produce
                        // repeated rows; this branch needs five parameters instead of six.
                        sql.AppendFormat(@"
                        INSERT CRM_DispatchTask
	                        (Tasker, ExecuteAction, CreateDate, Status, ErrCount, CobjectTypeId) 
                        VALUES
	                        (@Tasker{0}, @ExecuteAction{0}, GETDATE(), @Status{0}, @ErrCount{0}, @CobjectTypeId{0})
                        ", i);
                    }
                }

                if (sql.Length > 0)
                {
                    // Each batch is a separate command executed on its own. This method opens no
                    // transaction around them, so when a later batch fails, the rows from earlier
                    // batches are not removed here.
                    using (DbCommand dbCommand = this.DbInstance.GetSqlStringCommand(sql.ToString()))
                    {
                        for (int i = start; i < end; i++)
                        {
                            if (lst[i].TaskType == BehindTaskType.Automation
                                || lst[i].TaskType == BehindTaskType.AutomationSchedule
                                || lst[i].TaskType == BehindTaskType.AutomationSchedulePreExecution
                                || lst[i].TaskType == BehindTaskType.DepartmentDelete
                                || lst[i].TaskType == BehindTaskType.EmployeCodeAdd
                                || lst[i].TaskType == BehindTaskType.EmployeCodeDelete
                                || lst[i].TaskType == BehindTaskType.EmployeCodeUpdate
                                || lst[i].TaskType == BehindTaskType.EmployeeAdd
                                || lst[i].TaskType == BehindTaskType.EmployeeDelete
                                || lst[i].TaskType == BehindTaskType.EmployeeUpdate
                                || lst[i].TaskType == BehindTaskType.TraceTask
                                || lst[i].TaskType == BehindTaskType.ReminderCenterAdd
                                || lst[i].TaskType == BehindTaskType.ReminderCenterDelete
                                || lst[i].TaskType == BehindTaskType.TaskAdd
                                || lst[i].TaskType == BehindTaskType.TaskAssign
                                || lst[i].TaskType == BehindTaskType.TaskDelete
                                || lst[i].TaskType == BehindTaskType.TaskStart
                                || lst[i].TaskType == BehindTaskType.TaskStop
                                || lst[i].TaskType == BehindTaskType.TaskUpdate
                                || lst[i].TaskType == BehindTaskType.UserOnline)
                            {
                                // @Action{i} and @ExecuteAction{i} both carry the task type: the
                                // first feeds the existence test, the second the inserted value.
                                // Action passes the enum value itself while ExecuteAction passes
                                // its int cast, and both are declared as Int32.
                                this.DbInstance.AddInParameter(dbCommand, String.Format("CobjectTypeId{0}", i), DbType.String, lst[i].CobjectTypeId);
                                this.DbInstance.AddInParameter(dbCommand, String.Format("Action{0}", i), DbType.Int32, lst[i].TaskType);
                                this.DbInstance.AddInParameter(dbCommand, String.Format("Tasker{0}", i), DbType.String, lst[i].CreatorTypeID);
                                this.DbInstance.AddInParameter(dbCommand, String.Format("ExecuteAction{0}", i), DbType.Int32, (int)lst[i].TaskType);
                                this.DbInstance.AddInParameter(dbCommand, String.Format("Status{0}", i), DbType.Int32, (int)lst[i].TaskState);
                                this.DbInstance.AddInParameter(dbCommand, String.Format("ErrCount{0}", i), DbType.Int32, lst[i].ErrorCount);
                            }
                            else
                            {
                                // Five parameters here, matching the unguarded INSERT, which has
                                // no @Action placeholder.
                                this.DbInstance.AddInParameter(dbCommand, String.Format("CobjectTypeId{0}", i), DbType.String, lst[i].CobjectTypeId);
                                this.DbInstance.AddInParameter(dbCommand, String.Format("Tasker{0}", i), DbType.String, lst[i].CreatorTypeID);
                                this.DbInstance.AddInParameter(dbCommand, String.Format("ExecuteAction{0}", i), DbType.Int32, (int)lst[i].TaskType);
                                this.DbInstance.AddInParameter(dbCommand, String.Format("Status{0}", i), DbType.Int32, (int)lst[i].TaskState);
                                this.DbInstance.AddInParameter(dbCommand, String.Format("ErrCount{0}", i), DbType.Int32, lst[i].ErrorCount);
                            }
                        }

                        this.DbInstance.ExecuteNonQuery(dbCommand);
                    }
                }
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR,ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 删除后台任务
        /// </summary>
        /// <param name="Id"></param>
        public void DeleteTask(int Id)
        {
            // Deletes by TaskID; an ID that matches no row deletes nothing and raises no error.
            string strsql = @"Delete From CRM_DispatchTask Where TaskID=@id";
            try
            {
                using (DbCommand dbCommand = this.DbInstance.GetSqlStringCommand(strsql))
                {
                    this.DbInstance.AddInParameter(dbCommand, "id", DbType.Int32, Id);
                    this.DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR,e));
                throw new ProgramException(e.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR,ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询后台任务
        /// </summary>
        /// <param name="field"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public DataTable SelectBehindTask(BehindTaskSortOrderFields field,SortOrderType order)
        {
            // The ORDER BY clause is built from the ToString() names of the two enum values, so
            // each BehindTaskSortOrderFields name has to be a column the query can sort by, and
            // each SortOrderType name has to be a sort direction SQL accepts. The left join keeps
            // tasks whose Tasker matches no CRM_Employee.TypeID; for those tasks TaskName is NULL.
            string strsql = @"select a.*,b.Name As TaskName from CRM_DispatchTask a left join CRM_Employee b on a.Tasker=b.TypeID order by " + field.ToString() + @" " + order.ToString();
            try
            {
                using (DbCommand dbCommand = this.DbInstance.GetSqlStringCommand(strsql))
                {
                    // Only the first table of the result set is returned; as a disconnected
                    // DataTable it stays usable after the command is disposed.
                    DataTable dt = DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR,e));
                throw new ProgramException(e.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR,ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 是否已经存在以下的作业计划
        /// </summary>
        /// <param name="behindTaskType"></param>
        /// <param name="CoObjectTypeID"></param>
        /// <returns></returns>
        public bool Exist(BehindTaskType behindTaskType, string CoObjectTypeID)
        {
            // Counts matching rows instead of fetching them, and the method returns true for any
            // count above zero. It checks the same pair of columns the guarded batch insert tests.
            string strsql = @"select count(0) from CRM_DispatchTask where CobjectTypeId=@CobjectTypeId and ExecuteAction=@ExecuteAction";
            try
            {
                using (DbCommand dbCommand = this.DbInstance.GetSqlStringCommand(strsql))
                {
                    this.DbInstance.AddInParameter(dbCommand, "CobjectTypeId", DbType.String, CoObjectTypeID);
                    // The enum is passed directly with DbType.Int32, matching how the batch insert
                    // binds @Action.
                    this.DbInstance.AddInParameter(dbCommand, "ExecuteAction", DbType.Int32, behindTaskType);
                    int result = Convert.ToInt32(this.DbInstance.ExecuteScalar(dbCommand));
                    return result > 0;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR,e));
                throw new ProgramException(e.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR,ex));
                throw new ProgramException(ex.Message);
            }
        }
    }
}
