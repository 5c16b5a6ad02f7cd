/*
 * Reads and writes task records, task co-employees and task comments through the inherited
 * `DbInstance` database object, using either inline parameterized SQL or stored procedures. Each
 * method builds its own command inside a `using` block, binds input and output parameters,
 * executes it, and reads any output values only after execution has finished. Many calls also pass
 * `CurrentUserInfo.TypeID` or `CurrentUserInfo.DepartmentTypeId`, so results and writes depend on
 * that inherited user context. Every method shares one error path: `CrmCustomException` is
 * rethrown as is, while database and other failures are logged through `Logger` and rethrown as
 * `ProgramException`.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Microsoft.Practices.EnterpriseLibrary.Data;

using ZalvoLio.Model;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using System.Text;

namespace ZalvoLio.DAL
{
    /// <summary>
    /// Task data-access class whose methods share no fields of their own. They rely only on the
    /// base class members `DbInstance`, `Logger` and `CurrentUserInfo`, so calls can be made in any
    /// order and each one stands alone.
    /// </summary>
    public class MyTaskManageDAL : CrmDalBase
    {      
        /// <summary>
        /// Sets the `Status` column of the task row or rows whose `TypeID` matches. Nothing is
        /// returned, and a `TypeID` that matches no row changes nothing without raising an error.
        /// </summary>
        public void UpdateTaskCompleteState(string taskTypeId, TaskCompleteStateType state)
        {
            try
            {
               
                // The `WHERE` clause filters on `TypeID` alone, so if several rows share the same
                // `TypeID` all of them get the new status.
                const string sql = @"UPDATE dbo.CRM_MyTask
                                SET Status=@Status WHERE TypeID=@TypeID;  ";

                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(sql))
                {
                    // `Convert.ToInt32` turns the enum into its underlying number before binding,
                    // so the column receives that numeric value and not the member name.
                    this.DbInstance.AddInParameter(cmd, "Status", DbType.String, Convert.ToInt32(state));
                    this.DbInstance.AddInParameter(cmd, "@TypeID", DbType.String, taskTypeId);
                    this.DbInstance.ExecuteNonQuery(cmd);
                }
            }
            
            catch (CrmCustomException e)
            {
                // A bare `throw;` keeps the original stack trace. This clause sits before the
                // general `Exception` clause because catch clauses are tried in order; placed
                // after it, these exceptions would be logged and wrapped like any other failure.
                throw;
            }
            catch (DbException e)
            {
                // The log entry combines the resource text `Base.DATA_ACCESS_ERROR` with the full
                // exception string, which includes the stack trace. This is done before wrapping
                // because the new exception below only carries `e.Message`.
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, e));
                // The caller sees a `ProgramException` built from the message, with `null` and
                // `-1` as the other arguments. The original exception object itself does not
                // travel with it.
                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                // This catches anything that is neither a `CrmCustomException` nor a
                // `DbException`, such as null references or conversion failures in parameter
                // preparation. It logs them under `Base.UNKNOWN_ERROR`.
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }
      

        public void DeleteMyTask(List<string> typeids)
        {
            try
            {
                // Builds a single XML document. For example, the ids `A1` and `B2` produce
                // `<Root><Task TypeID="A1"/><Task TypeID="B2"/></Root>`. An empty list yields
                // `<Root></Root>`. A null list throws inside the `foreach` and reaches the general
                // catch below.
                var builder = new StringBuilder();
                builder.Append("<Root>");
                foreach (var typeid in typeids)
                {
                    builder.AppendFormat("<Task TypeID=\"{0}\"/>", typeid);
                }
                builder.Append("</Root>");

                // The procedure receives the whole id list in one round trip instead of one call
                // per task.
                using (DbCommand cmd = this.DbInstance.GetStoredProcCommand("spCRM_MyTaskDel"))
                {
                    this.DbInstance.AddInParameter(cmd, "@EmployeeTypeId", DbType.String, CurrentUserInfo.TypeID);
                    this.DbInstance.AddInParameter(cmd, "@TaskIDXML", DbType.String, builder.ToString());
                    this.DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException e)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// Inserts a new task through `spCRM_MyTaskAdd`. On return it writes the generated
        /// identifier back into `task.TypeID`, so the same object can then be used with
        /// `UpdateMyTask` or the co-employee methods.
        /// </summary>
        public void InsertMyTask(MyTaskDetailInfo task)
        {
            try
            {
                using (DbCommand cmd = this.DbInstance.GetStoredProcCommand("spCRM_MyTaskAdd"))
                {
                    // Output parameter sized at 30 characters. The procedure fills it with the new
                    // task's `TypeID`, and it can only be read after `ExecuteNonQuery` below.
                    this.DbInstance.AddOutParameter(cmd, "@chvTypeID", DbType.String, 30);
                    this.DbInstance.AddInParameter(cmd, "@chvSubject", DbType.String, task.Subject);
                    // `task.Status` must have a value. Calling `.Value` on an empty nullable
                    // throws `InvalidOperationException`, which ends up logged as an unknown error
                    // and rethrown as `ProgramException`.
                    this.DbInstance.AddInParameter(cmd, "@chvStatus", DbType.String, (int)task.Status.Value);
                    this.DbInstance.AddInParameter(cmd, "@chvContent", DbType.String, task.Content);
                    this.DbInstance.AddInParameter(cmd, "@chvExcutorTypeID", DbType.String, task.ExcutorTypeID);
                    this.DbInstance.AddInParameter(cmd, "@chvCreatorTypeID", DbType.String, CurrentUserInfo.TypeID);
                    // The content length is computed here from `task.Content`. A null `Content`
                    // throws at this line, before anything reaches the database.
                    this.DbInstance.AddInParameter(cmd, "@intContentLen", DbType.Int32, task.Content.Length);
                    // A blank or whitespace-only department falls back to
                    // `CurrentUserInfo.DepartmentTypeId`, so the stored department is never the
                    // blank value itself.
                    this.DbInstance.AddInParameter(cmd, "@chvDepartment", DbType.String,
                                                   string.IsNullOrWhiteSpace(task.Department)
                                                       ? CurrentUserInfo.DepartmentTypeId
                                                       : task.Department);
                    this.DbInstance.AddInParameter(cmd, "@Style", DbType.Int32, task.Style);
                    this.DbInstance.AddInParameter(cmd, "@Flag", DbType.Int32, task.Flag);
                    this.DbInstance.AddInParameter(cmd, "@CurDate", DbType.String, task.TargetDate);
                    this.DbInstance.AddInParameter(cmd, "@parTypeID", DbType.String, string.Empty);
                    this.DbInstance.AddInParameter(cmd, "@chvCheckManTypeID", DbType.String, task.Viewpeople);
                    // The review time is sent as a string from `ToShortDateString`, which formats
                    // by the current thread culture and drops the time of day. A missing
                    // `ViewTime` is sent as an empty string.
                    this.DbInstance.AddInParameter(cmd, "@chvCheckTime", DbType.String,
                                                   task.ViewTime.HasValue ? task.ViewTime.Value.ToShortDateString() : string.Empty);
                    // A missing `ContentForm` is sent as 0, so the procedure always receives a
                    // number for this parameter.
                    this.DbInstance.AddInParameter(cmd, "@ContentForm", DbType.Int32,
                                             task.ContentForm.HasValue ? task.ContentForm.Value : 0);
                    this.DbInstance.ExecuteNonQuery(cmd);
                    // `GetParameterValue` is read only after execution, because output values are
                    // filled in when the command runs. If the procedure leaves the output as
                    // `DBNull`, `ToString()` yields an empty `TypeID`.
                    task.TypeID = DbInstance.GetParameterValue(cmd, "@chvTypeID").ToString();
                }
            }
            catch (CrmCustomException e)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// Updates an existing task through `spCRM_MyTaskEdit`, keyed by `task.TypeID`. Unlike
        /// `InsertMyTask`, it does not send `Flag`, `TargetDate`, `ContentForm` or the creator, so
        /// those are left to whatever the procedure does with them.
        /// </summary>
        public void UpdateMyTask(MyTaskDetailInfo task)
        {
            try
            {          
                using (DbCommand cmd = this.DbInstance.GetStoredProcCommand("spCRM_MyTaskEdit"))
                {
                    // `task.TypeID` identifies the row to change. It must already hold the
                    // identifier returned by `InsertMyTask` or one read from the database.
                    this.DbInstance.AddInParameter(cmd, "@chvTypeID", DbType.String, task.TypeID);
                    this.DbInstance.AddInParameter(cmd, "@chvSubject", DbType.String, task.Subject);
                    this.DbInstance.AddInParameter(cmd, "@chvContent", DbType.String, task.Content);
                    this.DbInstance.AddInParameter(cmd, "@chvExcutorTypeID", DbType.String, task.ExcutorTypeID);
                    // As in the insert, the length is derived from `task.Content`, and a null
                    // `Content` fails here before the call is made.
                    this.DbInstance.AddInParameter(cmd, "@intContentLen", DbType.Int32, task.Content.Length);
                    // The same department fallback as `InsertMyTask` is applied, so an edit with a
                    // blank department stores the current user's department.
                    this.DbInstance.AddInParameter(cmd, "@chvDepartment", DbType.String,
                                                   string.IsNullOrWhiteSpace(task.Department)
                                                       ? CurrentUserInfo.DepartmentTypeId
                                                       : task.Department);
                    this.DbInstance.AddInParameter(cmd, "@Style", DbType.String, task.Style);
                    this.DbInstance.AddInParameter(cmd, "@Status", DbType.Int32, task.Status); //是否完成； 0：未完成；1：已完成；                    
                    this.DbInstance.AddInParameter(cmd, "@parTypeID", DbType.String, string.Empty);
                    this.DbInstance.AddInParameter(cmd, "@chvCheckManTypeID", DbType.String, task.Viewpeople);
                    // The review time is sent in the same culture-formatted short-date form as the
                    // insert, so both procedures receive the same string shape.
                    this.DbInstance.AddInParameter(cmd, "@chvCheckTime", DbType.String,
                                                   task.ViewTime.HasValue ? task.ViewTime.Value.ToShortDateString() : string.Empty);
                    
                    this.DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException e)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// Returns `true` when the current user already created a task of the given `TaskType`
        /// (`Flag`) with exactly this subject. If `taskTypeId` is given, that task is left out of
        /// the check.
        /// </summary>
        public bool TaskSubjectIsExist(TaskType type, string subject, string taskTypeId)
        {
            try
            {
                // `SET @Res=0` runs first, and `SELECT @Res=1` only assigns when a row matches, so
                // the output is never NULL. The base text ends with a space before the optional
                // clause is appended. For example, editing task `T1` adds `AND TypeID<>@TypeID`,
                // so `T1`'s own unchanged subject does not count as a duplicate.
                string sql = @" SET @Res=0;
                                SELECT @Res=1 FROM dbo.CRM_MyTask 
                                WHERE CreatorTypeID=@CreatorTypeID AND Flag=@Flag AND Subject=@Subject "
                    + (string.IsNullOrWhiteSpace(taskTypeId) ? string.Empty : "AND TypeID<>@TypeID");

                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(sql))
                {
                    this.DbInstance.AddInParameter(cmd, "@CreatorTypeID", DbType.String, CurrentUserInfo.TypeID);
                    // The `TaskType` enum is bound as `Int32`, which compares its numeric value
                    // with the `Flag` column.
                    this.DbInstance.AddInParameter(cmd, "@Flag", DbType.Int32, type);
                    this.DbInstance.AddInParameter(cmd, "@Subject", DbType.String, subject);
                    // This parameter is bound even when the `TypeID` clause was not appended. In
                    // that case the query simply does not refer to it.
                    this.DbInstance.AddInParameter(cmd, "@TypeID", DbType.String, taskTypeId);
                    // The output is declared as `Boolean` to match the bit that the SQL assigns.
                    // Its value becomes available once `ExecuteNonQuery` completes.
                    this.DbInstance.AddOutParameter(cmd,"@Res",DbType.Boolean,2);
                    this.DbInstance.ExecuteNonQuery(cmd);
                    // The direct `(bool)` cast works because `@Res` is always set to 0 or 1 before
                    // the query ends.
                    return (bool)this.DbInstance.GetParameterValue(cmd, "@Res"); 
                }
            }
            catch (CrmCustomException e)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }


        /// <summary>
        /// Runs the paged `spCRM_CoMyTaskAddList` listing for tasks linked to the object in
        /// `filter.ObjectA`/`ObjectATypeId`. It returns one page as a `DataTable` and the total row
        /// count in `RowCount`. This method changes several `filter` properties in place before
        /// binding them.
        /// </summary>
        public DataTable SelectCoMyTaskList(MyTaskFilter filter, int pageIndex, int pageSize, out int RowCount)
        {
            try
            {
                // Null or blank keywords and creator lists are replaced with empty strings, so the
                // `ReplaceSqlInjectChar` calls below always receive a non-null string.
                filter.Keywords = string.IsNullOrWhiteSpace(filter.Keywords) ? string.Empty : filter.Keywords;
                filter.CreatorTypeIds = string.IsNullOrWhiteSpace(filter.CreatorTypeIds) ? string.Empty : filter.CreatorTypeIds;
                // `excelueds` is rewritten as a comma-separated list of single-quoted items, with
                // embedded quotes doubled. For example, `a,b'c` becomes `'a','b''c'`. The
                // rewritten value stays on the caller's `filter` object, so passing the same
                // object again quotes the already quoted items a second time.
                if (!string.IsNullOrWhiteSpace(filter.excelueds)) 
                {
                    filter.excelueds = string.Join(",", filter.excelueds.Split(',').Select(str => "'" + str.Replace("'", "''") + "'"));
                }
                using (DbCommand cmd = this.DbInstance.GetStoredProcCommand("spCRM_CoMyTaskAddList"))
                {
                    // `ObjectA` is sent through `ToString()`. This differs from the overload
                    // below, which uses `ToDBString()` for the same procedure argument name.
                    this.DbInstance.AddInParameter(cmd, "@chvObjectA", DbType.String, filter.ObjectA.ToString());
                    this.DbInstance.AddInParameter(cmd, "@chvObjectATypeID", DbType.String, filter.ObjectATypeId);
                    this.DbInstance.AddInParameter(cmd, "@chvKeywords", DbType.String, filter.Keywords.ReplaceSqlInjectChar());
                    this.DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, CurrentUserInfo.TypeID);
                    // Both create-date bounds are sent as `yyyy-MM-dd` strings with no time part,
                    // or as an empty string when unset. For example, a start date at 15:30 on some
                    // day is sent as that day's date alone.
                    this.DbInstance.AddInParameter(cmd, "@startCreateDate", DbType.String, filter.StartCreateDate.HasValue ? filter.StartCreateDate.Value.ToString("yyyy-MM-dd"):"");
                    this.DbInstance.AddInParameter(cmd, "@endCreateDate", DbType.String, filter.EndCreateDate.HasValue ? filter.EndCreateDate.Value.ToString("yyyy-MM-dd") : "");
                    this.DbInstance.AddInParameter(cmd, "@CreatorTypeIds", DbType.String, filter.CreatorTypeIds.ReplaceSqlInjectChar());
                    this.DbInstance.AddInParameter(cmd, "@TaskStyle", DbType.Int32, filter.TaskStyle);
                    this.DbInstance.AddInParameter(cmd, "@excelueds", DbType.String, filter.excelueds);                    
                    this.DbInstance.AddInParameter(cmd, "@PageIndex", DbType.Int32, pageIndex);
                    this.DbInstance.AddInParameter(cmd, "@PageSize", DbType.Int32, pageSize);
                    this.DbInstance.AddOutParameter(cmd, "@RowCount", DbType.Int32, 4);
                    // The page rows come from the first table of the returned data set.
                    // `ExecuteDataSet` reads the whole result before returning, so the output
                    // parameter can be read on the next line.
                    var dt = this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                    // A direct `(int)` cast is used here. It requires the procedure to set
                    // `@RowCount`, because a `DBNull` output would make the cast throw and end up
                    // in the general catch.
                    RowCount = (int)this.DbInstance.GetParameterValue(cmd, "@RowCount");
                    return dt;
                }
            }
            catch (CrmCustomException e)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// Lists the current user's tasks linked to another business object, using
        /// `spCRM_CoObjectListTop` with `ObjectB` fixed to `MyTask`. `maxCount` caps the records,
        /// and the optional paging defaults of -1 and 30 are passed through as given.
        /// </summary>
        public DataTable SelectCoMyTaskList(CrmBizObjectType mainObjectType, string mainObjectId, int maxCount, int pageIndex = -1, int pageSize = 30)
        {
            try
            {
                using (DbCommand cmd = this.DbInstance.GetStoredProcCommand("spCRM_CoObjectListTop"))
                {
                    // The main object type goes through `ToDBString()`, the same conversion used
                    // for the fixed `MyTask` type on the `@chvObjectB` line.
                    this.DbInstance.AddInParameter(cmd, "@chvObjectA", DbType.String, mainObjectType.ToDBString());
                    this.DbInstance.AddInParameter(cmd, "@chvObjectATypeID", DbType.String, mainObjectId);
                    this.DbInstance.AddInParameter(cmd, "@chvObjectB", DbType.String, CrmBizObjectType.MyTask.ToDBString());
                    this.DbInstance.AddInParameter(cmd, "@intMaxRecorderCount", DbType.Int32, maxCount);
                    this.DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, CurrentUserInfo.TypeID);
                    this.DbInstance.AddInParameter(cmd, "@pageIndex", DbType.Int32, pageIndex);
                    this.DbInstance.AddInParameter(cmd, "@pageSize", DbType.Int32, pageSize);
                    return this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException e)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }


        /// <summary>
        /// Loads one task with display names for the executor, creator, reviewer, department, style
        /// and parent task. It also computes the current user's delegation type for that task and
        /// returns `null` when the `TypeID` does not exist.
        /// </summary>
        public DataRow SelectMyTask(string mytaskTypeId)
        {
            try
            {
                // All joins are `LEFT JOIN`s, so a missing employee, department, style or parent
                // still returns the task, just with NULL names. `ParentTaskName` becomes an empty
                // string in that case. `ExcutorTypeID` and `CreatorTypeID` appear twice in the
                // select list, and when the result is filled into a `DataTable` the later copies
                // get a numeric suffix. Reading by plain name therefore gives the task table's
                // column.
                const string sql = @"SELECT a.ID,
		                  a.TypeID ,
                          a.Subject ,
                          a.ExcutorTypeID ,
                          a.CreatorTypeID ,
                          a.CreateDate ,
                          a.ModifyDate ,
                          a.Status ,
                          a.Contentlen ,
                          a.Content ,
                          a.Department ,
                          a.Style ,
                          a.IsTop ,
                          a.Flag ,
                          a.parTypeID ,
                          a.Viewpeople ,
                          a.ViewTime ,
                          a.TargetDate ,
                          a.SummeryForm ,
                          a.SummeryFormCreateDate ,
                          a.SummeryFormModifyDate ,
                          a.ContentForm,
                            b.Name AS ExcutorName,
                            b.TypeID AS ExcutorTypeID,
                            c.Name AS CreatorName,
                            c.TypeID AS CreatorTypeID,
                            ISNULL(e.Subject, '') AS ParentTaskName,
                            dpt.Name AS DepartmentName,
                            ms.Name AS StyleName,
                            vp.Name AS ViewPeopleName,
                            dbo.fnCRM_GetMyTaskDelegationType(a.TypeID,@chvEmployeeTypeID) as DelegationType
                        FROM CRM_MyTask AS a 
                        LEFT JOIN dbo.CRM_Department AS dpt ON a.Department=dpt.TypeID
                        LEFT JOIN dbo.CRM_MyTaskStyle AS ms ON a.Style=ms.ID
                        LEFT JOIN CRM_EMPLOYEE AS b ON a.ExcutorTypeID=b.TypeID 
                        LEFT JOIN CRM_EMPLOYEE AS c ON a.CreatorTypeID=c.TypeID 
                        LEFT JOIN dbo.CRM_Employee AS vp ON a.Viewpeople=vp.TypeID
                        LEFT JOIN CRM_MyTask AS e ON a.parTypeID = e.TypeID
                        WHERE a.TypeID=@TypeID";

                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(sql))
                {
                    this.DbInstance.AddInParameter(cmd, "@TypeID", DbType.String, mytaskTypeId);
                    // The current user's id feeds only `dbo.fnCRM_GetMyTaskDelegationType`, so the
                    // same task can report a different `DelegationType` for different users.
                    this.DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String,CurrentUserInfo.TypeID);
                    var dt = this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                    // Only the first row is returned. Since `TypeID` is the sole filter, more than
                    // one row appears only if `TypeID` values repeat.
                    return dt.Rows.Count > 0? dt.Rows[0]:null;
                }
            }
            catch (CrmCustomException e)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// Finds the creator's annual-summary task (`Flag` = `TaskType.AnnualSummary`) whose target
        /// date falls in the same calendar year as `targetDate`. It returns the first match or
        /// `null`.
        /// </summary>
        public DataRow SelectYearTask(string creatorTypeid, DateTime targetDate)
        {
            try
            {
                // Only the year part of `@Year` is compared, so any day in that year selects the
                // same task. `CheckName` and `ParentTaskName` are wrapped in `ISNULL` to give
                // empty strings instead of NULL when the reviewer or parent is missing.
                const string sql = @"SELECT 
                                a.ID,
                                a.TypeID ,
                                a.Subject ,
                                a.ExcutorTypeID ,
                                a.CreatorTypeID ,
                                a.CreateDate ,
                                a.ModifyDate ,
                                a.Status ,
                                a.Contentlen ,
                                a.Content ,
                                a.Department ,
                                a.Style ,
                                a.IsTop ,
                                a.Flag ,
                                a.parTypeID ,
                                a.Viewpeople ,
                                a.ViewTime ,
                                a.TargetDate ,
                                a.SummeryForm ,
                                a.SummeryFormCreateDate ,
                                a.SummeryFormModifyDate ,
                                a.ContentForm,
                                b.Name AS ExcutorName,
                                c.Name AS CreatorName,
                                isnull(d.Name,'') as CheckName,
                                ISNULL(e.Subject,'') AS ParentTaskName

                                FROM CRM_MyTask AS a 

                                LEFT JOIN CRM_EMPLOYEE AS b ON a.ExcutorTypeID=b.TypeID 
                                LEFT JOIN CRM_EMPLOYEE AS c ON a.CreatorTypeID=c.TypeID  
                                LEFT JOIN CRM_EMPLOYEE AS d ON a.Viewpeople=d.TypeID
                                LEFT JOIN CRM_MyTask AS e ON a.parTypeID=e.TypeID  

                                WHERE DATEPART(year,a.TargetDate) =DATEPART(year,@Year) 
                                and a.Flag = @Flag and 
                                a.CreatorTypeID=@CreatorTypeID";

                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(sql))
                {
                    this.DbInstance.AddInParameter(cmd, "@Flag", DbType.Int32, TaskType.AnnualSummary);
                    // The full `DateTime` is sent, and SQL Server extracts the year from it with
                    // `DATEPART`.
                    this.DbInstance.AddInParameter(cmd, "@Year", DbType.DateTime, targetDate);
                    this.DbInstance.AddInParameter(cmd, "@CreatorTypeID", DbType.String, creatorTypeid);
                    var dt = this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                    // The query has no `ORDER BY`, so if several annual summaries exist in one
                    // year, which row comes first is up to the database.
                    return dt.Rows.Count > 0 ? dt.Rows[0] : null;
                }
            }
            catch (CrmCustomException e)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// Finds the creator's quarter-summary task whose target date is in the same year and
        /// quarter as `targetDate`. For example, a `targetDate` in May matches tasks targeted from
        /// April through June of that year.
        /// </summary>
        public DataRow SelectQuarterTask(string creatorTypeid, DateTime targetDate)
        {
            try
            {
                // Both the year and the quarter are checked. A quarter number alone would also
                // match the same quarter of other years.
                const string sql = @"SELECT a.ID,
		                          a.TypeID ,
                                  a.Subject ,
                                  a.ExcutorTypeID ,
                                  a.CreatorTypeID ,
                                  a.CreateDate ,
                                  a.ModifyDate ,
                                  a.Status ,
                                  a.Contentlen ,
                                  a.Content ,
                                  a.Department ,
                                  a.Style ,
                                  a.IsTop ,
                                  a.Flag ,
                                  a.parTypeID ,
                                  a.Viewpeople ,
                                  a.ViewTime ,
                                  a.TargetDate ,
                                  a.SummeryForm ,
                                  a.SummeryFormCreateDate ,
                                  a.SummeryFormModifyDate ,
                                  a.ContentForm,
                                b.Name AS ExcutorName,
                                c.Name AS CreatorName,
                                isnull(d.Name,'') as CheckName,
                                ISNULL(e.Subject,'') AS ParentTaskName

                                FROM CRM_MyTask AS a 

                                LEFT JOIN CRM_EMPLOYEE AS b ON a.ExcutorTypeID=b.TypeID 
                                LEFT JOIN CRM_EMPLOYEE AS c ON a.CreatorTypeID=c.TypeID  
                                LEFT JOIN CRM_EMPLOYEE AS d ON a.Viewpeople=d.TypeID
                                LEFT JOIN CRM_MyTask AS e ON a.parTypeID=e.TypeID  

                                WHERE DATEPART(year,a.TargetDate) =DATEPART(year,@Year) 
                                AND DATEPART(quarter,a.TargetDate) = DATEPART(quarter,@Year)
                                and a.Flag = @Flag and 
                                a.CreatorTypeID=@CreatorTypeID";

                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(sql))
                {
                    // The `Flag` is fixed to `TaskType.QuarterSummary`, so other task kinds with
                    // dates in the same quarter are ignored.
                    this.DbInstance.AddInParameter(cmd, "@Flag", DbType.Int32, TaskType.QuarterSummary);
                    this.DbInstance.AddInParameter(cmd, "@Year", DbType.DateTime, targetDate);
                    this.DbInstance.AddInParameter(cmd, "@CreatorTypeID", DbType.String, creatorTypeid);
                    var dt = this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                    return dt.Rows.Count > 0 ? dt.Rows[0] : null;
                }
            }
            catch (CrmCustomException e)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// Finds the creator's month-plan task whose target date has the same year and month as
        /// `targetDate`. For example, any day in a given March picks the plan targeted in that same
        /// March.
        /// </summary>
        public DataRow SelectMonthTask(string creatorTypeid, DateTime targetDate)
        {
            try
            {
                const string sql = @"SELECT a.ID,
		                          a.TypeID ,
                                  a.Subject ,
                                  a.ExcutorTypeID ,
                                  a.CreatorTypeID ,
                                  a.CreateDate ,
                                  a.ModifyDate ,
                                  a.Status ,
                                  a.Contentlen ,
                                  a.Content ,
                                  a.Department ,
                                  a.Style ,
                                  a.IsTop ,
                                  a.Flag ,
                                  a.parTypeID ,
                                  a.Viewpeople ,
                                  a.ViewTime ,
                                  a.TargetDate ,
                                  a.SummeryForm ,
                                  a.SummeryFormCreateDate ,
                                  a.SummeryFormModifyDate ,
                                  a.ContentForm,
                                b.Name AS ExcutorName,
                                c.Name AS CreatorName,
                                isnull(d.Name,'') as CheckName,
                                ISNULL(e.Subject,'') AS ParentTaskName

                                FROM CRM_MyTask AS a 

                                LEFT JOIN CRM_EMPLOYEE AS b ON a.ExcutorTypeID=b.TypeID 
                                LEFT JOIN CRM_EMPLOYEE AS c ON a.CreatorTypeID=c.TypeID  
                                LEFT JOIN CRM_EMPLOYEE AS d ON a.Viewpeople=d.TypeID
                                LEFT JOIN CRM_MyTask AS e ON a.parTypeID=e.TypeID  

                                WHERE DATEPART(year,a.TargetDate) = DATEPART(year,@Year) 
                                AND DATEPART(MONTH,a.TargetDate) = DATEPART(month,@Year) 
                                and a.Flag = @Flag and 
                                a.CreatorTypeID=@CreatorTypeID";

                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(sql))
                {
                    // `TaskType.MonthPlan` restricts the match to month-plan rows. The other
                    // lookups in this group use their own fixed `TaskType`.
                    this.DbInstance.AddInParameter(cmd, "@Flag", DbType.Int32, TaskType.MonthPlan);
                    this.DbInstance.AddInParameter(cmd, "@Year", DbType.DateTime, targetDate);
                    this.DbInstance.AddInParameter(cmd, "@CreatorTypeID", DbType.String, creatorTypeid);
                    var dt = this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                    return dt.Rows.Count > 0 ? dt.Rows[0] : null;
                }
            }
            catch (CrmCustomException e)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }

        }

        /// <summary>
        /// Finds the creator's week-plan task in the same SQL Server week number and year as
        /// `targetDate`, and returns the first match or `null`.
        /// </summary>
        public DataRow SelectWeekTask(string creatorTypeid, DateTime targetDate)
        {
            try
            {
                // `DATEPART(week, ...)` starts week 1 at 1 January and depends on the server's
                // `DATEFIRST` setting. Together with the year check, a calendar week that spans
                // New Year is split: late-December and early-January dates never match each other.
                const string sql = @"SELECT a.ID,
		                          a.TypeID ,
                                  a.Subject ,
                                  a.ExcutorTypeID ,
                                  a.CreatorTypeID ,
                                  a.CreateDate ,
                                  a.ModifyDate ,
                                  a.Status ,
                                  a.Contentlen ,
                                  a.Content ,
                                  a.Department ,
                                  a.Style ,
                                  a.IsTop ,
                                  a.Flag ,
                                  a.parTypeID ,
                                  a.Viewpeople ,
                                  a.ViewTime ,
                                  a.TargetDate ,
                                  a.SummeryForm ,
                                  a.SummeryFormCreateDate ,
                                  a.SummeryFormModifyDate ,
                                  a.ContentForm,
                                b.Name AS ExcutorName,
                                c.Name AS CreatorName,
                                isnull(d.Name,'') as CheckName,
                                ISNULL(e.Subject,'') AS ParentTaskName

                                FROM CRM_MyTask AS a 

                                LEFT JOIN CRM_EMPLOYEE AS b ON a.ExcutorTypeID=b.TypeID 
                                LEFT JOIN CRM_EMPLOYEE AS c ON a.CreatorTypeID=c.TypeID  
                                LEFT JOIN CRM_EMPLOYEE AS d ON a.Viewpeople=d.TypeID
                                LEFT JOIN CRM_MyTask AS e ON a.parTypeID=e.TypeID  

                                WHERE DATEPART(year,a.TargetDate) = DATEPART(year,@Year) 
                                and DATEPART(week,a.TargetDate) = DATEPART(week,@Year)
                                and a.Flag = @Flag and 
                                a.CreatorTypeID=@CreatorTypeID";

                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(sql))
                {
                    // `TaskType.WeekPlan` restricts the match to week-plan rows.
                    this.DbInstance.AddInParameter(cmd, "@Flag", DbType.Int32, TaskType.WeekPlan);
                    this.DbInstance.AddInParameter(cmd, "@Year", DbType.DateTime, targetDate);
                    this.DbInstance.AddInParameter(cmd, "@CreatorTypeID", DbType.String, creatorTypeid);
                    var dt = this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                    return dt.Rows.Count > 0 ? dt.Rows[0] : null;
                }
            }
            catch (CrmCustomException e)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// Finds the creator's daily-affair task whose target date falls on the same day as
        /// `targetDate`, ignoring the time of day on both sides.
        /// </summary>
        public DataRow SelectDayTask(string creatorTypeid, DateTime targetDate)
        {
            try
            {
                // `Convert(varchar(10), ..., 120)` keeps only the `yyyy-mm-dd` part of
                // `TargetDate`, and the cast back to `datetime` sets it to midnight. A task
                // targeted at 17:45 therefore compares equal to the parameter for that day.
                const string sql = @"SELECT a.ID,
		                          a.TypeID ,
                                  a.Subject ,
                                  a.ExcutorTypeID ,
                                  a.CreatorTypeID ,
                                  a.CreateDate ,
                                  a.ModifyDate ,
                                  a.Status ,
                                  a.Contentlen ,
                                  a.Content ,
                                  a.Department ,
                                  a.Style ,
                                  a.IsTop ,
                                  a.Flag ,
                                  a.parTypeID ,
                                  a.Viewpeople ,
                                  a.ViewTime ,
                                  a.TargetDate ,
                                  a.SummeryForm ,
                                  a.SummeryFormCreateDate ,
                                  a.SummeryFormModifyDate ,
                                  a.ContentForm,
                                b.Name AS ExcutorName,
                                c.Name AS CreatorName,
                                isnull(d.Name,'') as CheckName,
                                ISNULL(e.Subject,'') AS ParentTaskName

                                FROM CRM_MyTask AS a 

                                LEFT JOIN CRM_EMPLOYEE AS b ON a.ExcutorTypeID=b.TypeID 
                                LEFT JOIN CRM_EMPLOYEE AS c ON a.CreatorTypeID=c.TypeID  
                                LEFT JOIN CRM_EMPLOYEE AS d ON a.Viewpeople=d.TypeID
                                LEFT JOIN CRM_MyTask AS e ON a.parTypeID=e.TypeID  

                                WHERE cast(Convert(varchar(10),a.TargetDate,120) as datetime)=@Year
                                and a.Flag = @Flag and 
                                a.CreatorTypeID=@CreatorTypeID";

                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(sql))
                {
                    this.DbInstance.AddInParameter(cmd, "@Flag", DbType.Int32, TaskType.DailyAffair);
                    // The time part of `targetDate` is removed by `ToShortDateString`, so the
                    // bound value is midnight of that day. This lines up with the truncated column
                    // above. The string is in the current culture's short-date format.
                    this.DbInstance.AddInParameter(cmd, "@Year", DbType.DateTime, targetDate.ToShortDateString());
                    this.DbInstance.AddInParameter(cmd, "@CreatorTypeID", DbType.String, creatorTypeid);
                    var dt = this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                    return dt.Rows.Count > 0 ? dt.Rows[0] : null;
                }
            }
            catch (CrmCustomException e)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }
        
        /// <summary>
        /// Lists unfinished tasks (`Flag=0`, `Status=0`) that the given employee either created or
        /// executes, with target dates in the given year. The results are returned as a table of
        /// `Subject`, `CreateDate`, `Status` and `TypeID`.
        /// </summary>
        public DataTable SelectYearNotFinishedEventTaskViewList(string creatorTypeid, int year)
        {
            try
            {
                // The creator/executor test is wrapped in parentheses, so `OR` does not escape the
                // `Flag`, `Status` and year conditions. The `@CreatorTypeID` value is used on both
                // sides of that test.
                const string sql = @"SELECT  Subject,CreateDate,Status,TypeID
                        FROM  dbo.CRM_MyTask 
                        WHERE Flag=0 
                        AND (CreatorTypeID=@CreatorTypeID OR ExcutorTypeID=@CreatorTypeID) 
                        AND Status=0
                        AND DATEPART(year,TargetDate) =DATEPART(year,@Year)";
                
                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(sql))
                {
                    this.DbInstance.AddInParameter(cmd, "@CreatorTypeID", DbType.String, creatorTypeid);
                    // The integer year is bound as a string, and SQL Server takes the year from it
                    // with `DATEPART`. This differs from the quarter query below, which binds the
                    // year as `Int32` and compares it directly.
                    this.DbInstance.AddInParameter(cmd, "@Year", DbType.String, year);
                    return this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException e)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }
        /// <summary>
        /// Lists unfinished tasks (`Flag=0`, `Status=0`) that the employee created or executes,
        /// with target dates in `year` between the two given months. The caller supplies the month
        /// range, so any span of months works, not only calendar quarters.
        /// </summary>
        public DataTable SelectQuarterNotFinishedEventTaskViewList(string creatorTypeid, int year,
           int quarterStartMonth, int quarterEndMonth)
        {
            try
            {
                // `BETWEEN` includes both ends. For example, start 4 and end 6 keeps April, May
                // and June. A start month greater than the end month returns no rows.
                const string sql = @"SELECT  TypeId,Subject,CreateDate,Status 
                        FROM  dbo.CRM_MyTask 
                        WHERE Flag=0 
                        AND (CreatorTypeID=@CreatorTypeID OR ExcutorTypeID=@CreatorTypeID) 
                        AND Status=0
                        AND DATEPART(year,TargetDate) =@Year
                        AND (DATEPART(MONTH,TargetDate) BETWEEN @StartMonth AND @EndMonth)";

                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(sql))
                {
                    this.DbInstance.AddInParameter(cmd, "@CreatorTypeID", DbType.String, creatorTypeid);
                    this.DbInstance.AddInParameter(cmd, "@Year", DbType.Int32, year);
                    // The months are plain integers from 1 to 12, compared with `DATEPART(MONTH,
                    // TargetDate)`.
                    this.DbInstance.AddInParameter(cmd, "@StartMonth", DbType.Int32, quarterStartMonth);
                    this.DbInstance.AddInParameter(cmd, "@EndMonth", DbType.Int32, quarterEndMonth);
                    return this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException e)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }
        /// <summary>
        /// Calls `spCRM_MySelfTaskList`, the procedure used by `SelectMyTaskList`, with every
        /// filter fixed except the employee id. It returns only the first result table.
        /// </summary>
        public DataTable SelectDayNotFinishedEventTaskViewList(string creatorTypeid)
        {
            try
            {
                // The arguments mirror `SelectMyTaskList` but use fixed values: empty keyword,
                // creator, executor and department strings, null date limits, status 0, flag 0,
                // group 0, style -1, and paging values -1 and 0.
                using (DbCommand cmd = this.DbInstance.GetStoredProcCommand("spCRM_MySelfTaskList"))
                {
                    this.DbInstance.AddInParameter(cmd, "ReportType", DbType.String, 1);
                    this.DbInstance.AddInParameter(cmd, "chvKeywords", DbType.String, "");
                    this.DbInstance.AddInParameter(cmd, "chvStatus", DbType.String, 0);
                    this.DbInstance.AddInParameter(cmd, "chvStyle",DbType.String, "");
                    this.DbInstance.AddInParameter(cmd, "dtmDateLowerLimit", DbType.DateTime, null);
                    this.DbInstance.AddInParameter(cmd, "dtmDateUpperLimit", DbType.DateTime, null);
                    // Here the employee id comes from the argument rather than `CurrentUserInfo`,
                    // so this call can run for an employee other than the current user.
                    this.DbInstance.AddInParameter(cmd, "chvEmployeeTypeID", DbType.String, creatorTypeid);
                    this.DbInstance.AddInParameter(cmd, "chvCreatorName", DbType.String,"");
                    this.DbInstance.AddInParameter(cmd, "chvGroupID", DbType.Int32, 0);
                    this.DbInstance.AddInParameter(cmd, "chvExcutorName", DbType.String, "");
                    this.DbInstance.AddInParameter(cmd, "chvDepartment", DbType.String, "");
                    this.DbInstance.AddInParameter(cmd, "nStyle", DbType.Int32, -1);
                    this.DbInstance.AddInParameter(cmd, "chvFlag", DbType.Int32, 0);
                    this.DbInstance.AddInParameter(cmd, "PageIndex", DbType.Int32, -1);
                    this.DbInstance.AddInParameter(cmd, "PageSize", DbType.Int32, 0);
                    this.DbInstance.AddInParameter(cmd, "chvSortField", DbType.String, "");
                    this.DbInstance.AddOutParameter(cmd, "RowCount", DbType.Int32, 14);
                    // The `RowCount` output parameter is declared but not read. Callers get only
                    // the rows.
                    return this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException e)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }

        

        /// <summary>
        /// Runs the main paged task list through `spCRM_MySelfTaskList` for the current user. It
        /// maps `filter` fields onto the procedure parameters and returns the page plus the total
        /// count in `rowCount`.
        /// </summary>
        public DataTable SelectMyTaskList(MyTaskFilter filter, int pageIndex, int pageSize, string sortField, out int rowCount)
        {
            try
            {
                // Only null or empty strings are replaced here, because of `IsNullOrEmpty`. A
                // whitespace-only keyword or name passes through unchanged. These assignments
                // change the caller's `filter` object.
                filter.Keywords = string.IsNullOrEmpty(filter.Keywords) ? string.Empty : filter.Keywords;
                filter.CreatorName = string.IsNullOrEmpty(filter.CreatorName) ? string.Empty : filter.CreatorName;
                filter.ExcutorName = string.IsNullOrEmpty(filter.ExcutorName) ? string.Empty : filter.ExcutorName;
                using (var cmd = this.DbInstance.GetStoredProcCommand("spCRM_MySelfTaskList"))
                {
                    this.DbInstance.AddInParameter(cmd, "@ReportType", DbType.Int32, filter.ReportType);
                    this.DbInstance.AddInParameter(cmd, "@chvKeywords", DbType.String, filter.Keywords.ReplaceSqlInjectChar());
                    // The status is cast to `int?`, so an unset status is bound as null instead of
                    // a number.
                    this.DbInstance.AddInParameter(cmd, "@chvStatus", DbType.String, (int?)filter.Status);
                    // A `DelegationType` that is set is sent as its `ToDataBaseName()` string. An
                    // unset one is bound as null.
                    this.DbInstance.AddInParameter(cmd, "@chvStyle", DbType.String, filter.DelegationType.HasValue? filter.DelegationType.Value.ToDataBaseName():null);
                    this.DbInstance.AddInParameter(cmd, "@dtmDateLowerLimit", DbType.DateTime, filter.StartCreateDate);
                    this.DbInstance.AddInParameter(cmd, "@dtmDateUpperLimit", DbType.DateTime, filter.EndCreateDate);
                    this.DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, CurrentUserInfo.TypeID);
                    this.DbInstance.AddInParameter(cmd, "@chvCreatorName", DbType.String, filter.CreatorName.ReplaceSqlInjectChar());
                    this.DbInstance.AddInParameter(cmd, "@chvGroupID", DbType.Int32, filter.GroupID);
                    this.DbInstance.AddInParameter(cmd, "@chvExcutorName", DbType.String, filter.ExcutorName.ReplaceSqlInjectChar());
                    this.DbInstance.AddInParameter(cmd, "@chvDepartment", DbType.String,filter.DepartmentTypeId);
                    this.DbInstance.AddInParameter(cmd, "@nStyle", DbType.Int32, filter.ClassID);
                    this.DbInstance.AddInParameter(cmd, "@chvFlag", DbType.Int32, filter.TaskStyle);
                    this.DbInstance.AddInParameter(cmd, "@PageIndex", DbType.Int32, pageIndex);
                    this.DbInstance.AddInParameter(cmd, "@PageSize", DbType.Int32, pageSize);
                    this.DbInstance.AddInParameter(cmd, "@chvSortField", DbType.String, sortField);
                    // The output parameter is declared with size 0, which leaves the size to the
                    // `Int32` type.
                    this.DbInstance.AddOutParameter(cmd, "@RowCount", DbType.Int32, 0);
                    var dt = this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                    var rc = this.DbInstance.GetParameterValue(cmd, "@RowCount");
                    // A null or `DBNull` count falls back to 1, while any other value goes through
                    // `Convert.ToInt32`. For example, if the procedure leaves `@RowCount` unset,
                    // the caller sees `rowCount` = 1.
                    rowCount = rc == null || rc == DBNull.Value ? 1 : Convert.ToInt32(rc);
                    return dt;
                }
            }
            catch (CrmCustomException e)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// Runs the paged task-trace list through `spCRM_TaskTrace` for the current user, filtering
        /// by keyword, status, date range, group, executor, department, class and flag. It returns
        /// the page and the total count.
        /// </summary>
        public DataTable SelectMyTaskTraceList(MyTaskFilter filter, int pageIndex, int pageSize, string sortField, out int rowCount)
        {
            try
            {
                filter.Keywords = string.IsNullOrEmpty(filter.Keywords) ? string.Empty : filter.Keywords;
               
                // A null `GroupID` becomes 0 on the caller's `filter` before binding, so the
                // procedure always receives a group number here.
                filter.GroupID = filter.GroupID !=null?filter.GroupID:0;
                filter.ExcutorName = string.IsNullOrEmpty(filter.ExcutorName) ? string.Empty : filter.ExcutorName;
                using (var cmd = this.DbInstance.GetStoredProcCommand("spCRM_TaskTrace"))
                {
                    this.DbInstance.AddInParameter(cmd, "@chvKeywords", DbType.String, filter.Keywords.ReplaceSqlInjectChar());
                    this.DbInstance.AddInParameter(cmd, "@chvStatus", DbType.String, (int?)filter.Status);
                    this.DbInstance.AddInParameter(cmd, "@dtmDateLowerLimit", DbType.DateTime, filter.StartCreateDate);
                    this.DbInstance.AddInParameter(cmd, "@dtmDateUpperLimit", DbType.DateTime, filter.EndCreateDate);
                    this.DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, CurrentUserInfo.TypeID);
                    this.DbInstance.AddInParameter(cmd, "@chvGroupID", DbType.Int32, filter.GroupID);
                    this.DbInstance.AddInParameter(cmd, "@chvExcutorName", DbType.String, filter.ExcutorName.ReplaceSqlInjectChar());
                    this.DbInstance.AddInParameter(cmd, "@chvDepartment", DbType.String, filter.DepartmentTypeId);
                    this.DbInstance.AddInParameter(cmd, "@nStyle", DbType.Int32, filter.ClassID);
                    // `filter.TaskStyle` is bound with `DbType.String` for this procedure, while
                    // `SelectMyTaskList` binds the same field as `Int32`.
                    this.DbInstance.AddInParameter(cmd, "@chvFlag", DbType.String, filter.TaskStyle);
                    this.DbInstance.AddInParameter(cmd, "@PageIndex", DbType.Int32, pageIndex);
                    this.DbInstance.AddInParameter(cmd, "@PageSize", DbType.Int32, pageSize);
                    this.DbInstance.AddInParameter(cmd, "@chvSortField", DbType.String, sortField);
                    this.DbInstance.AddOutParameter(cmd, "@RowCount", DbType.Int32, 14);
                    var dt = this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                    // `Convert.ToInt32` turns a null output into 0 but throws
                    // `InvalidCastException` on `DBNull`. That exception would be logged as
                    // unknown and rethrown as `ProgramException`.
                    rowCount = Convert.ToInt32(this.DbInstance.GetParameterValue(cmd, "@RowCount"));
                    return dt;
                }
            }
            catch (CrmCustomException e)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }

		/// <summary>
		/// Returns only the `ID` column of the modification records for one task that fall inside
		/// the day window described below. An empty table means no such record exists.
		/// </summary>
		public DataTable SelectNewTask(string taskTypeID)
		{
			try
			{
				// Compares ModifyDate with the start of today at day granularity, using DATEDIFF
				// in days from ModifyDate to today with an upper bound of 3, so only records from
				// the last 3 days (and any dated after today) pass.
				const string sql = @"Select ID From CRM_MyTaskModifyRecord Where TaskTypeID=@TaskTypeID And DATEDIFF(d,[ModifyDate],convert(varchar(10),getdate(),101)) <= 3";
				using (var cmd = this.DbInstance.GetSqlStringCommand(sql))
				{
					// The task id is bound as a string parameter. Only `CRM_MyTaskModifyRecord` is
					// read, not the task table.
					this.DbInstance.AddInParameter(cmd, "TaskTypeID", DbType.String, taskTypeID);
					return this.DbInstance.ExecuteDataSet(cmd).Tables[0];
				}
			}
			catch (CrmCustomException e)
			{
				throw;
			}
			catch (DbException e)
			{
				this.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, e));
				throw new ProgramException(e.Message, null, -1);
			}
			catch (Exception e)
			{
				this.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, e));
				throw new ProgramException(e.Message, null, -1);
			}
		}

        /// <summary>
        /// Runs `spCRM_EmployeeWorkDeatil2` for one employee over a date range and returns its
        /// first result table. Both include flags are fixed at 0.
        /// </summary>
        public DataTable SelectEmployeeWorkDeatilComment(string creatorTypeId, DateTime startDate, DateTime endDate)
        {
            try
            {
                using (var cmd = this.DbInstance.GetStoredProcCommand("spCRM_EmployeeWorkDeatil2"))
                {
                    this.DbInstance.AddInParameter(cmd, "@employeeTypeId", DbType.String, creatorTypeId);
                    this.DbInstance.AddInParameter(cmd, "@startdate", DbType.DateTime, startDate);
                    this.DbInstance.AddInParameter(cmd, "@enddate", DbType.DateTime, endDate);
                    // The two flags are sent as integers, not booleans. This procedure is never
                    // called with any value other than 0 for them.
                    this.DbInstance.AddInParameter(cmd, "@includerc", DbType.Int32, 0);
                    this.DbInstance.AddInParameter(cmd, "@includeTask", DbType.Int32, 0);
                    return this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException e)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }


        /// <summary>
        /// Runs `spCRM_EmployeeWorkDeatil3` for the given creator, object type and date range, and
        /// returns its first result table.
        /// </summary>
        public DataTable SelectEmployeeWorkDeatil(string creatortypeid,string objectType, DateTime startDate, DateTime endDate)
        {
            try
            {
                using (var cmd = this.DbInstance.GetStoredProcCommand("spCRM_EmployeeWorkDeatil3"))
                {
                    // The current user is sent alongside the creator, so the procedure knows both
                    // who is looking and whose work is being listed.
                    this.DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, CurrentUserInfo.TypeID);
                    this.DbInstance.AddInParameter(cmd, "@CreatorTypeID", DbType.String, creatortypeid);
                    this.DbInstance.AddInParameter(cmd, "@objecttype", DbType.String, objectType);
                    this.DbInstance.AddInParameter(cmd, "@startdate", DbType.DateTime, startDate);
                    this.DbInstance.AddInParameter(cmd, "@enddate", DbType.DateTime, endDate);
                    return this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException e)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }
        /// <summary>
        /// Replaces or sets the co-employees of one role on a task through
        /// `spCRM_SetMyTaskCoEmployee`. It sends the employee ids as XML and the current user as
        /// creator.
        /// </summary>
        public void SetMyTaskCoEmployee(string taskTypeId, ActionCoEmployeeType employeeType, List<string> employeeTypeIds)
        {
            try
            {
                // XML is built the same way as in `DeleteMyTask`. For example, ids `E1` and `E2`
                // give `<Root><Employee TypeID="E1"/><Employee TypeID="E2"/></Root>`. An empty
                // list sends `<Root></Root>`.
                StringBuilder builder = new StringBuilder();
                builder.Append("<Root>");
                foreach (var employeeTypeId in employeeTypeIds)
                {
                    builder.AppendFormat("<Employee TypeID=\"{0}\"/>", employeeTypeId);
                }
                builder.Append("</Root>");
                using (DbCommand cmd = this.DbInstance.GetStoredProcCommand("spCRM_SetMyTaskCoEmployee"))
                {
                    this.DbInstance.AddInParameter(cmd, "@MyTaskTypeID", DbType.String, taskTypeId);
                    this.DbInstance.AddInParameter(cmd, "@CreatorTypeid", DbType.String, CurrentUserInfo.TypeID);
                    // The role is stored as the enum member name via `ToString()`.
                    // `DelMyTaskCoEmployee` and `SelectMyTaskCoEmployeeList` match on the same
                    // text, so renaming an enum member changes which stored rows they find.
                    this.DbInstance.AddInParameter(cmd, "@EmployeeType", DbType.String, employeeType.ToString());
                    this.DbInstance.AddInParameter(cmd, "@NewCoEmployees", DbType.String, builder.ToString());
                    this.DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException e)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// Removes all co-employee rows of one role from a task. It is keyed by task id and role
        /// name only, so every employee in that role is removed at once.
        /// </summary>
        public void DelMyTaskCoEmployee(string taskTypeId, ActionCoEmployeeType employeeType)
        {
            try
            {
                // No creator or employee filter is applied. A role with no rows simply deletes
                // nothing.
                const string sql = "Delete CRM_MyTaskCoEmployee where MyTaskTypeID =@TypeID and Style=@Style";

                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(sql))
                {
                    this.DbInstance.AddInParameter(cmd, "@TypeID", DbType.String, taskTypeId);
                    // The role name comes from `ToString()`, which matches how
                    // `SetMyTaskCoEmployee` sends it.
                    this.DbInstance.AddInParameter(cmd, "@Style", DbType.String, employeeType.ToString());
                    this.DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException e)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// Lists the co-employees of one role on a task with their read and completion fields and
        /// display name, ordered by row `ID`.
        /// </summary>
        public DataTable SelectMyTaskCoEmployeeList(string mytaskTypeId, ActionCoEmployeeType employeeType)
        {
            try
            {
                // The `LEFT JOIN` keeps assignments whose employee record is missing, with a NULL
                // `EmployeeName`.
                const string sql = @"SELECT  a.MyTaskTypeID ,
                                        a.EmployeeTypeID ,
                                        a.Style ,
                                        a.isRead ,
                                        a.coStatus ,
                                        a.coCreatortypeid ,
                                        a.coCreateDate ,
                                        a.ReadDate ,
                                        a.FinishDate ,
                                        b.Name AS EmployeeName
                                FROM    dbo.CRM_MyTaskCoEmployee AS a
                                        LEFT JOIN dbo.CRM_Employee AS b ON a.EmployeeTypeID = b.TypeID
                                WHERE   a.Style = @Style
                                        AND a.MyTaskTypeID = @MyTaskTypeID
                                ORDER BY a.ID ;";

                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(sql))
                {
                    this.DbInstance.AddInParameter(cmd, "@MyTaskTypeID", DbType.String, mytaskTypeId);
                    // The role filter uses the enum member name, in the same representation that
                    // `SetMyTaskCoEmployee` writes.
                    this.DbInstance.AddInParameter(cmd, "@Style", DbType.String, employeeType.ToString());
                    return this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException e)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// Marks a task as read by one co-employee and stamps `ReadDate` with the server time.
        /// </summary>
        public void UpdateReadState(string mytasktypeid, string employeeid)
        {
            try
            {
                // The `isRead=0` condition means only the first call has an effect. Later calls
                // match no rows, so the original `ReadDate` is kept.
                const string sql = "UPDATE dbo.CRM_MyTaskCoEmployee SET isRead=1,ReadDate=GETDATE() WHERE MyTaskTypeID=@MyTaskTypeID AND EmployeeTypeID=@EmployeeTypeID AND isRead=0";

                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(sql))
                {
                    this.DbInstance.AddInParameter(cmd,"@MyTaskTypeID", DbType.String, mytasktypeid);
                    this.DbInstance.AddInParameter(cmd, "@EmployeeTypeID", DbType.String, employeeid);
                    this.DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException e)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// Records a co-employee's completion state on a task and stamps `FinishDate` with the
        /// server time.
        /// </summary>
        public void UpdateCompleteState(string mytasktypeid, string employeeid, TaskCompleteStateType state)
        {
            try
            {
                // There is no guard on the current state, so every call overwrites both `coStatus`
                // and `FinishDate`, even when the state is unchanged.
                const string sql = "UPDATE dbo.CRM_MyTaskCoEmployee SET coStatus=@coStatus,FinishDate=GETDATE() WHERE MyTaskTypeID=@MyTaskTypeID AND EmployeeTypeID=@EmployeeTypeID";

                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(sql))
                {
                    // The enum is bound with `DbType.Int32`, so its underlying numeric value is
                    // stored in `coStatus`.
                    this.DbInstance.AddInParameter(cmd, "@coStatus", DbType.Int32, state);
                    this.DbInstance.AddInParameter(cmd,"@MyTaskTypeID", DbType.String, mytasktypeid);
                    this.DbInstance.AddInParameter(cmd, "@EmployeeTypeID", DbType.String, employeeid);
                    this.DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException e)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// Returns the action list for one task from `spCRM_ListTaskAction`, as seen by the current
        /// user. `includeCoRC` is passed through as a bit.
        /// </summary>
        public DataTable SelectActions(string tasktypeid,bool includeCoRC)
        {
            try
            {
                using (DbCommand cmd = this.DbInstance.GetStoredProcCommand("spCRM_ListTaskAction"))
                {
                    this.DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, CurrentUserInfo.TypeID);
                    this.DbInstance.AddInParameter(cmd, "@TaskTypeID", DbType.String, tasktypeid);
                    this.DbInstance.AddInParameter(cmd, "@includeCoRC", DbType.Boolean, includeCoRC);
                    return this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException e)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// Sets or clears the `IsTop` bit on the task rows with the given `TypeID`. A `TypeID` that
        /// matches nothing changes no rows and raises no error.
        /// </summary>
        public void UpdateTopMark(string typeid, bool istop)
        {
            try
            {
                const string sql = @"UPDATE dbo.CRM_MyTask SET IsTop=@IsTop WHERE TypeID=@TypeID;";

                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(sql))
                {
                    this.DbInstance.AddInParameter(cmd, "@IsTop", DbType.Boolean, istop);
                    this.DbInstance.AddInParameter(cmd, "@TypeID", DbType.String, typeid);
                    this.DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException e)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// Adds a comment to a task through `spCRM_MyTaskPostilAdd`, with the current user as its
        /// creator.
        /// </summary>
        public void InsertMyTaskComment(CommentInfo postil)
        {
            try
            {
                using (DbCommand cmd = this.DbInstance.GetStoredProcCommand("spCRM_MyTaskPostilAdd"))
                {
                    // `postil.TypeID` holds the target task's id here, not the comment's own id.
                    // It is bound to the procedure parameter spelled `@MyTsakTypeID`.
                    this.DbInstance.AddInParameter(cmd, "@MyTsakTypeID", DbType.String, postil.TypeID);
                    this.DbInstance.AddInParameter(cmd, "@Description", DbType.String, postil.Content);
                    this.DbInstance.AddInParameter(cmd, "@CreatorTypeID", DbType.String, CurrentUserInfo.TypeID);
                    this.DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException e)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// Adds a comment to a task summary through `spCRM_MyTaskSummaryPostilAdd`, with the
        /// current user as creator and the form id passed through.
        /// </summary>
        public void InsertMyTaskSummaryComment(CommentInfo postil)
        {
            try
            {
                using (DbCommand cmd = this.DbInstance.GetStoredProcCommand("spCRM_MyTaskSummaryPostilAdd"))
                {
                    // `postil.TypeID` must hold a decimal integer. For example, `"12"` binds as
                    // 12. A non-numeric value throws `FormatException` and a null throws
                    // `ArgumentNullException`; both are logged as unknown errors and rethrown as
                    // `ProgramException`.
                    this.DbInstance.AddInParameter(cmd, "@SummaryID", DbType.Int32, int.Parse(postil.TypeID));
                    this.DbInstance.AddInParameter(cmd, "@Description", DbType.String, postil.Content);
                    this.DbInstance.AddInParameter(cmd, "@CreatorTypeID", DbType.String, CurrentUserInfo.TypeID);
                    // `FormID` is sent as given. `SelectMyTaskSummaryCommentList` later compares
                    // it, with NULL treated as 0, against its `formid` argument.
                    this.DbInstance.AddInParameter(cmd, "@FormID", DbType.Int32, postil.FormID);
                    this.DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException e)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }


        /// <summary>
        /// Deletes one task comment by its numeric `ID`. A missing `ID` deletes nothing and raises
        /// no error.
        /// </summary>
        public void DeleteMyTaskComment(int postilId)
        {
            try
            {
                const string sql = "DELETE dbo.CRM_MyTaskPostil WHERE ID=@ID";
                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(sql))
                {
                    this.DbInstance.AddInParameter(cmd, "@ID", DbType.Int32, postilId);
                    this.DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException e)
			{
				throw;
			}
			catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// Deletes one task-summary comment by `ID` from the summary comment table. The task
        /// comment table used by `DeleteMyTaskComment` is not touched.
        /// </summary>
        public void DeleteMyTaskSummaryComment(int postilId)
        {
            try
            {
                const string sql = "DELETE dbo.CRM_MyTaskSummaryPostil WHERE ID=@ID";
                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(sql))
                {
                    this.DbInstance.AddInParameter(cmd, "@ID", DbType.Int32, postilId);
                    this.DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException e)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }



        /// <summary>
        /// Returns comments for a task, newest first, with each creator's name and duty. Comments
        /// attached directly to the task match by task id. Comments without a task id match by
        /// employee, task type and a day range instead.
        /// </summary>
        public DataTable SelectMyTaskPostilComment(string myTaskTypeId, string targetCreator, 
            DateTime targetDateStart, DateTime tartgetDateEnd, TaskType taskType )
        {
            try
            {
                // The first branch requires a non-empty task id, so passing an empty
                // `myTaskTypeId` cannot pull in every unattached comment. Only the second branch
                // applies then. `curDate` is cut to `yyyy-mm-dd` and compared with the `DateTime`
                // bounds. For example, with the end bound at midnight of a given day, a comment at
                // 15:00 that day still matches, because its date converts to midnight.
                const string sql = @"SELECT a.*,
                            b.[Name] AS CreatorName,
                            b.[Duty] AS CreatorDuty
                            FROM CRM_MyTaskPostil AS a 
                            LEFT JOIN CRM_Employee AS b ON a.CreatorTypeID=b.TypeID 
                            WHERE (a.MyTsakTypeID=@myTaskTypeId and a.MyTsakTypeID<>'') or  (a.MyTsakTypeID='' and  a.EmployeeTypeID=@targetCreator and a.Flag=@Flag and convert(varchar(10),a.curDate,120)>=@targetDateStart and convert(varchar(10),a.curDate,120)<=@tartgetDateEnd)
                            ORDER BY a.CreateDate desc";

                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(sql))
                {
                    this.DbInstance.AddInParameter(cmd, "@myTaskTypeId", DbType.String, myTaskTypeId);
                    this.DbInstance.AddInParameter(cmd, "@targetCreator", DbType.String, targetCreator);
                    // The `TaskType` is cast to `int` so it compares with the numeric `Flag`
                    // column.
                    this.DbInstance.AddInParameter(cmd, "@Flag", DbType.Int32, (int)taskType);
                    this.DbInstance.AddInParameter(cmd, "@targetDateStart", DbType.DateTime, targetDateStart);
                    this.DbInstance.AddInParameter(cmd, "@tartgetDateEnd", DbType.DateTime, tartgetDateEnd);
                    return this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException e)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }


        /// <summary>
        /// Returns comments for a task summary, newest first, with creator name and duty. Comments
        /// attached to the summary match by summary id and form. Unattached comments (`SummaryID`
        /// 0) match by employee, task type and a day range.
        /// </summary>
        public DataTable SelectMyTaskSummaryCommentList(int summaryId, string targetCreator,
         DateTime targetDateStart, DateTime tartgetDateEnd, TaskType taskType, int formid = 0)
        {
            try
            {
                // `SummaryID<>0` keeps a `summaryId` of 0 from matching every unattached comment
                // in the first branch. `ISNULL(FormID,0)` lets the default `formid` of 0 match
                // rows whose `FormID` is either NULL or 0. The day-range test works the same way
                // as in `SelectMyTaskPostilComment`.
                const string sql = @"SELECT a.*,
                        b.[Name] AS CreatorName,
                        b.[Duty] AS CreatorDuty
                        FROM dbo.CRM_MyTaskSummaryPostil AS a 
                        LEFT JOIN CRM_Employee AS b ON a.CreatorTypeID=b.TypeID 
                        WHERE (a.SummaryID=@SummaryID and a.SummaryID<>0 AND ISNULL(FormID,0)=@FormID) or (a.SummaryID=0 and  a.EmployeeTypeID=@targetCreator and a.Flag=@Flag and convert(varchar(10),a.curDate,120)>=@targetDateStart and convert(varchar(10),a.curDate,120)<=@tartgetDateEnd)
                        ORDER BY a.CreateDate desc";
                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(sql))
                {
                    this.DbInstance.AddInParameter(cmd, "@SummaryID", DbType.Int32, summaryId);
                    // The form filter applies only to comments attached to a summary. The
                    // unattached-comment branch ignores it.
                    this.DbInstance.AddInParameter(cmd, "@FormID", DbType.Int32, formid);
                    this.DbInstance.AddInParameter(cmd, "@targetCreator", DbType.String, targetCreator);
                    this.DbInstance.AddInParameter(cmd, "@Flag", DbType.Int32, (int)taskType);
                    this.DbInstance.AddInParameter(cmd, "@targetDateStart", DbType.DateTime, targetDateStart);
                    this.DbInstance.AddInParameter(cmd, "@tartgetDateEnd", DbType.DateTime, tartgetDateEnd);
                    return this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException e)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }
        /// <summary>
        /// Counts every row in `CRM_MyTask`, with no user or status filter.
        /// </summary>
        public int SelectMyTaskTotal()
        {
            try
            {
                const string sql = "select count(1) from CRM_MyTask";

                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(sql))
                {
                    // `ExecuteScalar` returns the single count value, and `Convert.ToInt32` turns
                    // it into an `int`. An empty table gives 0.
                    return Convert.ToInt32(this.DbInstance.ExecuteScalar(cmd));
                }
            }
            catch (CrmCustomException e)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}",Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }
	}
}
