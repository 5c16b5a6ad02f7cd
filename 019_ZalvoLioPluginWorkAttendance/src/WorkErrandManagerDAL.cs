/*
 * Reads and writes work-errand records, along with their item, co-interunit and co-employee rows,
 * using the DbInstance command helper inherited from CrmDalBase. Each paged list view calls its
 * own stored procedure. It binds the filter fields as parameters and copies the procedure's
 * total-count output back to the caller. Inserts and edits go through stored procedures that take
 * the item rows as two XML strings and report the outcome through the procedure's return value.
 * Detail, item, count and next-signatory lookups run parameterized SQL text instead. Every method
 * disposes its command and handles failures the same way: CRM custom exceptions pass through, and
 * database or other errors are logged and rethrown as ProgramException.
 */
using System;
using System.Data;
using System.Linq;
using System.Data.Common;
using ZalvoLio.Common;
using ZalvoLio.PubBusiness.CoObject;
using ZalvoLio.Common.Exception;
using ZalvoLio.PubBusiness.Configuration;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.CommonBusiness;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Util;
// (namespace ZalvoLio.PubBusiness.Models is not held by any file)

namespace ZalvoLio.Plugin.WorkAttendance
{
    /// <summary>
    /// 出差数据处理类
    /// </summary>
    public class WorkErrandManagerDAL : CrmDalBase
    {

