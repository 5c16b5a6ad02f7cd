/*
 * Reads and writes per-user settings for a personal desk page and fetches the lists that page
 * shows. Settings live in CRM_UserConfig rows keyed by parameter name and employee type id;
 * GetUserConfig reads them and UserConfigUpdate writes them back in one transactional batch. The
 * tree-expansion methods add, list and remove marker rows in the same table for the current user,
 * and the remaining methods wrap stored procedures or fixed queries and return their first result
 * table. Each method builds its command through the inherited DbInstance and uses the same error
 * mapping, except SelectNewReplyList: CrmCustomException is rethrown as is, and other exceptions
 * are logged and rethrown as ProgramException.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using Microsoft.Practices.EnterpriseLibrary.Data;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Model;
namespace ZalvoLio.DAL
{
    /// <summary>
    /// PersonalManagerDataAccess 的摘要说明。
    /// </summary>
    public class PersonalManagerDAL : CrmDalBase
    {
        #region UserConfig


        /// <summary>
        /// 获取用户个性化配置
        /// </summary>
        /// <param name="parameterNames">配置项名称列表</param>
        /// <param name="EmployeeTypeID">用户类型id</param>
        /// <returns></returns>
        public Dictionary<string, ConfigItemInfo> GetUserConfig(string[] parameterNames, string EmployeeTypeID)
        {
            // Builds an IN list with one numbered placeholder per requested name and binds each
            // name separately, then returns a dictionary keyed by ParamName. Names with no row for
            // this employee type are simply absent from the result, so callers must check keys
            // before reading.
            try
            {
                // The placeholder list is generated from the array indices. For example,
                // {"A","B","C"} yields "IN(@ParamName0,@ParamName1,@ParamName2)". An empty array
                // yields "IN()", which is not valid T-SQL, so the command fails and a
                // ProgramException is thrown. A null array fails in Select and is wrapped the same
                // way.
                string sql = string.Format(@"SELECT ParamName,EmployeeTypeID,Value,Name,ShowTitle,SortOrder 
                                            FROM [CRM_UserConfig] 
                                            WHERE [ParamName] IN({0}) AND [EmployeeTypeID] = @EmployeeTypeID
                                            
                                    ", string.Join(",", parameterNames.Select((name, index) => string.Format("@ParamName{0}", index)).ToArray()));
                using (DbCommand dbComm = DbInstance.GetSqlStringCommand(sql))
                {
                    // One value is shared by every row condition, so all returned settings belong
                    // to a single employee type.
                    DbInstance.AddInParameter(dbComm, "@EmployeeTypeID", DbType.String, EmployeeTypeID);
                    // Parameter names must use the same indices as the placeholders built above;
                    // both come from the position in parameterNames, so the order stays in step.
                    for (int i = 0; i < parameterNames.Length; i++)
                    {
                        DbInstance.AddInParameter(dbComm, "@ParamName" + i, DbType.String, parameterNames[i]);
                    }
                    using (IDataReader dr = DbInstance.ExecuteReader(dbComm))
                    {


                    // Keys are ParamName values. If the table holds two rows with the same
                    // ParamName for this employee type, as InsertExpandStyle can create for tree
                    // names, Add throws and the whole call ends in a ProgramException. Do not
                    // request such names here.
                    Dictionary<string, ConfigItemInfo> items = new Dictionary<string, ConfigItemInfo>();
                        
                    while (dr.Read())
                    {
                        // Only ParamName, Value and ShowTitle are copied. NULL Value or ShowTitle
                        // become empty strings, so callers cannot tell a stored NULL from a stored
                        // empty string.
                        items.Add(dr["ParamName"].ToString(), new ConfigItemInfo() { 
                            ParameterName = dr["ParamName"].ToString(), 
                            Value = dr["Value"] == DBNull.Value?string.Empty:dr["Value"].ToString(),
                            Title = dr["ShowTitle"] == DBNull.Value ? string.Empty : dr["ShowTitle"].ToString()
                        });
                    }

                    dr.Close();
                    dr.Dispose();

                    return items;
                    }
                }
            }
            catch (CrmCustomException)
            {
                // A bare throw keeps the original stack. This clause must stay before the general
                // Exception clause, or custom exceptions would be logged and wrapped like any
                // other error.
                throw;
            }
            catch (DbException ex)
            {
                // The log gets the full exception text behind a localized prefix. The caller only
                // gets a ProgramException built from the message, without the original exception
                // attached.
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                // Catches everything else, such as a null argument or a duplicate dictionary key,
                // with the same logging and wrapping but a different log prefix.
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 更新用户配置
        /// </summary>
        /// <param name="newConfig">用户配置信息</param>
        public void UserConfigUpdate(UserConfigInfo newConfig)
        {
            // Builds a single T-SQL batch. It turns on XACT_ABORT, opens a transaction, and adds
            // one update-or-insert block per config item plus optional blocks for the two
            // co-object lists. It then closes with commit or rollback and sends everything as one
            // command, so the settings are stored together.
            try
            {
                StringBuilder sb = new StringBuilder(512);
                // With XACT_ABORT ON, a runtime error in most statements rolls back the open
                // transaction and stops the batch, so later blocks are not run after a failure.
                sb.AppendLine("SET XACT_ABORT ON;");
                sb.AppendLine("BEGIN TRANSACTION #Update_UCFG");
                // Collects the items in the same order as their SQL blocks. The index each block
                // uses is the list count before the item is added, which ties block i to the
                // parameters bound later at index i.
                List<ConfigItemInfo> configItems = new List<ConfigItemInfo>();
                foreach (var item in newConfig.GetConfigItemList())
                {
                    // Each item gets its own pair of placeholders: the first item uses
                    // @ParamName0/@Value0, the second @ParamName1/@Value1, and so on. All blocks
                    // share the single @EmployeeTypeID. The block updates the row if one exists
                    // for this name and type, otherwise it inserts one.
                    sb.AppendFormat(
                        @"IF EXISTS(SELECT 1 FROM CRM_UserConfig WHERE ParamName= @ParamName{0} AND EmployeeTypeId = @EmployeeTypeID)
                                        UPDATE CRM_UserConfig SET Value = @Value{0} WHERE ParamName = @ParamName{0} AND EmployeeTypeID = @EmployeeTypeID;
                                    ELSE
                                        INSERT INTO CRM_UserConfig (ParamName,EmployeeTypeID,Value) VALUES (@ParamName{0},@EmployeeTypeID,@Value{0});
                               ", configItems.Count);
                    configItems.Add(item);
                }


                // The block is written only when the list exists and has entries. A null or empty
                // list leaves the stored InterunitCoObject row untouched. A non-empty list where
                // nothing is checked stores '' and clears the saved selection.
                if (newConfig.InterunitCoObjectItems != null && newConfig.InterunitCoObjectItems.Count > 0)
                {
                    // Only checked items count. Their integer IDs are joined with commas and
                    // placed directly into the SQL text as a quoted literal. For example, items 3,
                    // 7 and 9 with 3 and 9 checked give the value '3,9'.
                    List<int> coObjectIds = newConfig.InterunitCoObjectItems.Where(item => item.UserChecked).Select(item => item.ID).ToList();
                    sb.AppendFormat(@"IF EXISTS(SELECT 1 FROM CRM_UserConfig WHERE ParamName='InterunitCoObject' AND EmployeeTypeId = @EmployeeTypeID)
                                        UPDATE CRM_UserConfig SET [Value] = '{0}' WHERE ParamName='InterunitCoObject' AND EmployeeTypeID = @EmployeeTypeID;
                                    ELSE
                                        INSERT INTO CRM_UserConfig (ParamName,EmployeeTypeID,[Value]) VALUES ('InterunitCoObject',@EmployeeTypeID,'{0}');
                               ", string.Join(",", coObjectIds)); 
                }

                // Same rule as the InterunitCoObject block, applied to the SalesTaskCoObject row:
                // skipped for a null or empty list, and '' is stored when the list is non-empty
                // but nothing is checked.
                if (newConfig.SalesTaskCoObjectItems != null && newConfig.SalesTaskCoObjectItems.Count > 0)
                {
                    // For example, checked IDs 12 and 40 are stored as the literal '12,40'.
                    List<int> coObjectIds = newConfig.SalesTaskCoObjectItems.Where(item => item.UserChecked).Select(item => item.ID).ToList();
                    sb.AppendFormat(@"IF EXISTS(SELECT 1 FROM CRM_UserConfig WHERE ParamName='SalesTaskCoObject' AND EmployeeTypeId = @EmployeeTypeID)
                                        UPDATE CRM_UserConfig SET [Value] = '{0}' WHERE ParamName='SalesTaskCoObject' AND EmployeeTypeID = @EmployeeTypeID;
                                    ELSE
                                        INSERT INTO CRM_UserConfig (ParamName,EmployeeTypeID,[Value]) VALUES ('SalesTaskCoObject',@EmployeeTypeID,'{0}');
                               ", string.Join(",", coObjectIds));
                }

                // @@ERROR reports only the status of the statement run just before it. Failures in
                // earlier blocks are handled by XACT_ABORT, which ends the batch before this
                // point.
                sb.AppendLine(@"
                    IF @@ERROR<>0
	                    ROLLBACK TRANSACTION #Update_UCFG;
                    ELSE 
	                    COMMIT TRANSACTION #Update_UCFG;
                ");

                // The command text is the whole batch, so every placeholder it contains must be
                // bound below before execution.
                using (DbCommand dbComm = DbInstance.GetSqlStringCommand(sb.ToString()))
                {
                    // The batch's single @EmployeeTypeID comes from newConfig.UserTypeID, so every
                    // row written belongs to that type.
                    DbInstance.AddInParameter(dbComm, "@EmployeeTypeID", DbType.String, newConfig.UserTypeID);
                    // Binds one @ParamName/@Value pair per collected item. The count matches the
                    // number of item blocks because both come from configItems.
                    for (int i = 0; i < configItems.Count; i++)
                    {
                        DbInstance.AddInParameter(dbComm, "@ParamName" + i, DbType.String, configItems[i].ParameterName);
                        DbInstance.AddInParameter(dbComm, "@Value" + i, DbType.String, configItems[i].Value);
                    }
                    // If there are no config items and neither co-object list is written, the
                    // batch only opens and commits an empty transaction.
                    DbInstance.ExecuteNonQuery(dbComm);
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


        #region  todolist
        #region 获取待处理列表
        /// <summary>
        /// 获取待处理列表
        /// </summary>
        /// <param name="employeeID">当前登陆人员ID</param>
        /// <param name="toDoType"></param>
        /// <param name="pageIndex">页索引</param>
        /// <param name="pageSize">页大小</param>
        /// <param name="isMobile">是否是移动端</param>
        /// <returns></returns>
        public DataTable SelectTODOList(string employeeID, int toDoType, int pageIndex, int pageSize, bool isMobile)
        {
            // Calls spCRM_GetDataForPersonalDeskToDo with the employee, the to-do type and the
            // paging values, and returns only the first result table. Any further result sets are
            // ignored.
            try
            {
                using (DbCommand dbComm = DbInstance.GetStoredProcCommand("spCRM_GetDataForPersonalDeskToDo"))
                {
                    // The employee id goes through ReplaceSqlInjectChar before it is bound, so the
                    // procedure receives that method's output, not the raw argument.
                    DbInstance.AddInParameter(dbComm, "@chvEmplyee", DbType.String, employeeID.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbComm, "@DbLX", DbType.Int32, toDoType);
                    DbInstance.AddInParameter(dbComm, "@PageNo", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(dbComm, "@PageSize", DbType.Int32, pageSize);
                    // The procedure parameter is an Int32, so the flag is passed as 1 or 0.
                    DbInstance.AddInParameter(dbComm, "@IsMobile", DbType.Int32, isMobile ? 1 : 0);
                    DataSet ds = DbInstance.ExecuteDataSet(dbComm);
                    // If the procedure returns no result set, Tables[0] throws. That error is
                    // logged and wrapped as a ProgramException.
                    return ds.Tables[0];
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

        #region 获取待办记录查看或待办记录接收列表
        /// <summary>
        /// 获取待办记录查看或待办记录接收列表
        /// </summary>
        /// <param name="mainObj">主业务对象</param>
        /// <param name="objTypeId">对象类型标签</param>
        /// <param name="isCheckor">人员筛选</param>
        /// <returns></returns>
        public DataTable SelectTodoCheckOrReceiveList(CrmBizObjectType mainObj, string objTypeId,bool isCheckor)
        {
            try
            {
                // Calls spCRM_GetTodoCheckOrReceiveDetail and returns its first table.
                using (DbCommand dbComm = DbInstance.GetStoredProcCommand("spCRM_GetTodoCheckOrReceiveDetail"))
                {
                    // The enum is passed by ToString(), so the procedure receives the member name,
                    // not its numeric value. Renaming an enum member changes what is sent.
                    DbInstance.AddInParameter(dbComm, "@object", DbType.String, mainObj.ToString());
                    DbInstance.AddInParameter(dbComm, "@objectTypeId", DbType.String, objTypeId);
                    // Passed as 1 or 0 because the parameter is an Int32.
                    DbInstance.AddInParameter(dbComm, "@isCheckor", DbType.Int32, isCheckor ? 1 : 0);
                    DataSet ds = DbInstance.ExecuteDataSet(dbComm);
                    return ds.Tables[0];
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

        #region 获取树展开样式
        /// <summary>
        /// 获取树展开样式
        /// </summary>
        /// <param name="treeParamName">tree所保存的参数名称</param>
        /// <returns></returns>
        public IDataReader SelectExpandStyles(string treeParamName)
        {

            // Returns the Name values stored under treeParamName for the current user. These are
            // the values InsertExpandStyle writes from its typeid argument.
            try
            {
                // The command is not disposed here because the open reader returned below still
                // depends on it. The caller owns the reader and must close it to release the
                // connection.
                DbCommand dbComm = DbInstance.GetSqlStringCommand("SELECT [Name] FROM CRM_UserConfig WHERE ParamName=@ParamName AND EmployeeTypeID=@EmployeeTypeID");
                DbInstance.AddInParameter(dbComm, "ParamName", DbType.String, treeParamName);
                // The employee type comes from CurrentUserInfo.TypeID, not from an argument, so
                // this reads only the signed-in user's rows.
                DbInstance.AddInParameter(dbComm, "EmployeeTypeID", DbType.String, CurrentUserInfo.TypeID);
                // Errors raised while executing are mapped here. Errors raised later, while the
                // caller reads rows, are not covered by these catch blocks.
                return DbInstance.ExecuteReader(dbComm);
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

        #region 添加树展开样式
        /// <summary>
        /// 添加树展开样式
        /// </summary>
        /// <param name="treeParamName">tree所保存的参数名称</param>
        public void InsertExpandStyle(string treeParamName,string typeid)
        {
            // Inserts a marker row only when no row with the same ParamName, employee type and
            // Name exists. Calling it twice with the same values leaves one row. Several different
            // typeid values under one treeParamName give several rows with the same ParamName.
            // Each new row gets an empty ShowTitle, Value '1' and SortOrder 0.
            string sql = @"IF NOT EXISTS(SELECT 1 FROM dbo.CRM_UserConfig WHERE ParamName=@ParamName AND EmployeeTypeID=@EmployeeTypeID  AND [Name]=@Name)
                                BEGIN
	                                INSERT INTO dbo.CRM_UserConfig
	                                        ( ParamName ,
	                                          EmployeeTypeID ,
	                                          Name ,
	                                          ShowTitle ,
	                                          Value ,
	                                          SortOrder
	                                        )
	                                VALUES  ( @ParamName , -- ParamName - varchar(20)
	                                          @EmployeeTypeID, -- EmployeeTypeID - varchar(30)
	                                          @Name , -- Name - varchar(50)
	                                          '' , -- ShowTitle - varchar(200)
	                                          '1' , -- Value - varchar(200)
	                                          0  -- SortOrder - int
	                                        )
                                END";

            try
            {
                using (DbCommand dbComm = DbInstance.GetSqlStringCommand(sql))
                {                   
                    DbInstance.AddInParameter(dbComm, "ParamName", DbType.String, treeParamName);
                    // As in SelectExpandStyles, the employee type comes from the current user, so
                    // the marker always belongs to the signed-in user.
                    DbInstance.AddInParameter(dbComm, "EmployeeTypeID", DbType.String, CurrentUserInfo.TypeID);
                    // The typeid argument is stored in the Name column. It is the value that
                    // SelectExpandStyles returns and DeleteExpandStyle matches on.
                    DbInstance.AddInParameter(dbComm, "Name", DbType.String, typeid);
                    DbInstance.ExecuteNonQuery(dbComm);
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

        #region 删除树展开样式
        /// <summary>
        /// 删除树展开样式
        /// </summary>
        /// <param name="treeParamName">tree所保存的参数名称</param>
        public void DeleteExpandStyle(string treeParamName, string typeid)
        {
            // Removes the marker row added by InsertExpandStyle, matching all three columns. If no
            // row matches, nothing is deleted and no error is raised.
            string sql = "DELETE dbo.CRM_UserConfig WHERE ParamName=@ParamName AND EmployeeTypeID=@EmployeeTypeID AND [Name]=@Name";
            try
            {                
                using (DbCommand dbComm = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbComm, "ParamName", DbType.String, treeParamName);
                    // Uses the current user's type id, so a user can only remove their own
                    // markers.
                    DbInstance.AddInParameter(dbComm, "EmployeeTypeID", DbType.String, CurrentUserInfo.TypeID);
                    DbInstance.AddInParameter(dbComm, "Name", DbType.String, typeid);
                    DbInstance.ExecuteNonQuery(dbComm);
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

        #region 清除个人定制列宽配置
        /// <summary>
        /// 清除个人定制列宽配置
        /// </summary>
        /// <param name="employeeTypeId"></param>
        public void ClearCustomColumnWidthCfg(string employeeTypeId)
        {
            // Deletes every CRM_DataViewColumnWidth row whose EmployeeId equals the argument. The
            // value passed as employeeTypeId is compared against the EmployeeId column.
            string sql = @"DELETE CRM_DataViewColumnWidth WHERE EmployeeId=@EmployeeId";
            try
            {
                using (DbCommand dbComm = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbComm, "EmployeeId", DbType.String, employeeTypeId);
                    DbInstance.ExecuteNonQuery(dbComm);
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
        #endregion


        #region 便笺

        /// <summary>
        /// 加载便签且支持分页
        /// </summary>
        /// <param name="creatorTypeID">登陆人员</param>
        /// <param name="postileType">便笺类型</param>
        /// <param name="postDate">发布时间范围</param>
        /// <param name="pageIndex">当前页</param>
        /// <param name="totalCount">记录条数</param>
        /// <returns></returns>
        public DataTable SelectPostileList(string creatorTypeID, string postileType, int postDate, int pageIndex, out int totalCount)
        {
            // Calls spCRM_GetAllPostile for one page of notes and returns the first table. The
            // total row count comes back through an output parameter. Only a page number is sent,
            // so the page size is decided by the procedure.
            try
            {
                using (DbCommand dbComm = DbInstance.GetStoredProcCommand("spCRM_GetAllPostile"))
                {
                    DbInstance.AddInParameter(dbComm, "EmployeeTypeId", DbType.String, creatorTypeID);
                    DbInstance.AddInParameter(dbComm, "PostType", DbType.String, postileType);
                    DbInstance.AddInParameter(dbComm, "PostDate", DbType.Int32, postDate);
                    DbInstance.AddInParameter(dbComm, "PageNo", DbType.Int32, pageIndex);
                    // Declares recordcount as an Int32 output parameter. It is read only after
                    // ExecuteDataSet has consumed all results, which is when the output value is
                    // available.
                    DbInstance.AddOutParameter(dbComm, "recordcount", DbType.Int32, 0);
                    DataSet ds = DbInstance.ExecuteDataSet(dbComm);
                    DataTable dt = ds.Tables[0];
                    // The direct cast needs a non-NULL integer. If the procedure leaves
                    // recordcount NULL, the cast throws, the error is wrapped, and the caller gets
                    // no table.
                    totalCount = (int)DbInstance.GetParameterValue(dbComm, "recordcount");
                    return dt;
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


        #region 生日列表
        /// <summary>
        /// 加载生日列表
        /// </summary>
        /// <param name="currentUserID">登陆人员</param>
        /// <param name="startDate">开始日期</param>
        /// <param name="endDate">结束日期</param>
        /// <returns></returns>
        public DataTable SelectBirthdayList(string currentUserID, DateTime startDate,DateTime endDate)
        {
            try
            {
                // Calls spCRM_ListBirthDay with the employee type and the two date limits and
                // returns its first table. Whether the limits are inclusive is decided by the
                // procedure.
                using (DbCommand dbComm = DbInstance.GetStoredProcCommand("spCRM_ListBirthDay"))
                {
                    DbInstance.AddInParameter(dbComm, "chvEmployeeTypeID", DbType.String, currentUserID);
                    DbInstance.AddInParameter(dbComm, "dtmDateLowerLimit", DbType.DateTime, startDate);
                    DbInstance.AddInParameter(dbComm, "dtmDateUpperLimit", DbType.DateTime,endDate);
                    DataSet ds = DbInstance.ExecuteDataSet(dbComm);
                    DataTable dt = ds.Tables[0];
                    return dt;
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

        /// <summary>
        /// 根据系统当前时间获取对应的农历日期
        /// </summary>
        /// <param name="lunarDate">返回的字符串</param>
        public void SelectLunarDate(out string lunarDate)
        {
            try
            {
                // Calls spCRM_GetYinLi with no inputs and reads its single string output.
                using (DbCommand dbComm = DbInstance.GetStoredProcCommand("spCRM_GetYinLi"))
                {
                    // Declares the output parameter with a size of 50, so the returned text is
                    // limited to that length.
                    DbInstance.AddOutParameter(dbComm, "YinLiResult", DbType.String, 50);
                    DbInstance.ExecuteNonQuery(dbComm);
                    // If the procedure returns NULL, casting DBNull to string throws. That error
                    // is wrapped as a ProgramException and lunarDate is never assigned for the
                    // caller.
                    lunarDate = (string)DbInstance.GetParameterValue(dbComm, "YinLiResult");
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


        #region 订阅栏目


        #region topicWhenColumnChecked
        /// <summary>
        /// topicWhenColumnChecked
        /// </summary>
        /// <param name="employeeTypeID"></param>
        /// <returns></returns>
        public DataTable SelectOrderColumnList(string employeeTypeID)
        {
            try
            {
                // Joins the table-valued function FunCRM_GetEmployeeBBSRigth(@EmployeeTypeID) to
                // CRM_BbsColumn. It keeps a column when the 5th or 3rd character of Right is '1'
                // (SUBSTRING is 1-based) or the user is ColumnMaster, and when the user's
                // IsSubscribe or the column's IsAutoOrder is non-zero. For example, Right
                // '0010000' passes on its 3rd character. Rows are ordered by IsSubscribe, and a
                // NULL IsDisableEdit is returned as 0.
                using (DbCommand dbComm = DbInstance.GetSqlStringCommand(
@"SELECT a.[IsSubscribe],a.[Right],b.[TypeID] as ColumnTypeID,b.[Name],ISNULL(b.[IsDisableEdit],0) AS [IsDisableEdit] FROM dbo.[FunCRM_GetEmployeeBBSRigth](@EmployeeTypeID) AS a INNER JOIN [CRM_BbsColumn] AS b ON a.[ColumnTypeID]=b.[TypeID] WHERE (SUBSTRING(a.[Right],5,1)='1' or SUBSTRING(a.[Right],3,1)='1' or b.ColumnMaster=@EmployeeTypeID) and (a.[IsSubscribe] <> 0  or  b.IsAutoOrder<>0) ORDER BY a.[IsSubscribe]")
                )
                {
                    DbInstance.AddInParameter(dbComm, "EmployeeTypeID", DbType.String, employeeTypeID);
                    return DbInstance.ExecuteDataSet(dbComm).Tables[0];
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


        #region sortWhenColmnChecked

        /// <summary>
        /// sortWhenColmnChecked
        /// </summary>
        /// <param name="employeeTypeID"></param>
        /// <returns></returns>
        public DataTable SelectSortColumnList(string employeeTypeID)
        {
            try
            {
                // The query text matches SelectOrderColumnList apart from spacing. A filter change
                // made in one method is not picked up by the other.
                using (DbCommand dbComm = DbInstance.GetSqlStringCommand(
@"SELECT a.[IsSubscribe],a.[Right],b.[TypeID] as ColumnTypeID,b.[Name],ISNULL(b.[IsDisableEdit],0) AS [IsDisableEdit] FROM dbo.[FunCRM_GetEmployeeBBSRigth](@EmployeeTypeID) AS a INNER JOIN [CRM_BbsColumn] AS b ON a.[ColumnTypeID]=b.[TypeID] WHERE (SUBSTRING(a.[Right],5,1)='1' or SUBSTRING(a.[Right],3,1)='1' or b.ColumnMaster=@EmployeeTypeID) and (a.[IsSubscribe] <> 0 or b.IsAutoOrder<>0) ORDER BY a.[IsSubscribe]")
                )
                {
                    DbInstance.AddInParameter(dbComm, "EmployeeTypeID", DbType.String, employeeTypeID);
                    return DbInstance.ExecuteDataSet(dbComm).Tables[0];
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


        /// <summary>
        /// 得到订阅主题
        /// </summary>
        /// <param name="columnTypeID">主题类型ID</param>
        /// <param name="columnRight">主题类型的权限</param>
        /// <param name="employeeTypeID">员工类型ID</param>
        /// <param name="flag">为0时最新主题和回复主题为空</param>
        /// <returns></returns>
        public DataTable SelectOrderTopicList(string columnTypeID, string columnRight, string employeeTypeID, int flag)
        {
            try
            {
                // Calls spCRM_BbsDeskTop with the column id, the column's rights string, the
                // employee type and the flag, and returns only its first table.
                using (DbCommand dbComm = DbInstance.GetStoredProcCommand("spCRM_BbsDeskTop"))
                {
                    DbInstance.AddInParameter(dbComm, "chvColumnTypeID", DbType.String, columnTypeID);
                    DbInstance.AddInParameter(dbComm, "chvColumnRightString", DbType.String, columnRight);
                    DbInstance.AddInParameter(dbComm, "chvEmployeeTypeID", DbType.String, employeeTypeID);
                    DbInstance.AddInParameter(dbComm, "Flag", DbType.Int32, flag);

                    return DbInstance.ExecuteDataSet(dbComm).Tables[0];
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


        #region 删除栏目订阅
        /// <summary>
        /// 删除栏目订阅
        /// </summary>
        /// <param name="employeeTypeID">用户类型ID</param>
        public void DeleteOrderColumn(string employeeTypeID)
        {
            try
            {
                // Uses the same procedure as InsertOrderColumn, but with fixed values: an empty
                // ColumnTypeID, Flag -1 and Value 0. What is removed depends on how
                // spCRM_BBSNotify handles these values.
                using (DbCommand dbComm = DbInstance.GetStoredProcCommand("spCRM_BBSNotify"))
                {
                    DbInstance.AddInParameter(dbComm, "EmployeeTypeID", DbType.String, employeeTypeID);
                    DbInstance.AddInParameter(dbComm, "ColumnTypeID", DbType.String, "");
                    DbInstance.AddInParameter(dbComm, "Flag", DbType.Int32, -1);
                    DbInstance.AddInParameter(dbComm, "Value", DbType.Int32, 0);
                    DbInstance.ExecuteNonQuery(dbComm);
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
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 插入栏目订阅
        /// <summary>
        /// 插入栏目订阅
        /// </summary>
        /// <param name="employeeTypeID">员工类型ID</param>
        /// <param name="columnTypeID">栏目类型ID</param>
        /// <param name="flag">操作的字段</param>
        /// <param name="value">对应字段的值</param>
        public void InsertOrderColumn(string employeeTypeID, string columnTypeID, int? flag, int? value)
        {
            try
            {
                // Calls spCRM_BBSNotify for one column and passes the caller's flag and value
                // through unchanged. Both are nullable ints bound as Int32 parameters.
                using (DbCommand dbComm = DbInstance.GetStoredProcCommand("spCRM_BBSNotify"))
                {
                    DbInstance.AddInParameter(dbComm, "EmployeeTypeID", DbType.String, employeeTypeID);
                    DbInstance.AddInParameter(dbComm, "ColumnTypeID", DbType.String, columnTypeID);
                    DbInstance.AddInParameter(dbComm, "Flag", DbType.Int32, flag);
                    DbInstance.AddInParameter(dbComm, "Value", DbType.Int32, value);
                    DbInstance.ExecuteNonQuery(dbComm);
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



        #region 我的订阅中使用语句,获取订阅的列表
        /// <summary>
        /// 获取订阅的列表
        /// </summary>
        /// <param name="employeeTypeID">用户类型ID</param>
        /// <param name="pageSize">页大小</param>
        /// <param name="pageIndex">页索引</param>
        /// <param name="rowCount">订阅的列表的行数</param>
        /// <returns></returns>
        public DataTable SelectMyOrderList(string employeeTypeID, int pageSize, int pageIndex, out int rowCount)
        {
            try
            {
                // Calls spCRM_MyOrderList. The page rows come from the first result table and the
                // total count from the second.
                using (DbCommand dbComm = DbInstance.GetStoredProcCommand("spCRM_MyOrderList"))
                {
                    DbInstance.AddInParameter(dbComm, "EmployeeTypeID", DbType.String, employeeTypeID);
                    // This method takes pageSize before pageIndex, the reverse of SelectTODOList,
                    // so callers must pass the arguments in this order.
                    DbInstance.AddInParameter(dbComm, "PageSize", DbType.Int32, pageSize);
                    DbInstance.AddInParameter(dbComm, "PageIndex", DbType.Int32, pageIndex);

                    DataSet ds = DbInstance.ExecuteDataSet(dbComm);
                    // The count is the first column of the first row of the second table, parsed
                    // from its text. Fewer than two result sets, an empty second table, or
                    // non-numeric text all throw here and end in a ProgramException.
                    rowCount = int.Parse(ds.Tables[1].Rows[0][0].ToString());
                    return ds.Tables[0];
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

        #region 栏目设置使用语句
        /// <summary>
        /// 栏目设置使用语句
        /// </summary>
        /// <param name="employeeTypeID">用户类型</param>
        /// <param name="columnTypeID">栏目类型ID</param>
        /// <returns></returns>
        public DataTable SelectColumnList(string employeeTypeID, string columnTypeID)
        {
            try
            {
                // Lists columns whose ParentTypeID starts with columnTypeID: "01" matches "01" and
                // "0103", and an empty string matches every non-NULL ParentTypeID. Rights come
                // from a LEFT JOIN, so a column with no rights row survives only through the
                // ColumnMaster test, because SUBSTRING of NULL is NULL. Such a row shows Right as
                // the text 'NULL'. Rows are sorted by SortTypeID.
                string sql =
                       @"SELECT A.[TypeID] as ColumnTypeID,A.[SonNumber],A.[Name],ISNULL(B.[Right],'NULL') AS [Right],B.[IsSubscribe],B.[IsMessageNew],B.[IsMessageReply],A.IsAutoOrder,A.IsAutoAddNews,A.IsAutoReplNews FROM CRM_BbsColumn AS A LEFT JOIN FunCRM_GetEmployeeBBSRigth(@EmployeeTypeID) AS B ON A.[TypeID] = B.[ColumnTypeID] WHERE A.[ParentTypeID] like @ColumnTypeID + '%' and (SUBSTRING(b.[Right],5,1)='1' or SUBSTRING(b.[Right],3,1)='1' or a.ColumnMaster=@EmployeeTypeID)  ORDER BY A.[SortTypeID]";

                using (DbCommand dbComm = DbInstance.GetSqlStringCommand(sql))

                {
                    DbInstance.AddInParameter(dbComm, "ColumnTypeID", DbType.String, columnTypeID);
                    DbInstance.AddInParameter(dbComm, "EmployeeTypeID", DbType.String, employeeTypeID);
                    return DbInstance.ExecuteDataSet(dbComm).Tables[0];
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

        #region OrderChannel 中使用的语句
        /// <summary>
        /// OrderChannel 中使用的语句
        /// </summary>
        /// <param name="employeeTypeID">用户类型ID</param>
        /// <returns></returns>
        public DataTable SelectOldOrder(string employeeTypeID)
        {
            try
            {
                // Uses the same projection as SelectColumnList without the parent filter, and also
                // requires B.IsSubscribe<>0. That comparison is not true for NULL, so only columns
                // with a rights row and a non-zero subscription are returned, ordered by
                // IsSubscribe.
                string sql =
@"SELECT A.[TypeID] as ColumnTypeID,A.[SonNumber],A.[Name],ISNULL(B.[Right],'NULL') AS [Right],B.[IsSubscribe],B.[IsMessageNew],B.[IsMessageReply],A.IsAutoOrder,A.IsAutoAddNews,A.IsAutoReplNews FROM CRM_BbsColumn AS A LEFT JOIN FunCRM_GetEmployeeBBSRigth(@EmployeeTypeID) AS B ON A.[TypeID] = B.[ColumnTypeID] WHERE (SUBSTRING(b.[Right],5,1)='1' or SUBSTRING(b.[Right],3,1)='1' or a.ColumnMaster=@EmployeeTypeID) and B.[IsSubscribe]<>0  ORDER BY B.[IsSubscribe]";
                using (DbCommand dbComm = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbComm, "EmployeeTypeID", DbType.String, employeeTypeID);
                    return DbInstance.ExecuteDataSet(dbComm).Tables[0];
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
        #endregion

        #region 最新原贴和最新回复报错
        /// <summary>
        /// 最新原贴和最新回复报错
        /// </summary>
        /// <param name="employeeTypeID"></param>
        /// <param name="diffDay"></param>
        /// <returns></returns>
        public DataTable SelectNewReplyList(string employeeTypeID, int diffDay)
        {

            try
            {
                // Calls spCRM_BBSListNewReply with the employee type and the day count, plus a
                // fixed ChannelID of 0. Only CrmCustomException is handled here, so a DbException
                // or any other error reaches the caller as is, without logging or ProgramException
                // wrapping.
                using (DbCommand dbComm = DbInstance.GetStoredProcCommand("spCRM_BBSListNewReply"))
                {
                    DbInstance.AddInParameter(dbComm, "szEmployeeTypeID", DbType.String, employeeTypeID);
                    DbInstance.AddInParameter(dbComm, "nDay", DbType.Int32, diffDay);
                    DbInstance.AddInParameter(dbComm, "ChannelID", DbType.Int32, 0);
                    return DbInstance.ExecuteDataSet(dbComm).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
        }
        #endregion

        #region 根据员工ID筞选员工待完成的任务
        /// <summary>
        /// 根据员工ID筞选员工待完成的任务
        /// </summary>
        /// <param name="employeeTypeID">员工ID</param>
        /// <returns></returns>
        public DataTable SelectTodayTask(string employeeTypeID)
        {
            try
            {
                // Calls spCRM_CheckTaskStatus for the given employee and returns its first table.
                using (DbCommand dbComm = DbInstance.GetStoredProcCommand("spCRM_CheckTaskStatus"))
                {
                    DbInstance.AddInParameter(dbComm, "szEmployee", DbType.String, employeeTypeID);
                    // The task date is DateTime.Now on the application server, including the time
                    // of day, so the result depends on when and where the call runs rather than on
                    // any argument.
                    DbInstance.AddInParameter(dbComm, "taskdate", DbType.DateTime, DateTime.Now);
                    return DbInstance.ExecuteDataSet(dbComm).Tables[0];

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
