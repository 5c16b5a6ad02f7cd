/*
 * Fills SMS template placeholders with customer, linkman, service and fee data, sends the messages
 * through a pluggable SMS service, and wraps account operations on that service, all from one
 * shared instance reached through Instance. Send checks today's remaining quota, the user's
 * bulk-SMS right and the SMS config. It then either fills each message through ConvertToSmsFormat
 * and sends them one by one, or sends the first message's text to all numbers in one call; only
 * messages whose number was sent successfully are stored through the DAL. ConvertToSmsFormat looks
 * up linkman, employee and mobile data through data-layer objects and ends with a pass that blanks
 * leftover placeholders. Most public methods let CrmCustomException pass unchanged and log any
 * other exception before rethrowing it as ProgramException carrying the original message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalvoLio.Model;
using System.Data;
using ZalvoLio.Frame.SMSService;
using ZalvoLio.Common.Exception;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Common.Model;
using ZalvoLio.PubBusiness.RightManage;

namespace ZalvoLio.PubBusiness.Message
{
    /// <summary>
    /// Process-wide singleton: the constructor has no access modifier and so is private, which
    /// leaves Instance as the only way to get an object.
    /// </summary>
    public  class SmsDefaultManager
    {
        #region Fields

        /// <summary>
        /// Created once in the constructor and then shared by every call on the single instance,
        /// for send records, daily quota, employee mobiles and company SMS lists.
        /// </summary>
        private  SmsManagerDAL DAL;
        /// <summary>
        /// Receives the unknown-error text followed by the full exception, stack trace included,
        /// before a non-CRM exception is rewrapped as ProgramException.
        /// </summary>
        private  ZalvoLio.Common.Util.CrmLogger _logger = new ZalvoLio.Common.Util.CrmLogger();
        /// <summary>
        /// Lazy double-checked creation: once the instance exists it is returned without locking,
        /// and only the first callers pay for s_lock.
        /// </summary>
        public  static SmsDefaultManager Instance
        {
            get
            {
                if (m_SmsDefaultManager != null)
                {
                    return m_SmsDefaultManager;
                }

                // Several threads can pass the unlocked check at the same moment; the lock makes
                // them build the instance one at a time.
                lock (s_lock)
                {
                    // Checked again under the lock because another thread may have created and
                    // published the instance between the first check and taking s_lock; without
                    // this a second object with its own DAL could replace the first.
                    if (m_SmsDefaultManager == null)
                    {

                        SmsDefaultManager newInstance = new SmsDefaultManager();
                        // Interlocked.Exchange publishes the finished object with a full memory
                        // barrier, so a thread on the unlocked fast path sees either null or a
                        // fully constructed instance.
                        System.Threading.Interlocked.Exchange(ref m_SmsDefaultManager, newInstance);
                    }
                }

                return m_SmsDefaultManager;
            }
        }


        /// <summary>
        /// Guards only the creation of m_SmsDefaultManager; no other member of this class takes it.
        /// </summary>
        private static Object s_lock = new Object();
        /// <summary>
        /// Backing field for Instance; it is written once under s_lock and then only read.
        /// </summary>
        private static SmsDefaultManager m_SmsDefaultManager = null;

        #endregion

        #region 私有方法

        /// <summary>
        /// Runs exactly once for the process, through Instance; the DAL it creates lives as long as
        /// the singleton.
        /// </summary>
        SmsDefaultManager()
        {
            DAL = new SmsManagerDAL();
        }

        /// <summary>
        /// 把短信从模板(包括自定义)的内容转成可发送的内容(替换内嵌域)
        /// </summary>
        /// <param name="lst"></param>
        public void ConvertToSmsFormat(System.Collections.Generic.List<SmsInfo> lst)
        {
            // Rewrites each message's Content in place and returns nothing, so callers such as
            // Send see the filled text in the same SmsInfo objects they passed in. Each recipient
            // type reads its data from a different source, and a token is filled only when its
            // recipient type handles it and its data object is present.
            try
            {
                // An empty list does nothing. A null list throws NullReferenceException here,
                // which ends as ProgramException through the general catch.
                if (lst.Count > 0)
                {
                    // These three locals are shared across all messages in the list;
                    // getLinkmanInfo and getEmployeeInfo reset their outputs to empty at the start
                    // of every call.
                    string InterName = "";
                    string Sex = "";
                    string mobile = "";

                    foreach (SmsInfo s in lst)
                    {
                        // Messages with null or empty text are skipped entirely, including the
                        // final blanking pass, so they stay unchanged.
                        if (string.IsNullOrEmpty(s.Content))
                            continue;
                        // Linkman recipients take their name from ReceiverName on the message
                        // itself. Sex and company name need a database lookup by ReceiverID, and
                        // that lookup runs only when either of those two tokens appears.
                        if (s.RecevierType == SMSRecevierType.Linkman)
                        {
                            if (s.Content.LastIndexOf("$联系人名称$") != -1)
                            {
                                s.Content = s.Content.Replace("$联系人名称$", s.ReceiverName);
                            }

                            if (s.Content.LastIndexOf("$联系人性别$") != -1 || s.Content.LastIndexOf("$客户名称$") != -1)
                            {
                                // One lookup fills both outputs: Sex is an honorific, "先生" when
                                // the row's sex column is "Male" and "女士" for any other value, and
                                // both stay empty when no row is found.
                                getLinkmanInfo(s.ReceiverID, out Sex, out InterName);
                                s.Content = s.Content.Replace("$联系人性别$", Sex);
                                s.Content = s.Content.Replace("$客户名称$", InterName);
                            }
                        }
                        else if (s.RecevierType == SMSRecevierType.InterunitCircleMembers)
                        {
                            // Circle members carry their own name and sex, so only the company
                            // name comes from the lookup. The lookup runs whenever a LinkManTypeId
                            // exists, even if no company token is present; members without one
                            // leave all tokens to the final blanking pass.
                            if (s.InterunitCircleMember != null && !string.IsNullOrWhiteSpace(s.InterunitCircleMember.LinkManTypeId))
                            {
                                getLinkmanInfo(s.InterunitCircleMember.LinkManTypeId, out Sex, out InterName);
                                if (s.Content.LastIndexOf("$客户名称$") != -1)
                                {
                                    s.Content = s.Content.Replace("$客户名称$", InterName);
                                }

                                if (s.Content.LastIndexOf("$联系人名称$") != -1)
                                {
                                    s.Content = s.Content.Replace("$联系人名称$", s.InterunitCircleMember.LinkManName);
                                }

                                if (s.Content.LastIndexOf("$联系人性别$") != -1)
                                {
                                    // Unlike the other branches, the raw LinkManSex value from the
                                    // member is inserted, with no honorific mapping.
                                    s.Content = s.Content.Replace("$联系人性别$", s.InterunitCircleMember.LinkManSex);
                                }
                            }
                        }
                        else if (s.RecevierType == SMSRecevierType.ServiceProcessor)
                        {
                            // Service-processor messages read everything from ServiceInfo, with
                            // nulls turned into empty strings by checkNullString; without
                            // ServiceInfo this branch fills nothing.
                            if (s.ServiceInfo != null)
                            {
                                if (s.Content.LastIndexOf("$客户名称$") != -1)
                                {
                                    s.Content = s.Content.Replace("$客户名称$", checkNullString(s.ServiceInfo.InterunitName));
                                }

                                if (s.Content.LastIndexOf("$联系人名称$") != -1)
                                {
                                    s.Content = s.Content.Replace("$联系人名称$", checkNullString(s.ServiceInfo.LinkManName));
                                }

                                if (s.Content.LastIndexOf("$联系人性别$") != -1)
                                {
                                    // Only the Sex output is used here; InterName is overwritten
                                    // by the lookup but ignored.
                                    getLinkmanInfo(checkNullString(s.ServiceInfo.LinkManTypeID), out Sex, out InterName);
                                    s.Content = s.Content.Replace("$联系人性别$", Sex);
                                }

                                if (s.Content.LastIndexOf("$响应时间$") != -1)
                                {
                                    // RequestDate is formatted with the default DateTime.ToString,
                                    // so its text follows the current culture, unlike the fixed
                                    // yyyy-MM-dd used for fee dates.
                                    s.Content = s.Content.Replace("$响应时间$", (s.ServiceInfo.RequestDate != null ? s.ServiceInfo.RequestDate.Value.ToString() : ""));
                                }

                                if (s.Content.LastIndexOf("$服务主题$") != -1)
                                {
                                    s.Content = s.Content.Replace("$服务主题$", checkNullString(s.ServiceInfo.Subject));
                                }

                                if (s.Content.LastIndexOf("$服务处理人$") != -1)
                                {
                                    s.Content = s.Content.Replace("$服务处理人$", checkNullString(s.ServiceInfo.ExcutorName));
                                }

                                if (s.Content.LastIndexOf("$服务处理人手机$") != -1)
                                {
                                    // The handler's mobile is fetched from the employee record
                                    // keyed by ExcutorTypeID. A null id becomes an empty string
                                    // before it reaches the DAL.
                                    mobile = getEmployeeMobile(checkNullString(s.ServiceInfo.ExcutorTypeID));
                                    s.Content = s.Content.Replace("$服务处理人手机$", mobile);
                                }

                                // Service content and description are filled last because their
                                // allowed length is computed from the text after every other token
                                // has been replaced.
                                SMSContentProcess(s);
                            }
                        }
                        else if (s.RecevierType == SMSRecevierType.ServiceRating)
                        {
                            if (s.ServiceInfo != null)
                            {
                                if (s.Content.LastIndexOf("$客户名称$") != -1)
                                {
                                    s.Content = s.Content.Replace("$客户名称$", checkNullString(s.ServiceInfo.InterunitName));
                                }

                                if (s.Content.LastIndexOf("$联系人名称$") != -1)
                                {
                                    s.Content = s.Content.Replace("$联系人名称$", checkNullString(s.ServiceInfo.LinkManName));
                                }

                                if (s.Content.LastIndexOf("$联系人性别$") != -1)
                                {
                                    getLinkmanInfo(checkNullString(s.ServiceInfo.LinkManTypeID), out Sex, out InterName);
                                    s.Content = s.Content.Replace("$联系人性别$", Sex);
                                }
                                if (s.Content.LastIndexOf("$联系人电话$") != -1)
                                {
                                    // The landline number wins; the mobile is used only when
                                    // LinkManPhone is null or empty. If both are null the token
                                    // becomes an empty string.
                                    string strPhone = string.IsNullOrEmpty(s.ServiceInfo.LinkManPhone) ? checkNullString(s.ServiceInfo.LinkManMobilePhone) : s.ServiceInfo.LinkManPhone;
                                    s.Content = s.Content.Replace("$联系人电话$", strPhone);
                                }
                                if (s.Content.LastIndexOf("$客户地址$") != -1)
                                {
                                    s.Content = s.Content.Replace("$客户地址$", checkNullString(s.ServiceInfo.InterunitAddress));
                                }
                                if (s.Content.LastIndexOf("$响应时间$") != -1)
                                {
                                    s.Content = s.Content.Replace("$响应时间$", (s.ServiceInfo.RequestDate != null ? s.ServiceInfo.RequestDate.Value.ToString() : ""));
                                }
                                if (s.Content.LastIndexOf("$服务主题$") != -1)
                                {
                                    s.Content = s.Content.Replace("$服务主题$", checkNullString(s.ServiceInfo.Subject));
                                }

                                // Applies the same length-budgeted fill as the service-processor
                                // branch, using the text as it stands after the rating fields
                                // above.
                                SMSContentProcess(s);
                            }
                        }
                        else if (s.RecevierType == SMSRecevierType.ServiceFeeWarning)//服务费用提醒
                        {
                            // Fee-warning messages take the linkman name from the message itself
                            // and the product, fee and company data from ServiceFeeWarningInfo.
                            if (s.ServiceFeeWarningInfo != null)
                            {
                                if (s.Content.LastIndexOf("$联系人名称$") != -1)
                                {
                                    s.Content = s.Content.Replace("$联系人名称$", s.ReceiverName);
                                }
                                if (s.Content.LastIndexOf("$联系人性别$") != -1)
                                {
                                    if (s.crmBiz == BusinessType.InterunitMgr)//如果在客户管理中，则为“联系人性别”；如果不在客户管理中，则为“客户经理性别”
                                    {
                                        getLinkmanInfo(s.ReceiverID, out Sex, out InterName);
                                    }
                                    else if (s.crmBiz == BusinessType.ProductMgr)
                                    {
                                        // In product management the receiver is an employee, so
                                        // sex comes from that employee's Gender column, again
                                        // mapped to "先生" or "女士".
                                        getEmployeeInfo(s.ReceiverID, out Sex);
                                    }
                                    s.Content = s.Content.Replace("$联系人性别$", Sex);
                                }
                                if (s.Content.LastIndexOf("$客户名称$") != -1)
                                {
                                    s.Content = s.Content.Replace("$客户名称$", checkNullString(s.ServiceFeeWarningInfo.InterunitName));
                                }
                                if (s.Content.LastIndexOf("$产品名称$") != -1)
                                {
                                    s.Content = s.Content.Replace("$产品名称$", checkNullString(s.ServiceFeeWarningInfo.ProductName));
                                }
                                if (s.Content.LastIndexOf("$费用类型$") != -1)
                                {
                                    s.Content = s.Content.Replace("$费用类型$", checkNullString(s.ServiceFeeWarningInfo.ServiceFeeName));
                                }
                                if (s.Content.LastIndexOf("$费用开始日期$") != -1)
                                {
                                    // Fee dates use checkServiceFeeDateTime: a fixed yyyy-MM-dd
                                    // format, or an empty string when the date is null.
                                    s.Content = s.Content.Replace("$费用开始日期$", checkServiceFeeDateTime(s.ServiceFeeWarningInfo.StartDate));
                                }
                                if (s.Content.LastIndexOf("$费用到期日期$") != -1)
                                {
                                    s.Content = s.Content.Replace("$费用到期日期$", checkServiceFeeDateTime(s.ServiceFeeWarningInfo.DueDate));
                                }

                            }
                        }
                        // Final pass removes each listed token that is still present, whether its
                        // data was missing or the recipient type never filled it, so a raw token
                        // like "$客户名称$" does not reach the phone.
                        s.Content = s.Content.Replace("$客户名称$", "").Replace("$客户地址$", "")
                            .Replace("$联系人名称$", "").Replace("$联系人性别$", "").Replace("$联系人电话$", "")
                            .Replace("$服务主题$", "").Replace("$服务内容$", "").Replace("$服务描述$", "")
                            .Replace("$服务处理人$", "").Replace("$服务处理人手机$", "")
                            .Replace("$产品名称$", "").Replace("$费用类型$", "").Replace("$费用开始日期$", "").Replace("$费用到期日期$", "");

                    }
                }
            }
            catch (CrmCustomException)
            {
                // CRM exceptions are rethrown unchanged so their message reaches the caller; any
                // other exception is logged and replaced by ProgramException carrying only its
                // message.
                throw;
            }
            catch (Exception ex)
            {
                _logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
       

        /// <summary>
        /// Fills the service content and description tokens from ServiceInfo.Description and
        /// ServiceInfo.Note, trimmed so the whole message stays near a 320-character budget. It
        /// reads ServiceInfo without a null check, and both callers reach it only inside their
        /// ServiceInfo != null branches.
        /// </summary>
        private static void SMSContentProcess(SmsInfo s)
        {
            bool hasSvrContent = s.Content.LastIndexOf("$服务内容$") != -1;
            bool hasSvrDescription = s.Content.LastIndexOf("$服务描述$") != -1;
            // The budget counts UTF-16 characters of the entire message, not bytes or SMS
            // segments.
            int nMaxSMSLen = 320;
            if (hasSvrContent && hasSvrDescription)
            {
                // Both tokens share the free space equally. Example: 200 characters of text
                // holding both six-character tokens gives (320 - 200 + 6 + 6) / 2 = 66 characters
                // each; a truncated value also gets "..." appended, so the result can exceed 320
                // by up to 3 characters per token.
                int nLen = (nMaxSMSLen - s.Content.Length + "$服务内容$".Length + "$服务描述$".Length)/2;
                s.Content = s.Content.Replace("$服务内容$", checkLongStr(s.ServiceInfo.Description, nLen));
                s.Content = s.Content.Replace("$服务描述$", checkLongStr(s.ServiceInfo.Note, nLen));
                return;
            }

            if (hasSvrContent)
            {
                // The token's own six characters are added back because they will be replaced.
                // Example: 300 characters including the token gives 320 - 300 + 6 = 26 characters
                // for Description.
                int nLen = nMaxSMSLen - s.Content.Length + "$服务内容$".Length;
                s.Content = s.Content.Replace("$服务内容$", checkLongStr(s.ServiceInfo.Description, nLen));
                return;
            }

            if (hasSvrDescription)
            {
                // Text already over budget gives a negative nLen, which checkLongStr clamps to 0,
                // so a non-empty Note shrinks to just "...".
                int nLen = nMaxSMSLen - s.Content.Length + "$服务描述$".Length;
                s.Content = s.Content.Replace("$服务描述$", checkLongStr(s.ServiceInfo.Note, nLen));
            }
        }

        private  static string checkNullString(string s)
        {
            return s == null ? "" : s;
        }

        /// <summary>
        /// Null dates give an empty string, so the placeholder simply disappears instead of showing
        /// a default date.
        /// </summary>
        private static string checkServiceFeeDateTime(DateTime? time)
        {
            if (time != null)
            {
                return time.Value.ToString("yyyy-MM-dd");
            }
            else
            {
                return "";
            }
        }
        /// <summary>
        /// Fixed 50-character cut: a 60-character string becomes its first 50 characters plus
        /// "...", 53 in all; null becomes an empty string.
        /// </summary>
        private static string checkLongStr(string s)
        {
            s = checkNullString(s);
            return s.Length <= 50 ? s : (s.Substring(0, 50) + "...");
        }

        /// <summary>
        /// A negative length is clamped to 0, so any non-empty text becomes just "..."; null or
        /// empty text stays empty, because a length of 0 is not greater than 0.
        /// </summary>
        private static string checkLongStr(string s, int length)
        {
            s = checkNullString(s);
            if (length < 0)
                length = 0;
            return s.Length <= length ? s : (s.Substring(0, length) + "...");
        }
        /// <summary>
        /// Reads only the first returned row; with no table or no rows both outputs stay empty. A
        /// new SmsGroupManagerDAL is created on every call.
        /// </summary>
        public  void getLinkmanInfo(string lkManTypeId, out string sex, out string interName)
        {
            sex = "";
            interName = "";

            SmsGroupManagerDAL dal = new SmsGroupManagerDAL();
            DataTable dt = dal.SelectLinkMan(lkManTypeId);

            if (dt != null && dt.Rows.Count > 0)
            {
                interName = dt.Rows[0]["InterunitName"].ToString();
                // Any sex value other than the exact string "Male", including an empty one, gives
                // "女士".
                if (dt.Rows[0]["sex"].ToString() == "Male")
                    sex = "先生";
                else
                    sex = "女士";
            }
        }

        /// <summary>
        /// Same first-row pattern as getLinkmanInfo, but it reads the employee's Gender column and
        /// returns no company name.
        /// </summary>
        public void getEmployeeInfo(string employeeTypeId, out string sex)
        {
            sex = "";
            SmsGroupManagerDAL sgdal = new SmsGroupManagerDAL();
            DataTable dt = sgdal.SelectEmployeeInfo(employeeTypeId);

            if (dt != null && dt.Rows.Count > 0)
            {
                if (dt.Rows[0]["Gender"].ToString() == "Male")
                    sex = "先生";
                else
                    sex = "女士";
            }
        }

        /// <summary>
        /// Same first-row lookup as getLinkmanInfo, but it is keyed by a company id and also
        /// returns the linkman's Name column.
        /// </summary>
        void SelectLinkManByInterunitTypeId(string InterunitTypeId, out string sex, out string interName, out string linkName)
        {
            sex = "";
            interName = "";
            linkName = "";

            SmsGroupManagerDAL dal = new SmsGroupManagerDAL();
            DataTable dt = dal.SelectLinkManByInterunitTypeId(InterunitTypeId);
            if (dt != null && dt.Rows.Count > 0)
            {
                interName = dt.Rows[0]["InterunitName"].ToString();
                linkName = dt.Rows[0]["Name"].ToString();
                if (dt.Rows[0]["sex"].ToString() == "Male")
                    sex = "先生";
                else
                    sex = "女士";
            }
        }

        /// <summary>
        /// 根据员工id返回手机
        /// </summary>
        /// <param name="typeid"></param>
        /// <returns></returns>
        string getEmployeeMobile(string typeid)
        { 
            // Returns whatever the DAL gives for the employee id, with no null or empty handling
            // here.
            return DAL.SelectEmployeeMobile(typeid);
        }

        #endregion


        #region 公共方法

        /// <summary>
        /// 根据短信ID删除发送记录
        /// </summary>
        /// <param name="lstId"></param>
        public  void RemoveSmsSendRecord(List<int> lstId)
        {
            try
            {
                // An empty list skips the database call; a null list throws here and ends as
                // ProgramException.
                if (lstId.Count > 0)
                {
                    DAL.DeleteSms(lstId);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                _logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 短信发送历史列表
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public List<SmsInfo> Getlist(ZalvoLio.Model.SmsFilter filter)
        {
            List<SmsInfo> lst = new List<SmsInfo>();

            // The query runs before the try, so its exceptions reach the caller as thrown, without
            // logging or wrapping.
            DataTable dt = DAL.SelectSmsInfoList(filter);

            try
            {
                foreach (DataRow dr in dt.Rows)
                {
                    // Each row becomes one SmsInfo through its DataRow constructor, in the order
                    // the query returned them.
                    lst.Add(new SmsInfo(dr));
                }
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                _logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }

            return lst;
        }

        /// <summary>
        /// 单条短信详细
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public SmsInfo GetSmsInfo(int id)
        {
            try
            {
                DataTable dt = DAL.SelectSmsInfo(id);
                SmsInfo info = new SmsInfo();
                // An unknown id returns a new, empty SmsInfo instead of null, so callers cannot
                // tell a missing record from this result alone.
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
            catch (Exception ex)
            {
                _logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        public DataTable GetCoSmsList(string coTypeID)
        {
            try
            {
                // The DataTable from the DAL is returned exactly as the DAL built it.
                return DAL.SelectCoSmsList(coTypeID);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                _logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        public void RemoveCoSms(string ids)
        {
            try
            {
                // ids is passed to DeleteCoSms as a single string and is not parsed or checked
                // here.
                DAL.DeleteCoSms(ids);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                _logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// Resolves the provider on every call instead of caching it. A load failure becomes a
        /// BusinessException whose text is SMSServiceLoadFailed followed by the original message.
        /// </summary>
        private static ZalvoLio.Frame.SMSService.ISMSService GetSmsServiceProvider()
        {
            try
            {
               return ZalvoLio.SMSService.Provider.Instance.SMS;
            }
            catch (System.Exception ex)
            {
                throw new BusinessException(ZalvoLio.Common.Resources.UILang.SMS.SMSServiceLoadFailed + ex.Message);
            }
        }

        /// <summary>
        /// 发送短信
        /// </summary>
        /// <param name="currentuser"></param>
        /// <param name="sms"></param>
        public List<ListItem> Send(ZalvoLio.Model.LoginUserInfo currentuser, List<SmsInfo> sms)
        {
            // Returns only the failures, each with Text set to the number (or "(空号码)" when blank)
            // and Value set to the provider's message; an empty list means every send succeeded.
            try
            {
                int Balance = DAL.SelectResidueSmsCountToday(currentuser.TypeID); //获取今日剩余短信发送条数,不再从短信平台取值

                // The quota is compared with the number of messages, not characters or segments: 5
                // messages against a remaining count of 4 fail before anything is sent.
                if (sms.Count > Balance)
                {
                    throw new BusinessException(string.Format(ZalvoLio.Common.Resources.UILang.SMS.SENDSMS_CountLimit, Balance.ToString()));
                }
                if (sms == null || sms.Count == 0)
                {
                    throw new BusinessException(ZalvoLio.Common.Resources.UILang.SMS.SENDSMS_MobileNum_Empty);
                }

                RightManager rightManager = new RightManager(currentuser );
                // Any special right other than NoAccess allows sending.
                SpecialRightType sp = rightManager.GetSpecialRight(RightModuleSpecialType.群发短信权限);
                if (sp == SpecialRightType.NoAccess)
                {
                    throw new BusinessException(ZalvoLio.Common.Resources.UILang.SMS.SENDSMS_NORIGHT);
                }

                // The config is loaded on every call, and the provider is fetched only after all
                // checks pass, so a disabled or unconfigured service never loads it.
                var config = Configuration.SystemConfigManager.Create<Model.SmsConfigInfo>(true);
                if (!config.SmsEnabled)
                {
                    throw new BusinessException(ZalvoLio.Common.Resources.UILang.SMS.SMSServiceIsDisabled);
                }

                if (string.IsNullOrWhiteSpace(config.MobileUserName))
                {
                    throw new BusinessException(ZalvoLio.Common.Resources.UILang.SMS.SMSACCOUNT_ISEMPTY);
                }

                var _smsServiceProvider = GetSmsServiceProvider();
                List<string> successLst = new List<string>();
                List<ListItem> retLst = new List<ListItem>();
                
                // Only the first message's text chooses the mode. If it holds any placeholder,
                // every message is personalised and sent one by one; otherwise all numbers get the
                // first message's text in one batch call, whatever the later messages contain.
                if (sms[0].Content.LastIndexOf("$客户名称$") != -1 || 
                    sms[0].Content.LastIndexOf("$客户地址$") != -1 ||
                    sms[0].Content.LastIndexOf("$联系人名称$") != -1 
                    || sms[0].Content.LastIndexOf("$联系人性别$") != -1 
                    || sms[0].Content.LastIndexOf("$联系人电话$") != -1
                    || sms[0].Content.LastIndexOf("$服务主题$") != -1
                    || sms[0].Content.LastIndexOf("$服务内容$") != -1
                    || sms[0].Content.LastIndexOf("$服务描述$") != -1
                    || sms[0].Content.LastIndexOf("$服务处理人$") != -1
                    || sms[0].Content.LastIndexOf("$服务处理人手机$") != -1
                    || sms[0].Content.LastIndexOf("$响应时间$") != -1
                    || sms[0].Content.LastIndexOf("$产品名称$") != -1
                    || sms[0].Content.LastIndexOf("$费用类型$") != -1
                    || sms[0].Content.LastIndexOf("$费用开始日期$") != -1
                    || sms[0].Content.LastIndexOf("$费用到期日期$") != -1)
                {
                    // ConvertToSmsFormat rewrites Content in place, so both the text that is sent
                    // and the records stored afterwards hold the filled message.
                    ConvertToSmsFormat(sms);
                    foreach (SmsInfo o in sms)
                    {
                        // One provider type sends with the app id and app key settings, a phone
                        // object and an SMS type; the other sends with the configured account name
                        // and password.
                        if (config.SMSProviderType  == SMSProviderType.明道SMS)
                        {
                            // A null IsTenentMarketSms counts as false, giving type 0.
                            int smsType = o.IsTenentMarketSms != null && o.IsTenentMarketSms.Value == true ? 1 : 0;

                           string retMsg;
                            var isSent = _smsServiceProvider.SendSMS(config.TengXunAppId, config.TengXunAppKey,
                                new SMSTelnumber() { phone = o.ReceiverMobile }, o.Content,
                               out retMsg, smsType);
                            if (!isSent)
                            {
                                retLst.Add(new ListItem()
                                {
                                    Text = string.IsNullOrWhiteSpace(o.ReceiverMobile) ? "(空号码)" : o.ReceiverMobile,
                                    Value = retMsg
                                });
                            }
                            else
                            {
                                // Success is tracked by mobile number only; InsertSms later
                                // matches messages back by that number.
                                successLst.Add(o.ReceiverMobile);
                            }
                        }
                        else 
                        {
                            string retMsg;
                            var isSent = _smsServiceProvider.SendSMS(config.MobileUserName, config.MobileUserPassword,
                                o.ReceiverMobile, o.Content,
                               out retMsg);
                            if (!isSent)
                            {
                                retLst.Add(new ListItem()
                                {
                                    Text = string.IsNullOrWhiteSpace(o.ReceiverMobile) ? "(空号码)" : o.ReceiverMobile,
                                    Value = retMsg
                                });
                            }
                            else
                            {
                                successLst.Add(o.ReceiverMobile);
                            }
                        }
                    }
                }
                else //一次发送多人
                {
                    // Numbers are joined with commas in list order, and one provider result
                    // applies to all of them: either every number counts as sent, or each one is
                    // reported as failed with the same message.
                    var mobiles = sms.Select(p => p.ReceiverMobile).ToList();
                    var allMobile = string.Join(",", mobiles);

                    if (config.SMSProviderType == SMSProviderType.明道SMS)
                    {
                        string retMsg;
                        if (!_smsServiceProvider.SendSMS(config.TengXunAppId, config.TengXunAppKey, allMobile,
                            sms[0].Content, out retMsg))
                        {
                            foreach (var m in mobiles)
                            {
                                retLst.Add(new ListItem()
                                {
                                    Text = string.IsNullOrWhiteSpace(m) ? "(空号码)" : m,
                                    Value = retMsg
                                });
                            }
                        }
                        else
                        {
                            successLst = mobiles;
                        }
                    }
                    else
                    {
                        string retMsg;
                        if (!_smsServiceProvider.SendSMS(config.MobileUserName, config.MobileUserPassword, allMobile,
                            sms[0].Content, out retMsg))
                        {
                            foreach (var m in mobiles)
                            {
                                retLst.Add(new ListItem()
                                {
                                    Text = string.IsNullOrWhiteSpace(m) ? "(空号码)" : m,
                                    Value = retMsg
                                });
                            }
                        }
                        else
                        {
                            successLst = mobiles;
                        }
                    }
                }

                if (successLst != null && successLst.Count > 0)
                {
                    // Messages are picked by whether their ReceiverMobile is among the successes,
                    // so a message whose number had at least one successful send is stored even if
                    // another message to that number failed.
                    DAL.InsertSms(sms.Where(o => successLst.Contains(o.ReceiverMobile)).ToList());
                }

                return retLst;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                _logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 充值
        /// </summary>
        /// <param name="SN"></param>
        public void Charge(string SN)
        {
            try
            {
                // Charge passes SN together with the configured account name; a false result
                // throws the provider's own message as a BusinessException.
                string Message;

                var config = Configuration.SystemConfigManager.Create<Model.SmsConfigInfo>(true);
                if (!config.SmsEnabled)
                {
                    throw new BusinessException(ZalvoLio.Common.Resources.UILang.SMS.SMSServiceIsDisabled);
                }
                if (string.IsNullOrWhiteSpace(config.MobileUserName))
                {
                    throw new BusinessException(ZalvoLio.Common.Resources.UILang.SMS.SMSNotConfigUserName);
                }

                var _smsServiceProvider = GetSmsServiceProvider();
                if (!_smsServiceProvider.Charge(config.MobileUserName, SN, out Message ))
                {
                    throw new BusinessException(Message);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                _logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 注册账户
        /// </summary>
        /// <param name="o"></param>
        public  void Register(SmsAccountInfo o)
        {
            try
            {
                // Register does not read the SMS config, so it runs even when SMS is disabled;
                // every account detail comes from the argument.
                string retMsg;
                var _smsServiceProvider = GetSmsServiceProvider();
                if (!_smsServiceProvider.Register(o.Account , o.Password, o.Contact, o.Email, o.CompanyName, o.CompanyPhone, o.Mobile, out retMsg))
                {
                    throw new BusinessException(retMsg);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                _logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取账户信息
        /// </summary>
        /// <param name="Account"></param>
        /// <param name="Pwd"></param>
        /// <returns></returns>
        public  SmsAccountInfo GetSmsAccountInfo(string Account, string Pwd)
        {
            try
            {
                // Account and password come from the arguments, not from the config; only the
                // enabled flag is checked.
                var config = Configuration.SystemConfigManager.Create<Model.SmsConfigInfo>(true);
                if (!config.SmsEnabled)
                {
                    throw new BusinessException(ZalvoLio.Common.Resources.UILang.SMS.SMSServiceIsDisabled);
                }

                string Contact, Email, Company, Phone, Mobile, RetMessage;

                var _smsServiceProvider = GetSmsServiceProvider();

                if (!_smsServiceProvider.GetAccountInfo(Account, Pwd, out Contact, out Email, out Company, out Phone, out Mobile, out RetMessage))
                {
                    throw new BusinessException(RetMessage);
                }

                // Only the contact fields returned by the provider are set; Account and Password
                // are not set on the result.
                SmsAccountInfo a = new SmsAccountInfo() { Contact = Contact, Email = Email,
                    CompanyName = Company, CompanyPhone = Phone, Mobile = Mobile
                };

                return a;
            }
           catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                _logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }

        }

        /// <summary>
        /// 获取账户余额
        /// </summary>
        /// <returns></returns>
        public  int GetBalance()
        {
            try
            {
                // On success the provider's message text is the balance itself.
                string RetMessage;
                var config = Configuration.SystemConfigManager.Create<Model.SmsConfigInfo>(true);
                if (!config.SmsEnabled)
                {
                    throw new BusinessException(ZalvoLio.Common.Resources.UILang.SMS.SMSServiceIsDisabled);
                }

                if (string.IsNullOrEmpty(config.MobileUserName))
                {
                    throw new BusinessException(ZalvoLio.Common.Resources.UILang.SMS.SMSACCOUNT_ISEMPTY);
                }

                var _smsServiceProvider = GetSmsServiceProvider();

                if (!_smsServiceProvider.GetBalance(config.MobileUserName, out RetMessage))
                {
                    throw new BusinessException(RetMessage);
                }
                // Convert.ToInt32 gives 0 for null and throws on non-numeric text, which ends as
                // ProgramException through the general catch.
                return Convert.ToInt32(RetMessage);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                _logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }


        /// <summary>
        /// 验证账户、密码
        /// </summary>
        public  void VerifyAccount()
        {
            try
            {
                // Verifies the configured name and password rather than arguments, and does not
                // check the name for emptiness first.
                string RetMessage;
                var config = Configuration.SystemConfigManager.Create<Model.SmsConfigInfo>(true);
                if (!config.SmsEnabled )
                {
                    throw new BusinessException(ZalvoLio.Common.Resources.UILang.SMS.SMSServiceIsDisabled);
                }
                var _smsServiceProvider = GetSmsServiceProvider();

                if (!_smsServiceProvider.VerifyAccount(config.MobileUserName, config.MobileUserPassword, out RetMessage))
                {
                    throw new BusinessException(RetMessage);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                _logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 修改密码
        /// </summary>
        /// <param name="newpwd"></param>
        public  void UpdatePassword(string newpwd)
        {
            try
            {
                // Authenticates with the configured credentials and sends newpwd; the stored
                // config password is not changed here.
                string RetMessage;

                var config = Configuration.SystemConfigManager.Create<Model.SmsConfigInfo>(true);
                if (!config.SmsEnabled)
                {
                    throw new BusinessException(ZalvoLio.Common.Resources.UILang.SMS.SMSServiceIsDisabled);
                }
                var _smsServiceProvider = GetSmsServiceProvider();
                if (!_smsServiceProvider.UpdatePassword(config.MobileUserName, config.MobileUserPassword,
                                                        newpwd, out RetMessage))
                {
                    throw new BusinessException(RetMessage);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                _logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 修改账户资料
        /// </summary>
        /// <param name="Account"></param>
        /// <param name="Password"></param>
        /// <param name="Contact"></param>
        /// <param name="Email"></param>
        /// <param name="Company"></param>
        /// <param name="Phone"></param>
        /// <param name="Mobile"></param>
        public  void UpdateAccount(string Account, string Password, string Contact, string Email,
                                  string Company, string Phone, string Mobile)
        {
            try
            {
                // The configured credentials authenticate the call, while the arguments carry the
                // new account details.
                string RetMessage;

                var config = Configuration.SystemConfigManager.Create<Model.SmsConfigInfo>(true);
                if (!config.SmsEnabled )
                {
                    throw new BusinessException(ZalvoLio.Common.Resources.UILang.SMS.SMSServiceIsDisabled);
                }

                var _smsServiceProvider = GetSmsServiceProvider();

                if (!_smsServiceProvider.UpdateAccount(config.MobileUserName, config.MobileUserPassword,
                                                       Account, Password, Contact, Email, Company, Phone, Mobile,
                                                       out RetMessage))
                {
                    throw new BusinessException(RetMessage);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                _logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        public  string GetAllKeywordsOfContent(string msgContent)
        {
            try
            {
                // Requires SMS to be enabled and an account name to be configured, then returns
                // whatever ValidateContent returns for the text, unchanged.
                var config = Configuration.SystemConfigManager.Create<Model.SmsConfigInfo>(true);
                if (!config.SmsEnabled)
                {
                    throw new BusinessException(ZalvoLio.Common.Resources.UILang.SMS.SMSServiceIsDisabled);
                }
                if (string.IsNullOrEmpty(config.MobileUserName))
                {
                    throw new BusinessException(ZalvoLio.Common.Resources.UILang.SMS.SMSACCOUNT_ISEMPTY);
                }
                var _smsServiceProvider = GetSmsServiceProvider();

                return _smsServiceProvider.ValidateContent(msgContent);
                
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                _logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion
    }
}
