/*
 * Handles SMS work in two groups. The first covers local records: filling placeholders, and
 * listing, reading and deleting sent and group messages. The second covers calls to a remote SMS
 * service resolved from the Ninject kernel, for sending, charging and account upkeep. Send ties
 * the two together: it checks the daily quota and SmsConfigInfo, calls ConvertToSmsFormat to fill
 * placeholders in place, sends each message through the service and stores only the sent ones via
 * SmsManagerDAL. Most remote calls refuse when SMS is disabled, and service failures become a
 * BusinessException with the service's message.
 */
using System;
using System.Data;
using System.Collections.Generic;
using ZalvoLio.DAL;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Frame.SMSService;
using ZalvoLio.Frame.Configuration;
using Ninject;
using ListItem = ZalvoLio.Common.Model.ListItem;

namespace ZalvoLio.BLL
{
    /// <summary>
    /// 短信默认处理类
    /// </summary>
    public class SmsDefaultManager : CrmBllBase
    {
        #region 发送短信相关

        /// <summary>
        /// 转化成短信格式
        /// </summary>
        /// <param name="lst"></param>
        /// <returns></returns>
        public List<SmsInfo> ConvertToSmsFormat(List<SmsInfo> lst)
        {
            try
            {
                // An empty list is returned as is. For a non-empty list, the same SmsInfo objects
                // are edited in place and the same list is returned, so callers see the changes
                // through their own references.
                if (lst.Count > 0)
                {
                    //联系人性别
                    string SexName = "";
                    //客户名称
                    string ObjectName = "";
                    // dt, SexName and ObjectName are shared across the loop and reset before each
                    // lookup, so a contact whose lookup finds no row gets an empty gender and
                    // company.
                    DataTable dt = null;
                    // One SmsGroupManagerDAL serves every linkman lookup in the loop.
                    SmsGroupManagerDAL Manager = new SmsGroupManagerDAL();

                    foreach (SmsInfo s in lst)
                    {
                        //只有收信人类型为联系人时才转换短信格式
                        if (s.RecevierType == SMSRecevierType.LinkMan && !string.IsNullOrEmpty(s.Content))
                        {
                            //将$联系人名称$替换为联系人名称
                            if (s.Content.LastIndexOf("$联系人名称$") != -1)
                            {
                                // Replace swaps every occurrence, and LastIndexOf above only tests
                                // for presence. Example: "$联系人名称$您好，$联系人名称$" with ReceiverName
                                // "张三" becomes "张三您好，张三".
                                s.Content = s.Content.Replace("$联系人名称$", s.ReceiverName);
                            }

                            // The linkman row is fetched only when a gender or company placeholder
                            // is present, so a text that uses just the name costs no query.
                            // Example: "$客户名称$的$联系人名称$" triggers one SelectLinkMan call by
                            // ReceiverID.
                            if (s.Content.LastIndexOf("$联系人性别$") != -1 ||
                                s.Content.LastIndexOf("$客户名称$") != -1)
                            {
                                SexName = "";
                                ObjectName = "";
                                dt = Manager.SelectLinkMan(s.ReceiverID);
                                if (dt != null && dt.Rows.Count > 0)
                                {
                                    // Only the first returned row is used, and its InterunitName
                                    // fills $客户名称$.
                                    ObjectName = dt.Rows[0]["InterunitName"].ToString();
                                    // Only the exact text "Male" gives 男. Any other value gives 女,
                                    // including an empty column, because DBNull.ToString returns
                                    // an empty string.
                                    if (dt.Rows[0]["sex"].ToString() == "Male")
                                    {
                                        SexName = "男";
                                    }
                                    else
                                    {
                                        SexName = "女";
                                    }
                                }
                            }
                            //将$联系人性别$替换为联系人性别
                            if (s.Content.LastIndexOf("$联系人性别$") != -1)
                            {
                                s.Content = s.Content.Replace("$联系人性别$", SexName);
                            }
                            //将$客户名称$替换为公司名称
                            if (s.Content.LastIndexOf("$客户名称$") != -1)
                            {
                                s.Content = s.Content.Replace("$客户名称$", ObjectName);
                            }
                        }
                        // This strip runs for every message, including non-linkman receivers and
                        // linkman texts that were already filled, so any leftover placeholder
                        // becomes empty text. Example: an employee message "$联系人名称$好" ends as "好".
                        s.Content = s.Content.Replace("$客户名称$", "")
                                              .Replace("$联系人性别$", "")
                                              .Replace("$联系人名称$", "");
                    }
                }

                return lst;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception E)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, E));
                throw new ProgramException(E.Message);
            }
        }

        /// <summary>
        /// 删除短信发送记录
        /// </summary>
        public void RemoveSmsSendRecord(List<int> lstId)
        {
            try
            {
                // An empty id list skips the DAL call entirely.
                if (lstId.Count > 0)
                {
                    new SmsManagerDAL().DeleteSms(lstId);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception E)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, E));
                throw new ProgramException(E.Message);
            }
        }

        /// <summary>
        /// 根据条件获取短信发送记录信息
        /// </summary>
        /// <param name="filter">查询条件</param>
        /// <returns>短信发送记录集合</returns>
        public List<SmsInfo> Getlist(SmsFilter filter)
        {
            List<SmsInfo> lst = new List<SmsInfo>();
            // This query runs before the try block, so a failure in SelectSmsInfoList reaches the
            // caller as thrown, without the log line or the ProgramException wrapping.
            DataTable dt = new SmsManagerDAL().SelectSmsInfoList(filter);
            try
            {
                foreach (DataRow dr in dt.Rows)
                {
                    SmsInfo info = new SmsInfo(dr);
                    // Names are looked up only when ReceiverID is set; otherwise ReceiverName
                    // keeps whatever SmsInfo took from the row.
                    if (!string.IsNullOrWhiteSpace(info.ReceiverID))
                    {
                        if (info.RecevierType == SMSRecevierType.LinkMan)
                        {
                            // This is one linkman query per record; when it returns no row, the
                            // name that SmsInfo read is kept.
                            DataTable dtLinkManInfo = new LinkManManageDAL().SelectLinkManInfo(info.ReceiverID);
                            if (dtLinkManInfo != null && dtLinkManInfo.Rows.Count > 0)
                            {
                                info.ReceiverName = new LinkManInfo(dtLinkManInfo.Rows[0]).Name;
                            }
                        }
                        else if (info.RecevierType == SMSRecevierType.Employee)
                        {
                            // The name is first set from EmployeeManager and then replaced by the
                            // first row of SelectEmployees when that query returns one, so the DAL
                            // row wins whenever both give a name.
                            info.ReceiverName = new EmployeeManager().GetEmployeeInfoByTypeId(info.ReceiverID).Name;
                            DataTable dtEmployee = new EmployeeManagerDAL().SelectEmployees(new String[] { info.ReceiverID });
                            if (dtEmployee != null && dtEmployee.Rows.Count > 0)
                            {
                                info.ReceiverName = new EmployeeInfo(dtEmployee.Rows[0]).Name;
                            }
                        }
                    }
                    lst.Add(info);
                }
            }
            catch (CrmCustomException E)
            {
                throw E;
            }
            catch (Exception E)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, E));
                throw new ProgramException(E.Message);
            }
            return lst;
        }

        /// <summary>
        /// 获取短信内容详细信息
        /// </summary>
        /// <param name="id">短信内容ID</param>
        /// <returns>查询详细返回字符串</returns>
        public SmsInfo GetSmsInfo(int id)
        {
            try
            {
                DataTable dt = new SmsManagerDAL().SelectSmsInfo(id);
                // An id with no row yields a freshly constructed SmsInfo instead of null, so
                // callers always get an object.
                SmsInfo info = new SmsInfo();
                if (dt != null && dt.Rows.Count > 0)
                {
                    info = new SmsInfo(dt.Rows[0]);
                }
                return info;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception E)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, E));
                throw new ProgramException(E.Message);
            }
        }

        /// <summary>
        ///通过客户职能ID得到群发短信记录
        /// </summary>
        /// <param name="coTypeID">客户职能ID</param>
        /// <returns>群发短信记录</returns>
        public DataTable GetCoSmsList(string coTypeID)
        {
            try
            {
                // The DataTable comes straight from the DAL, with no mapping to model objects.
                return new SmsManagerDAL().SelectCoSmsList(coTypeID);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception E)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, E));
                throw new ProgramException(E.Message);
            }
        }

        /// <summary>
        /// 删除群发短信
        /// </summary>
        /// <param name="ids">id集合字符串以|分割</param>
        public void RemoveCoSms(string ids)
        {
            try
            {
                // The id string is neither split nor checked here; the DAL receives it whole.
                new SmsManagerDAL().DeleteCoSms(ids);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception E)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, E));
                throw new ProgramException(E.Message);
            }
        }

        /// <summary>
        /// 发送短信. The list must not be empty and may not exceed the sender's remaining count for
        /// today; the SMS service must be enabled with an account set. Messages whose text holds a
        /// placeholder are filled in first. Each message goes out on its own; the ones sent are
        /// written to the send record, and the ones that failed come back as (mobile, reason).
        /// </summary>
        public List<ListItem> Send(List<SmsInfo> sms)
        {
            try
            {
                // A null or empty list is refused before any quota or config lookup.
                if (sms == null || sms.Count == 0)
                {
                    throw new BusinessException(SMS.SENDSMS_MobileNum_Empty);
                }
                SmsManagerDAL dal = new SmsManagerDAL();
                // The remaining count is read for the current user's TypeID, and a count equal to
                // it passes. Example: with a balance of 5, sending 5 messages is allowed, while 6
                // fails with SENDSMS_CountLimit formatted with 5.
                int balance = dal.SelectResidueSmsCountToday(this.CurrentUserInfo.TypeID);
                if (sms.Count > balance)
                {
                    throw new BusinessException(string.Format(SMS.SENDSMS_CountLimit, balance));
                }
                // The quota is checked before the config, so an over-quota send reports the limit
                // even when SMS is disabled.
                SmsConfigInfo config = ConfigBuilder.Create<SmsConfigInfo>(true);
                if (!config.SmsEnabled)
                {
                    throw new BusinessException(SMS.SMSServiceIsDisabled);
                }
                if (string.IsNullOrWhiteSpace(config.MobileUserName))
                {
                    throw new BusinessException(SMS.SMSACCOUNT_ISEMPTY);
                }

                // The return value is ignored because ConvertToSmsFormat edits the same SmsInfo
                // objects. The loop below therefore sends the filled text, and the caller's list
                // holds it too.
                ConvertToSmsFormat(sms);
                ISMSService provider = GetSmsServiceProvider();
                List<SmsInfo> sent = new List<SmsInfo>();
                List<ListItem> failed = new List<ListItem>();
                foreach (SmsInfo o in sms)
                {
                    string retMsg;
                    // Every send uses the configured account and password. retMsg holds the
                    // service's text and is kept only when the send fails.
                    if (provider.SendSMS(config.MobileUserName, config.MobileUserPassword, o.ReceiverMobile, o.Content, out retMsg))
                    {
                        sent.Add(o);
                    }
                    else
                    {
                        // A blank mobile is reported under the label "(空号码)", so the failure entry
                        // still has a visible key.
                        failed.Add(new ListItem(string.IsNullOrWhiteSpace(o.ReceiverMobile) ? "(空号码)" : o.ReceiverMobile, retMsg));
                    }
                }
                // Records are written in one InsertSms call after the loop and skipped when
                // nothing went out. If that call throws, the messages have already been sent.
                if (sent.Count > 0)
                {
                    dal.InsertSms(sent);
                }
                // An empty list means the service accepted every message.
                return failed;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception E)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, E));
                throw new ProgramException(E.Message);
            }
        }
        #endregion

        #region 远程服务器相关
        /// <summary>
        /// 获取短信服务对象
        /// </summary>
        private ISMSService GetSmsServiceProvider()
        {
            try
            {
                // The service is resolved from the kernel on every call, so each public remote
                // method does its own lookup.
                return Frame.Configuration.Configuration.Instance.ZalvoLioService.Kernel.Get<ISMSService>();
            }
            catch (Exception e)
            {
                // Any resolution failure becomes a BusinessException whose text is
                // SMSServiceLoadFailed followed by the original message. It is logged before it is
                // thrown.
                BusinessException be =
                    new BusinessException(SMS.SMSServiceLoadFailed + e.Message);
                Logger.Write(be);
                throw be;
            }

        }

        /// <summary>
        /// Sends a recharge request with the given SN for the configured account. It returns
        /// nothing on success and throws on a false result.
        /// </summary>
        public void Charge(string SN)
        {
            try
            {
                // Only SmsEnabled is checked here; the configured account name goes out with SN,
                // and the password is not used.
                SmsConfigInfo info = ConfigBuilder.Create<SmsConfigInfo>(true);
                if (info.SmsEnabled == false)
                {
                    throw new BusinessException(SMS.SMSServiceIsDisabled);
                }
                string Message;
                ISMSService sms = GetSmsServiceProvider();
                //发送充值请求
                if (!sms.Charge(info.MobileUserName, SN, out Message))
                {
                    // The service's Message becomes the exception text, so the provider's own
                    // wording is shown.
                    throw new BusinessException(Message);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception E)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, E));
                throw new ProgramException(E.Message);
            }
        }

        #region 帐户信息
        /// <summary>
        /// 注册短信账户
        /// </summary>
        public void Register(SmsAccountInfo o)
        {
            try
            {
                string Message;
                // Registration reads no SmsConfigInfo, so it runs even when SMS is disabled; every
                // account field comes from the passed SmsAccountInfo.
                ISMSService sms = GetSmsServiceProvider();
                //发送注册请求
                if (!sms.Register(o.Account, o.Password, 
                    o.Contact, o.Email, o.CompanyName, o.CompanyPhone, 
                    o.Mobile, out Message))
                {

                    throw new BusinessException(Message);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception E)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, E));
                throw new ProgramException(E.Message);
            }
        }

        /// <summary>
        /// 获取帐户信息
        /// </summary>
        public SmsAccountInfo GetSmsAccountInfo(string Account, string Pwd)
        {
            try
            {
                // Nothing is sent to the service while SmsEnabled is false.
                SmsConfigInfo info = ConfigBuilder.Create<SmsConfigInfo>(true);
                if (info.SmsEnabled == false)
                {
                    throw new BusinessException(SMS.SMSServiceIsDisabled);
                }
                string Contact;
                string Email;
                string CompanyName;
                string CompanyPhone;
                string Mobile;
                string Message;
                // The account and password passed in are used for this request, not the configured
                // ones.
                ISMSService sms = GetSmsServiceProvider();
                //发送获取帐户信息请求
                if (!sms.GetAccountInfo(Account, Pwd, 
                    out Contact, out Email, 
                    out CompanyName, out CompanyPhone, 
                    out Mobile, out Message))
                {
                    throw new BusinessException(Message);
                }

                // Only the five fields returned by the service are filled; Account and Password
                // are not set here.
                return new SmsAccountInfo()
                {
                    Contact = Contact,
                    Email = Email,
                    CompanyName = CompanyName,
                    CompanyPhone = CompanyPhone,
                    Mobile = Mobile
                };
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception E)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, E));
                throw new ProgramException(E.Message);
            }
        }

        /// <summary>
        /// 获取余额
        /// </summary>
        public int GetBalance()
        {
            try
            {
                string Message;
                SmsConfigInfo info = ConfigBuilder.Create<SmsConfigInfo>(true);
                if (info.SmsEnabled == false)
                {
                    throw new BusinessException(SMS.SMSServiceIsDisabled);
                }

                // Only a null or empty account name is refused here.
                if (string.IsNullOrEmpty(info.MobileUserName))
                {
                    throw new BusinessException(SMS.SMSACCOUNT_ISEMPTY);
                }
                ISMSService sms = GetSmsServiceProvider();
                if (!sms.GetBalance(info.MobileUserName, out Message))
                {
                    throw new BusinessException(Message);
                }

                // On success the balance arrives as the Message text and is parsed here. Text that
                // is not an integer raises FormatException, which the catch below logs and wraps
                // as ProgramException.
                return Convert.ToInt32(Message);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception E)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, E));
                throw new ProgramException(E.Message);
            }
        }

        /// <summary>
        /// 校验帐户名和密码是否合法性
        /// </summary>
        public void VerifyAccount()
        {
            try
            {
                string Message;
                SmsConfigInfo info = ConfigBuilder.Create<SmsConfigInfo>(true);
                if (info.SmsEnabled == false)
                {
                    throw new BusinessException(SMS.SMSServiceIsDisabled);
                }
                ISMSService sms = GetSmsServiceProvider();
                // The configured name and password are checked by the service, and a false result
                // surfaces its Message as a BusinessException.
                if (!sms.VerifyAccount(info.MobileUserName,info.MobileUserPassword, out Message))
                {
                    throw new BusinessException(Message);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception E)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, E));
                throw new ProgramException(E.Message);
            }
        }

        /// <summary>
        /// 更新帐户密码
        /// </summary>
        public void UpdatePassword(string newpwd)
        {
            try
            {
                string Message;
                SmsConfigInfo info = ConfigBuilder.Create<SmsConfigInfo>(true);
                if (info.SmsEnabled == false)
                {
                    throw new BusinessException(SMS.SMSServiceIsDisabled);
                }
                ISMSService sms = GetSmsServiceProvider();
                // The configured password authenticates the change. The stored SmsConfigInfo is
                // not updated here, so it still holds the old password afterwards.
                if (!sms.UpdatePassword(info.MobileUserName, 
                    info.MobileUserPassword,newpwd, out Message))
                {
                    throw new BusinessException(Message);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception E)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, E));
                throw new ProgramException(E.Message);
            }
        }

        /// <summary>
        /// 修改帐户信息
        /// </summary>
        public void UpdateAccount(string Account, string Password,
             string Contact, string Email,
             string Company, string Phone, string Mobile)
        {
            try
            {
                string Message;
                SmsConfigInfo info = ConfigBuilder.Create<SmsConfigInfo>(true);
                if (info.SmsEnabled == false)
                {
                    throw new BusinessException(SMS.SMSServiceIsDisabled);
                }
                ISMSService sms = GetSmsServiceProvider();
                // The configured credentials identify the existing account, and the parameters
                // carry the new values, including a new account name and password.
                if (!sms.UpdateAccount(info.MobileUserName,info.MobileUserPassword,
                     Account, Password, Contact,
                     Email, Company,
                     Phone, Mobile, out Message))
                {
                    throw new BusinessException(Message);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception E)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, E));
                throw new ProgramException(E.Message);
            }
        }

        #endregion

        #endregion
    }
}
