/*
 * Business layer over SalaryBillPwdDAL for salary bill passwords. Plain-text passwords are
 * encrypted with CRMBusinessUtil.Encrypt before they are stored or compared, so stored and
 * candidate values are encoded the same way. The existence check fills in the logged-in user's
 * TypeID itself. Custom exceptions are rethrown; others are logged and wrapped.
 */
using System;

using ZalvoLio.Model;
using ZalvoLio.Common;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Util;
namespace ZalvoLio.Business.OA
{
    /// <summary>
    /// 工资条密碼
    /// </summary>
    public class SalaryBillPwdManage : CrmBllBase
    {
        /// <summary>
        /// Created in the constructor and shared by every method.
        /// </summary>
        SalaryBillPwdDAL DAL;

        public SalaryBillPwdManage(ZalvoLio.Model.LoginUserInfo m_loginuserinfgo)
            : base(m_loginuserinfgo)
        {
            this.DAL = new SalaryBillPwdDAL();
        }

        /// <summary>
        /// 檢查密碼是否正确
        /// </summary>
        /// <returns></returns>
        public bool CheckPwdIsCrt(SalaryBillPwdInfo pam, string checkpwd)
        {
            try
            {
                // The candidate is encrypted the same way as on save, so the check compares
                // encrypted forms and depends on Encrypt giving the same output for the same
                // input.
                string newpwd = CRMBusinessUtil.Encrypt(checkpwd);
                return this.DAL.CheckPwd(pam, newpwd);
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
        /// 保存密碼信息
        /// </summary>
        /// <param name="pam"></param>
        public bool SavePwdInfo(SalaryBillPwdInfo pam)
        {
            try
            {
                // pam.Pwd is replaced in place, so passing the same object again would encrypt a
                // value that is already encrypted.
                pam.Pwd = CRMBusinessUtil.Encrypt(pam.Pwd);
                return this.DAL.SavePassword(pam);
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
        /// 修改密碼
        /// </summary>
        /// <param name="pam"></param>
        public bool ModifyPwd(SalaryBillPwdInfo pam)
        {
            try
            {
                // Same in-place replacement as SavePwdInfo, so after the call the caller's object
                // holds the encrypted value.
                pam.Pwd = CRMBusinessUtil.Encrypt(pam.Pwd);
                return this.DAL.UpdatePwd(pam);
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
        /// 检測密碼是否存在
        /// </summary>
        /// <returns></returns>
        public bool CheckPwdInit(SalaryBillPwdType PwdType)
        {
            try
            {
                // The employee here is always the logged-in user, while the other methods take the
                // employee from pam.
                return this.DAL.CheckInitPwd(CurrentUserInfo.TypeID, PwdType);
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
    }
}
