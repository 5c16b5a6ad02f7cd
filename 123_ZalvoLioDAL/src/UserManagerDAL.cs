/*
 * Reads and changes employee login accounts through the base class's DbInstance. Each public
 * method builds one SQL batch or stored-procedure command, binds its inputs as parameters, and
 * reads back a result set, a scalar, an @Error output code or a procedure return value. Methods
 * that take a password encrypt it with CRMBusinessUtil.Encrypt before binding, so stored and
 * compared passwords are always in the encrypted form. Every method wraps errors the same way:
 * CrmCustomException passes through, while DbException and any other exception are logged with a
 * localized prefix and rethrown as ProgramException carrying only the original message.
 */
using System;
using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using ZalvoLio.Frame.BehindTask;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using static ZalvoLio.Common.Resources.UILang;
using UILang = ZalvoLio.Common.Resources.UILang;

namespace ZalvoLio.DAL
{
    /// <summary>
    /// 用户管理数据访问处理类
    /// </summary>
    public class UserManagerDAL : CrmDalBase
    {
        /// <summary>
        /// 认证操作员
        /// </summary>
        /// <param name="accountName">帐户ID或登录名</param>
        /// <param name="password">操作员登录密码(原始密码)</param>
        public UserAuthenticationResultInfo AuthenticationUser(string accountName, string password)
        {
            // The Password column holds the encrypted form, so the raw password is replaced before
            // it is bound as @Password and compared in SQL.
            password = CRMBusinessUtil.Encrypt(password);
            // The batch first finds one login TypeID by matching either the employee serial number
            // or the login name, then checks the password. It reports the outcome through @Error:
            // 0 when the joined user row is selected, 2 when the password does not match, 1 when
            // no account was found. Only on success does it increase LogonNumber and stamp
            // LatestLogonTime. isnull lets a NULL stored password compare as an empty string.
            string sqlString = @"

                DECLARE @TypeId NVARCHAR(30);

                --将错误码置于无错状态
                SET @Error=0
                SELECT 
                    @TypeId=lu.InnerObjectTypeID 
                FROM 
                    CRM_Employee AS el 
                    LEFT JOIN CRM_LoginUser AS lu ON el.TypeID=lu.InnerObjectTypeID
                WHERE 
                    el.SerialNumber=@AccountName 
                    OR lu.LoginName=@AccountName

                IF ISNULL(@TypeId,'')<>''
                BEGIN
                    IF EXISTS(SELECT 1 FROM CRM_LoginUser WHERE InnerObjectTypeID=@TypeId AND isnull(Password,'')=@Password)
                    BEGIN
                        SELECT 
                            lu.LoginName,
                            lu.IsAdmin,
                            lu.IsLockLogin,
                            lu.LastEditPassWordTime,
                            lu.OpenLock,
                            lu.LockNum,
                            lu.UserRank,
                            el.ID,
                            el.TypeID,
                            el.SerialNumber,
                            el.Name,
                            el.Department,
                            ou.IP,
                            DEP.Name as DepartmentName
                        FROM 
                            CRM_LoginUser AS lu
                            LEFT JOIN CRM_Employee AS el ON el.TypeID=lu.InnerObjectTypeID
                            LEFT JOIN CRM_Department AS DEP on el.Department=DEP.TypeID
                            LEFT JOIN CRM_OnlineUser AS ou ON lu.InnerObjectTypeID=ou.UserTypeID
                        WHERE 
                            lu.InnerObjectTypeID=@TypeId 
                            AND isnull(lu.Password,'')=@Password

                        --修改操作员登录次数
                        UPDATE [CRM_Loginuser] SET [LogonNumber] = [LogonNumber] + 1,LatestLogonTime=getdate() WHERE InnerObjectTypeID=@TypeId

                    END
                    ELSE
                        --密码不匹配
                        SET @Error=2;
                END
                ELSE
                    --没有找到操作员
                    SET @Error=1;

            ";


            // Encryption and the SQL text sit outside the try block, so an exception thrown by
            // Encrypt is not logged or wrapped here.
            try
            {
                // The result ends in one of three states: an error code with no user, the lock
                // error together with the user, or a user with a null Error.
                UserAuthenticationResultInfo authInfo = new UserAuthenticationResultInfo();
                using (DbCommand sqlCommand = this.DbInstance.GetSqlStringCommand(sqlString))
                {
                    DbInstance.AddInParameter(sqlCommand, "@AccountName", DbType.String, accountName);
                    DbInstance.AddInParameter(sqlCommand, "@Password", DbType.String, password);
                    // Size 4 matches the 4-byte Int32. The batch sets @Error to 0 before any
                    // branch, so the value read back is always set.
                    DbInstance.AddOutParameter(sqlCommand, "@Error", DbType.Int32, 4);
                    // ExecuteDataSet runs the whole batch. A result set comes back only on the
                    // success branch, where no @Error code is raised.
                    DataSet ds = DbInstance.ExecuteDataSet(sqlCommand);
                    // The direct (int) cast relies on @Error always holding a number after the
                    // batch has run.
                    int intErrorFlag = (int)DbInstance.GetParameterValue(sqlCommand, "@Error");
                    // Positive codes are cast straight to UserAuthenticationErrorType, so their
                    // values must line up with that enum. For example, a wrong password sets
                    // @Error=2, which becomes enum value 2.
                    if (intErrorFlag > 0)
                    {
                        //未找到操作员或密码不正确
                        authInfo.Error = (UserAuthenticationErrorType)intErrorFlag;
                        // User is cleared so that callers can rely on it being null whenever a
                        // not-found or wrong-password code is set.
                        authInfo.User = null;
                        return authInfo;
                    }

                    // Reaching this point means @Error was 0 and the joined row exists. Only the
                    // first row is read, even if the LEFT JOINs yield more than one.
                    LoginUserInfo user = new LoginUserInfo(ds.Tables[0].Rows[0]);
                    // A locked account still gets its user object alongside the IsLockLogin error.
                    // The batch has already raised LogonNumber and LatestLogonTime by this point.
                    if (user.IsLockLogin)
                        authInfo.Error = UserAuthenticationErrorType.IsLockLogin;
                    else
                        authInfo.Error = null;

                    authInfo.User = user;
                }

                return authInfo;
            }
            catch (CrmCustomException)
            {
                // Custom exceptions already carry a meaning for callers, so they propagate with
                // their stack intact instead of being wrapped.
                throw;
            }
            catch (DbException ex)
            {
                // The full exception text goes to the log, but callers receive a ProgramException
                // holding only the message, never the provider's DbException type.
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                // Any other exception is logged under the unknown-error prefix and wrapped the
                // same way. This includes an out-of-range index from reading an empty result.
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 修改登录名
        /// </summary>
        /// <param name="typeid">所属员工的类型id</param>
        /// <returns>-1:操作员名重复 -2:更新失败 0:成功</returns>
        public int UpdateLoginName(string typeid, string newLoginName)
        {
            try
            {
                // The checks run in order. A login name already held by a different account gives
                // -1, a missing account gives -2, and only otherwise is the name updated, leaving
                // 0. Renaming an account to its own current name passes the first check, because
                // InnerObjectTypeID<>@typeid excludes the account itself.
                string sqlString = @"SET @Error=0
                        if exists(select 1 from CRM_LoginUser where InnerObjectTypeID<>@typeid and LoginName=@newLoginName)
                            set @Error=-1
                        else if not exists(select 1 from CRM_LoginUser where InnerObjectTypeID=@typeid)
                            set @Error=-2
                        else
                            update CRM_LoginUser set LoginName=@newLoginName where InnerObjectTypeID=@typeid
                    ";
                // The output value is read inside the using block, before the command is disposed.
                using (DbCommand comm = base.DbInstance.GetSqlStringCommand(sqlString))
                {
                    base.DbInstance.AddInParameter(comm, "@typeid", DbType.String, typeid);
                    base.DbInstance.AddInParameter(comm, "@newLoginName", DbType.String, newLoginName);
                    base.DbInstance.AddOutParameter(comm, "@Error", DbType.Int32, 4);
                    base.DbInstance.ExecuteNonQuery(comm);
                    // Convert.ToInt32 unboxes the output value into the -1, -2 or 0 code.
                    return Convert.ToInt32(base.DbInstance.GetParameterValue(comm, "Error"));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// This update writes a password and stamps LastEditPassWordTime with the server clock, for
        /// the single account identified by InnerObjectTypeID.
        /// </summary>
        const string editPwdSql = @"update CRM_LoginUser set Password=@Password,LastEditPassWordTime=getdate() where InnerObjectTypeID=@typeid";
        /// <summary>
        /// 通过员工编码查询对应登陆名的历史密码
        /// </summary>
        /// <param name="typeID">员工TypeID</param>
        public string SelectUserPassword(string typeID)
        {
            try
            {
                // The value comes back in its stored, encrypted form, not as the user typed it.
                string sqlString = @"select Password from CRM_LoginUser where InnerObjectTypeID=@TypeID";
                using (DbCommand comm = base.DbInstance.GetSqlStringCommand(sqlString))
                {
                    base.DbInstance.AddInParameter(comm, "TypeID", DbType.String, typeID);
                    DataSet ds = base.DbInstance.ExecuteDataSet(comm);
                    // With no matching account, Rows[0] throws and the generic catch turns that
                    // into a ProgramException. A NULL Password yields an empty string, because
                    // DBNull.ToString() returns an empty string.
                    return ds.Tables[0].Rows[0][0].ToString();
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 修改登录密码（重置密码）
        /// </summary>
        /// <param name="typeid">所属员工的类型id</param>
        /// <param name="password">重置为此密码（非md5）</param>
        /// <returns>0:操作成功 ，-1:找不到需要更新密码的帐户</returns>
        public int UpdateLoginPwd(string typeid, string password)
        {
            try
            {
                // Encrypting here keeps the stored value in the same form that AuthenticationUser
                // compares against.
                password = CRMBusinessUtil.Encrypt(password);

                // Returns -1 when no account has this TypeID. Otherwise it overwrites the password
                // without checking the old one, stamps LastEditPassWordTime and leaves 0.
                string sqlString = @"SET @Error=0
                        if not exists(select 1 from CRM_LoginUser where InnerObjectTypeID=@typeid)
                            set @Error=-1
                        else
                            update CRM_LoginUser set Password=@Password,LastEditPassWordTime=getdate() where InnerObjectTypeID=@typeid";
                using (DbCommand comm = base.DbInstance.GetSqlStringCommand(sqlString))
                {
                    base.DbInstance.AddInParameter(comm, "@typeid", DbType.String, typeid);
                    base.DbInstance.AddInParameter(comm, "@Password", DbType.String, password);
                    base.DbInstance.AddOutParameter(comm, "@Error", DbType.Int32, 4);
                    base.DbInstance.ExecuteNonQuery(comm);
                    return Convert.ToInt32(base.DbInstance.GetParameterValue(comm, "Error"));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 修改登录密码（修改密码）旧密码正确才可以
        /// </summary>
        /// <param name="oldPwd">原来密码</param>
        /// <param name="newPwd">重置为此密码（非md5）</param>
        /// <param name="TypeID">所属员工的类型id</param>
        /// <returns>0:操作成功 ，-1:旧密码错误</returns>
        public int UpdateLoginPassword(string oldPwd, string newPwd, string TypeID)
        {
            // Both values are encrypted: the old one so it can be compared with the stored column,
            // and the new one so it is stored in that same form.
            oldPwd = CRMBusinessUtil.Encrypt(oldPwd);
            newPwd = CRMBusinessUtil.Encrypt(newPwd);

            // The update runs only if the stored password equals the encrypted old password;
            // otherwise @Error is -1. Because this check has no isnull, an account whose stored
            // password is NULL never matches and always gets -1.
            string sqlString = @"SET @Error = 0
								IF EXISTS(SELECT 1 FROM CRM_LoginUser WHERE InnerObjectTypeID = @TypeID AND Password = @OldPassword)
								BEGIN
									update CRM_LoginUser set Password=@Password,LastEditPassWordTime=getdate() where InnerObjectTypeID=@typeid
									SET @Error = 0;
								END
								ELSE
								BEGIN
									SET @Error = -1;
								END";

            try
            {
                using (DbCommand dbCommand = base.DbInstance.GetSqlStringCommand(sqlString))
                {
                    base.DbInstance.AddInParameter(dbCommand, "@typeid", DbType.String, TypeID);
                    base.DbInstance.AddInParameter(dbCommand, "@OldPassword", DbType.String, oldPwd);
                    base.DbInstance.AddInParameter(dbCommand, "@Password", DbType.String, newPwd);
                    base.DbInstance.AddOutParameter(dbCommand, "@Error", DbType.Int32, 4);
                    // ExecuteScalar runs the batch only for its side effects. Its return value is
                    // ignored, and the outcome comes from the @Error output.
                    base.DbInstance.ExecuteScalar(dbCommand);
                    int intErrorFlag = (int)base.DbInstance.GetParameterValue(dbCommand, "@Error");
                    return intErrorFlag;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询总的记录数
        /// </summary>
        public int SelectUserTotal()
        {
            try
            {
                // Counts login accounts, leaving out the one whose InnerObjectTypeID is
                // '0000000000'.
                string sqlString = "select count(*) from CRM_LoginUser where InnerObjectTypeID!='0000000000'";
                using (DbCommand comm = this.DbInstance.GetSqlStringCommand(sqlString))
                {
                    // count(*) always yields a single non-NULL value, so the conversion always
                    // produces a number of zero or more.
                    return Convert.ToInt32(this.DbInstance.ExecuteScalar(comm));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 为员工增加登录用户
        /// </summary>
        /// <param name="typeId">员工TypeID</param>
        /// <returns>新登录用户的ID，找不到时返回-1</returns>
        public int UpdateAddLogin(string typeId)
        {
            try
            {
                // 先从员工表取出员工姓名用于作为登录名
                string sql = @"SELECT Name FROM CRM_Employee WHERE TypeID =@typeId";
                // The employee's Name becomes the new login name. If no employee has this TypeID,
                // ExecuteScalar yields null and the ToString call throws, which ends in a
                // ProgramException before any login is created.
                DbCommand nameCommand = DbInstance.GetSqlStringCommand(sql);
                DbInstance.AddInParameter(nameCommand, "@typeId", System.Data.DbType.String, typeId);
                string strName = DbInstance.ExecuteScalar(nameCommand).ToString();

                // The stored procedure creates a non-admin login of object type Employee, tied to
                // typeId, with an empty password. Its outcome comes back as the procedure's return
                // value.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_AddLoginUser"))
                {
                    DbInstance.AddInParameter(dbCommand, "@szLoginName", DbType.String, strName);
                    DbInstance.AddInParameter(dbCommand, "@szPassword", DbType.String, "");
                    DbInstance.AddInParameter(dbCommand, "@szInnerObject", DbType.String, "Employee");
                    DbInstance.AddInParameter(dbCommand, "@szInnerObjectTypeID", DbType.String, typeId);
                    DbInstance.AddInParameter(dbCommand, "@nIsAdmin", DbType.Int32, 0);
                    // ReturnValue direction captures the procedure's RETURN code rather than a
                    // result set or output parameter.
                    DbInstance.AddParameter(dbCommand, "@result", DbType.Int32, ParameterDirection.ReturnValue, "", DataRowVersion.Default, null);
                    DbInstance.ExecuteNonQuery(dbCommand);
                    int intResult = Convert.ToInt32(DbInstance.GetParameterValue(dbCommand, "@result"));
                    // 1 means success. 2 means the login name is already taken and 3 means the
                    // employee record was not found; each becomes a BusinessException with a
                    // localized message. Any other code is not treated as an error, and the method
                    // carries on.
                    if (intResult != 1)
                    {
                        // 如果返回值不等于1，那么说明 已经有人使用该登录名了，或者 从 表格中找不到该记录
                        if (intResult == 2)
                        {
                            throw new BusinessException(EmployeeManage.CONFIG_LIMIT_LOGINNAME_RE);
                        }
                        else if (intResult == 3)
                        {
                            throw new BusinessException(EmployeeManage.CONFIG_LIMIT_NOTOBJECT);
                        }
                    }
                }

                //使用IE默认菜单的设置值_插入用户配置表
                sql = @"insert into  CRM_UserConfig(ParamName,EmployeeTypeID,Name,ShowTitle,Value,SortOrder)values('RightMenu',@typeId,'UseIEMenu','使用IE默认菜单','1','0')";
                // Each new login gets a RightMenu/UseIEMenu configuration row with value '1' and
                // sort order 0, keyed by the employee's TypeID.
                DbCommand dbcomm = DbInstance.GetSqlStringCommand(sql);
                DbInstance.AddInParameter(dbcomm, "@typeId", DbType.String, typeId);
                DbInstance.ExecuteNonQuery(dbcomm);

                // 最后返回新增登录用户的ID
                sql = @"select  max(ID) as id from crm_loginuser where InnerObjectTypeID=@typeId";
                // max(ID) picks the newest login for this TypeID if more than one exists.
                dbcomm = DbInstance.GetSqlStringCommand(sql);
                DbInstance.AddInParameter(dbcomm, "@typeId", DbType.String, typeId);
                var ds = DbInstance.ExecuteDataSet(dbcomm);
                DataTable dt = ds.Tables[0];
                if (dt.Rows.Count > 0)
                {
                    // The row's Id column is read by that name and resolves to the lowercase id
                    // alias, because DataTable column lookup falls back to a case-insensitive
                    // match.
                    int userId = Convert.ToInt32(dt.Rows[0]["Id"]);
                    return userId;
                }
                else
                {
                    return -1;
                }

            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 删除员工的登录用户及其相关权限
        /// </summary>
        /// <param name="typeId">员工TypeID</param>
        public void UpdateDelLogin(string typeId)
        {
            try
            {
                // Removes everything tied to one employee's login. The login ID is captured first.
                // The first three deletes find InnerObjectTypeID through that ID, so they must run
                // before the CRM_LoginUser row is removed. CRM_DataRight and
                // CRM_InterunitStyleRight are then cleared using the saved ID. The remaining
                // deletes are keyed directly by typeId, and CRM_Limit rows are removed before
                // their CRM_LimitTempletNew templates because they are selected through those
                // templates. If no login exists, @loginId stays NULL: the ID-based deletes match
                // nothing, while the typeId-based ones still run.
                string sqlString = @"
                    declare @loginId int
                    SELECT @loginId=id FROM [crm_loginuser] WHERE [innerObjectTypeId]=@typeId

                    DELETE FROM [CRM_BbsRight] WHERE [EmployeeTypeID] = (SELECT [InnerObjectTypeID] FROM [CRM_LoginUser] WHERE [ID] = @loginId)
                    DELETE FROM [CRM_OnlineUser] WHERE [UserTypeID] = (SELECT [InnerObjectTypeID] FROM [CRM_LoginUser] WHERE [ID] = @loginId)
                    DELETE FROM [CRM_MessageUsedReceiver] WHERE [ReceiverTypeID] = (SELECT [InnerObjectTypeID] FROM [CRM_LoginUser] WHERE [ID] = @loginId)
                    DELETE FROM [CRM_LoginUser] WHERE [ID] = @loginId
                    DELETE from CRM_DataRight where   ObjectFlag=0 and ObjectID = @loginId
                    DELETE from CRM_InterunitStyleRight where   ObjectBType=0 and  ObjectBID = @loginId
                    DELETE from CRM_UserLimitTempletMap where UserTypeID=@typeId
                    DELETE from CRM_Limit where LimitTempletID in (select ID from CRM_LimitTempletNew where EmployeeTypeID=@typeId)
                    DELETE from CRM_LimitTempletNew where EmployeeTypeID =@typeId
                    --删除模块权限
                    DELETE from CRM_SystemModuleCoEmployee where EmployeeTypeID=@typeId";
                using (DbCommand comm = base.DbInstance.GetSqlStringCommand(sqlString))
                {
                    base.DbInstance.AddInParameter(comm, "@typeId", System.Data.DbType.String, typeId);
                    // All deletes run as one batch in a single ExecuteNonQuery call. The returned
                    // row count is not used.
                    this.DbInstance.ExecuteNonQuery(comm);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// DAL获取待办事宜
        /// </summary>
        /// <param name="typeId">员工TypeID</param>
        /// <param name="Dblx">代办事宜 1，員工待办事宜 2，部門待办事宜</param>
        /// <param name="PageNo">页数</param>
        /// <param name="PageSize">每页个数</param>
        public System.Data.DataTable TodoList(string typeId, int Dblx, int PageNo, int PageSize)
        {
            try
            {
                // Paging happens inside the stored procedure. PageNo and PageSize are passed
                // through unchanged, and DbLX selects between employee and department items.
                using (DbCommand sqlcommand = DbInstance.GetStoredProcCommand("spCRM_GetEmployeeAllWork"))
                {
                    this.DbInstance.AddInParameter(sqlcommand, "chvEmplyee", System.Data.DbType.String, typeId);
                    this.DbInstance.AddInParameter(sqlcommand, "DbLX", System.Data.DbType.Int32, Dblx);
                    this.DbInstance.AddInParameter(sqlcommand, "PageNo", System.Data.DbType.Int32, PageNo);
                    this.DbInstance.AddInParameter(sqlcommand, "PageSize", System.Data.DbType.Int32, PageSize);
                    DataSet ds = this.DbInstance.ExecuteDataSet(sqlcommand);
                    // Only the first result set is returned. Any further tables the procedure
                    // produces are dropped.
                    return ds.Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
    }
}
