/*
 * Validates and normalizes outside mail account settings before handing them to
 * MailsettingManagerDAL, and turns the rows it returns into OutsideMailSettingInfo objects. Add
 * and Edit run the same checks in the same order. First the account name must be non-blank and
 * unused by another setting, then a given email address must be unused. Last, the authentication
 * fields are filled in or cleared. Each call creates a new DAL instance; the only state is the
 * LoginUserInfo passed to the base class, whose TypeID scopes GetList.
 */
using System;
using System.Collections.Generic;
using System.Data;

using ZalvoLio.Common;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Exception;
using ZalvoLio.PubBusiness.CommonBusiness;
using ZalvoLio.PubBusiness.RightManage;
using ZalvoLio.Model;

namespace ZalvoLio.PubBusiness.Email
{
    public class MailSettingManager : CrmBllBase
    {
        #region 构造函数
        public MailSettingManager(LoginUserInfo user)
            : base(user)
        {
        }

        #endregion

        #region 添加
        /// <summary>
        /// 添加一个邮箱设置
        /// </summary>
        /// <param name="config"></param>
        public void Add(OutsideMailSettingInfo config)
        {
            if (string.IsNullOrWhiteSpace(config.AccountName))
            {
                throw new BusinessException(UILang.Mail.MailSetting_AccountName_IsEmpty);
            }

            // Passing null as the ID checks against all settings, since a new record has none to
            // exclude; Edit passes config.ID so the record does not collide with itself.
            if (NameIsExist(config.AccountName, null))
            {
                throw new BusinessException(UILang.Mail.MailSetting_AccountName_IsUsed);
            }

            // A blank email address skips the uniqueness check, so several settings may have no
            // address.
            if (!string.IsNullOrWhiteSpace(config.EmailAddress))
            {
                if (MailIsExist(config.EmailAddress, null))
                {
                    throw new BusinessException(UILang.Mail.MailSetting_EmailAddress_IsUsed);
                }
            }

            // With authentication on, a blank auth user name takes both the sender's UserName and
            // UserPwd. The next check covers an auth name entered equal to UserName with a blank
            // password, which then takes UserPwd. With authentication off, both auth fields are
            // stored as empty strings.
            if (config.Authenticate)//邮箱验证
            {
                if (string.IsNullOrWhiteSpace(config.AuthUuserName))
                {
                    config.AuthUuserName = config.UserName;
                    config.AuthPwd = config.UserPwd;
                }

                //验证用户名和发件箱邮箱一致的情况
                if (string.IsNullOrWhiteSpace(config.AuthPwd) && config.AuthUuserName == config.UserName)
                {
                    config.AuthPwd = config.UserPwd;
                }
            }
            else
            {
                config.AuthUuserName = string.Empty;
                config.AuthPwd = string.Empty;
            }

            new MailsettingManagerDAL().InsertMailsetting(config);
        }

        #endregion

        #region 编辑
        /// <summary>
        /// 编辑一个邮箱设置
        /// </summary>
        /// <param name="config">实体</param>
        public void Edit(OutsideMailSettingInfo config)
        {
            if (string.IsNullOrWhiteSpace(config.AccountName))
            {
                throw new BusinessException(UILang.Mail.MailSetting_AccountName_IsEmpty);
            }

            if (NameIsExist(config.AccountName, config.ID))
            {
                throw new BusinessException(UILang.Mail.MailSetting_AccountName_IsUsed);
            }

            if (!string.IsNullOrWhiteSpace(config.EmailAddress)
                && MailIsExist(config.EmailAddress, config.ID))
            {
                throw new BusinessException(UILang.Mail.MailSetting_EmailAddress_IsUsed);
            }

            if (config.Authenticate)//邮箱验证
            {
                if (string.IsNullOrWhiteSpace(config.AuthUuserName))
                {
                    config.AuthUuserName = config.UserName;
                    config.AuthPwd = config.UserPwd;
                }

                //验证用户名和发件箱邮箱一致的情况
                if (string.IsNullOrWhiteSpace(config.AuthPwd) && config.AuthUuserName == config.UserName)
                {
                    config.AuthPwd = config.UserPwd;
                }
            }
            else
            {
                config.AuthUuserName = string.Empty;
                config.AuthPwd = string.Empty;
            }

            new MailsettingManagerDAL().UpdateMailSetting(config);
        }

        #endregion

        #region 删除
        /// <summary>
        /// 删除指定的邮箱设置
        /// </summary>
        /// <param name="idLst">邮箱设置ID列表</param>
        public void Remove(List<int> idLst)
        {
            // An empty list returns without reaching the database.
            if (idLst.Count > 0)
            {
                new MailsettingManagerDAL().DeleleMailSetting(idLst);
            }
        }

        #endregion

        #region 设置默认客户端

        public void SetDefaultMail(int id)
        {
            new MailsettingManagerDAL().UpdateMailSettingDefaultMail(id);
        }
        #endregion

        #region 获取列表
        /// <summary>
        /// 获取邮箱设置实体
        /// </summary>
        /// <param name="id">邮箱设置ID</param>
        /// <returns></returns>
        public OutsideMailSettingInfo GetItemInfo(int id)
        {
            DataTable dataTable = new MailsettingManagerDAL().SelectMailSettingInfo(id);
            // A missing ID is reported as a BusinessException before any conversion, so only
            // errors from building the object reach the catch below.
            if (dataTable.Rows.Count == 0)
            {
                throw new BusinessException(UILang.Mail.MailSettingInfo_NotFound);
            }
            try
            {
                return new OutsideMailSettingInfo(dataTable.Rows[0]);
            }
            catch (CrmCustomException ce)
            {
                throw ce;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取邮箱信息列表
        /// </summary>
        public List<OutsideMailSettingInfo> GetList(string keywords)
        {
            List<OutsideMailSettingInfo> mailSettingInfos = new List<OutsideMailSettingInfo>();
            // Settings are fetched for the given keywords and the current user's TypeID, so each
            // user sees only the rows the DAL returns for that ID.
            DataTable dataTable = new MailsettingManagerDAL().SelectMailSetingInfoList(keywords, CurrentUserInfo.TypeID);

            try
            {
                foreach (DataRow row in dataTable.Rows)
                {
                    // A row that fails to convert aborts the whole list with an exception rather
                    // than being skipped.
                    mailSettingInfos.Add(new OutsideMailSettingInfo(row));
                }
            }
            catch (CrmCustomException ce)
            {
                throw ce;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }

            return mailSettingInfos;
        }
        #endregion

        /// <summary>
        /// 判断该邮箱地址是否已存在
        /// </summary>
        private bool MailIsExist(string mailaddress, int? oldID)
        {
            // The DAL result is treated as a count; any value above zero means another setting
            // already uses the address.
            return new MailsettingManagerDAL().MailIsExist(mailaddress, oldID) > 0;
        }

        /// <summary>
        /// 判断名称是否已经存在
        /// </summary>
        private bool NameIsExist(string name, int? oldID)
        {
            return new MailsettingManagerDAL().NameExist(name, oldID) > 0;
        }
    }
}
