/*
 * Handles the business layer of instant messages. Send validates the content and the caller's
 * right, then stores the message through the message DAL in batches of 300 receivers. Online
 * receivers get the stored message through their message queue. Offline receivers get an SMS only
 * when both the caller and the SMS configuration allow it. The other methods are thin wrappers
 * over MessageManagerDAL for listing, marking as read, deleting, contacts and notepaper export,
 * plus two set-difference helpers for receiver lists. Most wrappers share one error policy:
 * CrmCustomException passes through unchanged, and anything else is logged with the unknown-error
 * text and rethrown as ProgramException that carries only the message.
 */
using System;

using System.Collections;

using System.Collections.Generic;

using System.Linq;

using System.Text;



using System.Data;



using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;

using ZalvoLio.Model;



namespace ZalvoLio.BLL

{

    /// <summary>

    /// 消息管理功能类

    /// </summary>

    public class MessageManager : CrmBllBase

    {

        /// <summary>
        /// Used by Send to look up mobile numbers of offline receivers. It is created on the first
        /// Send call and then reused by the same instance.
        /// </summary>
        private EmployeeManager em;

        /// <summary>
        /// DAL used by Send to insert messages. It is created lazily and reused. The other methods
        /// create their own MessageManagerDAL on each call.
        /// </summary>
        private DAL.MessageManagerDAL messageDal;

        /// <summary>
        /// Supplies the online-state table for each batch in Send. It is created lazily on first
        /// use.
        /// </summary>
        private OnlineUserManager onlineuser;

        /// <summary>
        /// Created only when SMS sending is still on after the configuration check, so it stays
        /// null on instances that never send SMS.
        /// </summary>
        private SmsDefaultManager sms;



        #region 消息发送类

        /// <summary>

        /// 发送普通消息

        /// </summary>

        /// <param name="msg">消息内容</param>

        /// <param name="receiverTypeIDs">消息接收人编号列表</param>

        public string Send(CrmImMessageInfo msg, List<string> receiverTypeIDs, bool SendSmsAtOffline = false, bool IncludeSenderNameInSms = false)

