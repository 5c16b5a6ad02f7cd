/*
 * Business-layer handling of outgoing (external) mail: it checks input, picks the sender's mail
 * setting, queues a background send task, and stores mails, receivers and attachments through
 * MailOutSideManagerDAL, AnnexManager and AnnexManagerDAL. Add and Edit share one sequence:
 * validate the subject, resolve the task id (0 for drafts), write the mail row, then tie
 * attachments to the mail's id. GetItemInfo and GetCoOutMailInfo rebuild a mail from its row plus
 * attachments, receivers and previous/next ids. AddCoMail and RemoveCoMail keep the per-receiver
 * copy records and their attachments in step. Several methods let custom CRM exceptions pass
 * through, but log any other exception and replace it with a ProgramException that carries only
 * its message.
 */
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Frame.BehindTask;
using ZalvoLio.Model;
// ReSharper disable MergeConditionalExpression
namespace ZalvoLio.PubBusiness.Email
{
    using System;
    using System.Linq;
    using System.Resources;

    using ZalvoLio.Common;
    using ZalvoLio.Common.Exception;
    using static ZalvoLio.Common.Resources.UILang;
    using ZalvoLio.PubBusiness.CommonBusiness;

    /// <summary>
    /// 外发邮件
    /// </summary>
    public class OutsideMailManager : CrmBllBase
    {
        /// <summary>
        /// The login info goes to CrmBllBase; the CurrentUserInfo (TypeID, Name) and Logger used
        /// below are not declared in this class and come from that base.
        /// </summary>
        public OutsideMailManager(LoginUserInfo m_LoginUserInfo)
            : base(m_LoginUserInfo)
        {
        }

