/*
 * Business layer for operator accounts that turns the integer status codes from `UserManagerDAL`
 * into `BusinessException`s with user-facing messages. It handles login name and password changes,
 * activating and freezing operators, and reading the to-do list. Activation is gated by a licensed
 * head count, read from `Configuration`, and by the current user's admin flag. Freezing is gated
 * by the admin flag and by whether the employee still has to-do items. The to-do query backs both
 * the paged list and the yes/no check that blocks freezing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Model;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Frame.Configuration;
namespace ZalvoLio.Business.SystemManage
{
    /// <summary>
    /// 操作员管理业务类
    /// </summary>
    public class UserManager:Common.CrmBllBase
    {
        /// <summary>
        /// Each manager instance gets its own data access object, created in the constructor.
        /// </summary>
        private UserManagerDAL DAL;

        /// <summary>
        /// 初始化操作员管理业务类实例
        /// </summary>
        /// <param name="m_LoginUserInfo">登录用户信息</param>
        public UserManager(LoginUserInfo m_LoginUserInfo)
            : base(m_LoginUserInfo)
        {
            DAL = new UserManagerDAL();
        }
        /// <summary>
        /// 修改登录名
        /// </summary>
        /// <param name="newLoginName">新登录名</param>
        public void UpdateLoginName(string typeid, string newLoginName)
        {
            try
            {
                int result = DAL.UpdateLoginName(typeid,newLoginName);
                // The data layer reports outcomes as codes: -1 means the login name is taken and
                // -2 means no such operator. Any other value is treated as success and raises
                // nothing.
                if (result == -1)//产生异常：该登录名已经存在
                {
                    throw new BusinessException("指定的登录名已经存在");
                }
                else if (result == -2)
                {
                    throw new BusinessException("指定的操作员不存在");
                }
            }
            catch (CrmCustomException)//捕获系统异常
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取指定操作员的密码
        /// </summary>
        public string GetUserPassword(string typeID)
        {
            try
            {
                // The value from the data layer is returned as is, with no processing in this
                // layer.
                return DAL.SelectUserPassword(typeID);
            }
            catch(CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 修改登录密码
        /// </summary>
        public void UpdateLoginPwd(string typeid, string newPassword)
        {
            try
            {
                int result =DAL.UpdateLoginPwd(typeid,newPassword);
                // Here -1 means the operator does not exist; every other code is success.
                if (result == -1)//产生异常：指定操作员不存在
                {
                    throw new BusinessException("指定的操作员不存在");
                }
            }
            catch (CrmCustomException)//捕获系统异常
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 修改密码
        /// </summary>
        /// <param name="oldPwd">旧密码</param>
        /// <param name="newPwd">新密码</param>
        public void UpdateLoginPassword(string oldPwd, string newPwd,string TypeID)
        {
            try
            {
                int result = DAL.UpdateLoginPassword(oldPwd, newPwd, TypeID);
                // Any nonzero code is reported as a wrong old password, whatever its value.
                if (result != 0)//产生异常：旧密码错误
                {

                    throw new BusinessException(
                        string.Format("{0}",
                            UILang.EmployeeManage.OLD_PASSWORD_ERROR ));
                }
            }
            catch (CrmCustomException)//捕获系统异常
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 激活操作员
        /// </summary>
        /// <param name="isOutSideOp">是否外部操作时，外部操作不检查限制数量</param>
        public void AddOperator(string typeId, string loginName, bool isOutSideOp = false)
        {
            try
            {
                //非模块化版本用户拥有者无法创建新操作员
                if ((!isOutSideOp && !PubBusiness.ProductModules.ModuleValidateManager.Instance.IsModuleableVersion) && GetUserTotal() >= Configuration.Instance.PersonCount)
                {
                    throw new BusinessException(string.Format(UILang.EmployeeManage.USEROVER_INFO,Configuration.Instance.PersonCount));
                }
                else if (!this.CurrentUserInfo.IsAdmin)
                {
                    //产生异常：当前用户不是公司管理管理员
                    throw new BusinessException(UILang.EmployeeManage.EMPLOYEE_SETTING_ISNOTADMIN);
                }
                else
                {
                    // Activation is reached only when the head count allows it (or is skipped) and
                    // the current user is an admin.
                    DAL.UpdateAddLogin(typeId, loginName);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 冻结操作员
        /// </summary>
        public void RemoveOperator(string typeId,bool validateIsTodo=true,bool isCheckAdmin=true)
        {
            try
            {
                // Callers can turn off the admin check with `isCheckAdmin`; the to-do check is
                // tested only when the admin check passes or is skipped.
                if (isCheckAdmin && !this.CurrentUserInfo.IsAdmin)
                {
                    //产生异常：当前用户不是公司管理管理员
                    throw new BusinessException(UILang.EmployeeManage.EMPLOYEE_SETTING_ISNOTADMIN);
                }
                
                else if (IsTodoList(typeId) & validateIsTodo)
                {
                    // An employee with pending to-do items cannot be frozen while `validateIsTodo`
                    // is true.
                    throw new BusinessException(UILang.EmployeeManage.NOT_SET_INACTIVE);
                }
                DAL.UpdateDelLogin(typeId);
                
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Returns one page of the employee's to-do items, using the same fixed type argument that
        /// `IsTodoList` passes.
        /// </summary>
        public ListAndTotalCount<TODOInfo> GetTODOList(string employeeID,int PageNo,int PageSize)
        {
            var list = new List<TODOInfo>();
            var DT = DAL.TodoList(employeeID,0x3,PageNo,PageSize);
            if (DT != null && DT.Rows.Count > 0)
            {
                foreach (DataRow item in DT.Rows)
                {
                    list.Add(new TODOInfo(item));
                }
            }

            return new ListAndTotalCount<TODOInfo>
            {
                TotalCount = DT != null && DT.Rows.Count > 0 && DT.Columns.Contains("RecordCount") ? Convert.ToInt32(DT.Rows[0]["RecordCount"]) : 0,
                List = list
            };
        }

        /// <summary>
        /// 是否有代办
        /// </summary>
        public bool IsTodoList(string employeeID)
        {
         
            try
            {
                // Only the first page of 30 rows is fetched, which is enough to tell whether any
                // item exists.
                var DT = DAL.TodoList(employeeID,0x3,1,30);
                return (DT != null && DT.Rows.Count > 0);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 获取已激活的操作员数量
        /// </summary>
        public int GetUserTotal()
        {
            try
            {
                // This count of active operators is what `AddOperator` compares against the
                // licensed head count.
                return DAL.SelectUserTotal();
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }


        /// <summary>
        /// 验证登录名是否重复
        /// </summary>
        public bool GetRepeatLoginName(string loginName)
        {
          
            try
            {

                // The data layer returns -1 when the login name is already in use; any other value
                // means it is free.
                if (DAL.SelectRepeatLoginName(loginName) == -1)//产生异常：登录名重名
                {
                    return true; 
                }
                return false; 
            }
            catch (CrmCustomException)//捕获系统异常
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
    }
}
