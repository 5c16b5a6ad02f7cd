/*
 * Runs SQL Server statements and stored procedures on CRM_LoginUser and its joined employee table
 * through the base class's DbInstance. It looks up, creates, renames and cancels login accounts,
 * changes passwords, counts users and pages an employee's pending work. Several writes run a T-SQL
 * batch that sets an @Error output parameter and return that code instead of throwing. The code is
 * 0 on success and negative when a check fails. Every method has the same catch chain:
 * CrmCustomException is rethrown unchanged, while DbException and any other exception are logged
 * with a localized prefix and rethrown as ProgramException.
 */
namespace ZalvoLio.Business.SystemManage
{
    using ZalvoLio.Common;
    using ZalvoLio.Common.Exception;
    using ZalvoLio.Common.Resources;
    using ZalvoLio.Common.Util;
    using ZalvoLio.Model;
    using Microsoft.Practices.EnterpriseLibrary.Data;
    using System;
    using System.Data;
    using System.Data.Common;
    using System.Resources;

    public class UserManagerDAL : CrmDalBase
    {
        private const string editPwdSql = "update CRM_LoginUser set Password=@Password,LastEditPassWordTime=getdate() where InnerObjectTypeID=@typeid";

        /// <summary>
        /// Matches the input against either the login name or the employee serial number, so an
        /// account can be found by either. The inner join leaves out login rows with no employee
        /// record. Because there is no ORDER BY, the row returned when several match is not fixed.
        /// </summary>
        public DataRow SelectUserTypeID(string loginName)
        {
            try
            {
                string sql = "select InnerObjectTypeID from CRM_LoginUser  AS a INNER JOIN dbo.CRM_Employee AS b ON a.InnerObjectTypeID = b.TypeID WHERE a.LoginName=@LoginName OR b.SerialNumber = @LoginName";
                using (DbCommand dbCommand = base.DbInstance.GetSqlStringCommand(sql))
                {
                    base.DbInstance.AddInParameter(dbCommand, "LoginName", DbType.String, loginName);
                    DataTable tb = base.DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    // Returns null rather than throwing when nothing matches, so callers must test
                    // for null before reading InnerObjectTypeID.
                    if ((tb != null) && (tb.Rows.Count > 0))
                    {
                        return tb.Rows[0];
                    }
                    return null;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exception2)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exception2));
                throw new ProgramException(exception2.Message, null, -1);
            }
            catch (Exception exception)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exception));
                throw new ProgramException(exception.Message, null, -1);
            }
        }

        /// <summary>
        /// Returns -1 if a different account already uses newLoginName, -2 if no account exists for
        /// typeid, and 0 after the update. For example, renaming an account to its own current name
        /// passes the first check, because that check excludes the account's own row, and returns
        /// 0.
        /// </summary>
        public int UpdateLoginName(string typeid, string newLoginName)
        {
            try
            {
                // The checks run in order: the duplicate-name test wins over the missing-account
                // test. An unknown typeid with a taken name therefore returns -1, not -2.
                string sql = @"SET @Error=0
                        if exists(select 1 from CRM_LoginUser where InnerObjectTypeID<>@typeid and LoginName=@newLoginName)
                            set @Error=-1
                        else if not exists(select 1 from CRM_LoginUser where InnerObjectTypeID=@typeid)
                            set @Error=-2
                        else
                            update CRM_LoginUser set LoginName=@newLoginName where InnerObjectTypeID=@typeid
                    ";
                using (DbCommand dbCommand = base.DbInstance.GetSqlStringCommand(sql))
                {
                    base.DbInstance.AddInParameter(dbCommand, "@typeid", DbType.String, typeid);
                    base.DbInstance.AddInParameter(dbCommand, "@newLoginName", DbType.String, newLoginName);
                    base.DbInstance.AddOutParameter(dbCommand, "@Error", DbType.Int32, 4);
                    base.DbInstance.ExecuteNonQuery(dbCommand);
                    // The output parameter comes back boxed, and Convert.ToInt32 unboxes it.
                    return Convert.ToInt32(base.DbInstance.GetParameterValue(dbCommand, "Error"));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exception2)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exception2));
                throw new ProgramException(exception2.Message, null, -1);
            }
            catch (Exception exception)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exception));
                throw new ProgramException(exception.Message, null, -1);
            }
        }

        /// <summary>
        /// Returns the stored Password column as text, in the form the update methods below write
        /// it after CRMBusinessUtil.Encrypt. With no matching row, Rows[0] throws
        /// IndexOutOfRangeException, which the general catch logs and rethrows as ProgramException.
        /// </summary>
        public string SelectUserPassword(string typeID)
        {
            try
            {
                string sql = "select Password from CRM_LoginUser where InnerObjectTypeID=@TypeID";
                using (DbCommand dbCommand = base.DbInstance.GetSqlStringCommand(sql))
                {
                    base.DbInstance.AddInParameter(dbCommand, "TypeID", DbType.String, typeID);
                    return base.DbInstance.ExecuteDataSet(dbCommand).Tables[0].Rows[0][0].ToString();
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exception2)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exception2));
                throw new ProgramException(exception2.Message, null, -1);
            }
            catch (Exception exception)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exception));
                throw new ProgramException(exception.Message, null, -1);
            }
        }

        /// <summary>
        /// Sets a new password without checking the old one. The caller's plain text is encrypted
        /// first, and LastEditPassWordTime is stamped with the server clock through getdate().
        /// Returns -1 when no account exists for typeid and 0 after the update.
        /// </summary>
        public int UpdateLoginPwd(string typeid, string password)
        {
            try
            {
                password = CRMBusinessUtil.Encrypt(password);

                string sql = @"SET @Error=0
                        if not exists(select 1 from CRM_LoginUser where InnerObjectTypeID=@typeid)
                            set @Error=-1
                        else
                            update CRM_LoginUser set Password=@Password,LastEditPassWordTime=getdate() where InnerObjectTypeID=@typeid";
                using (DbCommand dbCommand = base.DbInstance.GetSqlStringCommand(sql))
                {
                    base.DbInstance.AddInParameter(dbCommand, "@typeid", DbType.String, typeid);
                    base.DbInstance.AddInParameter(dbCommand, "@Password", DbType.String, password);
                    base.DbInstance.AddOutParameter(dbCommand, "@Error", DbType.Int32, 4);
                    base.DbInstance.ExecuteNonQuery(dbCommand);
                    return Convert.ToInt32(base.DbInstance.GetParameterValue(dbCommand, "Error"));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exception2)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exception2));
                throw new ProgramException(exception2.Message, null, -1);
            }
            catch (Exception exception)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exception));
                throw new ProgramException(exception.Message, null, -1);
            }
        }

        /// <summary>
        /// 更新登录密码
        /// </summary>
        public int UpdateLoginPassword(string oldPwd, string newPwd, string TypeID)
        {
            oldPwd = CRMBusinessUtil.Encrypt(oldPwd);
            newPwd = CRMBusinessUtil.Encrypt(newPwd);
            // The update runs only when an account with this TypeID holds the given old password.
            // A wrong old password and a missing account both give -1, so callers cannot tell them
            // apart.
            string sql = @"SET @Error = 0
								IF EXISTS(SELECT 1 FROM CRM_LoginUser WHERE InnerObjectTypeID = @TypeID AND Password = @OldPassword)
								BEGIN
									update CRM_LoginUser set Password=@Password,LastEditPassWordTime=getdate() where InnerObjectTypeID=@typeid
									SET @Error = 0;
								END
								ELSE
								BEGIN
									SET @Error = -1;
								END";
            // The two Encrypt calls above sit outside this try, so exceptions from them are not
            // logged or wrapped by these handlers.
            try
            {
                using (DbCommand dbCommand = base.DbInstance.GetSqlStringCommand(sql))
                {
                    base.DbInstance.AddInParameter(dbCommand, "@typeid", DbType.String, TypeID);
                    base.DbInstance.AddInParameter(dbCommand, "@OldPassword", DbType.String, oldPwd);
                    base.DbInstance.AddInParameter(dbCommand, "@Password", DbType.String, newPwd);
                    base.DbInstance.AddOutParameter(dbCommand, "@Error", DbType.Int32, 4);
                    // The batch returns no result set; only the @Error output matters, and it is
                    // read after execution.
                    base.DbInstance.ExecuteScalar(dbCommand);
                    // The value is unboxed with a direct cast. This works because both branches of
                    // the batch assign an integer to @Error.
                    return (int)base.DbInstance.GetParameterValue(dbCommand, "@Error");
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exception2)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exception2));
                throw new ProgramException(exception2.Message, null, -1);
            }
            catch (Exception exception)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exception));
                throw new ProgramException(exception.Message, null, -1);
            }
        }

        /// <summary>
        /// SelectUserTotal
        /// </summary>
        /// <returns>int</returns>
        public int SelectUserTotal()
        {
            try
            {
                string sql=@"select count(1) from  CRM_LoginUser a inner join crm_employee b on a.innerobjecttypeid=b.typeid 
                where b.EmployeeObjectStyle<>@EmployeeObjectStyle and a.InnerObjectTypeID!='0000000000'";//跟椐产品部要求，过滤管理员账号 
                using (DbCommand dbCommand = base.DbInstance.GetSqlStringCommand(sql))
                {
                    base.DbInstance.AddInParameter(dbCommand, "EmployeeObjectStyle", DbType.String, EmployeeObjectStyle.GeneralEmployee);
                    // count(1) always yields one scalar, 0 when nothing matches, so the conversion
                    // has a value to work on.
                    return Convert.ToInt32(base.DbInstance.ExecuteScalar(dbCommand));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exception2)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exception2));
                throw new ProgramException(exception2.Message, null, -1);
            }
            catch (Exception exception)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exception));
                throw new ProgramException(exception.Message, null, -1);
            }
        }

        /// <summary>
        /// Creates a login for an employee through spCRM_AddLoginUser with an empty password and no
        /// admin flag. It then adds a default right-menu config row and returns the highest login
        /// ID for that employee.
        /// </summary>
        public int UpdateAddLogin(string typeId, string loginName)
        {
            try
            {
                string sql = "";
                DbCommand cmd;
                // A blank or whitespace loginName falls back to the employee's Name. If no
                // employee has this TypeID, ExecuteScalar yields null and ToString throws, which
                // the general catch turns into ProgramException.
                if (string.IsNullOrWhiteSpace(loginName))
                {
                    sql = "SELECT Name FROM CRM_Employee WHERE TypeID =@typeId";
                    cmd = base.DbInstance.GetSqlStringCommand(sql);
                    base.DbInstance.AddInParameter(cmd, "@typeId", DbType.String, typeId);
                    loginName = base.DbInstance.ExecuteScalar(cmd).ToString();
                }

                using (DbCommand dbCommand = base.DbInstance.GetStoredProcCommand("spCRM_AddLoginUser"))
                {
                    base.DbInstance.AddInParameter(dbCommand, "@szLoginName", DbType.String, loginName);
                    base.DbInstance.AddInParameter(dbCommand, "@szPassword", DbType.String, "");
                    base.DbInstance.AddInParameter(dbCommand, "@szInnerObject",DbType.String,"Employee");
                    base.DbInstance.AddInParameter(dbCommand, "@szInnerObjectTypeID",DbType.String,typeId);
                    base.DbInstance.AddInParameter(dbCommand, "@nIsAdmin", DbType.Int32, 0);
                    base.DbInstance.AddInParameter(dbCommand, "@RTXUID", DbType.String, string.Empty);
                    // The procedure's RETURN value arrives through this ReturnValue parameter.
                    base.DbInstance.AddParameter(dbCommand, "@result", DbType.Int32, ParameterDirection.ReturnValue, "", DataRowVersion.Default, null);
                    base.DbInstance.ExecuteNonQuery(dbCommand);
                    int result = Convert.ToInt32(base.DbInstance.GetParameterValue(dbCommand, "@result"));
                    // Return code 1 means success. Code 2 throws a BusinessException with the
                    // duplicate-login-name resource, and code 3 throws one with the not-object
                    // resource. Any other code falls through and the method carries on to the
                    // inserts below.
                    if (result != 1)
                    {
                        if (result == 2)
                            throw new BusinessException(UILang.EmployeeManage.CONFIG_LIMIT_LOGINNAME_RE, null, -1);
                        else if (result == 3)
                            throw new BusinessException(UILang.EmployeeManage.CONFIG_LIMIT_NOTOBJECT, null, -1);
                    }
                }

                // Seeds a CRM_UserConfig row for the employee: RightMenu/UseIEMenu with Value '1'
                // and SortOrder '0'. It runs after every call that gets past the return-code
                // check.
                sql = @"insert into  CRM_UserConfig(ParamName,EmployeeTypeID,Name,ShowTitle,Value,SortOrder)values('RightMenu',@typeId,'UseIEMenu','使用IE默认菜单','1','0')";
                cmd = base.DbInstance.GetSqlStringCommand(sql);
                base.DbInstance.AddInParameter(cmd, "@typeId", DbType.String, typeId);
                base.DbInstance.ExecuteNonQuery(cmd);

                // An aggregate without GROUP BY always yields one row. When no login exists for
                // typeId, the ID is DBNull and Convert.ToInt32 throws InvalidCastException, which
                // surfaces as ProgramException.
                sql = @"select  max(ID) as id from crm_loginuser where InnerObjectTypeID=@typeId";
                cmd = base.DbInstance.GetSqlStringCommand(sql);
                base.DbInstance.AddInParameter(cmd, "@typeId", DbType.String, typeId);
                DataTable tb = base.DbInstance.ExecuteDataSet(cmd).Tables[0];
                if (tb.Rows.Count > 0)
                    return Convert.ToInt32(tb.Rows[0]["Id"]);
                return -1;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exception2)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exception2));
                throw new ProgramException(exception2.Message, null, -1);
            }
            catch (Exception exception)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exception));
                throw new ProgramException(exception.Message, null, -1);
            }
        }

        /// <summary>
        /// Hands the employee TypeID to spCRM_CancelOpeatior and ignores any return value or result
        /// set it produces.
        /// </summary>
        public void UpdateDelLogin(string typeId)
        {
            try
            {
                using (DbCommand dbCommand = base.DbInstance.GetStoredProcCommand("spCRM_CancelOpeatior"))
                {
                    base.DbInstance.AddInParameter(dbCommand, "@typeId", DbType.String, typeId);
                    base.DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exception2)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exception2));
                throw new ProgramException(exception2.Message, null, -1);
            }
            catch (Exception exception)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exception));
                throw new ProgramException(exception.Message, null, -1);
            }
        }

        /// <summary>
        /// Passes the employee TypeID, the Dblx value and the page number and size straight to
        /// spCRM_GetEmployeeAllWork. It returns only the first result table, so any further tables
        /// the procedure produces are dropped.
        /// </summary>
        public DataTable TodoList(string typeId, int Dblx, int PageNo, int PageSize)
        {
            try
            {
                using (DbCommand dbCommand = base.DbInstance.GetStoredProcCommand("spCRM_GetEmployeeAllWork"))
                {
                    base.DbInstance.AddInParameter(dbCommand, "chvEmplyee", DbType.String, typeId);
                    base.DbInstance.AddInParameter(dbCommand, "DbLX", DbType.Int32, Dblx);
                    base.DbInstance.AddInParameter(dbCommand, "PageNo", DbType.Int32, PageNo);
                    base.DbInstance.AddInParameter(dbCommand, "PageSize", DbType.Int32, PageSize);
                    return base.DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exception2)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exception2));
                throw new ProgramException(exception2.Message, null, -1);
            }
            catch (Exception exception)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exception));
                throw new ProgramException(exception.Message, null, -1);
            }
        }

        /// <summary>
        /// Uses the same login-name-or-serial-number match as SelectUserTypeID but returns the
        /// MobileLanded column. It also returns null when there is no match.
        /// </summary>
        public DataRow SelectUserMobileLanded(string loginName)
        {
            try
            {
                string sql = "select MobileLanded from CRM_LoginUser  AS a INNER JOIN dbo.CRM_Employee AS b ON a.InnerObjectTypeID = b.TypeID WHERE a.LoginName=@LoginName OR b.SerialNumber = @LoginName";
                using (DbCommand dbCommand = base.DbInstance.GetSqlStringCommand(sql))
                {
                    base.DbInstance.AddInParameter(dbCommand, "LoginName", DbType.String, loginName);
                    DataTable tb = base.DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    if ((tb != null) && (tb.Rows.Count > 0))
                    {
                        return tb.Rows[0];
                    }
                    return null;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exception2)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exception2));
                throw new ProgramException(exception2.Message, null, -1);
            }
            catch (Exception exception)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exception));
                throw new ProgramException(exception.Message, null, -1);
            }
        }

        /// <summary>
        /// Returns -1 when any account already has this login name and 0 otherwise. Unlike
        /// UpdateLoginName it excludes no account from the check, and unlike the lookups above it
        /// does not match against SerialNumber.
        /// </summary>
        public int SelectRepeatLoginName(string loginName)
        {
            try
            {
                string sql = @"SET @Error=0
                                if exists(select 1 from CRM_LoginUser where LoginName=@loginName)
                                    set @Error=-1
                    ";
                using (DbCommand dbCommand = base.DbInstance.GetSqlStringCommand(sql))
                {
                    base.DbInstance.AddInParameter(dbCommand, "@loginName", DbType.String, loginName);
                    base.DbInstance.AddOutParameter(dbCommand, "@Error", DbType.Int32, 4);
                    base.DbInstance.ExecuteNonQuery(dbCommand);
                    return Convert.ToInt32(base.DbInstance.GetParameterValue(dbCommand, "Error"));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exception2)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exception2));
                throw new ProgramException(exception2.Message, null, -1);
            }
            catch (Exception exception)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exception));
                throw new ProgramException(exception.Message, null, -1);
            }
        }
    }
}
