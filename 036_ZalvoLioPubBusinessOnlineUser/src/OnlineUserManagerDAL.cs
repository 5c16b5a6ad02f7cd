using System;
using System.Linq;
using System.Data;
using System.Data.Common;
using ZalvoLio.Common;
using ZalvoLio.Model;
using ZalvoLio.Common.Exception;
using static ZalvoLio.Common.Resources.UILang;
using System.Runtime.Caching;
using System.Timers;
using ZalvoLio.Common.Util;
using ZalvoLio.PubBusiness.Configuration;
using UILang = ZalvoLio.Common.Resources.UILang;
namespace ZalvoLio.PubBusiness.OnlineUser
{
    public class OnlineUserManagerDAL : CrmDalBase
    {
        /// <summary>
        /// 更新操作员状态
        /// </summary>
        /// <param name="EmployeeTypeID">业务员</param>
        /// <param name="res">返回操作结果的值</param>
        /// <param name="dr">返回操作员信息的值</param>
        private void updateLoginuserstate(string EmployeeTypeID, UserAuthenticationResultInfo res, out DataRow dr)
        {
            dr = null;
            string sqlstr = @"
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
                                el.EmployeeObjectStyle,
                                el.EmployeeObjectStyleTypeID,
                                ou.IP,
                                DEP.Name as DepartmentName
                            FROM 
                                CRM_LoginUser AS lu
                                inner JOIN CRM_Employee AS el ON el.TypeID=lu.InnerObjectTypeID
                                LEFT JOIN CRM_Department AS DEP on el.Department=DEP.TypeID
                                LEFT JOIN CRM_OnlineUser AS ou ON lu.InnerObjectTypeID=ou.UserTypeID
                            WHERE 
                                lu.InnerObjectTypeID=@UserTypeID 

                            --修改操作员登录次数
                            UPDATE [CRM_Loginuser] SET [LogonNumber] = [LogonNumber] + 1,LatestLogonTime=getdate() WHERE InnerObjectTypeID=@UserTypeID
                            --权限需重算
                            IF EXISTS(SELECT TOP 1 1 FROM CRM_Loginuser WHERE InnerObjectTypeID=@UserTypeID AND ISNULL(RightChanged,0)=1)
                            BEGIN
                                EXEC dbo.spCRM_CacheUserStyleRight @UserTypeID,0;
                                EXEC dbo.fn_ClearInterunitTypeIDCache @UserTypeID;
                                EXEC dbo.spCRM_ReloadShareCache @UserTypeID;
                                UPDATE [CRM_Loginuser] SET RightChanged=0 WHERE InnerObjectTypeID=@UserTypeID;
                            END
                        ";
            using (DbCommand command = DbInstance.GetSqlStringCommand(sqlstr))
            {
                this.DbInstance.AddInParameter(command, "@UserTypeID", DbType.String, EmployeeTypeID);
                DataTable dt = this.DbInstance.ExecuteDataSet(command).Tables[0];
                if (dt != null && dt.Rows.Count > 0)
                {
                    dr = dt.Rows[0];
                    bool state = Convert.ToBoolean(dr["IsLockLogin"]);
                    if (state)
                    {
                        res.Error = UserAuthenticationErrorType.UserInvalid;
                        return;
                    }
                    res.Error = null;
                }
            }
        }
        /// <summary>
        /// 判断登录名密码是否有效
        /// </summary>
        /// <param name="accountName">帐号</param>
        /// <param name="password">密码</param>
        /// <returns>验证结果</returns>
        public UserAuthenticationResultInfo AuthenticationUser(string accountName, string password, out DataRow dr)
        {
            try
            {
                dr = null;
                string sqlStr = @"

                    --将错误码置于无错状态
                    SET @Error=0
                    set @TypeID=''
                    SELECT 
                        @TypeID=lu.InnerObjectTypeID
                    FROM 
                        CRM_Employee AS el 
                        inner JOIN CRM_LoginUser AS lu ON el.TypeID=lu.InnerObjectTypeID
                    WHERE 
                        el.SerialNumber=@AccountName 
                        OR lu.LoginName=@AccountName
                        or el.MobilePhone=@AccountName

                    IF ISNULL(@TypeID,'')<>''
                    BEGIN
                        IF EXISTS(SELECT 1 FROM CRM_LoginUser WHERE InnerObjectTypeID=@TypeID AND IsLockLogin = 1)
                            --已停用的操作员
                            SET @Error=3;
                        ELSE
                            SELECT @Password=Password FROM CRM_LoginUser WHERE InnerObjectTypeID=@TypeID
                    END
                    ELSE
                        --没有找到操作员
                        SET @Error=1;

                ";
                UserAuthenticationResultInfo reinfo = new UserAuthenticationResultInfo();
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sqlStr))
                {
                    this.DbInstance.AddInParameter(cmd, "@AccountName", DbType.String, accountName);
                    this.DbInstance.AddOutParameter(cmd, "@Error", DbType.Int32, 4);
                    this.DbInstance.AddOutParameter(cmd, "@Password", DbType.String, 500);
                    this.DbInstance.AddOutParameter(cmd, "@TypeID", DbType.String, 30);
                    DataSet ds = this.DbInstance.ExecuteDataSet(cmd);
                    int errornum = (int)this.DbInstance.GetParameterValue(cmd, "@Error");//得到验证的错误代码
                    string pass = this.DbInstance.GetParameterValue(cmd, "@Password").ToString();
                    string typeid = this.DbInstance.GetParameterValue(cmd, "@TypeID").ToString();
                    if (errornum > 0)
                    {
                        //如果有错误
                        reinfo.Error = (UserAuthenticationErrorType)errornum;
                        return reinfo;
                    }
                    string validatepassword = string.IsNullOrWhiteSpace(pass) ? "" : CRMBusinessUtil.Dencrypt(pass).GetMd5HashCode();
                    if (validatepassword != password)
                    {
                        //如果密码输入错误
                        reinfo.Error = UserAuthenticationErrorType.PwdWrong;
                        return reinfo;
                    }
                    updateLoginuserstate(typeid, reinfo, out dr);
                }
                return reinfo;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null);
            }

        }

        public UserAuthenticationResultInfo AuthenticationUser(string userid, out DataRow dr)
        {
            try
            {
                dr = null;
                string sqlStr = @"

                    --将错误码置于无错状态
                    SET @Error=0
                    set @TypeID=''
                    SELECT 
                        @TypeID=lu.InnerObjectTypeID 
                    FROM 
                        CRM_Employee AS el 
                        inner JOIN CRM_LoginUser AS lu ON el.TypeID=lu.InnerObjectTypeID
                    WHERE 
                        el.typeid=@userid 

                    IF ISNULL(@TypeID,'')=''
                        --没有找到操作员
                        SET @Error=1;
                    ELSE IF EXISTS(SELECT 1 FROM CRM_LoginUser WHERE InnerObjectTypeID=@TypeID AND IsLockLogin = 1)
                        --已停用的操作员
                        SET @Error=3;
                ";
                UserAuthenticationResultInfo reinfo = new UserAuthenticationResultInfo();
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sqlStr))
                {
                    this.DbInstance.AddInParameter(cmd, "@userid", DbType.String, userid);
                    this.DbInstance.AddOutParameter(cmd, "@Error", DbType.Int32, 4);
                    this.DbInstance.AddOutParameter(cmd, "@TypeID", DbType.String, 30);
                    DataSet ds = this.DbInstance.ExecuteDataSet(cmd);
                    int errornum = (int)this.DbInstance.GetParameterValue(cmd, "@Error");//得到验证的错误代码
                    string typeid = this.DbInstance.GetParameterValue(cmd, "@TypeID").ToString();
                    if (errornum > 0)
                    {
                        //如果有错误
                        reinfo.Error = (UserAuthenticationErrorType)errornum;
                        return reinfo;
                    }
                    updateLoginuserstate(typeid, reinfo, out dr);
                }
                return reinfo;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null);
            }

        }
        /// <summary>
        /// 更新最后访问时间
        /// </summary>
        public void UpdateLastConnectTimeOfCurrentUser(string CurrentTypeID, int minute)
        {
            try
            {
                string strSql = @"UPDATE CRM_LoginUser SET [TotalOnlineTime] = [TotalOnlineTime] + @LatestUserClickTime
				WHERE [InnerObjectTypeID] = @UserTypeID ";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql))
                {
                    this.DbInstance.AddInParameter(dbCommand, "@UserTypeID", DbType.String, CurrentTypeID);
                    this.DbInstance.AddInParameter(dbCommand, "@LatestUserClickTime", DbType.Int32, minute);
                    this.DbInstance.ExecuteNonQuery(dbCommand);
                }

            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null);
            }
        }

        /// <summary>
        /// 修改在线状态
        /// </summary>
        public void UpdateOnlineState(Boolean online,LoginStyle style, params string[] userTypeids)
        {
            try
            {
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(@"UPDATE dbo.CRM_LoginUser SET [State]=@State,LoginStyle=@LoginStyle WHERE InnerObjectTypeID=@InnerObjectTypeID"))
                {
                    DbInstance.AddInParameter(cmd, "State", DbType.Int32, online ? 1 : 0);
                    DbInstance.AddInParameter(cmd, "LoginStyle", DbType.Int32, style);
                    DbInstance.AddInParameter(cmd, "InnerObjectTypeID", DbType.String, string.Empty);
                    foreach (var item in userTypeids)
                    {
                        DbInstance.SetParameterValue(cmd, "InnerObjectTypeID", item);
                        DbInstance.ExecuteNonQuery(cmd);
                    }
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null);
            }
        }

        public DataTable SelectNoReadMsg(params string[] usertypeids)
        {
            try
            {
                string sql = @"
                    DECLARE @IsServiceSend BIT;
                    SET @IsServiceSend = 1;

                    SELECT  a.* 
                    FROM    dbo.CRM_MessageNoRead AS a
                            INNER JOIN (
                                 SELECT ucfg.EmployeeTypeID,msgfilter.Value
                                 FROM   dbo.CRM_UserConfig AS ucfg
                                        inner join dbo.f_split(@user,@Seprate) a on a.a=ucfg.EmployeeTypeID
											AND ucfg.ParamName = 'MessageSourceType'
											AND ucfg.Value<>''
                                        INNER JOIN dbo.CRM_MessageSourceType AS msgfilter ON ucfg.Value LIKE '%'+ msgfilter.TypeID+ '%'
						                    AND msgfilter.Value<>''
        
                            ) AS b ON a.IsServiceSend = @IsServiceSend 
				                    AND a.[Type] = 'System'
				                    AND a.ReceiverTypeID = b.EmployeeTypeID AND a.[Source]=b.Value

                ";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    this.DbInstance.AddInParameter(cmd, "@user", DbType.String, string.Join(",", usertypeids));
                    this.DbInstance.AddInParameter(cmd, "@Seprate", DbType.String, ",");
                    return this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null);
            }
            
        }

        public bool LoginOutSameUser()
        {
            return false;
        }

        public void SaveWeiXinAuth(string Auth, string userid)
        {
            try
            {
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(@"
                delete CRM_SystemOutSideAuth where UserKey=@UserKey
                if not exists(select 1 from CRM_SystemOutSideAuth where Auth=@Auth)
                    insert CRM_SystemOutSideAuth(Auth,UserKey) values(@Auth,@UserKey)
                else    
                    update CRM_SystemOutSideAuth set UserKey=@UserKey where Auth=@Auth"))
                {
                    this.DbInstance.AddInParameter(dbCommand, "Auth", DbType.String, Auth);
                    this.DbInstance.AddInParameter(dbCommand, "UserKey", DbType.String, userid);
                    this.DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null);
            }
        }
        public string GetWeiXinAuth(string Auth)
        {
            try
            {
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand("select UserKey from CRM_SystemOutSideAuth where Auth=@Auth"))
                {
                    this.DbInstance.AddInParameter(dbCommand, "Auth", DbType.String, Auth);
                    return Convert.ToString(this.DbInstance.ExecuteScalar(dbCommand));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null);
            }
        }
    }
}
