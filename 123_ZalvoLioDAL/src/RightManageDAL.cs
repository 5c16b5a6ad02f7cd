/*
 * Reads and saves the CRM permission setup for user groups and employee types, and answers
 * per-user permission checks against SQL Server. Each method builds one command through the
 * inherited DbInstance: inline SQL, a batch of several statements, or a stored procedure call. It
 * returns a DataSet, a DataTable, a scalar or output-parameter values. Batches return several
 * result sets, so callers read tables by position, and the statement order inside a batch is part
 * of the contract. Save methods turn the settings model into XML strings for a stored procedure to
 * parse, and every method except SelectAllModuleRights logs database errors and rethrows them as
 * ProgramException.
 */
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.DAL
{
    /// <summary>
    /// 系统权限设置、权限检查相关数据访问类
    /// </summary>
    public class RightManageDAL : CrmDalBase
    {
        #region Select data
        /// <summary>
        /// 查询指定Group的帐号权限配置
        /// </summary>
        /// <param name="groupId">Group ID</param>
        /// <returns>数据集</returns>
        public DataSet SelectRightSettings(int groupId)
        {
            // The try covers building and running the command; the three catches below sort
            // failures into business errors, database errors and everything else.
            try
            {
                // The batch returns eight result sets in this order: group row, its CRM_Limit
                // function rights, visible customer styles, sale styles, service styles, extra
                // departments, customer-style advanced rights, workflow range rights. The DECLARE,
                // the variable-assigning SELECT and the SET yield no result set. Callers index
                // tables by this order, so adding or removing a SELECT shifts every later table.
                const string sqlCommandText = @"
                            --用户组基本信息
                            SELECT  *
                            FROM    dbo.CRM_LimitTempletNew WHERE ID=@GroupID;
                            --查看查看权限和操作权设置
                            SELECT  ID ,
                                    LimitTempletID AS GroupID ,
                                    FunName ,
                                    FunLimit 
                            FROM    dbo.CRM_Limit 
                            WHERE   LimitTempletID = @GroupID;
                        
                        DECLARE @IsGeneralGroup INT,@UserID INT,@TempID INT;
	                    SELECT @IsGeneralGroup=a.IsTemplet,@UserID=b.ID FROM dbo.CRM_LimitTempletNew AS a
	                    LEFT JOIN dbo.CRM_LoginUser AS b ON ISNULL(a.EmployeeTypeID,'')=b.InnerObjectTypeID
	                    WHERE a.ID=@GroupID;

                        SET @TempID=(CASE @IsGeneralGroup WHEN 0 THEN @UserID ELSE @GroupID END);

                        --查询可以查看客户的主分类列表
                        select a.TypeID from CRM_InterunitStyle a
                        inner join (SELECT a.TypeID 
                            FROM dbo.CRM_InterunitStyle AS a 
                            INNER JOIN dbo.CRM_InterunitStyleRight AS b ON a.ID=b.ObjectAID 
                            WHERE b.ObjectBID=@TempID) b 
                        on left(a.TypeID,len(b.TypeID))=b.TypeID;

                        --能查看的更多部门客户、销售跟单主分类、服务主分类
                        select a.MainObject,a.ObjectType,b.TypeID from CRM_DataRight a 
                        inner join CRM_SalesTaskStyle b 
                        on left(b.TypeID,len(a.ObjectTypeID))=a.ObjectTypeID 
                        where MainObject='sale' and ObjectID=@TempID and ObjectFlag=@IsGeneralGroup;

                        select a.MainObject,a.ObjectType,b.TypeID from CRM_DataRight a 
                        inner join CRM_ServiceManageStyle b 
                        on left(b.TypeID,len(a.ObjectTypeID))=a.ObjectTypeID 
                        where MainObject='service' and ObjectID=@TempID and ObjectFlag=@IsGeneralGroup;

                        select a.MainObject,a.ObjectType,b.TypeID from CRM_DataRight a 
                        inner join CRM_Department b 
                        on left(b.TypeID,len(a.ObjectTypeID))=a.ObjectTypeID 
                        where MainObject='interunit' and ObjectType='dep' and ObjectID=@TempID and ObjectFlag=@IsGeneralGroup;

                        --客户主分类高级权限设置
                        SELECT InterUnitStyleTypeID,FunName,FunLimit FROM CRM_LimitSpecial WHERE LimitTempletID=@GroupID and FunName='InterUnitOper' 
                        --工作流分类权限设置
                        SELECT * FROM dbo.WF_FlowRangeRight WHERE UserID=@TempID AND IsTemp=@IsGeneralGroup;
                        ";
                // @TempID decides whose rights are read. A group with IsTemplet 0 uses the
                // CRM_LoginUser ID matched on the group's EmployeeTypeID, and any other group uses
                // the group ID itself. ObjectFlag and IsTemp are compared with that same IsTemplet
                // value. The style and department joins match by TypeID prefix: a granted "01"
                // returns "01", "0102" and "010203". If no group row matches, the variables stay
                // NULL and every table filtered on @TempID comes back empty.
                using (var command = DbInstance.GetSqlStringCommand(sqlCommandText))
                {
                    // Only @GroupID is bound; every other variable is derived inside the batch
                    // from that one value.
                    DbInstance.AddInParameter(command, "@GroupID", DbType.Int32, groupId);
                    // ExecuteDataSet turns each result set into its own DataTable, so the returned
                    // DataSet holds all eight tables.
                    return DbInstance.ExecuteDataSet(command);
                }
            }
            #region
            catch (CrmCustomException)
            {
                // CrmCustomException is rethrown with a bare throw, which keeps its stack trace
                // and reaches the caller without being wrapped or logged.
                throw;
            }
            catch (DbException ex)
            {
                // The log entry joins the localized data-access prefix with the whole exception
                // text, which includes the stack trace because the exception is formatted through
                // ToString.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                // The caller gets a ProgramException built from the message text alone; the stack
                // trace is kept only in the log.
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                // Any other exception is handled the same way under the unknown-error prefix.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            #endregion
        }

        /// <summary>
        /// Loads the rights that apply to one employee type as eight result sets, in this order:
        /// message count, visible departments, visible customer styles, viewable employee styles,
        /// the full list of right names ordered by id, sale styles, service styles and workflow
        /// rights. The values come from database functions keyed on the employee type rather than
        /// from group tables. Table indexes follow the statement order, so the batch order must not
        /// change without updating callers.
        /// </summary>
        public DataSet SelectUserRightSettings(string employeeTypeId)
        {
            try
            {
                // The department and style queries expand each granted RightTypeID or StyleTypeID
                // to its whole subtree by prefix match: a grant "02" returns "02", "0201" and
                // "020105". The right-name list is not filtered by the employee.
                const string sqlCommandText = @"
                            --短信数
                            Select msgcount=dbo.fn_getUserMsgCount(@employeeTypeId)
                            --查看客户更多部门
                            SELECT a.TypeID FROM CRM_Department a inner join dbo.fn_getUserDataRight(@employeeTypeId,'interunit','dep') b on left(a.TypeID,len(b.RightTypeID))=b.RightTypeID
                            --客户主分类列表
                            SELECT a.TypeID FROM CRM_InterunitStyle a inner join fn_getUserInterunitStyle(@employeeTypeId) b on left(a.TypeID,len(b.StyleTypeID))=b.StyleTypeID
                            --查看的职员类型
                            SELECT ID FROM FunCRM_GetEmployeeViewStyle(@employeeTypeId)
                            --取权限名
                            Select FunName,Flag from CRM_RightFunName order by id
                            --跟单主分类
                            SELECT a.TypeID FROM CRM_SalesTaskStyle a inner join dbo.fn_getUserDataRight(@employeeTypeId,'sale','style') b on left(a.TypeID,len(b.RightTypeID))=b.RightTypeID
                            --服务主分类
                            SELECT a.TypeID FROM CRM_ServiceManageStyle a inner join dbo.fn_getUserDataRight(@employeeTypeId,'service','style') b on left(a.TypeID,len(b.RightTypeID))=b.RightTypeID
                            --工作流分类权限设置
                            select * from dbo.FunCRM_getUserWorkFlowRight(@employeeTypeId)
                        ";
                using (var command = DbInstance.GetSqlStringCommand(sqlCommandText))
                {
                    // The one @employeeTypeId parameter feeds every function call in the batch.
                    DbInstance.AddInParameter(command, "@employeeTypeId", DbType.String, employeeTypeId);
                    return DbInstance.ExecuteDataSet(command);
                }
            }
            #region
            catch (CrmCustomException)
            {
                // Same error handling as SelectRightSettings: business exceptions pass through
                // untouched, the rest are logged and wrapped.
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
            #endregion
        }

        /// <summary>
        /// Returns the customer-style advanced rights (InterUnitOper rows) either of one group
        /// template or of every template mapped to an employee type. A tempId above zero selects
        /// the template branch and employeeTypeId is ignored. Zero or a negative value selects the
        /// mapping branch. For example, tempId 7 reads rows with LimitTempletID 7, while tempId 0
        /// reads the rows of all templates that crm_userLimitTempletMap links to the given employee
        /// type.
        /// </summary>
        public DataTable SelectInterunitStyleAdvancedRight(int tempId, string employeeTypeId="")
        {
            try
            {
                string sqlCommandText="";
                //查询用户高级权限设置
                if (tempId>0)
                {
                    // tempId is an int, so joining it into the text adds only an optionally signed
                    // number.
                    sqlCommandText = "SELECT InterUnitStyleTypeID,FunLimit FROM CRM_LimitSpecial WHERE LimitTempletID=" + tempId + " and FunName='InterUnitOper'";
                }
                else//查询用户组高级权限
                {
                    // The employee type is passed through StringExt.ReplaceSqlInjectChar before it
                    // is placed inside the quoted literal.
                    sqlCommandText = "select b.InterUnitStyleTypeID,b.FunLimit from crm_userLimitTempletMap a inner join CRM_LimitSpecial b on a.limitTempletId=b.limitTempletId and a.userTypeId='" + StringExt.ReplaceSqlInjectChar(employeeTypeId) + "' where b.funName='InterUnitOper'";
                }
                // This overload runs the text with no parameters; each branch produces one result
                // set, which is returned as Tables[0].
                return DbInstance.ExecuteDataSet(CommandType.Text, sqlCommandText).Tables[0];
            }
            #region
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
            #endregion
        }

        /// <summary>
        /// 查询用户组论坛权限配置
        /// </summary>
        /// <param name="groupid">用户组ID</param>
        /// <param name="isGroupRight">是否用户组权限</param>
        /// <returns></returns>
        public DataTable SelectUserGroupAllBBSRightSettings(int groupid, bool isGroupRight)
        {
            // Both branches return the same two columns, ColumnTypeID and Right, so callers can
            // read either result the same way.
            try
            {
                string sqlCommandText = "";

                // isGroupRight true reads the template's own detail rows by TempletID. False reads
                // the per-employee CRM_BbsRight rows of the employee type stored on group row
                // groupid. The format argument is an int, so only a number enters the SQL text.
                if (isGroupRight)
                    sqlCommandText = string.Format("SELECT ColumnTypeID,[Right] FROM dbo.CRM_BbsRightTempletDetail WHERE TempletID={0}", groupid);
                else
                    sqlCommandText = String.Format("SELECT ColumnTypeID,[Right] from CRM_BbsRight where EmployeeTypeID=(select EmployeeTypeID from CRM_LimitTempletNew where ID={0})", groupid);

                // Each branch is a single SELECT, so the first table holds the whole result.
                return DbInstance.ExecuteDataSet(CommandType.Text, sqlCommandText).Tables[0];
            }
            #region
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
            #endregion


        }

        /// <summary>
        /// 查询用户论坛权限配置
        /// </summary>
        /// <param name="UserID">用户组ID</param>
        /// <returns></returns>
        public DataTable SelectUserAllBBSRightSettings(int UserID)
        {
            try
            {
                // Although the argument is named UserID, it is used as a CRM_LimitTempletNew ID.
                // The batch copies that row's EmployeeTypeID into a local variable and then
                // returns the function's column rights for it. If no row matches, the variable
                // stays NULL and the function receives NULL.
                string sqlCommandText = string.Format(@"
                        DECLARE @UserID Varchar(30);
	                    SELECT @UserID=EmployeeTypeID FROM dbo.CRM_LimitTempletNew WHERE ID={0}
                        select ColumnTypeID,[Right] FROM dbo.FunCRM_GetEmployeeBBSRigth(@UserID)", UserID);

                // The DECLARE and the variable assignment return no rows, so Tables[0] is the
                // function's output.
                return DbInstance.ExecuteDataSet(CommandType.Text, sqlCommandText).Tables[0];
            }
            #region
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
            #endregion


        }

        /// <summary>
        /// 选择用户组中已有论坛权限的用户组
        /// </summary>
        /// <param name="columnid">栏目ＩＤ</param>
        /// <param name="rightindex">权限下标</param>
        /// <param name="Keywords">关键字</param>
        /// <returns></returns>
        public DataTable SelectUserGroupOfBBSRightSettings(string columnid, int? rightindex, string keywords)
        {
            try
            {
                // Lists the user groups that hold a forum right on one column; the procedure's
                // first table is returned.
                using (var command = DbInstance.GetStoredProcCommand("spCRM_SelectUserGroupOfBBSRightSettings"))
                {
                    DbInstance.AddInParameter(command, "@ColumnTypeID", DbType.String, columnid);
                    DbInstance.AddInParameter(command, "@RightIndex", DbType.Int32, rightindex);
                    // Null or empty keywords are forwarded unchanged. Anything else goes through
                    // ReplaceSqlInjectChar first, so that extension method is never called on
                    // null.
                    DbInstance.AddInParameter(command, "@Keywords", DbType.String, string.IsNullOrEmpty(keywords) ? keywords : keywords.ReplaceSqlInjectChar());
                    return DbInstance.ExecuteDataSet(command).Tables[0];
                }
            }
            #region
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
            #endregion


        }

        /// <summary>
        /// 选择职员组中已有论坛权限的职员
        /// </summary>
        /// <param name="columnid">栏目ＩＤ</param>
        /// <param name="rightindex">权限下标</param>
        /// <param name="deptid">部门ＩＤ</param>
        /// <param name="Keywords">关键字</param>
        /// <returns></returns>
        public DataTable SelectEmployeeOfBBSRightSettings(string columnid, int? rightindex, string deptid, string keywords)
        {
            try
            {
                // Same shape as the user-group lookup above, with an extra department filter
                // passed as @DepartmentTypeID.
                using (var command = DbInstance.GetStoredProcCommand("spCRM_EmployeeGroupOfBBSRightSettings"))
                {
                    DbInstance.AddInParameter(command, "@ColumnTypeID", DbType.String, columnid);
                    DbInstance.AddInParameter(command, "@RightIndex", DbType.Int32, rightindex);
                    DbInstance.AddInParameter(command, "@DepartmentTypeID", System.Data.DbType.String, deptid);
                    // Keywords follow the same rule: null or empty passes through, anything else
                    // goes through ReplaceSqlInjectChar.
                    DbInstance.AddInParameter(command, "@Keywords", System.Data.DbType.String, string.IsNullOrEmpty(keywords) ? keywords : keywords.ReplaceSqlInjectChar());
                    return DbInstance.ExecuteDataSet(command).Tables[0];
                }
            }
            #region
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
            #endregion

        }
        #endregion
        #region Create/Update/Delete data
        /// <summary>
        /// Saves a group's full permission setup in one stored-procedure call. Every collection on
        /// the settings object is written into one XML document under Root, one child section per
        /// collection in a fixed order. The group ID, message count and employee style IDs go as
        /// separate parameters. Every collection is enumerated, so a null collection throws inside
        /// the try and reaches the caller as a ProgramException.
        /// </summary>
        public void UpdateRightSetting(UserGroupRightConfigInfo setting)
        {
            try
            {
                // The capacity of 512 is only a starting size; the builder grows as sections are
                // appended.
                var rightSettingBuilder = new StringBuilder(512);
                rightSettingBuilder.Append("<Root>");

                // Each key/value pair becomes one Setting element; for example, key X with value 3
                // gives <Setting ModuleName="X" Right="3"/>.
                rightSettingBuilder.Append("<RightSettings>");
                foreach (var rs in setting.RightSetting)
                {
                    rightSettingBuilder.AppendFormat("<Setting ModuleName=\"{0}\" Right=\"{1}\"/>", rs.Key, rs.Value);
                }
                rightSettingBuilder.Append("</RightSettings>");

                rightSettingBuilder.Append("<CanViewInterunitStyles>");
                foreach (var s in setting.CanViewInterunitStyles)
                {
                    // Blank or whitespace-only style IDs are skipped, so no empty TypeID attribute
                    // is written. The department, sale and service sections use the same filter,
                    // but the key/value and report sections do not.
                    if (string.IsNullOrWhiteSpace(s)) continue;
                    rightSettingBuilder.AppendFormat("<Style TypeID=\"{0}\"/>",s);
                }
                rightSettingBuilder.Append("</CanViewInterunitStyles>");

                rightSettingBuilder.Append("<CanViewInterunitOfMoreDepartments>");
                foreach (var s in setting.CanViewInterunitOfMoreDepartments)
                {
                    if (string.IsNullOrWhiteSpace(s)) continue;
                    rightSettingBuilder.AppendFormat("<Department TypeID=\"{0}\"/>",s);
                }
                rightSettingBuilder.Append("</CanViewInterunitOfMoreDepartments>");

                // Advanced rights are written per customer style: the key becomes StyleTypeID and
                // the value becomes Right.
                rightSettingBuilder.Append("<InterunitStyleAdvancedRightSetting>");
                foreach (var rs in setting.InterunitStyleAdvancedRightSetting)
                {
                    rightSettingBuilder.AppendFormat("<Setting StyleTypeID=\"{0}\" Right=\"{1}\"/>", rs.Key, rs.Value);
                }
                rightSettingBuilder.Append("</InterunitStyleAdvancedRightSetting>");

                rightSettingBuilder.Append("<CanViewSaleTaskStyles>");
                foreach (var s in setting.CanViewSaleTaskStyles)
                {
                    if (string.IsNullOrWhiteSpace(s)) continue;
                    rightSettingBuilder.AppendFormat("<Style TypeID=\"{0}\"/>", s);
                }
                rightSettingBuilder.Append("</CanViewSaleTaskStyles>");

                rightSettingBuilder.Append("<CanViewServiceStyles>");
                foreach (var s in setting.CanViewServiceStyles)
                {
                    if (string.IsNullOrWhiteSpace(s)) continue;
                    rightSettingBuilder.AppendFormat("<Style TypeID=\"{0}\"/>", s);
                }
                rightSettingBuilder.Append("</CanViewServiceStyles>");

                rightSettingBuilder.Append("<WorkFlowRightSetting>");
                foreach (var s in setting.WorkFlowRightSetting)
                {
                    // IsStyle is converted with Convert.ToInt32, so a bool becomes 0 or 1.
                    // ViewRange and OperLimit are written as their numeric values. ViewForm is
                    // converted only when it has a value; otherwise the null int? prints as
                    // nothing. For example, ViewForm true gives ViewForm="1", and no ViewForm
                    // gives ViewForm="".
                    rightSettingBuilder.AppendFormat("<Setting WorkFlowID=\"{0}\" IsStyle=\"{1}\" ViewRange=\"{2}\" OperLimit=\"{3}\" ViewForm=\"{4}\"/>", s.WorkFlowID, Convert.ToInt32(s.IsStyle), (int?)s.ViewRange, (int?)s.OperLimit, s.ViewForm.HasValue ? Convert.ToInt32(s.ViewForm.Value) : (int?)null);
                }
                rightSettingBuilder.Append("</WorkFlowRightSetting>");

                rightSettingBuilder.Append("<CustomReportSetting>");
                // Report IDs are written without filtering, one Setting element per entry.
                foreach (var s in setting.CanUseCustomReports)
                {
                    rightSettingBuilder.AppendFormat("<Setting ReportID=\"{0}\"/>", s);
                }
                rightSettingBuilder.Append("</CustomReportSetting>");

                // Even with every collection empty the document is still well formed, holding
                // eight empty sections inside Root.
                rightSettingBuilder.Append("</Root>");
                
                using (var command = DbInstance.GetStoredProcCommand("spCRM_UpdateRightSetting"))
                {
                    DbInstance.AddInParameter(command, "@UserGroupID", DbType.Int32, setting.ID);
                    DbInstance.AddInParameter(command, "@MsgCount", DbType.Int32, setting.MsgCount);
                    // Employee style IDs travel as one comma-separated string: IDs 3 and 5 become
                    // "3,5", and an empty list gives an empty string.
                    DbInstance.AddInParameter(command, "@CanViewEmployeeStyles", DbType.String, string.Join(",", setting.CanViewEmployeeStyleIDs));
                    DbInstance.AddInParameter(command, "@SettingXML", DbType.String, rightSettingBuilder.ToString());
                    // The affected-row count is discarded; success is shown only by the call
                    // returning without an exception.
                    DbInstance.ExecuteNonQuery(command);
                }
            }
            #region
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
            #endregion
        }

        /// <summary>
        /// 用户权限设置-保存帐号设置
        /// </summary>
        /// <param name="settingXML">帐号权限配置XML</param>
        /// <param name="employeeXML">End-User 信息XML</param>
        public void UpdateBBSRightSetting(string settingXML, string employeeXML)
        {
            try
            {
                // Both XML strings are built by the caller and passed through untouched; their
                // shape must match what spCRM_UpdateBBSRightSetting parses.
                using (var command = DbInstance.GetStoredProcCommand("spCRM_UpdateBBSRightSetting"))
                {
                    DbInstance.AddInParameter(command, "@SettingXML", DbType.String, settingXML);
                    DbInstance.AddInParameter(command, "@employeeXML", DbType.String, employeeXML);
                    DbInstance.ExecuteNonQuery(command);
                }
            }
            #region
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
            #endregion
        }

        #endregion
        #region Other methods

        /// <summary>
        /// 查询销售跟单主分类列表
        /// </summary>
        /// <returns>销售跟单主分类列表</returns>
        public DataTable SelectSaleTaskStyles()
        {
            try
            {
                // Rows come back in sortOrder; ID, TypeID and ParentID let callers nest the
                // styles.
                const string sql = "SELECT ID,TypeID,ParentID,Name FROM [CRM_SalesTaskStyle] order by sortOrder ASC";

                return DbInstance.ExecuteDataSet(CommandType.Text, sql).Tables[0];
            }
            #region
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
            #endregion
        }

        /// <summary>
        /// 查询服务主分类列表
        /// </summary>
        /// <returns>服务主分类列表</returns>
        public DataTable SelectServiceStyles()
        {
            try
            {
                // Same column shape and ordering as the sale-task style list, read from the
                // service style table.
                const string sql = "SELECT ID,TypeID,ParentID,Name FROM [CRM_ServiceManageStyle] order by sortOrder ASC";

                return DbInstance.ExecuteDataSet(CommandType.Text, sql).Tables[0];
            }
            #region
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
            #endregion
        }

        /// <summary>
        /// 查询人员类型列表
        /// </summary>
        /// <returns>人员类型列表</returns>
        public DataTable SelectEmployeeStyles()
        {
            try
            {
                // Only ID and Name are returned, in SortOrder.
                const string sql = "SELECT ID,Name FROM dbo.CRM_EmployeeStyle ORDER BY SortOrder ASC";

                return DbInstance.ExecuteDataSet(CommandType.Text, sql).Tables[0];
            }
            #region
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
            #endregion
        }

        /// <summary>
        /// 查询客户主分类列表
        /// </summary>
        /// <returns>客户主分类列表</returns>
        public DataTable SelectInterunitStyles()
        {
            try
            {
                // Sorting by ParentID first keeps siblings together, and SortOrder then orders
                // them within each parent.
                const string sql = "SELECT ID,TypeID,ParentID,Name FROM CRM_InterunitStyle order by ParentID asc,SortOrder asc";

                return DbInstance.ExecuteDataSet(CommandType.Text, sql).Tables[0];
            }
            #region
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
            #endregion
        }

        /// <summary>
        /// 查询公司一级栏目列表
        /// </summary>
        /// <returns>公司一级栏目列表</returns>
        public DataTable SelectCompanyPlatformColumnHeads()
        {
            try
            {
                // Only columns whose ParentTypeID equals the fixed literal are returned, ordered
                // by TypeID.
                const string sql = "SELECT [TypeID],[Name] FROM [CRM_BbsColumn] WHERE [ParentTypeID] = '001' ORDER BY [TypeID]";

                return DbInstance.ExecuteDataSet(CommandType.Text, sql).Tables[0];
            }
            #region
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
            #endregion
        }

        /// <summary>
        /// 查询公司栏目列表　
        /// </summary>
        /// <param name="parenttypeid">父类型ID</param>
        /// <returns>指定父类型ID的公司栏目列表　</returns>
        public DataTable SelectCompanyPlatformColumns(string parenttypeid)
        {
            try
            {
                // @Level is always bound to 0, so callers choose only the parent column; the
                // function's rows are returned as they are.
                const string sqlCommandText = "SELECT * FROM FunCRM_GetBbsColumnForRightSetting(@ParentTypeID,@Level)";

                using (var command = DbInstance.GetSqlStringCommand(sqlCommandText))
                {
                    DbInstance.AddInParameter(command, "@ParentTypeID", DbType.String, parenttypeid);
                    DbInstance.AddInParameter(command, "@Level", DbType.Int32, 0);
                    return DbInstance.ExecuteDataSet(command).Tables[0];
                }
            }
            #region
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
            #endregion
        }

        /// <summary>
        /// 查询工作流主分类列表
        /// </summary>
        /// <returns>工作流主分类列表DataSet
        /// 第一个表WFTable-所有WorkFlow Category
        /// 第二个表WFTable-所有TopWorkFlow</returns>
        public DataSet SelectWorkFllowStyles()
        {
            try
            {
                // Returns two tables with the same six columns in the same order. Categories come
                // first, with IsCategory 1 and TopFlowID equal to their own ID. Then come flows
                // with IsNew 1 and IsCategory 0. Each flow gets TypeID = its category's TypeID +
                // '000' and ParentTypeID = that category TypeID. A flow in category "0102"
                // therefore gets TypeID "0102000" and sits under that category when both tables
                // are joined into one tree.
                using (var command = DbInstance.GetSqlStringCommand(@"
                    select ID,Name,TypeID,ParentTypeID,1 AS IsCategory,TopFlowID=ID from WF_MainType Order BY SortOrder ASC,ID ASC;
                    select a.FlowID AS ID,a.FlowName AS Name,TypeID=b.TypeID+'000',b.TypeID AS ParentTypeID,0 AS IsCategory,a.TopFlowID from WF_Main a inner join WF_MainType b on a.Type=b.ID where a.IsNew=1;
                "))
                {
                    return DbInstance.ExecuteDataSet(command);
                }
            }
            #region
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
            #endregion
        }

        /// <summary>
        /// 根据职员类型ID查询职员权限设置
        /// </summary>
        /// <param name="employeetypeid">职员类型ID</param>
        /// <returns>职员权限模板ID</returns>
        public int? SelectEmployeeLimitTempletId(string employeetypeid)
        {
            try
            {
                // Only rows with IsTemplet 0 are considered, the same flag that
                // SelectRightSettings treats as the non-template case.
                using (var command = DbInstance.GetSqlStringCommand("SELECT ID FROM dbo.CRM_LimitTempletNew WHERE IsTemplet=0 AND EmployeeTypeID=@EmployeeTypeID"))
                {
                    // A null employee type is sent as an empty string rather than as DBNull.
                    DbInstance.AddInParameter(command, "@EmployeeTypeID", DbType.String, employeetypeid ?? string.Empty);
                    DataTable dt = DbInstance.ExecuteDataSet(command).Tables[0];
                    // If several rows match, only the first row's ID is returned; no match gives
                    // null.
                    if (dt.Rows.Count > 0)
                        return Convert.ToInt32(dt.Rows[0]["ID"]);
                    else return null;
                }
            }
            #region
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
            #endregion
        }
        /// <summary>
        /// 检查帐号类型是否已设置权限
        /// </summary>
        /// <param name="employeeid">帐号类型ID</param>
        /// <returns>布尔：已设置-true，未设置-false</returns>
        public bool HasSetRight(string employeeid)
        {
            try
            {
                // @Seted is set to 0 first, so the output is never NULL and the bool cast below
                // always receives a value. The result is true when the type has its own IsTemplet
                // 0 row. Failing that, it is true when CRM_UserLimitTempletMap maps the type to
                // any template. The map is checked only if the first test fails.
                const string sqlCommandText = @"SET @Seted=0;
                        IF EXISTS(SELECT 1 FROM dbo.CRM_LimitTempletNew WHERE IsTemplet=0 AND EmployeeTypeID=@EmployeeTypeID)
	                        SET @Seted=1;
                        ELSE IF EXISTS(SELECT 1 FROM dbo.CRM_UserLimitTempletMap WHERE UserTypeID=@EmployeeTypeID)
	                        SET @Seted=1";
                using (var dbcommand = DbInstance.GetSqlStringCommand(sqlCommandText))
                {
                    DbInstance.AddInParameter(dbcommand, "@EmployeeTypeID", DbType.String, employeeid);
                    // The output is declared Boolean, so the 0 or 1 assigned in the batch comes
                    // back as a bool.
                    DbInstance.AddOutParameter(dbcommand, "@Seted", DbType.Boolean, 4);
                    DbInstance.ExecuteNonQuery(dbcommand);
                    // Output values are read only after ExecuteNonQuery, because they are filled
                    // in once the command has run.
                    return (bool)DbInstance.GetParameterValue(dbcommand, "@Seted");
                }
            }
            #region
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
            #endregion
        }

        /// <summary>
        /// 检查是否已设置操作员
        /// </summary>
        /// <param name="employeeId">职员帐号类型ID</param>
        /// <returns></returns>
        public bool hasOperater(string employeeId)
        {
            try
            {
                // This is a presence check only: any login-user row for the type returns true, and
                // the rows' contents are not used.
                const string sqlCommandText = "select * from crm_loginuser where innerObjectTypeId=@EmployeeTypeID";
                using (var dbcommand = DbInstance.GetSqlStringCommand(sqlCommandText))
                {
                    DbInstance.AddInParameter(dbcommand, "@EmployeeTypeID", DbType.String, employeeId);
                    var dt = DbInstance.ExecuteDataSet(dbcommand).Tables[0];
                    if (dt.Rows.Count > 0)
                        return true;
                    else
                        return false;
                }
            }
            #region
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
            #endregion
        }


        /// <summary>
        /// 复制权限到帐号ID
        /// </summary>
        /// <param name="sourceEmployee">源帐号类型ID</param>
        /// <param name="targetEmployees">目标帐号类型ID列表</param>
        public void CopyRight2Uer(string sourceEmployee, string[] targetEmployees)
        {
            try
            {
                // Target IDs become Employee elements inside Root. For example, {"E1","E2"} gives
                // <Root><Employee TypeID="E1"/><Employee TypeID="E2"/></Root>, and an empty array
                // gives <Root></Root>. A null array throws inside the try and surfaces as
                // ProgramException.
                var rightSettingBuilder = new StringBuilder(512);
                rightSettingBuilder.Append("<Root>");
                foreach (var rs in targetEmployees)
                    rightSettingBuilder.AppendFormat("<Employee TypeID=\"{0}\"/>", rs);
                rightSettingBuilder.Append("</Root>");

                using (var command = DbInstance.GetStoredProcCommand("spCRM_CopyRight"))
                {
                    // The name @SoruceEmployee must match spCRM_CopyRight's parameter name
                    // exactly, or the call fails.
                    DbInstance.AddInParameter(command, "@SoruceEmployee", DbType.String, sourceEmployee);
                    DbInstance.AddInParameter(command, "@TargetEmployeeXML", DbType.String, rightSettingBuilder.ToString());
                    DbInstance.ExecuteNonQuery(command);
                }
            }
            #region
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
            #endregion
        }

        /// <summary>
        /// 复制职员类型ID包含的权限到指定组Group
        /// </summary>
        /// <param name="EmployeeTypeId">员工类型ID</param>
        /// <param name="newGroup">新Group名称</param>
        /// <returns>组ID</returns>
        public int CopyRight2Group(string EmployeeTypeId, string newGroup)
        {
            try
            {
                // Creates a new group named newGroup from the employee type's rights and reads the
                // new group's ID back from the @GroupID output.
                using (var command = DbInstance.GetStoredProcCommand("spCRM_CopyLimitToTemplet"))
                {
                    DbInstance.AddInParameter(command, "@GroupName", DbType.String, newGroup);
                    DbInstance.AddInParameter(command, "@EmployeeTypeID", DbType.String, EmployeeTypeId);
                    DbInstance.AddOutParameter(command, "@GroupID", DbType.Int32, 0);
                    DbInstance.ExecuteNonQuery(command);
                    // The direct cast requires the procedure to assign @GroupID; a DBNull value
                    // would throw here and reach the caller as a ProgramException.
                    return (int)DbInstance.GetParameterValue(command, "@GroupID");
                }
            }
            #region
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
            #endregion
        }

        public long SelectUserRightID(string employeeTypeId, string rightname, string interunitstyleid, int flag)
        {
            try
            {
                using (var command = DbInstance.GetStoredProcCommand("spCRM_GetUserRightID"))
                {
                    DbInstance.AddInParameter(command, "@chvEmployeeTypeId", DbType.String, employeeTypeId);
                    DbInstance.AddInParameter(command, "@OpRightName", DbType.String, rightname);
                    DbInstance.AddInParameter(command, "@Flag", DbType.Int32, flag);
                    DbInstance.AddInParameter(command, "@InterunitStyle", DbType.String, interunitstyleid);
                    DbInstance.AddOutParameter(command, "@RightID", DbType.Int32, 0);
                    DbInstance.ExecuteNonQuery(command);
                    var r = DbInstance.GetParameterValue(command, "RightID");
                    // A null reference from the lookup becomes 0.
                    return r == null ? 0 : Convert.ToInt64(r);
                }
            }
            #region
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
            #endregion
        }

        public DataSet SelectAllModuleRights(string[] names, string employeeid, bool isQueryWorkFlowModuleViewRight, int flag)
        {
            var commandBuilder = new StringBuilder(512);
            var paraBuilder = new StringBuilder(512);
            var selectBuilder = new StringBuilder(512);
            for (int i = 0, len = names.Length; i < len; i++)
            {
                // The loop index is part of each variable name, which ties together the DECLARE,
                // EXEC and SELECT for the same name.
                commandBuilder.AppendFormat("DECLARE @RightID{0} int;\r\n", i);
                selectBuilder.AppendFormat("SELECT @RightID{0} as N'@RightID'\r\n union all\r\n", i);
                // flag is an int and goes into the text directly, while each right name is bound
                // as its own @RightName parameter.
                paraBuilder.AppendFormat("EXEC [spCRM_GetUserRightID] @chvEmployeeTypeId = @EmployeeTypeID, @OpRightName = @RightName{1}, @Flag = {0}, @InterunitStyle = NULL, @RightID = @RightID{1} OUTPUT;\r\n", flag, i);
            }

            // An empty names array builds nothing, and the method returns null instead of a
            // DataSet.
            if (selectBuilder.Length > 0)
            {
                // Each select line ends with "\r\n union all\r\n", which is 14 characters.
                // Removing the last 12 drops " union all\r\n" after the final select but keeps its
                // line break, so an appended workflow query starts on a new line.
                selectBuilder.Remove(selectBuilder.Length - 12, 12);
                string sqlCommandText = commandBuilder.ToString() + paraBuilder.ToString() + selectBuilder.ToString();
                // When requested, a second table is added with one row for each workflow the
                // employee can see with ViewRange above 0, so callers can test it for rows.
                if (isQueryWorkFlowModuleViewRight)//单据流程工作流权限是否大于0
                    sqlCommandText += "select 1 from fn_getUserCanSeeWorkFlow(@EmployeeTypeID) where ViewRange>0;";
                using (var command = DbInstance.GetSqlStringCommand(sqlCommandText))
                {
                    // A null employee ID and null names are bound as empty strings, never as
                    // DBNull.
                    DbInstance.AddInParameter(command, "@EmployeeTypeID", DbType.String, employeeid ?? string.Empty);
                    for (int i = 0; i < names.Length; i++)
                        DbInstance.AddInParameter(command, "@RightName" + i, DbType.String, names[i] ?? string.Empty);
                    return DbInstance.ExecuteDataSet(command);
                }
            }
            else
                return null;
        }

        /// <summary>
        /// 检查指定的用户是否拥有自定义表的显示权限
        /// </summary>
        /// <param name="objectType">显示数据的模块类型</param>
        /// <param name="ValueID">数据ID</param>
        /// <returns>是否拥有自定义表的显示权限</returns>
        public bool HasCustormReportRights(CrmBizObjectType objectType, int ValueID)
        {
            try
            {
                // Checks the current user (CurrentUserInfo.TypeID) only. The module is sent as the
                // enum member's name through ToString, and any returned row counts as permission.
                using (var command = DbInstance.GetSqlStringCommand("select 1 from dbo.fn_getUserFormReport(@UserTypeId,@MoudleName,@ValueID)"))
                {
                    DbInstance.AddInParameter(command, "@UserTypeId", DbType.String, CurrentUserInfo.TypeID);
                    DbInstance.AddInParameter(command, "@MoudleName", DbType.String, objectType.ToString());
                    DbInstance.AddInParameter(command, "@ValueID", DbType.Int32, ValueID);
                    var ds = DbInstance.ExecuteDataSet(command);
                    return ds.Tables[0].Rows.Count > 0;
                }
            }
            #region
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
            #endregion
        }

        /// <summary>
        /// 检查用户对任务显示权限
        /// </summary>
        /// <param name="Viewer">任务查看者帐号ID</param>
        /// <param name="CreatorTypeId">任务创建人帐号ID</param>
        /// <returns>true-允许显示，false-不允许显示</returns>
        public bool SelectEmptyTaskRight(string Viewer, string CreatorTypeId)
        {
            try
            {
                // The viewer and creator type IDs are bound as AnsiString parameters, and the
                // function returns a single scalar.
                using (var command = DbInstance.GetSqlStringCommand("select [dbo].[funCRM_CheckEmptyTaskView](@UserTypeId,@CreatorTypeID)"))
                {
                    DbInstance.AddInParameter(command, "@UserTypeId", DbType.AnsiString, Viewer);
                    DbInstance.AddInParameter(command, "@CreatorTypeID", DbType.AnsiString, CreatorTypeId);
                    DbInstance.ExecuteScalar(command);
                    var result = DbInstance.ExecuteScalar(command);
                    // Only a result of exactly 1 means allowed; a null reference becomes 0, which
                    // means denied.
                    return ((result == null ? 0 : Convert.ToInt32(result)) == 1);
                }
            }
            #region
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
            #endregion
        }

        /// <summary>
        /// 验证对指定的数据是否拥有某操作权限
        /// </summary>
        /// <param name="objectType">数据类型</param>
        /// <param name="module">操作模块</param>
        /// <param name="viewMoudle">查看权限名</param>
        /// <param name="objectid">数据类型Id</param>
        /// <param name="OpRight">output，用户对这个模块的操作权限</param>
        /// <param name="canView">output，查看权限</param>
        /// <param name="CreatorTypeID">output，记录所有者类型Id</param>
        /// <param name="handPerson">output，责任人</param>
        public void HasSingleRecordRight(CrmBizObjectType objectType,RightModuleOpType module, RightModuleViewType viewMoudle, string objectid,
            out int OpRight, out int canView, out string CreatorTypeID, out string handPerson)
        {
            try
            {
                // Runs one procedure for the current user that returns four outputs together: the
                // operation right level, a view flag, and the record's creator type ID and
                // handling person. The view and operation right names are enum names from
                // ToString, while the data type uses ToDBString.
                using (var command = DbInstance.GetStoredProcCommand("spCRM_GetUserRightForSingleRecord"))
                {
                    DbInstance.AddInParameter(command, "@chvEmployeeTypeId", DbType.String, CurrentUserInfo.TypeID);
                    DbInstance.AddInParameter(command, "@ViewRightName", DbType.String, viewMoudle.ToString());
                    DbInstance.AddInParameter(command, "@OpRightName", DbType.String, module.ToString());
                    DbInstance.AddInParameter(command, "@DataType", DbType.String, objectType.ToDBString());
                    DbInstance.AddInParameter(command, "@DataTypeId", DbType.String, objectid);
                    DbInstance.AddOutParameter(command, "@OpRight", DbType.Int32, 0);
                    DbInstance.AddOutParameter(command, "@canView", DbType.Int32, 0);
                    // The two string outputs are declared as AnsiString of size 30, so returned
                    // values must fit that length.
                    DbInstance.AddOutParameter(command, "@CreatorTypeID", DbType.AnsiString, 30);
                    DbInstance.AddOutParameter(command, "@handPerson", DbType.AnsiString, 30);
                    DbInstance.ExecuteNonQuery(command);

                    object o = DbInstance.GetParameterValue(command, "OpRight");
                    // A null reference gives a right level of 0, and the view flag below follows
                    // the same rule.
                    OpRight = o == null ? 0 : Convert.ToInt32(o);

                    o = DbInstance.GetParameterValue(command, "canView");
                    canView = o == null ? 0 : Convert.ToInt32(o);

                    o = DbInstance.GetParameterValue(command, "CreatorTypeID");
                    // A null reference gives an empty string, and a DBNull value also ends up
                    // empty because DBNull.ToString returns an empty string.
                    CreatorTypeID = o == null ? string.Empty : o.ToString();

                    o = DbInstance.GetParameterValue(command, "handPerson");
                    handPerson = o == null ? string.Empty : o.ToString();
                }
            }
            #region
            catch (CrmCustomException)
            {
                // Every failure leaves the method by throwing, so callers never get a normal
                // return with partly assigned out values.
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
            #endregion
        }

        /// <summary>
        /// Decides whether a given employee can see one record by calling spCRM_CanViewNew and
        /// checking its two outputs. The record counts as visible when either the creator type ID
        /// or the handling person comes back non-empty. Only one department is passed; the second
        /// and third department parameters are always empty strings. Unlike HasSingleRecordRight,
        /// the employee is passed in rather than taken from CurrentUserInfo.
        /// </summary>
        public bool CanSeeRecord(CrmBizObjectType objectType, RightModuleViewType viewMoudle, string objectid, string EmployeeTypeID, string EmployeeDep)
        {
            try
            {
                using (var command = DbInstance.GetStoredProcCommand("spCRM_CanViewNew"))
                {
                    DbInstance.AddInParameter(command, "@chvEmployeeTypeID", DbType.String, EmployeeTypeID);
                    DbInstance.AddInParameter(command, "@DataType", DbType.String, objectType.ToDBString());
                    DbInstance.AddInParameter(command, "@DataTypeId", DbType.String, objectid);
                    DbInstance.AddInParameter(command, "@chvEmployeeDepartment", DbType.String, EmployeeDep);
                    DbInstance.AddInParameter(command, "@chvEmployeeDepartment2", System.Data.DbType.String, string.Empty);
                    DbInstance.AddInParameter(command, "@chvEmployeeDepartment3", System.Data.DbType.String, string.Empty);
                    DbInstance.AddInParameter(command, "@ViewRightName", DbType.String, viewMoudle.ToString());
                    DbInstance.AddOutParameter(command, "@CreatorTypeID", DbType.AnsiString, 30);
                    DbInstance.AddOutParameter(command, "@handPerson", DbType.AnsiString, 30);
                    DbInstance.ExecuteNonQuery(command);

                    object creatorTypeId = DbInstance.GetParameterValue(command, "CreatorTypeID");
                    object handPerson = DbInstance.GetParameterValue(command, "handPerson");
                    // DBNull.ToString returns an empty string, so a DBNull output counts the same
                    // as no value. For example, creator empty and handler "E7" gives true, while
                    // both empty or both DBNull gives false.
                    return ((creatorTypeId == null ? string.Empty : creatorTypeId.ToString()) != string.Empty
                        || (handPerson == null ? string.Empty : handPerson.ToString()) != string.Empty);
                }
            }
            #region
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
            #endregion
        }

        /// <summary>
        /// 取日程模块优先提醒人员信息（服务、跟单、应收、收款、预估价、送货、联系记录、出勤）
        /// </summary>
        /// <param name="objectType">模块类型</param>
        /// <param name="module">权限操作类型</param>
        /// <param name="right">权限操作值</param>
        /// <param name="preelectionIds">相关模块编号列表</param>
        /// <returns>返回优先提醒人员信息</returns>
        public DataTable SelectRightPreelectionObjects(CrmBizObjectType objectType, RightModuleOpType module, OperationRightType right, List<string> preelectionIds)
        {
            try
            {
                string strCommand = "";
                // Each supported type picks its table and maps its columns to one shape: TypeID,
                // Name, CreatorTypeID and Right. Types without a case leave strCommand empty.
                switch (objectType)
                {
                    case CrmBizObjectType.Interunit:
                        // For customers, Right is computed per row from the current user, the
                        // module name and the row's Style; the module name enters the text as the
                        // enum member's name.
                        strCommand = string.Format(@"SELECT TypeID,Name,CreatorTypeID,dbo.fn_getUserOpRightID(@UserTypeID,'{0}',Style) AS [Right] FROM dbo.CRM_Interunit ", module.ToString());
                        break;
                    case CrmBizObjectType.MyTask:
                        // For every other type, Right is the same constant on each row: the
                        // numeric value of the right argument.
                        strCommand = string.Format(@"SELECT TypeID,Subject AS Name,CreatorTypeID,{0} as [Right] FROM dbo.CRM_MyTask", (int)right);
                        break;
                    case CrmBizObjectType.Linkman:
                        strCommand = string.Format(@"SELECT TypeID,Name,CreatorTypeID,{0} as [Right] FROM dbo.CRM_LinkMan", (int)right);
                        break;
                    case CrmBizObjectType.SaleTask:
                        strCommand = string.Format(@"SELECT TypeID,Subject AS Name,CreatorTypeID,{0} as [Right] FROM dbo.CRM_SalesTask", (int)right);
                        break;
                    case CrmBizObjectType.SaleRegister:
                        strCommand = string.Format(@"SELECT TypeID,Subject AS Name,CreatorTypeID,{0} as [Right] FROM dbo.CRM_SalesRegister", (int)right);
                        break;
                    case CrmBizObjectType.TailorServiceManage:
                        strCommand = string.Format(@"SELECT  TypeID,Subject AS Name,CreatorTypeID,{0} as [Right] FROM dbo.CRM_ServiceManage", (int)right);
                        break;
                    case CrmBizObjectType.Activity:
                        strCommand = string.Format(@"SELECT TypeID,Subject AS Name,CreatorTypeID,{0} as [Right] FROM dbo.CRM_Activity", (int)right);
                        break;
                    case CrmBizObjectType.Fee:
                        strCommand = string.Format(@"SELECT TypeID,Subject AS Name,CreatorTypeID,{0} as [Right] FROM dbo.CRM_Fee", (int)right);
                        break;
                    case CrmBizObjectType.ProvidePrice:
                        // This table's creator column is renamed to CreatorTypeID so the result
                        // keeps the common shape.
                        strCommand = string.Format(@"SELECT TypeID,Subject AS Name,CreateEmployeeTypeID as CreatorTypeID,{0} as [Right] FROM dbo.CRM_ProvidePrice", (int)right);
                        break;
                    case CrmBizObjectType.ContractManage:
                        strCommand = string.Format(@"SELECT TypeID,Subject as Name,CreatorTypeID,{0} as [Right]  FROM dbo.CRM_ContractManage ", (int)right);
                        break;
                    case CrmBizObjectType.EmployeeManage:
                        strCommand = string.Format(@"SELECT TypeID,Name,CreatorTypeID,{0} as [Right] FROM dbo.CRM_Employee", (int)right);
                        break;
                    case CrmBizObjectType.Commodity:
                        strCommand = string.Format(@"SELECT TypeID,Name,CreatorTypeID,{0} as [Right] FROM dbo.CRM_Commodity", (int)right);
                        break;
                }

                // Types not handled by the switch return a new DataTable with no columns and no
                // rows.
                if (!string.IsNullOrWhiteSpace(strCommand))
                {
                    // Each id gets its own parameter; the lambda uses only the index, so three ids
                    // produce "where TypeID IN(@PreelectionID0,@PreelectionID1,@PreelectionID2)".
                    strCommand = string.Format("{0} where TypeID IN({1})", strCommand, string.Join(",", preelectionIds.Select((str, i) => "@PreelectionID" + i)));
                    using (var command = DbInstance.GetSqlStringCommand(strCommand))
                    {
                        // @UserTypeID is bound for every type, although only the customer query
                        // references it.
                        DbInstance.AddInParameter(command, "@UserTypeID", DbType.String, base.CurrentUserInfo.TypeID ?? string.Empty);
                        for (int i = 0; i < preelectionIds.Count; i++)
                            DbInstance.AddInParameter(command, "@PreelectionID" + i, DbType.String, preelectionIds[i] ?? string.Empty);
                        return DbInstance.ExecuteDataSet(command).Tables[0];
                    }
                }
                else
                    return new DataTable();
            }
            #region
            catch (CrmCustomException)
            {
                // Same three-way error handling as the other methods.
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
            #endregion
        }

        /// <summary>
        /// 从一批有查看权限的信息接收人中选出可以查看指定数据记录的人列表
        /// </summary>
        /// <param name="module">数据类型</param>
        /// <param name="receiverlist">被检查人列表</param>
        /// <param name="objectid">数据记录ID</param>
        /// <returns>可以查看指定数据记录的人列表</returns>
        public DataTable SelectHasMsgViewRightReceivers(RightModuleViewType module, List<string> receiverlist, string objectid)
        {
            try
            {
                // Filters a list of receivers down to those who may view one record, using the
                // procedure's first result table.
                using (var command = DbInstance.GetStoredProcCommand("spCRM_GetHasViewRightReceiver"))
                {
                    // Receivers are sent as one comma-separated list of single-quoted IDs, for
                    // example {"E1","E2"} becomes "'E1','E2'", under the parameter named
                    // @ReceiversXML.
                    DbInstance.AddInParameter(command, "@ReceiversXML", DbType.String, string.Join(",", receiverlist.Select(str => "'" + str + "'")));
                    // The view module is sent as the enum member's name.
                    DbInstance.AddInParameter(command, "@FuncName", DbType.String, module.ToString());
                    DbInstance.AddInParameter(command, "@objectid", DbType.String, objectid);
                    // @WorkFlowIsStyle is always false in this call.
                    DbInstance.AddInParameter(command, "@WorkFlowIsStyle", System.Data.DbType.Boolean, false);
                    return DbInstance.ExecuteDataSet(command).Tables[0];
                }
            }
            #region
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
            #endregion
        }

        /// <summary>
        /// Returns the employee's right value on one forum column through FunCrm_GetUserBBSRight.
        /// Null IDs are sent as empty strings. The scalar is cast directly to int, so the function
        /// must return an int value.
        /// </summary>
        public int SelectBBSRight(string employeeid, string columnid)
        {
            try
            {
                using (var command = DbInstance.GetSqlStringCommand("SELECT dbo.FunCrm_GetUserBBSRight(@EmployeeTypeID,@ColumnTypeID) as [Right]"))
                {
                    DbInstance.AddInParameter(command, "@EmployeeTypeID", DbType.String, employeeid ?? string.Empty);
                    DbInstance.AddInParameter(command, "@ColumnTypeID", DbType.String, columnid ?? string.Empty);
                    return (int)DbInstance.ExecuteScalar(command);
                }
            }
            #region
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
            #endregion
        }

        /// <summary>
        /// 验证数据是否被共享
        /// </summary>
        /// <param name="biztype">业务类型</param>
        /// <param name="biztypeid">业务类型ID</param>
        /// <param name="employeeid">职员ID</param>
        /// <returns></returns>
        public bool ObjectIsShare(CrmBizObjectType biztype, string biztypeid, string employeeid)
        {
            try
            {
                // Asks spCRM_ValidateShare whether the record is shared with the employee; the
                // record type is sent through ToDBString, the same form the record checks above
                // use.
                using (var command = DbInstance.GetStoredProcCommand("spCRM_ValidateShare"))
                {
                    DbInstance.AddInParameter(command, "@chvEmployeeTypeId", DbType.String, employeeid);
                    DbInstance.AddInParameter(command, "@DataType", DbType.String, biztype.ToDBString());
                    DbInstance.AddInParameter(command, "@DataTypeId", DbType.String, biztypeid);
                    DbInstance.AddOutParameter(command, "@canOp", DbType.Int32, 4);
                    DbInstance.ExecuteNonQuery(command);
                    object o = DbInstance.GetParameterValue(command, "@canOp");
                    // Convert.ToBoolean turns the @canOp output into the result: 1 gives true, 0
                    // gives false, and a null reference gives false without conversion.
                    return o != null && Convert.ToBoolean(o);
                }
            }
            #region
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
            #endregion
        }
        #endregion
    }
}
