/*
 * Runs paged searches and a summary of forum posts against the CRM database through the inherited
 * DbInstance. Two methods call stored procedures with paging values taken from a filter. They
 * return the first result table and read a row total back from an output parameter. The third
 * method runs a batch of four text queries and returns every table. All three handle errors the
 * same way: CrmCustomException passes through unchanged, while database and other failures are
 * logged with a localized prefix and rethrown as ProgramException carrying only the original
 * message.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Frame.Db;
using Microsoft.Practices.EnterpriseLibrary.Data;
using static ZalvoLio.Common.Resources.UILang;
using Lang = ZalvoLio.Common.Resources.UILang.Base;

namespace ZalvoLio.DAL
{
    ///<summary>
    ///全文检索数据提供者
    ///</summary>
    public class FullQueryProviderDAL : CrmDalBase
    {



        ///<summary>
        ///查询数据
        ///</summary>
        public DataTable QueryAllResourceList(FullSearchFilter filter, out long totalCount)
        {
            // The try covers parameter building as well as execution. A null filter or a missing
            // time range therefore also ends as a logged ProgramException and does not escape raw.
            try
            {
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_FullIndexQueryList"))
                {
                    // Keywords are joined with " OR ", then apostrophes are removed and both ends
                    // are trimmed. For example, ["tax", "o'brien"] becomes "tax OR obrien", and an
                    // empty keyword list yields an empty string.
                    DbInstance.AddInParameter(dbCommand,
                   "@KeyWord", DbType.String, string.Join(" OR ", filter.KeyWords).Replace("'", "").Trim());
                    DbInstance.AddInParameter(dbCommand, "@CobjectType", DbType.String, filter.CobjectType);
                    // .Value throws InvalidOperationException when SearchTimeRange has no value,
                    // and that exception lands in the general catch below.
                    DbInstance.AddInParameter(dbCommand, "@TimeRange", DbType.Int32, (int)filter.SearchTimeRange.Value);
                    DbInstance.AddInParameter(dbCommand, "@PageIndex", DbType.Int32, filter.PageIndex);
                    DbInstance.AddInParameter(dbCommand, "@PageSize", DbType.Int32, filter.PageSize);
                    // This output parameter is read back only after ExecuteDataSet has consumed
                    // every result, because ADO.NET fills output values once the results are
                    // finished.
                    DbInstance.AddOutParameter(dbCommand, "@TotalCount", DbType.Int64, 0);
                    var dt = DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    // The total comes from the procedure and not from dt, so it can differ from
                    // the number of rows in this page.
                    totalCount = Convert.ToInt64(DbInstance.GetParameterValue(dbCommand, "@TotalCount"));
                    return dt;
                }
            }
            catch (CrmCustomException ce)
            {
                // An exception that is already CRM-specific is rethrown with its stack intact and
                // is not logged.
                throw;
            }
            catch (DbException dbEx)
            {
                // The log keeps the full exception text, but the replacement exception keeps only
                // the message.
                Logger.Write(string.Format("{0}\r\n{1}", Lang.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                // Any other failure, including argument errors raised while building parameters,
                // is logged as unknown and wrapped in the same way.
                Logger.Write(string.Format("{0}\r\n{1}", Lang.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        ///<summary>
        ///查询论坛数据
        ///</summary>
        public DataTable QueryBBSAllList(BbsSearchFilter filter, out long totalCount)
        {
            try
            {
                // sbSql holds an optional extra condition, which is passed to the procedure as a
                // text fragment rather than as typed parameters.
                StringBuilder sbSql = new StringBuilder();
                // Only a time range adds a condition. Without one the fragment stays empty and an
                // empty @SqlSearch is sent.
                if (filter.SearchTimeRange.HasValue)
                {
                    if (!string.IsNullOrWhiteSpace(sbSql.ToString()))
                    {
                        sbSql.AppendFormat(" AND DATEDIFF(DY,A.[CreateDate],GETDATE()) <= {0}",
                           Convert.ToInt32(filter.SearchTimeRange));
                    }
                    else
                    {
                        // For a range of 30 this produces " DATEDIFF(DY,A.[CreateDate],GETDATE())
                        // <= 30", which matches rows created at most 30 days ago.
                        sbSql.AppendFormat(" DATEDIFF(DY,A.[CreateDate],GETDATE()) <= {0}",
                           Convert.ToInt32(filter.SearchTimeRange));
                    }
                }
                // The leading " AND " lets the procedure append the fragment after an existing
                // condition. It is added only when a condition exists, so an empty fragment stays
                // empty.
                if (!string.IsNullOrWhiteSpace(sbSql.ToString()))
                {
                    sbSql.Insert(0, " AND ");
                }

                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_BBsFullIndexAllList"))
                {
                    // KeyWords is passed as it stands, without the joining or quote stripping used
                    // in the full-index search.
                    DbInstance.AddInParameter(dbCommand, "@KeyWords", DbType.String, filter.KeyWords);
                    DbInstance.AddInParameter(dbCommand, "@SqlSearch", DbType.String, sbSql.ToString());
                    DbInstance.AddInParameter(dbCommand, "@PageIndex", DbType.Int32, filter.PageIndex);
                    DbInstance.AddInParameter(dbCommand, "@PageSize", DbType.Int32, filter.PageSize);
                    DbInstance.AddOutParameter(dbCommand, "@RowCount", DbType.Int64, 28);
                    var dt = DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    totalCount = Convert.ToInt64(DbInstance.GetParameterValue(dbCommand, "RowCount"));
                    return dt;
                }
            }
            catch (CrmCustomException ce)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Lang.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Lang.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }


        ///<summary>
        ///加载Rss
        ///</summary>
        public DataSet QuerySearchIndexRssInfo(string userTypeId)
        {
            try
            {
                // All four SELECTs reuse this column list, so the result tables share one schema.
                string columns = @"ID,TypeID,Style,Subject,CreateDate,ClickNumber,ReplyNumber";
                // The batch yields four tables in this order: pinned posts (SortOrder=1), newest
                // posts, posts with [Level]=1, and posts in types the user follows. The first
                // three take the ten newest rows with DataType 1 or 10. The fourth has no row
                // limit of its own; it takes every post whose TypeID is among the user's ten most
                // recent follow records by id.
                string commandText = string.Format(@"
                    --置顶
                    select top 10 {0} from CRM_BBS where SortOrder=1 and DataType in(1,10) order By CreateDate desc
                    --最新
                    select top 10 {0} from CRM_BBS where DataType in(1,10) order By CreateDate desc
                    --精华
                    select top 10 {0} from CRM_BBS where [Level]=1 and DataType in(1,10) order By CreateDate desc
                    --关注
                    select {0} from CRM_BBS where TypeID in(
	                    select top 10 CoObjectTypeID from CRM_MyConcern where CoObject=@CoObject and CoEmployeeTypeID=@CurrentUserID order by id desc
                    )

                ", columns);

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(commandText))
                {
                    // The object type string comes from the Bbs entry of CrmBizObjectTypeDBMap,
                    // which narrows the follow records to forum types.
                    DbInstance.AddInParameter(dbCommand,
                        "CoObject",
                        DbType.String, CrmBizObjectTypeDBMap.ToDBString(CrmBizObjectType.Bbs));
                    // userTypeId is compared with CoEmployeeTypeID in the follow records.
                    DbInstance.AddInParameter(dbCommand, "CurrentUserID", DbType.String, userTypeId);
                    // The tables come back in batch order, so reordering the SELECTs changes which
                    // table holds which list.
                    return DbInstance.ExecuteDataSet(dbCommand);
                }
            }
            catch (CrmCustomException ce)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Lang.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Lang.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
    }
}
