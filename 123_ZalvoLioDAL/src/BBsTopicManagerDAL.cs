/*
 * Data access for discussion-board topics: each public method builds one SQL text or
 * stored-procedure command on DbInstance, binds parameters, runs it, and returns a DataTable, a
 * DataSet, a scalar or nothing. The list searches turn a BbsSearchFilter into a SQL condition
 * fragment that is passed to a stored procedure as a string. The other queries are inline SQL
 * against CRM_BBS, CRM_BbsSubscribe, CRM_BbsVote and CRM_BBSVoteDetail. Several methods take the
 * acting user from CurrentUserInfo instead of a parameter. Most methods share one error pattern:
 * CrmCustomException passes through, while DbException and any other exception are logged through
 * Logger and rethrown as ProgramException. The voting methods work together through the vote
 * TypeID that InsertVoteInfo gives to every option of one vote.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;
using ZalvoLio.Model;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;

namespace ZalvoLio.DAL
{
    /// <summary>
    /// 主题数据处理类
    /// </summary>
    public class BBsTopicManagerDAL : CrmDalBase
    {
        /// <summary>
        /// 获取主题列表
        /// </summary>
        /// <param name="employeeTypeID">职员ID</param>
        /// <param name="isAdmin">是否为管理员</param>
        /// <param name="filter">主题搜索条件</param>
        /// <returns>主题列表</returns>
        public DataTable SelectTopicList(string employeeTypeID, bool isAdmin, BbsSearchFilter filter)
        {
            try
            {
                // Collects a WHERE fragment from the filter. Each later block checks Length to
                // decide whether its clause needs a leading AND, so the order of the blocks
                // decides where the parentheses and the ANDs land.
                StringBuilder condition = new StringBuilder();
                #region 关键字搜索
                // Keywords are skipped when null, empty or only whitespace, so a blank search adds
                // no text clause at all.
                if (!string.IsNullOrWhiteSpace(filter.KeyWords))
                {
                    // The keyword string first passes through ReplaceSqlInjectChar, then
                    // EscapeSqlLiteral doubles single quotes, and only then is it split on spaces.
                    // RemoveEmptyEntries drops the gaps left by repeated spaces, so "foo  bar"
                    // gives two words. Tabs and other whitespace are not split points.
                    var keyWords = EscapeSqlLiteral(StringExt.ReplaceSqlInjectChar(filter.KeyWords)).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    // Every word is tested against every selected field, and all the resulting
                    // LIKE clauses are joined with OR. With the words foo and bar and SearchRange
                    // Title|Author, the text becomes a.Subject LIKE '%foo%' OR b.Name LIKE '%foo%'
                    // OR a.Subject LIKE '%bar%' OR b.Name LIKE '%bar%', so a topic matches when
                    // any word hits any selected field.
                    foreach (var item in keyWords)
                    {
                        // SearchRange is tested bit by bit. A range with none of Title, Author or
                        // Content set adds nothing, even when words were given.
                        if ((filter.SearchRange & BbsTopicSearchRange.Title) != 0)
                        {
                            // Only the first clause produced by the loop lacks OR. The builder can
                            // only be empty here before anything has been appended, because no
                            // earlier block has run yet.
                            if (string.IsNullOrWhiteSpace(condition.ToString()))
                            {
                                condition.AppendFormat("a.Subject LIKE '%{0}%' ", item);
                            }
                            else
                            {
                                condition.AppendFormat("OR a.Subject LIKE '%{0}%' ", item);
                            }
                        }
                        // The clause names the aliases a and b, and the date clauses below name A.
                        // Whatever query receives this fragment must define those aliases.
                        if ((filter.SearchRange & BbsTopicSearchRange.Author) != 0)
                        {
                            if (string.IsNullOrWhiteSpace(condition.ToString()))
                            {
                                condition.AppendFormat("b.Name LIKE '%{0}%' ", item);
                            }
                            else
                            {
                                condition.AppendFormat("OR b.Name LIKE '%{0}%' ", item);
                            }
                        }
                        // Content matching searches a.Description, the topic body column that
                        // SelectCoTopicList also returns.
                        if ((filter.SearchRange & BbsTopicSearchRange.Content) != 0)
                        {
                            if (string.IsNullOrWhiteSpace(condition.ToString()))
                            {
                                condition.AppendFormat("a.Description LIKE '%{0}%' ", item);
                            }
                            else
                            {
                                condition.AppendFormat("OR a.Description LIKE '%{0}%' ", item);
                            }
                        }
                    }
                    // The OR group is wrapped in parentheses so that the AND clauses appended
                    // later apply to the whole group, not just to its last LIKE. AppendLine also
                    // adds a line break after the closing parenthesis. That break is what
                    // separates the group from the time-range clause, which starts with AND and no
                    // leading space.
                    if (condition.Length > 0)
                    {
                        condition.Insert(0, "(");
                        condition.AppendLine(")");
                    }
                }
                #endregion
                #region 时间范围
                // With a null SearchTimeRange, the lifted != against All would still be true, and
                // Convert.ToInt32 of the boxed null would give 0, adding "<= 0". HasValue is what
                // keeps a null range from adding any clause. Both null and All mean no age limit.
                if (filter.SearchTimeRange.HasValue
                    && filter.SearchTimeRange != BbsTopicSearchTimeRange.All)
                {
                    if (condition.Length > 0)
                    {
                        // The enum's integer value is used directly as a day count. DATEDIFF(DY,
                        // CreateDate, GETDATE()) counts calendar-day boundaries, so with a value
                        // of 7 a topic created seven days ago at any hour still matches, and one
                        // from eight days ago does not.
                        condition.AppendFormat("AND DATEDIFF(DY,A.[CreateDate],GETDATE()) <= {0}", Convert.ToInt32(filter.SearchTimeRange));
                    }
                    else
                    {
                        condition.AppendFormat("DATEDIFF(DY,A.[CreateDate],GETDATE()) <= {0}", Convert.ToInt32(filter.SearchTimeRange));
                    }
                }
                #endregion

                // Inside each of these three blocks the flag is already true, so the ternary
                // always emits 1; a false flag adds no clause, rather than requiring 0. Level is
                // the column TopicSetting writes for BbsTopicOperationType.Elite, so this keeps
                // topics marked through that operation.
                if (filter.OnlyEliteTopic)
                {
                    if (condition.Length > 0)
                    {
                        condition.AppendFormat(" AND a.Level={0}", filter.OnlyEliteTopic ? 1 : 0);
                    }
                    else
                    {
                        // With no earlier clause the text begins with a plain space. The single
                        // leading " AND " for the whole fragment is added once, after all blocks
                        // have run.
                        condition.AppendFormat(" a.Level={0}", filter.OnlyEliteTopic ? 1 : 0);
                    }
                }
                // Recognition is the column TopicSetting writes for
                // BbsTopicOperationType.Recommend.
                if (filter.OnlyRecognitionTopic)
                {
                    if (condition.Length > 0)
                    {
                        condition.AppendFormat(" AND a.Recognition={0}", filter.OnlyRecognitionTopic ? 1 : 0);
                    }
                    else
                    {
                        condition.AppendFormat(" a.Recognition={0}", filter.OnlyRecognitionTopic ? 1 : 0);
                    }
                }
                // Important is the column TopicSetting writes for BbsTopicOperationType.Important.
                if (filter.OnlyImportantTopic)
                {
                    if (condition.Length > 0)
                    {
                        condition.AppendFormat(" AND a.Important={0}", filter.OnlyImportantTopic ? 1 : 0);
                    }
                    else
                    {
                        condition.AppendFormat(" a.Important={0}", filter.OnlyImportantTopic ? 1 : 0);
                    }

                }
                #region 日期
                // The enum value is used as a signed day offset from today. The clause compares
                // the first ten characters of style-120 text, which is the yyyy-mm-dd date part,
                // of CreateDate and of GETDATE() shifted by that offset. A value of -1 would keep
                // only topics created yesterday, and 0 only today's. Values greater than Today
                // skip the clause.
                if (filter.ScheduledDate <= BbsSearchDateType.Today)
                {
                    if (condition.Length > 0)
                    {
                        condition.AppendFormat(" AND convert(varchar(10),A.[CreateDate],120)=convert(varchar(10),dateadd(dy,{0},getdate()),120)", Convert.ToInt32(filter.ScheduledDate));
                    }
                    else
                    {
                        condition.AppendFormat(" convert(varchar(10),A.[CreateDate],120)=convert(varchar(10),dateadd(dy,{0},getdate()),120)", Convert.ToInt32(filter.ScheduledDate));
                    }
                }
                #endregion

                // When any clause exists, the whole fragment gets one leading AND. @strSearch is
                // therefore either empty or starts with " AND ", never a bare condition.
                if (condition.Length > 0)
                {
                    condition.Insert(0, " AND ");
                }
                // The method applies no visibility rule itself; it only forwards employeeTypeID
                // and isAdmin to spCRM_BBSList together with the built condition.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_BBSList"))
                {
                    DbInstance.AddInParameter(dbCommand, "@chvEmployeeTypeID", DbType.String, employeeTypeID);
                    DbInstance.AddInParameter(dbCommand, "@bOperatorIsAdmin", DbType.Boolean, isAdmin);
                    DbInstance.AddInParameter(dbCommand, "@style", DbType.String, StringExt.ReplaceSqlInjectChar(filter.ColumnTypeID));
                    // The built condition travels as an ordinary string value, while the remaining
                    // arguments are typed parameters.
                    DbInstance.AddInParameter(dbCommand, "@strSearch", DbType.String, condition.ToString());
                    DbInstance.AddInParameter(dbCommand, "@sortField", DbType.String, StringExt.ReplaceSqlInjectChar(filter.SortField));
                    // PageIndex and PageSize are forwarded without any range check here.
                    DbInstance.AddInParameter(dbCommand, "@intPageNo", DbType.Int32, filter.PageIndex);
                    DbInstance.AddInParameter(dbCommand, "@intPageSize", DbType.Int32, filter.PageSize);
                    // Only the first result table is returned; any further result sets the
                    // procedure produces are dropped.
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                // CrmCustomException is caught first and rethrown with a bare throw, which keeps
                // its stack trace. Catch clauses are tried in order, so without this clause the
                // Exception handler below would log it and wrap it as a ProgramException.
                throw;
            }
            catch (DbException e)
            {
                // Database errors are logged with the full exception text under the
                // DATA_ACCESS_ERROR prefix. They are then replaced by a ProgramException that
                // carries only the message, so callers lose the inner exception and its stack; the
                // log is the only place those details remain.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                // Any other failure takes this path with the UNKNOWN_ERROR prefix, for example a
                // NullReferenceException from a null filter reaching filter.KeyWords.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 获取没有关联主题的主题列表
        /// </summary>
        /// <param name="objectType">关联对象</param>
        /// <param name="objectTypeId">关联对象ID</param>
        /// <param name="viewEmployeeTypeID">浏览者ID</param>
        /// <param name="filter">主题搜索条件</param>
        /// <returns>主题列表</returns>
        public DataTable SelectNoCoTopicList(CrmBizObjectType objectType, string objectTypeId
            , string viewEmployeeTypeID, BbsSearchFilter filter)
        {
            try
            {
                // The filter is changed in place: MinCreateTime and MaxCreateTime are replaced by
                // their ToMorning and ToLateNight results. The caller's BbsSearchFilter keeps the
                // adjusted times after the call, and passing the same filter again applies the
                // adjustment to the already adjusted values.
                if (filter.MinCreateTime.HasValue)
                {
                    filter.MinCreateTime = filter.MinCreateTime.Value.ToMorning();
                }

                if (filter.MaxCreateTime.HasValue)
                {
                    filter.MaxCreateTime = filter.MaxCreateTime.Value.ToLateNight();
                }
                // Unlike SelectTopicList, keywords and creator go to spCRM_GetBBSListForSelect as
                // plain parameters, not as built SQL text. A missing time bound is handed over as
                // null.
                using (DbCommand command = DbInstance.GetStoredProcCommand("spCRM_GetBBSListForSelect"))
                {
                    // The business object type is sent as its ToDBString text, the same form this
                    // class uses for the Object column in the subscription queries.
                    DbInstance.AddInParameter(command, "@CoObjectType", DbType.String, objectType.ToDBString());
                    DbInstance.AddInParameter(command, "@CoObjectTypeID", DbType.String, objectTypeId);
                    DbInstance.AddInParameter(command, "@ViewEmployeeTypeID", DbType.String, viewEmployeeTypeID);
                    DbInstance.AddInParameter(command, "@Keyowrds", DbType.String, filter.KeyWords);
                    DbInstance.AddInParameter(command, "@CreatorTypeID", DbType.String, filter.CreatorTypeID);
                    DbInstance.AddInParameter(command, "@MinCreateTime", DbType.DateTime, filter.MinCreateTime);
                    DbInstance.AddInParameter(command, "@MaxCreateTime", DbType.DateTime, filter.MaxCreateTime);

                    return DbInstance.ExecuteDataSet(command).Tables[0];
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
        /// (带分页且总数有效)分页显示主题
        /// </summary>
        /// <param name="pageIndex">页码(从1开始)</param>
        /// <param name="pageSize">每页大小</param>
        /// <param name="totalCount">正式的总数</param>
        /// <returns>当前页数据</returns>
        public DataTable SelectTopicList(Int32 pageIndex, Int32 pageSize, out long totalCount)
        {
            try
            {
                // Paging values go to spCRM_BBSAllList without validation.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_BBSAllList"))
                {
                    DbInstance.AddInParameter(dbCommand, "@PageIndex", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(dbCommand, "@PageSize", DbType.Int32, pageSize);
                    // The output parameter is declared as Int64 with size 8, so it can carry a
                    // count beyond the Int32 range; Convert.ToInt64 reads it back.
                    DbInstance.AddOutParameter(dbCommand, "@RowCount", DbType.Int64, 8);

                    var dataTable = DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    // The output value is read only after ExecuteDataSet has consumed every result
                    // set, because ADO.NET fills output parameters once the reader is closed. If
                    // the procedure leaves it as DBNull, Convert.ToInt64 throws, and the call ends
                    // in a ProgramException.
                    totalCount = Convert.ToInt64(DbInstance.GetParameterValue(dbCommand, "@RowCount"));
                    return dataTable;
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
        /// 获取主题的相关消息(附件数，今日回复数等)
        /// </summary>
        /// <param name="typeIds">主题的ID列表，如：ID1,ID2,ID3</param>
        /// <param name="employeeID">浏览主题的人员ID</param>
        /// <returns>主题信息</returns>
        public DataTable SelectTopicRelationInfo(string typeIds, string employeeID)
        {
            // Produces one row per value that dbo.f_split returns from the comma list, with the
            // split column a renamed to TypeID. For each ID, dbo.fun_JudgeRead gives IsRead for
            // @EmployeeID, and AnnexCount counts CRM_UploadFile rows under CoObject 'BBS'.
            // TodayReplayCount counts CRM_BBS rows whose parenttypeid is that ID and whose
            // createdate is on today's date, since DATEDIFF(dd, ...) is 0 only within the same
            // calendar day.
            var sql = @"
                select 
	                a.a AS TypeID,
	                IsRead = dbo.fun_JudgeRead('BBS',a.a,@EmployeeID),
	                [AnnexCount] = (select count(0) from CRM_UploadFile where CoObject='BBS' and CoObjectTypeID=a.a),
	                [TodayReplayCount] = (select count(0) from CRM_BBS where parenttypeid=a.a and DATEDIFF(dd,getdate(),createdate)=0)
                from 
	                dbo.f_split(@TypeIds,',') AS a
            ";
            // This method has no try/catch, so database errors reach the caller as raw exceptions,
            // not as logged ProgramException instances.
            using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
            {
                DbInstance.AddInParameter(dbCommand, "@EmployeeID", DbType.String, employeeID);
                DbInstance.AddInParameter(dbCommand, "@TypeIds", DbType.String, typeIds);
                return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
            }
        }

        #region Manage主题动作

        /// <summary>
        /// 删除主题
        /// </summary>
        /// <param name="typeId">主题ID</param>
        public void DeleteTopic(string typeId)
        {
            try
            {
                // Deletion is left entirely to spCRM_BBSRemove. No return code or row count is
                // read, so nothing in this method reports whether a topic was found.
                using (var dbCommand = DbInstance.GetStoredProcCommand("spCRM_BBSRemove"))
                {
                    DbInstance.AddInParameter(dbCommand, "ArticleTypeID", DbType.String, StringExt.ReplaceSqlInjectChar(typeId));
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

        #region 订阅


        ///<summary>
        /// 获取订阅列表
        /// </summary>
        /// <param name="articleTypeId">订阅主题id</param>
        /// <returns>订阅列表</returns>
        public DataTable SelectSubscribeList(string articleTypeId)
        {

            try
            {
                // Returns only the current user's subscription rows for this topic, so an empty
                // table means that user is not subscribed. The Object value is the text of
                // CrmBizObjectType.Bbs.ToDBString(), placed in the SQL as a quoted literal. It has
                // to match what InsertSubscribe writes and DeleteSubscribe deletes.
                string sql = @"SELECT * FROM CRM_BbsSubscribe WHERE [CreatorTypeID] = @CreatorTypeID AND [Object] = '" + CrmBizObjectType.Bbs.ToDBString() + @"' AND [ObjectTypeID] = @ObjectTypeID";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    // CurrentUserInfo.TypeID decides the subscriber, so this method cannot list
                    // another user's subscriptions.
                    DbInstance.AddInParameter(dbCommand, "@CreatorTypeID", DbType.String, CurrentUserInfo.TypeID);
                    DbInstance.AddInParameter(dbCommand, "@ObjectTypeID", DbType.String, StringExt.ReplaceSqlInjectChar(articleTypeId));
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
        /// 订阅数量
        /// </summary>
        /// <param name="typeId">主题编号</param>
        /// <returns>订阅数量</returns>
        public int SelectSubscribeCount(string typeId)
        {
            try
            {
                // The WHERE clause filters only on Object and ObjectTypeID, so the count covers
                // every user's subscription to the topic, not just the current user's. COUNT
                // returns 0, not null, when nothing matches, so Convert.ToInt32 always receives a
                // number.
                string sql = @"SELECT COUNT(0) FROM CRM_BbsSubscribe WHERE [Object] = '" + CrmBizObjectType.Bbs.ToDBString() + @"' AND [ObjectTypeID] = @ObjectTypeID";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "@CreatorTypeID", DbType.String, CurrentUserInfo.TypeID);
                    DbInstance.AddInParameter(dbCommand, "@ObjectTypeID", DbType.String, StringExt.ReplaceSqlInjectChar(typeId));
                    return Convert.ToInt32(DbInstance.ExecuteScalar(dbCommand));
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

        #endregion

        #region 主题关联协同

        /// <summary>
        /// 根据协同获取相应的主题列表
        /// </summary>
        /// <param name="mainObject">主对象</param>
        /// <param name="mainObjectTypeId">主对象Id</param>
        /// <returns>主题列表</returns>
        public DataTable SelectCoTopicList(CrmBizObjectType mainObject, string mainObjectTypeId)
        {
            try
            {
                // Returns board rows with DataType 1 or 10 that CRM_CoObject links, as ObjectA
                // 'bbs', to the given main object. LEFT JOINs keep a topic even when its creator,
                // column, right row or attachments are missing. ISNULL then supplies placeholder
                // names, a zero CountUF and a default Right string, and IsVisit and IsDisableEdit
                // fall back to 0. Attachment counts come from one grouped pass over CRM_UploadFile
                // with CoObject 'Bbs', joined on TypeID.
                var sql = @"SELECT  a.[CreatorTypeID] ,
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
                                        [Right] = ISNULL(d.[Right], '000000000000000') ,
                                        c.[IsNewArticle] ,
                                        ISNULL(e.[CountUF], 0) AS [CountUF] ,
                                        a.[descriptionlen]
                                FROM    [CRM_BBS] AS a
                                        LEFT JOIN [CRM_Employee] AS b ON a.[CreatorTypeID] = b.[TypeID]
                                        LEFT JOIN [CRM_BbsColumn] AS c ON a.[Style] = c.[TypeID]
                                        LEFT JOIN FunCRM_GetEmployeeBBSRigth(@ViewEmployeeTypeId) AS d ON d.[ColumnTypeID] = a.[Style]
                                        LEFT JOIN ( SELECT  CoObjectTypeID ,
                                                            COUNT([ID]) AS CountUF
                                                    FROM    [CRM_UploadFile]
                                                    WHERE   CoObject = 'Bbs'
                                                    GROUP BY CoObjectTypeID
                                                    ) AS e ON a.[TypeID] = e.[CoObjectTypeID]
                                WHERE   ( a.[DataType] = 1
                                            OR a.[DataType] = 10
                                        )
                                        AND EXISTS ( SELECT ID
                                                        FROM   CRM_CoObject
                                                        WHERE  ObjectA = 'bbs'
                                                            AND ObjectB = @ObjectB
                                                            AND ObjectBTypeID = @ObjectBTypeID
                                                            AND ObjectATypeID = A.TypeID ) ";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    // The viewer for FunCRM_GetEmployeeBBSRigth is always the current user, not a
                    // parameter, so the Right column reflects whoever is logged in.
                    DbInstance.AddInParameter(dbCommand, "@ViewEmployeeTypeId", DbType.String, CurrentUserInfo.TypeID);
                    // mainObject is bound as its ToDBString text to match the ObjectB column of
                    // CRM_CoObject.
                    DbInstance.AddInParameter(dbCommand, "@ObjectB", DbType.String, mainObject.ToDBString());
                    DbInstance.AddInParameter(dbCommand, "@ObjectBTypeID", DbType.String, mainObjectTypeId);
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

        #endregion

        /// <summary>
        /// 新增订阅
        /// </summary>
        /// <param name="articleTypeId">插入ID</param>
        public void InsertSubscribe(string articleTypeId)
        {

            try
            {
                // Each call adds a subscription row for the current user, with ExpiringDate six
                // months after now. Nothing checks for an existing row first, so a second call for
                // the same topic adds another row unless a constraint on CRM_BbsSubscribe rejects
                // it. SelectSubscribeCount would then count that user twice.
                var sql = @"
                    INSERT INTO CRM_BbsSubscribe 
	                    ([CreatorTypeID], [Object], [ObjectTypeID], [ExpiringDate], [CreateDate])
                    VALUES
	                    (@CreatorTypeID, '" + CrmBizObjectType.Bbs.ToDBString() + @"', @ArticleTypeID, DATEADD(Month,6,GETDATE()), GETDATE())
                    ";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    // The ID is bound as @ArticleTypeID and stored in ObjectTypeID, the column
                    // that SelectSubscribeList and DeleteSubscribe filter on.
                    DbInstance.AddInParameter(dbCommand, "@CreatorTypeID", DbType.String, CurrentUserInfo.TypeID);
                    DbInstance.AddInParameter(dbCommand, "@ArticleTypeID", DbType.String, StringExt.ReplaceSqlInjectChar(articleTypeId));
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
        /// 取消订阅
        /// </summary>
        /// <param name="articleTypeId">订阅id</param>
        public void DeleteSubscribe(string articleTypeId)
        {

            try
            {
                // Removes every matching row for the current user and topic, so duplicate rows
                // from repeated InsertSubscribe calls are removed together; other users'
                // subscriptions stay.
                string sql = @"DELETE FROM CRM_BbsSubscribe WHERE [ObjectTypeID] = @ArticleTypeId AND [CreatorTypeID] = @CreatorTypeID AND [Object] = '" + CrmBizObjectType.Bbs.ToDBString() + @"'";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "@CreatorTypeID", DbType.String, CurrentUserInfo.TypeID);
                    DbInstance.AddInParameter(dbCommand, "@ArticleTypeID", DbType.String, StringExt.ReplaceSqlInjectChar(articleTypeId));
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
        /// 主题操作
        /// </summary>
        /// <param name="typeId">主题编号</param>
        /// <param name="isOp">操作类型布尔型</param>
        /// <param name="type">操作类型</param>
        public void TopicSetting(string typeId, bool isOp, BbsTopicOperationType type)
        {
            try
            {
                var op = string.Empty;
                // The operation only chooses which CRM_BBS column receives the @IsOp bit. Level,
                // Recognition and Important are the columns SelectTopicList tests for 1, so
                // setting isOp true through Elite, Recommend or Important is what makes a topic
                // pass the matching Only filter.
                switch (type)
                {
                    case BbsTopicOperationType.Setting:
                        op = "UPDATE CRM_BBS SET SortOrder = @IsOp WHERE TypeID = @TypeID";
                        break;
                    case BbsTopicOperationType.Elite:
                        op = "UPDATE CRM_BBS SET Level = @IsOp WHERE TypeID = @TypeID";
                        break;
                    case BbsTopicOperationType.Recommend:
                        op = "UPDATE CRM_BBS SET Recognition = @IsOp WHERE TypeID = @TypeID";
                        break;
                    case BbsTopicOperationType.Important:
                        op = "UPDATE CRM_BBS SET Important = @IsOp WHERE TypeID = @TypeID";
                        break;
                    // FinishSetting writes IsVisit and LockSetting writes IsDisableEdit; these are
                    // the two columns SelectCoTopicList reads with a 0 fallback.
                    // TopicFinishSetting writes IsFinish, which Insert also sets when a topic is
                    // created.
                    case BbsTopicOperationType.FinishSetting:
                        op = "UPDATE CRM_BBS SET IsVisit = @IsOp WHERE TypeID = @TypeID";
                        break;
                    case BbsTopicOperationType.LockSetting:
                        op = "UPDATE CRM_BBS SET IsDisableEdit = @IsOp WHERE TypeID = @TypeID";
                        break;
                    case BbsTopicOperationType.TopicFinishSetting:
                        op = "UPDATE CRM_BBS SET IsFinish = @IsOp WHERE TypeID = @TypeID";
                        break;
                }
                // An operation value without a case leaves op empty; then no command runs and no
                // error is raised.
                if (!string.IsNullOrEmpty(op))
                {
                    using (DbCommand db = DbInstance.GetSqlStringCommand(op))
                    {
                        DbInstance.AddInParameter(db, "@TypeID", DbType.String, StringExt.ReplaceSqlInjectChar(typeId));
                        // isOp is bound as a Boolean, so true arrives in the column as 1 and false
                        // as 0.
                        DbInstance.AddInParameter(db, "@IsOp", DbType.Boolean, isOp);
                        DbInstance.ExecuteNonQuery(db);
                    }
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
        #endregion

        #region 新增/编辑 主题动作
        /// <summary>
        /// 插入主题
        /// </summary>
        /// <param name="newInfo">主题信息</param>
        /// <returns>结果码</returns>
        public int Insert(BbsTopicInfo newInfo)
        {
            try
            {
                using (var dbCommand = DbInstance.GetStoredProcCommand("spCRM_BBSAdd"))
                {
                    // No field is validated in this method; every value from newInfo, including
                    // nulls, is forwarded as it is.
                    DbInstance.AddInParameter(dbCommand, "@chvSerialNumber", DbType.String, newInfo.SerialNumber);
                    DbInstance.AddInParameter(dbCommand, "@chvCreatorTypeID", DbType.String, newInfo.CreatorTypeId);
                    DbInstance.AddInParameter(dbCommand, "@chvStatus", DbType.String, newInfo.Status);
                    DbInstance.AddInParameter(dbCommand, "@chvStyle", DbType.String, newInfo.ColumnTypeID);
                    DbInstance.AddInParameter(dbCommand, "@chvSubject", DbType.String, newInfo.Subject);
                    DbInstance.AddInParameter(dbCommand, "@chvDescription", DbType.String, newInfo.Description);
                    DbInstance.AddInParameter(dbCommand, "@chvOrderOfSign", DbType.String, newInfo.OrderOfSign);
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
                    DbInstance.AddInParameter(dbCommand, "@intIsFinish", DbType.Boolean, newInfo.IsFinish);
                    DbInstance.AddInParameter(dbCommand, "@FormId", DbType.Int32, newInfo.FormId);
                    // The new topic's ID comes back through this output parameter, sized for up to
                    // 30 characters.
                    DbInstance.AddOutParameter(dbCommand, "@chvTypeID", DbType.String, 30);
                    // The procedure's RETURN value is captured under the name @Error;
                    // ParameterDirection.ReturnValue is how ADO.NET exposes it.
                    DbInstance.AddParameter(dbCommand, "@Error", DbType.Int32, ParameterDirection.ReturnValue, string.Empty, DataRowVersion.Original, null);
                    DbInstance.ExecuteNonQuery(dbCommand);
                    // Only a code of 0 counts as success, and only then is the generated ID copied
                    // onto newInfo.TypeID. Any other code is returned unchanged and leaves
                    // newInfo.TypeID as it was, so callers must check the result before using the
                    // ID.
                    var outValueObj = Convert.ToInt32(DbInstance.GetParameterValue(dbCommand, "@Error"));
                    if (outValueObj == 0)
                    {
                        // GetParameterValue returns an object, and ToString turns it into the
                        // topic ID string that Update and the ID-based methods below take as their
                        // key.
                        newInfo.TypeID = DbInstance.GetParameterValue(dbCommand, "@chvTypeID").ToString();
                    }
                    return outValueObj;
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
        /// 编辑主题
        /// </summary>
        /// <param name="newInfo">主题信息</param>
        public void Update(BbsTopicInfo newInfo)
        {
            try
            {
                using (var dbCommand = DbInstance.GetStoredProcCommand("spCRM_BBSEdit"))
                {
                    // The topic is identified by newInfo.TypeID, which Insert fills on success.
                    // CreatorTypeId, IsFinish and FormId are not among the parameters sent here.
                    DbInstance.AddInParameter(dbCommand, "@chvTypeID", DbType.String, newInfo.TypeID);
                    DbInstance.AddInParameter(dbCommand, "@chvSerialNumber", DbType.String, newInfo.SerialNumber);
                    DbInstance.AddInParameter(dbCommand, "@chvStatus", DbType.String, newInfo.Status);
                    DbInstance.AddInParameter(dbCommand, "@chvStyle", DbType.String, newInfo.ColumnTypeID);
                    DbInstance.AddInParameter(dbCommand, "@chvSubject", DbType.String, newInfo.Subject);
                    DbInstance.AddInParameter(dbCommand, "@chvDescription", DbType.String, newInfo.Description);
                    DbInstance.AddInParameter(dbCommand, "@chvOrderOfSign", DbType.String, newInfo.OrderOfSign);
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
                    // No return value or row count is read, so an ID that matches nothing goes
                    // unreported by this method.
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

        #endregion

        #region 主题明细
        /// <summary>
        /// 指定主题明细(带回复信息)
        /// </summary>
        /// <param name="topicTypeId">主题ID</param>
        /// <param name="TotalCount">回复总数</param>
        /// <param name="onlyIncludeMainTopic">是否只获取主帖</param>
        /// <param name="pageIndex">回复的分页码</param>
        /// <param name="pageSize">回复分页大小</param>
        /// <returns>主题信息</returns>
        public DataTable SelectTopicInfo(string topicTypeId, out int TotalCount, bool onlyIncludeMainTopic = false, int pageIndex = 1, int pageSize = 20)
        {
            try
            {
                // The paging arguments are forwarded unchanged; with the defaults, page 1 with a
                // size of 20 is requested.
                using (var dbCommand = DbInstance.GetStoredProcCommand("spCRM_BBSDetail"))
                {
                    DbInstance.AddInParameter(dbCommand, "onlyIncludeMainTopic", DbType.Boolean, onlyIncludeMainTopic);
                    DbInstance.AddInParameter(dbCommand, "pageIndex", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(dbCommand, "pageSize", DbType.Int32, pageSize);
                    DbInstance.AddInParameter(dbCommand, "strTypeID", DbType.String, topicTypeId);
                    DbInstance.AddOutParameter(dbCommand, "TotalCount", DbType.Int32, 0);
                    // TotalCount is read after ExecuteDataSet for the same reason as in the paged
                    // SelectTopicList: output values arrive only after all result sets have been
                    // read.
                    var dataTable = DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    TotalCount = Convert.ToInt32(DbInstance.GetParameterValue(dbCommand, "@TotalCount"));
                    return dataTable;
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
        #endregion

        #region 其他关于主题的操作,增删改查什么的

        /// <summary>
        /// 回复后更新主题的回复数
        /// </summary>
        /// <param name="columnTypeID">主题分类ID</param>
        /// <param name="typeID">主题ID</param>
        public void UpdateReplayCount(string columnTypeID, string typeID)
        {
            // The increment happens inside the UPDATE, so no value is read back into the
            // application first. The row changes only when both the column ID and the topic ID
            // match, so a wrong column ID leaves the count as it was. Like UpdateClickCount, this
            // method has no try/catch and lets database exceptions through untouched.
            using (var dbCommand = DbInstance.GetSqlStringCommand("update CRM_BBS set ReplyNumber=ReplyNumber+1 where Style=@Style and TypeID=@TypeID"))
            {
                DbInstance.AddInParameter(dbCommand, "Style", DbType.String, StringExt.ReplaceSqlInjectChar(columnTypeID));
                DbInstance.AddInParameter(dbCommand, "TypeID", DbType.String, StringExt.ReplaceSqlInjectChar(typeID));
                DbInstance.ExecuteNonQuery(dbCommand);
            }
        }

        /// <summary>
        /// 查看后更新主题的浏览数
        /// </summary>
        /// <param name="typeID">主题的ID</param>
        public void UpdateClickCount(string typeID)
        {
            // Adds one to ClickNumber on every call, so repeated views by the same person are each
            // counted.
            using (var dbCommand = DbInstance.GetSqlStringCommand("update CRM_BBS set ClickNumber=ClickNumber+1 where TypeID=@TypeID"))
            {
                DbInstance.AddInParameter(dbCommand, "TypeID", DbType.String, StringExt.ReplaceSqlInjectChar(typeID));
                DbInstance.ExecuteNonQuery(dbCommand);
            }
        }

        /// <summary>
        /// 发帖或回复之后执行的动作(例如加入订阅，发送邮件信息等等)
        /// </summary>
        /// <param name="newInfo">发布之后的信息</param>
        public void UpdateAfterAddTopic(BbsOpAfter newInfo)
        {
            try
            {
                // The acting employee's ID and name come from CurrentUserInfo, not from newInfo,
                // so this must run where the current user is the poster of the topic or reply
                // being processed.
                using (var dbCommand = DbInstance.GetStoredProcCommand("spCRM_BBSAddAfterExe"))
                {
                    // newInfo.TypeID is the ID of the row just written, such as the one Insert
                    // copied back.
                    DbInstance.AddInParameter(dbCommand, "@chvBBSTypeID", DbType.String, newInfo.TypeID);
                    DbInstance.AddInParameter(dbCommand, "@EmployeeTypeID", DbType.String, CurrentUserInfo.TypeID);
                    // The Subscribe flag is converted to 0 or 1 before it is bound.
                    DbInstance.AddInParameter(dbCommand, "@Subscribe", DbType.Boolean, Convert.ToInt32(newInfo.Subscribe));
                    DbInstance.AddInParameter(dbCommand, "@nDataType", DbType.Int32, newInfo.DataType);
                    DbInstance.AddInParameter(dbCommand, "@ParentTypeID", DbType.String, newInfo.ParentTypeID);
                    // The experience values for replying and for adding are taken from newInfo as
                    // given; this method does not compute them.
                    DbInstance.AddInParameter(dbCommand, "@BBS_REPLY_EXP", DbType.Int32, newInfo.BBS_REPLY_EXP);
                    DbInstance.AddInParameter(dbCommand, "@BBS_ADD_EXP", DbType.Int32, newInfo.BBS_ADD_EXP);
                    DbInstance.AddInParameter(dbCommand, "@ColumnTypeID", DbType.String, newInfo.ColumnTypeID);
                    DbInstance.AddInParameter(dbCommand, "@EmployeeName", DbType.String, CurrentUserInfo.Name);
                    DbInstance.AddInParameter(dbCommand, "@Subject", DbType.String, newInfo.Subject);
                    DbInstance.AddInParameter(dbCommand, "@SelMes", DbType.Int32, newInfo.SelMes);
                    DbInstance.AddInParameter(dbCommand, "@SelDepartment", DbType.String, newInfo.SelDepartment);
                    DbInstance.AddInParameter(dbCommand, "@GroupID", DbType.String, newInfo.GroupID);
                    DbInstance.AddInParameter(dbCommand, "@ReceiveTypeID", DbType.String, newInfo.ReceiveTypeID);
                    DbInstance.AddInParameter(dbCommand, "@ParentSubjec", DbType.String, newInfo.ParentSubject);
                    DbInstance.AddInParameter(dbCommand, "@DescriptionLeft", DbType.String, newInfo.DescriptionLeft);
                    DbInstance.AddInParameter(dbCommand, "@isSendReply", DbType.Boolean, newInfo.IsSendReply);
                    DbInstance.AddInParameter(dbCommand, "@isSendAdmin", DbType.Boolean, newInfo.IsSendPost);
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
        #endregion


        /// <summary>
        /// 设置星级
        /// </summary>
        /// <param name="topicId">主题ID</param>
        /// <param name="starNum">星级数量</param>
        public void SetStarLevel(string topicId, float starNum)
        {
            try
            {
                // starNum is written as-is to Rate with no range check. Widening a float to double
                // is exact, so the stored number is the one the caller passed.
                var sql = @"UPDATE 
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

        #region 主题投票

        /// <summary>
        /// 获取主题投票信息
        /// </summary>
        /// <param name="topicId">主题Id</param>
        /// <returns>主题投票信息</returns>
        public DataSet SelectTopicVotoInfo(string topicId)
        {
            try
            {
                // The batch yields three result sets, because the DECLARE and the assigning SELECT
                // return none. Tables[0] holds every CRM_BbsVote row of the article, Tables[1] the
                // number of detail rows for the vote, and Tables[2] how many of those have a
                // non-empty Result. @VoteID may come from any option row, since InsertVoteInfo
                // gives all options of a vote the same TypeID. With no vote, @VoteID stays NULL,
                // VoteID = NULL matches nothing, and both counts are 0.
                var sql = @"
                    declare @VoteID int;
                    select top 1 @VoteID=TypeID from CRM_BbsVote where ArticleID=@ArticleID;
                    select * from CRM_BbsVote where ArticleID=@ArticleID;
                    select count(0) AS NUM from CRM_BBSVoteDetail where VoteID=@VoteID;
                    select count(0) AS NUM from CRM_BBSVoteDetail where Result IS NOT NULL AND Result<>'' And VoteID=@VoteID";
                using (var dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    // Only @ArticleID is bound; two statements of the batch refer to it.
                    DbInstance.AddInParameter(dbCommand, "ArticleID", DbType.String, topicId);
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
        /// 确定是否添加投票记录并查看投票权限
        /// </summary>
        /// <param name="topicId">主题的Id</param>
        /// <param name="employeeId">职员的Id</param>
        /// <param name="hasVoteRight">是否有投票权限</param>
        /// <returns>0：无投票权限；1；id的值为"vw_BBSVoteList"视图的OwnerTypeID字段；2：默认存入值
        /// </returns>
        public int IsExistVoteRecordAndHasVoteRight(string topicId, string employeeId, ref bool hasVoteRight)
        {
            try
            {
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_IsCanVote"))
                {
                    DbInstance.AddInParameter(dbCommand, "EmployeeTypeID", DbType.String, employeeId);
                    DbInstance.AddInParameter(dbCommand, "ArticleID", DbType.String, topicId);
                    DbInstance.AddOutParameter(dbCommand, "HasVoteRight", DbType.Boolean, 0);

                    // ExecuteScalar takes the first column of the first row; if the procedure
                    // returns no row, the value is null and Convert.ToInt32 gives 0. HasVoteRight
                    // is read after ExecuteScalar has closed its reader. Only the value 1 sets
                    // hasVoteRight to true, and whatever the caller passed in is overwritten
                    // whenever the call succeeds.
                    var result = Convert.ToInt32(DbInstance.ExecuteScalar(dbCommand));
                    hasVoteRight = Convert.ToInt32(DbInstance.GetParameterValue(dbCommand, "@HasVoteRight")) == 1;

                    return result;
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
        /// 发表投票信息
        /// </summary>
        /// <param name="votoInfo">投票信息</param>
        public void InsertVoteInfo(BbsVotoInfo votoInfo)
        {
            var sql = new StringBuilder(512);
            try
            {

                // The new vote ID is the largest existing TypeID plus one: with a highest TypeID
                // of 41 the vote gets 42. With an empty table @TypeID stays NULL and ISNULL turns
                // it into 0. The grouping and row count do not change the chosen value; only the
                // first TypeID in descending order is used.
                sql.Append(@"
                    declare @TypeID int;
                    select @TypeID=A.TypeID+1 from (select TOP 1 TypeID,count(0) AS [ROWCOUNT] from CRM_BbsVote GROUP BY TypeID Order BY TypeID DESC) AS A;
                    select @TypeID=ISNULL(@TypeID,0);
                ");

                // One INSERT is appended per option, all sharing @TypeID, which groups the options
                // of one vote for SelectTopicVotoInfo and UpdateVoteResult. Result starts at 0,
                // ViewControl is '2' when others may view results and '0' otherwise, and
                // AccessPerVoteNumber is written into the text as a number. If VoteOptions is
                // empty, no option rows are written, yet the detail rows below are still inserted.
                foreach (var item in votoInfo.VoteOptions)
                {
                    sql.Append(@"INSERT INTO [CRM_BbsVote] ([TypeID] ,[ArticleID] ,[Content] ,[Result] ,[ViewControl] ,[AccessPerVoteNum]) ");
                    sql.AppendLine(@"VALUES (@TypeID ,@ArticleID ,'" + item.Content.ReplaceSqlInjectChar() + "' ,0 ,"
                                   + (votoInfo.AllowViewVoteResultForOtherMan ? "2" : "0")
                                   + @" ," + votoInfo.AccessPerVoteNumber + ");");
                }

                // Adds one detail row with an empty Result for each CRM_Employee whose TypeID is
                // in the list; SelectResult later returns these empty rows as voters still
                // pending. Replacing commas turns "E1,E2" into E1','E2, which inside IN('...')
                // reads IN('E1','E2'). IDs not found in CRM_Employee simply produce no row.
                sql.AppendLine(@"
                    insert into 
	                    CRM_BBSVoteDetail ([VoteID],[EmployeeTypeID],[Result]) 
                    select 
	                    @TypeID AS [VoteID],CRM_Employee.TypeID AS [EmployeeTypeID],'' AS [Result]
                    from 
	                    CRM_Employee 
                    where TypeID in('" + votoInfo.VotoEmployeeTypeID.ReplaceSqlInjectChar().Replace(",", "','") + "');");

                // The whole batch runs as one command with only @ArticleID bound. @TypeID is a
                // variable inside the batch, so every statement sees the same value.
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql.ToString()))
                {
                    DbInstance.AddInParameter(dbCommand, "ArticleID", DbType.String, votoInfo.ArticleID);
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
        /// 修改允许小组成员查看投票信息
        /// </summary>
        /// <param name="AllowViewVoteResultForOtherMan">允许小组成员查看投票信息</param>
        /// <param name="articleID">文章ID</param>
        public void UpdateAllowViewVoteResultForOtherMan(bool AllowViewVoteResultForOtherMan, string articleID)
        {
            try
            {
                // Updates ViewControl on every option row of the article, using the same '2' or
                // '0' mapping that InsertVoteInfo writes.
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(@"Update CRM_BbsVote set ViewControl=@ViewControl where ArticleID=@ArticleID"))
                {
                    DbInstance.AddInParameter(dbCommand, "ViewControl", DbType.String, (AllowViewVoteResultForOtherMan ? "2" : "0"));
                    DbInstance.AddInParameter(dbCommand, "ArticleID", DbType.String, articleID);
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
        /// 修改投票结果
        /// </summary>
        /// <param name="VoteId">投票ID</param>
        /// <param name="lst">结果集</param>
        /// <param name="employeeId">职员ID</param>
        public void UpdateVoteResult(int VoteId, List<int> lst, string employeeId)
        {
            try
            {
                // The chosen option IDs become one comma list that is used twice. With lst [3, 5]
                // the text is "3,5": the CRM_BbsVote rows with ID 3 and 5 get Result increased by
                // one, and the voter's detail row gets Result '3,5', so SelectResult no longer
                // lists it. An empty list yields "in()", which SQL Server rejects, so the call
                // ends in a ProgramException.
                string strWhere = string.Join(",", lst);
                var sql = @"
                    update CRM_BbsVote set Result=Result+1 where ID in(" + strWhere + @");
                    update CRM_BBSVoteDetail set Result='" + strWhere + @"' where VoteID=@VoteID and EmployeeTypeID=@EmployeeTypeID;
                ";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    // The detail row is found by VoteID, the shared vote TypeID, while options are
                    // matched by their own ID column, so VoteId and the IDs in lst are different
                    // kinds of key.
                    DbInstance.AddInParameter(dbCommand, "VoteID", DbType.Int32, VoteId);
                    DbInstance.AddInParameter(dbCommand, "EmployeeTypeID", DbType.String, employeeId);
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
        /// 获取尚未投票的投票明细
        /// </summary>
        /// <param name="voteId">投票ID</param>
        /// <returns>入库结果集</returns>
        public DataTable SelectResult(int voteId)
        {
            // Rows whose Result equals '' are voters who have not voted yet; InsertVoteInfo
            // creates them that way and UpdateVoteResult fills in Result. The table holds one row
            // per pending voter, so its row count is the number still to vote.
            string sql = @"SELECT voteId FROM CRM_BBSVoteDetail WHERE VoteID =@voteId AND Result = ''";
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
        /// 根据voteId获取BBS表主题信息
        /// </summary>
        /// <param name="voteId">投票Id</param>
        /// <returns>主题信息以及发表者名称</returns>
        public DataTable selectBBSByVoteId(int voteId)
        {
            // Returns at most one row: every CRM_BBS column of the topic the vote belongs to, plus
            // the author's name as CreatorName. The joins lead from the vote options' ArticleID to
            // the topic, and from the topic's CreatorTypeID to crm_employee.
            string sql = @"select  top 1 c.*, d.name AS CreatorName  from CRM_BBSVoteDetail a right join CRM_BBSVote b on a.VoteID=b.typeId  left join CRM_BBS c on b.ArticleID=c.typeID  left join crm_employee d on c.CreatorTypeID=d.TypeID where voteId=@voteId";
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
        #endregion


        /// <summary>
        /// 被回复用户ID列表
        /// </summary>
        /// <param name="TypeID">主题编号</param>
        /// <param name="curuserTypeID">当前用户</param>
        /// <param name="AuthorTypeID">发表者编号</param>
        /// <returns>职员列表</returns>
        public DataTable SelectReply(string TypeID, string curuserTypeID, string AuthorTypeID)
        {
            // Lists each distinct employee who wrote a row with DataType 2 or 20 under this parent
            // topic. Both the current user and the topic author are left out, even if they
            // replied.
            string sql = @"SELECT distinct CreatorTypeID FROM [CRM_BBS] WHERE ([DataType]=2 OR [DataType]=20) AND [ParentTypeID]=@TypeID AND [CreatorTypeID]<>@EmployeeTypeID AND [CreatorTypeID]<>@CreatorTypeID";
            try
            {
                using (var dbCommand = DbInstance.GetSqlStringCommand(sql))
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



        #region 精华帖，最新帖，推荐帖查询

        /// <summary> 
        /// 精华帖列表
        /// </summary>
        /// <param name="employeeTypeID">职员的ID</param>
        /// <param name="day">在此天数以内发布的帖子</param>
        /// <param name="columuStyleID">帖子分类，-1包含所有分类</param>
        /// <param name="isAdmin">是否为管理员</param>
        /// <returns>精华帖列表Datatable</returns>
        public DataTable SelectImportantTopicList(string employeeTypeID, int day, int columuStyleID, bool isAdmin)
        {
            try
            {
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_BBSListNew5"))
                {
                    // Of the three list methods in this region, only this one forwards an admin
                    // flag; the others send just the employee, day count and column.
                    DbInstance.AddInParameter(dbCommand, "szEmployeeTypeID", DbType.String, employeeTypeID);
                    DbInstance.AddInParameter(dbCommand, "nDay", DbType.Int32, day);
                    DbInstance.AddInParameter(dbCommand, "nColumnStyleID", DbType.Int32, columuStyleID);
                    DbInstance.AddInParameter(dbCommand, "OperatorIsAdmin", DbType.Boolean, isAdmin);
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
        /// 最新帖列表
        /// </summary>
        /// <param name="employeeTypeID">职员的ID</param>
        /// <param name="day">在此天数以内发布的帖子</param>
        /// <param name="columnStyleID">帖子分类，-1包含所有分类</param>
        /// <returns>最新帖列表Datatable</returns>
        public DataTable SelectNewTopicList(string employeeTypeID, int day, int columnStyleID)
        {
            try
            {
                // Same shape as SelectImportantTopicList, but it calls spCRM_BBSListNew2 and
                // passes no admin flag.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_BBSListNew2"))
                {
                    DbInstance.AddInParameter(dbCommand, "szEmployeeTypeID", DbType.String, employeeTypeID);
                    DbInstance.AddInParameter(dbCommand, "nDay", DbType.Int32, day);
                    DbInstance.AddInParameter(dbCommand, "nColumnStyleID", DbType.Int32, columnStyleID);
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
        /// 推荐帖列表
        /// </summary>
        /// <param name="employeeTypeID">职员的ID</param>
        /// <param name="day">在此天数以内发布的帖子</param>
        /// <param name="columnStyleID">帖子分类，-1包含所有分类</param>
        /// <returns>推荐帖列表Datatable</returns>
        public DataTable SelectTopTopicList(string employeeTypeID, int day, int columnStyleID)
        {
            try
            {
                // Calls spCRM_BBSListNew3 with the same three values as SelectNewTopicList.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_BBSListNew3"))
                {
                    DbInstance.AddInParameter(dbCommand, "szEmployeeTypeID", DbType.String, employeeTypeID);
                    DbInstance.AddInParameter(dbCommand, "nDay", DbType.Int32, day);
                    DbInstance.AddInParameter(dbCommand, "nColumnStyleID", DbType.Int32, columnStyleID);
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

        #endregion

        #region

        /// <summary>
        /// 获取主题数
        /// </summary>
        /// <returns>主题数</returns>
        public int SelectTopicCount()
        {
            try
            {
                // Counts rows whose ParentTypeID is NULL or empty; isnull turns NULL into '', so
                // both cases pass the same test and rows with a parent are excluded.
                var sql = @"SELECT count(*) FROM CRM_Bbs WHERE isnull(ParentTypeID,'')=''";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    return Convert.ToInt32(DbInstance.ExecuteScalar(dbCommand));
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
        /// 获取快速查找的帖子
        /// </summary>
        /// <param name="employeeTypeID">职员Id</param>
        /// <param name="filter">查询条件</param>
        /// <param name="totalCount">总数</param>
        /// <returns>帖子列表</returns>
        public DataTable SelectBBSFastSeachResult(string employeeTypeID, BbsSearchFilter filter, out int totalCount)
        {
            try
            {
                // The condition below is built exactly as in SelectTopicList, with the same OR
                // group, AND joins and leading " AND ". A change to one builder has to be repeated
                // in the other for the two searches to behave the same.
                StringBuilder condition = new StringBuilder();
                #region 关键字搜索
                if (!string.IsNullOrWhiteSpace(filter.KeyWords))
                {
                    // Keywords get the same ReplaceSqlInjectChar pass, quote doubling and space
                    // splitting as in SelectTopicList.
                    var keyWords = EscapeSqlLiteral(StringExt.ReplaceSqlInjectChar(filter.KeyWords)).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (var item in keyWords)
                    {
                        if ((filter.SearchRange & BbsTopicSearchRange.Title) != 0)
                        {
                            if (string.IsNullOrWhiteSpace(condition.ToString()))
                            {
                                condition.AppendFormat("a.Subject LIKE '%{0}%' ", item);
                            }
                            else
                            {
                                condition.AppendFormat("OR a.Subject LIKE '%{0}%' ", item);
                            }
                        }
                        if ((filter.SearchRange & BbsTopicSearchRange.Author) != 0)
                        {
                            if (string.IsNullOrWhiteSpace(condition.ToString()))
                            {
                                condition.AppendFormat("b.Name LIKE '%{0}%' ", item);
                            }
                            else
                            {
                                condition.AppendFormat("OR b.Name LIKE '%{0}%' ", item);
                            }
                        }
                        if ((filter.SearchRange & BbsTopicSearchRange.Content) != 0)
                        {
                            if (string.IsNullOrWhiteSpace(condition.ToString()))
                            {
                                condition.AppendFormat("a.Description LIKE '%{0}%' ", item);
                            }
                            else
                            {
                                condition.AppendFormat("OR a.Description LIKE '%{0}%' ", item);
                            }
                        }
                    }
                    // As in SelectTopicList, the OR group is put in parentheses and followed by a
                    // line break before any AND clause.
                    if (condition.Length > 0)
                    {
                        condition.Insert(0, "(");
                        condition.AppendLine(")");
                    }
                }
                #endregion
                #region 时间范围
                // As in SelectTopicList, HasValue keeps a null range from turning into "<= 0".
                if (filter.SearchTimeRange.HasValue
                    && filter.SearchTimeRange != BbsTopicSearchTimeRange.All)
                {
                    if (condition.Length > 0)
                    {
                        condition.AppendFormat("AND DATEDIFF(DY,A.[CreateDate],GETDATE()) <= {0}", Convert.ToInt32(filter.SearchTimeRange));
                    }
                    else
                    {
                        condition.AppendFormat("DATEDIFF(DY,A.[CreateDate],GETDATE()) <= {0}", Convert.ToInt32(filter.SearchTimeRange));
                    }
                }
                #endregion

                if (filter.OnlyEliteTopic)
                {
                    if (condition.Length > 0)
                    {
                        condition.AppendFormat(" AND a.Level={0}", filter.OnlyEliteTopic ? 1 : 0);
                    }
                    else
                    {
                        condition.AppendFormat(" a.Level={0}", filter.OnlyEliteTopic ? 1 : 0);
                    }
                }
                if (filter.OnlyRecognitionTopic)
                {
                    if (condition.Length > 0)
                    {
                        condition.AppendFormat(" AND a.Recognition={0}", filter.OnlyRecognitionTopic ? 1 : 0);
                    }
                    else
                    {
                        condition.AppendFormat(" a.Recognition={0}", filter.OnlyRecognitionTopic ? 1 : 0);
                    }
                }
                if (filter.OnlyImportantTopic)
                {
                    if (condition.Length > 0)
                    {
                        condition.AppendFormat(" AND a.Important={0}", filter.OnlyImportantTopic ? 1 : 0);
                    }
                    else
                    {
                        condition.AppendFormat(" a.Important={0}", filter.OnlyImportantTopic ? 1 : 0);
                    }

                }
                #region 日期
                // The day-offset clause works the same way as in SelectTopicList.
                if (filter.ScheduledDate <= BbsSearchDateType.Today)
                {
                    if (condition.Length > 0)
                    {
                        condition.AppendFormat(" AND convert(varchar(10),A.[CreateDate],120)=convert(varchar(10),dateadd(dy,{0},getdate()),120)", Convert.ToInt32(filter.ScheduledDate));
                    }
                    else
                    {
                        condition.AppendFormat(" convert(varchar(10),A.[CreateDate],120)=convert(varchar(10),dateadd(dy,{0},getdate()),120)", Convert.ToInt32(filter.ScheduledDate));
                    }
                }
                #endregion

                if (condition.Length > 0)
                {
                    condition.Insert(0, " AND ");
                }
                // Only the employee, page number and condition are sent; unlike spCRM_BBSList, no
                // page size or sort field is passed.
                using (var dbCommand = DbInstance.GetStoredProcCommand("spCRM_BBSFastSearchList"))
                {
                    DbInstance.AddInParameter(dbCommand, "szEmployeeTypeID", DbType.String, employeeTypeID);
                    DbInstance.AddInParameter(dbCommand, "pageIndex", DbType.Int32, filter.PageIndex);
                    DbInstance.AddInParameter(dbCommand, "searchStr", DbType.String, condition.ToString());
                    var table = DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    // The total is read from the TotalCount column of the first row, and an empty
                    // result gives 0. A missing column, or a value int.Parse cannot read, throws
                    // and ends in a ProgramException.
                    totalCount = table.Rows.Count == 0 ? 0 : int.Parse(table.Rows[0]["TotalCount"].ToString());
                    return table;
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

        #region 发新帖和回帖的邮件精灵提醒功能
        /// <summary>
        /// 新建讨论时给那些职员发短信
        /// </summary>
        /// <param name="columnTypeID">主题分类ID</param>
        /// <returns>职员表</returns>
        public DataTable SelectBbsNotifyAdd(string columnTypeID)
        {
            try
            {
                // charindex looks for each row's ColumnTypeID as a substring of the argument, so
                // the argument may hold several IDs. With "12,15", rows whose ColumnTypeID is 12
                // or 15 match, as does any other ColumnTypeID whose text occurs inside the
                // argument. Only rows with IsMessageNew = 1 are returned.
                string sql = "select EmployeeTypeID from CRM_BbsNotify where IsMessageNew =1 And charindex(ColumnTypeID,@ColumnTypeID)>0";
                using (var dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "@ColumnTypeID", DbType.String, columnTypeID);
                    var table = DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    return table;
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
        /// 回复讨论时给那些职员发短信
        /// </summary>
        /// <param name="columnTypeID">主题分类ID</param>
        /// <returns>职员表</returns>
        public DataTable SelectBbsNotifyReplay(string columnTypeID)
        {
            try
            {
                // Uses the same substring match as SelectBbsNotifyAdd, but selects rows with
                // IsMessageReply = 1.
                string sql = "select EmployeeTypeID from CRM_BbsNotify where IsMessageReply =1 And charindex(ColumnTypeID,@ColumnTypeID)>0";
                using (var dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "@ColumnTypeID", DbType.String, columnTypeID);
                    var table = DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    return table;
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
        #endregion
        #endregion

        /// <summary>
        /// 转义SQL字符串常量中的单引号
        /// </summary>
        /// <param name="value">原始文本</param>
        /// <returns>可放入单引号常量中的文本</returns>
        private static string EscapeSqlLiteral(string value)
        {
            // null gives an empty string, and every single quote is doubled so the text can sit
            // between quotes in a SQL literal: it's becomes it''s. The LIKE wildcards % and _ are
            // left as they are, so a keyword containing them still acts as a pattern.
            return value == null ? string.Empty : value.Replace("'", "''");
        }
    }
}
