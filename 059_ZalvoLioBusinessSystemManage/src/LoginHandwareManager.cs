/*
 * Records and looks up the login hardware bound to a user, passing storage to one
 * LoginHandwareManagerDAL that the constructor creates and both methods reuse. CrmCustomException
 * passes through, and any other exception is logged as an unknown error and replaced by a
 * ProgramException with code -1.
 */
using ZalvoLio.Model;
using System;
using System.Data;

namespace ZalvoLio.Business.SystemManage
{
    public class LoginHandwareManager:ZalvoLio.Common.CrmBllBase
    {
        private LoginHandwareManagerDAL DAL;
        public LoginHandwareManager(ZalvoLio.Model.LoginUserInfo m_loginuserinfo)
            : base(m_loginuserinfo)
        {
            this.DAL = new LoginHandwareManagerDAL();
        }

        public void Add(LoginHandwareInfo loginHandware)
        {
            try
            {
                DAL.Insert(loginHandware);
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException exp1)
            {

                throw exp1;
            }
            catch (Exception exp)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, exp));
                throw new ZalvoLio.Common.Exception.ProgramException(exp.Message, null, -1);
            }
        }


        /// <summary>
        /// 根据用户id获得对应的硬件
        /// </summary>
        /// <param name="userTypeId"></param>
        public LoginHandwareInfo GetDetailByUser(string userTypeId)
        {
            try
            {
                DataTable dt=DAL.SelectLoginHandwareDetial(userTypeId);
                if (dt.Rows.Count > 0)
                {
                    return new LoginHandwareInfo(dt.Rows[0]);
                }
                // When no row is stored, the method still returns an object, with HardwareType
                // LoginStyle.NULL and an empty HardwareId, so callers check HardwareType and never
                // receive null.
                return new LoginHandwareInfo()
                {
                   UserTypeId=userTypeId,
                   HardwareType=LoginStyle.NULL,
                   HardwareId=string.Empty
                };
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException exp1)
            {

                throw exp1;
            }
            catch (Exception exp)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, exp));
                throw new ZalvoLio.Common.Exception.ProgramException(exp.Message, null, -1);
            }
        }
    }
}
