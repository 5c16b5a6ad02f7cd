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

                this.AccountName = reader.ReadString("AccountName");
                this.EmailAddress = reader.ReadString("EmailAddress");
                this.EmployeeTypeID = reader.ReadString("EmployeeTypeID");
                this.ID = reader.ReadInt("ID");
                this.IsDeleteServerMail = reader.ReadInt("IsDeleteServerMail");
                this.POP3Port = reader.ReadInt("POP3Port");
                this.POP3Server = reader.ReadString("POP3Server");
                this.SMTPPort = reader.ReadInt("SMTPPort");
                this.SMTPServer = reader.ReadString("SMTPServer");
                this.UserName = reader.ReadString("UserName");
                this.UserPwd = reader.ReadString("UserPwd");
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

        public string UserPwd { get; set; }
    }
}