        #region List
        /// <summary>
        /// 查询分页[出差-我的]
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public DataTable GetListMine(WorkErrandFileter filter)
        {
            try
            {
                // The using block disposes the command even when binding or execution throws, so
                // no command object outlives the call.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_WorkErrandListMine"))
                {

                    DbInstance.AddInParameter(cmd, "WorkErrandStartTime", DbType.DateTime, filter.WorkErrandStartTime);
                    DbInstance.AddInParameter(cmd, "WorkErrandEndTime", DbType.DateTime, filter.WorkErrandEndTime);
                    // An unset check-state filter is sent as an empty string rather than DBNull. A
                    // set value is first turned into its database code by CheckStateTypeDBMap.
                    DbInstance.AddInParameter(cmd, "CheckState", DbType.String, filter.CheckState.HasValue ? CheckStateTypeDBMap.ToDBString(filter.CheckState.Value) : "");

                    // Sign state follows the same rule: an empty string when unset, otherwise the
                    // code from SignStateTypeDBMap.
                    DbInstance.AddInParameter(cmd, "SignState", DbType.String, filter.SignState.HasValue ? SignStateTypeDBMap.ToDBString(filter.SignState.Value) : "");

                    // CreateTypeID is the only identity value this view sends, taken unchanged
                    // from the filter.
                    DbInstance.AddInParameter(cmd, "CreateTypeId", DbType.String, filter.CreateTypeID);
                    DbInstance.AddInParameter(cmd, "PageSize", DbType.Int32, filter.PageSize);
                    // PageIndex is bound under the procedure's PageNo name without adjustment, so
                    // the caller and procedure must agree on whether pages start at 0 or 1.
                    DbInstance.AddInParameter(cmd, "PageNo", DbType.Int32, filter.PageIndex);
                    // TotalCount is a 4-byte Int32 output parameter filled by the procedure. Its
                    // value is copied into filter.TotalCount below.
                    DbInstance.AddOutParameter(cmd, "TotalCount", DbType.Int32, 4);

                    // Only the first result table is returned. The output parameter is read after
                    // this call because its value is only available once the procedure has run.
                    var result = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    // The filter object also serves as an output: its TotalCount is overwritten on
                    // every call, and here the parameter is looked up under the '@'-prefixed name.
                    filter.TotalCount = Convert.ToInt32(DbInstance.GetParameterValue(cmd, "@TotalCount"));

                    return result;
                }
            }
            catch (CrmCustomException)
            {
                // CRM-specific exceptions are rethrown as-is with their original stack trace, so
                // only database and unexpected errors are wrapped by the clauses below.
                throw;
            }
            catch (DbException dbEx)
            {
                // Database errors are logged as the localized data-access text followed by the
                // full exception, then replaced by a ProgramException carrying the original
                // message and code -1. Callers therefore see ProgramException, not DbException.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                // Any other failure is logged under the unknown-error text and wrapped the same
                // way. This includes a result set with no table, where Tables[0] throws.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 查询分页[我审核的]
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public DataTable GetListCheck(WorkErrandFileter filter)
        {
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_WorkErrandListCheck"))
                {

                    DbInstance.AddInParameter(cmd, "WorkErrandStartTime", DbType.DateTime, filter.WorkErrandStartTime);
                    DbInstance.AddInParameter(cmd, "WorkErrandEndTime", DbType.DateTime, filter.WorkErrandEndTime);
                    // In this view the CheckState parameter is filled from CheckActionType through
                    // CheckActionTypeDBMap, not from the plain CheckState filter used by the own
                    // and all views.
                    DbInstance.AddInParameter(cmd, "CheckState", DbType.String, filter.CheckActionType.HasValue ? CheckActionTypeDBMap.ToDBString(filter.CheckActionType.Value) : "");

                    // CheckorTypeID and WorkErrandUser are passed from the filter unchanged, with
                    // no empty-string fallback like the state filters get.
                    DbInstance.AddInParameter(cmd, "CheckorTypeID", DbType.String, filter.CheckorTypeID);
                    DbInstance.AddInParameter(cmd, "SignState", DbType.String, filter.SignState.HasValue ? SignStateTypeDBMap.ToDBString(filter.SignState.Value) : "");

                    DbInstance.AddInParameter(cmd, "WorkErrandUser", DbType.String, filter.WorkErrandUser);

                    DbInstance.AddInParameter(cmd, "PageSize", DbType.Int32, filter.PageSize);
                    DbInstance.AddInParameter(cmd, "PageNo", DbType.Int32, filter.PageIndex);
                    DbInstance.AddOutParameter(cmd, "TotalCount", DbType.Int32, 4);

                    var result = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    // Same total-count handoff as GetListMine: filter.TotalCount is overwritten
                    // once the data set has been filled.
                    filter.TotalCount = Convert.ToInt32(DbInstance.GetParameterValue(cmd, "@TotalCount"));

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
                throw new ProgramException(dbEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 查询分页[到期签收]
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public DataTable GetListSign(WorkErrandFileter filter)
        {
            try
            {
                // The signing view is keyed by ReceiveTypeID rather than by a checker or creator
                // id.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_WorkErrandListReceive"))
                {

                    DbInstance.AddInParameter(cmd, "WorkErrandStartTime", DbType.DateTime, filter.WorkErrandStartTime);
                    DbInstance.AddInParameter(cmd, "WorkErrandEndTime", DbType.DateTime, filter.WorkErrandEndTime);
                    DbInstance.AddInParameter(cmd, "CheckState", DbType.String, filter.CheckState.HasValue ? CheckStateTypeDBMap.ToDBString(filter.CheckState.Value) : "");

                    DbInstance.AddInParameter(cmd, "ReceiveTypeID", DbType.String, filter.ReceiveTypeID);
                    // Here SignState comes from SignActionType through SignActionTypeDBMap, while
                    // CheckState still uses the plain filter. The check view does the reverse, and
                    // the own and all views use both plain states.
                    DbInstance.AddInParameter(cmd, "SignState", DbType.String, filter.SignActionType.HasValue ? SignActionTypeDBMap.ToDBString(filter.SignActionType.Value) : "");

                    DbInstance.AddInParameter(cmd, "WorkErrandUser", DbType.String, filter.WorkErrandUser);

                    DbInstance.AddInParameter(cmd, "PageSize", DbType.Int32, filter.PageSize);
                    DbInstance.AddInParameter(cmd, "PageNo", DbType.Int32, filter.PageIndex);
                    DbInstance.AddOutParameter(cmd, "TotalCount", DbType.Int32, 4);

                    var result = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    // filter.TotalCount is replaced after execution, as in the other list views.
                    filter.TotalCount = Convert.ToInt32(DbInstance.GetParameterValue(cmd, "@TotalCount"));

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
                throw new ProgramException(dbEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 查询分页[全部]
        /// </summary>
        /// <param name="currUserTypeId"></param>
        /// <param name="filter"></param>
        /// <returns></returns>
        public DataTable GetListAll(string currUserTypeId, WorkErrandFileter filter)
        {
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_WorkErrandListAll"))
                {
                    DbInstance.AddInParameter(cmd, "WorkErrandStartTime", DbType.DateTime, filter.WorkErrandStartTime);
                    DbInstance.AddInParameter(cmd, "WorkErrandEndTime", DbType.DateTime, filter.WorkErrandEndTime);
                    DbInstance.AddInParameter(cmd, "CheckState", DbType.String, filter.CheckState.HasValue ? CheckStateTypeDBMap.ToDBString(filter.CheckState.Value) : "");

                    DbInstance.AddInParameter(cmd, "SignState", DbType.String, filter.SignState.HasValue ? SignStateTypeDBMap.ToDBString(filter.SignState.Value) : "");
                    DbInstance.AddInParameter(cmd, "WorkErrandUser", DbType.String, filter.WorkErrandUser);

                    // The caller's own id is passed separately as chvEmployeeTypeID rather than
                    // read from the filter. This view sends no CreateTypeID, checker or receiver
                    // id.
                    DbInstance.AddInParameter(cmd, "chvEmployeeTypeID", DbType.String, currUserTypeId);

                    DbInstance.AddInParameter(cmd, "PageSize", DbType.Int32, filter.PageSize);
                    DbInstance.AddInParameter(cmd, "PageNo", DbType.Int32, filter.PageIndex);
                    DbInstance.AddOutParameter(cmd, "TotalCount", DbType.Int32, 4);

                    var result = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    // As in the other list views, the output total is written back into the filter
                    // after the data set is filled.
                    filter.TotalCount = Convert.ToInt32(DbInstance.GetParameterValue(cmd, "@TotalCount"));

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
                throw new ProgramException(dbEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        #endregion

        #region Insert/Update/Delete WorkErrand
        /// <summary>
        /// Creates a record by passing the header fields plus two XML strings, one for the items
        /// and one for their co-interunit rows, to spCRM_WorkErrandAdd. It returns the procedure's
        /// return code as a string. When the code is "0" the new key is written into
        /// workInfo.TypeId; any other code clears it.
        /// </summary>
        public string InsertWorkErrandInfo(WorkErrandInfo workInfo, string itemXml, string itemCoInterunitXml)
        {
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_WorkErrandAdd"))
                {
                    DbInstance.AddInParameter(cmd, "@Subject", DbType.String, workInfo.Subject);
                    DbInstance.AddInParameter(cmd, "@WorkErrandUser", DbType.String, workInfo.WorkErrandUser);
                    DbInstance.AddInParameter(cmd, "@Department", DbType.String, workInfo.Department);
                    DbInstance.AddInParameter(cmd, "@WorkErrandDay", DbType.Decimal, workInfo.WorkErrandDay);
                    DbInstance.AddInParameter(cmd, "@WorkErrandStartTime", DbType.DateTime, workInfo.WorkErrandStartTime);
                    DbInstance.AddInParameter(cmd, "@WorkErrandEndTime", DbType.DateTime, workInfo.WorkErrandEndTime);
                    DbInstance.AddInParameter(cmd, "@LeaveType", DbType.Int32, workInfo.LeaveType);
                    // Unset statuses fall back to defaults: CheckBefore for check status and
                    // SignBefore for sign status. A new record with neither set therefore starts
                    // in both "before" states.
                    DbInstance.AddInParameter(cmd, "@CheckStatus", DbType.String, workInfo.CheckStatus.HasValue ? CheckStateTypeDBMap.ToDBString(workInfo.CheckStatus.Value) : CheckStateTypeDBMap.ToDBString(CheckStateType.CheckBefore));
                    DbInstance.AddInParameter(cmd, "@SignStatus", DbType.String, workInfo.SignStatus.HasValue ? SignStateTypeDBMap.ToDBString(workInfo.SignStatus.Value) : SignStateTypeDBMap.ToDBString(SignStateType.SignBefore));
                    // CheckType is stored as OrderOfSign and SignType as WayOfSendMessage,
                    // defaulting to Simultaneity and Normal when unset. UpdateWorkErrandInfo
                    // applies the same defaults.
                    DbInstance.AddInParameter(cmd, "@OrderOfSign", DbType.String, workInfo.CheckType.HasValue ? CheckMethodTypeDBMap.ToDBString(workInfo.CheckType.Value) : CheckMethodTypeDBMap.ToDBString(CheckMethodType.Simultaneity));
                    DbInstance.AddInParameter(cmd, "@WayOfSendMessage", DbType.String, workInfo.SignType.HasValue ? SignMethodTypeDBMap.ToDBString(workInfo.SignType.Value) : SignMethodTypeDBMap.ToDBString(SignMethodType.Normal));
                    DbInstance.AddInParameter(cmd, "@CreateTypeId", DbType.String, workInfo.CreateTypeId);
                    DbInstance.AddInParameter(cmd, "@ItemsXML", DbType.String, itemXml);
                    DbInstance.AddInParameter(cmd, "@ItemsCoInterunitXML", DbType.String, itemCoInterunitXml);
                    // The generated TypeId comes back through a string output parameter sized to
                    // 30 characters.
                    DbInstance.AddOutParameter(cmd, "@TypeId", DbType.String, 30);
                    // Captures the procedure's RETURN value, declared as a string so it can be
                    // compared with "0" below.
                    DbInstance.AddParameter(cmd, "@return", DbType.String, ParameterDirection.ReturnValue, "", DataRowVersion.Current, null);

                    DbInstance.ExecuteNonQuery(cmd);
                    // The return value is read straight from cmd.Parameters; a procedure return of
                    // 0 arrives here as the text "0".
                    string result = cmd.Parameters["@return"].Value.ToString();
                    // Only "0" counts as success. For example, a return of 1 leaves
                    // workInfo.TypeId empty and hands "1" back for the caller to interpret.
                    if (result == "0")
                    {
                        workInfo.TypeId = DbInstance.GetParameterValue(cmd, "@TypeId").ToString();
                    }
                    else
                    {
                        // Clearing TypeId means a failed insert does not leave an earlier id in
                        // workInfo.
                        workInfo.TypeId = string.Empty;
                    }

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
                throw new ProgramException(dbEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Edits the record identified by workInfo.TypeId through spCRM_WorkErrandEdit and returns
        /// the procedure's return code as a string without interpreting it.
        /// </summary>
        public string UpdateWorkErrandInfo(WorkErrandInfo workInfo, string itemXml, string itemCoInterunitXml)
        {
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_WorkErrandEdit"))
                {
                    DbInstance.AddInParameter(cmd, "@TypeId", DbType.String, workInfo.TypeId);
                    DbInstance.AddInParameter(cmd, "@Subject", DbType.String, workInfo.Subject);
                    DbInstance.AddInParameter(cmd, "@WorkErrandUser", DbType.String, workInfo.WorkErrandUser);
                    DbInstance.AddInParameter(cmd, "@Department", DbType.String, workInfo.Department);
                    DbInstance.AddInParameter(cmd, "@WorkErrandDay", DbType.Decimal, workInfo.WorkErrandDay);
                    DbInstance.AddInParameter(cmd, "@WorkErrandStartTime", DbType.DateTime, workInfo.WorkErrandStartTime);
                    DbInstance.AddInParameter(cmd, "@WorkErrandEndTime", DbType.DateTime, workInfo.WorkErrandEndTime);
                    DbInstance.AddInParameter(cmd, "@LeaveType", DbType.Int32, workInfo.LeaveType);
                    // Check and sign status are not sent on edit; only the signing order and
                    // messaging method are, with the same defaults as on insert.
                    DbInstance.AddInParameter(cmd, "@OrderOfSign", DbType.String, workInfo.CheckType.HasValue ? CheckMethodTypeDBMap.ToDBString(workInfo.CheckType.Value) : CheckMethodTypeDBMap.ToDBString(CheckMethodType.Simultaneity));
                    DbInstance.AddInParameter(cmd, "@WayOfSendMessage", DbType.String, workInfo.SignType.HasValue ? SignMethodTypeDBMap.ToDBString(workInfo.SignType.Value) : SignMethodTypeDBMap.ToDBString(SignMethodType.Normal));
                    DbInstance.AddInParameter(cmd, "@ItemsXML", DbType.String, itemXml);
                    DbInstance.AddInParameter(cmd, "@ItemsCoInterunitXML", DbType.String, itemCoInterunitXml);
                    // EditorTypeId is sent only on edit, just as CreateTypeId is sent only on
                    // insert.
                    DbInstance.AddInParameter(cmd, "@EditorTypeId", DbType.String, workInfo.EditorTypeId);
                    DbInstance.AddParameter(cmd, "@return", DbType.String, ParameterDirection.ReturnValue, "", DataRowVersion.Current, null);

                    DbInstance.ExecuteNonQuery(cmd);

                    // Unlike the insert, no output parameter is read and workInfo is left
                    // unchanged whatever the return code.
                    return cmd.Parameters["@return"].Value.ToString();
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        #endregion

        #region Select/Delete Detail
        /// <summary>
        /// 查询出差详细
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        public DataTable SelectWorkErrandDetail(string typeId)
        {
            try
            {
                // The left joins keep the record even when its department, errand user, creator or
                // editor has no matching row; those names then come back as NULL. LeaveTypeName is
                // a constant label added to every row, not a column of the table.
                string sqlStr = @"SELECT a.*,'出差' AS LeaveTypeName,c.Name AS DepartmentName,wlu.Name AS WorkErrandUserName,
                                   ct.Name AS CreateName,et.Name AS EditorName FROM T_ZalvoLioPliugin_WorkErrand AS a
                                    LEFT JOIN dbo.CRM_Department AS c ON a.Department = c.TypeID
                                    LEFT JOIN dbo.CRM_Employee AS wlu ON a.WorkErrandUser = wlu.TypeID
                                    LEFT JOIN dbo.CRM_Employee AS ct ON a.CreateTypeId = ct.TypeID
                                    LEFT JOIN dbo.CRM_Employee AS et ON a.EditorTypeId = et.TypeID
					              WHERE a.[TypeID]=@TypeID";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sqlStr))
                {

                    // typeId goes through the ReplaceSqlInjectChar extension before binding. The
                    // other id lookups in this class bind their ids unchanged.
                    DbInstance.AddInParameter(cmd, "@TypeID", DbType.String, typeId.ReplaceSqlInjectChar());
                    // When no record has this TypeID, the result is an empty table rather than
                    // null.
                    var dt = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 查询出差item
        /// </summary>
        /// <param name="masterId"></param>
        /// <returns></returns>
        public DataTable SelectWorkErrandItems(string masterId)
        {
            try
            {
                // Items are linked to their header through masterId. The query has no ORDER BY, so
                // row order is whatever the database returns.
                string sqlStr = @"SELECT * FROM dbo.T_ZalvoLioPliugin_WorkErrandItem WHERE masterId=@masterId;";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sqlStr))
                {

                    // masterId is bound unchanged as a string parameter.
                    DbInstance.AddInParameter(cmd, "@masterId", DbType.String, masterId);
                    var dt = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 查询出差item
        /// </summary>
        /// <param name="errandItemId"></param>
        /// <returns></returns>
        public DataTable SelectWorkErrandItemsCoInterunitList(int errandItemId)
        {
            try
            {
                // Co-interunit rows belong to one item, keyed by the item's integer id. They take
                // the interunit's name through a left join, so an interunit with no matching row
                // yields a NULL InterunitName.
                string sqlStr = @"SELECT a.*,b.Name AS InterunitName FROM dbo.T_ZalvoLioPliugin_WorkErrandCoInterunit AS a
                                LEFT JOIN dbo.CRM_Interunit AS b ON a.InterunitTypeId = b.TypeID
                                WHERE a.ErrandItemId=@ErrandItemId";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sqlStr))
                {

                    // The id is bound as Int32, matching the item's numeric key rather than a
                    // string TypeID.
                    DbInstance.AddInParameter(cmd, "@ErrandItemId", DbType.Int32, errandItemId);
                    var dt = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }


        /// <summary>
        /// 删除出差
        /// </summary>
        /// <param name="typeId"></param>
        public void DeleteWorkErrandInfo(string typeId)
        {
            try
            {
                // The procedure's return value is not read. A delete of an id that does not exist
                // therefore looks the same to the caller as a real delete, and only exceptions
                // report failure.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_WorkErrandRemove"))
                {
                    DbInstance.AddInParameter(cmd, "@typeid", DbType.String, typeId);
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        #endregion
        #region SelectWorkErrandTotal

        /// <summary>
        /// 获取出差信息总数
        /// </summary>
        /// <returns></returns>
        public int SelectWorkErrandTotal()
        {
            try
            {

                // Counts every record in the table with no user, date or state filter. count(id)
                // skips rows whose id is NULL.
                string sqlStr = @"select count(id) from T_ZalvoLioPliugin_WorkErrand";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sqlStr))
                {

                    // ExecuteScalar returns the single count cell, which is converted to int.
                    return Convert.ToInt32(DbInstance.ExecuteScalar(cmd));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        #endregion

        /// <summary>
        /// Finds the next co-employee who still has to sign a record: the row with the lowest ID
        /// among those for this record with Style 'Signatary' and no opinion.
        /// </summary>
        public DataTable SelectNextCheck(string TypeId)
        {
            // ISNULL(opinion,'Null')='Null' matches rows whose opinion is NULL and also rows
            // holding the literal text 'Null'. For example, signatory rows with IDs 5 (opinion
            // given), 7 (NULL) and 9 (NULL) return row 7.
            string sqlStr = @"SELECT TOP 1 * FROM [T_ZalvoLioPliugin_WorkErrandCoEmployee] WHERE [WETypeId]=@TypeId  and ISNULL(opinion,'Null')='Null' AND [Style]='Signatary' ORDER BY [ID]";
            try
            {
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sqlStr))
                {
                    // Bound without the '@' prefix, the same way the list methods name their
                    // parameters.
                    DbInstance.AddInParameter(cmd, "TypeId", DbType.String, TypeId);
                    // An empty table means no signatory row for this record is still waiting for
                    // an opinion.
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Lists records linked to a business object (object A, optionally narrowed by object B)
        /// for one employee, a page at a time. The total comes back through RowCount, not through
        /// filter.TotalCount.
        /// </summary>
        public DataTable GetCoWorkErrandList(string usertypeid, WorkErrandFileter filter, out int RowCount)
        {
            try
            {
                // excelueds is a comma-separated list that is rewritten in place into quoted form.
                // After the call the caller's filter holds the quoted text. For ids that
                // ReplaceSqlInjectChar leaves intact, "E1,E2" becomes "'E1','E2'", and an empty
                // segment becomes ''. Null, empty or whitespace-only values are left as they are.
                if (!string.IsNullOrWhiteSpace(filter.excelueds))
                {
                    filter.excelueds = string.Join(",", filter.excelueds.ReplaceSqlInjectChar().Split(',').Select((str) => { return "'" + str + "'"; }));
                }
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_CoWorkErrandList"))
                {
                    // CoObjectType is mapped to its database code. ObjectB is optional and is sent
                    // as its ToString() text, or as an empty string when unset.
                    DbInstance.AddInParameter(cmd, "@chvObjectA", DbType.String, CrmBizObjectTypeDBMap.ToDBString(filter.CoObjectType));
                    DbInstance.AddInParameter(cmd, "@chvObjectATypeID", DbType.String, filter.CoObjectTypeId);
                    DbInstance.AddInParameter(cmd, "@chvObjectB", DbType.String, filter.ObjectB.HasValue ? filter.ObjectB.Value.ToString() : string.Empty);
                    DbInstance.AddInParameter(cmd, "@chvObjectBTypeID", DbType.String, filter.ObjectBTypeID);
                    // The caller's own id is passed as chvEmployeeTypeID, as in GetListAll.
                    DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, usertypeid);
                    DbInstance.AddInParameter(cmd, "@WorkErrandStartTime", DbType.DateTime, filter.WorkErrandStartTime);
                    DbInstance.AddInParameter(cmd, "@WorkErrandEndTime", DbType.DateTime, filter.WorkErrandEndTime);
                    DbInstance.AddInParameter(cmd, "@WorkErrandUser", DbType.String, filter.WorkErrandUser);
                    // The rewritten, quoted excelueds string is passed as a single string
                    // parameter.
                    DbInstance.AddInParameter(cmd, "@excelueds", DbType.String, filter.excelueds);
                    DbInstance.AddInParameter(cmd, "@PageNo", DbType.Int32, filter.PageIndex);
                    DbInstance.AddInParameter(cmd, "@PageSize", DbType.Int32, filter.PageSize);
                    // Unlike the list methods, the output total is declared with the '@' prefix,
                    // matching the name it is read back under.
                    DbInstance.AddOutParameter(cmd, "@TotalCount", DbType.Int32, 4);

                    var table = DbInstance.ExecuteDataSet(cmd).Tables[0];

                    // The output total is read only when the page has rows. An empty or missing
                    // page sets RowCount to 0 without looking at the parameter.
                    if (table != null && table.Rows.Count > 0)
                    {
                        // A direct (int) cast is used here instead of Convert.ToInt32, so the
                        // parameter value must already be a boxed Int32.
                        RowCount = (int)DbInstance.GetParameterValue(cmd, "@TotalCount");
                    }
                    else
                    {
                        RowCount = 0;
                    }

                    return table;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
    }
}
