/*
 * Runs forum topic queries through the inherited DbInstance, mostly stored procedures that return
 * their first result table, and one parameterized UPDATE that writes picture-topic summaries. Each
 * method builds a new DbCommand inside a using block, adds parameters, executes and returns.
 * ExecuteDataSet fills a disconnected DataSet, so returned tables stay usable after the command is
 * disposed. The two paged queries also copy the procedure's RowCount output into the caller's
 * FilterBaseWithPager. All methods share one error policy: CrmCustomException is rethrown
 * unchanged, and database or other exceptions are logged with a localized prefix and rethrown as
 * ProgramException carrying only the message.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Model;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace ZalvoLio.Business.BBS
{
	/// <summary>
	/// 论坛的主题类
	/// </summary>
    public class NewBBSDataAdapterDAL : CrmDalBase
    {
        #region 论坛图片主题
        /// <summary>
        /// Runs spCRM_TopPictureTopicList with the caller's user type ID and returns the first
        /// result table. The ID goes in as a string parameter and is not checked here, so a null
        /// usertypeid reaches the provider without being rejected first.
        /// </summary>
        public DataTable SelectTopPictureTopicList(string usertypeid)
        {
            try
            {
                using (DbCommand dbCmd = DbInstance.GetStoredProcCommand(
                    "spCRM_TopPictureTopicList"))
                {
                    DbInstance.AddInParameter(dbCmd, "@UserTypeID", DbType.String, usertypeid);
                    DataSet dataSet = DbInstance.ExecuteDataSet(dbCmd);

                    // Tables[0] assumes the procedure returns at least one result set. If it
                    // returns none, the IndexOutOfRangeException falls into the last catch below
                    // and surfaces as a ProgramException logged as an unknown error.
                    return dataSet.Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                // CrmCustomException is rethrown with its original stack and is not logged. This
                // catch must stay ahead of the general Exception catch, which would otherwise
                // swallow and wrap it.
                throw;
            }
            catch (DbException ex)
            {
                // DbException is the base of provider errors such as SqlException. The full
                // exception goes to the log, but the ProgramException thrown upward keeps only the
                // message text, so the inner exception and its stack trace are not passed on.
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                // Any other failure, such as a missing result table or a null dereferenced inside
                // the method, is logged under the unknown-error text and wrapped the same way.
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Writes each dictionary entry as one UPDATE of CRM_PictureTopic, using the key as the row
        /// ID and the value as the new Summary. An empty dictionary executes nothing. A null one
        /// fails at the loop and comes out as a ProgramException.
        /// </summary>
        public void UpdatePictureSummary(System.Collections.Generic.Dictionary<int, string> dict)
        {
            string cmdtext = "UPDATE dbo.CRM_PictureTopic SET Summary=@Summary WHERE ID=@ID;";
            try
            {
                using (DbCommand dbCmd = DbInstance.GetSqlStringCommand(cmdtext))
                {
                    // Both parameters are added once with placeholder values, and only their
                    // values change for each entry. The same command object is therefore reused
                    // for every row instead of rebuilding its parameter list.
                    DbInstance.AddInParameter(dbCmd, "Summary", DbType.String, string.Empty);
                    DbInstance.AddInParameter(dbCmd, "ID", DbType.Int32, 0);
                    foreach (var d in dict)
                    {
                        DbInstance.SetParameterValue(dbCmd, "Summary", d.Value);
                        DbInstance.SetParameterValue(dbCmd, "ID", d.Key);
                        // Each entry is its own ExecuteNonQuery call, and the method opens no
                        // transaction of its own. If the third of five updates throws, the first
                        // two have already run and the last two are skipped. Dictionary keys are
                        // unique, so no ID is updated twice, and an ID with no matching row
                        // affects zero rows.
                        DbInstance.ExecuteNonQuery(dbCmd);
                    }
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion




        #region 论坛外部文章接口
        /// <summary>
        /// Sends no parameters, so the procedure alone decides which outer topics come back and how
        /// many. Only its first result set is kept.
        /// </summary>
        public DataTable SelectTopOuterTopicList()
        {
            try
            {
                using (DbCommand dbCmd = DbInstance.GetStoredProcCommand(
                    "spCRM_TopOuterTopicList"))
                {
                    DataSet dataSet = DbInstance.ExecuteDataSet(dbCmd);

                    return dataSet.Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion



        #region 论坛-重要贴
        /// <summary>
        /// 获取论坛”重要贴“列表
        /// </summary>
        /// <param name="maxRowCount">排名数量</param>
        /// <returns>论坛列表</returns>
        public DataTable SelectBBSImportantList(string  employeeTypeID, int? maxRowCount, FilterBaseWithPager filter)
        {
            try
            {
                using (DbCommand dbCmd = DbInstance.GetStoredProcCommand(
                    "spCRM_NewBBSImportant"
                   ))
                {
                    DbInstance.AddInParameter(dbCmd, "employeeTypeID", DbType.String, employeeTypeID);
                    // maxRowCount is nullable and is passed on without a default being applied
                    // here, so any limit used when it is null is the procedure's choice.
                    DbInstance.AddInParameter(dbCmd, "MaxRowCount", DbType.Int32, maxRowCount);
                    // With no filter, page index and size are sent as 0 rather than null. With a
                    // filter, its current values are sent, for example PageIndex 2 and PageSize
                    // 20.
                    DbInstance.AddInParameter(dbCmd, "PageIndex", DbType.Int32, filter == null ? 0 : filter.PageIndex);
                    DbInstance.AddInParameter(dbCmd, "PageSize", DbType.Int32, filter == null ? 0 : filter.PageSize);
                    // RowCount is an Int32 output parameter declared with size 4, the byte width
                    // of an Int32. It carries the total count back into the caller's filter.
                    DbInstance.AddOutParameter(dbCmd, "RowCount", DbType.Int32, 4);
                    DataTable dat = DbInstance.ExecuteDataSet(dbCmd).Tables[0];
                    // The output value can only be read once ExecuteDataSet has finished, so the
                    // table is filled first and the count copied second. If RowCount comes back as
                    // DBNull, Convert.ToInt32 throws InvalidCastException, which ends up as a
                    // ProgramException. Without a filter the count is discarded.
                    if (filter != null)
                        filter.TotalCount = Convert.ToInt32(DbInstance.GetParameterValue(dbCmd, "RowCount"));
                    return dat;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 论坛-最新贴
        /// <summary>
        /// 获取论坛”最新贴“列表
        /// </summary>
        /// <param name="maxRowCount">排名数量</param>
        /// <returns>论坛列表</returns>
        public DataTable SelectBBSNewsList(string employeeTypeID, int? maxRowCount)
        {
            try
            {
                using (DbCommand dbCmd = DbInstance.GetStoredProcCommand(
                    "spCRM_NewBBSNews"
                   ))
                {
                    // Unpaged list: only the employee type and the optional row limit are sent,
                    // and the first result set is returned directly.
                    DbInstance.AddInParameter(dbCmd, "employeeTypeID", DbType.String, employeeTypeID);
                    DbInstance.AddInParameter(dbCmd, "MaxRowCount", DbType.Int32, maxRowCount);
                    return DbInstance.ExecuteDataSet(dbCmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 论坛-热门贴
        /// <summary>
        /// 获取论坛”热门贴“列表
        /// </summary>
        /// <param name="maxRowCount">排名数量</param>
        /// <returns>论坛列表</returns>
        public DataTable SelectBBSHotList(string employeeTypeID, int? maxRowCount)
        {
            try
            {
                using (DbCommand dbCmd = DbInstance.GetStoredProcCommand(
                    "spCRM_NewBBSHot"
                   ))
                {
                    // Same two-parameter shape as the newest-posts query. The only difference on
                    // this side is the procedure name, so any ordering or ranking happens inside
                    // spCRM_NewBBSHot.
                    DbInstance.AddInParameter(dbCmd, "employeeTypeID", DbType.String, employeeTypeID);
                    DbInstance.AddInParameter(dbCmd, "MaxRowCount", DbType.Int32, maxRowCount);
                    return DbInstance.ExecuteDataSet(dbCmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 论坛-我的贴
        /// <summary>
        /// 获取论坛”我的贴“列表
        /// </summary>
        /// <param name="maxRowCount">排名数量</param>
        /// <returns>论坛列表</returns>
        public DataTable SelectMyBBSList(string employeeTypeID, int? maxRowCount, FilterBaseWithPager filter)
        {
            try
            {
                using (DbCommand dbCmd = DbInstance.GetStoredProcCommand(
                    "spCRM_NewBBSMy"
                   ))
                {
                    DbInstance.AddInParameter(dbCmd, "employeeTypeID", DbType.String, employeeTypeID);
                    // The row-limit parameter is spelled maxRowCount here, while the other list
                    // methods use MaxRowCount.
                    DbInstance.AddInParameter(dbCmd, "maxRowCount", DbType.Int32, maxRowCount);
                    // Unlike SelectBBSImportantList, a missing filter sends null page index and
                    // size instead of 0. The (int?) cast is what lets the conditional expression
                    // mix null with an int.
                    DbInstance.AddInParameter(dbCmd, "PageIndex", DbType.Int32, filter == null ? null : (int?)filter.PageIndex);
                    DbInstance.AddInParameter(dbCmd, "PageSize", DbType.Int32, filter == null ? null : (int?)filter.PageSize);
                    DbInstance.AddOutParameter(dbCmd, "RowCount", DbType.Int32, 4);
                    DataTable dat = DbInstance.ExecuteDataSet(dbCmd).Tables[0];

                    // As in the important-posts query, RowCount is copied into the filter only
                    // after the table is read, and only when a filter was passed.
                    if (filter != null)
                        filter.TotalCount = Convert.ToInt32(DbInstance.GetParameterValue(dbCmd, "RowCount"));
                    return dat;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 论坛-关注的贴
        /// <summary>
        /// 获取论坛”关注的贴“列表
        /// </summary>
        /// <param name="maxRowCount">排名数量</param>
        /// <returns>论坛列表</returns>
        public DataTable SelectBBSConcernList(string employeeTypeID, int? maxRowCount)
        {
            try
            {
                using (DbCommand dbCmd = DbInstance.GetStoredProcCommand(
                    "spCRM_NewBBSConcern"
                   ))
                {
                    // Returns the first result table of spCRM_NewBBSConcern for the given employee
                    // type, with maxRowCount applied as the procedure interprets it.
                    DbInstance.AddInParameter(dbCmd, "employeeTypeID", DbType.String, employeeTypeID);
                    DbInstance.AddInParameter(dbCmd, "MaxRowCount", DbType.Int32, maxRowCount);
                    return DbInstance.ExecuteDataSet(dbCmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 论坛-最新回复贴
        /// <summary>
        /// 获取论坛”最新回复贴“列表
        /// </summary>
        /// <param name="maxRowCount">排名数量</param>
        /// <returns>论坛列表</returns>
        public DataTable SelectBBSReplyList(string employeeTypeID, int? maxRowCount)
        {
            try
            {
                using (DbCommand dbCmd = DbInstance.GetStoredProcCommand(
                    "spCRM_NewBBSReply"
                   ))
                {
                    // Another unpaged query using the shared parameter pair. It reads no output
                    // parameters, so the caller gets no total count.
                    DbInstance.AddInParameter(dbCmd, "employeeTypeID", DbType.String, employeeTypeID);
                    DbInstance.AddInParameter(dbCmd, "MaxRowCount", DbType.Int32, maxRowCount);
                    return DbInstance.ExecuteDataSet(dbCmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 查询排行榜
        /// <summary>
        /// 查询排行榜
        /// </summary>
        /// <returns></returns>
        public  DataSet SelectIntegralRank()
        {
            try
            {
                using (DbCommand dbCmd = DbInstance.GetStoredProcCommand(
                    "spCRM_EmployeeIntegralRank"))
                {
                    // Returns the whole DataSet rather than Tables[0], so every result set the
                    // procedure produces reaches the caller. No empty-result check happens here,
                    // and callers index the tables themselves.
                    return DbInstance.ExecuteDataSet(dbCmd);
                    
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 论坛-订阅专栏
        /// <summary>
        /// 论坛-订阅专栏
        /// </summary>
        /// <returns></returns>
        public DataTable SelectSubscribeColumn(string employeeTypeID)
        {
            try
            {
                using (DbCommand dbCmd = DbInstance.GetStoredProcCommand(
                    "spCRM_NewBBSSubscribeColumn"))
                {
                    // Only the employee type is sent; the column list has no row limit and no
                    // paging.
                    DbInstance.AddInParameter(dbCmd, "employeeTypeID", DbType.String, employeeTypeID);
                    return DbInstance.ExecuteDataSet(dbCmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 论坛-订阅列表
        /// <summary>
        /// 论坛-订阅列表
        /// </summary>
        /// <returns></returns>
        public DataTable SelectSubscribeTopic(string employeeTypeID, string columnTypeID)
        {
            try
            {
                using (DbCommand dbCmd = DbInstance.GetStoredProcCommand(
                    "spCRM_NewBBSSubscribeTopic"))
                {
                    DbInstance.AddInParameter(dbCmd, "employeeTypeID", DbType.String, employeeTypeID);
                    // columnTypeID is passed as a string. This overload and the (string, int?)
                    // overload below share the name SelectSubscribeTopic. A call with a literal
                    // null as the second argument is therefore ambiguous and does not compile; the
                    // caller must cast null to string or int? to choose one.
                    DbInstance.AddInParameter(dbCmd, "columnTypeID", DbType.String, columnTypeID);
                    return DbInstance.ExecuteDataSet(dbCmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 论坛-我的收藏
        /// <summary>
        /// 论坛-我的收藏帖子
        /// </summary>
        /// <param name="employeeTypeID"></param>
        /// <param name="maxRowCount"></param>
        /// <returns></returns>
        public DataTable SelectFavoriteTopic(string employeeTypeID, int? maxRowCount)
        {
            try
            {
                using (DbCommand dbCmd = DbInstance.GetStoredProcCommand(
                    "spCRM_NewBBSFavorite"))
                {
                    // Favorites use the same employee type and row-limit pair as the other unpaged
                    // lists, and return no total count.
                    DbInstance.AddInParameter(dbCmd, "employeeTypeID", DbType.String, employeeTypeID);
                    DbInstance.AddInParameter(dbCmd, "MaxRowCount", DbType.Int32, maxRowCount);
                    return DbInstance.ExecuteDataSet(dbCmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 论坛-我的订阅
        /// <summary>
        /// 论坛-我的订阅（最新订阅内容）
        /// </summary>
        /// <param name="employeeTypeID"></param>
        /// <param name="maxRowCount"></param>
        /// <returns></returns>
        public DataTable SelectSubscribeTopic(string employeeTypeID, int? maxRowCount)
        {
            try
            {
                using (DbCommand dbCmd = DbInstance.GetStoredProcCommand(
                    "spCRM_NewBBSSubscribeList"))
                {
                    // This overload of SelectSubscribeTopic takes a row limit instead of a column
                    // ID, and it calls spCRM_NewBBSSubscribeList rather than
                    // spCRM_NewBBSSubscribeTopic.
                    DbInstance.AddInParameter(dbCmd, "employeeTypeID", DbType.String, employeeTypeID);
                    DbInstance.AddInParameter(dbCmd, "MaxRowCount", DbType.Int32, maxRowCount);
                    return DbInstance.ExecuteDataSet(dbCmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        #endregion
    }
}
