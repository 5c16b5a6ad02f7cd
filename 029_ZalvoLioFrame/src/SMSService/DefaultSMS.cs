/*
 * Implements ISMSService by forwarding each call to a new instance of the SDK web service client
 * and reading the XML string it returns. Most methods parse the reply with XElement, copy its Msg
 * attribute into Err and report success only when the Code attribute is exactly "0". No state is
 * kept between calls, so the methods can be called in any order. The SMSTelnumber overload and
 * BatSendSMS build on the string-based SendSMS, and the batch method gathers the failure messages
 * from its per-recipient sends.
 */
using System;
using System.Collections.Generic; //For List<T>
using System.Xml.Linq;
using System.Linq; //For LINQ functions like OrderBy() and Where()


namespace ZalvoLio.Frame.SMSService
{
    public class DefaultSMS : ISMSService
    {
        /// <summary>
        /// Format template with nine placeholders named after the same response attributes that
        /// GetAccountInfo reads: Code, Msg, Account, Password, Contact, Email, Company, Phone and
        /// Mobile.
        /// </summary>
        private const string ReturnStr2 = "<Response Code=\"{0}\" Msg=\"{1}\" Account=\"{2}\" Password=\"{3}\" Contact=\"{4}\" Email=\"{5}\" Company=\"{6}\" Phone=\"{7}\" Mobile=\"{8}\" />";
        #region ISMSService 成员

        /// <summary>
        /// Sends one message to one number. For example, a reply of &lt;Response Code="0" Msg="ok"
        /// /&gt; returns true with Err set to "ok", and any other Code returns false with the
        /// service's message in Err.
        /// </summary>
        public bool SendSMS(string Account, string Password, string destMobile, string msgText, out string Err)
        {
            // Gives the out parameter a value up front; it is replaced by the Msg attribute once
            // the reply has been parsed.
            Err = "";
            var ss = new ZalvoLio.Frame.DefaultSMS.SDK.SMSService();
            string rets = ss.SendMsg(Account, Password, destMobile, msgText);
            XElement xe = XElement.Parse(rets);
            Err = xe.Attribute("Msg").Value;
            return xe.Attribute("Code").Value == "0";
        }

        public bool isValid
        {
            // Always reports true, so callers that check it always treat this provider as usable.
            get { return true; }
        }
        #endregion

        #region 获取账户信息
        /// <summary>
        /// 获取账户联系信息
        /// </summary>
        /// <param name="Account">用户账号</param>
        /// <param name="Password">用户密码</param>
        public bool GetAccountInfo(string Account, string Password, out string Contact, out string Email, out string Company, out string Phone, out string Mobile, out string Err)
        {
            // Every contact out value is copied from the same reply element, whether or not Code
            // signals success.
            var ss = new ZalvoLio.Frame.DefaultSMS.SDK.SMSService();
            string rets = ss.GetSingleAccountForVB(Account, Password);
            var xe = XElement.Parse(rets);
            Err = xe.Attribute("Msg").Value;
            Contact = xe.Attribute("Contact").Value;
            Email = xe.Attribute("Email").Value;
            Company = xe.Attribute("Company").Value;
            Phone = xe.Attribute("Phone").Value;
            Mobile = xe.Attribute("Mobile").Value;
            return xe.Attribute("Code").Value == "0";
        }
        #endregion
        #region 新增用户
        /// <summary>
        /// 保存SMS用户信息
        /// </summary>
        public bool Register(string Account, string Password, string Contact, string Email, string Company, string Phone, string Mobile, out string Err)
        {
            var ss = new ZalvoLio.Frame.DefaultSMS.SDK.SMSService();
            // Passes the seven account fields in the same order as the parameters of Register.
            string rets = ss.RegisterAccount(Account, Password, Contact, Email, Company, Phone, Mobile);
            var xe = XElement.Parse(rets);
            Err = xe.Attribute("Msg").Value;
            return xe.Attribute("Code").Value == "0";
        }
        #endregion
        #region 修改用户信息
        /// <summary>
        /// 更新帐户信息
        /// </summary>
        public bool UpdateAccount(string oldAccount, string oldPassword, string Account, string Password, string Contact, string Email, string Company, string Phone, string Mobile, out string Err)
        {
            var ss = new ZalvoLio.Frame.DefaultSMS.SDK.SMSService();
            // The old account and password come first in the call, followed by the new values to
            // store.
            string rets = ss.UpdateAccount(oldAccount, oldPassword, Account, Password, Contact, Email, Company, Phone, Mobile);
            var xe = XElement.Parse(rets);
            Err = xe.Attribute("Msg").Value;
            return xe.Attribute("Code").Value == "0";
        }
        #endregion
        #region 登录验证
        /// <summary>
        /// 登录验证
        /// </summary>
        public bool VerifyAccount(string Account, string Password, out string Err)
        {
            var ss = new ZalvoLio.Frame.DefaultSMS.SDK.SMSService();
            string rets = ss.VerifyAccount(Account, Password);
            var xe = XElement.Parse(rets);
            Err = xe.Attribute("Msg").Value;
            return xe.Attribute("Code").Value == "0";
        }
        #endregion
        #region 获取剩余短信

