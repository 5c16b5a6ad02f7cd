/*
 * Wraps the database calls for work-out records: four paged list queries, insert, edit, delete, a
 * detail lookup, a whole-table count, a next-signatory lookup and a paged collaboration list. Each
 * method builds one command through DbInstance, binds values taken from a WorkOutFileter, a
 * WorkOutInfo or plain ids, runs it, and returns a DataTable, a count or the procedure's return
 * code. The paged methods return the unpaged total through the filter's TotalCount or an out
 * argument, so callers must read it after the call returns. All methods share one error policy:
 * CrmCustomException passes through unchanged, while database and other failures are logged with a
 * localized prefix and rethrown as ProgramException, which carries only the message.
 */
using System;
using System.Linq;
using System.Data.Common;
using System.Data;
using ZalvoLio.Model;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Util;

namespace ZalvoLio.Plugin.WorkAttendance
{
    /// <summary>
    /// 访问外出的数据层
    /// </summary>
    public class WorkOutManagerDAL : CrmDalBase
    {
        #region 查询列表

        /// <summary>
        /// 获取我的列表
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public DataTable GetListMine(WorkOutFileter filter)
        {
            // CrmCustomException is caught first so it reaches the caller untouched. Every other
            // failure is split into DbException and the rest, logged with its own prefix, and
            // wrapped.
            try
            {
                // The using block disposes the command on every exit path, including the rethrows
                // in the catch blocks below.
                using (DbCommand dbcommand = DbInstance.GetStoredProcCommand("spCRM_WorkOutListMine"))
                {
                    // Both bounds are bound as DateTime exactly as the filter holds them, with no
                    // check here that start comes before end.
                    DbInstance.AddInParameter(dbcommand, "WorkOutStartTime", DbType.DateTime, filter.WorkOutStartTime);
                    DbInstance.AddInParameter(dbcommand, "WorkOutEndTime", DbType.DateTime, filter.WorkOutEndTime);
                    // When no state is chosen, an empty string is sent instead of DBNull. When a
                    // state is set, CheckStateTypeDBMap translates it to its database code.
                    DbInstance.AddInParameter(dbcommand, "CheckState", DbType.String, filter.CheckState.HasValue ? CheckStateTypeDBMap.ToDBString(filter.CheckState.Value) : "");
                    DbInstance.AddInParameter(dbcommand, "SignState", DbType.String, filter.SignState.HasValue ? SignStateTypeDBMap.ToDBString(filter.SignState.Value) : "");
                    DbInstance.AddInParameter(dbcommand, "CreateTypeId", DbType.String, filter.CreateTypeID);
                    // PageIndex is bound to the procedure's PageNo parameter unchanged, with no
                    // shift between zero-based and one-based numbering.
                    DbInstance.AddInParameter(dbcommand, "PageSize", DbType.Int32, filter.PageSize);
                    DbInstance.AddInParameter(dbcommand, "PageNo", DbType.Int32, filter.PageIndex);
                    // The size 4 fits a 32-bit integer. This output is read back once execution
                    // finishes.
                    DbInstance.AddOutParameter(dbcommand, "TotalCount", DbType.Int32, 4);

                    // Only the first result set is kept. If the procedure returns none, indexing
                    // Tables[0] throws, and the general handler wraps that error.
                    DataTable dtO_WorkOut = DbInstance.ExecuteDataSet(dbcommand).Tables[0];
                    // The output is read only after ExecuteDataSet has consumed the results. The
                    // total is written into the caller's filter as a side effect. A DBNull value
                    // makes Convert.ToInt32 throw InvalidCastException, while a null reference
                    // yields 0.
                    filter.TotalCount = Convert.ToInt32(DbInstance.GetParameterValue(dbcommand, "@TotalCount"));
                    return dtO_WorkOut;
                }
            }
            catch (CrmCustomException)
            {
                // The bare throw keeps the original exception and its stack trace.
                throw;
            }
            catch (DbException dbex)
            {
                // The full exception text, stack included, goes to the log. The caller only
                // receives the message in the new ProgramException.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex.ToString()));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                // Anything that is not a database error, such as a missing result table or a bad
                // cast, ends up here.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取待签批列表
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public DataTable GetListCheck(WorkOutFileter filter)
        {
            try
            {
                // This method follows the same shape as GetListMine but calls the check-list
                // procedure, with a different set of filter fields.
                using (DbCommand dbcommand = DbInstance.GetStoredProcCommand("spCRM_WorkOutListCheck"))
                {
                    DbInstance.AddInParameter(dbcommand, "WorkOutStartTime", DbType.DateTime, filter.WorkOutStartTime);
                    DbInstance.AddInParameter(dbcommand, "WorkOutEndTime", DbType.DateTime, filter.WorkOutEndTime);
                    // Unlike GetListMine, the CheckState parameter here is filled from
                    // CheckActionType through CheckActionTypeDBMap. The filter's CheckState
                    // property is not read.
                    DbInstance.AddInParameter(dbcommand, "CheckState", DbType.String, filter.CheckActionType.HasValue ? CheckActionTypeDBMap.ToDBString(filter.CheckActionType.Value) : "");
                    // CheckorTypeID and WorkOutUser are bound exactly as given, so a null filter
                    // field is passed on as null.
                    DbInstance.AddInParameter(dbcommand, "CheckorTypeID", DbType.String, filter.CheckorTypeID);
                    DbInstance.AddInParameter(dbcommand, "SignState", DbType.String, filter.SignState.HasValue ? SignStateTypeDBMap.ToDBString(filter.SignState.Value) : "");
                    DbInstance.AddInParameter(dbcommand, "WorkOutUser", DbType.String, filter.WorkOutUser);
                    DbInstance.AddInParameter(dbcommand, "PageSize", DbType.Int32, filter.PageSize);
                    DbInstance.AddInParameter(dbcommand, "PageNo", DbType.Int32, filter.PageIndex);
                    DbInstance.AddOutParameter(dbcommand, "TotalCount", DbType.Int32, 4);

                    DataTable dtO_WorkOut = DbInstance.ExecuteDataSet(dbcommand).Tables[0];
                    // As in GetListMine, the unpaged total is copied into filter.TotalCount, so
                    // the caller reads it from the same filter object.
                    filter.TotalCount = Convert.ToInt32(DbInstance.GetParameterValue(dbcommand, "@TotalCount"));
                    return dtO_WorkOut;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex.ToString()));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }


        /// <summary>
        /// 获取待签收列表
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public DataTable GetListSign(WorkOutFileter filter)
        {
            try
            {
                // This method runs spCRM_WorkOutListReceive and binds ReceiveTypeID where the
                // check list binds CheckorTypeID.
                using (DbCommand dbcommand = DbInstance.GetStoredProcCommand("spCRM_WorkOutListReceive"))
                {
                    DbInstance.AddInParameter(dbcommand, "WorkOutStartTime", DbType.DateTime, filter.WorkOutStartTime);
                    DbInstance.AddInParameter(dbcommand, "WorkOutEndTime", DbType.DateTime, filter.WorkOutEndTime);
                    // CheckState uses the ordinary CheckStateTypeDBMap mapping here, while the
                    // sign filter below uses the action-type mapping.
                    DbInstance.AddInParameter(dbcommand, "CheckState", DbType.String, filter.CheckState.HasValue ? CheckStateTypeDBMap.ToDBString(filter.CheckState.Value) : "");
                    DbInstance.AddInParameter(dbcommand, "ReceiveTypeID", DbType.String, filter.ReceiveTypeID);
                    // The SignState parameter is filled from SignActionType through
                    // SignActionTypeDBMap, not from SignState. An empty string stands for no
                    // choice.
                    DbInstance.AddInParameter(dbcommand, "SignState", DbType.String, filter.SignActionType.HasValue ? SignActionTypeDBMap.ToDBString(filter.SignActionType.Value) : "");
                    DbInstance.AddInParameter(dbcommand, "WorkOutUser", DbType.String, filter.WorkOutUser);
                    DbInstance.AddInParameter(dbcommand, "PageSize", DbType.Int32, filter.PageSize);
                    DbInstance.AddInParameter(dbcommand, "PageNo", DbType.Int32, filter.PageIndex);
                    DbInstance.AddOutParameter(dbcommand, "TotalCount", DbType.Int32, 4);

                    DataTable dtO_WorkOut = DbInstance.ExecuteDataSet(dbcommand).Tables[0];
                    // The total is written back into filter.TotalCount in the same way as in the
                    // other list methods.
                    filter.TotalCount = Convert.ToInt32(DbInstance.GetParameterValue(dbcommand, "@TotalCount"));
                    return dtO_WorkOut;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex.ToString()));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询所有外出
        /// </summary>
        /// <param name="currUserTypeId"></param>
        /// <param name="filter"></param>
        /// <returns></returns>
        public DataTable GetListAll(string currUserTypeId, WorkOutFileter filter)
        {
            try
            {
                // This method differs from the other list queries in taking the current user's id
                // as its own argument instead of reading it from the filter.
                using (DbCommand dbcommand = DbInstance.GetStoredProcCommand("spCRM_WorkOutListAll"))
                {
                    DbInstance.AddInParameter(dbcommand, "WorkOutStartTime", DbType.DateTime, filter.WorkOutStartTime);
                    DbInstance.AddInParameter(dbcommand, "WorkOutEndTime", DbType.DateTime, filter.WorkOutEndTime);
                    DbInstance.AddInParameter(dbcommand, "CheckState", DbType.String, filter.CheckState.HasValue ? CheckStateTypeDBMap.ToDBString(filter.CheckState.Value) : "");
                    DbInstance.AddInParameter(dbcommand, "SignState", DbType.String, filter.SignState.HasValue ? SignStateTypeDBMap.ToDBString(filter.SignState.Value) : "");
                    DbInstance.AddInParameter(dbcommand, "WorkOutUser", DbType.String, filter.WorkOutUser);
                    // The current user is bound as chvEmployeeTypeID, the same name
                    // GetCoWorkOutList uses for its user argument.
                    DbInstance.AddInParameter(dbcommand, "chvEmployeeTypeID", DbType.String, currUserTypeId);
                    DbInstance.AddInParameter(dbcommand, "PageSize", DbType.Int32, filter.PageSize);
                    DbInstance.AddInParameter(dbcommand, "PageNo", DbType.Int32, filter.PageIndex);
                    DbInstance.AddOutParameter(dbcommand, "TotalCount", DbType.Int32, 4);

                    DataTable dtO_WorkOut = DbInstance.ExecuteDataSet(dbcommand).Tables[0];
                    // The total is written back into filter.TotalCount in the same way as in the
                    // other list methods.
                    filter.TotalCount = Convert.ToInt32(DbInstance.GetParameterValue(dbcommand, "@TotalCount"));
                    return dtO_WorkOut;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex.ToString()));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }

        #endregion

        #region 新增外出
        /// <summary>
        /// 新增外出信息
        /// </summary>
        /// <param name="workInfo">WorkOutInfo</param>
        public string InsertWorkOutInfo(WorkOutInfo workInfo)
        {
            try
            {
                // Parameter names in this method carry the @ prefix. Each nullable status is
                // replaced by a default before mapping, so the record is always sent a concrete
                // code.
                using (DbCommand dbcommand = DbInstance.GetStoredProcCommand("spCRM_WorkOutAdd"))
                {
                    DbInstance.AddInParameter(dbcommand, "@Subject", DbType.String, workInfo.Subject);
                    DbInstance.AddInParameter(dbcommand, "@WorkOutUser", DbType.String, workInfo.WorkOutUser);
                    DbInstance.AddInParameter(dbcommand, "@Department", DbType.String, workInfo.Department);
                    // WorkOutDay is bound as Decimal, so a fractional day count such as 0.5 is
                    // kept rather than rounded.
                    DbInstance.AddInParameter(dbcommand, "@WorkOutDay", DbType.Decimal, workInfo.WorkOutDay);
                    DbInstance.AddInParameter(dbcommand, "@WorkOutStartTime", DbType.DateTime, workInfo.WorkOutStartTime);
                    DbInstance.AddInParameter(dbcommand, "@WorkOutEndTime", DbType.DateTime, workInfo.WorkOutEndTime);
                    DbInstance.AddInParameter(dbcommand, "@LeaveType", DbType.Int32, workInfo.LeaveType);
                    DbInstance.AddInParameter(dbcommand, "@WorkOutContent", DbType.String, workInfo.WorkOutContent);
                    // Null defaults: CheckBefore for the check status and SignBefore for the sign
                    // status.
                    DbInstance.AddInParameter(dbcommand, "@CheckStatus", DbType.String, workInfo.CheckStatus.HasValue ? CheckStateTypeDBMap.ToDBString(workInfo.CheckStatus.Value) : CheckStateTypeDBMap.ToDBString(CheckStateType.CheckBefore));
                    DbInstance.AddInParameter(dbcommand, "@SignStatus", DbType.String, workInfo.SignStatus.HasValue ? SignStateTypeDBMap.ToDBString(workInfo.SignStatus.Value) : SignStateTypeDBMap.ToDBString(SignStateType.SignBefore));
                    // Null defaults: Simultaneity for the order of sign and Normal for the message
                    // method. UpdateWorkOutInfo applies the same two defaults.
                    DbInstance.AddInParameter(dbcommand, "@OrderOfSign", DbType.String, workInfo.CheckType.HasValue ? CheckMethodTypeDBMap.ToDBString(workInfo.CheckType.Value) : CheckMethodTypeDBMap.ToDBString(CheckMethodType.Simultaneity));
                    DbInstance.AddInParameter(dbcommand, "@WayOfSendMessage", DbType.String, workInfo.SignType.HasValue ? SignMethodTypeDBMap.ToDBString(workInfo.SignType.Value) : SignMethodTypeDBMap.ToDBString(SignMethodType.Normal));
                    DbInstance.AddInParameter(dbcommand, "@CreateTypeId", DbType.String, workInfo.CreateTypeId);
                    // This output receives the new record's id, up to 30 characters. It is read
                    // only when the return code signals success.
                    DbInstance.AddOutParameter(dbcommand, "@TypeId", DbType.String, 30);
                    // This captures the procedure's RETURN value, bound as a string so it can be
                    // compared with the text "0" below.
                    DbInstance.AddParameter(dbcommand, "@return", DbType.String, ParameterDirection.ReturnValue, "", System.Data.DataRowVersion.Current, null);
                    DbInstance.ExecuteNonQuery(dbcommand);
                    // ExecuteNonQuery must finish before the return value and the output parameter
                    // hold their values.
                    string ret = dbcommand.Parameters["@return"].Value.ToString();
                    // Example: a return of "0" copies the generated id into workInfo.TypeId. Any
                    // other code, such as "1", sets TypeId to empty, so a caller can test either
                    // the returned code or TypeId.
                    if (ret == "0")
                    {//成功
                        workInfo.TypeId = DbInstance.GetParameterValue(dbcommand, "@TypeId").ToString();
                    }
                    else
                    {//失败
                        workInfo.TypeId = string.Empty;
                    }

                    // The raw code is returned, so callers see the exact value and not just
                    // success or failure.
                    return ret;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex.ToString()));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 编辑外出
        /// <summary>
        /// 修改外出信息
        /// </summary>
        /// <param name="workInfo">WorkOutInfo</param>
        public string UpdateWorkOutInfo(WorkOutInfo workInfo)
        {
            try
            {
                // The row to change is identified by workInfo.TypeId. Unlike InsertWorkOutInfo, no
                // check or sign status is bound, so this call passes no state values.
                using (DbCommand dbcommand = DbInstance.GetStoredProcCommand("spCRM_WorkOutEdit"))
                {
                    //接收外出实体类对象参数
                    DbInstance.AddInParameter(dbcommand, "@TypeId", DbType.String, workInfo.TypeId);
                    DbInstance.AddInParameter(dbcommand, "@Subject", DbType.String, workInfo.Subject);
                    DbInstance.AddInParameter(dbcommand, "@WorkOutUser", DbType.String, workInfo.WorkOutUser);
                    DbInstance.AddInParameter(dbcommand, "@Department", DbType.String, workInfo.Department);
                    DbInstance.AddInParameter(dbcommand, "@WorkOutDay", DbType.Decimal, workInfo.WorkOutDay);
                    DbInstance.AddInParameter(dbcommand, "@WorkOutStartTime", DbType.DateTime, workInfo.WorkOutStartTime);
                    DbInstance.AddInParameter(dbcommand, "@WorkOutEndTime", DbType.DateTime, workInfo.WorkOutEndTime);
                    DbInstance.AddInParameter(dbcommand, "@LeaveType", DbType.Int32, workInfo.LeaveType);
                    DbInstance.AddInParameter(dbcommand, "@WorkOutContent", DbType.String, workInfo.WorkOutContent);
                    // These are the same null defaults as on insert: Simultaneity for the order of
                    // sign and Normal for the message method.
                    DbInstance.AddInParameter(dbcommand, "@OrderOfSign", DbType.String, workInfo.CheckType.HasValue ? CheckMethodTypeDBMap.ToDBString(workInfo.CheckType.Value) : CheckMethodTypeDBMap.ToDBString(CheckMethodType.Simultaneity));
                    DbInstance.AddInParameter(dbcommand, "@WayOfSendMessage", DbType.String, workInfo.SignType.HasValue ? SignMethodTypeDBMap.ToDBString(workInfo.SignType.Value) : SignMethodTypeDBMap.ToDBString(SignMethodType.Normal));
                    // EditorTypeId is bound here in place of CreateTypeId, which only the insert
                    // sends.
                    DbInstance.AddInParameter(dbcommand, "@EditorTypeId", DbType.String, workInfo.EditorTypeId);

                    DbInstance.AddParameter(dbcommand, "@return", DbType.String, ParameterDirection.ReturnValue, "", System.Data.DataRowVersion.Current, null);
                    DbInstance.ExecuteNonQuery(dbcommand);

                    // The procedure's code is returned unchanged. Unlike insert, nothing on
                    // workInfo is written back.
                    return dbcommand.Parameters["@return"].Value.ToString();
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex.ToString()));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 查询外出详细
        /// <summary>
        /// Returns the work-out row for one TypeID together with display names. The table has zero
        /// rows when no row matches.
        /// </summary>
        public DataTable SelectWorkOutDetail(string typeId)
        {
            try
            {
                // LEFT JOINs keep the work-out row even when its department or an employee is
                // missing, leaving that name null. CRM_Employee is joined three times under
                // separate aliases for the work-out user, the creator and the editor.
                // LeaveTypeName is a fixed literal, not a lookup.
                string cmStr = @"SELECT a.*,'外出' AS LeaveTypeName,c.Name AS DepartmentName,wlu.Name AS WorkOutUserName,
                                   ct.Name AS CreateName,et.Name AS EditorName FROM T_ZalvoLioPliugin_WorkOut AS a
                                    LEFT JOIN dbo.CRM_Department AS c ON a.Department = c.TypeID
                                    LEFT JOIN dbo.CRM_Employee AS wlu ON a.WorkOutUser = wlu.TypeID
                                    LEFT JOIN dbo.CRM_Employee AS ct ON a.CreateTypeId = ct.TypeID
                                    LEFT JOIN dbo.CRM_Employee AS et ON a.EditorTypeId = et.TypeID
					              WHERE a.[TypeID]=@TypeID";
                using (DbCommand dbcommand = DbInstance.GetSqlStringCommand(cmStr))
                {
                    // The id passes through ReplaceSqlInjectChar and is then bound as a parameter,
                    // not spliced into the SQL text.
                    DbInstance.AddInParameter(dbcommand, "@TypeID", DbType.String, typeId.ReplaceSqlInjectChar());
                    return DbInstance.ExecuteDataSet(dbcommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex.ToString()));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 删除外出
        /// <summary>
        /// Runs spCRM_WorkOutRemove for one TypeId. No return code or affected-row count is read,
        /// so deleting an id that does not exist looks the same to the caller as a real delete.
        /// </summary>
        public void DeleteWorkOutInfo(string typeId)
        {
            try
            {
                using (DbCommand dbcommand = DbInstance.GetStoredProcCommand("spCRM_WorkOutRemove"))
                {
                    DbInstance.AddInParameter(dbcommand, "@typeid", DbType.String, typeId);
                    DbInstance.ExecuteNonQuery(dbcommand);

                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex.ToString()));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 统计
        /// <summary>
        /// Counts rows with a non-null id across the whole work-out table, with no filter by user,
        /// date or state.
        /// </summary>
        public int SelectWorkOutTotal()
        {
            try
            {
                string cmStr = @"select count(id) from T_ZalvoLioPliugin_WorkOut";
                using (DbCommand dbcommand = DbInstance.GetSqlStringCommand(cmStr))
                {
                    // ExecuteScalar yields the first column of the first row, here the single
                    // count value. Convert.ToInt32 turns that boxed result into an int.
                    return Convert.ToInt32(DbInstance.ExecuteScalar(dbcommand));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex.ToString()));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion
        #region 查询下一个签批人
        /// <summary>
        /// 查询下一个签批人
        /// </summary>
        /// <param name="TypeId"></param>
        /// <returns></returns>
        public DataTable SelectNextCheck(string TypeId)
        {
            // Picks the lowest-ID Signatary row of this work-out whose opinion is still null.
            // Example: signatories with IDs 5, 6 and 7, where only 5 has an opinion, give row 6.
            // Once every signatory has an opinion, the table is empty, so callers must test
            // Rows.Count. This string is built before the try block, outside its handlers.
            string sql = @"SELECT TOP 1 * FROM [T_ZalvoLioPliugin_WorkOutCoEmployee] WHERE [WOTypeId]=@TypeId  and ISNULL(opinion,'Null')='Null' AND [Style]='Signatary' ORDER BY [ID]";
            try
            {
                using (DbCommand dbcommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbcommand, "TypeId", DbType.String, TypeId);
                    // The first table holds at most one row because of TOP 1.
                    return DbInstance.ExecuteDataSet(dbcommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex.ToString()));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }

        }
        #endregion

        #region   查询协同管理外出列表
        /// <summary>
        /// 查询协同管理外出列表
        /// </summary>
        /// <param name="usertypeid">当前用户</param>
        /// <param name="filter">搜索条件</param>
        /// <param name="RowCount">总数</param>
        /// <returns></returns>
        public DataTable GetCoWorkOutList(string usertypeid, WorkOutFileter filter, out int RowCount)
        {
            try
            {
               // Turns a comma list into quoted SQL literals after ReplaceSqlInjectChar: for
               // example "a,b" becomes "'a','b'". The result is written back into
               // filter.excelueds, so passing the same filter again quotes the values a second
               // time.
               if (!string.IsNullOrWhiteSpace(filter.excelueds))
               {
                    filter.excelueds = string.Join(",", filter.excelueds.ReplaceSqlInjectChar().Split(',').Select(str => "'" + str + "'"));
               }
                using (DbCommand dbcommand = DbInstance.GetStoredProcCommand("spCRM_CoWorkOutList"))
                {
                    // CoObjectType is mapped without a null check. ObjectB, when set, is sent as
                    // its ToString() text, and as an empty string otherwise.
                    DbInstance.AddInParameter(dbcommand, "@chvObjectA", DbType.String, CrmBizObjectTypeDBMap.ToDBString(filter.CoObjectType));
                    DbInstance.AddInParameter(dbcommand, "@chvObjectATypeID", DbType.String, filter.CoObjectTypeId);
                    DbInstance.AddInParameter(dbcommand, "@chvObjectB", DbType.String, filter.ObjectB.HasValue ? filter.ObjectB.Value.ToString() : string.Empty);
                    DbInstance.AddInParameter(dbcommand, "@chvObjectBTypeID", DbType.String, filter.ObjectBTypeID);
                    DbInstance.AddInParameter(dbcommand, "@chvEmployeeTypeID", DbType.String, usertypeid);
                    DbInstance.AddInParameter(dbcommand, "@WorkOutStartTime", DbType.DateTime, filter.WorkOutStartTime);
                    DbInstance.AddInParameter(dbcommand, "@WorkOutEndTime", DbType.DateTime, filter.WorkOutEndTime);
                    DbInstance.AddInParameter(dbcommand, "@WorkOutUser", DbType.String, filter.WorkOutUser);
                    // This binds the quoted list built above. A null or blank value skips the
                    // quoting and is passed on exactly as it came.
                    DbInstance.AddInParameter(dbcommand, "@excelueds", DbType.String, filter.excelueds);
                    // PageNo is bound before PageSize here, the reverse of the other list methods.
                    // The values are matched by name, not position.
                    DbInstance.AddInParameter(dbcommand, "@PageNo", DbType.Int32, filter.PageIndex);
                    DbInstance.AddInParameter(dbcommand, "@PageSize", DbType.Int32, filter.PageSize);
                    DbInstance.AddOutParameter(dbcommand, "@TotalCount", DbType.Int32, 4);
                    DataTable dt = DbInstance.ExecuteDataSet(dbcommand).Tables[0];
                    // RowCount is read from the output only when this page has rows. An empty
                    // page, including one past the last page, reports 0 even when the full result
                    // is not empty.
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        // This is a direct (int) cast, unlike the Convert.ToInt32 used by the
                        // other list methods. It needs a boxed Int32 and throws
                        // InvalidCastException on DBNull.
                        RowCount = (int)DbInstance.GetParameterValue(dbcommand, "@TotalCount");
                    }
                    else
                    {
                        RowCount = 0;
                    }
                    // The table is returned even when it has no rows. RowCount is assigned on
                    // every path that returns normally.
                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex.ToString()));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion
    }
}
