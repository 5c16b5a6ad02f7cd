/*
 * Wraps UserManagerDAL for login, credential changes and enabling or disabling an employee's
 * login. It turns the DAL's numeric status codes into BusinessException messages. One DAL instance
 * is created in the constructor and shared by all methods of the instance. Most methods log
 * non-custom exceptions and rethrow them as ProgramException, while CrmCustomException passes
 * through unchanged. Enabling a login checks a seat limit and admin rights; disabling one checks
 * admin rights and, by default, that IsTodoList finds no pending items.
 */
using System;

using System.Collections.Generic;

using System.Linq;




using System.Data;



using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;

using ZalvoLio.Model;



namespace ZalvoLio.BLL

{
    /// <summary>

    /// 登录用户管理功能类

    /// </summary>

    public class UserManager : CrmBllBase

    {

        /// <summary>
        /// Created once in the constructor and used by every method of this instance.
        /// </summary>
        private DAL.UserManagerDAL DAL;



        /// <summary>

        /// 初始化登录用户管理功能类

        /// </summary>

        public UserManager()

        {

            this.DAL = new DAL.UserManagerDAL();

        }



        /// <summary>

        /// 登录的认证

        /// </summary>

        /// <param name="account">登录账号</param>

        /// <param name="password">登录密码</param>

        /// <returns></returns>

        public LoginUserInfo Login(string account, string password)

        {

            try

            {

                // Authentication happens entirely in the DAL. This method only maps its error code
                // to a message.
                UserAuthenticationResultInfo result = DAL.AuthenticationUser(account, password);

                if (result.Error.HasValue)

                {

                    // Only the three handled codes raise an exception. Any other error value falls
                    // out of the switch and continues as if authentication had succeeded.
                    switch (result.Error.Value)

                    {

                        case UserAuthenticationErrorType.NotFindOperator:

                            throw new BusinessException(ZalvoLio.Common.Resources.UILang.Login.NOT_FIND_OPERATOR);

                        case UserAuthenticationErrorType.AccountOrPWDError:

                            throw new BusinessException(ZalvoLio.Common.Resources.UILang.Login.ACCOUNTORPASSWRD_ERROR);

                        case UserAuthenticationErrorType.IsLockLogin:

                            throw new BusinessException(ZalvoLio.Common.Resources.UILang.Login.ISLOCKLOGIN_ERROR);

                    }

                }

                // The user's personal configuration is loaded before the user is returned. If this
                // throws, the login fails even though authentication passed.
                PersonalManager.LoadConfig(result.User.TypeID);

                return result.User;

            }

            catch (CrmCustomException) //主动抛出的异常，交给系统最上层
            {

                throw;

            }

            catch (Exception ex)  //捕捉内部异常
            {

                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message);

            }

        }



        /// <summary>

        /// 修改登录用户名

        /// </summary>

        /// <param name="typeid"></param>

        public void UpdateLoginName(string typeid, string newLoginName)

