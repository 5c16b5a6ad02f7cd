/*
 * Reads and writes forum topics, replies, subscriptions, votes, notice lists and circle approvals
 * through one database wrapper, mostly by calling stored procedures and sometimes by running
 * inline parameterized SQL. Each method builds a single command, binds its inputs and executes it.
 * It then returns the first result table, a scalar, or values read from output parameters after
 * execution, and several methods also write a total count back onto the filter object the caller
 * passed in. Two search methods assemble a WHERE fragment in C# and hand it to their procedure as
 * a plain string. Most methods share one error path: custom CRM exceptions pass through, while
 * database and other exceptions are logged and rewrapped as ProgramException. The vote methods
 * depend on each other's data: all options of a vote share one TypeID, and a non-empty Result on a
 * detail row marks an employee who has voted.
 */
using ZalvoLio.Common;
using ZalvoLio.Common.Util;
using ZalvoLio.Model;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace ZalvoLio.Business.BBS
{
    /// <summary>
    /// Data-access class for forum topics. Every method uses the inherited DbInstance to build and
    /// run a command and, where it has a try block, logs through Logger before rethrowing. No
    /// fields are declared here, so each method can be called on its own. Each command is disposed
    /// by its using block once its result table or output parameters have been read, which is why
    /// every output value is fetched inside that block.
    /// </summary>
    public class BBsTopicManagerDAL : CrmDalBase
    {

        #region topic

        public int SelectNewTopicTotal(string currentUser)
        {
            try
            {
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_BBSListNewTotal"))
                {
                    DbInstance.AddInParameter(dbCommand, "@szEmployeeTypeID", DbType.String, currentUser);
                    DbInstance.AddInParameter(dbCommand, "@nColumnStyleID", DbType.String, "0");
                    // The output is declared as a 4-byte Int32. If the procedure leaves it NULL,
                    // Convert.ToInt32 on DBNull throws, and the call ends in the generic Exception
                    // branch below as a ProgramException.
                    DbInstance.AddOutParameter(dbCommand, "@totalCount", DbType.Int32, 4);

                    DbInstance.ExecuteNonQuery(dbCommand);
                    return Convert.ToInt32(DbInstance.GetParameterValue(dbCommand, "@totalCount"));
                }
            }
            catch (CrmCustomException)
            {
                // Custom CRM exceptions are rethrown with a bare throw, so their type and stack
                // trace reach the caller untouched. This clause must stay ahead of the broader
                // ones because C# uses the first catch whose type matches.
                throw;
            }
            catch (DbException ex)
            {
                // Database failures are logged with the data-access text and the full exception,
                // then replaced by a ProgramException that carries only the message. Callers
                // therefore see one exception type, and the original exception is not attached to
                // the new one.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                // Any other failure follows the same log-and-wrap path under the unknown-error
                // text. The same three catch clauses recur in most methods below.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        public DataTable SelectTopicList(string employeeTypeID, bool isAdmin, BbsSearchFilter filter)
        {
            try
            {
                StringBuilder sbr = new StringBuilder();
                // Keyword clauses are built first, so that every later condition can be ANDed onto
                // the parenthesised OR group.
                if (!string.IsNullOrWhiteSpace(filter.Keywords))
                {
                    // Keywords pass through ReplaceSqlInjectChar and are split on spaces with
                    // empty pieces dropped. Each single quote is then doubled so it stays inside
                    // the quoted LIKE literal; for example the input O'Hara sales becomes the two
                    // keys O''Hara and sales.
                    var keywords = filter.Keywords.ReplaceSqlInjectChar().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(k => k.Replace("'", "''"));
                    foreach (var key in keywords)
                    {
                        // SearchRange is tested as a bit set, so several ranges can be on at once,
                        // and each one adds a clause per keyword. The first clause written has no
                        // OR and every later one starts with OR, so a topic matches if any keyword
                        // appears in any selected field. With keys foo and bar and Title plus
                        // Author selected, the text becomes a.Subject LIKE '%foo%' OR b.Name LIKE
                        // '%foo%' OR a.Subject LIKE '%bar%' OR b.Name LIKE '%bar%'.
                        if ((filter.SearchRange & BbsTopicSearchRange.Title) == BbsTopicSearchRange.Title)
                        {
                            // Whether a clause is the first one is decided by testing the
                            // builder's current text, so clause order follows loop order: per
                            // keyword, Title, then Author, then Content.
                            sbr.AppendFormat(string.IsNullOrWhiteSpace(sbr.ToString()) ? "a.Subject LIKE '%{0}%' " : "OR a.Subject LIKE '%{0}%' ", key);
                        }
                        if ((filter.SearchRange & BbsTopicSearchRange.Author) == BbsTopicSearchRange.Author)
                        {
                            sbr.AppendFormat(string.IsNullOrWhiteSpace(sbr.ToString()) ? "b.Name LIKE '%{0}%' " : "OR b.Name LIKE '%{0}%' ", key);
                        }
                        if ((filter.SearchRange & BbsTopicSearchRange.Content) == BbsTopicSearchRange.Content)
                        {
                            sbr.AppendFormat(string.IsNullOrWhiteSpace(sbr.ToString()) ? "a.Description LIKE '%{0}%' " : "OR a.Description LIKE '%{0}%' ", key);
                        }
                    }

                    // The parentheses keep the OR chain together once AND conditions follow. The
                    // length check matters because a search range with none of the three bits set
                    // writes nothing for any keyword. AppendLine puts a line break after the
                    // closing parenthesis, which separates it from the next AND, since that AND
                    // has no leading space.
                    if (sbr.Length > 0)
                    {
                        sbr.Insert(0, "(");
                        sbr.AppendLine(")");
                    }
                }

                // A non-null, non-zero SearchTimeRange keeps only topics created within that many
                // days. With 7, a topic created 7 days ago gives DATEDIFF 7 and stays, while one
                // created 8 days ago drops out. Whether AND is written depends only on whether
                // anything came before.
                if (filter.SearchTimeRange != null && filter.SearchTimeRange != 0)
                {
                    sbr.AppendFormat(sbr.Length > 0 ? "AND DATEDIFF(DY,A.[CreateDate],GETDATE()) <= {0}" : "DATEDIFF(DY,A.[CreateDate],GETDATE()) <= {0}", Convert.ToInt32(filter.SearchTimeRange));
                }
                // Each of the three flags adds an equality only when it is set, so inside its
                // branch the ternary yields 1. An unset flag adds no condition at all rather than
                // asking for 0. TopicSetting writes the Level, Recognition and Important columns
                // that these flags test.
                if (filter.OnlyEliteTopic)
                {
                    sbr.AppendFormat(sbr.Length > 0 ? " AND a.Level={0}" : " a.Level={0}", filter.OnlyEliteTopic ? 1 : 0);
                }
                if (filter.OnlyRecognitionTopic)
                {
                    sbr.AppendFormat(sbr.Length > 0 ? " AND a.Recognition={0}" : " a.Recognition={0}", filter.OnlyRecognitionTopic ? 1 : 0);
                }
                if (filter.OnlyImportantTopic)
                {
                    sbr.AppendFormat(sbr.Length > 0 ? " AND a.Important={0}" : " a.Important={0}", filter.OnlyImportantTopic ? 1 : 0);
                }
                // A ScheduledDate of zero or below restricts the list to one calendar day counted
                // back from today: 0 compares the date text of CreateDate with today's, and -1
                // with yesterday's. Converting with style 120 into varchar(10) cuts both sides to
                // yyyy-mm-dd, so the time of day is ignored. A positive value adds nothing.
                if (filter.ScheduledDate <= 0)
                {
                    sbr.AppendFormat(sbr.Length > 0 ? " AND convert(varchar(10),A.[CreateDate],120)=convert(varchar(10),dateadd(dy,{0},getdate()),120)" : " convert(varchar(10),A.[CreateDate],120)=convert(varchar(10),dateadd(dy,{0},getdate()),120)", Convert.ToInt32(filter.ScheduledDate));
                }
                // The leading AND is added last, once the whole fragment is known to be non-empty,
                // so an empty filter sends an empty string rather than a dangling AND.
                if (sbr.Length > 0)
                {
                    sbr.Insert(0, " AND ");
                }
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_BBSList"))
                {
                    DbInstance.AddInParameter(dbCommand, "@chvEmployeeTypeID", DbType.String, employeeTypeID);
                    DbInstance.AddInParameter(dbCommand, "@bOperatorIsAdmin", DbType.Boolean, isAdmin);
                    // ColumnTypeID and SortField also pass through ReplaceSqlInjectChar before
                    // binding. The assembled fragment itself is bound as an ordinary string
                    // parameter.
                    DbInstance.AddInParameter(dbCommand, "@style", DbType.String, filter.ColumnTypeID.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "@strSearch", DbType.String, sbr.ToString());
                    DbInstance.AddInParameter(dbCommand, "@sortField", DbType.String, filter.SortField.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "@intPageNo", DbType.Int32, filter.PageIndex);
                    DbInstance.AddInParameter(dbCommand, "@intPageSize", DbType.Int32, filter.PageSize);
                    // OnlySigned is nullable: null and false both send false, so only an explicit
                    // true narrows the list.
                    DbInstance.AddInParameter(dbCommand, "@OnlySigned", DbType.Boolean, filter.OnlySigned.HasValue && filter.OnlySigned.Value);


                    // Only the first result table is returned; any further result sets the
                    // procedure produces are dropped.
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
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
        /// Lists topics from spCRM_GetBBSListForSelect for a business object. The object type enum
        /// is mapped to its database string through CrmBizObjectTypeDBMap, and blank keywords are
        /// sent as an empty string rather than null. The creator id and both date bounds come from
        /// the same filter object.
        /// </summary>
        public DataTable SelectNoCoTopicList(CrmBizObjectType objectType, string objectTypeId, string viewEmployeeTypeID, BbsSearchFilter filter)
        {
            try
            {
                // The date bounds are rewritten in place on the caller's filter through ToMorning
                // and ToLateNight, so the caller's object holds the adjusted values after the
                // call. A null bound stays null and is bound as such.
                if (filter.MinCreateTime != null)
                {
                    filter.MinCreateTime = ((DateTime)filter.MinCreateTime).ToMorning();
                }

                if (filter.MaxCreateTime != null)
                {
                    filter.MaxCreateTime = ((DateTime)filter.MaxCreateTime).ToLateNight();
                }
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_GetBBSListForSelect"))
                {
                    DbInstance.AddInParameter(dbCommand, "@CoObjectType", DbType.String, CrmBizObjectTypeDBMap.ToDBString(objectType));
                    DbInstance.AddInParameter(dbCommand, "@CoObjectTypeID", DbType.String, objectTypeId);
                    DbInstance.AddInParameter(dbCommand, "@ViewEmployeeTypeID", DbType.String, viewEmployeeTypeID);
                    // The bound name must match the procedure's parameter name exactly, so it
                    // stays as written here and in SelectNoPictureTopicList.
                    DbInstance.AddInParameter(dbCommand, "@Keyowrds", DbType.String, string.IsNullOrWhiteSpace(filter.Keywords) ? string.Empty : filter.Keywords.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "@CreatorTypeID", DbType.String, filter.CreatorTypeID);
                    DbInstance.AddInParameter(dbCommand, "@MinCreateTime", DbType.DateTime, filter.MinCreateTime);
                    DbInstance.AddInParameter(dbCommand, "@MaxCreateTime", DbType.DateTime, filter.MaxCreateTime);
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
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

        public DataTable SelectNoPictureTopicList(string viewEmployeeTypeID, TopicFilter filter)
        {
            try
            {
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_NoPictureBBSTopicList"))
                {
                    DbInstance.AddInParameter(dbCommand, "@ViewEmployeeTypeID", DbType.String, viewEmployeeTypeID);
                    DbInstance.AddInParameter(dbCommand, "@Keyowrds", DbType.String, string.IsNullOrWhiteSpace(filter.Keywords) ? string.Empty : filter.Keywords.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "@CreatorTypeID", DbType.String, filter.CreatorTypeID);
                    DbInstance.AddInParameter(dbCommand, "@MinCreateTime", DbType.DateTime, filter.StartCreateTime_Morning);
                    DbInstance.AddInParameter(dbCommand, "@MaxCreateTime", DbType.DateTime, filter.EndCreateTime_LateNight);
                    DbInstance.AddInParameter(dbCommand, "@PageIndex", DbType.Int32, filter.PageIndex);
                    DbInstance.AddInParameter(dbCommand, "@PageSize", DbType.Int32, filter.PageSize);
                    DbInstance.AddOutParameter(dbCommand, "@RowCount", DbType.Int32, 4);
                    // The output parameter is read only after ExecuteDataSet has filled the table,
                    // because output values are delivered once the result sets have been consumed;
                    // before that the count is not yet available.
                    var ret = DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    filter.TotalCount = Convert.ToInt32(DbInstance.GetParameterValue(dbCommand, "@RowCount"));
                    return ret;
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
        /// Simpler overload that pages through spCRM_BBSAllList for one user with no search filter.
        /// It returns the page and hands the overall count back through the out parameter, read
        /// after the table has been filled.
        /// </summary>
        public DataTable SelectTopicList(string usertypeid, int pageIndex, int pageSize, out int totalCount)
        {
            try
            {
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_BBSAllList"))
                {
                    DbInstance.AddInParameter(dbCommand, "@PageIndex", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(dbCommand, "@PageSize", DbType.Int32, pageSize);
                    DbInstance.AddInParameter(dbCommand, "@currUserID", DbType.String, usertypeid);
                    DbInstance.AddOutParameter(dbCommand, "@RowCount", DbType.Int32, 4);//输出参数用于接收
                    var ret = DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    totalCount = Convert.ToInt32(DbInstance.GetParameterValue(dbCommand, "@RowCount"));
                    return ret;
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

        #region 主题关联

        /// <summary>
        /// Takes a comma-separated list of topic type ids and returns one row per id with read
        /// state, attachment count and today's reply count, all computed in one inline query.
        /// Unlike most methods here it has no try block, so database errors reach the caller as the
        /// raw provider exception, without logging.
        /// </summary>
        public DataTable SelectTopicRelationInfo(string typeIds, string employeeID)
        {
            // Each row that dbo.f_split returns for @typeIds and ',' becomes one output row, with
            // its column a used as the topic id. fun_JudgeRead supplies IsRead for the employee,
            // and AnnexCount counts CRM_UploadFile rows with CoObject 'BBS'. TodayReplayCount
            // counts CRM_BBS rows whose parenttypeid is that id and whose createdate falls on the
            // current calendar day, since DATEDIFF in days is 0 only then.
            string sql = @"
                select 
	                a.a AS TypeID,
	                IsRead = dbo.fun_JudgeRead('BBS',a.a,@employeeID),
	                [AnnexCount] = (select count(0) from CRM_UploadFile where CoObject='BBS' and CoObjectTypeID=a.a),
	                [TodayReplayCount] = (select count(0) from CRM_BBS where parenttypeid=a.a and DATEDIFF(dd,getdate(),createdate)=0)
                from 
	                dbo.f_split(@typeIds,',') AS a
            ";

            using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
            {
                DbInstance.AddInParameter(dbCommand, "employeeID", DbType.String, employeeID);
                DbInstance.AddInParameter(dbCommand, "typeIds", DbType.String, typeIds);
                return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
            }
        }

        #endregion

        #region 主题删除

        /// <summary>
        /// Removes a topic through spCRM_BBSRemove, passing the acting user together with the topic
        /// id; both pass through ReplaceSqlInjectChar first. Nothing is read back, so a call that
        /// matches no topic looks the same as one that does.
        /// </summary>
        public void DeleteTopic(string typeId, string currentUser)
        {
            try
            {
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_BBSRemove"))
                {
                    DbInstance.AddInParameter(dbCommand, "ArticleTypeID", DbType.String, typeId.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "currentUser", DbType.String, currentUser.ReplaceSqlInjectChar());
                    DbInstance.ExecuteNonQuery(dbCommand);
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

        #region 订阅
        /// <summary>
        /// 查询订阅信息
        /// </summary>
        public DataTable SelectSubscribeList(string usertypeid, string articleTypeId)
        {
            try
            {
                // The Object value comes from CrmBizObjectTypeDBMap for the Topic type and is
                // spliced into the text as a literal, while the user and topic ids are bound
                // parameters. A row exists only for this user's subscription to this topic, so an
                // empty table means no subscription row was found.
                var sql = "SELECT * FROM CRM_BbsSubscribe WHERE [CreatorTypeID] = @CreatorTypeID" +
                          " AND [Object] = '" + CrmBizObjectTypeDBMap.ToDBString(CrmBizObjectType.Topic) + "'" +
                          " AND [ObjectTypeID] = @ObjectTypeID";

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "@CreatorTypeID", DbType.String, usertypeid);
                    DbInstance.AddInParameter(dbCommand, "@ObjectTypeID", DbType.String, articleTypeId.ReplaceSqlInjectChar());
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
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
        /// Counts subscription rows for one topic across all subscribers, because the WHERE clause
        /// filters only on Object and ObjectTypeID. COUNT(0) always returns one row, so
        /// ExecuteScalar yields a number here even when nobody has subscribed.
        /// </summary>
        public int SelectSubscribeCount(string usertypeid, string typeId)
        {
            try
            {
                string sql = "SELECT COUNT(0) FROM CRM_BbsSubscribe WHERE [Object] = '" + CrmBizObjectTypeDBMap.ToDBString(CrmBizObjectType.Topic) + "'"
                            + " AND [ObjectTypeID] = @ObjectTypeID";

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "@CreatorTypeID", DbType.String, usertypeid);
                    DbInstance.AddInParameter(dbCommand, "@ObjectTypeID", DbType.String, typeId.ReplaceSqlInjectChar());

                    return Convert.ToInt32(DbInstance.ExecuteScalar(dbCommand));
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
        /// Lists topics linked to a business object through CRM_CoObject rows with ObjectA 'bbs',
        /// newest first. Each row carries the creator name, column name, the viewer's right string
        /// and an IsShowAuthor flag. Which right checks apply depends on whether the linked object
        /// is shared with the viewer. Passing isCheckRight false swaps the viewer id for a fixed id
        /// before the query runs.
        /// </summary>
        public DataTable SelectCoTopicList(string usertypeid, CrmBizObjectType mainObject, string mainObjectTypeId, bool isCheckRight = true)
        {
            try
            {
                // With @isCheckRight 0, the viewer id is overwritten with '0000000000' before
                // anything else runs, so the CASE below yields IsShowAuthor 1 for every row. The
                // IF then chooses one branch. When FunCRM_getShareObjectTypeID lists the linked
                // object for the viewer at the current time, the first branch LEFT JOINs the right
                // table and lists every linked topic of data type 1 or 10. Otherwise the second
                // branch INNER JOINs it and keeps only topics that pass the fn_NewHaveBBSRight
                // checks.
                string sql = @"
                                if @isCheckRight=0
                                    set @ViewEmployeeTypeId='0000000000'

                                DECLARE @NOW DATETIME;
                                SET @NOW=GETDATE();
                                IF EXISTS(SELECT 1 FROM FunCRM_getShareObjectTypeID(@ObjectB,@ViewEmployeeTypeId,'',@NOW) WHERE objectTypeId=@ObjectBTypeID)
                                BEGIN
                                    SELECT  a.[CreatorTypeID] ,
                                            a.[Style] ,
                                            a.[TypeID] ,
                                            a.[ReplyNumber] ,
                                            a.[ClickNumber] ,
                                            a.[SortOrder] ,
                                            a.[CreateDate] ,
                                            a.[Emotion] ,
                                            a.[Subject] ,
                                            a.[Level] ,
                                            ISNULL(a.[IsVisit], 0) AS [IsVisit] ,
                                            ISNULL(a.[IsDisableEdit], 0) AS [IsDisableEdit] ,
                                            a.[Locked] ,
                                            a.[Recognition] ,
                                            a.[Description] ,
                                            ISNULL(b.[Name], '职员名空') AS [CreatorName] ,
                                            ISNULL(c.[Name], '分类名空') AS [ColumnName] ,
                                            [Right] = ISNULL(d.[Right], '000000000000000'),a.NeedAudit
			                                ,case 
				                                when SUBSTRING(d.[Right],11,1) =1 then 1
				                                when SUBSTRING(d.[Right],3,1) =1 then 1
				                                when @ViewEmployeeTypeId='0000000000' then 1
				                                when c.ColumnMaster =@ViewEmployeeTypeId then 1
				                                when @ViewEmployeeTypeId=a.CreatorTypeID then 1
				                                when @ViewEmployeeTypeId=a.Replacement then 1
				                                else
				                                0
				                                end 
			                                As IsShowAuthor
                                    FROM    [CRM_BBS] AS a
                                            INNER JOIN CRM_CoObject e ON e.ObjectATypeID = a.TypeID 
                                                                        AND e.ObjectA = 'bbs' 
                                                                        AND e.ObjectB=@ObjectB
                                                                        AND e.ObjectBTypeID = @ObjectBTypeID
                                                                        AND ( a.[DataType] = 1 OR a.[DataType] = 10)
                                            LEFT JOIN FunCRM_GetEmployeeBBSRigth(@ViewEmployeeTypeId) AS d ON d.[ColumnTypeID] = a.[Style]
                                            LEFT JOIN [CRM_Employee] AS b ON a.[CreatorTypeID] = b.[TypeID]
                                            LEFT JOIN [CRM_BbsColumn] AS c ON a.[Style] = c.[TypeID]
                                    WHERE a.NeedAudit = 0 OR (a.NeedAudit = 1 AND a.Status = 'Signed' )  
                                    ORDER BY a.[CreateDate] DESC
                                END
                                ELSE
                                BEGIN
                                     SELECT  a.[CreatorTypeID] ,
                                            a.[Style] ,
                                            a.[TypeID] ,
                                            a.[ReplyNumber] ,
                                            a.[ClickNumber] ,
                                            a.[SortOrder] ,
                                            a.[CreateDate] ,
                                            a.[Emotion] ,
                                            a.[Subject] ,
                                            a.[Level] ,
                                            ISNULL(a.[IsVisit], 0) AS [IsVisit] ,
                                            ISNULL(a.[IsDisableEdit], 0) AS [IsDisableEdit] ,
                                            a.[Locked] ,
                                            a.[Recognition] ,
                                            a.[Description] ,
                                            ISNULL(b.[Name], '职员名空') AS [CreatorName] ,
                                            ISNULL(c.[Name], '分类名空') AS [ColumnName] ,
                                            [Right] = ISNULL(d.[Right], '000000000000000'),a.NeedAudit
			                                ,case 
				                                when SUBSTRING(d.[Right],11,1) =1 then 1
				                                when SUBSTRING(d.[Right],3,1) =1 then 1
				                                when @ViewEmployeeTypeId='0000000000' then 1
				                                when c.ColumnMaster =@ViewEmployeeTypeId then 1
				                                when @ViewEmployeeTypeId=a.CreatorTypeID then 1
				                                when @ViewEmployeeTypeId=a.Replacement then 1
				                                else
				                                0
				                                end 
			                                As IsShowAuthor
                                    FROM    [CRM_BBS] AS a
                                            INNER JOIN CRM_CoObject e ON e.ObjectATypeID = a.TypeID 
                                                                        AND e.ObjectA = 'bbs' 
                                                                        AND e.ObjectB=@ObjectB
                                                                        AND e.ObjectBTypeID = @ObjectBTypeID
                                            INNER JOIN FunCRM_GetEmployeeBBSRigth(@ViewEmployeeTypeId) AS d ON d.[ColumnTypeID] = a.[Style]
                                                                        AND ( a.[DataType] = 1 OR a.[DataType] = 10)
                                                                        AND dbo.fn_NewHaveBBSRight(d.[Right],5,@ViewEmployeeTypeId,d.ColumnMaster)=1 --栏目可见
									                                    AND (
									                                    dbo.fn_NewHaveBBSRight(d.[Right],10,@ViewEmployeeTypeId,d.ColumnMaster)=1 
									                                    OR dbo.fn_NewHaveBBSRight(d.[Right],7,@ViewEmployeeTypeId,d.ColumnMaster)=1
									                                    OR a.IsVisit=1
									                                    OR a.CreatorTypeID=@ViewEmployeeTypeId
									                                    OR a.Replacement=@ViewEmployeeTypeId
									                                    )
                                            LEFT JOIN [CRM_Employee] AS b ON a.[CreatorTypeID] = b.[TypeID]
                                            LEFT JOIN [CRM_BbsColumn] AS c ON a.[Style] = c.[TypeID]
                                    WHERE a.NeedAudit = 0 OR (a.NeedAudit = 1 AND a.Status = 'Signed' )       
                                    ORDER BY a.[CreateDate] DESC
                                END
                                ";

                // In both branches, a topic with no right row gets a string of fifteen zeros as
                // Right. IsShowAuthor is 1 when position 11 or 3 of the right string is 1, or when
                // the viewer is the fixed id, the column master, the creator or the Replacement;
                // otherwise it is 0. Topics that need audit appear only once their Status is
                // 'Signed'.
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "@ViewEmployeeTypeId", DbType.String, usertypeid);
                    DbInstance.AddInParameter(dbCommand, "@ObjectB", DbType.String, CrmBizObjectTypeDBMap.ToDBString(mainObject));
                    DbInstance.AddInParameter(dbCommand, "@ObjectBTypeID", DbType.String, mainObjectTypeId);
                    // @isCheckRight is bound as a Boolean, so false reaches the batch's =0 test as
                    // 0. In the restricted branch a topic is kept only when fn_NewHaveBBSRight
                    // passes for position 5 of the right string and at least one of these holds:
                    // position 10 or 7 passes, IsVisit is 1, or the viewer matches CreatorTypeID
                    // or Replacement.
                    DbInstance.AddInParameter(dbCommand, "@isCheckRight", DbType.Boolean, isCheckRight);
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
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
        /// 增加订阅
        /// </summary>
        /// <param name="usertypeid">操作员TYPEID</param>
        /// <param name="articleTypeId">文章TYPEID</param>
        public void InsertSubscribe(string usertypeid, string articleTypeId)
        {
            try
            {
                // Inserts one subscription row stamped with the server's current time and expiring
                // six months later through DATEADD. The statement does not look for an existing
                // row, so a repeated call adds a second row for the same user and topic, and
                // SelectSubscribeList would then return both.
                var sql = @"
                    INSERT INTO CRM_BbsSubscribe 
	                    ([CreatorTypeID], [Object], [ObjectTypeID], [ExpiringDate], [CreateDate])
                    VALUES
	                    (@CreatorTypeID, '" + CrmBizObjectTypeDBMap.ToDBString(CrmBizObjectType.Topic) + @"', @ArticleTypeID, DATEADD(Month,6,GETDATE()), GETDATE())
                    ";

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "@CreatorTypeID", DbType.String, usertypeid);
                    DbInstance.AddInParameter(dbCommand, "@ArticleTypeID", DbType.String, articleTypeId.ReplaceSqlInjectChar());
                    DbInstance.ExecuteNonQuery(dbCommand);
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
        /// 取消订阅
        /// </summary>
        public void DeleteSubscribe(string usertypeid, string articleTypeId)
        {
            try
            {
                // Deletes only the rows that match this user, this topic and the Topic object
                // type, so other users' subscriptions stay in place. When no row matches, nothing
                // is affected and no error is raised. Duplicate rows left by repeated
                // InsertSubscribe calls are all removed together.
                string sql = "DELETE FROM CRM_BbsSubscribe WHERE [ObjectTypeID] = @ArticleTypeId AND " +
                              "[CreatorTypeID] = @CreatorTypeID AND" +
                              " [Object] = '" + CrmBizObjectTypeDBMap.ToDBString(CrmBizObjectType.Topic) + "'";

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "@CreatorTypeID", DbType.String, usertypeid);
                    DbInstance.AddInParameter(dbCommand, "@ArticleTypeID", DbType.String, articleTypeId.ReplaceSqlInjectChar());
                    DbInstance.ExecuteNonQuery(dbCommand);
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

        #region 高级设置

        /// <summary>
        /// 设置文章的属性标记，如：提升、精华、固定、锁定等
        /// </summary>
        /// <param name="typeId">文章ID</param>
        /// <param name="isOp">true-设置；false-取消设置</param>
        public void TopicSetting(string typeId, bool isOp, BbsTopicOperationType type)
        {
            try
            {
                string sql = string.Empty;

                // Each operation type maps to exactly one column on CRM_BBS, which receives isOp
                // as 1 or 0; for example Essence with isOp true sets Level to 1, the value
                // OnlyEliteTopic filters on. Top writes the flag into SortOrder, so false stores
                // 0, while Insert defaults SortOrder to 1. A type without a case leaves sql empty,
                // and the guard below then skips the database, so the call returns without error
                // and without effect.
                switch (type)
                {
                    case BbsTopicOperationType.Top: //置顶
                        sql = "UPDATE CRM_BBS SET SortOrder = @IsOp WHERE TypeID = @TypeID";
                        break;
                    case BbsTopicOperationType.Essence: //精华
                        sql = "UPDATE CRM_BBS SET Level = @IsOp WHERE TypeID = @TypeID";
                        break;
                    case BbsTopicOperationType.Recommend: //推荐
                        sql = "UPDATE CRM_BBS SET Recognition = @IsOp WHERE TypeID = @TypeID";
                        break;
                    case BbsTopicOperationType.Flag: //紧急
                        sql = "UPDATE CRM_BBS SET Important = @IsOp WHERE TypeID = @TypeID";
                        break;
                    case BbsTopicOperationType.Fixed: //固定
                        sql = "UPDATE CRM_BBS SET IsVisit = @IsOp WHERE TypeID = @TypeID";
                        break;
                    case BbsTopicOperationType.Locked: //锁定
                        sql = "UPDATE CRM_BBS SET IsDisableEdit = @IsOp WHERE TypeID = @TypeID";
                        break;
                    case BbsTopicOperationType.Finish:
                        sql = "UPDATE CRM_BBS SET IsFinish = @IsOp WHERE TypeID = @TypeID";
                        break;
                }

                if (!string.IsNullOrEmpty(sql))
                {
                    using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                    {
                        // The topic id passes through ReplaceSqlInjectChar, and @IsOp is bound as
                        // Boolean, so the column receives 1 or 0.
                        DbInstance.AddInParameter(dbCommand, "@TypeID", DbType.String, typeId.ReplaceSqlInjectChar());
                        DbInstance.AddInParameter(dbCommand, "@IsOp", DbType.Boolean, isOp);
                        DbInstance.ExecuteNonQuery(dbCommand);
                    }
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

        #region topic add & edit
        /// <summary>
        /// Creates a topic or reply through spCRM_BBSAdd and returns the procedure's return value.
        /// Only when that value is 0 are the new TypeID and numeric Id copied back onto newInfo.
        /// Any other value is returned as it is and newInfo keeps its old ids, so callers must
        /// check the result before using them.
        /// </summary>
        public int Insert(BbsTopicInfo newInfo)
        {
            try
            {
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_BBSAdd"))
                {
                    DbInstance.AddInParameter(dbCommand, "@chvSerialNumber", DbType.String, newInfo.SerialNumber);
                    DbInstance.AddInParameter(dbCommand, "@chvCreatorTypeID", DbType.String, newInfo.CreatorTypeID);
                    DbInstance.AddInParameter(dbCommand, "@chvStatus", DbType.String, newInfo.Status);
                    DbInstance.AddInParameter(dbCommand, "@chvStyle", DbType.String, newInfo.ColumnTypeID);
                    DbInstance.AddInParameter(dbCommand, "@chvSubject", DbType.String, newInfo.Subject);
                    DbInstance.AddInParameter(dbCommand, "@chvDescription", DbType.String, newInfo.Description);
                    // CheckType is cast to CheckMethodType and mapped to its database string, so
                    // it must hold a value that CheckMethodTypeDBMap can map.
                    DbInstance.AddInParameter(dbCommand, "@chvOrderOfSign", DbType.String, CheckMethodTypeDBMap.ToDBString((CheckMethodType)newInfo.CheckType));
                    DbInstance.AddInParameter(dbCommand, "@chvWayOfSendMessage", DbType.String, newInfo.WayOfSendMessage);
                    DbInstance.AddInParameter(dbCommand, "@intClassification1", DbType.Int32, newInfo.Classification1);
                    DbInstance.AddInParameter(dbCommand, "@intClassification2", DbType.Int32, newInfo.Classification2);
                    DbInstance.AddInParameter(dbCommand, "@intClassification3", DbType.Int32, newInfo.Classification3);
                    DbInstance.AddInParameter(dbCommand, "@chvDepartment", DbType.String, newInfo.Department);
                    DbInstance.AddInParameter(dbCommand, "@intDepartmentRange", DbType.Int32, newInfo.DepartmentRange);
                    DbInstance.AddInParameter(dbCommand, "@intDataType", DbType.Int32, newInfo.DataType);
                    DbInstance.AddInParameter(dbCommand, "@chvParentTypeID", DbType.String, newInfo.ParentTypeID);
                    DbInstance.AddInParameter(dbCommand, "@chvEmotion", DbType.String, newInfo.EmotionIndex);
                    DbInstance.AddInParameter(dbCommand, "@intLocked", DbType.Boolean, newInfo.Locked);
                    DbInstance.AddInParameter(dbCommand, "@chvPassword", DbType.String, newInfo.LockedPassword);
                    DbInstance.AddInParameter(dbCommand, "@chvIpAddress", DbType.String, newInfo.CreatorIP);
                    DbInstance.AddInParameter(dbCommand, "@intDescriptionLen", DbType.Int32, newInfo.DescriptionLength);
                    DbInstance.AddInParameter(dbCommand, "@Important", DbType.Boolean, newInfo.Important);
                    DbInstance.AddInParameter(dbCommand, "@intIsFinish", DbType.Boolean, newInfo.IsFinish);
                    DbInstance.AddInParameter(dbCommand, "@FormId", DbType.Int32, newInfo.FormId);
                    // Nullable values get fixed fallbacks before binding: a missing ReplyFormId
                    // sends 0, and a missing SortOrder further down sends 1. NeedAudit is sent as
                    // the int 1 or 0 under a Boolean type.
                    DbInstance.AddInParameter(dbCommand, "@ReplyFormID", DbType.Int32, newInfo.ReplyFormId.HasValue ? newInfo.ReplyFormId.Value : 0);
                    DbInstance.AddInParameter(dbCommand, "@NeedAudit", DbType.Boolean, newInfo.NeedAudit ? 1 : 0);
                    DbInstance.AddInParameter(dbCommand, "@UseOfficeControl", DbType.Boolean, newInfo.UseOfficeControl);
                    DbInstance.AddInParameter(dbCommand, "@ClearHtmlAbstract", DbType.String, newInfo.ClearHtmlAbstract);
                    DbInstance.AddInParameter(dbCommand, "@MobileDescription", DbType.String, newInfo.MobileDescription);
                    DbInstance.AddInParameter(dbCommand, "@DataCleaningOk", DbType.Boolean, newInfo.DataCleaningOk);
                    DbInstance.AddInParameter(dbCommand, "@ReplyParentCreatorTypeID", DbType.String, newInfo.ReplyParentCreatorTypeID);
                    DbInstance.AddInParameter(dbCommand, "@SendType", DbType.Int32, (int)newInfo.SendType);
                    DbInstance.AddInParameter(dbCommand, "@CircleType", DbType.Int32, (int)newInfo.CircleType);
                    DbInstance.AddInParameter(dbCommand, "@ApproveStatus", DbType.Int32, (int)newInfo.ApproveStatus);
                    DbInstance.AddInParameter(dbCommand, "@Longitude", DbType.Decimal, newInfo.Longitude);
                    DbInstance.AddInParameter(dbCommand, "@Latitude", DbType.Decimal, newInfo.Latitude);
                    DbInstance.AddInParameter(dbCommand, "@GpsLongitude", DbType.Decimal, newInfo.GpsLongitude);
                    DbInstance.AddInParameter(dbCommand, "@GpsLatitude", DbType.Decimal, newInfo.GpsLatitude);
                    DbInstance.AddInParameter(dbCommand, "@Address", DbType.String, newInfo.Address);
                    // CircleStyle is flattened into one comma-joined string, so a list holding 3
                    // and 5 is sent as "3,5", and null is sent as an empty string.
                    // UpdateCircleNews takes its style list in the same comma-separated form.
                    DbInstance.AddInParameter(dbCommand, "@CircleStyleStr", DbType.String, newInfo.CircleStyle == null ? "" : string.Join(",", newInfo.CircleStyle));
                    DbInstance.AddInParameter(dbCommand, "@SortOrder", DbType.Int32, newInfo.SortOrder.HasValue ? newInfo.SortOrder.Value : 1);
                    // @ID and @chvTypeID are outputs for the new row's numeric id and its text key
                    // of up to 30 characters. @Error is bound as the procedure's return value,
                    // which is why it can only be read after ExecuteNonQuery.
                    DbInstance.AddOutParameter(dbCommand, "@ID", DbType.Int32, 4);
                    DbInstance.AddOutParameter(dbCommand, "@chvTypeID", DbType.String, 30);
                    DbInstance.AddParameter(dbCommand, "@Error", DbType.Int32, ParameterDirection.ReturnValue, string.Empty, DataRowVersion.Original, null);
                    DbInstance.ExecuteNonQuery(dbCommand);
                    var ret = Convert.ToInt32(DbInstance.GetParameterValue(dbCommand, "@Error"));
                    if (ret == 0)
                    {
                        newInfo.TypeID = DbInstance.GetParameterValue(dbCommand, "@chvTypeID").ToString();
                        newInfo.Id = Convert.ToInt32(DbInstance.GetParameterValue(dbCommand, "@ID"));
                    }
                    return ret;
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

        public void Update(string userTypeId, BbsTopicInfo newInfo)
        {
            try
            {
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_BBSEdit"))
                {


                    DbInstance.AddInParameter(dbCommand, "@chvTypeID", DbType.String, newInfo.TypeID);
                    DbInstance.AddInParameter(dbCommand, "@chvSerialNumber", DbType.String, newInfo.SerialNumber);
                    DbInstance.AddInParameter(dbCommand, "@chvStatus", DbType.String, newInfo.Status);
                    DbInstance.AddInParameter(dbCommand, "@chvStyle", DbType.String, newInfo.ColumnTypeID);
                    DbInstance.AddInParameter(dbCommand, "@chvSubject", DbType.String, newInfo.Subject);
                    DbInstance.AddInParameter(dbCommand, "@chvDescription", DbType.String, newInfo.Description);
                    DbInstance.AddInParameter(dbCommand, "@chvOrderOfSign", DbType.String, CheckMethodTypeDBMap.ToDBString((CheckMethodType)newInfo.CheckType));
                    DbInstance.AddInParameter(dbCommand, "@chvWayOfSendMessage", DbType.String, newInfo.WayOfSendMessage);
                    DbInstance.AddInParameter(dbCommand, "@intClassification1", DbType.Int32, newInfo.Classification1);
                    DbInstance.AddInParameter(dbCommand, "@intClassification2", DbType.Int32, newInfo.Classification2);
                    DbInstance.AddInParameter(dbCommand, "@intClassification3", DbType.Int32, newInfo.Classification3);
                    DbInstance.AddInParameter(dbCommand, "@chvDepartment", DbType.String, newInfo.Department);
                    DbInstance.AddInParameter(dbCommand, "@intDepartmentRange", DbType.Int32, newInfo.DepartmentRange);
                    DbInstance.AddInParameter(dbCommand, "@intDataType", DbType.Int32, newInfo.DataType);
                    DbInstance.AddInParameter(dbCommand, "@chvParentTypeID", DbType.String, newInfo.ParentTypeID);
                    DbInstance.AddInParameter(dbCommand, "@chvEmotion", DbType.Int32, newInfo.EmotionIndex);
                    DbInstance.AddInParameter(dbCommand, "@intLocked", DbType.Boolean, newInfo.Locked);
                    DbInstance.AddInParameter(dbCommand, "@chvPassword", DbType.String, newInfo.LockedPassword);
                    DbInstance.AddInParameter(dbCommand, "@chvIpAddress", DbType.String, newInfo.CreatorIP);
                    DbInstance.AddInParameter(dbCommand, "@intDescriptionLen", DbType.Int32, newInfo.DescriptionLength);
                    DbInstance.AddInParameter(dbCommand, "@Important", DbType.Boolean, newInfo.Important);
                    DbInstance.AddInParameter(dbCommand, "@NeedAudit", DbType.Boolean, newInfo.NeedAudit ? 1 : 0);
                    DbInstance.AddInParameter(dbCommand, "@EditorTypeId", DbType.String, userTypeId);
                    DbInstance.AddInParameter(dbCommand, "@oldModifyDate", DbType.DateTime, newInfo.ModifyDate);
                    DbInstance.AddInParameter(dbCommand, "@ClearHtmlAbstract", DbType.String, newInfo.ClearHtmlAbstract);
                    DbInstance.AddInParameter(dbCommand, "@MobileDescription", DbType.String, newInfo.MobileDescription);
                    DbInstance.AddInParameter(dbCommand, "@DataCleaningOk", DbType.Boolean, newInfo.DataCleaningOk);
                    DbInstance.AddInParameter(dbCommand, "@CircleStyleStr", DbType.String, newInfo.CircleStyle == null ? "" : string.Join(",", newInfo.CircleStyle));

                    // The output is declared with size 0, which is enough for an Int32. Any value
                    // other than -1, including 0, is treated as success.
                    DbInstance.AddOutParameter(dbCommand, "@ErrCode", DbType.Int32, 0);

                    DbInstance.ExecuteNonQuery(dbCommand);

                    // The exception thrown here is a plain Exception, so the catch (Exception)
                    // branch below logs it under the unknown-error text and rethrows it as
                    // ProgramException with the same message. Callers recognise this case by the
                    // message, not by a distinct type.
                    if (Convert.ToInt32(DbInstance.GetParameterValue(dbCommand, "@ErrCode")) == -1)
                    {
                        throw new Exception("文章已经被他人修改，请重新加载后修改");
                    }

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

        #region topic detail

        /// <summary>
        /// Returns one page of a topic's posts from spCRM_BBSDetail, by default page 1 with 20
        /// rows, passing onlyIncludeMainTopic through unchanged. The full count comes back through
        /// the TotalCount output.
        /// </summary>
        public DataTable SelectTopicInfo(string topicTypeId, out int TotalCount, bool onlyIncludeMainTopic = false, int pageIndex = 1, int pageSize = 20)
        {
            try
            {
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_BBSDetail"))
                {
                    DbInstance.AddInParameter(dbCommand, "onlyIncludeMainTopic", DbType.Boolean, onlyIncludeMainTopic);
                    DbInstance.AddInParameter(dbCommand, "pageIndex", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(dbCommand, "pageSize", DbType.Int32, pageSize);
                    DbInstance.AddInParameter(dbCommand, "strTypeID", DbType.String, topicTypeId);
                    // The output is added as TotalCount but read back as @TotalCount, so the read
                    // relies on the database wrapper treating both spellings as the same
                    // parameter. Keep that pairing in mind if either name is changed.
                    DbInstance.AddOutParameter(dbCommand, "TotalCount", DbType.Int32, 0);

                    var ret = DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    TotalCount = Convert.ToInt32(DbInstance.GetParameterValue(dbCommand, "@TotalCount"));
                    return ret;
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

        public DataTable SelectTopicReplyInfo(string topicTypeId, out int TotalCount, int pageIndex = 1, int pageSize = 20)
        {
            try
            {
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_BBSReplyDetail"))
                {
                    DbInstance.AddInParameter(dbCommand, "pageIndex", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(dbCommand, "pageSize", DbType.Int32, pageSize);
                    DbInstance.AddInParameter(dbCommand, "strTypeID", DbType.String, topicTypeId);
                    DbInstance.AddOutParameter(dbCommand, "TotalCount", DbType.Int32, 0);

                    var ret = DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    TotalCount = Convert.ToInt32(DbInstance.GetParameterValue(dbCommand, "@TotalCount"));
                    return ret;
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

        #region 回复数、附件数、点击数
        /// <summary>
        /// Adds one to ReplyNumber inside a single UPDATE, so concurrent calls each apply their own
        /// increment instead of overwriting each other's read value. The row must match both the
        /// column (Style) and the TypeID; a topic looked up under the wrong column stays unchanged.
        /// With no try block, errors surface unwrapped and unlogged.
        /// </summary>
        public void UpdateReplayCount(string columnTypeID, string typeID)
        {
            using (DbCommand dbCommand = DbInstance.GetSqlStringCommand
                      (@"update CRM_BBS set ReplyNumber=ReplyNumber+1 where Style=@Style and TypeID=@TypeID"))
            {
                DbInstance.AddInParameter(dbCommand, "Style", DbType.String, columnTypeID.ReplaceSqlInjectChar());
                DbInstance.AddInParameter(dbCommand, "TypeID", DbType.String, typeID.ReplaceSqlInjectChar());
                DbInstance.ExecuteNonQuery(dbCommand);
            }

        }

        /// <summary>
        /// Uses the same in-place increment for ClickNumber, keyed on TypeID alone. A TypeID that
        /// matches no row changes nothing and raises no error.
        /// </summary>
        public void UpdateClickCount(string typeID)
        {
            using (DbCommand dbCommand = DbInstance.GetSqlStringCommand
                      (@"update CRM_BBS set ClickNumber=ClickNumber+1 where TypeID=@TypeID"))
            {
                DbInstance.AddInParameter(dbCommand, "TypeID", DbType.String, typeID.ReplaceSqlInjectChar());
                DbInstance.ExecuteNonQuery(dbCommand);
            }
        }

        /// <summary>
        /// Recomputes AnnexNumber from the topic's CRM_UploadFile rows rather than adding one.
        /// Running it after any number of uploads or removals therefore leaves the stored count
        /// equal to the current row count; with three uploaded files it writes 3 however often it
        /// is called.
        /// </summary>
        public void UpdateAnnexCount(string typeID)
        {
            using (DbCommand dbCommand = DbInstance.GetSqlStringCommand
                      (@"update CRM_BBS set AnnexNumber=(SELECT COUNT(1) FROM CRM_UploadFile up WHERE up.CoObject='Bbs' AND up.CoObjectTypeID=@TypeID) where TypeID=@TypeID"))
            {
                DbInstance.AddInParameter(dbCommand, "TypeID", DbType.String, typeID.ReplaceSqlInjectChar());
                DbInstance.ExecuteNonQuery(dbCommand);
            }
        }

        #endregion

        #region 发帖后操作

        /// <summary>
        /// Runs the follow-up work after a post in spCRM_BBSAddAfterExe. It hands over the
        /// subscription choice, the BBS_REPLY_EXP and BBS_ADD_EXP values, the message targets and
        /// the subject and text pieces. Nothing is read back, so apart from errors the procedure's
        /// effects are not visible here.
        /// </summary>
        public void UpdateAfterAddTopic(string usertypeid, string username, BbsOpAfter newInfo)
        {
            try
            {
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_BBSAddAfterExe"))
                {
                    DbInstance.AddInParameter(dbCommand, "@chvBBSTypeID", DbType.String, newInfo.TypeID);//必填
                    DbInstance.AddInParameter(dbCommand, "@EmployeeTypeID", DbType.String, usertypeid);//必填

                    DbInstance.AddInParameter(dbCommand, "@Subscribe", DbType.Boolean, Convert.ToInt32(newInfo.Subscribe));//必填
                    DbInstance.AddInParameter(dbCommand, "@nDataType", DbType.Int32, newInfo.DataType);//必填
                    DbInstance.AddInParameter(dbCommand, "@ParentTypeID", DbType.String, newInfo.ParentTypeID);
                    DbInstance.AddInParameter(dbCommand, "@BBS_REPLY_EXP", DbType.Int32, newInfo.BBS_REPLY_EXP);
                    DbInstance.AddInParameter(dbCommand, "@BBS_ADD_EXP", DbType.Int32, newInfo.BBS_ADD_EXP);
                    DbInstance.AddInParameter(dbCommand, "@ColumnTypeID", DbType.String, newInfo.ColumnTypeID);
                    DbInstance.AddInParameter(dbCommand, "@EmployeeName", DbType.String, username);
                    DbInstance.AddInParameter(dbCommand, "@Subject", DbType.String, newInfo.Subject);
                    DbInstance.AddInParameter(dbCommand, "@SelMes", DbType.Int32, newInfo.SelMes);
                    DbInstance.AddInParameter(dbCommand, "@SelDepartment", DbType.String, newInfo.SelDepartment);
                    DbInstance.AddInParameter(dbCommand, "@GroupID", DbType.String, newInfo.GroupID);
                    DbInstance.AddInParameter(dbCommand, "@ReceiveTypeID", DbType.String, newInfo.ReceiveTypeID);
                    DbInstance.AddInParameter(dbCommand, "@ParentSubjec", DbType.String, newInfo.ParentSubject);
                    DbInstance.AddInParameter(dbCommand, "@DescriptionLeft", DbType.String, newInfo.DescriptionLeft);
                    DbInstance.AddInParameter(dbCommand, "@isSendReply", DbType.Boolean, newInfo.IsSendReply);
                    // IsSendPost is the value bound to @isSendAdmin; because the names differ,
                    // trace either flag through this line.
                    DbInstance.AddInParameter(dbCommand, "@isSendAdmin", DbType.Boolean, newInfo.IsSendPost);

                    DbInstance.ExecuteNonQuery(dbCommand);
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

        #region 设置星级
        /// <summary>
        /// Overwrites the topic's Rate with the given star value, bound as Double, so a float such
        /// as 3.5 arrives as 3.5. No averaging happens here, so any combining of several ratings
        /// has to happen before this call.
        /// </summary>
        public void SetStarLevel(string topicId, float starNum)
        {
            try
            {


                string sql = @"UPDATE 
                                    dbo.CRM_BBS
                                SET 
                                    Rate = @Rate
                                WHERE TypeID = @TypeID";

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "@Rate", DbType.Double, starNum);
                    DbInstance.AddInParameter(dbCommand, "@TypeID", DbType.String, topicId);
                    DbInstance.ExecuteNonQuery(dbCommand);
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

        #region 投票
        public DataSet SelectTopicVotoInfo(string topicId)
        {
            try
            {
                // A vote counts as cast when the detail row's Result is neither NULL nor empty;
                // InsertVoteInfo creates detail rows with '' and UpdateVoteResult fills Result in.
                // When the topic has no vote, @VoteID stays NULL, both count tables hold 0, and
                // the first table is empty.
                string sql = @"
                    declare @VoteID int;
                    select top 1 @VoteID=TypeID from CRM_BbsVote where ArticleID=@ArticleID;
                    select * from CRM_BbsVote where ArticleID=@ArticleID;
                    select count(0) AS NUM from CRM_BBSVoteDetail where VoteID=@VoteID;
                    select count(0) AS NUM from CRM_BBSVoteDetail where Result IS NOT NULL AND Result<>'' And VoteID=@VoteID";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "ArticleID", DbType.String, topicId);
                    return DbInstance.ExecuteDataSet(dbCommand);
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
        /// Asks spCRM_IsCanVote about one employee and topic and returns two answers. The method's
        /// int result is the first column of the first row, and the ref flag is set from whether
        /// the HasVoteRight output came back as 1. If the procedure returns no row, ExecuteScalar
        /// gives null and Convert.ToInt32 turns that into 0.
        /// </summary>
        public int IsExistVoteRecordAndHasVoteRight(string topicId, string employeeId, ref bool hasVoteRight)
        {
            try
            {
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_IsCanVote"))
                {
                    DbInstance.AddInParameter(dbCommand, "EmployeeTypeID", DbType.String, employeeId);
                    DbInstance.AddInParameter(dbCommand, "ArticleID", DbType.String, topicId);
                    DbInstance.AddOutParameter(dbCommand, "HasVoteRight", DbType.Boolean, 0);

                    var ret = Convert.ToInt32(DbInstance.ExecuteScalar(dbCommand));
                    // The output is read after ExecuteScalar has run. A NULL output would make
                    // Convert.ToInt32 throw on DBNull, which ends in the generic catch as a
                    // ProgramException.
                    hasVoteRight = Convert.ToInt32(DbInstance.GetParameterValue(dbCommand, "@HasVoteRight")) == 1;
                    return ret;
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
        /// Creates one vote for a topic in a single batch: a new vote id, one CRM_BbsVote row per
        /// option sharing that id, and one CRM_BBSVoteDetail row per invited employee with an empty
        /// Result. Option texts and employee ids are bound as numbered parameters whose names are
        /// generated in two matching passes. The loops that write the SQL and the loops that bind
        /// the values must therefore keep the same order and count.
        /// </summary>
        public void InsertVoteInfo(BbsVotoInfo votoInfo)
        {
            StringBuilder sql = new StringBuilder(512);
            try
            {
                // The new vote id is the highest existing TypeID plus one. When the table is empty
                // the assignment never runs and ISNULL turns the NULL into 0, so the first vote
                // gets 0. With existing ids 40 and 41, the new vote gets 42.
                sql.Append(@"
                    declare @TypeID int;
                    select @TypeID=A.TypeID+1 from (select TOP 1 TypeID,count(0) AS [ROWCOUNT] from CRM_BbsVote GROUP BY TypeID Order BY TypeID DESC) AS A;
                    select @TypeID=ISNULL(@TypeID,0);
                ");
                int index = 0;
                foreach (var item in votoInfo.VoteOptions)
                {
                    sql.Append("INSERT INTO [CRM_BbsVote] ([TypeID] ,[ArticleID] ,[Content] ,[Result] ,[ViewControl] ,[AccessPerVoteNum],[voteMinNum]) ");
                    // Each option gets its own parameter, @content0, @content1 and so on. Result
                    // starts at 0, and ViewControl is 2 when others may see results and 0
                    // otherwise, the same pair UpdateAllowViewVoteResultForOtherMan writes. The
                    // per-voter and minimum counts are spliced in as numbers.
                    sql.AppendLine("VALUES (@TypeID ,@ArticleID ,@content" + index.ToString() + " ,0 ," + (votoInfo.AllowViewVoteResultForOtherMan ? 2 : 0) + " ," + votoInfo.AccessPerVoteNumber + "," + votoInfo.VoteMinNum + ");");
                    index++;
                }

                // Employee ids come from a comma-separated string with empty pieces dropped, so
                // "E1,,E2," yields E1 and E2, and the placeholders become @empTypeID0,@empTypeID1.
                var lstEmployeeStr = (from p in votoInfo.VotoEmployeeTypeID.Split(',') where !string.IsNullOrEmpty(p) select p).ToList();
                List<string> empStrLst = new List<string>();
                for (var i = 0; i < lstEmployeeStr.Count; i++)
                {
                    empStrLst.Add(string.Format("@empTypeID{0}", i));
                }

                // Detail rows are selected from CRM_Employee, so an id with no employee row
                // produces no detail row, and that person never counts as invited in
                // SelectTopicVotoInfo.
                sql.AppendLine(@"
                    insert into 
	                    CRM_BBSVoteDetail ([VoteID],[EmployeeTypeID],[Result]) 
                    select 
	                    @TypeID AS [VoteID],CRM_Employee.TypeID AS [EmployeeTypeID],'' AS [Result]
                    from 
	                    CRM_Employee 
                    where TypeID in(" + string.Join(",", empStrLst) + ");");

                // Binding restarts index at zero and walks the options in the same foreach order
                // as the SQL loop, which is what pairs @content0 with the first option.
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql.ToString()))
                {
                    index = 0;
                    foreach (var item in votoInfo.VoteOptions)
                    {
                        DbInstance.AddInParameter(dbCommand, "content" + index.ToString(), DbType.String, item.Content);
                        index++;
                    }

                    for (var i = 0; i < lstEmployeeStr.Count; i++)
                    {
                        DbInstance.AddInParameter(dbCommand, string.Format("empTypeID{0}", i.ToString()), DbType.String, lstEmployeeStr[i]);
                    }
                    DbInstance.AddInParameter(dbCommand, "VotoEmployeeTypeID", DbType.String, votoInfo.VotoEmployeeTypeID.ReplaceSqlInjectChar().Replace(",", "','"));
                    DbInstance.AddInParameter(dbCommand, "ArticleID", DbType.String, votoInfo.ArticleID);
                    DbInstance.ExecuteNonQuery(dbCommand);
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
        /// Changes ViewControl on every option row of the topic's vote at once: 2 lets others see
        /// the results and 0 hides them, the same pair InsertVoteInfo uses.
        /// </summary>
        public void UpdateAllowViewVoteResultForOtherMan(bool AllowViewVoteResultForOtherMan, string articleID)
        {
            try
            {
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand("Update CRM_BbsVote set ViewControl=@ViewControl where ArticleID=@ArticleID"))
                {
                    DbInstance.AddInParameter(dbCommand, "ViewControl", DbType.String, AllowViewVoteResultForOtherMan ? 2 : 0);
                    DbInstance.AddInParameter(dbCommand, "ArticleID", DbType.String, articleID);
                    DbInstance.ExecuteNonQuery(dbCommand);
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
        /// Records one employee's ballot. Each chosen option row has its Result raised by one, and
        /// the employee's detail row gets the joined option ids as its Result, stamped with the
        /// current time. For options 4 and 7 the IN list is "4,7" and the detail Result becomes
        /// "4,7"; that non-empty Result is what later marks the employee as having voted in
        /// SelectTopicVotoInfo, SelectResult and selectVoteEmployee.
        /// </summary>
        public void UpdateVoteResult(int VoteId, List<int> lst, string employeeId)
        {
            try
            {
                // lst holds the ID column values of the chosen CRM_BbsVote rows, not their shared
                // TypeID; VoteId selects the detail row together with the employee id.
                var cmdStr = string.Join(",", lst);
                //增加选项数量
                string sql = @"
                    update CRM_BbsVote set Result=Result+1 where ID in(" + cmdStr + @");
                    update CRM_BBSVoteDetail set Result='" + cmdStr + @"',createDate=getdate() where VoteID=@VoteID and EmployeeTypeID=@EmployeeTypeID;
                ";

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "VoteID", DbType.Int32, VoteId);
                    DbInstance.AddInParameter(dbCommand, "EmployeeTypeID", DbType.String, employeeId);
                    DbInstance.ExecuteNonQuery(dbCommand);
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
        /// Lists the detail rows of a vote whose Result is still the empty string, that is, invited
        /// employees who have not voted, so the row count is the number still outstanding. A NULL
        /// Result does not match = '', so only rows that InsertVoteInfo created empty and that have
        /// not been filled are returned.
        /// </summary>
        public DataTable SelectResult(int voteId)
        {
            string sql = "SELECT voteId FROM CRM_BBSVoteDetail WHERE VoteID =@voteId AND Result = ''";

            try
            {
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "voteId", DbType.String, voteId);
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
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
        /// Returns the topic row and its creator's name for a vote id by walking from detail to
        /// vote to topic to employee. TOP 1 collapses the repeated rows that one row per voter and
        /// per option would otherwise produce.
        /// </summary>
        public DataTable selectBBSByVoteId(int voteId)
        {
            string sql = "select  top 1 c.*, d.name AS CreatorName " +
                           " from CRM_BBSVoteDetail a right join CRM_BBSVote b on a.VoteID=b.typeId " +
                           " left join CRM_BBS c on b.ArticleID=c.typeID " +
                           " left join crm_employee d on c.CreatorTypeID=d.TypeID where voteId=@voteId";

            try
            {
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "voteId", DbType.Int32, voteId);
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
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

        #region 后置任务
        /// <summary>
        /// Lists each distinct employee who has posted a reply (DataType 2 or 20) under the topic,
        /// leaving out the current user and the topic's author even if they replied. DISTINCT keeps
        /// one row per person however many replies they wrote.
        /// </summary>
        public DataTable SelectReply(string TypeID, string curuserTypeID, string AuthorTypeID)
        {
            string sql = "SELECT distinct CreatorTypeID FROM [CRM_BBS] WHERE ([DataType]=2 OR [DataType]=20) " +
                               "AND [ParentTypeID]=@TypeID " +
                               "AND [CreatorTypeID]<>@EmployeeTypeID " +
                               "AND [CreatorTypeID]<>@CreatorTypeID";

            try
            {
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "TypeID", DbType.String, TypeID);
                    DbInstance.AddInParameter(dbCommand, "EmployeeTypeID", DbType.String, curuserTypeID);
                    DbInstance.AddInParameter(dbCommand, "CreatorTypeID", DbType.String, AuthorTypeID);
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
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

        #region 门户相关

        /// <summary>
        /// 重要事项(通知公告,文件传阅)
        /// </summary>
        public DataTable SelectImportantTopicList(string employeeTypeID, int day, int columuStyleID)
        {
            try
            {
                // Passes the employee, the day count and the column style straight to
                // spCRM_BBSListNew5 and returns its first table; no filtering or date adjustment
                // happens here.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_BBSListNew5"))
                {
                    DbInstance.AddInParameter(dbCommand, "szEmployeeTypeID", DbType.String, employeeTypeID);
                    DbInstance.AddInParameter(dbCommand, "nDay", DbType.Int32, day);
                    DbInstance.AddInParameter(dbCommand, "nColumnStyleID", DbType.Int32, columuStyleID);
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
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
        /// 栏目信息
        /// </summary>
        public DataTable SelectNewTopicList(string employeeTypeID, int columnStyleID, DateTime? tStartTime = null, DateTime? tEndTime = null)
        {
            try
            {
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_BBSListNew2"))
                {
                    DbInstance.AddInParameter(dbCommand, "szEmployeeTypeID", DbType.String, employeeTypeID);
                    DbInstance.AddInParameter(dbCommand, "nColumnStyleID", DbType.Int32, columnStyleID);
                    // A supplied bound is rewritten through ToMorning or ToLateNight before
                    // binding, and a missing one stays null. The (DateTime?)null cast gives both
                    // branches of the conditional the common type DateTime?, which C# needs to
                    // compile the expression.
                    DbInstance.AddInParameter(dbCommand, "tStartTime", DbType.DateTime, tStartTime != null ? ((DateTime)tStartTime).ToMorning() : (DateTime?)null);
                    DbInstance.AddInParameter(dbCommand, "tEndTime", DbType.DateTime, tEndTime != null ? ((DateTime)tEndTime).ToLateNight() : (DateTime?)null);
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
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
        /// Same call shape as SelectNewTopicList, against spCRM_BBSListNew3, with the same handling
        /// of the optional date bounds.
        /// </summary>
        public DataTable SelectTopTopicList(string employeeTypeID, int columnStyleID, DateTime? tStartTime = null, DateTime? tEndTime = null)
        {
            try
            {
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_BBSListNew3"))
                {
                    DbInstance.AddInParameter(dbCommand, "szEmployeeTypeID", DbType.String, employeeTypeID);
                    DbInstance.AddInParameter(dbCommand, "nColumnStyleID", DbType.Int32, columnStyleID);
                    DbInstance.AddInParameter(dbCommand, "tStartTime", DbType.DateTime, tStartTime != null ? ((DateTime)tStartTime).ToMorning() : (DateTime?)null);
                    DbInstance.AddInParameter(dbCommand, "tEndTime", DbType.DateTime, tEndTime != null ? ((DateTime)tEndTime).ToLateNight() : (DateTime?)null);
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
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

        public DataTable SelectDayNewsToMobileList(string employeeTypeID, int columnStyleID, DateTime tStartTime, DateTime tEndTime, int pageIndex, int pageSize, out int totalCount)
        {
            try
            {
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_M_BBSListNew"))
                {
                    DbInstance.AddInParameter(dbCommand, "szEmployeeTypeID", DbType.String, employeeTypeID);
                    DbInstance.AddInParameter(dbCommand, "nColumnStyleID", DbType.Int32, columnStyleID);
                    DbInstance.AddInParameter(dbCommand, "tStartTime", DbType.DateTime, ((DateTime)tStartTime).ToMorning());
                    DbInstance.AddInParameter(dbCommand, "tEndTime", DbType.DateTime, ((DateTime)tEndTime).ToLateNight());
                    DbInstance.AddInParameter(dbCommand, "pageIndex", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(dbCommand, "pageSize", DbType.Int32, pageSize);
                    DbInstance.AddOutParameter(dbCommand, "TotalCount", DbType.Int32, 4);

                    var ret = DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    totalCount = Convert.ToInt32(DbInstance.GetParameterValue(dbCommand, "@TotalCount"));
                    return ret;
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

        #region 统计

        /// <summary>
        /// Counts top-level posts only, that is, rows whose ParentTypeID is NULL or empty, since
        /// isnull maps NULL to '' before the comparison. Replies, which carry a parent id, are
        /// excluded.
        /// </summary>
        public int SelectTopicCount()
        {
            try
            {
                string sql = @"SELECT count(*) FROM CRM_Bbs WHERE isnull(ParentTypeID,'')=''";

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    return Convert.ToInt32(DbInstance.ExecuteScalar(dbCommand));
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

        #region 全文检索

        /// <summary>
        /// Builds the same kind of condition fragment as SelectTopicList, with the same ordering
        /// and prefix rules, and passes it to spCRM_BBSFastSearchList along with only the page
        /// index. Only the Title and Author ranges add keyword clauses here, so a Content-only
        /// search range produces no keyword condition. The total comes from the first row's
        /// TotalCount column instead of an output parameter, and is 0 when the page is empty.
        /// </summary>
        public DataTable SelectBBSFastSeachResult(string employeeTypeID, BbsSearchFilter filter, out int totalCount)
        {
            try
            {
                StringBuilder sbr = new StringBuilder();
                if (!string.IsNullOrWhiteSpace(filter.Keywords))
                {
                    // Keywords get the same preparation as in SelectTopicList:
                    // ReplaceSqlInjectChar, split on spaces without empty pieces, and single
                    // quotes doubled.
                    var keywords = filter.Keywords.ReplaceSqlInjectChar().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(k => k.Replace("'", "''"));
                    foreach (var key in keywords)
                    {
                        if ((filter.SearchRange & BbsTopicSearchRange.Title) == BbsTopicSearchRange.Title)
                        {
                            if (string.IsNullOrWhiteSpace(sbr.ToString()))
                            {
                                sbr.AppendFormat("a.Subject LIKE '%{0}%' ", key);
                            }
                            else
                            {
                                sbr.AppendFormat("OR a.Subject LIKE '%{0}%' ", key);
                            }
                        }
                        if ((filter.SearchRange & BbsTopicSearchRange.Author) == BbsTopicSearchRange.Author)
                        {
                            if (string.IsNullOrWhiteSpace(sbr.ToString()))
                            {
                                sbr.AppendFormat("b.Name LIKE '%{0}%' ", key);
                            }
                            else
                            {
                                sbr.AppendFormat("OR b.Name LIKE '%{0}%' ", key);
                            }
                        }
                    }
                    if (sbr.Length > 0)
                    {
                        sbr.Insert(0, "(");
                        sbr.AppendLine(")");
                    }
                }
                // The time range and the three flags follow the same rules as in SelectTopicList:
                // a non-zero day count limits age, a set flag requires the column to be 1, and an
                // unset flag adds nothing.
                if (filter.SearchTimeRange != null && filter.SearchTimeRange != 0)
                {
                    if (sbr.Length > 0)
                    {
                        sbr.AppendFormat("AND DATEDIFF(DY,A.[CreateDate],GETDATE()) <= {0}", Convert.ToInt32(filter.SearchTimeRange));
                    }
                    else
                    {
                        sbr.AppendFormat("DATEDIFF(DY,A.[CreateDate],GETDATE()) <= {0}", Convert.ToInt32(filter.SearchTimeRange));
                    }
                }
                if (filter.OnlyEliteTopic)
                {
                    if (sbr.Length > 0)
                    {
                        sbr.AppendFormat(" AND a.Level={0}", filter.OnlyEliteTopic ? 1 : 0);
                    }
                    else
                    {
                        sbr.AppendFormat(" a.Level={0}", filter.OnlyEliteTopic ? 1 : 0);
                    }
                }
                if (filter.OnlyRecognitionTopic)
                {
                    if (sbr.Length > 0)
                    {
                        sbr.AppendFormat(" AND a.Recognition={0}", filter.OnlyRecognitionTopic ? 1 : 0);
                    }
                    else
                    {
                        sbr.AppendFormat(" a.Recognition={0}", filter.OnlyRecognitionTopic ? 1 : 0);
                    }
                }
                if (filter.OnlyImportantTopic)
                {
                    if (sbr.Length > 0)
                    {
                        sbr.AppendFormat(" AND a.Important={0}", filter.OnlyImportantTopic ? 1 : 0);
                    }
                    else
                    {
                        sbr.AppendFormat(" a.Important={0}", filter.OnlyImportantTopic ? 1 : 0);
                    }
                }
                // A ScheduledDate of -2 here yields a comparison with the date two days before
                // today, with times ignored; a positive value skips the condition.
                if (filter.ScheduledDate <= 0)
                {
                    if (sbr.Length > 0)
                    {
                        sbr.AppendFormat(" AND convert(varchar(10),A.[CreateDate],120)=convert(varchar(10),dateadd(dy,{0},getdate()),120)", Convert.ToInt32(filter.ScheduledDate));
                    }
                    else
                    {
                        sbr.AppendFormat(" convert(varchar(10),A.[CreateDate],120)=convert(varchar(10),dateadd(dy,{0},getdate()),120)", Convert.ToInt32(filter.ScheduledDate));
                    }
                }
                if (sbr.Length > 0)
                {
                    sbr.Insert(0, " AND ");
                }

                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_BBSFastSearchList"))
                {
                    DbInstance.AddInParameter(dbCommand, "szEmployeeTypeID", DbType.String, employeeTypeID);
                    DbInstance.AddInParameter(dbCommand, "pageIndex", DbType.Int32, filter.PageIndex);
                    DbInstance.AddInParameter(dbCommand, "searchStr", DbType.String, sbr.ToString());
                    var ret = DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    // int.Parse reads TotalCount from the first row, so the procedure's result
                    // must include that column. If it holds DBNull, ToString gives an empty string
                    // and int.Parse throws, which ends in the generic catch.
                    totalCount = (ret.Rows.Count == 0) ? 0 : int.Parse(ret.Rows[0]["TotalCount"].ToString());
                    return ret;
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

        #region 提醒设置
        public DataTable SelectBbsNotifyAdd(string columnTypeID)
        {

            try
            {
                // Returns employees with IsMessageNew set whose ColumnTypeID occurs anywhere
                // inside the passed text, since charindex is a containment test. Passing "C01,C02"
                // therefore matches the rows for C01 and for C02.
                string sql = "select EmployeeTypeID from CRM_BbsNotify where IsMessageNew =1 And charindex(ColumnTypeID,@columnTypeID)>0";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "columnTypeID", DbType.String, columnTypeID);
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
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
        public DataTable SelectBbsNotifyReplay(string columnTypeID)
        {
            try
            {
                // Applies the same IsMessageNew and containment filter to the same table as
                // SelectBbsNotifyAdd, so both return the same employees for the same input.
                string sql = "select EmployeeTypeID from CRM_BbsNotify where IsMessageNew =1 And charindex(ColumnTypeID,@columnTypeID)>0";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "columnTypeID", DbType.String, columnTypeID);
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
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

        #region 发送站内短信

        /// <summary>
        /// Hands the whole employee list string, the topic id and the acting user to
        /// spCRM_BBSReadValidateBatch in a single call, so checking many employees costs one round
        /// trip. The list is parsed by that procedure, not here.
        /// </summary>
        public DataTable BatchValidateTopicReadRight(string employeeLst, string topicID, string currEmployeeTypeID)
        {
            try
            {
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_BBSReadValidateBatch"))
                {
                    DbInstance.AddInParameter(dbCommand, "employeeList", DbType.String, employeeLst);
                    DbInstance.AddInParameter(dbCommand, "bbsTopicId", DbType.String, topicID);
                    DbInstance.AddInParameter(dbCommand, "currEmployeeTypeID", DbType.String, currEmployeeTypeID);
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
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

        #region 指定人查看

        public void InsertNotifyTo(string bbsTypeId, List<string> lst)
        {
            try
            {
                StringBuilder sql = new StringBuilder();
                int index = 0;
                foreach (var item in lst)
                {
                    // Statements are appended with no separator, which T-SQL accepts: one INSERT
                    // may follow another directly in the same batch.
                    sql.Append(
                        string.Format(
                            "INSERT INTO dbo.CRM_BbsNotifyTo ( BbsTypeID, CoEmployeeTypeID )VALUES  (@typeId,@item" + index.ToString() +")",index));
                    index++;
                }
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql.ToString()))
                {
                    DbInstance.AddInParameter(dbCommand, "typeId", DbType.String, bbsTypeId);
                    index = 0;
                    foreach (var item in lst)
                    {
                        DbInstance.AddInParameter(dbCommand, "item" + index.ToString() + "", DbType.String, item);
                        index++;
                    }
                    DbInstance.ExecuteNonQuery(dbCommand);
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
        /// Returns the employee ids that InsertNotifyTo stored for the topic, one row per stored
        /// row, so an employee inserted twice appears twice.
        /// </summary>
        public DataTable GetNotifyTo(string bbsTypeId)
        {
            try
            {
                string sql = "select CoEmployeeTypeID from CRM_BbsNotifyTo where BbsTypeID=@BbsTypeID";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "BbsTypeID", DbType.String, bbsTypeId);
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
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

        #region  协同办公

        #region 查看列表

        /// <summary>
        /// 我的事宜列表
        /// </summary>
        public DataTable GetListMine(BbsBaseFilter search)
        {
            try
            {

                // Sends the filter to spCRM_BbsListMine and writes the overall count from the
                // TotalCount output into search.TotalCount, so the filter object carries the total
                // back to the caller. The nullable status filters become database strings through
                // CheckStateTypeDBMap and SignStateTypeDBMap, and an unset one is sent as an empty
                // string.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_BbsListMine"))
                {
                    DbInstance.AddInParameter(dbCommand, "chvKeywords", DbType.String, search.ChvKeywords.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "dtmDateLowerLimit", DbType.DateTime, search.DtmDateLowerLimit);
                    DbInstance.AddInParameter(dbCommand, "dtmDateUpperLimit", DbType.DateTime, search.DtmDateUpperLimit);
                    DbInstance.AddInParameter(dbCommand, "chvStatus", DbType.String, search.ChvStatus.HasValue ? CheckStateTypeDBMap.ToDBString(search.ChvStatus.Value) : "");
                    DbInstance.AddInParameter(dbCommand, "chvSignState", DbType.String, search.ChvSignState.HasValue ? SignStateTypeDBMap.ToDBString(search.ChvSignState.Value) : "");
                    DbInstance.AddInParameter(dbCommand, "CreatorTypeID", DbType.String, search.CreatorTypeID);
                    DbInstance.AddInParameter(dbCommand, "PageSize", DbType.Int32, search.PageSize);
                    DbInstance.AddInParameter(dbCommand, "PageNo", DbType.Int32, search.PageIndex);
                    DbInstance.AddOutParameter(dbCommand, "TotalCount", DbType.Int32, 4);
                    var ret = DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    search.TotalCount = Convert.ToInt32(DbInstance.GetParameterValue(dbCommand, "@TotalCount"));
                    return ret;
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
        /// 我批阅的列表
        /// </summary>

        public DataTable GetListCheck(BbsBaseFilter search)
        {
            try
            {
                // Same pattern as GetListMine, against spCRM_BbsListMineSign. Here chvStatus
                // carries CheckActionType mapped through CheckActionTypeDBMap, the checker id is
                // added, and the filter's ChvStatus is not sent.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_BbsListMineSign"))
                {
                    DbInstance.AddInParameter(dbCommand, "chvKeywords", DbType.String, search.ChvKeywords.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "dtmDateLowerLimit", DbType.DateTime, search.DtmDateLowerLimit);
                    DbInstance.AddInParameter(dbCommand, "dtmDateUpperLimit", DbType.DateTime, search.DtmDateUpperLimit);
                    DbInstance.AddInParameter(dbCommand, "chvStatus", DbType.String, search.CheckActionType.HasValue ? CheckActionTypeDBMap.ToDBString(search.CheckActionType.Value) : "");
                    DbInstance.AddInParameter(dbCommand, "CheckorTypeID", DbType.String, search.CheckorTypeID);
                    DbInstance.AddInParameter(dbCommand, "chvSignState", DbType.String, search.ChvSignState.HasValue ? SignStateTypeDBMap.ToDBString(search.ChvSignState.Value) : "");
                    DbInstance.AddInParameter(dbCommand, "CreatorTypeID", DbType.String, search.CreatorTypeID);
                    DbInstance.AddInParameter(dbCommand, "PageSize", DbType.Int32, search.PageSize);
                    DbInstance.AddInParameter(dbCommand, "PageNo", DbType.Int32, search.PageIndex);
                    DbInstance.AddOutParameter(dbCommand, "TotalCount", DbType.Int32, 4);
                    var ret = DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    search.TotalCount = Convert.ToInt32(DbInstance.GetParameterValue(dbCommand, "@TotalCount"));
                    return ret;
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
        /// 我签阅的列表
        /// </summary>
        public DataTable GetListSign(BbsBaseFilter search)
        {
            try
            {

                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_BbsListMineReceive"))
                {
                    DbInstance.AddInParameter(dbCommand, "chvKeywords", DbType.String, search.ChvKeywords.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "dtmDateLowerLimit", DbType.DateTime, search.DtmDateLowerLimit);
                    DbInstance.AddInParameter(dbCommand, "dtmDateUpperLimit", DbType.DateTime, search.DtmDateUpperLimit);
                    // The names cross over in this method: chvStatus carries SignActionType, while
                    // the filter's ChvStatus is sent as chvCheckState. Changing one mapping does
                    // not change the other.
                    DbInstance.AddInParameter(dbCommand, "chvStatus", DbType.String, search.SignActionType.HasValue ? SignActionTypeDBMap.ToDBString(search.SignActionType.Value) : "");
                    DbInstance.AddInParameter(dbCommand, "ReceiveTypeID", DbType.String, search.ReceiveTypeID);
                    DbInstance.AddInParameter(dbCommand, "chvCheckState", DbType.String, search.ChvStatus.HasValue ? CheckStateTypeDBMap.ToDBString(search.ChvStatus.Value) : "");
                    DbInstance.AddInParameter(dbCommand, "CreatorTypeID", DbType.String, search.CreatorTypeID);
                    DbInstance.AddInParameter(dbCommand, "PageSize", DbType.Int32, search.PageSize);
                    DbInstance.AddInParameter(dbCommand, "PageNo", DbType.Int32, search.PageIndex);
                    DbInstance.AddOutParameter(dbCommand, "TotalCount", DbType.Int32, 4);
                    var ret = DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    search.TotalCount = Convert.ToInt32(DbInstance.GetParameterValue(dbCommand, "@TotalCount"));
                    return ret;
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
        /// 查看全部事宜
        /// </summary>
        public DataTable GetListAll(BbsBaseFilter search)
        {
            try
            {

                // Same pattern as GetListMine, against spCRM_BbsListAll, with CurrTypeID added to
                // the parameters; the total is again written into search.TotalCount.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_BbsListAll"))
                {
                    DbInstance.AddInParameter(dbCommand, "chvKeywords", DbType.String, search.ChvKeywords.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "dtmDateLowerLimit", DbType.DateTime, search.DtmDateLowerLimit);
                    DbInstance.AddInParameter(dbCommand, "dtmDateUpperLimit", DbType.DateTime, search.DtmDateUpperLimit);
                    DbInstance.AddInParameter(dbCommand, "chvStatus", DbType.String, search.ChvStatus.HasValue ? CheckStateTypeDBMap.ToDBString(search.ChvStatus.Value) : "");
                    DbInstance.AddInParameter(dbCommand, "chvSignState", DbType.String, search.ChvSignState.HasValue ? SignStateTypeDBMap.ToDBString(search.ChvSignState.Value) : "");
                    DbInstance.AddInParameter(dbCommand, "CreatorTypeID", DbType.String, search.CreatorTypeID);
                    DbInstance.AddInParameter(dbCommand, "CurrTypeID", DbType.String, search.CurrTypeID);
                    DbInstance.AddInParameter(dbCommand, "PageSize", DbType.Int32, search.PageSize);
                    DbInstance.AddInParameter(dbCommand, "PageNo", DbType.Int32, search.PageIndex);
                    DbInstance.AddOutParameter(dbCommand, "TotalCount", DbType.Int32, 4);
                    var ret = DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    search.TotalCount = Convert.ToInt32(DbInstance.GetParameterValue(dbCommand, "@TotalCount"));
                    return ret;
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

        #region 批阅

        /// <summary>
        /// 获取下一个审批节点数据      
        /// </summary>
        public DataTable SelectNextCheck(string TypeId)
        {

            // Picks the signatory row with the lowest ID for the topic that has no opinion yet, so
            // approvers are taken in ID order, and the table is empty once every signatory has an
            // opinion. ISNULL(opinion,'Null')='Null' treats a NULL opinion as open, and also one
            // holding the literal text Null.
            string strRet = string.Format("SELECT TOP 1 * FROM [CRM_bbsCoEmployee] WHERE [bbsTypeID]=@TypeId" +
                " and ISNULL(opinion,'Null')='Null' AND [Style]='Signatary' ORDER BY [ID]");
            try
            {
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strRet))
                {
                    DbInstance.AddInParameter(dbCommand, "TypeId", DbType.String, TypeId);
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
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

        #region 通知相关动作

        /// <summary>
        /// 插入提醒对象表
        /// </summary>
        public void insertNoticeEmployee(List<string> lst, string typeId)
        {
            string sql = @"";
            try
            {
                // Builds one insert per employee into crm_bbsnotice, the table that
                // SelectReplyEmployee and SelectViewEmployee read their notified employees from.
                // The statements are concatenated without separators, and @employee0, @employee1
                // and so on are bound below in the same order.
                int index = 0;
                foreach (var item in lst)
                {
                    sql += ("insert into crm_bbsnotice(BBsTypeID,EmployeeTypeID) values(@TypeId,@employee" + index.ToString() + ")");
                    index++;
                }

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "TypeId", DbType.String, typeId);
                    index = 0;
                    foreach (var item in lst)
                    {
                        DbInstance.AddInParameter(dbCommand, "employee" + index.ToString() + "", DbType.String, item);
                        index++;
                    }
                    DbInstance.ExecuteNonQuery(dbCommand);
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

        #region 查看查询
        /// <summary>
        /// 查询回复职员
        /// </summary>
        public DataTable SelectReplyEmployee(string typeId, string department)
        {
            try
            {
                // Combines notified employees who have not replied (reply 0) with every reply
                // author (reply 1), joins employee names, and keeps those whose Department starts
                // with the given text. The trailing % is added in code, so "D01" matches D01 and
                // D0102. DISTINCT folds an author's several replies into one row, and a reply
                // author who was never notified still appears with reply 1.
                string sql = @" select distinct *,b.name as employeeName from(
                   select employeeTypeId,reply=0 from crm_bbsnotice where BbstypeId =@TypeId and employeeTypeId not in(select creatorTypeID from crm_bbs where parentTypeId=@TypeId ) union  all   select creatorTypeID as employeeTypeId ,reply =1 from crm_bbs where parentTypeId=@TypeId ) as a inner join crm_employee b on a.employeeTypeId=typeId where b.Department like @department";

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "TypeId", DbType.String, typeId);
                    DbInstance.AddInParameter(dbCommand, "department", DbType.String, department + "%");
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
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
        /// 查询查看人
        /// </summary>
        public DataTable SelectViewEmployee(string typeId)
        {
            try
            {
                // Builds the read list for notified employees only. Those without a read record
                // get a placeholder row with ID 0, hasread 0, no read time and a count of 0; those
                // who have read contribute their own CRM_UserReadObjectInfo row. Read records of
                // employees who were never notified are left out by the IN test on crm_bbsnotice.
                string sql = @" select DISTINCT a.* ,b.Name AS EmployeeName from (
	                select 0 as ID, EmployeeTypeID,'bbs' as CoObject,bbsTypeID as CoObjectTypeID ,0 as hasread ,null as ReadDateTime,0 as readCount from crm_bbsnotice where BBSTypeID=@TypeId and EmployeeTypeID not in(select EmployeeTypeID from CRM_UserReadObjectInfo where CoObject='bbs'  and CoObjectTypeID=@TypeId and hasRead=1 )
	                    union all
	                select ID, EmployeeTypeID, CoObject, CoObjectTypeID, hasRead, ReadDateTime, ReadCount from CRM_UserReadObjectInfo where CoObject='bbs'  and CoObjectTypeID=@TypeId and hasRead=1 and EmployeeTypeID in(select EmployeeTypeID from crm_bbsnotice where BBSTypeID=@TypeId )
                            )  as a inner join crm_employee b on a.EmployeeTypeID = b.typeId";

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "TypeId", DbType.String, typeId);
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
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
        /// 查询栏目排序
        /// </summary>
        public DataTable SelectReplyView(string employeeTypeId, string columnTypeId)
        {
            try
            {
                // Passes the employee and column ids to spCRM_GetEmployeeReplyView unchanged and
                // returns its first table.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_GetEmployeeReplyView"))
                {
                    DbInstance.AddInParameter(dbCommand, "@employeeTypeID", DbType.String, employeeTypeId);
                    DbInstance.AddInParameter(dbCommand, "@ColumnsTypeID", DbType.String, columnTypeId);
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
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
        /// 查询投票人
        /// </summary>
        public DataTable selectVoteEmployee(string typeId, string department)
        {
            try
            {

                // Lists the invited voters of the topic's vote, with hasread 1 when their Result
                // is non-empty and 0 otherwise, and with createdate as the read time. Although the
                // joins are LEFT, the WHERE on c.typeId drops rows whose employee or department is
                // missing, since NULL never satisfies LIKE. Appending % to department makes it a
                // prefix match.
                string sql = @"select voteId as ID,'bbs' as CObject,a.createdate as ReadDateTime,a.employeeTypeID ,case when isnull(result,'')='' then 0 else 1 end as hasread ,b.name as EmployeeName  from  CRM_BbsVoteDetail a left join crm_employee  b  on a.employeeTypeId = b.typeid  left join crm_department c on b.department=c.typeId where  c.typeId like @department and voteid in( select top 1 typeID from crm_bbsVote where articleId=@typeId) ";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "@typeId", DbType.String, typeId);
                    DbInstance.AddInParameter(dbCommand, "@department", DbType.String, department + "%");
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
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

        #endregion

        #region 应用中心

        /// <summary>
        /// 2013-09-17添加 修改主题的摘要及手机使用的摘要
        /// </summary>
        public void UpdateAbstractAndMobileDescption(BbsTopicInfo topic)
        {
            try
            {
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand("update CRM_BBS set ClearHtmlAbstract=@ClearHtmlAbstract,MobileDescription=@MobileDescription,DataCleaningOk=@DataCleaningOk where typeid=@typeid"))
                {
                    DbInstance.AddInParameter(dbCommand, "@ClearHtmlAbstract", DbType.String, topic.ClearHtmlAbstract);
                    DbInstance.AddInParameter(dbCommand, "@MobileDescription", DbType.String, topic.MobileDescription);
                    // DataCleaningOk is always written as true here, whatever topic.DataCleaningOk
                    // holds; only the two summary texts come from the topic object.
                    DbInstance.AddInParameter(dbCommand, "@DataCleaningOk", DbType.Boolean, true);
                    DbInstance.AddInParameter(dbCommand, "@typeid", DbType.String, topic.TypeID);
                    DbInstance.ExecuteNonQuery(dbCommand);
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
        /// 2013-09-17添加 获取指定主题的数据
        /// </summary>
        public DataTable GetBBsTopicData(string typeid)
        {
            try
            {
                // Returns the raw CRM_BBS row for the type id with every column; an unknown id
                // gives an empty table.
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand("select * from CRM_BBS where typeid=@typeid"))
                {
                    DbInstance.AddInParameter(dbCommand, "@typeid", DbType.String, typeid);
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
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
        /// Lists recent replies from spCRM_BBSListNewReply with ChannelID fixed at 0. Its only
        /// catch rethrows CrmCustomException, so database and other errors reach the caller
        /// unlogged and unwrapped, unlike in the methods around it.
        /// </summary>
        public DataTable SelectNewReplyList(string employeeTypeID, int diffDay, bool tLoadday = false, DateTime? tStartTime = null, DateTime? tEndTime = null)
        {
            try
            {
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_BBSListNewReply"))
                {
                    DbInstance.AddInParameter(dbCommand, "szEmployeeTypeID", DbType.String, employeeTypeID);
                    DbInstance.AddInParameter(dbCommand, "nDay", DbType.Int32, diffDay);
                    DbInstance.AddInParameter(dbCommand, "ChannelID", DbType.Int32, 0);
                    DbInstance.AddInParameter(dbCommand, "tLoadday", DbType.Boolean, tLoadday);
                    // The optional bounds get the same ToMorning/ToLateNight treatment and the
                    // same DateTime? conditional as in SelectNewTopicList.
                    DbInstance.AddInParameter(dbCommand, "tStartTime", DbType.DateTime, tStartTime != null ? ((DateTime)tStartTime).ToMorning() : (DateTime?)null);
                    DbInstance.AddInParameter(dbCommand, "tEndTime", DbType.DateTime, tEndTime != null ? ((DateTime)tEndTime).ToLateNight() : (DateTime?)null);
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
        }
        /// <summary>
        /// 门户栏目
        /// </summary>
        public DataTable SelectOrderTopicList(string columnTypeID, string columnRight,string employeeTypeID,int flag)
        {
            try
            {
                // Passes the column, its right string, the employee and the flag straight to
                // spCRM_BbsDeskTop. The right string comes from the caller rather than being
                // looked up here.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_BbsDeskTop"))
                {
                    DbInstance.AddInParameter(dbCommand, "chvColumnTypeID", DbType.String, columnTypeID);
                    DbInstance.AddInParameter(dbCommand, "chvColumnRightString", DbType.String, columnRight);
                    DbInstance.AddInParameter(dbCommand, "chvEmployeeTypeID", DbType.String, employeeTypeID);
                    DbInstance.AddInParameter(dbCommand, "Flag", DbType.Int32, flag);
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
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

        #region 圈子扩展

        /// <summary>
        /// 判断是否是圈子栏目
        /// </summary>
        public bool SelectIsCircleColumn(string typeId)
        {
            try
            {
                // Sets @hasCircleColumn to 1 only when the circle plugin's column-set table exists
                // as a user table and holds a row for the given column; otherwise it stays at the
                // 0 set first. The answer comes back through the output parameter, so
                // ExecuteNonQuery is enough.
                string selCircleColumn = @"
                                    SET @hasCircleColumn = 0	                                
		                            IF EXISTS ( SELECT 1 FROM syscolumns WHERE   id = OBJECT_ID(N'dbo.[T_ZalvoLioPlugin_InterunitCircle_ColumnSet]')  AND OBJECTPROPERTY(id, N'IsUserTable') = 1 ) 
                                        AND EXISTS (SELECT 1 FROM T_ZalvoLioPlugin_InterunitCircle_ColumnSet AS a WHERE a.ColumnTypeID=@typeId)
		                            BEGIN
				                        SET @hasCircleColumn = 1
		                            END
                                ";

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(selCircleColumn))
                {
                    DbInstance.AddInParameter(dbCommand, "@typeId", DbType.String, typeId);
                    DbInstance.AddOutParameter(dbCommand, "@hasCircleColumn", DbType.Boolean, 1);
                    DbInstance.ExecuteNonQuery(dbCommand);

                    return Convert.ToBoolean(DbInstance.GetParameterValue(dbCommand, "@hasCircleColumn"));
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
        /// 查看外部查看圈子权限
        /// </summary>
        public bool SelectOutSideBbsRight(string typeId, string currUserTypeId)
        {
            try
            {
                // Decides circle access from the topic's CircleType: 0 grants access to anyone,
                // and 1 only to the creator. Type 2 grants access to the creator or to users whose
                // employee Style appears in the plugin's article-auth table for the topic,
                // provided that table exists. Any other type, or a missing topic, leaves @hasRight
                // at the 0 set at the start. For example, a type 2 topic with an auth row for
                // Style 3 admits a user whose Style is 3.
                string sql = @"
                                    SET @hasRight = 0
	                                DECLARE @circleType INT ,@approveStatus INT
	                                SELECT @circleType =a.CircleType ,@approveStatus = a.ApproveStatus FROM dbo.CRM_BBS AS a WHERE a.TypeID=@typeId
	                                IF @circleType = 0
		                                SET @hasRight = 1
	                                ELSE IF @circleType = 1
	                                BEGIN
		                                IF EXISTS(SELECT 1 FROM dbo.CRM_BBS AS a WHERE a.TypeID=@typeId AND a.CreatorTypeID=@CurrUserTypeID)
			                                SET @hasRight = 1
		                                ELSE
			                                SET @hasRight = 0
	                                END
	                                ELSE IF @circleType = 2
	                                BEGIN
		                                IF EXISTS ( SELECT 1 FROM syscolumns WHERE   id = OBJECT_ID(N'dbo.[T_ZalvoLioPlugin_InterunitCircle_ArticleAuth]')  AND OBJECTPROPERTY(id, N'IsUserTable') = 1 ) 
		                                BEGIN
			                                IF EXISTS (SELECT 1 FROM T_ZalvoLioPlugin_InterunitCircle_ArticleAuth AS a
				                                INNER JOIN dbo.CRM_Employee AS b ON a.EmployeeStyle = b.Style
				                                WHERE a.BbsTypeID=@typeId AND b.TypeID=@CurrUserTypeID) 
                                               OR EXISTS (SELECT 1 FROM CRM_BBS AS a WHERE a.TypeID=@typeId AND a.CreatorTypeID=@CurrUserTypeID)
				                                SET @hasRight = 1
			                                ELSE
				                                SET @hasRight = 0
		                                END 
		                                ELSE
			                                SET @hasRight = 0
	                                END
                                ";

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "@typeId", DbType.String, typeId);
                    DbInstance.AddInParameter(dbCommand, "@CurrUserTypeID", DbType.String, currUserTypeId);
                    DbInstance.AddOutParameter(dbCommand, "@hasRight", DbType.Boolean, 1);
                    DbInstance.ExecuteNonQuery(dbCommand);

                    return Convert.ToBoolean(DbInstance.GetParameterValue(dbCommand, "@hasRight"));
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
        /// 查询可发送圈子栏目视图
        /// </summary>
        public DataTable SelectCommunityColumnList(bool includeReadOnly)
        {
            try
            {
                // includeReadOnly is passed unchanged to the plugin procedure, and its first
                // result table is returned.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("P_ZalvoLioPlugin_InterunitCircle_SelectCommunityColumnList"))
                {
                    DbInstance.AddInParameter(dbCommand, "@IncludeReadOnly", DbType.Boolean, includeReadOnly);
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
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
        /// 查询可发送圈子栏目视图基本信息
        /// </summary>
        public DataTable SelectCommunityColumnInfo(string columnTypeId)
        {
            try
            {
                // Passes the column id unchanged to the plugin's column-info procedure and returns
                // its first table.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("P_ZalvoLioPlugin_InterunitCircle_ColumnInfo"))
                {
                    DbInstance.AddInParameter(dbCommand, "@ColumnTypeId", DbType.String, columnTypeId);
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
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
        /// 查询职员视图
        /// </summary>
        public DataTable SelectEmployeeStyle(string curUserTypeId)
        {
            try
            {
                // Returns the full employee-style rows whose ID is among those
                // FunCRM_GetEmployeeViewStyle yields for the user, ordered by SortOrder.
                // SelectAllEmployeeCountAndJoin counts and joins the same set.
                string sql = @"
                                                SELECT * FROM [CRM_EmployeeStyle] 
                                                WHERE ID IN(SELECT ID FROM dbo.FunCRM_GetEmployeeViewStyle(@curUserTypeId))
                                                ORDER BY SortOrder";

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "@curUserTypeId", DbType.String, curUserTypeId);
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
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
        /// 查询圈子文章允许查看的视图
        /// </summary>
        public DataTable SelectEmployeeStyleByBbsTypeId(string typeId)
        {
            try
            {
                // Returns each style granted to a circle topic together with its name. A style id
                // with no CRM_EmployeeStyle row is dropped by the INNER JOIN.
                var sql = @"
                                SELECT a.EmployeeStyle,b.Name AS EmployeeStyleName FROM T_ZalvoLioPlugin_InterunitCircle_ArticleAuth AS a
                                INNER JOIN dbo.CRM_EmployeeStyle AS b ON a.EmployeeStyle = b.ID
                                WHERE BbsTypeID=@BbsTypeID";

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "@BbsTypeID", DbType.String, typeId);
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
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
        /// 审批圈子文章
        /// </summary>
        public int UpdateCircleNews(string typeId, ApproveStatusType ApproveStatus, CircleStatusType CircleType, string CircleStyleStr)
        {
            try
            {
                // Approves or rejects a circle topic in one batch. If the topic already has
                // ApproveStatus 1, nothing changes and 1 is returned. Otherwise the status and
                // circle type are updated, all of the topic's style grants are deleted, new grants
                // are inserted from the rows dbo.f_split returns for @CircleStyleStr, and 0 is
                // returned. The old grants never survive a successful call.
                var sql = @"
                                IF EXISTS(SELECT 1 FROM CRM_BBS WHERE TypeID=@TypeID AND ApproveStatus = 1)
                                BEGIN
                                    SET @error = 1 --已审批通过，不能再审批
                                END
                                ELSE
                                BEGIN
                                    UPDATE dbo.CRM_BBS SET ApproveStatus = @ApproveStatus,CircleType=@CircleType WHERE TypeID=@TypeID
                                    
                                    DELETE FROM dbo.T_ZalvoLioPlugin_InterunitCircle_ArticleAuth WHERE BbsTypeID=@TypeID
                                    
                                    INSERT INTO T_ZalvoLioPlugin_InterunitCircle_ArticleAuth(BbsTypeID,EmployeeStyle)
                                    SELECT @TypeID,a FROM dbo.f_split(@CircleStyleStr,',')

	                                SET @error = 0
                                END
                             ";

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "@TypeID", DbType.String, typeId);
                    // The enum values are bound as Int32, and the batch compares ApproveStatus
                    // with 1, so the ApproveStatusType member whose value is 1 is the one that
                    // blocks any further change.
                    DbInstance.AddInParameter(dbCommand, "@ApproveStatus", DbType.Int32, ApproveStatus);
                    DbInstance.AddInParameter(dbCommand, "@CircleType", DbType.Int32, CircleType);
                    DbInstance.AddInParameter(dbCommand, "@CircleStyleStr", DbType.String, CircleStyleStr);
                    DbInstance.AddOutParameter(dbCommand, "@error", DbType.Int32, 4);
                    DbInstance.ExecuteNonQuery(dbCommand);
                    return Convert.ToInt32(DbInstance.GetParameterValue(dbCommand, "@error"));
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
        /// 查询允许查看职员
        /// </summary>
        public DataTable SelectEmployeeStyleUser(string typeId, string currTypeId)
        {
            try
            {
                // Lists the employees allowed to see a circle topic according to its CircleType: 0
                // returns every employee that has a style, 1 only the current user, and 2 the
                // employees whose Style is granted to the topic. For any other value, or an
                // unknown topic, no SELECT runs, the DataSet has no table, and Tables[0] throws,
                // which surfaces as ProgramException.
                string sql = @"
                                DECLARE @CircleStatusType INT 
                                SELECT @CircleStatusType=CircleType FROM dbo.CRM_BBS AS a WHERE a.TypeID=@BbsTypeID
                                IF @CircleStatusType= 0 --全部
                                BEGIN
	                                SELECT b.TypeID ,b.Name,b.EmployeeObjectStyle FROM dbo.CRM_EmployeeStyle A 
	                                INNER JOIN dbo.CRM_Employee AS b ON a.ID = b.Style
                                END 
                                ELSE IF @CircleStatusType= 1 -- 自己
                                BEGIN
	                                SELECT TypeID,Name,EmployeeObjectStyle FROM dbo.CRM_Employee WHERE TypeID=@currTypeID
                                END 
                                ELSE IF @CircleStatusType= 2 -- 指定类型
                                BEGIN
	                                SELECT c.TypeID,c.Name,c.EmployeeObjectStyle FROM dbo.CRM_BBS AS a
	                                INNER JOIN T_ZalvoLioPlugin_InterunitCircle_ArticleAuth AS b ON a.TypeID=b.BbsTypeID
	                                INNER JOIN dbo.CRM_Employee AS c ON b.EmployeeStyle = c.Style
	                                WHERE BbsTypeID=@BbsTypeID
                                END ";

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "@BbsTypeID", DbType.String, typeId);
                    DbInstance.AddInParameter(dbCommand, "@currTypeID", DbType.String, currTypeId);
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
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
        /// 根据栏目查找审批人
        /// </summary>
        public DataTable SelectColumnMasterUser(string typeId)
        {
            try
            {
                // Returns the ColumnMaster of the given column, the same field SelectCoTopicList
                // compares with the viewer when it sets IsShowAuthor.
                var sql = @"SELECT ColumnMaster FROM dbo.CRM_BbsColumn WHERE TypeID=@typeID";

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "@typeID", DbType.String, typeId);
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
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
        /// 查询职员视图允许发送圈子栏目的视图数
        /// </summary>
        public void SelectAllEmployeeCountAndJoin(string typeId, out int totalCount, out int seeCount, out string styleIdStr)
        {
            try
            {
                // Because out parameters write straight to the caller's variables, these defaults
                // are what the caller holds if the query throws before the assignments below.
                seeCount = 0; totalCount = 0; styleIdStr = "";
                // totalCount is the number of all employee styles, seeCount is the number visible
                // to the given id through FunCRM_GetEmployeeViewStyle, and @values holds the
                // visible ids joined by commas. The concatenation leaves a leading comma that
                // STUFF removes: ids 2 and 5 build ",2,5", which ends as "2,5". With no visible
                // style, STUFF gets an empty string and returns NULL, which Convert.ToString turns
                // into an empty string.
                var sql = @"
                            SELECT @totalCount = COUNT(1) FROM dbo.CRM_EmployeeStyle

                            SELECT @seeCount = COUNT(1) FROM [CRM_EmployeeStyle] 
                            WHERE ID IN(SELECT ID FROM dbo.FunCRM_GetEmployeeViewStyle(@typeID))

                            SET @values = ''
                            SELECT @values = @values + ','+ CAST(ID AS VARCHAR(30)) FROM [CRM_EmployeeStyle] 
                            WHERE ID IN(SELECT ID FROM dbo.FunCRM_GetEmployeeViewStyle(@typeID))
                            SET @values = STUFF(@values, 1, 1, '')
                            ";

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "@typeID", DbType.String, typeId);
                    DbInstance.AddOutParameter(dbCommand, "@seeCount", DbType.Int32, 4);
                    DbInstance.AddOutParameter(dbCommand, "@totalCount", DbType.Int32, 4);
                    // The string output is sized 8000, which caps how long the returned id list
                    // can be.
                    DbInstance.AddOutParameter(dbCommand, "@values", DbType.String, 8000);
                    DbInstance.ExecuteNonQuery(dbCommand);

                    seeCount = Convert.ToInt32(DbInstance.GetParameterValue(dbCommand, "@seeCount"));
                    totalCount = Convert.ToInt32(DbInstance.GetParameterValue(dbCommand, "@totalCount"));
                    styleIdStr = Convert.ToString(DbInstance.GetParameterValue(dbCommand, "@values"));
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
        /// 更新申请人
        /// </summary>
        public void UpdateApprovalUser(string typeId, string approvalUser)
        {
            try
            {
                // Overwrites ApprovalUser for the topic with the given value; a TypeID with no row
                // changes nothing.
                var sql = @"UPDATE CRM_BBS SET ApprovalUser=@ApprovalUser WHERE TypeID=@TypeID";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "@TypeID", DbType.String, typeId);
                    DbInstance.AddInParameter(dbCommand, "@ApprovalUser", DbType.String, approvalUser);
                    DbInstance.ExecuteNonQuery(dbCommand);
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
        /// 审批中心数据
        /// </summary>
        public DataTable SelectApprovalList(BbsBaseFilter search)
        {
            try
            {

                // Pages through the plugin's approval list. The date bounds are passed through
                // ToMorning and ToLateNight into new values, without changing the filter.
                // ApproveStatus is sent as Int32 under the name chvStatus, and the overall count
                // is written back into search.TotalCount.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("P_ZalvoLioPlugin_InterunitCircle_ApprovalList"))
                {
                    DbInstance.AddInParameter(dbCommand, "chvKeywords", DbType.String, search.ChvKeywords.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "dtmDateLowerLimit", DbType.DateTime, search.DtmDateLowerLimit != null ? search.DtmDateLowerLimit.Value.ToMorning() : (DateTime?)null);
                    DbInstance.AddInParameter(dbCommand, "dtmDateUpperLimit", DbType.DateTime, search.DtmDateUpperLimit != null ? search.DtmDateUpperLimit.Value.ToLateNight() : (DateTime?)null);
                    DbInstance.AddInParameter(dbCommand, "chvStatus", DbType.Int32, search.ApproveStatus);
                    DbInstance.AddInParameter(dbCommand, "CheckorTypeID", DbType.String, search.CheckorTypeID);
                    DbInstance.AddInParameter(dbCommand, "PageSize", DbType.Int32, search.PageSize);
                    DbInstance.AddInParameter(dbCommand, "PageIndex", DbType.Int32, search.PageIndex);
                    DbInstance.AddOutParameter(dbCommand, "TotalCount", DbType.Int32, 4);
                    var ret = DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    search.TotalCount = Convert.ToInt32(DbInstance.GetParameterValue(dbCommand, "@TotalCount"));
                    return ret;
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

        #region 往来管理

        /// <summary>
        /// 获取往来文章
        /// </summary>
        public DataTable SelectCoBbsList(string usertypeid, BbsSearchFilter filter)
        {
            try
            {
                // As in SelectNoCoTopicList, the date bounds are rewritten in place on the
                // caller's filter through ToMorning and ToLateNight before binding, so the caller
                // sees the adjusted values afterwards.
                if (filter.MinCreateTime != null)
                {
                    filter.MinCreateTime = ((DateTime)filter.MinCreateTime).ToMorning();
                }

                if (filter.MaxCreateTime != null)
                {
                    filter.MaxCreateTime = ((DateTime)filter.MaxCreateTime).ToLateNight();
                }
                // Keywords are bound as given, and the TotalCount output is copied into
                // filter.TotalCount only after the page table has been filled.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_BbsListRelation"))
                {
                    DbInstance.AddInParameter(dbCommand, "@keywords", DbType.String, filter.Keywords);
                    DbInstance.AddInParameter(dbCommand, "@szEmployeeTypeID", DbType.String, usertypeid);
                    DbInstance.AddInParameter(dbCommand, "@tStartTime", DbType.DateTime, filter.MinCreateTime);
                    DbInstance.AddInParameter(dbCommand, "@tEndTime", DbType.DateTime, filter.MaxCreateTime);
                    DbInstance.AddInParameter(dbCommand, "@PageSize", DbType.Int32, filter.PageSize);
                    DbInstance.AddInParameter(dbCommand, "@PageNo", DbType.Int32, filter.PageIndex);
                    DbInstance.AddOutParameter(dbCommand, "@TotalCount", DbType.Int32, 4);
                    var ret = DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    filter.TotalCount = Convert.ToInt32(DbInstance.GetParameterValue(dbCommand, "@TotalCount"));
                    return ret;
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
