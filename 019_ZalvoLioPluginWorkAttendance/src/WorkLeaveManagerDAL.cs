/*
 * Reads and writes leave requests and related attendance settings through the database connection
 * that CrmDalBase provides as DbInstance. Each method builds a command from a stored procedure or
 * SQL text, binds its parameters, runs it and disposes the command in a using block, so no command
 * or reader outlives the call. The four list methods share one shape: they take a filter, return
 * the first result set as a DataTable, and write the procedure's TotalCount output back into
 * filter.TotalCount, so paging callers read that property after the call returns. All methods
 * share one error policy: CrmCustomException passes through untouched, while database and other
 * exceptions are logged and rethrown as ProgramException.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.Common;
using System.Data.SqlClient;
using ZalvoLio.Common;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Util;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness;
using ZalvoLio.Plugin.WorkAttendance;
using Microsoft.Practices.EnterpriseLibrary.Data;
using ZalvoLio.Common.Exception;

namespace ZalvoLio.Plugin.WorkAttendance
{
    /// <summary>
    /// The class declares no fields, so an instance carries no state between calls beyond the
    /// DbInstance it inherits, and each method can be called on its own in any order.
    /// </summary>
    public class WorkLeaveManagerDAL : CrmDalBase
    {
        //我发起的请假
        public DataTable GetListMine(WorkLeaveFileter filter)
        {
            // The catch order is required: DbException derives from Exception, so a DbException
            // handler placed after the Exception handler would not compile. CrmCustomException is
            // listed first so it escapes with its own message instead of being logged and wrapped.
            try
            {
                using (DbCommand command = DbInstance
                    .GetStoredProcCommand("spCRM_WorkLeaveListMine"))
                {
                    // Parameters here are added without an "@" prefix, yet the output value is
                    // read back below as "@TotalCount"; both spellings must resolve to the same
                    // parameter, so keep the added name and the read name paired if either is
                    // renamed.
                    DbInstance.AddInParameter(command,
                        "WorkLeaveStartTime", DbType.DateTime, filter.WorkLeaveStartTime);
                    DbInstance.AddInParameter(command, "WorkLeaveEndTime", DbType.DateTime, filter.WorkLeaveEndTime);
                    // A null CheckState is sent as an empty string rather than DBNull, so the
                    // procedure receives '' whenever no state was chosen; a set value is first
                    // turned into its database text by CheckStateTypeDBMap.
                    DbInstance.AddInParameter(command, "CheckState", DbType.String, filter.CheckState != null ? CheckStateTypeDBMap.ToDBString(filter.CheckState.Value) : "");
                    DbInstance.AddInParameter(command, "SignState", DbType.String, filter.SignState != null ? SignStateTypeDBMap.ToDBString(filter.SignState.Value) : "");
                    DbInstance.AddInParameter(command, "LeaveType", DbType.Int32, filter.LeaveType);
                    DbInstance.AddInParameter(command, "CreateTypeId", DbType.String, filter.CreateTypeID);
                    // PageSize and PageNo come from filter.PageSize and filter.PageIndex; paging
                    // is done by the procedure, so this method returns only the rows of the
                    // requested page.
                    DbInstance.AddInParameter(command,
                     "PageSize", DbType.Int32, filter.PageSize);
                    DbInstance.AddInParameter(command,
                     "PageNo", DbType.Int32, filter.PageIndex);
                    // The output parameter is sized 4, the byte width of an Int32, and carries the
                    // row count across all pages rather than the count of rows in the returned
                    // table.
                    DbInstance.AddOutParameter(command,
                     "TotalCount", DbType.Int32, 4);

                    // Only the first result set is kept; if the procedure returned no result set,
                    // indexing Tables[0] throws and the call ends in ProgramException through the
                    // general handler.
                    DataTable dt = DbInstance.ExecuteDataSet(command).Tables[0];
                    // The output value can only be read after execution has finished. The filter
                    // object is changed in place here, so a caller that reuses one filter across
                    // calls sees the count of the latest call; if the procedure leaves the value
                    // null, the conversion throws and the call is wrapped as ProgramException.
                    filter.TotalCount = Convert.ToInt32(DbInstance.GetParameterValue(command, "@TotalCount"));

                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                // The log entry is the localized data-access prefix, a line break, then the full
                // exception text including its stack trace.
                Logger.Write(string.Format("{0}\r\n{1}",
                     UILang.Base.DATA_ACCESS_ERROR, ex));
                // The new exception is built from the message text alone with -1 as its third
                // argument; the original exception object is not passed along, so its stack trace
                // survives only in the log line above.
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                // Any other failure, such as a missing result table or a conversion error, is
                // logged under the localized unknown-error prefix instead of the data-access one.
                Logger.Write(string.Format("{0}\r\n{1}",
                 UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        //请假审批=待我审批
        public DataTable GetListCheck(WorkLeaveFileter filter)
        {
            try
            {
                using (DbCommand command = DbInstance
                    .GetStoredProcCommand("spCRM_WorkLeaveListCheck"))
                {
                    DbInstance.AddInParameter(command,
                        "WorkLeaveStartTime", DbType.DateTime, filter.WorkLeaveStartTime);
                    DbInstance.AddInParameter(command, "WorkLeaveEndTime", DbType.DateTime, filter.WorkLeaveEndTime);
                    // Unlike GetListMine, the "CheckState" parameter here is filled from
                    // filter.CheckActionType through CheckActionTypeDBMap, not from
                    // filter.CheckState; a null action sends an empty string.
                    DbInstance.AddInParameter(command, "CheckState", DbType.String, filter.CheckActionType != null ? CheckActionTypeDBMap.ToDBString(filter.CheckActionType.Value) : "");
                    // CheckorTypeID is passed as given, including null, so the procedure receives
                    // whatever the caller placed in the filter.
                    DbInstance.AddInParameter(command, "CheckorTypeID", DbType.String, filter.CheckorTypeID);
                    DbInstance.AddInParameter(command, "SignState", DbType.String, filter.SignState != null ? SignStateTypeDBMap.ToDBString(filter.SignState.Value) : "");
                    DbInstance.AddInParameter(command, "LeaveType", DbType.Int32, filter.LeaveType);
                    // WorkLeaveUser narrows the list to one requester when set; this parameter is
                    // absent from GetListMine.
                    DbInstance.AddInParameter(command, "WorkLeaveUser", DbType.String, filter.WorkLeaveUser);
                    DbInstance.AddInParameter(command,
                     "PageSize", DbType.Int32, filter.PageSize);
                    DbInstance.AddInParameter(command,
                     "PageNo", DbType.Int32, filter.PageIndex);
                    DbInstance.AddOutParameter(command,
                     "TotalCount", DbType.Int32, 4);

                    DataTable dt = DbInstance.ExecuteDataSet(command).Tables[0];
                    // The total is written back exactly as in GetListMine, so the caller reads
                    // filter.TotalCount after this call to build its page controls.
                    filter.TotalCount = Convert.ToInt32(DbInstance.GetParameterValue(command, "@TotalCount"));

                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}",
                     UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}",
                 UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        //请假确认
        public DataTable GetListSign(WorkLeaveFileter filter)
        {
            try
            {
                using (DbCommand command = DbInstance
                    .GetStoredProcCommand("spCRM_WorkLeaveListReceive"))
                {
                    DbInstance.AddInParameter(command,
                        "WorkLeaveStartTime", DbType.DateTime, filter.WorkLeaveStartTime);
                    DbInstance.AddInParameter(command, "WorkLeaveEndTime", DbType.DateTime, filter.WorkLeaveEndTime);
                    // The check filter uses filter.CheckState here, while the sign filter below
                    // comes from SignActionType rather than SignState.
                    DbInstance.AddInParameter(command, "CheckState", DbType.String, filter.CheckState != null ? CheckStateTypeDBMap.ToDBString(filter.CheckState.Value) : "");
                    // ReceiveTypeID is sent in the position the other list methods use for
                    // CreateTypeId or CheckorTypeID.
                    DbInstance.AddInParameter(command, "ReceiveTypeID", DbType.String, filter.ReceiveTypeID);
                    // The "SignState" parameter is filled from filter.SignActionType through
                    // SignActionTypeDBMap; a null action sends an empty string, and
                    // filter.SignState is ignored by this method.
                    DbInstance.AddInParameter(command, "SignState", DbType.String, filter.SignActionType != null ? SignActionTypeDBMap.ToDBString(filter.SignActionType.Value) : "");
                    DbInstance.AddInParameter(command, "LeaveType", DbType.Int32, filter.LeaveType);
                    DbInstance.AddInParameter(command, "WorkLeaveUser", DbType.String, filter.WorkLeaveUser);
                    DbInstance.AddInParameter(command,
                     "PageSize", DbType.Int32, filter.PageSize);
                    DbInstance.AddInParameter(command,
                     "PageNo", DbType.Int32, filter.PageIndex);
                    DbInstance.AddOutParameter(command,
                     "TotalCount", DbType.Int32, 4);

                    DataTable dt = DbInstance.ExecuteDataSet(command).Tables[0];
                    // As in the other list methods, filter.TotalCount is overwritten with the
                    // procedure's output after the page has been read.
                    filter.TotalCount = Convert.ToInt32(DbInstance.GetParameterValue(command, "@TotalCount"));

                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}",
                     UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}",
                 UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Takes the current user's type id as a separate argument rather than from the filter, and
        /// passes it to the procedure as chvEmployeeTypeID alongside the usual filter fields.
        /// </summary>
        public DataTable GetListAll(string currUserTypeId, WorkLeaveFileter filter)
        {
            try
            {
                using (DbCommand command = DbInstance
                    .GetStoredProcCommand("spCRM_WorkLeaveListAll"))
                {
                    DbInstance.AddInParameter(command,
                     "WorkLeaveStartTime", DbType.DateTime, filter.WorkLeaveStartTime);
                    DbInstance.AddInParameter(command, "WorkLeaveEndTime", DbType.DateTime, filter.WorkLeaveEndTime);
                    DbInstance.AddInParameter(command, "CheckState", DbType.String, filter.CheckState != null ? CheckStateTypeDBMap.ToDBString(filter.CheckState.Value) : "");
                    DbInstance.AddInParameter(command, "SignState", DbType.String, filter.SignState != null ? SignStateTypeDBMap.ToDBString(filter.SignState.Value) : "");
                    DbInstance.AddInParameter(command, "LeaveType", DbType.Int32, filter.LeaveType);
                    DbInstance.AddInParameter(command, "WorkLeaveUser", DbType.String, filter.WorkLeaveUser);
                    // This is the only list method that sends the caller's identity as its own
                    // parameter; the filter's CreateTypeID, CheckorTypeID and ReceiveTypeID are
                    // not sent here.
                    DbInstance.AddInParameter(command, "chvEmployeeTypeID", DbType.String, currUserTypeId);
                    DbInstance.AddInParameter(command,
                     "PageSize", DbType.Int32, filter.PageSize);
                    DbInstance.AddInParameter(command,
                     "PageNo", DbType.Int32, filter.PageIndex);
                    DbInstance.AddOutParameter(command,
                     "TotalCount", DbType.Int32, 4);

                    DataTable dt = DbInstance.ExecuteDataSet(command).Tables[0];
                    // The output count is read back after execution, so filter.TotalCount reflects
                    // the last call made with this filter.
                    filter.TotalCount = Convert.ToInt32(DbInstance.GetParameterValue(command, "@TotalCount"));

                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}",
                     UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}",
                 UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Inserts one leave request with its item rows and returns the procedure's return code as
        /// a string. On "0" the new record's id is copied into workInfo.TypeId; on any other code
        /// workInfo.TypeId is set to an empty string, so callers can test either the returned code
        /// or the id.
        /// </summary>
        public string InsertWorkLeaveInfo(WorkLeaveInfo workInfo, string itemxml)
        {
            try
            {
                using (DbCommand command = DbInstance.GetStoredProcCommand("spCRM_WorkLeaveAdd"))
                {
                    DbInstance.AddInParameter(command, "@WorkLeaveUser", DbType.String, workInfo.WorkLeaveUser);
                    DbInstance.AddInParameter(command, "@Department", DbType.String, workInfo.Department);
                    DbInstance.AddInParameter(command, "@WorkLeaveDay", DbType.Decimal, workInfo.WorkLeaveDay);
                    DbInstance.AddInParameter(command, "@WorkLeaveStartTime", DbType.DateTime, workInfo.WorkLeaveStartTime);
                    DbInstance.AddInParameter(command, "@WorkLeaveEndTime", DbType.DateTime, workInfo.WorkLeaveEndTime);
                    DbInstance.AddInParameter(command, "@LeaveType", DbType.Int32, workInfo.LeaveType);
                    DbInstance.AddInParameter(command, "@WorkLeaveContent", DbType.String, workInfo.WorkLeaveContent);
                    DbInstance.AddInParameter(command, "@ProxyEmployee", DbType.String, workInfo.ProxyEmployee);
                    DbInstance.AddInParameter(command, "@SickLeaveDate", DbType.DateTime, workInfo.SickLeaveDate);
                    // A null CheckStatus is replaced by CheckBefore and a null SignStatus below by
                    // SignBefore, so a new record is always saved with both states set.
                    DbInstance.AddInParameter(command, "@CheckStatus", DbType.String, workInfo.CheckStatus != null ? CheckStateTypeDBMap.ToDBString(workInfo.CheckStatus.Value) : CheckStateTypeDBMap.ToDBString(CheckStateType.CheckBefore));
                    DbInstance.AddInParameter(command, "@SignStatus", DbType.String, workInfo.SignStatus != null ? SignStateTypeDBMap.ToDBString(workInfo.SignStatus.Value) : SignStateTypeDBMap.ToDBString(SignStateType.SignBefore));
                    DbInstance.AddInParameter(command, "@WFInstanceTypeId", DbType.String, workInfo.WFInstanceTypeId);
                    // WFInstanceTypeId and WFStatus are passed as given.
                    DbInstance.AddInParameter(command, "@WFStatus", DbType.Int32, workInfo.WFStatus);


                    // The ten Custom fields are passed through one for one as strings.
                    DbInstance.AddInParameter(command, "@Custom1", DbType.String, workInfo.Custom1);
                    DbInstance.AddInParameter(command, "@Custom2", DbType.String, workInfo.Custom2);
                    DbInstance.AddInParameter(command, "@Custom3", DbType.String, workInfo.Custom3);
                    DbInstance.AddInParameter(command, "@Custom4", DbType.String, workInfo.Custom4);
                    DbInstance.AddInParameter(command, "@Custom5", DbType.String, workInfo.Custom5);
                    DbInstance.AddInParameter(command, "@Custom6", DbType.String, workInfo.Custom6);
                    DbInstance.AddInParameter(command, "@Custom7", DbType.String, workInfo.Custom7);
                    DbInstance.AddInParameter(command, "@Custom8", DbType.String, workInfo.Custom8);
                    DbInstance.AddInParameter(command, "@Custom9", DbType.String, workInfo.Custom9);
                    DbInstance.AddInParameter(command, "@Custom10", DbType.String, workInfo.Custom10);
                    // The creator id is set only on insert; the update method sends EditorTypeId
                    // in its place.
                    DbInstance.AddInParameter(command, "@CreateTypeId", DbType.String, workInfo.CreateTypeId);
                    DbInstance.AddInParameter(command, "@FormID", DbType.Int32, workInfo.FormId);
                    // A null, empty or whitespace-only item XML is sent as null instead of an
                    // empty string.
                    DbInstance.AddInParameter(command, "@ItemsXML", DbType.String,
                        String.IsNullOrWhiteSpace(itemxml) ? null : itemxml);
                    // The new id comes back through this output parameter, which holds at most 30
                    // characters.
                    DbInstance.AddOutParameter(command, "@TypeId", DbType.String, 30);
                    // The return value parameter is read below by the exact name "@return", so
                    // this name and the lookup must match.
                    DbInstance.AddParameter(command, "@return", DbType.String,
                        ParameterDirection.ReturnValue, "", DataRowVersion.Current, null);
                    // The command must run before either the return value or the output id can be
                    // read; both are filled only after execution.
                    DbInstance.ExecuteNonQuery(command);
                    string rtnVal = command.Parameters["@return"].Value.ToString();
                    // Worked case: the procedure returns 0, its ToString is "0", and the output id
                    // becomes workInfo.TypeId; if it returns 1, the text is "1" and
                    // workInfo.TypeId becomes "".
                    if (rtnVal == "0")
                    {
                        workInfo.TypeId = DbInstance.GetParameterValue(command, "@TypeId").ToString();
                    }
                    else
                    {
                        workInfo.TypeId = string.Empty;
                    }

                    // The raw code is returned whatever its value, so the meaning of non-zero
                    // codes is left to the caller and the procedure.
                    return rtnVal;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}",
                     UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}",
                 UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Saves changes to an existing leave request identified by workInfo.TypeId and returns the
        /// procedure's return code as a string; unlike insert, it does not read any output values
        /// back into workInfo.
        /// </summary>
        public string UpdateWorkLeaveInfo(WorkLeaveInfo workInfo, string itemxml)
        {
            try
            {
                using (DbCommand command = DbInstance.
                    GetStoredProcCommand("spCRM_WorkLeaveEdit"))
                {
                    // The record to edit is chosen by TypeId, sent here as an input rather than
                    // read back as an output.
                    DbInstance.AddInParameter(command, "@TypeId", DbType.String, workInfo.TypeId);
                    DbInstance.AddInParameter(command, "@WorkLeaveUser", DbType.String, workInfo.WorkLeaveUser);
                    DbInstance.AddInParameter(command, "@Department", DbType.String, workInfo.Department);
                    DbInstance.AddInParameter(command, "@WorkLeaveDay", DbType.Decimal, workInfo.WorkLeaveDay);
                    DbInstance.AddInParameter(command, "@WorkLeaveStartTime", DbType.DateTime, workInfo.WorkLeaveStartTime);
                    DbInstance.AddInParameter(command, "@WorkLeaveEndTime", DbType.DateTime, workInfo.WorkLeaveEndTime);
                    DbInstance.AddInParameter(command, "@LeaveType", DbType.Int32, workInfo.LeaveType);
                    DbInstance.AddInParameter(command, "@WorkLeaveContent", DbType.String, workInfo.WorkLeaveContent);
                    DbInstance.AddInParameter(command, "@ProxyEmployee", DbType.String, workInfo.ProxyEmployee);
                    // No check or sign status is sent on edit, so the status fields of workInfo
                    // are ignored by this method.
                    DbInstance.AddInParameter(command, "@SickLeaveDate", DbType.DateTime, workInfo.SickLeaveDate);

                    DbInstance.AddInParameter(command, "@WFInstanceTypeId", DbType.String, workInfo.WFInstanceTypeId);
                    DbInstance.AddInParameter(command, "@WFStatus", DbType.Int32, workInfo.WFStatus);
                    DbInstance.AddInParameter(command, "@Custom1", DbType.String, workInfo.Custom1);
                    DbInstance.AddInParameter(command, "@Custom2", DbType.String, workInfo.Custom2);
                    DbInstance.AddInParameter(command, "@Custom3", DbType.String, workInfo.Custom3);
                    DbInstance.AddInParameter(command, "@Custom4", DbType.String, workInfo.Custom4);
                    DbInstance.AddInParameter(command, "@Custom5", DbType.String, workInfo.Custom5);
                    DbInstance.AddInParameter(command, "@Custom6", DbType.String, workInfo.Custom6);
                    DbInstance.AddInParameter(command, "@Custom7", DbType.String, workInfo.Custom7);
                    DbInstance.AddInParameter(command, "@Custom8", DbType.String, workInfo.Custom8);
                    DbInstance.AddInParameter(command, "@Custom9", DbType.String, workInfo.Custom9);
                    DbInstance.AddInParameter(command, "@Custom10", DbType.String, workInfo.Custom10);
                    // EditorTypeId is sent in place of the CreateTypeId used on insert.
                    DbInstance.AddInParameter(command, "@EditorTypeId", DbType.String, workInfo.EditorTypeId);
                    DbInstance.AddInParameter(command, "@FormID", DbType.Int32, workInfo.FormId);
                    // As on insert, blank item XML is sent as null.
                    DbInstance.AddInParameter(command, "@ItemsXML", DbType.String,
                        String.IsNullOrWhiteSpace(itemxml) ? null : itemxml);
                    DbInstance.AddParameter(command, "@return", DbType.String,
                        ParameterDirection.ReturnValue, "", DataRowVersion.Current, null);
                    DbInstance.ExecuteNonQuery(command);
                    // The code is returned unchanged and workInfo is left as it was, whatever the
                    // code.
                    string rtnVal = command.Parameters["@return"].Value.ToString();

                    return rtnVal;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}",
                     UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}",
                 UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Returns one leave request with display names joined in: leave type, department,
        /// requester, proxy employee, creator and editor. Every join is a LEFT JOIN, so a missing
        /// lookup row yields a null name column rather than dropping the leave row.
        /// </summary>
        public DataTable SelectWorkLeaveDetail(string typeId)
        {
            try
            {
                // The lookup columns appear as LeaveTypeName, DepartmentName, WorkLeaveUserName,
                // ProxyEmployeeName, CreateName and EditorName next to every column of the leave
                // table.
                string sql = @"SELECT a.*,b.Name AS LeaveTypeName,c.Name AS DepartmentName,wlu.Name AS WorkLeaveUserName,
                                    ep.Name AS ProxyEmployeeName,ct.Name AS CreateName,et.Name AS EditorName FROM T_ZalvoLioPliugin_WorkAttendanceLeave AS a
                                    LEFT JOIN dbo.T_ZalvoLioPliugin_WorkAttendanceLeaveType AS b ON a.LeaveType = b.ID
                                    LEFT JOIN dbo.CRM_Department AS c ON a.Department = c.TypeID
                                    LEFT JOIN dbo.CRM_Employee AS wlu ON a.WorkLeaveUser = wlu.TypeID
                                    LEFT JOIN dbo.CRM_Employee AS ep ON a.ProxyEmployee = ep.TypeID
                                    LEFT JOIN dbo.CRM_Employee AS ct ON a.CreateTypeId = ct.TypeID
                                    LEFT JOIN dbo.CRM_Employee AS et ON a.EditorTypeId = et.TypeID
					              WHERE a.[TypeID]=@TypeID";

                using (DbCommand command = DbInstance.GetSqlStringCommand(sql))
                {
                    // The id passes through StringExt.ReplaceSqlInjectChar before it is bound, so
                    // the value compared is that helper's output; SelectWorkLeaveItems binds its
                    // id directly.
                    DbInstance.AddInParameter(command, "@TypeID", DbType.String, StringExt.ReplaceSqlInjectChar(typeId));
                    // An unknown id gives an empty table rather than an exception, so callers need
                    // to check the row count before reading the first row.
                    DataTable dt = DbInstance.ExecuteDataSet(command).Tables[0];

                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}",
                     UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}",
                 UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Returns every item row whose masterId matches, each with the name of its TookEmployee
        /// joined in. The LEFT JOIN keeps items whose employee is missing, with a null name, and an
        /// id with no items yields an empty table.
        /// </summary>
        public DataTable SelectWorkLeaveItems(string masterId)
        {
            try
            {
                string sql = @"SELECT a.*,te.Name AS TookEmployeeName FROM dbo.T_ZalvoLioPliugin_WorkAttendanceLeaveItem AS a
                               LEFT JOIN dbo.CRM_Employee AS te ON a.TookEmployee = te.TypeID
                               WHERE a.masterId=@masterId;";

                using (DbCommand command = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(command, "@masterId", DbType.String, masterId);
                    DataTable dt = DbInstance.ExecuteDataSet(command).Tables[0];

                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}",
                     UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}",
                 UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Removes a leave request through the procedure; nothing is returned and the procedure's
        /// result is not read, so the caller cannot tell from this call whether any row matched.
        /// </summary>
        public void DeleteWorkLeaveInfo(string typeId)
        {
            try
            {
                using (DbCommand command = DbInstance.GetStoredProcCommand("spCRM_WorkLeaveRemove"))
                {
                    // The parameter is named "@typeid" in lower case.
                    DbInstance.AddInParameter(command, "@typeid", DbType.String, typeId);
                    DbInstance.ExecuteNonQuery(command);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}",
                     UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}",
                 UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        //获取总条数
        public int SelectWorkLeaveTotal()
        {
            try
            {
                // Counts every leave row with no filter by user or state; COUNT(id) skips rows
                // whose id is null.
                string sql = @"select count(id) from T_ZalvoLioPliugin_WorkAttendanceLeave";
                using (DbCommand command = DbInstance.GetSqlStringCommand(sql))
                {
                    // ExecuteScalar returns the first column of the first row, which for this
                    // aggregate is the single count.
                    return Convert.ToInt32(DbInstance.ExecuteScalar(command));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}",
                     UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}",
                 UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Sets the enabledFLow column on default templates whose object type is 'WorkLeave';
        /// nothing is returned, and no row is changed when no such template exists.
        /// </summary>
        public void UpdateTemplate(int enabledFLow)
        {
            try
            {
                // The integer is written into the SQL text rather than bound; for example
                // enabledFLow 1 produces "set enabledFLow =1" and -1 produces "set enabledFLow
                // =-1".
                string sql = string.Format(@"update CRM_SystemTemplet set enabledFLow ={0} where cobjectType='WorkLeave' and isDefault=1", enabledFLow);
                using (DbCommand command = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.ExecuteNonQuery(command);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}",
                     UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}",
                 UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Runs the SQL text the caller supplies exactly as given, with no parameters and no result
        /// read, so the caller builds the whole statement.
        /// </summary>
        public void InsertEmployeeType(string sql)
        {
            try
            {
                using (DbCommand command = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.ExecuteNonQuery(command);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}",
                     UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}",
                 UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Returns the AttendanceUser id and a display name for exemption rows of one kind. Type 1
        /// joins employees, 2 duty entries, 3 departments and 4 employee styles, the last matched
        /// by ID rather than TypeID. The INNER JOIN drops rows whose target no longer exists.
        /// </summary>
        public DataTable SelectEmployeeType(int type)
        {
            try
            {
                // Worked case: type 3 selects rows with AttendanceType 3 and takes Name from
                // CRM_Department. For a type outside 1 to 4 no SELECT runs and no result set comes
                // back, so the Tables[0] lookup below throws and the call ends in
                // ProgramException.
                string sql = @"IF @Type =1
                                BEGIN
	                                SELECT a.AttendanceUser,b.Name FROM T_ZalvoLioPliugin_NoAttendanceUser AS a INNER JOIN dbo.CRM_Employee AS b ON a.AttendanceUser = b.TypeID WHERE a.AttendanceType = 1
                                END
                                ELSE IF @Type = 2
                                BEGIN
	                                SELECT a.AttendanceUser,b.Name FROM T_ZalvoLioPliugin_NoAttendanceUser AS a INNER JOIN dbo.CRM_DutyTable AS b ON a.AttendanceUser = b.TypeID WHERE a.AttendanceType = 2
                                END
                                ELSE IF @Type = 3
                                BEGIN
	                                SELECT a.AttendanceUser,b.Name FROM T_ZalvoLioPliugin_NoAttendanceUser AS a INNER JOIN dbo.CRM_Department AS b ON a.AttendanceUser = b.TypeID WHERE a.AttendanceType = 3
                                END
                                ELSE IF @Type = 4 
                                BEGIN
	                                SELECT a.AttendanceUser,b.Name FROM T_ZalvoLioPliugin_NoAttendanceUser AS a INNER JOIN dbo.CRM_EmployeeStyle AS b ON a.AttendanceUser = b.ID WHERE a.AttendanceType = 4
                                END";

                using (DbCommand command = DbInstance.GetSqlStringCommand(sql))
                {
                    // The single parameter decides which branch of the batch runs; only one SELECT
                    // executes per call.
                    DbInstance.AddInParameter(command, "@Type", DbType.String, type);
                    // Each branch returns the same two columns, AttendanceUser and Name, so
                    // callers can read the table the same way for every type.
                    DataTable dt = DbInstance.ExecuteDataSet(command).Tables[0];

                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}",
                     UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}",
                 UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
    }
}
