/*
 * Reads and writes rows of CRM_DispatchTask, a queue of background tasks, each stored with its
 * action code, status, error count and the object it targets. A single insert uses parameters and
 * returns the new TaskID through an output parameter. A list insert instead builds one SQL batch
 * of literal statements and sends it in a single round trip; for four task types it skips an item
 * when that object already has one of them queued. Every method handles errors the same way:
 * CrmCustomException passes through unchanged, and database or other failures are logged with a
 * localized label and rethrown as ProgramException with code -1.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;
using ZalvoLio.Frame.BehindTask;
using ZalvoLio.Frame.Config;
using ZalvoLio.Frame.Db;
using ZalvoLio.Frame.Log;
using ZalvoLio.Model;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;


namespace ZalvoLio.DAL
{
    public class BehindTaskDAL : CrmDalBase
    {
        /// <summary>
        /// Inserts one task and returns its TaskID. Tasker is filled from CreatorTypeID,
        /// ExecuteAction from TaskType and Status from TaskState, and the server sets CreateDate
        /// with GETDATE(). Unlike the list overload, this one never checks for an existing task.
        /// </summary>
        public int InsertTask(BehindTaskInfo item)
        {
            // After the INSERT, the batch copies @@IDENTITY, the last identity value created in
            // the session, into the @TaskID output parameter, so the new key comes back without a
            // second query.
            string SQL = @"INSERT 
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
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(SQL))
                {
                    DbInstance.AddInParameter(dbCommand, "@EmployeeTypeID", DbType.String, item.CreatorTypeID);
                    DbInstance.AddInParameter(dbCommand, "@ExecuteAction", DbType.Int32, item.TaskType);
                    DbInstance.AddInParameter(dbCommand, "@Status", DbType.Int32, item.TaskState);
                    DbInstance.AddInParameter(dbCommand, "@ErrCount", DbType.Int32, item.ErrorCount);
                    DbInstance.AddInParameter(dbCommand, "@CobjectTypeId", DbType.String, item.CobjectTypeId);
                    // The output parameter has to be declared before execution so that its value
                    // can be read back after the batch sets it.
                    DbInstance.AddOutParameter(dbCommand, "@TaskID", DbType.Int32, 0);
                    DbInstance.ExecuteNonQuery(dbCommand);
                    // The value is only readable after ExecuteNonQuery. If it is DBNull,
                    // Convert.ToInt32 throws, and the general clause below turns that into a
                    // ProgramException.
                    return Convert.ToInt32(DbInstance.GetParameterValue(dbCommand, "@TaskID"));
                }
            }
            catch (CrmCustomException)
            {
                // Rethrows with the original stack, so domain errors reach the caller as they are.
                // This clause comes first because the general Exception clause would otherwise
                // catch and wrap them.
                throw;
            }
            catch (DbException ex)
            {
                // Logs the localized data-access label followed by the full exception text, then
                // throws a ProgramException that carries the message and code -1.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                // Any other failure is logged under the unknown-error label and wrapped the same
                // way.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Queues a whole list with one command. An empty list appends nothing, so no command is
        /// sent.
        /// </summary>
        public void InsertTask(List<BehindTaskInfo> lst)
        {
            try
            {
                StringBuilder sqlCommand = new StringBuilder(512);
                // These four action codes form one group. A new task of any of them is skipped
                // when its CobjectTypeId already has a task of any of the four, not only one of
                // the same type. For example, if a CreateCustomerRFM task is queued for object
                // 'A', a SetFileIndexField item for 'A' inserts nothing.
                List<int> behindTaskTypeArray = new List<int> { (int)BehindTaskType.CreateCustomerRFM, (int)BehindTaskType.CreateCustomerHabitIndexTable, (int)BehindTaskType.ResetCustomerFullIndex, (int)BehindTaskType.SetFileIndexField };

                foreach (BehindTaskInfo item in lst)
                {
                    // This test repeats the members of behindTaskTypeArray. Both must list the
                    // same four types for the grouping to hold.
                    if (item.TaskType == BehindTaskType.CreateCustomerRFM
                        || item.TaskType == BehindTaskType.CreateCustomerHabitIndexTable
                        || item.TaskType == BehindTaskType.ResetCustomerFullIndex
                        || item.TaskType == BehindTaskType.SetFileIndexField)
                    {
                        // Values go into the SQL as literals: strings pass through EscapeSqlText,
                        // and enums and ErrorCount are written as numbers. The server runs the
                        // statements in order, so when a list holds two grouped items for the same
                        // object, the second sees the first one's insert and is skipped.
                        sqlCommand.AppendFormat(@"

                        IF NOT EXISTS (SELECT 1 FROM CRM_DispatchTask WHERE [CobjectTypeId]='{0}'  AND [ExecuteAction] in({1}) ) 
                        BEGIN
	                        INSERT CRM_DispatchTask
		                        (Tasker, ExecuteAction, CreateDate, Status, ErrCount, CobjectTypeId) 
	                        VALUES
		                        ('{2}', {3}, GETDATE(), {4}, {5}, '{6}')
                        END

                        ;

                        ", EscapeSqlText(item.CobjectTypeId), string.Join(",", behindTaskTypeArray), EscapeSqlText(item.CreatorTypeID), (int)item.TaskType, (int)item.TaskState, item.ErrorCount, EscapeSqlText(item.CobjectTypeId));
                    }
                    else
                    {
                        // Every other task type is inserted unconditionally, even when an
                        // identical task already exists.
                        sqlCommand.AppendFormat(@"

                        INSERT CRM_DispatchTask
	                        (Tasker, ExecuteAction, CreateDate, Status, ErrCount, CobjectTypeId) 
                        VALUES
	                        ('{0}', {1}, GETDATE(), {2}, {3}, '{4}')

                        ;

                        ", EscapeSqlText(item.CreatorTypeID), (int)item.TaskType, (int)item.TaskState, item.ErrorCount, EscapeSqlText(item.CobjectTypeId));
                    }
                }
                
                // Guards against sending an empty command when the list had no items.
                if (sqlCommand.Length > 0)
                {
                    // The whole batch runs as one command, and no transaction is opened here.
                    using(DbCommand dbCommand = DbInstance.GetSqlStringCommand(sqlCommand.ToString()))
                        DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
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

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted literal; for example,
        /// it's becomes it''s. A null value stays null, which AppendFormat writes as an empty
        /// string, so the column receives ''.
        /// </summary>
        private static string EscapeSqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }


        /// <summary>
        /// Deletes the task with this TaskID. An id that matches no row deletes nothing and raises
        /// no error.
        /// </summary>
        public void DeleteTask(int Id)
        {
            string SQL = @"Delete From CRM_DispatchTask Where TaskID=@id";
            try
            {
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(SQL))
                {
                    DbInstance.AddInParameter(dbCommand, "id", DbType.Int32, Id);
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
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

        /// <summary>
        /// Returns every task, left-joined to the CRM_Employee row whose TypeID equals Tasker, with
        /// that employee's Name exposed as TaskName. Tasks with no matching employee get a null
        /// TaskName. The ORDER BY text is built from the two enum member names, so each
        /// BehindTaskSortOrderFields name must be a usable column and each SortOrderType name must
        /// read as a sort direction.
        /// </summary>
        public DataTable SelectBehindTask(BehindTaskSortOrderFields field, SortOrderType order)
        {
            string SQL = "select a.*,b.Name As TaskName from " +
                "CRM_DispatchTask a left join CRM_Employee b " +
                "on a.Tasker=b.TypeID " +
                "order by " + field.ToString() + " " + order.ToString();
            try
            {
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(SQL))
                {
                    // Only the first result table is returned.
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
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

        /// <summary>
        /// Tells whether at least one task with exactly this action exists for the object. COUNT
        /// with no GROUP BY always yields one row, holding 0 when nothing matches, so the scalar is
        /// never null and TOP 1 does not change the count.
        /// </summary>
        public bool Exist(BehindTaskType behindTaskType, string CoObjectTypeID)
        {
            string SQL = "select top 1 count(0) from CRM_DispatchTask where CobjectTypeId=@CobjectTypeId and ExecuteAction=@ExecuteAction";
            try
            {
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(SQL))
                {
                    DbInstance.AddInParameter(dbCommand, "CobjectTypeId", DbType.String, CoObjectTypeID);
                    DbInstance.AddInParameter(dbCommand, "ExecuteAction", DbType.Int32, (int)behindTaskType);

                    return Convert.ToInt32(DbInstance.ExecuteScalar(dbCommand)) > 0;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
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
}
