/*
 * Business layer for mail signatures tied to a mailbox account: each public method creates a
 * MailSignManagerDAL, calls one or two of its queries, and turns any returned DataRows into
 * MailSign objects. Add and Edit first ask the data layer whether another signature under the same
 * mailbox already has the name, and stop with a BusinessException if so. Every method shares one
 * error pattern: a CrmCustomException passes through untouched, and any other exception is logged
 * with the unknown-error text and rethrown as a ProgramException holding only the original
 * message.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Model;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common;
using ZalvoLio.Common.Resources;
using ZalvoLio.PubBusiness.CommonBusiness;

namespace ZalvoLio.PubBusiness.Email
{
    public class MailSignManager : CrmBllBase
    {
        public MailSignManager(LoginUserInfo m_LoginUserInfo) : base(m_LoginUserInfo)
        { 
        }

        /// <summary>
        /// 根据邮箱Id查找签名
        /// </summary>
        /// <param name="emailSettingId">邮箱账号表的主键</param>
        /// <returns></returns>
        public List<MailSign> GetListByEmailSettingId(int emailSettingId)
        {
            List<MailSign> list = new List<MailSign>();

            // The data call sits outside the try, so its failures arrive already wrapped by the
            // data layer rather than through this method's catch; rows come ordered with the
            // default signature first.
            DataTable dt = new MailSignManagerDAL().SelectByEmailSettingId(emailSettingId);
            try
            {
                foreach (DataRow row in dt.Rows)
                {
                    list.Add(new MailSign(row));
                }
            }
            catch (CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            return list;
        }
        /// <summary>
        /// 获取邮件签名
        /// </summary>
        /// <param name="Id">邮件签名ID</param>
        /// <returns>签名对象</returns>
        public MailSign GetEmailSign(int Id)
        {
            // Starts from an empty MailSign so an Id with no row yields a blank object, never
            // null; callers must check its fields rather than test for null.
            MailSign ms = new MailSign();
            DataTable dt = new MailSignManagerDAL().SelectSignName(Id);
            try
            {
                if (dt != null && dt.Rows.Count > 0)
                {
                    // Only the first row is used; the query filters on the primary key, so at most
                    // one row is expected.
                    ms = new MailSign(dt.Rows[0]);
                }

                return ms;
            }
            catch (CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 添加签名
        /// </summary>
        /// <param name="o">签名实体</param>
        public void Add(MailSign o)
        {
            try
            {
                MailSignManagerDAL mailManagerDAL = new MailSignManagerDAL();
                // EmailSettingId.Value throws InvalidOperationException when it is unset, which
                // the general catch logs and rewraps. No signId is passed, so the check uses its
                // default 0 and excludes only a row whose ID is 0.
                if (mailManagerDAL.SelectSignNameExist(o.Name, o.EmailSettingId.Value))
                {
                    throw new BusinessException(@"签名已存在。");
                }
                mailManagerDAL.InsertSignName(o);
            }
            catch (CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 编辑签名
        /// </summary>
        /// <param name="o">签名实体</param>
        public void Edit(MailSign o)
        {
            try
            {
                MailSignManagerDAL mailMgrDAL = new MailSignManagerDAL();
                // Passing the signature's own ID excludes the row being edited, so saving it with
                // an unchanged name is not reported as a duplicate; ID.Value throws when ID is
                // unset.
                if (mailMgrDAL.SelectSignNameExist(o.Name, o.EmailSettingId.Value, o.ID.Value))
                {
                    throw new BusinessException(@"签名已存在。");
                }
                // The update changes name and content only; the default flag is changed through
                // UpdateDefault.
                new MailSignManagerDAL().UpdateSignName(o);
            }
            catch (CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 默认签名设置
        /// </summary>
        /// <param name="mialId">邮箱账号ID</param>
        /// <param name="id">签名ID</param>
        public void UpdateDefault(int mialId, int id)
        {
            try
            {
                // Clears the default flag on every signature of the mailbox, then sets it on the
                // given signature.
                new MailSignManagerDAL().UpdateDeFault(mialId, id);
            }
            catch (CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 删除签名
        /// </summary>
        /// <param name="mailId">邮箱账号ID</param>
        /// <param name="id">签名ID</param>
        public void Remove(int mailId, int id)
        {
            try
            {
                // Both ids must match the same row; a signature id that belongs to another mailbox
                // deletes nothing and raises no error.
                new MailSignManagerDAL().DeleteSignName(mailId, id);
            }
            catch (CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
    }
}