        /// <summary>
        /// Only the Msg attribute is passed back, so any balance figure the caller receives arrives
        /// as text in Err.
        /// </summary>
        public bool GetBalance(string Account, out string Err)
        {
            var ss = new ZalvoLio.Frame.DefaultSMS.SDK.SMSService();
            string rets = ss.GetBalance(Account);
            var xe = XElement.Parse(rets);
            Err = xe.Attribute("Msg").Value;
            return xe.Attribute("Code").Value == "0";
        }

        #endregion

        #region 充值

        public bool Charge(string Account, string SN, out string Err)
        {
            var ss = new ZalvoLio.Frame.DefaultSMS.SDK.SMSService();
            // Sends the account together with the SN value to the service's Charge call.
            string rets = ss.Charge(Account, SN);
            var xe = XElement.Parse(rets);
            Err = xe.Attribute("Msg").Value;
            return xe.Attribute("Code").Value == "0";
        }

        #endregion
        #region 修改密码

        public bool UpdatePassword(string Account, string oldPassword, string newPassword, out string Err)
        {
            var ss = new ZalvoLio.Frame.DefaultSMS.SDK.SMSService();
            // Calls the SDK operation ChangePWd with the old password before the new one.
            string rets = ss.ChangePWd(Account, oldPassword, newPassword);
            var xe = XElement.Parse(rets);
            Err = xe.Attribute("Msg").Value;
            return xe.Attribute("Code").Value == "0";
        }

        #endregion
        #region 获取敏感词汇

        public string ValidateContent(string content)
        {
            var ss = new ZalvoLio.Frame.DefaultSMS.SDK.SMSService();
            // Returns the service's reply as raw text, with no parsing and no Code check, unlike
            // the other methods.
            return ss.GetAllKeywordsOfContent(content);
        }

        #endregion

        public bool SendSMS(string Account, string Password, SMSTelnumber destMobile, string msgText, out string Err, int smstype = 0)
        {
            // Sends to the phone member of destMobile through the string overload.
            return SendSMS(Account, Password, destMobile.phone, msgText, out Err);
        }

        /// <summary>
        /// 批量发送信息
        /// </summary>
        /// <param name="Account">账号</param>
        /// <param name="Password">密码</param>
        /// <param name="destMobile">收件人信息</param>
        /// <param name="msgText">内容</param>
        /// <param name="Err">返回结果</param>
        public bool BatSendSMS(string Account, string Password, List<SMSTelnumber> destMobile, string msgText, out string Err, int smstype = 0)
        {
            var errmsg = new List<string>();
            bool isok = true;
            // Recipients are sent to one after another, each through its own SendSMS call and SDK
            // client, and a failure does not stop the loop.
            destMobile.ForEach(item =>
                {
                    string err;
                    if (!SendSMS(Account, Password, item.phone, msgText, out err))
                    {
                        // Any single failure makes the whole batch report false.
                        isok = false;
                        errmsg.Add(err);
                    }
                }
               );
            // Joins the failure messages with newlines. For example, failures "A" and "B" give "A"
            // and "B" on separate lines, and when every send succeeds Err is an empty string.
            Err = string.Join(System.Environment.NewLine, errmsg);
            return isok;
        }
    }
}
