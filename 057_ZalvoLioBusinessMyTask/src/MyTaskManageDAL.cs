/*
 * Reads and writes task plans, task items and their co-data, co-employees, review and sign lists,
 * and period views in a SQL Server database through the Enterprise Library DbInstance that
 * MyTaskManageDAL inherits from CrmDalBase. Each public method builds one command, either inline
 * SQL or a stored procedure, binds its parameters, runs it, and returns a DataTable, a DataRow, a
 * scalar or nothing. Output parameters carry generated keys and paging totals back, either through
 * out arguments or by writing into the caller's filter or task object. The item methods call one
 * another: inserting or updating an item writes co-data through InsertMyTaskItemCo, updating
 * clears the old co-data first through DeleteMyTaskItemCo, and deleting items passes the schedules
 * it collects to ScheduleManageDAL. Every method handles errors the same way: CrmCustomException
 * is rethrown as is, and database or other exceptions are logged through Logger and rethrown as
 * ProgramException with code -1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using ZalvoLio.Common;
using System.Data.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Model;
using ZalvoLio.Common.Resources;
using ZalvoLio.PubBusiness.Message;
using ZalvoLio.PubBusiness.CommonBusiness;
using ZalvoLio.Common.Util;


namespace ZalvoLio.Business.MyTask
{
    /// <summary>
    /// Declares no fields of its own and relies on DbInstance and Logger from CrmDalBase. Each
    /// method creates and disposes its own DbCommand inside a using block, so no command is shared
    /// between calls or between methods.
    /// </summary>
    public class MyTaskManageDAL : CrmDalBase
    {
        /// <summary>
        /// Returns TypeID and Name pairs for one task item and one kind of co-object. The coType
        /// value picks the joined table: Interunit joins CRM_Interunit and any other value joins
        /// CRM_Employee. The same value, cast to int, also filters the CoObject column, so rows
        /// that InsertMyTaskItemCo wrote under Receiver come back here with employee names.
        /// </summary>
        public DataTable SelectMyTaskItemCo(MyTaskItemCoType coType, int myTaskItemID)
        {
            try
            {
                // Only the table name is formatted into the SQL, and it is always one of two fixed
                // literals chosen by the enum. The item ID and the co-object kind remain bound
                // parameters.
                string getItemCoSql = string.Format("select a.TypeID,b.Name from CRM_MyTaskItemCoData a inner join {0} b on b.TypeID=a.TypeID where a.MyTaskItemID=@MyTaskItemID and a.CoObject=@CoObject",coType==MyTaskItemCoType.Interunit? "CRM_Interunit" : "CRM_Employee");
                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(getItemCoSql))
                {
                    this.DbInstance.AddInParameter(cmd, "MyTaskItemID", DbType.Int32, myTaskItemID);
                    DbInstance.AddInParameter(cmd, "CoObject", DbType.Int32, (int)coType);
                    // The query produces one result set, so Tables[0] holds the rows. An item with
                    // no co-data gives an empty table, not null.
                    return this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                // A bare throw keeps the custom exception and its stack trace unchanged, so
                // callers can still catch it by its own type instead of as a ProgramException.
                throw;
            }
            catch (DbException e)
            {
                // Database failures are logged with the full exception text, including its stack
                // trace, under the data-access message. They are then replaced by a
                // ProgramException that carries only the message text and the code -1.
                this.Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message, null, -1);
            }
            catch (System.Exception e)
            {
                // Any exception that is neither custom nor a DbException is logged under the
                // unknown-error text and wrapped the same way. Null arguments that fail inside the
                // try block end up here.
                this.Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message, null, -1);
            } 
        }

        /// <summary>
        /// Removes every co-data row of one item, whatever its CoObject, so interunit and receiver
        /// links are deleted together. UpdateMyTaskItem relies on this to clear the old links
        /// before it writes new ones. An item with no rows is not an error: nothing is affected.
        /// </summary>
        public void DeleteMyTaskItemCo(int myTaskItemID)
        {
            try
            {
                string getItemCoSql = "delete from CRM_MyTaskItemCoData where MyTaskItemID=@MyTaskItemID";
                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(getItemCoSql))
                {
                    this.DbInstance.AddInParameter(cmd, "MyTaskItemID", DbType.Int32, myTaskItemID);
                    this.DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message, null, -1);
            }
            catch (System.Exception e)
            {
                this.Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message, null, -1);
            } 
        }

        /// <summary>
        /// Writes one CRM_MyTaskItemCoData row for each entry in co, all tied to the same item and
        /// kind. A null or empty array writes nothing. Entries are stored exactly as given:
        /// duplicates give duplicate rows, and a split of "a,,b" stores an empty TypeID between "a"
        /// and "b". Spaces are not trimmed, so "a, b" stores " b".
        /// </summary>
        public void InsertMyTaskItemCo(MyTaskItemCoType coType, int myTaskItemID, string[] co)
        {
            try
            {
                if (co != null && co.Length > 0)
                {
                    string getItemCoSql = "INSERT INTO CRM_MyTaskItemCoData(TypeID,CoObject,MyTaskItemID)values(@TypeID,@CoObject,@MyTaskItemID)";
                    // One command is prepared and reused for all entries. The kind and item
                    // parameters are bound once, and only TypeID changes on each pass.
                    using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(getItemCoSql))
                    {
                        // TypeID starts as an empty placeholder so that the parameter exists
                        // before the loop. Each pass overwrites it before the command runs.
                        this.DbInstance.AddInParameter(cmd, "TypeID", DbType.String, string.Empty);
                        DbInstance.AddInParameter(cmd, "CoObject", DbType.Int32, (int)coType);
                        this.DbInstance.AddInParameter(cmd, "MyTaskItemID", DbType.Int32, myTaskItemID);
                        foreach (string str in co)
                        {
                            DbInstance.SetParameterValue(cmd, "TypeID", str);
                            // Each entry is a separate execution, and this method opens no
                            // transaction around the loop.
                            this.DbInstance.ExecuteNonQuery(cmd);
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
                this.Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message, null, -1);
            }
            catch (System.Exception e)
            {
                this.Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message, null, -1);
            } 
        }

        /// <summary>
        /// Deletes task items by ID through spCRM_MyTaskItemDelete, with one call per ID. The
        /// procedure returns a ScheduleTypeID for each ID in an output parameter. Non-blank values
        /// are collected and passed to ScheduleManageDAL.DeleteSchedules in one call after the
        /// loop. A null or empty ids array does nothing.
        /// </summary>
        public void DeleteMyTaskItem(string[] ids)
        {
            try
            {
                if (ids != null && ids.Length > 0)
                {
                    List<string> schedules = new List<string>();
                    using (DbCommand cmd = this.DbInstance.GetStoredProcCommand("spCRM_MyTaskItemDelete"))
                    {
                        // ItemID is declared without a value and set on each pass, so one command
                        // serves every ID.
                        this.DbInstance.AddInParameter(cmd, "ItemID", DbType.Int32);
                        // String output parameter sized to 30 characters. After each execution it
                        // holds the value the procedure wrote for that ID.
                        DbInstance.AddOutParameter(cmd, "ScheduleTypeID", DbType.String, 30);
                        foreach (string id in ids)
                        {
                            // Convert.ToInt32 throws FormatException for a non-numeric ID such as
                            // "x1". That exception reaches the general catch and becomes a
                            // ProgramException. IDs earlier in the array have already been run,
                            // and their collected schedules are never passed on, because the code
                            // after the loop is skipped.
                            DbInstance.SetParameterValue(cmd, "ItemID", Convert.ToInt32(id));
                            this.DbInstance.ExecuteNonQuery(cmd);
                            // ToString on a DBNull output gives an empty string, which the blank
                            // check below filters out. Only non-blank schedule IDs are kept.
                            string scheduleId=DbInstance.GetParameterValue(cmd, "ScheduleTypeID").ToString();
                            if (!string.IsNullOrWhiteSpace(scheduleId))
                            {
                                schedules.Add(scheduleId);
                            }
                        }

                        // When no item reported a schedule, ScheduleManageDAL is not created at
                        // all.
                        if (schedules.Count > 0)
                        {
                            // Runs only after all items have been processed. Any exception it
                            // throws is caught by this method's handlers: a CrmCustomException
                            // passes through, and anything else is logged and wrapped.
                            ScheduleManageDAL dal = new ScheduleManageDAL();
                            dal.DeleteSchedules(schedules);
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
                this.Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message, null, -1);
            }
            catch (System.Exception e)
            {
                this.Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message, null, -1);
            } 
        }

        /// <summary>
        /// Lists every item of one task in ID order and adds the Status of each item's linked
        /// schedule. The left join keeps items that have no ScheduleTypeID or no matching schedule;
        /// their Status is null.
        /// </summary>
        public DataTable SelectMyTaskItemList(string myTaskTypeID)
        {
            try
            {
                string selectSql = "select a.*,b.Status from CRM_MyTaskItem a left join CRM_Schedule b on b.TypeID=a.ScheduleTypeID where a.MyTaskTypeID=@MyTaskTypeID order by a.ID";
                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(selectSql))
                {
                    this.DbInstance.AddInParameter(cmd, "MyTaskTypeID", DbType.String, myTaskTypeID);
                    return this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message, null, -1);
            }
            catch (System.Exception e)
            {
                this.Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message, null, -1);
            } 
        }

    

        /// <summary>
        /// Edits each item through spCRM_MyTaskItemEdit and then rebuilds its co-data. The existing
        /// links are deleted, and the comma-separated Interunit and Receiver strings are split and
        /// inserted again. The delete must run before the inserts, or the old links would stay next
        /// to the new ones. A null or empty list does nothing. CurrentUser is bound once for the
        /// whole batch.
        /// </summary>
        public void UpdateMyTaskItem(List<MyTaskItemInfo> itemList,string currentUser)
        {
            try
            {
                if (itemList != null && itemList.Count > 0)
                {
                    using (DbCommand cmd = this.DbInstance.GetStoredProcCommand("spCRM_MyTaskItemEdit"))
                    {
                        this.DbInstance.AddInParameter(cmd, "CurrentUser", DbType.String, currentUser);
                        // The per-item parameters are declared without values here and filled
                        // inside the loop, so one command serves the whole list.
                        this.DbInstance.AddInParameter(cmd, "Content", DbType.String);
                        this.DbInstance.AddInParameter(cmd, "BeginDate", DbType.DateTime);
                        this.DbInstance.AddInParameter(cmd, "EndDate", DbType.DateTime);
                        this.DbInstance.AddInParameter(cmd, "WeekDay", DbType.Int32);
                        DbInstance.AddInParameter(cmd, "ScheduleTypeID", DbType.String);
                        DbInstance.AddInParameter(cmd, "ID", DbType.Int32);
                        foreach (MyTaskItemInfo item in itemList)
                        {
                            DbInstance.SetParameterValue(cmd, "WeekDay", item.WeekDay);
                            DbInstance.SetParameterValue(cmd, "Content", item.Content);
                            DbInstance.SetParameterValue(cmd, "BeginDate", item.BeginDate);
                            DbInstance.SetParameterValue(cmd, "EndDate", item.EndDate);
                            DbInstance.SetParameterValue(cmd, "ID", item.ID);
                            DbInstance.SetParameterValue(cmd, "ScheduleTypeID", item.ScheduleTypeID);
                            // Runs before the co-data rebuild. If it throws, the item's existing
                            // links are left as they were and later items are not processed.
                            this.DbInstance.ExecuteNonQuery(cmd);
                            //update MyTaskCo
                            this.DeleteMyTaskItemCo(item.ID);
                            // Split(',') keeps empty parts. "u1,u2" inserts two rows, and "u1,"
                            // inserts "u1" plus an empty TypeID. Whitespace-only strings are
                            // skipped by this check.
                            if (!string.IsNullOrWhiteSpace(item.Interunit))
                            {
                                // Interunit entries are stored under the Interunit kind, which
                                // SelectMyTaskItemCo resolves against CRM_Interunit.
                                this.InsertMyTaskItemCo(MyTaskItemCoType.Interunit, item.ID, item.Interunit.Split(','));
                            }
                            if (!string.IsNullOrWhiteSpace(item.Receiver))
                            {
                                // Receiver entries use the same helper under the Receiver kind,
                                // which SelectMyTaskItemCo resolves against CRM_Employee.
                                this.InsertMyTaskItemCo(MyTaskItemCoType.Receiver, item.ID, item.Receiver.Split(','));
                            }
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
                this.Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message, null, -1);
            }
            catch (System.Exception e)
            {
                this.Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message, null, -1);
            } 
        }

        /// <summary>
        /// Adds each item to the task identified by myTaskTypeID through spCRM_MyTaskItemAdd. It
        /// then writes the item's co-data using the new item ID that the procedure returns. Unlike
        /// UpdateMyTaskItem, nothing is deleted first, because the item has just been created. A
        /// null or empty list does nothing.
        /// </summary>
        public void InsertMyTaskItem(List<MyTaskItemInfo> itemList,string myTaskTypeID, string currentUser)
        {
            try
            {
                if (itemList != null && itemList.Count > 0)
                {
                    using (DbCommand cmd = this.DbInstance.GetStoredProcCommand("spCRM_MyTaskItemAdd"))
                    {
                        this.DbInstance.AddInParameter(cmd, "CurrentUser", DbType.String, currentUser);
                        this.DbInstance.AddInParameter(cmd, "MyTaskTypeID", DbType.String);
                        DbInstance.AddInParameter(cmd, "ScheduleTypeID", DbType.String);
                        this.DbInstance.AddInParameter(cmd, "WeekDay", DbType.Int32);
                        this.DbInstance.AddInParameter(cmd, "Content", DbType.String);
                        this.DbInstance.AddInParameter(cmd, "BeginDate", DbType.DateTime);
                        this.DbInstance.AddInParameter(cmd, "EndDate", DbType.DateTime);
                        // Four-byte Int32 output through which the procedure returns the generated
                        // item ID. It is read after every execution because the co-data rows need
                        // it.
                        this.DbInstance.AddOutParameter(cmd, "MyTaskItemID", DbType.Int32, 4);
                        foreach (MyTaskItemInfo item in itemList)
                        {
                            DbInstance.SetParameterValue(cmd, "ScheduleTypeID", item.ScheduleTypeID);
                            this.DbInstance.SetParameterValue(cmd, "WeekDay", item.WeekDay);
                            // The same myTaskTypeID is assigned on every pass, so all items in the
                            // list go under one task.
                            this.DbInstance.SetParameterValue(cmd, "MyTaskTypeID", myTaskTypeID);
                            this.DbInstance.SetParameterValue(cmd, "Content", item.Content);
                            this.DbInstance.SetParameterValue(cmd, "BeginDate", item.BeginDate);
                            this.DbInstance.SetParameterValue(cmd, "EndDate", item.EndDate);
                            this.DbInstance.ExecuteNonQuery(cmd);
                            // Convert.ToInt32 throws InvalidCastException if the output is DBNull.
                            // That stops the batch before this item's co-data is written; earlier
                            // items have already been executed.
                            int myTaskItemID = Convert.ToInt32(this.DbInstance.GetParameterValue(cmd, "MyTaskItemID"));
                            // Co-data is written under the ID returned by the procedure, not under
                            // item.ID, which this method never reads.
                            if (!string.IsNullOrWhiteSpace(item.Interunit))
                            {
                                this.InsertMyTaskItemCo(MyTaskItemCoType.Interunit, myTaskItemID, item.Interunit.Split(','));
                            }
                            if (!string.IsNullOrWhiteSpace(item.Receiver))
                            {
                                this.InsertMyTaskItemCo(MyTaskItemCoType.Receiver, myTaskItemID, item.Receiver.Split(','));
                            }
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
                this.Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message, null, -1);
            }
            catch (System.Exception e)
            {
                this.Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message, null, -1);
            } 
        }

        /// <summary>
        /// Sets CheckStatus of one task, matched by TypeID, to the literal 'Veto History'. Repeated
        /// calls leave the same value, and an unknown TypeID updates no rows without raising an
        /// error. The paged SelectMyTask filters out only the exact value 'Veto', so tasks moved to
        /// 'Veto History' appear in its results again.
        /// </summary>
        public void UpdateCheckStatus(string typeID)
        {
            try
            {
                string sqlStr = "update CRM_MyTask set CheckStatus='Veto History' where TypeID=@TypeID";
                using (DbCommand dbCmd = this.DbInstance.GetSqlStringCommand(sqlStr))
                {
                    this.DbInstance.AddInParameter(dbCmd, "TypeID", DbType.String,typeID);
                    this.DbInstance.ExecuteNonQuery(dbCmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message, null, -1);
            }
            catch (System.Exception e)
            {
                this.Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message, null, -1);
            }
            
        }

        /// <summary>
        /// Pages the check and sign list through spCRM_MyTaskCheckAndSign. Before binding, null or
        /// empty text fields on the filter are replaced by empty strings and a missing GroupID by
        /// 0, and these changes stay on the caller's filter object. After the procedure runs, its
        /// total row count is stored in filter.TotalCount, so the caller reads paging information
        /// from the filter it passed in.
        /// </summary>
        public DataTable SelectCheckSignList(string usertypeid, MyTaskFilter filter, bool isCheck)
        {
            try
            {
                // Normalizing to an empty string means Keywords is never null when it is passed to
                // ReplaceSqlInjectChar below.
                filter.Keywords = string.IsNullOrEmpty(filter.Keywords) ? string.Empty : filter.Keywords;
                filter.CreatorName = string.IsNullOrEmpty(filter.CreatorName) ? string.Empty : filter.CreatorName;
                // GroupID is nullable. Null becomes 0 here, and that 0 is the value @chvGroupID
                // receives.
                filter.GroupID = filter.GroupID.HasValue ? filter.GroupID : 0;

                filter.ExcutorName = string.IsNullOrEmpty(filter.ExcutorName) ? string.Empty : filter.ExcutorName;
                using (DbCommand cmd = this.DbInstance.GetStoredProcCommand("spCRM_MyTaskCheckAndSign"))
                {
                    this.DbInstance.AddInParameter(cmd, "@chvKeywords", DbType.String, filter.Keywords.ReplaceSqlInjectChar());
                    // Both opinions are optional. A set value is translated to its database string
                    // by its DB map, and null is sent when no opinion filter is set.
                    DbInstance.AddInParameter(cmd, "@CheckOpinion", DbType.String, filter.CheckOpinion.HasValue ? CheckActionTypeDBMap.ToDBString(filter.CheckOpinion.Value) : null);
                    DbInstance.AddInParameter(cmd, "@SignOpinion", DbType.String, filter.SignOpinion.HasValue ? SignActionTypeDBMap.ToDBString(filter.SignOpinion.Value) : null);
                    DbInstance.AddInParameter(cmd, "@isCheck", DbType.Boolean, isCheck);
                    DbInstance.AddInParameter(cmd, "@dtmDateLowerLimit", DbType.DateTime, filter.StartCreateDate);
                    DbInstance.AddInParameter(cmd, "@dtmDateUpperLimit", DbType.DateTime, filter.EndCreateDate);
                    DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, usertypeid);
                    DbInstance.AddInParameter(cmd, "@CreatorTypeID", DbType.String, filter.CreatorTypeIds);
                    DbInstance.AddInParameter(cmd, "@chvGroupID", DbType.Int32, filter.GroupID);
                    DbInstance.AddInParameter(cmd, "@ExcutorTypeID", DbType.String, filter.ExcutorTypeID);
                    DbInstance.AddInParameter(cmd, "@chvDepartment", DbType.String, filter.DepartmentTypeId);
                    DbInstance.AddInParameter(cmd, "@IsEssenceCRM", DbType.Boolean, filter.IsEssenceCRM);
                    

                    // Page index and size come from the filter here, while SelectMyTaskList and
                    // SelectCoMyTaskList take them as separate arguments.
                    DbInstance.AddInParameter(cmd, "@PageIndex", DbType.Int32, filter.PageIndex);
                    DbInstance.AddInParameter(cmd, "@PageSize", DbType.Int32, filter.PageSize);
                    // Total-count output parameter. The procedure fills it while it runs, so it
                    // can only be read after ExecuteDataSet returns.
                    DbInstance.AddOutParameter(cmd, "@totalCount", DbType.Int32, 14);

                    DataTable schedules = this.DbInstance.ExecuteDataSet(cmd).Tables[0];

                    // Convert.ToInt32 of a DBNull output throws InvalidCastException, which is
                    // logged as an unknown error, and the page already fetched is not returned.
                    filter.TotalCount = Convert.ToInt32(DbInstance.GetParameterValue(cmd, "@totalCount"));

                    return schedules;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message, null, -1);
            }
            catch (System.Exception e)
            {
                this.Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message, null, -1);
            } 
        }

        /// <summary>
        /// Writes a completion state into one task's Status column, matched by TypeID. The enum is
        /// cast to its integer value, so a member whose value is 2 is stored as 2. An unmatched
        /// TypeID updates nothing.
        /// </summary>
        public void UpdateTaskCompleteState(string taskTypeId, ZalvoLio.Model.TaskCompleteStateType state)
        {
            try
            {
                string updateSql = @"UPDATE dbo.CRM_MyTask
                                SET Status=@Status WHERE TypeID=@TypeID;  ";
                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(updateSql))
                {
                    this.DbInstance.AddInParameter(cmd, "Status", DbType.String, (int)state);
                    this.DbInstance.AddInParameter(cmd, "@TypeID", DbType.String, taskTypeId);
                    this.DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message, null, -1);
            }
            catch (System.Exception e)
            {
                this.Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message, null, -1);
            } 
        }

        /// <summary>
        /// Deletes several tasks in one procedure call by packing their TypeIDs into an XML string,
        /// passed together with the acting employee's ID. For typeids ["A1","B2"] the string is
        /// &lt;Root&gt;&lt;Task TypeID="A1"/&gt;&lt;Task TypeID="B2"/&gt;&lt;/Root&gt;. An empty
        /// list sends &lt;Root&gt;&lt;/Root&gt;. A null list throws in the foreach, before the
        /// procedure is called, and becomes a ProgramException.
        /// </summary>
        public void DeleteMyTask(string usertypeid, List<string> typeids)
        {
            try
            {
                StringBuilder xmlIds = new StringBuilder();
                xmlIds.Append("<Root>");
                foreach (string typeid in typeids)
                {
                    xmlIds.AppendFormat("<Task TypeID=\"{0}\"/>", typeid);
                }
                xmlIds.Append("</Root>");
                using (DbCommand cmd = this.DbInstance.GetStoredProcCommand("spCRM_MyTaskDel"))
                {
                    this.DbInstance.AddInParameter(cmd, "@EmployeeTypeId", DbType.String, usertypeid);
                    // Sent as a plain string parameter, and spCRM_MyTaskDel reads the task IDs out
                    // of it.
                    this.DbInstance.AddInParameter(cmd, "@TaskIDXML", DbType.String, xmlIds.ToString());
                    this.DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                this.Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message, null, -1);
            } 
        }

        /// <summary>
        /// Creates one task through spCRM_MyTaskAdd and writes the generated TypeID back into
        /// task.TypeID, so the caller's object holds the new key after the call. Several inputs are
        /// derived here: the content length is computed, a blank department falls back to the
        /// user's department, and unset optional values get empty or zero defaults. task.Status and
        /// task.Content must be set: a null Status makes .Value throw, a null Content makes .Length
        /// throw, and both end in the general catch.
        /// </summary>
        public void InsertMyTask(string usertypeid,string userdeptypeid, MyTaskDetailInfo task)
        {
            try
            {
                using (DbCommand cmd = this.DbInstance.GetStoredProcCommand("spCRM_MyTaskAdd"))
                {
                    // String output parameter for the new TypeID, sized to 30 characters, the same
                    // as the varchar(30) TypeID column of the temporary table in SelectMyTask.
                    this.DbInstance.AddOutParameter(cmd, "@chvTypeID", DbType.String, 30);
                    this.DbInstance.AddInParameter(cmd, "@chvSubject", DbType.String, task.Subject);
                    // Status is nullable. Its enum value is cast to int and sent as a string
                    // parameter.
                    this.DbInstance.AddInParameter(cmd, "@chvStatus", DbType.String, (int)task.Status.Value);
                    this.DbInstance.AddInParameter(cmd, "@chvContent", DbType.String, task.Content);
                    this.DbInstance.AddInParameter(cmd, "@chvExcutorTypeID", DbType.String, task.ExcutorTypeID);
                    this.DbInstance.AddInParameter(cmd, "@chvCreatorTypeID", DbType.String, usertypeid);
                    // Length counts the UTF-16 characters of the raw content, markup included, so
                    // "<p>ab</p>" gives 9.
                    this.DbInstance.AddInParameter(cmd, "@intContentLen", DbType.Int32, task.Content.Length);
                    // A blank department, including one that is only whitespace, is replaced by
                    // userdeptypeid. The task object keeps its own blank value.
                    this.DbInstance.AddInParameter(cmd, "@chvDepartment", DbType.String, string.IsNullOrWhiteSpace(task.Department) ? userdeptypeid : task.Department);
                    this.DbInstance.AddInParameter(cmd, "@Style", DbType.Int32, task.Style);
                    this.DbInstance.AddInParameter(cmd, "@Flag", DbType.Int32, task.Flag);
                    this.DbInstance.AddInParameter(cmd, "@CurDate", DbType.String, task.TargetDate);
                    // The parent ID is always sent as an empty string, so this method never links
                    // the new task to a parent.
                    this.DbInstance.AddInParameter(cmd, "@parTypeID", DbType.String, string.Empty);
                    this.DbInstance.AddInParameter(cmd, "@chvCheckManTypeID", DbType.String, task.Viewpeople);
                    // ToShortDateString formats the date with the current culture, so the text
                    // sent depends on the culture settings of the process. When there is no view
                    // time, an empty string is sent.
                    this.DbInstance.AddInParameter(cmd, "@chvCheckTime", DbType.String, task.ViewTime.HasValue ? task.ViewTime.Value.ToShortDateString() : string.Empty);
                    // A missing content form is sent as 0.
                    DbInstance.AddInParameter(cmd, "@ContentForm", DbType.Int32, task.ContentForm.HasValue ? task.ContentForm.Value : 0);
                    DbInstance.AddInParameter(cmd, "@TaskSetSchemeID", DbType.String, task.TaskSetSchemeID);
                    // A set check status goes through CheckStateTypeDBMap. Otherwise an empty
                    // string is sent, not null.
                    DbInstance.AddInParameter(cmd, "@CheckStatus", DbType.String, task.CheckStatus.HasValue ? CheckStateTypeDBMap.ToDBString(task.CheckStatus.Value) : "");
                    DbInstance.AddInParameter(cmd, "@ClearHtmlAbstract", DbType.String, task.ClearHtmlAbstract);
                    DbInstance.AddInParameter(cmd, "@MobileDescription", DbType.String, task.MobileDescription);
                    DbInstance.AddInParameter(cmd, "@DataCleaningOk", DbType.Boolean, task.DataCleaningOk);
                    this.DbInstance.ExecuteNonQuery(cmd);
                    // Output values can only be read after execution. A DBNull output becomes an
                    // empty string through ToString.
                    task.TypeID = DbInstance.GetParameterValue(cmd, "@chvTypeID").ToString();
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                this.Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message, null, -1);
            } 
        }

        /// <summary>
        /// Stores the cleaned abstract and the mobile description for one task, matched by
        /// topic.TypeID. DataCleaningOk is always set to true, whatever value topic holds. No other
        /// column is changed.
        /// </summary>
        public void UpdateAbstractAndMobileDescption( MyTaskDetailInfo topic)
        {
            try
            {
                using (DbCommand cmd = DbInstance.GetSqlStringCommand("update CRM_MyTask set ClearHtmlAbstract=@ClearHtmlAbstract,MobileDescription=@MobileDescription,DataCleaningOk=@DataCleaningOk where typeid=@typeid"))
                {
                    DbInstance.AddInParameter(cmd, "@ClearHtmlAbstract", DbType.String, topic.ClearHtmlAbstract);
                    DbInstance.AddInParameter(cmd, "@MobileDescription", DbType.String, topic.MobileDescription);
                    DbInstance.AddInParameter(cmd, "@DataCleaningOk", DbType.Boolean, true);
                    DbInstance.AddInParameter(cmd, "@typeid", DbType.String, topic.TypeID);
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                this.Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message, null, -1);
            } 
        }

        /// <summary>
        /// Edits a task through spCRM_MyTaskEdit, keyed by task.TypeID. Unlike InsertMyTask, the
        /// department is sent as given with no fallback, Status is sent as the nullable value
        /// itself, and userTypeId is recorded as the editor. isForLog is passed through unchanged.
        /// task.Content must not be null, because its length is computed here.
        /// </summary>
        public void UpdateMyTask(string userTypeId, MyTaskDetailInfo task,bool isForLog)
        {
            try
            {
                using (DbCommand cmd = this.DbInstance.GetStoredProcCommand("spCRM_MyTaskEdit"))
                {
                    this.DbInstance.AddInParameter(cmd, "@chvTypeID", DbType.String, task.TypeID);
                    this.DbInstance.AddInParameter(cmd, "@chvSubject", DbType.String, task.Subject);
                    this.DbInstance.AddInParameter(cmd, "@chvContent", DbType.String, task.Content);
                    this.DbInstance.AddInParameter(cmd, "@chvExcutorTypeID", DbType.String, task.ExcutorTypeID);
                    // Recomputed on every edit, so the stored length always matches the content
                    // being saved.
                    this.DbInstance.AddInParameter(cmd, "@intContentLen", DbType.Int32, task.Content.Length);
                    this.DbInstance.AddInParameter(cmd, "@chvDepartment", DbType.String, task.Department);
                    this.DbInstance.AddInParameter(cmd, "@Style", DbType.String, task.Style);
                    this.DbInstance.AddInParameter(cmd, "@Status", DbType.Int32, task.Status);
                    // The parent ID is sent as an empty string on every edit, as in InsertMyTask.
                    this.DbInstance.AddInParameter(cmd, "@parTypeID", DbType.String, string.Empty);
                    this.DbInstance.AddInParameter(cmd, "@chvCheckManTypeID", DbType.String, task.Viewpeople);
                    // Uses the same culture-dependent date text as InsertMyTask, and an empty
                    // string when there is no view time.
                    this.DbInstance.AddInParameter(cmd, "@chvCheckTime", DbType.String, task.ViewTime.HasValue ? task.ViewTime.Value.ToShortDateString() : string.Empty);
                    this.DbInstance.AddInParameter(cmd, "@EditorTypeID", DbType.String, userTypeId);
                    this.DbInstance.AddInParameter(cmd, "@isForLog", DbType.Boolean, isForLog);
                    DbInstance.AddInParameter(cmd, "@ClearHtmlAbstract", DbType.String, task.ClearHtmlAbstract);
                    DbInstance.AddInParameter(cmd, "@MobileDescription", DbType.String, task.MobileDescription);
                    DbInstance.AddInParameter(cmd, "@DataCleaningOk", DbType.Boolean, task.DataCleaningOk);
                    this.DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                this.Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message, null, -1);
            } 
        }

        /// <summary>
        /// 判断任务标题是否存在
        /// </summary>
        /// <param name="type">任务计划分类</param>
        /// <param name="subject">任务审批的标题</param>
        public bool TaskSubjectIsExist(string usertypeid, ZalvoLio.Model.TaskType type, string subject,string taskTypeId)
        {
            // The batch sets @Res to 0 and then to 1 if any task with this creator, type and
            // subject exists. When taskTypeId is given, that task itself is excluded, so saving a
            // task without changing its subject does not count as a clash. For example, with
            // taskTypeId "T1" and an unchanged subject, the only match is T1, which is excluded,
            // so the result is false.
            string selectSql = @" SET @Res=0;
                                SELECT @Res=1 FROM dbo.CRM_MyTask 
                                WHERE CreatorTypeID=@CreatorTypeID AND Flag=@Flag AND Subject=@Subject "
                                + (string.IsNullOrWhiteSpace(taskTypeId) ? string.Empty : "AND TypeID<>@TypeID");
            try
            {
                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(selectSql))
                {
                    this.DbInstance.AddInParameter(cmd, "@CreatorTypeID", DbType.String,usertypeid);
                    // The TaskType enum is bound as Int32 so that it compares with the Flag
                    // column.
                    this.DbInstance.AddInParameter(cmd, "@Flag", DbType.Int32, type);
                    this.DbInstance.AddInParameter(cmd, "@Subject", DbType.String);
                    // @TypeID is always added. When taskTypeId is blank the SQL never refers to
                    // it, so its value does not matter.
                    this.DbInstance.AddInParameter(cmd, "@TypeID", DbType.String,taskTypeId);
                    // Boolean output parameter. The SQL assigns 0 or 1 to it, and it is read back
                    // as a bool.
                    this.DbInstance.AddOutParameter(cmd, "@Res", DbType.Boolean, 2);
                    // Subject was declared without a value and receives it here, which has the
                    // same effect as passing it to AddInParameter.
                    this.DbInstance.SetParameterValue(cmd, "@Subject", subject);
                    this.DbInstance.ExecuteNonQuery(cmd);
                    // The unboxing cast needs a bool. Because @Res is set to 0 at the start of the
                    // batch, a successful run always leaves a value rather than DBNull.
                    return (bool)DbInstance.GetParameterValue(cmd, "@Res");
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                this.Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message, null, -1);
            } 
        }
        /// <summary>
        /// 根据客户查询相关任务
        /// </summary>
        public DataTable SelectCoMyTaskList(string usertypeid,MyTaskFilter filter, int pageIndex, int pageSize, out int RowCount)
        {
            try
            {
                // Blank keywords and creator IDs become empty strings, so ReplaceSqlInjectChar
                // below never receives null. These assignments change the caller's filter.
                filter.Keywords = string.IsNullOrWhiteSpace(filter.Keywords) ? string.Empty : filter.Keywords;
                filter.CreatorTypeIds = string.IsNullOrWhiteSpace(filter.CreatorTypeIds) ? string.Empty : filter.CreatorTypeIds;
                // excelueds is a comma-separated list that is turned into a quoted SQL list: each
                // part is wrapped in single quotes and its inner quotes are doubled, so a,b'c
                // becomes 'a','b''c'. The result is written back to the filter. Reusing the same
                // filter quotes it again: 'a' becomes '''a'''.
                if(!string.IsNullOrWhiteSpace(filter.excelueds))
                {
                    filter.excelueds = string.Join(",", filter.excelueds.Split(',').Select(str=>"'" + str.Replace("'", "''") + "'"));
                }
                using (DbCommand cmd = this.DbInstance.GetStoredProcCommand("spCRM_CoMyTaskAddList"))
                {
                    // ObjectA is converted with its ToDBString extension. ObjectB is nullable and
                    // is sent as its ToString text, or as an empty string when unset.
                    this.DbInstance.AddInParameter(cmd, "@chvObjectA", DbType.String, filter.ObjectA.ToDBString());
                    this.DbInstance.AddInParameter(cmd, "@chvObjectATypeID", DbType.String, filter.ObjectATypeId);
                    this.DbInstance.AddInParameter(cmd, "@chvObjectB", DbType.String, filter.ObjectB.HasValue ? filter.ObjectB.Value.ToString() : string.Empty);
                    this.DbInstance.AddInParameter(cmd, "@chvObjectBTypeID", DbType.String, filter.ObjectBTypeID);
                    this.DbInstance.AddInParameter(cmd, "@chvKeywords", DbType.String, filter.Keywords.ReplaceSqlInjectChar());
                    this.DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, usertypeid);
                    // Creation dates are sent as yyyy-MM-dd text, or as an empty string when
                    // unset, while the other list methods here bind DateTime values.
                    this.DbInstance.AddInParameter(cmd, "@startCreateDate", DbType.String, filter.StartCreateDate.HasValue ? filter.StartCreateDate.Value.ToString("yyyy-MM-dd") : "");
                    this.DbInstance.AddInParameter(cmd, "@endCreateDate", DbType.String, filter.EndCreateDate.HasValue ? filter.EndCreateDate.Value.ToString("yyyy-MM-dd") : "");
                    this.DbInstance.AddInParameter(cmd, "@CreatorTypeIds", DbType.String, filter.CreatorTypeIds.ReplaceSqlInjectChar());
                    this.DbInstance.AddInParameter(cmd, "@TaskStyle", DbType.Int32, filter.TaskStyle);
                    this.DbInstance.AddInParameter(cmd, "@excelueds", DbType.String, filter.excelueds);
                    this.DbInstance.AddInParameter(cmd, "@PageIndex", DbType.Int32, pageIndex);
                    this.DbInstance.AddInParameter(cmd, "@PageSize", DbType.Int32, pageSize);
                    this.DbInstance.AddOutParameter(cmd, "@RowCount", DbType.Int32, 4);
                    DataTable dt = this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                    // Direct unboxing cast. If the procedure leaves @RowCount as DBNull, this
                    // throws InvalidCastException, which the general catch wraps.
                    RowCount = (int)this.DbInstance.GetParameterValue(cmd, "@RowCount");
                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message, null, -1);
            }
            catch (System.Exception e)
            {
                this.Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// Loads one task with display names from left joins. The executor, creator, editor, view
        /// person and replacement names come from the employee table; the department name, style
        /// name and parent subject come from their own tables. DelegationType comes from
        /// fnCRM_GetMyTaskDelegationType, evaluated for the calling employee. Returns the first
        /// row, or null when no task matches.
        /// </summary>
        public DataRow SelectSingleMyTask(string usertypeid,string mytaskTypeId)
        {
            try
            {
                string selectSql = @"
                        SELECT a.*,
                            b.Name AS ExcutorName,
                            b.TypeID AS ExcutorTypeID,
                            c.Name AS CreatorName,
                            a.EditorTypeID,ed.Name as EditorName,
                            c.TypeID AS CreatorTypeID,
                            ISNULL(e.Subject, '') AS ParentTaskName,
                            dpt.Name AS DepartmentName,
                            ms.Name AS StyleName,
                            vp.Name AS ViewPeopleName,
                            dbo.fnCRM_GetMyTaskDelegationType(a.TypeID,@chvEmployeeTypeID) as DelegationType,
                            re.name as ReplacementName
                            FROM CRM_MyTask AS a 
                            LEFT JOIN dbo.CRM_Department AS dpt ON a.Department=dpt.TypeID
                            LEFT JOIN dbo.CRM_MyTaskStyle AS ms ON a.Style=ms.ID
                            LEFT JOIN CRM_EMPLOYEE AS b ON a.ExcutorTypeID=b.TypeID 
                            LEFT JOIN CRM_EMPLOYEE AS c ON a.CreatorTypeID=c.TypeID 
                            LEFT JOIN CRM_EMPLOYEE AS ed ON a.EditorTypeID=ed.TypeID
                            LEFT JOIN dbo.CRM_Employee AS vp ON a.Viewpeople=vp.TypeID
                            LEFT JOIN CRM_MyTask AS e ON a.parTypeID = e.TypeID
                            LEFT JOIN dbo.CRM_Employee AS re ON a.Replacement=re.TypeID
                            WHERE a.TypeID=@TypeID";
                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(selectSql))
                {
                    this.DbInstance.AddInParameter(cmd,"@TypeID",DbType.String,mytaskTypeId);
                    this.DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, usertypeid);
                    DataTable dt = this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                    // A null table and an empty table both give null, so callers check for null
                    // instead of catching an index error.
                    return dt == null || dt.Rows.Count == 0 ? null : dt.Rows[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message, null, -1);
            }
            catch (System.Exception e)
            {
                this.Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message, null, -1);
            } 
        }

        /// <summary>
        /// Given one task, loads it together with the tasks that share its Flag, creator and
        /// TargetDate. The batch reads those three values from the given task into variables, fills
        /// a temporary table with the matching TypeIDs, and then selects the joined rows, newest
        /// first. When Flag is 0, only the given task itself is collected. If the TypeID does not
        /// exist, the variables stay null, nothing matches, and an empty table is returned.
        /// </summary>
        public DataTable SelectMyTask(string usertypeid,string mytaskTypeId)
        {
            try
            {
                // The temporary table is created and dropped within the same batch, so each call
                // starts with a fresh #ID_Table on its own connection.
                string selectSql = @"
                        declare @taskType int,@targetDate DateTime,@creatorTypeID varchar(30),@sql nvarchar(4000)
                        select @taskType=Flag,@targetDate=TargetDate,@creatorTypeID=CreatorTypeID from CRM_MyTask where TypeID=@TypeID
                        create table #ID_Table(TypeID varchar(30))
                        if @taskType=0
                            insert into #ID_Table(TypeID) SELECT TypeID FROM CRM_MyTask WHERE Flag=@taskType and CreatorTypeID=@creatorTypeID and TargetDate=@targetDate and TypeID=@TypeID
                        else
                            insert into #ID_Table(TypeID) SELECT TypeID FROM CRM_MyTask WHERE Flag=@taskType and CreatorTypeID=@creatorTypeID and TargetDate=@targetDate

                        SELECT a.*,
                            b.Name AS ExcutorName,
                            b.TypeID AS ExcutorTypeID,
                            c.Name AS CreatorName,
                            c.TypeID AS CreatorTypeID,
                            a.EditorTypeId,ed.Name as EditorName,
                            ISNULL(e.Subject, '''') AS ParentTaskName,
                            dpt.Name AS DepartmentName,
                            ms.Name AS StyleName,
                            vp.Name AS ViewPeopleName,
                            dbo.fnCRM_GetMyTaskDelegationType(a.TypeID,@chvEmployeeTypeID) as DelegationType,
                            re.name as ReplacementName
                            FROM CRM_MyTask AS a 
                            LEFT JOIN dbo.CRM_Department AS dpt ON a.Department=dpt.TypeID
                            LEFT JOIN dbo.CRM_MyTaskStyle AS ms ON a.Style=ms.ID
                            LEFT JOIN CRM_EMPLOYEE AS b ON a.ExcutorTypeID=b.TypeID 
                            LEFT JOIN CRM_EMPLOYEE AS c ON a.CreatorTypeID=c.TypeID 
                            LEFT JOIN dbo.CRM_Employee AS vp ON a.Viewpeople=vp.TypeID
                            LEFT JOIN CRM_EMPLOYEE AS ed ON a.EditorTypeID=ed.TypeID
                            LEFT JOIN CRM_MyTask AS e ON a.parTypeID = e.TypeID
                            LEFT JOIN dbo.CRM_Employee AS re ON a.Replacement=re.TypeID
                            WHERE a.Flag=@taskType and a.CreatorTypeID=@creatorTypeID and a.TargetDate=@targetDate and a.TypeID in(select  TypeID from #ID_Table)  order by a.CreateDate desc

                            drop table #ID_Table
                    ";
                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(selectSql))
                {
                    this.DbInstance.AddInParameter(cmd, "@TypeID", DbType.String, mytaskTypeId);
                    this.DbInstance.AddInParameter(cmd, "@Flag", DbType.Int32, TaskType.Week);
                    this.DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, usertypeid);
                    DataTable dt = this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                    return dt; 
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message, null, -1);
            }
            catch (System.Exception e)
            {
                this.Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message, null, -1);
            } 
        }

        /// <summary>
        /// Returns the creator's year-type tasks, with Flag bound from TaskType.Year, whose
        /// TargetDate falls in the same calendar year as targetDate, newest first. Only the year
        /// part of targetDate matters, so any two days in the same year give the same rows.
        /// </summary>
        public DataTable SelectYearTask(string creatorTypeid, DateTime targetDate)
        {
            try
            {
                // The explicit column list and joins are the same as in the quarter, month, week
                // and day queries below. Only the WHERE clause and the bound Flag differ, so all
                // five methods return tables with the same columns.
                string sql = @"SELECT 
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
                                a.ContentForm,
                                a.TaskSetSchemeID,
                                b.Name AS ExcutorName,
                                c.Name AS CreatorName,
                                a.EditorTypeID,ed.Name as EditorName,
                                isnull(d.Name,'') as CheckName,
                                ISNULL(e.Subject,'') AS ParentTaskName,
                                a.CheckStatus,a.ClearHtmlAbstract,a.MobileDescription,a.DataCleaningOk
                                ,rm.Name AS ReplacementName
                                ,a.Replacement
                                FROM CRM_MyTask AS a 
                                LEFT JOIN CRM_EMPLOYEE AS b ON a.ExcutorTypeID=b.TypeID 
                                LEFT JOIN CRM_EMPLOYEE AS c ON a.CreatorTypeID=c.TypeID  
                                LEFT JOIN CRM_EMPLOYEE AS d ON a.Viewpeople=d.TypeID
                                LEFT JOIN CRM_EMPLOYEE AS ed ON a.EditorTypeID=ed.TypeID
                                LEFT JOIN CRM_MyTask AS e ON a.parTypeID=e.TypeID  
                                LEFT JOIN CRM_EMPLOYEE AS rm ON a.Replacement=rm.TypeID
                                WHERE DATEPART(year,a.TargetDate) =DATEPART(year,@Year) 
                                and a.Flag = @Flag 
                                and a.CreatorTypeID=@CreatorTypeID
                                order by a.CreateDate desc";
                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(sql))
                {
                    // TaskType.Year is an enum value bound as Int32 and compared with the Flag
                    // column.
                    DbInstance.AddInParameter(cmd, "@Flag", DbType.Int32, TaskType.Year);
                    // Carries the full date. DATEPART extracts only the year from it.
                    DbInstance.AddInParameter(cmd, "@Year", DbType.DateTime, targetDate);
                    DbInstance.AddInParameter(cmd, "@CreatorTypeID", DbType.String, creatorTypeid);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message, null, -1);
            }
            catch (System.Exception e)
            {
                this.Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message, null, -1);
            } 
        }

        /// <summary>
        /// Like SelectYearTask, but both the year and the quarter of TargetDate must match those of
        /// targetDate, and Flag is TaskType.Quarter. The year check is needed because the quarter
        /// number alone would also match the same quarter of every other year.
        /// </summary>
        public DataTable SelectQuarterTask(string creatorTypeid, DateTime targetDate)
        {
            try
            {
                string sql = @"SELECT a.ID,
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
                                a.ContentForm,
                                a.TaskSetSchemeID,
                                b.Name AS ExcutorName,
                                c.Name AS CreatorName,
                                a.EditorTypeID,ed.Name as EditorName,
                                isnull(d.Name,'') as CheckName,
                                ISNULL(e.Subject,'') AS ParentTaskName,
                                a.CheckStatus,a.ClearHtmlAbstract,a.MobileDescription,a.DataCleaningOk
                                ,rm.Name AS ReplacementName
                                ,a.Replacement
                                FROM CRM_MyTask AS a 
                                LEFT JOIN CRM_EMPLOYEE AS b ON a.ExcutorTypeID=b.TypeID 
                                LEFT JOIN CRM_EMPLOYEE AS c ON a.CreatorTypeID=c.TypeID  
                                LEFT JOIN CRM_EMPLOYEE AS d ON a.Viewpeople=d.TypeID
                                LEFT JOIN CRM_EMPLOYEE AS ed ON a.EditorTypeID=ed.TypeID
                                LEFT JOIN CRM_MyTask AS e ON a.parTypeID=e.TypeID 
                                LEFT JOIN CRM_EMPLOYEE AS rm ON a.Replacement=rm.TypeID 
                                WHERE DATEPART(year,a.TargetDate) =DATEPART(year,@Year) 
                                AND DATEPART(quarter,a.TargetDate) = DATEPART(quarter,@Year)
                                and a.Flag = @Flag and 
                                a.CreatorTypeID=@CreatorTypeID
                                order by a.CreateDate desc";
                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(sql))
                {
                    // Only tasks stored with the quarter flag qualify, even if tasks of other
                    // types fall in the same quarter.
                    DbInstance.AddInParameter(cmd, "@Flag", DbType.Int32, TaskType.Quarter);
                    DbInstance.AddInParameter(cmd, "@Year", DbType.DateTime, targetDate);
                    DbInstance.AddInParameter(cmd, "@CreatorTypeID", DbType.String, creatorTypeid);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message, null, -1);
            }
            catch (System.Exception e)
            {
                this.Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message, null, -1);
            } 
        }

        /// <summary>
        /// Month version: the year and month of TargetDate must both match those of targetDate, and
        /// Flag is TaskType.Month. Without the year check, the same month of other years would also
        /// match.
        /// </summary>
        public DataTable SelectMonthTask(string creatorTypeid, DateTime targetDate)
        {
            try
            {
                string sql = @"SELECT a.ID,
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
                                a.ContentForm,
                                a.TaskSetSchemeID,
                                b.Name AS ExcutorName,
                                c.Name AS CreatorName,
                                a.EditorTypeID,ed.Name as EditorName,
                                isnull(d.Name,'') as CheckName,
                                ISNULL(e.Subject,'') AS ParentTaskName,
                                a.CheckStatus,a.ClearHtmlAbstract,a.MobileDescription,a.DataCleaningOk
                                ,rm.Name AS ReplacementName
                                ,a.Replacement
                                FROM CRM_MyTask AS a 
                                LEFT JOIN CRM_EMPLOYEE AS b ON a.ExcutorTypeID=b.TypeID 
                                LEFT JOIN CRM_EMPLOYEE AS c ON a.CreatorTypeID=c.TypeID  
                                LEFT JOIN CRM_EMPLOYEE AS d ON a.Viewpeople=d.TypeID
                                LEFT JOIN CRM_EMPLOYEE AS ed ON a.EditorTypeID=ed.TypeID
                                LEFT JOIN CRM_MyTask AS e ON a.parTypeID=e.TypeID  
                                LEFT JOIN CRM_EMPLOYEE AS rm ON a.Replacement=rm.TypeID
                                WHERE DATEPART(year,a.TargetDate) = DATEPART(year,@Year) 
                                AND DATEPART(MONTH,a.TargetDate) = DATEPART(month,@Year) 
                                and a.Flag = @Flag and 
                                a.CreatorTypeID=@CreatorTypeID
                                order by a.CreateDate desc";
                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(sql))
                {
                    // Only tasks stored with the month flag qualify.
                    DbInstance.AddInParameter(cmd, "@Flag", DbType.Int32, TaskType.Month);
                    DbInstance.AddInParameter(cmd, "@Year", DbType.DateTime, targetDate);
                    DbInstance.AddInParameter(cmd, "@CreatorTypeID", DbType.String, creatorTypeid);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message, null, -1);
            }
            catch (System.Exception e)
            {
                this.Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message, null, -1);
            } 
        }

        /// <summary>
        /// Week version with Flag TaskType.Week. targetDate is first moved back to the Sunday of
        /// its week, and rows must then share both the year and the DATEPART(week) number with that
        /// Sunday.
        /// </summary>
        public DataTable SelectWeekTask(string creatorTypeid, DateTime targetDate)
        {
            // DayOfWeek counts Sunday as 0, so subtracting it lands on that week's Sunday: a
            // Wednesday (3) moves back three days, and a Sunday stays where it is. The time of day
            // is kept. Early in January the shift can move the date into the previous year, which
            // changes the year the SQL compares against.
            targetDate = targetDate.AddDays(((int)targetDate.DayOfWeek) * -1);
            try
            {
                string sql = @"SELECT a.ID,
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
                                a.ContentForm,
                                a.TaskSetSchemeID,
                                b.Name AS ExcutorName,
                                c.Name AS CreatorName,
                                a.EditorTypeID,ed.Name as EditorName,
                                isnull(d.Name,'') as CheckName,
                                ISNULL(e.Subject,'') AS ParentTaskName,
                                a.CheckStatus,a.ClearHtmlAbstract,a.MobileDescription,a.DataCleaningOk
                                ,rm.Name AS ReplacementName
                                ,a.Replacement
                                FROM CRM_MyTask AS a 
                                LEFT JOIN CRM_EMPLOYEE AS b ON a.ExcutorTypeID=b.TypeID 
                                LEFT JOIN CRM_EMPLOYEE AS c ON a.CreatorTypeID=c.TypeID  
                                LEFT JOIN CRM_EMPLOYEE AS d ON a.Viewpeople=d.TypeID
                                LEFT JOIN CRM_EMPLOYEE AS ed ON a.EditorTypeID=ed.TypeID
                                LEFT JOIN CRM_MyTask AS e ON a.parTypeID=e.TypeID 
                                LEFT JOIN CRM_EMPLOYEE AS rm ON a.Replacement=rm.TypeID 
                                WHERE DATEPART(year,a.TargetDate) = DATEPART(year,@Year) 
                                and DATEPART(week,a.TargetDate) = DATEPART(week,@Year)
                                and a.Flag = @Flag and a.CreatorTypeID=@CreatorTypeID order by a.CreateDate desc
                                ";
                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@Flag", DbType.Int32, TaskType.Week);
                    // Receives the shifted Sunday, not the date the caller passed in.
                    DbInstance.AddInParameter(cmd, "@Year", DbType.DateTime, targetDate);
                    DbInstance.AddInParameter(cmd, "@PreviousTargetDate", DbType.DateTime, targetDate.AddDays(-7));
                    DbInstance.AddInParameter(cmd, "@CreatorTypeID", DbType.String, creatorTypeid);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message, null, -1);
            }
            catch (System.Exception e)
            {
                this.Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message, null, -1);
            } 
        }

        /// <summary>
        /// Day version: TargetDate is cut to its date part by converting it to yyyy-mm-dd text
        /// (style 120, first ten characters) and back to datetime, and then compared with the given
        /// day. Flag is TaskType.Day.
        /// </summary>
        public DataTable SelectDayTask(string creatorTypeid, DateTime targetDate)
        {
            try
            {
                string sql = @"SELECT a.ID,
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
                                a.ContentForm,
                                a.TaskSetSchemeID,
                                b.Name AS ExcutorName,
                                c.Name AS CreatorName,
                                a.EditorTypeID,ed.Name as EditorName,
                                isnull(d.Name,'') as CheckName,
                                ISNULL(e.Subject,'') AS ParentTaskName,
                                a.CheckStatus,a.ClearHtmlAbstract,a.MobileDescription,a.DataCleaningOk
                                ,rm.Name AS ReplacementName
                                ,a.Replacement
                                FROM CRM_MyTask AS a 
                                LEFT JOIN CRM_EMPLOYEE AS b ON a.ExcutorTypeID=b.TypeID 
                                LEFT JOIN CRM_EMPLOYEE AS c ON a.CreatorTypeID=c.TypeID  
                                LEFT JOIN CRM_EMPLOYEE AS d ON a.Viewpeople=d.TypeID
                                LEFT JOIN CRM_EMPLOYEE AS ed ON a.EditorTypeID=ed.TypeID
                                LEFT JOIN CRM_MyTask AS e ON a.parTypeID=e.TypeID  
                                LEFT JOIN CRM_EMPLOYEE AS rm ON a.Replacement=rm.TypeID
                                WHERE cast(Convert(varchar(10),a.TargetDate,120) as datetime)=@Year
                                and a.Flag = @Flag and 
                                a.CreatorTypeID=@CreatorTypeID order by a.CreateDate desc";
                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@Flag", DbType.Int32, TaskType.Day);
                    // ToShortDateString drops the time of day, so tasks are matched on the
                    // calendar day alone, whatever time targetDate carries.
                    DbInstance.AddInParameter(cmd, "@Year", DbType.DateTime, targetDate.ToShortDateString());
                    DbInstance.AddInParameter(cmd, "@CreatorTypeID", DbType.String, creatorTypeid);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message, null, -1);
            }
            catch (System.Exception e)
            {
                this.Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message, null, -1);
            } 
        }
        /// <summary>
        /// 取得每年未完成事项
        /// </summary>
        public DataTable SelectYearNotFinishedEventTaskViewList(string creatorTypeid,int year)
        {
            try
            {
                // Selects tasks with Flag 0 and Status 0 where the user is either the creator or
                // the executor, limited to one year of TargetDate. Unlike the period queries
                // above, tasks where the user is only the executor also count, and the rows have
                // no ordering.
                string cmdText = @"SELECT  Subject,CreateDate,Status,TypeID
                        FROM  dbo.CRM_MyTask 
                        WHERE Flag=0 
                        AND (CreatorTypeID=@CreatorTypeID OR ExcutorTypeID=@CreatorTypeID) 
                        AND Status=0
                        AND DATEPART(year,TargetDate) =DATEPART(year,@Year)";
                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(cmdText))
                {
                    DbInstance.AddInParameter(cmd, "@CreatorTypeID", DbType.String, creatorTypeid);
                    DbInstance.AddInParameter(cmd, "@Year", DbType.String, year);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message, null, -1);
            }
            catch (System.Exception e)
            {
                this.Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message, null, -1);
            } 
        }
        /// <summary>
        /// 取得本季度未完成事项
        /// </summary>
        /// <param name="year">年度</param>
        /// <param name="quarterStartMonth">第一个月的数值</param>
        /// <param name="quarterEndMonth">最后一个月的数值</param>
        public DataTable SelectQuarterNotFinishedEventTaskViewList(string creatorTypeid,int year,int quarterStartMonth,int quarterEndMonth)
        {
            try
            {
                // Same filter as the yearly list, but the year is compared as a number and the
                // months form an inclusive range: start 4 and end 6 cover April, May and June. A
                // start greater than the end returns nothing, because BETWEEN needs the lower
                // bound first.
                string cmdText = @"SELECT  TypeId,Subject,CreateDate,Status 
                        FROM  dbo.CRM_MyTask 
                        WHERE Flag=0 
                        AND (CreatorTypeID=@CreatorTypeID OR ExcutorTypeID=@CreatorTypeID) 
                        AND Status=0
                        AND DATEPART(year,TargetDate) =@Year
                        AND (DATEPART(MONTH,TargetDate) BETWEEN @StartMonth AND @EndMonth)";
                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(cmdText))
                {
                    DbInstance.AddInParameter(cmd, "@CreatorTypeID", DbType.String, creatorTypeid);
                    // The year is bound as Int32 here and compared directly with DATEPART(year,
                    // TargetDate).
                    DbInstance.AddInParameter(cmd, "@Year", DbType.Int32, year);
                    DbInstance.AddInParameter(cmd, "@StartMonth", DbType.Int32, quarterStartMonth);
                    DbInstance.AddInParameter(cmd, "@EndMonth", DbType.Int32, quarterEndMonth);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message, null, -1);
            }
            catch (System.Exception e)
            {
                this.Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message, null, -1);
            } 
        }

        /// <summary>
        /// Calls spCRM_MySelfTaskList, the same procedure as SelectMyTaskList, with fixed
        /// arguments: ReportType 1, status 0, flag 0, blank text filters, no date bounds, nStyle
        /// -1, and PageIndex -1 with PageSize 0. creatorTypeid is the employee whose tasks are
        /// listed, and usertypeid is the current user. Only the first result table is returned.
        /// </summary>
        public DataTable SelectDayNotFinishedEventTaskViewList(string creatorTypeid,bool IsEssenceCRM,string usertypeid)
        {
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_MySelfTaskList"))
                {
                    DbInstance.AddInParameter(cmd, "ReportType", DbType.String, 1);
                    DbInstance.AddInParameter(cmd, "chvKeywords", DbType.String, "");
                    DbInstance.AddInParameter(cmd, "chvStatus", DbType.String, 0);
                    DbInstance.AddInParameter(cmd, "chvStyle", DbType.String, "");
                    // Both date bounds are passed with null values, so this call sets no
                    // creation-date range.
                    DbInstance.AddInParameter(cmd, "dtmDateLowerLimit", DbType.DateTime, null);
                    DbInstance.AddInParameter(cmd, "dtmDateUpperLimit", DbType.DateTime, null);
                    DbInstance.AddInParameter(cmd, "chvEmployeeTypeID", DbType.String,creatorTypeid);
                    DbInstance.AddInParameter(cmd, "chvCreatorName", DbType.String, "");
                    DbInstance.AddInParameter(cmd, "chvGroupID", DbType.Int32, 0);
                    DbInstance.AddInParameter(cmd, "chvExcutorName", DbType.String, "");
                    DbInstance.AddInParameter(cmd, "chvDepartment", DbType.String, "");
                    DbInstance.AddInParameter(cmd, "nStyle", DbType.Int32, -1);
                    DbInstance.AddInParameter(cmd, "chvFlag", DbType.Int32, 0);
                    DbInstance.AddInParameter(cmd, "PageIndex", DbType.Int32, -1);
                    DbInstance.AddInParameter(cmd, "PageSize", DbType.Int32, 0);
                    DbInstance.AddInParameter(cmd, "chvSortField", DbType.String, "");
                    DbInstance.AddOutParameter(cmd, "RowCount", DbType.Int32, 14);
                    DbInstance.AddInParameter(cmd, "currentUser", DbType.String, usertypeid);
                    // IsEssenceCRM is passed through from the caller, and isSpecial is always
                    // false for this list.
                    DbInstance.AddInParameter(cmd, "@IsEssenceCRM", DbType.Boolean, IsEssenceCRM);
                    DbInstance.AddInParameter(cmd, "@isSpecial", DbType.Boolean, false);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message, null, -1);
            }
            catch (System.Exception e)
            {
                this.Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message, null, -1);
            } 
        }

        /// <summary>
        /// Pages one creator's tasks of one content form with a two-statement batch: the first
        /// statement returns one page and the second the total count. Paging uses TOP with NOT IN:
        /// it skips the newest (PageIndex-1)*PageSize rows by CreateDate and takes the next
        /// PageSize. Tasks with Flag 0 or 5 are excluded, as are tasks whose CheckStatus is exactly
        /// 'Veto'; a null CheckStatus is kept through ISNULL.
        /// </summary>
        public DataTable SelectMyTask(string creatorTypeID, string subject, int formId, FilterBaseWithPager filter)
        {
            try
            {
                // For PageIndex 3 and PageSize 10, repeatNum is 20: the inner TOP 20 collects the
                // newest 20 IDs, and the outer TOP 10 takes the ten after them. PageIndex 1 gives
                // TOP 0, so nothing is skipped. PageIndex 0 gives a negative TOP, which SQL Server
                // rejects, and the call ends in a ProgramException.
                int repeatNum = (filter.PageIndex - 1) * filter.PageSize;
                string condition = "";
                if (!string.IsNullOrWhiteSpace(subject))
                {
                    // The subject filter is a LIKE parameter used as a contains search. Its
                    // parameter is bound below only when this condition has been added.
                    condition = " and Subject like @subject ";
                }
                // condition appears in all three WHERE clauses, so the page, the skip list and the
                // count all use the same filter.
                condition += " and ContentForm=@ContentForm ";
                // Only the two integers PageSize and repeatNum are concatenated into the SQL;
                // every text value stays a parameter.
                string sql = "select top " + filter.PageSize + " TypeID,Subject,CreateDate from CRM_MyTask where CreatorTypeID=@CreatorTypeID and ISNULL(CheckStatus,'NULL')<>'Veto' and flag<>0 and flag<>5 " + condition
                    + " and TypeID not in(select top " + repeatNum + " TypeID from CRM_MyTask where CreatorTypeID=@CreatorTypeID and ISNULL(CheckStatus,'NULL')<>'Veto' and flag<>0 and flag<>5 " + condition + " order by CreateDate desc) order by CreateDate desc"
                    + ";select count(0) from CRM_MyTask where flag <> 0 AND flag <> 5 AND CreatorTypeID=@CreatorTypeID and ISNULL(CheckStatus,'NULL')<>'Veto' " + condition;
                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(sql))
                {
                    this.DbInstance.AddInParameter(cmd, "CreatorTypeID", DbType.String, creatorTypeID);
                    this.DbInstance.AddInParameter(cmd, "ContentForm", DbType.Int32, formId);
                    if (!string.IsNullOrWhiteSpace(subject))
                    {
                        // Wrapping the subject in % lets "plan" match any subject that contains
                        // it. A % or _ typed by the user keeps its LIKE meaning.
                        this.DbInstance.AddInParameter(cmd, "subject", DbType.String, string.Format("%{0}%", subject));
                    }
                    DataSet ds = DbInstance.ExecuteDataSet(cmd);
                    // The count comes from the second result set. count(0) always returns exactly
                    // one row, and the cast unboxes the SQL int.
                    filter.TotalCount = ds.Tables[1] != null && ds.Tables[1].Rows[0][0] != null ? (int)ds.Tables[1].Rows[0][0] : 0;
                    return ds.Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message, null, -1);
            }
            catch (System.Exception e)
            {
                this.Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message, null, -1);
            } 
        }

        public DataTable SelectMyTaskList(string usertypeid,MyTaskFilter filter, int pageIndex, int pageSize, string sortField, out int rowCount)
        {
            try
            {
                filter.Keywords = string.IsNullOrEmpty(filter.Keywords) ? string.Empty : filter.Keywords;
                filter.CreatorName = string.IsNullOrEmpty(filter.CreatorName) ? string.Empty : filter.CreatorName;

                filter.ExcutorName = string.IsNullOrEmpty(filter.ExcutorName) ? string.Empty : filter.ExcutorName;
                using (DbCommand cmd = this.DbInstance.GetStoredProcCommand("spCRM_MySelfTaskList"))
                {
                    this.DbInstance.AddInParameter(cmd, "@ReportType", DbType.Int32, filter.ReportType);
                    this.DbInstance.AddInParameter(cmd, "@chvKeywords", DbType.String, filter.Keywords.ReplaceSqlInjectChar());
                    this.DbInstance.AddInParameter(cmd, "@chvStatus", DbType.String, (int?)filter.Status);
                    // The explicit (string)null cast makes both branches of the conditional a
                    // string, so an unset delegation type sends null.
                    this.DbInstance.AddInParameter(cmd, "@chvStyle", DbType.String, filter.DelegationType == null ? (string)null : filter.DelegationType.Value.ToDataBaseName());
                    this.DbInstance.AddInParameter(cmd, "@dtmDateLowerLimit", DbType.DateTime, filter.StartCreateDate);
                    this.DbInstance.AddInParameter(cmd, "@dtmDateUpperLimit", DbType.DateTime, filter.EndCreateDate);
                    // Here @chvEmployeeTypeID takes filter.CreatorTypeIds, while the logged-in
                    // user is sent separately as currentUser.
                    this.DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, filter.CreatorTypeIds);
                    this.DbInstance.AddInParameter(cmd, "@chvCreatorName", DbType.String, filter.CreatorName.ReplaceSqlInjectChar());
                    this.DbInstance.AddInParameter(cmd, "@chvGroupID", DbType.Int32, filter.GroupID);
                    this.DbInstance.AddInParameter(cmd, "@chvExcutorName", DbType.String, filter.ExcutorName.ReplaceSqlInjectChar());
                    this.DbInstance.AddInParameter(cmd, "@chvDepartment", DbType.String, filter.DepartmentTypeId);
                    this.DbInstance.AddInParameter(cmd, "@nStyle", DbType.Int32, filter.ClassID);
                    this.DbInstance.AddInParameter(cmd, "@chvFlag", DbType.Int32, (int?)filter.TaskStyle);
                    this.DbInstance.AddInParameter(cmd, "@PageIndex", DbType.Int32, pageIndex);
                    this.DbInstance.AddInParameter(cmd, "@PageSize", DbType.Int32, pageSize);
                    this.DbInstance.AddInParameter(cmd, "@chvSortField", DbType.String, sortField);
                    this.DbInstance.AddOutParameter(cmd, "@RowCount", DbType.Int32, 0);
                    this.DbInstance.AddInParameter(cmd, "currentUser", DbType.String, usertypeid);
                    DbInstance.AddInParameter(cmd, "@IsEssenceCRM", DbType.Boolean, filter.IsEssenceCRM);
                    // A missing IsSpecial is sent as false.
                    DbInstance.AddInParameter(cmd, "@isSpecial", DbType.Boolean, filter.IsSpecial.HasValue ? filter.IsSpecial.Value : false);
                    DataTable dt = this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                    var result = this.DbInstance.GetParameterValue(cmd, "@RowCount");
                    // Null or DBNull gives 1 rather than 0. Any other value is converted, so a
                    // returned 25 gives rowCount 25.
                    rowCount = result == null || result == DBNull.Value ? 1 : Convert.ToInt32(result);
                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message, null, -1);
            }
            catch (System.Exception e)
            {
                this.Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message, null, -1);
            }
        }
        /// <summary>
        /// 任务跟踪
        /// </summary>
        public DataTable SelectMyTaskTraceList(string usertypeid, MyTaskFilter filter, int pageIndex, int pageSize, string sortField, out int rowCount)
        {
            try
            {
                // Keywords, group and executor name are normalized on the caller's filter, as in
                // SelectCheckSignList, before spCRM_TaskTrace is called. Here the user ID goes to
                // @chvEmployeeTypeID.
                filter.Keywords = string.IsNullOrEmpty(filter.Keywords) ? string.Empty : filter.Keywords;
                filter.GroupID = filter.GroupID.HasValue ? filter.GroupID : 0;
                filter.ExcutorName = string.IsNullOrEmpty(filter.ExcutorName) ? string.Empty : filter.ExcutorName;
                using (DbCommand cmd = this.DbInstance.GetStoredProcCommand("spCRM_TaskTrace"))
                {
                    this.DbInstance.AddInParameter(cmd, "@chvKeywords", DbType.String, filter.Keywords.ReplaceSqlInjectChar());
                    this.DbInstance.AddInParameter(cmd, "@chvStatus", DbType.String, (int?)filter.Status);
                    this.DbInstance.AddInParameter(cmd, "@dtmDateLowerLimit", DbType.DateTime, filter.StartCreateDate);
                    this.DbInstance.AddInParameter(cmd, "@dtmDateUpperLimit", DbType.DateTime, filter.EndCreateDate);
                    this.DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, usertypeid);
                    this.DbInstance.AddInParameter(cmd, "@chvGroupID", DbType.Int32, filter.GroupID);
                    this.DbInstance.AddInParameter(cmd, "@chvExcutorName", DbType.String, filter.ExcutorName.ReplaceSqlInjectChar());
                    this.DbInstance.AddInParameter(cmd, "@chvDepartment", DbType.String, filter.DepartmentTypeId);
                    this.DbInstance.AddInParameter(cmd, "@nStyle", DbType.Int32, filter.ClassID);
                    this.DbInstance.AddInParameter(cmd, "@chvFlag", DbType.String, (int?)filter.TaskStyle);
                    this.DbInstance.AddInParameter(cmd, "@PageIndex", DbType.Int32, pageIndex);
                    this.DbInstance.AddInParameter(cmd, "@PageSize", DbType.Int32, pageSize);
                    this.DbInstance.AddInParameter(cmd, "@chvSortField", DbType.String, sortField);
                    this.DbInstance.AddOutParameter(cmd, "@RowCount", DbType.Int32, 14);
                    DataTable dt = this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                    // Convert.ToInt32 throws on a DBNull count, whereas SelectMyTaskList
                    // substitutes 1 in that case.
                    rowCount = Convert.ToInt32(this.DbInstance.GetParameterValue(cmd, "@RowCount"));
                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message, null, -1);
            }
            catch (System.Exception e)
            {
                this.Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取最新计划
        /// </summary>
        /// <param name="taskTypeID">计划对象</param>
        public DataTable SelectNewTask(string taskTypeID)
        {
            // DATEDIFF gives the days from ModifyDate to today's date (time stripped), so records
            // from the last 3 days, and any dated after today, qualify. For example, a record
            // modified 10 days ago gives 10 and is excluded.
            string sql = @"Select ID From CRM_MyTaskModifyRecord
                            Where TaskTypeID=@TaskTypeID
                            And DATEDIFF(d,[ModifyDate],convert(varchar(10),getdate(),101)) <= 3";
            try
            {
                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(sql))
                {
                    this.DbInstance.AddInParameter(cmd, "TaskTypeID", DbType.String, taskTypeID);
                    // Each row is the ID of one recent modify record. An empty table means the
                    // task has no change within the window.
                    return this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message, null, -1);
            }
            catch (System.Exception e)
            {
                this.Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message, null, -1);
            } 
        }

        public DataTable SelectEmployeeWorkDeatilComment(string creatorTypeId, DateTime startDate, DateTime endDate)
        {
            try
            {
                using (DbCommand cmd = this.DbInstance.GetStoredProcCommand("spCRM_EmployeeWorkDeatil2"))
                {
                    this.DbInstance.AddInParameter(cmd, "@employeeTypeId", DbType.String, creatorTypeId);
                    this.DbInstance.AddInParameter(cmd, "@startdate", DbType.DateTime, startDate);
                    this.DbInstance.AddInParameter(cmd, "@enddate", DbType.DateTime, endDate);
                    this.DbInstance.AddInParameter(cmd, "@includerc", DbType.Int32, 0);
                    this.DbInstance.AddInParameter(cmd, "@includeTask", DbType.Int32, 0);
                    return this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message, null, -1);
            }
            catch (System.Exception e)
            {
                this.Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message, null, -1);
            } 
        }

        public DataTable SelectEmployeeWorkDeatil(string usertypeid,string creatortypeid, string objectType,DateTime startDate, DateTime endDate,bool IsEssenceCRM)
        {
            try
            {
                using (DbCommand cmd = this.DbInstance.GetStoredProcCommand("spCRM_EmployeeWorkDeatil3"))
                {
                    this.DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, usertypeid);
                    this.DbInstance.AddInParameter(cmd, "@CreatorTypeID", DbType.String, creatortypeid);
                    this.DbInstance.AddInParameter(cmd, "@objecttype", DbType.String, objectType);
                    this.DbInstance.AddInParameter(cmd, "@startdate", DbType.DateTime, startDate);
                    this.DbInstance.AddInParameter(cmd, "@enddate", DbType.DateTime, endDate);
                    DbInstance.AddInParameter(cmd, "@IsEssenceCRM", DbType.Boolean, IsEssenceCRM);
                    return this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message, null, -1);
            }
            catch (System.Exception e)
            {
                this.Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message, null, -1);
            } 
        }
        /// <summary>
        /// 批量设置计划的协同人员
        /// </summary>
        public void SetMyTaskCoEmployee(string usertypeid,string taskTypeId,ActionCoEmployeeType employeeType,List<string> employeeTypeIds)
        {
            try
            {
                // Builds the XML list one element per ID, in list order. For ["E1","E2"] the
                // result is <Root><Employee TypeID="E1"/><Employee TypeID="E2"/></Root>. An empty
                // list sends <Root></Root>, and a null list throws before the procedure is called.
                StringBuilder xmlIds = new StringBuilder();
                xmlIds.Append("<Root>");
                foreach (string typeId in employeeTypeIds)
                {
                    xmlIds.AppendFormat("<Employee TypeID=\"{0}\"/>", typeId);
                }
                xmlIds.Append("</Root>");
                using (DbCommand cmd = this.DbInstance.GetStoredProcCommand("spCRM_SetMyTaskCoEmployee"))
                {
                    this.DbInstance.AddInParameter(cmd, "@MyTaskTypeID", DbType.String, taskTypeId);
                    this.DbInstance.AddInParameter(cmd, "@CreatorTypeid", DbType.String, usertypeid);
                    // The enum is sent as its member name, not its number. DelMyTaskCoEmployee and
                    // the select methods compare the Style column with that same name.
                    this.DbInstance.AddInParameter(cmd, "@EmployeeType", DbType.String, employeeType.ToString());
                    this.DbInstance.AddInParameter(cmd, "@NewCoEmployees", DbType.String, xmlIds.ToString());
                    this.DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                this.Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message, null, -1);
            } 
        }
        
        /// <summary>
        /// Removes all co-employees of one kind from a task, and rows of other kinds stay. Style
        /// holds the enum member name, so renaming an enum member would stop existing rows from
        /// matching.
        /// </summary>
        public void DelMyTaskCoEmployee(string taskTypeId,ActionCoEmployeeType employeeType)
        {
            try
            {
                string sql = @"Delete CRM_MyTaskCoEmployee where MyTaskTypeID =@TypeID and Style=@Style";
                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(sql))
                {
                    this.DbInstance.AddInParameter(cmd, "@TypeID", DbType.String, taskTypeId);
                    this.DbInstance.AddInParameter(cmd, "@Style", DbType.String, employeeType.ToString());
                    this.DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                this.Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// Returns the row that links one employee to a task under one kind, with the employee's
        /// name, or null when there is no such row. If several rows match, the one with the lowest
        /// ID is returned, because of ORDER BY a.ID.
        /// </summary>
        public DataRow SelectMyTaskCoEmployee(string mytaskTypeId,ActionCoEmployeeType employeeType,string employeeTypeID)
        {
            try
            {
                string sql = @"SELECT  a.MyTaskTypeID ,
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
                                WHERE   a.Style = @Style AND a.MyTaskTypeID = @MyTaskTypeID and a.EmployeeTypeID=@EmployeeTypeID
                                ORDER BY a.ID ;";
                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(sql))
                {
                    this.DbInstance.AddInParameter(cmd, "@MyTaskTypeID", DbType.String, mytaskTypeId);
                    this.DbInstance.AddInParameter(cmd, "@Style", DbType.String, employeeType.ToString());
                    this.DbInstance.AddInParameter(cmd, "@EmployeeTypeID", DbType.String, employeeTypeID);
                    DataTable dt = this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                    return dt == null || dt.Rows.Count < 1 ? null : dt.Rows[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                this.Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message, null, -1);
            } 
        }

        /// <summary>
        /// Returns all co-employees of one kind on a task in ascending ID order. Names come from a
        /// left join, so a row whose employee is missing from CRM_Employee still appears, with a
        /// null name.
        /// </summary>
        public DataTable SelectMyTaskCoEmployeeList(string mytaskTypeId, ActionCoEmployeeType employeeType)
        {
            try
            {
                string sql = @"SELECT  a.MyTaskTypeID ,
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
                    this.DbInstance.AddInParameter(cmd, "@Style", DbType.String, employeeType.ToString());
                    return this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message, null, -1);
            }
            catch (System.Exception e)
            {
                this.Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message, null, -1);
            } 
        }

        public void UpdateReadState(string mytasktypeid,string employeeid)
        {
            try
            {
                // The isRead=0 condition keeps the first read time: a second call matches no rows
                // and leaves ReadDate unchanged. ReadDate is the database server's clock, not the
                // application's.
                string sqlStr = "UPDATE dbo.CRM_MyTaskCoEmployee SET isRead=1,ReadDate=GETDATE() WHERE MyTaskTypeID=@MyTaskTypeID AND EmployeeTypeID=@EmployeeTypeID AND isRead=0";
                using (DbCommand dbCmd = this.DbInstance.GetSqlStringCommand(sqlStr))
                {
                    this.DbInstance.AddInParameter(dbCmd, "@MyTaskTypeID", DbType.String, mytasktypeid);
                    this.DbInstance.AddInParameter(dbCmd, "@EmployeeTypeID", DbType.String, employeeid);
                    this.DbInstance.ExecuteNonQuery(dbCmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message, null, -1);
            }
            catch (System.Exception e)
            {
                this.Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message, null, -1);
            } 
        }

        public void UpdateCompleteState(string mytasktypeid, string employeeid, ZalvoLio.Model.TaskCompleteStateType state)
        {
            try
            {
                // No state guard here, so every call overwrites FinishDate with the current server
                // time, even when the state has not changed. Only the one employee's link row for
                // this task is touched.
                string sqlStr = "UPDATE dbo.CRM_MyTaskCoEmployee SET coStatus=@coStatus,FinishDate=GETDATE() WHERE MyTaskTypeID=@MyTaskTypeID AND EmployeeTypeID=@EmployeeTypeID";
                using (DbCommand dbCmd = this.DbInstance.GetSqlStringCommand(sqlStr))
                {
                    // The enum is bound as Int32, so its numeric value is stored in coStatus.
                    this.DbInstance.AddInParameter(dbCmd, "@coStatus", DbType.Int32, state);
                    this.DbInstance.AddInParameter(dbCmd, "@MyTaskTypeID", DbType.String, mytasktypeid);
                    this.DbInstance.AddInParameter(dbCmd, "@EmployeeTypeID", DbType.String, employeeid);
                    this.DbInstance.ExecuteNonQuery(dbCmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message, null, -1);
            }
            catch (System.Exception e)
            {
                this.Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message, null, -1);
            } 
        }
        /// <summary>
        /// 获取计划的相关操作，如流转至、完成状态、读写权限
        /// </summary>
        public DataTable SelectActions(string usertypeid, string tasktypeid, bool includeCoRC)
        {
            try
            {
                // Passes the user, the task and includeCoRC unchanged to spCRM_ListTaskAction,
                // applies no defaults, and returns the first result set.
                using (DbCommand cmd = this.DbInstance.GetStoredProcCommand("spCRM_ListTaskAction"))
                {
                    this.DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, usertypeid);
                    this.DbInstance.AddInParameter(cmd, "@TaskTypeID", DbType.String, tasktypeid);
                    this.DbInstance.AddInParameter(cmd, "@includeCoRC", DbType.Boolean, includeCoRC);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                this.Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message, null, -1);
            } 
        }
       /// <summary>
       /// 更新置顶状态
       /// </summary>
        public void UpdateTopMark(string typeid, bool istop)
        {
            try
            {
                // Only IsTop changes. An unknown TypeID updates nothing and raises no error.
                string sql = "UPDATE dbo.CRM_MyTask SET IsTop=@IsTop WHERE TypeID=@TypeID;";
                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(sql))
                {
                    this.DbInstance.AddInParameter(cmd, "@IsTop", DbType.Boolean, istop);
                    this.DbInstance.AddInParameter(cmd, "@TypeID", DbType.String, typeid);
                    this.DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                this.Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message, null, -1);
            } 
        }
        /// <summary>
        /// 获取计划总数
        /// </summary>
        public int SelectMyTaskTotal()
        {
            try
            {
                string sql = @"select count(1) from CRM_MyTask";
                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(sql))
                {
                    // count(1) counts every row of CRM_MyTask with no filter, whatever its flag,
                    // status or creator. ExecuteScalar returns that single value, which is
                    // converted to int.
                    return Convert.ToInt32(this.DbInstance.ExecuteScalar(cmd));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message, null, -1);
            }
            catch (System.Exception e)
            {
                this.Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message, null, -1);
            } 
        }
    }
}
