/*
 * Reads and writes the SQL tables behind an enterprise WeChat link: one company configuration row,
 * per-app settings keyed by Controller plus DefaultCallBackAction, menus, asynchronous job
 * records, received callback messages and sign-in scan results. Employee and department sync is
 * tracked only through WeiXinUpdateTime columns. Selects pick rows whose time is null or older
 * than ModifyDate, and the update methods stamp GETDATE() on success or reset it to null so those
 * rows are picked again. Callback messages are stored on arrival, reloaded into an in-memory queue
 * and removed by their identity. Most methods wrap failures the same way, logging them and
 * rethrowing as ProgramException.
 */
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Frame.WeixinQYH.Model;
using ZalvoLio.Model;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;

namespace ZalvoLio.Business.WeiXinManage
{
    /// <summary>
    /// 参数信息
    /// </summary>
    public class CRMWeixinDal : CrmDalBase
    {
        /// <summary>
        /// 更新企业是否为企业号
        /// </summary>
        /// <param name="isQyWeiXin"></param>
        public void UpdateCompanyQyWeiXinSet(bool isQyWeiXin)
        {
            try
            {
                // Replaces every company row with a single row whose only non-null value is the
                // flag, so CorpID, secrets and callback settings are all cleared. A later
                // InsertOrUpdateCompany call then finds no row with its CorpID in a non-empty
                // table, and so takes its delete-and-insert branch.
                string sql = @"
                DELETE FROM CRM_WeiXinCompany --先删除原来的企业号
                INSERT CRM_WeiXinCompany(CorpID,CorpName,CorpDescription,CorpWeiXiNumber,CorpSecret,CallBackBaseUrl,IMSecret,ImToken,ImEncodingAESKey,isQyWeiXin,BookSecret)VALUES(null,null,null,null,null,null,null,null,null,@isQyWeiXin,null)
                ";

                using (DbCommand DbCmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(DbCmd, "@isQyWeiXin", DbType.Boolean, isQyWeiXin);

                    DbInstance.ExecuteNonQuery(DbCmd);
                }
            }
            catch (CrmCustomException)
            {
                // CrmCustomException is rethrown unchanged. This clause must stay ahead of the
                // general Exception clause, because catch clauses are tried in order and that one
                // would otherwise wrap it.
                throw;
            }
            catch (DbException dbe)
            {
                // The full exception, including its stack trace, survives only in the log. The
                // caller receives a new ProgramException that carries just the message and the
                // code -1.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbe));

                throw new ProgramException(dbe.Message, null, -1);
            }
            catch (Exception e)
            {
                // Any failure that is neither a custom CRM exception nor a DbException ends here.
                // It is logged under the unknown-error text and surfaces as the same
                // ProgramException shape, so callers see one exception type for both kinds of
                // failure.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));

                throw new ProgramException(e.Message, null, -1);
            }
        }




