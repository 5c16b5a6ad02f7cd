/*
 * Business logic for in-site mail: listing, sending, editing, deleting, reading and counting
 * messages, mostly by delegating to the mail DAL and wrapping its results. Sending first checks
 * the group-mail right and validates the item. The DAL insert returns a list of mail IDs, and
 * attachments are written once for each non-blank ID. Unless the mail is a draft, each receiver
 * then gets an IM notice. Most methods pass CrmCustomException through unchanged; any other
 * exception is logged with the unknown-error text and rethrown as ProgramException carrying only
 * the message.
 */
using ZalvoLio.DAL;
using ZalvoLio.Model;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.BLL
{
    /// <summary>
    /// 站内邮件管理
    /// </summary>
    public class InsideMailManager : CrmBllBase
    {
        /// <summary>
        /// 获取邮件列表
        /// </summary>
        /// <param name="filter">过滤条件</param>
        /// <returns>返回邮件集合</returns>
        public List<InsideMailInfo> GetList(MailFilter filter)
        {
            List<InsideMailInfo> result = new List<InsideMailInfo>();
            // The DataSet carries mail rows in table 0 and attachment rows in table 1. The two
            // tables are matched by text, attachment CoObjectTypeID against mail ID.
            DataSet dt = new ZalvoLio.PubBusiness.Email.MailInsideManagerDAL().SelectInsideMail(filter);
            try
            {
                foreach (DataRow dr in dt.Tables[0].Rows)
                {
                    // Each mail row gets the attachments keyed to its own ID. For example, a row
                    // with ID 15 collects the rows whose CoObjectTypeID is '15', and a mail with
                    // no such rows gets an empty list.
                    result.Add(new InsideMailInfo(dr, GetAnnexFromDataRows(dt.Tables[1], dr["ID"].ToString())));
                }
                return result;
            }
            catch (CrmCustomException ex)
            {
                // Custom CRM exceptions reach the caller as they are. Only unexpected ones are
                // logged and converted below.
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Uses a DataTable.Select expression that compares the CoObjectTypeID column with id as
        /// quoted text. If nothing matches, the result is an empty list rather than null.
        /// </summary>
        public List<AnnexInfo> GetAnnexFromDataRows(DataTable dt, string id)
        {
            DataRow[] rows = dt.Select("CoObjectTypeID='" + id + "'");
            List<AnnexInfo> lst = new List<AnnexInfo>();
            foreach (DataRow dr in rows)
            {
                lst.Add(new AnnexInfo(dr));
            }
            return lst;
        }


        /// <summary>
        /// Deletes by external mail ID, not by in-site mail ID, and has no right check or error
        /// wrapping.
        /// </summary>
        public void RemoveMail(int exPanMailID)
        {
            new ZalvoLio.PubBusiness.Email.MailInsideManagerDAL().DeleteMailByOutMailID(exPanMailID);
        }

        /// <summary>
        ///  发送站内邮件
        /// </summary>
        /// <param name="item">站内邮件</param>
        /// <param name="listAvatar">上传的附件列表</param>
        /// <param name="deletedAnnexLst">从转发、回复、重发的邮件中删除了的附件ID集合</param>
        /// <param name="action">保存的类型（正常发送、转发、回复、重发）</param>
        /// <returns>返回第一封邮件的ID</returns>
        public string Add(InsideMailInfo item, List<AnnexInfo> listAvatar, string deletedAnnexLst, string action)
        {
            // The right check runs before any validation or database work. A user without the
            // group-mail right gets a CrmRightException with a fixed message.
            if (!new RightManager().HasOperationRight(RightModuleSpecialType.SendGroupMail))
            {
                throw new CrmRightException("对不起，您没有发送群邮件的权限。");
            }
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
                // Blank or whitespace-only content is stored as an empty string, never null.
                // Subject and receivers, by contrast, are required.
                item.Content = string.Empty;
            }

            List<AnnexInfo> lstAnnex = null;

            // The action is matched case-insensitively. Only resend, replay and forward copy the
            // attachments of the source mail item.ID, which must then have a value. Any other
            // action leaves lstAnnex null and skips that block.
            if (action.ToLower() == "resend" || action.ToLower() == "replay" || action.ToLower() == "forward")
            {
                lstAnnex = new AnnexManager().GetList(new AnnexFilter()
                {
                    CobjectType = CrmBizObjectType.SGL_InsideMail,
                    CobjectTypeID = item.ID.Value.ToString()
                });
                if (!string.IsNullOrEmpty(deletedAnnexLst))
                {
                    // deletedAnnexLst is a comma-separated list of attachment IDs to drop from the
                    // copied set. For example, "3,7" removes the attachments with ID 3 and 7 and
                    // keeps the rest.
                    lstAnnex = lstAnnex.Where(a => (!deletedAnnexLst.Split(',').Contains(a.ID.Value.ToString()))).ToList();
                }
            }

            try
            {
                List<string> receiverMailIDLst;
                List<string> receiverLst;
                // Index 0 of the returned ID list is treated as the main mail and is what this
                // method returns. The out lists pair each receiver with that receiver's mail ID,
                // by position, for the notifications below.
                List<string> lstMailID = new ZalvoLio.PubBusiness.Email.MailInsideManagerDAL().InsertInsideMail(item, out receiverLst, out receiverMailIDLst);
                if (lstAnnex != null)
                {
                    if (lstAnnex.Count > 0)
                    {
                        AnnexManagerDAL annexDal = new AnnexManagerDAL();
                        // The same AnnexInfo objects are reused for every insert. Only their owner
                        // ID is rewritten before each one, so after the loops they point at the
                        // last mail ID.
                        foreach (var v in lstAnnex)
                        {
                            v.CoObject = CrmBizObjectType.SGL_InsideMail;
                            v.CoObjectTypeID = lstMailID[0];
                            v.CreatorTypeID = base.CurrentUserInfo.TypeID;//V4.4需求，新建临时附件权限时，如果不记录来源就会不显示出来
                        }
                        annexDal.Insert(lstAnnex);
                        // Index 0 was written just above, so copies start at index 1. Blank IDs
                        // are skipped; for example, IDs ["10","11",""] produce inserts for 10 and
                        // 11 only.
                        for (int i = 1; i < lstMailID.Count; i++)
                        {
                            if (!string.IsNullOrWhiteSpace(lstMailID[i]))
                            {
                                foreach (var v in lstAnnex)
                                {
                                    v.CoObject = CrmBizObjectType.SGL_InsideMail;
                                    v.CoObjectTypeID = lstMailID[i];
                                    v.CreatorTypeID = base.CurrentUserInfo.TypeID;
                                }
                                annexDal.Insert(lstAnnex);
                            }
                        }
                    }

                }

                if (listAvatar != null)
                {
                    if (listAvatar.Count > 0)
                    {
                        foreach (var va in listAvatar)
                        {
                            va.CoObject = CrmBizObjectType.SGL_InsideMail;
                            va.CoObjectTypeID = lstMailID[0];
                            va.CreatorTypeID = base.CurrentUserInfo.TypeID;
                        }
                        // The first copy of the uploaded files goes through AnnexManager.Add.
                        // Further copies for the other mail IDs are written straight through the
                        // DAL.
                        new AnnexManager().Add(listAvatar);
                        AnnexManagerDAL annexDal = new AnnexManagerDAL();
                        for (int i = 1; i < lstMailID.Count; i++)
                        {
                            if (!string.IsNullOrWhiteSpace(lstMailID[i]))
                            {
                                foreach (var v in listAvatar)
                                {
                                    v.CoObjectTypeID = lstMailID[i];
                                    v.CoObject = CrmBizObjectType.SGL_InsideMail;
                                    v.CreatorTypeID = base.CurrentUserInfo.TypeID;
                                }
                                annexDal.Insert(listAvatar);
                            }
                        }
                    }
                }
                // Drafts are stored along with their attachments, but receivers are not notified.
                if (item.MailType != MailType.Draft)
                {
                    SendMailMsg(receiverLst, receiverMailIDLst, item.Subject);
                }

                return lstMailID[0];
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
        /// This overload never copies attachments from an earlier mail and has no action argument.
        /// The DAL insert runs outside the try block, so its exceptions reach the caller without
        /// being logged or wrapped.
        /// </summary>
        public string Add(InsideMailInfo item, List<AnnexInfo> listAvatar)
        {
            if (!new RightManager().HasOperationRight(RightModuleSpecialType.SendGroupMail))
            {
                throw new CrmRightException("对不起，您没有发送群邮件的权限。");
            }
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


            List<string> receiverMailIDLst;
            List<string> receiverLst;
            List<string> lstMailID = new ZalvoLio.PubBusiness.Email.MailInsideManagerDAL().InsertInsideMail(item, out receiverLst, out receiverMailIDLst);

            try
            {
                if (listAvatar != null)
                {
                    if (listAvatar.Count > 0)
                    {
                        ///附件封装
                        AnnexManagerDAL annexDal = new AnnexManagerDAL();
                        foreach (var v in listAvatar)
                        {
                            v.CoObject = CrmBizObjectType.SGL_InsideMail;
                            // Each uploaded file is first bound to the main mail ID and stamped
                            // with the current user as creator.
                            v.CoObjectTypeID = lstMailID[0];
                            v.CreatorTypeID = base.CurrentUserInfo.TypeID;
                        }
                        annexDal.Insert(listAvatar);
                        for (int i = 1; i < lstMailID.Count; i++)
                        {
                            if (!string.IsNullOrWhiteSpace(lstMailID[i]))
                            {
                                foreach (var v in listAvatar)
                                {
                                    // CoObject and CreatorTypeID were already set in the first
                                    // pass, so only the owner ID changes per copy.
                                    v.CoObjectTypeID = lstMailID[i];
                                }
                                annexDal.Insert(listAvatar);
                            }
                        }
                    }
                }

                if (item.MailType != MailType.Draft)
                {
                    SendMailMsg(receiverLst, receiverMailIDLst, item.Subject);
                }
                // Returns only the first mail ID; the other IDs are used solely for attachment
                // copies and notifications.
                return lstMailID[0];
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
            // Receivers and mail IDs are paired by index. If there are no receivers or the counts
            // differ, no message is sent at all and nothing is reported.
            if (Receiver.Count == 0 || Receiver.Count != ReceiveMailID.Count) { return; }
            MessageManager messageManager = new MessageManager();
            for (int i = 0; i < Receiver.Count; i++)
            {
                // Each notice names the current user, the current time and the subject, and ends
                // with a RESLINK token. The token holds the receiver's own mail ID and the numeric
                // in-site mail object type. It is sent under the admin type ID.
                messageManager.Send(new CrmImMessageInfo()
                {
                    Content = "邮件通知：" + this.CurrentUserInfo.Name + "于" + DateTime.Now + "给你发送了邮件,邮件名称：" + EmailSubject + "『[RESLINK:查看详情|" + ReceiveMailID[i] + "|" + (int)CrmBizObjectType.SGL_InsideMail + "|false]』",
                    MsgType = MessageType.Normal,
                    SenderName = "管理员",
                    SenderTypeID = ConstDefined.AdminTypeID,
                    BeginSendTime = DateTime.Now,
                    IsRead = false,
                    SourceType = MessageSourceType.Email,
                    SourceTypeID = ReceiveMailID[i]
                }, Receiver[i], false, false);
            }
        }
        /// <summary>
        /// 批量删除站内邮件
        /// </summary>
        /// <param name="ids">邮件ＩＤ集合</param>
        public void Remove(List<int> ids)
        {
            // Bulk delete goes straight to the DAL, with no right check or error wrapping.
            new ZalvoLio.PubBusiness.Email.MailInsideManagerDAL().DeleteInSideMail(ids);
        }
        /// <summary>
        /// 编辑站内邮件
        /// </summary>
        /// <param name="item">站内邮件相关信息</param>
        /// <param name="jsonAnnex">邮件附件列表</param>
        public List<string> Edit(InsideMailInfo item, string jsonAnnex)
        {
            // Edit validates the subject and receivers but has no right check and leaves blank
            // content as it is. Unlike Add, it does not notify receivers.
            if (string.IsNullOrWhiteSpace(item.Subject))
            {
                throw new BusinessException(UILang.Mail.mail_Subject_IsEmpty);
            }
            if (string.IsNullOrWhiteSpace(item.ReciverTypeID))
            {
                throw new BusinessException(UILang.Mail.mail_Recevier_IsEmpty);
            }

            ///从数据库中取出该mail的附件
            List<AnnexInfo> lstOldAnnex = new AnnexManager().GetList(new AnnexFilter()
            {
                CobjectType = CrmBizObjectType.SGL_InsideMail,
                CobjectTypeID = item.ID.Value.ToString()
            });

            // The existing attachments of item.ID are read before this update runs. They are
            // written again below for every ID the update returns.
            List<string> lstMailID = new ZalvoLio.PubBusiness.Email.MailInsideManagerDAL().UpdateInSideMail(item);

            if (!string.IsNullOrWhiteSpace(jsonAnnex))
            {
                // The attachment list comes in as JSON and is read with Json.NET. A null or empty
                // result skips this block.
                List<AnnexInfo> lst = JsonConvert.DeserializeObject(jsonAnnex, typeof(List<AnnexInfo>)) as List<AnnexInfo>;
                if (lst != null)
                {
                    if (lst.Count > 0)
                    {
                        foreach (var v in lst)
                        {
                            v.CoObject = CrmBizObjectType.SGL_InsideMail;
                            v.CoObjectTypeID = lstMailID[0];
                            v.CreatorTypeID = base.CurrentUserInfo.TypeID;
                        }
                        new AnnexManager().Add(lst);
                        AnnexManagerDAL annexDal = new AnnexManagerDAL();
                        // Every index from 1 onward gets a copy here; blank IDs are not filtered
                        // out as they are in Add.
                        for (int i = 1; i < lstMailID.Count; i++)
                        {
                            foreach (var v in lst)
                            {
                                v.CoObject = CrmBizObjectType.SGL_InsideMail;
                                v.CoObjectTypeID = lstMailID[i];
                                v.CreatorTypeID = base.CurrentUserInfo.TypeID;
                            }
                            annexDal.Insert(lst);
                        }
                    }
                }
            }

            // The old attachments are inserted again under each returned mail ID. As in Add, the
            // same objects are rewritten and reused for each insert.
            if (lstOldAnnex.Count > 0)
            {
                AnnexManagerDAL annexDal = new AnnexManagerDAL();
                foreach (var v in lstOldAnnex)
                {
                    v.CoObject = CrmBizObjectType.SGL_InsideMail;
                    v.CoObjectTypeID = lstMailID[0];
                    v.CreatorTypeID = base.CurrentUserInfo.TypeID;
                }
                annexDal.Insert(lstOldAnnex);
                for (int i = 1; i < lstMailID.Count; i++)
                {
                    foreach (var v in lstOldAnnex)
                    {
                        v.CoObject = CrmBizObjectType.SGL_InsideMail;
                        v.CoObjectTypeID = lstMailID[i];
                        v.CreatorTypeID = base.CurrentUserInfo.TypeID;
                    }
                    annexDal.Insert(lstOldAnnex);
                }
            }

            // Unlike Add, Edit returns the full list of mail IDs.
            return lstMailID;
        }
        /// <summary>
        /// 根据邮件类型将所有邮件存入回收站；
        /// </summary>
        /// <param name="senderTypeID">邮件发送者</param>
        /// <param name="mailType">邮件类型</param>
        public void RemoveAll(string senderTypeID, MailType mailType)
        {
            // Applies to all mails of the given sender and type in a single DAL call.
            new ZalvoLio.PubBusiness.Email.MailInsideManagerDAL().DeleteALL(senderTypeID, mailType);
        }


        /// <summary>
        /// 发送站内邮件草稿箱里的邮件
        /// </summary>
        /// <param name="idLst"></param>
        public void SendMailFormDraft(List<int> idLst)
        {
            // Hands the draft IDs straight to the DAL; SendMailMsg is not called from here.
            new ZalvoLio.PubBusiness.Email.MailInsideManagerDAL().UpdateDrafts(idLst);
        }
        /// <summary>
        /// 根据站内邮件ID获取站内邮件详细信息
        /// </summary>
        /// <param name="id">站内邮件ID</param>
        /// <param name="hasAnnex">是否包含附件信息</param>
        public InsideMailInfo GetItemInfo(int id, bool hasAnnex = false)
        {
            int preid = 0;
            int nextid = 0;
            // The query is scoped to the current user's type ID. It also yields the IDs of the
            // previous and next mail, used for navigation.
            DataTable item = new ZalvoLio.PubBusiness.Email.MailInsideManagerDAL().SelectInsideMailInfo(base.CurrentUserInfo.TypeID, id, out preid, out nextid);
            if (item.Rows.Count == 0)
            {
                // This not-found check sits outside the try block, so the BusinessException
                // reaches the caller without being logged.
                throw new BusinessException(UILang.Mail.Mail_NotFound);
            }

            try
            {
                InsideMailInfo v = null;
                if (hasAnnex)
                {
                    // Attachments are read by filtering on this mail's ID and the in-site mail
                    // object type.
                    v = new InsideMailInfo(item.Rows[0],
                           new AnnexManager().GetList(new AnnexFilter()
                           {
                               CobjectTypeID = id.ToString(),
                               CobjectType = CrmBizObjectType.SGL_InsideMail
                           })
                       );
                    v.MailPreID = preid;
                    v.MailNextID = nextid;
                }
                else
                {
                    v = new InsideMailInfo(item.Rows[0]);
                }
                // Sets the neighbour IDs for both branches, including the one that has no
                // attachments.
                v.MailPreID = preid;
                v.MailNextID = nextid;
                //收件人员TypeIDname
                v.EmployeeList = GetReceiverEmployees(id);
                //收件人
                if (v.MailType != MailType.Send)
                {
                    // For any mail type other than Send, the receiver name is rebuilt from the
                    // receiver list, joined with commas, for example "Li,Wang". Send mails keep
                    // the name read from the row.
                    v.ReciverName = string.Join(",", v.EmployeeList.Select(emp => emp.Name));
                }
                return v;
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
        /// 根据外部邮件ID获取站内邮件ID
        /// </summary>
        /// <param name="OutMailid">外部邮件ID</param>
        public int GetItemIDByOutMailID(int OutMailid)
        {
            try
            {
                // Wraps the DAL lookup so that unexpected errors are logged and converted to
                // ProgramException.
                return new ZalvoLio.PubBusiness.Email.MailInsideManagerDAL().SelectInsideMailIDByOutMailID(OutMailid);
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
        /// 获取用户未读的站内邮件数量
        /// </summary>
        /// <param name="employeeTypeID">接收着的typeid</param>
        /// <returns>返回未读的收件</returns>
        public int GetNotReadNum(string employeeTypeID)
        {
            // Counts unread mail for the given receiver type ID passed in, not for the current
            // user.
            return new ZalvoLio.PubBusiness.Email.MailInsideManagerDAL().SelectNotRead(employeeTypeID);
        }
        /// <summary>
        /// 将指定的邮件标记为已读
        /// </summary>
        /// <param name="id">邮件的ID</param>
        public void EditIsRead(int id)
        {
            // Calls UpdateIsRead, a different DAL method from the one SetInsideMailIsRead uses. It
            // has no error wrapping.
            new ZalvoLio.PubBusiness.Email.MailInsideManagerDAL().UpdateIsRead(id);
        }

        /// <summary>
        /// 根据站内邮件ID获取站内邮件收件人信息
        /// </summary>
        /// <param name="id">站内邮件ID</param>
        /// <returns>返回站内邮件收件人信息List</returns>
        public List<MailReceiverListItem> GetReceiverEmployees(int id)
        {
            try
            {
                List<MailReceiverListItem> lst = new List<MailReceiverListItem>();
                DataTable dt = new ZalvoLio.PubBusiness.Email.MailInsideManagerDAL().GetReceiveEmployees(id);
                foreach (DataRow dr in dt.Rows)
                {
                    // Each row maps TypeID and Name through ToString, so a database null becomes
                    // an empty string.
                    lst.Add(new MailReceiverListItem()
                    {
                        TypeID = dr["TypeID"].ToString(),
                        Name = dr["Name"].ToString()
                    });
                }
                return lst;
            }
            catch (CrmCustomException)
            {
                // A bare throw keeps the original stack trace of the custom exception.
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }
        /// <summary>
        /// 根据外部邮件ID获取站内邮件收件人信息
        /// </summary>
        /// <param name="id">外部邮件ID</param>
        /// <returns>返回站内邮件收件人信息List</returns>
        public List<MailReceiverListItem> GetReceiverEmployeesByOutMailID(int id)
        {
            try
            {
                List<MailReceiverListItem> lst = new List<MailReceiverListItem>();
                // Same mapping as GetReceiverEmployees, but the DAL query is keyed by the external
                // mail ID.
                DataTable dt = new ZalvoLio.PubBusiness.Email.MailInsideManagerDAL().GetReceiveEmployeesByOutMailID(id);
                foreach (DataRow dr in dt.Rows)
                {
                    lst.Add(new MailReceiverListItem()
                    {
                        TypeID = dr["TypeID"].ToString(),
                        Name = dr["Name"].ToString()
                    });
                }
                return lst;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 将指定的站内邮件标记为已读
        /// </summary>
        /// <param name="id">邮件的ID</param>
        public void SetInsideMailIsRead(int id)
        {
            try
            {
                // Marks the mail read through UpdateInsideMailIsRead, with the same log-and-wrap
                // handling for unexpected errors.
                new ZalvoLio.PubBusiness.Email.MailInsideManagerDAL().UpdateInsideMailIsRead(id);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

    }
}
