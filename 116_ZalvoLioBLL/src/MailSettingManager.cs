/*
 * Business logic for outside mail account settings: validates and saves new or edited settings,
 * deletes by ID, marks one as default, and reads one setting or the current user's list. Add and
 * Edit run the same checks in the same order, a non-blank account name, a unique account name,
 * then a unique email address only when one is given, before any write happens. Each operation
 * creates its own MailsettingManagerDAL instead of sharing one. The uniqueness checks read a count
 * from the DAL, where any value above zero counts as a clash; Add passes a null ID and Edit passes
 * the setting's own ID.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.DAL;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Model;

namespace ZalvoLio.BLL
{
    public class MailSettingManager : CrmBllBase
    {
        /// <summary>
        /// 创建外部邮箱设置
        /// </summary>
        /// <param name="config"></param>
        public void Add(OutsideMailSettingInfo config)
        {
            // Blank or whitespace names fail here first, before any database lookup is made.
            if (string.IsNullOrWhiteSpace(config.AccountName))
            {
                throw new BusinessException(UILang.Mail.MailSetting_AccountName_IsEmpty);
            }
            if (NameIsExist(config.AccountName, null))
            {
                throw new BusinessException(UILang.Mail.MailSetting_AccountName_IsUsed);
            }
            // Email is optional: a blank address skips the uniqueness check and goes to the insert
            // as given.
            if (!string.IsNullOrWhiteSpace(config.EmailAddress))
            {
                if (MailIsExist(config.EmailAddress, null))
                {
                    throw new BusinessException(UILang.Mail.MailSetting_EmailAddress_IsUsed);
                }
            }
            MailsettingManagerDAL dal = new MailsettingManagerDAL();
            dal.InsertMailsetting(config);
        }

        /// <summary>
        /// 编辑外部邮箱
        /// </summary>
        /// <param name="config"></param>
        public void Edit(OutsideMailSettingInfo config)
        {
            if (string.IsNullOrWhiteSpace(config.AccountName))
            {
                throw new BusinessException(UILang.Mail.MailSetting_AccountName_IsEmpty);
            }
            // Unlike Add, the setting's own ID is passed to both duplicate checks.
            if (NameIsExist(config.AccountName, config.ID))
            {
                throw new BusinessException(UILang.Mail.MailSetting_AccountName_IsUsed);
            }
            if (!string.IsNullOrWhiteSpace(config.EmailAddress))
            {
                if (MailIsExist(config.EmailAddress, config.ID))
                {
                    throw new BusinessException(UILang.Mail.MailSetting_EmailAddress_IsUsed);
                }
            }
            MailsettingManagerDAL dal = new MailsettingManagerDAL();
            dal.UpdateMailSetting(config);
        }

        /// <summary>
        /// 删除邮件设置
        /// </summary>
        /// <param name="idLst"></param>
        public void Remove(List< int> idLst)
        {
            // An empty list returns without creating a DAL or touching the database.
            if (idLst.Count>0)
            {
                MailsettingManagerDAL dal = new MailsettingManagerDAL();
                dal.DeleleMailSetting(idLst);
            }
        }

        /// <summary>
        /// 设为默认邮箱
        /// </summary>
        /// <param name="id"></param>
        public void SetDefaultMail(int id)
        {
            // No checks are made here; the ID goes straight to the DAL.
            MailsettingManagerDAL dal = new MailsettingManagerDAL();
            dal.UpdateMailSettingDefaultMail(id);
        }

        /// <summary>
        /// 根据ID获取邮箱设置详细
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public OutsideMailSettingInfo GetItemInfo(int id)
        {
            MailsettingManagerDAL dal = new MailsettingManagerDAL();
            DataTable dt = dal.SelectMailSettingInfo(id);
            // The not-found check sits outside the try block, so this BusinessException reaches
            // the caller without being logged; only the first row is used even if more are
            // returned.
            if (dt.Rows.Count == 0)
            {
                throw new BusinessException(UILang.Mail.MailSettingInfo_NotFound);
            }
            try
            {
                // Only building the model from the row is guarded; a failure in
                // SelectMailSettingInfo above is not logged or wrapped here.
                return new OutsideMailSettingInfo(dt.Rows[0]);
            }
            catch (CrmCustomException error)
            {
                throw error;
            }
            catch (Exception error)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, error));
                throw new ProgramException(error.Message);
            }
        }

        /// <summary>
        /// 获取当前登陆人邮箱设置列表
        /// </summary>
        /// <returns></returns>
        public List<OutsideMailSettingInfo> GetList(string keywords)
        {
            List<OutsideMailSettingInfo> configList = new List<OutsideMailSettingInfo>();
            // The list is limited to the signed-in user by passing CurrentUserInfo.TypeID along
            // with the keywords.
            string typeId = base.CurrentUserInfo.TypeID;
            MailsettingManagerDAL dal = new MailsettingManagerDAL();
            DataTable dt = dal.SelectMailSetingInfoList(keywords,typeId);
            try
            {
                // A conversion error on any row aborts the whole list: a custom exception is
                // rethrown, anything else is logged and wrapped as ProgramException.
                foreach (DataRow dr in dt.Rows)
                {
                    configList.Add(new OutsideMailSettingInfo(dr));
                }
            }
            catch (CrmCustomException error)
            {
                throw error;
            }
            catch (Exception error)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, error));
                throw new ProgramException(error.Message);
            }
            return configList;
        }

        #region 判断

        /// <summary>
        /// 判断是否存在相同的邮箱
        /// </summary>
        /// <param name="mailaddress">邮箱地址</param>
        /// <param name="oldID">原ID</param>
        /// <returns></returns>
        private bool MailIsExist(string mailaddress, int? oldID)
        {
            // Any positive count from the DAL means the address is already in use, so a count of 1
            // returns true.
            return new MailsettingManagerDAL().MailIsExist(mailaddress, oldID) > 0;
        }

        /// <summary>
        /// 判断是否存在相同的邮箱地址名称
        /// </summary>
        /// <param name="name"></param>
        /// <param name="oldID"></param>
        /// <returns></returns>
        private bool NameIsExist(string name, int? oldID)
        {
            // As with the address check, a count of 1 or more means the account name is taken.
            return new MailsettingManagerDAL().NameExist(name, oldID) > 0;
        }
        #endregion
    }
}
