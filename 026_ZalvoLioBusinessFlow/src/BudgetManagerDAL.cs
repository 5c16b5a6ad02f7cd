/*
 * Stores and loads budgets and budget adjustments in the CRM database through the Enterprise
 * Library data block. Inserts and edits call stored procedures that take all line items as one XML
 * string and report the outcome through the procedure's return value; inserts copy the generated
 * TypeID back onto the passed BudgetInfo only when that value is 0. Detail, item and log reads and
 * both deletes run parameterised SQL text, while the paged lists call stored procedures and write
 * the total row count back into the filter object. Each data method ends in the same handlers:
 * CrmCustomException passes through unchanged, and any other exception is logged and rethrown as
 * ProgramException.
 */
using System;
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using ZalvoLio.Model;
using ZalvoLio.Common;
using System.Data.Common;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Exception;

namespace ZalvoLio.Business.Flow
{
    /// <summary>
    /// Declares no fields, so nothing is kept between calls. Each method builds its own DbCommand
    /// from DbInstance, disposes it in a using block and returns. The methods therefore need no
    /// particular call order, except that a new record's TypeID only exists after an insert has
    /// returned 0.
    /// </summary>
    public class BudgetManagerDAL : CrmDalBase
    {
        #region 构造函数
        /// <summary>
        /// Does no work of its own; the base class's parameterless constructor runs implicitly
        /// before this empty body.
        /// </summary>
        public BudgetManagerDAL()
        { 

        }
        #endregion
        /// <summary>
        /// 增加预算编制数据
        /// </summary>
        /// <returns>0为成功；否则为自定义的类型ID重复返回1</returns>
        public int InsertBudget(BudgetInfo budgetInfo, string itemXml)
        {
            // Everything that can fail, including building the parameters and reading the outputs
            // afterwards, sits inside this try, so every failure goes through the three catch
            // clauses below.
            try
            {
                // The string is a procedure name, not SQL text: GetStoredProcCommand marks the
                // command as a stored-procedure call, and the parameters added below are matched
                // to the procedure's own parameters by name.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_BudgetAdd"))
                {
                    // Every BudgetInfo header field is sent as an input parameter. The Gdjg to Akm
                    // group goes as Boolean and Flag, Nian and Yszt as Int32, so their property
                    // values must convert to those types.
                    DbInstance.AddInParameter(dbCommand, "@Subject", DbType.String, budgetInfo.Subject);
                    DbInstance.AddInParameter(dbCommand, "@Department", DbType.String, budgetInfo.Department);
                    DbInstance.AddInParameter(dbCommand, "@Flag", DbType.Int32, budgetInfo.Flag);
                    DbInstance.AddInParameter(dbCommand, "@Nian", DbType.Int32, budgetInfo.Nian);
                    DbInstance.AddInParameter(dbCommand, "@Yszt", DbType.Int32, budgetInfo.Yszt);
                    DbInstance.AddInParameter(dbCommand, "@ZtDepartmentTypeID", DbType.String, budgetInfo.ZtDepartmentTypeID);
                    DbInstance.AddInParameter(dbCommand, "@ZtEmployeeTypeID", DbType.String, budgetInfo.ZtEmployeeTypeID);
                    DbInstance.AddInParameter(dbCommand, "@Gdjg", DbType.Boolean, budgetInfo.Gdjg);
                    DbInstance.AddInParameter(dbCommand, "@Gdwcjg", DbType.Boolean, budgetInfo.Gdwcjg);
                    DbInstance.AddInParameter(dbCommand, "@Jyjg", DbType.Boolean, budgetInfo.Jyjg);
                    DbInstance.AddInParameter(dbCommand, "@Jyskjg", DbType.Boolean, budgetInfo.Jyskjg);
                    DbInstance.AddInParameter(dbCommand, "@Htjg", DbType.Boolean, budgetInfo.Htjg);
                    DbInstance.AddInParameter(dbCommand, "@Htskjg", DbType.Boolean, budgetInfo.Htskjg);
                    DbInstance.AddInParameter(dbCommand, "@Akm", DbType.Boolean, budgetInfo.Akm);
                    // State enums are not sent as numbers. The DB map classes turn CheckState and
                    // SignState into string codes, the same kind of value SelectLog later compares
                    // against the literal 'Signed'.
                    DbInstance.AddInParameter(dbCommand, "@CheckState", DbType.String, CheckStateTypeDBMap.ToDBString(budgetInfo.CheckState));
                    DbInstance.AddInParameter(dbCommand, "@SignState", DbType.String, SignStateTypeDBMap.ToDBString(budgetInfo.SignState));
                    DbInstance.AddInParameter(dbCommand, "@CreatorTypeID", DbType.String, budgetInfo.CreatorTypeID);
                    // All line items travel in this single XML string, so the budget header and
                    // its items are written in one procedure call. The XML layout is whatever the
                    // caller built and the procedure reads; this method passes it through
                    // untouched.
                    DbInstance.AddInParameter(dbCommand, "@ItemsXML", DbType.String, itemXml);
                    // The 30 matches the varchar(30) that the adjustment delete batch below
                    // declares for a budget TypeID.
                    DbInstance.AddOutParameter(dbCommand, "@TypeID", DbType.String, 30);//如果不指定,在调用存储过程时返回值不正确或跳过最新的返回参数设置
                    // ParameterDirection.ReturnValue is what captures the procedure's RETURN
                    // status. The "@return" name is only the key that GetParameterValue uses to
                    // find it afterwards.
                    DbInstance.AddParameter(dbCommand, "@return", DbType.Int32, ParameterDirection.ReturnValue, string.Empty, DataRowVersion.Original, null);
                    // Output and return parameters are only filled once execution has finished, so
                    // both reads that follow must stay after this call.
                    DbInstance.ExecuteNonQuery(dbCommand);
                    int result = Convert.ToInt32(DbInstance.GetParameterValue(dbCommand, "@return"));
                    // Worked example: a return of 0 copies the generated TypeID onto budgetInfo
                    // and returns 0. A return of 1 leaves budgetInfo.TypeID as it was and hands 1
                    // back for the caller to handle.
                    if (result == 0)
                    {
                        // The caller sees the new key through the same BudgetInfo object it passed
                        // in; ToString turns the boxed output value into the string TypeID.
                        budgetInfo.TypeID = DbInstance.GetParameterValue(dbCommand, "@TypeID").ToString();
                    }
                    return result;
                }
            }
            catch (CrmCustomException)
            {
                // A bare throw keeps the original exception object and stack trace. Clauses are
                // tried in order, so this one must stay ahead of the general Exception clause;
                // otherwise custom exceptions would be logged and wrapped like any other failure.
                throw;
            }
            catch (DbException dbEx)
            {
                // Writes the DATA_ACCESS_ERROR text from UILang.Base, a line break, and then the
                // exception's full ToString, which includes the stack trace.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                // The new ProgramException is built from the message text, null and -1 as given.
                // No reference to dbEx is passed, so the stack trace survives only in the log
                // entry written just above.
                throw new ProgramException(dbEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                // Any other failure, such as a cast or conversion error while reading a parameter
                // value, is logged under the UNKNOWN_ERROR text instead.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                // Callers therefore see ProgramException for both database and other failures;
                // only the log entry tells which clause caught it.
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// Edits an existing budget identified by budgetInfo.TypeID. Department, CheckState,
        /// SignState and CreatorTypeID are not passed; EditorTypeID is passed in their place.
        /// Unlike InsertBudget it reads no output parameter and never changes budgetInfo.
        /// </summary>
        public int UpdateBudget(BudgetInfo budgetInfo, string itemXml)
        {
            try
            {
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_BudgetEdit"))
                {
                    // TypeID is an input here and selects the row to edit, whereas InsertBudget
                    // receives it as an output.
                    DbInstance.AddInParameter(dbCommand, "@TypeID", DbType.String, budgetInfo.TypeID);
                    DbInstance.AddInParameter(dbCommand, "@Subject", DbType.String, budgetInfo.Subject);
                    DbInstance.AddInParameter(dbCommand, "@Flag", DbType.Int32, budgetInfo.Flag);
                    DbInstance.AddInParameter(dbCommand, "@Nian", DbType.Int32, budgetInfo.Nian);
                    DbInstance.AddInParameter(dbCommand, "@Yszt", DbType.Int32, budgetInfo.Yszt);
                    DbInstance.AddInParameter(dbCommand, "@ZtDepartmentTypeID", DbType.String, budgetInfo.ZtDepartmentTypeID);
                    DbInstance.AddInParameter(dbCommand, "@ZtEmployeeTypeID", DbType.String, budgetInfo.ZtEmployeeTypeID);
                    DbInstance.AddInParameter(dbCommand, "@Gdjg", DbType.Boolean, budgetInfo.Gdjg);
                    DbInstance.AddInParameter(dbCommand, "@Gdwcjg", DbType.Boolean, budgetInfo.Gdwcjg);
                    DbInstance.AddInParameter(dbCommand, "@Jyjg", DbType.Boolean, budgetInfo.Jyjg);
                    DbInstance.AddInParameter(dbCommand, "@Jyskjg", DbType.Boolean, budgetInfo.Jyskjg);
                    DbInstance.AddInParameter(dbCommand, "@Htjg", DbType.Boolean, budgetInfo.Htjg);
                    DbInstance.AddInParameter(dbCommand, "@Htskjg", DbType.Boolean, budgetInfo.Htskjg);
                    DbInstance.AddInParameter(dbCommand, "@Akm", DbType.Boolean, budgetInfo.Akm);
                    DbInstance.AddInParameter(dbCommand, "@EditorTypeID", DbType.String, budgetInfo.EditorTypeID);
                    // The items are sent again in full on every edit; this call has no way to send
                    // only the changed lines.
                    DbInstance.AddInParameter(dbCommand, "@ItemsXML", DbType.String, itemXml);
                    // Same return-value capture as the insert; the status code is only readable
                    // after ExecuteNonQuery.
                    DbInstance.AddParameter(dbCommand, "@return", DbType.Int32, ParameterDirection.ReturnValue, string.Empty, DataRowVersion.Original, null);
                    DbInstance.ExecuteNonQuery(dbCommand);
                    // The status code goes straight back to the caller; no code here branches on
                    // it.
                    return Convert.ToInt32(DbInstance.GetParameterValue(dbCommand, "@return"));
                }
            }
            catch (CrmCustomException)
            {
                // Same pass-through rule as in InsertBudget: custom exceptions reach the caller
                // unwrapped.
                throw;
            }
            catch (DbException dbEx)
            {
                // The database exception is logged in full before only its message is carried
                // forward.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                // The wrapped exception's message is the database message text itself, not the
                // UILang text used in the log.
                throw new ProgramException(dbEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                // Catches everything else, including failures building the parameters from
                // budgetInfo.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// 查询匹配的预算编制数据
        /// </summary>
        public DataTable SelectBudgetDetails(string typeId)
        {
            try
            {
                // Left joins keep the budget row even when a creator, editor, Zt department,
                // department or Zt employee key has no match; the name column for that key is then
                // DBNull. CRM_Employee is joined three times and CRM_Department twice under
                // separate aliases, so each key gets its own name column.
                string sql = @"SELECT a.*,cre.[Name] AS [CreatorName] ,ztdept.[Name] AS [ZtDepartmentName],ztem.Name as ZtEmployeeName,ed.Name as EditorName,dept.Name as DepartmentName
	                                FROM [CRM_Budget] AS a
	                                LEFT JOIN [CRM_Employee] AS cre ON A.[CreatorTypeID] = cre.[TypeID]
                                    LEFT JOIN CRM_EMPLOYEE AS ed ON a.EditorTypeID=ed.TypeID
	                                LEFT JOIN [CRM_Department] AS ztdept ON a.[ZtDepartmentTypeID]=ztdept.[TypeID]
                                    LEFT JOIN [CRM_Department] AS dept ON a.[Department]=dept.[TypeID]
                                    LEFT JOIN CRM_EMPLOYEE AS ztem ON a.ZtEmployeeTypeID=ztem.TypeID
	                                WHERE a.TypeID = @TypeID;";
                // GetSqlStringCommand runs the text as SQL; typeId is bound as a parameter value
                // rather than concatenated into the statement.
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "@TypeID", DbType.String, typeId);
                    // The query yields one result set, so Tables[0] is the whole answer. An
                    // unknown typeId gives a table with its columns and no rows, not null.
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                // Pass-through for custom exceptions, as in every method of this class.
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                // The caller receives only the message; the log holds the details.
                throw new ProgramException(dbEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                // Unexpected failures are wrapped the same way as database ones.
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Returns the line items of one budget. Each row gets FeeStyleName from CRM_FeeStyle; the
        /// left join leaves it DBNull when an item's FeeStyleTypeID matches no fee style, and the
        /// item is still returned.
        /// </summary>
        public DataTable SelectBudgetItems(string budgetTypeId)
        {
            try
            {
                string sql = @"SELECT a.*,b.Name AS FeeStyleName
                               FROM    dbo.CRM_BudgetItem AS a
                               LEFT JOIN dbo.CRM_FeeStyle AS b ON a.FeeStyleTypeID=b.TypeID 
                               WHERE a.BudgetTypeID=@BudgetTypeID;";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    // budgetTypeId is the parent budget's TypeID, the same key that
                    // SelectBudgetDetails takes, so the two calls together load a budget header
                    // and its items.
                    DbInstance.AddInParameter(dbCommand, "@BudgetTypeId", DbType.String, budgetTypeId);
                    // A budget with no items gives an empty table rather than null.
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                // Same log-then-wrap handling as the other read methods.
                throw new ProgramException(dbEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                // Unexpected errors are logged under UNKNOWN_ERROR before being wrapped.
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// 删除匹配的预算编制数据
        /// </summary> 
        /// <param name="typeId">编制类型ID</param>
        public void DeleteBudget(string typeId)
        {
            try
            {
                // Four deletes run as one batch in a single round trip: the budget row, its
                // co-employee rows, its items, and every CRM_BudgetAdjust row pointing at it. A
                // typeId that matches nothing affects no rows and raises no error.
                string sql = @"
                        DELETE FROM dbo.CRM_Budget WHERE TypeID=@TypeID;
                        DELETE FROM dbo.CRM_BudgetCoEmployee WHERE BudgetTypeID=@TypeID;
                        DELETE FROM dbo.CRM_BudgetItem WHERE BudgetTypeID=@TypeID;
                        
                        DELETE FROM dbo.CRM_BudgetAdjust WHERE BudgetTypeID = @TypeID --删除编制时，是时删除编制对应的调整及调整日志
                    ";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    // The one bound value serves all four statements, since each refers to the
                    // same @TypeID placeholder.
                    DbInstance.AddInParameter(dbCommand, "TypeID", DbType.String, typeId);
                    // The affected-row count is discarded, so callers cannot tell from this method
                    // whether anything was deleted.
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                // A failure in any statement of the batch surfaces here as a DbException and is
                // wrapped.
                throw new ProgramException(dbEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                // Unexpected errors are logged and wrapped like the rest.
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// 获取我的预算编制数据列表
        /// </summary>
        public DataTable SelectMyBudgetList(BudgetSearchFilter filter)
        {
            try
            {
                // The four budget list methods share one shape: filter values in, one page of rows
                // out, and the total count written back to filter as a side effect.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_BudgetListMine"))
                {
                    // Flag and Nian are sent as plain Int32 values from the filter with no check
                    // here; the procedure decides how they narrow the list.
                    DbInstance.AddInParameter(dbCommand, "@Flag", DbType.Int32, filter.Flag);
                    DbInstance.AddInParameter(dbCommand, "@Nian", DbType.Int32, filter.Nian);
                    DbInstance.AddInParameter(dbCommand, "@currentTypeID", DbType.String, filter.CurrentUserTypeID);
                    // An unset CheckState or SignState is sent as an empty string, not as DBNull;
                    // a set one goes through the same DB map as on insert.
                    DbInstance.AddInParameter(dbCommand, "@chvStatus", DbType.String, filter.CheckState.HasValue ? CheckStateTypeDBMap.ToDBString(filter.CheckState.Value) : "");
                    DbInstance.AddInParameter(dbCommand, "@chvSignState", DbType.String, filter.SignState.HasValue ? SignStateTypeDBMap.ToDBString(filter.SignState.Value) : "");
                    // The Zt department and employee keys are passed through as given, including
                    // null.
                    DbInstance.AddInParameter(dbCommand, "@ZtDepartmentTypeID", DbType.String, filter.ZtDepartmentTypeID);
                    DbInstance.AddInParameter(dbCommand, "@ZtEmployeeTypeID", DbType.String, filter.ZtEmployeeTypeID);
                    // PageIndex and PageSize are passed straight through; which page numbering
                    // applies is decided by the procedure.
                    DbInstance.AddInParameter(dbCommand, "@pageIndex", DbType.Int32, filter.PageIndex);
                    DbInstance.AddInParameter(dbCommand, "@pageSize", DbType.Int32, filter.PageSize);
                    // Size 4 is the byte width of an Int32.
                    DbInstance.AddOutParameter(dbCommand, "@TotalCount", System.Data.DbType.Int32, 4);
                    // ExecuteDataSet reads all result sets before the output parameter is read
                    // below, so @TotalCount is filled by the time it is needed.
                    DataTable result = DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    // Worked example: with 45 matching records and a page size of 20, the first
                    // page returns 20 rows and TotalCount becomes 45 from the output. A page that
                    // comes back with no rows sets TotalCount to 0 without reading the output at
                    // all.
                    if (result != null && result.Rows.Count > 0)
                    {
                        // A direct unboxing cast works only when the output holds a boxed int. A
                        // DBNull value throws InvalidCastException, which the general handler logs
                        // and wraps.
                        filter.TotalCount = (int)DbInstance.GetParameterValue(dbCommand, "@TotalCount");
                    }
                    else
                    {
                        filter.TotalCount = 0;
                    }
                    // filter is changed in place, so callers read TotalCount from the same object
                    // after the call returns.
                    return result;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                // Database failures while paging are wrapped like any other.
                throw new ProgramException(dbEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                // A failed TotalCount cast ends up here.
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// 获取待我审批数据列表
        /// </summary>
        public DataTable SelectCheckBudgetList(BudgetSearchFilter filter)
        {
            try
            {
                // Lists budgets waiting for a checker. Here chvStatus carries a CheckActionType
                // rather than a CheckState, and CheckorTypeID is sent alongside CurrentUserTypeID.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_BudgetListCheck"))
                {
                    DbInstance.AddInParameter(dbCommand, "@Flag", DbType.Int32, filter.Flag);
                    DbInstance.AddInParameter(dbCommand, "@Nian", DbType.Int32, filter.Nian);
                    // A CheckActionType has its own DB map; an unset action is sent as an empty
                    // string.
                    DbInstance.AddInParameter(dbCommand, "chvStatus", DbType.String, filter.CheckActionType.HasValue ? CheckActionTypeDBMap.ToDBString(filter.CheckActionType.Value) : "");
                    // CheckorTypeID comes from its own filter property, separate from
                    // CurrentUserTypeID.
                    DbInstance.AddInParameter(dbCommand, "CheckorTypeID", DbType.String, filter.CheckorTypeID);
                    DbInstance.AddInParameter(dbCommand, "chvSignState", DbType.String, filter.SignState.HasValue ? SignStateTypeDBMap.ToDBString(filter.SignState.Value) : "");
                    DbInstance.AddInParameter(dbCommand, "@ZtDepartmentTypeID", DbType.String, filter.ZtDepartmentTypeID);
                    DbInstance.AddInParameter(dbCommand, "@ZtEmployeeTypeID", DbType.String, filter.ZtEmployeeTypeID);
                    DbInstance.AddInParameter(dbCommand, "@currentTypeID", DbType.String, filter.CurrentUserTypeID);
                    DbInstance.AddInParameter(dbCommand, "@pageIndex", DbType.Int32, filter.PageIndex);
                    DbInstance.AddInParameter(dbCommand, "@pageSize", DbType.Int32, filter.PageSize);
                    DbInstance.AddOutParameter(dbCommand, "@TotalCount", System.Data.DbType.Int32, 4);
                    // Same paging and TotalCount handling as SelectMyBudgetList.
                    DataTable result = DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    if (result != null && result.Rows.Count > 0)
                    {
                        // Read only when the page holds rows, with the same unboxing cast.
                        filter.TotalCount = (int)DbInstance.GetParameterValue(dbCommand, "@TotalCount");
                    }
                    else
                    {
                        filter.TotalCount = 0;
                    }
                    // The caller gets the page of rows; the total travels back in filter.
                    return result;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                // Same wrapping as the other list methods.
                throw new ProgramException(dbEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                // Unexpected errors are logged under UNKNOWN_ERROR.
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// 获取待我收取数据列表
        /// </summary>
        public DataTable SelectBudgetReceiveList(BudgetSearchFilter filter)
        {
            try
            {
                // Lists budgets waiting to be signed for. The arrangement is the reverse of the
                // check list: chvStatus carries a SignActionType and the check state moves to
                // chvCheckState, while SignorTypeID names whose queue is read.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_BudgetListSign"))
                {
                    DbInstance.AddInParameter(dbCommand, "@Flag", DbType.Int32, filter.Flag);
                    DbInstance.AddInParameter(dbCommand, "@Nian", DbType.Int32, filter.Nian);
                    // An unset SignActionType is sent as an empty string.
                    DbInstance.AddInParameter(dbCommand, "chvStatus", DbType.String, filter.SignActionType.HasValue ? SignActionTypeDBMap.ToDBString(filter.SignActionType.Value) : "");
                    DbInstance.AddInParameter(dbCommand, "SignorTypeID", DbType.String, filter.SignorTypeID);
                    // Check state is optional here and goes through the same CheckState map as on
                    // insert.
                    DbInstance.AddInParameter(dbCommand, "chvCheckState", DbType.String, filter.CheckState.HasValue ? CheckStateTypeDBMap.ToDBString(filter.CheckState.Value) : "");
                    DbInstance.AddInParameter(dbCommand, "@ZtDepartmentTypeID", DbType.String, filter.ZtDepartmentTypeID);
                    DbInstance.AddInParameter(dbCommand, "@ZtEmployeeTypeID", DbType.String, filter.ZtEmployeeTypeID);
                    DbInstance.AddInParameter(dbCommand, "@currentTypeID", DbType.String, filter.CurrentUserTypeID);
                    DbInstance.AddInParameter(dbCommand, "@pageIndex", DbType.Int32, filter.PageIndex);
                    DbInstance.AddInParameter(dbCommand, "@pageSize", DbType.Int32, filter.PageSize);
                    DbInstance.AddOutParameter(dbCommand, "@TotalCount", System.Data.DbType.Int32, 4);
                    // Same page fetch and TotalCount logic as the other lists.
                    DataTable result = DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    if (result != null && result.Rows.Count > 0)
                    {
                        filter.TotalCount = (int)DbInstance.GetParameterValue(dbCommand, "@TotalCount");
                    }
                    else
                    {
                        filter.TotalCount = 0;
                    }
                    // filter now holds the total for this query.
                    return result;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                // Wrapped with the database message, as elsewhere.
                throw new ProgramException(dbEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                // Unexpected errors follow the same path.
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// 获取所有预算编制数据列表
        /// </summary>
        public DataTable SelectAllBudgetList(BudgetSearchFilter filter)
        {
            try
            {
                // Takes the same filter values as the "mine" list (Flag, Nian, check and sign
                // state, Zt keys, paging) but calls the procedure for all budgets.
                // CurrentUserTypeID is still sent; how it narrows the rows is up to the procedure.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_BudgetListAll"))
                {
                    DbInstance.AddInParameter(dbCommand, "@Flag", DbType.Int32, filter.Flag);
                    DbInstance.AddInParameter(dbCommand, "@Nian", DbType.Int32, filter.Nian);
                    // Both states are optional and sent as empty strings when unset.
                    DbInstance.AddInParameter(dbCommand, "chvStatus", DbType.String, filter.CheckState.HasValue ? CheckStateTypeDBMap.ToDBString(filter.CheckState.Value) : "");
                    DbInstance.AddInParameter(dbCommand, "chvSignState", DbType.String, filter.SignState.HasValue ? SignStateTypeDBMap.ToDBString(filter.SignState.Value) : "");
                    DbInstance.AddInParameter(dbCommand, "currentTypeID", DbType.String, filter.CurrentUserTypeID);
                    DbInstance.AddInParameter(dbCommand, "@ZtDepartmentTypeID", DbType.String, filter.ZtDepartmentTypeID);
                    DbInstance.AddInParameter(dbCommand, "@ZtEmployeeTypeID", DbType.String, filter.ZtEmployeeTypeID);
                    DbInstance.AddInParameter(dbCommand, "@pageIndex", DbType.Int32, filter.PageIndex);
                    DbInstance.AddInParameter(dbCommand, "@pageSize", DbType.Int32, filter.PageSize);
                    DbInstance.AddOutParameter(dbCommand, "@TotalCount", System.Data.DbType.Int32, 4);
                    // Same page fetch and TotalCount handling as the other three budget lists.
                    DataTable result = DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    if (result != null && result.Rows.Count > 0)
                    {
                        filter.TotalCount = (int)DbInstance.GetParameterValue(dbCommand, "@TotalCount");
                    }
                    else
                    {
                        filter.TotalCount = 0;
                    }
                    // Returns the page; the total count is on filter.
                    return result;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                // Wrapped like the other list methods.
                throw new ProgramException(dbEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                // Unexpected errors are logged under UNKNOWN_ERROR.
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Builds a budget's change history from its adjustment rows. Only rows whose CheckState is
        /// the literal 'Signed' are returned, each with its creator's name added by a left join.
        /// </summary>
        public DataTable SelectLog(string typeId)
        {
            try
            {
                // ID is the tie-breaker after LastCheckedDate, so adjustments that share a date
                // still come back in a fixed order.
                string sql = @"
                            SELECT a.*,empc.Name AS CreatorName FROM dbo.CRM_BudgetAdjust AS a 
                            LEFT JOIN dbo.CRM_Employee AS empc ON a.CreatorTypeID = empc.TypeID
                            WHERE a.BudgetTypeID=@TypeID AND a.CheckState='Signed' 
                            ORDER BY a.LastCheckedDate,a.ID ASC   --按最后审批通过的时间排序日志
                            ";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "@TypeID", DbType.String, typeId);
                    // A budget with no signed adjustments gives an empty table.
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                // Same log-then-wrap handling as the other reads.
                throw new ProgramException(dbEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                // Unexpected errors are logged and wrapped.
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// 增加预算调整数据
        /// </summary>
        /// <returns>0为成功；否则为自定义的类型ID重复返回1</returns>
        public int InsertBudgetAdjust(BudgetInfo budgetAdjustInfo, string itemXml)
        {
            try
            {
                // Same flow as InsertBudget with two extra inputs: ParentTypeID ties the
                // adjustment to a budget, and Remark. A 0 return writes the generated adjustment
                // TypeID onto budgetAdjustInfo; any other code leaves it untouched.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_BudgetAdjustAdd"))
                {
                    // The parent budget key taken from budgetAdjustInfo; the adjustment reuses the
                    // BudgetInfo type for its data.
                    DbInstance.AddInParameter(dbCommand, "@ParentTypeID", DbType.String, budgetAdjustInfo.ParentTypeID);
                    DbInstance.AddInParameter(dbCommand, "@Subject", DbType.String, budgetAdjustInfo.Subject);
                    DbInstance.AddInParameter(dbCommand, "@Department", DbType.String, budgetAdjustInfo.Department);
                    DbInstance.AddInParameter(dbCommand, "@Flag", DbType.Int32, budgetAdjustInfo.Flag);
                    DbInstance.AddInParameter(dbCommand, "@Nian", DbType.Int32, budgetAdjustInfo.Nian);
                    DbInstance.AddInParameter(dbCommand, "@Yszt", DbType.Int32, budgetAdjustInfo.Yszt);
                    DbInstance.AddInParameter(dbCommand, "@ZtDepartmentTypeID", DbType.String, budgetAdjustInfo.ZtDepartmentTypeID);
                    DbInstance.AddInParameter(dbCommand, "@ZtEmployeeTypeID", DbType.String, budgetAdjustInfo.ZtEmployeeTypeID);
                    DbInstance.AddInParameter(dbCommand, "@Gdjg", DbType.Boolean, budgetAdjustInfo.Gdjg);
                    DbInstance.AddInParameter(dbCommand, "@Gdwcjg", DbType.Boolean, budgetAdjustInfo.Gdwcjg);
                    DbInstance.AddInParameter(dbCommand, "@Jyjg", DbType.Boolean, budgetAdjustInfo.Jyjg);
                    DbInstance.AddInParameter(dbCommand, "@Jyskjg", DbType.Boolean, budgetAdjustInfo.Jyskjg);
                    DbInstance.AddInParameter(dbCommand, "@Htjg", DbType.Boolean, budgetAdjustInfo.Htjg);
                    DbInstance.AddInParameter(dbCommand, "@Htskjg", DbType.Boolean, budgetAdjustInfo.Htskjg);
                    DbInstance.AddInParameter(dbCommand, "@Akm", DbType.Boolean, budgetAdjustInfo.Akm);
                    // States go through the same DB maps as for a budget, so SelectLog's 'Signed'
                    // comparison applies to these stored values.
                    DbInstance.AddInParameter(dbCommand, "@CheckState", DbType.String, CheckStateTypeDBMap.ToDBString(budgetAdjustInfo.CheckState));
                    DbInstance.AddInParameter(dbCommand, "@SignState", DbType.String, SignStateTypeDBMap.ToDBString(budgetAdjustInfo.SignState));
                    // Remark is the only header field here that InsertBudget does not send.
                    DbInstance.AddInParameter(dbCommand, "@Remark", DbType.String, budgetAdjustInfo.Remark);
                    DbInstance.AddInParameter(dbCommand, "@CreatorTypeID", DbType.String, budgetAdjustInfo.CreatorTypeID);
                    DbInstance.AddInParameter(dbCommand, "@ItemsXML", DbType.String, itemXml);
                    // A new adjustment gets its own TypeID from the procedure; it does not reuse
                    // the parent's key.
                    DbInstance.AddOutParameter(dbCommand, "@TypeID", DbType.String, 30);//如果不指定,在调用存储过程时返回值不正确或跳过最新的返回参数设置
                    DbInstance.AddParameter(dbCommand, "@return", DbType.Int32, ParameterDirection.ReturnValue, string.Empty, DataRowVersion.Original, null);
                    DbInstance.ExecuteNonQuery(dbCommand);
                    // Read after ExecuteNonQuery, as with the budget insert.
                    int result = Convert.ToInt32(DbInstance.GetParameterValue(dbCommand, "@return"));
                    // Example: a return of 1 leaves budgetAdjustInfo.TypeID unchanged and 1 is
                    // returned; only 0 copies the new key.
                    if (result == 0)
                    {
                        budgetAdjustInfo.TypeID = DbInstance.GetParameterValue(dbCommand, "@TypeID").ToString();
                    }
                    // The status code goes back unchanged for the caller to act on.
                    return result;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                // Wrapped with the database message.
                throw new ProgramException(dbEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                // Unexpected errors follow the same path.
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// 编辑预算调整
        /// </summary>
        public int UpdateBudgetAdjust(BudgetInfo budgetAdjustInfo, string itemXml)
        {
            try
            {
                // Only TypeID, EditorTypeID, Remark and the items XML are sent. This call passes
                // no other values from budgetAdjustInfo, such as Subject, Flag, Nian or the Zt
                // keys.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_BudgetAdjustEdit"))
                {
                    DbInstance.AddInParameter(dbCommand, "@TypeID", DbType.String, budgetAdjustInfo.TypeID);
                    DbInstance.AddInParameter(dbCommand, "@EditorTypeID", DbType.String, budgetAdjustInfo.EditorTypeID);
                    DbInstance.AddInParameter(dbCommand, "@Remark", DbType.String, budgetAdjustInfo.Remark);
                    // The adjustment's items are replaced through this XML in the same call.
                    DbInstance.AddInParameter(dbCommand, "@ItemsXML", DbType.String, itemXml);
                    DbInstance.AddParameter(dbCommand, "@return", DbType.Int32, ParameterDirection.ReturnValue, string.Empty, DataRowVersion.Original, null);
                    DbInstance.ExecuteNonQuery(dbCommand);
                    // The procedure's status code is returned as is; budgetAdjustInfo is not
                    // changed.
                    return Convert.ToInt32(DbInstance.GetParameterValue(dbCommand, "@return"));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                // Same wrapping as UpdateBudget.
                throw new ProgramException(dbEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                // Unexpected errors are logged and wrapped.
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// 查询匹配的预算调整数据
        /// </summary>
        public DataTable SelectBudgetAdjustDetails(string typeId)
        {
            try
            {
                // Same joins and added name columns as SelectBudgetDetails, but read from
                // CRM_BudgetAdjust, so both detail results carry the same name columns.
                string sql = @"SELECT a.*,cre.[Name] AS [CreatorName] ,ztdept.[Name] AS [ZtDepartmentName],ztem.Name as ZtEmployeeName,ed.Name as EditorName,dept.Name as DepartmentName
	                                FROM [CRM_BudgetAdjust] AS a
	                                LEFT JOIN [CRM_Employee] AS cre ON A.[CreatorTypeID] = cre.[TypeID]
                                    LEFT JOIN CRM_EMPLOYEE AS ed ON a.EditorTypeID=ed.TypeID
	                                LEFT JOIN [CRM_Department] AS ztdept ON a.[ZtDepartmentTypeID]=ztdept.[TypeID]
                                    LEFT JOIN [CRM_Department] AS dept ON a.[Department]=dept.[TypeID]
                                    LEFT JOIN CRM_EMPLOYEE AS ztem ON a.ZtEmployeeTypeID=ztem.TypeID
	                                WHERE a.TypeID = @TypeID;";
                // typeId is the adjustment's own TypeID, not its parent budget's.
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "@TypeID", DbType.String, typeId);
                    // An unknown typeId gives an empty table.
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                // Same log-then-wrap handling as the budget detail read.
                throw new ProgramException(dbEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                // Unexpected errors are logged under UNKNOWN_ERROR.
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// 查询一个预算调整的详细
        /// </summary>
        public DataTable SelectBudgetAdjustItems(string budgetAdjustTypeId)
        {
            try
            {
                // Same shape as SelectBudgetItems, read from CRM_BudgetAdjustItem and keyed by the
                // adjustment TypeID; FeeStyleName is DBNull when no fee style matches.
                string sql = @"SELECT a.*,b.Name AS FeeStyleName
                               FROM    dbo.CRM_BudgetAdjustItem AS a
                               LEFT JOIN dbo.CRM_FeeStyle AS b ON a.FeeStyleTypeID=b.TypeID 
                               WHERE a.BudgetAdjustTypeID=@BudgetAdjustTypeID;";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "@BudgetAdjustTypeId", DbType.String, budgetAdjustTypeId);
                    // An adjustment without items gives an empty table.
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                // Wrapped like the other reads.
                throw new ProgramException(dbEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                // Unexpected errors follow the same path.
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// 删除匹配的预算调整数据
        /// </summary> 
        /// <param name="typeId">调整类型ID</param>
        public void DeleteBudgetAdjust(string typeId)
        {
            try
            {
                // The parent BudgetTypeID is looked up before anything is deleted; after the
                // delete the lookup would find no row. The batch then removes the adjustment, its
                // co-employees and its items. Finally, if no adjustment of that budget with
                // HasFirstLog = 0 remains, the HasFirstLog = 1 rows are deleted too.
                string sql = @"
                        DECLARE @BudgetTypeID varchar(30)
                        SELECT @BudgetTypeID=BudgetTypeID FROM dbo.CRM_BudgetAdjust WHERE TypeID=@TypeID

                        DELETE FROM dbo.CRM_BudgetAdjust WHERE TypeID=@TypeID;
                        DELETE FROM dbo.CRM_BudgetAdjustCoEmployee WHERE BudgetAdjustTypeID=@TypeID;
                        DELETE FROM dbo.CRM_BudgetAdjustItem WHERE BudgetAdjustTypeID=@TypeID;

                        IF NOT EXISTS(SELECT 1 FROM dbo.CRM_BudgetAdjust WHERE BudgetTypeID=@BudgetTypeID AND HasFirstLog = 0)--除了初始日志记录外，其它没有记录时，要删除初始记录
                        BEGIN
	                        DELETE FROM dbo.CRM_BudgetAdjust WHERE BudgetTypeID=@BudgetTypeID AND HasFirstLog = 1
                        END
                    ";
                // Worked example: a budget with one initial row (HasFirstLog 1) and adjustments A1
                // and A2 (HasFirstLog 0). Deleting A1 keeps the initial row because A2 remains;
                // deleting A2 afterwards removes it. For an unknown typeId, @BudgetTypeID stays
                // NULL, and under standard NULL comparison neither the EXISTS check nor the final
                // delete matches any row.
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    // One bound value feeds the lookup and all the deletes.
                    DbInstance.AddInParameter(dbCommand, "TypeID", DbType.String, typeId);
                    // The affected-row count is discarded, as in DeleteBudget.
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                // A failure anywhere in the batch is wrapped here.
                throw new ProgramException(dbEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                // Unexpected errors are logged and wrapped.
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// 获取我的预算调整数据列表
        /// </summary>
        public DataTable SelectMyBudgetAdjustList(BudgetSearchFilter filter)
        {
            try
            {
                // Mirrors SelectMyBudgetList with the same parameters and TotalCount handling, but
                // lists adjustments through the adjustment procedure.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_BudgetAdjustListMine"))
                {
                    DbInstance.AddInParameter(dbCommand, "@Flag", DbType.Int32, filter.Flag);
                    DbInstance.AddInParameter(dbCommand, "@Nian", DbType.Int32, filter.Nian);
                    DbInstance.AddInParameter(dbCommand, "@currentTypeID", DbType.String, filter.CurrentUserTypeID);
                    // Unset states are sent as empty strings, as in the budget lists.
                    DbInstance.AddInParameter(dbCommand, "@chvStatus", DbType.String, filter.CheckState.HasValue ? CheckStateTypeDBMap.ToDBString(filter.CheckState.Value) : "");
                    DbInstance.AddInParameter(dbCommand, "@chvSignState", DbType.String, filter.SignState.HasValue ? SignStateTypeDBMap.ToDBString(filter.SignState.Value) : "");
                    DbInstance.AddInParameter(dbCommand, "@ZtDepartmentTypeID", DbType.String, filter.ZtDepartmentTypeID);
                    DbInstance.AddInParameter(dbCommand, "@ZtEmployeeTypeID", DbType.String, filter.ZtEmployeeTypeID);
                    DbInstance.AddInParameter(dbCommand, "@pageIndex", DbType.Int32, filter.PageIndex);
                    DbInstance.AddInParameter(dbCommand, "@pageSize", DbType.Int32, filter.PageSize);
                    DbInstance.AddOutParameter(dbCommand, "@TotalCount", System.Data.DbType.Int32, 4);
                    // Fetches the page; the total is taken below only when rows came back.
                    DataTable result = DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    if (result != null && result.Rows.Count > 0)
                    {
                        // Same unboxing cast as the budget lists; a DBNull output throws and is
                        // wrapped.
                        filter.TotalCount = (int)DbInstance.GetParameterValue(dbCommand, "@TotalCount");
                    }
                    else
                    {
                        filter.TotalCount = 0;
                    }
                    // filter carries TotalCount back to the caller.
                    return result;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                // Same wrapping as the other list methods.
                throw new ProgramException(dbEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                // Unexpected errors are logged under UNKNOWN_ERROR.
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// 获取待我审批数据列表
        /// </summary>
        public DataTable SelectCheckBudgetAdjustList(BudgetSearchFilter filter)
        {
            try
            {
                // Mirrors SelectCheckBudgetList for adjustments: chvStatus holds a CheckActionType
                // and CheckorTypeID names the checker.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_BudgetAdjustListCheck"))
                {
                    DbInstance.AddInParameter(dbCommand, "@Flag", DbType.Int32, filter.Flag);
                    DbInstance.AddInParameter(dbCommand, "@Nian", DbType.Int32, filter.Nian);
                    DbInstance.AddInParameter(dbCommand, "chvStatus", DbType.String, filter.CheckActionType.HasValue ? CheckActionTypeDBMap.ToDBString(filter.CheckActionType.Value) : "");
                    DbInstance.AddInParameter(dbCommand, "CheckorTypeID", DbType.String, filter.CheckorTypeID);
                    DbInstance.AddInParameter(dbCommand, "chvSignState", DbType.String, filter.SignState.HasValue ? SignStateTypeDBMap.ToDBString(filter.SignState.Value) : "");
                    DbInstance.AddInParameter(dbCommand, "@ZtDepartmentTypeID", DbType.String, filter.ZtDepartmentTypeID);
                    DbInstance.AddInParameter(dbCommand, "@ZtEmployeeTypeID", DbType.String, filter.ZtEmployeeTypeID);
                    DbInstance.AddInParameter(dbCommand, "@currentTypeID", DbType.String, filter.CurrentUserTypeID);
                    DbInstance.AddInParameter(dbCommand, "@pageIndex", DbType.Int32, filter.PageIndex);
                    DbInstance.AddInParameter(dbCommand, "@pageSize", DbType.Int32, filter.PageSize);
                    DbInstance.AddOutParameter(dbCommand, "@TotalCount", System.Data.DbType.Int32, 4);
                    // Same page fetch and TotalCount rule as the other lists.
                    DataTable result = DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    if (result != null && result.Rows.Count > 0)
                    {
                        filter.TotalCount = (int)DbInstance.GetParameterValue(dbCommand, "@TotalCount");
                    }
                    else
                    {
                        filter.TotalCount = 0;
                    }
                    // Returns the page; the total is on filter.
                    return result;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                // Wrapped with the database message.
                throw new ProgramException(dbEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                // Unexpected errors follow the same path.
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// 获取待我收取数据列表
        /// </summary>
        public DataTable SelectBudgetAdjustReceiveList(BudgetSearchFilter filter)
        {
            try
            {
                // Mirrors SelectBudgetReceiveList for adjustments: chvStatus holds a
                // SignActionType, the check state goes in chvCheckState and SignorTypeID names the
                // signer.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_BudgetAdjustListSign"))
                {
                    DbInstance.AddInParameter(dbCommand, "@Flag", DbType.Int32, filter.Flag);
                    DbInstance.AddInParameter(dbCommand, "@Nian", DbType.Int32, filter.Nian);
                    DbInstance.AddInParameter(dbCommand, "chvStatus", DbType.String, filter.SignActionType.HasValue ? SignActionTypeDBMap.ToDBString(filter.SignActionType.Value) : "");
                    DbInstance.AddInParameter(dbCommand, "SignorTypeID", DbType.String, filter.SignorTypeID);
                    DbInstance.AddInParameter(dbCommand, "chvCheckState", DbType.String, filter.CheckState.HasValue ? CheckStateTypeDBMap.ToDBString(filter.CheckState.Value) : "");
                    DbInstance.AddInParameter(dbCommand, "@ZtDepartmentTypeID", DbType.String, filter.ZtDepartmentTypeID);
                    DbInstance.AddInParameter(dbCommand, "@ZtEmployeeTypeID", DbType.String, filter.ZtEmployeeTypeID);
                    DbInstance.AddInParameter(dbCommand, "@currentTypeID", DbType.String, filter.CurrentUserTypeID);
                    DbInstance.AddInParameter(dbCommand, "@pageIndex", DbType.Int32, filter.PageIndex);
                    DbInstance.AddInParameter(dbCommand, "@pageSize", DbType.Int32, filter.PageSize);
                    DbInstance.AddOutParameter(dbCommand, "@TotalCount", System.Data.DbType.Int32, 4);
                    // Same page fetch and TotalCount handling.
                    DataTable result = DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    if (result != null && result.Rows.Count > 0)
                    {
                        filter.TotalCount = (int)DbInstance.GetParameterValue(dbCommand, "@TotalCount");
                    }
                    else
                    {
                        filter.TotalCount = 0;
                    }
                    // filter now holds the total for this query.
                    return result;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                // Wrapped like the other lists.
                throw new ProgramException(dbEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                // Unexpected errors are logged and wrapped.
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// 获取所有预算调整数据列表
        /// </summary>
        public DataTable SelectAllBudgetAdjustList(BudgetSearchFilter filter)
        {
            try
            {
                // Mirrors SelectAllBudgetList for adjustments, with the same filter values and
                // paging.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_BudgetAdjustListAll"))
                {
                    DbInstance.AddInParameter(dbCommand, "@Flag", DbType.Int32, filter.Flag);
                    DbInstance.AddInParameter(dbCommand, "@Nian", DbType.Int32, filter.Nian);
                    DbInstance.AddInParameter(dbCommand, "chvStatus", DbType.String, filter.CheckState.HasValue ? CheckStateTypeDBMap.ToDBString(filter.CheckState.Value) : "");
                    DbInstance.AddInParameter(dbCommand, "chvSignState", DbType.String, filter.SignState.HasValue ? SignStateTypeDBMap.ToDBString(filter.SignState.Value) : "");
                    DbInstance.AddInParameter(dbCommand, "currentTypeID", DbType.String, filter.CurrentUserTypeID);
                    DbInstance.AddInParameter(dbCommand, "@ZtDepartmentTypeID", DbType.String, filter.ZtDepartmentTypeID);
                    DbInstance.AddInParameter(dbCommand, "@ZtEmployeeTypeID", DbType.String, filter.ZtEmployeeTypeID);
                    DbInstance.AddInParameter(dbCommand, "@pageIndex", DbType.Int32, filter.PageIndex);
                    DbInstance.AddInParameter(dbCommand, "@pageSize", DbType.Int32, filter.PageSize);
                    DbInstance.AddOutParameter(dbCommand, "@TotalCount", System.Data.DbType.Int32, 4);
                    // Same page fetch and TotalCount rule as every other list here.
                    DataTable result = DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    if (result != null && result.Rows.Count > 0)
                    {
                        filter.TotalCount = (int)DbInstance.GetParameterValue(dbCommand, "@TotalCount");
                    }
                    else
                    {
                        filter.TotalCount = 0;
                    }
                    // Returns the page; the total is on filter.
                    return result;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                // Wrapped with the database message.
                throw new ProgramException(dbEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                // Unexpected errors follow the same path.
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        //预算执行查询
        public DataTable SelectBudgetExecute(string typeId)
        {
            try
            {
                // Runs the execution procedure for one budget TypeID and returns its first result
                // set; the rest of the data set, including any further result sets, is not
                // returned.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_BudgetExecute"))
                {
                    // typeId is the budget's TypeID, the same key used by SelectBudgetDetails.
                    DbInstance.AddInParameter(dbCommand, "@TypeID", DbType.String, typeId);
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                // Database errors are wrapped like every other method's.
                throw new ProgramException(dbEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                // The last handler of the class, with the same log-then-wrap behaviour as all the
                // others.
                throw new ProgramException(ex.Message, null, -1);
            }
        }
    }
}
