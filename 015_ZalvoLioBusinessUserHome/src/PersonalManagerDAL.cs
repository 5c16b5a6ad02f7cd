using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Util;
using ZalvoLio.Model;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using Resources = ZalvoLio.Common.Resources;

namespace ZalvoLio.Business.UserHome
{
    /// <summary>
    /// 个人管理
    /// </summary>
    public class PersonalManagerDAL : CrmDalBase
    {
        #region 待办 相关 sql


        /// <summary>
        ///查询待办件数量
        /// </summary>
        /// <returns></returns>
        public int SelectTODOTotal(string employeeID,bool IsEssenceCRM)
        {
            // Reads one number through an output parameter instead of a result set, so
            // ExecuteNonQuery is enough; the value is fetched only after execution, once the
            // procedure has set it.
            try
            {
                using (DbCommand cmd = this.DbInstance.GetStoredProcCommand("spCRM_GetDataForPersonalDeskToDoTotal"))
                {
                    // The employee ID goes through ReplaceSqlInjectChar before binding, while the
                    // essence flag is bound as a real boolean rather than as 1 or 0.
                    this.DbInstance.AddInParameter(cmd, "@chvEmplyee", DbType.String, employeeID.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(cmd, "@IsEssenceCRM", DbType.Boolean, IsEssenceCRM);
                    // Size 4 matches the four bytes of an Int32 output value.
                    this.DbInstance.AddOutParameter(cmd, "@TotalCount", DbType.Int32, 4);
                    this.DbInstance.ExecuteNonQuery(cmd);
                    // Convert.ToInt32 accepts the boxed value whatever integer type the provider
                    // hands back; a value it cannot convert throws and ends in the general catch
                    // below.
                    return Convert.ToInt32(this.DbInstance.GetParameterValue(cmd, "TotalCount"));
                }
            }
            catch (CrmCustomException)
            {
                // This clause sits first so a CrmCustomException is never logged or wrapped; the
                // bare throw keeps its original stack trace for the caller.
                throw;
            }

            catch (DbException ex)
            {
                // Database failures are logged with the data-access prefix and the full exception
                // text, then replaced by a ProgramException that carries only the message, null as
                // its second argument and -1 as its code, so the inner exception survives only in
                // the log.
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                // Anything else, such as a failed conversion of the output value, is logged with
                // the unknown-error prefix and wrapped the same way.
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取待办列表
        /// </summary>
        /// <param name="employeeID"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        public DataTable SelectTODOList(string employeeID, int toDoType, int pageIndex, int pageSize, bool isMobile,bool IsEssenceCRM,CrmBizObjectType? bizType)
        {
            try
            {
                using (DbCommand cmd = this.DbInstance.GetStoredProcCommand("spCRM_GetDataForPersonalDeskToDo"))
                {
                    this.DbInstance.AddInParameter(cmd, "@chvEmplyee", DbType.String, employeeID.ReplaceSqlInjectChar());
                    this.DbInstance.AddInParameter(cmd, "@DbLX", DbType.Int32, toDoType);
                    this.DbInstance.AddInParameter(cmd, "@PageNo", DbType.Int32, pageIndex);
                    this.DbInstance.AddInParameter(cmd, "@PageSize", DbType.Int32, pageSize);
                    // The mobile flag is sent as integer 1 or 0, unlike IsEssenceCRM on the next
                    // line, which is bound as a boolean.
                    this.DbInstance.AddInParameter(cmd, "@IsMobile", DbType.Int32, isMobile ? 1 : 0);
                    this.DbInstance.AddInParameter(cmd, "@IsEssenceCRM", DbType.Boolean, IsEssenceCRM);
                    // With no bizType an empty string is sent; otherwise the enum is turned into
                    // its database code by CrmBizObjectTypeDBMap.ToDBString before binding.
                    this.DbInstance.AddInParameter(cmd, "@CrmOjbectBiz", DbType.String, bizType!=null ? CrmBizObjectTypeDBMap.ToDBString((CrmBizObjectType)bizType) : "");

                    // Only Tables[0] is returned; any further result sets are dropped.
                    return this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }

            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取领导审批相关列表
        /// </summary>
        /// <param name="mainObj">单据类型</param>
        /// <param name="objTypeId">单据id</param>
        /// <param name="isCheckor">true=审核人 false=领导</param>
        /// <returns>联系人或者领导</returns>
        public DataTable SelectTodoCheckOrReceiveList(CrmBizObjectType mainObj, string objTypeId, bool isCheckor)
        {
            // Loads the checker or leader rows for one document, chosen by its business type and
            // ID, as the first table of spCRM_GetTodoCheckOrReceiveDetail.
            try
            {
                using (DbCommand cmd = this.DbInstance.GetStoredProcCommand("spCRM_GetTodoCheckOrReceiveDetail"))
                {
                    // Only PaymentExpensesForm and AccountsReceivableForm are sent as their mapped
                    // database strings; every other type is sent as its enum name from ToString,
                    // so a type whose database code differs from its name must be added to this
                    // condition to be matched.
                    this.DbInstance.AddInParameter(cmd, "@object", DbType.String,
                        (mainObj == CrmBizObjectType.PaymentExpensesForm || mainObj == CrmBizObjectType.AccountsReceivableForm)
                            ? CrmBizObjectTypeDBMap.ToDBString(mainObj)
                            : mainObj.ToString());
                    this.DbInstance.AddInParameter(cmd, "@objectTypeId", DbType.String, objTypeId);
                    // isCheckor becomes 1 for checkers and 0 for leaders, as the parameter
                    // documentation above describes.
                    this.DbInstance.AddInParameter(cmd, "@isCheckor", DbType.Int32, isCheckor ? 1 : 0);

                    return this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }

            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 查询展开状态
        /// </summary>
        /// <param name="usertypeid"></param>
        /// <returns></returns>
        public IDataReader SelectExpandStyles(string usertypeid,string treeParamName)
        {
            // Returns the Name values stored for one tree parameter and employee type; these are
            // the same keys InsertExpandStyle adds and DeleteExpandStyle removes, so the three
            // methods together keep a set of expanded entries per user and tree.
            try
            {
                // The query only filters on ParamName and EmployeeTypeID; it returns one Name per
                // stored row and applies no ordering.
                string sqlString = "SELECT [Name] FROM CRM_UserConfig WHERE ParamName=@Name AND EmployeeTypeID=@typeId";
                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(sqlString))
                {
                    this.DbInstance.AddInParameter(cmd, "typeId", DbType.String, usertypeid);
                    DbInstance.AddInParameter(cmd, "Name", DbType.String, treeParamName);
                    // The reader is handed back open after the command's using block ends; the
                    // caller must read and dispose it, since nothing in this method closes it.
                    return this.DbInstance.ExecuteReader(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }

            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 插入展开配置
        /// </summary>
        /// <param name="typeid"></param>
        public void InsertExpandStyle(string usertypeid,string treeParamName, string typeid)
        {
            try
            {
                // Adds the (ParamName, EmployeeTypeID, Name) triple only when that exact row is
                // missing, so calling twice with the same arguments still leaves a single row; new
                // rows get an empty ShowTitle, Value '1' and SortOrder 0.
                string sqlString = @"IF NOT EXISTS(SELECT 1 FROM dbo.CRM_UserConfig WHERE ParamName=@ParamName AND EmployeeTypeID=@EmployeeTypeID  AND [Name]=@Name)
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

                // usertypeid fills EmployeeTypeID, treeParamName fills ParamName and typeid fills
                // Name, matching the keys SelectExpandStyles filters on and returns.
                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(sqlString))
                {
                    this.DbInstance.AddInParameter(cmd, "ParamName", DbType.String, treeParamName);
                    this.DbInstance.AddInParameter(cmd, "EmployeeTypeID", DbType.String, usertypeid);
                    this.DbInstance.AddInParameter(cmd, "Name", DbType.String, typeid);

                    // The result is ignored, so a call that finds the row already present looks
                    // the same to the caller as one that inserts it.
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }

            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 删除展开配置
        /// </summary>
        /// <param name="typeid"></param>
        public void DeleteExpandStyle(string usertypeid, string treeParamName, string typeid)
        {
            // Removes only the row matching all three keys; when none matches, the delete touches
            // no rows and raises no error.
            string sqlString = "DELETE dbo.CRM_UserConfig WHERE ParamName=@ParamName AND EmployeeTypeID=@EmployeeTypeID AND [Name]=@Name";
            try
            {
                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(sqlString))
                {
                    this.DbInstance.AddInParameter(cmd, "ParamName", DbType.String, treeParamName);
                    this.DbInstance.AddInParameter(cmd, "EmployeeTypeID", DbType.String, usertypeid);
                    this.DbInstance.AddInParameter(cmd, "Name", DbType.String, typeid);
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }

            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 清除员工自定义栏位宽度配置
        /// </summary>
        /// <param name="employeeTypeId">用户类型ID</param>
        public void ClearCustomColumnWidthCfg(string employeeTypeId)
        {
            // employeeTypeId is compared with the EmployeeId column, and every width row holding
            // that value is removed in one statement.
            string sqlString = "DELETE CRM_DataViewColumnWidth WHERE EmployeeId=@EmployeeId";
            try
            {
                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(sqlString))
                {
                    this.DbInstance.AddInParameter(cmd, "EmployeeId", DbType.String, employeeTypeId);
                  
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }

            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 保存用户配置
        /// </summary>
        /// <param name="curUserTypeID"></param>
        /// <param name="ParamName"></param>
        /// <param name="Value"></param>
        public void SaveUserConfig(string curUserTypeID, string ParamName, string Value)
        {
            // Upsert keyed on EmployeeTypeID and ParamName: the first save inserts a row, later
            // saves overwrite Value. For example, saving ('E1','Theme','blue') and then
            // ('E1','Theme','red') leaves one row whose Value is 'red'.
            string strSql = @"IF NOT EXISTS(SELECT 1 FROM crm_userconfig WHERE EmployeeTypeID=@EmployeeTypeID AND ParamName=@ParamName)
                    INSERT INTO crm_userconfig(ParamName,EmployeeTypeID,Value)VALUES(@ParamName,@EmployeeTypeID,@Value)
                    Else
                    update  crm_userconfig set  Value =@Value where ParamName=@ParamName and EmployeeTypeID=@EmployeeTypeID";

            try
            {
                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(cmd, "EmployeeTypeID", DbType.String, curUserTypeID);
                    DbInstance.AddInParameter(cmd, "ParamName", DbType.String, ParamName);
                    DbInstance.AddInParameter(cmd, "Value", DbType.String, Value);

                    // The insert and update branches run in one batch, so the caller cannot tell
                    // from here which branch was taken.
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }

            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取用户配置
        /// </summary>
        /// <param name="curUserTypeID"></param>
        /// <param name="ParamName"></param>
        public string GetUserConfig(string curUserTypeID, string ParamName)
        {
            try
            {
                // Reads the value that SaveUserConfig stores under the same two keys.
                string strSql = "SELECT Value FROM crm_userconfig WHERE EmployeeTypeID=@EmployeeTypeID AND ParamName=@ParamName";

                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(cmd, "EmployeeTypeID", DbType.String, curUserTypeID);
                    DbInstance.AddInParameter(cmd, "ParamName", DbType.String, ParamName);
                    // ExecuteScalar yields the first column of the first row, so if several rows
                    // share the keys only one value is returned.
                    object selectResult = DbInstance.ExecuteScalar(cmd);

                    // With no matching row ExecuteScalar gives null and this method returns null;
                    // a row whose Value is SQL NULL comes back as DBNull, whose ToString is an
                    // empty string, so callers can tell a missing setting (null) from a NULL one
                    // ("").
                    return selectResult == null ? null : selectResult.ToString();
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }

            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 设置待办的简要描述信息
        /// </summary>
        public void SetTodoInfoContent(List<TODOInfo> list)
        {
            // A null or empty list returns before any command is built, so no database round trip
            // happens.
            if (list == null || list.Count == 0)
                return ;

            try
            {
                using (DbCommand cmd = this.DbInstance.GetStoredProcCommand("spCRM_GetDataForPersonalDeskToDoContent"))
                {
                    // Both parameters are declared once with no value and reused for every item;
                    // only their values change inside the loop.
                    this.DbInstance.AddInParameter(cmd, "CoObjectType", DbType.String);
                    this.DbInstance.AddInParameter(cmd, "CoObjectTypeID", DbType.String);

                    // One scalar call per item, run in list order on the same command; if a call
                    // fails midway, items already processed keep their new Content while the rest
                    // keep their old one.
                    list.ForEach(item =>
                    {
                        // ObjectType is mapped to its database string, while TypeID is sent as it
                        // stands.
                        this.DbInstance.SetParameterValue(cmd, "CoObjectType", CrmBizObjectTypeDBMap.ToDBString(item.ObjectType));
                        this.DbInstance.SetParameterValue(cmd, "CoObjectTypeID", item.TypeID);

                        // Convert.ToString turns a null or DBNull result into an empty string, so
                        // Content is never left null by this method.
                        item.Content = Convert.ToString(this.DbInstance.ExecuteScalar(cmd));
                    });
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
           
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        #endregion

        #region  批注
        /// <summary>
        /// 获取批注列表
        /// </summary>
        /// <param name="creatorTypeID">员工类型ID</param>
        /// <returns>批注列表</returns>
        public DataTable SelectPostileList(string creatorTypeID,string postileType,int postDate,int pageIndex,out int totalCount,int postileRange=0)
        {
            // Returns one page of annotations for the creator; no page size is sent from here, and
            // the full match count comes back through the recordcount output parameter.
            // postileRange defaults to 0 when the caller omits it.
            try
            {
                string procedureName="spCRM_GetAllPostile";
                using (DbCommand cmd = this.DbInstance.GetStoredProcCommand(procedureName))
                {
                    this.DbInstance.AddInParameter(cmd, "EmployeeTypeId", DbType.String, creatorTypeID);
                    this.DbInstance.AddInParameter(cmd, "PostType", DbType.String, postileType);
                    // postDate is sent as an integer, not as a date.
                    this.DbInstance.AddInParameter(cmd, "PostDate", DbType.Int32, postDate);
                    this.DbInstance.AddInParameter(cmd, "PageNo", DbType.Int32, pageIndex);
                    this.DbInstance.AddInParameter(cmd, "postileRange", DbType.Int32, postileRange);
                    // Size 0 is given for this Int32 output; its value is read only after the data
                    // set is filled.
                    this.DbInstance.AddOutParameter(cmd, "recordcount", DbType.Int32, 0);

                    DataTable result = this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                    // The direct (int) unbox needs the value to be a boxed Int32; a DBNull or
                    // other type throws InvalidCastException, which the general catch wraps, and
                    // totalCount is then never seen by the caller.
                    totalCount = (int)this.DbInstance.GetParameterValue(cmd, "recordcount");

                    return result;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        #endregion

        #region 获取客户生日的记录
        /// <summary>
        /// 获取客户生日的记录
        /// </summary>
        /// <param name="currentUserID"></param>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <returns></returns>
        public DataTable SelectBirthdayList(string currentUserID, string startDate,string endDate)
        {
            try
            {
                // slYear is the Year that ChinaDateTime reports for the current local time, taken
                // once per call.
                ChinaDateTime chinaDate = new ChinaDateTime(DateTime.Now);
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_ListBirthDay2"))
                {
                    DbInstance.AddInParameter(cmd, "chvEmployeeTypeID", DbType.String, currentUserID);
                    // startDate and endDate are strings bound as DateTime; a string the provider
                    // cannot read as a date makes the call fail, and it reaches the caller as a
                    // ProgramException.
                    DbInstance.AddInParameter(cmd, "dtmDateLowerLimit", DbType.DateTime, startDate);
                    DbInstance.AddInParameter(cmd, "dtmDateUpperLimit", DbType.DateTime, endDate);
                    DbInstance.AddInParameter(cmd, "slYear", DbType.Int32, chinaDate.Year);
                    // The birthday rows come back as the first table only.
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        #endregion
        #region 查询阳历农历
        /// <summary>
        /// 查询阳历农历
        /// </summary>
        /// <returns></returns>
        public void SelectLunarDate(out string lunarDate)
        {
            try
            {
                // No input is sent; the procedure writes its answer into a 50-character output
                // parameter, which is read after ExecuteNonQuery.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_GetYinLi"))
                {
                    DbInstance.AddOutParameter(cmd, "YinLiResult", DbType.String, 50);
                    DbInstance.ExecuteNonQuery(cmd);
                    // The direct string cast fails if the value comes back as DBNull, so an unset
                    // output ends as a ProgramException rather than a null lunarDate; on every
                    // failure path lunarDate is left unassigned because the method throws.
                    lunarDate = (string)DbInstance.GetParameterValue(cmd, "YinLiResult");
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        #endregion
        #region 新闻资讯

        /// <summary>
        /// Lists the BBS columns the employee may see and has subscribed to or that subscribe
        /// automatically, with AddRight and ShowCreator computed per row by fn_NewHaveBBSRight. A
        /// column is visible when that function returns '1' for code 5 or code 3, or when the
        /// employee is its ColumnMaster, and is then kept only if IsSubscribe or IsAutoOrder is
        /// above zero. Rows are ordered by IsSubscribe.
        /// </summary>
        public DataTable SelectOrderColumnList(string employeeTypeID)
        {
            try
            {
                string strSql =@"
                    SELECT  a.[IsSubscribe] ,
                            a.[Right] ,
                            b.[TypeID] AS ColumnTypeID ,
                            b.[Name] ,
                            dbo.fn_NewHaveBBSRight(a.[Right], 2, @EmployeeTypeID,b.ColumnMaster) AS AddRight,
                            dbo.fn_NewHaveBBSRight(a.[Right], 11, @EmployeeTypeID,b.ColumnMaster) AS ShowCreator,
                            ISNULL(b.[IsDisableEdit], 0) AS [IsDisableEdit]
                    FROM    dbo.[FunCRM_GetEmployeeBBSRigth](@EmployeeTypeID) AS a
                            INNER JOIN [CRM_BbsColumn] AS b ON a.[ColumnTypeID] = b.[TypeID]
                    WHERE   ( dbo.fn_NewHaveBBSRight(a.[Right], 5, @EmployeeTypeID,b.ColumnMaster) = '1'
                              OR dbo.fn_NewHaveBBSRight(a.[Right], 3, @EmployeeTypeID,b.ColumnMaster) = '1'
                              OR b.ColumnMaster = @EmployeeTypeID
                            )
                            AND ( a.[IsSubscribe] >0 OR b.IsAutoOrder >0)
                    ORDER BY a.[IsSubscribe]
                ";
                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(strSql))
                {
                    // The single EmployeeTypeID parameter serves every place the query names
                    // @EmployeeTypeID, including the table function and each rights call.
                    this.DbInstance.AddInParameter(cmd, "EmployeeTypeID", DbType.String, employeeTypeID);
                
                    return this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 查询所有的精华栏目
        /// </summary>
        /// <param name="employeeTypeID"></param>
        /// <returns></returns>
        public DataTable SelectAllEssenceColumnList(string employeeTypeID)
        {
            // Same visibility test and output columns as SelectOrderColumnList, but the
            // subscription test is replaced by IsEssenceColumn=1, so unsubscribed essence columns
            // appear too; rows follow the column's own SortOrder.
            try
            {
                string strSql =
                    @"
                SELECT  a.[IsSubscribe] ,
                        a.[Right] ,
                        b.[TypeID] AS ColumnTypeID ,
                        b.[Name] ,
                        dbo.fn_NewHaveBBSRight(a.[Right], 2, @EmployeeTypeID,b.ColumnMaster) AS AddRight,
                        dbo.fn_NewHaveBBSRight(a.[Right], 11, @EmployeeTypeID,b.ColumnMaster) AS ShowCreator,
                        ISNULL(b.[IsDisableEdit], 0) AS [IsDisableEdit]
                FROM    dbo.[FunCRM_GetEmployeeBBSRigth](@EmployeeTypeID) AS a
                        INNER JOIN [CRM_BbsColumn] AS b ON a.[ColumnTypeID] = b.[TypeID]
                WHERE   ( dbo.fn_NewHaveBBSRight(a.[Right], 5, @EmployeeTypeID,b.ColumnMaster) = '1'
                          OR dbo.fn_NewHaveBBSRight(a.[Right], 3, @EmployeeTypeID,b.ColumnMaster) = '1'
                          OR b.ColumnMaster = @EmployeeTypeID
                        ) AND b.IsEssenceColumn=1
                ORDER BY b.[SortOrder] ASC
            ";
                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(strSql))
                {
                    this.DbInstance.AddInParameter(cmd, "EmployeeTypeID", DbType.String, employeeTypeID);

                    // Returns the first table; an employee with no visible essence column gets an
                    // empty table, not null.
                    return this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 查询以前订阅的列表
        /// </summary>
        /// <returns></returns>
        public DataTable SelectSortColumnList(string employeeTypeID)
        {
            try
            {
                // Instead of calling fn_NewHaveBBSRight, this query reads characters 5 and 3 of
                // the Right string directly; SUBSTRING is 1-based, so for a Right of '00100'
                // position 3 is '1' and the column passes. It keeps columns with a nonzero
                // IsSubscribe or IsAutoOrder, returns no AddRight or ShowCreator, and orders by
                // IsSubscribe.
                string strSql =
                    @"SELECT
                        a.[IsSubscribe],
                        a.[Right],
                        b.[TypeID] as ColumnTypeID,
                        b.[Name],
                        ISNULL(b.[IsDisableEdit],0) AS [IsDisableEdit]
                        FROM dbo.[FunCRM_GetEmployeeBBSRigth](@EmployeeTypeID) AS a
                        INNER JOIN [CRM_BbsColumn] AS b
                        ON a.[ColumnTypeID]=b.[TypeID]
                        WHERE (SUBSTRING(a.[Right],5,1)='1' or SUBSTRING(a.[Right],3,1)='1' or b.ColumnMaster=@EmployeeTypeID) and (a.[IsSubscribe] <> 0 or b.IsAutoOrder<>0)
                        ORDER BY a.[IsSubscribe]";

                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(strSql))
                {
                    this.DbInstance.AddInParameter(cmd, "EmployeeTypeID", DbType.String, employeeTypeID);

                    return this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 删除订阅的栏目
        /// </summary>
        /// <param name="employeeTypeID"></param>
        public void DeleteOrderColumn(string employeeTypeID)
        {
            // Calls the same spCRM_BBSNotify procedure as InsertOrderColumn, with an empty
            // ColumnTypeID, Flag -1 and Value 0 fixed here; only the employee varies.
            try
            {
                using (DbCommand cmd = this.DbInstance.GetStoredProcCommand("spCRM_BBSNotify"))
                {
                    this.DbInstance.AddInParameter(cmd, "EmployeeTypeID", DbType.String, employeeTypeID);
                    this.DbInstance.AddInParameter(cmd, "ColumnTypeID", DbType.String, "");
                    this.DbInstance.AddInParameter(cmd, "Flag", DbType.Int32, -1);
                    this.DbInstance.AddInParameter(cmd, "Value", DbType.Int32, 0);

                    this.DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }



        /// <summary>
        /// 插入订阅列
        /// </summary>
        /// <param name="employeeTypeID"></param>
        /// <param name="columnTypeID"></param>
        /// <param name="flag"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public void InsertOrderColumn(string employeeTypeID, string columnTypeID, int? flag, int? value)
        {
            // flag and value are nullable and passed as given; what each combination does is
            // decided by spCRM_BBSNotify, not by this method.
            try
            {
                using (DbCommand cmd = this.DbInstance.GetStoredProcCommand("spCRM_BBSNotify"))
                {
                    this.DbInstance.AddInParameter(cmd, "EmployeeTypeID", DbType.String, employeeTypeID);
                    this.DbInstance.AddInParameter(cmd, "ColumnTypeID", DbType.String, columnTypeID);
                    this.DbInstance.AddInParameter(cmd, "Flag", DbType.Int32, flag);
                    this.DbInstance.AddInParameter(cmd, "Value", DbType.Int32, value);

                    this.DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取我的订阅
        /// </summary>
        /// <param name="employeeTypeID"></param>
        /// <param name="pageSize"></param>
        /// <param name="pageIndex"></param>
        /// <returns></returns>
        public DataTable SelectMyOrderList(string employeeTypeID, int pageSize, int pageIndex, out int rowCount)
        {
            try
            {
                // The procedure returns two result sets: the page of rows in the first, and the
                // total count in the first cell of the second.
                using (DbCommand cmd = this.DbInstance.GetStoredProcCommand("spCRM_MyOrderList"))
                {
                    this.DbInstance.AddInParameter(cmd, "EmployeeTypeID", DbType.String, employeeTypeID);
                    // Paging here uses PageSize and PageIndex names, while the to-do list uses
                    // PageNo; each name must match its own procedure.
                    this.DbInstance.AddInParameter(cmd, "PageSize", DbType.Int32, pageSize);
                    this.DbInstance.AddInParameter(cmd, "PageIndex", DbType.Int32, pageIndex);

                    System.Data.DataSet ds = this.DbInstance.ExecuteDataSet(cmd);

                    // The count is read by formatting the cell and parsing it; a missing or empty
                    // second table or a non-integer cell throws, and the general catch wraps it.
                    // rowCount is set before the return, as an out parameter requires.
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
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 查询栏目列表
        /// </summary>
        /// <param name="employeeTypeID"></param>
        /// <returns></returns>
        public DataTable SelectColumnList(string employeeTypeID, string columnTypeID)
        {
            try
            {
                // Lists child columns under a parent prefix with the employee's rights and
                // subscription fields. Because Right comes from a LEFT JOIN, a column with no
                // rights row has NULL there, the SUBSTRING tests are not true, and it is kept only
                // when the employee is its ColumnMaster; such rows show Right as the text 'NULL'.
                // Rows follow SortTypeID.
                string strSql = @"SELECT 
                                    A.[TypeID] as ColumnTypeID,
                                    A.[SonNumber],A.[Name],
                                    ISNULL(B.[Right],'NULL') AS [Right],
                                    B.[IsSubscribe],
                                    B.[IsMessageNew],
                                    B.[IsMessageReply],
                                    A.IsAutoOrder,
                                    A.IsAutoAddNews,
                                    A.IsAutoReplNews 
                                    FROM CRM_BbsColumn AS A 
                            LEFT JOIN FunCRM_GetEmployeeBBSRigth(@EmployeeTypeID) AS B ON A.[TypeID] = B.[ColumnTypeID]
                    WHERE A.[ParentTypeID] like @columnTypeID and (SUBSTRING(b.[Right],5,1)='1' or SUBSTRING(b.[Right],3,1)='1' or a.ColumnMaster=@EmployeeTypeID) " + @"
                    ORDER BY A.[SortTypeID]";

                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(strSql))
                {
                    // A trailing % makes this a prefix match: columnTypeID '01' matches '01',
                    // '0105' and '01AB', and an empty columnTypeID becomes '%', which matches
                    // every non-null ParentTypeID.
                    this.DbInstance.AddInParameter(cmd, "ColumnTypeID", DbType.String, columnTypeID + "%");
                    this.DbInstance.AddInParameter(cmd, "EmployeeTypeID", DbType.String, employeeTypeID);

                    return this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Same columns and visibility test as SelectColumnList, but across all columns with no
        /// parent filter, keeping only those with a nonzero IsSubscribe. A NULL IsSubscribe fails
        /// the &lt;&gt; 0 test, so columns without a rights row are dropped even for their
        /// ColumnMaster. Rows are ordered by IsSubscribe.
        /// </summary>
        public DataTable SelectOldOrder(string employeeTypeID)
        {
            try
            {
                string strSql = @"SELECT A.[TypeID] as ColumnTypeID,A.[SonNumber],A.[Name],ISNULL(B.[Right],'NULL') AS [Right],B.[IsSubscribe],B.[IsMessageNew],B.[IsMessageReply],A.IsAutoOrder,A.IsAutoAddNews,A.IsAutoReplNews FROM CRM_BbsColumn AS A LEFT JOIN FunCRM_GetEmployeeBBSRigth(@EmployeeTypeID) AS B ON A.[TypeID] = B.[ColumnTypeID] WHERE (SUBSTRING(b.[Right],5,1)='1' or SUBSTRING(b.[Right],3,1)='1' or a.ColumnMaster=@EmployeeTypeID) and B.[IsSubscribe]<>0 " + @" ORDER BY B.[IsSubscribe]";

                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(strSql))
                {
                    this.DbInstance.AddInParameter(cmd, "EmployeeTypeID", DbType.String, employeeTypeID);

                    return this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        #endregion

        #region 任务日程、工作报告

        /// <summary>
        /// Passes the full current date and time as taskdate, so the time of day reaches the
        /// procedure as well; the first result table is returned.
        /// </summary>
        public DataTable SelectTodayTask(string employeeTypeID)
        {
            try
            {
                using (DbCommand cmd = this.DbInstance.GetStoredProcCommand("spCRM_CheckTaskStatus"))
                {
                    this.DbInstance.AddInParameter(cmd, "szEmployee", DbType.String, employeeTypeID);
                    this.DbInstance.AddInParameter(cmd, "taskdate", DbType.DateTime, DateTime.Now);
                    return this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }

            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }


        /// <summary>
        /// Returns one page of work items from spCRM_ThreeDayWork with an empty objectType; paging
        /// comes from the filter, and the procedure's total is written back into filter.TotalCount,
        /// so the caller's filter object changes as a side effect.
        /// </summary>
        public DataTable SelectThreeDayWorkList(FilterBaseWithPager filter, string employeeTypeID)
        {
            try
            {
                using (DbCommand cmd = this.DbInstance.GetStoredProcCommand("spCRM_ThreeDayWork"))
                {
                    this.DbInstance.AddInParameter(cmd, "employeeTypeID", DbType.String, employeeTypeID);
                    this.DbInstance.AddInParameter(cmd, "objectType", DbType.String, "");
                    this.DbInstance.AddInParameter(cmd, "pageIndex", DbType.Int32, filter.PageIndex);
                    this.DbInstance.AddInParameter(cmd, "pageSize", DbType.Int32, filter.PageSize);
                    // The total comes back through this Int32 output, read once the data set has
                    // been filled.
                    this.DbInstance.AddOutParameter(cmd, "totalCount", DbType.Int32, 4);
                    DataTable dt = this.DbInstance.ExecuteDataSet(cmd).Tables[0];

                    // Convert.ToInt32 is used here instead of a direct cast, so any integer type
                    // the provider returns is accepted.
                    filter.TotalCount = Convert.ToInt32(this.DbInstance.GetParameterValue(cmd, "totalCount"));

                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }

            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }


        /// <summary>
        /// Same parameter shape and TotalCount write-back as SelectThreeDayWorkList, run against
        /// spCRM_OverdueWork.
        /// </summary>
        public DataTable SelectOverdueWorkList(FilterBaseWithPager filter, string employeeTypeID)
        {
            try
            {
                using (DbCommand cmd = this.DbInstance.GetStoredProcCommand("spCRM_OverdueWork"))
                {
                    this.DbInstance.AddInParameter(cmd, "employeeTypeID", DbType.String, employeeTypeID);
                    this.DbInstance.AddInParameter(cmd, "objectType", DbType.String, "");
                    this.DbInstance.AddInParameter(cmd, "pageIndex", DbType.Int32, filter.PageIndex);
                    this.DbInstance.AddInParameter(cmd, "pageSize", DbType.Int32, filter.PageSize);
                    this.DbInstance.AddOutParameter(cmd, "totalCount", DbType.Int32, 4);
                    DataTable dt = this.DbInstance.ExecuteDataSet(cmd).Tables[0];

                    filter.TotalCount = Convert.ToInt32(this.DbInstance.GetParameterValue(cmd, "totalCount"));

                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Sends the whole MyWorkFilter to spCRM_SelectMyWork and returns every result set as a
        /// DataSet rather than one table; the total lands in filter.TotalCount.
        /// </summary>
        public DataSet SelectMyWork(MyWorkFilter filter, string currentUser)
        {
            try
            {
                using (DbCommand cmd = this.DbInstance.GetStoredProcCommand("spCRM_SelectMyWork"))
                {
                    this.DbInstance.AddInParameter(cmd, "@beginDate", DbType.DateTime, filter.BeginDate);
                    this.DbInstance.AddInParameter(cmd, "@endDate", DbType.DateTime, filter.EndDate);
                    // Text values pass through ReplaceSqlInjectChar before binding, while dates,
                    // the boolean and the paging integers are bound as they stand.
                    this.DbInstance.AddInParameter(cmd, "@objectType", DbType.String, filter.ObjectType.ReplaceSqlInjectChar());
                    this.DbInstance.AddInParameter(cmd, "@employeeTypeID", DbType.String, filter.EmployeeTypeID.ReplaceSqlInjectChar());
                    this.DbInstance.AddInParameter(cmd, "@showCompletedWork", DbType.Boolean, filter.ShowCompletedWork);
                    this.DbInstance.AddInParameter(cmd, "@monthBeginDate", DbType.DateTime, filter.MonthBeginDate);
                    this.DbInstance.AddInParameter(cmd, "@monthEndDate", DbType.DateTime, filter.MonthEndDate);
                    this.DbInstance.AddInParameter(cmd, "@weekBeginDate", DbType.DateTime, filter.WeekBeginDate);
                    this.DbInstance.AddInParameter(cmd, "@weekEndDate", DbType.DateTime, filter.WeekEndDate);
                    // ViewType and Range are enums sent by name: ViewType is lower-cased, so a
                    // value named Week would be sent as 'week', while Range keeps its casing.
                    this.DbInstance.AddInParameter(cmd, "@viewType", DbType.String, filter.ViewType.ToString().ToLower().ReplaceSqlInjectChar());
                    this.DbInstance.AddInParameter(cmd, "@pageIndex", DbType.Int32, filter.PageIndex);
                    this.DbInstance.AddInParameter(cmd, "@pageSize", DbType.Int32, filter.PageSize);
                    this.DbInstance.AddInParameter(cmd, "@range", DbType.String, filter.Range.ToString().ReplaceSqlInjectChar());
                    // OverdueDate and currentUser are added without the @ prefix, unlike the
                    // parameters above.
                    this.DbInstance.AddInParameter(cmd, "OverdueDate", DbType.DateTime, filter.OverdueDate);
                    this.DbInstance.AddInParameter(cmd, "currentUser", DbType.String, currentUser.ReplaceSqlInjectChar());

                    this.DbInstance.AddOutParameter(cmd, "@totalCount", DbType.Int32, 4);
                    DataSet retValue = this.DbInstance.ExecuteDataSet(cmd);

                    // Unboxed with a direct cast, so the output must come back as an Int32; a
                    // DBNull here throws and is wrapped, and the caller never receives the
                    // DataSet.
                    filter.TotalCount = (int)this.DbInstance.GetParameterValue(cmd, "@totalCount");

                    return retValue;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }

            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        #endregion

        #region 桌面模板
        /// <summary>
        /// 根据Id获取桌面模板
        /// </summary>
        /// <param name="templetID"></param>
        /// <returns></returns>
        public DataRow SelectPlatformTempletInfo(int templetID)
        {
            try
            {
                // Returns the first row for the ID, or null when none exists; the row stays
                // attached to its DataTable, so every CRM_PlatformTemplet column is reachable by
                // name.
                string strSql = "select * from CRM_PlatformTemplet where ID=@ID";
                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(strSql))
                {
                    this.DbInstance.AddInParameter(cmd, "ID", DbType.Int32, templetID);

                    DataTable dt = this.DbInstance.ExecuteDataSet(cmd).Tables[0];

                    // The null check on dt is a guard only; an unknown ID shows up as an empty
                    // table, which takes the null branch.
                    if (dt != null && dt.Rows.Count > 0)
                        return dt.Rows[0];
                    else
                        return null;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取桌面模板列表
        /// </summary>
        /// <returns></returns>
        public DataTable SelectPlatformTempletList()
        {
            try
            {
                // All templates with every column, in whatever order the database returns them,
                // since no ORDER BY is given.
                string strSql = "select * from CRM_PlatformTemplet";
                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(strSql))
                {
                    return this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        #endregion

        #region Metro相关操作
        /// <summary>
        /// 修改我的Metro大小
        /// </summary>
        public void UpdateMetroSize(int userMetroID, MetroSizeType size)
        {
            try
            {
                // The MetroSizeType enum is stored as its integer value; an ID with no row updates
                // nothing and raises no error.
                string strSql=@"update CRM_UserMetro set Size=@Size where ID=@ID";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(cmd, "Size", DbType.Int32, (int)size);
                    DbInstance.AddInParameter(cmd, "ID", DbType.Int32, userMetroID);

                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 修改我的Metro顺序
        /// </summary>
        /// <param name="order"></param>
        public void UpdateMetroOrder(string order)
        {
            try
            {
                StringBuilder cmdText = new StringBuilder(512);

                // order is a comma-separated list of CRM_UserMetro IDs, and each position becomes
                // SortOrder starting at 1. For '12,7,30' the batch is three updates setting ID 12
                // to 1, ID 7 to 2 and ID 30 to 3.
                if (!string.IsNullOrWhiteSpace(order))
                {
                    List<string> list = order.Split(',').ToList();

                    for (int i=0,iLen=list.Count; i < iLen; i++)
                    {
                        // Each entry is parsed with int.Parse before it goes into the text, so
                        // only integers reach the batch; surrounding spaces are accepted, but an
                        // empty or non-numeric entry, as in '12,,7', throws FormatException before
                        // any SQL runs, and nothing is updated.
                        cmdText.AppendFormat("update CRM_UserMetro set SortOrder={0} where ID={1};", (i + 1), int.Parse(list[i]));
                    }
                }

                // All updates go to the database as one batch in one round trip.
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(cmdText.ToString()))
                {
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取用户Metro信息
        /// </summary>
        public DataRow SelectUserMetroInfo(int userMetroID)
        {
            try
            {
                // Adds TopLevelID from CRM_SystemMenu by matching the tile's ModuleID; with the
                // inner join, a tile whose module has no menu row yields null just like a missing
                // ID.
                string strSql = "select a.*,b.TopLevelID from CRM_UserMetro a inner join CRM_SystemMenu b on a.ModuleID=b.ID where a.ID=@ID";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(cmd, "ID", DbType.Int32, userMetroID);

                    DataTable dt = DbInstance.ExecuteDataSet(cmd).Tables[0];

                    if (dt != null && dt.Rows.Count > 0)
                        return dt.Rows[0];
                    else
                        return null;
                 }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取系统模块Metro信息
        /// </summary>
        public DataRow SelectSystemMetroInfo(int moduleId)
        {
            try
            {
                // A module's ID is both its CRM_MetroModule key and its CRM_SystemMenu key; the
                // menu's DefaultName is returned as Name next to TopLevelID.
                string strSql ="select a.*,b.DefaultName as Name,b.TopLevelID from CRM_MetroModule a inner join CRM_SystemMenu b on b.ID=a.ID where a.ID=@ID";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(cmd, "ID", DbType.Int32, moduleId);

                    DataTable dt = DbInstance.ExecuteDataSet(cmd).Tables[0];

                    if (dt != null && dt.Rows.Count > 0)
                        return dt.Rows[0];
                    else
                        return null;
                 }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 删除用户Metro
        /// </summary>
        public void DeleteUserMetro(int userMetroID)
        {
            try
            {
                // Deletes by tile ID only; the other tiles keep their SortOrder values, so gaps
                // can remain until UpdateMetroOrder renumbers them.
                string strSql = "delete from dbo.CRM_UserMetro where ID=@ID";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(cmd, "ID", DbType.String, userMetroID);
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 更新用户Metro
        /// </summary>
        public void UpdateUserMetro(UserMetroInfo metro, string employeeTypeID)
        {
            try
            {
                // Overwrites every listed column of the row chosen by metro.ID alone, so the
                // caller must pass a fully populated UserMetroInfo; any field left at its default
                // is written as that default.
                string strSql = @"update dbo.CRM_UserMetro set UserColor=@UserColor,UserShowType=@UserShowType,ShowCount=@ShowCount,SearchProjectID=@SearchProjectID,Remark=@Remark,MetroName=@MetroName,Size=@Size,FontColor=@FontColor,ModuleID=@ModuleID where ID=@ID";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(cmd, "EmployeeTypeID", DbType.String, employeeTypeID);
                    DbInstance.AddInParameter(cmd, "UserColor", DbType.String, metro.UserColor);
                    DbInstance.AddInParameter(cmd, "FontColor", DbType.String, metro.FontColor);
                    // UserShowType and Size are enums stored as their integer values, the same
                    // encoding UpdateMetroSize and InsertUserMetro use.
                    DbInstance.AddInParameter(cmd, "UserShowType", DbType.Int32, (int)metro.UserShowType);
                    DbInstance.AddInParameter(cmd, "ShowCount", DbType.Boolean, metro.ShowCount);
                    DbInstance.AddInParameter(cmd, "ModuleID", DbType.Int32, metro.ModuleID);
                    DbInstance.AddInParameter(cmd, "SearchProjectID", DbType.Int32, metro.SearchProjectID);
                    DbInstance.AddInParameter(cmd, "Remark", DbType.String, metro.Remark);
                    DbInstance.AddInParameter(cmd, "MetroName", DbType.String, metro.MetroName);
                    DbInstance.AddInParameter(cmd, "ID", DbType.Int32, metro.ID);
                    DbInstance.AddInParameter(cmd, "Size", DbType.Int32, (int)metro.Size);

                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        
        /// <summary>
        /// 插入用户Metro
        /// </summary>
        public void InsertUserMetro(UserMetroInfo metro, string employeeTypeID)
        {
            try
            {
                // The new tile's SortOrder is one more than the number of rows in CRM_UserMetro
                // when the batch runs, counted over all employees: with 4 existing rows the tile
                // gets 5. ID is not in the column list.
                string strSql = @"
                    declare @SortOrder int;
                    select @SortOrder=count(0) from dbo.CRM_UserMetro;
                    INSERT INTO dbo.CRM_UserMetro(EmployeeTypeID ,UserColor ,UserShowType ,ShowCount ,ModuleID ,SortOrder ,SearchProjectID,MetroName,Remark,Size,FontColor)values(@EmployeeTypeID ,@UserColor ,@UserShowType ,@ShowCount ,@ModuleID ,@SortOrder+1 ,@SearchProjectID,@MetroName,@Remark,@Size,@FontColor);
                ";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(strSql))
                {
                    // employeeTypeID, not a field of metro, decides which employee owns the new
                    // tile.
                    DbInstance.AddInParameter(cmd, "EmployeeTypeID", DbType.String, employeeTypeID);
                    DbInstance.AddInParameter(cmd, "UserColor", DbType.String, metro.UserColor);
                    DbInstance.AddInParameter(cmd, "UserShowType", DbType.Int32, (int)metro.UserShowType);
                    DbInstance.AddInParameter(cmd, "ShowCount", DbType.Boolean, metro.ShowCount);
                    DbInstance.AddInParameter(cmd, "ModuleID", DbType.Int32, metro.ModuleID);
                    DbInstance.AddInParameter(cmd, "SearchProjectID", DbType.Int32, metro.SearchProjectID);
                    DbInstance.AddInParameter(cmd, "Remark", DbType.String, metro.Remark);
                    DbInstance.AddInParameter(cmd, "MetroName", DbType.String, metro.MetroName);
                    DbInstance.AddInParameter(cmd, "Size", DbType.Int32, (int)metro.Size);
                    DbInstance.AddInParameter(cmd, "FontColor", DbType.String, metro.FontColor);

                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取用户Metro列表
        /// </summary>
        public DataTable SelectUserMetroList(string employeeTypeID)
        {
            try
            {
                // Returns the employee's tiles in SortOrder, each with Link and OpenType from its
                // CRM_MetroModule row; tiles whose ModuleID has no module row are left out by the
                // inner join.
                string strSql= "select a.*,b.Link,b.OpenType from CRM_UserMetro a inner join CRM_MetroModule b on a.ModuleID=b.ID where a.EmployeeTypeID=@EmployeeTypeID order by a.SortOrder";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(cmd, "EmployeeTypeID", DbType.String, employeeTypeID);

                    // An employee with no tiles gets an empty table rather than null.
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                 }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }



        /// <summary>
        /// 获取系统Metro列表
        /// </summary>
        public DataTable SelectSystemMetroList()
        {
            try
            {
                // Every Metro module with its menu name, top level and parent; with no ORDER BY,
                // row order is up to the database.
                string strSql = "select a.*,b.DefaultName as Name,b.TopLevelID,b.ParentID from CRM_MetroModule a inner join CRM_SystemMenu b on b.ID=a.ID";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(strSql))
                {
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                 }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }


        /// <summary>
        /// 获取系统Metro列表
        /// </summary>
        public DataTable SelectSystemMetroList(SystemMenuType topLevel)
        {
            try
            {
                // Same columns as the parameterless overload, limited to one top-level menu.
                string strSql = "select a.*,b.DefaultName as Name,b.TopLevelID,b.ParentID from CRM_MetroModule a inner join CRM_SystemMenu b on b.ID=a.ID where b.TopLevelID=@TopLevelID";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(strSql))
                {
                    // The SystemMenuType value is compared as its integer against TopLevelID.
                    DbInstance.AddInParameter(cmd, "TopLevelID", DbType.Int32, (int)topLevel);

                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        #endregion
    }
}
