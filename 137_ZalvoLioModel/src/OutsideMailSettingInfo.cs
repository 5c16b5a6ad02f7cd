/*
 * Holds one external mail account setting: the account name and address, POP3 and SMTP servers and
 * ports, the login and separate send-authentication credentials, and the SSL, HELO and
 * default-account switches. The row constructor reads each of these by column name, and a null row
 * leaves every value at its default.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 实体信息（OutsideMailSettingInfo）
    /// </summary>
    [Serializable]
    public class OutsideMailSettingInfo
    {
        public OutsideMailSettingInfo()
        {
        }

        public OutsideMailSettingInfo(DataRow dr)
        {
            if (dr != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(dr);

                // Column names are literal strings that match the property names exactly,
                // including the spellings AuthUuserName and EnabledSMPTSL, so a rename on either
                // side breaks that field's mapping.
                this.AccountName = reader.ReadString("AccountName");
                this.EmailAddress = reader.ReadString("EmailAddress");
                this.EmployeeTypeID = reader.ReadString("EmployeeTypeID");
                // ID, IsDeleteServerMail and both ports stay nullable, so an unset port remains
                // null rather than 0.
                this.ID = reader.ReadInt("ID");
                this.IsDeleteServerMail = reader.ReadInt("IsDeleteServerMail");
                this.POP3Port = reader.ReadInt("POP3Port");
                this.POP3Server = reader.ReadString("POP3Server");
                this.SMTPPort = reader.ReadInt("SMTPPort");
                this.SMTPServer = reader.ReadString("SMTPServer");
                this.UserName = reader.ReadString("UserName");
                this.UserPwd = reader.ReadString("UserPwd");
                // Each boolean switch turns null into false. A row with no SSL value reads as SSL
                // off, and a row with no Authenticate value reads as no send authentication.
                this.EnabledPOP3SL = reader.ReadBool("EnabledPOP3SL") ?? false;
                this.EnabledSMPTSL = reader.ReadBool("EnabledSMPTSL") ?? false;
                this.Authenticate = reader.ReadBool("Authenticate") ?? false;
                this.AuthUuserName = reader.ReadString("AuthUuserName");
                this.AuthPwd = reader.ReadString("AuthPwd");
                this.IsHelo = reader.ReadBool("IsHelo") ?? false;
                this.IsDefaultMail = reader.ReadBool("IsDefaultMail") ?? false;
            }
        }

        public string AccountName { get; set; }

        public string EmailAddress { get; set; }

        public string EmployeeTypeID { get; set; }

        public int? ID { get; set; }

        public int? IsDeleteServerMail { get; set; }

        public int? POP3Port { get; set; }

        public string POP3Server { get; set; }

        public int? SMTPPort { get; set; }

        public string SMTPServer { get; set; }

        public string UserName { get; set; }

        /// <summary>
        /// UserPwd and AuthPwd hold whatever string the row or caller supplies, and this type
        /// applies no transformation to them.
        /// </summary>
        public string UserPwd { get; set; }

        /// <summary>
        /// POP3 是否使用 SSL
        /// </summary>
        public bool EnabledPOP3SL { get; set; }

        /// <summary>
        /// SMTP 是否使用 SSL
        /// </summary>
        public bool EnabledSMPTSL { get; set; }

        /// <summary>
        /// 发信是否需要身份验证（为 false 时验证用户名和密码保存为空）
        /// </summary>
        public bool Authenticate { get; set; }

        /// <summary>
        /// 身份验证用户名（为空时取登录用户名）
        /// </summary>
        public string AuthUuserName { get; set; }

        /// <summary>
        /// 身份验证密码
        /// </summary>
        public string AuthPwd { get; set; }

        /// <summary>
        /// 发信时是否用 HELO 问候
        /// </summary>
        public bool IsHelo { get; set; }

        /// <summary>
        /// 是否默认邮箱（CRM_ExMailSetting.IsDefaultMail）
        /// </summary>
        public bool IsDefaultMail { get; set; }
    }
}