        {

            try

            {

                int result = DAL.UpdateLoginName(typeid, newLoginName);

                // -1 and -2 are the DAL's failure codes. Any other result is treated as success.
                if (result == -1)

                    throw new BusinessException("指定的登录名已经存在");



                if (result == -2)

                    throw new BusinessException("指定的操作员不存在");

            }

            catch (CrmCustomException) //主动抛出的异常，交给系统最上层
            {

                throw;

            }

            catch (Exception ex)  //捕捉内部异常
            {

                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message);

            }

        }



        /// <summary>

        /// 获取当前操作员密码

        /// </summary>

        /// <param name="typeID">操作员编号</param>

        /// <returns>操作员密码</returns>

        public string GetUserPassword(string typeID)

        {

            try

            {

                // Returns whatever the DAL stores for this operator, unchanged.
                return DAL.SelectUserPassword(typeID);

            }

            catch (CrmCustomException) //主动抛出的异常，交给系统最上层
            {

                throw;

            }

            catch (Exception ex)  //捕捉内部异常
            {

                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message);

            }

        }



        /// <summary>

        /// 修改登录密码

        /// </summary>

        /// <param name="typeid"></param>

        public void UpdateLoginPwd(string typeid, string newPassword)

        {

            try

            {

                int result = DAL.UpdateLoginPwd(typeid, newPassword);

                // Only -1 is treated as failure here. Every other result counts as success.
                if (result == -1)

                    throw new BusinessException("指定的操作员不存在");

            }

            catch (CrmCustomException) //主动抛出的异常，交给系统最上层
            {

                throw;

            }

            catch (Exception ex)  //捕捉内部异常
            {

                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message);

            }

        }



        /// <summary>

        /// 修改当前登录用户密码

        /// </summary>

        /// <param name="oldPwd">旧密码</param>

        /// <param name="newPwd">新密码</param>

        /// <param name="TypeID">操作员编号</param>

        public void UpdateLoginPassword(string oldPwd, string newPwd, string TypeID)

        {

            try

            {

                int result = DAL.UpdateLoginPassword(oldPwd, newPwd, TypeID);

                // Any non-zero result is reported as a wrong old password. For example, 0
                // succeeds, while 1 or -1 both raise OLD_PASSWORD_ERROR.
                if (result != 0)

                    throw new BusinessException(string.Format("{0}", ZalvoLio.Common.Resources.UILang.EmployeeManage.OLD_PASSWORD_ERROR));

            }

            catch (CrmCustomException) //主动抛出的异常，交给系统最上层
            {

                throw;

            }

            catch (Exception ex)  //捕捉内部异常
            {

                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message);

            }

        }

        /// <summary>

        /// 开启员工登录

        /// </summary>

        /// <param name="typeId"></param>

        public void AddOperator(string typeId)

        {

            try

            {

                // The seat limit applies only when the product is not a moduleable version. With
                // PersonCount 10 and 10 users counted, enabling fails. This check runs before the
                // admin check, so a non-admin at the limit sees the limit message.
                if (!ZalvoLio.ProductModules.ModuleValidateManager.Instance.IsModuleableVersion && GetUserTotal() >= ZalvoLio.Frame.Configuration.Configuration.Instance.PersonCount)

                    throw new BusinessException(string.Format(ZalvoLio.Common.Resources.UILang.EmployeeManage.USEROVER_INFO, ZalvoLio.Frame.Configuration.Configuration.Instance.PersonCount));



                //权限检查===============================================

                //只有管理员可以操作子帐户的登录权限

                if (!base.CurrentUserInfo.IsAdmin)

                    throw new BusinessException(ZalvoLio.Common.Resources.UILang.EmployeeManage.EMPLOYEE_SETTING_ISNOTADMIN);



                DAL.UpdateAddLogin(typeId);

            }

            catch (CrmCustomException)

            {

                throw;

            }

            catch (Exception ex)

            {

                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message);

            }

        }



        /// <summary>

        /// 停止员工登录

        /// </summary>

        /// <param name="typeId"></param>

        public void RemoveOperator(string typeId, bool validateIsTodo = true)

        {

            try

            {

                //只有管理员可以操作子帐户的登录权限

                if (!base.CurrentUserInfo.IsAdmin)

                    throw new BusinessException(ZalvoLio.Common.Resources.UILang.EmployeeManage.EMPLOYEE_SETTING_ISNOTADMIN);



                // IsTodoList runs before validateIsTodo is checked, so the to-do query is made
                // even when validation is off. Passing false skips the pending-items rule.
                if (IsTodoList(typeId) && validateIsTodo)

                    throw new BusinessException(ZalvoLio.Common.Resources.UILang.EmployeeManage.NOT_SET_INACTIVE);



                DAL.UpdateDelLogin(typeId);

            }

            catch (CrmCustomException)

            {

                throw;

            }

            catch (Exception ex)

            {

                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message);

            }

        }



        #region 员工待办事件类

        /// <summary>

        /// 获取员工TODO事件列表

        /// </summary>

        /// <param name="employeeID">员工id</param>

        /// <param name="PageNo">页码</param>

        /// <param name="PageSize">页记录数</param>

        /// <returns></returns>

        public ListAndTotalCount<TODOInfo> GetTODOList(string employeeID ,int PageNo,int PageSize)

        {

            List<TODOInfo> list = new List<TODOInfo>();



            DataTable dt = DAL.TodoList(employeeID, 3, PageNo, PageSize);

            if (dt != null && dt.Rows.Count > 0)

            {

                foreach (DataRow row in dt.Rows)

                {

                    TODOInfo item = new TODOInfo(row);

                    list.Add(item);

                }

            }



            // TotalCount is read from the RecordCount column of the first row. A null or empty
            // table, or one without that column, gives 0.
            return new ListAndTotalCount<TODOInfo>()

            {

                TotalCount = dt != null && dt.Rows.Count > 0 && dt.Columns.Contains("RecordCount") ? Convert.ToInt32(dt.Rows[0]["RecordCount"]) : 0,

                List=list

            };

        }



        /// <summary>

        /// 获取员工TODO事件列表

        /// </summary>

        /// <param name="employeeID">员工id</param>

        /// <returns></returns>

        public bool IsTodoList(string employeeID)

        {

            try

            {

                // Requests only page 1 with 30 rows and checks whether any row exists. The number
                // of rows is not used.
                DataTable dt = DAL.TodoList(employeeID, 3, 1, 30);

                if (dt != null && dt.Rows.Count > 0)

                    return true;

                else

                    return false;

            }

            catch (CrmCustomException) //主动抛出的异常，交给系统最上层
            {

                throw;

            }

            catch (Exception ex)  //捕捉内部异常
            {

                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message);

            }

        }

        #endregion



        /// <summary>
        /// Provides the user count that AddOperator compares with the configured PersonCount.
        /// </summary>
        public int GetUserTotal()

        {

            try

            {

                return DAL.SelectUserTotal();

            }

            catch (CrmCustomException) //主动抛出的异常，交给系统最上层
            {

                throw;

            }

            catch (Exception ex)  //捕捉内部异常
            {

                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message);

            }

        }

    }

}
