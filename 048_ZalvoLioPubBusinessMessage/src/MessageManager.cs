/*
 * Routes instant messages between CRM users and wraps the message data-access layer for queries,
 * read-state updates and deletions. A lazily created single instance holds a per-user queue of
 * pending messages. Send and ReceiveWxMessageSendPC check the content, look up receivers and
 * insert rows in batches of 300. They then pass each new message for an online receiver to
 * WriteMessage, which either pushes it over a SignalR connection or queues it for ReadMessage to
 * poll. Send can also fall back to SMS for offline receivers when rights and gateway settings
 * allow it. The audit, sign and modify helpers build notification text with a resource link and
 * hand it to SendWithoutException.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using System.Data;
using System.Threading;
using System.Collections.Concurrent;
using ZalvoLio.PubBusiness.Configuration;
using ZalvoLio.PubBusiness.RightManage;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Model;
using ZalvoLio.Model;
using ZalvoLio.Common.Exception;
using ZalvoLio.Plugin.WorkAttendance;
using ZalvoLio.PubBusiness.OnlineUser;
using Microsoft.AspNet.SignalR;
using Microsoft.AspNet.SignalR.Infrastructure;
using static ZalvoLio.Common.Resources.UILang;
using BaseUILang = ZalvoLio.Common.Resources.UILang.Base;


namespace ZalvoLio.PubBusiness.Message
{
    /// <summary>
    /// MessageManager
    /// </summary>
    public class MessageManager
    {
        #region 变量
        /// <summary>
        /// The single shared instance, created on first access to Instance and never replaced
        /// afterwards.
        /// </summary>
        private static MessageManager _MessageManager = null;
        /// <summary>
        /// Guards creation of the instance so that concurrent first calls construct only one
        /// MessageManager.
        /// </summary>
        private static object s_lock = new object();
        private MessageManagerDAL dal;
        private CrmLogger _logger;
        ServiceMessageSchedulerTask SchedulerTask;
        /// <summary>
        /// Pending messages for clients that poll, keyed by the receiver's TypeID. WriteMessage
        /// fills it, ReadMessage drains it one message at a time, and a user's entries are cleared
        /// when the online-user cache drops that user.
        /// </summary>
        private Multimap<string, CrmImMessageInfo> _messages = new Multimap<string, CrmImMessageInfo>();
        #endregion

        #region 构造函数

        /// <summary>
        /// 构造MessageManager对象.
        /// </summary>
        protected MessageManager()
        {
            dal = new MessageManagerDAL();
            _logger = new CrmLogger();
            SchedulerTask = new ServiceMessageSchedulerTask();
            _messages = new Multimap<string, CrmImMessageInfo>();

            // Ties the queue to the online-user cache: when a user leaves the cache, that user's
            // queued messages are thrown away. Because the instance is never replaced, this
            // subscription lasts for the life of the process.
            OnlineUserManager.Instance.CacheUserRemove += new CacheUserNotifyeHandler(Instance_CacheUserRemove);
        }

        void Instance_CacheUserAdd(object sender, CacheUserNotifyEventArgs e)
        {
            
        }
     
        void Instance_CacheUserRemove(object sender, CacheUserNotifyEventArgs e)
        {
            // Drops every queued message for the removed user's TypeID, so messages queued for an
            // ended session are not handed out through ReadMessage later.
            _messages.RemoveKey(e.User.TypeID);
        }
        #endregion

        #region IM消息管理
        /// <summary>
        /// Delivers one already-stored message to a live session. Only users logged in through the
        /// PC web client with the IM window open get anything; for everyone else the call does
        /// nothing.
        /// </summary>
        public void WriteMessage(LoginUserInfo touser, CrmImMessageInfo msg)
        {

            #region 消息队列管理
            if (touser.IsOpendImWind && touser.LoginStyle == LoginStyle.PCWeb)
            {
                // Receivers using the Signal method get the message pushed at once through
                // chatHub.sendServerMessage. An empty ConnectionID means there is nothing to push
                // to, and the message is not queued either.
                if (touser.MsgReceiveMethod == CrmMsgReceiveMethod.Signal)
                {
                    if (!string.IsNullOrEmpty(touser.ConnectionID))
                    {
                        chatHub.sendServerMessage(touser.ConnectionID, msg);
                    }
                }
                else
                {
                    // Every other receive method falls back to the queue, from which the client
                    // collects messages through ReadMessage.
                    _messages.Enqueue(touser.TypeID, msg);
                }
            }
            #endregion
        }

        /// <summary>
        /// Takes the next queued message for the given TypeID. What comes back when nothing is
        /// queued depends on Multimap.Dequeue.
        /// </summary>
        public CrmImMessageInfo ReadMessage(string TypeID)
        {
           return _messages.Dequeue(TypeID);              
        }
        #endregion

        #region 单件对象实现
        /// <summary>
        /// 获取MessageManager环境唯一实例.
        /// </summary>
        public static MessageManager Instance
        {
            get
            {
                // Fast path: once the instance exists it is returned without taking the lock.
                if (_MessageManager != null)
                {
                    return _MessageManager;
                }

                lock (s_lock)
                {
                    // Checked again inside the lock because another thread may have created the
                    // instance between the first check and taking the lock.
                    if (_MessageManager == null)
                    {
                        MessageManager manager = new MessageManager();
                        // The instance is fully constructed before it is published, so a thread on
                        // the fast path never sees a half-built object.
                        Interlocked.Exchange(ref _MessageManager, manager);
                    }
                }

                return _MessageManager;
            }
        }
        #endregion

        #region 基础方法集合

        /// <summary>
        /// Has no body. Calling it through Instance only creates the singleton, and with it the
        /// cache subscription, if that has not happened yet.
        /// </summary>
        public void Init() { }

        /// <summary>
        /// 查询消息来源类型
        /// </summary>
        /// <returns></returns>
        public List<TreeNodeInfo> GetSourceTypeList(string sourceType)
        {
            try
            {
                List<TreeNodeInfo> list = new List<TreeNodeInfo>();

                // Produces one tree node per source type row for the given filter. A null or empty
                // table gives an empty list rather than null.
                DataTable dt = dal.SelectSourceTypeList(sourceType);
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        list.Add(new TreeNodeInfo(row, TreeType.MsgSourceType));
                    }
                }

                return list;
            }
            catch (CrmCustomException ex)
            {
                // Custom exceptions pass through unlogged. Any other exception is logged with its
                // full details and replaced by a ProgramException that carries only its message.
                // The wrapper methods below use the same pattern.
                throw ex;
            }
            catch (Exception ex)
            {
                _logger.Write(string.Format("{0}\r\n{1}", BaseUILang.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 发送信息
        /// </summary>
        /// <param name="msg">消息</param>
        /// <param name="receiverTypeIDs">接受者</param>
        /// <returns></returns>
        public CrmMsgSendResult Send(LoginUserInfo currentUser, CrmImMessageInfo msg, string smsContent, List<string> receiverTypeIDs, bool SendSmsAtOffline = false, bool IncludeSenderNameInSms = false)
        {
            // The result is returned in every case. Each failure below, thrown or caught, ends up
            // as an entry in result.Errors instead of leaving the method.
            CrmMsgSendResult result = new CrmMsgSendResult();

            try
            {
                // Removes the sender from the receiver list so no one messages themselves. This
                // changes the caller's list in place.
                receiverTypeIDs.RemoveAll(item => item == currentUser.TypeID);
                // With no receivers left, an empty result is returned: no errors and no NewMsgIDS.
                if (receiverTypeIDs.Count == 0)
                {
                    return result;
                }

                // The content checks run before the rights check, so an empty or over-long message
                // is reported even for a user without the send right.
                if (string.IsNullOrWhiteSpace(msg.Content))
                {
                    throw new BusinessException(CrmIm.CHATCONTENT_ISEMPTY, null, 100);
                }

                // Content is limited to 1000 UTF-16 characters: a length of 1000 passes and 1001
                // is rejected.
                if (msg.Content.Length > 1000)
                {
                    throw new BusinessException(CrmIm.CHATCONTENT_TOOLEN);
                }

                // Sending requires the current user's IM_Sendable special right.
                if (!new RightManager(currentUser).HasSpecialRight(RightModuleSpecialType.IM_Sendable))
                {
                    throw new CrmRightException("您没有发送消息的权限。");
                }

                // Only receivers that the data layer returns for this source type are messaged.
                // IDs it does not return are dropped silently, and if none remain the call ends
                // with an empty result.
                List<MsgRecieverInfo> tos = dal.SelectReceivers(receiverTypeIDs, msg.SourceType).Rows
                                               .Cast<DataRow>()
                                               .Select(row => new MsgRecieverInfo(row))
                                               .ToList();
                if (tos.Count == 0)
                {
                    return result;
                }

                // Reused buffer for the current batch of up to 300 receivers.
                List<MsgRecieverInfo> tmp = new List<MsgRecieverInfo>();

                // Collects the IDs of the messages handled for receivers who accept messages, each
                // followed by '|'.
                StringBuilder sb = new StringBuilder(512);
             
                // The SMS fallback needs three things in turn: the caller asks for it, the current
                // user holds IM_SmsAutoSend as Guranted, and the SMS gateway has a user name and
                // password set with SmsEnabled on. Failing any step turns the flag off for the
                // whole call.
                if (SendSmsAtOffline)      //检查是否可以短信外发
                {
                    SendSmsAtOffline = new RightManager(currentUser).GetSpecialRight(RightModuleSpecialType.IM_SmsAutoSend) == SpecialRightType.Guranted;

                    if (SendSmsAtOffline)  //检查短信网关配置是否到位
                    {
                        var smsConfig = SystemConfigManager.Create<SmsConfigInfo>(true);
                        if (!string.IsNullOrWhiteSpace(smsConfig.MobileUserName) && !string.IsNullOrWhiteSpace(smsConfig.MobileUserPassword))
                        {
                            // Once both credentials are present, the gateway's enabled switch
                            // alone decides the outcome.
                            SendSmsAtOffline = SystemConfigManager.Create<SmsConfigInfo>(true).SmsEnabled;
                        }
                        else
                        {
                            SendSmsAtOffline = false;
                        }
                    }
                }
                // Number of 300-receiver batches, rounded up. For 650 receivers, 650 % 300 is 50,
                // so 650 / 300 + 1 gives 3 batches of 300, 300 and 50. For 600 receivers the
                // remainder is 0 and there are exactly 2.
                int nSubLen = tos.Count % 300 == 0 ? tos.Count / 300 : tos.Count / 300 + 1;

                for (int j = 0; j < nSubLen; j++)
                {
                    tmp.Clear();
                    // Batch j covers receivers j*300 to j*300+299 in the order the data layer
                    // returned them.
                    tmp.AddRange(tos.Skip(j * 300).Take(300));

                    List<string> tmpReceiverTypeIDs = tmp
                                                               .Select(item => item.TypeID).ToList();

                    // One insert per batch returns the new message IDs joined by '|'. The loop
                    // below pairs IDs with receivers by position, so it relies on getting one ID
                    // per receiver, in the same order as tmpReceiverTypeIDs.
                    string[] msgIDs = dal.InsertMessage(msg, tmpReceiverTypeIDs).Split('|');

                    LoginUserInfo onlineReceiver = null;

                    for (int i = 0; i < msgIDs.Length; i++)
                    {
                        // Every receiver in the batch gets a stored row. Only those whose
                        // ReceiveMsg flag is set are pushed, texted or listed in NewMsgIDS.
                        if (tmp[i].ReceiveMsg)
                        {
                            // Online presence is checked only for PC web sessions. A receiver
                            // logged in some other way counts as offline here and may get an SMS.
                            onlineReceiver = OnlineUserManager.Instance.GetUserByTypeID(tmp[i].TypeID, LoginStyle.PCWeb);
                            // Each receiver gets their own message object with their stored ID and
                            // name, so the pushed message matches the row just inserted.
                            CrmImMessageInfo imMsg = new CrmImMessageInfo(msg);
                            imMsg.ID = int.Parse(msgIDs[i]);
                            imMsg.ReceiverName = tmp[i].Name;
                            imMsg.ReceiverTypeID = tmp[i].TypeID;


                            // Online receivers get the live message and never an SMS. Offline
                            // receivers get an SMS only if the fallback flag survived the checks
                            // above.
                            if (onlineReceiver != null)
                            {
                                WriteMessage(onlineReceiver, imMsg);
                            }
                            else if (SendSmsAtOffline)
                            {
                                try
                                {
                                    // Phone problems are thrown only to reach the catch below.
                                    // There they become an error for this one receiver, and the
                                    // loop goes on.
                                    if (string.IsNullOrWhiteSpace(tmp[i].MobilePhone))
                                    {
                                        throw new BusinessException("手机号码为空。");
                                    }
                                    if (!DataFormatValidate.IsMobileNo(tmp[i].MobilePhone))
                                    {
                                        throw new BusinessException("手机号码格式不正确。");
                                    }
                                    // A blank smsContent falls back to the message content.
                                    // Because the parameter itself is overwritten, later receivers
                                    // in the same call reuse that value.
                                    smsContent = string.IsNullOrWhiteSpace(smsContent) ? imMsg.Content : smsContent;
                                    // Sends one SMS addressed to the receiver as an employee. With
                                    // IncludeSenderNameInSms the sender's name is added in 【】
                                    // brackets, so "Meeting" from sender S becomes "Meeting【S】".
                                    List<ListItem> smsErrors = SmsDefaultManager.Instance.Send(currentUser, new List<SmsInfo>(){ new SmsInfo(){ReceiverMobile=tmp[i].MobilePhone,ReceiverName=imMsg.ReceiverName,ReceiverID=imMsg.ReceiverTypeID,
                                RecevierType=SMSRecevierType.Employee,SenderName=imMsg.SenderName,SenderTypeId=imMsg.SenderTypeID,
                                Content =IncludeSenderNameInSms?smsContent+"【"+imMsg.SenderName+"】":smsContent }});
                                    // The SMS manager reports failures as a list; only the first
                                    // entry's value is used as the error text.
                                    if (smsErrors.Count > 0)
                                    {
                                        throw new BusinessException(smsErrors[0].Value.ToString());
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // The failure is recorded with the receiver's name, and
                                    // sending continues with the next receiver. The stored message
                                    // row stays either way.
                                    result.Errors.Add(string.Format("由于{0}无法向{1}发送短信。", ex.Message, imMsg.ReceiverName));
                                }
                            }

                            // The ID is recorded whether the receiver was online, texted or
                            // neither, so NewMsgIDS ends with '|', for example "41|42|".
                            sb.Append(msgIDs[i]).Append('|');
                        }
                    }
                }

                // Reached only when every batch finishes. If an exception escapes partway through,
                // the batches already inserted stay stored but NewMsgIDS is not set.
                result.NewMsgIDS = sb.ToString();
            }
            catch (CrmCustomException cex)
            {
                // Custom exceptions become plain error messages without logging. Any other
                // exception is logged first and then added the same way.
                result.Errors.Add(cex.Message);
            }
            catch (Exception ex)
            {
                _logger.Write(string.Format("{0}\r\n{1}", BaseUILang.UNKNOWN_ERROR, ex));
                result.Errors.Add(ex.Message);
            }

            return result;
        }

        /// <summary>
        /// 发送信息
        /// </summary>
        /// <param name="msg">消息</param>
        /// <param name="receiverTypeIDs">接受者</param>
        /// <returns></returns>
        public CrmMsgSendResult Send(LoginUserInfo currentUser, CrmImMessageInfo msg, string smsContent, string receiverTypeID, bool SendSmsAtOffline = false, bool IncludeSenderNameInSms = false)
        {
            // Single-receiver form. It wraps the ID in a new list, so the sender-removal step in
            // Send only changes that temporary list.
            return this.Send(currentUser, msg, smsContent, new List<string> { receiverTypeID }, SendSmsAtOffline, IncludeSenderNameInSms);
        }

        /// <summary>
        /// 发送信息（不抛异常）
        /// </summary>
        /// <param name="msg">消息</param>
        /// <param name="receiverTypeIDs">接受者</param>
        /// <returns></returns>
        public CrmMsgSendResult SendWithoutException(LoginUserInfo currentUser, CrmImMessageInfo msg, string smsContent, List<string> receiverTypeIDs, bool SendSmsAtOffline = false, bool IncludeSenderNameInSms = false)
        {
            // Passes straight through to Send, which already reports every failure through the
            // result instead of throwing.
            return this.Send(currentUser, msg, smsContent, receiverTypeIDs, SendSmsAtOffline, IncludeSenderNameInSms);
        }

        public ListAndTotalCount<CrmImMessageInfo> GetList(CrmImMessageFilter filter)
        {
            try
            {
                List<CrmImMessageInfo> list = new List<CrmImMessageInfo>();

                CrmImMessageInfo item;
                // The data layer is expected to fill filter.TotalCount while selecting the page.
                // The total is read from the filter afterwards, not counted from the returned
                // rows.
                DataTable dt = dal.SelectList(filter);
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        item = new CrmImMessageInfo(row);

                        list.Add(item);
                    }
                }

                return new ListAndTotalCount<CrmImMessageInfo>()
                {
                    TotalCount = filter.TotalCount.Value,
                    List = list
                };
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                _logger.Write(string.Format("{0}\r\n{1}", BaseUILang.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 设置已看消息为已读
        /// </summary>
        /// <param name="msgIDs">消息ID列表</param>
        public void UpdateMessageReadState(List<int> msgIDs)
        {
            // Null or empty ID lists are ignored, and no data-layer call is made for them.
            if (msgIDs != null && msgIDs.Count > 0)
            {
                dal.UpdateMessageReadState(msgIDs);
            }
        }

       
        /// <summary>
        /// 设置消息状态为已读
        /// </summary>
        /// <param name="receiver">消息接受者ID</param>
        /// <param name="source">来源类型ID</param>
        /// <param name="sourceTypeid">来源ID</param>
        public void UpdateMessageReadState(string receiver, MessageSourceType source, string sourceTypeid)
        {
            dal.UpdateMessageReadState(receiver, source, sourceTypeid);
        }

       
        /// <summary>
        /// 设置消息状态为已读
        /// </summary>
        /// <param name="receiver">消息接受者ID</param>
        /// <param name="source">来源类型ID</param>
        /// <param name="sourceTypeid">来源ID</param>
        public void UpdateMessageReadState(string receiver, List<MessageSourceType> source, string sourceTypeid)
        {
            dal.UpdateMessageReadState(receiver, source, sourceTypeid);
        }

        public void UpdateMessageReadState(string receiver, CrmBizObjectType objecttype, string sourceTypeid)
        {
            // One business object type can map to several message source types. The list overload
            // then marks messages of all of them as read for this receiver and source ID.
            var sourcetypes=MessageSourceUtility.CrmBizObjectType2MessageSourceType(objecttype);
            UpdateMessageReadState(receiver, sourcetypes, sourceTypeid);
        }


        public void UpdateMessageReadState(string receiver, string parMessageTypeid)
        {
            dal.UpdateMessageReadState(receiver,parMessageTypeid );
        }

        /// <summary>
        /// 删除消息
        /// </summary>
        /// <param name="msgIDs">消息ID列表</param>
        public void Remove(List<int> msgIDs, bool QueryNoRead)
        {
            try
            {
                // Null or empty ID lists are ignored. QueryNoRead is passed to the data layer
                // unchanged.
                if (msgIDs != null && msgIDs.Count > 0)
                {
                    dal.Delete(msgIDs, QueryNoRead);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                _logger.Write(string.Format("{0}\r\n{1}", BaseUILang.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Limits the deletion to one receiver as well as to the source type and source ID.
        /// </summary>
        public void Remove(MessageSourceType sourceType, string receiverID, string sourceId)
        {
            try
            {

                dal.Delete(sourceType, receiverID, sourceId);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                _logger.Write(string.Format("{0}\r\n{1}", BaseUILang.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 删除消息
        /// </summary>
        /// <param name="source">来源类型ID</param>
        /// <param name="sourceTypeid">来源ID</param>
        public void Remove(MessageSourceType sourceType, string sourceId)
        {
            try
            {

                dal.Delete(sourceType,sourceId);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                _logger.Write(string.Format("{0}\r\n{1}", BaseUILang.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// isRead is passed as an int straight to the data layer, together with the source type and
        /// source ID.
        /// </summary>
        public void Remove(MessageSourceType sourceType, string sourceId, int isRead)
        {
            try
            {

                dal.Delete(sourceType, sourceId, isRead);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                _logger.Write(string.Format("{0}\r\n{1}", BaseUILang.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 清空消息
        /// </summary>
        public void Clear(string employeeId)
        {
            try
            {
                // Deletes the given employee's messages in a single data-layer call.
                dal.DeleteAllMessage(employeeId);

            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                _logger.Write(string.Format("{0}\r\n{1}", BaseUILang.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询用户列表
        /// </summary>
        /// <param name="isOnlyIncludeOnline">是否只查询在线用户</param>
        /// <param name="isIncludeSelf">是否包含自己</param>
        /// <param name="employeeID">员工ID</param>
        /// <param name="keywords">收索关键词</param>
        /// <returns></returns>
        public List<OperatorInfo> GetUserList(bool isOnlyIncludeOnline, bool isIncludeSelf, string employeeID, string keywords, string employeeCategoryTypeID, int? groupID, string messageSourceType = "")
        {
            try
            {
                List<OperatorInfo> list = new List<OperatorInfo>();

                // Leaving out the current user happens here, not in the query. With isIncludeSelf
                // false, rows whose trimmed UserTypeID equals employeeID are skipped. employeeID
                // itself is not trimmed, so it must match exactly.
                DataTable dt = dal.SelectUserList(isOnlyIncludeOnline, employeeID, keywords, employeeCategoryTypeID, groupID,messageSourceType);
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow item in dt.Rows)
                    {
                        if (isIncludeSelf)
                        {
                            list.Add(new OperatorInfo(item));
                        }
                        else if (item["UserTypeID"].ToString().Trim() != employeeID)
                        {
                            list.Add(new OperatorInfo(item));
                        }
                    }
                }
                return list;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                _logger.Write(string.Format("{0}\r\n{1}", BaseUILang.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }


        /// <summary>
        /// 查询用户列表(分页)
        /// </summary>
        /// <param name="isIncludeSelf">是否包含自己</param>
        /// <param name="employeeID">员工ID</param>
        /// <returns></returns>
        public List<OperatorInfo> GetUserList(bool isIncludeSelf, string employeeID, int pageIndex, int pageSize, bool isFirstLoad,out int totalCount,string messageSourceType="")
        {
            try
            {
                int inTotalCount = 0;
                List<OperatorInfo> list = new List<OperatorInfo>();

                // The page and totalCount come from the data layer before the current user is
                // filtered out. When that user is on the page and isIncludeSelf is false, the list
                // can hold one row fewer than pageSize while totalCount still counts that row.
                DataTable dt = dal.SelectUserList(employeeID, pageIndex, pageSize, isFirstLoad, out inTotalCount,messageSourceType);
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow item in dt.Rows)
                    {
                        if (isIncludeSelf)
                        {
                            list.Add(new OperatorInfo(item));
                        }
                        else if (item["UserTypeID"].ToString().Trim() != employeeID)
                        {
                            list.Add(new OperatorInfo(item));
                        }
                    }
                }
                // Assigned only on the success path; every failure path throws instead of
                // returning.
                totalCount = inTotalCount;
                return list;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                _logger.Write(string.Format("{0}\r\n{1}", BaseUILang.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 记录常用联系人
        /// </summary>
        /// <param name="curi"></param>
        public void AddUsedReceiver(CommonUsedReceiverInfo curi)
        {
            try
            {
                dal.InsertUsedReceiver(curi);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                _logger.Write(string.Format("{0}\r\n{1}", BaseUILang.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        #endregion

        /// <summary>
        /// 查询常用收件人列表
        /// </summary>
        /// <returns></returns>
        public List<CommonUsedReceiverInfo> GetCommonUsedReceiverList(string employeeTypeId, string messageSourceType = "")
        {
            try
            {
                List<CommonUsedReceiverInfo> list = new List<CommonUsedReceiverInfo>();

                // One entry per stored frequent receiver for the employee, optionally narrowed by
                // message source type. A table with no rows gives an empty list.
                DataTable dt = dal.SelectCommonUsedReceiverList(employeeTypeId,messageSourceType);
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow item in dt.Rows)
                    {
                        list.Add(new CommonUsedReceiverInfo(item));
                    }
                }

                return list;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                _logger.Write(string.Format("{0}\r\n{1}", BaseUILang.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 删除常用收件人
        /// </summary>
        /// <param name="receiverTypeID"></param>
        /// <param name="employeeTypeID"></param>
        public void CommonUsedReceiverRemove(string receiverTypeID, string employeeTypeID)
        {
            try
            {
                dal.DeleteCommonUsedReceiver(receiverTypeID, employeeTypeID);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                _logger.Write(string.Format("{0}\r\n{1}", BaseUILang.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }



        public void MessageExportNotepaer(LoginUserInfo currentUser, string ids)
        {
            try
            {
                dal.InsertNotepaper(currentUser.TypeID, ids);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                _logger.Write(string.Format("{0}\r\n{1}", BaseUILang.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Returns the IDs in nList that are absent from oList, keeping nList's order and any
        /// duplicates. With old [A, B] and new [B, C] the result is [C]. Each lookup scans oList,
        /// so the cost grows with the product of the two lengths.
        /// </summary>
        public List<string> GetAddReceiverList(List<string> oList, List<string> nList)
        {
            try
            {
                List<string> addReceiverList = new List<string>();
                foreach (string typeID in nList)
                {
                    if (!oList.Contains(typeID))
                    {
                        addReceiverList.Add(typeID);
                    }
                }
                return addReceiverList;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                _logger.Write(string.Format("{0}\r\n{1}", BaseUILang.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Mirror of GetAddReceiverList: returns the IDs in oList missing from nList. With old [A,
        /// B] and new [B, C] the result is [A]. Together the two give the receivers to add and to
        /// drop when a receiver list changes.
        /// </summary>
        public List<string> GetDelReceiverList(List<string> oList, List<string> nList)
        {
            try
            {
                List<string> delReceiverList = new List<string>();
                foreach (string typeID in oList)
                {
                    if (!nList.Contains(typeID))
                    {
                        delReceiverList.Add(typeID);
                    }
                }
                return delReceiverList;
            }
            catch (CrmCustomException) { throw; }
            catch (Exception ex)
            {
                _logger.Write(string.Format("{0}\r\n{1}", BaseUILang.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }


        
        public void RemoveMessageByCrmBizObjectType(CrmBizObjectType objectType, string sourceTypeId)
        {

        }
        /// <summary>
        /// Deletes schedule notices first and schedule-sent notices second for the same source ID.
        /// If the first delete throws, the second is not attempted.
        /// </summary>
        private void RemoveScheduleMessage(string sourcetypeid)
        {
            try
            {
                dal.Delete(MessageSourceType.ScheduleNotice, sourcetypeid);

                dal.Delete(MessageSourceType.ScheduleSentNotice, sourcetypeid);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                _logger.Write(string.Format("{0}\r\n{1}", BaseUILang.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Deletes the four task notice types one after another for the same source ID. A failure
        /// stops the sequence and leaves the later types in place.
        /// </summary>
        private void RemoveTaskMessage(string sourcetypeid)
        {
            try
            {
                dal.Delete(MessageSourceType.TaskArrivalNotice, sourcetypeid);

                dal.Delete(MessageSourceType.TaskPostNotice, sourcetypeid);

                dal.Delete(MessageSourceType.TaskResultNotice, sourcetypeid);

                dal.Delete(MessageSourceType.TaskResultFeedBackNotice, sourcetypeid);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                _logger.Write(string.Format("{0}\r\n{1}", BaseUILang.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

    	#region ImLine方法增加

        /// <summary>
        /// 发送一条ᨀ审通知信息
        /// </summary>
        public CrmMsgSendResult SendAuditRequestMsg(LoginUserInfo currentUser, CrmImMessageInfo imMsg, List<string> receivers, CrmBizObjectType resourceType, string resourceName, string resourceTypeAsName = null)
        {
            // Without an explicit display name, the enum's named-value dictionary supplies one. If
            // the member has no entry, its enum name is used.
            if (string.IsNullOrWhiteSpace(resourceTypeAsName))
            {
                var dict = EnumNameConvert.GetNamedEnumNameDict(typeof(CrmBizObjectType));
                resourceTypeAsName = dict.ContainsKey(resourceType.ToString()) ? dict[resourceType.ToString()].ToString() : resourceType.ToString();
            }
            // The plain text, stamped with the current server time, is kept apart and passed on as
            // the SMS body, so texts carry no link marker.
            string msgContent = string.Format("请您审批【{0}】于【{1}】提交的{2}【{3}】", imMsg.SenderName, DateTime.Now, resourceTypeAsName, resourceName);
            // The stored content gets a RESLINK marker holding the message's SourceTypeID and the
            // numeric resource type, separated by '|'.
            imMsg.Content = msgContent + string.Format("『[RESLINK:查看详情|{0}|{1}]』", imMsg.SourceTypeID, (int)resourceType);
            imMsg.Subject = resourceName;
            
            // Whether offline auditors get an SMS depends on the per-module setting returned by
            // IsSMSSendOfflineForAuditor.
            var isSmsSendOffline = IsSMSSendOfflineForAuditor(resourceType);//检查是否需要发送短信！
                
            // Uses the non-throwing send path, so a failed notification shows up only in the
            // returned result.
            return SendWithoutException(currentUser, imMsg, msgContent, receivers, isSmsSendOffline);

        }

        /// <summary>
        /// 发送一条签收通知信息
        /// </summary>
        public CrmMsgSendResult SendSignRequestMsg(LoginUserInfo currentUser, CrmImMessageInfo imMsg, List<string> receivers, CrmBizObjectType resourceType, string resourceName, string resourceTypeAsName = null)
        {
            // Same display-name fallback as in SendAuditRequestMsg.
            if (string.IsNullOrWhiteSpace(resourceTypeAsName))
            {
                var dict = EnumNameConvert.GetNamedEnumNameDict(typeof(CrmBizObjectType));
                resourceTypeAsName = dict.ContainsKey(resourceType.ToString()) ? dict[resourceType.ToString()].ToString() : resourceType.ToString();
            }
            string msgContent = string.Format("请您签收【{0}】于【{1}】提交的{2}【{3}】", imMsg.SenderName, DateTime.Now, resourceTypeAsName, resourceName);
            imMsg.Content = msgContent + string.Format("『[RESLINK:查看详情|{0}|{1}]』", imMsg.SourceTypeID, (int)resourceType);
            imMsg.Subject = resourceName;

            // Uses the receiver-side SMS setting instead of the auditor one.
            var isSmsSendOffline = IsSMSSendOfflineForReceiver(resourceType);//检查是否需要发送短信！

            return SendWithoutException(currentUser, imMsg, msgContent, receivers, isSmsSendOffline);
        }

        /// <summary>
        /// 发送一条审批结果通知信息
        /// </summary>
        public CrmMsgSendResult SendAuditResultMsg(LoginUserInfo currentUser, CrmImMessageInfo imMsg, List<string> receivers, CrmBizObjectType resourceType, string resourceName, string opinion, bool allpass, string remark, string resourceTypeAsName = null)
        {
            if (string.IsNullOrWhiteSpace(resourceTypeAsName))
            {
                var dict = EnumNameConvert.GetNamedEnumNameDict(typeof(CrmBizObjectType));
                resourceTypeAsName = dict.ContainsKey(resourceType.ToString()) ? dict[resourceType.ToString()].ToString() : resourceType.ToString();
            }
            string msgContent = string.Empty;
            // opinion is lower-cased first, so "Yes" and "YES" both match "yes".
            switch (opinion.ToLower())
            {
                case "yes":
                    // A final approval (allpass) names only the resource and the time; a single
                    // approval names the sender. A blank remark yields a null argument, which
                    // string.Format renders as nothing. A remark "ok" adds "，批注如下：ok".
                    msgContent = allpass ? string.Format("{0}【{1}】已于【{2}】全部审批通过", resourceTypeAsName, resourceName, DateTime.Now) : string.Format("【{0}】已同意{1}【{2}】{3}", imMsg.SenderName, resourceTypeAsName, resourceName, string.IsNullOrWhiteSpace(remark) ? null : "，批注如下：" + remark);
                    break;
                case "no":
                    msgContent = string.Format("【{0}】已否决{1}【{2}】{3}", imMsg.SenderName, resourceTypeAsName, resourceName, string.IsNullOrWhiteSpace(remark) ? null : "，批注如下：" + remark);
                    break;
                case "cancel":
                    msgContent = string.Format("【{0}】忽略对{1}【{2}】的审批{3}", imMsg.SenderName, resourceTypeAsName, resourceName, string.IsNullOrWhiteSpace(remark) ? null : "，并写了批注：" + remark);
                    break;
                // Any other opinion: a schedule plan is reported as a cancelled approval with an
                // optional remark. Anything else is reported as "not approved but annotated", with
                // the remark inserted even when blank.
                default:
                    if (resourceType == CrmBizObjectType.SchedulePlan)//日程安排取消审批！
                    {
                        msgContent = string.Format("【{0}】取消对{1}【{2}】的审批{3}", imMsg.SenderName, resourceTypeAsName, resourceName, string.IsNullOrWhiteSpace(remark) ? null : "，并写了批注：" + remark); 
                    }
                    else
                    {
                        msgContent = string.Format("【{0}】没有审批{1}【{2}】，但写了批注：{3}", imMsg.SenderName, resourceTypeAsName, resourceName, remark);
                    }
                    break;
            }
            imMsg.Content = msgContent + string.Format("『[RESLINK:查看详情|{0}|{1}]』", imMsg.SourceTypeID, (int)resourceType);
            imMsg.Subject = resourceName;
            // No SMS flag is passed, so the default of false applies and result notices never fall
            // back to SMS.
            return SendWithoutException(currentUser, imMsg, msgContent, receivers);
        }

        public CrmMsgSendResult SendSignResultMsg(LoginUserInfo currentUser, CrmImMessageInfo imMsg, List<string> receivers, CrmBizObjectType resourceType, string resourceName, string opinion, bool allpass, string remark, string resourceTypeAsName = null)
        {
            if (string.IsNullOrWhiteSpace(resourceTypeAsName))
            {
                var dict = EnumNameConvert.GetNamedEnumNameDict(typeof(CrmBizObjectType));
                resourceTypeAsName = dict.ContainsKey(resourceType.ToString()) ? dict[resourceType.ToString()].ToString() : resourceType.ToString();
            }
            string msgContent = string.Empty;
            // Unlike the audit version there is no "no" case. "no" and any unknown opinion both
            // produce the "not signed but annotated" text.
            switch (opinion.ToLower())
            {
                case "yes":
                    msgContent = allpass ? string.Format("{0}【{1}】已于【{2}】全部签收通过", resourceTypeAsName, resourceName, DateTime.Now) : string.Format("【{0}】已签收{1}【{2}】{3}", imMsg.SenderName, resourceTypeAsName, resourceName, string.IsNullOrWhiteSpace(remark) ? null : "，批注如下：" + remark);
                    break;                
                case "cancel":
                    msgContent = string.Format("【{0}】忽略对{1}【{2}】的签收{3}", imMsg.SenderName, resourceTypeAsName, resourceName, string.IsNullOrWhiteSpace(remark) ? null : "，批注如下：" + remark);
                    break;
                default:
                    msgContent = string.Format("【{0}】没有签收{1}【{2}】，但写了批注：{3}", imMsg.SenderName, resourceTypeAsName, resourceName, remark);
                    break;
            }
            imMsg.Content = msgContent + string.Format("『[RESLINK:查看详情|{0}|{1}]』", imMsg.SourceTypeID, (int)resourceType);
            imMsg.Subject = resourceName;
            // As with audit results, no SMS fallback is requested.
            return SendWithoutException(currentUser, imMsg, msgContent, receivers);
        }

        /// <summary>
        /// Maps a business object type to its module's setting for texting offline auditors. Types
        /// without a case return false. The method is virtual, so a subclass can supply other
        /// rules.
        /// </summary>
        public virtual bool IsSMSSendOfflineForAuditor(CrmBizObjectType bizObj)
        { 
           var enableSendSMSForAuditor = false;
            switch (bizObj)
            {
               case CrmBizObjectType.Expend:
                   enableSendSMSForAuditor = SystemConfigManager.Create<FeeConfigInfo>(true).FeeSignSMS;
                   break;
               case CrmBizObjectType.Price:
                   enableSendSMSForAuditor = SystemConfigManager.Create<PriceConfigInfo>(true).PriceSignSMS;
                   break;
               case CrmBizObjectType.Contract:
                   enableSendSMSForAuditor = SystemConfigManager.Create<ContractConfigInfo>(true).ContractSignSMS;
                   break;
               case CrmBizObjectType.Activity:
                   enableSendSMSForAuditor = SystemConfigManager.Create<ActivityConfigInfo>(true).ActivitySignSMS;
                   break;
               case CrmBizObjectType.Task:
                   enableSendSMSForAuditor = SystemConfigManager.Create<ActionConfigInfo>(true).TaskSignSMS;
                   break;
                case CrmBizObjectType.BBS:
                    enableSendSMSForAuditor = SystemConfigManager.Create<BbsConfigInfo>(true).BBSSignSMS;
                    break;
                case CrmBizObjectType.StorageInBill:
                    enableSendSMSForAuditor = SystemConfigManager.Create<StorageInBillConfigInfo>(true).StorageInBillSignSMS;
                    break;
                case CrmBizObjectType.StorageOutBill:
                    enableSendSMSForAuditor = SystemConfigManager.Create<StorageOutBillConfigInfo>(true).StorageOutBillSignSMS;
                    break;
                case CrmBizObjectType.CarUseApply:
                    enableSendSMSForAuditor = SystemConfigManager.Create<CarUseApplyConfigInfo>(true).CarUseApplySignSMS;
                    break;
                case CrmBizObjectType.CarMaintain:
                    enableSendSMSForAuditor = SystemConfigManager.Create<CarMaintainConfigInfo>(true).CarMaintainSignSMS;
                    break;
                case CrmBizObjectType.WorkFlow:
                    enableSendSMSForAuditor = SystemConfigManager.Create<WorkFlowConfigInfo>(true).WorkFlowSignSMS;
                    break;
                // The three leave and travel types share the WorkLeave setting.
                case CrmBizObjectType.WorkLeave:
                case CrmBizObjectType.TempWorkLeave:
                case CrmBizObjectType.WorkTravel:
                    enableSendSMSForAuditor = SystemConfigManager.Create<WorkLeaveConfigInfo>(true).WorkLeaveSignSMS;
                    break;
            }
            return enableSendSMSForAuditor;
        }

        /// <summary>
        /// Receiver-side counterpart of IsSMSSendOfflineForAuditor, reading each module's receive
        /// setting. Types that are not listed return false.
        /// </summary>
        public virtual bool IsSMSSendOfflineForReceiver(CrmBizObjectType bizObj)
        {
            var enableSendSMSForReceiver = false;
            switch (bizObj)
            {
                case CrmBizObjectType.Expend:
                    enableSendSMSForReceiver = SystemConfigManager.Create<FeeConfigInfo>(true).FeeRecSMS;
                    break;
                case CrmBizObjectType.Price:
                    enableSendSMSForReceiver = SystemConfigManager.Create<PriceConfigInfo>(true).PriceRecSMS;
                    break;
                case CrmBizObjectType.Contract:
                    enableSendSMSForReceiver = SystemConfigManager.Create<ContractConfigInfo>(true).ContractRecSMS;
                    break;
                case CrmBizObjectType.Activity:
                    enableSendSMSForReceiver = SystemConfigManager.Create<ActivityConfigInfo>(true).ActivityRecSMS;
                    break;
                case CrmBizObjectType.Task:
                    enableSendSMSForReceiver = SystemConfigManager.Create<ActionConfigInfo>(true).TaskRecSMS;
                    break;
                case CrmBizObjectType.BBS:
                    enableSendSMSForReceiver = SystemConfigManager.Create<BbsConfigInfo>(true).BBSRecSMS;
                    break;
                case CrmBizObjectType.StorageInBill:
                    enableSendSMSForReceiver = SystemConfigManager.Create<StorageInBillConfigInfo>(true).StorageInBillRecSMS;
                    break;
                case CrmBizObjectType.StorageOutBill:
                    enableSendSMSForReceiver = SystemConfigManager.Create<StorageOutBillConfigInfo>(true).StorageOutBillRecSMS;
                    break;
                case CrmBizObjectType.CarUseApply:
                    enableSendSMSForReceiver = SystemConfigManager.Create<CarUseApplyConfigInfo>(true).CarUseApplyRecSMS;
                    break;
                case CrmBizObjectType.CarMaintain:
                    enableSendSMSForReceiver = SystemConfigManager.Create<CarMaintainConfigInfo>(true).CarMaintainRecSMS;
                    break;
                case CrmBizObjectType.WorkFlow:
                    // Workflow is the one module whose receiver flag is WorkFlowWriteSMS rather
                    // than a RecSMS setting.
                    enableSendSMSForReceiver = SystemConfigManager.Create<WorkFlowConfigInfo>(true).WorkFlowWriteSMS;
                    break;
                case CrmBizObjectType.WorkLeave:
                case CrmBizObjectType.TempWorkLeave:
                case CrmBizObjectType.WorkTravel:
                    enableSendSMSForReceiver = SystemConfigManager.Create<WorkLeaveConfigInfo>(true).WorkLeaveRecSMS;
                    break;
            }
            return enableSendSMSForReceiver;
        }

        /// <summary>
        /// 获取状态数组
        /// 根据类型，用户也，参数获取用户是否存在未读信息
        /// </summary>
        /// <param name="UserTypeid"></param>
        /// <param name="MessageSourceType"></param>
        /// <returns></returns>
        public static bool CheckUserExistsNoReadMsg(string UserTypeid, string MessageSourceType)
        {
            // Static and independent of the singleton: each call builds its own data-access
            // object.
            return new MessageManagerDAL().CheckUserExistsNoReadMessage(UserTypeid, MessageSourceType);
        }

        ///<summary>
        ///获取状态数组
        ///根据类型，用户也，参数获取用户是否存在未读信息
        ///</summary>
        ///<param name="UserTypeid"></param>
        ///<param name="MessageSourceType"></param>
        ///<returns></returns>
        public static bool CheckUserExistsNoReadMsg(string UserTypeid, MessageType messageType, string MessageSourceType)
        {
            return new MessageManagerDAL().CheckUserExistsNoReadMessage(UserTypeid, messageType, MessageSourceType);
        }

        public static List<CrmImMsgNumInfo> CheckUserExistsNoReadMsgNumber(string UserTypeid, MessageType messageType, string MessageSourceType)
        {
            // Returns the unread counts per type exactly as the data layer produces them.
            List<CrmImMsgNumInfo> list = new MessageManagerDAL().CheckUserExistsNoReadMessageNumber(UserTypeid, messageType, MessageSourceType);
            return list; 
        }

        /// <summary>
        /// 发送系统对象修改的消息
        /// </summary>
        /// <param name="currentUser">当前用户</param>
        /// <param name="imMsg">消息</param>
        /// <param name="receivers">接受者</param>
        /// <param name="resourceType">系统对象类型</param>
        /// <param name="resourceName">系统对象名称</param>
        /// <param name="resourceTypeAsName">系统对象设置</param>
        /// <returns></returns>
        public CrmMsgSendResult SendModifyMsg(LoginUserInfo currentUser, CrmImMessageInfo imMsg, List<string> receivers, CrmBizObjectType resourceType, string resourceName, string resourceTypeAsName = null)
        {
            if (string.IsNullOrWhiteSpace(resourceTypeAsName))
            {
                var dict = EnumNameConvert.GetNamedEnumNameDict(typeof(CrmBizObjectType));
                resourceTypeAsName = dict.ContainsKey(resourceType.ToString()) ? dict[resourceType.ToString()].ToString() : resourceType.ToString();
            }
            // Modification notices follow the audit-request layout: time-stamped text as the SMS
            // body, a RESLINK marker in the stored content, and the receiver-side SMS setting.
            string msgContent = string.Format("【{0}】于【{1}】对{2}【{3}】进行了修改", imMsg.SenderName, DateTime.Now, resourceTypeAsName, resourceName);
            imMsg.Content = msgContent + string.Format("『[RESLINK:查看详情|{0}|{1}]』", imMsg.SourceTypeID, (int)resourceType);            
            imMsg.Subject = resourceName;

            var isSmsSendOffline = IsSMSSendOfflineForReceiver(resourceType);

            return SendWithoutException(currentUser, imMsg, msgContent, receivers, isSmsSendOffline);
        }
        #endregion


        /// <summary>
        /// 获取手机消息消息列表
        /// </summary>
        public ListAndTotalCount<MobileMessageInfo> GetMobileMessageDataList(LoginUserInfo currentUser, bool onlyHaveNoRead)
        {
            try
            {
                // Fixed list of source type IDs. Each row returned for it becomes one top-level
                // entry of the mobile list, even when the user has no messages of that type.
                string typeids = "001001,001002,001003,001004,001005,001006,001007,001008,001009,001010,001011,001014,001015,001016,001017,001019,001022,001027";
                List<MobileMessageInfo> list = new List<MobileMessageInfo>();
                DataTable dt = dal.SelectSourceTypeList(typeids);
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {

                        list.Add(new MobileMessageInfo
                        {
                            ParentID = row["TypeID"].ToString(),
                            ParentName = row["Name"].ToString(),
                        });

                    }
                }
                // A second fixed list, already wrapped in single quotes unlike the first, passed
                // to the data layer with the summary query.
                string SourceTypeids = "'001','001021','001018','001020','001024','001026','001025','001012','001023'";
                string MessageSourceType = currentUser.Config.MessageSourceType;
                // Turns the user's comma-separated source type setting into a quoted list,
                // doubling any single quotes inside. "a,b'c" becomes "'a','b''c'", and a blank
                // setting becomes an empty string.
                MessageSourceType = string.IsNullOrWhiteSpace(MessageSourceType) ? "" : string.Join(",", MessageSourceType.Split(',').Select(typeid => string.Format("'{0}'", typeid.Replace("'", "''"))));

                DataTable allTypes = dal.SelectMobileMessageDataList(currentUser.TypeID, onlyHaveNoRead, MessageSourceType, SourceTypeids);
                MessageHelper helper = new MessageHelper();
                if (allTypes != null && allTypes.Rows.Count > 0)
                {
                    int i = 0;
                    // Each summary row fills the entries with the matching ParentID. SortOrder is
                    // list.Count minus the row's position: with 5 entries the first row scores 5,
                    // the second 4, and so on. i advances even for rows that match no entry.
                    foreach (DataRow row in allTypes.Rows)
                    {
                        List<MobileMessageInfo> info = list.Where(item => item.ParentID == row["ParentID"].ToString()).ToList();
                        if (info != null && info.Count > 0)
                        {
                            foreach (MobileMessageInfo msginfo in info)
                            {
                                msginfo.NoReadCount = Convert.ToInt32(row["NoReadCount"]);
                                // A missing last message ID becomes 0; the other columns are
                                // converted directly.
                                msginfo.LastMessageID = row["LastMessageID"] == DBNull.Value ? 0 : Convert.ToInt32(row["LastMessageID"]);
                                msginfo.IsRead = Convert.ToBoolean(row["IsRead"]);
                                // Only the formatter's display text is kept, so markers in the
                                // stored content are not shown.
                                msginfo.LastMessageContent = helper.FormatMessage(row["LastMessageContent"].ToString()).Content;
                                msginfo.LastMessageCreateDate = Convert.ToDateTime(row["LastMessageCreateDate"]);
                                msginfo.SortOrder = list.Count - i;
                            }
                        }
                        i++;

                    }
                }
                // Sorts by SortOrder, largest first, so types appear in the order the summary
                // query returned them. Entries with no summary row keep their initial SortOrder.
                // List.Sort is not stable, so entries with equal values may swap.
                list.Sort(SortList);
                // TotalCount is the number of entries, including types with no messages.
                return new ListAndTotalCount<MobileMessageInfo>()
                {
                    TotalCount = list.Count,
                    List = list
                };
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                _logger.Write(string.Format("{0}\r\n{1}", BaseUILang.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取手机消息消息列表详细
        /// </summary>
        public ListAndTotalCount<MobileMessageInfo> GetMobileMessageDetailDataList(LoginUserInfo currentUser, string parentId, int pageIndex, int pageSize)
        {
            try
            {

                string MessageSourceType = currentUser.Config.MessageSourceType;
                // Same quoting of the user's source type setting as in GetMobileMessageDataList.
                MessageSourceType = string.IsNullOrWhiteSpace(MessageSourceType) ? "" : string.Join(",", MessageSourceType.Split(',').Select(typeid => string.Format("'{0}'", typeid.Replace("'", "''"))));

                List<int> noReadIds = new List<int>();

                int recordCount = 0;

                // The data layer returns the page of messages and sets recordCount to the total
                // across all pages.
                DataTable dt = dal.SelectMobileMessageDetailDataList(currentUser.TypeID, parentId, MessageSourceType, pageIndex, pageSize, out recordCount);

                MessageHelper helper = new MessageHelper();

                List<MobileMessageInfo> msgList = new List<MobileMessageInfo>();

                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        MessageFormatObj format = helper.FormatMessage(row["Content"].ToString());
                        // Only formatted messages whose type is -1 are collected for marking as
                        // read. Messages of any other type keep their read state after being
                        // listed.
                        if (format.isFormatted && Convert.ToInt32(format.Type) == -1)
                        {
                            noReadIds.Add(Convert.ToInt32(row["ID"]));
                        }

                        // MessageBizType and MessageBizTypeID come from the formatter's parse of
                        // the content, not from table columns.
                        msgList.Add(new MobileMessageInfo()
                        {

                            LastMessageID = Convert.ToInt32(row["ID"]),
                            Subject = row["Subject"].ToString(),
                            MessageBizType = (CrmBizObjectType)Convert.ToInt32(format.Type),
                            MessageBizTypeID = format.TypeId,
                            IsRead = Convert.ToBoolean(row["IsRead"]),
                            LastMessageContent = format.Content,
                            LastMessageCreateDate = Convert.ToDateTime(row["CreateTime"])
                        });

                    }
                }

                // Read state is updated after the page is built, so the returned IsRead values
                // still show these messages as unread.
                if (noReadIds.Count > 0)
                {
                    UpdateMessageReadState(noReadIds);
                }
                return new ListAndTotalCount<MobileMessageInfo>()
                {
                    TotalCount = recordCount,
                    List = msgList
                };

            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                _logger.Write(string.Format("{0}\r\n{1}", BaseUILang.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 排序函数
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        public int SortList(MobileMessageInfo a, MobileMessageInfo b)
        {
            //从大到小 
            return b.SortOrder - a.SortOrder;
        }

        /// <summary>
        /// 缓存自动推送消息
        /// </summary>
        public void InsertAutoUpdatePushMsg(int id,string content,int state)
        {
            try
            {
                dal.InsertAutoUpdatePushMsg(id, content, state);
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                _logger.Write(string.Format("{0}\r\n{1}", BaseUILang.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }


        /// <summary>
        /// Works like Send but with no rights check and no SMS fallback. currentUser may be null,
        /// in which case no sender is removed from the receivers. Failures are returned in the
        /// result, as in Send.
        /// </summary>
        public CrmMsgSendResult ReceiveWxMessageSendPC(LoginUserInfo currentUser, CrmImMessageInfo msg, List<string> receiverTypeIDs)
        {
            CrmMsgSendResult result = new CrmMsgSendResult();

            try
            {
                if (currentUser != null)
                { 
                    receiverTypeIDs.RemoveAll(item => item == currentUser.TypeID);
                }
                if (receiverTypeIDs.Count == 0)
                {
                    return result;
                }

                if (string.IsNullOrWhiteSpace(msg.Content))
                {
                    throw new BusinessException(CrmIm.CHATCONTENT_ISEMPTY, null, 100);
                }

                if (msg.Content.Length > 1000)
                {
                    throw new BusinessException(CrmIm.CHATCONTENT_TOOLEN);
                }


                List<MsgRecieverInfo> tos = dal.SelectReceivers(receiverTypeIDs, msg.SourceType).Rows
                                               .Cast<DataRow>()
                                               .Select(row => new MsgRecieverInfo(row))
                                               .ToList();
                if (tos.Count == 0)
                {
                    return result;
                }

                List<MsgRecieverInfo> tmp = new List<MsgRecieverInfo>();

                // Built by concatenating each handled ID with '|', the same "id|id|" layout that
                // Send produces.
                string  newMsgIDs ="";


                // Same rounded-up batching of 300 receivers as in Send.
                int nSubLen = tos.Count % 300 == 0 ? tos.Count / 300 : tos.Count / 300 + 1;

                for (int j = 0; j < nSubLen; j++)
                {
                    tmp.Clear();
                    tmp.AddRange(tos.Skip(j * 300).Take(300));

                    List<string> tmpReceiverTypeIDs = tmp
                                                               .Select(item => item.TypeID).ToList();

                    string[] msgIDs = dal.InsertMessage(msg, tmpReceiverTypeIDs).Split('|');

                    LoginUserInfo onlineReceiver = null;

                    for (int i = 0; i < msgIDs.Length; i++)
                    {
                        if (tmp[i].ReceiveMsg)
                        {
                            onlineReceiver = OnlineUserManager.Instance.GetUserByTypeID(tmp[i].TypeID, LoginStyle.PCWeb);
                            CrmImMessageInfo imMsg = new CrmImMessageInfo(msg);
                            imMsg.ID = int.Parse(msgIDs[i]);
                            imMsg.ReceiverName = tmp[i].Name;
                            imMsg.ReceiverTypeID = tmp[i].TypeID;

                            if (onlineReceiver != null)
                            {
                                // Offline receivers keep only the stored row; nothing else is
                                // attempted for them.
                                WriteMessage(onlineReceiver, imMsg);
                            }
                            newMsgIDs = newMsgIDs + msgIDs[i]+"|";
                        }
                    }
                }

                result.NewMsgIDS = newMsgIDs;
            }
            catch (CrmCustomException cex)
            {
                result.Errors.Add(cex.Message);
            }
            catch (Exception ex)
            {
                _logger.Write(string.Format("{0}\r\n{1}", BaseUILang.UNKNOWN_ERROR, ex));
                result.Errors.Add(ex.Message);
            }

            return result;
        }


        /// <summary>
        /// 更新消息下载状态
        /// </summary>
        /// <param name="ID"></param>
        /// <param name="msgContent"></param>
        /// <param name="SourceTypeID"></param>
        /// <param name="oldDownLoadState"></param>
        /// <returns></returns>
        public CrmImMessageInfo UpdateMessageDownLoadState(int ID, string msgContent, string SourceTypeID, bool oldDownLoadState)
        {
            try
            {
                // Passes the new content, source type ID and earlier download state to the data
                // layer, which returns the updated row.
                DataTable RTdt = dal.UpdateMsgContentDownLoadState(ID, msgContent, SourceTypeID, oldDownLoadState);
                if (RTdt.Rows.Count > 0)
                {
                    // Only the first returned row is used; no rows yields null.
                    return new CrmImMessageInfo(RTdt.Rows[0]);
                }
                else
                {
                    return null;
                }
            }
            catch (ProgramException)
            {
                // A ProgramException also yields null, the same as no row. Other exception types
                // propagate to the caller.
                return null;
            }
        }
    }
}
