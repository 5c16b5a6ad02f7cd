using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using Microsoft.Practices.EnterpriseLibrary.Data;
using ZalvoLio.BaseClass;
using ZalvoLio.Common;
using ZalvoLio.Common.Util;
using ZalvoLio.Model;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Frame.Const;

namespace ZalvoLio.PubBusiness.Message
{
    /// <summary>
    /// 消息管理数据访问层
    /// </summary>
    public class MessageManagerDAL : CrmDalBase
    {
        /// <summary>
        /// 选择员工的未读消息总数
        /// </summary>
        /// <param name="employeeTypeID">当前员工ID</param>
        /// <param name="messageSource">消息来源列表，用逗号隔开</param>
        /// <returns></returns>
        public int SelectNoReadTotal(string employeeTypeID, string messageSource, string sourceFilter)
        {
            try
            {
                using (DbCommand dbCmd = DbInstance.GetStoredProcCommand("spCRM_SelectNoReadMessageTotal"))
                {
                    this.DbInstance.AddInParameter(dbCmd, "@CurrentUser", DbType.String, employeeTypeID);
                    this.DbInstance.AddInParameter(dbCmd, "@MessageSource", DbType.String, messageSource);
                    this.DbInstance.AddInParameter(dbCmd, "@SourceFilter", DbType.String, sourceFilter);
                    this.DbInstance.AddOutParameter(dbCmd, "@TotalCount", DbType.Int32, sizeof(int));
                    this.DbInstance.ExecuteNonQuery(dbCmd);

                    // If the procedure leaves @TotalCount NULL, the value prints as an empty
                    // string and Convert.ToInt32 throws FormatException, rethrown as
                    // ProgramException.
                    return Convert.ToInt32(DbInstance.GetParameterValue(dbCmd, "TotalCount").ToString());
                }
            }
            catch (CrmCustomException)
            {
                // CrmCustomException is rethrown untouched, so it skips the logging and wrapping
                // below.
                throw;
            }
            catch (DbException ex)
            {
                // Every method here ends this way: the full exception goes to the log, and the
                // caller gets a ProgramException built from the message alone with -1.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 选择消息源类型列表
        /// </summary>
        /// <param name="sourceType">源类型ID</param>
        /// <returns></returns>
        public DataTable SelectSourceTypeList(string sourceType)
        {
            try
            {
                // One parameter is made per comma-separated item, and the names built here must
                // match the ones bound below by index. For example, "A,B" gives
                // in(@typeId0,@typeId1). A null sourceType throws before any SQL runs.
                var arrFilter = sourceType.Split(',');
                var paramArray = new List<string>();
                for (int i = 0; i < arrFilter.Length; i++)
                {
                    paramArray.Add("@typeId" + i);
                }
                string commandText = "select * from CRM_MessageSourceType where TypeID in(" + string.Join(",", paramArray) + ")";
                var strSQLCommand = new StringBuilder(256);
                strSQLCommand.Append(commandText);
                using (DbCommand dbCmd = DbInstance.GetSqlStringCommand(strSQLCommand.ToString()))
                {
                    for (int i = 0; i < arrFilter.Length; i++)
                    {
                        DbInstance.AddInParameter(dbCmd, "@typeId" + i, DbType.String, arrFilter[i]);
                    }

                    return DbInstance.ExecuteDataSet(dbCmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }


        /// <summary>
        /// Lists contacts with the number of unread messages each has sent to employeeID. With
        /// groupID the list holds that group's members; otherwise it holds the users whose style
        /// the viewer may see. The result is ordered by unread count, then online state, then name.
        /// </summary>
        public DataTable SelectUserList(bool isOnlyIncludeOnline, string employeeID, string keywords, string employeeCategoryTypeID, int? groupID,string messageSourceType="")
        {
            try
            {
                var ret = new StringBuilder(1024);

                string msgAmountBase = string.Empty;
                if (!string.IsNullOrWhiteSpace(messageSourceType))
                {
                    // With source types, the unread count takes messages whose Source equals the
                    // Value of any listed type, split on @Seprate by f_split, plus plain 'User'
                    // messages. Type rows with an empty Value are skipped. Without source types
                    // only 'User' messages count. In both cases only Normal messages addressed to
                    // @employeeID are counted, grouped by sender.
                    msgAmountBase = @"
                        SET NOCOUNT ON;
                        SELECT a.SenderTypeID,COUNT(1) AS NotReadMsgCount
                        INTO #MsgAmount
                        FROM dbo.CRM_MessageNoRead AS a
                        INNER JOIN (
                           SELECT a.Value FROM dbo.CRM_MessageSourceType a inner join dbo.f_split(@sourcetype,@Seprate) b on a.Typeid=b.a WHERE a.Value<>''
                           UNION ALL
                           SELECT 'User' AS Value
                        ) AS b ON a.[Source]=b.Value AND a.[Type]='Normal' AND a.ReceiverTypeID=@employeeID
                        GROUP BY a.SenderTypeID
                    ";
                }
                else 
                {
                    msgAmountBase = @"
                        SET NOCOUNT ON;
                        SELECT SenderTypeID,COUNT(1) AS NotReadMsgCount
                        INTO #MsgAmount
                        FROM dbo.CRM_MessageNoRead 
                        WHERE ReceiverTypeID=@employeeID AND Source='User' AND [Type]='Normal'
                        GROUP BY SenderTypeID
                    ";
                }

                if (groupID.HasValue)
                {
                    // groupID is formatted straight into the SQL as an integer. This branch
                    // aliases the employee table as D and the login table as B, which is why the
                    // keyword filter uses D here and C in the other branch.
                    ret.Append(string.Format(@"
                        select 
                            B.InnerObjectTypeID AS UserTypeID,
                            D.Name as LoginName,
                            B.IsAdmin,
                            B.Description,
                            IsNULL(D.Telephone,'')+' '+IsNULL(D.MobilePhone,'') AS Telephone,
                            D.Gender,
                            D.Duty,
                            D.Email,
                            D.Department AS DepartmentID,
                            E.Name AS DepartmentName,
                            d.EmployeeObjectStyle as EmployeeObjectStyle,
                            D.Field2 AS Post,
                            ISNULL(B.[State],0) AS IsOnline,
                            B.LoginStyle,
                            ISNULL(msg.NotReadMsgCount,0) as NoReadCount1,
                            --以下两个列用于判断用户头像
                            (select top 1 FilePath from CRM_UploadFile where CoObject='HeadPicture' and CoObjectTypeID=B.InnerObjectTypeID) AS HeadIcon1,
	                        HeadIcon2=null  

                        from 
                            CRM_MesgGroupCoEmployee AS A
                            Inner Join CRM_LoginUser AS B On(A.EmployeeTypeID=B.InnerObjectTypeID)
                            Left Join CRM_Employee AS D On(B.InnerObjectTypeID=D.TypeID)
                            Left Join CRM_Department AS E ON(D.Department=E.TypeID)
                            LEFT JOIN #MsgAmount as msg ON B.InnerObjectTypeID=msg.SenderTypeID
                        where
                            A.GroupID={0}
                    ", groupID.Value));
                }
                else
                {
                    // The category condition is spliced in before the closing parenthesis. Without
                    // a category it keeps users whose style is among the viewer's visible styles
                    // or whose style is null or 0. With a category it requires a visible style and
                    // exactly that style.
                    ret.Append(@"
                        Select 
                            A.InnerObjectTypeID AS UserTypeID,
                            A.Description,
                            C.Name as LoginName,
                            A.IsAdmin,
                            IsNULL(C.Telephone,'')+' '+IsNULL(C.MobilePhone,'') AS Telephone,
                            C.Gender,
                            C.Duty,
                            C.Email,
                            C.Department AS DepartmentID,
                            D.Name AS DepartmentName,
                            C.Field2 AS Post,
                            C.EmployeeObjectStyle as EmployeeObjectStyle,
                            ISNULL(A.[State],0) AS IsOnline,
                            A.LoginStyle,
                            ISNULL(msg.NotReadMsgCount,0) as NoReadCount1,
                            --以下两个列用于判断用户头像
                            (select top 1 FilePath from CRM_UploadFile where CoObject='HeadPicture' and CoObjectTypeID=A.InnerObjectTypeID) AS HeadIcon1,
	                        HeadIcon2=null

                        From 
                            CRM_LoginUser AS A
                            Left Join CRM_Employee AS C On(A.InnerObjectTypeID=C.TypeID)
                            Left Join CRM_Department AS D ON(C.Department=D.TypeID)
                            LEFT JOIN #MsgAmount as msg ON A.InnerObjectTypeID=msg.SenderTypeID

                        Where
                          
                             (C.style in (SELECT ID FROM dbo.FunCRM_GetEmployeeViewStyle(@employeeID)) 
                            " + (string.IsNullOrWhiteSpace(employeeCategoryTypeID) ? " OR ISNULL(c.Style,0)=0 " : "And C.Style=@employeeCategoryTypeID") + @")
                    ");
                }
		        
                // The keyword clause is appended after the WHERE of either branch, so both
                // branches must end in a condition it can AND onto.
                if (!string.IsNullOrWhiteSpace(keywords))
                    ret.Append(" And "+(groupID.HasValue?"D":"C")+".Name like @keyword");

                // The built query is wrapped as TmpView so that the IsOnline alias can be filtered
                // and sorted on. The #MsgAmount statements return no result set, so Tables[0] is
                // this final SELECT. The temp table is dropped at the end of the same batch.
                var commandText = msgAmountBase + @"
                    Select * From (" + ret.ToString() + ") AS TmpView " + (isOnlyIncludeOnline ? "Where IsOnline<>0" : "") + @" Order By NoReadCount1 Desc, IsOnline Desc, LoginName ASC;
                    DROP TABLE #MsgAmount;
                    ";

                using (DbCommand dbCmd = DbInstance.GetSqlStringCommand(commandText))
                {
                    // Wrapping the keyword in % gives a contains match on the name. This binding
                    // must stay under the same condition as the keyword clause, or the parameter
                    // is missing or unused.
                    if (!string.IsNullOrWhiteSpace(keywords))
                        this.DbInstance.AddInParameter(dbCmd, "@keyword", DbType.String, "%" + keywords.ReplaceSqlInjectChar() + "%");

                    // This mirrors the SQL choice above: @employeeCategoryTypeID appears only in
                    // the non-group branch with a category, so it is bound only then.
                    if (!groupID.HasValue && !string.IsNullOrWhiteSpace(employeeCategoryTypeID))
                        this.DbInstance.AddInParameter(dbCmd, "@employeeCategoryTypeID", DbType.String, employeeCategoryTypeID);

                    this.DbInstance.AddInParameter(dbCmd, "@employeeID", DbType.String, employeeID); 
                    // Both are bound even when the 'User'-only text is chosen, which does not
                    // reference them. The comma must match the separator callers use in
                    // messageSourceType.
                    this.DbInstance.AddInParameter(dbCmd, "@sourcetype", DbType.String, messageSourceType);
		            this.DbInstance.AddInParameter(dbCmd, "@Seprate", DbType.String, ",");

                    return this.DbInstance.ExecuteDataSet(dbCmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 选择联系人列表
        /// </summary>
        /// <returns></returns>
        public DataTable SelectUserList(string employeeID,int pageIndex,int pageSize,bool isFirstLoad,out int totalCount, string messageSourceType = "")
        {
            try
            {
                int startRow=0,endRow=0;
                string sqlString=string.Empty;
                string msgAmountBase = string.Empty;
                if (!string.IsNullOrWhiteSpace(messageSourceType))
                {
                    msgAmountBase = @"
                        SET NOCOUNT ON;
                        SELECT a.SenderTypeID,COUNT(1) AS NotReadMsgCount
                        INTO #MsgAmount
                        FROM dbo.CRM_MessageNoRead AS a
                        INNER JOIN (
                           SELECT a.Value FROM dbo.CRM_MessageSourceType a inner join dbo.f_split(@sourcetype,@Seprate) b on a.Typeid=b.a WHERE a.Value<>''
                           UNION ALL
                           SELECT 'User' AS Value
                        ) AS b ON a.[Source]=b.Value AND a.[Type]='Normal' AND a.ReceiverTypeID=@UserID 
                        GROUP BY a.SenderTypeID
                    ";
                }
                else
                {
                    msgAmountBase = @"
                        SET NOCOUNT ON;
                        SELECT SenderTypeID,COUNT(1) AS NotReadMsgCount
                        INTO #MsgAmount
                        FROM dbo.CRM_MessageNoRead 
                        WHERE ReceiverTypeID=@UserID AND Source='User' AND [Type]='Normal'
                        GROUP BY SenderTypeID
                    ";
                }

                //加载初始化
                if (isFirstLoad)
                {
                    // First load lists only users who are online or have unread messages, unpaged,
                    // ordered by unread count, then online state, then name. Its @TotalCount
                    // counts every user whose style is visible to @UserID or is 0, not just the
                    // rows listed here.
                    sqlString = msgAmountBase+@"

                        Select 
                            A.InnerObjectTypeID AS UserTypeID,
                            A.Description,
                            C.Name as LoginName,
                            A.IsAdmin,
                            IsNULL(C.Telephone,'')+' '+IsNULL(C.MobilePhone,'') AS Telephone,
                            C.Gender,
                            C.Duty,
                            C.Email,
                            C.Department AS DepartmentID,
                            D.Name AS DepartmentName,
                            C.Field2 AS Post,
    
                            ISNULL(A.[State],0) AS IsOnline,
                            A.LoginStyle,
                            ISNULL(msg.NotReadMsgCount,0) AS NoReadCount1,
    
                            --以下两个列用于判断用户头像
                            (select top 1 FilePath from CRM_UploadFile where CoObject='HeadPicture' and CoObjectTypeID=A.InnerObjectTypeID) AS HeadIcon1,
                            HeadIcon2=null
    
                        From 
                            CRM_LoginUser AS A
                            Left Join CRM_Employee AS C On(A.InnerObjectTypeID=C.TypeID)
                            Left Join CRM_Department AS D ON(C.Department=D.TypeID)
                            LEFT JOIN #MsgAmount as msg ON A.InnerObjectTypeID=msg.SenderTypeID
                        Where
                            (ISNULL(A.[State],0)=1 
                            or ISNULL(msg.NotReadMsgCount,0)>0)
                            and  (C.style in (SELECT ID FROM dbo.FunCRM_GetEmployeeViewStyle(@UserID)) or C.style =0)
                        Order By
	                        msg.NotReadMsgCount DESC,
	                        ISNULL(A.[State],0) DESC,
	                        A.LoginName ASC
                        
                        DROP TABLE #MsgAmount;

                        Select @TotalCount=count(1)  From CRM_LoginUser A Left Join CRM_Employee AS C On(A.InnerObjectTypeID=C.TypeID)
                        where  C.style in (SELECT ID FROM dbo.FunCRM_GetEmployeeViewStyle(@UserID)) or c.Style=0

                    ";
                }
                else
                {
                    // pageIndex is 1-based. For example, pageIndex 3 with pageSize 20 gives
                    // startRow 41 and endRow 60, matched inclusively against RowNum. On first load
                    // both stay 0 and are still bound, but that SQL does not read them.
                    startRow=(pageIndex-1)*pageSize+1;
                    endRow=startRow+pageSize-1;

                    // The page table's IDENTITY RowNum is assigned in the order of the INSERT's
                    // ORDER BY (by name), and the page join selects on RowNum ranges. SET
                    // @TotalCount=@@RowCount must stay directly after that INSERT, because any
                    // statement in between resets @@ROWCOUNT. The count covers only users who are
                    // offline and have no unread messages, which are the users this branch pages
                    // through.
                    sqlString = msgAmountBase + @"

                        DECLARE @PageTB TABLE(RowNum INT IDENTITY(1,1),TypeID VARCHAR(30));
                        INSERT INTO @PageTB(TypeID)
                        SELECT A.InnerObjectTypeID FROM CRM_LoginUser AS A
                                                   LEFT JOIN CRM_Employee AS C On A.InnerObjectTypeID=C.TypeID
                                                   LEFT JOIN #MsgAmount as msg ON A.InnerObjectTypeID=msg.SenderTypeID
                        WHERE ISNULL(A.[State],0)=0 AND 
                              ISNULL(msg.NotReadMsgCount,0)=0 AND
                              (C.style in (SELECT ID FROM dbo.FunCRM_GetEmployeeViewStyle(@UserID)) or c.Style =0)
                        Order BY
		                    c.Name ASC
                        
                        SET @TotalCount=@@RowCount;

                        Select 
                            A.InnerObjectTypeID AS UserTypeID,
                            C.Name as LoginName,
                            A.Description,
                            A.IsAdmin,
                            IsNULL(C.Telephone,'')+' '+IsNULL(C.MobilePhone,'') AS Telephone,
                            C.Gender,
                            C.Duty,
                            C.Email,
                            C.Department AS DepartmentID,
                            D.Name AS DepartmentName,
                            C.Field2 AS Post,
    
                            ISNULL(A.[State],0) AS IsOnline,
                            A.LoginStyle,
                            0 AS NoReadCount1,
    
                            --以下两个列用于判断用户头像    
                            (select top 1 FilePath from CRM_UploadFile where CoObject='HeadPicture' and CoObjectTypeID=A.InnerObjectTypeID) AS HeadIcon1,
                            HeadIcon2=null
	                    
                        From 
		                    CRM_LoginUser AS A
                            INNER JOIN @PageTB as page on a.InnerObjectTypeID=page.TypeID AND page.RowNum>=@StartRow AND page.RowNum<=@EndRow
		                    Left Join CRM_Employee AS C On(A.InnerObjectTypeID=C.TypeID)
		                    Left Join CRM_Department AS D ON(C.Department=D.TypeID)
                            

	                    Order BY page.RowNum ASC

                        DROP TABLE #MsgAmount;

                    ";
                }

                using (DbCommand dbCmd = DbInstance.GetSqlStringCommand(sqlString))
                {
                    DbInstance.AddInParameter(dbCmd, "UserID", DbType.String, employeeID);
                    DbInstance.AddInParameter(dbCmd, "StartRow", DbType.Int32, startRow);
                    DbInstance.AddInParameter(dbCmd, "EndRow", DbType.Int32, endRow);
                    DbInstance.AddInParameter(dbCmd, "sourcetype", DbType.String, messageSourceType);
                    DbInstance.AddInParameter(dbCmd, "Seprate", DbType.String, ",");

                    // Size 4 is the byte width of Int32.
                    DbInstance.AddOutParameter(dbCmd, "TotalCount", DbType.Int32, 4);

                    var ds = DbInstance.ExecuteDataSet(dbCmd);
                    // The output value is read only after ExecuteDataSet has consumed every result
                    // set, because output parameters are not filled before that.
                    totalCount = Convert.ToInt32(DbInstance.GetParameterValue(dbCmd, "TotalCount"));
                    return ds.Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 插入联系人使用记录
        /// </summary> 
        public void InsertUsedReceiver(CommonUsedReceiverInfo curi)
        {
            try
            {
                // IsGroup is bound as a Boolean, so a missing value defaults to false; this
                // changes the caller's object.
                if (!curi.IsGroup.HasValue) { curi.IsGroup = false; }

                // An existing creator/receiver pair gets Frequency+1, and a new pair is inserted
                // with Frequency 1. IsGroup is written only on that first insert and is never
                // updated by later calls.
                var sqlString = @"if(exists(select * from CRM_MessageUsedReceiver where creatorTypeID =@creatorTypeID and receiverTypeId=@receiverTypeId))
                            begin
                               update CRM_MessageUsedReceiver set Frequency=Frequency+1 where creatorTypeID =@creatorTypeID and receiverTypeId=@receiverTypeId
                            end 
                            else
                            begin
                               insert into CRM_MessageUsedReceiver (receiverTypeId,creatorTypeID,Frequency,IsGroup) values(@receiverTypeId,@creatorTypeID,1,@IsGroup)
                            end";

                using (DbCommand dbCmd = DbInstance.GetSqlStringCommand(sqlString))
                {
                    DbInstance.AddInParameter(dbCmd, "creatorTypeID", DbType.String, curi.CreatorTypeID);
                    DbInstance.AddInParameter(dbCmd, "receiverTypeId", DbType.String, curi.ReceiverTypeID);
                    DbInstance.AddInParameter(dbCmd, "IsGroup", DbType.Boolean, curi.IsGroup);

                    DbInstance.ExecuteNonQuery(dbCmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 查询某员工常用的接收者
        /// </summary>
        /// <param name="employeeTypeId"></param>
        /// <returns></returns>
        public DataTable SelectCommonUsedReceiverList(string employeeTypeId, string messageSourceType = "")
        {
            try
            {
                using (DbCommand dbCmd = DbInstance.GetStoredProcCommand("spCRM_MsgUsedReceiverList_ForCRMNET"))
                {
                    DbInstance.AddInParameter(dbCmd, "@sourcetype", DbType.String, messageSourceType);
                    DbInstance.AddInParameter(dbCmd, "@Seprate", DbType.String, ",");

                    DbInstance.AddInParameter(dbCmd, "CurrentUserID", DbType.String, employeeTypeId);

                    return DbInstance.ExecuteDataSet(dbCmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 更新消息状态为已读
        /// </summary>
        /// <param name="msgIDs"></param>
        public void UpdateMessageReadState(List<int> msgIDs)
        {
            // The IDs are joined into the SQL text, so an empty list produces "IN ()" and the
            // batch fails, surfacing as ProgramException. The text is built before the try, so a
            // null list throws ArgumentNullException unwrapped. Both tables are matched on
            // SendMsgID.
            var commandText = string.Format(@"
                UPDATE CRM_Message SET IsRead = 1, ReallyRead = 1 WHERE SendMsgID IN ({0});
                DELETE  FROM CRM_MessageNoRead WHERE SendMsgID IN ({0});", string.Join(",", msgIDs));

            try
            {
                using (DbCommand dbCmd = DbInstance.GetSqlStringCommand(commandText))
                {
                    DbInstance.ExecuteNonQuery(dbCmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);

            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 修改消息状态为已读
        /// </summary>
        public void UpdateMessageReadState(string receiver, MessageSourceType source, string sourceTypeid)
        {
            // Finds the ParentID of the source type whose Value is @Source. It then marks read
            // every message for this receiver and SourceTypeID whose Source belongs to any type
            // whose TypeID starts with that ParentID, so all sibling types under that parent are
            // covered. For example, ParentID "P" becomes the pattern "P%". If no row matches or
            // ParentID is empty, nothing changes. If several types share the Value, the SELECT
            // assignment keeps just one ParentID.
            var commandText = @"
                            SET NOCOUNT ON;
                            
                            DECLARE @SourceType VARCHAR(31)
                            SELECT  @SourceType=ParentID FROM dbo.CRM_MessageSourceType WHERE Value=@Source;

                            IF ISNULL(@SourceType,'')<>''
                            BEGIN
	                            SET @SourceType=@SourceType+'%';
	                            UPDATE  dbo.CRM_Message
	                            SET     IsRead = 1,
                                        ReallyRead=1
	                            WHERE   ReceiverTypeID = @ReceiverTypeID
			                            AND [Source] IN(SELECT Value FROM dbo.CRM_MessageSourceType WHERE TypeID LIKE @SourceType )
			                            AND SourceTypeID = @SourceTypeID;
	                            DELETE  dbo.CRM_MessageNoRead
	                            WHERE   ReceiverTypeID = @ReceiverTypeID
			                            AND [Source] IN(SELECT Value FROM dbo.CRM_MessageSourceType WHERE TypeID LIKE @SourceType)
			                            AND SourceTypeID = @SourceTypeID;
                            END
";
            try
            {
                using (DbCommand dbCmd = DbInstance.GetSqlStringCommand(commandText))
                {
                    DbInstance.AddInParameter(dbCmd, "@ReceiverTypeID", DbType.String, receiver);
                    DbInstance.AddInParameter(dbCmd, "@Source", DbType.String, source);
                    DbInstance.AddInParameter(dbCmd, "@SourceTypeID", DbType.String, sourceTypeid);
                    DbInstance.ExecuteNonQuery(dbCmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 批量设置已读（分类型设置）
        /// </summary>
        public void UpdateMessageReadState(string receiver, List<MessageSourceType> source, string sourceTypeid)
        {
            var commandText = @"
                            SET NOCOUNT ON;
                            
	                        UPDATE  dbo.CRM_Message
	                        SET     IsRead = 1,
                                    ReallyRead=1
	                        WHERE   ReceiverTypeID = @ReceiverTypeID
			                        AND [Source]=@SourceType
			                        AND SourceTypeID = @SourceTypeID;
	                        DELETE  dbo.CRM_MessageNoRead
	                        WHERE   ReceiverTypeID = @ReceiverTypeID
			                        AND [Source]=@SourceType
			                        AND SourceTypeID = @SourceTypeID;
";

            try
            {
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(commandText))
                {
                    DbInstance.AddInParameter(cmd, "ReceiverTypeID", DbType.String, receiver);
                    // This parameter is added without a value; it is set inside the loop before
                    // each execution.
                    DbInstance.AddInParameter(cmd, "SourceType", DbType.String);
                    DbInstance.AddInParameter(cmd, "SourceTypeID", DbType.String, sourceTypeid);
                    // The same command runs once per list entry with only SourceType changed. Each
                    // execution is separate, so a failure partway leaves the earlier types already
                    // marked read. An empty list executes nothing.
                    source.ForEach(item =>
                    {
                        DbInstance.SetParameterValue(cmd, "SourceType", item);
                        DbInstance.ExecuteNonQuery(cmd);
                    });
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 修改消息状态为已读（读取最外层父类型）
        /// </summary>
        public void UpdateMessageReadState(string receiver, string parentMessageTypeID)
        {
            // Here the given ID is used directly as the prefix, so every type whose TypeID starts
            // with it is covered. There is no SourceTypeID filter, so all of this receiver's
            // messages of those types are marked read. Under the default CONCAT_NULL_YIELDS_NULL
            // setting, a null ID makes the pattern NULL, the EXISTS check fails, and nothing
            // changes.
            var commandText = @"
                            SET NOCOUNT ON;
                            
                            DECLARE @SourceType VARCHAR(31)

	                        SET @SourceType=@typeid+'%';
                            IF exists(select 1 from dbo.CRM_MessageSourceType WHERE typeid like @SourceType)
                            BEGIN
	                            UPDATE  dbo.CRM_Message
	                            SET     IsRead = 1,
                                        ReallyRead=1
	                            WHERE   ReceiverTypeID = @ReceiverTypeID
			                            AND [Source] IN(SELECT Value FROM dbo.CRM_MessageSourceType WHERE TypeID LIKE @SourceType );
	                            DELETE  dbo.CRM_MessageNoRead
	                            WHERE   ReceiverTypeID = @ReceiverTypeID
			                            AND [Source] IN(SELECT Value FROM dbo.CRM_MessageSourceType WHERE TypeID LIKE @SourceType);
                            END
                        ";
            try
            {
                using (DbCommand dbCmd = DbInstance.GetSqlStringCommand(commandText))
                {
                    DbInstance.AddInParameter(dbCmd, "@ReceiverTypeID", DbType.String, receiver);
                    DbInstance.AddInParameter(dbCmd, "@typeid", DbType.String, parentMessageTypeID);
                    DbInstance.ExecuteNonQuery(dbCmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 删除常用接收者
        /// </summary>
        /// <param name="receiverTypeID"></param>
        /// <param name="employeeTypeID"></param>
        public void DeleteCommonUsedReceiver(string receiverTypeID, string employeeTypeID)
        {
            var commandText = @"DELETE 
                                    FROM 
                                CRM_MessageUsedReceiver 
                                    WHERE CreatorTypeID = @CreatorTypeID AND ReceiverTypeID = @ReceiverTypeID";
            try
            {
                using (DbCommand dbCmd = DbInstance.GetSqlStringCommand(commandText))
                {
                    DbInstance.AddInParameter(dbCmd, "@CreatorTypeID", DbType.String, employeeTypeID);
                    DbInstance.AddInParameter(dbCmd, "@ReceiverTypeID", DbType.String, receiverTypeID.ReplaceSqlInjectChar());

                    DbInstance.ExecuteNonQuery(dbCmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 保存消息
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="receiverTypeIDs"></param>
        public string InsertMessage(CrmImMessageInfo msg, List<string> receiverTypeIDs)
        {
            // There is no CrmCustomException clause here, so one raised inside is logged and
            // wrapped in ProgramException like any other error.
            try
            {
                var msgXml = new StringBuilder(1024);
                msgXml.Append("<Root>");

                // This default changes msg itself, and all receivers share this one begin time.
                if (!msg.BeginSendTime.HasValue) { msg.BeginSendTime = DateTime.Now; }
                foreach (string TypeID in receiverTypeIDs)
                {
                    // One <Msg> element is written per receiver, with every attribute value
                    // XML-encoded. When msg.SourceTypeID is empty, each element uses its own
                    // receiver's TypeID as SourceTypeID. The begin time uses the invariant "s"
                    // pattern (yyyy-MM-ddTHH:mm:ss), so the procedure gets the same text whatever
                    // the thread culture. An empty receiver list sends "<Root></Root>".
                    msgXml.AppendFormat(@"<Msg SenderTypeID=""{0}"" SenderName=""{1}"" ReceiverTypeID=""{2}"" SourceType=""{3}"" SourceTypeID=""{4}"" BeginDate=""{5}""></Msg>"
                        , msg.SenderTypeID.XmlEncode(), msg.SenderName.XmlEncode(), TypeID.XmlEncode()
                        , msg.SourceType.ToString().XmlEncode(), (string.IsNullOrEmpty(msg.SourceTypeID) ? TypeID : msg.SourceTypeID).XmlEncode()
                        , msg.BeginSendTime.Value.ToString("s", System.Globalization.CultureInfo.InvariantCulture).XmlEncode());
                }
                msgXml.Append("</Root>");


                using (DbCommand dbCmd = DbInstance.GetStoredProcCommand("spCRM_MsgInsert_ForCRMNET"))
                {
                    DbInstance.AddInParameter(dbCmd, "Msg", DbType.String, msg.Content);
                    // MsgType falls back to Normal when it is unset.
                    DbInstance.AddInParameter(dbCmd, "MsgType", DbType.String, msg.MsgType.HasValue ? msg.MsgType.Value.ToString() : MessageType.Normal.ToString());
                    DbInstance.AddInParameter(dbCmd, "XMLSTRING", DbType.String, msgXml.ToString());
                    DbInstance.AddInParameter(dbCmd, "subject", DbType.String, msg.Subject);
                    DbInstance.AddInParameter(dbCmd, "MessageSourceType", DbType.String, msg.SourceType.ToString());
                    // IMMessageType must have a value. Reading .Value on an empty nullable throws
                    // InvalidOperationException, which is rethrown as ProgramException.
                    DbInstance.AddInParameter(dbCmd, "IMMessageType", DbType.Int32, (int)msg.IMMessageType.Value);
                    DbInstance.AddInParameter(dbCmd, "GroupId", DbType.String, string.IsNullOrEmpty(msg.GroupId) ? "" : msg.GroupId);
                    DbInstance.AddInParameter(dbCmd, "IsDownLoad", DbType.Boolean, msg.IsDownLoad);

                    var returnVal = DbInstance.ExecuteScalar(dbCmd);

                    // The first column of the first row comes back as text. If the procedure
                    // returns no row, ExecuteScalar gives null and ToString throws, surfacing as
                    // ProgramException.
                    return returnVal.ToString();
                }
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);

            }
        }

        /// <summary>
        /// 查询消息列表
        /// </summary>
        /// <param name="filter">查询选项</param>
        /// <returns></returns>
        public DataTable SelectList(CrmImMessageFilter filter)
        {
            try
            {
                // Each comma-separated item is quoted before the list is passed as one string; for
                // example, "A,B" becomes "'A','B'". A blank string is sent as null.
                var sourceFilter = string.IsNullOrWhiteSpace(filter.MessageSourceString) ? null : string.Join(",", filter.MessageSourceString.Split(',').Select(typeid => string.Format("'{0}'", typeid)));

                // IsGroup defaults to false because it is bound as a Boolean; this changes the
                // caller's filter.
                filter.IsGroup =!filter.IsGroup.HasValue?false:filter.IsGroup;
                using (DbCommand dbCmd = DbInstance.GetStoredProcCommand("spCRM_MsgList_ForCRMNET"))
                {
                    DbInstance.AddInParameter(dbCmd, "SelfTypeID", DbType.String, filter.SelfTypeID);
                    DbInstance.AddInParameter(dbCmd, "OtherTypeID", DbType.String, filter.OtherTypeID);
                    DbInstance.AddInParameter(dbCmd, "OnlyNoRead", DbType.Boolean, filter.IsOnlyIncludeNotReadMessage);
                    DbInstance.AddInParameter(dbCmd, "Keywords", DbType.String, string.IsNullOrWhiteSpace(filter.Keywords) ? null : filter.Keywords.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCmd, "Direction", DbType.String, filter.MessageDirectionType);
                    DbInstance.AddInParameter(dbCmd, "Type", DbType.String, filter.MessageType);
                    DbInstance.AddInParameter(dbCmd, "sourceFilter", DbType.String, sourceFilter);
                    DbInstance.AddInParameter(dbCmd, "SourceType", DbType.String, filter.MessageSourceType);
                    DbInstance.AddInParameter(dbCmd, "SourceTypeID", DbType.String, filter.SourceTypeID);
                    DbInstance.AddInParameter(dbCmd, "DelayReceiveEnable", DbType.Boolean, filter.DelayReceiveEnable);
                    DbInstance.AddInParameter(dbCmd, "IsServiceSend", DbType.Boolean, filter.IsServiceSend);
                    DbInstance.AddInParameter(dbCmd, "IsGroup", DbType.Boolean, filter.IsGroup);
                    DbInstance.AddInParameter(dbCmd, "sortOrder", DbType.String, filter.SortOrder.ToString());
                    DbInstance.AddInParameter(dbCmd, "pageIndex", DbType.Int32, filter.PageIndex);
                    DbInstance.AddInParameter(dbCmd, "pageSize", DbType.Int32, filter.PageSize);

                    DbInstance.AddOutParameter(dbCmd, "@totalCount", DbType.Int32, 0);

                    var ret = DbInstance.ExecuteDataSet(dbCmd);
                    // TotalCount is written back into the filter only after the result set has
                    // been read.
                    filter.TotalCount = Convert.ToInt32(DbInstance.GetParameterValue(dbCmd, "@totalCount"));
                    return ret.Tables[0];
                }
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 删除消息
        /// </summary>
        /// <param name="msgIDs"></param>
        public void Delete(List<int> msgIDs, bool QueryNoRead)
        {
            try
            {
                string commandText;
                if (QueryNoRead)
                {
                    // With QueryNoRead the IDs are CRM_MessageNoRead.ID values. The CRM_Message
                    // delete reaches its rows through CRM_MessageNoRead.SendMsgID, so it must run
                    // before the CRM_MessageNoRead rows are deleted, or the join finds nothing.
                    commandText = string.Format(@"
                    DELETE CRM_Message FROM CRM_Message a inner join CRM_MessageNoRead b on a.id=b.SendMsgID  WHERE b.ID IN ({0});
                    DELETE FROM CRM_MessageNoRead WHERE ID IN ({0});
                ", string.Join(",", msgIDs));
                }
                else
                {
                    // Without QueryNoRead the IDs are CRM_Message.ID values, and the unread copies
                    // are matched on SendMsgID.
                    commandText = string.Format(@"
                    DELETE FROM CRM_Message WHERE ID IN ({0});
                    DELETE FROM CRM_MessageNoRead WHERE SendMsgID IN ({0});
                ", string.Join(",", msgIDs));
                }

                using (DbCommand dbCmd = DbInstance.GetSqlStringCommand(commandText))
                {
                    DbInstance.ExecuteNonQuery(dbCmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        public void Delete(MessageSourceType sourceType, string receiverID, string sourceId)
        {
            try
            {
                // This is scoped to one receiver; other receivers' copies of the same source stay.
                var commandText = @"                    
                    DELETE FROM CRM_Message WHERE SourceTypeID=@SourceTypeID and Source=@Source and ReceiverTypeID=@ReceiverTypeID;
                    DELETE FROM CRM_MessageNoRead WHERE SourceTypeID=@SourceTypeID and Source=@Source and ReceiverTypeID=@ReceiverTypeID;
                ";
                using (DbCommand dbCmd = DbInstance.GetSqlStringCommand(commandText))
                {
                    DbInstance.AddInParameter(dbCmd, "SourceTypeID", DbType.String, sourceId);
                    DbInstance.AddInParameter(dbCmd, "ReceiverTypeID", DbType.String, receiverID);
                    DbInstance.AddInParameter(dbCmd, "Source", DbType.String, sourceType.ToString());
                    DbInstance.ExecuteNonQuery(dbCmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 删除自己在消息管理中所有消息
        /// </summary>
        /// <param name="employeeId">自己的employeeId</param>
        public void DeleteAllMessage(string employeeId)
        {
            // Only rows this employee created are removed, whether the employee is their sender or
            // their receiver.
            var commandText = @"
                    delete CRM_Message where 
	                    (SenderTypeID=@employeeId and CreatorTypeID=@employeeId) 
	                    or (ReceiverTypeID=@employeeId and CreatorTypeID=@employeeId)
                    delete CRM_MessageNoRead where 
	                    (SenderTypeID=@employeeId and CreatorTypeID=@employeeId) 
	                    or (ReceiverTypeID=@employeeId and CreatorTypeID=@employeeId)
                ";

            try
            {
                using (DbCommand dbCmd = DbInstance.GetSqlStringCommand(commandText))
                {
                    this.DbInstance.AddInParameter(dbCmd, "employeeId", DbType.String, employeeId);
                    DbInstance.ExecuteNonQuery(dbCmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 将消息复制到记事本
        /// </summary>
        /// <param name="CurrentTypeID"></param>
        /// <param name="ids"></param>
        public void InsertNotepaper(string CurrentTypeID, string ids)
        {
            try
            {

                // Every item is parsed to int before the IN list is built, so the SQL text holds
                // only integer literals. A non-numeric or empty item throws FormatException,
                // surfacing as ProgramException. A null ids throws before any SQL runs.
                List<int> msgIDs = new List<int>();
                foreach (var str in ids.Split(','))
                {
                    msgIDs.Add(int.Parse(str));
                }

                // CONVERT style 120 renders CreateDate as yyyy-mm-dd hh:mi:ss. With SQL Server's
                // default null concatenation, a NULL SenderName, ReceiverName or Content makes the
                // whole composed Content NULL.
                var commandText = @"INSERT INTO dbo.CRM_Notepaper ( 
                        [Object] ,
                        ObjectTypeID ,
                        CreatorTypeID ,
                        CreateDate ,
                        Content ,
                        important ,
                        isDone
                        )
                        SELECT
                            'Common',
                            '0000000000',
                            @CurrentTypeID,
                            getDate(),
                            '【发送人】'+SenderName+'【接收人】'+ReceiverName+'【发送时间】'+CONVERT(varchar, CreateDate, 120 )+'【消息内容】'+Content,
                            0,
                            0
                        FROM CRM_Message
                        WHERE ID IN(" + string.Join(",", msgIDs) + ")";

                using (DbCommand dbCmd = DbInstance.GetSqlStringCommand(commandText))
                {
                    DbInstance.AddInParameter(dbCmd, "CurrentTypeID", DbType.String, CurrentTypeID);
                    DbInstance.ExecuteNonQuery(dbCmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }


        /// <summary>
        /// 删除消息,根据来源类型和目标id
        /// </summary>
        /// <param name="sourceType">来源类型</param>
        /// <param name="sourceId">目标id</param>
        public void Delete(MessageSourceType sourceType, string sourceId)
        {
            try
            {
                // For the two task-summary sources the incoming ID is a task ID, and it is swapped
                // for the summary ID before deleting. If no summary row matches, the variable
                // keeps the task ID. If several rows match, the SELECT assignment keeps just one
                // of them.
                var commandText = @" 
                    IF @Source='MyTaskSummary' OR @Source='MyTaskSummayPostil'--查找目标的总结ID
                        SELECT @SourceTypeID=ID from CRM_MyTaskSummary where TaskTypeID=@SourceTypeID

                    DELETE FROM CRM_Message WHERE SourceTypeID=@SourceTypeID and Source=@Source ;
                    DELETE FROM CRM_MessageNoRead WHERE SourceTypeID=@SourceTypeID and Source=@Source ;
                ";
                using (DbCommand dbCmd = DbInstance.GetSqlStringCommand(commandText))
                {
                    DbInstance.AddInParameter(dbCmd, "SourceTypeID", DbType.String, sourceId);
                    DbInstance.AddInParameter(dbCmd, "Source", DbType.String, sourceType.ToString());
                    DbInstance.ExecuteNonQuery(dbCmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 删除目标未读消息,根据来源类型和目标id
        /// </summary>
        /// <param name="sourceType">来源类型</param>
        /// <param name="sourceId">目标id</param>
        public void Delete(MessageSourceType sourceType, string sourceId, int IsRead)
        {
            try
            {
                // The IsRead filter applies only to CRM_Message. Unread rows for the same source
                // are deleted whatever IsRead is.
                var commandText = @"                    
                    DELETE FROM CRM_Message WHERE SourceTypeID=@SourceTypeID and Source=@Source and IsRead=@isRead;
                    DELETE FROM CRM_MessageNoRead WHERE SourceTypeID=@SourceTypeID and Source=@Source;
                ";
                using (DbCommand dbCmd = DbInstance.GetSqlStringCommand(commandText))
                {
                    DbInstance.AddInParameter(dbCmd, "SourceTypeID", DbType.String, sourceId);
                    DbInstance.AddInParameter(dbCmd, "Source", DbType.String, sourceType.ToString());
                    DbInstance.AddInParameter(dbCmd, "isRead", DbType.Int32, IsRead);
                    DbInstance.ExecuteNonQuery(dbCmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 检查用户是否还有未处理的消息
        /// </summary>
        /// <param name="userID"></param>
        /// <param name="messageType"></param>
        /// <param name="msgSourceType"></param>
        public bool CheckUserExistsNoReadMessage(string userID, MessageType messageType, string msgSourceType = "")
        {
            try
            {
                var commandText = string.Empty;
                var paramSB = string.Empty;
                string[] FilterArr = null;
                if (!string.IsNullOrWhiteSpace(msgSourceType))
                {
                    // Parameter names "@type0,@type1,..." are generated here and bound later from
                    // a second Split of the same string, so both loops must stay in step. For
                    // example, "A,B" yields IN(@type0,@type1) bound to "A" and "B".
                    FilterArr = msgSourceType.Split(',');
                    for (int i = 0; i < FilterArr.Length; i++)
                    {
                        paramSB += "@type" + i + ",";
                    }
                }

                if (!string.IsNullOrWhiteSpace(msgSourceType))
                {
                    // Only messages whose BeginDate is already past count, so delayed messages are
                    // ignored until due. 'User' messages always qualify, in addition to the listed
                    // types.
                    commandText = string.Format(@"
                    DECLARE @NOW DATETIME;
                    SET @NOW=getdate();
                    select top 1 1 from CRM_MessageNoRead as a
                    INNER JOIN (
                       SELECT Value FROM dbo.CRM_MessageSourceType WHERE TypeID IN({0}) AND Value<>''
                       UNION ALL
                       SELECT 'User' AS Value
                    ) AS b ON a.ReceiverTypeID=@UserID 
                        AND @NOW>a.[BeginDate]
                        AND a.[Source]=b.Value and a.Type=@MessageType
                    ", paramSB.TrimEnd(','));
                }
                else
                {
                    commandText = @"
                    DECLARE @NOW DATETIME;
                    SET @NOW=getdate();
                    select top 1 1 from CRM_MessageNoRead
                    WHERE ReceiverTypeID=@UserID 
                        AND Source='User'
                        and @NOW>[BeginDate] and Type=@MessageType
              
                    ";
                }

                using (DbCommand dbCmd = DbInstance.GetSqlStringCommand(commandText))
                {
                    if (!string.IsNullOrWhiteSpace(msgSourceType))
                    {
                        FilterArr = msgSourceType.Split(',');
                        for (int i = 0; i < FilterArr.Length; i++)
                        {
                            DbInstance.AddInParameter(dbCmd, "@type" + i, DbType.String, FilterArr[i]);
                        }
                    }
                    DbInstance.AddInParameter(dbCmd, "UserID", DbType.String, userID);
                    DbInstance.AddInParameter(dbCmd, "MessageType", DbType.String, messageType.ToString());

                    var val = DbInstance.ExecuteScalar(dbCmd);

                    // ExecuteScalar yields null when the query returns no row, which means nothing
                    // is unread.
                    if (val == System.DBNull.Value || val == null)
                    {
                        return false;
                    }

                    return true;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 检查用户是否还有未处理的消息
        /// </summary>
        /// <param name="userID"></param>
        /// <param name="messageType"></param>
        /// <param name="msgSourceType"></param>
        public List<CrmImMsgNumInfo> CheckUserExistsNoReadMessageNumber(string userID, MessageType messageType, string msgSourceType = "")
        {
            try
            {
                var commandText = string.Empty;
                var paramSB = string.Empty;
                string[] FilterArr = null;
                if (!string.IsNullOrWhiteSpace(msgSourceType))
                {
                    // The names are generated in pairs with the binding loop below, as in
                    // CheckUserExistsNoReadMessage.
                    FilterArr = msgSourceType.Split(',');
                    for (int i = 0; i < FilterArr.Length; i++)
                    {
                        paramSB += "@type" + i + ",";
                    }
                }

                if (!string.IsNullOrWhiteSpace(msgSourceType))
                {
                    // One row is returned per sender, sender name and group. A sender whose stored
                    // name differs between rows appears more than once.
                    commandText = string.Format(@"
                    DECLARE @NOW DATETIME;
                    SET @NOW=getdate();
                    select SenderTypeID ,SenderName,GroupId,COUNT(ID) AS MsgNum from CRM_MessageNoRead as a
                    INNER JOIN (
                       SELECT Value FROM dbo.CRM_MessageSourceType WHERE TypeID IN({0}) AND Value<>''
                       UNION ALL
                       SELECT 'User' AS Value
                    ) AS b ON a.ReceiverTypeID=@UserID 
                        AND @NOW>a.[BeginDate]
                        AND a.[Source]=b.Value and a.Type=@MessageType
                     group by SenderTypeID ,SenderName,GroupId
                    ", paramSB.TrimEnd(','));
                }
                else
                {
                    commandText = @"
                    DECLARE @NOW DATETIME;
                    SET @NOW=getdate();
                    select SenderTypeID ,SenderName,GroupId,COUNT(ID) AS MsgNum from CRM_MessageNoRead
                    WHERE ReceiverTypeID=@UserID 
                        AND Source='User'
                        and @NOW>[BeginDate] and Type=@MessageType
                    group by SenderTypeID ,SenderName,GroupId

                    ";
                }

                using (DbCommand dbCmd = DbInstance.GetSqlStringCommand(commandText))
                {
                    if (!string.IsNullOrWhiteSpace(msgSourceType))
                    {
                        FilterArr = msgSourceType.Split(',');
                        for (int i = 0; i < FilterArr.Length; i++)
                        {
                            DbInstance.AddInParameter(dbCmd, "@type" + i, DbType.String, FilterArr[i]);
                        }
                    }
                    DbInstance.AddInParameter(dbCmd, "UserID", DbType.String, userID);
                    DbInstance.AddInParameter(dbCmd, "MessageType", DbType.String, messageType.ToString());

                    var ret = DbInstance.ExecuteDataSet(dbCmd);
                    List<CrmImMsgNumInfo> list = new List<CrmImMsgNumInfo>();
                    // An empty list comes back when there are no rows.
                    if (ret.Tables.Count > 0)
                    {
                        var retTable = ret.Tables[0];
                        for (int i = 0; i < retTable.Rows.Count; i++)
                        {
                            CrmImMsgNumInfo info = new CrmImMsgNumInfo(retTable.Rows[i]);
                            list.Add(info);
                        }
                        return list;
                    }
                    return list;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 检查用户是否有未读消息
        /// </summary>
        /// <param name="userID"></param>
        /// <param name="msgSourceType"></param>
        public bool CheckUserExistsNoReadMessage(string userID, string msgSourceType = "")
        {
            try
            {
                var commandText = string.Empty;
                var paramSB = string.Empty;
                string[] FilterArr = null;
                if (!string.IsNullOrWhiteSpace(msgSourceType))
                {
                    FilterArr = msgSourceType.Split(',');
                    for (int i = 0; i < FilterArr.Length; i++)
                    {
                        paramSB += "@type" + i + ",";
                    }
                }

                if (!string.IsNullOrWhiteSpace(msgSourceType))
                {
                    // Unlike the overload that takes a MessageType, any message type counts here.
                    commandText = string.Format(@"
                    DECLARE @NOW DATETIME;
                    SET @NOW=getdate();
                    select top 1 1 from CRM_MessageNoRead as a
                    INNER JOIN (
                       SELECT Value FROM dbo.CRM_MessageSourceType WHERE TypeID IN({0}) AND Value<>''
                       UNION ALL
                       SELECT 'User' AS Value
                    ) AS b ON a.ReceiverTypeID=@UserID 
                        AND @NOW>a.[BeginDate]
                        AND a.[Source]=b.Value
                    ", paramSB.TrimEnd(','));
                }
                else
                {
                    commandText = @"
                    DECLARE @NOW DATETIME;
                    SET @NOW=getdate();
                    select top 1 1 from CRM_MessageNoRead
                    WHERE ReceiverTypeID=@UserID 
                        AND Source='User'
                        and @NOW>[BeginDate]
              
                    ";
                }



                using (DbCommand dbCmd = DbInstance.GetSqlStringCommand(commandText))
                {
                    if (!string.IsNullOrWhiteSpace(msgSourceType))
                    {
                        FilterArr = msgSourceType.Split(',');
                        for (int i = 0; i < FilterArr.Length; i++)
                        {
                            DbInstance.AddInParameter(dbCmd, "@type" + i, DbType.String, FilterArr[i]);
                        }
                    }
                    DbInstance.AddInParameter(dbCmd, "UserID", DbType.String, userID);

                    var val = DbInstance.ExecuteScalar(dbCmd);

                    if (val == System.DBNull.Value || val == null)
                    {
                        return false;
                    }

                    return true;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 查询接收者列表
        /// </summary>
        /// <param name="typeids">视图id集合</param>
        /// <param name="msgsourcetype">消息类型</param>
        /// <returns></returns>
        public DataTable SelectReceivers(List<string> typeids, MessageSourceType msgsourcetype)
        {
            try
            {
                // A null or empty list returns null rather than an empty table.
                if (typeids != null && typeids.Count > 0)
                {
                    string sqlcmd = "";
                    string paramSB = string.Empty;
                    for (int i = 0; i < typeids.Count; i++)
                    {
                        paramSB += "@typeId" + i + ",";
                    }
                    //手机推送发送员工
                    if (msgsourcetype == MessageSourceType.IphonePush)//终端消息类型
                    {
                        // For IphonePush every listed employee is returned with ReceiveMsg 1,
                        // without checking configuration.
                        sqlcmd = string.Format(@"SELECT DISTINCT
                                                    a.TypeID ,
                                                    a.Name ,
                                                    a.MobilePhone,
                                                    1 AS ReceiveMsg
                                            FROM    dbo.CRM_Employee AS a
                                                    WHERE a.TypeID IN({0})", paramSB.TrimEnd(',')); //模块类型
                    }
                    else
                    {
                        // ReceiveMsg is 1 when the employee's MessageSourceType config value
                        // contains the TypeID of a source type whose Value is @msgtype. This is a
                        // plain substring match on the stored value. DISTINCT collapses the
                        // duplicate rows the joins can produce.
                        sqlcmd = string.Format(@"SELECT DISTINCT
                                                    a.TypeID ,
                                                    a.Name ,
                                                    a.MobilePhone,
                                                    (CASE WHEN c.Value IS NULL THEN 0 ELSE 1 END) AS ReceiveMsg
                                            FROM    dbo.CRM_Employee AS a
                                            LEFT JOIN dbo.CRM_UserConfig AS b ON a.TypeID=b.EmployeeTypeID AND b.ParamName='MessageSourceType'
                                            LEFT JOIN CRM_MessageSourceType AS c ON b.Value<>'' AND b.Value LIKE'%' + c.TypeID+ '%' AND c.Value=@msgtype
                                                    WHERE a.TypeID IN({0})", paramSB.TrimEnd(',')); //模块类型
                    }
                    using (DbCommand dbCmd = DbInstance.GetSqlStringCommand(sqlcmd))
                    {
                        for (int i = 0; i < typeids.Count; i++)
                        {
                            DbInstance.AddInParameter(dbCmd, "@typeId" + i, DbType.String, typeids[i]);
                        }
                        // This is bound in both branches, though the IphonePush text does not
                        // reference it.
                        DbInstance.AddInParameter(dbCmd, "msgtype", DbType.String, msgsourcetype);
                        return DbInstance.ExecuteDataSet(dbCmd).Tables[0];
                    }

                }
                return null;
            }

            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 查询接收者列表
        /// </summary>
        /// <param name="userIdLst">用户id集合</param> 
        /// <returns></returns>
        public DataTable SelectIphoneIdsByUsers(List<string> userIdLst)
        {
            try
            {
                //手机推送发送员工
                string paramSB = string.Empty;
                // An empty list produces "in()" and the query fails, surfacing as
                // ProgramException.
                for (int i = 0; i < userIdLst.Count; i++)
                {
                    paramSB += "@usertypeId" + i + ",";
                }
                var sqlcmd = @"SELECT Id, UserTypeId, HardwareType, HardwareId from dbo.CRM_LoginHandware where HardwareType=@HardwareType and UserTypeId in(" + paramSB.TrimEnd(',') + ")";
                using (DbCommand dbCmd = DbInstance.GetSqlStringCommand(sqlcmd))
                {
                    for (int i = 0; i < userIdLst.Count; i++)
                    {
                        DbInstance.AddInParameter(dbCmd, "@usertypeId" + i, DbType.String, userIdLst[i]);
                    }
                    // Only rows registered with the Apple hardware type are returned.
                    DbInstance.AddInParameter(dbCmd, "HardwareType", DbType.Int32, (int)Enum_HardwareType.Apple);
                    return DbInstance.ExecuteDataSet(dbCmd).Tables[0];
                }


            }

            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }


        public DataTable SelectMobileMessageDataList(string currentTypeId, bool onlyHaveNoRead, string messageSource, string sourceFilter)
        {
            try
            {
                using (DbCommand dbCmd = DbInstance.GetStoredProcCommand("spCRM_SelectMessageDataInfo"))
                {
                    DbInstance.AddInParameter(dbCmd, "CurrentUser", DbType.String, currentTypeId);
                    DbInstance.AddInParameter(dbCmd, "OnlyHaveNoRead", DbType.Boolean, onlyHaveNoRead);
                    DbInstance.AddInParameter(dbCmd, "MessageSource", DbType.String, messageSource);
                    DbInstance.AddInParameter(dbCmd, "SourceFilter", DbType.String, sourceFilter);

                    return DbInstance.ExecuteDataSet(dbCmd).Tables[0];
                }
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        public DataTable SelectMobileMessageDetailDataList(string currentTypeId, string parentId, string messageSource, int pageIndex, int pageSize, out int totalCount)
        {
            try
            {
                using (DbCommand dbCmd = DbInstance.GetStoredProcCommand("spCRM_SelectMessageDeailInfo"))
                {
                    DbInstance.AddInParameter(dbCmd, "CurrentUser", DbType.String, currentTypeId);
                    DbInstance.AddInParameter(dbCmd, "parentID", DbType.String, parentId);
                    DbInstance.AddInParameter(dbCmd, "MessageSource", DbType.String, messageSource);
                    DbInstance.AddInParameter(dbCmd, "pageIndex", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(dbCmd, "pageSize", DbType.Int32, pageSize);
                    DbInstance.AddOutParameter(dbCmd, "@TotalCount", DbType.Int32, 0);

                    var ret = DbInstance.ExecuteDataSet(dbCmd).Tables[0];
                    // The total is read after the result table has been filled, because output
                    // parameters are not available earlier.
                    totalCount = Convert.ToInt32(DbInstance.GetParameterValue(dbCmd, "@TotalCount"));

                    return ret;
                }
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 添加安装推送消息
        /// </summary>
        public void InsertAutoUpdatePushMsg(int id, string content, int state)
        {
            try
            {
                // The two UPDATEs are independent: the second sets state on the newest
                // CRM_InstallMessagePush row by CreateTime, whatever id was passed. No transaction
                // is opened here, so the first can succeed while the second fails.
                using (DbCommand dbCmd = DbInstance.GetSqlStringCommand(@" 
                  UPDATE crm_messagenoread SET Content=@Content WHERE ID=@ID
                  UPDATE CRM_InstallMessagePush SET  state =@state
                  WHERE   ID IN ( SELECT TOP 1 ID
                  FROM     dbo.CRM_InstallMessagePush
                  ORDER BY CreateTime DESC )
                "))
                {
                    DbInstance.AddInParameter(dbCmd, "ID", DbType.Int32, id);
                    DbInstance.AddInParameter(dbCmd, "Content", DbType.String, content);
                    DbInstance.AddInParameter(dbCmd, "state", DbType.Int16, state);
                    DbInstance.ExecuteNonQuery(dbCmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);

            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 更新消息下载状态
        /// </summary>
        /// <param name="ID">消息ID</param>
        /// <param name="msgContent">消息内容</param>
        /// <param name="SourceTypeID">消息业务关联ID</param>
        /// <param name="oldDownLoadState">最早的消息下载状态</param>
        /// <returns>返回原内容</returns>
        public DataTable UpdateMsgContentDownLoadState(int ID, string msgContent, string SourceTypeID, bool oldDownLoadState)
        {
            try
            {
                using (DbCommand dbCmd = DbInstance.GetStoredProcCommand("spCRM_MsgUpdateContentDownLoadState"))
                {
                    DbInstance.AddInParameter(dbCmd, "ID", DbType.Int32, ID);
                    DbInstance.AddInParameter(dbCmd, "Content", DbType.String, msgContent);
                    DbInstance.AddInParameter(dbCmd, "SourceTypeID", DbType.String, SourceTypeID);
                    // The procedure receives the flipped state, not the old one.
                    DbInstance.AddInParameter(dbCmd, "DownLoadState", DbType.Boolean, !oldDownLoadState);
                    var ret = DbInstance.ExecuteDataSet(dbCmd);
                    if (ret.Tables.Count > 0)
                    {
                        return ret.Tables[0];
                    }
                    // null is returned when the procedure produces no result set.
                    return null;
                }
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
    }
}
