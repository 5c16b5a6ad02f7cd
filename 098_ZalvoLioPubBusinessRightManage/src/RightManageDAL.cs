/*
 * Reads and saves permission data for the CRM: group and per-employee right settings, data-range
 * lists, company-platform (BBS) column rights, and access checks for single records or modules.
 * All of it runs against a SQL Server database through the DbInstance and Logger members of the
 * CrmDalBase base class. Each method builds either a SQL text command or a stored-procedure
 * command, binds parameters, runs it, and returns a DataSet, a DataTable, a scalar or
 * output-parameter values. Callers of the DataSet readers index tables by result-set order; the
 * "2" variants append statements to the base SQL, so the base tables keep their indices and the
 * extra tables follow them. Writers flatten model objects into XML text for the procedures, and
 * every method that touches the database handles errors the same way: CrmCustomException passes
 * through, and anything else is logged and rethrown as ProgramException carrying only the message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Common;

using ZalvoLio.Model;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.PubBusiness.RightManage
{
    /// <summary>
    /// 权限设置数据访问层。
    /// </summary>
    public class RightManageDAL : CrmDalBase
    {
        #region 使用@GroupID参数

        /// <summary>
        /// 取得某个权限组的权限设置信息。
        /// </summary>
        /// <param name="groupId">权限组ID</param>
        /// <returns></returns>
        public DataSet SelectRightSettings(int groupId)
        {
            try
            {
                // The batch returns eight result sets in a fixed order: the group row, its
                // CRM_Limit rows, customer main classes, sale ranges, service ranges, department
                // ranges, customer advanced rights and workflow rights. Callers therefore index
                // ds.Tables[0] to ds.Tables[7]. The DECLARE, the assigning SELECT and the SET in
                // the batch produce no result sets, so they do not shift those indices.
                string sql = SelectRightSettingsSql();
                // The command is disposed when the using block ends. ExecuteDataSet has already
                // filled the DataSet in memory, so the returned DataSet stays usable after
                // disposal.
                using (DbCommand sqlCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    // @GroupID is referenced many times in the batch but is bound once; SQL Server
                    // resolves every occurrence to this one value.
                    DbInstance.AddInParameter(sqlCommand, "@GroupID", DbType.Int32, groupId);
                    DataSet ds = DbInstance.ExecuteDataSet(sqlCommand);
                    return ds;
                }
            }
            catch (CrmCustomException)
            {
                // Exceptions that are already CrmCustomException are rethrown with a bare throw,
                // which keeps their type and stack trace. Only the first matching catch runs, so
                // the broader catches below never log them a second time.
                throw;
            }
            catch (DbException ex)
            {
                // Formatting ex with {1} calls its ToString, so the log receives the type, message
                // and stack trace. The ProgramException thrown afterwards is built from ex.Message
                // alone, so the log is where the rest of that detail is kept.
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                // Any other failure, such as a cast or null-reference error, takes the same path
                // but is logged under the unknown-error text. Callers of this method therefore
                // receive either a CrmCustomException or a ProgramException.
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Builds the read batch for one group. SelectRightSettings2 appends further statements to
        /// this text, which works because the text ends with a semicolon followed by whitespace.
        /// Adding, removing or reordering a SELECT here shifts the table indices that callers of
        /// both methods use.
        /// </summary>
        private string SelectRightSettingsSql()
        {
            // Inside the batch, @TempID chooses the key for the range tables. When the group's
            // IsTemplet is 0, it is the ID of the login user whose InnerObjectTypeID equals the
            // group's EmployeeTypeID; otherwise it is the group ID, and ObjectFlag and IsTemp are
            // compared with the same IsTemplet value. For an unknown group, @IsGeneralGroup stays
            // NULL, CASE falls to ELSE, and the ObjectFlag filters match nothing. Classes match by
            // prefix: a granted '0002' selects both '0002' and '00020005'. DISTINCT removes
            // repeats that overlapping grants would cause.
            return @"
                            --用户组基本信息
                            SELECT  *
                            FROM    dbo.CRM_LimitTemplet WHERE ID=@GroupID;
                            --查看查看权限和操作权设置
                            SELECT  ID ,
                                    LimitTempletID AS GroupID ,
                                    FunName ,
                                    FunLimit 
                            FROM    dbo.CRM_Limit 
                            WHERE   LimitTempletID = @GroupID;
                        
                        DECLARE @IsGeneralGroup INT,@UserID INT,@TempID INT;
	                    SELECT @IsGeneralGroup=a.IsTemplet,@UserID=b.ID FROM dbo.CRM_LimitTemplet AS a
	                    LEFT JOIN dbo.CRM_LoginUser AS b ON ISNULL(a.EmployeeTypeID,'')=b.InnerObjectTypeID
	                    WHERE a.ID=@GroupID;

                        SET @TempID=(CASE @IsGeneralGroup WHEN 0 THEN @UserID ELSE @GroupID END);

                        --查询可以查看客户的主分类列表
                        select distinct a.TypeID from CRM_InterunitStyle a
                        inner join (SELECT a.TypeID 
                            FROM dbo.CRM_InterunitStyle AS a 
                            INNER JOIN dbo.CRM_InterunitStyleRight AS b ON a.ID=b.ObjectAID 
                            WHERE b.ObjectBID=@TempID) b 
                        on left(a.TypeID,len(b.TypeID))=b.TypeID;

                        --能查看的所有更多部门、销售跟单主分类、服务主分类
                        select distinct a.MainObject,a.ObjectType,b.TypeID from CRM_DataRight a 
                        inner join CRM_SalesTaskStyle b 
                        on left(b.TypeID,len(a.ObjectTypeID))=a.ObjectTypeID 
                        where MainObject='sale' and ObjectID=@TempID and ObjectFlag=@IsGeneralGroup;

                        select distinct a.MainObject,a.ObjectType,b.TypeID from CRM_DataRight a 
                        inner join CRM_ServiceManageStyle b 
                        on left(b.TypeID,len(a.ObjectTypeID))=a.ObjectTypeID 
                        where MainObject='service' and ObjectID=@TempID and ObjectFlag=@IsGeneralGroup;

                        select distinct a.MainObject,a.ObjectType,b.TypeID from CRM_DataRight a 
                        inner join CRM_Department b 
                        on left(b.TypeID,len(a.ObjectTypeID))=a.ObjectTypeID 
                        where ObjectType='dep' and ObjectID=@TempID and ObjectFlag=@IsGeneralGroup;

                        --客户主分类高级权限设置
                        SELECT InterUnitStyleTypeID,FunName,FunLimit FROM CRM_LimitSpecial WHERE LimitTempletID=@GroupID and FunName='InterUnitOper';
                        --工作流分类权限设置
                        SELECT * FROM dbo.WF_FlowRangeRight WHERE UserID=@TempID AND IsTemp=@IsGeneralGroup;
                        ";
        }

        /// <summary>
        /// 新版 - 取得某个权限组的权限设置信息。
        /// </summary>
        /// <param name="groupId">权限组ID</param>
        /// <returns></returns>
        public DataSet SelectRightSettings2(int groupId)
        {
            try
            {
                // Appends three tables, at indices 8 to 10, after the eight from
                // SelectRightSettingsSql. They are the group's CRM_StyleRightSetting rows with
                // FunName 'InterUnitView', then its CRM_StyleDepartmentRightSetting rows for
                // 'InterUnitView' and for 'AllCanReportView', each ordered by StyleTypeID. Unlike
                // the range queries in the base batch, these filter on LimitTempletID = @GroupID
                // directly and not through @TempID.
                string sql = SelectRightSettingsSql() + @"select * from CRM_StyleRightSetting WHERE LimitTempletID=@GroupID and FunName='InterUnitView' order by StyleTypeID;
                        --更多部门
                        select * from CRM_StyleDepartmentRightSetting WHERE LimitTempletID=@GroupID and FunName='InterUnitView' order by StyleTypeID;
                        --工作流更多部门
                        select * from CRM_StyleDepartmentRightSetting WHERE LimitTempletID=@GroupID and FunName='AllCanReportView' order by StyleTypeID;";

                using (DbCommand sqlCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    // One @GroupID binding serves both the base batch and the appended statements,
                    // because they use the same parameter name.
                    DbInstance.AddInParameter(sqlCommand, "@GroupID", DbType.Int32, groupId);
                    DataSet ds = DbInstance.ExecuteDataSet(sqlCommand);
                    return ds;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        #endregion

        #region 使用@employeeTypeId参数

        /// <summary>
        /// 登录时，取当前用户权限/数据范围信息。
        /// </summary>
        /// <param name="employeeTypeId"></param>
        /// <returns></returns>
        public DataSet SelectUserRightSettings(string employeeTypeId)
        {
            try
            {
                // The login batch yields eight tables in order: message count, department ranges
                // per module, customer main classes, viewable employee-style IDs, the
                // CRM_RightFunName list, sale classes, service classes and workflow rights.
                // SelectUserRightSettings2 appends three more after these.
                string sql = SelectUserRightSettingsSql();
                using (DbCommand sqlCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    // DbType.String binds as nvarchar, and every function call in the batch
                    // receives this same value.
                    DbInstance.AddInParameter(sqlCommand, "@employeeTypeId", DbType.String, employeeTypeId);
                    DataSet ds = DbInstance.ExecuteDataSet(sqlCommand);
                    return ds;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Shared by SelectUserRightSettings and SelectUserRightSettings2. Statements are separated
        /// only by line breaks, which T-SQL accepts. The last statement ends in a semicolon, so
        /// appended text starts a fresh statement.
        /// </summary>
        private string SelectUserRightSettingsSql()
        {
            // The second result set stacks 25 UNION ALL branches, one per module, and each branch
            // tags its CRM_Department rows with a MainObject string. A department is included when
            // its TypeID starts with a RightTypeID that fn_getUserDataRight returns for that
            // module and 'dep'. Because UNION ALL keeps duplicates, a department matched by two
            // granted prefixes appears twice for the same module. The 25 MainObject strings are
            // the same values that UpdateRightSetting writes into its Department elements.
            return @"
                            --短信数
                            Select msgcount=dbo.fn_getUserMsgCount(@employeeTypeId)
                            --查看更多部门
                            SELECT a.TypeID,MainObject='interunit' FROM CRM_Department a inner join dbo.fn_getUserDataRight(@employeeTypeId,'interunit','dep') b on left(a.TypeID,len(b.RightTypeID))=b.RightTypeID
                            union all
                            SELECT a.TypeID,MainObject='sale' FROM CRM_Department a inner join dbo.fn_getUserDataRight(@employeeTypeId,'sale','dep') b on left(a.TypeID,len(b.RightTypeID))=b.RightTypeID
                            union all
                            SELECT a.TypeID,MainObject='service' FROM CRM_Department a inner join dbo.fn_getUserDataRight(@employeeTypeId,'service','dep') b on left(a.TypeID,len(b.RightTypeID))=b.RightTypeID
                            union all
                            SELECT a.TypeID,MainObject='salelog' FROM CRM_Department a inner join dbo.fn_getUserDataRight(@employeeTypeId,'salelog','dep') b on left(a.TypeID,len(b.RightTypeID))=b.RightTypeID
                            union all
                            SELECT a.TypeID,MainObject='servicerequest' FROM CRM_Department a inner join dbo.fn_getUserDataRight(@employeeTypeId,'servicerequest','dep') b on left(a.TypeID,len(b.RightTypeID))=b.RightTypeID
                            union all
                            SELECT a.TypeID,MainObject='activity' FROM CRM_Department a inner join dbo.fn_getUserDataRight(@employeeTypeId,'activity','dep') b on left(a.TypeID,len(b.RightTypeID))=b.RightTypeID
                            union all
                            SELECT a.TypeID,MainObject='fee' FROM CRM_Department a inner join dbo.fn_getUserDataRight(@employeeTypeId,'fee','dep') b on left(a.TypeID,len(b.RightTypeID))=b.RightTypeID
                            union all
                            SELECT a.TypeID,MainObject='price' FROM CRM_Department a inner join dbo.fn_getUserDataRight(@employeeTypeId,'price','dep') b on left(a.TypeID,len(b.RightTypeID))=b.RightTypeID
                            union all
                            SELECT a.TypeID,MainObject='contract' FROM CRM_Department a inner join dbo.fn_getUserDataRight(@employeeTypeId,'contract','dep') b on left(a.TypeID,len(b.RightTypeID))=b.RightTypeID
                            union all
                            SELECT a.TypeID,MainObject='gathercontract' FROM CRM_Department a inner join dbo.fn_getUserDataRight(@employeeTypeId,'gathercontract','dep') b on left(a.TypeID,len(b.RightTypeID))=b.RightTypeID
                            union all
                            SELECT a.TypeID,MainObject='schedule' FROM CRM_Department a inner join dbo.fn_getUserDataRight(@employeeTypeId,'schedule','dep') b on left(a.TypeID,len(b.RightTypeID))=b.RightTypeID
                            union all
                            SELECT a.TypeID,MainObject='mytask' FROM CRM_Department a inner join dbo.fn_getUserDataRight(@employeeTypeId,'mytask','dep') b on left(a.TypeID,len(b.RightTypeID))=b.RightTypeID
                            union all
                            SELECT a.TypeID,MainObject='carapply' FROM CRM_Department a inner join dbo.fn_getUserDataRight(@employeeTypeId,'carapply','dep') b on left(a.TypeID,len(b.RightTypeID))=b.RightTypeID
                            union all
                            SELECT a.TypeID,MainObject='carmaintainbill' FROM CRM_Department a inner join dbo.fn_getUserDataRight(@employeeTypeId,'carmaintainbill','dep') b on left(a.TypeID,len(b.RightTypeID))=b.RightTypeID
                            union all
                            SELECT a.TypeID,MainObject='officeinbill' FROM CRM_Department a inner join dbo.fn_getUserDataRight(@employeeTypeId,'officeinbill','dep') b on left(a.TypeID,len(b.RightTypeID))=b.RightTypeID
                            union all
                            SELECT a.TypeID,MainObject='officeoutbill' FROM CRM_Department a inner join dbo.fn_getUserDataRight(@employeeTypeId,'officeoutbill','dep') b on left(a.TypeID,len(b.RightTypeID))=b.RightTypeID
                            union all
                            SELECT a.TypeID,MainObject='attendance' FROM CRM_Department a inner join dbo.fn_getUserDataRight(@employeeTypeId,'attendance','dep') b on left(a.TypeID,len(b.RightTypeID))=b.RightTypeID
                            union all
                            SELECT a.TypeID,MainObject='employee' FROM CRM_Department a inner join dbo.fn_getUserDataRight(@employeeTypeId,'employee','dep') b on left(a.TypeID,len(b.RightTypeID))=b.RightTypeID
                            union all
                            SELECT a.TypeID,MainObject='product' FROM CRM_Department a inner join dbo.fn_getUserDataRight(@employeeTypeId,'product','dep') b on left(a.TypeID,len(b.RightTypeID))=b.RightTypeID
                            union all
                            SELECT a.TypeID,MainObject='employeeselect' FROM CRM_Department a inner join dbo.fn_getUserDataRight(@employeeTypeId,'employeeselect','dep') b on left(a.TypeID,len(b.RightTypeID))=b.RightTypeID
                            union all
                            SELECT a.TypeID,MainObject='productselect' FROM CRM_Department a inner join dbo.fn_getUserDataRight(@employeeTypeId,'productselect','dep') b on left(a.TypeID,len(b.RightTypeID))=b.RightTypeID
                            union all
                            SELECT a.TypeID,MainObject='gather' FROM CRM_Department a inner join dbo.fn_getUserDataRight(@employeeTypeId,'gather','dep') b on left(a.TypeID,len(b.RightTypeID))=b.RightTypeID
                            union all
                            SELECT a.TypeID,MainObject='budget' FROM CRM_Department a inner join dbo.fn_getUserDataRight(@employeeTypeId,'budget','dep') b on left(a.TypeID,len(b.RightTypeID))=b.RightTypeID
                            union all
                            SELECT a.TypeID,MainObject='worktrace' FROM CRM_Department a inner join dbo.fn_getUserDataRight(@employeeTypeId,'worktrace','dep') b on left(a.TypeID,len(b.RightTypeID))=b.RightTypeID
                            union all
                            SELECT a.TypeID,MainObject='servicefee' FROM CRM_Department a inner join dbo.fn_getUserDataRight(@employeeTypeId,'servicefee','dep') b on left(a.TypeID,len(b.RightTypeID))=b.RightTypeID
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
                            select * from dbo.FunCRM_getUserWorkFlowRight(@employeeTypeId);
                        ";
        }

        /// <summary>
        /// Loads the same eight login tables as SelectUserRightSettings and appends three class and
        /// department setting tables, so callers read indices 0 to 10.
        /// </summary>
        public DataSet SelectUserRightSettings2(string employeeTypeId, int tempId)
        {
            try
            {
                string sql = SelectUserRightSettingsSql();
                // A positive tempId reads the appended tables for that one group. Zero or a
                // negative value joins through crm_userLimitTempletMap and collects rows from
                // every group mapped to the employee, ordered by LimitTempletID before StyleTypeID
                // so each group's rows stay together. Example: tempId 12 returns only
                // LimitTempletID 12 rows, while tempId 0 for an employee mapped to groups 3 and 7
                // returns group 3's rows and then group 7's.
                if (tempId > 0)
                {
                    sql += @"select * from CRM_StyleRightSetting WHERE LimitTempletID=@GroupID and FunName='InterUnitView' order by StyleTypeID;
                        --更多部门
                        select * from CRM_StyleDepartmentRightSetting WHERE LimitTempletID=@GroupID and FunName='InterUnitView' order by StyleTypeID;
                        --工作流更多部门
                        select * from CRM_StyleDepartmentRightSetting WHERE LimitTempletID=@GroupID and FunName='AllCanReportView' order by StyleTypeID;";
                }
                else
                {
                    sql += @"select a.* from CRM_StyleRightSetting a 
                            inner join crm_userLimitTempletMap b on a.LimitTempletID=b.limitTempletId and b.userTypeId=@employeeTypeId
                            WHERE a.FunName='InterUnitView' order by a.LimitTempletID,a.StyleTypeID;
                            --客户高级设置更多部门
                            select a.* from CRM_StyleDepartmentRightSetting a 
                            inner join crm_userLimitTempletMap b on a.LimitTempletID=b.limitTempletId and b.userTypeId=@employeeTypeId
                            WHERE a.FunName='InterUnitView' order by a.LimitTempletID,a.StyleTypeID;
                            --工作流更多部门
                            select a.* from CRM_StyleDepartmentRightSetting a 
                            inner join crm_userLimitTempletMap b on a.LimitTempletID=b.limitTempletId and b.userTypeId=@employeeTypeId
                            WHERE a.FunName='AllCanReportView' order by a.LimitTempletID,a.StyleTypeID;";
                }
                using (DbCommand sqlCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    // Both parameters are bound on every path. The login batch always needs
                    // @employeeTypeId, and @GroupID is supplied even when the mapped-groups branch
                    // does not reference it, so one binding sequence serves both branches.
                    DbInstance.AddInParameter(sqlCommand, "@employeeTypeId", DbType.String, employeeTypeId);
                    DbInstance.AddInParameter(sqlCommand, "@GroupID", DbType.Int32, tempId);
                    DataSet ds = DbInstance.ExecuteDataSet(sqlCommand);
                    return ds;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 取得登录者对客户主分类的高权限值（在指定权限组或登录者的权限组）。
        /// </summary>
        /// <param name="tempId"></param>
        /// <returns></returns>
        public DataTable SelectInterunitStyleAdvancedRight(int tempId, string employeeTypeId = "")
        {
            try
            {
                string cmdText = "";
                // A positive tempId returns that group's own CRM_LimitSpecial rows with FunName
                // 'InterUnitOper'. Otherwise the method returns the rows of every group mapped to
                // employeeTypeId, so one style can appear once for each mapped group.
                if (tempId > 0)
                {
                    // tempId is an int, so concatenation writes only its decimal form; for 15 the
                    // clause reads LimitTempletID=15.
                    cmdText = "SELECT " +
                              " InterUnitStyleTypeID,FunLimit " +
                              " FROM CRM_LimitSpecial " +
                              " WHERE LimitTempletID=" + tempId + " and FunName='InterUnitOper'";

                    DataSet ds = DbInstance.ExecuteDataSet(CommandType.Text, cmdText);
                    return ds.Tables[0];
                }
                else
                {
                    cmdText = @"select b.InterUnitStyleTypeID,b.FunLimit from crm_userLimitTempletMap a inner join CRM_LimitSpecial b on a.limitTempletId=b.limitTempletId and a.userTypeId=@employeeTypeId where b.funName='InterUnitOper'";
                    using (DbCommand sqlCommand = DbInstance.GetSqlStringCommand(cmdText))
                    {
                        // The name is given without the @ prefix. The Enterprise Library SQL
                        // Server database builds the full parameter name by adding it, so this
                        // binds to @employeeTypeId in the text.
                        DbInstance.AddInParameter(sqlCommand, "employeeTypeId", DbType.String, employeeTypeId);
                        return DbInstance.ExecuteDataSet(sqlCommand).Tables[0];
                    }
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 取得当前用户组公司平台权限。
        /// </summary>
        /// <param name="groupid">权限组ID</param>
        /// <param name="isGroupRight">是否取权限组权限</param>
        /// <returns></returns>
        public DataTable SelectUserGroupAllBBSRightSettings(int groupid, bool isGroupRight)
        {
            try
            {
                string CmdText = "";
                // isGroupRight chooses the source. True reads the template detail rows keyed by
                // TempletID = groupid. False looks up the group's EmployeeTypeID in
                // CRM_LimitTemplet and reads that employee's own CRM_BbsRight rows. Both queries
                // return the same three columns, so callers read the table the same way.
                if (isGroupRight)
                {
                    // groupid is an int formatted into the text, so only digits and a minus sign
                    // can appear in that position.
                    CmdText = String.Format("SELECT ColumnTypeID,[Right],ReplayView FROM dbo.CRM_BbsRightTempletDetail WHERE TempletID={0}", groupid);
                }
                else
                {
                    // The scalar subquery has to yield at most one EmployeeTypeID. If no group has
                    // this ID, it yields NULL and the comparison matches no rows. If several rows
                    // matched, SQL Server would raise an error that surfaces as ProgramException.
                    CmdText = String.Format("SELECT ColumnTypeID,[Right],ReplayView from CRM_BbsRight where EmployeeTypeID=(select EmployeeTypeID from CRM_LimitTemplet where ID={0})", groupid);
                }

                DataSet ds = DbInstance.ExecuteDataSet(CommandType.Text, CmdText);
                return ds.Tables[0];
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 取得当前用户公司平台权限。
        /// </summary>
        /// <param name="UserID">用户ID</param>
        /// <returns></returns>
        public DataTable SelectUserAllBBSRightSettings(int UserID)
        {
            try
            {
                // UserID is matched against CRM_LimitTemplet.ID. The T-SQL variable @UserID
                // receives that group's EmployeeTypeID, truncated to 30 characters by its
                // Varchar(30) type, and is passed to FunCRM_GetEmployeeBBSRigth. If no group has
                // the ID, the variable stays NULL and the function is called with NULL.
                string CmdText = string.Format(@"
                        DECLARE @UserID Varchar(30);
	                    SELECT @UserID=EmployeeTypeID FROM dbo.CRM_LimitTemplet WHERE ID={0}
                        select ColumnTypeID,[Right] FROM dbo.FunCRM_GetEmployeeBBSRigth(@UserID)"
                    , UserID); ;

                // Only ColumnTypeID and [Right] come back here, whereas
                // SelectUserGroupAllBBSRightSettings also returns ReplayView.
                DataSet ds = DbInstance.ExecuteDataSet(CommandType.Text, CmdText);
                return ds.Tables[0];
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 取得权限组公司平台权限。
        /// </summary>
        /// <param name="columnid">栏目代码</param>
        /// <param name="rightindex">权限序号</param>
        /// <param name="keywords">关键字</param>
        /// <returns></returns>
        public DataTable SelectUserGroupOfBBSRightSettings(string columnid, int? rightindex, string keywords)
        {
            try
            {
                // This method only binds the three filters and returns the procedure's first
                // result set.
                using (DbCommand sqlCommand = DbInstance.GetStoredProcCommand("spCRM_SelectUserGroupOfBBSRightSettings"))
                {
                    DbInstance.AddInParameter(sqlCommand, "@ColumnTypeID", DbType.String, columnid);
                    DbInstance.AddInParameter(sqlCommand, "@RightIndex", DbType.Int32, rightindex);
                    // Null or empty keywords are passed unchanged. Any other text goes through
                    // ReplaceSqlInjectChar before binding, and because IsNullOrEmpty is checked
                    // first, the extension is never applied to a null value.
                    DbInstance.AddInParameter(sqlCommand, "@Keywords", DbType.String, string.IsNullOrEmpty(keywords) ? keywords : keywords.ReplaceSqlInjectChar());
                    DataSet ds = DbInstance.ExecuteDataSet(sqlCommand);
                    return ds.Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 取得公司平台权限中的人员列表。
        /// </summary>
        /// <param name="columnid">栏目代码</param>
        /// <param name="rightindex">权限序号</param>
        /// <param name="deptid">部门代码</param>
        /// <param name="keywords">关键字</param>
        /// <returns></returns>
        public DataTable SelectEmployeeOfBBSRightSettings(string columnid, int? rightindex, string deptid, string keywords)
        {
            try
            {
                using (DbCommand sqlCommand = DbInstance.GetStoredProcCommand("spCRM_EmployeeGroupOfBBSRightSettings"))
                {
                    DbInstance.AddInParameter(sqlCommand, "@ColumnTypeID", DbType.String, columnid);
                    DbInstance.AddInParameter(sqlCommand, "@RightIndex", DbType.Int32, rightindex);
                    // Adds a department filter to the column, right-index and keyword filters.
                    // Keywords get the same null-or-empty check and ReplaceSqlInjectChar treatment
                    // as in SelectUserGroupOfBBSRightSettings.
                    DbInstance.AddInParameter(sqlCommand, "@DepartmentTypeID", DbType.String, deptid);
                    DbInstance.AddInParameter(sqlCommand, "@Keywords", DbType.String, string.IsNullOrEmpty(keywords) ? keywords : keywords.ReplaceSqlInjectChar());
                    DataSet ds = DbInstance.ExecuteDataSet(sqlCommand);
                    return ds.Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        #endregion

        /// <summary>
        /// 更新权限组权限设置关系。
        /// </summary>
        /// <param name="setting">权限组权限设置</param>
        /// <returns>设置后权限都为0或1的列表</returns>
        public DataTable UpdateRightSetting(UserGroupRightConfigInfo setting)
        {
            try
            {
                // The whole settings object is flattened into one XML document, so a single
                // procedure call receives every section. 512 is only the starting capacity, and
                // the builder grows as needed.
                StringBuilder settingXML = new StringBuilder(512);

                #region 创建XML

                // The Root holds one container per section in this order: RightSettings,
                // CanViewInterunitStyles, CanViewMoreDepartments, three InterunitStyleAdvanced
                // sections, CanViewSaleTaskStyles, CanViewServiceStyles, WorkFlowRightSetting,
                // WorkFlowMoreDepSetting and CustomReportSetting. Every container is written even
                // when its collection is empty, for example
                // <CanViewServiceStyles></CanViewServiceStyles>.
                settingXML.Append("<Root>");
                #region 菜单项权限
                settingXML.Append("<RightSettings>");
                foreach (var item in setting.RightSetting)
                {
                    // Each RightSetting entry becomes one Setting, with the key as ModuleName and
                    // the value's text as Right. For example, key Contract with value 3 gives
                    // <Setting ModuleName="Contract" Right="3"/>.
                    settingXML.AppendFormat("<Setting ModuleName=\"{0}\" Right=\"{1}\"/>", item.Key, item.Value);
                }
                settingXML.Append("</RightSettings>");
                #endregion

                #region 可查看客户的主分类
                settingXML.Append("<CanViewInterunitStyles>");
                foreach (var item in setting.CanViewInterunitStyles)
                {
                    // Null, empty or whitespace-only class IDs are skipped, so the list "01", " ",
                    // "02" produces two Style elements. The sale and service style lists further
                    // down use the same rule.
                    if (string.IsNullOrWhiteSpace(item))
                    { continue; }
                    settingXML.AppendFormat("<Style TypeID=\"{0}\"/>", item);
                }
                settingXML.Append("</CanViewInterunitStyles>");
                #endregion

                #region 更多部门

                // All modules share this one container. Each Department element carries its module
                // in MainObject, so the same department TypeID can appear several times with
                // different MainObject values. The 25 MainObject strings written below match, one
                // for one, the values that SelectUserRightSettingsSql uses to tag its department
                // rows.
                settingXML.Append("<CanViewMoreDepartments>");
                #region 客户
                // Every per-module loop has the same shape: skip blank IDs, then emit the TypeID
                // with a fixed MainObject string. A further module would need another loop of this
                // shape with its own string.
                foreach (var item in setting.CanViewInterunitOfMoreDepartments)
                {
                    if (string.IsNullOrWhiteSpace(item))
                    { continue; }
                    settingXML.AppendFormat("<Department TypeID=\"{0}\" MainObject=\"{1}\"/>", item, "interunit");
                }
                #endregion

                #region 销售跟单
                // The stored MainObject does not always echo the property name. SalesTask is
                // written as sale, SalesRegister as salelog, CarUseApply as carapply, StorageIn
                // and StorageOut as officeinbill and officeoutbill, and Commodity and
                // CommoditySelect as product and productselect.
                foreach (var item in setting.CanViewSalesTaskOfMoreDepartments)
                {
                    if (string.IsNullOrWhiteSpace(item))
                    { continue; }
                    settingXML.AppendFormat("<Department TypeID=\"{0}\" MainObject=\"{1}\"/>", item, "sale");
                }
                #endregion

                #region 服务
                foreach (var item in setting.CanViewServiceOfMoreDepartments)
                {
                    if (string.IsNullOrWhiteSpace(item))
                    { continue; }
                    settingXML.AppendFormat("<Department TypeID=\"{0}\" MainObject=\"{1}\"/>", item, "service");
                }
                #endregion

                #region 服务费用
                foreach (var item in setting.CanViewServiceFeeOfMoreDepartments)
                {
                    if (string.IsNullOrWhiteSpace(item))
                    { continue; }
                    settingXML.AppendFormat("<Department TypeID=\"{0}\" MainObject=\"{1}\"/>", item, "servicefee");
                }
                #endregion

                #region 销售登记
                foreach (var item in setting.CanViewSalesRegisterOfMoreDepartments)
                {
                    if (string.IsNullOrWhiteSpace(item))
                    { continue; }
                    settingXML.AppendFormat("<Department TypeID=\"{0}\" MainObject=\"{1}\"/>", item, "salelog");
                }
                #endregion

                #region 服务请求
                foreach (var item in setting.CanViewServiceRequestOfMoreDepartments)
                {
                    if (string.IsNullOrWhiteSpace(item))
                    { continue; }
                    settingXML.AppendFormat("<Department TypeID=\"{0}\" MainObject=\"{1}\"/>", item, "servicerequest");
                }
                #endregion

                #region 日程
                foreach (var item in setting.CanViewScheduleOfMoreDepartments)
                {
                    if (string.IsNullOrWhiteSpace(item))
                    { continue; }
                    settingXML.AppendFormat("<Department TypeID=\"{0}\" MainObject=\"{1}\"/>", item, "schedule");
                }
                #endregion

                #region 我的任务
                foreach (var item in setting.CanViewMyTaskOfMoreDepartments)
                {
                    if (string.IsNullOrWhiteSpace(item))
                    { continue; }
                    settingXML.AppendFormat("<Department TypeID=\"{0}\" MainObject=\"{1}\"/>", item, "mytask");
                }
                #endregion

                #region 活动分类
                foreach (var item in setting.CanViewActivityOfMoreDepartments)
                {
                    if (string.IsNullOrWhiteSpace(item))
                    { continue; }
                    settingXML.AppendFormat("<Department TypeID=\"{0}\" MainObject=\"{1}\"/>", item, "activity");
                }
                #endregion

                #region 费用道具
                foreach (var item in setting.CanViewFeeOfMoreDepartments)
                {
                    if (string.IsNullOrWhiteSpace(item))
                    { continue; }
                    settingXML.AppendFormat("<Department TypeID=\"{0}\" MainObject=\"{1}\"/>", item, "fee");
                }
                #endregion

                #region 财务合计
                foreach (var item in setting.CanViewBudgetOfMoreDepartments)
                {
                    if (string.IsNullOrWhiteSpace(item))
                    { continue; }
                    settingXML.AppendFormat("<Department TypeID=\"{0}\" MainObject=\"{1}\"/>", item, "budget");
                }
                #endregion

                #region 报价单
                foreach (var item in setting.CanViewPriceOfMoreDepartments)
                {
                    if (string.IsNullOrWhiteSpace(item))
                    { continue; }
                    settingXML.AppendFormat("<Department TypeID=\"{0}\" MainObject=\"{1}\"/>", item, "price");
                }
                #endregion

                #region 合同
                foreach (var item in setting.CanViewContractOfMoreDepartments)
                {
                    if (string.IsNullOrWhiteSpace(item))
                    { continue; }
                    settingXML.AppendFormat("<Department TypeID=\"{0}\" MainObject=\"{1}\"/>", item, "contract");
                }
                #endregion

                #region 合同收款单
                foreach (var item in setting.CanViewGatherContractOfMoreDepartments)
                {
                    if (string.IsNullOrWhiteSpace(item))
                    { continue; }
                    settingXML.AppendFormat("<Department TypeID=\"{0}\" MainObject=\"{1}\"/>", item, "gathercontract");
                }
                #endregion

                #region 车辆申请
                foreach (var item in setting.CanViewCarUseApplyOfMoreDepartments)
                {
                    if (string.IsNullOrWhiteSpace(item))
                    { continue; }
                    settingXML.AppendFormat("<Department TypeID=\"{0}\" MainObject=\"{1}\"/>", item, "carapply");
                }
                #endregion

                #region 车辆维修
                foreach (var item in setting.CanViewCarMaintainOfMoreDepartments)
                {
                    if (string.IsNullOrWhiteSpace(item))
                    { continue; }
                    settingXML.AppendFormat("<Department TypeID=\"{0}\" MainObject=\"{1}\"/>", item, "carmaintainbill");
                }
                #endregion

                #region 库存入账
                foreach (var item in setting.CanViewStorageInOfMoreDepartments)
                {
                    if (string.IsNullOrWhiteSpace(item))
                    { continue; }
                    settingXML.AppendFormat("<Department TypeID=\"{0}\" MainObject=\"{1}\"/>", item, "officeinbill");
                }
                #endregion

                #region 库存出账
                foreach (var item in setting.CanViewStorageOutOfMoreDepartments)
                {
                    if (string.IsNullOrWhiteSpace(item))
                    { continue; }
                    settingXML.AppendFormat("<Department TypeID=\"{0}\" MainObject=\"{1}\"/>", item, "officeoutbill");
                }
                #endregion

                #region 我的考勤
                foreach (var item in setting.CanViewAttendanceOfMoreDepartments)
                {
                    if (string.IsNullOrWhiteSpace(item))
                    { continue; }
                    settingXML.AppendFormat("<Department TypeID=\"{0}\" MainObject=\"{1}\"/>", item, "attendance");
                }
                #endregion

                #region 员工档案
                foreach (var item in setting.CanViewEmployeeOfMoreDepartments)
                {
                    if (string.IsNullOrWhiteSpace(item))
                    { continue; }
                    settingXML.AppendFormat("<Department TypeID=\"{0}\" MainObject=\"{1}\"/>", item, "employee");
                }
                #endregion

                #region 商品档案
                foreach (var item in setting.CanViewCommodityOfMoreDepartments)
                {
                    if (string.IsNullOrWhiteSpace(item))
                    { continue; }
                    settingXML.AppendFormat("<Department TypeID=\"{0}\" MainObject=\"{1}\"/>", item, "product");
                }
                #endregion

                #region 员工查询
                foreach (var item in setting.CanViewEmployeeSelectOfMoreDepartments)
                {
                    if (string.IsNullOrWhiteSpace(item))
                    { continue; }
                    settingXML.AppendFormat("<Department TypeID=\"{0}\" MainObject=\"{1}\"/>", item, "employeeselect");
                }
                #endregion

                #region 商品查询
                foreach (var item in setting.CanViewCommoditySelectOfMoreDepartments)
                {
                    if (string.IsNullOrWhiteSpace(item))
                    { continue; }
                    settingXML.AppendFormat("<Department TypeID=\"{0}\" MainObject=\"{1}\"/>", item, "productselect");
                }
                #endregion

                #region 收款管理
                foreach (var item in setting.CanViewGatherOfMoreDepartments)
                {
                    if (string.IsNullOrWhiteSpace(item))
                    { continue; }
                    settingXML.AppendFormat("<Department TypeID=\"{0}\" MainObject=\"{1}\"/>", item, "gather");
                }
                #endregion

                #region 工作轨迹
                foreach (var item in setting.CanViewWorkTraceOfMoreDepartments)
                {
                    if (string.IsNullOrWhiteSpace(item))
                    { continue; }
                    settingXML.AppendFormat("<Department TypeID=\"{0}\" MainObject=\"{1}\"/>", item, "worktrace");
                }
                #endregion

                // Closes the single department container. It now holds one Department element for
                // each non-blank ID in each of the 25 module lists.
                settingXML.Append("</CanViewMoreDepartments>");
                #endregion

                #region 客户主分类高级权限设置
                settingXML.Append("<InterunitStyleAdvancedRightSetting>");
                // Advanced-right entries are written with no blank check, so every key/value pair
                // becomes a Setting with StyleTypeID and Right attributes.
                foreach (var item in setting.InterunitStyleAdvancedRightSetting)
                {
                    settingXML.AppendFormat("<Setting StyleTypeID=\"{0}\" Right=\"{1}\"/>", item.Key, item.Value);
                }
                settingXML.Append("</InterunitStyleAdvancedRightSetting>");
                #endregion

                #region 客户主分类高级权限设置-查看
                // The view rights use the same Setting shape as the operation rights above. Only
                // the container name differs, which keeps the two sets apart in the XML.
                settingXML.Append("<InterunitStyleAdvancedViewRightSetting>");
                foreach (var item in setting.InterunitStyleAdvancedViewRightSetting)
                {
                    settingXML.AppendFormat("<Setting StyleTypeID=\"{0}\" Right=\"{1}\"/>", item.Key, item.Value);
                }
                settingXML.Append("</InterunitStyleAdvancedViewRightSetting>");
                #endregion

                #region 客户主分类高级权限设置-更多部门
                settingXML.Append("<InterunitStyleAdvancedMoreDepSetting>");
                // Each class maps to a collection of department IDs, and the nested loop writes
                // one Setting per pair. Key '01' with departments A and B yields two Settings with
                // StyleTypeID '01'. A class with an empty collection writes nothing and is absent
                // from the XML.
                foreach (var item in setting.InterunitStyleAdvancedMoreDepSetting)
                {
                    foreach (var departmentTypeId in item.Value)
                    {
                        settingXML.AppendFormat("<Setting StyleTypeID=\"{0}\" Department=\"{1}\"/>", item.Key, departmentTypeId);
                    }
                }
                settingXML.Append("</InterunitStyleAdvancedMoreDepSetting>");
                #endregion

                #region 可查看跟单主分类列表
                settingXML.Append("<CanViewSaleTaskStyles>");
                foreach (var item in setting.CanViewSaleTaskStyles)
                {
                    if (string.IsNullOrWhiteSpace(item))
                    { continue; }
                    settingXML.AppendFormat("<Style TypeID=\"{0}\"/>", item);
                }
                settingXML.Append("</CanViewSaleTaskStyles>");
                #endregion

                #region 可查看服务主分类列表
                settingXML.Append("<CanViewServiceStyles>");
                foreach (var item in setting.CanViewServiceStyles)
                {
                    if (string.IsNullOrWhiteSpace(item))
                    { continue; }
                    settingXML.AppendFormat("<Style TypeID=\"{0}\"/>", item);
                }
                settingXML.Append("</CanViewServiceStyles>");
                #endregion

                #region 工作流分类权限设置
                settingXML.Append("<WorkFlowRightSetting>");
                foreach (var item in setting.WorkFlowRightSetting)
                {
                    // Values reach the attributes through String.Format, which writes null
                    // arguments as empty text. Trace: WorkFlowID 9, IsStyle true and ViewForm
                    // false give WorkFlowID="9" IsStyle="1" ViewForm="0", while ViewForm null
                    // gives ViewForm="". ViewRange and OperLimit are cast to int?, so enum values
                    // are written as numbers rather than member names.
                    settingXML.AppendFormat("<Setting WorkFlowID=\"{0}\" IsStyle=\"{1}\" ViewRange=\"{2}\" OperLimit=\"{3}\" ViewForm=\"{4}\"/>", item.WorkFlowID, Convert.ToInt32(item.IsStyle), (int?)item.ViewRange, (int?)item.OperLimit, item.ViewForm.HasValue ? Convert.ToInt32(item.ViewForm.Value) : default(int?));
                }
                settingXML.Append("</WorkFlowRightSetting>");
                #endregion

                #region 工作流更多部门权限设置
                settingXML.Append("<WorkFlowMoreDepSetting>");
                // Flattened the same way as the customer-class department settings: one Setting
                // per class and department pair, with classes that have no departments left out.
                // The separate container keeps workflow rows apart from customer-class rows.
                foreach (var item in setting.WorkFlowMoreDepSetting)
                {
                    foreach (var departmentTypeId in item.Value)
                    {
                        settingXML.AppendFormat("<Setting StyleTypeID=\"{0}\" Department=\"{1}\"/>", item.Key, departmentTypeId);
                    }
                }
                settingXML.Append("</WorkFlowMoreDepSetting>");
                #endregion

                #region 自定义报表权限设置
                settingXML.Append("<CustomReportSetting>");
                // Report IDs are written without a blank check, and each ID becomes one Setting
                // with a ReportID attribute.
                foreach (var item in setting.CanUseCustomReports)
                {
                    settingXML.AppendFormat("<Setting ReportID=\"{0}\"/>", item);
                }
                settingXML.Append("</CustomReportSetting>");
                #endregion


                settingXML.Append("</Root>");

                #endregion

                // The group ID and message count travel as separate parameters, and everything
                // else is inside @SettingXML.
                using (DbCommand sqlCommand = DbInstance.GetStoredProcCommand("spCRM_UpdateRightSetting_2"))
                {
                    DbInstance.AddInParameter(sqlCommand, "@UserGroupID", DbType.Int32, setting.ID);
                    DbInstance.AddInParameter(sqlCommand, "@MsgCount", DbType.Int32, setting.MsgCount);
                    // Employee style IDs are joined with commas, so 3, 5 and 8 become "3,5,8".
                    // This list is sent as text beside the XML, not inside it.
                    DbInstance.AddInParameter(sqlCommand, "@CanViewEmployeeStyles", DbType.String, string.Join<int>(",", setting.CanViewEmployeeStyleIDs));
                    DbInstance.AddInParameter(sqlCommand, "@SettingXML", DbType.String, settingXML.ToString());

                    // Callers receive the first result set that the procedure returns.
                    DataSet ds = DbInstance.ExecuteDataSet(sqlCommand);
                    return ds.Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 更新公司平台权限设置。
        /// </summary>
        /// <param name="settingXML">权限设置XML</param>
        /// <param name="employeeXML">员工XML</param>
        /// <returns></returns>
        public DataTable UpdateBBSRightSetting(string settingXML, string employeeXML)
        {
            try
            {
                // Both XML documents come from the caller and are passed through unchanged. The
                // method returns the procedure's first result set.
                using (DbCommand sqlCommand = DbInstance.GetStoredProcCommand("spCRM_UpdateBBSRightSetting"))
                {
                    DbInstance.AddInParameter(sqlCommand, "@SettingXML", DbType.String, settingXML);
                    DbInstance.AddInParameter(sqlCommand, "@employeeXML", DbType.String, employeeXML);

                    DataSet ds = DbInstance.ExecuteDataSet(sqlCommand);
                    return ds.Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }


        #region XXX
        /// <summary>
        /// 取得跟单风格列表。
        /// </summary>        
        /// <returns>跟单风格列表</returns>
        public DataTable SelectSaleTaskStyles()
        {
            try
            {
                // Rows are ordered by sortOrder. Both TypeID and ParentID are returned: TypeID is
                // the code that the range queries in this class match by prefix, and ParentID
                // links each row to its parent.
                string cmdText = "SELECT ID,TypeID,ParentID,Name FROM [CRM_SalesTaskStyle] order by sortOrder ASC";
                return DbInstance.ExecuteDataSet(CommandType.Text, cmdText).Tables[0];
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 取得服务风格列表。
        /// </summary>        
        /// <returns>服务风格列表</returns>
        public DataTable SelectServiceStyles()
        {
            try
            {
                // Same columns and ordering as SelectSaleTaskStyles, read from
                // CRM_ServiceManageStyle instead.
                string cmdText = "SELECT ID,TypeID,ParentID,Name FROM [CRM_ServiceManageStyle] order by sortOrder ASC";
                return DbInstance.ExecuteDataSet(CommandType.Text, cmdText).Tables[0];
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 取得公司员工风格。
        /// </summary>        
        /// <returns>公司员工风格</returns>
        public DataTable SelectEmployeeStyles()
        {
            try
            {
                // Only ID and Name are returned, ordered by SortOrder. This table has no TypeID or
                // ParentID, so the result is a flat list.
                string cmdText = "SELECT ID,Name FROM dbo.CRM_EmployeeStyle ORDER BY SortOrder ASC";
                return DbInstance.ExecuteDataSet(CommandType.Text, cmdText).Tables[0];
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取客户主分类列表。
        /// </summary>
        /// <returns></returns>
        public DataTable SelectInterunitStyles()
        {
            try
            {
                // Ordering by ParentID first keeps siblings together, and SortOrder orders them
                // within each parent.
                string cmdText = "SELECT ID,TypeID,ParentID,Name FROM CRM_InterunitStyle order by ParentID asc,SortOrder asc";
                return DbInstance.ExecuteDataSet(CommandType.Text, cmdText).Tables[0];
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 取得公司平台栏目表头。
        /// </summary>
        /// <returns></returns>
        public DataTable SelectCompanyPlatformColumnHeads()
        {
            try
            {
                // Only columns whose ParentTypeID equals the fixed code '001' are returned,
                // ordered by TypeID.
                string cmdText = "SELECT [TypeID],[Name] FROM [CRM_BbsColumn] WHERE [ParentTypeID] = '001' ORDER BY [TypeID]";
                return DbInstance.ExecuteDataSet(CommandType.Text, cmdText).Tables[0];
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 取得公司平台栏目表体。
        /// </summary>
        /// <param name="parenttypeid">上级栏目代码</param>
        /// <returns></returns>
        public DataTable SelectCompanyPlatformColumns(string parenttypeid)
        {
            try
            {
                // @Level is always bound to 0 here, so only parenttypeid changes between calls.
                // All columns of the function's result are returned.
                string cmdText = "SELECT * FROM FunCRM_GetBbsColumnForRightSetting(@ParentTypeID,@Level)";
                using (DbCommand sqlCommand = DbInstance.GetSqlStringCommand(cmdText))
                {
                    DbInstance.AddInParameter(sqlCommand, "@ParentTypeID", DbType.String, parenttypeid);
                    DbInstance.AddInParameter(sqlCommand, "@Level", DbType.Int32, 0);
                    return DbInstance.ExecuteDataSet(sqlCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 取得工作流类型。
        /// </summary>
        /// <returns></returns>
        public DataSet SelectWorkFllowStyles()
        {
            try
            {
                // Returns two tables. Table 0 lists WF_MainType categories with IsCategory 1 and
                // TopFlowID equal to their own ID. Table 1 lists flows with IsNew = 1, with
                // IsCategory 0, ParentTypeID set to their category's TypeID and TypeID set to that
                // TypeID plus '000'. Example: every flow in category '005' gets TypeID '005000'
                // and ParentTypeID '005', so flows in one category share a TypeID and differ by
                // ID.
                using (DbCommand sqlCommand = DbInstance.GetSqlStringCommand(@"
                    select ID,Name,TypeID,ParentTypeID,1 AS IsCategory,TopFlowID=ID from WF_MainType Order BY SortOrder ASC,ID ASC;
                    select a.FlowID AS ID,a.FlowName AS Name,TypeID=b.TypeID+'000',b.TypeID AS ParentTypeID,0 AS IsCategory,a.TopFlowID from WF_Main a inner join WF_MainType b on a.Type=b.ID where a.IsNew=1;
                "))
                {
                    return DbInstance.ExecuteDataSet(sqlCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 根据类型员工类型编号获取权限分组Id。
        /// </summary>
        /// <param name="employeetypeid"></param>
        /// <returns></returns>
        public int? SelectEmployeeLimitTempletId(String employeetypeid)
        {
            try
            {
                // Only groups with IsTemplet = 0 and this EmployeeTypeID are considered, which is
                // the same pair of conditions used by HasSetRight and HasInterunitOperation.
                string cmdText = "SELECT ID FROM dbo.CRM_LimitTemplet WHERE IsTemplet=0 AND EmployeeTypeID=@employeetypeid";
                using (DbCommand sqlCommand = DbInstance.GetSqlStringCommand(cmdText))
                {
                    DbInstance.AddInParameter(sqlCommand, "employeetypeid", DbType.String, employeetypeid);
                    DataTable dt = DbInstance.ExecuteDataSet(sqlCommand).Tables[0];
                    // If several rows match, the first row of the unordered result is used. No
                    // rows gives null rather than 0, so a caller can tell "no group" apart from
                    // any real ID.
                    if (dt.Rows.Count > 0)
                    {
                        return Convert.ToInt32(dt.Rows[0]["ID"]);
                    }
                    else
                    {
                        return null;
                    }
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        /// <summary>
        /// 检查某个员工是否已经设置过权限。
        /// </summary>
        /// <param name="employeeid"></param>
        /// <returns></returns>
        public bool HasSetRight(string employeeid)
        {
            try
            {
                // @Seted starts at 0 and becomes 1 if the employee has an IsTemplet = 0 group or,
                // failing that, any CRM_UserLimitTempletMap row. ELSE IF skips the second lookup
                // once the first succeeds, and either source counts as rights being set.
                string cmdText = @"SET @Seted=0;
                        IF EXISTS(SELECT 1 FROM dbo.CRM_LimitTemplet WHERE IsTemplet=0 AND EmployeeTypeID=@EmployeeTypeID)
	                        SET @Seted=1;
                        ELSE IF EXISTS(SELECT 1 FROM dbo.CRM_UserLimitTempletMap WHERE UserTypeID=@EmployeeTypeID)
	                        SET @Seted=1";
                using (DbCommand sqlCommand = DbInstance.GetSqlStringCommand(cmdText))
                {
                    DbInstance.AddInParameter(sqlCommand, "@EmployeeTypeID", DbType.String, employeeid);
                    // @Seted is an output-only bit parameter. The batch assigns it before any
                    // read, so there is no input value to supply.
                    DbInstance.AddOutParameter(sqlCommand, "@Seted", DbType.Boolean, 4);
                    // ExecuteNonQuery is enough because the answer comes back through the output
                    // parameter and not through a result set.
                    this.DbInstance.ExecuteNonQuery(sqlCommand);

                    // Convert.ToBoolean turns the bit back into a bool: 1 gives true and 0 gives
                    // false.
                    return Convert.ToBoolean(DbInstance.GetParameterValue(sqlCommand, "@Seted"));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 当前行员工资料是否以连接到登陆账号
        /// </summary>
        /// <param name="employeeId">员工资料id</param>
        /// <returns></returns>
        public bool hasOperater(String employeeId) {

            try
            {
                // All columns are selected, but only the row count is used. Any crm_loginuser row
                // whose innerObjectTypeId equals employeeId makes the result true.
                string cmdText = @"select * from crm_loginuser where innerObjectTypeId=@EmployeeTypeID";
                using (DbCommand dc = DbInstance.GetSqlStringCommand(cmdText)) {
                    DbInstance.AddInParameter(dc, "@EmployeeTypeID", DbType.String, employeeId);
                    if (DbInstance.ExecuteDataSet(dc).Tables[0].Rows.Count > 0)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 复制权限到指定的职员。
        /// </summary>
        /// <param name="sourceEmployee">源职员代码</param>
        /// <param name="targetEmployees">目标职员代码集合</param>
        public void CopyRight2Uer(string sourceEmployee, string[] targetEmployees)
        {
            try
            {
                StringBuilder settingXML = new StringBuilder(512);

                #region 创建XML

                settingXML.Append("<Root>");

                #region 目标员工列表
                // Each target becomes one Employee element, so E1 and E2 yield <Root><Employee
                // TypeID="E1"/><Employee TypeID="E2"/></Root>. An empty array yields just
                // <Root></Root>.
                foreach (string empId in targetEmployees)
                {
                    settingXML.AppendFormat("<Employee TypeID=\"{0}\"/>", empId);
                }
                #endregion

                settingXML.Append("</Root>");

                #endregion

                string procName = "spCRM_CopyRight2";

                using (DbCommand sqlCommand = DbInstance.GetStoredProcCommand(procName))
                {
                    // The source employee is sent as a plain string and the targets as the XML
                    // text. Nothing is read back, so ExecuteNonQuery is used.
                    DbInstance.AddInParameter(sqlCommand, "@SoruceEmployee", DbType.String, sourceEmployee);
                    DbInstance.AddInParameter(sqlCommand, "@TargetEmployeeXML", DbType.String, settingXML.ToString());
                    this.DbInstance.ExecuteNonQuery(sqlCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 复制权限到新的权限组。
        /// </summary>
        /// <param name="EmployeeTypeId">源职员代码</param>
        /// <param name="newGroup">目标权限组名称</param>
        public int CopyRight2Group(string EmployeeTypeId, string newGroup)
        {
            try
            {
                string procName = "spCRM_CopyLimitToTemplet2";
                using (DbCommand sqlCommand = DbInstance.GetStoredProcCommand(procName))
                {
                    DbInstance.AddInParameter(sqlCommand, "@GroupName", DbType.String, newGroup);
                    DbInstance.AddInParameter(sqlCommand, "@EmployeeTypeID", DbType.String, EmployeeTypeId);
                    // @GroupID is an output parameter, and for a fixed-size Int32 the size
                    // argument of 0 has no effect.
                    DbInstance.AddOutParameter(sqlCommand, "@GroupID", DbType.Int32, 0);
                    this.DbInstance.ExecuteNonQuery(sqlCommand);

                    // The output is unboxed straight to int, so the procedure must set @GroupID. A
                    // NULL output arrives as DBNull, the cast throws InvalidCastException, and the
                    // general catch turns that into ProgramException.
                    return (int)DbInstance.GetParameterValue(sqlCommand, "@GroupID");
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 取得用户对指定模块的操作权限。
        /// </summary>
        /// <param name="employeeTypeId"></param>
        /// <param name="rightname"></param>
        /// <param name="interunitstyleid">如果是客户模块权限，需指定类型代码，否则为null</param>
        /// <returns></returns>
        public long SelectUserRightID(string employeeTypeId, string rightname, string interunitstyleid, int flag)
        {
            try
            {
                string procName = "spCRM_GetUserRightID2";

                using (DbCommand sqlCommand = DbInstance.GetStoredProcCommand(procName))
                {
                    DbInstance.AddInParameter(sqlCommand, "@chvEmployeeTypeId", DbType.String, employeeTypeId);
                    DbInstance.AddInParameter(sqlCommand, "@OpRightName", DbType.String, rightname);
                    DbInstance.AddInParameter(sqlCommand, "@Flag", DbType.Int32, flag);
                    DbInstance.AddInParameter(sqlCommand, "@InterunitStyle", DbType.String, interunitstyleid);
                    // @RightID is declared Int32 while the method returns long. The value is
                    // widened after it is read, so the result stays within the Int32 range.
                    DbInstance.AddOutParameter(sqlCommand, "@RightID", DbType.Int32, 0);

                    this.DbInstance.ExecuteNonQuery(sqlCommand);

                    // The output is looked up as RightID without @, and the database object
                    // resolves that name to @RightID as declared above.
                    var rightid = DbInstance.GetParameterValue(sqlCommand, "RightID");
                    // A null reference becomes 0; any other value is converted with
                    // Convert.ToInt64.
                    return rightid == null ? 0 : Convert.ToInt64(rightid);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 取得授权时用户的原始权限。
        /// </summary>
        /// <param name="employeeTypeId"></param>
        /// <param name="rightname"></param>
        /// <param name="interunitstyleid">如果是客户模块权限，需指定类型代码，否则为null</param>
        /// <returns></returns>
        public long SelectUserRightIDForSetting(string employeeTypeId, string rightname, string interunitstyleid, int flag)
        {
            try
            {
                // Parameter binding and result handling are identical to SelectUserRightID; only
                // the procedure name differs.
                string procName = "spCRM_GetUserRightIDForSetting";

                using (DbCommand sqlCommand = DbInstance.GetStoredProcCommand(procName))
                {
                    DbInstance.AddInParameter(sqlCommand, "@chvEmployeeTypeId", DbType.String, employeeTypeId);
                    DbInstance.AddInParameter(sqlCommand, "@OpRightName", DbType.String, rightname);
                    DbInstance.AddInParameter(sqlCommand, "@Flag", DbType.Int32, flag);
                    DbInstance.AddInParameter(sqlCommand, "@InterunitStyle", DbType.String, interunitstyleid);
                    DbInstance.AddOutParameter(sqlCommand, "@RightID", DbType.Int32, 0);

                    this.DbInstance.ExecuteNonQuery(sqlCommand);

                    var rightid = DbInstance.GetParameterValue(sqlCommand, "RightID");
                    return rightid == null ? 0 : Convert.ToInt64(rightid);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 取得所有或指定菜单项的权限。
        /// </summary>
        /// <param name="names">功能列表，如果为空则取所有菜单项权限</param>
        /// <param name="employeeid">登录者工号</param>
        /// <returns></returns>
        public DataTable SelectAllModuleRights(string[] names, string employeeid)
        {
            try
            {
                using (DbCommand sqlCommand = DbInstance.GetStoredProcCommand("spCRM_GetModulesRight"))
                {
                    // Both parameter names lack the @ prefix, which the database object adds when
                    // it builds them.
                    DbInstance.AddInParameter(sqlCommand, "UserTypeId", DbType.String, employeeid);
                    // Each name becomes one Module element: Contract and Fee give <Root><Module
                    // Name="Contract" /><Module Name="Fee" /></Root>, and an empty array gives
                    // <Root></Root>. names must not be null, because Select is called on it
                    // directly.
                    DbInstance.AddInParameter(sqlCommand, "ModulesXML", DbType.String, string.Format("<Root>{0}</Root>", string.Join("", names.Select(name => string.Format("<Module Name=\"{0}\" />", name)))));

                    return DbInstance.ExecuteDataSet(sqlCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        //取得自定义报表权限
        public bool HasCustormReportRights(string CurrentTypeID, CrmBizObjectType objectType, int ValueID)
        {
            try
            {
                // The function is used as a row source: any returned row means the right exists,
                // and no rows means it does not. Only the row count is checked.
                using (DbCommand sqlCommand = DbInstance.GetSqlStringCommand("select 1 from dbo.fn_getUserFormReport(@UserTypeId,@MoudleName,@ValueID)"))
                {
                    DbInstance.AddInParameter(sqlCommand, "@UserTypeId", DbType.String, CurrentTypeID);
                    // objectType.ToString() sends the enum member's name, not its numeric value,
                    // as @MoudleName.
                    DbInstance.AddInParameter(sqlCommand, "@MoudleName", DbType.String, objectType.ToString());
                    DbInstance.AddInParameter(sqlCommand, "@ValueID", DbType.Int32, ValueID);
                    return DbInstance.ExecuteDataSet(sqlCommand).Tables[0].Rows.Count > 0;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 任务创建者跟任务是否存在权限
        /// </summary>
        /// <param name="Viewer">任务察看者</param>
        /// <param name="CreatorTypeId">任务创建者</param>
        /// <returns></returns>
        public Boolean SelectEmptyTaskRight(string Viewer, string CreatorTypeId)
        {
            try
            {
                using (DbCommand dbc = DbInstance.GetSqlStringCommand(@"select [dbo].[funCRM_CheckEmptyTaskView](@UserTypeId,@CreatorTypeID)"))
                {
                    // Both IDs are bound as AnsiString, which sends them as varchar rather than
                    // nvarchar.
                    DbInstance.AddInParameter(dbc, "@UserTypeId", DbType.AnsiString, Viewer);
                    DbInstance.AddInParameter(dbc, "@CreatorTypeID", DbType.AnsiString, CreatorTypeId);
                    DbInstance.ExecuteScalar(dbc);
                    Object iViewer = DbInstance.ExecuteScalar(dbc);
                    // Only an exact 1 counts as true. A null scalar, which is what no row
                    // produces, becomes 0, and any other number is also false.
                    return ((iViewer == null ? 0 : Convert.ToInt32(iViewer)) == 1);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 取得某个模块中某条记录的权限。
        /// </summary>       
        /// <param name="CurrentTypeID">当前用户类型编号</param>
        /// <param name="objectType">业务对象类型</param>
        /// <param name="module">操作权限</param>
        /// <param name="viewMoudle">查看权限</param>
        /// <param name="objectid">目标类型编号</param>
        /// <returns></returns>
        public void HasSingleRecordRight(string CurrentTypeID, CrmBizObjectType objectType, RightModuleOpType module, RightModuleViewType viewMoudle,
            string objectid, out int OpRight, out int canView, out string CreatorTypeID, out String handPerson)
        {
            try
            {
                // Results leave only through the four out parameters, all assigned after the
                // procedure runs. If anything throws first, the method throws instead of
                // returning, which satisfies the definite-assignment rule for out parameters.
                string procName = "spCRM_GetUserRightForSingleRecord2";

                using (DbCommand sqlCommand = this.DbInstance.GetStoredProcCommand(procName))
                {
                    DbInstance.AddInParameter(sqlCommand, "@chvEmployeeTypeId", DbType.String, CurrentTypeID);
                    DbInstance.AddInParameter(sqlCommand, "@ViewRightName", DbType.String, viewMoudle.ToString());
                    DbInstance.AddInParameter(sqlCommand, "@OpRightName", DbType.String, module.ToString());
                    // CrmBizObjectTypeDBMap.ToDBString converts the object type into the text the
                    // database expects. The view and operation rights go as enum member names via
                    // ToString.
                    DbInstance.AddInParameter(sqlCommand, "@DataType", DbType.String, CrmBizObjectTypeDBMap.ToDBString(objectType));
                    // Only objectid passes through ReplaceSqlInjectChar; the other strings are
                    // bound as given.
                    DbInstance.AddInParameter(sqlCommand, "@DataTypeId", DbType.String, objectid.ReplaceSqlInjectChar());
                    DbInstance.AddOutParameter(sqlCommand, "@OpRight", DbType.Int32, 0);
                    DbInstance.AddOutParameter(sqlCommand, "@canView", DbType.Int32, 0);
                    // Variable-length output parameters need a size. These two string outputs are
                    // AnsiString of size 30, so values longer than 30 characters come back cut to
                    // that length.
                    DbInstance.AddOutParameter(sqlCommand, "@CreatorTypeID", DbType.AnsiString, 30);
                    DbInstance.AddOutParameter(sqlCommand, "@handPerson", DbType.AnsiString, 30);
                    DbInstance.ExecuteNonQuery(sqlCommand);
                    // Each output is read by name without @ and defaulted when the reference is
                    // null: 0 for the operation and view rights, and empty text for the creator
                    // and handler.
                    var oOpRight = DbInstance.GetParameterValue(sqlCommand, "OpRight");
                    OpRight = oOpRight == null ? 0 : Convert.ToInt32(oOpRight);
                    var oCanView = DbInstance.GetParameterValue(sqlCommand, "canView");
                    canView = oCanView == null ? 0 : Convert.ToInt32(oCanView);
                    var oCreatorTypeID = DbInstance.GetParameterValue(sqlCommand, "CreatorTypeID");
                    CreatorTypeID = (oCreatorTypeID == null) ? string.Empty : oCreatorTypeID.ToString();
                    var ohandPerson = DbInstance.GetParameterValue(sqlCommand, "handPerson");
                    handPerson = (ohandPerson == null) ? string.Empty : ohandPerson.ToString();
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 推荐功能，判断推荐给目标是否有权限查看指定记录。
        /// </summary>
        /// <param name="objectType">对象类型</param>
        /// <param name="viewMoudle">推荐的菜单项权限</param>
        /// <param name="objectid">记录编号</param>
        /// <param name="EmployeeTypeID">被推荐入登号（或被推荐者登入账号对应职员）</param>
        /// <param name="EmployeeDep">被推荐者所在部门</param>
        /// <returns></returns>
        public bool CanSeeRecord(CrmBizObjectType objectType, RightModuleViewType viewMoudle,
            string objectid, string EmployeeTypeID, string EmployeeDep)
        {
            try
            {
                string procName = "spCRM_CanViewNew";

                using (DbCommand sqlCommand = this.DbInstance.GetStoredProcCommand(procName))
                {
                    DbInstance.AddInParameter(sqlCommand, "@chvEmployeeTypeID", DbType.String, EmployeeTypeID);
                    DbInstance.AddInParameter(sqlCommand, "@DataType", DbType.String, CrmBizObjectTypeDBMap.ToDBString(objectType));
                    DbInstance.AddInParameter(sqlCommand, "@DataTypeId", DbType.String, objectid);
                    DbInstance.AddInParameter(sqlCommand, "@chvEmployeeDepartment", DbType.String, EmployeeDep);
                    // Only EmployeeDep carries a department. The second and third department
                    // inputs are always sent as string.Empty.
                    DbInstance.AddInParameter(sqlCommand, "@chvEmployeeDepartment2", DbType.String, string.Empty);
                    DbInstance.AddInParameter(sqlCommand, "@chvEmployeeDepartment3", DbType.String, string.Empty);
                    DbInstance.AddInParameter(sqlCommand, "@ViewRightName", DbType.String, viewMoudle.ToString());

                    DbInstance.AddOutParameter(sqlCommand, "@CreatorTypeID", DbType.AnsiString, 30);
                    DbInstance.AddOutParameter(sqlCommand, "@handPerson", DbType.AnsiString, 30);
                    DbInstance.ExecuteNonQuery(sqlCommand);
                    var oCreatorTypeID = DbInstance.GetParameterValue(sqlCommand, "CreatorTypeID");
                    var CreatorTypeID = (oCreatorTypeID == null) ? string.Empty : oCreatorTypeID.ToString();
                    var ohandPerson = DbInstance.GetParameterValue(sqlCommand, "handPerson");
                    var handPerson = (ohandPerson == null) ? string.Empty : ohandPerson.ToString();
                    // The procedure's two outputs are the only source of the answer: the record
                    // counts as visible when it reports a creator or a handler. A NULL output
                    // arrives as DBNull, whose ToString is empty, so it counts as not found in the
                    // same way as a null reference.
                    return (CreatorTypeID != string.Empty) || (handPerson != string.Empty);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 取得权限设置的选择记录。
        /// </summary>      
        /// <param name="CurrentTypeID">当前用户类型编号</param>
        /// <param name="objectType">业务对象类型</param>
        /// <param name="module">操作权限</param>
        /// <param name="right">权限值</param>        
        /// <param name="preelectionIds">预选号集合</param>
        /// <returns></returns>
        public DataTable SelectRightPreelectionObjects(string CurrentTypeID, CrmBizObjectType objectType, RightModuleOpType module, OperationRightType right, List<string> preelectionIds)
        {
            try
            {
                string sql = "";
                // Each supported type maps to a query returning TypeID, Name, CreatorTypeID and
                // [Right]. Customer rows compute [Right] per row from the user, the module and the
                // row's Style. Every other type returns the passed right as a constant, so a right
                // whose value is 4 puts 4 on every row. Price rows read CreateEmployeeTypeID as
                // CreatorTypeID.
                switch (objectType)
                {
                    case CrmBizObjectType.CrmBizObject_Interunit:
                        // Only this query refers to @EmployeeTypeID and @module. Both are still
                        // bound for every type below, and SQL Server accepts parameters that the
                        // text does not use.
                        sql = "SELECT TypeID,Name,CreatorTypeID,dbo.fn_getUserOpRightID2(@EmployeeTypeID,@module,Style) AS [Right] FROM dbo.CRM_Interunit ";
                        break;
                    case CrmBizObjectType.CrmBizObject_MyTask:
                        // (int)right is formatted into the text as a number, so the constant
                        // column holds the enum's numeric value.
                        sql = string.Format("SELECT TypeID,Subject AS Name,CreatorTypeID,{0} as [Right] FROM dbo.CRM_MyTask", (int)right);
                        break;
                    case CrmBizObjectType.CrmBizObject_LinkMan:
                        sql = string.Format("SELECT TypeID,Name,CreatorTypeID,{0} as [Right] FROM dbo.CRM_LinkMan", (int)right);
                        break;
                    case CrmBizObjectType.CrmBizObject_SalesTask:
                        sql = string.Format("SELECT TypeID,Subject AS Name,CreatorTypeID,{0} as [Right] FROM dbo.CRM_SalesTask", (int)right);
                        break;
                    case CrmBizObjectType.CrmBizObject_SalesRegister:
                        sql = string.Format("SELECT TypeID,Subject AS Name,CreatorTypeID,{0} as [Right] FROM dbo.CRM_SalesRegister", (int)right);
                        break;
                    case CrmBizObjectType.CrmBizObject_Service:
                        sql = string.Format("SELECT  TypeID,Subject AS Name,CreatorTypeID,{0} as [Right] FROM dbo.CRM_ServiceManage", (int)right);
                        break;
                    case CrmBizObjectType.CrmBizObject_Activity:
                        sql = string.Format("SELECT TypeID,Subject AS Name,CreatorTypeID,{0} as [Right] FROM dbo.CRM_Activity", (int)right);
                        break;
                    case CrmBizObjectType.CrmBizObject_Fee:
                        sql = string.Format("SELECT TypeID,Subject AS Name,CreatorTypeID,{0} as [Right] FROM dbo.CRM_Fee", (int)right);
                        break;
                    case CrmBizObjectType.CrmBizObject_Price:
                        sql = string.Format("SELECT TypeID,Subject AS Name,CreateEmployeeTypeID as CreatorTypeID,{0} as [Right] FROM dbo.CRM_ProvidePrice", (int)right);
                        break;
                    case CrmBizObjectType.CrmBizObject_Contract:
                        sql = string.Format("SELECT TypeID,Subject as Name,CreatorTypeID,{0} as [Right]  FROM dbo.CRM_ContractManage ", (int)right);
                        break;
                    case CrmBizObjectType.CrmBizObject_Employee:
                        sql = string.Format("SELECT TypeID,Name,CreatorTypeID,{0} as [Right] FROM dbo.CRM_Employee", (int)right);
                        break;
                    case CrmBizObjectType.CrmBizObject_Commodity:
                        sql = string.Format("SELECT TypeID,Name,CreatorTypeID,{0} as [Right] FROM dbo.CRM_Commodity", (int)right);
                        break;
                }

                // Types not listed in the switch leave sql empty and receive a new DataTable with
                // no columns and no rows.
                if (!string.IsNullOrWhiteSpace(sql))
                {
                    List<string> ids = new List<string>();
                    // One named parameter is created per ID: three IDs give TypeID
                    // IN(@preelectionId0,@preelectionId1,@preelectionId2), bound below in the same
                    // index order. An empty list gives IN(), which SQL Server rejects, so the call
                    // ends in ProgramException.
                    for (int i = 0; i < preelectionIds.Count; i++)
                    {
                        ids.Add(string.Format("@preelectionId{0}", i));
                    }
                    // The appended clause begins with a space, so queries without a trailing space
                    // still read "... FROM dbo.CRM_MyTask where TypeID IN(...)".
                    sql = string.Format("{0} where TypeID IN(" + string.Join(",", ids) + ")", sql);
                    using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                    {
                        DbInstance.AddInParameter(cmd, "@EmployeeTypeID", DbType.String, CurrentTypeID);
                        DbInstance.AddInParameter(cmd, "@module", DbType.String, module.ToString());
                        for (int i = 0; i < preelectionIds.Count; i++)
                        {
                            DbInstance.AddInParameter(cmd, string.Format("@preelectionId{0}", i), DbType.String, preelectionIds[i]);
                        }
                        return DbInstance.ExecuteDataSet(cmd).Tables[0];
                    }
                }
                return new DataTable();
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 返回某个接收者中哪些有权限查看指定模块的消息。
        /// </summary>
        /// <param name="module"></param>
        /// <param name="receiverlist"></param>
        /// <param name="objectid"></param>
        /// <returns></returns>
        public DataTable SelectHasMsgViewRightReceivers(RightModuleViewType module, List<string> receiverlist, string objectid)
        {
            try
            {
                using (DbCommand sqlCommand = this.DbInstance.GetStoredProcCommand("spCRM_GetHasViewRightReceiver"))
                {
                    // Each receiver is wrapped in single quotes and the results are joined with
                    // commas, so E1 and E2 become 'E1','E2' in @ReceiversXML.
                    DbInstance.AddInParameter(sqlCommand, "@ReceiversXML", DbType.String, string.Join(",", receiverlist.Select(str => "'" + str + "'")));
                    DbInstance.AddInParameter(sqlCommand, "@FuncName", DbType.String, module.ToString());
                    DbInstance.AddInParameter(sqlCommand, "@objectid", DbType.String, objectid);
                    // This method always sends @WorkFlowIsStyle as false.
                    DbInstance.AddInParameter(sqlCommand, "@WorkFlowIsStyle", DbType.Boolean, false);
                    return DbInstance.ExecuteDataSet(sqlCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 检查某个员工是否有指定栏目的权限。
        /// </summary>
        /// <param name="employeeid"></param>
        /// <param name="columnid"></param>
        /// <returns></returns>
        public int SelectBBSRight(string employeeid, string columnid)
        {
            try
            {
                string sql = "SELECT dbo.FunCrm_GetUserBBSRight(@employeeid,@columnid) as [Right]";

                using (DbCommand sqlCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(sqlCommand, "@employeeid", DbType.String, employeeid);
                    DbInstance.AddInParameter(sqlCommand, "@columnid", DbType.String, columnid);

                    // ExecuteScalar's value is unboxed directly to int, so the function's result
                    // has to be an int. A NULL result would make the cast throw and end as
                    // ProgramException.
                    return (int)DbInstance.ExecuteScalar(sqlCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 取得某个对象是否被共享了指定权限。
        /// </summary>
        /// <param name="biztype"></param>
        /// <param name="biztypeid"></param>
        /// <param name="employeeid"></param>
        /// <returns></returns>
        public bool ObjectIsShare(CrmBizObjectType biztype, String biztypeid, string employeeid)
        {
            try
            {
                using (DbCommand sqlCommand = DbInstance.GetStoredProcCommand("spCRM_ValidateShare"))
                {
                    DbInstance.AddInParameter(sqlCommand, "@chvEmployeeTypeId", DbType.String, employeeid);
                    DbInstance.AddInParameter(sqlCommand, "@DataType", DbType.String, CrmBizObjectTypeDBMap.ToDBString(biztype));
                    DbInstance.AddInParameter(sqlCommand, "@DataTypeId", DbType.String, biztypeid);
                    // @canOp is an Int32 output. Convert.ToBoolean treats any non-zero value as
                    // true, so 1 and 2 both mean shared and 0 means not shared.
                    DbInstance.AddOutParameter(sqlCommand, "@canOp", DbType.Int32, 4);
                    DbInstance.ExecuteNonQuery(sqlCommand);
                    var oCanOp = DbInstance.GetParameterValue(sqlCommand, "@canOp");
                    // A null reference yields false before Convert.ToBoolean is reached.
                    return (oCanOp != null) && Convert.ToBoolean(oCanOp);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 取得取得某个员工的名称。
        /// </summary>
        /// <param name="typeid"></param>
        /// <returns></returns>
        internal string SelectEmployeeName(string typeid)
        {
            try
            {
                // TOP 1 limits the query to one row. A missing employee (null) and a NULL name
                // (DBNull) both become empty text.
                string sql = "SELECT TOP 1 [Name] FROM dbo.CRM_Employee WHERE TypeID=@TypeID";

                using (DbCommand sqlCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(sqlCommand, "TypeID", DbType.String, typeid);
                    var name = DbInstance.ExecuteScalar(sqlCommand);
                    return (name == null || name == DBNull.Value) ? string.Empty : name.ToString();
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 检查用户是否是某个公司平台栏目的版主。
        /// </summary>
        /// <param name="column">栏目</param>
        /// <param name="usertypeid">用户</param>
        /// <returns></returns>
        internal bool IsBBsColumnMaster(string column, string usertypeid)
        {
            try
            {
                // The batch sets @Flag on both branches, so the output is never NULL. It is 1 only
                // when the column with this TypeID names usertypeid as its ColumnMaster.
                string sql = "IF EXISTS( SELECT 1 FROM dbo.CRM_BbsColumn WHERE TypeID=@TypeID AND ColumnMaster=@ColumnMaster) SET @Flag=1 ELSE SET @Flag=0 ;";

                using (DbCommand dc = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dc, "TypeID", DbType.String, column);
                    DbInstance.AddInParameter(dc, "ColumnMaster", DbType.String, usertypeid);
                    // Flag is a bit output of size 1, and like the inputs its name is given
                    // without @.
                    DbInstance.AddOutParameter(dc, "Flag", DbType.Boolean, 1);

                    DbInstance.ExecuteNonQuery(dc);
                    return Convert.ToBoolean(DbInstance.GetParameterValue(dc, "Flag"));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 判断员工是否有客户主分类的高级权限（编辑有新增则返回true否则为false）。
        /// </summary>
        /// <param name="UserTypeID"></param>
        /// <param name="opType"></param>
        /// <returns></returns>
        public bool HasInterunitOperation(string UserTypeID, OperationRightType opType)
        {
            try
            {
                // The employee's own group (IsTemplet = 0) is checked first, and the mapped groups
                // in crm_userLimitTempletMap are used only when none exists. Each branch unions
                // CRM_Limit and CRM_LimitSpecial rows for 'InterUnitOper' whose FunLimit contains
                // every bit of @opRight. Example: FunLimit 6 with opRight 2 gives 6 & 2 = 2, a
                // match; with opRight 1 it gives 0, no match.
                string cmdText = @"
                                declare @tempId int
                                if exists(select 1 from CRM_LimitTemplet where EmployeeTypeID=@employeeTypeId and IsTemplet=0)
                                begin
                                    select @tempId=ID from CRM_LimitTemplet where EmployeeTypeID=@employeeTypeId and IsTemplet=0
                                    SELECT TOP 1 1 FROM CRM_LimitSpecial WHERE FunName='InterUnitOper' AND LimitTempletID=@tempId AND FunLimit & @opRight=@opRight
                                    UNION ALL
                                    SELECT TOP 1 1 FROM dbo.CRM_Limit WHERE FunName='InterUnitOper' AND LimitTempletID=@tempId AND FunLimit & @opRight=@opRight
                                end
                                else
                                begin
                                    select TOP 1 1 from CRM_Limit a 
                                    inner join crm_userLimitTempletMap b on a.LimitTempletID=b.limitTempletId and b.userTypeId=@employeeTypeId
                                    WHERE a.FunName='InterUnitOper' and a.FunLimit & @opRight=@opRight
                                    UNION ALL
                                    select TOP 1 1 from CRM_LimitSpecial a 
                                    inner join crm_userLimitTempletMap b on a.LimitTempletID=b.limitTempletId and b.userTypeId=@employeeTypeId
                                    WHERE a.FunName='InterUnitOper' and a.FunLimit & @opRight=@opRight
                                end
                                ";

                using (DbCommand sqlCommand = DbInstance.GetSqlStringCommand(cmdText))
                {
                    DbInstance.AddInParameter(sqlCommand, "@employeeTypeId", DbType.String, UserTypeID);
                    DbInstance.AddInParameter(sqlCommand, "@opRight", DbType.Int32, (int)opType);

                    // Each branch produces one result set of at most two rows, because TOP 1
                    // applies to each side of UNION ALL. Checking Tables[0] for any row therefore
                    // covers both tables.
                    if (DbInstance.ExecuteDataSet(sqlCommand).Tables[0].Rows.Count == 0)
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
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 判断员工是否有客户主分类的高级权限（查看有新增则返回true否则为false）。
        /// </summary>
        /// <param name="UserTypeID"></param>
        /// <returns></returns>
        public bool HasInterunitStyleAdvView(string UserTypeID)
        {
            try
            {
                // Uses the same own-group-then-mapped-groups choice as HasInterunitOperation. Here
                // it collects 'InterUnitView' rows from the class-setting and department-setting
                // tables as two separate result sets.
                string cmdText = @"
                                declare @tempId int
                                if exists(select 1 from CRM_LimitTemplet where EmployeeTypeID=@employeeTypeId and IsTemplet=0)
                                begin
                                    select @tempId=ID from CRM_LimitTemplet where EmployeeTypeID=@employeeTypeId and IsTemplet=0
                                    select id from CRM_StyleRightSetting WHERE LimitTempletID=@tempId and FunName='InterUnitView';
                                    --更多部门
                                    select id from CRM_StyleDepartmentRightSetting WHERE LimitTempletID=@tempId and FunName='InterUnitView';
                                end
                                else
                                begin
                                    select a.id from CRM_StyleRightSetting a 
                                    inner join crm_userLimitTempletMap b on a.LimitTempletID=b.limitTempletId and b.userTypeId=@employeeTypeId
                                    WHERE a.FunName='InterUnitView';
                                    --更多部门
                                    select a.* from CRM_StyleDepartmentRightSetting a 
                                    inner join crm_userLimitTempletMap b on a.LimitTempletID=b.limitTempletId and b.userTypeId=@employeeTypeId
                                    WHERE a.FunName='InterUnitView';
                                end
                                ";

                using (DbCommand sqlCommand = DbInstance.GetSqlStringCommand(cmdText))
                {
                    DbInstance.AddInParameter(sqlCommand, "@employeeTypeId", DbType.String, UserTypeID);

                    DataSet ds = DbInstance.ExecuteDataSet(sqlCommand);
                    // Each branch emits exactly two SELECTs, so Tables[1] exists on either path.
                    // The result is true when either table has a row; for example, no class rows
                    // but one department row still returns true.
                    if (ds.Tables[0].Rows.Count == 0 && ds.Tables[1].Rows.Count == 0)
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
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
    }
}