        {

            // Business and right exceptions raised inside escape unchanged through the first
            // catch. Any other exception is logged and wrapped.
            try

            {

                // An empty receiver list returns an empty id string before any validation, so
                // empty content is not rejected in that case. A null list throws here and surfaces
                // as ProgramException.
                if (receiverTypeIDs.Count == 0)

                    return string.Empty;



                //验证消息内容

                if (string.IsNullOrWhiteSpace(msg.Content))

                    throw new BusinessException(ZalvoLio.Common.Resources.UILang.CrmIm.CHATCONTENT_ISEMPTY, null, 100);

                // Up to 1000 characters are accepted. A content of 1001 characters raises
                // CHATCONTENT_TOOLEN.
                if (msg.Content.Length > 1000)

                    throw new BusinessException(ZalvoLio.Common.Resources.UILang.CrmIm.CHATCONTENT_TOOLEN);



                //验证发送消息权限是否已被禁用

                RightManager rightManager = new RightManager();

                // The right is checked once per call, not once per receiver. Without it a
                // CrmRightException is raised, which SendWithoutException turns into a false
                // result.
                if (!rightManager.HasOperationRight(RightModuleSpecialType.IM掉线短信发送权限))

                    throw new CrmRightException("对不起，您没有发送消息的权限。");



                // Holds the receivers of the current batch. It is cleared and refilled on every
                // pass.
                List<string> tids = new List<string>();

                // Accumulates the id strings returned by the DAL for every batch. This becomes the
                // return value.
                StringBuilder ids = new StringBuilder(512);

                // Collects one line per receiver whose SMS failed. It is checked only after all
                // batches are done.
                StringBuilder ex_msg = new StringBuilder(512);



                // Helpers are created on first use, so repeated Send calls on the same instance
                // reuse them.
                if (em == null)

                    em = new EmployeeManager();



                if (messageDal == null)

                    messageDal = new DAL.MessageManagerDAL();



                if (onlineuser == null)

                    onlineuser = new OnlineUserManager();



                // The caller's SMS request is honoured only if the SMS configuration also enables
                // SMS. The parameter is overwritten, so every later check sees the combined
                // result.
                if (SendSmsAtOffline)

                    SendSmsAtOffline = ConfigBuilder.Create<SmsConfigInfo>(true).SmsEnabled; //重新覆盖传入的“是否发送短信变量”



                // The SMS manager is created only when an SMS may actually be sent.
                if (SendSmsAtOffline && sms == null)

                    sms = new SmsDefaultManager();



                //分批发送消息，每批300人

                int batch = receiverTypeIDs.Count % 300 == 0 ? receiverTypeIDs.Count / 300 : receiverTypeIDs.Count / 300 + 1;



                // batch is the ceiling of Count/300. For example, 300 receivers give 1 pass, 301
                // give 2 passes (300 then 1), and 900 give 3.
                for (int i = 0; i < batch; i++)

                {

                    // Cleared so each pass works only on its own slice.
                    tids.Clear();



                    // Pass i takes receivers i*300 through i*300+299. With 301 receivers, pass 1
                    // takes only the last one.
                    tids.AddRange(receiverTypeIDs.Skip(i * 300).Take(300));

                    //将消息写入当前登录用户的数据库

                    string msgids = messageDal.InsertMessage(msg, tids);



                    // The DAL returns the new message ids joined by '|', and empty entries are
                    // dropped. The loop below indexes this array by position in tids, so the ids
                    // are taken to be in the same order as the receivers.
                    string[] _msgids = msgids.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);



                    // The table is keyed by receiver id and its values are cast to bool below.
                    // Each non-blank id in the batch is therefore expected to have an entry.
                    Hashtable onlines = onlineuser.GetUserOnlineState(tids); //获取指定用户的在线状态



                    //消息转储至客户端并发送实时消息到客户端

                    int index = 0;

                    // index follows the position in tids. It advances for every receiver,
                    // including blank ones, so _msgids[index] stays matched to the current
                    // receiver.
                    foreach (string tid in tids)

                    {

                        // Blank ids get neither a queue write nor an SMS. They still move index
                        // forward.
                        if (string.IsNullOrWhiteSpace(tid))

                        {

                            index++;

                            continue;

                        }



                        // For an online receiver, msg.ID is set to that receiver's own message id
                        // just before the queue write. The same msg object is then reused and its
                        // ID overwritten for the next online receiver.
                        if ((bool)onlines[tid]) //当用户在线时

                        {

                            //设置消息ID

                            msg.ID = int.Parse(_msgids[index]);

                            //消息内容写入本地数据库，以便接收方能实时读取

                            CrmMessageQueueManager.Singleton.GetQueueManager(tid).Write(msg);

                        }

                        else//用户不在线时

                        {

                            // An offline receiver gets nothing further unless SMS sending survived
                            // the configuration check.
                            if (SendSmsAtOffline)

                            {

                                // Each SMS failure is caught here, so the loop goes on with the
                                // remaining receivers and only the reason is recorded.
                                try

                                {

                                    // A missing or malformed number is raised as an exception only
                                    // to reach the catch below, which records the reason for this
                                    // receiver.
                                    string mobile = em.GetEmployeeMobilePhone(tid);

                                    if (string.IsNullOrWhiteSpace(mobile))

                                        throw new BusinessException("手机号码为空");



                                    if (!DataFormatValidate.IsMobileNo(mobile))

                                        throw new BusinessException("手机号码格式不正确");



                                    // One SmsInfo is sent per offline receiver. With
                                    // IncludeSenderNameInSms, content "Hi" from SenderName "Admin"
                                    // becomes "Hi【Admin】"; otherwise the content is sent
                                    // unchanged.
                                    sms.Send(

                                        new List<SmsInfo>(){

                                        new SmsInfo() {  

                                    ReceiverMobile = mobile,  

                                    ReceiverName = msg.ReceiverName,   

                                    ReceiverID =tid,   

                                    RecevierType = SMSRecevierType.Employee,  

                                    SenderName = msg.SenderName ,  

                                    SenderTypeId = msg.SenderTypeID,  

                                    Content = IncludeSenderNameInSms?msg.Content+"【"+msg.SenderName+"】":msg.Content 

                                    }}

                                        );

                                }

                                catch (Exception sex)

                                {

                                    // The message rows already exist at this point, so the
                                    // recorded text says the message was sent and only the SMS
                                    // failed.
                                    ex_msg.AppendFormat("消息已发送成功。但由于{0}，短信未发送成功。\n", sex.Message);

                                }

                            }

                        }

                        // Advanced for online and offline receivers alike, keeping the position in
                        // step with tids.
                        index++;

                    }

                    // The return value is the concatenation of each batch's id string as the DAL
                    // returned it.
                    ids.Append(msgids);

                }



                // Raised only after every batch has been stored and queued. An SMS failure
                // therefore reports as BusinessException while the messages stay sent, and the id
                // string is not returned in that case.
                if (SendSmsAtOffline && ex_msg.Length > 0)

                    throw new BusinessException(ex_msg.ToString());



                // Returns the accumulated message ids of all batches.
                return ids.ToString();

            }