        /// <summary>
        /// 新增企业微信信息
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public int InsertOrUpdateCompany(CRMWeiXinCompanyInfo model)
        {
            try
            {
                // The batch reports its outcome through @Error: -1 when the trimmed CorpID is
                // empty, otherwise 0. A CorpID already in the table updates that row in place and
                // leaves isQyWeiXin unchanged. Any other CorpID is inserted, after deleting all
                // existing rows if there are any, and every CRM_WeiXinApp row is repointed to it.
                // Example: the table holds 'A' and the call passes 'B'. Row 'A' is deleted, 'B' is
                // inserted, and all apps now carry 'B', which lets SelectAppInfo's inner join find
                // them again.
                string sql = @"
                            IF ISNULL(@CorpID,'')<>''
                            BEGIN
	                            IF EXISTS(SELECT 1 FROM dbo.CRM_WeiXinCompany WHERE CorpID=@CorpID)
	                            BEGIN
		                            UPDATE dbo.CRM_WeiXinCompany SET CorpName=@CorpName,CorpDescription=@CorpDescription,CorpWeiXiNumber=@CorpWeiXiNumber,CorpSecret=@CorpSecret,CallBackBaseUrl=@CallBackBaseUrl,IMSecret=@IMSecret,ImToken=@ImToken,ImEncodingAESKey=@ImEncodingAESKey,BookSecret=@BookSecret WHERE CorpID=@CorpID

	                                SET  @Error = 0
	                            END
	                            ELSE
	                            BEGIN    
                                    IF NOT EXISTS(SELECT 1 FROM CRM_WeiXinCompany)--目前只支持一个企业号
                                    BEGIN
                                        INSERT CRM_WeiXinCompany(CorpID,CorpName,CorpDescription,CorpWeiXiNumber,CorpSecret,CallBackBaseUrl,IMSecret,ImToken,ImEncodingAESKey,isQyWeiXin,BookSecret)VALUES(@CorpID,@CorpName,@CorpDescription,@CorpWeiXiNumber,@CorpSecret,@CallBackBaseUrl,@IMSecret,@ImToken,@ImEncodingAESKey,@isQyWeiXin,@BookSecret)
                                            
                                        UPDATE CRM_WeiXinApp SET CorpID=@CorpID--更新所有应用的CorpID
	                                    SET  @Error = 0
                                    END
                                    ELSE
                                    BEGIN
                                        DELETE FROM CRM_WeiXinCompany --先删除原来的企业号
    
                                        INSERT CRM_WeiXinCompany(CorpID,CorpName,CorpDescription,CorpWeiXiNumber,CorpSecret,CallBackBaseUrl,IMSecret,ImToken,ImEncodingAESKey,isQyWeiXin,BookSecret)VALUES(@CorpID,@CorpName,@CorpDescription,@CorpWeiXiNumber,@CorpSecret,@CallBackBaseUrl,@IMSecret,@ImToken,@ImEncodingAESKey,@isQyWeiXin,@BookSecret) --创建新的企业号
                                            
                                        UPDATE CRM_WeiXinApp SET CorpID=@CorpID--更新所有应用的CorpID为新的CorpID
	                                    SET  @Error = 0
                                    END
	                            END
                            END
                            ELSE
                            BEGIN
	                            SET  @Error =  -1
                            END
                ";

                using (DbCommand DbCmd = DbInstance.GetSqlStringCommand(sql))
                {
                    // CorpID is trimmed before binding, so an id of only spaces arrives empty and
                    // the batch returns -1. This Trim and the ones below need non-null properties.
                    // A null throws NullReferenceException before the command runs, and the
                    // general catch turns it into ProgramException. Name and description are bound
                    // untrimmed.
                    DbInstance.AddInParameter(DbCmd, "@CorpID", DbType.String, model.WeiXinCorpId.Trim());
                    DbInstance.AddInParameter(DbCmd, "@CorpName", DbType.String, model.WeiXinCorpName);
                    DbInstance.AddInParameter(DbCmd, "@CorpDescription", DbType.String, model.WeiXinCorpDescription);
                    DbInstance.AddInParameter(DbCmd, "@CorpWeiXiNumber", DbType.String, model.WeiXinCorpWeiXiNumber.Trim());
                    DbInstance.AddInParameter(DbCmd, "@CorpSecret", DbType.String, model.WeiXinCorpSecret.Trim());
                    DbInstance.AddInParameter(DbCmd, "@CallBackBaseUrl", DbType.String, model.WeiXinCallBackBaseUrl.Trim());
                    DbInstance.AddInParameter(DbCmd, "@IMSecret", DbType.String, model.WeiXinImSecret.Trim());
                    DbInstance.AddInParameter(DbCmd, "@ImToken", DbType.String, model.WeiXinImToken.Trim());
                    DbInstance.AddInParameter(DbCmd, "@ImEncodingAESKey", DbType.String, model.WeiXinImEncodingAESKey.Trim());
                    DbInstance.AddInParameter(DbCmd, "@isQyWeiXin", DbType.Boolean, model.isQyWeiXin);
                    DbInstance.AddInParameter(DbCmd, "@BookSecret", DbType.String, model.WeiXinBookSecret.Trim());
                    // Size 4 matches the 4-byte Int32. The output value can only be read after
                    // ExecuteNonQuery has run the batch.
                    DbInstance.AddOutParameter(DbCmd, "@Error", DbType.Int32, 4);

                    DbInstance.ExecuteNonQuery(DbCmd);

                    // Every branch of the batch assigns @Error, so the converted value is always 0
                    // or -1 and never DBNull.
                    return Convert.ToInt32(DbInstance.GetParameterValue(DbCmd, "@Error"));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbe)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbe));

