/*
 * Reads and writes forum column (category) records in CRM_BbsColumn, the employees or posts
 * assigned to a column in CRM_BbsColumnCoEmployee, and the posts in CRM_BBS that belong to a
 * column. Each method builds at most one SQL batch or stored-procedure command on the inherited
 * DbInstance and runs it. Queries return the first table of the result, and writes return either
 * nothing or the procedure's integer return code. No state is kept between calls. Because
 * InsertExcutorOrReceiver only adds rows, calling DeleteExcutorOrReceiver first replaces a
 * column's assignments. All methods handle errors the same way: CrmCustomException passes through
 * unchanged, while database and other exceptions are logged with a localized prefix and rethrown
 * as ProgramException carrying only the message.
 */
namespace ZalvoLio.Business.BBS
{
    using ZalvoLio.Common;
    using ZalvoLio.Common.Exception;
    using ZalvoLio.Common.Resources;
    using ZalvoLio.Common.Util;
    using ZalvoLio.Model;
    using System;
    using System.Data;
    using System.Data.Common;
    using System.Text;

    /// <summary>
    /// Data-access class for forum columns. It relies on CrmDalBase for DbInstance, which creates
    /// and runs commands, and for Logger, which the catch blocks write to before wrapping
    /// exceptions.
    /// </summary>
    public class BBsCategoryManagerDAL : CrmDalBase
    {
        /// <summary>
        /// Returns the columns whose TypeID matches the LIKE pattern ParentTypeId, joined to the
        /// caller's rights row from FunCRM_GetEmployeeBBSRigth. The option picks extra joins and
        /// columns: none, today's post counts (Today), the master's name (Master), or an unfiltered
        /// query (search). Non-admins see only rows that pass the rights-string checks or where
        /// they are the column master.
        /// </summary>
        public DataTable SelectCategoryList(string usertypeid, bool isAdmin, string ParentTypeId, BBsCategoryOptionType? option = null, bool isSelect = false)
        {
            // Both column lists are identical except for IsExpand. When isSelect is true, IsExpand
            // is forced to 1 for every row instead of being read from the table. Where no rights
            // row joins, the Right column falls back to a fixed default string rather than NULL.
            string resultColumn = isSelect
                ? "\r\n                a.[ID]\r\n                ,a.[TypeID]\r\n                ,a.[ParentTypeID]\r\n                ,a.[SortTypeID]\r\n                ,a.[SonNumber]\r\n                ,a.[SonCounter]\r\n                ,a.[SortOrder]\r\n                ,a.[Name]\r\n                ,a.[Description]\r\n                ,a.[FontColor]\r\n                ,a.[ImgFileName]\r\n                ,a.[IsSystem]\r\n                ,a.[IsNewArticle]\r\n                ,a.[ColumnMaster]\r\n                ,IsExpand=1\r\n                ,a.[ColumnStyleID]\r\n                ,a.[IsCascade]\r\n                ,a.[IsDisableEdit]\r\n                ,a.[IsNoCopy]\r\n                ,a.[ChannelID]\r\n                ,a.[IsAutoOrder]\r\n                ,a.[IsAutoAddNews]\r\n                ,a.[IsAutoReplNews]\r\n                ,a.[FormId]\r\n                ,a.[OptionFinish]\r\n                ,ISNULL(b.[Right],'00000000000000000000') AS [Right]\r\n                ,a.[isIntegral]\r\n                ,a.IsEssenceColumn\r\n                ,a.NeedAudit\r\n                ,a.ReplyFormId\r\n                \r\n            "
                : "\r\n                a.[ID]\r\n                ,a.[TypeID]\r\n                ,a.[ParentTypeID]\r\n                ,a.[SortTypeID]\r\n                ,a.[SonNumber]\r\n                ,a.[SonCounter]\r\n                ,a.[SortOrder]\r\n                ,a.[Name]\r\n                ,a.[Description]\r\n                ,a.[FontColor]\r\n                ,a.[ImgFileName]\r\n                ,a.[IsSystem]\r\n                ,a.[IsNewArticle]\r\n                ,a.[ColumnMaster]\r\n                ,a.[IsExpand]\r\n                ,a.[ColumnStyleID]\r\n                ,a.[IsCascade]\r\n                ,a.[IsDisableEdit]\r\n                ,a.[IsNoCopy]\r\n                ,a.[ChannelID]\r\n                ,a.[IsAutoOrder]\r\n                ,a.[IsAutoAddNews]\r\n                ,a.[IsAutoReplNews]\r\n                ,a.[FormId]\r\n                ,a.[OptionFinish]\r\n                ,ISNULL(b.[Right],'00000000000000000000') AS [Right]\r\n                ,a.[isIntegral]\r\n                ,a.IsEssenceColumn\r\n                ,a.NeedAudit\r\n                ,a.ReplyFormId\r\n                \r\n            ";

            // The FROM clause and the extra select columns are built separately, so that each
            // option can add a join together with the columns that depend on it.
            StringBuilder fromBuilder = new StringBuilder(0x200);
            StringBuilder selectBuilder = new StringBuilder(0x200);
            // With no option, only the rights join is used and selectBuilder stays empty, so the
            // {3} slot below adds nothing.
            if (!option.HasValue)
            {
                // AppendFormat with an empty argument array appends the text as it is, because the
                // text contains no format placeholders.
                fromBuilder.AppendFormat("\r\n                    [CRM_BbsColumn] AS a \r\n                    LEFT JOIN FunCRM_GetEmployeeBBSRigth(@EmployeeTypeID) AS b ON a.[TypeID]=b.[ColumnTypeID]\r\n                ", new object[0]);
            }
            else if (option.Value == BBsCategoryOptionType.Today)
            {
                // Counts CRM_BBS rows created on the database server's current day (a DateDiff in
                // days of 0) with DATATYPE 1 or 10, grouped by STYLE. The same @ParentTypeId
                // pattern limits this subquery, so only styles under the requested branch are
                // counted.
                string todayStyleCountSql = "\r\n\r\n                        SELECT \r\n                            STYLE,COUNT(STYLE) AS STYLECOUNT \r\n                        FROM CRM_BBS \r\n                        WHERE \r\n                            DateDiff(Day,[CreateDate],GETDATE())=0 \r\n                            AND (DATATYPE = 1 OR DATATYPE=10) \r\n                            AND STYLE LIKE @ParentTypeId \r\n                        GROUP BY \r\n                            STYLE\r\n\r\n                    ";
                // The day-count subquery is joined on TypeID = STYLE. Columns with no posts today
                // get no match here, and ISNULL in the select then turns the missing count into 0.
                fromBuilder.AppendFormat("\r\n                        [CRM_BbsColumn] AS a \r\n                        LEFT JOIN FunCRM_GetEmployeeBBSRigth(@EmployeeTypeID) AS b ON a.[TypeID]=b.[ColumnTypeID]\r\n                        LEFT JOIN ({0}) AS C ON (A.TYPEID=C.STYLE)\r\n                    ", todayStyleCountSql);
                // The extra column text starts with a comma because it is placed directly after
                // the last entry of resultColumn.
                selectBuilder.Append("\r\n                        ,\r\n                        ISNULL(C.STYLECOUNT,0) AS STYLECOUNT\r\n                    ");
            }
            else if (option.Value == BBsCategoryOptionType.Master)
            {
                // Master joins CRM_Employee on ColumnMaster, so a column whose master has no
                // employee row still appears, with a NULL ColumnMasterName.
                fromBuilder.Append("\r\n                        [CRM_BbsColumn] AS a \r\n                        LEFT JOIN FunCRM_GetEmployeeBBSRigth(@EmployeeTypeID) AS b ON a.[TypeID]=b.[ColumnTypeID]\r\n                        LEFT JOIN CRM_Employee AS f ON a.ColumnMaster = f.TypeID\r\n                    ");
                // Adds the master's name as one more column after the shared list.
                selectBuilder.Append("\r\n                        ,\r\n                        f.Name AS ColumnMasterName\r\n                    ");
            }
            else
            {
                // Every other option value, including search, falls here and uses only the rights
                // join.
                fromBuilder.Append("\r\n                        [CRM_BbsColumn] AS a \r\n                        LEFT JOIN FunCRM_GetEmployeeBBSRigth(@EmployeeTypeID) AS b ON a.[TypeID]=b.[ColumnTypeID]\r\n                    ");
                selectBuilder.Append("");
            }
            StringBuilder cmdBuilder = new StringBuilder(0x200);
            // The placeholders are filled as follows: {1} is the column list, {3} is the option's
            // extra columns, {2} is the FROM text, and {0} is the rights filter, which is empty
            // for admins. A non-admin row is kept when character 5 or character 3 of its rights
            // string is '1', or when the caller is the column master. Where no rights row joins,
            // b.[Right] is NULL, so only the master test can keep the row.
            cmdBuilder.AppendFormat("SELECT {1} {3} FROM {2} WHERE a.[TypeID] LIKE @ParentTypeId {0} ", new object[] { isAdmin ? "" : "AND (SUBSTRING(b.[Right],5,1)='1' or SUBSTRING(b.[Right],3,1)='1' or a.ColumnMaster=@EmployeeTypeID)", resultColumn, fromBuilder, selectBuilder });
            // For search, the command is rebuilt without the rights filter and without
            // selectBuilder, so every row matching the pattern is returned whatever isAdmin is.
            if (option == BBsCategoryOptionType.search)
            {
                cmdBuilder.Clear();
                cmdBuilder.AppendFormat(" SELECT {0} FROM {1} WHERE a.[TypeID] LIKE @ParentTypeId ", resultColumn, fromBuilder);
            }
            // Both command forms end in a space, so the ORDER BY appends cleanly. Rows come back
            // sorted by SortTypeID first and then SortOrder.
            cmdBuilder.Append("ORDER BY a.[SortTypeID] ASC,a.[SortOrder] ASC");
            try
            {
                // The same @ParentTypeId parameter serves both the outer WHERE and, for Today, the
                // day-count subquery. Because it is used with LIKE, any wildcards must already be
                // in the value passed in.
                using (DbCommand command = DbInstance.GetSqlStringCommand(cmdBuilder.ToString()))
                {
                    DbInstance.AddInParameter(command, "@EmployeeTypeID", DbType.String, usertypeid);
                    DbInstance.AddInParameter(command, "@ParentTypeId", DbType.String, ParentTypeId);
                    // Only the first result table is returned. When nothing matches, it is an
                    // empty table that still has its columns.
                    return DbInstance.ExecuteDataSet(command).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                // This catch comes before the general one so that CrmCustomException is rethrown
                // as it is, instead of being logged and wrapped like other exceptions. All the
                // methods below repeat this three-level handling.
                throw;
            }
            catch (DbException exception)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exception));
                // The new ProgramException keeps only the message. The full exception, including
                // its stack trace, survives only in the log entry written just above.
                throw new ProgramException(exception.Message);
            }
            catch (Exception exception2)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exception2));
                throw new ProgramException(exception2.Message);
            }
        }

        /// <summary>
        /// Returns every column under the LIKE pattern for the settings screen. There is no rights
        /// join and no filter by user, and every row reports the same fixed Right value, so the
        /// caller sees full rights on all rows.
        /// </summary>
        public DataTable SelectCategoryListForSettings(string ParentTypeId)
        {
            // This is the same column list as SelectCategoryList, except that Right is a literal
            // instead of coming from the rights function.
            string resultColumn = @"
                a.[ID]
                ,a.[TypeID]
                ,a.[ParentTypeID]
                ,a.[SortTypeID]
                ,a.[SonNumber]
                ,a.[SonCounter]
                ,a.[SortOrder]
                ,a.[Name]
                ,a.[Description]
                ,a.[FontColor]
                ,a.[ImgFileName]
                ,a.[IsSystem]
                ,a.[IsNewArticle]
                ,a.[ColumnMaster]
                ,a.[IsExpand]
                ,a.[ColumnStyleID]
                ,a.[IsCascade]
                ,a.[IsDisableEdit]
                ,a.[IsNoCopy]
                ,a.[ChannelID]
                ,a.[IsAutoOrder]
                ,a.[IsAutoAddNews]
                ,a.[IsAutoReplNews]
                ,a.[FormId]
                ,a.[OptionFinish]
                ,[Right]='11111111111111111111'
                ,a.[isIntegral]
                ,a.IsEssenceColumn
                ,a.NeedAudit
                ,a.ReplyFormId
               
            ";

            StringBuilder fromBuilder = new StringBuilder(0x200);
            StringBuilder selectBuilder = new StringBuilder(0x200);

            // The FROM clause is the bare column table, because nothing here depends on the
            // current user.
            fromBuilder.AppendFormat(" [CRM_BbsColumn] AS a ");

            StringBuilder cmdBuilder = new StringBuilder(0x200);
            // selectBuilder is never filled in this method, so {2} always adds nothing.
            cmdBuilder.AppendFormat("SELECT {0} {2} FROM {1} WHERE a.[TypeID] LIKE @ParentTypeId ", resultColumn, fromBuilder, selectBuilder);
            // Rows are grouped by the first six characters of TypeID before the usual sort. For
            // example, TypeIDs 001002005 and 001001003 have the prefixes 001002 and 001001, so the
            // second row comes first even if its SortTypeID is larger.
            cmdBuilder.Append("ORDER BY SUBSTRING(a.TypeID,1,6),a.[SortTypeID] ASC,a.[SortOrder] ASC");

            try
            {
                using (DbCommand command = DbInstance.GetSqlStringCommand(cmdBuilder.ToString()))
                {
                    DbInstance.AddInParameter(command, "@ParentTypeId", DbType.String, ParentTypeId);
                    return DbInstance.ExecuteDataSet(command).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exception)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exception));
                throw new ProgramException(exception.Message);
            }
            catch (Exception exception2)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exception2));
                throw new ProgramException(exception2.Message);
            }
        }

        /// <summary>
        /// Loads one column's full row by exact TypeID, together with its master's name and its
        /// parent column's name. When no column has that TypeID, an empty table is returned.
        /// </summary>
        public DataTable SelectCategoryInfo(string columnTypeId)
        {
            // The table is joined to itself under the alias h to look up the parent's name. A root
            // column, or one whose ParentTypeID has no matching row, gets a NULL ParentName.
            string selectAllSql = @"
                SELECT 
                    a.*,
                    f.Name AS ColumnMasterName,
                    h.Name AS ParentName 
                FROM 
                    [CRM_BbsColumn] AS a 
                    LEFT JOIN CRM_Employee AS f ON a.ColumnMaster = f.TypeID
                    LEFT JOIN CRM_BbsColumn AS h ON a.ParentTypeID = h.TypeID
                WHERE 
                    a.[TypeID] = @TypeID";

            try
            {
                using (DbCommand command = DbInstance.GetSqlStringCommand(selectAllSql))
                {
                    DbInstance.AddInParameter(command, "@TypeID", DbType.String, columnTypeId);
                    // The TypeID is bound as a parameter and compared with '=', so LIKE wildcards
                    // in the value have no special meaning here.
                    return DbInstance.ExecuteDataSet(command).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exception)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exception));
                throw new ProgramException(exception.Message);
            }
            catch (Exception exception2)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exception2));
                throw new ProgramException(exception2.Message);
            }
        }

        /// <summary>
        /// Builds the whole column tree for one user in a single round trip. Three branch inserts
        /// fill a temp table in a fixed order, non-admins may get the missing root rows added, and
        /// the final select returns everything in insertion order. Each row carries rights, today's
        /// post count, master name and parent name.
        /// </summary>
        public DataTable SelectCategoryList(string usertypeid, bool isAdmin)
        {
            StringBuilder strCommand = new StringBuilder();
            // KeyID is an identity column. Its increasing values record the order of insertion,
            // and the final select sorts by it to rebuild the branch-by-branch order.
            strCommand.AppendFormat("CREATE TABLE #TempTable(KeyID INT IDENTITY(1,1),TypeID varchar(30) ,[name] varchar(50),SonCounter int,[right] varchar(50) ,STYLECOUNT int,ColumnMasterName varchar(50),ParentName varchar(50),IsCascade bit,IsDisableEdit bit,IsNoCopy bit,IsAutoOrder bit,IsAutoAddNews bit,IsAutoReplNews bit,IsSystem bit,IsNewArticle bit,IsExpand int,OptionFinish int,IsEssenceColumn bit, isIntegral int ,NeedAudit bit,ReplyFormId int,SonNumber int);");

            // The first branch takes rows whose TypeID contains 001001 anywhere, since the pattern
            // has % on both sides. The ORDER BY inside INSERT ... SELECT sets the order in which
            // identity values are assigned, so within the branch KeyID follows sortTypeID and then
            // sortorder. Non-admins get the same rights test as the other overload.
            strCommand.AppendFormat(@"insert into #TempTable(TypeID,[name],SonCounter,[right],STYLECOUNT,ColumnMasterName,ParentName,IsCascade,IsDisableEdit,IsNoCopy,IsAutoOrder,IsAutoAddNews,IsAutoReplNews,IsSystem,IsNewArticle,IsExpand,OptionFinish,IsEssenceColumn,isIntegral,NeedAudit,a.ReplyFormId,SonNumber) 
                                SELECT 
                                    a.typeID,
                                    a.name,
                                    a.SonCounter,
                                    ISNULL(b.[Right],'00000000000000000000') AS [Right],
                                    ISNULL(C.STYLECOUNT,0) AS STYLECOUNT,
                                    f.Name AS ColumnMasterName,
                                    h.Name AS ParentName 
                            ,a.IsCascade,a.IsDisableEdit,a.IsNoCopy,a.IsAutoOrder,a.IsAutoAddNews,a.IsAutoReplNews,a.IsSystem,a.IsNewArticle,a.IsExpand,a.OptionFinish,a.IsEssenceColumn,a.isIntegral,a.NeedAudit,a.ReplyFormId,a.SonNumber
                                FROM 
                                    [CRM_BbsColumn] AS a 
                                    LEFT JOIN FunCRM_GetEmployeeBBSRigth(@EmployeeTypeID) AS b ON a.[TypeID]=b.[ColumnTypeID]
                                    LEFT JOIN CRM_Employee AS f ON a.ColumnMaster = f.TypeID
                                    LEFT JOIN (SELECT STYLE,COUNT(STYLE) AS STYLECOUNT FROM CRM_BBS WHERE DateDiff(Day,[CreateDate],GETDATE())=0 AND (DATATYPE = 1 OR DATATYPE=10) GROUP BY STYLE) AS C ON (A.TYPEID=C.STYLE)
                                    LEFT JOIN CRM_BbsColumn AS h ON a.ParentTypeID = h.TypeID
                                WHERE 
                                    a.typeId like '%001001%' {0}  order by a.sortTypeID ,a.sortorder asc ",
                                  isAdmin ? "" : "AND (SUBSTRING([Right],5,1)='1' or SUBSTRING([Right],3,1)='1' or a.ColumnMaster=@EmployeeTypeID)");

            // The second branch, for TypeIDs containing 001002, is inserted after the first, so
            // all its KeyIDs are higher than those of the first branch.
            strCommand.AppendFormat(@"insert into #TempTable (TypeID,[name],SonCounter,[right],STYLECOUNT,ColumnMasterName,ParentName,IsCascade,IsDisableEdit,IsNoCopy,IsAutoOrder,IsAutoAddNews,IsAutoReplNews,IsSystem,IsNewArticle,IsExpand,OptionFinish,IsEssenceColumn,isIntegral,NeedAudit,ReplyFormId,SonNumber) 
                                    SELECT 
                                     a.typeID,
                                    a.name,
                                    a.SonCounter,
                                    ISNULL(b.[Right],'00000000000000000000') AS [Right],
                                    ISNULL(C.STYLECOUNT,0) AS STYLECOUNT,
                                    f.Name AS ColumnMasterName,
                                    h.Name AS ParentName 
                            ,a.IsCascade,a.IsDisableEdit,a.IsNoCopy,a.IsAutoOrder,a.IsAutoAddNews,a.IsAutoReplNews,a.IsSystem,a.IsNewArticle,a.IsExpand,a.OptionFinish,a.IsEssenceColumn,a.isIntegral,a.NeedAudit,a.ReplyFormId,a.SonNumber
                                FROM 
                                    [CRM_BbsColumn] AS a 
                                    LEFT JOIN FunCRM_GetEmployeeBBSRigth(@EmployeeTypeID) AS b ON a.[TypeID]=b.[ColumnTypeID]
                                    LEFT JOIN CRM_Employee AS f ON a.ColumnMaster = f.TypeID
                                    LEFT JOIN (SELECT STYLE,COUNT(STYLE) AS STYLECOUNT FROM CRM_BBS WHERE DateDiff(Day,[CreateDate],GETDATE())=0 AND (DATATYPE = 1 OR DATATYPE=10) GROUP BY STYLE) AS C ON (A.TYPEID=C.STYLE)
                                    LEFT JOIN CRM_BbsColumn AS h ON a.ParentTypeID = h.TypeID
                                WHERE 
                                    a.typeId like '%001002%' {0}  order by a.sortTypeID ,a.sortorder asc ",
                                  isAdmin ? "" : "AND (SUBSTRING([Right],5,1)='1' or SUBSTRING([Right],3,1)='1' or a.ColumnMaster=@EmployeeTypeID)");

            // The third branch, for TypeIDs containing 001003, is inserted last among the filtered
            // branches and uses the same join and filter text.
            strCommand.AppendFormat(@"insert into #TempTable (TypeID,[name],SonCounter,[right],STYLECOUNT,ColumnMasterName,ParentName,IsCascade,IsDisableEdit,IsNoCopy,IsAutoOrder,IsAutoAddNews,IsAutoReplNews,IsSystem,IsNewArticle,IsExpand,OptionFinish,IsEssenceColumn,isIntegral,NeedAudit,ReplyFormId,SonNumber) 
                                    SELECT 
                                     a.typeID,
                                    a.name,
                                    a.SonCounter,
                                    ISNULL(b.[Right],'00000000000000000000') AS [Right],
                                    ISNULL(C.STYLECOUNT,0) AS STYLECOUNT,
                                    f.Name AS ColumnMasterName,
                                    h.Name AS ParentName 
                            ,a.IsCascade,a.IsDisableEdit,a.IsNoCopy,a.IsAutoOrder,a.IsAutoAddNews,a.IsAutoReplNews,a.IsSystem,a.IsNewArticle,a.IsExpand,a.OptionFinish,a.IsEssenceColumn,a.isIntegral,a.NeedAudit,a.ReplyFormId,a.SonNumber
                                FROM 
                                    [CRM_BbsColumn] AS a 
                                    LEFT JOIN FunCRM_GetEmployeeBBSRigth(@EmployeeTypeID) AS b ON a.[TypeID]=b.[ColumnTypeID]
                                    LEFT JOIN CRM_Employee AS f ON a.ColumnMaster = f.TypeID
                                    LEFT JOIN (SELECT STYLE,COUNT(STYLE) AS STYLECOUNT FROM CRM_BBS WHERE DateDiff(Day,[CreateDate],GETDATE())=0 AND (DATATYPE = 1 OR DATATYPE=10) GROUP BY STYLE) AS C ON (A.TYPEID=C.STYLE)
                                    LEFT JOIN CRM_BbsColumn AS h ON a.ParentTypeID = h.TypeID
                                WHERE 
                                    a.typeId like '%001003%' {0}  order by a.sortTypeID ,a.sortorder asc ",
                                  isAdmin ? "" : "AND (SUBSTRING([Right],5,1)='1' or SUBSTRING([Right],3,1)='1' or a.ColumnMaster=@EmployeeTypeID)");
           
            // A non-admin's rights filter can drop the three root rows. Those not already present
            // are added back here without any rights check, so they come last, after all branch rows.
            if (!isAdmin)
            {
                // The NOT EXISTS check keeps a root row that already passed the rights filter from
                // being inserted twice. COLLATE DATABASE_DEFAULT makes the comparison between the
                // temp table's column and the base table's column use one collation, so mismatched
                // collations do not raise a conflict error.
                strCommand.Append(@"
                            insert into #TempTable(TypeID,[name],SonCounter,[right],STYLECOUNT,ColumnMasterName,ParentName,IsCascade,IsDisableEdit,IsNoCopy,IsAutoOrder,IsAutoAddNews,IsAutoReplNews,IsSystem,IsNewArticle,IsExpand,OptionFinish,IsEssenceColumn,isIntegral,NeedAudit,ReplyFormId,SonNumber) 
                            SELECT a.typeID,
                                    a.name,
                                    a.SonCounter,ISNULL(b.[Right],'00000000000000000000') AS [Right],ISNULL(C.STYLECOUNT,0) AS STYLECOUNT,f.Name AS ColumnMasterName,h.Name AS ParentName                             ,a.IsCascade,a.IsDisableEdit,a.IsNoCopy,a.IsAutoOrder,a.IsAutoAddNews,a.IsAutoReplNews,a.IsSystem,a.IsNewArticle,a.IsExpand,a.OptionFinish,a.IsEssenceColumn,a.isIntegral,a.NeedAudit,a.ReplyFormId,a.SonNumber
                            FROM [CRM_BbsColumn] AS a 
                            LEFT JOIN FunCRM_GetEmployeeBBSRigth(@EmployeeTypeID) AS b ON a.[TypeID]=b.[ColumnTypeID]
                            LEFT JOIN CRM_Employee AS f ON a.ColumnMaster = f.TypeID
                            LEFT JOIN (SELECT STYLE,COUNT(STYLE) AS STYLECOUNT FROM CRM_BBS 
                            WHERE DateDiff(Day,[CreateDate],GETDATE())=0 AND (DATATYPE = 1 OR DATATYPE=10) GROUP BY STYLE) AS C ON (A.TYPEID=C.STYLE)
                            LEFT JOIN CRM_BbsColumn AS h ON a.ParentTypeID = h.TypeID
                            WHERE (a.[TypeID] = '001001' or a.[TypeID] = '001002' or a.[TypeID] = '001003') AND NOT EXISTS (SELECT 1 FROM #TempTable t WHERE t.TypeID = a.[TypeID] COLLATE DATABASE_DEFAULT) "
                    );
            }
            // This is the only statement in the batch that returns rows, so it becomes Tables[0].
            // The temp table is dropped in the same batch once the select has run.
            strCommand.Append("select * from #TempTable order by keyID asc ;drop table #TempTable");
            try
            {
                using (DbCommand command = DbInstance.GetSqlStringCommand(strCommand.ToString()))
                {
                    // The employee TypeID is the batch's only parameter. It feeds both the rights
                    // function and the column-master test.
                    DbInstance.AddInParameter(command, "EmployeeTypeID", DbType.String, usertypeid);
                    return DbInstance.ExecuteDataSet(command).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exception)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exception));
                throw new ProgramException(exception.Message);
            }
            catch (Exception exception2)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exception2));
                throw new ProgramException(exception2.Message);
            }
        }

        /// <summary>
        /// Returns the direct children of one column, matched on ParentTypeID equality and ordered
        /// by SortOrder. Deeper descendants are not included.
        /// </summary>
        public DataTable SelectCategoryChildList(string parentTypeID)
        {
            try
            {
                // Each child is returned as the full table row, with no joins.
                string strCommand = @"SELECT 
                                                * 
                                                FROM CRM_BbsColumn 
                                                WHERE ParentTypeID = @ParentTypeID 
                                                ORDER BY SortOrder";

                using (DbCommand command = DbInstance.GetSqlStringCommand(strCommand))
                {
                    DbInstance.AddInParameter(command, "@ParentTypeID", DbType.String, StringExt.ReplaceSqlInjectChar(parentTypeID));
                    return DbInstance.ExecuteDataSet(command).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exception)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exception));
                throw new ProgramException(exception.Message);
            }
            catch (Exception exception2)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exception2));
                throw new ProgramException(exception2.Message);
            }
        }

        /// <summary>
        /// Creates a column through spCRM_BbsColumnAdd and returns the procedure's return code. On
        /// success (code 0), the new TypeID generated by the procedure is written back into
        /// newInfo, so the argument is changed. On any other code, newInfo.TypeID is left
        /// untouched.
        /// </summary>
        public int Insert(BbsCategoryInfo newInfo)
        {
            try
            {
                // The new column's TypeID is not sent; it comes back from the procedure through
                // the output parameter.
                using (DbCommand storedProcCommand = DbInstance.GetStoredProcCommand("spCRM_BbsColumnAdd"))
                {
                    DbInstance.AddInParameter(storedProcCommand, "@chvParentTypeID", DbType.String, newInfo.ParentTypeID);
                    DbInstance.AddInParameter(storedProcCommand, "@chvName", DbType.String, newInfo.Name);
                    DbInstance.AddInParameter(storedProcCommand, "@chvDescription", DbType.String, newInfo.Description);
                    DbInstance.AddInParameter(storedProcCommand, "@intIsNewArticle", DbType.Int32, newInfo.IsNewArticle);
                    DbInstance.AddInParameter(storedProcCommand, "@intIsExpand", DbType.Int32, newInfo.IsExpand);
                    DbInstance.AddInParameter(storedProcCommand, "@intIsCascade", DbType.Int32, newInfo.IsCascade);
                    DbInstance.AddInParameter(storedProcCommand, "@intIsDisableEdit", DbType.Int32, newInfo.IsDisableEdit);
                    DbInstance.AddInParameter(storedProcCommand, "@intIsNoCopy", DbType.Int32, newInfo.IsNoCopy);
                    DbInstance.AddInParameter(storedProcCommand, "@chvFontColor", DbType.String, newInfo.FontColor);
                    DbInstance.AddInParameter(storedProcCommand, "@chvImgFileName", DbType.String, newInfo.ImageFileName);
                    DbInstance.AddInParameter(storedProcCommand, "@chvColumnMaster", DbType.String, newInfo.ColumnMaster);
                    DbInstance.AddInParameter(storedProcCommand, "@intColumnStyleID", DbType.Int32, newInfo.ColumnStyleID);
                    DbInstance.AddInParameter(storedProcCommand, "@ChannelID", DbType.Int32, newInfo.ChannelID);
                    DbInstance.AddInParameter(storedProcCommand, "@IsAutoOrder", DbType.Int32, newInfo.IsAutoOrder);
                    DbInstance.AddInParameter(storedProcCommand, "@IsAutoAddNews", DbType.Int32, newInfo.IsAutoAddNews);
                    DbInstance.AddInParameter(storedProcCommand, "@IsAutoReplNews", DbType.Int32, newInfo.IsAutoReplayNews);
                    DbInstance.AddInParameter(storedProcCommand, "@FormID", DbType.Int32, newInfo.FormId);
                    DbInstance.AddInParameter(storedProcCommand, "@OptionFinish", DbType.Int32, newInfo.OptionFinish);
                    DbInstance.AddInParameter(storedProcCommand, "@isIntegral", DbType.Int32, newInfo.isIntegral);
                    // The model's IsEssenceColumn value is sent under the procedure parameter name
                    // @IsEssenceCRM.
                    DbInstance.AddInParameter(storedProcCommand, "@IsEssenceCRM", DbType.Boolean, newInfo.IsEssenceColumn);
                    DbInstance.AddInParameter(storedProcCommand, "@NeedAudit", DbType.Boolean, newInfo.NeedAudit);
                    DbInstance.AddInParameter(storedProcCommand, "@ReplyFormID", DbType.Int32, newInfo.ReplyFormId);
                    // The output parameter holds up to 30 characters, matching the varchar(30)
                    // used for TypeID in the temp table of the tree query.
                    DbInstance.AddOutParameter(storedProcCommand, "@chvTypeID", DbType.String, 30);
                    // The procedure's return value is collected under the name @Error and used as
                    // the success code.
                    DbInstance.AddParameter(storedProcCommand, "@Error", DbType.Int32, ParameterDirection.ReturnValue, string.Empty, DataRowVersion.Original, null);
                    DbInstance.ExecuteNonQuery(storedProcCommand);
                    // The output and return values can only be read after ExecuteNonQuery has run
                    // the procedure.
                    int error = Convert.ToInt32(DbInstance.GetParameterValue(storedProcCommand, "@Error"));
                    if (error == 0)
                    {
                        // The output value is read only when the code is 0, so a failed add never
                        // overwrites the caller's TypeID.
                        newInfo.TypeID = DbInstance.GetParameterValue(storedProcCommand, "@chvTypeID").ToString();
                    }
                    return error;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exception)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exception));
                throw new ProgramException(exception.Message);
            }
            catch (Exception exception2)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exception2));
                throw new ProgramException(exception2.Message);
            }
        }

        /// <summary>
        /// Saves an existing column through spCRM_BbsColumnEdit, identified by newInfo.TypeID, and
        /// returns the procedure's return code. Unlike Insert, newInfo is not changed.
        /// </summary>
        public int Update(BbsCategoryInfo newInfo)
        {
            try
            {
                using (DbCommand storedProcCommand = DbInstance.GetStoredProcCommand("spCRM_BbsColumnEdit"))
                {
                    DbInstance.AddInParameter(storedProcCommand, "@chvTypeID", DbType.String, newInfo.TypeID);
                    DbInstance.AddInParameter(storedProcCommand, "@chvParentTypeID", DbType.String, newInfo.ParentTypeID);
                    DbInstance.AddInParameter(storedProcCommand, "@chvName", DbType.String, newInfo.Name);
                    DbInstance.AddInParameter(storedProcCommand, "@chvDescription", DbType.String, newInfo.Description);
                    DbInstance.AddInParameter(storedProcCommand, "@intIsNewArticle", DbType.Int32, newInfo.IsNewArticle);
                    DbInstance.AddInParameter(storedProcCommand, "@intIsExpand", DbType.Int32, newInfo.IsExpand);
                    DbInstance.AddInParameter(storedProcCommand, "@intIsCascade", DbType.Int32, newInfo.IsCascade);
                    DbInstance.AddInParameter(storedProcCommand, "@intIsDisableEdit", DbType.Int32, newInfo.IsDisableEdit);
                    DbInstance.AddInParameter(storedProcCommand, "@intIsNoCopy", DbType.Int32, newInfo.IsNoCopy);
                    DbInstance.AddInParameter(storedProcCommand, "@chvFontColor", DbType.String, newInfo.FontColor);
                    DbInstance.AddInParameter(storedProcCommand, "@chvImgFileName", DbType.String, newInfo.ImageFileName);
                    DbInstance.AddInParameter(storedProcCommand, "@chvColumnMaster", DbType.String, newInfo.ColumnMaster);
                    DbInstance.AddInParameter(storedProcCommand, "@intColumnStyleID", DbType.Int32, newInfo.ColumnStyleID);
                    DbInstance.AddInParameter(storedProcCommand, "@ChannelID", DbType.Int32, newInfo.ChannelID);
                    DbInstance.AddInParameter(storedProcCommand, "@IsAutoOrder", DbType.Int32, newInfo.IsAutoOrder);
                    DbInstance.AddInParameter(storedProcCommand, "@IsAutoAddNews", DbType.Int32, newInfo.IsAutoAddNews);
                    DbInstance.AddInParameter(storedProcCommand, "@IsAutoReplNews", DbType.Int32, newInfo.IsAutoReplayNews);
                    DbInstance.AddInParameter(storedProcCommand, "@FormID", DbType.Int32, newInfo.FormId);
                    DbInstance.AddInParameter(storedProcCommand, "@OptionFinish", DbType.Int32, newInfo.OptionFinish);
                    DbInstance.AddInParameter(storedProcCommand, "@isIntegral", DbType.Int32, newInfo.isIntegral);
                    DbInstance.AddInParameter(storedProcCommand, "@NeedAudit", DbType.Boolean, newInfo.NeedAudit);
                    DbInstance.AddInParameter(storedProcCommand, "@ReplyFormID", DbType.Int32, newInfo.ReplyFormId);
                    DbInstance.AddParameter(storedProcCommand, "@Error", DbType.Int32, ParameterDirection.ReturnValue, string.Empty, DataRowVersion.Original, null);
                    DbInstance.ExecuteNonQuery(storedProcCommand);
                    // The return code is passed back unchanged; deciding what a nonzero value
                    // means is left to the caller.
                    return Convert.ToInt32(DbInstance.GetParameterValue(storedProcCommand, "@Error"));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exception)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exception));
                throw new ProgramException(exception.Message);
            }
            catch (Exception exception2)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exception2));
                throw new ProgramException(exception2.Message);
            }
        }

        /// <summary>
        /// Stores a column's assigned people or posts, one CRM_BbsColumnCoEmployee row per list
        /// item, in a single batch. Existing rows are not removed first.
        /// </summary>
        public void InsertExcutorOrReceiver(System.Collections.Generic.List<BbsRangeInfo> excutorOrReceiverList, string typeID)
        {
            try
            {
                //构造动态SQL,因为这里会有的为人员,有的为岗位时,SQL不一样,所以此处构造不同的SQL
                int intItem = 0;
                StringBuilder stbSQl = new StringBuilder();
                foreach (BbsRangeInfo item in excutorOrReceiverList)
                {
                    // Each INSERT gets its own numbered value parameter, such as @itypeId0 and
                    // @itypeId1. Style is written into the SQL text from item.UseType as a quoted
                    // literal, and UserRange as the integer value of RangeType. For two items the
                    // batch holds two INSERT statements that share @typeId.
                    stbSQl.Append(string.Format("insert into CRM_BbsColumnCoEmployee(ColumnTypeId,Style,UserRange,DataValue)" +
                        "values(@typeId,'{0}',{1},@itypeId" + intItem.ToString() + ");", item.UseType.ToString(), (int)(item.RangeType)));
                    // The counter here and the one in the binding loop below must advance over the
                    // same list in the same order, so that each @itypeIdN gets the TypeID of the
                    // item whose statement used N.
                    intItem = intItem + 1;
                }
                // An empty list returns without touching the database. A null list throws in the
                // foreach above, and that exception is logged and rethrown as ProgramException.
                if (stbSQl.Length == 0)
                {
                    return;
                }
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(stbSQl.ToString()))
                {
                    //设置参数
                    intItem = 0;
                    // One column parameter is shared by every INSERT in the batch.
                    DbInstance.AddInParameter(dbCommand, "@TypeID", DbType.String, typeID);
                    foreach (BbsRangeInfo item in excutorOrReceiverList)
                    {
                        DbInstance.AddInParameter(dbCommand, "@itypeId" + intItem.ToString(), DbType.String, item.TypeID);
                        intItem = intItem + 1;
                    }
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exception)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exception));
                throw new ProgramException(exception.Message);
            }
            catch (Exception exception2)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exception2));
                throw new ProgramException(exception2.Message);
            }
        }

        /// <summary>
        /// Removes every assignment row for the column. Paired with InsertExcutorOrReceiver, it
        /// replaces the whole set.
        /// </summary>
        public void DeleteExcutorOrReceiver(string typeID)
        {
            try
            {
                string strCommand = @"DELETE FROM CRM_BbsColumnCoEmployee WHERE ColumnTypeId = @TypeID;";

                using (DbCommand command = DbInstance.GetSqlStringCommand(strCommand))
                {
                    DbInstance.AddInParameter(command, "@TypeID", DbType.String, typeID);
                    DbInstance.ExecuteNonQuery(command);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exception)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exception));
                throw new ProgramException(exception.Message);
            }
            catch (Exception exception2)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exception2));
                throw new ProgramException(exception2.Message);
            }
        }

        /// <summary>
        /// Deletes a column through spCRM_BbsColumnDelete. No return value is read, so a failure
        /// shows up only as an exception.
        /// </summary>
        public void Delete(string typeId)
        {
            try
            {
                using (DbCommand storedProcCommand = DbInstance.GetStoredProcCommand("spCRM_BbsColumnDelete"))
                {
                    DbInstance.AddInParameter(storedProcCommand, "@chvTypeID", DbType.String, StringExt.ReplaceSqlInjectChar(typeId));
                    DbInstance.ExecuteNonQuery(storedProcCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exception)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exception));
                throw new ProgramException(exception.Message);
            }
            catch (Exception exception2)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exception2));
                throw new ProgramException(exception2.Message);
            }
        }

        /// <summary>
        /// Handles the posts of a column being removed. When isMove is true, posts are moved to the
        /// new column; when it is false or null, they are deleted. Both statements touch only
        /// CRM_BBS rows whose DataType is not 0.
        /// </summary>
        public void TopicOperationSetting(string newColumnTypeId, string oldColumnTypeId, bool? isMove)
        {
            try
            {
                string strCommand = string.Empty;
                // A null isMove counts as false, so it deletes posts.
                if ((isMove.HasValue) && isMove.Value)
                {
                    strCommand = "UPDATE CRM_BBS SET Style = @NewColumnTypeID WHERE Style = @OldColumnTypeID AND DataType <> 0";
                }
                else
                {
                    // In this branch newColumnTypeId is not used. The parameter is still bound
                    // below, because both branches share one binding block.
                    strCommand = "DELETE FROM CRM_BBS WHERE Style = @OldColumnTypeID AND DataType <> 0";
                }

                using (DbCommand command = DbInstance.GetSqlStringCommand(strCommand))
                {
                    DbInstance.AddInParameter(command, "@NewColumnTypeID", DbType.String, StringExt.ReplaceSqlInjectChar(newColumnTypeId));
                    DbInstance.AddInParameter(command, "@OldColumnTypeID", DbType.String, StringExt.ReplaceSqlInjectChar(oldColumnTypeId));
                    DbInstance.ExecuteNonQuery(command);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exception)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exception));
                throw new ProgramException(exception.Message);
            }
            catch (Exception exception2)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exception2));
                throw new ProgramException(exception2.Message);
            }
        }

        /// <summary>
        /// Moves one post to another column, together with every row whose ParentTypeID is that
        /// post's TypeID. Rows whose DataType is 0 are skipped.
        /// </summary>
        public void TopicOperationSetting(string columnTypeId, string artcleId)
        {
            try
            {
                // Only one level of children is reached: rows whose ParentTypeID is a child's
                // TypeID are not moved.
                string strCommand = "UPDATE CRM_BBS SET Style = @ColumnTypeID WHERE (TypeID = @TypeID OR ParentTypeID=@TypeID) AND DataType <> 0";
                using (DbCommand command = DbInstance.GetSqlStringCommand(strCommand))
                {
                    DbInstance.AddInParameter(command, "@ColumnTypeID", DbType.String, columnTypeId);
                    DbInstance.AddInParameter(command, "@TypeID", DbType.String, artcleId);
                    DbInstance.ExecuteNonQuery(command);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exception)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exception));
                throw new ProgramException(exception.Message);
            }
            catch (Exception exception2)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exception2));
                throw new ProgramException(exception2.Message);
            }
        }

        /// <summary>
        /// Runs spCRM_BbsColumnRefresh with no parameters. Its result is neither read nor returned.
        /// </summary>
        public void RefreshColumn()
        {
            try
            {
                DbInstance.ExecuteNonQuery(CommandType.StoredProcedure, "spCRM_BbsColumnRefresh");
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exception)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exception));
                throw new ProgramException(exception.Message);
            }
            catch (Exception exception2)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exception2));
                throw new ProgramException(exception2.Message);
            }
        }

        /// <summary>
        /// Moves or merges the source column into the target column, using whichever procedure op
        /// selects, and returns that procedure's return code.
        /// </summary>
        public int CategoryMoveAndMerge(string targetTypeId, string sourceTypeId, string op)
        {
            try
            {
                string commandText = "spCRM_BbsColumnMove";
                // Only the exact, case-sensitive string "merge" selects the merge procedure. Any
                // other value, including null, selects the move procedure.
                if (op == "merge")
                {
                    commandText = "spCRM_BbsColumnMerge";
                }

                using (DbCommand command = DbInstance.GetStoredProcCommand(commandText))
                {
                    DbInstance.AddInParameter(command, "@chvSourceTypeID", DbType.String, sourceTypeId);
                    DbInstance.AddInParameter(command, "@chvDestinationTypeID", DbType.String, targetTypeId);
                    // The return value is declared as a string parameter and converted to int
                    // after the procedure runs, so the result is the procedure's numeric return
                    // code.
                    DbInstance.AddParameter(command, "@nRetVal", DbType.String, ParameterDirection.ReturnValue, "", DataRowVersion.Current, null);
                    DbInstance.ExecuteNonQuery(command);
                    return Convert.ToInt32(command.Parameters["@nRetVal"].Value);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exception)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exception));
                throw new ProgramException(exception.Message);
            }
            catch (Exception exception2)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exception2));
                throw new ProgramException(exception2.Message);
            }
        }

        /// <summary>
        /// Sets SortOrder for several columns in one batch. The input is a comma-separated list of
        /// "ID:order" pairs.
        /// </summary>
        public void UpdateOrderSetting(string orderSetting)
        {
            try
            {
                StringBuilder sqlBuilder = new StringBuilder(0x200);
                int index = 0;
                // For example, "12:1,15:2" splits into two entries, and the batch gets two UPDATE
                // statements. The first binds @ID0="12" and @sortOrder0="1"; the second binds
                // @ID1="15" and @sortOrder1="2".
                string[] settingArray = orderSetting.Split(new char[] { ',' });
                foreach (string setting in settingArray)
                {
                    // The numbering here must match the index used while binding below, because
                    // each statement refers to its parameters by number.
                    sqlBuilder.AppendFormat("UPDATE CRM_BbsColumn SET SortOrder=@sortOrder{0} Where ID=@ID{0};", index.ToString());
                    index++;
                }
                if (sqlBuilder.Length > 0)
                {
                    using (DbCommand command = DbInstance.GetSqlStringCommand(sqlBuilder.ToString()))
                    {
                        index = 0;
                        foreach (string setting in settingArray)
                        {
                            // An entry without ':' has no second part. This includes the single
                            // empty entry produced by an empty input string. Indexing it throws,
                            // and the general handler logs the exception and rethrows it as
                            // ProgramException.
                            string[] idAndOrder = setting.Split(new char[] { ':' });
                            // Both values are bound as strings, and the database converts them to
                            // the column types when the statement runs.
                            DbInstance.AddInParameter(command, "@sortOrder" + index.ToString(), DbType.String, idAndOrder[1]);
                            DbInstance.AddInParameter(command, "@ID" + index.ToString(), DbType.String, idAndOrder[0]);
                            index++;
                        }
                        DbInstance.ExecuteNonQuery(command);
                    }
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exception)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exception));
                throw new ProgramException(exception.Message);
            }
            catch (Exception exception2)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exception2));
                throw new ProgramException(exception2.Message);
            }
        }

        /// <summary>
        /// Sets the master of one column, matched on TypeID, to the given employee TypeID.
        /// </summary>
        public void UpdateColumnMaster(string columnID, string columnMasterTypeID)
        {
            try
            {
                string strCommand = "UPDATE CRM_BbsColumn SET ColumnMaster = @ColumnMasterTypeID WHERE TypeID = @ColumnID";
                using (DbCommand command = DbInstance.GetSqlStringCommand(strCommand))
                {
                    DbInstance.AddInParameter(command, "@ColumnMasterTypeID", DbType.String, StringExt.ReplaceSqlInjectChar(columnMasterTypeID));
                    DbInstance.AddInParameter(command, "@ColumnID", DbType.String, StringExt.ReplaceSqlInjectChar(columnID));
                    DbInstance.ExecuteNonQuery(command);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exception)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exception));
                throw new ProgramException(exception.Message);
            }
            catch (Exception exception2)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exception2));
                throw new ProgramException(exception2.Message);
            }
        }

        /// <summary>
        /// Replaces one column's description, matched on TypeID. The content is stored exactly as
        /// given.
        /// </summary>
        public void UpdateDescription(string id, string content)
        {
            try
            {
                string strCommand = "UPDATE CRM_BbsColumn SET Description = @Description WHERE TypeID = @ColumnID";
                using (DbCommand command = DbInstance.GetSqlStringCommand(strCommand))
                {
                    DbInstance.AddInParameter(command, "@Description", DbType.String, content);
                    DbInstance.AddInParameter(command, "@ColumnID", DbType.String, id);
                    DbInstance.ExecuteNonQuery(command);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exception)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exception));
                throw new ProgramException(exception.Message);
            }
            catch (Exception exception2)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exception2));
                throw new ProgramException(exception2.Message);
            }
        }

        /// <summary>
        /// Sets a column's master like UpdateColumnMaster, but first turns a null, empty or blank
        /// master id into an empty string. Clearing the master therefore stores '' and never passes
        /// null or spaces through.
        /// </summary>
        public void UpdateMaster(string id, string matserId)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(matserId))
                {
                    matserId = "";
                }
                string strCommand = "UPDATE CRM_BbsColumn SET ColumnMaster = @MatserTypeId WHERE TypeID = @ColumnID";
                using (DbCommand command = DbInstance.GetSqlStringCommand(strCommand))
                {
                    DbInstance.AddInParameter(command, "@MatserTypeId", DbType.String, matserId);
                    DbInstance.AddInParameter(command, "@ColumnID", DbType.String, id);
                    DbInstance.ExecuteNonQuery(command);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exception)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exception));
                throw new ProgramException(exception.Message);
            }
            catch (Exception exception2)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exception2));
                throw new ProgramException(exception2.Message);
            }
        }

        /// <summary>
        /// Sets the IsToCustomerPlatform flag on a single CRM_BBS row, matched on its TypeID.
        /// </summary>
        public void UpdateDisplay(string topicId, bool isToCustomerPlatform)
        {
            try
            {
                string strCommand = "UPDATE CRM_BBS SET IsToCustomerPlatform = @IsToCustomerPlatform WHERE TypeID = @topicId";
                using (DbCommand command = DbInstance.GetSqlStringCommand(strCommand))
                {
                    DbInstance.AddInParameter(command, "@topicId", DbType.String, topicId);
                    DbInstance.AddInParameter(command, "@isToCustomerPlatform", DbType.Boolean, isToCustomerPlatform);
                    DbInstance.ExecuteNonQuery(command);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exception)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exception));
                throw new ProgramException(exception.Message);
            }
            catch (Exception exception2)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exception2));
                throw new ProgramException(exception2.Message);
            }
        }

        /// <summary>
        /// Lists a column's assignments with display names. Rows with UserRange 0 are resolved
        /// against employees and rows with UserRange 1 against posts. Inner joins drop assignments
        /// whose target row no longer exists, and rows with any other UserRange are not returned.
        /// </summary>
        public DataTable SelectExcutorOrReceiverList(string typeId)
        {
            try
            {
                // UNION ALL keeps duplicates, and the result always has the columns TypeID, Name,
                // Style and UserRange in that order.
                string strCommand = @"SELECT 
                                    b.TypeID,
                                    b.Name,
                                    a.Style,
                                    a.UserRange
                                FROM CRM_BbsColumnCoEmployee a
                                INNER JOIN dbo.CRM_Employee b ON b.TypeID=a.DataValue
                                WHERE a.ColumnTypeId=@ColumnTypeId AND a.UserRange=0  --人员
                                UNION ALL
                                SELECT
                                    b.TypeID,
                                    b.Name,
                                    a.Style,
                                    a.UserRange
                                FROM CRM_BbsColumnCoEmployee a
                                INNER JOIN dbo.CRM_DutyTable b ON b.TypeID=a.DataValue
                                WHERE a.ColumnTypeId=@ColumnTypeId AND a.UserRange=1  --岗位";
                using (DbCommand command = DbInstance.GetSqlStringCommand(strCommand))
                {
                    DbInstance.AddInParameter(command, "@ColumnTypeId", DbType.String, typeId);
                    return DbInstance.ExecuteDataSet(command).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exception)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exception));
                throw new ProgramException(exception.Message);
            }
            catch (Exception exception2)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exception2));
                throw new ProgramException(exception2.Message);
            }
        }

        /// <summary>
        /// Like SelectExcutorOrReceiverList, but each assigned post is expanded into the employees
        /// who hold it through CRM_DutyCoEmployee. Every output row therefore names an employee.
        /// </summary>
        public DataTable SelectExcutorOrReceiverDetailList(string typeId)
        {
            try
            {
                // The columns come in a different order than in the list query: Style, UserRange,
                // TypeID, Name. Rows that come from a post keep UserRange 1 but carry the
                // employee's TypeID and Name. Since UNION ALL does not remove duplicates, an
                // employee assigned both directly and through a post, or through two posts,
                // appears once for each path.
                string strCommand = @"SELECT  a.Style ,
                                            a.UserRange ,
                                            b.TypeID ,
                                            b.Name
                                    FROM    CRM_BbsColumnCoEmployee a
                                            INNER JOIN dbo.CRM_Employee b ON b.TypeID = a.DataValue
                                    WHERE   a.ColumnTypeId = @ColumnTypeId
                                            AND a.UserRange = 0
                                    UNION ALL
                                    SELECT  a.Style ,
                                            a.UserRange ,
                                            c.TypeID ,
                                            c.Name
                                    FROM    ( SELECT    b.TypeID ,
                                                        b.Name ,
                                                        a.Style ,
                                                        a.UserRange
                                              FROM      CRM_BbsColumnCoEmployee a
                                                        INNER JOIN dbo.CRM_DutyTable b ON b.TypeID = a.DataValue
                                              WHERE     a.ColumnTypeId = @ColumnTypeId
                                                        AND a.UserRange = 1
                                            ) a
                                            INNER JOIN CRM_DutyCoEmployee b ON a.TypeID = b.DutyTypeID
                                            INNER JOIN CRM_Employee c ON c.TypeID = b.CoEmployeeTypeID
                                    ";
                using (DbCommand command = DbInstance.GetSqlStringCommand(strCommand))
                {
                    DbInstance.AddInParameter(command, "@ColumnTypeId", DbType.String, typeId);
                    return DbInstance.ExecuteDataSet(command).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exception)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exception));
                throw new ProgramException(exception.Message);
            }
            catch (Exception exception2)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exception2));
                throw new ProgramException(exception2.Message);
            }
        
        }
    }
}
