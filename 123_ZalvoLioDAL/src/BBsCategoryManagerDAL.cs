/*
 * Reads and changes knowledge-base category rows in CRM_BbsColumn, along with the articles in
 * CRM_BBS that point at a category through their Style column. Each operation builds either SQL
 * text or a stored-procedure command on DbInstance and binds most values as parameters; queries
 * return the first table of the resulting DataSet. The list queries read CurrentUserInfo: its
 * TypeID is bound as @EmployeeTypeID for the per-employee rights function, and IsAdmin decides
 * whether a permission filter is added. Every public method uses the same catch chain, so callers
 * see either a CrmCustomException unchanged or a ProgramException after the error has been logged.
 */
using System.Data;
using System.Data.Common;
using System.Text;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using UILang = ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Frame.Db;
using System;

namespace ZalvoLio.DAL
{
    /// <summary>
    /// 知识库类别管理-数据访问层
    /// </summary>
    public class BBsCategoryManagerDAL : CrmDalBase
    {
        #region 公共方法

        /// <summary>
        /// 知识库类别选择列表
        /// </summary>
        /// <param name="ParentTypeId"></param>
        /// <returns></returns>
        public DataTable SelectCategoryList(string ParentTypeId, BBsCategoryOptionType? option = null)
        {
            // Column list shared by both query forms below; Description is commented out inside
            // the SQL, so it is not returned here. ISNULL gives Right a default string when the
            // rights function has no row for a column, so the permission test and callers get a
            // string rather than NULL.
            var fieldStr = @"
                a.[ID]
                ,a.[TypeID]
                ,a.[ParentTypeID]
                ,a.[SortTypeID]
                ,a.[SonNumber]
                ,a.[SonCounter]
                ,a.[SortOrder]
                ,a.[Name]
                --,a.[Description]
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
                ,ISNULL(b.[Right],'00000000000000000000') AS [Right]
                ,a.[isIntegral]
            ";
            // fromTable collects the FROM clause and fromTableExt collects extra select columns.
            // Every branch below sets both; extension text starts with a comma so it can follow
            // fieldStr directly.
            var fromTable = new StringBuilder(512);
            var fromTableExt = new StringBuilder(512);

            // With no option, only the category table and the employee rights join are used, and
            // no extra columns are added.
            if (option == null)
            {
                fromTable.AppendFormat(@"
                    [CRM_BbsColumn] AS a 
                    LEFT JOIN FunCRM_GetEmployeeBBSRigth(@EmployeeTypeID) AS b ON a.[TypeID]=b.[ColumnTypeID]
                ");
                fromTableExt.Append("");
            }
            else if (option.Value == BBsCategoryOptionType.Option0)
            {
                // Counts CRM_BBS rows per STYLE created on the same calendar day as the server's
                // GETDATE() (DateDiff in days equals 0), limited to DATATYPE 1 or 10 and to styles
                // that match the same @ParentTypeId pattern as the outer query.
                string highlightTopicSqlStr = @"

                        SELECT 
                            STYLE,COUNT(STYLE) AS STYLECOUNT 
                        FROM CRM_BBS 
                        WHERE 
                            DateDiff(Day,[CreateDate],GETDATE())=0 
                            AND (DATATYPE = 1 OR DATATYPE=10) 
                            AND STYLE LIKE @ParentTypeId 
                        GROUP BY 
                            STYLE

                    ";
                // The count subquery is joined on TypeID = STYLE; a category with no matching rows
                // today gets no match, which is why STYLECOUNT is wrapped in ISNULL(...,0) below.
                fromTable.AppendFormat(@"
                        [CRM_BbsColumn] AS a 
                        LEFT JOIN FunCRM_GetEmployeeBBSRigth(@EmployeeTypeID) AS b ON a.[TypeID]=b.[ColumnTypeID]
                        LEFT JOIN ({0}) AS C ON (A.TYPEID=C.STYLE)
                    ", highlightTopicSqlStr);
                fromTableExt.Append(@"
                        ,
                        ISNULL(C.STYLECOUNT,0) AS STYLECOUNT
                    ");
            }
            else if (option.Value == BBsCategoryOptionType.Option1)
            {
                // Option1 adds the column master's employee name; it is NULL when ColumnMaster
                // matches no CRM_Employee.TypeID.
                fromTable.Append(@"
                        [CRM_BbsColumn] AS a 
                        LEFT JOIN FunCRM_GetEmployeeBBSRigth(@EmployeeTypeID) AS b ON a.[TypeID]=b.[ColumnTypeID]
                        LEFT JOIN CRM_Employee AS f ON a.ColumnMaster = f.TypeID
                    ");
                fromTableExt.Append(@"
                        ,
                        f.Name AS ColumnMasterName
                    ");
            }
            else
            {
                // Any other option value, Option5 included, falls here and uses only the base join
                // with no extra columns.
                fromTable.Append(@"
                        [CRM_BbsColumn] AS a 
                        LEFT JOIN FunCRM_GetEmployeeBBSRigth(@EmployeeTypeID) AS b ON a.[TypeID]=b.[ColumnTypeID]
                    ");
                fromTableExt.Append("");
            }


            StringBuilder sqlStr = new StringBuilder(512);

            // Placeholders: {1} fields, {3} extension columns, {2} FROM clause, {0} permission
            // clause. Non-admins see a row only when the fifth or third character of Right is '1',
            // or when they are the ColumnMaster; admins get no extra condition. ParentTypeId is
            // matched with LIKE, so the caller passes a pattern such as "001%" to match "001001"
            // and "001002", while a value without wildcards matches one TypeID exactly.
            sqlStr.AppendFormat("SELECT {1} {3} FROM {2} WHERE a.[TypeID] LIKE @ParentTypeId {0} ", CurrentUserInfo.IsAdmin ? "" : "AND (SUBSTRING(b.[Right],5,1)='1' or SUBSTRING(b.[Right],3,1)='1' or a.ColumnMaster=@EmployeeTypeID)", fieldStr, fromTable, fromTableExt);

            // Option5 throws away the text just built and rebuilds it without the permission
            // clause or extension columns, so every matching category is returned whatever the
            // user's rights. This must run before ORDER BY is appended, because Clear would drop
            // it.
            if (option == BBsCategoryOptionType.Option5)
            {
                sqlStr.Clear();
                sqlStr.AppendFormat(" SELECT {0} FROM {1} WHERE a.[TypeID] LIKE @ParentTypeId ", fieldStr, fromTable);
            }
            // The same ordering is appended to either query form.
            sqlStr.Append(" ORDER BY a.[SortTypeID]");

            try
            {
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sqlStr.ToString()))
                {
                    // Bound in every case, Option5 included, because the FROM clause always calls
                    // the rights function with @EmployeeTypeID.
                    DbInstance.AddInParameter(dbCommand, "@EmployeeTypeID", DbType.String, CurrentUserInfo.TypeID);
                    DbInstance.AddInParameter(dbCommand, "@ParentTypeId", DbType.String, ParentTypeId);
                    // Only the first result set is returned; the query produces one.
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                // This catch comes first so that custom exceptions are not logged and wrapped by
                // the general Exception catch further down. C# also requires the more specific
                // DbException catch to come before Exception.
                throw; // 自定义异常类型继续往上抛
            }
            catch (DbException ex) //捕捉数据库异常
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                // The database error is written to the log with the localized data-access text and
                // the full exception, then replaced by a ProgramException built from the message,
                // null and -1.
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex) //捕捉未知异常
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                // Any other failure, such as a conversion or index error, is logged with the
                // unknown-error text and wrapped the same way.
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// 知识分类详细
        /// </summary>
        /// <param name="columnTypeId"></param>
        /// <returns></returns>
        public DataTable SelectCategoryInfo(string columnTypeId)
        {
            // Looks up categories whose TypeID equals the argument exactly, unlike the LIKE match
            // in SelectCategoryList. All columns are returned plus two names from joins:
            // ColumnMasterName from CRM_Employee, and ParentName from a second copy of
            // CRM_BbsColumn. ParentName is NULL when no category has a TypeID equal to this row's
            // ParentTypeID.
            var sqlStr = @"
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
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sqlStr))
                {
                    DbInstance.AddInParameter(dbCommand, "@TypeID", DbType.String, columnTypeId);
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw; // 自定义异常类型继续往上抛
            }
            catch (DbException ex) //捕捉数据库异常
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex) //捕捉未知异常
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// 在维护知识库栏目时同时查询栏目的权限设置
        /// </summary>
        /// <returns></returns>
        public DataTable SelectCategoryList()
        {
            // Returns every category, with no parent filter, and combines all the joins the
            // option-based overload can add: Right, today's STYLECOUNT, ColumnMasterName and
            // ParentName. WHERE 1=1 lets the optional non-admin condition be appended with a
            // leading AND whether or not it is present.
            StringBuilder sqlStr = new StringBuilder();

            // SUBSTRING函数是取得字符串任意两个字符之间的值
            sqlStr.AppendFormat(@"SELECT 
                                    a.*,
                                    ISNULL(b.[Right],'00000000000000000000') AS [Right],
                                    ISNULL(C.STYLECOUNT,0) AS STYLECOUNT,
                                    f.Name AS ColumnMasterName,
                                    h.Name AS ParentName 
                                FROM 
                                    [CRM_BbsColumn] AS a 
                                    LEFT JOIN FunCRM_GetEmployeeBBSRigth(@EmployeeTypeID) AS b ON a.[TypeID]=b.[ColumnTypeID]
                                    LEFT JOIN CRM_Employee AS f ON a.ColumnMaster = f.TypeID
                                    LEFT JOIN (SELECT STYLE,COUNT(STYLE) AS STYLECOUNT FROM CRM_BBS WHERE DateDiff(Day,[CreateDate],GETDATE())=0 AND (DATATYPE = 1 OR DATATYPE=10) GROUP BY STYLE) AS C ON (A.TYPEID=C.STYLE)
                                    LEFT JOIN CRM_BbsColumn AS h ON a.ParentTypeID = h.TypeID
                                WHERE 
                                    1=1 {0}", CurrentUserInfo.IsAdmin ? "" : "AND (SUBSTRING([Right],5,1)='1' or SUBSTRING([Right],3,1)='1' or a.ColumnMaster=@EmployeeTypeID)");
            // 添加一个公用资料目录
            if (!CurrentUserInfo.IsAdmin)
            {
                // For non-admins, a UNION adds three fixed TypeIDs with the same columns, whatever
                // their rights. UNION rather than UNION ALL drops a row the first part already
                // returned when all its columns are equal. Admins skip this because the first part
                // already returns every row to them.
                sqlStr.Append(@"UNION SELECT a.*,ISNULL(b.[Right],'00000000000000000000') AS [Right],ISNULL(C.STYLECOUNT,0) AS STYLECOUNT,f.Name AS ColumnMasterName,h.Name AS ParentName FROM [CRM_BbsColumn] AS a 
                            LEFT JOIN FunCRM_GetEmployeeBBSRigth(@EmployeeTypeID) AS b ON a.[TypeID]=b.[ColumnTypeID]
                            LEFT JOIN CRM_Employee AS f ON a.ColumnMaster = f.TypeID
                            LEFT JOIN (SELECT STYLE,COUNT(STYLE) AS STYLECOUNT FROM CRM_BBS 
                            WHERE DateDiff(Day,[CreateDate],GETDATE())=0 AND (DATATYPE = 1 OR DATATYPE=10) GROUP BY STYLE) AS C ON (A.TYPEID=C.STYLE)
                            LEFT JOIN CRM_BbsColumn AS h ON a.ParentTypeID = h.TypeID
                            WHERE a.[TypeID] = '001001' or a.[TypeID] = '001002' or a.[TypeID] = '001003' ");
            }

            // With the UNION present, this ordering applies to the combined result.
            sqlStr.Append(" ORDER BY a.[TypeID]");

            try
            {
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sqlStr.ToString()))
                {
                    // The only parameter here is the employee's TypeID, used by the rights
                    // function and the ColumnMaster test.
                    DbInstance.AddInParameter(dbCommand, "EmployeeTypeID", DbType.String, CurrentUserInfo.TypeID);
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw; // 自定义异常类型继续往上抛
            }
            catch (DbException ex) //捕捉数据库异常
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex) //捕捉未知异常
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// 查询知识库的子类别
        /// </summary>
        /// <param name="parentTypeID"></param>
        /// <returns></returns>
        public DataTable SelectCategoryChildList(string parentTypeID)
        {
            try
            {
                // Returns only direct children, whose ParentTypeID equals the argument, not deeper
                // descendants, ordered by SortTypeID.
                string sqlStr = "SELECT * FROM CRM_BbsColumn WHERE ParentTypeID = @ParentTypeID  ORDER BY SortTypeID";

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sqlStr))
                {
                    // The parent id passes through ReplaceSqlInjectChar before it is bound.
                    DbInstance.AddInParameter(dbCommand, "@ParentTypeID", DbType.String, parentTypeID.ReplaceSqlInjectChar());
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw; // 自定义异常类型继续往上抛
            }
            catch (DbException ex) //捕捉数据库异常
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex) //捕捉未知异常
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 插入知识库类别
        /// </summary>
        /// <param name="newInfo"></param>
        /// <returns></returns>
        public int Insert(BbsCategoryInfo newInfo)
        {
            try
            {
                // The stored procedure creates the category and produces its TypeID; the caller
                // supplies every other field from newInfo.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_BbsColumnAdd"))
                {
                    DbInstance.AddInParameter(dbCommand, "@chvParentTypeID", DbType.String, newInfo.ParentTypeID);
                    DbInstance.AddInParameter(dbCommand, "@chvName", DbType.String, newInfo.Name);
                    DbInstance.AddInParameter(dbCommand, "@chvDescription", DbType.String, newInfo.Description);
                    DbInstance.AddInParameter(dbCommand, "@intIsNewArticle", DbType.Int32, newInfo.IsNewArticle);
                    DbInstance.AddInParameter(dbCommand, "@intIsExpand", DbType.Int32, newInfo.IsExpand);
                    DbInstance.AddInParameter(dbCommand, "@intIsCascade", DbType.Int32, newInfo.IsCascade);
                    DbInstance.AddInParameter(dbCommand, "@intIsDisableEdit", DbType.Int32, newInfo.IsDisableEdit);
                    DbInstance.AddInParameter(dbCommand, "@intIsNoCopy", DbType.Int32, newInfo.IsNoCopy);
                    DbInstance.AddInParameter(dbCommand, "@chvFontColor", DbType.String, newInfo.FontColor);
                    DbInstance.AddInParameter(dbCommand, "@chvImgFileName", DbType.String, newInfo.ImageFileName);
                    DbInstance.AddInParameter(dbCommand, "@chvColumnMaster", DbType.String, newInfo.ColumnMaster);
                    DbInstance.AddInParameter(dbCommand, "@intColumnStyleID", DbType.Int32, newInfo.ColumnStyleID);
                    DbInstance.AddInParameter(dbCommand, "@ChannelID", DbType.Int32, newInfo.ChannelID);
                    DbInstance.AddInParameter(dbCommand, "@IsAutoOrder", DbType.Int32, newInfo.IsAutoOrder);
                    DbInstance.AddInParameter(dbCommand, "@IsAutoAddNews", DbType.Int32, newInfo.IsAutoAddNews);
                    DbInstance.AddInParameter(dbCommand, "@IsAutoReplNews", DbType.Int32, newInfo.IsAutoReplayNews);
                    DbInstance.AddInParameter(dbCommand, "@FormID", DbType.Int32, newInfo.FormId);
                    DbInstance.AddInParameter(dbCommand, "@OptionFinish", DbType.Int32, newInfo.OptionFinish);
                    DbInstance.AddInParameter(dbCommand, "@isIntegral", DbType.Int32, newInfo.isIntegral);

                    // Receives the new category's TypeID, up to 30 characters.
                    DbInstance.AddOutParameter(dbCommand, "@chvTypeID", DbType.String, 30);

                    // The procedure's return value is read back under the name @Error; 0 is
                    // treated as success below.
                    DbInstance.AddParameter(dbCommand, "@Error", DbType.Int32, ParameterDirection.ReturnValue, string.Empty, DataRowVersion.Original, null);

                    DbInstance.ExecuteNonQuery(dbCommand);

                    var nResult = Convert.ToInt32(DbInstance.GetParameterValue(dbCommand, "@Error"));
                    // TypeID is copied back into newInfo only on 0. On any other code
                    // newInfo.TypeID keeps its previous value, and the code is returned for the
                    // caller to handle.
                    if (nResult == 0)
                    {
                        newInfo.TypeID = DbInstance.GetParameterValue(dbCommand, "@chvTypeID").ToString();
                    }

                    return nResult;
                }
            }
            catch (CrmCustomException)
            {
                throw; // 自定义异常类型继续往上抛
            }
            catch (DbException ex) //捕捉数据库异常
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex) //捕捉未知异常
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// 修改知识库栏目
        /// </summary>
        /// <param name="newInfo"></param>
        /// <returns></returns>
        public int Update(BbsCategoryInfo newInfo)
        {
            try
            {
                // Takes the same inputs as Insert plus the TypeID of the row to change. It has no
                // output parameter and returns the procedure's return code unchanged.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_BbsColumnEdit"))
                {
                    DbInstance.AddInParameter(dbCommand, "@chvTypeID", DbType.String, newInfo.TypeID);
                    DbInstance.AddInParameter(dbCommand, "@chvParentTypeID", DbType.String, newInfo.ParentTypeID);
                    DbInstance.AddInParameter(dbCommand, "@chvName", DbType.String, newInfo.Name);
                    DbInstance.AddInParameter(dbCommand, "@chvDescription", DbType.String, newInfo.Description);
                    DbInstance.AddInParameter(dbCommand, "@intIsNewArticle", DbType.Int32, newInfo.IsNewArticle);
                    DbInstance.AddInParameter(dbCommand, "@intIsExpand", DbType.Int32, newInfo.IsExpand);
                    DbInstance.AddInParameter(dbCommand, "@intIsCascade", DbType.Int32, newInfo.IsCascade);
                    DbInstance.AddInParameter(dbCommand, "@intIsDisableEdit", DbType.Int32, newInfo.IsDisableEdit);
                    DbInstance.AddInParameter(dbCommand, "@intIsNoCopy", DbType.Int32, newInfo.IsNoCopy);
                    DbInstance.AddInParameter(dbCommand, "@chvFontColor", DbType.String, newInfo.FontColor);
                    DbInstance.AddInParameter(dbCommand, "@chvImgFileName", DbType.String, newInfo.ImageFileName);
                    DbInstance.AddInParameter(dbCommand, "@chvColumnMaster", DbType.String, newInfo.ColumnMaster);
                    DbInstance.AddInParameter(dbCommand, "@intColumnStyleID", DbType.Int32, newInfo.ColumnStyleID);
                    DbInstance.AddInParameter(dbCommand, "@ChannelID", DbType.Int32, newInfo.ChannelID);
                    DbInstance.AddInParameter(dbCommand, "@IsAutoOrder", DbType.Int32, newInfo.IsAutoOrder);
                    DbInstance.AddInParameter(dbCommand, "@IsAutoAddNews", DbType.Int32, newInfo.IsAutoAddNews);
                    DbInstance.AddInParameter(dbCommand, "@IsAutoReplNews", DbType.Int32, newInfo.IsAutoReplayNews);
                    DbInstance.AddInParameter(dbCommand, "@FormID", DbType.Int32, newInfo.FormId);
                    DbInstance.AddInParameter(dbCommand, "@OptionFinish", DbType.Int32, newInfo.OptionFinish);
                    DbInstance.AddInParameter(dbCommand, "@isIntegral", DbType.Int32, newInfo.isIntegral);

                    DbInstance.AddParameter(dbCommand, "@Error", DbType.Int32, ParameterDirection.ReturnValue, string.Empty, DataRowVersion.Original, null);

                    DbInstance.ExecuteNonQuery(dbCommand);

                    var nResult = Convert.ToInt32(DbInstance.GetParameterValue(dbCommand, "@Error"));

                    return nResult;
                }
            }
            catch (CrmCustomException)
            {
                throw; // 自定义异常类型继续往上抛
            }
            catch (DbException ex) //捕捉数据库异常
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex) //捕捉未知异常
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// 删除知识库栏目
        /// </summary>
        /// <param name="typeId"></param>
        public void Delete(string typeId)
        {
            try
            {
                // No return code is read, so a failure reaches the caller only as an exception.
                // This method does not touch CRM_BBS; the three-argument TopicOperationSetting
                // moves or deletes a category's articles.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_BbsColumnDelete"))
                {
                    DbInstance.AddInParameter(dbCommand, "@chvTypeID", DbType.String, typeId.ReplaceSqlInjectChar());
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw; // 自定义异常类型继续往上抛
            }
            catch (DbException ex) //捕捉数据库异常
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex) //捕捉未知异常
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// 删除知识库栏目时对应知识的操作
        /// </summary>
        /// <param name="newColumnTypeId"></param>
        /// <param name="oldColumnTypeId"></param>
        /// <param name="isMove"></param>
        public void TopicOperationSetting(string newColumnTypeId, string oldColumnTypeId, bool? isMove)
        {
            try
            {
                string sqlStr = string.Empty;
                // isMove true moves the articles to the new category; false and null both delete
                // them. Rows with DataType 0 are left alone by both statements.
                if (isMove == true)
                {
                    sqlStr = "UPDATE CRM_BBS SET Style = @NewColumnTypeID WHERE Style = @OldColumnTypeID AND DataType <> 0";
                }
                else
                {
                    sqlStr = "DELETE FROM CRM_BBS WHERE Style = @OldColumnTypeID AND DataType <> 0";
                }

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sqlStr))
                {
                    // Both parameters are bound for either statement; the DELETE does not
                    // reference @NewColumnTypeID, so that value is unused when deleting.
                    DbInstance.AddInParameter(dbCommand, "@NewColumnTypeID", DbType.String, newColumnTypeId.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "@OldColumnTypeID", DbType.String, oldColumnTypeId.ReplaceSqlInjectChar());

                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw; // 自定义异常类型继续往上抛
            }
            catch (DbException ex) //捕捉数据库异常
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex) //捕捉未知异常
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// 知识库知识移动
        /// </summary>
        /// <param name="columnTypeId"></param>
        /// <param name="artcleId"></param>
        public void TopicOperationSetting(string columnTypeId, string artcleId)
        {
            try
            {
                // Moves one article, found by its own TypeID, into the given category. If the
                // article has DataType 0 the row is not changed and no error is raised.
                string sqlStr = "UPDATE CRM_BBS SET Style = @ColumnTypeID WHERE TypeID = @TypeID AND DataType <> 0";

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sqlStr))
                {
                    DbInstance.AddInParameter(dbCommand, "@ColumnTypeID", DbType.String, columnTypeId);
                    DbInstance.AddInParameter(dbCommand, "@TypeID", DbType.String, artcleId);

                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw; // 自定义异常类型继续往上抛
            }
            catch (DbException ex) //捕捉数据库异常
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex) //捕捉未知异常
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// 刷新栏目内容
        /// </summary>
        public void RefreshColumn()
        {
            try
            {
                // Runs the refresh procedure with no parameters; all of its work happens inside
                // the procedure.
                DbInstance.ExecuteNonQuery(CommandType.StoredProcedure, "spCRM_BbsColumnRefresh");
            }
            catch (CrmCustomException)
            {
                throw; // 自定义异常类型继续往上抛
            }
            catch (DbException ex) //捕捉数据库异常
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex) //捕捉未知异常
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// 栏目移动和栏目合并
        /// </summary>
        /// <param name="targetTypeId"></param>
        /// <param name="sourceTypeId"></param>
        public int CategoryMoveAndMerge(string targetTypeId, string sourceTypeId, string op)
        {
            try
            {
                // op is compared exactly, and case-sensitively, with "merge"; any other value,
                // null included, runs the move procedure.
                string spName = "spCRM_BbsColumnMove";
                if (op == "merge")
                {
                    spName = "spCRM_BbsColumnMerge";
                }
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand(spName))
                {
                    // The source category is passed as source and targetTypeId as destination, in
                    // the opposite order to the method's arguments.
                    DbInstance.AddInParameter(dbCommand, "@chvSourceTypeID", DbType.String, sourceTypeId);
                    DbInstance.AddInParameter(dbCommand, "@chvDestinationTypeID", DbType.String, targetTypeId);

                    // The return value is declared as a string parameter; Convert.ToInt32 below
                    // turns the procedure's return code into the int this method returns.
                    DbInstance.AddParameter(dbCommand, "@nRetVal", DbType.String, ParameterDirection.ReturnValue, "", DataRowVersion.Current, null);

                    DbInstance.ExecuteNonQuery(dbCommand);

                    return Convert.ToInt32(dbCommand.Parameters["@nRetVal"].Value);
                }
            }
            catch (CrmCustomException)
            {
                throw; // 自定义异常类型继续往上抛
            }
            catch (DbException ex) //捕捉数据库异常
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex) //捕捉未知异常
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 更新类别目录排序顺序
        /// </summary>
        public void UpdateOrderSetting(string orderSetting)
        {
            try
            {
                // orderSetting is a comma-separated list of ID:SortOrder pairs. For example,
                // "7:2,9:1" builds "UPDATE CRM_BbsColumn SET SortOrder=2 Where ID=7;UPDATE
                // CRM_BbsColumn SET SortOrder=1 Where ID=9;" and sends it as one batch.
                StringBuilder sqlStr = new StringBuilder(512);
                foreach (string column in orderSetting.Split(','))
                {
                    var itemArray = column.Split(':');
                    // int.Parse means only integer text reaches the SQL. A pair with no colon
                    // throws IndexOutOfRangeException, and non-numeric text throws
                    // FormatException; both happen before any statement runs and end in the
                    // general catch. An empty orderSetting fails the same way, because Split
                    // returns one empty item.
                    sqlStr.AppendFormat("UPDATE CRM_BbsColumn SET SortOrder={0} Where ID={1};", int.Parse(itemArray[1]), int.Parse(itemArray[0]));
                }

                // All the statements go to the server in this single call.
                DbInstance.ExecuteNonQuery(CommandType.Text, sqlStr.ToString());
            }
            catch (CrmCustomException)
            {
                throw; // 自定义异常类型继续往上抛
            }
            catch (DbException ex) //捕捉数据库异常
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex) //捕捉未知异常
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }

        }
        /// <summary>
        /// 更新 ColumnMaster 
        /// </summary>
        public void UpdateColumnMaster(string columnID, string columnMasterTypeID)
        {
            try
            {
                // Sets the master of the category whose TypeID equals columnID. Both values pass
                // through ReplaceSqlInjectChar first; unlike UpdateMaster, blank input is not
                // normalized.
                string sqlStr = "UPDATE CRM_BbsColumn SET ColumnMaster = @ColumnMasterTypeID WHERE TypeID = @ColumnID";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sqlStr))
                {
                    DbInstance.AddInParameter(dbCommand, "@ColumnMasterTypeID", DbType.String, columnMasterTypeID.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "@ColumnID", DbType.String, columnID.ReplaceSqlInjectChar());
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw; // 自定义异常类型继续往上抛
            }
            catch (DbException ex) //捕捉数据库异常
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex) //捕捉未知异常
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// 更新 Description 
        /// </summary>
        public void UpdateDescription(string id, string content)
        {
            try
            {
                // Writes the Description for the category with this TypeID, binding content as it
                // is. SelectCategoryInfo returns this column through a.*, but SelectCategoryList's
                // field list leaves it out.
                string sqlStr = "UPDATE CRM_BbsColumn SET Description = @Description WHERE TypeID = @ColumnID";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sqlStr))
                {
                    DbInstance.AddInParameter(dbCommand, "@Description", DbType.String, content);
                    DbInstance.AddInParameter(dbCommand, "@ColumnID", DbType.String, id);
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw; // 自定义异常类型继续往上抛
            }
            catch (DbException ex) //捕捉数据库异常
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex) //捕捉未知异常
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// 更新 ColumnMaster 
        /// </summary>
        public void UpdateMaster(string id, string matserId)
        {
            try
            {
                // A null, empty or whitespace-only master id is stored as an empty string; for
                // example, "  " becomes "", so the master is cleared rather than set to spaces.
                if (string.IsNullOrWhiteSpace(matserId))
                {
                    matserId = "";
                }
                // Runs the same statement as UpdateColumnMaster, but binds the values directly
                // without passing them through ReplaceSqlInjectChar.
                string sqlStr = "UPDATE CRM_BbsColumn SET ColumnMaster = @MatserTypeId WHERE TypeID = @ColumnID";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sqlStr))
                {
                    DbInstance.AddInParameter(dbCommand, "@MatserTypeId", DbType.String, matserId);
                    DbInstance.AddInParameter(dbCommand, "@ColumnID", DbType.String, id);
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw; // 自定义异常类型继续往上抛
            }
            catch (DbException ex) //捕捉数据库异常
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex) //捕捉未知异常
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        #endregion

    }
}