                throw new ProgramException(dbe.Message, null, -1);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));

                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// 查询企业微信
        /// </summary>
        /// <returns></returns>
        public DataTable SelectCompanyInfo()
        {
            try
            {
                // Returns every column of every company row. The insert branches above leave one
                // row, but an empty table is possible, and it yields an empty DataTable rather
                // than null.
                string sql = @"SELECT * FROM dbo.CRM_WeiXinCompany";

                using (DbCommand DbCmd = DbInstance.GetSqlStringCommand(sql))
                {
                    return DbInstance.ExecuteDataSet(DbCmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbe)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbe));

                throw new ProgramException(dbe.Message, null, -1);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));

                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取应用参数
        /// </summary>
        /// <param name="Controller"></param>
        /// <param name="callBackAction"></param>
        /// <returns></returns>
        public DataTable SelectAppInfo(string Controller,string callBackAction)
        {
            // The inner join drops any app whose CorpID matches no company row, such as an app not
            // yet repointed by InsertOrUpdateCompany. For such an app the result is an empty
            // table. The company's CorpSecret and isQyWeiXin are appended to the app's own
            // columns.
            string sql = @"select a.*,b.CorpSecret,b.isQyWeiXin from CRM_WeiXinApp AS a
                                                                        INNER JOIN dbo.CRM_WeiXinCompany AS b ON a.CorpID = b.CorpID AND a.Controller=@Controller AND a.DefaultCallBackAction=@callBackAction";
            // This method has no try/catch, so database exceptions reach the caller unwrapped and
            // unlogged.
            using (DbCommand DbCmd = DbInstance.GetSqlStringCommand(sql))
            {
                DbInstance.AddInParameter(DbCmd, "Controller", DbType.String, Controller);
                DbInstance.AddInParameter(DbCmd, "callBackAction", DbType.String, callBackAction);
                return DbInstance.ExecuteDataSet(DbCmd).Tables[0];
            }
        }

        /// <summary>
        /// 获取应用参数
        /// </summary>
        /// <returns></returns>
        public DataTable SelectAppList()
        {
            // The LEFT JOIN keeps every app. Apps without a matching company row come back with
            // CorpSecret and isQyWeiXin as DBNull. Like SelectAppInfo, this method has no
            // exception wrapping.
            string sql = @"select a.*,b.CorpSecret,b.isQyWeiXin from CRM_WeiXinApp AS a
                                                                        LEFT JOIN dbo.CRM_WeiXinCompany AS b ON a.CorpID = b.CorpID";
            using (DbCommand DbCmd = DbInstance.GetSqlStringCommand(sql))
            {
                return DbInstance.ExecuteDataSet(DbCmd).Tables[0];
            }
        }

        /// <summary>
        /// 新增或修改应用参数信息
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public int InsertOrUpdateApp(CRMWeiXinAppInfo model)
        {
            try
            {
                // The batch only updates. The row keyed by Controller plus DefaultCallBackAction
                // receives the new app values and @Error is set to 0. When no row has that key,
                // nothing is inserted and @Error is -1. CorpID and ReleaseMenu are not touched
                // here.
                string sql = @"
	                            IF EXISTS(SELECT 1 FROM dbo.CRM_WeiXinApp WHERE Controller=@Controller AND DefaultCallBackAction=@DefaultCallBackAction)
	                            BEGIN
		                            UPDATE dbo.CRM_WeiXinApp SET AppID=@AppID,AppName=@AppName,AppDesscription=@AppDesscription,AppToken=@AppToken,AppEncodingAESKey=@AppEncodingAESKey,AppSecret=@AppSecret WHERE Controller=@Controller AND DefaultCallBackAction=@DefaultCallBackAction
                                    SET  @Error = 0
	                            END
	                            ELSE
		                            SET  @Error = -1
                            ";

                using (DbCommand DbCmd = DbInstance.GetSqlStringCommand(sql))
                {
                    // An AppID of 0 leaves the app in SelectNoSetAppList's result, because that
                    // query treats 0 as not configured.
                    DbInstance.AddInParameter(DbCmd, "@AppID", DbType.Int32, model.WeiXinAppID);
                    DbInstance.AddInParameter(DbCmd, "@AppName", DbType.String, model.WeiXinAppName);
                    DbInstance.AddInParameter(DbCmd, "@AppDesscription", DbType.String, model.WeiXinAppDesscription);
                    DbInstance.AddInParameter(DbCmd, "@AppToken", DbType.String, model.WeiXinAppToken);
                    DbInstance.AddInParameter(DbCmd, "@AppEncodingAESKey", DbType.String, model.WeiXinAppEncodingAESKey);
                    DbInstance.AddInParameter(DbCmd, "@Controller", DbType.String, model.WeiXinAppController);
                    DbInstance.AddInParameter(DbCmd, "@DefaultCallBackAction", DbType.String, model.WeiXinAppDefaultCallBackAction);
                    DbInstance.AddInParameter(DbCmd, "@AppSecret", DbType.String, model.WeiXinAppSecret);
                    DbInstance.AddOutParameter(DbCmd, "@Error", DbType.Int32, 4);

                    DbInstance.ExecuteNonQuery(DbCmd);

                    return Convert.ToInt32(DbInstance.GetParameterValue(DbCmd, "@Error"));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbe)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbe));

                throw new ProgramException(dbe.Message, null, -1);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));

                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// 查询未配置应用列表
        /// </summary>
        /// <returns></returns>
        public DataTable SelectNoSetAppList()
        {
            try
            {
                // The query selects the constant 1 for each app still lacking a WeChat AppID (0)
                // or a CorpID (null or empty), so only the row count carries meaning. An empty
                // table means every app has both values.
                string sql = @"SELECT 1 FROM dbo.CRM_WeiXinApp WHERE AppID = 0 OR ISNULL(CorpID,'') = ''";
                using (DbCommand DbCmd = DbInstance.GetSqlStringCommand(sql))
                {
                    return DbInstance.ExecuteDataSet(DbCmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbe)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbe));

                throw new ProgramException(dbe.Message, null, -1);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));

                throw new ProgramException(e.Message, null, -1);
            }
           
        }

        /// <summary>
        /// 更新应用模块菜单信息为未同步
        /// </summary>
        /// <param name="Controller"></param>
        /// <param name="callBackAction"></param>
        public void UpdateAppReleaseMenu(string Controller, string callBackAction)
        {
            try
            {
                // ReleaseMenu 0 marks the app's menu as not yet synchronized. Only rows matching
                // both keys change. When nothing matches, the statement does nothing and no error
                // is raised.
                string sql = @"UPDATE CRM_WeiXinApp SET ReleaseMenu=0 WHERE Controller=@Controller AND DefaultCallBackAction=@DefaultCallBackAction";

                using (DbCommand DbCmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(DbCmd, "@Controller", DbType.String, Controller);
                    DbInstance.AddInParameter(DbCmd, "@DefaultCallBackAction", DbType.String, callBackAction);

                    DbInstance.ExecuteNonQuery(DbCmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbe)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbe));

                throw new ProgramException(dbe.Message, null, -1);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));

                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// 查询CRM员工列表
        /// </summary>
        /// <returns></returns>
        public DataTable SelectAllCRMEmployeeList()
        {
            try
            {
                // An employee is returned only if active, not the admin TypeID, linked to a login
                // whose InnerObject is 'Employee', and holding at least one non-empty email,
                // mobile or WeChat number. Department is '1' when the employee's department has
                // ParentID '000', and that department's ID otherwise. Example: a department with
                // ParentID '000' gives '1', and one with ParentID '001' gives its own ID.
                string sql = @"SELECT a.TypeID,a.Name,CASE b.ParentID WHEN '000' THEN '1' ELSE b.ID END AS Department,a.Email,a.MobilePhone,a.WeiXiNumber,a.Duty FROM dbo.CRM_Employee AS a 
                                INNER JOIN dbo.CRM_Department AS b ON a.Department = b.TypeID
                                INNER JOIN dbo.CRM_LoginUser AS c ON a.TypeID = c.InnerObjectTypeID AND c.InnerObject='Employee'
                                WHERE a.IsActive = 1 AND a.TypeID <> @admintypeid AND (ISNULL(a.Email,'') <> '' OR ISNULL(a.MobilePhone,'') <> '' OR ISNULL(a.WeiXiNumber,'') <> '') ";

                using (DbCommand DbCmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(DbCmd, "admintypeid", DbType.AnsiString, ConstDefined.AdminTypeID);

                    return DbInstance.ExecuteDataSet(DbCmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbe)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbe));

                throw new ProgramException(dbe.Message, null, -1);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));

                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// 查询CRM选择结果相关的员工数据 
        /// </summary>
        /// <param name="departmentTypeId"></param>
        /// <param name="txtKeywords"></param>
        /// <param name="style"></param>
        /// <param name="IncludeChildDepartment"></param>
        /// <param name="onlySelSyncData"></param>
        /// <returns></returns>
        public DataTable SelectIncrementalCRMEmployeeList(string departmentTypeId, string txtKeywords, string style, bool IncludeChildDepartment, bool onlySelSyncData)
        {
            try
            {
                // A blank department id falls back to '001', so a call with neither department nor
                // child flag still filters on one concrete TypeID.
                if (string.IsNullOrWhiteSpace(departmentTypeId))
                {
                    departmentTypeId = "001";
                }

                StringBuilder fixSql = new StringBuilder();
                // With children included, department TypeIDs are matched by prefix. For '001' this
                // accepts '001', '001002' and any other TypeID starting with '001'. Without
                // children, only an exact match is accepted.
                if (IncludeChildDepartment)
                {
                    fixSql.Append(" AND a.Department LIKE @departmentTypeId + '%'");
                }
                else
                {
                    fixSql.Append(" AND a.Department = @departmentTypeId");
                }

                // The @style clause is appended here and its parameter is bound further down under
                // the same test. Both checks must stay in step, because SQL that references @style
                // without a bound parameter fails.
                if (!string.IsNullOrWhiteSpace(style))
                {
                    fixSql.Append(" AND a.Style = @style");
                }

                // gender is set only when the keyword is exactly 男 or 女, which map to the stored
                // values Male and Female. Any other keyword leaves gender unset for the Gender
                // comparison.
                string gender = "";
                if (!string.IsNullOrWhiteSpace(txtKeywords))
                {
                    if (txtKeywords == "男")
                    {
                        gender = "Male";
                    }
                    else if (txtKeywords == "女")
                    {
                        gender = "Female";
                    }

                    // A row matches if the keyword occurs anywhere in one of the listed text
                    // columns, or if Gender equals the mapped gender. So 男 also returns every Male
                    // employee, even when no column contains that character. The OR group is
                    // wrapped in parentheses so that it narrows the AND conditions before it
                    // rather than widening them.
                    fixSql.Append(@" and (a.[SerialNumber] like '%' + @keywords + '%'
		                or a.[Name] like '%' + @keywords + '%'
		                or a.[Gender] = @gender     
		                or a.[Fax] like '%' + @keywords + '%'  
		                or a.[Duty] like '%' + @keywords + '%'
		                or a.[Email] like '%' + @keywords + '%' 
		                or a.[MobilePhone] like '%' + @keywords + '%'
		                or a.[Field1] like '%' + @keywords + '%'
		                or a.[Field2] like '%' + @keywords + '%')");
                }

                // This keeps employees never synchronized (null) or modified after their last
                // stamp. UpdateSuccCRMEmployeeSyncTime removes an employee from this set until
                // ModifyDate passes the new stamp. UpdateCRMEmployeeSyncTimeToNull puts the
                // employee back.
                if (onlySelSyncData)
                {
                    fixSql.Append(" AND (a.WeiXinUpdateTime IS NULL OR a.WeiXinUpdateTime < a.ModifyDate ) ");
                }

                // fixSql holds only fixed text, and every user value travels as a parameter.
                // Ascending order on WeiXinUpdateTime puts never-synchronized rows first, because
                // SQL Server sorts nulls first, followed by the oldest stamps.
                string sql = @"SELECT a.TypeID,a.Name,CASE b.ParentID WHEN '000' THEN '1' ELSE b.ID END AS Department,b.name as DepartmentName,a.Email,a.MobilePhone,a.WeiXiNumber,a.Duty,a.ModifyDate,a.WeiXinUpdateTime FROM dbo.CRM_Employee AS a 
                                INNER JOIN dbo.CRM_Department AS b ON a.Department = b.TypeID
                                INNER JOIN dbo.CRM_LoginUser AS c ON a.TypeID = c.InnerObjectTypeID AND c.InnerObject='Employee'
                                WHERE a.IsActive = 1  AND a.TypeID <> @admintypeid AND (ISNULL(a.Email,'') <> '' OR ISNULL(a.MobilePhone,'')<> '' OR ISNULL(a.WeiXiNumber,'') <> '') 

                                " + fixSql.ToString() + @" ORDER BY a.WeiXinUpdateTime asc ";

                using (DbCommand DbCmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(DbCmd, "admintypeid", DbType.String, ConstDefined.AdminTypeID);
                    // The department parameter is always bound, because both department clauses
                    // reference it.
                    DbInstance.AddInParameter(DbCmd, "departmentTypeId", DbType.String, departmentTypeId);

                    if (!string.IsNullOrWhiteSpace(style))
                    {
                        DbInstance.AddInParameter(DbCmd, "style", DbType.String, style);
                    }

                    // keywords and gender are bound together, since the keyword clause references
                    // both parameters.
                    if (!string.IsNullOrWhiteSpace(txtKeywords))
                    {
                        DbInstance.AddInParameter(DbCmd, "keywords", DbType.String, txtKeywords);
                        DbInstance.AddInParameter(DbCmd, "gender", DbType.String, gender);
                    }

                    return DbInstance.ExecuteDataSet(DbCmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbe)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbe));

                throw new ProgramException(dbe.Message, null, -1);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));

                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// 查询CRM员工列表
        /// </summary>
        /// <param name="employeeTypeId">需要特殊同步的员工编号</param>
        /// <returns></returns>
        public DataTable SelectIncrementalCRMEmployeeByTypeID(string employeeTypeId)
        {
            try
            {
                // Uses the same columns and the same contact and login filters as the incremental
                // list, but keyed to one TypeID. There is no admin exclusion and no sync-time
                // filter, so the employee is returned whatever WeiXinUpdateTime holds.
                string sql = @"SELECT a.TypeID,a.Name,CASE b.ParentID WHEN '000' THEN '1' ELSE b.ID END AS Department,b.name as DepartmentName,a.Email,a.MobilePhone,a.WeiXiNumber,a.Duty,a.ModifyDate,a.WeiXinUpdateTime FROM dbo.CRM_Employee AS a 
                                INNER JOIN dbo.CRM_Department AS b ON a.Department = b.TypeID
                                INNER JOIN dbo.CRM_LoginUser AS c ON a.TypeID = c.InnerObjectTypeID AND c.InnerObject='Employee'
                                WHERE a.IsActive = 1  AND a.TypeID = @typeId AND (ISNULL(a.Email,'') <> '' OR ISNULL(a.MobilePhone,'')<> '' OR ISNULL(a.WeiXiNumber,'') <> '') ";

                using (DbCommand DbCmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(DbCmd, "typeId", DbType.String, employeeTypeId);

                    return DbInstance.ExecuteDataSet(DbCmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbe)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbe));

                throw new ProgramException(dbe.Message, null, -1);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));

                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// 更新CRM员工同步时间
        /// </summary>
        /// <param name="empTypeIdLst"></param>
        public void UpdateSuccCRMEmployeeSyncTime(List<string> empTypeIdLst)
        {
            try
            {
                // One UPDATE is built per id, each with its own numbered parameter. Example:
                // ["E1","E2"] gives "UPDATE … WHERE TypeID=@TypeID0; UPDATE … WHERE
                // TypeID=@TypeID1; ", and the whole batch runs in a single ExecuteNonQuery.
                StringBuilder sql = new StringBuilder();
                for (int i = 0; i < empTypeIdLst.Count; i++)
                {
                    sql.AppendFormat("UPDATE CRM_Employee SET WeiXinUpdateTime=GETDATE() WHERE TypeID=@TypeID{0}; ", i);
                }

                using (DbCommand DbCmd = DbInstance.GetSqlStringCommand(sql.ToString()))
                {
                    for (int i = 0; i < empTypeIdLst.Count; i++)
                    {
                        // Parameter names must follow the same index pattern as the text built
                        // above. Otherwise a statement references a parameter that was never
                        // bound.
                        DbInstance.AddInParameter(DbCmd, string.Format("TypeID{0}", i), DbType.String, empTypeIdLst[i]);
                    }

                    DbInstance.ExecuteNonQuery(DbCmd);
                }                
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbe)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbe));

                throw new ProgramException(dbe.Message, null, -1);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));

                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// 更新CRM员工同步时间到空
        /// </summary>
        /// <param name="empTypeIdLst"></param>
        public void UpdateCRMEmployeeSyncTimeToNull(List<string> empTypeIdLst)
        {
            try
            {
                // For each id the batch clears WeiXinUpdateTime, which puts the employee back into
                // the onlySelSyncData set of SelectIncrementalCRMEmployeeList. Each @TypeIDn
                // appears twice in the text, so one bound value serves both statements.
                StringBuilder sql = new StringBuilder();
                for (int i = 0; i < empTypeIdLst.Count; i++)
                {
                    //删除企业号成员时需要将CRM中与用户对应的权限信息删除
                    sql.AppendFormat("UPDATE CRM_Employee SET WeiXinUpdateTime=NULL WHERE TypeID=@TypeID{0}; DELETE FROM CRM_SystemOutSideAuth WHERE UserKey=@TypeID{0};", i);
                }

                using (DbCommand DbCmd = DbInstance.GetSqlStringCommand(sql.ToString()))
                {
                    for (int i = 0; i < empTypeIdLst.Count; i++)
                    {
                        DbInstance.AddInParameter(DbCmd, string.Format("TypeID{0}", i), DbType.String, empTypeIdLst[i]);
                    }

                    DbInstance.ExecuteNonQuery(DbCmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbe)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbe));

                throw new ProgramException(dbe.Message, null, -1);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));

                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// 查询上次同步时间为NULL的部门个数
        /// </summary>
        /// <returns></returns>
        public DataTable SelectNoSyncDeptList()
        {
            try
            {
                // TOP 1 1 makes this an existence test. One row means at least one department
                // other than '001' has never been stamped or was reset by
                // UpdateErrCRMDepartmentSyncTime. An empty table means there is none.
                string sql = @"SELECT TOP 1 1 FROM dbo.CRM_Department WHERE WeiXinUpdateTime IS NULL AND TypeID <> '001' ";

                using (DbCommand DbCmd = DbInstance.GetSqlStringCommand(sql))
                {
                    return DbInstance.ExecuteDataSet(DbCmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbe)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbe));

                throw new ProgramException(dbe.Message, null, -1);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));

                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// 更新CRM部门同步时间
        /// </summary>
        /// <param name="deptId"></param>
        public void UpdateSuccCRMDepartmentSyncTime(List<int> deptId)
        {
            try
            {
                // The integer ids are joined straight into the IN list, so [3, 7] becomes WHERE ID
                // IN (3,7). This matches the department's ID column, not its TypeID.
                using (DbCommand DbCmd = DbInstance.GetSqlStringCommand(string.Format("UPDATE CRM_Department SET WeiXinUpdateTime=GETDATE() WHERE ID IN ({0})", string.Join(",", deptId))))
                {
                    DbInstance.ExecuteNonQuery(DbCmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbe)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbe));

                throw new ProgramException(dbe.Message, null, -1);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));

                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// 更新CRM部门同步时间，更新为NULL
        /// </summary>
        /// <param name="deptId"></param>
        public void UpdateErrCRMDepartmentSyncTime(List<int> deptId)
        {
            try
            {
                // Nulling the stamp makes these departments count again in SelectNoSyncDeptList.
                using (DbCommand DbCmd = DbInstance.GetSqlStringCommand(string.Format("UPDATE CRM_Department SET WeiXinUpdateTime=NULL WHERE ID IN ({0})", string.Join(",", deptId))))
                {
                    DbInstance.ExecuteNonQuery(DbCmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbe)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbe));

                throw new ProgramException(dbe.Message, null, -1);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));

                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// 记录异步任务
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public int InsertAsyncTask(CRMWeiXinAsyncTask model)
        {
            try
            {
                // When jobid is null or empty, no row is written and @Error is -1. Otherwise the
                // task is stored with isdeleted 0, which is the value QueryAsyncTask filters on.
                string sql = @"
                            IF ISNULL(@jobid,'')<>''
                            BEGIN
		                        INSERT CRM_WeiXinASyncTask(jobid,errcode,errmsg,taskcreator,tasktype,isdeleted)VALUES(@jobid,@errcode,@errmsg,@taskcreator,@tasktype,0)
	                            SET  @Error = 0
                            END
                            ELSE
                            BEGIN
	                            SET  @Error =  -1
                            END
                ";

                using (DbCommand DbCmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(DbCmd, "@jobid", DbType.String, model.JobId);
                    DbInstance.AddInParameter(DbCmd, "@errcode", DbType.String, model.ErrCode);
                    DbInstance.AddInParameter(DbCmd, "@errmsg", DbType.String, model.ErrMsg);
                    DbInstance.AddInParameter(DbCmd, "@taskcreator", DbType.String, model.TaskCreator);
                    // The enum is stored as its integer value, and QueryAsyncTask casts the stored
                    // integer back to WeiXinAsyncTaskType.
                    DbInstance.AddInParameter(DbCmd, "@tasktype", DbType.Int32, (int)model.WeiXinAsyncTaskType);
                    DbInstance.AddOutParameter(DbCmd, "@Error", DbType.Int32, 4);

                    DbInstance.ExecuteNonQuery(DbCmd);

                    return Convert.ToInt32(DbInstance.GetParameterValue(DbCmd, "@Error"));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbe)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbe));

                throw new ProgramException(dbe.Message, null, -1);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));

                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// 查询异步任务
        /// </summary>
        /// <param name="jobId"></param>
        /// <returns></returns>
        public CRMWeiXinAsyncTask QueryAsyncTask(string jobId)
        {
            try
            {
                // The inner join on taskcreator means that a task whose creator matches no
                // employee TypeID is not found, and the method returns null for it. Soft-deleted
                // tasks are excluded in the same way.
                string sql = @"select a.*,b.name as taskcretorname from  CRM_WeiXinASyncTask a inner join crm_employee b on a.taskcreator=b.typeid WHERE a.jobid=@jobid and a.isdeleted=0";

                using (DbCommand DbCmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(DbCmd, "@jobid", DbType.String, jobId);

                    DataTable table = DbInstance.ExecuteDataSet(DbCmd).Tables[0];

                    // Only the first matching row is read, and only JobId, TaskCreator, the task
                    // type and the creator's name are filled. ErrCode and ErrMsg are not read
                    // back.
                    if (table != null && table.Rows.Count != 0)
                    {
                        return new CRMWeiXinAsyncTask()
                        {
                            JobId = table.Rows[0]["jobid"].ToString(),
                            TaskCreator = table.Rows[0]["taskcreator"].ToString(),
                            WeiXinAsyncTaskType = (WeiXinAsyncTaskType)Convert.ToInt32(table.Rows[0]["tasktype"]),
                            TaskCreatorName = table.Rows[0]["taskcretorname"].ToString()
                        };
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
            catch (DbException dbe)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbe));

                throw new ProgramException(dbe.Message, null, -1);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));

                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// 删除异步任务（软删除）
        /// </summary>
        /// <param name="jobId"></param>
        public void DeleteAsyncTask(string jobId)
        {
            try
            {
                // The rows stay in the table with isdeleted set to 1. Every row with this jobid is
                // marked, and QueryAsyncTask returns null for it afterwards.
                string sql = @"UPDATE CRM_WeiXinASyncTask SET isdeleted=1 WHERE jobid=@jobid";

                using (DbCommand DbCmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(DbCmd, "@jobid", DbType.String, jobId);

                    DbInstance.ExecuteNonQuery(DbCmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbe)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbe));

                throw new ProgramException(dbe.Message, null, -1);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));

                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// 查询CRM配置的菜单
        /// </summary>
        /// <returns></returns>
        public DataTable SelectMenuList(string Controller,string appDefaultCallBackAction)
        {
            try
            {
                // The menu's appid joins the app's internal id column. The app's AppID and AppKey
                // are appended next to the menu columns.
                string sql = @"SELECT a.*,b.AppID,b.AppKey FROM dbo.CRM_WeiXinMenu as a inner join CRM_WeiXinApp b on a.appid=b.id
                                                                            WHERE b.Controller = @Controller AND b.DefaultCallBackAction=@DefaultCallBackAction";
                using (DbCommand DbCmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(DbCmd, "@Controller", DbType.String, Controller);
                    DbInstance.AddInParameter(DbCmd, "@DefaultCallBackAction", DbType.String, appDefaultCallBackAction);

                    return DbInstance.ExecuteDataSet(DbCmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbe)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbe));

                throw new ProgramException(dbe.Message, null, -1);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));

                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// 保存微信回调信息
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public bool SaveReceivedMessage(WeiXinAppCallBackInfo info)
        {
            try
            {
                // messagekey acts as the duplicate check. A key already stored sets @error to 1,
                // inserts nothing and leaves @id at 0. A new key is inserted, @id receives its
                // identity via scope_identity, and @error is 0.
                string sql = @"
                    SET @id=0
                    if exists(select 1 from CRM_WeiXinReceivedMessage WHERE messagekey=@messagekey)
                        SET @error=1
                    else
                    begin
                        insert CRM_WeiXinReceivedMessage(ToUserName,AgentID,MsgType,EventName,MessageXml,messagekey)
                        values(@ToUserName,@AgentID,@MsgType,@EventName,@MessageXml,@messagekey)
                        SET @id=scope_identity()
                        SET @error=0
                    end
                    ";
                using (DbCommand dbCmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCmd, "@messagekey", DbType.String, info.MessageKey);
                    DbInstance.AddInParameter(dbCmd, "@ToUserName", DbType.String, info.ToUserName);
                    DbInstance.AddInParameter(dbCmd, "@AgentID", DbType.String, info.AgentID);
                    DbInstance.AddInParameter(dbCmd, "@MsgType", DbType.String, info.MsgType);
                    DbInstance.AddInParameter(dbCmd, "@EventName", DbType.String, info.EventName);
                    DbInstance.AddInParameter(dbCmd, "@MessageXml", DbType.String, info.MessageXml);
                    DbInstance.AddOutParameter(dbCmd, "@id", DbType.Int32, 0);
                    DbInstance.AddOutParameter(dbCmd, "@error", DbType.Int32, 0);
                    DbInstance.ExecuteNonQuery(dbCmd);
                    int error = Convert.ToInt32(DbInstance.GetParameterValue(dbCmd, "error"));
                    // LogicID is assigned only when the row was inserted. Example: a first save of
                    // key K returns true and sets LogicID to the new id. A second save of K
                    // returns false and leaves LogicID as it was.
                    if (error == 0)
                        info.LogicID = Convert.ToInt32(DbInstance.GetParameterValue(dbCmd, "id"));
                    return error == 0;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbe)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbe));

                throw new ProgramException(dbe.Message, null, -1);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));

                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// 删除微信回调信息
        /// </summary>
        /// <param name="LogicID"></param>
        public void DeleteWeiXinAppCallBackInfo(int LogicID)
        {
            try
            {
                // Deletes the row whose identity equals the LogicID set by SaveReceivedMessage or
                // LoadWeiXinAppCallBackInfo.
                string sql = @"delete CRM_WeiXinReceivedMessage WHERE id=@id";

                using (DbCommand dbCmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCmd, "@id", DbType.Int32, LogicID);
                    DbInstance.ExecuteNonQuery(dbCmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbe)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbe));

                throw new ProgramException(dbe.Message, null, -1);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));

                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// 加载并发集合
        /// </summary>
        /// <param name="list"></param>
        public void LoadWeiXinAppCallBackInfo(ConcurrentQueue<WeiXinAppCallBackInfo> list)
        {
            try
            {
                // Every stored message is read, in no particular order, because rows remain until
                // DeleteWeiXinAppCallBackInfo removes them. The items are appended to the queue
                // that is passed in, and the queue is not cleared first.
                string sql = @"select * from CRM_WeiXinReceivedMessage";
                using (DbCommand dbCmd = DbInstance.GetSqlStringCommand(sql))
                {
                    foreach (DataRow dr in DbInstance.ExecuteDataSet(dbCmd).Tables[0].Rows)
                    {
                        // LogicID carries the row identity, so each queued item can later be
                        // removed with DeleteWeiXinAppCallBackInfo. MessageKey is not read back.
                        list.Enqueue(new WeiXinAppCallBackInfo()
                        {
                            LogicID = Convert.ToInt32(dr["id"]),
                            AgentID = dr["AgentID"].ToString(),
                            ToUserName = dr["ToUserName"].ToString(),
                            EventName = dr["EventName"].ToString(),
                            MessageXml = dr["MessageXml"].ToString(),
                            MsgType = dr["MsgType"].ToString()
                        });
                    }
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbe)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbe));

                throw new ProgramException(dbe.Message, null, -1);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));

                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// 插入签到扫描结果记录
        /// </summary>
        public void InsertSignScanCodeResult(string scaner, CrmBizObjectType objecttype, string typeid,
            DateTime scandatetime, DateTime? QrMakeDateTime, string QrCodeResult)
        {
            try
            {
                string sql = @"insert CRM_SignScanCodeResult(Scaner,CoObject,CoObjectTypeID,ScanDateTime,QrMakeDateTime,QrCodeResult)values(@Scaner,@CoObject,@CoObjectTypeID,@ScanDateTime,@QrMakeDateTime,@QrCodeResult)";

                using (DbCommand dbCmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCmd, "@Scaner", DbType.String, scaner);
                    // The object type is stored as the database string produced by
                    // CrmBizObjectTypeDBMap.ToDBString, not as the enum's number.
                    DbInstance.AddInParameter(dbCmd, "@CoObject", DbType.String, CrmBizObjectTypeDBMap.ToDBString(objecttype));
                    DbInstance.AddInParameter(dbCmd, "@CoObjectTypeID", DbType.String, typeid);
                    DbInstance.AddInParameter(dbCmd, "@ScanDateTime", DbType.DateTime, scandatetime);
                    // The QR creation time is nullable and is bound as given, so a scan can be
                    // recorded without it.
                    DbInstance.AddInParameter(dbCmd, "@QrMakeDateTime", DbType.DateTime, QrMakeDateTime);
                    DbInstance.AddInParameter(dbCmd, "@QrCodeResult", DbType.String, QrCodeResult);
                    DbInstance.ExecuteNonQuery(dbCmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbe)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbe));

                throw new ProgramException(dbe.Message, null, -1);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));

                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// 插入微信菜单配置信息
        /// </summary>
        /// <param name="sql"></param>
        public void InsertWeiXinMenu(string sql)
        {
            try
            {
                // The caller's text is executed as a single batch exactly as given, with no
                // parameters attached.
                using (DbCommand dbCmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.ExecuteNonQuery(dbCmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbe)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbe));

                throw new ProgramException(dbe.Message, null, -1);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));

                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// 查询需要删除的模块菜单
        /// </summary>
        /// <returns></returns>
        public DataTable SelectDelApp(string appWhere)
        {
            try
            {
                // appWhere is inserted as the body of the NOT IN list, so it must already be SQL
                // list syntax. Example: 'k1','k2' returns apps whose AppKey is neither value. Rows
                // with a NULL AppKey are not returned, because NOT IN never evaluates to true for
                // NULL.
                using (DbCommand DbCmd = DbInstance.GetSqlStringCommand("select AppKey,DefaultCallBackAction from dbo.CRM_WeiXinApp WHERE AppKey not in(" + appWhere + ")"))
                {
                    return DbInstance.ExecuteDataSet(DbCmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbe)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbe));

                throw new ProgramException(dbe.Message, null, -1);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));

                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// Empties the five WeChat tables for apps, tasks, company, menus and received messages.
        /// TRUNCATE also resets identity seeds, so received-message ids restart from the seed.
        /// Employee and department WeiXinUpdateTime values and CRM_SystemOutSideAuth rows are left
        /// as they are.
        /// </summary>
        public void ClearConfig()
        {
            try
            {
                using (DbCommand DbCmd = DbInstance.GetSqlStringCommand(@"
                    truncate table [dbo].[CRM_WeiXinApp]
                    truncate table [dbo].[CRM_WeiXinASyncTask]
                    truncate table [dbo].[CRM_WeiXinCompany]
                    truncate table [dbo].[CRM_WeiXinMenu]
                    truncate table [dbo].[CRM_WeiXinReceivedMessage]
                "))
                {
                   DbInstance.ExecuteNonQuery(DbCmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbe)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbe));

                throw new ProgramException(dbe.Message, null, -1);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));

                throw new ProgramException(e.Message, null, -1);
            }
        }
    } 
}