        /// <summary>
        /// 邮箱检查 是否设置是默认
        /// </summary>
        public void CheckDefaultEmailBox()
        {
            try
            {
                MailsettingManagerDAL dal = new MailsettingManagerDAL();

                // SelectDefaultMailBox returns a nullable id for the user's TypeID, and a missing
                // value means the user has no default mailbox.
                if(!dal.SelectDefaultMailBox(this.CurrentUserInfo.TypeID).HasValue)
                    throw new BusinessException(Mail.mail_EMAILBOXNOTSET);
            }
            catch(CrmCustomException exc)
            {
                throw exc;
            }
            catch(Exception exc)
            {
                // The log entry keeps the full exception text, but the caller only gets the
                // message wrapped in a ProgramException.
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, exc));
                throw new ProgramException(exc.Message);
            }
        }

        /// <summary>
        /// 获得外发邮件列表
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public List<OutsideMailInfo> GetList(MailFilter filter)
        {
            List<OutsideMailInfo> lstRet = new List<OutsideMailInfo>();
            InsideMailManager man = new InsideMailManager(this.CurrentUserInfo);
            // The DAL query runs before the try block, so a failure here reaches the caller
            // unlogged and unwrapped.
            DataSet ds = new MailOutSideManagerDAL().SelectOutSideMailList(filter);
            try
            {
                OutsideMailInfo item;

                foreach(DataRow row in ds.Tables[0].Rows)
                {
                    // Each row of the first table becomes one mail, and null is passed as the
                    // second constructor argument.
                    item = new OutsideMailInfo(row, null);

                    // Only received mails keep the read flag from the row; for example, a Draft or
                    // any other non-Reveive list marks every item read.
                    if(filter.MailType != MailType.Reveive)
                        item.IsRead = true;

                    lstRet.Add(item);
                }
            }
            catch(CrmCustomException exc)
            {
                throw exc;
            }
            catch(Exception exc)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, exc));
                throw new ProgramException(exc.Message);
            }

            return lstRet;
        }

        /// <summary>
        /// 新发送的外发邮件    需传正确 item.MailType
        /// </summary>
        /// <param name="item">邮件item</param>
        /// <param name="action">NEW、EIDT、REPLAY、FORWARD、RESEDN</param>
        /// <returns></returns>
        public void Add(OutsideMailInfo item, List<AnnexInfo> annexs, string deletedAnnexLst, string action)
        {
            // A mail without a subject, or with a whitespace-only subject, is rejected before
            // anything is written.
            if(String.IsNullOrWhiteSpace(item.Subject))
                throw new BusinessException(Mail.mail_Subject_IsEmpty);

            // A blank receiver address is stored as an empty string.
            if(String.IsNullOrWhiteSpace(item.ReciverMailAddress))
                item.ReciverMailAddress = "";

            // 获取邮件设置
            if(null == item.MailSettingID || -1 == item.MailSettingID || 0 == item.MailSettingID)
            {
                // A MailSettingID of null, -1 or 0 means no setting was chosen, so the user's
                // default mailbox is used and an error is raised if there is none.
                MailsettingManagerDAL mailDAL = new MailsettingManagerDAL();

                Int32? defaultSettingId = mailDAL.SelectDefaultMailBox(this.CurrentUserInfo.TypeID);

                if(null == defaultSettingId)
                    throw new BusinessException(Mail.mail_EMAILBOXNOTSET);

                item.MailSettingID = defaultSettingId.Value;
            }

            MailOutSideManagerDAL man = new MailOutSideManagerDAL();

            // The task id stays 0 for drafts, so a draft is stored with no background send task;
            // other mail types get the id that InsertTask returns.
            int taskid = 0;

            if(item.MailType != MailType.Draft)
            {
                BehindTaskDAL taskMan = new BehindTaskDAL();
                BehindTaskInfo taskitem = new BehindTaskInfo();
                taskitem.CreatorName = this.CurrentUserInfo.Name;
                taskitem.CreatorTypeID = this.CurrentUserInfo.TypeID;
                taskitem.CreateTime = DateTime.Now;
                // A new task starts with no errors, and it is tagged as an Email task so the
                // background worker handles it as a mail send.
                taskitem.ErrorCount = 0;
                taskitem.TaskType = BehindTaskType.Email;

                // 把待后台发送邮件的任务数据插入到数据库中 返回任务ID
                taskid = taskMan.InsertTask(taskitem);
            }

            // 回复和转发时，把原邮件的附件，关联到当前邮件上。
            AnnexManager annxMan = new AnnexManager(this.CurrentUserInfo);
            // The list stays null unless the action copies attachments from an earlier mail, so
            // the first attachment block below is skipped for new mails.
            List<AnnexInfo> lstAnnxs = null;

            // Actions are compared in lower case, so "RESEND" and "Replay" match too, and forward
            // copies only when item.ID already names a mail.
            if(action.ToLower() == "resend" || action.ToLower() == "replay" || (action.ToLower() == "forward" && item.ID != null))
            {
                // item.ID still holds the source mail's id here, so this read must come before the
                // insert below replaces that id.
                lstAnnxs = annxMan.GetList(new AnnexFilter { CobjectType = CrmBizObjectType.OutMail, CobjectTypeID = item.ID.Value.ToString() });
                // 有已删除的附件，删除它。
                if(!String.IsNullOrEmpty(deletedAnnexLst))
                {
                    // deletedAnnexLst is a comma-separated list of attachment ids; for example
                    // "3,7" drops attachments 3 and 7, and the match is exact, so "3, 7" would not
                    // drop 7.
                    var deletedAttchIdLst = deletedAnnexLst.Split(',');
                    var newlstAnnxs = lstAnnxs.Where(a => !deletedAttchIdLst.Contains(a.Id.Value.ToString())).ToList();
                    lstAnnxs.Clear();
                    // Clear and AddRange refill the same list instance, so lstAnnxs keeps pointing
                    // to the filtered set.
                    lstAnnxs.AddRange(newlstAnnxs);
                }
            }

            // From here item.ID is the new mail's id, and the copied and new attachments below are
            // linked to it.
            item.ID = man.InsertOutSideMail(item, taskid);

            // 保存附件，关联到mail。
            if(lstAnnxs != null && lstAnnxs.Count > 0)
            {
                foreach(var annexInfo in lstAnnxs)
                {
                    // Copied attachment records are moved to the new mail and inserted straight
                    // through AnnexManagerDAL, while uploaded ones go through AnnexManager.Add.
                    annexInfo.CoObject = CrmBizObjectType.OutMail;
                    annexInfo.CoObjectTypeID = item.ID.Value.ToString();
                    annexInfo.CreatorTypeID = this.CurrentUserInfo.TypeID;
                }
                new AnnexManagerDAL().Insert(lstAnnxs);
            }

            // New uploads are tied to the new mail id and the current user as creator.
            if(annexs != null && annexs.Count > 0)
            {
                foreach(var annexInfo in annexs)
                {
                    annexInfo.CoObject = CrmBizObjectType.OutMail;
                    annexInfo.CoObjectTypeID = item.ID.Value.ToString();
                    annexInfo.CreatorTypeID = this.CurrentUserInfo.TypeID;
                }
                annxMan.Add(annexs);
            }
        }

        /// <summary>
        /// 编辑外发未发送邮件
        /// </summary>
        /// <param name="item"></param>
        /// <param name="annexs"></param>
        public void Edit(OutsideMailInfo item, List<AnnexInfo> annexs)
        {
            if(String.IsNullOrWhiteSpace(item.Subject))
                throw new BusinessException(Mail.mail_Subject_IsEmpty);

            if(String.IsNullOrWhiteSpace(item.ReciverMailAddress))
                item.ReciverMailAddress = "";

            // Unlike Add, Edit also turns blank content into an empty string, and it keeps the
            // stored MailSettingID as it is.
            if(String.IsNullOrWhiteSpace(item.Content))
                item.Content = String.Empty;

            // As in Add, only non-drafts get a background send task, so turning a draft into a
            // sent mail by editing queues a new task.
            int taskid = 0;

            if(item.MailType != MailType.Draft)
            {
                BehindTaskDAL taskMan = new BehindTaskDAL();
                BehindTaskInfo taskitem = new BehindTaskInfo();
                taskitem.CreatorName = this.CurrentUserInfo.Name;
                taskitem.CreatorTypeID = this.CurrentUserInfo.TypeID;
                taskitem.CreateTime = DateTime.Now;
                taskitem.ErrorCount = 0;
                taskitem.TaskType = BehindTaskType.Email;

                // 把待后台发送邮件的任务数据插入到数据库中 返回任务ID
                taskid = taskMan.InsertTask(taskitem);
            }

            // 编辑的时候 先删除 后添加新的或者添加修改
            MailOutSideManagerDAL man = new MailOutSideManagerDAL();
            // The mail row is updated in place with the task id, and attachments already stored
            // are left alone here.
            man.UpdateOutSideMail(item, taskid);

            // 保存附件，关联到mail
            AnnexManager manAnnex = new AnnexManager(this.CurrentUserInfo);
            // Only the attachments passed in are added, so removing old attachments has to happen
            // elsewhere.
            if(annexs != null && annexs.Count > 0)
            {
                foreach(AnnexInfo annexInfo in annexs)
                {
                    annexInfo.CoObject = CrmBizObjectType.OutMail;
                    annexInfo.CoObjectTypeID = item.ID.ToString();
                    annexInfo.CreatorTypeID = this.CurrentUserInfo.TypeID;
                }
                manAnnex.Add(annexs);
            }
        }

        /// <summary>
        /// 刪除邮件
        /// </summary>
        /// <param name="lstId">注意：草稿箱删除有区别</param>
        public void Remove(List<int> lstId)
        {
            // Deletion is left to the DAL as a batch over the given ids.
            new MailOutSideManagerDAL().DeleteOutSideMail(lstId);
        }

        /// <summary>
        /// 删除所有
        /// </summary>
        /// <param name="mailType"></param>
        /// <param name="employeeTypeID"></param>
        /// <param name="mailSettingID"></param>
        public void RemoveAll(MailType mailType, string employeeTypeID, int mailSettingID)
        {
            // Every mail of the type is removed for the given employee and mail setting.
            new MailOutSideManagerDAL().DeleteOutMail(mailType, employeeTypeID, mailSettingID);
        }

        /// <summary>
        /// 获取邮件详细信息
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public OutsideMailInfo GetItemInfo(int id)
        {
            Int32 mailPreID;
            Int32 mailNextID;

            MailOutSideManagerDAL man = new MailOutSideManagerDAL();
            // The lookup is scoped to the current user's TypeID and returns the neighbouring mail
            // ids through the out parameters for previous/next navigation.
            DataTable dtRet = man.SelectOutSideMailInfo(this.CurrentUserInfo.TypeID, id, out mailPreID, out mailNextID);

            // This check is outside the try block, so a missing mail reaches the caller as a plain
            // BusinessException.
            if(dtRet.Rows.Count == 0)
                throw new BusinessException(Mail.Mail_NotFound);

            try
            {
                // Only the first row is used even if the query returns more.
                OutsideMailInfo item = new OutsideMailInfo(dtRet.Rows[0]);
                DataTable dtRetCoFile = man.selectCoFile(id);

                // AnnexList is always set, so a null or empty attachment table gives an empty
                // list, never null.
                item.AnnexList = new List<AnnexInfo>();
                if(dtRetCoFile != null)
                {
                    if(dtRetCoFile.Rows.Count > 0)
                    {
                        foreach(DataRow rowFile in dtRetCoFile.Rows)
                        {
                            item.AnnexList.Add(new AnnexInfo(rowFile));
                        }
                    }
                }
                item.MailPreID = mailPreID;
                item.MailNextID = mailNextID;

                // Link-man receivers come from a data reader, reading the ReciveMan, LinkManTypeID
                // and Name columns.
                IDataReader reader = man.SelectCoLinkManList(id);

                item.lstLinkMan = new List<MailReceiverListItem>();
                while(reader.Read())
                {
                    item.lstLinkMan.Add(new MailReceiverListItem
                    {
                        Email = reader["ReciveMan"].ToString(),
                        TypeID = reader["LinkManTypeID"].ToString(),
                        Name = reader["Name"].ToString()
                    });
                }
                // The first reader is closed before the variable is reused for the unit receivers.
                reader.Close();

                reader = man.SelectCoInterunitList(id);

                item.lstInterunit = new List<MailReceiverListItem>();
                while(reader.Read())
                {
                    item.lstInterunit.Add(new MailReceiverListItem
                    {
                        Email = reader["ReciveMan"].ToString(),
                        TypeID = reader["InterunitTypeID"].ToString(),
                        Name = reader["Name"].ToString()
                    });
                }
                reader.Close();

                InsideMailManager maninside = new InsideMailManager(this.CurrentUserInfo);
                // Employee receivers come from InsideMailManager rather than from this DAL.
                item.lstEmployee = maninside.GetReceiverEmployeesByOutMailID(id);

                return item;
            }
            catch(CrmCustomException exc)
            {
                throw exc;
            }
            catch(Exception exc)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, exc));
                throw new ProgramException(exc.Message);
            }
        }

        /// <summary>
        /// 获得外发邮件中抄送单位
        /// </summary>
        /// <param name="mailid">int</param>
        /// <returns></returns>
        public CoOutMailInfo GetCoOutMailInfo(int mailid)
        {
            try
            {
                MailOutSideManagerDAL man = new MailOutSideManagerDAL();

                int mailPreID;
                int mailNextID;
                // SelectOutCoMailInfo returns one copy-record row, or null when it does not exist,
                // together with the previous/next ids.
                DataRow row = man.SelectOutCoMailInfo(mailid, out mailPreID, out mailNextID);

                if(row == null)
                throw new BusinessException(Mail.Mail_NotFound);

                // Attachments are looked up as OutCoMail objects under the copy record's own id,
                // the same keys AddCoMail uses when it tags them.
                CoOutMailInfo item = new CoOutMailInfo(row);
                item.MailNextID = mailNextID;
                item.MailPreID = mailPreID;

                // 附件列表
                item.AnnexList = new AnnexManager(this.CurrentUserInfo).GetList(
                    new AnnexFilter {
                        CobjectType = CrmBizObjectType.OutCoMail,
                        CobjectTypeID = item.ID.Value.ToString()});

                return item;
            }
            catch(CrmCustomException)
            {
                // A bare throw rethrows the custom exception with its stack trace kept.
                throw;
            }
            catch(Exception exc)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, exc));
                throw new ProgramException(exc.Message);
            }
        }

        /// <summary>
        /// 未读邮件个数
        /// </summary>
        /// <param name="employeeTypeID"></param>
        /// <param name="mailSettingID"></param>
        /// <returns></returns>
        public int GetNotReadNum(string employeeTypeID, int mailSettingID)
        {
            // The unread count is taken for one employee and one mail setting.
            return new MailOutSideManagerDAL().SelectNotRead(employeeTypeID, mailSettingID);
        }

        /// <summary>
        /// 修改邮件为已读状态
        /// </summary>
        /// <param name="id"></param>
        public void SetMailIsRead(int id)
        {
            new MailOutSideManagerDAL().UpdateIsRead(id);
        }

        /// <summary>
        /// 添加外部邮件收取任务
        /// </summary>
        /// <param name="item"></param>
        /// <param name="attachPath"></param>
        /// <param name="attchVirPath"></param>
        /// <param name="MailSettingID"></param>
        public void AddReciveTask(BehindTaskInfo item, string attachPath, string attchVirPath, int MailSettingID)
        {
            // The receive task stores both the physical attachment path and the virtual path with
            // the mail setting.
            new MailOutSideManagerDAL().InsertReciveTask(item, attachPath, attchVirPath, MailSettingID);
        }

        /// <summary>
        /// 从草稿修改为发送
        /// </summary>
        /// <param name="ids">需修改的邮件ids</param>
        /// <param name="task">后台任务信息</param>
        public void UpdateDraftSendMail(List<int> ids, BehindTaskInfo task)
        {
            // Drafts become sent mails by the DAL linking them to the given background task.
            new MailOutSideManagerDAL().UpdateDraftsSendMail(ids, task);
        }

        /// <summary>
        /// 取抄送表中的邮箱信息,供新建时抄送,界面中链接列表用到
        /// </summary>
        /// <param name="interunittypeid"></param>
        /// <param name="isLinkman"></param>
        /// <returns></returns>
        public DataTable GetCoMails(string interunittypeid, bool isLinkman = false)
        {
            // isLinkman picks link-man addresses instead of unit addresses, and unit addresses are
            // the default.
            return new MailOutSideManagerDAL().SelectCoMail(interunittypeid, isLinkman);
        }

        #region 联动程序

        /// <summary>
        /// Attachments keyed by OutCoMail and the copy id are deleted first, then the copy record
        /// itself.
        /// </summary>
        public void RemoveCoMail(int coid)
        {
            //先删除附件
            new AnnexManager(this.CurrentUserInfo).DelAll(CrmBizObjectType.OutCoMail, coid.ToString());
            //删除抄办信息
            new MailOutSideManagerDAL().DeleteCoMail(coid);
        }

        /// <summary>
        /// 添加联动文件
        /// </summary>
        /// <param name="item">外发邮件信息</param>
        /// <param name="OldmailID">原邮件ID</param>
        /// <param name="annexs">附件列表</param>
        /// <param name="action">操作</param>
        public void AddCoMail(OutsideMailInfo item, int? OldmailID, List<AnnexInfo> annexs, string action)
        {
            MailOutSideManagerDAL man = new MailOutSideManagerDAL();
            AnnexManagerDAL manAnnex = new AnnexManagerDAL();

            if(OldmailID != null)
            {
                // Only one copy id comes back for the old mail, so only attachments under that id
                // are cleared on edit.
                int CoMailID = man.SelectCoOutMailIDList(OldmailID.Value);

                // This action check is case-sensitive, unlike Add, so only the exact string "edit"
                // deletes the old copy rows and attachments.
                if(action == "edit")//编辑
                {
                    //先删抄送表中的数据
                    man.DeleteCoMailByMailID(OldmailID.Value);

                    //再删附件表中的数据
                    manAnnex.delAll(CrmBizObjectType.OutCoMail, CoMailID.ToString());//删原附件关联
                }
            }

            // With a null item the method only does the edit deletions above.
            if(item != null)
            {
                //插入抄送表中数据
                int coid = 0;

                if(item.lstLinkMan != null && item.lstLinkMan.Count > 0)//联系人
                {
                    foreach(MailReceiverListItem mri in item.lstLinkMan)
                    {
                        // One copy row is inserted per link man, and item.ID must already hold the
                        // sent mail's id.
                        coid = man.InsertCoMail(item, item.ID.Value, mri.TypeID, mri.Email, CrmBizObjectType.LinkMan);//插入抄送表
                        //插入附件表
                        if(annexs != null && annexs.Count > 0)
                        {
                            // The same attachment objects are re-tagged with each new copy id and
                            // inserted again, so 2 link men with 3 attachments give 6 attachment
                            // rows.
                            foreach(AnnexInfo annexInfo in annexs)
                            {
                                annexInfo.CoObject = CrmBizObjectType.OutCoMail;
                                annexInfo.CoObjectTypeID = coid.ToString();
                                annexInfo.CreatorTypeID = this.CurrentUserInfo.TypeID;
                            }
                            manAnnex.Insert(annexs);
                        }

                    }
                }

                if(item.lstInterunit != null && item.lstInterunit.Count > 0)//单位
                {
                    foreach(MailReceiverListItem mri in item.lstInterunit)
                    {
                        // Units follow the same pattern as link men, with Interunit as the
                        // receiver type.
                        coid = man.InsertCoMail(item, item.ID.Value, mri.TypeID, mri.Email, CrmBizObjectType.Interunit);//插入抄送表
                        //插入附件表
                        if(annexs != null && annexs.Count > 0)
                        {
                            foreach(AnnexInfo annexInfo in annexs)
                            {
                                annexInfo.CoObject = CrmBizObjectType.OutCoMail;
                                annexInfo.CoObjectTypeID = coid.ToString();
                                annexInfo.CreatorTypeID = this.CurrentUserInfo.TypeID;
                            }
                            manAnnex.Insert(annexs);
                        }
                    }
                }
            }
        }

        #endregion



        /// <summary>
        /// 获取邮箱是否保密
        /// </summary>
        /// <param name="xml"> 
        /// XML:<br/> 
        /// 1.ID  实体唯一标识 int
        /// 2.ObjectID 类型ID（任务ID，销售机会TypeID）int 
        /// 3.BusinessType 业务类型 int 
        /// 销售机会： 1. 任务：2 
        /// 4.EmployeeID 操作人 string 
        /// 5.EmailValue 邮箱值  varchar(10)</param>
        /// <returns></returns>
        public List<EmailIsSecrecyInfo> GetEmailIsSecrecy(string xml)
        {
            try
            {
                MailOutSideManagerDAL man = new MailOutSideManagerDAL();
                // The XML string goes to the DAL unchanged and is not parsed here.
                DataTable dtRet = man.EmailIsSecrecy(xml);
                List<EmailIsSecrecyInfo> EMIsSecrecyInfo = new List<EmailIsSecrecyInfo>();

                // One EmailIsSecrecyInfo is built per row, so an empty result gives an empty list.
                foreach(DataRow row in dtRet.Rows)
                {
                    EMIsSecrecyInfo.Add(new EmailIsSecrecyInfo(row));
                }

                return EMIsSecrecyInfo;
            }
            catch(CrmCustomException)
            {
                throw;
            }
            catch(Exception exc)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, exc));
                throw new ProgramException(exc.Message);
            }
        }
    }
}
