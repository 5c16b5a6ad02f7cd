/*
 * Business-layer operations for internal mail: listing and reading mails, creating, editing and
 * deleting them, copying attachment records onto mail rows, and notifying recipients through
 * in-app messages. Each operation builds a data-layer object, and any rows it returns are wrapped
 * in InsideMailInfo, with attachments matched to each mail by ID. When a mail is created, the data
 * layer returns one or more new mail IDs. The attachment records are first bound to the first ID,
 * then re-pointed and inserted again for each further ID. Recipients are notified afterwards
 * unless the mail is a draft. Inside the try blocks, CrmCustomException passes through unchanged,
 * while any other exception is logged and rethrown as ProgramException carrying only the message
 * text.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.CommonBusiness;
using ZalvoLio.PubBusiness.Message;
using ZalvoLio.PubBusiness.RightManage;
using Newtonsoft.Json;

namespace ZalvoLio.PubBusiness.Email
{
    /// <summary>
    /// Every method reads CurrentUserInfo from the base class, whether for rights checks, creator
    /// IDs on attachments, the notification text, or scoping a single-mail lookup.
    /// </summary>
    public class InsideMailManager : CrmBllBase
    {
        /// <summary>
        /// The logged-in user goes to the base class, which exposes it as CurrentUserInfo for all
        /// later calls.
        /// </summary>
        public InsideMailManager(LoginUserInfo user): base(user)
        {
        }

        /// <summary>
        /// 首页获取邮件
        /// </summary>
        public List<InsideMailInfo> GetList(MailFilter filter)
        {
            // The list starts empty, so a result set with no mail rows returns an empty list
            // rather than null.
            List<InsideMailInfo> list = new List<InsideMailInfo>();

            MailInsideManagerDAL dal = new MailInsideManagerDAL();
            // The data set is expected to hold mail rows in table 0 and attachment rows in table
            // 1. The call sits outside the try, so its exceptions are not logged or wrapped here.
            DataSet ds = dal.SelectInsideMail(filter);
            try
            {
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    // Each mail row's ID column selects its attachments from table 1. A mail with
                    // no matching attachment rows still gets an empty list.
                    list.Add(new InsideMailInfo(dr, GetAnnexFromDataRows(ds.Tables[1], dr["ID"].ToString())));
                }
            }
            catch (CrmCustomException ex)
            {
                // Custom exceptions are rethrown as they are, so callers can tell business and
                // rights errors apart from unexpected failures.
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                // Only the message text survives in the ProgramException; the full exception,
                // including the stack, is only in the log written above.
                throw new ProgramException(ex.Message);
            }
            return list;
        }

        /// <summary>
        /// Attachments are filtered in memory with a DataTable.Select expression. For example, id
        /// "15" gives the filter CoObjectTypeID='15', and every matching row becomes one AnnexInfo;
        /// no match gives an empty list.
        /// </summary>
        public List<AnnexInfo> GetAnnexFromDataRows(DataTable dt, string id)
        {
            DataRow[] drs = dt.Select("CoObjectTypeID='" + id + "'");
            List<AnnexInfo> list = new List<AnnexInfo>();
            foreach (DataRow dr in drs)
            {
                list.Add(new AnnexInfo(dr));
            }
            return list;
        }

        /// <summary>
        /// 同步删除逻辑
        /// </summary>
        public void RemoveMail(int exPanMailID)
        {
            // The delete is keyed by the outside mail ID, not by the internal mail ID.
            MailInsideManagerDAL mailInsideDAL = new MailInsideManagerDAL();
            mailInsideDAL.DeleteMailByOutMailID(exPanMailID);
        }


        /// <summary>
        /// The rights check runs before validation, so a user without the PublicEmail special right
        /// gets CrmRightException even when the input is also invalid. action is lowercased before
        /// it is compared, so it must not be null and is matched without regard to case.
        /// </summary>
        public string Add(InsideMailInfo item, List<AnnexInfo> listAvatar, string deletedAnnexLst, string action)
        {
            //权限验证
            RightManager rightManager = new RightManager(CurrentUserInfo);
            if (!rightManager.HasSpecialRight(RightModuleSpecialType.PublicEmail))
            {
                throw new CrmRightException("对不起，您没有发送群邮件的权限。");
            }

            #region check

            if (string.IsNullOrWhiteSpace(item.Subject))
            {
                throw new BusinessException(UILang.Mail.mail_Subject_IsEmpty);
            }
            if (string.IsNullOrWhiteSpace(item.ReciverTypeID))
            {
                throw new BusinessException(UILang.Mail.mail_Recevier_IsEmpty);
            }
            if (string.IsNullOrWhiteSpace(item.Content))
            {
                // Blank content is normalised to an empty string instead of being rejected, so
                // only the subject and the receiver are required.
                item.Content = string.Empty;
            }

            #endregion check
            // This stays null unless the action reuses an existing mail. In that case it holds the
            // original mail's attachments that the caller did not remove.
            List<AnnexInfo> transDownAnnos = null;
            if (action.ToLower() == "resend" || action.ToLower() == "replay" || action.ToLower() == "forward")
            {
                // item.ID must have a value here, because the attachments being carried over are
                // those stored against the mail being resent, replied to or forwarded.
                transDownAnnos = new AnnexManager(CurrentUserInfo).GetList(new AnnexFilter() { CobjectType = CrmBizObjectType.Email, CobjectTypeID = item.ID.Value.ToString(), });
                if (!string.IsNullOrEmpty(deletedAnnexLst))
                {
                    // deletedAnnexLst is a comma-separated list of attachment IDs. For example,
                    // "3,7" against attachments 3, 5 and 7 keeps only 5.
                    var residueLst = transDownAnnos.Where(a => !deletedAnnexLst.Split(',').Contains(a.Id.Value.ToString())).ToList();
                    // The filtered result is copied back into the same list instance, which is the
                    // one used by the insert loop below.
                    transDownAnnos.Clear();
                    transDownAnnos.AddRange(residueLst);
                }
            }
            List<string> EmployeeIDLst;
            List<string> ReceiveMailIDLst;
            // The insert returns the new mail IDs. Its out lists pair recipient employee IDs with
            // their received-mail IDs by index, and SendMailMsg relies on that pairing. The insert
            // runs before the try, so a failure here is not logged by this method.
            List<string> insertMailIDLst = new MailInsideManagerDAL().InsertInsideMail(item, out EmployeeIDLst, out ReceiveMailIDLst);
            try
            {
                // The same AnnexInfo objects are re-pointed to each mail ID in turn and inserted
                // again, so every inserted copy depends on the field values at the moment of its
                // Insert call.
                if (transDownAnnos != null && transDownAnnos.Count > 0)
                {
                    AnnexManagerDAL dal = new AnnexManagerDAL();
                    foreach (AnnexInfo avatarItem in transDownAnnos)
                    {
                        avatarItem.CoObject = CrmBizObjectType.Email;
                        // Index 0 is the mail that this method returns, so it receives the first
                        // copy of the carried-over attachments.
                        avatarItem.CoObjectTypeID = insertMailIDLst[0];
                        avatarItem.CreatorTypeID = CurrentUserInfo.TypeID;
                    }
                    dal.Insert(transDownAnnos);
                    for (int i = 1; i < insertMailIDLst.Count; i++)
                    {
                        // Blank IDs in the returned list are skipped, so no attachment copies are
                        // made for them.
                        if (!string.IsNullOrWhiteSpace(insertMailIDLst[i]))
                        {
                            foreach (AnnexInfo avatarItem in transDownAnnos)
                            {
                                avatarItem.CoObject = CrmBizObjectType.Email;
                                avatarItem.CoObjectTypeID = insertMailIDLst[i];
                                avatarItem.CreatorTypeID = CurrentUserInfo.TypeID;
                            }
                            dal.Insert(transDownAnnos);
                        }
                    }
                }
                // Newly uploaded attachments go through AnnexManager.Add only for the first mail
                // ID. The extra copies for the other IDs go straight to the data layer.
                if (listAvatar != null && listAvatar.Count > 0)
                {
                    foreach (AnnexInfo avatarItem in listAvatar)
                    {
                        avatarItem.CoObject = CrmBizObjectType.Email;
                        avatarItem.CoObjectTypeID = insertMailIDLst[0];
                        avatarItem.CreatorTypeID = CurrentUserInfo.TypeID;
                    }
                    new AnnexManager(CurrentUserInfo).Add(listAvatar);
                    AnnexManagerDAL dal = new AnnexManagerDAL();
                    for (int i = 1; i < insertMailIDLst.Count; i++)
                    {
                        if (!string.IsNullOrWhiteSpace(insertMailIDLst[i]))
                        {
                            foreach (AnnexInfo avatarItem in listAvatar)
                            {
                                avatarItem.CoObjectTypeID = insertMailIDLst[i];
                                avatarItem.CoObject = CrmBizObjectType.Email;
                                avatarItem.CreatorTypeID = CurrentUserInfo.TypeID;
                            }
                            dal.Insert(listAvatar);
                        }
                    }
                }
                // Drafts are saved with their attachments but produce no notification messages.
                if (item.MailType != MailType.Draft)
                {
                    SendMailMsg(EmployeeIDLst, ReceiveMailIDLst, item.Subject);
                }
                // Only the first inserted ID is returned, even when several mail rows were
                // created.
                return insertMailIDLst[0];
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// This overload has the same rights check, validation and notification as the action-based
        /// Add, but it carries no attachments over from an earlier mail. It also inserts every
        /// attachment copy, including the first, directly through the data layer.
        /// </summary>
        public string Add(InsideMailInfo item, List<AnnexInfo> listAvatar)
        {
            //权限验证
            RightManager rightManager = new RightManager(CurrentUserInfo);
            if (!rightManager.HasSpecialRight(RightModuleSpecialType.PublicEmail))
            {
                throw new CrmRightException("对不起，您没有发送群邮件的权限。");
            }

            #region check

            if (string.IsNullOrWhiteSpace(item.Subject))
            {
                throw new BusinessException(UILang.Mail.mail_Subject_IsEmpty);
            }
            if (string.IsNullOrWhiteSpace(item.ReciverTypeID))
            {
                throw new BusinessException(UILang.Mail.mail_Recevier_IsEmpty);
            }
            if (string.IsNullOrWhiteSpace(item.Content))
            {
                item.Content = string.Empty;
            }

            #endregion check

            List<string> EmployeeIDLst;
            List<string> ReceiveMailIDLst;
            List<string> insertMailIDLst = new MailInsideManagerDAL().InsertInsideMail(item, out EmployeeIDLst, out ReceiveMailIDLst);
            try
            {
                if (listAvatar != null && listAvatar.Count > 0)
                {
                    AnnexManagerDAL dal = new AnnexManagerDAL();
                    foreach (AnnexInfo avatarItem in listAvatar)
                    {
                        avatarItem.CoObject = CrmBizObjectType.Email;
                        avatarItem.CoObjectTypeID = insertMailIDLst[0];
                        avatarItem.CreatorTypeID = CurrentUserInfo.TypeID;
                    }
                    dal.Insert(listAvatar);
                    for (int i = 1; i < insertMailIDLst.Count; i++)
                    {
                        if (!string.IsNullOrWhiteSpace(insertMailIDLst[i]))
                        {
                            foreach (AnnexInfo avatarItem in listAvatar)
                            {
                                // Only the mail ID is changed for the extra copies, because the
                                // object type and creator were already set in the first loop and
                                // stay on the same objects.
                                avatarItem.CoObjectTypeID = insertMailIDLst[i];
                            }
                            dal.Insert(listAvatar);
                        }
                    }
                }
                if (item.MailType != MailType.Draft)
                {
                    SendMailMsg(EmployeeIDLst, ReceiveMailIDLst, item.Subject);
                }
                return insertMailIDLst[0];
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        public void SendMailMsg(List<string> Receiver, List<string> ReceiveMailID, string EmailSubject)
        {
            // Nothing is sent when there are no receivers or when the two lists differ in length,
            // so a mismatch silently drops every notification.
            if (Receiver.Count == 0 || Receiver.Count != ReceiveMailID.Count)
            {
                return;
            }
            //新消息方式发送
            for (int i = 0; i < Receiver.Count; i++)
            {
                // The shared MessageManager instance is read on each pass and does not carry state
                // between recipients.
                MessageManager msgManager = MessageManager.Instance;
                LoginUserInfo User = CurrentUserInfo;
                CrmImMessageInfo messageInfo = new CrmImMessageInfo();
                // The message embeds a resource-link token holding the recipient's received-mail
                // ID, the integer value of the Email object type and a false flag. The send time
                // comes from DateTime.Now, formatted with the current culture. For example,
                // subject "Q3" and ID "42" produce a link section of the form |42|<Email
                // type>|false.
                messageInfo.Content = "邮件通知：" + CurrentUserInfo.Name + "于" + DateTime.Now + "给你发送了邮件,邮件名称：" + EmailSubject +
                                      "『[RESLINK:查看详情" +
                                      "|" + ReceiveMailID[i] + "|" + (int)CrmBizObjectType.Email + "|false" + "]』";
                messageInfo.MsgType = MessageType.Normal;
                // The stored sender name and type are the admin constants, while the Send call
                // below still receives the current user.
                messageInfo.SenderName = ConstDefined.AdminName;
                messageInfo.SenderTypeID = ConstDefined.AdminTypeID;
                messageInfo.BeginSendTime = DateTime.Now;
                messageInfo.IsRead = false;
                messageInfo.SourceType = MessageSourceType.Email;

                // SourceTypeID ties the message to the recipient's own received-mail row, not to
                // the sender's mail.
                messageInfo.SourceTypeID = ReceiveMailID[i];
                messageInfo.Subject = EmailSubject;
                // Each call sends to exactly one recipient, the employee at the same index as the
                // received-mail ID used in the content.
                msgManager.Send(User, messageInfo, null, Receiver[i], false, false);
            }
        }

        /// <summary>
        /// 批量删除邮件
        /// </summary>
        public void Remove(List<int> ids)
        {
            MailInsideManagerDAL dal = new MailInsideManagerDAL();
            // The whole ID list is passed to the data layer in one call. This method does nothing
            // else, such as removing attachments.
            dal.DeleteInSideMail(ids);
        }

        /// <summary>
        /// Edit checks the subject and receiver but makes no rights check and leaves Content as
        /// given. It returns every mail ID that the update reports.
        /// </summary>
        public List<string> Edit(InsideMailInfo item, string jsonAnnex)
        {
            if (string.IsNullOrWhiteSpace(item.Subject))
            {
                throw new BusinessException(UILang.Mail.mail_Subject_IsEmpty);
            }
            if (string.IsNullOrWhiteSpace(item.ReciverTypeID))
            {
                throw new BusinessException(UILang.Mail.mail_Recevier_IsEmpty);
            }
            AnnexManager annexManager=new AnnexManager(CurrentUserInfo);
            AnnexFilter filter=new AnnexFilter();
            filter.CobjectType = CrmBizObjectType.Email;
            filter.CobjectTypeID = item.ID.Value.ToString();
            // The existing attachments are read before the update, so the set captured is the one
            // stored under the original mail ID.
            List<AnnexInfo> oldAnnexs = annexManager.GetList(filter);
            List<string> InsideMailID = new MailInsideManagerDAL().UpdateInSideMail(item);
            if (!string.IsNullOrWhiteSpace(jsonAnnex))
            {
                // A JSON value of "null" deserialises to null, which the following check treats
                // the same as an empty list.
                List<AnnexInfo> list = (List<AnnexInfo>)JsonConvert.DeserializeObject(jsonAnnex, typeof(List<AnnexInfo>));
                if (list != null && list.Count > 0)
                {
                    foreach (AnnexInfo avatarItem in list)
                    {
                        avatarItem.CoObject = CrmBizObjectType.Email;
                        // The first mail ID gets the new attachments through AnnexManager.Add, and
                        // further IDs get direct data-layer inserts.
                        avatarItem.CoObjectTypeID = InsideMailID[0];
                        avatarItem.CreatorTypeID = CurrentUserInfo.TypeID;
                    }
                    new AnnexManager(CurrentUserInfo).Add(list);
                    AnnexManagerDAL dal = new AnnexManagerDAL();
                    // Unlike Add, this loop does not skip blank IDs, so every returned ID receives
                    // a copy.
                    for (int i = 1; i < InsideMailID.Count; i++)
                    {
                        foreach (AnnexInfo avatarItem in list)
                        {
                            avatarItem.CoObject = CrmBizObjectType.Email;
                                avatarItem.CoObjectTypeID = InsideMailID[i];
                                avatarItem.CreatorTypeID = CurrentUserInfo.TypeID;
                        }
                        dal.Insert(list);
                    }
                }
            }
            // The attachments captured before the update are inserted again for every returned
            // mail ID, after any newly supplied ones.
            if (oldAnnexs.Count > 0)
            {
                AnnexManagerDAL dal = new AnnexManagerDAL();
                foreach (AnnexInfo avatarItem in oldAnnexs)
                {
                    avatarItem.CoObject = CrmBizObjectType.Email;
                    avatarItem.CoObjectTypeID = InsideMailID[0];
                    avatarItem.CreatorTypeID = CurrentUserInfo.TypeID;
                }
                dal.Insert(oldAnnexs);
                for (int i = 1; i < InsideMailID.Count; i++)
                {
                    foreach (AnnexInfo avatarItem in oldAnnexs)
                    {
                        avatarItem.CoObject = CrmBizObjectType.Email;
                        avatarItem.CoObjectTypeID = InsideMailID[i];
                        avatarItem.CreatorTypeID = CurrentUserInfo.TypeID;
                    }
                    dal.Insert(oldAnnexs);
                }
            }
            return InsideMailID;
        }

        public void RemoveAll(string senderTypeID, MailType mailType)
        {
            MailInsideManagerDAL dal = new MailInsideManagerDAL();
            // The delete covers every mail of the given type for the given sender, in one
            // data-layer call.
            dal.DeleteALL(senderTypeID, mailType);
        }

        public void SendMailFormDraft(List<int> idLst)
        {
            MailInsideManagerDAL dal = new MailInsideManagerDAL();
            // The listed drafts are updated in one call, and no notification messages are sent
            // from here.
            dal.UpdateDrafts(idLst);
        }

        /// <summary>
        /// 获取邮箱邮件的单个信息
        /// </summary>
        public InsideMailInfo GetItemInfo(int id,bool hasAnnex=false)
        {
            int OutMailPreID = 0;
            int OutMailNextID = 0;
            MailInsideManagerDAL dal = new MailInsideManagerDAL();
            // The lookup is scoped to the current user's TypeID. It also returns the previous and
            // next mail IDs, which are used for navigation.
            DataTable drs = dal.SelectInsideMailInfo(CurrentUserInfo.TypeID, id, out OutMailPreID, out OutMailNextID);
            if (drs.Rows.Count == 0)
            {
                // A missing mail raises BusinessException before the try, so it reaches the caller
                // without being logged.
                throw new BusinessException(UILang.Mail.Mail_NotFound);
            }
            try
            {
                InsideMailInfo info = null;
                if (hasAnnex)
                {
                    // Attachments are loaded only on request, through AnnexManager, using the mail
                    // ID as the object-type key.
                    info = new InsideMailInfo(drs.Rows[0], new AnnexManager(CurrentUserInfo).GetList(new AnnexFilter() { CobjectTypeID = id.ToString(), CobjectType = CrmBizObjectType.Email }));
                    info.MailPreID = OutMailPreID;
                    info.MailNextID = OutMailNextID;
                }
                else
                {
                    info = new InsideMailInfo(drs.Rows[0]);
                }
                info.MailPreID = OutMailPreID;
                info.MailNextID = OutMailNextID;
                // The receiver list is always loaded, even when hasAnnex is false.
                info.EmployeeList = GetReceiverEmployees(id);
                if (info.MailType != MailType.Send)
                {
                    // For any type other than Send, the displayed receiver name is rebuilt from
                    // the receiver employees. For example, receivers Ann and Bob give "Ann,Bob",
                    // while Send mails keep the stored value.
                    info.ReciverName = string.Join(",", info.EmployeeList.Select(emp => emp.Name));
                }
                return info;
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取邮件的单个信息
        /// </summary>
        public int GetItemIDByOutMailID(int OutMailid)
        {
            try
            {
                MailInsideManagerDAL dal = new MailInsideManagerDAL();
                // This maps an outside mail ID to the matching internal mail ID, and data-layer
                // failures are logged and wrapped.
                int id = dal.SelectInsideMailIDByOutMailID(OutMailid);
                return id;
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 邮件未读个数
        /// </summary>
        public int GetNotReadNum(string employeeTypeID)
        {
            MailInsideManagerDAL dal = new MailInsideManagerDAL();
            // The unread count comes straight from the data layer for the employee given, not from
            // CurrentUserInfo.
            return dal.SelectNotRead(employeeTypeID);
        }

        /// <summary>
        /// 设置已阅状态
        /// </summary>
        public void EditIsRead(int id)
        {
            MailInsideManagerDAL dal = new MailInsideManagerDAL();
            // The read flag is updated by mail ID without checking who the current user is.
            dal.UpdateIsRead(id);
        }

        /// <summary>
        /// 获取邮件收件员工列表
        /// </summary>
        /// <param name="id">邮件ID</param>
        public List<MailReceiverListItem> GetReceiverEmployees(int id)
        {
            try
            {
                List<MailReceiverListItem> list = new List<MailReceiverListItem>();
                DataTable dt = new MailInsideManagerDAL().GetReceiveEmployees(id);
                foreach (DataRow dr in dt.Rows)
                {
                    // Each receiver row supplies TypeID and Name. A DBNull value becomes an empty
                    // string through ToString.
                    list.Add(new MailReceiverListItem() { TypeID = dr["TypeID"].ToString(), Name = dr["Name"].ToString() });
                }
                return list;
            }
            catch (CrmCustomException)
            {
                // A bare throw rethrows custom exceptions with their original stack intact.
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        public List<MailReceiverListItem> GetReceiverEmployeesByOutMailID(int id)
        {
            try
            {
                List<MailReceiverListItem> list = new List<MailReceiverListItem>();
                // This works the same as GetReceiverEmployees, but the receivers are looked up by
                // outside mail ID.
                DataTable dt = new MailInsideManagerDAL().GetReceiveEmployeesByOutMailID(id);
                foreach (DataRow dr in dt.Rows)
                {
                    list.Add(new MailReceiverListItem() { TypeID = dr["TypeID"].ToString(), Name = dr["Name"].ToString() });
                }
                return list;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        public void SetInsideMailIsRead(int id)
        {
            try
            {
                // This calls a different data-layer update from EditIsRead, and unlike EditIsRead
                // it logs and wraps unexpected failures.
                new MailInsideManagerDAL().UpdateInsideMailIsRead(id);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
    }
}
