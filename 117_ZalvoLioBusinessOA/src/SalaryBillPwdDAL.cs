/*
 * Reads and writes rows of CRM_SalaryBillPwd, where each password is keyed by an employee TypeID
 * and a SalaryBillPwdType. Every statement is parameterized and runs as its own command, with no
 * transaction spanning calls. Passwords are stored and compared exactly as given, so callers must
 * pass values encoded the same way they were saved; SalaryBillPwdManage encrypts before calling.
 * Custom exceptions are rethrown. Database exceptions are logged as data-access errors and other
 * exceptions as unknown errors, and each is then wrapped in a ProgramException.
 */
using System;
using System.Data;
using System.Data.Common;

using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;

namespace ZalvoLio.Business.OA
{
    /// <summary>
    /// 工资条密碼  DAL层
    /// </summary>
    public class SalaryBillPwdDAL : CrmDalBase
    {
        #region 实现方法
        /// <summary>
        ///检测是否密碼
        /// </summary>
        /// <param name="employeeTypeId">用戶的TypeID</param>
        /// <returns></returns>
        public bool CheckInitPwd(string employeeTypeId, SalaryBillPwdType pwdType)
        {
            try
            {
                // The query counts rows instead of fetching one, because the method only needs to
                // know whether a password of this type exists for the employee.
                string sqlstr = @"select count(*) as rowct from CRM_SalaryBillPwd where EmployeeTypeId=@TypeId and PwdType=@pTypeID";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sqlstr))
                {
                    DbInstance.AddInParameter(cmd, "TypeId", DbType.String, employeeTypeId);
                    // The enum is sent as Int16, so its numeric value must fit a smallint column.
                    DbInstance.AddInParameter(cmd, "pTypeID", DbType.Int16, pwdType);
                    // COUNT(*) returns an int, which the cast needs; one or more matching rows,
                    // duplicates included, give true, and zero gives false.
                    return (int)DbInstance.ExecuteScalar(cmd) >= 1;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 保存新密碼
        /// </summary>
        /// <param name="pam"></param>
        /// <returns></returns>
        public bool SavePassword(SalaryBillPwdInfo pam)
        {
            try
            {
                // The insert does no existence check, so calling it for an employee and type that
                // already have a row adds a second row unless a database constraint rejects it.
                string sqlstr = @"INSERT INTO CRM_SalaryBillPwd(EmployeeTypeId,Pwd,IsInitPwd,PwdType,CreateTime,CreatorTypeId)  
                               VALUES (@EmployeeTypeId,@Pwd,@IsInitPwd,@PwdType,@CreateTime,@CreatorTypeId)";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sqlstr))
                {
                    DbInstance.AddInParameter(cmd, "EmployeeTypeId", DbType.String, pam.EmployeeTypeId);
                    DbInstance.AddInParameter(cmd, "Pwd", DbType.String, pam.Pwd);
                    DbInstance.AddInParameter(cmd, "IsInitPwd", DbType.Boolean, pam.IsInitPwd);
                    DbInstance.AddInParameter(cmd, "PwdType", DbType.Int16, pam.PwdType);
                    DbInstance.AddInParameter(cmd, "CreateTime", DbType.DateTime, pam.CreateTime);
                    DbInstance.AddInParameter(cmd, "CreatorTypeId", DbType.String, pam.CreatorTypeId);
                    // Returns true when at least one row was inserted; a failed insert shows up as
                    // an exception, not as false.
                    return DbInstance.ExecuteNonQuery(cmd) > 0;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 修改密碼
        /// </summary>
        /// <returns></returns>
        public bool UpdatePwd(SalaryBillPwdInfo pam)
        {
            try
            {
                // Every row for this employee and password type is updated, so duplicate rows all
                // get the new password; IsInitPwd is not changed.
                string sqlstr = @"update CRM_SalaryBillPwd set Pwd=@pwd ,ModifyTime=@ModifyTime ,EditorTypeId=@EditorTypeId where EmployeeTypeId=@EmployeeTypeId
                              and PwdType=@PwdType ";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sqlstr))
                {
                    DbInstance.AddInParameter(cmd, "EmployeeTypeId", DbType.String, pam.EmployeeTypeId);
                    DbInstance.AddInParameter(cmd, "EditorTypeId", DbType.String, pam.EditorTypeId);
                    DbInstance.AddInParameter(cmd, "Pwd", DbType.String, pam.Pwd);
                    DbInstance.AddInParameter(cmd, "ModifyTime", DbType.DateTime, pam.ModifyTime);
                    DbInstance.AddInParameter(cmd, "PwdType", DbType.Int16, pam.PwdType);
                    // Returns false when no row matches, meaning no password of this type was ever
                    // saved; nothing is inserted in that case.
                    return DbInstance.ExecuteNonQuery(cmd) > 0;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 検查密碼是否正确
        /// </summary>
        /// <returns></returns>
        public bool CheckPwd(SalaryBillPwdInfo pam, string psd)
        {
            try
            {
                // The comparison runs in SQL, so a match needs the stored value and psd to be
                // equal under the column's collation.
                string sqlstr = @"select count(*) from CRM_SalaryBillPwd where EmployeeTypeId=@EmployeeTypeId and Pwd=@pwd and PwdType=@PwdType ";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sqlstr))
                {
                    DbInstance.AddInParameter(cmd, "EmployeeTypeId", DbType.String, pam.EmployeeTypeId);
                    // The value compared is psd, not pam.Pwd; pam supplies only the employee and
                    // the password type.
                    DbInstance.AddInParameter(cmd, "Pwd", DbType.String, psd);
                    DbInstance.AddInParameter(cmd, "PwdType", DbType.Int16, pam.PwdType);
                    // Any matching row makes the password correct; zero rows return false and do
                    // not throw.
                    return (int)DbInstance.ExecuteScalar(cmd) > 0;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion
    }
}