            catch (CrmCustomException) //主动抛出的异常，交给系统最上层
            {

                // A bare throw keeps the original exception and its stack trace for the upper
                // layer.
                throw;

            }

            catch (Exception ex)  //捕捉内部异常
            {

                // The full exception, including its stack trace, goes to the log. The
                // ProgramException carries only the message text.
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message);

            }

        }



        /// <summary>

        /// 发送普通消息

        /// </summary>

        /// <param name="msg">消息内容</param>

        /// <param name="receiverTypeID">消息接收人编号</param>

        public string Send(CrmImMessageInfo msg, string receiverTypeID, bool SendSmsAtOffline = false, bool IncludeSenderNameInSms = false)

        {

            // Wraps the single id in a one-element list. A blank id is passed to the insert but
            // skipped for queue and SMS delivery.
            return Send(msg, new List<string>() { receiverTypeID }, SendSmsAtOffline, IncludeSenderNameInSms);

        }





        /// <summary>
        /// Returns false only when the send right is missing. On success it returns true and
        /// discards the id string from Send. Other business errors, including SMS failures, still
        /// propagate.
        /// </summary>
        public bool SendWithoutException(CrmImMessageInfo msg, List<string> receiverTypeIDs, bool SendSmsAtOffline = false, bool IncludeSenderNameInSms = false)

        {

            try

            {

                Send(msg, receiverTypeIDs, SendSmsAtOffline, IncludeSenderNameInSms);



                //即时消息提示

                return true;

            }

            catch (CrmRightException) //权限异常不抛出
            {

                return false;

            }

            catch (CrmCustomException cex) //主动抛出的异常，交给系统最上层
            {

                // Rethrown with throw cex rather than a bare throw.
                throw cex;

            }

            catch (Exception ex)  //捕捉内部异常
            {

                // Non-custom exceptions are wrapped here without being written to the log.
                throw new ProgramException(ex.Message);

            }

        }

        #endregion





        #region 消息查询类

        /// <summary>

        /// 根据查询条件获取消息列表

        /// </summary>

        /// <param name="filter"></param>

        /// <returns></returns>

        public ListAndTotalCount<CrmImMessageInfo> GetList(CrmImMessageFilter filter)

        {

            // Maps each row of the DAL result to a CrmImMessageInfo and pairs the list with a
            // total count.
            try

            {

                List<CrmImMessageInfo> list = new List<CrmImMessageInfo>();



                DAL.MessageManagerDAL dal = new DAL.MessageManagerDAL();

                DataTable dt = dal.SelectList(filter);

                // A null or empty table yields an empty list rather than an error.
                if (dt != null && dt.Rows.Count > 0)

                {

                    foreach (DataRow row in dt.Rows)

                    {

                        CrmImMessageInfo info = new CrmImMessageInfo(row);

                        list.Add(info);

                    }

                }



                // TotalCount is read from the filter after SelectList runs. If filter.TotalCount
                // is still null, .Value throws and surfaces as ProgramException.
                return new ListAndTotalCount<CrmImMessageInfo>() { TotalCount = filter.TotalCount.Value, List = list };

            }

            catch (CrmCustomException) //主动抛出的异常，交给系统最上层
            {

                throw;

            }

            catch (Exception ex)  //捕捉内部异常
            {

                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message);

            }

        }

        #endregion



        /// <summary>

        /// 更新消息为已查看状态

        /// </summary>

        /// <param name="msgIDs"></param>

        public void UpdateMessageReadState(List<int> msgIDs)

        {

            // A null or empty list skips the database call. This method has no try/catch, so DAL
            // errors propagate as raised.
            if (msgIDs != null && msgIDs.Count > 0)

                new ZalvoLio.DAL.MessageManagerDAL().UpdateMessageReadState(msgIDs);

        }



        #region 删除消息列表

        /// <summary>

        /// 删除消息

        /// </summary>

        /// <param name="msgIDs"></param>

        /// <param name="QueryNoRead"></param>

        public void Remove(List<int> msgIDs,bool QueryNoRead)

        {

            try

            {

                // A null or empty list does nothing. QueryNoRead is passed through to the DAL
                // unchanged.
                if (msgIDs!=null && msgIDs.Count > 0)

                    new ZalvoLio.DAL.MessageManagerDAL().Delete(msgIDs,QueryNoRead);

            }

            catch (CrmCustomException)

            {

                throw;

            }

            catch (Exception ex)

            {

                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message);

            }

        }



        /// <summary>

        /// 根据消息源类型及接收者编号，删除使用过的消息

        /// </summary>

        /// <param name="sourceType"></param>

        /// <param name="receiverID"></param>

        /// <param name="sourceId"></param>

        public void Remove(MessageSourceType sourceType,string receiverID, string sourceId)

        {

            try

            {

                // Deletes by source type, receiver and source id together.
                new ZalvoLio.DAL.MessageManagerDAL().Delete(sourceType, receiverID, sourceId);

            }

            catch (CrmCustomException)

            {

                throw;

            }

            catch (Exception ex)

            {

                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message);

            }

        }



        /// <summary>

        /// 根据消息源类型，删除相应的消息对象

        /// </summary>

        public void Remove(MessageSourceType sourceType, string sourceId)

        {

            try

            {

                // Deletes every message of the given source type and source id, regardless of
                // receiver.
                new ZalvoLio.DAL.MessageManagerDAL().Delete(sourceType, sourceId);

            }

            catch (CrmCustomException)

            {

                throw;

            }

            catch (Exception ex)

            {

                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message);

            }

        }



        /// <summary>

        /// 根据消息源类型,阅读状态 删除相应的消息对象

        /// </summary>

        public void Remove(MessageSourceType sourceType, string sourceId, int isRead)

        {

            try

            {

                // Same as the two-argument overload, with isRead passed to the DAL as an extra
                // condition.
                new ZalvoLio.DAL.MessageManagerDAL().Delete(sourceType, sourceId, isRead);

            }

            catch (CrmCustomException)

            {

                throw;

            }

            catch (Exception ex)

            {

                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message);

            }

        }



        /// <summary>

        /// 清除消息缓存

        /// </summary>

        public void Clear(string employeeId)

        {

            try

            {

                // Removes all messages of one employee in a single DAL call.
                new ZalvoLio.DAL.MessageManagerDAL().DeleteAllMessage(employeeId);

            }

            catch (CrmCustomException)

            {

                throw;

            }

            catch (Exception ex)

            {

                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message);

            }

        }
        #endregion



        #region 常用联系人操作



        /// <summary>

        /// 获取联系人列表

        /// </summary>

        /// <param name="employeeID"></param>

        /// <returns></returns>

        public List<OperatorInfo> GetUserList(bool isOnlyIncludeOnline, bool isIncludeSelf, string employeeID, string keywords,

            string employeeCategoryTypeID, int? groupID)

        {

            try

            {

                List<OperatorInfo> list = new List<OperatorInfo>();



                // The DAL result is used directly, so a null table throws below and is reported as
                // ProgramException.
                DataTable dt = new  DAL.MessageManagerDAL().SelectUserList(isOnlyIncludeOnline, employeeID, keywords, employeeCategoryTypeID, groupID);

                if (dt.Rows.Count > 0)

                {

                    foreach (DataRow r in dt.Rows)

                    {

                        if (isIncludeSelf)

                            list.Add(new OperatorInfo(r));

                        else

                        {

                            // Excludes the caller when isIncludeSelf is false. The row value is
                            // trimmed but employeeID is not, so an id with padding will not match.
                            if (r["UserTypeID"].ToString().Trim() != employeeID)

                                list.Add(new OperatorInfo(r));

                        }

                    }

                }

                return list;

            }

            catch (CrmCustomException) //主动抛出的异常，交给系统最上层
            {

                throw;

            }

            catch (Exception ex)  //捕捉内部异常
            {

                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message);

            }

        }



        /// <summary>

        /// 获取联系人列表

        /// </summary>

        /// <param name="employeeID"></param>

        /// <param name="pageIndex"></param>

        /// <param name="pageSize"></param>

        /// <param name="isFirstLoad"></param>

        /// <param name="totalCount"></param>

        /// <returns></returns>

        public List<OperatorInfo> GetUserList(bool isIncludeSelf, string employeeID, int pageIndex, int pageSize, bool isFirstLoad, out int totalCount)

        {

            try

            {

                // Initialised for the out argument and copied to totalCount only after the rows
                // are mapped.
                int tc = 0;



                List<OperatorInfo> list = new List<OperatorInfo>();



                // The total count comes from the DAL. It is not reduced when the caller's own row
                // is dropped below.
                DataTable dt = new DAL.MessageManagerDAL().SelectUserList(employeeID, pageIndex, pageSize, isFirstLoad, out tc);

                if (dt.Rows.Count > 0)

                {

                    foreach (DataRow r in dt.Rows)

                    {

                        if (isIncludeSelf)

                            list.Add(new OperatorInfo(r));

                        else

                        {

                            // The same trimmed UserTypeID comparison as the other overload removes
                            // the caller.
                            if (r["UserTypeID"].ToString().Trim() != employeeID)

                                list.Add(new OperatorInfo(r));

                        }

                    }

                }

                // totalCount is assigned only on success. On an exception the method throws and
                // the out value is never used.
                totalCount = tc;

                return list;

            }

            catch (CrmCustomException) //主动抛出的异常，交给系统最上层
            {

                throw;

            }

            catch (Exception ex)  //捕捉内部异常
            {

                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message);

            }

        }

        #endregion



        #region 常用联系人操作

        /// <summary>

        /// 添加常用联系人

        /// </summary>

        /// <param name="curi"></param>

        public void AddUsedReceiver(CommonUsedReceiverInfo curi)

        {

            try

            {

                // Inserts the given contact entry as is. No duplicate check is made in this layer.
                new DAL.MessageManagerDAL().InsertUsedReceiver(curi);

            }

            catch (CrmCustomException)

            {

                throw;

            }

            catch (Exception ex)

            {

                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message);

            }

        }





        /// <summary>

        /// 获取常用联系人列表

        /// </summary>

        /// <param name="employeeTypeId"></param>

        /// <returns></returns>

        public List<CommonUsedReceiverInfo> GetCommonUsedReceiverList(string employeeTypeId)

        {

            try

            {

                List<CommonUsedReceiverInfo> clist = new List<CommonUsedReceiverInfo>();



                // Each row becomes one CommonUsedReceiverInfo, in the order the DAL returns them.
                DataTable dt = new DAL.MessageManagerDAL().SelectCommonUsedReceiverList(employeeTypeId);

                if (dt.Rows.Count > 0)

                {

                    foreach (DataRow row in dt.Rows)

                    {

                        clist.Add(new CommonUsedReceiverInfo(row));

                    }

                }



                return clist;

            }

            catch (CrmCustomException)

            {

                throw;

            }

            catch (Exception ex)

            {

                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message);

            }

        }





        /// <summary>

        /// 删除常用联系人

        /// </summary>

        /// <param name="receiverTypeID"></param>

        /// <param name="employeeTypeID"></param>

        public void CommonUsedReceiverRemove(string receiverTypeID, string employeeTypeID)

        {

            try

            {

                // Removes one receiver from the given employee's common contacts.
                new DAL.MessageManagerDAL().DeleteCommonUsedReceiver(receiverTypeID, employeeTypeID);

            }

            catch (CrmCustomException)

            {

                throw;

            }

            catch (Exception ex)

            {

                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message);

            }

        }

        #endregion



        #region 私人便笺

        /// <summary>

        /// 导出消息到笔迹

        /// </summary>

        public void MessageExportNotepaer(string ids)

        {

            try

            {

                // The ids string is passed to the DAL unparsed.
                new DAL.MessageManagerDAL().InsertNotepaper(ids);

            }

            catch (CrmCustomException)

            {

                throw;

            }

            catch (Exception ex)

            {

                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message);

            }

        }



        #region static

        /// <summary>

        /// 获取新增的ReceiverList

        /// </summary>

        /// <param name="oList">原始数据列表</param>

        /// <param name="nList">新数据列表</param>

        /// <returns></returns>

        public List<string> GetAddReceiverList(List<string> oList, List<string> nList)

        {

            try

            {

                List<string> list = new List<string>();



                // Returns the items of nList that are absent from oList, in nList order, with
                // duplicates kept. For example, o=[a,b] and n=[b,c,c] give [c,c]. Contains scans
                // the whole list, so the cost grows with the product of both sizes.
                foreach (string item in nList)

                {

                    if (!oList.Contains(item))

                        list.Add(item);

                }

                return list;

            }

            catch (CrmCustomException)

            {

                throw;

            }

            catch (Exception ex)

            {

                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message);

            }

        }



        /// <summary>

        /// 获取删除的ReceiverList

        /// </summary>

        /// <param name="oList">原始数据列表</param>

        /// <param name="nList">新数据列表</param>

        /// <returns></returns>

        public List<string> GetDelReceiverList(List<string> oList, List<string> nList)

        {

            try

            {

                List<string> list = new List<string>();



                // Returns the items of oList that are absent from nList. For example, o=[a,b] and
                // n=[b,c] give [a]. A null list throws and is reported as ProgramException.
                foreach (string item in oList)

                {

                    if (!nList.Contains(item))

                        list.Add(item);

                }

                return list;

            }

            catch (CrmCustomException) //主动抛出的异常，交给系统最上层
            {

                throw;

            }

            catch (Exception ex)  //捕捉内部异常
            {

                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message);

            }

        }



        #endregion

        #endregion



        #region 删除消息通知



        //<summary>

        //删除消息通知

        //</summary>

        //<param name="objectType">业务对象类型</param>

        //<param name="sourceTypeId">消息类型id</param>

        public void RemoveMessageByCrmBizObjectType(CrmBizObjectType objectType, string sourceTypeId)

        {

        }



        #region 删除相关消息实现

        /// <summary>
        /// Deletes both schedule alarm kinds for one source id. Reminder and notice are removed
        /// through two separate Delete calls on one DAL instance.
        /// </summary>
        private void RemoveScheduleMessage(string sourcetypeid)

        {

            try

            {

                DAL.MessageManagerDAL dal = new ZalvoLio.DAL.MessageManagerDAL();



                dal.Delete(MessageSourceType.ScheduleAlarmRemind, sourcetypeid);

                dal.Delete(MessageSourceType.ScheduleAlarmNotice, sourcetypeid);



            }

            catch (CrmCustomException) //主动抛出的异常，交给系统最上层
            {

                throw;

            }

            catch (Exception ex)  //捕捉内部异常
            {

                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message);

            }

        }

        /// <summary>
        /// Removes alarm and overdue-reminder messages keyed by the task id itself.
        /// </summary>
        private void RemoveTaskMessage(string sourcetypeid)

        {

            try

            {

                DAL.MessageManagerDAL dal = new ZalvoLio.DAL.MessageManagerDAL();



                dal.Delete(MessageSourceType.TaskAlarm, sourcetypeid);

                dal.Delete(MessageSourceType.TaskOverRemind, sourcetypeid);



                // Completed and overdue messages are keyed by the task summary id looked up from
                // the task id. The lookup is repeated for each of the two deletes.
                dal.Delete(MessageSourceType.TaskCompleted, new DAL.MyTaskSummaryManageDAL().SelectMyTaskSummaryID(sourcetypeid));

                dal.Delete(MessageSourceType.TaskOver, new DAL.MyTaskSummaryManageDAL().SelectMyTaskSummaryID(sourcetypeid));



            }

            catch (CrmCustomException) //主动抛出的异常，交给系统最上层
            {

                throw;

            }

            catch (Exception ex)  //捕捉内部异常
            {

                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message);

            }

        }

        

        #endregion

        #endregion



        /// <summary>

        /// 获取所有未读消息数量

        /// </summary>

        /// <returns></returns>

        public int GetAllNotReadMessageCount(string userID)

        {

            try

            {

                // The count comes straight from the DAL for the given user.
                return new DAL.MessageManagerDAL().SelectAllNotReadMessageCount(userID);

            }

            catch (CrmCustomException) //主动抛出的异常，交给系统最上层
            {

                throw;

            }

            catch (Exception ex)  //捕捉内部异常
            {

                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message);

            }

        }

    }

}
