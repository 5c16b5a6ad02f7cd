/*
 * Reads and writes outside-article records in CRM_OuterTopic through the inherited DbInstance,
 * using both stored procedures and inline SQL. Each public method builds a command, binds
 * parameters, executes it, and then reads any output parameter once execution has finished.
 * Failures are converted the same way everywhere: CrmCustomException passes through unchanged,
 * while database and other errors are logged and rethrown as ProgramException carrying only the
 * message. Delete also removes the picture-topic rows linked to the deleted articles. It relies on
 * ToSafeIdList to cut the incoming comma list down to integer tokens before that list reaches
 * dynamically executed SQL.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Linq;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Util;
using ZalvoLio.Model;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace ZalvoLio.Business.BBS
{
    /// <summary>
    /// 外部文章管理
    /// </summary>
    public class OuterTopicManageDAL : CrmDalBase
    {
        /// <summary>
        /// 插入/编辑文章
        /// </summary>
        /// <param name="topic"></param>
        public void InsertOrUpdate(OuterTopicInfo topic)
        {
            try
            {
                using (DbCommand dbCommand = this.DbInstance.GetStoredProcCommand(
                    @"spCRM_OuterTopicInsertOrUpdate"))
                {
                    // topic.ID goes in as @ID and the procedure's @OutID is written back into
                    // topic.ID, so after the call the caller's object holds whatever ID the
                    // procedure reports, for an insert or an edit alike.
                    this.DbInstance.AddInParameter(dbCommand, "@ID", DbType.Int32, topic.ID);
                    this.DbInstance.AddInParameter(dbCommand, "@Title", DbType.String, topic.Title);
                    this.DbInstance.AddInParameter(dbCommand, "@Source", DbType.String, topic.Source);
                    this.DbInstance.AddInParameter(dbCommand, "@Url", DbType.String, topic.Url);
                    // The creator type ID is bound as a string, not an integer, and SelectSingle
                    // joins it against the employee TypeID.
                    this.DbInstance.AddInParameter(dbCommand, "@CreatorTypeID", DbType.String, topic.CreatorTypeID);

                    // Size 4 matches the four bytes of an Int32, and an output parameter must be
                    // declared before the command runs.
                    this.DbInstance.AddOutParameter(dbCommand, "@OutID", DbType.Int32, 4);

                    this.DbInstance.ExecuteNonQuery(dbCommand);

                    // Output parameter values are filled only after the command has executed, so
                    // this read has to follow ExecuteNonQuery.
                    topic.ID = Convert.ToInt32(this.DbInstance.GetParameterValue(dbCommand, "@OutID"));
                }
            }
            catch (CrmCustomException)
            {
                // Custom exceptions are rethrown with their type and stack intact so callers can
                // tell business failures from system errors.
                throw;
            }
            catch (DbException e)
            {
                // The log gets the full exception text including the stack trace, but the rethrown
                // ProgramException keeps only the message.
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 删除文章
        /// </summary>
        /// <param name="idstr"></param>
        public void Delete(string idstr)
        {
            try
            {
                // A single parameter cannot stand for an IN list, so the ID text is spliced into a
                // string that EXEC runs on the server. The second statement removes picture-topic
                // rows with FromBBS=0 whose TopicID points at the deleted articles. With @ids
                // '5,8', the server runs DELETE ... WHERE ID IN(5,8) against CRM_OuterTopic and
                // DELETE ... WHERE FromBBS=0 AND TopicID IN(5,8) against CRM_PictureTopic.
                string sql = @"EXEC('DELETE dbo.CRM_OuterTopic WHERE ID IN('+@ids+');DELETE dbo.CRM_PictureTopic WHERE FromBBS=0 AND TopicID IN('+@ids+');')";

                using (DbCommand dbCommand = this.DbInstance.GetSqlStringCommand(sql))
                {
                    // Because the value is spliced into executed SQL, it is first reduced by
                    // ToSafeIdList to tokens that int.TryParse accepts, joined by commas.
                    this.DbInstance.AddInParameter(dbCommand, "@ids", DbType.String, ToSafeIdList(idstr));

                    this.DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 外部文章列表
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public DataTable SelectList(FilterBaseWithPager filter)
        {
            try
            {
                using (DbCommand dbCommand = this.DbInstance.GetStoredProcCommand(
                    @"spCRM_OuterTopicList"))
                {
                    // Paging values go to the procedure unchanged; the total row count comes back
                    // through @RowCount.
                    this.DbInstance.AddInParameter(dbCommand, "@PageIndex", DbType.Int32, filter.PageIndex);
                    this.DbInstance.AddInParameter(dbCommand, "@PageSize", DbType.Int32, filter.PageSize);

                    this.DbInstance.AddOutParameter(dbCommand, "@RowCount", DbType.Int32, 4);

                    // ExecuteDataSet reads the result set to its end, which is what allows
                    // @RowCount to be read afterward; only the first table is returned.
                    DataTable dt = this.DbInstance.ExecuteDataSet(dbCommand).Tables[0];

                    // The total is written into the passed filter as a side effect, so the caller
                    // reads the page from the return value and the total from the filter.
                    filter.TotalCount = Convert.ToInt32(this.DbInstance.GetParameterValue(dbCommand, "@RowCount"));

                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        public DataTable SelectNoPictureTopicList( TopicFilter filter )
        {
            try
            {
                using ( DbCommand dbCommand = DbInstance.GetStoredProcCommand(
                    @"spCRM_NoPictureOuterTopicList" ) )
                {
                    // Blank or whitespace-only keywords are sent as an empty string; any other
                    // keywords are passed through ReplaceSqlInjectChar before binding.
                    DbInstance.AddInParameter( dbCommand, "@KeyWords", DbType.String,
                        string.IsNullOrWhiteSpace( filter.Keywords ) ? string.Empty : filter.Keywords.ReplaceSqlInjectChar() );
                    DbInstance.AddInParameter( dbCommand, "@CreatorTypeID", DbType.String, filter.CreatorTypeID );
                    // The creation-time range comes from the filter's StartCreateTime_Morning and
                    // EndCreateTime_LateNight properties rather than the raw dates.
                    DbInstance.AddInParameter( dbCommand, "@StartCreateTime", DbType.DateTime, filter.StartCreateTime_Morning );
                    DbInstance.AddInParameter( dbCommand, "@EndCreateTime", DbType.DateTime, filter.EndCreateTime_LateNight );

                    DbInstance.AddInParameter( dbCommand, "@PageIndex", DbType.Int32, filter.PageIndex );
                    DbInstance.AddInParameter( dbCommand, "@PageSize", DbType.Int32, filter.PageSize );

                    DbInstance.AddOutParameter( dbCommand, "@RowCount", DbType.Int32, 4 );

                    var dt = DbInstance.ExecuteDataSet( dbCommand ).Tables[0];

                    // As in SelectList, the total count reaches the caller only through
                    // filter.TotalCount.
                    filter.TotalCount = Convert.ToInt32( DbInstance.GetParameterValue( dbCommand, "@RowCount" ) );

                    return dt;
                }
            }
            catch ( CrmCustomException )
            {
                throw;
            }
            catch ( DbException e )
            {
                Logger.Write( string.Format( "{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e ) );
                throw new ProgramException( e.Message );
            }
            catch ( Exception e )
            {
                Logger.Write( string.Format( "{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e ) );
                throw new ProgramException( e.Message );
            }
        }

        /// <summary>
        /// 获取单篇文章
        /// </summary>
        /// <param name="typeid"></param>
        /// <returns></returns>
        public DataRow SelectSingle(int typeid)
        {
            try
            {
                // Despite its name, typeid is compared with the article ID. The LEFT JOIN keeps
                // the article even when no employee has its CreatorTypeID, and CreatorName is then
                // null.
                var sql = @"SELECT 
		                        a.ID,
		                        a.Title,
		                        a.Url,
		                        a.Source,
		                        a.CreatorTypeID,
		                        a.CreateTime,
		                        emp.Name AS CreatorName
	                        FROM dbo.CRM_OuterTopic AS a
	                        LEFT JOIN dbo.CRM_Employee AS emp ON a.CreatorTypeID=emp.TypeID
                            WHERE a.ID=@ID";

                using (DbCommand dbCommand = this.DbInstance.GetSqlStringCommand(sql))
                {
                    this.DbInstance.AddInParameter(dbCommand, "@ID", DbType.Int32, typeid);

                    DataTable dt = this.DbInstance.ExecuteDataSet(dbCommand).Tables[0];

                    // When no article has the ID, the method returns null instead of throwing;
                    // otherwise only the first row is used.
                    return (dt.Rows.Count > 0) ? dt.Rows[0] : null;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }  

        /// <summary>
        /// 只保留数字ID
        /// </summary>
        /// <param name="idstr"></param>
        /// <returns></returns>
        private static string ToSafeIdList(string idstr)
        {
            // A null input is returned as null without splitting.
            if (idstr == null)
            {
                return null;
            }
            int id;
            // Splits on commas, trims each piece and keeps only the pieces int.TryParse accepts.
            // For example, ' 12, abc,7 ' becomes '12,7', and input with no valid number becomes an
            // empty string. The id variable exists only to satisfy the out argument, and its value
            // is discarded.
            return string.Join(",", idstr.Split(',').Select(s => s.Trim()).Where(s => int.TryParse(s, out id)));
        }
    }
}
