/*
 * Handles external mail on top of the mail data-access classes: reading lists and single mails
 * with their attachments and recipients, composing or editing mails, deleting, read counts and the
 * shared copies that are made for each linkman or interunit recipient. Mails that are not drafts
 * get a background MailSend task row, and its id is stored with the mail. Attachments are always
 * bound to a mail only after the mail row has its ID, since their owner key is that ID as text.
 * Some methods log unexpected exceptions and wrap them in a ProgramException, while others let DAL
 * exceptions pass through unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalvoLio.Model;
using ZalvoLio.DAL;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Frame.BehindTask;
using System.Data;

namespace ZalvoLio.BLL
{
    /// <summary>
    /// 外部邮件管理器
    /// </summary>
    public class OutsideMailManager:CrmBllBase
    {


        /// <summary>
        /// 检查用户的默认邮箱设置，如果没有设置则抛出异常
        /// </summary>
        /// <returns></returns>
        public void CheckDefaultEmailBox()
        {
            try
            {

                // A null result means the current user has no default mailbox, which is the only
                // condition this method checks.
                int? mailSettingdefaultID= new MailsettingManagerDAL().SelectDefaultMailBox();
                if (!mailSettingdefaultID.HasValue)
                {
                    throw new BusinessException(UILang.Mail.mail_EMAILBOXNOTSET);
                }
            }
            catch (CrmCustomException cae)
            {
                throw cae;
            }catch(Exception  ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 根据查询条件获取邮件列表
        /// </summary>
        /// <param name="filter">查询条件</param>
        /// <returns>邮件信息</returns>
        public List<OutsideMailInfo> GetList(MailFilter filter)
        {
            List<OutsideMailInfo> list = new List<OutsideMailInfo>();
            InsideMailManager insidemailmanager = new InsideMailManager();
            // This query runs before the try block, so an exception it throws is neither logged
            // nor wrapped; table 0 holds the mails and table 1 their attachments.
            DataSet ds = new MailOutSideManagerDAL().SelectOutSideMailList(filter);
            try
            {
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    // Attachments for each mail are picked out of the second table by matching the
                    // mail ID as a string.
                    OutsideMailInfo info = new OutsideMailInfo(dr, insidemailmanager.GetAnnexFromDataRows(ds.Tables[1], dr["ID"].ToString()));
                    // Only received mail keeps its stored read flag; every other mail type is
                    // shown as already read.
                    if (filter.MailType != MailType.Reveive)
                    {
                        info.IsRead = true;
                    }
                    list.Add(info);
                }
            }
            catch (CrmCustomException cae)
            {
                throw cae;
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            return list;
        }

        /// <summary>
        /// 写信发送邮件
        /// </summary>
        /// <param name="item">邮件信息对象</param>
        /// <param name="annexs">附件List</param>
        public void Add(OutsideMailInfo item, List<AnnexInfo> annexs,string deletedAnnexLst, string action)
        {
            // An empty or whitespace-only subject is the only check that stops the mail from being
            // saved.
            if (string.IsNullOrWhiteSpace(item.Subject))
            {
                throw new BusinessException(UILang.Mail.mail_Subject_IsEmpty);
            }


            // A blank receiver address is stored as an empty string.
            if (string.IsNullOrWhiteSpace(item.ReciverMailAddress))
            {
                item.ReciverMailAddress = "";
            }

            // A null, -1 or 0 mail setting id all mean no mailbox was chosen, so the user's
            // default mailbox is put in its place; for example MailSettingID 0 with a default of 5
            // becomes 5.
            if(item.MailSettingID==null||item.MailSettingID==-1||item.MailSettingID==0){
                //使用默认邮箱设置
                int? mailSettingdefaultID = new MailsettingManagerDAL().SelectDefaultMailBox();
                if (!mailSettingdefaultID.HasValue)
                {
                    throw new BusinessException(UILang.Mail.mail_EMAILBOXNOTSET);
                }
                else
                {
                    item.MailSettingID = mailSettingdefaultID.Value;
                }
            }

            MailOutSideManagerDAL dao = new MailOutSideManagerDAL();
            int taskid = 0;

            // Drafts keep taskid 0 and get no background task, so they are saved without being
            // queued for sending.
            if (item.MailType != MailType.Draft)
            {
                taskid = new BehindTaskDAL().InsertTask(new BehindTaskInfo
                {
                    CreatorName = this.CurrentUserInfo.Name,
                    CreatorTypeID = this.CurrentUserInfo.TypeID,
                    CreateTime = DateTime.Now,
                    ErrorCount = 0,
                    TaskType = BehindTaskType.MailSend
                });
            }

            //之前文件附件列表
            List<AnnexInfo> annexsV = null;
            // The action is lowercased before comparing, so "Resend", "REPLAY" or "forward" all
            // copy the attachments of the earlier mail.
            if(action.ToLower()=="resend"||action.ToLower()=="replay"||action.ToLower()=="forward"){
                AnnexManager annexManager =new AnnexManager() ;
                // At this point item.ID still holds the earlier mail's ID, so it must have a
                // value; this lookup must run before the insert below replaces that ID.
                annexsV = annexManager.GetList(new AnnexFilter() { CobjectType = CrmBizObjectType.OutSideMail, CobjectTypeID = item.ID.Value.ToString() });

                if (!string.IsNullOrEmpty(deletedAnnexLst))
                {
                    // The comma-separated list is split again for each attachment; for example
                    // "3,7" removes the attachments whose IDs are 3 and 7 and keeps all others.
                    annexsV = annexsV.Where(a => {
                        string[] deletedAnnexLsts = deletedAnnexLst.Split(',');
                        return !(from b in deletedAnnexLsts
                                 select b).Contains(a.ID.Value.ToString()); }
                               ).ToList();
                }
            }

            // The new row's ID overwrites item.ID, and every attachment below is bound to this new
            // ID.
            item.ID = dao.InsertOutSideMail(item, taskid);

            // Carried-over attachments are written straight through the attachment DAL, while
            // newly uploaded ones below go through AnnexManager.Add.
            if (annexsV != null && annexsV.Count >0)
            {
                foreach (AnnexInfo annexeInfo in annexsV)
                {
                    annexeInfo.CoObject = CrmBizObjectType.OutSideMail;
                    annexeInfo.CoObjectTypeID = item.ID.Value.ToString();
                    annexeInfo.CreatorTypeID = this.CurrentUserInfo.TypeID;
                }
                new AnnexManagerDAL().Insert(annexsV);
            }

            // New attachments are re-owned by the mail and stamped with the current user's type id
            // before they are saved.
            if (annexs != null && annexs.Count > 0)
            {
                foreach (AnnexInfo annexeInfo in annexs)
                {
                    annexeInfo.CoObject = CrmBizObjectType.OutSideMail;
                    annexeInfo.CoObjectTypeID = item.ID.Value.ToString();
                    annexeInfo.CreatorTypeID = this.CurrentUserInfo.TypeID;
                }
                new AnnexManager().Add(annexs);
            }

            

        }


        /// <summary>
        /// 编辑草稿箱里的邮件，然后标记位未发送状态，后台程序会根据该状态发送邮件
        /// </summary>
        /// <param name="item">邮件信息</param>
        /// <param name="annexs">附件List</param>
        public void Edit(OutsideMailInfo item, List<AnnexInfo> annexs)
        {
            if (string.IsNullOrWhiteSpace(item.Subject))
            {
                throw new BusinessException(UILang.Mail.mail_Subject_IsEmpty);
            }

            // Edit blanks an empty address without checking the name, as Add does.
            if (string.IsNullOrWhiteSpace(item.ReciverMailAddress))
            {
                item.ReciverMailAddress = "";
            }

            // Empty content is stored as an empty string, in the same way as an empty address.
            if (string.IsNullOrWhiteSpace(item.Content))
            {
                item.Content = string.Empty;
            }

            // When the edited mail is no longer a draft, a MailSend task is created and its id is
            // passed to the update; a draft gets 0.
            int taskID = item.MailType == MailType.Draft ? 0 : new BehindTaskDAL().InsertTask(new BehindTaskInfo
            {
                CreatorName = this.CurrentUserInfo.Name,
                CreatorTypeID = this.CurrentUserInfo.TypeID,
                CreateTime = DateTime.Now,
                ErrorCount = 0,
                TaskType = BehindTaskType.MailSend
            });

            // The mail row is updated before the attachments are added, and attachments already
            // stored are not removed here.
            new MailOutSideManagerDAL().UpdateOutSideMail(item, taskID);
            AnnexManager annexManager = new AnnexManager();
            //添加附件
            if (annexs != null && annexs.Count > 0)
            {
                foreach (AnnexInfo annexeInfo in annexs)
                {
                    annexeInfo.CoObject = CrmBizObjectType.OutSideMail;
                    // item.ID is nullable, so a mail without an ID would give an empty owner key
                    // here.
                    annexeInfo.CoObjectTypeID = item.ID.ToString();
                    annexeInfo.CreatorTypeID = this.CurrentUserInfo.TypeID;
                }
                annexManager.Add(annexs);
            }
        }


        /// <summary>
        /// 删除选中的外部邮件
        /// </summary>
        /// <param name="lstId">外部邮件的ID集合</param>
        public void Remove(List<int> lstId)
        {
            // All listed ids are handed to the DAL in one call.
            new MailOutSideManagerDAL().DeleteOutSideMail(lstId);
        }

        /// <summary>
        /// 清空收件箱、发件箱、草稿箱或者已删除
        /// </summary>
        /// <param name="mailType">邮箱类型</param>
        /// <param name="employeeTypeID">员工Id</param>
        public void RemoveAll(MailType mailType, string employeeTypeID, int mailSettingID)
        {
            // Clears one folder, chosen by the mail type, for the given employee and mailbox
            // setting.
            new MailOutSideManagerDAL().DeleteOutMail(mailType, employeeTypeID, mailSettingID);
        }

        /// <summary>
        /// 邮件详细信息（包含接收人信息）
        /// </summary>
        /// <param name="id">邮件Id</param>
        /// <returns>邮件详细信息（包含接收人信息）</returns>
        public OutsideMailInfo GetItemInfo(int id)
        {
            int preid;
            int nextid;
            MailOutSideManagerDAL dal = new MailOutSideManagerDAL();
            //判断该邮件是否存在
            DataTable dtMailItem = dal.SelectOutSideMailInfo(id, out preid, out nextid);
            // The existence check runs outside the try, so this BusinessException goes to the
            // caller without being logged.
            if (dtMailItem.Rows.Count == 0)
            {
                throw new BusinessException(UILang.Mail.Mail_NotFound);
            }

            try
            {
                OutsideMailInfo info = new OutsideMailInfo(dtMailItem.Rows[0]);
                // Attachments are read from their own table; when there are none, AnnexList is an
                // empty list and never null.
                DataTable dtFile = dal.selectCoFile(id);

                //设置附件
                info.AnnexList = new List<AnnexInfo>();
                if (dtFile != null && dtFile.Rows.Count > 0)
                {
                    foreach (DataRow dr in dtFile.Rows)
                    {
                        info.AnnexList.Add(new AnnexInfo(dr));
                    }
                }

                // The previous and next mail ids come from the first query's out parameters so
                // that the caller can page between mails.
                info.MailPreID = preid;
                info.MailNextID = nextid;

                // Linkman and interunit recipients come from two separate readers, each closed
                // before the next one is opened.
                IDataReader reader = dal.SelectCoLinkManList(id);
                info.lstLinkMan = new List<MailReceiverListItem>();
                while (reader.Read())
                {
                    info.lstLinkMan.Add(new MailReceiverListItem { Email = reader["ReciveMan"].ToString(), TypeID = reader["LinkManTypeID"].ToString(), Name = reader["Name"].ToString() });
                }
                reader.Close();

                reader = dal.SelectCoInterunitList(id);
                info.lstInterunit = new List<MailReceiverListItem>();
                while (reader.Read())
                {
                    info.lstInterunit.Add(new MailReceiverListItem { Email = reader["ReciveMan"].ToString(), TypeID = reader["InterunitTypeID"].ToString(), Name = reader["Name"].ToString() });
                }
                reader.Close();

                // Employee recipients are loaded through the internal mail manager using this
                // external mail's id.
                info.lstEmployee = new InsideMailManager().GetReceiverEmployeesByOutMailID(id);

                return info;
            }
            catch (CrmCustomException cae)
            {
                throw cae;
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取公共电子邮件
        /// </summary>
        /// <param name="mailid">主复制邮件ID</param>
        /// <returns></returns>
        public CoOutMailInfo GetCoOutMailInfo(int mailid)
        {
            int preid, nextid;
            try
            {
                MailOutSideManagerDAL mailOutSideManagerDAL = new MailOutSideManagerDAL();
                // The first query also returns the ids of the previous and next shared mails
                // through its out parameters.
                DataRow dr = mailOutSideManagerDAL.SelectOutCoMailInfo(mailid, out preid, out nextid);
                if (dr == null)
                {
                    throw new BusinessException(UILang.Mail.Mail_NotFound);
                }

                CoOutMailInfo info = new CoOutMailInfo(dr);
                info.MailNextID = nextid;
                info.MailPreID = preid;
                // Attachments of a shared copy are filed under the CoOutsideMail object type and
                // the copy's own ID.
                info.AnnexList = new AnnexManager().GetList(new AnnexFilter
                {
                    CobjectType = CrmBizObjectType.CoOutsideMail,
                    CobjectTypeID = info.ID.Value.ToString()
                })
                    ;
                return info;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取对应雇员邮箱下未读外部邮件集合总数
        /// </summary>
        /// <param name="employeeTypeID">雇员typeid</param>
        /// <returns></returns>
        public int GetNotReadNum(string employeeTypeID, int mailSettingID)
        {
            // Counts unread mails for one employee in one mailbox setting, with no error wrapping.
            return new MailOutSideManagerDAL().SelectNotRead(employeeTypeID, mailSettingID);
        }


        /// <summary>
        /// 把邮件标记为已读
        /// </summary>
        /// <param name="id">外部邮件id</param>
        public void SetMailIsRead(int id)
        {
            new MailOutSideManagerDAL().UpdateIsRead(id);
        }

        /// <summary>
        /// 收取邮件触发后台服务器接收邮件任务
        /// </summary>
        /// <param name="item">后台任务数据实体</param>
        /// <param name="attachPath">附件物理路径</param>
        /// <param name="attchVirPath">附件虚拟路径</param>
        /// <param name="MailSettingID">邮箱设置Id</param>
        public void AddReciveTask(BehindTaskInfo item, string attachPath, string attchVirPath, int MailSettingID)
        {
            // Only records the receive task with the attachment paths and the mailbox; mail is not
            // fetched here.
            new MailOutSideManagerDAL().InsertReciveTask(item, attachPath, attchVirPath, MailSettingID);

        }

        /// <summary>
        ///草稿箱邮件发送
        /// </summary>
        /// <param name="ids">外部邮件的ID集合</param>
        /// <param name="task">后台任务数据实体</param>
        public void UpdateDraftSendMail(List<int> ids, BehindTaskInfo task)
        {
            // Queues the listed drafts for sending together with the given background task in one
            // DAL call.
            new MailOutSideManagerDAL().UpdateDraftsSendMail(ids, task);
        }




        /// <summary>
        /// 获取公共邮件列表
        /// </summary>
        /// <param name="interunittypeid">interunit对象Typeid</param>
        /// <returns></returns>
        public DataTable GetCoMails(string interunittypeid)
        {
            return new MailOutSideManagerDAL().SelectCoMail(interunittypeid);
        }

        /// <summary>
        /// 通过主邮件ID移除对应公共邮件ID
        /// </summary>
        /// <param name="coid"></param>
        public void RemoveCoMail(int coid)
        {
            // Attachments of the shared copy are deleted before the copy itself.
            new AnnexManager().DelAll(CrmBizObjectType.CoOutsideMail, coid.ToString());
            new MailOutSideManagerDAL().DeleteCoMail(coid);
        }

        /// <summary>
        /// 新增公共邮件
        /// </summary>
        /// <param name="item"></param>
        /// <param name="OldmailID"></param>
        /// <param name="annexs"></param>
        public void AddCoMail(OutsideMailInfo item, int? OldmailID, List<AnnexInfo> annexs,string action)
        {
            MailOutSideManagerDAL CoMailManagerDAL = new MailOutSideManagerDAL();
            
            AnnexManagerDAL annexManagerDAL = new AnnexManagerDAL();
            if (OldmailID.HasValue)
            {
                // Only one shared-copy ID comes back for the earlier mail, and only the
                // attachments of that copy are deleted below.
                int coMailID = CoMailManagerDAL.SelectCoOutMailIDList(OldmailID.Value);
                // This comparison is case-sensitive, unlike the action checks in Add, so only
                // "edit" clears the earlier copies.
                if(action=="edit"){
                    CoMailManagerDAL.DeleteCoMailByMailID(OldmailID.Value);
                    annexManagerDAL.delAll(CrmBizObjectType.CoOutsideMail, coMailID.ToString());
                }
            }

            // One shared copy is inserted for each linkman and each interunit recipient; for
            // example two linkmen and one interunit give three copies and three attachment
            // inserts.
            if (item != null)
            {
                int coMailID = 0;
                if (item.lstLinkMan != null && item.lstLinkMan.Count > 0)
                {
                    foreach (MailReceiverListItem listMan in item.lstLinkMan)
                    {
                        // item.ID must have a value, because every copy is linked to the main mail
                        // through it.
                        coMailID = CoMailManagerDAL.InsertCoMail(item, item.ID.Value, listMan.TypeID, listMan.Email, CrmBizObjectType.Linkman);
                        if (annexs != null && annexs.Count > 0)
                        {
                            foreach (AnnexInfo annex in annexs)
                            {
                                // The same AnnexInfo objects are re-owned and inserted again for
                                // each copy, so when the loops end they carry the ID of the last
                                // copy.
                                annex.CoObject = CrmBizObjectType.CoOutsideMail;
                                annex.CoObjectTypeID = coMailID.ToString();
                                annex.CreatorTypeID = this.CurrentUserInfo.TypeID;
                            }
                            annexManagerDAL.Insert(annexs);
                        }
                    }
                }
                if (item.lstInterunit != null && item.lstInterunit.Count > 0)
                {
                    foreach (MailReceiverListItem interunit in item.lstInterunit)
                    {
                        // Interunit recipients are handled in the same way as linkmen, but the
                        // copy is tagged with the Interunit object type.
                        coMailID = CoMailManagerDAL.InsertCoMail(item, item.ID.Value, interunit.TypeID, interunit.Email, CrmBizObjectType.Interunit);
                        if (annexs != null && annexs.Count > 0)
                        {
                            foreach (AnnexInfo annex in annexs)
                            {
                                annex.CoObject = CrmBizObjectType.CoOutsideMail;
                                annex.CoObjectTypeID = coMailID.ToString();
                                annex.CreatorTypeID = this.CurrentUserInfo.TypeID;
                            }
                            annexManagerDAL.Insert(annexs);
                        }
                    }
                }
            }
        }
    }
}
