/*
 * Reads and writes CRM activity rows and the comment, progress-record, link and favorite rows
 * keyed to them, using stored procedures or inline parameterised SQL on the shared DbInstance.
 * Most methods build a command, bind values, execute it, and return the first result table, a
 * scalar or an output value. Enum fields from models and filters are turned into their database
 * strings by the *DBMap helpers before binding, and unset optional enum filters are sent as empty
 * strings. Every method has the same catch chain: CrmCustomException passes through as is, and any
 * other failure is logged and rethrown as ProgramException. Several methods take the logged-in
 * user from CurrentUserInfo rather than from an argument.
 */
using System;
using System.Data;
using System.Linq;
using System.Data.Common;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Model;
using static ZalvoLio.Common.Resources.UILang;

namespace ZalvoLio.DAL
{
    /// <summary>
    /// 数据操作类
    /// </summary>
    public class ActivityManagerDAL : CrmDalBase
    {
        /// <summary>
        /// 添加
        /// </summary>
        /// <param name="model"></param>
        public string Add(ActivityDetail model)
        {
            try
            {
                // The procedure inserts the row and reports its new key through the @chvTypeID
                // output parameter declared below. The key is read inside this using block, before
                // the command is disposed.
                using (var cmd = DbInstance.GetStoredProcCommand("spCRM_ActivityAdd"))
                {
                    // This command binds by parameter name, so each name must match the
                    // procedure's declared name. The order of these AddInParameter calls does not
                    // matter.
                    DbInstance.AddInParameter(cmd, "@chvStyle", DbType.String, model.StyleID);
                    DbInstance.AddInParameter(cmd, "@chvSubject", DbType.String, model.Subject);
                    DbInstance.AddInParameter(cmd, "@chvSerialNumber", DbType.String, model.SerialNumber);
                    DbInstance.AddInParameter(cmd, "@chvDescription", DbType.String, model.Description);
                    // DescriptionLen is sent exactly as the model holds it. It is not recomputed
                    // from Description here.
                    DbInstance.AddInParameter(cmd, "@intDescriptionLen", DbType.Int32, model.DescriptionLen);
                    DbInstance.AddInParameter(cmd, "@chvCreatorTypeID", DbType.String, model.CreatorTypeID);
                    // CheckStatus, CheckType and SignType are nullable and are read with .Value. A
                    // model with any of them unset throws InvalidOperationException here, and the
                    // general catch logs it and rethrows it as ProgramException.
                    DbInstance.AddInParameter(cmd, "@chvStatus", DbType.String, CheckStateTypeDBMap.ToDBString(model.CheckStatus.Value));
                    DbInstance.AddInParameter(cmd, "@chvOrderOfSign", DbType.String, CheckMethodTypeDBMap.ToDBString(model.CheckType.Value));
                    DbInstance.AddInParameter(cmd, "@chvWayOfSendMessage", DbType.String, SignMethodTypeDBMap.ToDBString(model.SignType.Value));
                    // A missing classification is sent as 0. For example, Classification1 = 5 and
                    // Classification2 = null bind 5 and 0.
                    DbInstance.AddInParameter(cmd, "@intClassification1", DbType.Int32, model.Classification1.HasValue ? model.Classification1.Value : 0);
                    DbInstance.AddInParameter(cmd, "@intClassification2", DbType.Int32, model.Classification2.HasValue ? model.Classification2.Value : 0);
                    DbInstance.AddInParameter(cmd, "@intClassification3", DbType.Int32, model.Classification3.HasValue ? model.Classification3.Value : 0);
                    DbInstance.AddInParameter(cmd, "@chvDepartment", DbType.String, model.Department);
                    // Apart from @intUseDes and @intFormID, every value from here to @chvIpAddress
                    // is a constant rather than model data. Setting model properties with similar
                    // names therefore has no effect on this insert.
                    DbInstance.AddInParameter(cmd, "@chvEmotion", DbType.String, "");
                    DbInstance.AddInParameter(cmd, "@intDepartmentRange", DbType.Int32, 0);
                    // The boolean is stored as an integer: true binds 1 and false binds 0.
                    DbInstance.AddInParameter(cmd, "@intUseDes", DbType.Int32, model.UseDescription ? 1 : 0);
                    // FormID is passed straight from the model, and no default is applied here.
                    DbInstance.AddInParameter(cmd, "@intFormID", DbType.Int32, model.FormID);
                    DbInstance.AddInParameter(cmd, "@intDataType", DbType.Int32, 0);
                    DbInstance.AddInParameter(cmd, "@intLocked", DbType.Int32, 0);
                    DbInstance.AddInParameter(cmd, "@chvPassword", DbType.String, "");
                    DbInstance.AddInParameter(cmd, "@chvParentTypeID", DbType.String, "");
                    DbInstance.AddInParameter(cmd, "@chvIpAddress", DbType.String, "");
                    // Size 30 is declared for the returned key. Output values are filled only once
                    // ExecuteNonQuery has finished, which is why the read comes after it.
                    DbInstance.AddOutParameter(cmd, "@chvTypeID", DbType.String, 30);
                    DbInstance.ExecuteNonQuery(cmd);

                    var typeId = DbInstance.GetParameterValue(cmd, "@chvTypeID").ToString();
                    return typeId;
                }

            }
            catch (CrmCustomException)
            {
                // The bare throw keeps the custom exception's type and stack for the caller. This
                // catch must stay ahead of the general Exception catch, or custom exceptions would
                // be wrapped as well.
                throw;
            }
            catch (DbException ex)
            {
                // The log receives the full exception, including its stack. The ProgramException
                // thrown to the caller carries only the message text and has no inner exception
                // attached.
                base.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                // Non-database failures end up here and are logged under the unknown-error text.
                // These include an unset nullable enum's InvalidOperationException and a
                // NullReferenceException from a null model.
                base.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="model"></param>
        public void Update(ActivityDetail model)
        {
            try
            {
                // Unlike Add, no output parameter is declared, and model.TypeID selects the row to
                // change. CreatorTypeID, FormID and UseDescription are not sent by this call.
                using (var cmd = DbInstance.GetStoredProcCommand("spCRM_ActivityEdit"))
                {
                    DbInstance.AddInParameter(cmd, "@chvTypeID", DbType.String, model.TypeID);
                    DbInstance.AddInParameter(cmd, "@chvSerialNumber", DbType.String, model.SerialNumber);
                    // Add's precondition holds here too: all three enum fields must have values,
                    // or the call fails with ProgramException.
                    DbInstance.AddInParameter(cmd, "@chvStatus", DbType.String, CheckStateTypeDBMap.ToDBString(model.CheckStatus.Value));
                    DbInstance.AddInParameter(cmd, "@chvOrderOfSign", DbType.String, CheckMethodTypeDBMap.ToDBString(model.CheckType.Value));
                    DbInstance.AddInParameter(cmd, "@chvWayOfSendMessage", DbType.String, SignMethodTypeDBMap.ToDBString(model.SignType.Value));
                    DbInstance.AddInParameter(cmd, "@chvStyle", DbType.String, model.StyleID);
                    DbInstance.AddInParameter(cmd, "@chvSubject", DbType.String, model.Subject);
                    DbInstance.AddInParameter(cmd, "@chvDescription", DbType.String, model.Description);
                    DbInstance.AddInParameter(cmd, "@intDescriptionLen", DbType.Int32, model.DescriptionLen);
                    // Null classifications are sent as 0, the same as in Add.
                    DbInstance.AddInParameter(cmd, "@intClassification1", DbType.Int32, model.Classification1.HasValue ? model.Classification1.Value : 0);
                    DbInstance.AddInParameter(cmd, "@intClassification2", DbType.Int32, model.Classification2.HasValue ? model.Classification2.Value : 0);
                    DbInstance.AddInParameter(cmd, "@intClassification3", DbType.Int32, model.Classification3.HasValue ? model.Classification3.Value : 0);
                    DbInstance.AddInParameter(cmd, "@chvDepartment", DbType.String, model.Department);
                    // The remaining values are the same constants that Add sends, so an edit
                    // carries no model data into these parameters.
                    DbInstance.AddInParameter(cmd, "@intDepartmentRange", DbType.Int32, 0);
                    DbInstance.AddInParameter(cmd, "@chvEmotion", DbType.String, "");
                    DbInstance.AddInParameter(cmd, "@intDataType", DbType.Int32, 0);
                    DbInstance.AddInParameter(cmd, "@intLocked", DbType.Int32, 0);
                    DbInstance.AddInParameter(cmd, "@chvPassword", DbType.String, "");
                    DbInstance.AddInParameter(cmd, "@chvParentTypeID", DbType.String, "");
                    DbInstance.AddInParameter(cmd, "@chvIpAddress", DbType.String, "");

                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }

        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="typeId"></param>
        public void Delete(string typeId, string szMode)
        {
            try
            {
                // Normalisation is skipped for null or whitespace, so ToLower is never called on
                // null. Such a mode then matches none of the branches below, and the method
                // returns without touching the database.
                if (!string.IsNullOrWhiteSpace(szMode))
                {
                    // For example, " DelMark " becomes "delmark" and takes the logical-delete
                    // branch.
                    szMode = szMode.ToLower().Trim();
                }
                // Only the three exact modes do anything. Any other string, such as a misspelled
                // mode, is ignored without an exception.
                if (szMode == "delete")
                {
                    #region 物理删除
                    // The statements run as one batch in a single command. They remove the
                    // activity row plus the rows keyed to its TypeID in the co-employee, record
                    // and favorite tables.
                    string sqlString = @"
                        DELETE [CRM_Activity] WHERE [TypeID] =@typeId;
                        DELETE [CRM_ActivityCoEmployee] WHERE [ActivityTypeID] =@typeId;
                        DELETE [CRM_ActivityRecord] WHERE [CoActivityTypeID] =@typeId;
                        DELETE [CRM_Favorite] WHERE [Object] =@Object AND [ObjectTypeID] =@typeId;
                        DELETE [CRM_ActivityRecord] WHERE CoActivityTypeID=@typeId;
                    ";
                    using (DbCommand cmd = DbInstance.GetSqlStringCommand(sqlString))
                    {
                        // @Object limits the favorites delete to entries of the activity object
                        // type. A favorite of another object type that shares the same id is left
                        // in place.
                        DbInstance.AddInParameter(cmd, "@Object", DbType.String, CrmBizObjectTypeDBMap.ToDBString(CrmBizObjectType.Activity));
                        DbInstance.AddInParameter(cmd, "@typeId", DbType.String, typeId);

                        // One ExecuteNonQuery runs the whole batch. A database error from any
                        // statement surfaces as a DbException and is logged under the data-access
                        // text.
                        DbInstance.ExecuteNonQuery(cmd);
                    }

                    #endregion
                }
                else if (szMode == "delmark")
                {
                    #region 逻辑删除
                    // The logical delete only sets a flag on the activity row. Rows in the linked
                    // tables stay untouched, so "undelmark" can clear the flag again.
                    string sqlString = @"UPDATE [CRM_Activity] SET [IsDeleted] = 1 WHERE [TypeID] = @typeId";
                    using (DbCommand cmd = DbInstance.GetSqlStringCommand(sqlString))
                    {
                        DbInstance.AddInParameter(cmd, "@typeId", DbType.String, typeId);
                        DbInstance.ExecuteNonQuery(cmd);
                    }
                    #endregion
                }
                else if (szMode == "undelmark")
                {
                    #region 反逻辑删除
                    // This reverses "delmark" by clearing the same flag. Running it on a row that
                    // was never flagged leaves the row as it was.
                    string sqlString = @"UPDATE [CRM_Activity] SET [IsDeleted] = 0 WHERE [TypeID] = @typeId";
                    using (DbCommand cmd = DbInstance.GetSqlStringCommand(sqlString))
                    {
                        DbInstance.AddInParameter(cmd, "@typeId", DbType.String, typeId);
                        DbInstance.ExecuteNonQuery(cmd);
                    }
                    #endregion
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #region "工作模块:我的 ip、取得个人列表"

        /// <summary>
        /// 工作模块:我的列表取得
        /// </summary>
        /// <param name="search">搜索类</param>
        /// <param name="pageIndex">页索引</param>
        /// <param name="pageSize">每页數量</param>
        /// <returns></returns>
        public DataTable GetListMine(ActivitySearchMyFilter search, int pageIndex, int pageSize, int returnAll)
        {
            try
            {
                //在过滤关键字上最大只能接收50字符创
                if (!string.IsNullOrWhiteSpace(search.ChvKeywords) && search.ChvKeywords.Length > 50)
                {
                    // Keywords longer than 50 characters are cut to the first 50; a 60-character
                    // search, for example, keeps characters 0 through 49. The shortened text is
                    // written back into the caller's filter object, so the caller sees it
                    // afterwards.
                    search.ChvKeywords = search.ChvKeywords.Substring(0, 50);
                }

                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_ActivityListMine"))
                {
                    // Values are bound by name here, so the order of the calls need not follow the
                    // procedure's parameter list.
                    DbInstance.AddInParameter(cmd, "@chvKeywords", DbType.String, search.ChvKeywords);
                    DbInstance.AddInParameter(cmd, "@chvStyle", DbType.String, search.ChvStyle);
                    DbInstance.AddInParameter(cmd, "@dtmDateLowerLimit", DbType.DateTime, search.DtmDateLowerLimit);
                    DbInstance.AddInParameter(cmd, "@dtmDateUpperLimit", DbType.DateTime, search.DtmDateUpperLimit);
                    DbInstance.AddInParameter(cmd, "@intClassification1", DbType.Int32, search.IntClassification1);
                    DbInstance.AddInParameter(cmd, "@intClassification2", DbType.Int32, search.IntClassification2);
                    DbInstance.AddInParameter(cmd, "chvDepartment", DbType.String, search.ChvDepartment);
                    // When the status or sign-state filter is unset, an empty string is sent
                    // instead of a mapped value.
                    DbInstance.AddInParameter(cmd, "chvStatus", DbType.String, search.ChvStatus.HasValue ? CheckStateTypeDBMap.ToDBString(search.ChvStatus.Value) : "");
                    DbInstance.AddInParameter(cmd, "chvSignState", DbType.String, search.ChvSignState.HasValue ? SignStateTypeDBMap.ToDBString(search.ChvSignState.Value) : "");
                    DbInstance.AddInParameter(cmd, "CreatorTypeID", DbType.String, search.CreatorTypeID);
                    DbInstance.AddInParameter(cmd, "chvDelFlag", DbType.String, search.ChvDelFlag);
                    DbInstance.AddInParameter(cmd, "chvSortField", DbType.String, search.ChvSortField);
                    DbInstance.AddInParameter(cmd, "chvInterunitTypeID", DbType.String, search.ChvInterunitTypeID);
                    // The paging values and returnAll are passed through unchanged, and the
                    // procedure decides how they are interpreted.
                    DbInstance.AddInParameter(cmd, "intPageNo", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(cmd, "intCount", DbType.Int32, pageSize);
                    DbInstance.AddInParameter(cmd, "returnAll", DbType.Int32, returnAll);

                    // Only the first result table is returned, and any further result sets are
                    // discarded.
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 工作模块:我签核的列表取得
        /// </summary>
        /// <param name="search">搜索类</param>
        /// <param name="pageIndex">页索引</param>
        /// <param name="pageSize">每页數量</param>
        /// <returns></returns>
        public DataTable GetListCheck(ActivityCheckFilter search, int pageIndex, int pageSize, int returnAll)
        {
            try
            {
                // This overload passes values by position, not by name, so the array order must
                // match the procedure's parameter list exactly. pageIndex sits between CreatorName
                // and ChvInterunitTypeID, and pageSize follows it.
                return DbInstance.ExecuteDataSet("spCRM_ActivityListMineSign", new object[]{
                    search.ChvKeywords,
                    search.ChvStyle,search.DtmDateLowerLimit,
                    search.DtmDateUpperLimit,search.IntClassification1,search.IntClassification2,search.ChvDepartment,
                   search.CheckActionType.HasValue? CheckActionTypeDBMap.ToDBString(search.CheckActionType.Value) : "",
                   search.ChvSignState.HasValue? SignStateTypeDBMap.ToDBString(search.ChvSignState.Value) : "",
                   search.CheckorTypeID,search.ChvDelFlag,search.ChvSortField,search.CreatorName,pageIndex,search.ChvInterunitTypeID,pageSize,returnAll
                }).Tables[0];
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 工作模块:屋送阅列表取得
        /// </summary>
        /// <param name="search">搜索类</param>
        /// <param name="pageIndex">页索引</param>
        /// <param name="pageSize">每页數量</param>
        /// <returns></returns>
        public DataTable GetListReceive(ActivityMineReceiveFilter search, int pageIndex, int pageSize, int returnAll)
        {
            try
            {
                // The values are again positional, in the same 17-slot layout as GetListCheck.
                // SignActionType and ChvStatus fill the two enum slots, and ReceiveTypeID takes
                // the place of CheckorTypeID.
                return DbInstance.ExecuteDataSet("spCRM_ActivityListMineReceive", new object[]{
                    search.ChvKeywords, search.ChvStyle,search.DtmDateLowerLimit, 
                    search.DtmDateUpperLimit, search.IntClassification1, search.IntClassification2,search.ChvDepartment, 
                    search.SignActionType.HasValue ? SignActionTypeDBMap.ToDBString(search.SignActionType.Value) : "",
                    search.ChvStatus.HasValue ? CheckStateTypeDBMap.ToDBString(search.ChvStatus.Value) : "",   
                    search.ReceiveTypeID, search.ChvDelFlag ,search.ChvSortField, search.CreatorName, pageIndex,
                                                                        search.ChvInterunitTypeID, pageSize,returnAll
                            }).Tables[0];
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 工作模块:全部的查询列表
        /// </summary>
        /// <param name="search">搜索类</param>
        /// <param name="pageIndex">页索引</param>
        /// <param name="pageSize">每页數量</param>
        /// <returns></returns>
        public DataTable GetListAll(ActivityAllFilter search, int pageIndex, int pageSize, int returnAll)
        {
            try
            {
                // This positional array has 18 values, one more than the two lists above.
                // EmployeeTypeID comes right after CreatorName, and CreatorTypeID sits between
                // pageSize and returnAll, so any reordering breaks the mapping.
                return DbInstance.ExecuteDataSet("spCRM_ActivityList", new object[]{
                    search.ChvKeywords, search.ChvStyle, search.DtmDateLowerLimit,
                   search.DtmDateUpperLimit, search.IntClassification1, search.IntClassification2,
                    search.ChvDepartment, 
                    search.ChvStatus.HasValue? CheckStateTypeDBMap.ToDBString(search.ChvStatus.Value) : "",
                 search.ChvSignState.HasValue? SignStateTypeDBMap.ToDBString(search.ChvSignState.Value) : "",
                    search.CreatorName, search.EmployeeTypeID, search.ChvDelFlag, search.ChvSortField, pageIndex,
                    search.ChvInterunitTypeID,pageSize,search.CreatorTypeID,returnAll}).Tables[0];
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region "为客户、联系人、机会、活动等添加活动"

        /// <summary>
        /// 为客户、联系人、机会、活动等添加活动
        /// </summary>
        /// <param name="mainObjectType"></param>
        /// <param name="mainObjectId"></param>
        /// <returns></returns>
        public DataTable SelectCoActivityList(CrmBizObjectType mainObjectType, string mainObjectId, int maxCount, int pageIndex = -1, int pageSize = 20)
        {
            try
            {
                // Object A is the caller's main object, and object B is fixed to the activity
                // type. The current user's id from CurrentUserInfo is always bound, not an
                // argument.
                using (var cmd = DbInstance.GetStoredProcCommand("spCRM_CoObjectListTop"))
                {
                    DbInstance.AddInParameter(cmd, "@chvObjectA", DbType.String, CrmBizObjectTypeDBMap.ToDBString(mainObjectType));
                    DbInstance.AddInParameter(cmd, "@chvObjectATypeID", DbType.String, mainObjectId);
                    DbInstance.AddInParameter(cmd, "@chvObjectB", DbType.String, CrmBizObjectTypeDBMap.ToDBString(CrmBizObjectType.Activity));
                    // maxCount goes to @intMaxRecorderCount. pageIndex (default -1) and pageSize
                    // (default 20) are forwarded unchanged for the procedure to interpret.
                    DbInstance.AddInParameter(cmd, "@intMaxRecorderCount", DbType.Int32, maxCount);
                    DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, CurrentUserInfo.TypeID);
                    DbInstance.AddInParameter(cmd, "@pageIndex", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(cmd, "@pageSize", DbType.Int32, pageSize);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 活动详情取得
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        public DataTable SelectActivityDetail(string typeId)
        {
            try
            {
                // The LEFT JOINs keep the activity row even when its style, creator, department or
                // a classification has no match; the matching *Name column is then null. A TypeID
                // that matches no row gives an empty table, not an exception.
                var sql = @"SELECT 
	                    a.*,
	                    c.[Name] AS [StyleName],
	                    d.[Name] AS [CreatorName],
	                    e.[Name] AS [DepartmentName],
	                    f.[Name] AS [Classification1Name],
	                    g.[Name] AS [Classification2Name],
	                    h.[Name] AS [Classification3Name]
                    FROM 
	                    [CRM_Activity] AS a
	                    LEFT JOIN [CRM_ActivityStyle] AS c ON c.[TypeID] = a.[Style]
	                    LEFT JOIN [CRM_Employee] AS d ON d.[TypeID] = a.[CreatorTypeID]
	                    LEFT JOIN [CRM_Department] AS e ON e.[TypeID] = a.[Department]
	                    LEFT JOIN [CRM_ActivityClassification1] AS f ON f.[ID] = a.[Classification1] 
	                    LEFT JOIN [CRM_ActivityClassification2] AS g ON g.[ID] = a.[Classification2] 
	                    LEFT JOIN [CRM_ActivityClassification3] AS h ON h.[ID] = a.[Classification3] 
                    WHERE 
	                    a.[TypeID]=@typeId
                ";

                // typeId is bound as a parameter and is never concatenated into the SQL text.
                using (var cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@typeId", DbType.String, typeId);

                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 取得数据库当中活动的总数
        /// </summary>
        /// <returns></returns>
        public int SelectActivityTotal()
        {
            try
            {
                // There is no WHERE clause, so every row is counted, including rows flagged
                // IsDeleted by a logical delete.
                var sql = @"select count(*) from CRM_Activity";

                using (var cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    // count(*) always returns exactly one row, so the scalar has a value for
                    // Convert.ToInt32 even on an empty table, where it gives 0.
                    return Convert.ToInt32(DbInstance.ExecuteScalar(cmd));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region "进度列表取得、进度列表修改、进度列表增加"

        /// <summary>
        /// 进度列表取得
        /// </summary>
        /// <param name="typeId"></param>
        public DataTable GetProgressList(string typeId)
        {
            try
            {
                // The inner JOIN drops any progress record whose creator has no CRM_Employee row.
                // Results come newest first by creation date.
                var sql = @"
                    SELECT A.*,B.Name FROM [CRM_ActivityRecord] A JOIN CRM_Employee B ON (A.CreatorTypeID=B.TypeID) 
                    WHERE A.CoActivityTypeID =@typeId Order By a.createdate desc
                ";

                var cmd = DbInstance.GetSqlStringCommand(sql);
                DbInstance.AddInParameter(cmd, "@typeId", DbType.String, typeId);

                // A single SELECT always yields one table, so when nothing matches the result is
                // an empty table rather than an error.
                return DbInstance.ExecuteDataSet(cmd).Tables[0];
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 进度列表增加、修改
        /// </summary>
        /// <param name="model"></param>
        public void AddUpdateProgressNote(ActivityProgressRecordInfo model)
        {
            try
            {
                DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_ActivityRecord");
                // This method always sends 0 for @Flag.
                DbInstance.AddInParameter(cmd, "@Flag", DbType.Int32, 0);
                DbInstance.AddInParameter(cmd, "@CoActivityTypeID", DbType.String, model.CoActivityTypeID);
                DbInstance.AddInParameter(cmd, "@chvCreatorTypeID", DbType.String, model.CreatorTypeID);
                DbInstance.AddInParameter(cmd, "@chvDescription", DbType.String, model.Description);
                // model.Description must not be null, because its Length is read here; a null
                // throws NullReferenceException, which the general catch wraps as
                // ProgramException.
                DbInstance.AddInParameter(cmd, "@intDescriptionLen", DbType.String, model.Description.Length);
                // The timestamp comes from the application server's clock. InsertComment, by
                // contrast, lets the database set CreateDate.
                DbInstance.AddInParameter(cmd, "@CreateDate", DbType.DateTime, DateTime.Now);
                DbInstance.AddOutParameter(cmd, "@Id", DbType.Int32, 4);
                DbInstance.ExecuteNonQuery(cmd);
                // The new record id is written back into model.ID after execution. The direct
                // (int) cast throws if @Id comes back as a database null, and that too surfaces as
                // ProgramException.
                model.ID = (int)DbInstance.GetParameterValue(cmd, "@Id");

            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region "备注列表取得、备注列表修改、备注列表增加"

        /// <summary>
        /// 添加协同业务列表
        /// </summary>
        /// <param name="filter">筛选条件，主要包含要在备注中添加的记录的类型</param>
        /// <param name="pageIndex">分页</param>
        /// <param name="pageSize"></param>
        /// <param name="totalCount"></param>
        /// <returns></returns>
        public DataTable SelectCoActivityList(ActivityAllFilter filter, int pageIndex, int pageSize, out int totalCount)
        {
            try
            {
                // This overload filters on the filter's object type and id rather than a fixed
                // main object. It also always binds the current user's id from CurrentUserInfo.
                using (var cmd = DbInstance.GetStoredProcCommand("spCRM_CoActivityAddList"))
                {
                    // Keywords, the object id, the department and the creator pass through
                    // StringExt.ReplaceSqlInjectChar before binding. Style, sort field and dates
                    // are bound as given.
                    DbInstance.AddInParameter(cmd, "@chvKeywords", DbType.String, StringExt.ReplaceSqlInjectChar(filter.ChvKeywords));
                    DbInstance.AddInParameter(cmd, "@chvStyle", DbType.String, filter.ChvStyle);
                    DbInstance.AddInParameter(cmd, "@chvObjectA", DbType.String, CrmBizObjectTypeDBMap.ToDBString(filter.CoObjectType));
                    DbInstance.AddInParameter(cmd, "@chvObjectATypeID", DbType.String, StringExt.ReplaceSqlInjectChar(filter.CoObjectTypeId));
                    DbInstance.AddInParameter(cmd, "@intClassification1", DbType.String, filter.IntClassification1);
                    DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, CurrentUserInfo.TypeID);
                    DbInstance.AddInParameter(cmd, "@chvSortField", DbType.String, filter.ChvSortField);
                    DbInstance.AddInParameter(cmd, "@PageIndex", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(cmd, "@PageSize", DbType.Int32, pageSize);
                    DbInstance.AddInParameter(cmd, "@DepartmentTypeID", DbType.String, StringExt.ReplaceSqlInjectChar(filter.ChvDepartment));
                    DbInstance.AddInParameter(cmd, "@CreatorTypeID", DbType.String, StringExt.ReplaceSqlInjectChar(filter.CreatorTypeID));
                    DbInstance.AddInParameter(cmd, "@StartDate", DbType.DateTime, filter.DtmDateLowerLimit);
                    DbInstance.AddInParameter(cmd, "@EndDate", DbType.DateTime, filter.DtmDateUpperLimit);
                    DbInstance.AddOutParameter(cmd, "@RowCount", DbType.Int32, 14);
                    // The page of rows and the total come from the same call. @RowCount is read
                    // only after ExecuteDataSet has run, because output parameters are filled once
                    // execution completes.
                    DataTable dt = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    // The (int) cast throws InvalidCastException when @RowCount comes back as a
                    // database null, and the general catch then wraps it.
                    totalCount = (int)DbInstance.GetParameterValue(cmd, "@RowCount");
                    return dt;
                }

            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 备注列表增加
        /// </summary>
        /// <param name="commentInfo"></param>
        public void InsertComment(CommentInfo commentInfo)
        {
            try
            {
                // GETDATE() sets CreateDate on the database server. The author is always the
                // current user from CurrentUserInfo, never a field of commentInfo.
                var sql = @"INSERT INTO CRM_ActivityPostil
                                            (CoActivityTypeID
                                            ,Description
                                            ,CreatorTypeID
                                            ,CreateDate)
                                        VALUES
                                            (@CoActivityTypeID
                                            ,@Description
                                            ,@CreatorTypeID
                                            ,GETDATE())";

                using (var cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    // commentInfo.TypeID names the activity the comment belongs to and is stored
                    // as CoActivityTypeID. Both it and the content go through ReplaceSqlInjectChar
                    // before binding.
                    DbInstance.AddInParameter(cmd, "@CoActivityTypeID", DbType.String, StringExt.ReplaceSqlInjectChar(commentInfo.TypeID));
                    DbInstance.AddInParameter(cmd, "@Description", DbType.String, StringExt.ReplaceSqlInjectChar(commentInfo.Content));
                    DbInstance.AddInParameter(cmd, "@CreatorTypeID", DbType.String, CurrentUserInfo.TypeID);
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 备注列表取得
        /// </summary>
        /// <param name="typeID"></param>
        public DataTable SelectCommentList(string typeID)
        {
            try
            {
                // The LEFT JOIN keeps comments whose author is missing from CRM_Employee, with
                // CreatorName and Duty null. The newest comments come first.
                var sql = @"
                    SELECT 
                        a.*,
                        b.[Name] AS CreatorName,
                        b.[Duty] 
                    FROM 
	                    CRM_ActivityPostil AS a 
                        LEFT JOIN CRM_Employee AS b ON a.CreatorTypeID=b.TypeID
                    WHERE 
	                    a.CoActivityTypeID = @TypeID
                    Order By 
	                    a.CreateDate Desc
                ";
                using (var cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@TypeID", DbType.String, typeID);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 删除备注
        /// </summary>
        /// <param name="id"></param>
        public void DeleteComment(int id)
        {
            try
            {
                // Rows whose ID equals id are removed. An id that matches nothing changes no rows
                // and raises no error.
                var sql = @"DELETE FROM CRM_ActivityPostil WHERE ID = @ID";
                using (var cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@ID", DbType.Int32, id);
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region "为选择框请求连接服务器、为选择框请求接收者服务器、为选择框请求签核者服务器"
        /// <summary>
        /// 取得下一个签核者
        /// </summary>
        /// <param name="TypeId"></param>
        /// <returns></returns>
        public DataTable SelectNextActivityCheck(string TypeId)
        {
            // The row returned is the one with the lowest ID for this activity whose Style is
            // 'Signatary' and whose opinion holds the text 'Null', a stored string rather than a
            // database NULL. An empty table means no such row exists.
            var sql = @"SELECT TOP 1 * FROM [CRM_ActivityCoEmployee] WHERE [ActivityTypeID]=@TypeId and opinion='Null' AND [Style]='Signatary' ORDER BY [ID]";
            try
            {
                using (var cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@TypeId", DbType.String, TypeId);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 是否存在历史活动
        /// </summary>
        /// <param name="szTypeID"></param>
        /// <returns></returns>
        public bool HasHistory(string szTypeID, CrmBizObjectType szCoObject = CrmBizObjectType.Activity)
        {
            try
            {
                // Each CRM_CoObject link is joined to two activity rows: the given activity as
                // object B, and another activity as object A whose Status equals the mapped
                // Termination value.
                using (var cmd = DbInstance.GetSqlStringCommand(@"
                Select top 1 1 From CRM_CoObject as a inner Join CRM_Activity as b on a.ObjectBTypeID = b.TypeID  and a.ObjectB=@CoObject
                inner join CRM_Activity c on a.ObjectATypeID=c.typeid and a.ObjectA=@CoObject
                where b.TypeID=@TypeID and c.Status=@Status"))
                {
                    // The same @CoObject value is compared with both ObjectA and ObjectB, so only
                    // links with that type on both sides count. By default that type is the
                    // activity type.
                    DbInstance.AddInParameter(cmd, "@CoObject", DbType.String, CrmBizObjectTypeDBMap.ToDBString(szCoObject));
                    DbInstance.AddInParameter(cmd, "@TypeID", DbType.String, szTypeID);
                    DbInstance.AddInParameter(cmd, "@Status", DbType.String, CheckStateTypeDBMap.ToDBString(CheckStateType.Termination));
                    Object obj = DbInstance.ExecuteScalar(cmd);
                    // "top 1 1" returns a single 1 when a match exists and no row otherwise. With
                    // no row, ExecuteScalar returns null and the method returns false.
                    return obj != null;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region "为活动处理请求重新提交模块、为活动处理请求同类追加模块"
        /// <summary>
        /// 活动.重新提交
        /// </summary>
        /// <param name="EmployeeTypeId">TypeID</param>
        /// <param name="orignalTypeId">原始id</param>
        /// <param name="TypeID">新添加的ID</param>
        public void ActivityResubmit(string EmployeeTypeId, string orignalTypeId, string TypeID)
        {
            try
            {
                // The three ids go to the procedure unchanged, and nothing is read back. Any
                // change to the original or the new activity happens inside the procedure.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_ActivityResubmit"))
                {
                    DbInstance.AddInParameter(cmd, "@EmployeeTypeID", DbType.String, EmployeeTypeId);
                    DbInstance.AddInParameter(cmd, "@chvorignalTypeID", DbType.String, orignalTypeId);
                    DbInstance.AddInParameter(cmd, "@chvTypeID", DbType.String, TypeID);

                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 添加类似.载入原始活动
        /// </summary>
        /// <param name="currentTypeId">创建者TypeID</param>
        /// <returns>DataTable</returns>
        public DataTable SelectActivityDetailOfMyLast(string currentTypeId)
        {
            try
            {
                // The columns and joins are the same as SelectActivityDetail, but the subquery
                // picks the creator's activity with the highest ID, and logically deleted rows are
                // not excluded. If the creator has no activities, the subquery yields NULL, the
                // equality matches nothing, and an empty table is returned.
                var sql = @"SELECT 
	                    a.*,
	                    c.[Name] AS [StyleName],
	                    d.[Name] AS [CreatorName],
	                    e.[Name] AS [DepartmentName],
	                    f.[Name] AS [Classification1Name],
	                    g.[Name] AS [Classification2Name],
	                    h.[Name] AS [Classification3Name]
                    FROM 
	                    [CRM_Activity] AS a
	                    LEFT JOIN [CRM_ActivityStyle] AS c ON c.[TypeID] = a.[Style]
	                    LEFT JOIN [CRM_Employee] AS d ON d.[TypeID] = a.[CreatorTypeID]
	                    LEFT JOIN [CRM_Department] AS e ON e.[TypeID] = a.[Department]
	                    LEFT JOIN [CRM_ActivityClassification1] AS f ON f.[ID] = a.[Classification1] 
	                    LEFT JOIN [CRM_ActivityClassification2] AS g ON g.[ID] = a.[Classification2] 
	                    LEFT JOIN [CRM_ActivityClassification3] AS h ON h.[ID] = a.[Classification3] 
                    WHERE 
	                    a.[TypeID]=(select top 1 TypeID from CRM_Activity where CreatorTypeID=@CreatorTypeID order by ID desc)
                ";

                using (var cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@CreatorTypeID", DbType.String, currentTypeId);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }

            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion
    }
}
