/*
 * Reads and writes the HelpMe plugin's parameter settings, customer-service account bindings and
 * contact data used for synchronization, through the inherited DbInstance database object. Each
 * method builds one DbCommand from inline T-SQL or a stored procedure, binds its parameters, runs
 * it inside a using block and returns a DataTable, DataSet, scalar, status code or out values.
 * Paged queries write the total row count back into the filter they receive, so callers read
 * filter.TotalCount after the call returns. Every method handles errors the same way:
 * CrmCustomException is rethrown unchanged, while database and other exceptions are logged with a
 * localized prefix and rethrown as ProgramException carrying only the original message. The
 * methods keep no state between calls, so they can be called in any order.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Linq;
using ZalvoLio.Common;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using Microsoft.Practices.EnterpriseLibrary.Data;
using ZalvoLio.Model;

namespace ZalvoLio.Plugin.HelpMeManage
{
    /// <summary>
    /// 帮我吧管理
    /// </summary>
    public class HelpMeManagerDAL : CrmDalBase
    {
        #region====================参数设置=====================

        /// <summary>
        /// 帮我吧参数设置
        /// </summary>
        /// <param name="info"></param>        
        public void InsertOrUpdateSetting(HelpMeSettingInfo info)
        {
            // Every method in this class uses the same try block with three catch clauses. They
            // are tried in order, so a CrmCustomException passes through untouched before the
            // general Exception clause could wrap it.
            try
            {
                // Runs as one batch: an upsert of the single settings row, then the creation of a
                // dispatch task if none exists yet. If the settings table holds any row, only the
                // row whose ID equals @ID is updated; otherwise a new row is inserted. Saving the
                // settings a second time never adds a second dispatch task, because the NOT EXISTS
                // check finds the one created on the first save.
                string insertSql = @"
                                IF EXISTS(SELECT 1 FROM T_ZalvoLioPlugin_HelpMe_ParameterSetting)
	                                UPDATE T_ZalvoLioPlugin_HelpMe_ParameterSetting SET VendorId=@VendorId,AuthCode=@AuthCode,FeeType=@FeeType,EnableModifyLinkMan=@EnableModifyLinkMan,ServiceStyleTypeID=@ServiceStyleTypeID,IntervalHours=@IntervalHours WHERE ID=@ID
                                ELSE
	                                INSERT INTO T_ZalvoLioPlugin_HelpMe_ParameterSetting (VendorId,AuthCode,FeeType,EnableModifyLinkMan,ServiceStyleTypeID,IntervalHours)VALUES(@VendorId,@AuthCode,@FeeType,@EnableModifyLinkMan,@ServiceStyleTypeID,@IntervalHours)

                                --创建定时任务，同步服务记录是只要有任务就同步,26是BehindTaskType枚举中的值
                                --添加任务是参照BehindTaskDAL的InsertTask方法写的
                                IF NOT EXISTS(SELECT 1 FROM CRM_DispatchTask WHERE ExecuteAction=26)
                                BEGIN
	                                INSERT CRM_DispatchTask
	                                (
		                                Tasker,
		                                ExecuteAction,
		                                CreateDate,
		                                Status,
		                                ErrCount,
		                                CobjectTypeId,
		                                IsTempTask
	                                )
	                                VALUES
	                                ('0000000000',
		                                26,
		                                GETDATE(),
		                                0,
		                                0,
		                                NULL,
		                                0
	                                );
                                END
                                ";

                // The using block disposes the command once it has run, even when execution
                // throws.
                using (DbCommand insertDbc = DbInstance.GetSqlStringCommand(insertSql))
                {
                    // @ID is used only by the UPDATE branch. On a first save, when the table is
                    // empty, the INSERT ignores it and the database assigns the key.
                    DbInstance.AddInParameter(insertDbc, "@ID", DbType.Int32, info.Id);
                    DbInstance.AddInParameter(insertDbc, "@VendorId", DbType.String, info.VendorId);
                    DbInstance.AddInParameter(insertDbc, "@AuthCode", DbType.String, info.AuthCode);
                    DbInstance.AddInParameter(insertDbc, "@FeeType", DbType.Int32, info.FeeType);
                    DbInstance.AddInParameter(insertDbc, "@EnableModifyLinkMan", DbType.Boolean, info.EnableModifyLinkMan);
                    DbInstance.AddInParameter(insertDbc, "@ServiceStyleTypeID", DbType.String, info.ServiceStyleTypeID);
                    DbInstance.AddInParameter(insertDbc, "@IntervalHours", DbType.Int32, info.IntervalHours);
                    // Nothing is returned. A caller that needs the stored values or the new ID
                    // reads them back through SelectSetting.
                    DbInstance.ExecuteNonQuery(insertDbc);
                }
            }
            catch (CrmCustomException)
            {
                // A bare throw keeps the original stack trace of the custom exception.
                throw;
            }
            catch (DbException ex)
            {
                // Database failures are logged with the data-access message followed by the full
                // exception text, which includes the stack trace, on the next line.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                // Only the message goes into the new ProgramException. The inner exception and its
                // stack survive only in the log entry written just above.
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                // Any other failure is logged under the unknown-error message. This also covers a
                // NullReferenceException, for example one raised when a null info reaches the
                // parameter bindings.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 取得帮我吧参数
        /// </summary>
        public DataTable SelectSetting()
        {
            try
            {
                // The LEFT JOIN keeps the settings row even when its ServiceStyleTypeID matches no
                // service style; in that case ServiceStyleName comes back as NULL. The result is
                // an empty table when nothing has been saved yet.
                string selectSql = "SELECT a.*,b.Name AS ServiceStyleName FROM T_ZalvoLioPlugin_HelpMe_ParameterSetting AS a LEFT JOIN dbo.CRM_ServiceManageStyle AS b ON a.ServiceStyleTypeID = b.TypeID";

                using (DbCommand selectDbc = DbInstance.GetSqlStringCommand(selectSql))
                {
                    // ExecuteDataSet fills a new DataSet, and the first table is the only result
                    // set this query produces.
                    return DbInstance.ExecuteDataSet(selectDbc).Tables[0];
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
        /// 选择可参与同步的区域性质类型
        /// </summary>
        /// <param name="styleTypeIdStr"></param>
        public void InsertOrUpdateInterunitStyle(string styleTypeIdStr)
        {
            try
            {
                // Replaces the whole selection in one batch: every existing row is deleted, then
                // one row is inserted for each comma-separated item that dbo.f_split returns. For
                // example, "3,5" leaves exactly two rows, 3 and 5, whatever was stored before.
                string insertUpdateSql = @"
                                DELETE FROM T_ZalvoLioPlugin_HelpMe_InterunitStyleSetting
	
	                            INSERT INTO T_ZalvoLioPlugin_HelpMe_InterunitStyleSetting(StyleTypeId)
                                SELECT a FROM dbo.f_split(@styleTypeIdStr,',')
                                ";

                using (DbCommand insertUpdateDbc = DbInstance.GetSqlStringCommand(insertUpdateSql))
                {
                    // The list travels as a single string parameter, and dbo.f_split does the
                    // splitting on the server.
                    DbInstance.AddInParameter(insertUpdateDbc, "@styleTypeIdStr", DbType.String, styleTypeIdStr);
                    DbInstance.ExecuteNonQuery(insertUpdateDbc);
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
        /// 取得区域性质类型
        /// </summary>
        public DataTable SelectInterunitStyle()
        {
            try
            {
                // The INNER JOIN drops any saved style ID that has no matching CRM_InterunitStyle
                // row, so this can return fewer rows than InsertOrUpdateInterunitStyle stored.
                string selectSql = @"SELECT a.StyleTypeId,b.Name AS StyleName 
	                            FROM T_ZalvoLioPlugin_HelpMe_InterunitStyleSetting AS a 
	                            INNER JOIN dbo.CRM_InterunitStyle AS b ON a.StyleTypeId = b.TypeID";

                using (DbCommand selectDbc = DbInstance.GetSqlStringCommand(selectSql))
                {
                    return DbInstance.ExecuteDataSet(selectDbc).Tables[0];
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
        #endregion

        #region==================客服管理=====================

        /// <summary>
        /// 新增帮我吧客服
        /// </summary>
        /// <param name="info"></param>
        /// <returns>1=职员已绑定帮我吧账号,2=帮我吧账号已被绑定</returns>
        public int InsertKf(HelpMeKfInfo info)
        {
            try
            {
                // The checks run in order: the employee binding first, then the account binding.
                // When both conflict, the result is 1. The row is inserted only when neither check
                // matches, with CreateDate taken from the server clock.
                string insertSql = @"
                                IF EXISTS(SELECT 1 FROM T_ZalvoLioPlugin_HelpMe_KFList WHERE EmployeeTypeID=@EmployeeTypeID)
	                                SET @Error = 1 --职员已绑定帮我吧账号
                                ELSE IF EXISTS(SELECT 1 FROM T_ZalvoLioPlugin_HelpMe_KFList WHERE BwbId=@BwbId)
	                                SET @Error = 2 --帮我吧账号已被绑定
                                ELSE
                                BEGIN
                                    INSERT INTO dbo.T_ZalvoLioPlugin_HelpMe_KFList ( EmployeeTypeID,BwbId,CreatorTypeID,CreateDate )VALUES(@EmployeeTypeID,@BwbId,@CreatorTypeID,GETDATE())

	                                SET @Error = 0 --正常执行
                                END
                             ";

                using (DbCommand insertDbc = DbInstance.GetSqlStringCommand(insertSql))
                {
                    DbInstance.AddInParameter(insertDbc, "@EmployeeTypeID", DbType.String, info.EmployeeTypeId);
                    DbInstance.AddInParameter(insertDbc, "@BwbId", DbType.String, info.BwbId);
                    DbInstance.AddInParameter(insertDbc, "@CreatorTypeID", DbType.Int32, info.CreatorTypeId);
                    // @Error is an output-only Int32 with size 4. The SQL batch sets it on every
                    // branch, so it always has a value after execution.
                    DbInstance.AddOutParameter(insertDbc, "@Error", DbType.Int32, 4);
                    DbInstance.ExecuteNonQuery(insertDbc);

                    // The value is read after ExecuteNonQuery, because output parameters are
                    // filled only once the command has run. 0 means the row was inserted; 1 and 2
                    // are the conflicts listed in the doc comment.
                    return Convert.ToInt32(DbInstance.GetParameterValue(insertDbc, "@Error"));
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
        /// 更新帮我吧客服
        /// </summary>
        /// <param name="info"></param>
        /// <returns>1=职员已绑定帮我吧账号,2=帮我吧账号已被绑定</returns>
        public int UpdateKf(HelpMeKfInfo info)
        {
            try
            {
                // The duplicate checks exclude the row being edited (Id <> @Id). Saving a row with
                // its own unchanged EmployeeTypeID and BwbId therefore returns 0 instead of
                // reporting a conflict with itself. Only EmployeeTypeID and BwbId are changed; the
                // creator and creation date stay as they were.
                string updateSql = @"
                                IF EXISTS(SELECT 1 FROM T_ZalvoLioPlugin_HelpMe_KFList WHERE EmployeeTypeID=@EmployeeTypeID AND Id <> @Id)
                                    SET @Error = 1 --职员已绑定帮我吧账号
                                ELSE IF EXISTS(SELECT 1 FROM T_ZalvoLioPlugin_HelpMe_KFList WHERE BwbId=@BwbId AND Id <> @Id)
                                    SET @Error = 2 --帮我吧账号已被绑定
                                ELSE
                                BEGIN
	                                UPDATE T_ZalvoLioPlugin_HelpMe_KFList SET EmployeeTypeID=@EmployeeTypeID,BwbId=@BwbId WHERE Id=@Id
                                    SET @Error = 0 --正常执行
                                END
                             ";

                using (DbCommand updateDbc = DbInstance.GetSqlStringCommand(updateSql))
                {
                    // @Id is used both in the exclusion tests and in the UPDATE's WHERE clause. An
                    // Id that matches no row still returns 0, but updates nothing.
                    DbInstance.AddInParameter(updateDbc, "@Id", DbType.Int32, info.Id);
                    DbInstance.AddInParameter(updateDbc, "@EmployeeTypeID", DbType.String, info.EmployeeTypeId);
                    DbInstance.AddInParameter(updateDbc, "@BwbId", DbType.String, info.BwbId);
                    DbInstance.AddOutParameter(updateDbc, "@Error", DbType.Int32, 4);
                    DbInstance.ExecuteNonQuery(updateDbc);

                    // The result codes are the same as InsertKf's, so callers can map both methods
                    // to the same messages.
                    return Convert.ToInt32(DbInstance.GetParameterValue(updateDbc, "@Error"));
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
        /// 删除帮我吧客服
        /// </summary>
        /// <param name="Id"></param>
        public void DeleteKf(int Id)
        {
            try
            {
                // Deleting an Id that does not exist affects no rows and raises no error.
                string deleteSql = @"
                                DELETE FROM T_ZalvoLioPlugin_HelpMe_KFList WHERE ID=@Id
                             ";

                using (DbCommand deleteDbc = DbInstance.GetSqlStringCommand(deleteSql))
                {
                    DbInstance.AddInParameter(deleteDbc, "@Id", DbType.Int32, Id);
                    DbInstance.ExecuteNonQuery(deleteDbc);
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
        /// 帮我吧客服详细
        /// </summary>
        /// <param name="Id"></param>
        public DataTable SelectKfDetail(int Id)
        {
            try
            {
                // The INNER JOIN on the bound employee means a binding whose employee no longer
                // exists returns no row. The LEFT JOIN keeps the row when the creator is missing,
                // with CreatorName left NULL. An unknown Id yields an empty table, not an
                // exception.
                string selectSql = @"
                                SELECT a.Id,a.EmployeeTypeID,b.Name AS EmployeeName, a.BwbId,a.CreatorTypeID,c.Name AS CreatorName, a.CreateDate FROM T_ZalvoLioPlugin_HelpMe_KFList AS a
                                INNER JOIN dbo.CRM_Employee AS b ON a.EmployeeTypeID = b.TypeID
                                LEFT JOIN dbo.CRM_Employee AS c ON a.CreatorTypeID = c.TypeID
                                WHERE a.Id = @Id
                            ";

                using (DbCommand selectDbc = DbInstance.GetSqlStringCommand(selectSql))
                {
                    DbInstance.AddInParameter(selectDbc, "@Id", DbType.Int32, Id);
                    return DbInstance.ExecuteDataSet(selectDbc).Tables[0];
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
        /// 列出帮我吧客服
        /// </summary>
        public DataTable SelectKfList(FilterBaseWithPager filter)
        {
            try
            {
                // Keyword filtering and paging happen inside the stored procedure; this method
                // only passes the filter values in and reads the total back.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("P_ZalvoLioPlugin_HelpMe_KFList"))
                {
                   
                    DbInstance.AddInParameter(cmd, "@Keywords", DbType.String, filter.Keywords);
                    DbInstance.AddInParameter(cmd, "@PageIndex", DbType.Int32, filter.PageIndex);
                    DbInstance.AddInParameter(cmd, "@PageSize", DbType.Int32, filter.PageSize);
                    // @TotalCount receives the number of matching rows across all pages, not the
                    // number of rows in this page.
                    DbInstance.AddOutParameter(cmd, "@TotalCount", DbType.Int32, 4);
                    DataTable dt = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    // The filter object is changed in place, so the caller's instance carries the
                    // total after the call. Convert.ToInt32 runs only after ExecuteDataSet, once
                    // the output value has been filled.
                    filter.TotalCount = Convert.ToInt32(DbInstance.GetParameterValue(cmd, "@TotalCount"));

                    return dt;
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
        #endregion

        #region==================区域同步================

        /// <summary>
        /// 取得可被同步到帮我吧的区域列表
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="resultTotalCount">TRUE为返回记录总行数</param>
        /// <returns></returns>
        public DataTable SelectSyncInterunitList(FilterBaseWithPager filter, bool resultTotalCount)
        {
            try
            {
                // Only the paging values and the count flag are sent; the filter's Keywords are
                // not passed to this procedure.
                using (DbCommand dbc = DbInstance.GetStoredProcCommand("P_ZalvoLioPlugin_HelpMe_SyncInterunitList"))
                {
                    DbInstance.AddInParameter(dbc, "@PageIndex", DbType.Int32, filter.PageIndex);
                    DbInstance.AddInParameter(dbc, "@PageSize", DbType.Int32, filter.PageSize);
                    // Passed through to the procedure, which uses it to decide whether to compute
                    // the total row count.
                    DbInstance.AddInParameter(dbc, "@resultTotalCount", DbType.Boolean, resultTotalCount);
                    DbInstance.AddOutParameter(dbc, "@TotalCount", DbType.Int32, 4);
                    DataTable dt = DbInstance.ExecuteDataSet(dbc).Tables[0];
                    // TotalCount is read back whatever resultTotalCount was, so the caller's
                    // filter is overwritten on every call.
                    filter.TotalCount = Convert.ToInt32(DbInstance.GetParameterValue(dbc, "@TotalCount"));

                    return dt;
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
        /// 取得要同步到帮我吧区域的联系人
        /// </summary>
        /// <param name="interunitIdStr">如果为NULL或EMPTY则表示按所有区域处理</param>
        /// <returns></returns>
        public DataSet SelectInterunitByIdList(string interunitIdStr)
        {
            try
            {
                // A null or empty ID list is passed through unchanged; per the parameter doc, the
                // procedure then treats it as all areas.
                using (DbCommand dbc = DbInstance.GetStoredProcCommand("P_ZalvoLioPlugin_HelpMe_InterunitByIDList"))
                {
                    DbInstance.AddInParameter(dbc, "@InterunitIdStr", DbType.String, interunitIdStr);
                    // The whole DataSet is returned rather than Tables[0], so callers can reach
                    // every result set the procedure produces.
                    return DbInstance.ExecuteDataSet(dbc);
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
        /// 根据区域客户名称取得要同步到帮我吧区域的联系人
        /// </summary>
        /// <param name="interunitName">如果为NULL或EMPTY则表示按所有区域处理</param>
        /// <returns></returns>
        public DataSet SelectInterunitByInterunitNameList(string interunitName)
        {
            try
            {
                // Works like SelectInterunitByIdList, but selects areas by customer name instead
                // of by an ID list, and also returns the whole DataSet.
                using (DbCommand dbc = DbInstance.GetStoredProcCommand("P_ZalvoLioPlugin_HelpMe_InterunitByInterunitNameList"))
                {
                    DbInstance.AddInParameter(dbc, "@InterunitName", DbType.String, interunitName);
                    return DbInstance.ExecuteDataSet(dbc);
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
        /// 根据联系人手机号或姓名取得要同步到帮我吧区域的联系人
        /// </summary>
        /// <param name="key"></param>
        /// <param name="type">1=手机，2=姓名</param>
        /// <returns></returns>
        public DataSet SelectInterunitByLinkManList(string key, string type)
        {
            try
            {
                // The contacts to synchronize are found by a contact's phone number or name rather
                // than by area.
                using (DbCommand dbc = DbInstance.GetStoredProcCommand("P_ZalvoLioPlugin_HelpMe_InterunitByLinkManList"))
                {
                    DbInstance.AddInParameter(dbc, "@key", DbType.String, key);
                    // type is sent as a string, not an integer, so callers pass "1" for phone or
                    // "2" for name, matching the codes in the doc comment.
                    DbInstance.AddInParameter(dbc, "@type", DbType.String, type);
                    return DbInstance.ExecuteDataSet(dbc);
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
        #endregion

        #region======================联系地址相关==========================

        /// <summary>
        /// 更改联系人
        /// </summary>
        /// <param name="linkManId"></param>
        /// <param name="linkManMobilePhone"></param>
        /// <param name="linkManName"></param>
        /// <param name="linkManDescription"></param>
        public void UpdateCrmLinkManInfo(int linkManId, string linkManMobilePhone, string linkManName, string linkManDescription)
        {
            try
            {
                // Overwrites exactly three columns of one contact by its ID; the contact's other
                // columns are left unchanged. An ID with no matching row updates nothing and
                // raises no error.
                string sql = @"
                                UPDATE CRM_LinkMan SET Name=@Name, MobilePhone=@MobilePhone, [Description]=@Description WHERE ID=@ID
                             ";

                using (DbCommand dbc = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbc, "@Name", DbType.String, linkManName);
                    DbInstance.AddInParameter(dbc, "@MobilePhone", DbType.String, linkManMobilePhone);
                    DbInstance.AddInParameter(dbc, "@Description", DbType.String, linkManDescription);
                    DbInstance.AddInParameter(dbc, "@ID", DbType.Int32, linkManId);
                    DbInstance.ExecuteNonQuery(dbc);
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
        /// 向区域表中写数据
        /// </summary>
        /// <param name="newInfo"></param>
        public int AddCrmLinkManInfo(LinkManInfo newInfo)
        {
            try
            {
                // The contact is created through the CRM's own stored procedure, which produces
                // its new TypeID and reports success through its return value.
                using (DbCommand dbc = DbInstance.GetStoredProcCommand("spCRM_LinkManAdd"))
                {
                    DbInstance.AddInParameter(dbc, "@chvInterunitTypeID", DbType.String, newInfo.InterunitTypeID);
                    DbInstance.AddInParameter(dbc, "@chvCreatorTypeID", DbType.String, newInfo.CreatorTypeID);
                    // Single quotes are removed from the name before it is stored, so "O'Neil" is
                    // saved as "ONeil". A null Name throws here, and the general catch wraps it as
                    // a ProgramException.
                    DbInstance.AddInParameter(dbc, "@chvName", DbType.String, newInfo.Name.Replace("'", string.Empty));
                    DbInstance.AddInParameter(dbc, "@chvSex", DbType.String, newInfo.Sex);
                    DbInstance.AddInParameter(dbc, "@dtmBirthday", DbType.DateTime, newInfo.BirthDay);
                    DbInstance.AddInParameter(dbc, "@chvJob", DbType.String, newInfo.Job);
                    DbInstance.AddInParameter(dbc, "@chvDepartmentTypeID", DbType.String, newInfo.DepartmentTypeID);
                    DbInstance.AddInParameter(dbc, "@chvDepartment", DbType.String, newInfo.Department);
                    DbInstance.AddInParameter(dbc, "@chvOfficePhone", DbType.String, newInfo.OfficePhone);
                    DbInstance.AddInParameter(dbc, "@chvFax", DbType.String, newInfo.Fax);
                    DbInstance.AddInParameter(dbc, "@chvOfficeEMail", DbType.String, newInfo.OfficeEMail);
                    DbInstance.AddInParameter(dbc, "@chvPersonEMail", DbType.String, newInfo.PersonEMail);
                    DbInstance.AddInParameter(dbc, "@chvMailAddress", DbType.String, newInfo.MailAddress);
                    DbInstance.AddInParameter(dbc, "@chvAddress", DbType.String, newInfo.Address);
                    DbInstance.AddInParameter(dbc, "@chvPostalCode", DbType.String, newInfo.PostalCode);
                    DbInstance.AddInParameter(dbc, "@chvHomePhone", DbType.String, newInfo.HomePhone);
                    DbInstance.AddInParameter(dbc, "@chvCall", DbType.String, newInfo.Call);
                    DbInstance.AddInParameter(dbc, "@chvMobilePhone", DbType.String, newInfo.MobilePhone);
                    DbInstance.AddInParameter(dbc, "@chvMimiPhone", DbType.String, newInfo.MimiPhone);
                    DbInstance.AddInParameter(dbc, "@chvDescription", DbType.String, newInfo.Description);
                    DbInstance.AddInParameter(dbc, "@chvDefaultLinkMan", DbType.Int32, newInfo.DefaultLinkMan);
                    DbInstance.AddInParameter(dbc, "@QQNum", DbType.String, newInfo.QQNum);
                    DbInstance.AddInParameter(dbc, "@Instrist", DbType.String, newInfo.Instrist);
                    DbInstance.AddInParameter(dbc, "@Hometown", DbType.String, newInfo.Hometown);
                    DbInstance.AddInParameter(dbc, "@chvField1", DbType.String, newInfo.Field1);
                    DbInstance.AddInParameter(dbc, "@chvField2", DbType.String, newInfo.Field2);
                    DbInstance.AddInParameter(dbc, "@chvField3", DbType.String, newInfo.Field3);
                    DbInstance.AddInParameter(dbc, "@chvField4", DbType.String, newInfo.Field4);
                    DbInstance.AddInParameter(dbc, "@chvField5", DbType.String, newInfo.Field5);
                    DbInstance.AddInParameter(dbc, "@chvField6", DbType.String, newInfo.Field6);
                    DbInstance.AddInParameter(dbc, "@chvField7", DbType.String, newInfo.Field7);
                    DbInstance.AddInParameter(dbc, "@chvField8", DbType.String, newInfo.Field8);
                    DbInstance.AddInParameter(dbc, "@chvField9", DbType.String, newInfo.Field9);
                    DbInstance.AddInParameter(dbc, "@chvField10", DbType.String, newInfo.Field10);
                    DbInstance.AddInParameter(dbc, "@chvField11", DbType.String, newInfo.Field11);
                    DbInstance.AddInParameter(dbc, "@chvField12", DbType.String, newInfo.Field12);
                    DbInstance.AddInParameter(dbc, "@chvField13", DbType.String, newInfo.Field13);
                    DbInstance.AddInParameter(dbc, "@chvField14", DbType.String, newInfo.Field14);
                    DbInstance.AddInParameter(dbc, "@chvField15", DbType.String, newInfo.Field15);
                    DbInstance.AddInParameter(dbc, "@chvField16", DbType.String, newInfo.Field16);
                    DbInstance.AddInParameter(dbc, "@chvField17", DbType.String, newInfo.Field17);
                    DbInstance.AddInParameter(dbc, "@chvField18", DbType.String, newInfo.Field18);
                    DbInstance.AddInParameter(dbc, "@chvField19", DbType.String, newInfo.Field19);
                    DbInstance.AddInParameter(dbc, "@chvField20", DbType.String, newInfo.Field20);										
                    DbInstance.AddInParameter(dbc, "@isSL", DbType.Int32, newInfo.isSL);
                    DbInstance.AddInParameter(dbc, "@Classification1", DbType.Int32, newInfo.Classification1);
                    // Always false for contacts added through this path, whatever newInfo holds.
                    DbInstance.AddInParameter(dbc, "@AutoCreate", DbType.Boolean, false);
                    DbInstance.AddInParameter(dbc, "@Holiday1", DbType.DateTime, newInfo.Holiday1);
                    DbInstance.AddInParameter(dbc, "@Holiday2", DbType.DateTime, newInfo.Holiday2);
                    DbInstance.AddInParameter(dbc, "@Holiday3", DbType.DateTime, newInfo.Holiday3);
                    DbInstance.AddInParameter(dbc, "@Holiday4", DbType.DateTime, newInfo.Holiday4);
                    DbInstance.AddInParameter(dbc, "@Holiday5", DbType.DateTime, newInfo.Holiday5);
                    DbInstance.AddInParameter(dbc, "@inactive", DbType.Int32, newInfo.Inactive);
                    DbInstance.AddInParameter(dbc, "@WeiXiNumber", DbType.String, newInfo.WeiXiNumber);

                    // The new TypeID comes back as a string of up to 30 characters through this
                    // output parameter.
                    DbInstance.AddOutParameter(dbc, "@chvTypeID", DbType.String, 30);
                    // The procedure's RETURN value is bound as a ReturnValue parameter, which is
                    // how the success check below reads the procedure's result code.
                    DbInstance.AddParameter(dbc, "@Error", DbType.Int32, ParameterDirection.ReturnValue, string.Empty, DataRowVersion.Original, null);

                    DbInstance.ExecuteNonQuery(dbc);

                    // A return value of 0 means success. Any other value returns 0 without
                    // touching newInfo.TypeID, so callers treat 0 as a failed insert.
                    if (Convert.ToInt32(DbInstance.GetParameterValue(dbc, "@Error")) == 0)
                    {
                        // newInfo.TypeID is written back as a side effect. For example, an output
                        // of "1542" sets TypeID to "1542" and the method returns 1542. A TypeID
                        // that is not numeric makes Convert.ToInt32 throw, and that error is
                        // wrapped as a ProgramException.
                        newInfo.TypeID = DbInstance.GetParameterValue(dbc, "@chvTypeID").ToString();
                        return Convert.ToInt32(newInfo.TypeID);
                    }
                    else
                        return 0;
                }
            }
            catch (CrmCustomException) { throw; }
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
        #endregion

        #region===========================同步服务记录=========================

        /// <summary>
        /// 取得帮我吧账号的信息，主要是crm职员姓名
        /// </summary>
        /// <param name="bwbAcc"></param>
        /// <returns></returns>
        public DataTable SelectCrmEmployeeInfo(string bwbAcc)
        {
            try
            {
                // Maps an external HelpMe account ID to the CRM employee bound to it. InsertKf and
                // UpdateKf refuse duplicate BwbId values, so normally at most one row comes back.
                // An unbound account gives an empty table.
                string selectSql = @"SELECT a.EmployeeTypeID,b.Name as EmployeeName FROM dbo.T_ZalvoLioPlugin_HelpMe_KFList AS a
                                INNER JOIN dbo.CRM_Employee AS b ON a.EmployeeTypeID = b.TypeID WHERE a.BwbId=@BwbId";

                using (DbCommand dbc = DbInstance.GetSqlStringCommand(selectSql))
                {
                    // bwbAcc is matched against BwbId by equality, so the caller must pass the
                    // account exactly as it is stored.
                    DbInstance.AddInParameter(dbc, "@BwbId", DbType.String, bwbAcc);

                    return DbInstance.ExecuteDataSet(dbc).Tables[0];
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
        /// 取得职员ID集合对应的帮我吧账号集合(客服)
        /// </summary>
        /// <param name="bwbServiceNameStr">逗号分隔</param>
        /// <returns></returns>
        public DataTable SelectCrmEmployeeList(string bwbServiceNameStr)
        {
            try
            {
                // dbo.f_split turns the comma-separated list into rows with a column named a, and
                // the join keeps only the bound accounts in that list. DISTINCT removes repeats,
                // so "k1,k2,k1" gives at most two rows. Accounts that are not bound, or whose
                // employee is missing, are dropped.
                string selectSql = @"SELECT DISTINCT a.BwbId,b.Name FROM dbo.T_ZalvoLioPlugin_HelpMe_KFList AS a
                                INNER JOIN dbo.CRM_Employee AS b ON a.EmployeeTypeID = b.TypeID
                                INNER JOIN dbo.f_split(@bwbServiceNameStr,',') AS c ON a.BwbId = c.a";

                using (DbCommand dbc = DbInstance.GetSqlStringCommand(selectSql))
                {
                    // The whole list is sent as one string and split on the server, so the number
                    // of accounts does not change the number of parameters.
                    DbInstance.AddInParameter(dbc, "@bwbServiceNameStr", DbType.String, bwbServiceNameStr);
                    return DbInstance.ExecuteDataSet(dbc).Tables[0];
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

        ///<summary>
        ///区域信息列表(只查性质为00001的区域)
        ///</summary>
        public DataTable SelectInterunitList(string usertypeid, InterunitSearchFilter filter)
        {
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_InterunitList_2"))
                {
                    // Blank or whitespace-only keywords become an empty string. Otherwise the
                    // keywords are trimmed and passed through StringExt.ReplaceSqlInjectChar
                    // before they reach the procedure.
                    DbInstance.AddInParameter(cmd, "@chvKeywords", DbType.String, String.IsNullOrWhiteSpace(filter.Keywords) ? string.Empty : StringExt.ReplaceSqlInjectChar(filter.Keywords.Trim())); //关键字  	  	 
                    // The style is fixed to "00001", so this list never returns areas of any other
                    // style, whatever the filter holds.
                    DbInstance.AddInParameter(cmd, "@chvStyle", DbType.String, "00001");
                    DbInstance.AddInParameter(cmd, "@chvTemplet ", DbType.String, null); //null
                    DbInstance.AddInParameter(cmd, "@dtmDateLowerLimit", DbType.DateTime, null);//null
                    DbInstance.AddInParameter(cmd, "@dtmDateUpperLimit", DbType.DateTime, null);//null
                    DbInstance.AddInParameter(cmd, "@dtmDateLowerLimitModify", DbType.DateTime, null);//null
                    DbInstance.AddInParameter(cmd, "@dtmDateUpperLimitModify", DbType.DateTime, null);//null
                    DbInstance.AddInParameter(cmd, "@dtmStartMoveDate", DbType.DateTime, null);//null
                    DbInstance.AddInParameter(cmd, "@dtmEndMoveDate", DbType.DateTime, null);//null
                    DbInstance.AddInParameter(cmd, "@intClassification1", DbType.String, null);//null
                    DbInstance.AddInParameter(cmd, "@intClassification2", DbType.String, null);//null
                    DbInstance.AddInParameter(cmd, "@intClassification3", DbType.String, null);//null
                    DbInstance.AddInParameter(cmd, "@intClassification4", DbType.String, null);//null
                    DbInstance.AddInParameter(cmd, "@intClass", DbType.String, null);//null
                    // -1 is sent as the signed-status value; the other optional filters below are
                    // passed as null.
                    DbInstance.AddInParameter(cmd, "@intIsSigned", DbType.Int32, -1);
                    // The department code is fixed to "001" rather than taken from the filter or
                    // the user.
                    DbInstance.AddInParameter(cmd, "@chvDepartment", DbType.String, "001");
                    DbInstance.AddInParameter(cmd, "@chvCreatorName", DbType.String, null);//null
                    DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, usertypeid);
                    DbInstance.AddInParameter(cmd, "@sortColumn", DbType.String, null);
                    DbInstance.AddInParameter(cmd, "@sortOrder", DbType.String, null);
                    DbInstance.AddInParameter(cmd, "@chvDelFlag", DbType.String, 0);
                    DbInstance.AddInParameter(cmd, "@strClassification6", DbType.String, null);//null
                    DbInstance.AddInParameter(cmd, "@strClassification7", DbType.String, null);//null
                    DbInstance.AddInParameter(cmd, "@strClassification8", DbType.String, null);//null
                    DbInstance.AddInParameter(cmd, "@Region1", DbType.Int32, null);//null
                    DbInstance.AddInParameter(cmd, "@Region2", DbType.Int32, null);//null
                    DbInstance.AddInParameter(cmd, "@Region3", DbType.Int32, null);//null
                    DbInstance.AddInParameter(cmd, "@Region4", DbType.Int32, null);//null
                    DbInstance.AddInParameter(cmd, "@ManagerTypeID", DbType.String, null);//null
                    DbInstance.AddInParameter(cmd, "@chvCustormCondition", DbType.String, null);//null
                    DbInstance.AddInParameter(cmd, "@DynamicFields", DbType.String, null);//null
                    DbInstance.AddInParameter(cmd, "@nocontact", DbType.Int32, null);//null
                    DbInstance.AddInParameter(cmd, "@contact", DbType.Int32, null); //null
                    DbInstance.AddInParameter(cmd, "@nochange", DbType.Int32, null);//null
                    DbInstance.AddInParameter(cmd, "@change", DbType.Int32, null); //null
                    DbInstance.AddInParameter(cmd, "@IsAudit", DbType.Int32, 1);
                    // The first page of 100 rows is always requested, so at most 100 matches come
                    // back even when TotalCount reports more. filter.PageIndex and filter.PageSize
                    // are ignored.
                    DbInstance.AddInParameter(cmd, "@intPageNo", DbType.Int32, 1); //页码
                    DbInstance.AddInParameter(cmd, "@intCount", DbType.Int32, 100); //页大小
                    DbInstance.AddInParameter(cmd, "@style", DbType.String, null); //null
                    DbInstance.AddInParameter(cmd, "@returnAll", DbType.Int32, 0);  //是否返回全部数据(小于999),0表示否
                    DbInstance.AddInParameter(cmd, "@OnlyModifyData", DbType.Boolean, 0);//是否筛选只修改的数据
                    DbInstance.AddInParameter(cmd, "@DataPage", DbType.String, "CustomerDataList");

                    DbInstance.AddInParameter(cmd, "@WestLng", DbType.Single, null);  //地图经度，西经
                    DbInstance.AddInParameter(cmd, "@SouthLat", DbType.Single, null);  //地图维度，南纬
                    DbInstance.AddInParameter(cmd, "@EastLng", DbType.Single, null);  //地图经度，东经
                    DbInstance.AddInParameter(cmd, "@NorthLat", DbType.Single, null);  //地图维度，北纬

                    DbInstance.AddOutParameter(cmd, "@totalCount", DbType.Int32, 4);
                    // Only the first result table is kept. The total count is read afterwards from
                    // the output parameter.
                    DataTable dt = DbInstance.ExecuteDataSet(cmd).Tables[0];

                    // The value is checked for null before the cast, so a missing value gives a
                    // total of 0. The returned object is cast straight to int rather than
                    // converted.
                    filter.TotalCount = DbInstance.GetParameterValue(cmd, "totalCount") == null ? 0 : (int)DbInstance.GetParameterValue(cmd, "totalCount");

                    return dt;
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
        /// 据自增ID取得区域typeId
        /// </summary>
        /// <param name="interunitId"></param>
        /// <returns></returns>
        public string SelectInterunitById(int interunitId)
        {
            try
            {
                // Looks up the string TypeID of an area from its integer ID.
                string selectSql = "SELECT TypeID FROM dbo.CRM_Interunit WHERE id=@ID";

                using (DbCommand dbc = DbInstance.GetSqlStringCommand(selectSql))
                {
                    DbInstance.AddInParameter(dbc, "@id", DbType.Int32, interunitId);
                    // ExecuteScalar returns the first column of the first row, converted here to a
                    // string.
                    return DbInstance.ExecuteScalar(dbc).ToString();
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
        /// Reports, for one fee or service record, whether it should be synchronized, which area it
        /// belongs to, and the latest end time for that area. All three come back through out
        /// parameters filled by a stored procedure.
        /// </summary>
        public void SelectModifyInterunit(int feeId, out int enableSync, out int interunitId, out DateTime maxEndTime)
        {
            try
            {
                // The out values get defaults first. If anything throws, the method leaves through
                // a catch clause that rethrows, so these defaults never reach the caller.
                enableSync = 0;
                interunitId = 0;
                maxEndTime = DateTime.Now;

                // The procedure computes all three results on the server; this method only passes
                // feeId in and converts the three output values.
                using (DbCommand dbc = DbInstance.GetStoredProcCommand("P_ZalvoLioPlugin_HelpMe_GetInterunitMaxServiceTime"))
                {
                    DbInstance.AddInParameter(dbc, "@feeId", DbType.Int32, feeId);
                    DbInstance.AddOutParameter(dbc, "@enableSync", DbType.Int32, 4);
                    DbInstance.AddOutParameter(dbc, "@interunitID", DbType.Int32, 4);
                    DbInstance.AddOutParameter(dbc, "@maxEndTime", DbType.DateTime, 120);

                    // ExecuteNonQuery is enough because the results come back only as output
                    // parameters, not as a result set.
                    DbInstance.ExecuteNonQuery(dbc);

                    // Each output value is converted after execution; the defaults set above are
                    // overwritten whenever the call succeeds.
                    enableSync = Convert.ToInt32(DbInstance.GetParameterValue(dbc, "@enableSync"));
                    interunitId = Convert.ToInt32(DbInstance.GetParameterValue(dbc, "@interunitId"));
                    maxEndTime = Convert.ToDateTime(DbInstance.GetParameterValue(dbc, "@maxEndTime"));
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
        #endregion
    }
}
