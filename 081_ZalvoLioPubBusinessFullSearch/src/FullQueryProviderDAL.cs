/*
 * Reads full-text search results, forum data and single forum or schedule records for the CRM,
 * each method running one stored procedure or SQL text through the inherited DbInstance and
 * returning a DataTable, DataSet or DataRow. The two paged searches pass the filter's values as
 * parameters and report the total match count through an out argument, read from an output
 * parameter after execution. Every method follows the same error pattern: CrmCustomException
 * passes through unchanged, while database and other exceptions are logged with a localized prefix
 * and rethrown as ProgramException.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using UILang = ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Model;

namespace ZalvoLio.PubBusiness.FullSearch
{
    /// <summary>
    /// 全文检索_数据访问层
    /// </summary>
    public class FullQueryProviderDAL:CrmDalBase
    {
        #region CRM列表数据

        /// <summary>
        /// 通过全文索引表查询数据
        /// </summary>
        public DataTable QueryAllResourceList(FullSearchFilter filter, out int totalCount)
        {
            // A null KeyWords or a SearchTimeRange with no value throws here and ends up in the
            // general catch, so the caller gets a ProgramException rather than the raw exception.
            try
            {
                // Disposing the command when the block ends still leaves the returned DataTable
                // usable, because ExecuteDataSet has already filled it in memory.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_FullIndexQueryList"))
                {
                    // The keywords are joined into one OR expression with every single quote
                    // removed, so ["crm","o'neil"] becomes "crm OR oneil"; an empty list sends an
                    // empty string.
                    DbInstance.AddInParameter(dbCommand, "@KeyWord", DbType.String, string.Join(" OR ", filter.KeyWords).Replace("'", "").Trim());
                    DbInstance.AddInParameter(dbCommand, "@CobjectType", DbType.String, filter.CobjectType);
                    // Reading .Value requires a time range to be set; the value is sent as an int.
                    DbInstance.AddInParameter(dbCommand, "@TimeRange", DbType.Int32, (int)filter.SearchTimeRange.Value);
                    DbInstance.AddInParameter(dbCommand, "@StyleTypeID", DbType.String, filter.StyleTypeID);
                    DbInstance.AddInParameter(dbCommand, "@PageIndex", DbType.Int32, filter.PageIndex);
                    DbInstance.AddInParameter(dbCommand, "@PageSize", DbType.Int32, filter.PageSize);
                    DbInstance.AddOutParameter(dbCommand, "@TotalCount", DbType.Int32, 0);

                    // The output parameter is only filled once the command has run, so totalCount
                    // must be read after this call.
                    DataSet ds = DbInstance.ExecuteDataSet(dbCommand);
                    totalCount = Convert.ToInt32(DbInstance.GetParameterValue(dbCommand, "@TotalCount"));

                    // Only the procedure's first result set is returned; any further tables are
                    // dropped.
                    return ds.Tables[0];

                }
            }
            catch (CrmCustomException)
            {
                // Custom exceptions are rethrown as-is so their own message and type reach the
                // caller instead of being wrapped.
                throw;
            }
            catch (DbException e)
            {
                // The full exception, stack trace included, goes to the log, while the
                // ProgramException carries only the message.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        #endregion

        #region 论坛数据
        /// <summary>
        /// 论坛
        /// </summary>
        public DataTable QueryBBSAllList(string CurrentTypeID, BbsSearchFilter filter, out long totalCount)
        {
            try
            {
                // Builds an optional SQL condition that is passed to the procedure as text rather
                // than as typed parameters.
                StringBuilder sb = new StringBuilder();

                //// 时间范围
                if (filter.SearchTimeRange.HasValue)
                {
                    // At this point nothing has been appended yet, so the else branch is the one
                    // taken; the AND-prefixed form would only apply if an earlier condition had
                    // been added.
                    if (!string.IsNullOrWhiteSpace(sb.ToString()))
                    {
                        sb.AppendFormat(" AND DATEDIFF(DY,A.[CreateDate],GETDATE()) <= {0}", Convert.ToInt32(filter.SearchTimeRange));
                    }
                    else
                    {
                        // For a range of 7 this appends " DATEDIFF(DY,A.[CreateDate],GETDATE()) <=
                        // 7", which keeps rows created within the last 7 days.
                        sb.AppendFormat(" DATEDIFF(DY,A.[CreateDate],GETDATE()) <= {0}", Convert.ToInt32(filter.SearchTimeRange));
                    }
                }

                // A non-empty condition gets a leading " AND "; with no time range the fragment
                // stays empty.
                if (!string.IsNullOrWhiteSpace(sb.ToString()))
                {
                    sb.Insert(0, " AND ");
                }

                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand(
                    "spCRM_BBsFullIndexAllList"))
                {
                    DbInstance.AddInParameter(dbCommand, "@KeyWords", DbType.String, filter.Keywords);
                    // The value is either empty or starts with " AND ", followed by a number that
                    // was forced through Convert.ToInt32.
                    DbInstance.AddInParameter(dbCommand, "@SqlSearch", DbType.String, sb.ToString());
                    DbInstance.AddInParameter(dbCommand, "@PageIndex", DbType.Int32, filter.PageIndex);
                    DbInstance.AddInParameter(dbCommand, "@PageSize", DbType.Int32, filter.PageSize);
                    // The CurrentTypeID argument is what gets sent as the current user id.
                    DbInstance.AddInParameter(dbCommand, "@currUserID", DbType.String, CurrentTypeID);

                    // The output count is declared as 64-bit, matching the long totalCount.
                    DbInstance.AddOutParameter(dbCommand, "@RowCount", DbType.Int64, 28);

                    DataSet ds = DbInstance.ExecuteDataSet(dbCommand);
                    // The count is read after execution and converted to long.
                    totalCount = Convert.ToInt64(DbInstance.GetParameterValue(dbCommand, "RowCount"));

                    return ds.Tables[0];

                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        #endregion

        #region 主页Rss数据
        /// <summary>
        /// 主页Rss数据
        /// </summary>
        /// <param name="userTypeId">用户ID</param>
        public DataSet QuerySearchIndexRssInfo(string userTypeId)
        {
            try
            {
                // All four queries share this column list, so every table in the returned DataSet
                // has the same columns.
                string columns = "ID,TypeID,Style,Subject,CreateDate,ClickNumber,ReplyNumber";

                // Four result sets come back in this order: pinned posts, latest posts, Level 1
                // posts, and posts of the user's followed items. Each one is limited to DataType 1
                // or 10 and to rows that fun_getCompetenceBbsList returns for the user.
                string strSQL = string.Format(
                    @"

                    --置顶
                    select top 10 {0} from dbo.fun_getCompetenceBbsList(@CurrentUserID) where SortOrder=1 and DataType in(1,10) order By CreateDate desc
                    --最新
                    select top 10 {0} from dbo.fun_getCompetenceBbsList(@CurrentUserID) where DataType in(1,10) order By CreateDate desc
                    --精华
                    select top 10 {0} from dbo.fun_getCompetenceBbsList(@CurrentUserID) where [Level]=1 and DataType in(1,10) order By CreateDate desc
                    --关注
                    select {0} from dbo.fun_getCompetenceBbsList(@CurrentUserID) where TypeID in(
	                    select top 10 CoObjectTypeID from CRM_MyConcern where CoObject=@CoObject and CoEmployeeTypeID=@CurrentUserID order by id desc
                    )

                ", columns);

                // Both named parameters are used more than once in the batch and are bound only
                // once each.
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSQL))
                {
                    // CoObject limits the followed-item lookup to concern rows whose object type
                    // maps to the forum module type.
                    DbInstance.AddInParameter(dbCommand, "CoObject", DbType.String,
                        CrmBizObjectTypeDBMap.ToDBString(CrmBizObjectType.BBSModuleType));

                    // The same user id feeds the row function in every query and the concern
                    // filter in the fourth.
                    DbInstance.AddInParameter(dbCommand, "CurrentUserID", DbType.String, userTypeId);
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
                throw new ProgramException(e.Message, null, -1);
            }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        #endregion

        #region 权限
        /// <summary>
        /// 查找论坛主题
        /// </summary>
        /// <param name="typeid">论坛主题ID</param>
        public DataRow SelectTopic(string typeid)
        {
            try
            {
                // Looks up one forum record by TypeID and returns the columns used for access
                // decisions, such as visibility, creator and lock state.
                using (DbCommand comm = DbInstance.GetSqlStringCommand("" +
                    "SELECT TypeID,Style,IsVisit,CreatorTypeID,Locked FROM dbo.CRM_BBS WHERE TypeID=@TypeID"))
                {
                    DbInstance.AddInParameter(comm, "TypeID", DbType.String, typeid);

                    DataSet ds = DbInstance.ExecuteDataSet(comm);
                    // Returns the first matching row, or null when the id is not found, so callers
                    // must check for null.
                    return ds.Tables[0].Rows.Count > 0 ? ds.Tables[0].Rows[0] : null;
                }

            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 查找日程
        /// </summary>
        /// <param name="typeid">日程ID</param>
        public DataRow SelectSchedule(string typeid)
        {
            try
            {
                // Same lookup as SelectTopic, but for the schedule table, returning only the type,
                // style and creator.
                using (DbCommand comm = DbInstance.GetSqlStringCommand(""
                    + "SELECT  TypeID,Style,CreatorTypeID FROM dbo.CRM_Schedule WHERE TypeID=@TypeID"))
                {
                    DbInstance.AddInParameter(comm, "TypeID", DbType.String, typeid);

                    DataSet ds = DbInstance.ExecuteDataSet(comm);
                    // An unknown schedule id yields null rather than an exception.
                    return ds.Tables[0].Rows.Count > 0 ? ds.Tables[0].Rows[0] : null;
                }

            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
            catch (System.Exception ex)
            {
                // Any non-database failure is logged as an unknown error and rethrown as
                // ProgramException, so callers only see that type or CrmCustomException.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        #endregion
    }
}
