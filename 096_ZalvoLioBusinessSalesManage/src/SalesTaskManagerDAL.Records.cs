/*
 * Data access for sales tasks and their child records (progress notes, competitors, demands, SWOT
 * analyses and move logs) and for sales targets, run on DbInstance as parameterized SQL text or
 * stored procedures. The methods in the first part each wrap their work in a try/catch that lets
 * CrmCustomException through and logs any other failure before rethrowing it as ProgramException.
 * The methods in the final region get the same handling from Run, with QueryTable and Execute
 * disposing the command they are given. Lists of values reach the SQL either as numbered
 * parameters built by AddListParameters or as integer ids joined into the text. Results are raw
 * DataTables or DataSets that SalesTaskManager maps to info objects.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.Business.SalesManage
{
    /// <summary>
    /// 销售任务数据访问：跟单、进展、竞争对手、需求、SWOT 分析与销售目标（SalesTaskManager 所用）
    /// </summary>
    public partial class SalesTaskManagerDAL
    {
        /// <summary>
        /// 获取销售任务总数
        /// </summary>
        /// <returns></returns>
        public int SelectSalesTaskTotal()
        {
            try
            {
                // Counts every task row, with no filter at all.
                string cmdText = "select count(*) from crm_salestask";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(cmdText))
                {
                    return Convert.ToInt32(DbInstance.ExecuteScalar(dbCommand));
                }
            }
            catch (CrmCustomException)
            {
                // CrmCustomException is rethrown first so it keeps its type; the broader catches
                // below log the full exception and replace it with a ProgramException carrying
                // only the message.
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 读取机会所属的客户
        /// </summary>
        /// <param name="TypeId"></param>
        /// <returns></returns>
        public string getSalesTaskInterunit(string TypeId)
        {
            // The format string has no placeholders, so the text is used as written.
            string sqlStr = string.Format(@"SELECT InterunitTypeID FROM [CRM_SalesTask] WHERE [TypeID]=@TypeId");
            try
            {
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sqlStr))
                {
                    DbInstance.AddInParameter(dbCommand, "TypeId", DbType.String, TypeId);
                    // When no task matches, ExecuteScalar returns null and ToString throws, which
                    // ends as a ProgramException; a NULL InterunitTypeID gives an empty string
                    // instead.
                    return DbInstance.ExecuteScalar(dbCommand).ToString();
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 获取销售任务高级查询自定义字段
        /// </summary>
        /// <returns></returns>
        public DataSet SelectAdvancedFieldList()
        {
            try
            {
                // One batch returns two result sets, both sorted by SortOrder. Table 0 holds the
                // system fields of SalesTask except TAG_SALESTASK_BONUS. Table 1 holds the custom
                // fields with their ShowType, joined on tag name, object type and template.
                string cmdText = @"SELECT TagObjectName,
                                      TagObjectValue,
                                      CoTableField,
                                      isSysData
                                FROM CRM_ConstDefineCusSetting 
                                WHERE CoObject = 'SalesTask' 
                                AND isSysData = 1 AND TagObjectName<>'TAG_SALESTASK_BONUS' 
                                order BY  SortOrder ASC;

                                SELECT  d.TagObjectValue ,
                                        d.TagObjectName ,
                                        d.CoTableField,
                                        d.isSysData,
                                        c.ShowType
                                FROM    dbo.CRM_ConstDefineCusSetting d
                                        INNER JOIN dbo.CRM_CustomConfig c ON d.TagObjectName = c.TagObjectName
                                                                             AND d.CoObject = c.ConfigType
                                                                             AND d.CoTempletID = c.CoTempletID
                                WHERE   d.CoObject = 'SalesTask'
                                        AND d.isSysData = 0  
                                ORDER BY d.SortOrder ASC";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(cmdText))
                {
                    // The whole DataSet is returned so the caller can read both tables.
                    return DbInstance.ExecuteDataSet(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 获取最近改变数据
        /// </summary>
        /// <param name="typeId">销售任务ID</param>
        /// <param name="pageIndex">页号</param>
        /// <param name="pageSize">一页大小</param>
        /// <returns></returns>
        public DataTable SelectSalesTaskRecentChangeList(string userTypeId, string typeId, int pageIndex, int pageSize)
        {
            try
            {
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_SalesTaskCoDataList"))
                {
                    DbInstance.AddInParameter(dbCommand, "@EmployeeTypeID", DbType.String, userTypeId);
                    DbInstance.AddInParameter(dbCommand, "@TypeID", DbType.String, typeId.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "@PageNo", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(dbCommand, "@PageSize", DbType.Int32, pageSize);

                    // Only the procedure's first result table is returned; PageNo and PageSize
                    // pass through unchanged, so the paging rules belong to the procedure.
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 读取进度条分析
        /// </summary>
        /// <param name="typeid"></param>
        /// <param name="startdate"></param>
        /// <param name="enddate"></param>
        /// <param name="viewModel"></param>
        /// <returns></returns>
        public DataTable SelectBonusChanges(string typeid, DateTime? startdate, DateTime? enddate, int viewModel)
        {
            #region 存储过程定位
            /*
             * @TaskTypeId -- 销售任务ID
             * @StartDate -- 开始时间
             * @EndDate -- 结束时间
             * @viewModel -- 视图模式
             */
            #endregion
            try
            {
                // Each bound that is given goes through ToMorning or ToLateNight before the call;
                // a missing bound is sent as null.
                if (startdate != null)
                {
                    startdate = ((DateTime)startdate).ToMorning();
                }
                if (enddate != null)
                {
                    enddate = ((DateTime)enddate).ToLateNight();
                }

                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_SalesTaskBonusChanges"))
                {
                    DbInstance.AddInParameter(dbCommand, "@TaskTypeId", DbType.String, typeid);
                    DbInstance.AddInParameter(dbCommand, "@StartDate", DbType.DateTime, startdate);
                    DbInstance.AddInParameter(dbCommand, "@EndDate", DbType.DateTime, enddate);
                    DbInstance.AddInParameter(dbCommand, "@viewModel", DbType.Int32, viewModel);

                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        } 

        /// <summary>
        /// 查询销售任务转移记录列表
        /// </summary>
        /// <param name="typeId"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="totalCount"></param>
        /// <returns></returns>
        public DataTable SelectSalesTaskMoveLogList(string typeId, int pageIndex, int pageSize, out int totalCount)
        {
            try
            {
                // Every log row of the task is read, newest first, with the old and new master,
                // executor and department and the operator resolved to names. A missing employee
                // or department gives an empty string through the LEFT JOIN and IsNull.
                string sqlStr = @"SELECT 
                                    a.[MoveDateTime],
                                    a.[Comment],
   				                    IsNull(b.[Name],'') AS OldCreatorName,
                                    IsNull(c.[Name],'') AS NewCreatorName,

				                    IsNull(e.[Name],'') AS OldExcutorName,
                                    IsNull(f.[Name],'') AS NewExcutorName,
                                    IsNull(d.[Name],'') AS MoveOperatorName,
                                    ISNULL(g.[Name], '') AS OldDepName ,
                                    ISNULL(h.[Name], '') AS NewDepName
 

                                FROM 
                                    CRM_InterunitSaleTaskMoveLog AS a 
                                    LEFT JOIN CRM_Employee AS b ON a.[OldMasterTypeID] = b.[TypeID]
                                    LEFT JOIN CRM_Employee AS c ON a.[NewMasterTypeID] = c.[TypeID]
                                    LEFT JOIN CRM_Employee AS e ON a.[OldExcutorTypeID] = e.[TypeID]
                                    LEFT JOIN CRM_Employee AS f ON a.[NewExcutorTypeID] = f.[TypeID]
                                    LEFT JOIN CRM_Employee AS d ON a.[MoveOperator] = d.[TypeID]


                                    LEFT JOIN CRM_Department AS g ON a.[OldDepartmentTypeID] = g.[TypeID]
                                    LEFT JOIN CRM_Department AS h ON a.[NewDepartmentTypeID] = h.[TypeID]

                                WHERE a.[CoObjectTypeID] = @CoObjectTypeID and CoObject='SalesTask' ORDER BY [MoveDateTime] desc";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sqlStr))
                {
                    // The id passes through ReplaceSqlInjectChar and is then bound as a parameter,
                    // so the query text itself never changes.
                    DbInstance.AddInParameter(dbCommand, "@CoObjectTypeID", DbType.String, typeId.ReplaceSqlInjectChar());

                    var dt = DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    // totalCount is the number of all log rows, not of the returned page.
                    totalCount = 0;

                    if (dt != null && dt.Rows.Count > 0)
                    {
                        totalCount = dt.Rows.Count;
                        var count = dt.Rows.Count;
                        // Paging is done in memory over the full result: pageIndex 2 with pageSize
                        // 10 gives firstRow 10 and endRow 19, i.e. the 11th to 20th rows.
                        var firstRow = pageSize * (pageIndex - 1);
                        var endRow = (pageSize * pageIndex) - 1;

                        // Clone copies the columns only, so the page table starts empty and
                        // ImportRow fills it.
                        var dtClone = dt.Clone();

                        for (int i = 0; i < count; i++)
                        {
                            if (i >= firstRow && i <= endRow)
                            {
                                dtClone.ImportRow(dt.Rows[i]);
                            }
                            else if (i > endRow)
                            {
                                // The loop stops at the first row past the page. A page beyond the
                                // end, or a pageIndex of 0 or less, returns an empty table while
                                // totalCount still holds the full count.
                                break;
                            }
                        }
                        return dtClone;
                    }
                    // With no rows, the table from the query is returned as it is and totalCount
                    // stays 0.
                    return dt;
                }
            }
            catch(CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 添加销售任务进展
        /// </summary>
        /// <param name="processNoteInfo"></param>
        /// <returns>销售任务进展ID</returns>
        public int InsertSalesTaskProcessNote(string userTypeId, SalesTaskProcessNoteInfo processNoteInfo, bool checkAndSign)
        {
            try
            {
                int nid;
                // The insert procedure, the optional check-status update and the task update run
                // as three separate commands, in that order.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_SaleTaskRecordAdd"))
                {
                    // The note's SaleTaskID names the owning task, and SaleTaskLevel goes in as
                    // the record's status id.
                    DbInstance.AddInParameter(dbCommand, "@CoSaleTaskTypeID", DbType.String, processNoteInfo.SaleTaskID);
                    DbInstance.AddInParameter(dbCommand, "@CreatorTypeID", DbType.String, userTypeId);
                    DbInstance.AddInParameter(dbCommand, "@Description", DbType.String, processNoteInfo.Description);
                    DbInstance.AddInParameter(dbCommand, "@CoSaleTaskStatusID", DbType.Int32, processNoteInfo.SaleTaskLevel);
                    DbInstance.AddInParameter(dbCommand, "@insertdate", DbType.String, processNoteInfo.SaleTaskLevelModifDate);
                    DbInstance.AddOutParameter(dbCommand, "@SaleTaskProcessNoteID", DbType.Int32, 32);
                    DbInstance.ExecuteNonQuery(dbCommand);
                    // The new record id comes from the procedure's output parameter; the status
                    // update uses it and the method returns it.
                    nid = System.Convert.ToInt32(DbInstance.GetParameterValue(dbCommand, "@SaleTaskProcessNoteID"));
                    // The status update runs only when checkAndSign is true; otherwise the record
                    // keeps whatever CheckStatus the procedure gave it.
                    if (checkAndSign)
                    {
                        // 需审批的进展记下其审批状态
                        using (DbCommand stateCommand = DbInstance.GetSqlStringCommand("UPDATE CRM_SaleTaskRecord SET CheckStatus = @CheckStatus WHERE ID = @ID"))
                        {
                            // A note without a CheckStatus is stored as CheckBefore, in the
                            // database string that CheckStateTypeDBMap gives.
                            DbInstance.AddInParameter(stateCommand, "@CheckStatus", DbType.String, CheckStateTypeDBMap.ToDBString(processNoteInfo.CheckStatus ?? CheckStateType.CheckBefore));
                            DbInstance.AddInParameter(stateCommand, "@ID", DbType.Int32, nid);
                            DbInstance.ExecuteNonQuery(stateCommand);
                        }
                    }

                    // Only when SaleTaskLevel is 12 is the note's LastMoney copied to the task;
                    // for every other level the task's LastMoney becomes 0, and a null amount also
                    // becomes 0.
                    var lastMonyVal = processNoteInfo.SaleTaskLevel == 12 ? processNoteInfo.LastMoney : 0;
                    const string sqlStr = @"UPDATE [CRM_SalesTask] SET [CompleteDate] = @date,[LastMoney] = @LastMoney,[StatusID] = @statusId WHERE [TypeID] = @salesTaskTypeId";
                    using (DbCommand sqlCommand = DbInstance.GetSqlStringCommand(sqlStr))
                    {
                        // The task's CompleteDate and StatusID are overwritten from this note on
                        // every insert, whatever the level.
                        DbInstance.AddInParameter(sqlCommand, "@date", DbType.DateTime, processNoteInfo.SaleTaskLevelModifDate);
                        DbInstance.AddInParameter(sqlCommand, "@LastMoney", DbType.Decimal, lastMonyVal.HasValue ? lastMonyVal : 0);
                        DbInstance.AddInParameter(sqlCommand, "@statusId", DbType.String, processNoteInfo.SaleTaskLevel);
                        DbInstance.AddInParameter(sqlCommand, "@salesTaskTypeId", DbType.Int32, processNoteInfo.SaleTaskID);
                        DbInstance.ExecuteNonQuery(sqlCommand);
                    }
                }

                return nid;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 删除销售机会进展
        /// </summary>
        /// <param name="ids">要删除的ID列表</param>
        public void DeleteSaleTaskRecord(List<int> ids, out int result)
        {
            // 若删除后某个跟单不再有任何进展记录，则不单独删除（返回 -1，应删除整个跟单）
            string idList = string.Join<int>(",", ids);
            // Ids are integers joined into the text, e.g. [3, 7] gives IN (3,7), and the check and
            // the delete run in one batch. Example: task T has records 5 and 6; deleting [5]
            // removes one row and returns 1, while deleting [5, 6] returns -1 and keeps both. An
            // empty list gives IN (), which the server rejects, and Run rethrows that as
            // ProgramException.
            string sqlStr = @"IF EXISTS (SELECT 1 FROM CRM_SaleTaskRecord a WHERE a.ID IN (" + idList + @")
                                  AND NOT EXISTS (SELECT 1 FROM CRM_SaleTaskRecord b WHERE b.CoSaleTaskTypeID = a.CoSaleTaskTypeID AND b.ID NOT IN (" + idList + @")))
                                SELECT -1
                              ELSE
                              BEGIN
                                DELETE FROM CRM_SaleTaskRecord WHERE ID IN (" + idList + @");
                                SELECT @@ROWCOUNT
                              END";
            // If the batch fails, Run logs the error and throws before result is assigned.
            result = Run(() =>
            {
                using (DbCommand sqlCommand = DbInstance.GetSqlStringCommand(sqlStr))
                {
                    return Convert.ToInt32(DbInstance.ExecuteScalar(sqlCommand));
                }
            });
        }

        /// <summary>
        /// 添加竞争对手
        /// </summary>
        /// <param name="corrivalInfo"></param>
        /// <returns></returns>
        public int InsertCoCorrival(string userTypeId, SalesTaskCorrivalInfo corrivalInfo)
        {
            try
            {
                // SET @ID = @@IDENTITY runs in the same batch and returns the identity the session
                // produced last; ModifyDate comes from the server clock through GETDATE.
                string sqlStr = @"
                                INSERT INTO CRM_SalesTaskComplete 
	                                ([CoSalesTaskTypeID],
	                                [Subject],
	                                [Content],
	                                [SolveDescription],
	                                [CreatorTypeID],
	                                [ModifyDate]) 
                                VALUES(
	                                @CoSalesTaskTypeID,
	                                @Subject,
	                                @Content,
	                                @SolveDescription,
	                                @CreatorTypeID,
	                                GETDATE())

                                SET @ID = @@IDENTITY";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sqlStr))
                {
                    // Each text field goes through ReplaceSqlInjectChar before it is bound; the
                    // creator id is bound as given.
                    DbInstance.AddInParameter(dbCommand, "@CoSalesTaskTypeID", DbType.String, corrivalInfo.MainObjectId.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "@Subject", DbType.String, corrivalInfo.Subject.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "@Content", DbType.String, corrivalInfo.Content.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "@SolveDescription", DbType.String, corrivalInfo.SolveDescription.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "@CreatorTypeID", DbType.String, userTypeId);
                    DbInstance.AddOutParameter(dbCommand, "@ID", DbType.Int32, 14);

                    DbInstance.ExecuteNonQuery(dbCommand);

                    // The output value is converted with Convert.ToInt32 and returned as the new
                    // row's id.
                    return Convert.ToInt32(DbInstance.GetParameterValue(dbCommand, "@ID"));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 更新竞争对手信息
        /// </summary>
        /// <param name="corrivalInfo"></param>
        public void UpdateCoCorrival(SalesTaskCorrivalInfo corrivalInfo)
        {
            // Unlike the insert, this method has no try/catch, so a database error reaches the
            // caller as the original exception rather than as a ProgramException. The creator, the
            // task and ModifyDate are not changed.
            string sqlStr = @"
                UPDATE 
                    CRM_SalesTaskComplete
                       SET Subject=@Subject,
                       Content=@Content,
                       SolveDescription=@SolveDescription
                WHERE
                       ID=@ID";
            using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sqlStr))
            {
                DbInstance.AddInParameter(dbCommand, "@Subject", DbType.String, corrivalInfo.Subject.ReplaceSqlInjectChar());
                DbInstance.AddInParameter(dbCommand, "@Content", DbType.String, corrivalInfo.Content.ReplaceSqlInjectChar());
                DbInstance.AddInParameter(dbCommand, "@SolveDescription", DbType.String, corrivalInfo.SolveDescription.ReplaceSqlInjectChar());
                // An id with no matching row updates nothing and raises no error.
                DbInstance.AddInParameter(dbCommand, "@ID", DbType.Int32, corrivalInfo.ID);

                DbInstance.ExecuteNonQuery(dbCommand);
            }
        }

        /// <summary>
        /// 获取竞争对手简略信息
        /// </summary>
        /// <param name="id">竞争对手ID</param>
        /// <returns></returns>
        public DataTable GetCoCorrivalDetails(int id)
        {
            try
            {
                // Returns all columns of one row; an unknown id gives an empty table rather than
                // null.
                string sqlStr = @"SELECT * FROM CRM_SalesTaskComplete WHERE ID = @ID";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sqlStr))
                {
                    DbInstance.AddInParameter(dbCommand, "@ID", DbType.Int32, id);

                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 删除竞争对手
        /// </summary>
        /// <param name="ids">要删除的IDs</param>
        public void DeleteCorrival(List<int> ids)
        {
            try
            {
                // Ids are integers joined into the IN list, e.g. [4, 9] gives IN (4,9); an empty
                // list gives IN (), which fails and becomes a ProgramException.
                string sqlStr = @"DELETE FROM CRM_SalesTaskComplete WHERE ID IN (" + string.Join<int>(",", ids) + ")";
                using (DbCommand sqlCommand = DbInstance.GetSqlStringCommand(sqlStr))
                {
                    DbInstance.ExecuteNonQuery(sqlCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 添加需求
        /// </summary>
        /// <param name="demandInfo"></param>
        /// <returns></returns>
        public int InsertDemand(string userTypeId, SalesTaskDemandInfo demandInfo)
        {
            try
            {
                // Same statement shape as InsertCoCorrival, but against CRM_SalesTaskDemand,
                // returning the new id through @ID.
                string sqlStr = @"
                                INSERT INTO CRM_SalesTaskDemand
	                                ([CoSalesTaskTypeID],
	                                [Subject],
	                                [Content],
	                                [SolveDescription],
	                                [CreatorTypeID],
	                                [ModifyDate]) 
                                VALUES(
	                                @CoSalesTaskTypeID,
	                                @Subject,
	                                @Content,
	                                @SolveDescription,
	                                @CreatorTypeID,
	                                GETDATE())

                                SET @ID = @@IDENTITY";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sqlStr))
                {
                    DbInstance.AddInParameter(dbCommand, "@CoSalesTaskTypeID", DbType.String, demandInfo.MainObjectId.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "@Subject", DbType.String, demandInfo.Subject.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "@Content", DbType.String, demandInfo.Content.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "@SolveDescription", DbType.String, demandInfo.SolveDescription.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "@CreatorTypeID", DbType.String, userTypeId);
                    DbInstance.AddOutParameter(dbCommand, "@ID", DbType.Int32, 14);

                    DbInstance.ExecuteNonQuery(dbCommand);

                    return Convert.ToInt32(DbInstance.GetParameterValue(dbCommand, "@ID"));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 更新需求
        /// </summary>
        /// <param name="demandInfo"></param>
        public void UpdateDemand(SalesTaskDemandInfo demandInfo)
        {
            // As in UpdateCoCorrival, there is no try/catch here, and only the subject, content
            // and solution text change.
            string sqlStr = @"
                UPDATE 
                    CRM_SalesTaskDemand
                       SET Subject=@Subject,
                       Content=@Content,
                       SolveDescription=@SolveDescription
                WHERE
                       ID=@ID";
            using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sqlStr))
            {
                DbInstance.AddInParameter(dbCommand, "@Subject", DbType.String, demandInfo.Subject.ReplaceSqlInjectChar());
                DbInstance.AddInParameter(dbCommand, "@Content", DbType.String, demandInfo.Content.ReplaceSqlInjectChar());
                DbInstance.AddInParameter(dbCommand, "@SolveDescription", DbType.String, demandInfo.SolveDescription.ReplaceSqlInjectChar());
                DbInstance.AddInParameter(dbCommand, "@ID", DbType.Int32, demandInfo.ID);

                DbInstance.ExecuteNonQuery(dbCommand);
            }
        }

        /// <summary>
        /// 获取需求详细
        /// </summary>
        /// <param name="id">需求ID</param>
        /// <returns></returns>
        public DataTable GetDemandDetails(int id)
        {
            try
            {
                // An unknown id gives an empty table.
                string sqlStr = @"SELECT * FROM CRM_SalesTaskDemand WHERE ID = @ID";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sqlStr))
                {
                    DbInstance.AddInParameter(dbCommand, "@ID", DbType.Int32, id);

                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 删除需求
        /// </summary>
        /// <param name="ids">要删除的IDs</param>
        public void DeleteDemand(List<int> ids)
        {
            try
            {
                // An empty list gives IN (), which fails and is rethrown as ProgramException.
                string sqlStr = @"DELETE FROM CRM_SalesTaskDemand WHERE ID IN (" + string.Join<int>(",", ids) + ")";
                using (DbCommand sqlCommand = DbInstance.GetSqlStringCommand(sqlStr))
                {
                    DbInstance.ExecuteNonQuery(sqlCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 添加SWOT分析
        /// </summary>
        /// <param name="SWOTAnalyzefo"></param>
        /// <returns></returns>
        public int InsertSWOTAnalyze(string userTypeId, SalesTaskSWOTAnalyzeInfo SWOTAnalyzefo)
        {
            #region 存储过程定义
            /*
             * @chvSalesTaskTypeID
               @chvSubject
               @chvSWOT1
               @chvSWOT2
               @chvSWOT3
               @chvSWOT4
               @chvSWOT_Note
               @chvCreatorTypeID
               @dtCreateDate
               @nID 
            */
            #endregion
            try
            {
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_SalesTaskGeneralAdd"))
                {
                    // The task id and every text field pass through ReplaceSqlInjectChar before
                    // binding; the creator id does not.
                    DbInstance.AddInParameter(dbCommand, "@chvSalesTaskTypeID", DbType.String, SWOTAnalyzefo.MainObjectId.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "@chvSubject", DbType.String, SWOTAnalyzefo.Subject.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "@chvSWOT1", DbType.String, SWOTAnalyzefo.SWOT1.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "@chvSWOT2", DbType.String, SWOTAnalyzefo.SWOT2.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "@chvSWOT3", DbType.String, SWOTAnalyzefo.SWOT3.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "@chvSWOT4", DbType.String, SWOTAnalyzefo.SWOT4.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "@chvSWOT_Note", DbType.String, SWOTAnalyzefo.SWOT_Note.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "@chvCreatorTypeID", DbType.String, userTypeId);
                    // The creation time comes from the application server's clock, not from
                    // GETDATE as in the competitor and demand inserts.
                    DbInstance.AddInParameter(dbCommand, "@dtCreateDate", DbType.DateTime, DateTime.Now);
                    DbInstance.AddOutParameter(dbCommand, "@nID", DbType.Int32, 0);

                    DbInstance.ExecuteNonQuery(dbCommand);

                    // The new id is read back from the procedure's output parameter @nID.
                    return Convert.ToInt32(DbInstance.GetParameterValue(dbCommand, "@nID"));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 更新SWOT分析
        /// </summary>
        /// <param name="SWOTAnalyzefo"></param>
        public void UpdateSWOTAnalyze(SalesTaskSWOTAnalyzeInfo SWOTAnalyzefo)
        {
            try
            {
                // Neither the owning task nor the creator is sent, so an update can change only
                // the subject, the four SWOT texts and the note of row @nID.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_SalesTaskGeneralEdit"))
                {
                    DbInstance.AddInParameter(dbCommand, "@chvSubject", DbType.String, SWOTAnalyzefo.Subject.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "@chvSWOT1", DbType.String, SWOTAnalyzefo.SWOT1.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "@chvSWOT2", DbType.String, SWOTAnalyzefo.SWOT2.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "@chvSWOT3", DbType.String, SWOTAnalyzefo.SWOT3.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "@chvSWOT4", DbType.String, SWOTAnalyzefo.SWOT4.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "@chvSWOT_Note", DbType.String, SWOTAnalyzefo.SWOT_Note.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "@nID", DbType.Int32, SWOTAnalyzefo.ID);

                    DbInstance.ExecuteNonQuery(dbCommand);
                }

            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 获取SWOT分析详细
        /// </summary>
        /// <param name="id">SWOT分析ID</param>
        /// <returns></returns>
        public DataTable GetSWOTAnalyzeDetails(int id)
        {
            try
            {
                // The LEFT JOIN adds the creator's name, which is null when no employee row
                // matches.
                string sqlStr = @"SELECT a.*,b.[Name] as CreatorName FROM CRM_salestaskGeneral a LEFT JOIN CRM_Employee AS b ON a.CreatorTypeID = b.TypeID WHERE a.ID = @ID";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sqlStr))
                {
                    DbInstance.AddInParameter(dbCommand, "@ID", DbType.Int32, id);

                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 删除SWOT分析
        /// </summary>
        /// <param name="ids">要删除的IDs</param>
        public void DeleteSWOTAnalyze(List<int> ids)
        {
            try
            {
                // Rows are deleted only from CRM_salestaskGeneral; an empty id list makes the
                // statement invalid.
                string sqlStr = @"DELETE FROM CRM_salestaskGeneral WHERE ID IN (" + string.Join<int>(",", ids) + ")";
                using (DbCommand sqlCommand = DbInstance.GetSqlStringCommand(sqlStr))
                {
                    DbInstance.ExecuteNonQuery(sqlCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        } 

        /// <summary>
        /// 读取销售机会协助记录SaleTaskPageCount
        /// </summary>
        /// <returns></returns>
        public string SelectSalePageSize(string userTypeId)
        {
            try
            {
                string sqlstr = "SELECT  Value FROM dbo.CRM_UserConfig WHERE ParamName='SaletaskPageCount' AND EmployeeTypeID=@chvEmployeeTypeID";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sqlstr))
                {
                    DbInstance.AddInParameter(dbCommand, "chvEmployeeTypeID", DbType.String, userTypeId);

                    var result = DbInstance.ExecuteScalar(dbCommand);
                    // With no config row the result is "15"; a stored NULL gives an empty string
                    // instead, because DBNull converts to "".
                    return result == null ? "15" : result.ToString();
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        } 

        /// <summary>
        /// 获取风格名称
        /// </summary>
        /// <param name="styleTypeId">风格TypeId</param>
        /// <returns></returns>
        public string SelectStyleName(string styleTypeId)
        {
            try
            {
                string sqlStr = @"
                        SELECT  Name
                        FROM    CRM_SalesTaskstyle  
                        WHERE   TypeID= @StyleTypeId";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sqlStr))
                {
                    DbInstance.AddInParameter(dbCommand, "@StyleTypeId", DbType.String, styleTypeId.ReplaceSqlInjectChar());

                    // An unknown style makes ExecuteScalar return null, so ToString throws and the
                    // caller gets a ProgramException.
                    return DbInstance.ExecuteScalar(dbCommand).ToString();
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 获取近8次销售任务明细
        /// </summary>
        public DataTable SelectStatusListOf8WeeksByIds(string salestaskTypeIds)
        {

            try
            {
                // Every detail row of the listed tasks is returned with the bonus of its status
                // under the task's style. The query has no date or count limit, and the inner join
                // leaves out rows whose status has no row for that style.
                string cmdText = @"select c.Bonus as StatusBonus,a.ID,a.SalesTaskTypeID,a.[Date],a.CreateDate,a.ModifyDate,a.CreatorTypeID,a.Description,a.StatusID,a.[Sum],a.Type 
                                from CRM_SalesTaskDetail a
                                inner JOIN CRM_SalesTask AS b ON a.SalesTaskTypeID = b.TypeID
                                inner JOIN CRM_SalesStatus AS c ON a.StatusID = c.ID and b.Style=c.CoSalesTaskStyleTypeID where ";
                if (string.IsNullOrWhiteSpace(salestaskTypeIds))
                {
                    // A blank list yields the false condition 1=2, so the query still runs and
                    // returns an empty table with the expected columns.
                    cmdText += "1=2";
                }
                else
                {
                    // Example: "a,b," first has its quotes doubled, then loses its one trailing
                    // comma and is wrapped to "'a,b'", which the last Replace turns into
                    // "'a','b'". "a,,b" would give "'a','','b'".
                    salestaskTypeIds = salestaskTypeIds.ReplaceSqlInjectChar().Replace("'", "''");
                    if (salestaskTypeIds.Substring(salestaskTypeIds.Length-1)==",")
                    {
                       salestaskTypeIds = salestaskTypeIds.Remove(salestaskTypeIds.Length-1);
                    }
                    salestaskTypeIds = "'" + salestaskTypeIds + "'";

                    salestaskTypeIds =salestaskTypeIds.Replace(",", "','");

                    cmdText += "a.SalesTaskTypeID in (" + salestaskTypeIds + ") order by a.SalesTaskTypeID ";
                }

                // The finished text runs as a plain command with no parameters.
                return DbInstance.ExecuteDataSet(CommandType.Text, cmdText).Tables[0];
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 查询销售任务进展记录
        /// </summary>
        /// <param name="id">记录ID</param>
        /// <returns></returns>
        public DataTable SelectSalesRecord(int id)
        {
            try
            {
                // The status joins on both its id and the task's style, so the same status id
                // under another style is not matched. StatusID comes from the task row, not from
                // the record. A missing task or status leaves those columns null.
                string sqlStr = @"SELECT a.*,b.[NAME] AS CreatorName,c.[Bonus],c.[Description] AS [StatusDescription],d.[StatusID] FROM CRM_SaleTaskRecord  AS a
				                LEFT JOIN CRM_Employee AS b ON a.[CreatorTypeID] = b.[TypeID]
				                LEFT JOIN CRM_SalesTask AS d ON a.[CoSaleTaskTypeID] = d.[TypeID]
				                LEFT JOIN CRM_SalesStatus AS c ON a.CoSaleTaskStatusID = c.ID AND c.[CoSalesTaskStyleTypeID]=d.[Style] WHERE a.ID=@id";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sqlStr))
                {
                    DbInstance.AddInParameter(dbCommand, "@id", DbType.Int32, id);

                    // An unknown id gives an empty table, which GetSalesTaskRecordInfo turns into
                    // null.
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 查询销售指标详情
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public DataTable SelectSalesTargetDetail(int id)
        {
            try
            {
                // Returns all columns of one target row by numeric id; an unknown id gives an
                // empty table.
                string sqlStr = @"SELECT * FROM CRM_SalesTarget WHERE ID = @ID";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sqlStr))
                {
                    DbInstance.AddInParameter(dbCommand, "@ID", DbType.Int32, id);

                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 获取列表
        /// </summary>
        /// <param name="salesTaskTypeId">销售机会ID</param>
        /// <param name="styleTypeId">销售风格</param>
        public DataTable SelectSalesTaskRecordList(string salesTaskTypeId, string styleTypeId)
        {
            try
            {
                // The style test in WHERE also applies to the LEFT JOINed status, so records whose
                // status has no row for that style are dropped rather than returned with null
                // status columns. The rest come newest id first.
                string sqlStr = @"SELECT a.*,b.[NAME] AS CreatorName,c.[Bonus],c.[Description] AS [StatusDescription],d.[StatusID] FROM CRM_SaleTaskRecord  AS a
				                LEFT JOIN CRM_Employee AS b ON a.[CreatorTypeID] = b.[TypeID]
				                LEFT JOIN CRM_SalesTask AS d ON a.[CoSaleTaskTypeID] = d.[TypeID]
				                LEFT JOIN CRM_SalesStatus AS c ON a.CoSaleTaskStatusID = c.ID AND c.[CoSalesTaskStyleTypeID]=d.[Style]
				                WHERE  a.CoSaleTaskTypeID = @TypeID AND c.[CoSalesTaskStyleTypeID] = @StyleTypeID Order By A.ID DESC";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sqlStr))
                {
                    DbInstance.AddInParameter(dbCommand, "@TypeID", DbType.String, salesTaskTypeId);
                    DbInstance.AddInParameter(dbCommand, "@StyleTypeID", DbType.String, styleTypeId);

                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        #region 跟单与目标的其余数据访问

        /// <summary>
        /// 执行一次数据访问；数据库错误写日志后以 ProgramException 抛出
        /// </summary>
        private T Run<T>(Func<T> work)
        {
            try
            {
                // Same three-way handling as the hand-written try/catch blocks above, except that
                // ProgramException is built with two extra arguments, null and -1.
                return work();
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        private DataTable QueryTable(DbCommand cmd)
        {
            // Takes ownership of cmd: the using disposes it after the first table is read, also
            // when the query throws, so a command must not be reused after this call.
            return Run(() => { using (cmd) { return DbInstance.ExecuteDataSet(cmd).Tables[0]; } });
        }

        private void Execute(DbCommand cmd)
        {
            // The row count is discarded; returning it only lets the lambda fit Run's Func<T>.
            Run(() => { using (cmd) { return DbInstance.ExecuteNonQuery(cmd); } });
        }

        /// <summary>
        /// 逗号分隔的值列表写成参数 @name0,@name1...（空项略去），返回 IN (...) 中的参数名串
        /// </summary>
        private string AddListParameters(DbCommand cmd, string name, IEnumerable<string> values)
        {
            List<string> names = new List<string>();
            // Null and "" are skipped, but " " is kept and trimmed to "", so it still becomes a
            // parameter.
            foreach (string value in values.Where(v => !string.IsNullOrEmpty(v)))
            {
                // Numbering follows the kept items, so ["a", "", "b"] gives @TypeID0 = "a" and
                // @TypeID1 = "b", and the method returns "@TypeID0,@TypeID1".
                string p = "@" + name + names.Count;
                DbInstance.AddInParameter(cmd, p, DbType.String, value.Trim());
                names.Add(p);
            }
            // With nothing kept the list becomes NULL, and IN (NULL) matches no row, so the query
            // returns an empty table instead of failing on IN ().
            return names.Count == 0 ? "NULL" : string.Join(",", names);
        }

        /// <summary>
        /// 把跟单进展记录从 V2E 表转入历史表
        /// </summary>
        public void UpdateSaleTaskRecordV2etoHistory(int recordID)
        {
            // The command is created here and disposed by Execute; errors from the procedure come
            // back as ProgramException through Run.
            DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_SaleTaskRecordV2eToHistory");
            DbInstance.AddInParameter(cmd, "@ID", DbType.Int32, recordID);
            Execute(cmd);
        }

        /// <summary>
        /// 刷新跟单的最近调整（修改）时间，当前阶段的存续时间由此起算
        /// </summary>
        public void UpdateLatestAdjustDate(string salesTaskTypeId)
        {
            // The time comes from the database clock; an unknown TypeID updates no row.
            DbCommand cmd = DbInstance.GetSqlStringCommand("UPDATE CRM_SalesTask SET ModifyDate = GETDATE() WHERE TypeID = @TypeID");
            DbInstance.AddInParameter(cmd, "@TypeID", DbType.String, salesTaskTypeId);
            Execute(cmd);
        }

        /// <summary>
        /// 按 TypeID 列表取跟单
        /// </summary>
        public DataTable GetSalesTask(string[] typeIds)
        {
            DbCommand cmd = DbInstance.GetSqlStringCommand("SELECT * FROM CRM_SalesTask WHERE TypeID IN ({0})");
            // Parameters are added to cmd first, and their names then replace {0}.
            // AddListParameters runs outside Run, so a null array throws its ArgumentNullException
            // unwrapped.
            cmd.CommandText = string.Format(cmd.CommandText, AddListParameters(cmd, "TypeID", typeIds));
            return QueryTable(cmd);
        }

        /// <summary>
        /// 跟单的扩展字段列表
        /// </summary>
        public DataTable SelectExtFiledsList(int? templateID)
        {
            DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_SalesTaskExtFieldsList");
            DbInstance.AddInParameter(cmd, "templateID", DbType.Int32, templateID);
            return QueryTable(cmd);
        }

        /// <summary>
        /// 各往来单位最近的 top 条跟单；includeAll 为 false 时只取本人负责或创建的
        /// </summary>
        public DataTable SelectSalesTaskForInterunit(string userTypeId, string interunitTypeIds, int top, bool includeAll)
        {
            // ROW_NUMBER restarts for each InterunitTypeID, newest CreateDate first, and the outer
            // filter keeps the first @Top of each. E.g. top 2 with unit A holding five visible
            // tasks and unit B holding one returns A's two newest and B's single task. The
            // visibility test sits inside the numbered query, so the top counts only tasks the
            // user may see.
            DbCommand cmd = DbInstance.GetSqlStringCommand(@"SELECT * FROM (SELECT a.*, ROW_NUMBER() OVER (PARTITION BY a.InterunitTypeID ORDER BY a.CreateDate DESC) AS RowNo
                                FROM CRM_SalesTask a WHERE a.InterunitTypeID IN ({0})
                                AND (@IncludeAll = 1 OR a.ExcutorTypeID = @EmployeeTypeID OR a.CreatorTypeID = @EmployeeTypeID)) t
                              WHERE t.RowNo <= @Top");
            // The id list is split on commas; AddListParameters skips blank entries, and a null
            // string throws before any query runs.
            cmd.CommandText = string.Format(cmd.CommandText, AddListParameters(cmd, "Interunit", interunitTypeIds.Split(',')));
            // When includeAll is true, @IncludeAll = 1 lets every task of the listed units through
            // without the executor or creator test.
            DbInstance.AddInParameter(cmd, "@IncludeAll", DbType.Boolean, includeAll);
            DbInstance.AddInParameter(cmd, "@EmployeeTypeID", DbType.String, userTypeId);
            DbInstance.AddInParameter(cmd, "@Top", DbType.Int32, top);
            return QueryTable(cmd);
        }

        /// <summary>
        /// 目标（isLog=false）或目标调整（isLog=true）的父行及其子行，父行在前
        /// </summary>
        public DataTable SelectSalesTargetByTypeId(string typeId, bool isLog)
        {
            // Matches the parent row by TypeID and its children by ParentTypeID, limited to one
            // IsLog value, in ascending id order, which the manager's list keeps.
            DbCommand cmd = DbInstance.GetSqlStringCommand("SELECT * FROM CRM_SalesTarget WHERE (TypeID = @TypeID OR ParentTypeID = @TypeID) AND IsLog = @IsLog ORDER BY id");
            DbInstance.AddInParameter(cmd, "@TypeID", DbType.String, typeId);
            DbInstance.AddInParameter(cmd, "@IsLog", DbType.Boolean, isLog);
            return QueryTable(cmd);
        }

        /// <summary>
        /// 删除目标 typeId 及其各期子行
        /// </summary>
        public void DeleteSalesTarget(string typeId)
        {
            // One statement removes the parent and all its children; IsLog is not filtered, so
            // rows of either IsLog value that carry these ids are removed.
            DbCommand cmd = DbInstance.GetSqlStringCommand("DELETE FROM CRM_SalesTarget WHERE TypeID = @TypeID OR ParentTypeID = @TypeID");
            DbInstance.AddInParameter(cmd, "@TypeID", DbType.String, typeId);
            Execute(cmd);
        }

        /// <summary>
        /// 把调整后的各期目标值写回目标 targetTypeId 的对应期（年/季/月/周与人相同的行）
        /// </summary>
        public void AdjustSalesTarget(string targetTypeId, List<SalesTargetInfo> adjustList)
        {
            // A null or empty list sends nothing to the database.
            if (adjustList == null || adjustList.Count == 0)
            {
                return;
            }
            StringBuilder sql = new StringBuilder();
            // One UPDATE per item is appended to a single batch, each with its own numbered
            // parameters, while @TargetTypeID is shared; two items give @Target0 and @Target1.
            for (int i = 0; i < adjustList.Count; i++)
            {
                // On the row side, null Ji, Yue and UserTypeID are compared as 0 and '', matching
                // the ?? defaults applied to the item. So a yearly row with no quarter and month
                // matches an item whose Ji and Yue are null. Only live rows (IsLog 0) change.
                sql.AppendFormat(@"UPDATE CRM_SalesTarget SET Lowtarget = @Lowtarget{0}, Target = @Target{0}, HighTarget = @HighTarget{0}
                                   WHERE TargetTypeID = @TargetTypeID AND IsLog = 0 AND Flag = @Flag{0} AND Nian = @Nian{0}
                                   AND ISNULL(Ji, 0) = @Ji{0} AND ISNULL(Yue, 0) = @Yue{0} AND ISNULL(Zhou, 0) = @Zhou{0} AND ISNULL(UserTypeID, '') = @UserTypeID{0};", i);
            }
            DbCommand cmd = DbInstance.GetSqlStringCommand(sql.ToString());
            for (int i = 0; i < adjustList.Count; i++)
            {
                SalesTargetInfo info = adjustList[i];
                DbInstance.AddInParameter(cmd, "@Lowtarget" + i, DbType.Decimal, info.Lowtarget);
                DbInstance.AddInParameter(cmd, "@Target" + i, DbType.Decimal, info.Target);
                DbInstance.AddInParameter(cmd, "@HighTarget" + i, DbType.Decimal, info.HighTarget);
                DbInstance.AddInParameter(cmd, "@Flag" + i, DbType.Int32, info.Flag);
                DbInstance.AddInParameter(cmd, "@Nian" + i, DbType.Int32, info.Nian);
                // Ji and Yue fall back to 0, Zhou is passed as given, and UserTypeID falls back to
                // ''.
                DbInstance.AddInParameter(cmd, "@Ji" + i, DbType.Int32, info.Ji ?? 0);
                DbInstance.AddInParameter(cmd, "@Yue" + i, DbType.Int32, info.Yue ?? 0);
                DbInstance.AddInParameter(cmd, "@Zhou" + i, DbType.Int32, info.Zhou);
                DbInstance.AddInParameter(cmd, "@UserTypeID" + i, DbType.String, info.UseTypeID ?? string.Empty);
            }
            DbInstance.AddInParameter(cmd, "@TargetTypeID", DbType.String, targetTypeId);
            // All statements go through one ExecuteNonQuery; an item that matches no row changes
            // nothing and is not reported.
            Execute(cmd);
        }

        /// <summary>
        /// 目标的调整记录
        /// </summary>
        public DataTable selectAdjustdata(string typeId, string userTypeId)
        {
            // Returns the target's adjustment rows (IsLog 1) that the user created or that are
            // assigned to the user, in id order.
            DbCommand cmd = DbInstance.GetSqlStringCommand("SELECT * FROM CRM_SalesTarget WHERE TargetTypeID = @TypeID AND IsLog = 1 AND (CreatorTypeID = @EmployeeTypeID OR UserTypeID = @EmployeeTypeID) ORDER BY id");
            DbInstance.AddInParameter(cmd, "@TypeID", DbType.String, typeId);
            DbInstance.AddInParameter(cmd, "@EmployeeTypeID", DbType.String, userTypeId);
            return QueryTable(cmd);
        }

        /// <summary>
        /// 目标的一条（id 大于 0）或全部调整记录
        /// </summary>
        public DataTable SelectAdjustLog(int id, string typeId, string userTypeId)
        {
            // An id of 0 or less switches off the id test and returns every adjustment row of the
            // target.
            DbCommand cmd = DbInstance.GetSqlStringCommand("SELECT * FROM CRM_SalesTarget WHERE TargetTypeID = @TypeID AND IsLog = 1 AND (@ID <= 0 OR id = @ID) ORDER BY id");
            DbInstance.AddInParameter(cmd, "@TypeID", DbType.String, typeId);
            DbInstance.AddInParameter(cmd, "@ID", DbType.Int32, id);
            return QueryTable(cmd);
        }

        /// <summary>
        /// 当前人是否为目标（或目标调整）的审核人（isCheck）或签收人
        /// </summary>
        public DataTable SelectTargetIsCanAudit(string typeId, string userTypeId, bool isAdjust, bool isCheck)
        {
            // The table name is one of two fixed literals, picked by isAdjust before it is joined
            // into the text.
            string table = isAdjust ? "CRM_SaleTargetAdjustCoEmployee" : "CRM_SaleTargetCoEmployee";
            DbCommand cmd = DbInstance.GetSqlStringCommand("SELECT * FROM " + table + " WHERE TargetTypeID = @TypeID AND EmployeeTypeID = @EmployeeTypeID AND Style = @Style");
            DbInstance.AddInParameter(cmd, "@TypeID", DbType.String, typeId);
            DbInstance.AddInParameter(cmd, "@EmployeeTypeID", DbType.String, userTypeId);
            // Style is compared with FlowCoEmployeeType's database string for Check or Sign; a
            // non-empty table means the user holds that role for the target.
            DbInstance.AddInParameter(cmd, "@Style", DbType.String, (isCheck ? FlowCoEmployeeType.Check : FlowCoEmployeeType.Sign).ToDBString());
            return QueryTable(cmd);
        }

        /// <summary>
        /// 当前人某年（季，quarter 大于 0 时）被下达的父目标
        /// </summary>
        public DataTable SelectParentM(string userTypeId, int type, int year, int quarter)
        {
            // A quarter of 0 or less switches off the quarter test, so all of the user's live rows
            // for the year come back; quarter 2 keeps only rows with Ji = 2.
            DbCommand cmd = DbInstance.GetSqlStringCommand("SELECT * FROM CRM_SalesTarget WHERE UserTypeID = @EmployeeTypeID AND IsLog = 0 AND Nian = @Nian AND (@Ji <= 0 OR Ji = @Ji) ORDER BY id");
            DbInstance.AddInParameter(cmd, "@EmployeeTypeID", DbType.String, userTypeId);
            DbInstance.AddInParameter(cmd, "@Nian", DbType.Int32, year);
            DbInstance.AddInParameter(cmd, "@Ji", DbType.Int32, quarter);
            return QueryTable(cmd);
        }

        /// <summary>
        /// 当前人已提交的同期目标（type: 0 年 1 季 2 月；季、月只在其类型下比较）
        /// </summary>
        public DataTable IsExist(string userTypeId, int type, int year, int quarter, int month)
        {
            // Only top-level rows (ParentTypeID = '') that the user created are considered. Flag
            // sets how many period parts are compared: type 0 compares only the year, 1 adds the
            // quarter, and 2 adds the quarter and the month; e.g. type 1 ignores the month
            // argument.
            DbCommand cmd = DbInstance.GetSqlStringCommand(@"SELECT * FROM CRM_SalesTarget WHERE CreatorTypeID = @EmployeeTypeID AND IsLog = 0 AND ParentTypeID = ''
                                                             AND Flag = @Flag AND Nian = @Nian AND (@Flag < 1 OR Ji = @Ji) AND (@Flag < 2 OR Yue = @Yue)");
            DbInstance.AddInParameter(cmd, "@EmployeeTypeID", DbType.String, userTypeId);
            DbInstance.AddInParameter(cmd, "@Flag", DbType.Int32, type);
            DbInstance.AddInParameter(cmd, "@Nian", DbType.Int32, year);
            DbInstance.AddInParameter(cmd, "@Ji", DbType.Int32, quarter);
            DbInstance.AddInParameter(cmd, "@Yue", DbType.Int32, month);
            return QueryTable(cmd);
        }

        /// <summary>
        /// 该人已提交的同年（季）目标
        /// </summary>
        public DataTable SelectTargetIsExists(int flag, int nian, int ji, string userTypeId)
        {
            // The same test without the month level: with a flag of 2 or more the quarter is still
            // compared, but the month never is.
            DbCommand cmd = DbInstance.GetSqlStringCommand(@"SELECT * FROM CRM_SalesTarget WHERE CreatorTypeID = @EmployeeTypeID AND IsLog = 0 AND ParentTypeID = ''
                                                             AND Flag = @Flag AND Nian = @Nian AND (@Flag < 1 OR Ji = @Ji)");
            DbInstance.AddInParameter(cmd, "@EmployeeTypeID", DbType.String, userTypeId);
            DbInstance.AddInParameter(cmd, "@Flag", DbType.Int32, flag);
            DbInstance.AddInParameter(cmd, "@Nian", DbType.Int32, nian);
            DbInstance.AddInParameter(cmd, "@Ji", DbType.Int32, ji);
            return QueryTable(cmd);
        }

        /// <summary>
        /// 该人对目标已提交且未通过的调整（第一列为调整的 TypeID）
        /// </summary>
        public DataTable SelectCheckerSigner(string targetTypeId, string employeeTypeId)
        {
            // TOP 1 with id DESC returns only the newest top-level adjustment this employee made
            // whose CheckState differs from CheckPass's database string; an empty table means
            // there is none.
            DbCommand cmd = DbInstance.GetSqlStringCommand("SELECT TOP 1 TypeID FROM CRM_SalesTarget WHERE TargetTypeID = @TargetTypeID AND IsLog = 1 AND ParentTypeID = '' AND CreatorTypeID = @EmployeeTypeID AND CheckState <> @CheckPass ORDER BY id DESC");
            DbInstance.AddInParameter(cmd, "@TargetTypeID", DbType.String, targetTypeId);
            DbInstance.AddInParameter(cmd, "@EmployeeTypeID", DbType.String, employeeTypeId);
            DbInstance.AddInParameter(cmd, "@CheckPass", DbType.String, CheckStateTypeDBMap.ToDBString(CheckStateType.CheckPass));
            return QueryTable(cmd);
        }

        /// <summary>
        /// 下属（逗号分隔的职员 TypeID）某类型、某年（季）的目标
        /// </summary>
        public DataTable SelectSalesTarget(string employeeLst, int targetType, int nian, int ji)
        {
            DbCommand cmd = DbInstance.GetSqlStringCommand("SELECT * FROM CRM_SalesTarget WHERE UserTypeID IN ({0}) AND IsLog = 0 AND Flag = @Flag AND Nian = @Nian AND (@Ji <= 0 OR Ji = @Ji) ORDER BY UserTypeID, id");
            // A null list is treated as empty, which gives IN (NULL) and an empty result; rows are
            // grouped by person, then ordered by id.
            cmd.CommandText = string.Format(cmd.CommandText, AddListParameters(cmd, "Employee", (employeeLst ?? string.Empty).Split(',')));
            DbInstance.AddInParameter(cmd, "@Flag", DbType.Int32, targetType);
            DbInstance.AddInParameter(cmd, "@Nian", DbType.Int32, nian);
            DbInstance.AddInParameter(cmd, "@Ji", DbType.Int32, ji);
            return QueryTable(cmd);
        }

        /// <summary>
        /// 个人在目标 typeId 下的各期目标
        /// </summary>
        public DataTable SelectPSalestarget(string employeeTypeId, string typeId)
        {
            // Returns only live rows (IsLog 0) for that person under the target, in id order.
            DbCommand cmd = DbInstance.GetSqlStringCommand("SELECT * FROM CRM_SalesTarget WHERE TargetTypeID = @TypeID AND UserTypeID = @EmployeeTypeID AND IsLog = 0 ORDER BY id");
            DbInstance.AddInParameter(cmd, "@TypeID", DbType.String, typeId);
            DbInstance.AddInParameter(cmd, "@EmployeeTypeID", DbType.String, employeeTypeId);
            return QueryTable(cmd);
        }

        #endregion
    }
}
