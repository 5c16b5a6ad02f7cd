/*
 * Builds and sends in-app reminder messages for the approval ("check") and sign-off ("sign")
 * workflows of four record kinds: contracts, activities, quotes (Price) and fees. The Add… methods
 * send a first request to a recipient list the caller supplies. The …CheckSend and …SignSend
 * methods react to one participant's decision in a FlowCoEmployeeInfo: they load the record detail
 * and branch on Opinion "Yes", "No" or "Null". Every message is a CrmImMessageInfo whose Content
 * ends in a RESLINK token carrying the record TypeID and the integer CrmBizObjectType, and it is
 * handed to MessageManager.SendWithoutException. Within one call the model, the recipient list and
 * the StringBuilder are reused from send to send, so branches clear them before refilling. The
 * activity and fee flows read config flags through ConfigBuilder to decide which groups hear about
 * each step.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ZalvoLio.Model;
using System.Data;
using ZalvoLio.DAL;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
namespace ZalvoLio.BLL
{
    /// <summary>
    /// Inherits CurrentUserInfo from CrmBllBase; its Name and TypeID serve as the sender of most
    /// messages and as the id that is left out of recipient lists. The class has no fields of its
    /// own, so each method builds a fresh MessageManager and message model and keeps no state
    /// between calls.
    /// </summary>
    public class FlowSendMsgManager:CrmBllBase
    {
        #region 静态合同发送审批，签收消息
      /// <summary>
      /// Sends the initial "please approve contract" request to every id in lst. The text names the
      /// current user as submitter and uses the current time, not the contract's stored creator and
      /// CreateDate, which the …CheckSend methods use. Nothing is sent when info is null or lst is
      /// null or empty; the model is built but dropped.
      /// </summary>
      public void AddCotractSendCheck(List<string> lst,ContractDetail info)
      {
          #region
          // Reminder-type message from the current user, unread, tagged with the contract as its
          // source; SourceTypeID becomes null when info is null.
          CrmImMessageInfo model = new CrmImMessageInfo()
          {
              MsgType=MessageType.Remind,
              SenderName=this.CurrentUserInfo.Name,
              SenderTypeID=this.CurrentUserInfo.TypeID,
              BeginSendTime= DateTime.Now,
              IsRead=false,
              SourceType=MessageSourceType.Contract,
              SourceTypeID= info == null ? null : info.TypeID
          };
          // Content is assembled only after the guard below passes, so the model has no Content on
          // the early-out path.
          StringBuilder builder = new StringBuilder();
          // All three conditions must hold: a record, a recipient list, and at least one
          // recipient.
          if (info != null && lst != null && lst.Count > 0)
          {
              builder.Append("请审批合同：【合同主题】" + info.Subject);
              builder.Append("【提交人】" + this.CurrentUserInfo.Name);
              builder.Append("【创建时间】" + DateTime.Now);
              // The trailing token has the shape 『[RESLINK:查看详情|<TypeID>|<object type as int>]』.
              // For TypeID "c1" the middle field is "c1" and the last is the integer value of
              // CrmBizObjectType.Contract; the same shape ends every message in this class.
              builder.Append("『[RESLINK:查看详情|" + info.TypeID + "|"+(int)CrmBizObjectType.Contract+"]』");
              model.Content = builder.ToString();
              MessageManager objMsgBll = new MessageManager();
              // The third argument is false in every send call in this class.
              objMsgBll.SendWithoutException(model, lst, false);
          }
          #endregion
      }
      /// <summary>
      /// Same as AddCotractSendCheck except that the text asks the recipients to sign the contract
      /// instead of approving it.
      /// </summary>
      public void AddCotractSendSign(List<string> lst, ContractDetail info)
      {
          #region
          // SourceTypeID is read straight from info here, with no null conditional.
          CrmImMessageInfo model = new CrmImMessageInfo()
          {
              MsgType = MessageType.Remind,
              SenderName = this.CurrentUserInfo.Name,
              SenderTypeID = this.CurrentUserInfo.TypeID,
              BeginSendTime = DateTime.Now,
              IsRead = false,
              SourceType = MessageSourceType.Contract,
              SourceTypeID = info.TypeID
          };
          StringBuilder builder = new StringBuilder();
          // Sends only when info is present and lst holds at least one id.
          if (info != null && lst != null && lst.Count > 0)
          {
              builder.Append("请签收合同：【合同主题】" + info.Subject);
              builder.Append("【提交人】" + this.CurrentUserInfo.Name);
              builder.Append("【创建时间】" + DateTime.Now);
              // Link token points at the contract by its TypeID and the Contract object-type
              // number.
              builder.Append("『[RESLINK:查看详情|" + info.TypeID + "|" + (int)CrmBizObjectType.Contract + "]』");
              model.Content = builder.ToString();
              MessageManager objMsgBll = new MessageManager();
              objMsgBll.SendWithoutException(model, lst, false);
          }
          #endregion
      }
        #endregion

      #region 静态消息活动 发送审批签收，

        /// <summary>
        /// Initial "please approve activity" request to every id in lst, with the current user as
        /// submitter and the current time; tagged with the Activity source type and object type.
        /// </summary>
        public void AddActivitySendChk(List<string> lst,ActivityDetail  info)
        {
            #region
            // Model built before the guard; SourceTypeID is taken from info.TypeID.
            CrmImMessageInfo model = new CrmImMessageInfo()
            {
                MsgType = MessageType.Remind,
                SenderName = this.CurrentUserInfo.Name,
                SenderTypeID = this.CurrentUserInfo.TypeID,
                BeginSendTime = DateTime.Now,
                IsRead = false,
                SourceType = MessageSourceType.Activity,
                SourceTypeID = info.TypeID
            };
            StringBuilder builder = new StringBuilder();
            // No message goes out when info is null or the list is null or empty.
            if (info != null && lst != null && lst.Count > 0)
            {
                builder.Append("请审批活动：【活动主题】" + info.Subject);
                builder.Append("【提交人】" + this.CurrentUserInfo.Name);
                builder.Append("【创建时间】" + DateTime.Now);
                // Link uses CrmBizObjectType.Activity so the detail view opens the activity.
                builder.Append("『[RESLINK:查看详情|" + info.TypeID + "|" +  (int)CrmBizObjectType.Activity+ "]』");
                model.Content = builder.ToString();
                MessageManager objMsgBll = new MessageManager();
                objMsgBll.SendWithoutException(model, lst, false);
            }
            #endregion
        }
        /// <summary>
        /// Activity counterpart of the signing request: same structure as AddActivitySendChk with
        /// the sign wording.
        /// </summary>
        public void AddActivitySendSign(List<string> lst, ActivityDetail info)
        {
            #region
            CrmImMessageInfo model = new CrmImMessageInfo()
            {
                MsgType = MessageType.Remind,
                SenderName = this.CurrentUserInfo.Name,
                SenderTypeID = this.CurrentUserInfo.TypeID,
                BeginSendTime = DateTime.Now,
                IsRead = false,
                SourceType = MessageSourceType.Activity,
                SourceTypeID = info.TypeID
            };
            StringBuilder builder = new StringBuilder();
            // Same guard as the other Add… methods: record present and at least one recipient.
            if (info != null && lst != null && lst.Count > 0)
            {
                builder.Append("请签收活动：【活动主题】" + info.Subject);
                builder.Append("【提交人】" + this.CurrentUserInfo.Name);
                builder.Append("【创建时间】" + DateTime.Now);
                builder.Append("『[RESLINK:查看详情|" + info.TypeID + "|" + (int)CrmBizObjectType.Activity + "]』");
                model.Content = builder.ToString();
                MessageManager objMsgBll = new MessageManager();
                objMsgBll.SendWithoutException(model, lst, false);
            }
            #endregion
        }
        #endregion
        #region 发送报价消息

        /// <summary>
        /// Initial "please approve quote" request for a PriceDetail, sent to every id in lst with
        /// the current user and current time in the text.
        /// </summary>
        public void AddPriceSendChk(List<string> lst, PriceDetail info)
        {
            #region

            // Tagged MessageSourceType.Price so the message is grouped with quotes.
            CrmImMessageInfo model = new CrmImMessageInfo()
            {
                MsgType = MessageType.Remind,
                SenderName = this.CurrentUserInfo.Name,
                SenderTypeID = this.CurrentUserInfo.TypeID,
                BeginSendTime = DateTime.Now,
                IsRead = false,
                SourceType = MessageSourceType.Price,
                SourceTypeID = info.TypeID
            };
            StringBuilder builder = new StringBuilder();
            // Guard skips sending when info or lst is null, or lst is empty.
            if (info != null && lst != null && lst.Count > 0)
            {
                builder.Append("请审批报价：【报价主题】" + info.Subject);
                builder.Append("【提交人】" + this.CurrentUserInfo.Name);
                builder.Append("【创建时间】" + DateTime.Now);
                // Link carries the quote TypeID and the Price object-type number.
                builder.Append("『[RESLINK:查看详情|" + info.TypeID + "|" + (int)CrmBizObjectType.Price+ "]』");
                model.Content = builder.ToString();
                MessageManager objMsgBll = new MessageManager();
                objMsgBll.SendWithoutException(model, lst, false);
            }
            #endregion

        }
        /// <summary>
        /// Signing-request version of AddPriceSendChk; only the opening wording differs.
        /// </summary>
        public void AddPriceSendSign(List<string> lst, PriceDetail info)
        {
            #region

            CrmImMessageInfo model = new CrmImMessageInfo()
            {
                MsgType = MessageType.Remind,
                SenderName = this.CurrentUserInfo.Name,
                SenderTypeID = this.CurrentUserInfo.TypeID,
                BeginSendTime = DateTime.Now,
                IsRead = false,
                SourceType = MessageSourceType.Price,
                SourceTypeID = info.TypeID
            };
            StringBuilder builder = new StringBuilder();
            // Sends only with a record and a non-empty recipient list.
            if (info != null && lst != null && lst.Count > 0)
            {
                builder.Append("请签收报价：【报价主题】" + info.Subject);
                builder.Append("【提交人】" + this.CurrentUserInfo.Name);
                builder.Append("【创建时间】" + DateTime.Now);
                builder.Append("『[RESLINK:查看详情|" + info.TypeID + "|" + (int)CrmBizObjectType.Price + "]』");
                model.Content = builder.ToString();
                MessageManager objMsgBll = new MessageManager();
                objMsgBll.SendWithoutException(model, lst, false);
            }
            #endregion
        }

        #endregion

        #region 发送费用流程消息
        /// <summary>
        ///发送 费用 批准消息
        /// </summary>
        public void AddFeeSendChk(List<string> lst, FeeDetail info)
        {
            #region

            // Fee approval request; the model carries MessageSourceType.FeeManage, and the link
            // uses CrmBizObjectType.FeeManage.
            CrmImMessageInfo model = new CrmImMessageInfo()
            {
                MsgType = MessageType.Remind,
                SenderName = this.CurrentUserInfo.Name,
                SenderTypeID = this.CurrentUserInfo.TypeID,
                BeginSendTime = DateTime.Now,
                IsRead = false,
                SourceType = MessageSourceType.FeeManage,
                SourceTypeID = info.TypeID
            };
            StringBuilder builder = new StringBuilder();
            // Sends only when info is present and lst has at least one id.
            if (info != null && lst != null && lst.Count > 0)
            {
                builder.Append("请审批费用：【费用主题】" + info.Subject);
                builder.Append("【提交人】" + this.CurrentUserInfo.Name);
                builder.Append("【创建时间】" + DateTime.Now);
                // Link token with the fee TypeID and the FeeManage object-type number.
                builder.Append("『[RESLINK:查看详情|" + info.TypeID + "|" + (int)CrmBizObjectType.FeeManage + "]』");
                model.Content = builder.ToString();
                MessageManager objMsgBll = new MessageManager();
                objMsgBll.SendWithoutException(model, lst, false);
            }
            #endregion
        }
        /// <summary>
        /// 发送费用 签收 消息
        /// </summary>
        public void AddFeeSendSign(List<string> lst, FeeDetail info)
        {
            #region

            // Fee signing request; same structure as AddFeeSendChk with the sign wording.
            CrmImMessageInfo model = new CrmImMessageInfo()
            {
                MsgType = MessageType.Remind,
                SenderName = this.CurrentUserInfo.Name,
                SenderTypeID = this.CurrentUserInfo.TypeID,
                BeginSendTime = DateTime.Now,
                IsRead = false,
                SourceType = MessageSourceType.FeeManage,
                SourceTypeID = info.TypeID
            };
            StringBuilder builder = new StringBuilder();
            // Same guard: a record and at least one recipient, or nothing is sent.
            if (info != null && lst != null && lst.Count > 0)
            {
                builder.Append("请签收费用：【费用主题】" + info.Subject);
                builder.Append("【提交人】" + this.CurrentUserInfo.Name);
                builder.Append("【创建时间】" + DateTime.Now);
                builder.Append("『[RESLINK:查看详情|" + info.TypeID + "|" + (int)CrmBizObjectType.FeeManage + "]』");
                model.Content = builder.ToString();
                MessageManager objMsgBll = new MessageManager();
                objMsgBll.SendWithoutException(model, lst, false);
            }
            #endregion
        }
        #endregion
      #region 发送合同消息
        /// <summary>
        /// 合同批准
        /// </summary>
        public void ContractCheckSend(FlowCoEmployeeInfo fe)
        {
            // Loads the contract named by the participant's CoObjectID; its CheckType,
            // CheckStatus, SignType, creator and subject drive every branch below.
            ContractManager contractManager = new ContractManager();
            ContractDetail cd = contractManager.GetConractDetails(fe.CoObjectID);
            StringBuilder builder = new StringBuilder();
            // When the contract cannot be loaded, the method sends nothing.
            if (fe != null&&cd!=null)
            {
                #region
                // SourceTypeID comes from fe.CoObjectID, the same id that was used to load the
                // contract.
                CrmImMessageInfo model = new CrmImMessageInfo()
                {
                    MsgType=MessageType.Remind,
                    SenderName=this.CurrentUserInfo.Name,
                    SenderTypeID=this.CurrentUserInfo.TypeID,
                    BeginSendTime=DateTime.Now,
                    IsRead=false,
                    SourceType=MessageSourceType.Contract,
                    SourceTypeID=fe.CoObjectID
                };
                // One recipient list and one MessageManager are reused for every send in this
                // call; each send clears or rebuilds nlst first.
                List<string> nlst = new List<string>();
                MessageManager objMsgBll = new MessageManager();
                #region 同意

                // Opinion is compared as exact strings: "Yes" approves, "No" vetoes, "Null"
                // abstains. Any other value, including different casing, sends nothing.
                if (fe.Opinion == "Yes")
                {
                    // In sequential approval the next approver in line gets a fresh request; in
                    // other modes this step is skipped.
                    if (cd.CheckType == CheckMethodType.Sequence)
                    {
                        //发送消息给下一个审批人
                        DataTable dt = new ContractManagerDAL().SelectNextCheck(fe.CoObjectID);
                        // Only the first row of the DAL result is used, so exactly one next
                        // approver is notified. No row means no one is left in the sequence.
                        if (dt != null && dt.Rows.Count > 0)
                        {
                            builder.Append("请审批合同：【合同主题】" + cd.Subject);
                            builder.Append("【提交人】" + cd.CreatorName);
                            // From here on the text uses the record's stored creator and creation
                            // date, not the current user and time as the Add… methods do.
                            builder.Append("【创建日期】" + cd.CreateDate);
                            builder.Append("『[RESLINK:查看详情|" + cd.TypeID+ "|" +(int) CrmBizObjectType.Contract+ "]』");
                            model.Content=builder.ToString();
                            // The EmployeeTypeID column value is turned into a string and used as
                            // the recipient id.
                            nlst.Add(dt.Rows[0]["EmployeeTypeID"].ToString());
                            objMsgBll.SendWithoutException(model, nlst, false);
                        }
                    }
                    // Both the list and the builder are cleared because they may still hold the
                    // next-approver recipient and text from the step above.
                    nlst.Clear();
                    builder.Clear();
                    builder.Append(this.CurrentUserInfo.Name + "已同意本合同，");
                    builder.Append("批注如下：" + fe.Remark);
                    builder.Append("合同的基本信息：【合同主题】" + cd.Subject);
                    builder.Append("【提交人】" + cd.CreatorName);
                    builder.Append("【创建日期】" + cd.CreateDate);
                    builder.Append("『[RESLINK:查看详情|" + cd.TypeID + "|"+(int)CrmBizObjectType.Contract+"]』");
                    // The contract's creator always learns of the approval, whatever the approval
                    // mode.
                    nlst.Add(cd.CreatorTypeID);
                    model.Content=builder.ToString();
                    objMsgBll.SendWithoutException(model, nlst, false);
                    // The "fully approved" round runs only when the contract as loaded at the top
                    // of this method already has CheckStatus CheckPass.
                    if (cd.CheckStatus == CheckStateType.CheckPass)
                    {
                        //发送给所以批准 人
                        List<FlowCoEmployeeInfo> lstsp = new FlowCoEmployeeManager(CrmBizObjectType.Contract).GetList(fe.CoObjectID, FlowCoEmployeeType.Check);
                        List<FlowCoEmployeeInfo> lstqs = new FlowCoEmployeeManager(CrmBizObjectType.Contract).GetList(fe.CoObjectID, FlowCoEmployeeType.Sign);
                       
                        nlst.Clear();
                        // Every approver except the current user goes on the list.
                        foreach (FlowCoEmployeeInfo item in lstsp)
                        {
                            if (this.CurrentUserInfo.TypeID != item.EmployeeTypeID)
                            {
                                nlst.Add(item.EmployeeTypeID);
                            }
                                
                        }
                         // The creator is added after the approvers; the list is not
                         // de-duplicated.
                         nlst.Add(cd.CreatorTypeID);
                        // Signers other than the current user are added as well, so the "all
                        // approved" notice reaches approvers, creator and signers together.
                        if (lstqs != null && lstqs.Count > 0)
                        {
                            foreach (FlowCoEmployeeInfo qsitem in lstqs)
                            {
                                if (this.CurrentUserInfo.TypeID != qsitem.EmployeeTypeID)
                                {
                                    nlst.Add(qsitem.EmployeeTypeID);
                                }
                            }
                        }
                        // Sends the "all approved" notice only if someone is on the list.
                        if (nlst != null && nlst.Count > 0)
                        {
                            builder.Clear();
                            builder.Append(this.CurrentUserInfo.Name + "全部审批通过合同，");
                            builder.Append("批注如下：" + fe.Remark);
                            builder.Append("合同的基本信息：【合同主题】" + cd.Subject);
                            builder.Append("【提交人】" + cd.CreatorName);
                            builder.Append("【创建日期】" + cd.CreateDate);
                            // This notice also stamps the current time as the approval time.
                            builder.Append("【批准日程】" + DateTime.Now);
                             builder.Append("『[RESLINK:查看详情|" + cd.TypeID + "|"+(int)CrmBizObjectType.Contract+"]』");
                             model.Content=builder.ToString();
                            objMsgBll.SendWithoutException(model, nlst, false);
                             
                        }
                        // With sequential signing, a signing request goes to every signer, the
                        // current user included, because this loop has no self check.
                        if (cd.SignType == SignMethodType.Sequence)
                        {
                            nlst.Clear();
                            foreach (FlowCoEmployeeInfo item in lstqs)
                            {
                                nlst.Add(item.EmployeeTypeID);
                            }
                            if (nlst != null && nlst.Count > 0)
                            {
                                // Content is replaced in full, so nothing from the approval notice
                                // carries into the signing request.
                                model.Content = "请签收合同：【合同主题】" + cd.Subject + "【提交人】" + cd.CreatorName + "【创建时间】" + cd.CreateDate + "『[RESLINK:查看详情|" + cd.TypeID + "|" + (int)CrmBizObjectType.Contract+ "]』";  
                               // A new MessageManager instance is used here instead of objMsgBll.
                               new MessageManager().SendWithoutException(model, nlst, false);
                               return;
                            }
                        }
                    
                        
                    }
                }
                #endregion
                #region 反对
                else if (fe.Opinion == "No")
                {
                    // Veto: the creator is told first, in a reminder sent as the current user.
                    nlst.Clear();
                    nlst.Add(cd.CreatorTypeID);
                    model.Content=(this.CurrentUserInfo.Name  + "已否决本合同，批注如下："
                        + fe.Remark + "合同的基本信息：【合同主题】" + cd.Subject
                        + "【提交人】" + cd.CreatorName + "【创建日期】" + cd.CreateDate);
                    model.Content+="『[RESLINK:查看详情|" + cd.TypeID + "|"+(int)CrmBizObjectType.Contract+"]』";
                    objMsgBll.SendWithoutException(model, nlst, false);
                    nlst.Clear();
                    //抄送
                    List<string> lst = GetAllCoEmployeeExSelf(CrmBizObjectType.Contract, cd.TypeID);
                    foreach (string item in lst)
                    {
                        if (this.CurrentUserInfo.TypeID != item)
                        {
                            nlst.Add(item);
                        }
                    }
                    if (nlst != null && nlst.Count > 0)
                    {
                        // The copy to the other participants reuses the veto text but switches to
                        // a System message from the admin identity. These changes are made after
                        // the creator's send, so they affect only this copy.
                        model.MsgType = MessageType.System;
                        model.SenderName = "管理员";
                        model.SenderTypeID = ConstDefined.AdminTypeID;
                        objMsgBll.SendWithoutException(model, nlst, false);
                    }
                }
                #endregion
                #region 弃权
                else if (fe.Opinion == "Null")
                {
                    //发给所以人
                    nlst.Clear();
                    // Abstain: every other participant plus the creator gets one message saying
                    // the current user commented without approving.
                    List<string> lst = GetAllCoEmployeeExSelf(CrmBizObjectType.Contract, cd.TypeID);
                    foreach (string item in lst)
                    {
                        if (this.CurrentUserInfo.TypeID != item)
                        {
                            nlst.Add(item);
                        }
                    }
                    // The creator is added after the participants; a creator who is also a
                    // participant appears twice.
                    nlst.Add(cd.CreatorTypeID);
                    model.Content = (this.CurrentUserInfo.Name + "还没有批准本合同，但对本合同作了批注："
                        + fe.Remark + "合同的基本信息：【合同主题】" + cd.Subject
                        + "【提交人】" + cd.CreatorName + "【创建日期】" + cd.CreateDate);
                    model.Content+="『[RESLINK:查看详情|" + cd.TypeID + "|"+(int)CrmBizObjectType.Contract+"]』"; 
                    // This is the only send in the abstain branch; it goes out as a Remind from
                    // the current user.
                    objMsgBll.SendWithoutException(model, nlst, false);
                } 
                #endregion
                #endregion
            }
        }
        /// <summary>
        ///合同签收
        /// </summary>
        public void ContractSignSend(FlowCoEmployeeInfo fe)
        {
            // Loads the contract for the signer's CoObjectID; the branches below use only its
            // creator, subject, date and TypeID.
            ContractManager contractManager = new ContractManager();
            ContractDetail cd = contractManager.GetConractDetails(fe.CoObjectID);
            StringBuilder builder = new StringBuilder();
            // Nothing is sent when the contract detail is null.
            if (fe != null && cd != null)
            {
                #region
                // Reminder from the current user, sourced to the contract id in fe.CoObjectID.
                CrmImMessageInfo model = new CrmImMessageInfo()
                {
                    MsgType=MessageType.Remind,
                    SenderName=this.CurrentUserInfo.Name,
                    SenderTypeID=this.CurrentUserInfo.TypeID,
                    BeginSendTime=DateTime.Now,
                    IsRead=false,
                    SourceType=MessageSourceType.Contract,
                    SourceTypeID=fe.CoObjectID
                };
                List<string> nlst = new List<string>();
                MessageManager objMsgBll = new MessageManager();
                #region 同意
                // Signed: only the contract's creator is told, along with the signer's remark.
                if (fe.Opinion == "Yes")
                {
                    nlst.Add(cd.CreatorTypeID);
                    builder.Append(this.CurrentUserInfo.Name + "已签收合同，");
                    builder.Append("批注如下：" + fe.Remark);
                    builder.Append("合同的基本信息：【合同主题】" + cd.Subject);
                            builder.Append("【提交人】" + cd.CreatorName);
                            builder.Append("【创建日期】" + cd.CreateDate);
                            builder.Append("『[RESLINK:查看详情|" + cd.TypeID + "|"+(int)CrmBizObjectType.Contract+"]』");
                    model.Content=builder.ToString();
                    objMsgBll.SendWithoutException(model, nlst, false);
                }
                #endregion
                #region 弃权
                else if (fe.Opinion == "Null")
                {
                    // Abstain: only the creator is told that the signer commented without signing.
                    // A "No" opinion has no branch here, so it sends nothing.
                    nlst.Add(cd.CreatorTypeID);
                    builder.Clear();
                    builder.Append(this.CurrentUserInfo.Name + "还没有签收本合同，");
                    builder.Append("但对本合同作了批注：" + fe.Remark);
                    builder.Append("合同的基本信息：【合同主题】" + cd.Subject);
                    builder.Append("【提交人】" + cd.CreatorName);
                    builder.Append("【创建日期】" + cd.CreateDate);
                    builder.Append("『[RESLINK:查看详情|" + cd.TypeID + "|"+(int)CrmBizObjectType.Contract+"]』");
                    model.Content=builder.ToString();
                    objMsgBll.SendWithoutException(model, nlst, false);
                }

                #endregion
                #endregion
            }
        }
        #endregion
        #region 发送活动流程消息
        /// <summary>
        /// 活动批准
        /// </summary>
        public void ActivityCheckSend(FlowCoEmployeeInfo fe)
        {
            // Loads the activity and its config once. Unlike the contract flow, each notification
            // group below is switched on or off by an ActivityConfigInfo flag.
            ActivityManager activityManager = new ActivityManager();
            ActivityDetail ad = activityManager.GetActivityDetail(fe.CoObjectID);
            ActivityConfigInfo activityModel = ConfigBuilder.Create<ActivityConfigInfo>();
            StringBuilder builder = new StringBuilder();
             // When the activity cannot be loaded, nothing is sent.
             if (fe != null && ad != null)
            {
                // Base reminder model shared by every send below; only Content changes between
                // sends.
                CrmImMessageInfo model = new CrmImMessageInfo()
                {
                    MsgType=MessageType.Remind,
                    SenderName=this.CurrentUserInfo.Name,
                    SenderTypeID=this.CurrentUserInfo.TypeID,
                    BeginSendTime=DateTime.Now,
                    IsRead=false,
                    SourceType=MessageSourceType.Activity,
                    SourceTypeID=fe.CoObjectID
                };
                List<string> nlst = new List<string>();
                MessageManager objMsgBll = new MessageManager();
                #region 同意
                // "Yes" path: next approver, optional creator notice, then the fully-approved
                // round.
                if (fe.Opinion == "Yes")
                {
                    // Sequential approval notifies only the next approver found by the DAL.
                    if (ad.CheckType == CheckMethodType.Sequence)
                    {
                        //发送消息给下一个审批人
                        DataTable dt = new ActivityManagerDAL().SelectNextActivityCheck(fe.CoObjectID);
                        // Only row 0 is used; an empty table means no further approver and no
                        // request.
                        if (dt != null && dt.Rows.Count > 0)
                        {
                            builder.Append("请审批活动：【活动主题】" + ad.Subject);
                            builder.Append("【提交人】" + ad.CreatorName);
                            builder.Append("【创建日期】" + ad.CreateDate);
                            builder.Append("『[RESLINK:查看详情|" + ad.TypeID + "|"+(int)CrmBizObjectType.Activity+"]』");
                            model.Content=builder.ToString();
                            // The first row's EmployeeTypeID becomes the sole recipient of the
                            // request.
                            nlst.Add(dt.Rows[0]["EmployeeTypeID"].ToString());
                            objMsgBll.SendWithoutException(model, nlst, false);
                        }
                    }
                   // The creator is told of this approval only when ActivityMsgCtrSignOP is set.
                   // If it is off, nlst and builder still hold the next-approver data until they
                   // are cleared further down.
                   if(activityModel.ActivityMsgCtrSignOP)
                     {
                    nlst.Clear();
                    builder.Clear();
                    builder.Append(this.CurrentUserInfo.Name + "已同意本活动，");
                    builder.Append("批注如下：" + fe.Remark);
                    builder.Append("活动的基本信息：【活动主题】" + ad.Subject);
                            builder.Append("【提交人】" + ad.CreatorName);
                            builder.Append("【创建日期】" + ad.CreateDate);
                            builder.Append("『[RESLINK:查看详情|" + ad.TypeID + "|"+(int)CrmBizObjectType.Activity+"]』");
                    // The creator is the only recipient of this notice.
                    nlst.Add(ad.CreatorTypeID);
                    model.Content=builder.ToString();
                    objMsgBll.SendWithoutException(model, nlst, false);
                     }
                    // The fully-approved round runs only when the loaded activity already shows
                    // CheckPass.
                    if (ad.CheckStatus == CheckStateType.CheckPass)
                    {
                        // Approvers (Check) and signers (Sign) of this activity, loaded separately
                        // because each is gated by its own flag.
                        List<FlowCoEmployeeInfo> lst = new FlowCoEmployeeManager(CrmBizObjectType.Activity)
                            .GetList(fe.CoObjectID, FlowCoEmployeeType.Check);
                        List<FlowCoEmployeeInfo> recLst =new FlowCoEmployeeManager(CrmBizObjectType.Activity)
                            .GetList(fe.CoObjectID, FlowCoEmployeeType.Sign);
                        // Clearing here drops any next-approver or creator id left from the
                        // earlier sends.
                        nlst.Clear();
                        // Approvers other than the current user are included only when
                        // ActivityMsgSignOKSignOP is set; the config is read again here instead of
                        // using activityModel.
                        if (ConfigBuilder.Create<ActivityConfigInfo>().ActivityMsgSignOKSignOP && lst != null &&lst.Count>0)
                        {
                            	foreach (FlowCoEmployeeInfo item in lst)
                            	{
                            	    if(this.CurrentUserInfo.TypeID != item.EmployeeTypeID)
                                    	{
                                    	    nlst.Add(item.EmployeeTypeID);
                                		}
                            	}
                        }
                        
                        // The creator is included in the "all approved" notice only when
                        // ActivityMsgCtrSignOKOP is set.
                        if(activityModel.ActivityMsgCtrSignOKOP)
                        {
                            nlst.Add(ad.CreatorTypeID);
                            }
                        
                        // Signers other than the current user are included when
                        // ActivityMsgRecOKSignOP is set.
                        if (activityModel.ActivityMsgRecOKSignOP && recLst != null && recLst.Count > 0)
                        {
                            foreach (FlowCoEmployeeInfo item in recLst)
                            {
                                if (this.CurrentUserInfo.TypeID !=item.EmployeeTypeID)
                                {
                                nlst.Add(item.EmployeeTypeID);
                                }
                            }
                        }
                        // With every flag off the list stays empty and no "all approved" notice is
                        // sent.
                        if (nlst != null && nlst.Count > 0)
                        {
                            builder.Clear();
                            builder.Append(this.CurrentUserInfo.Name + "全部审批通过活动，");
                            builder.Append("批注如下：" + fe.Remark);
                            builder.Append("活动的基本信息：【活动主题】" + ad.Subject);
                            builder.Append("【提交人】" + ad.CreatorName);
                            builder.Append("【创建日期】" + ad.CreateDate);
                            // The current time is added as the approval time.
                            builder.Append("【批准日程】" + DateTime.Now);
                            builder.Append("『[RESLINK:查看详情|" + ad.TypeID + "|"+(int)CrmBizObjectType.Activity+"]』");
                            model.Content=builder.ToString();
                            objMsgBll.SendWithoutException(model, nlst, false);
                            
                        }
                        // The signing request to signers is sent only when ActivityMsgRecOP is set
                        // and the activity uses sequential signing.
                        if (activityModel.ActivityMsgRecOP)
                        {
                            nlst.Clear();
                            if (ad.SignType == SignMethodType.Sequence)
                            {
                                if (recLst != null && recLst.Count > 0)
                                {
                                    // Every signer is added, the current user included, as in the
                                    // contract flow.
                                    foreach (FlowCoEmployeeInfo item in recLst)
                                {
                                    nlst.Add(item.EmployeeTypeID);
                                }
                                }
                                // Sends only if at least one signer exists.
                                if (nlst != null && nlst.Count > 0)
                                {
                                    builder.Clear();
                                    builder.Append("请签收活动：【活动主题】" + ad.Subject);
                                    builder.Append("【提交人】" + ad.CreatorName);
                                    builder.Append("【创建日期】" + ad.CreateDate);
                                    builder.Append("『[RESLINK:查看详情|" + ad.TypeID + "|"+(int)CrmBizObjectType.Activity+"]』");
                                    model.Content=builder.ToString();
                                    new MessageManager().SendWithoutException(model, nlst, false);
                                    // The method returns right after the signing request.
                                    return;
                                }
                            }
                        }
                       
                    }
                }
                #endregion

                #region 反对
                else if (fe.Opinion == "No")
                {
                    // Veto: the creator gets a reminder from the current user with the remark.
                    nlst.Clear();
                    nlst.Add(ad.CreatorTypeID);
                    builder.Clear();
                    builder.Append(this.CurrentUserInfo.Name + "已否决本活动，");
                    builder.Append("批注如下：" + fe.Remark);
                    builder.Append("活动的基本信息：【活动主题】" + ad.Subject);
                            builder.Append("【提交人】" + ad.CreatorName);
                            builder.Append("【创建日期】" + ad.CreateDate);
                    builder.Append("『[RESLINK:查看详情|" + ad.TypeID + "|"+(int)CrmBizObjectType.Activity+"]』");
                    model.Content=builder.ToString();
                    objMsgBll.SendWithoutException(model, nlst, false);
                    nlst.Clear();
                    //抄送
                    List<string> lst = GetAllCoEmployeeExSelf(CrmBizObjectType.Activity, ad.TypeID);
                    foreach(string item in lst)
                    {
                        if(this.CurrentUserInfo.TypeID != item)
                        {
                            nlst.Add(item);
                        }
                    }
                    if (nlst != null && nlst.Count > 0)
                    {
                        // The copy goes out as a System message from the admin identity; these
                        // changes are made after the creator's send, so they affect only the copy.
                        model.MsgType = MessageType.System;
                        model.SenderName = "管理员";
                        model.SenderTypeID = ConstDefined.AdminTypeID;
                        objMsgBll.SendWithoutException(model, nlst, false);
                    }
                }
                #endregion

                #region 弃权
                else if (fe.Opinion == "Null")
                {
                    //发给所以人
                    nlst.Clear();
                    // Abstain: no self check in this loop, because the helper already left out the
                    // current user; the creator is added afterwards.
                    List<string> lst = GetAllCoEmployeeExSelf(CrmBizObjectType.Activity, ad.TypeID);
                    foreach (string item in lst)
                    {
                            nlst.Add(item);
                    }
                    nlst.Add(ad.CreatorTypeID);
                    builder.Clear();
                    builder.Append(this.CurrentUserInfo.Name + "还没有批准本活动，");
                    builder.Append("但对本活动作" + "了批注：" + fe.Remark);
                    builder.Append("活动的基本信息：【活动主题】" + ad.Subject);
                            builder.Append("【提交人】" + ad.CreatorName);
                            builder.Append("【创建日期】" + ad.CreateDate);
                    builder.Append("『[RESLINK:查看详情|" + ad.TypeID + "|"+(int)CrmBizObjectType.Activity+"]』");
                    model.Content=builder.ToString();
                    // Single send to participants plus creator, with no config flag involved.
                    objMsgBll.SendWithoutException(model, nlst, false);
                     
                }
                #endregion
            }

        }
        /// <summary>
        ///活动签收
        /// </summary>
        public void ActivitySignSend(FlowCoEmployeeInfo fe)
        {
            // Loads the activity for the signer's CoObjectID; two config flags decide which
            // notices go out on a "Yes".
            ActivityManager activityManager = new ActivityManager();
            ActivityDetail ad = activityManager.GetActivityDetail(fe.CoObjectID);
            StringBuilder builder = new StringBuilder();
            // Nothing is sent without the activity detail.
            if (fe != null && ad != null)
            {
                CrmImMessageInfo model = new CrmImMessageInfo()
                {
                    MsgType=MessageType.Remind,
                    SenderName=this.CurrentUserInfo.Name,
                    SenderTypeID=this.CurrentUserInfo.TypeID,
                    BeginSendTime=DateTime.Now,
                    IsRead=false,
                    SourceType=MessageSourceType.Activity,
                    SourceTypeID=fe.CoObjectID
                };
                List<string> nlst = new List<string>();
                MessageManager objMsgBll = new MessageManager();
                // Config read once and used for both flags in the "Yes" branch.
                ActivityConfigInfo activityConfigModel = ConfigBuilder.Create<ActivityConfigInfo>();
                #region 同意
                if (fe.Opinion == "Yes")
                {
                    // ActivityMsgCtrRecOP controls whether the creator hears about each individual
                    // signature.
                    if(activityConfigModel.ActivityMsgCtrRecOP)
                     {
                        nlst.Add(ad.CreatorTypeID);
                        builder.Append(this.CurrentUserInfo.Name + "已签收活动，");
                    builder.Append("批注如下：" + fe.Remark);
                    builder.Append("活动的基本信息：【活动主题】" + ad.Subject);
                            builder.Append("【提交人】" + ad.CreatorName);
                            builder.Append("【创建日期】" + ad.CreateDate);
                            builder.Append("『[RESLINK:查看详情|" + ad.TypeID + "|"+(int)CrmBizObjectType.Activity+"]』");
                    model.Content=builder.ToString();
                    objMsgBll.SendWithoutException(model, nlst, false);
                     }
                    // ActivityMsgCtrRecOKOP controls the "everyone has signed" notice, which is
                    // sent only when IsSignedSend returns true for this activity.
                    if(activityConfigModel.ActivityMsgCtrRecOKOP)
                     {
                            if (activityManager.IsSignedSend(ad.TypeID, CrmBizObjectType.Activity))
                            {
                                // A new builder and a cleared list keep the per-signature text and
                                // recipient out of this notice.
                                builder = new StringBuilder();
                                nlst.Clear();
                                nlst.Add(ad.CreatorTypeID);
                                // This notice comes from the admin identity but stays a Remind
                                // message, unlike the System-type veto copies.
                                model.SenderName = "管理员";
                                model.SenderTypeID = ConstDefined.AdminTypeID;
                                builder.Append("所有签收人都已经签收。");
                                builder.Append("活动的基本信息：【活动主题】" + ad.Subject);
                                    builder.Append("【提交人】" + ad.CreatorName);
                                    builder.Append("【创建日期】" + ad.CreateDate);
                                    builder.Append("『[RESLINK:查看详情|" + ad.TypeID + "|" + (int)CrmBizObjectType.Activity + "]』");
                                model.Content=builder.ToString();
                                objMsgBll.SendWithoutException(model, nlst, false);
                            }
                     }
                }
                #endregion
                #region 弃权
                else if (fe.Opinion == "Null")
                {
                    // Abstain: only the creator is told; the config flags are not consulted. A
                    // "No" opinion has no branch here, so it sends nothing.
                    nlst.Add(ad.CreatorTypeID);
                    builder.Clear();
                    builder.Append(this.CurrentUserInfo.Name + "还没有签收本活动，");
                    builder.Append("但对本活动作了" + "批注：" + fe.Remark);
                    builder.Append("活动的基本信息：【活动主题】" + ad.Subject);
                            builder.Append("【提交人】" + ad.CreatorName);
                            builder.Append("【创建日期】" + ad.CreateDate);
                    builder.Append("『[RESLINK:查看详情|" + ad.TypeID + "|"+(int)CrmBizObjectType.Activity+"]』");
                    model.Content=builder.ToString();
                    objMsgBll.SendWithoutException(model, nlst, false);
                     
                }

                #endregion
            }
        }
        #endregion

        #region 发送报价流程消息

        /// <summary>
        /// 报价批准
        /// </summary>
        public void PriceCheckSend(FlowCoEmployeeInfo fe)
        {
            // Quote approval works like the contract flow but builds Content by string
            // concatenation and consults no config flags.
            PriceManager priceManager = new PriceManager();
            PriceDetail pd = priceManager.GetDetailsInfo(fe.CoObjectID);
            // Nothing is sent when the quote detail cannot be loaded.
            if (fe != null && pd != null)
            {
                #region

                // Base model from the current user, sourced to the quote id.
                CrmImMessageInfo model = new CrmImMessageInfo()
                {

                    MsgType=MessageType.Remind,
                    SenderName=this.CurrentUserInfo.Name,
                    SenderTypeID=this.CurrentUserInfo.TypeID,
                    BeginSendTime=DateTime.Now,
                    IsRead= false,
                    SourceType=MessageSourceType.Price,
                    SourceTypeID=fe.CoObjectID
                    };
                List<string> nlst = new List<string>();
                MessageManager objMsgBll = new MessageManager();
                #region 同意
                // The "Yes" path may send up to four messages: next approver, creator, all
                // participants, and signers.
                if (fe.Opinion == "Yes")
                {
                    // Sequential approval: a request goes to the first row of the next-approver
                    // query.
                    if (pd.CheckType == CheckMethodType.Sequence)
                    {
                        //发送消息给下一个审批人
                        DataTable dt = new PriceManagerDAL().SelectNextPriceCheck(fe.CoObjectID);
                        // Only row 0 is used; no rows means no request is sent.
                        if (dt != null && dt.Rows.Count > 0)
                        {
                            model.Content = "请审批报价：【报价主题】" + pd.Subject + "【提交人】" + pd.CreatorName + "【创建日期】" + pd.CreateDate + "『[RESLINK:查看详情|" + pd.TypeID + "|"+(int)CrmBizObjectType.Price+"]』";
                            nlst.Add(dt.Rows[0]["EmployeeTypeID"].ToString());
                            objMsgBll.SendWithoutException(model,nlst,false);
                        }
                    }
                    // The list is cleared so the creator notice does not also reach the next
                    // approver.
                    nlst.Clear();
                    nlst.Add(pd.CreatorTypeID);
                    model.Content = this.CurrentUserInfo.Name + "已同意本报价，批注如下：" + fe.Remark + "报价的基本信息：【报价主题】"
                        + pd.Subject + "【提交人】" + pd.CreatorName + "【创建日期】" + pd.CreateDate +"『[RESLINK:查看详情|" + pd.TypeID + "|"+(int)CrmBizObjectType.Price+"]』";
                    // The creator always learns of the approval.
                    objMsgBll.SendWithoutException(model, nlst,false);
                    // Fully approved: runs only if the loaded quote already has CheckPass.
                    if (pd.CheckStatus == CheckStateType.CheckPass)
                    {
                        //发送给所以批准 人
                        List<FlowCoEmployeeInfo> lstsp = new FlowCoEmployeeManager(CrmBizObjectType.Price).GetList(fe.CoObjectID);
                        nlst.Clear();
                        // Everyone returned except the current user, then the creator, receives
                        // the notice.
                        foreach (FlowCoEmployeeInfo item in lstsp)
                        {
                            if (this.CurrentUserInfo.TypeID != item.EmployeeTypeID)
                            {
                                nlst.Add(item.EmployeeTypeID);
                            }
                        }
                        nlst.Add(pd.CreatorTypeID);
                        // Unlike the contract text, this notice does not name the current user; it
                        // starts with the fully-approved wording and the remark.
                        model.Content = "全部审批通过报价，详情如下：" + fe.Remark + "报价的基本信息：【报价主题】" + pd.Subject +
                            "【提交人】" + pd.CreatorName + "【创建日期】" + pd.CreateDate + "【批准日期】" + DateTime.Now +
                            " 『[RESLINK:查看详情|" + pd.TypeID + "|"+(int)CrmBizObjectType.Price+"]』";
                        objMsgBll.SendWithoutException(model
                            , nlst,
                            false);
                        // With sequential signing the quote's signers get a signing request and
                        // the method returns.
                        if (pd.SignType == SignMethodType.Sequence)
                        {
                            lstsp.Clear();
                            // lstsp is replaced by the Sign list; Clear on the old list only
                            // empties it before the reassignment.
                            lstsp = new FlowCoEmployeeManager(CrmBizObjectType.Price).GetList(fe.CoObjectID, FlowCoEmployeeType.Sign);
                            nlst.Clear();
                            // nlst is cleared first, so only the signers receive the signing
                            // request.
                            foreach (FlowCoEmployeeInfo item in lstsp)
                            {
                                    nlst.Add(item.EmployeeTypeID);
                                }
                            // Content is fully replaced with the signing-request text.
                            model.Content = "请签收报价：【报价主题】" + pd.Subject + "【提交人】" + pd.CreatorName + "【创建时间】" + pd.CreateDate + "『[RESLINK:查看详情|" + pd.TypeID + "|"+(int)CrmBizObjectType.Price+"]』"; 
                            new MessageManager().SendWithoutException(model, nlst, false);
                            // Returns after the signing request has gone out.
                            return;
                        }


                    }
                }
                #endregion
                #region 反对
                else if (fe.Opinion == "No")
                {

                    // Veto: the creator is told first.
                    nlst.Clear();
                    nlst.Add(pd.CreatorTypeID);
                    model.Content = this.CurrentUserInfo.Name + "已否决本报价，批注如下：" + fe.Remark + "报价的基本信息：【报价主题】"
                        + pd.Subject + "【提交人】" + pd.CreatorName + "【创建日期】" + pd.CreateDate + "『[RESLINK:查看详情|" + pd.TypeID + "|"+(int)CrmBizObjectType.Price+"]』"; 
                    objMsgBll.SendWithoutException(model, nlst, false);
                    nlst.Clear();
                    // The other participants get a copy; the helper and this loop both leave out
                    // the current user.
                    List<string> lst = GetAllCoEmployeeExSelf(CrmBizObjectType.Price, pd.TypeID);
                    foreach (string item in lst)
                    {
                        if(this.CurrentUserInfo.TypeID != item)
                        {
                            nlst.Add(item);
                        }
                    }
                    if (nlst != null && nlst.Count > 0)
                    {
                        // The copy is a System message from the admin identity and has the same
                        // veto text.
                        model.MsgType = MessageType.System;
                        model.SenderName = "管理员";
                        model.SenderTypeID = ConstDefined.AdminTypeID;
                        objMsgBll.SendWithoutException(model, nlst, false);
                    }
                }
                #endregion
                #region 弃权
                else if (fe.Opinion == "Null")
                {
                    //发给所以人
                    nlst.Clear();
                    // Abstain: one message to all other participants plus the creator.
                    List<string> lst = GetAllCoEmployeeExSelf(CrmBizObjectType.Price, pd.TypeID);
                    foreach (string item in lst)
                    {
                        if (this.CurrentUserInfo.TypeID != item)
                        {
                            nlst.Add(item);
                        }
                    }
                    // The creator is added after the participant ids and is not de-duplicated.
                    nlst.Add(pd.CreatorTypeID);
                    model.Content = this.CurrentUserInfo.Name + "还没有批准本报价，但对本报价作了" + "批注：" + fe.Remark + "报价的基本信息：【报价主题】"
                        + pd.Subject + "【提交人】" + pd.CreatorName + "【创建日期】" + pd.CreateDate + "『[RESLINK:查看详情|" + pd.TypeID + "|"+(int)CrmBizObjectType.Price+"]』";
                    objMsgBll.SendWithoutException(model, nlst, false);
                }
                #endregion

                #endregion
            }
        }
        /// <summary>
        ///报价签收
        /// </summary>
        public void PriceSignSend(FlowCoEmployeeInfo fe)
        {
            // Handles a signer's decision on a quote; only "Yes" and "Null" send anything, and
            // each goes to the creator alone.
            PriceManager priceManager = new PriceManager();
            PriceDetail pd = priceManager.GetDetailsInfo(fe.CoObjectID);
            StringBuilder builder = new StringBuilder();
            // Without the quote detail nothing is sent.
            if (fe != null && pd != null)
            {
                CrmImMessageInfo model = new CrmImMessageInfo()
                {
                    MsgType=MessageType.Remind,
                    SenderName=this.CurrentUserInfo.Name,
                    SenderTypeID=this.CurrentUserInfo.TypeID,
                    BeginSendTime=DateTime.Now,
                    IsRead=false ,
                    SourceType=MessageSourceType.Price,
                    SourceTypeID =fe.CoObjectID
                };
                List<string>  nlst=new List<string>();
                MessageManager  objMsgBll=new MessageManager();
                #region 同意
                // Signed: creator notice with the signer's remark.
                if (fe.Opinion == "Yes")
                {
                    nlst.Add(pd.CreatorTypeID);
                    builder.Clear();
                    builder.Append(this.CurrentUserInfo.Name +"已签收报价，");
                    builder.Append("批注如下：" + fe.Remark);
                    builder.Append("报价的基本信息：【报价主题】" + pd.Subject);
                            builder.Append("【提交人】" + pd.CreatorName);
                            builder.Append("【创建日期】"+ pd.CreateDate );
                            builder.Append("『[RESLINK:查看详情|"+pd.TypeID+"|"+(int)CrmBizObjectType.Price+"]』");
                    model.Content = builder.ToString();
                    objMsgBll.SendWithoutException(model,nlst,false);
                }
                #endregion
                #region 弃权
                else if (fe.Opinion == "Null")
                {
                    // Abstain: the creator is told the signer commented without signing.
                    nlst.Add(pd.CreatorTypeID);
                    builder.Clear();
                    builder.Append(this.CurrentUserInfo.Name +"还没有签收本报价，");
                    builder.Append("但对本报价作了批注：" + fe.Remark);
                    builder.Append("报价的基本信息：【报价主题】" + pd.Subject);
                            builder.Append("【提交人】" + pd.CreatorName);
                            builder.Append("【创建日期】"+ pd.CreateDate );
                            builder.Append("『[RESLINK:查看详情|"+pd.TypeID+"|"+(int)CrmBizObjectType.Price+"]』");
                    model.Content = builder.ToString();
                      objMsgBll.SendWithoutException(model,nlst,false);
                     
                }
                #endregion
            }
        }

        #endregion
        #region 发送费用消息

        /// <summary>
        /// 费用批准
        /// </summary>
        public void FeeCheckSend(FlowCoEmployeeInfo fe)
        {
            // Fee approval mirrors the activity flow, with FeeConfigInfo flags; feeModel is read
            // once here and some flags are re-read further down.
            FeeConfigInfo feeModel = ConfigBuilder.Create<FeeConfigInfo>();
            FeeManager fm = new FeeManager();
            FeeDetail fd = fm.GetFeeDetails(fe.CoObjectID);
            // Nothing is sent when the fee detail is missing.
            if (fe != null && fd != null)
            {
                #region

                // Base reminder model sourced to the fee id in fe.CoObjectID.
                CrmImMessageInfo model= new CrmImMessageInfo()
                {
                    MsgType = MessageType.Remind,
                    SenderName = this.CurrentUserInfo.Name,
                    SenderTypeID = this.CurrentUserInfo.TypeID,
                    BeginSendTime = DateTime.Now,
                    IsRead = false,
                    SourceType =MessageSourceType.FeeManage,
                    SourceTypeID = fe.CoObjectID
                    };
                List<string> nlst = new List<string>();
                MessageManager objMsgBll = new MessageManager();
                #region 同意
                // "Yes" path: next approver, optional creator notice, fully-approved round,
                // optional signing request.
                if (fe.Opinion == "Yes")
                {
                    // Sequential approval: the first row of the next-approver query gets the
                    // request.
                    if (fd.CheckType == CheckMethodType.Sequence)
                    {
                        //发送消息给下一个审批人
                        DataTable dt = new FeeManagerDAL().SelectNextFeeCheck(fe.CoObjectID);
                        if (dt != null && dt.Rows.Count > 0)
                        {
                            model.Content = "请审批费用：【费用主题】" + fd.Subject + "【提交人】" + fd.CreatorName + "【创建日期】" + fd.CreateDate + "『[RESLINK:查看详情|" + fd.TypeID + "|"+(int)CrmBizObjectType.FeeManage+"]』";
                            nlst.Add(dt.Rows[0]["EmployeeTypeID"].ToString());
                            objMsgBll.SendWithoutException(model, nlst, false);
                        }
                    }
                    // The creator hears of this approval only when FeeMsgCtrSignOP is set;
                    // otherwise nlst keeps the next-approver id until the clear below.
                    if(feeModel.FeeMsgCtrSignOP)
                     {
                        nlst.Clear();
                        nlst.Add(fd.CreatorTypeID);
                        model.Content = this.CurrentUserInfo.Name + "已同意本费用，批注如下：" + fe.Remark + "费用的基本信息：【费用主题】"
                            + fd.Subject + "【提交人】" + fd.CreatorName + "【创建日期】" + fd.CreateDate + "『[RESLINK:查看详情|" + fd.TypeID + "|"+(int)CrmBizObjectType.FeeManage+"]』";
                        objMsgBll.SendWithoutException(model, nlst, false);
                     }
                    // Fully approved only when the loaded fee already has CheckPass.
                    if (fd.CheckStatus == CheckStateType.CheckPass)
                    {
                        //发送给所以批准 人
                        List<FlowCoEmployeeInfo> lstsp = new FlowCoEmployeeManager(CrmBizObjectType.FeeManage).GetList(fe.CoObjectID,FlowCoEmployeeType.Check);
                       // lstre starts as an empty list, not null, so later checks on it are safe
                       // even when signers were never loaded.
                       List<FlowCoEmployeeInfo> lstre = new List<FlowCoEmployeeInfo>();
                        nlst.Clear();
                        // FeeMsgSignOKSignOP, read fresh from config, adds approvers other than
                        // the current user.
                        if (ConfigBuilder.Create<FeeConfigInfo>().FeeMsgSignOKSignOP)
                        {
                            foreach (FlowCoEmployeeInfo item in lstsp)
                            {
                                if (this.CurrentUserInfo.TypeID != item.EmployeeTypeID)
                                {
                                    nlst.Add(item.EmployeeTypeID);
                                }
                            }
                        }
                        // FeeMsgCtrSignOKOP adds the creator to the fully-approved notice.
                        if(feeModel.FeeMsgCtrSignOKOP)
                        { 
                            nlst.Add(fd.CreatorTypeID);
                         }

                        // FeeMsgRecOKSignOP loads the signers and adds those other than the
                        // current user.
                        if (ConfigBuilder.Create<FeeConfigInfo>().FeeMsgRecOKSignOP)
                        {
                            lstre = new FlowCoEmployeeManager(CrmBizObjectType.FeeManage).GetList(fe.CoObjectID, FlowCoEmployeeType.Sign);
                            if (lstre != null && lstre.Count > 0)
                            {
                                foreach (FlowCoEmployeeInfo item in lstre)
                                {
                                    if (this.CurrentUserInfo.TypeID != item.EmployeeTypeID)
                                    {
                                        nlst.Add(item.EmployeeTypeID);
                                    }

                                }
                            }
                        }
                        // The notice is sent only when at least one flag contributed a recipient.
                        if (nlst != null && nlst.Count > 0)
                        {
                            model.Content = "全部审批通过费用，详情如下：" + fe.Remark + "费用的基本信息：【费用主题】" + fd.Subject +
                                "【提交人】" + fd.CreatorName + "【创建日期】" + fd.CreateDate + "【批准日期】" + DateTime.Now +
                                "『[RESLINK:查看详情|" + fd.TypeID + "|"+(int)CrmBizObjectType.FeeManage+"]』";
                            objMsgBll.SendWithoutException(model, nlst, false);
                        }
                        // The signing request needs FeeMsgRecOP and a SignType of Sequence.
                        if (feeModel.FeeMsgRecOP)
                        {
                            // The list is cleared so only signers get the request.
                            nlst.Clear();
                            if (fd.SignType == SignMethodType.Sequence)
                            {
                                // If FeeMsgRecOKSignOP was off, lstre is the empty list from
                                // above, not null. In that case it is reloaded here so the
                                // signers are found.
                                if(lstre==null || lstre.Count == 0)
                                {
                                lstre = new FlowCoEmployeeManager(CrmBizObjectType.FeeManage).GetList(fe.CoObjectID, FlowCoEmployeeType.Sign);
                                }
                                if (lstre != null && lstre.Count > 0)
                                {
                                    foreach (FlowCoEmployeeInfo item in lstre)
                                    {
                                        // Unlike the contract, activity and quote flows, the
                                        // current user is left out of this signing request.
                                        if (this.CurrentUserInfo.TypeID != item.EmployeeTypeID)
                                        {
                                            nlst.Add(item.EmployeeTypeID);
                                        }

                                    }
                                }
                                // If the current user is the only signer, the list is empty and
                                // nothing is sent.
                                if (nlst != null && nlst.Count > 0)
                                {
                                    model.Content = "请签收费用：【费用主题】" + fd.Subject + "【提交人】" + fd.CreatorName + "【创建时间】" + fd.CreateDate + "『[RESLINK:查看详情|" + fd.TypeID + "|" + (int)CrmBizObjectType.FeeManage + "]』";
                                    new MessageManager().SendWithoutException(model, nlst, false);    
                                    // Returns after the signing request has gone out.
                                    return;
                                }
                            }
                        }
                        

                    }
                }
                #endregion
                #region 反对
                else if (fe.Opinion == "No")
                {
                    // Veto: the creator is told first, in a reminder from the current user.
                    nlst.Clear();
                    nlst.Add(fd.CreatorTypeID);
                    model.Content = this.CurrentUserInfo.Name +"已否决本费用，批注如下：" + fe.Remark + "费用的基本信息：【费用主题】"
                        + fd.Subject + "【提交人】" + fd.CreatorName + "【创建日期】" + fd.CreateDate + "『[RESLINK:查看详情|" + fd.TypeID + "|"+(int)CrmBizObjectType.FeeManage+"]』";
                    objMsgBll.SendWithoutException(model, nlst, false);
                    nlst.Clear();
                    // The other participants get the same text as a copy.
                    List<string> lst = GetAllCoEmployeeExSelf(CrmBizObjectType.FeeManage, fd.TypeID);
                    foreach (string item in lst)
                    {
                        if (this.CurrentUserInfo.TypeID != item)
                        {
                            nlst.Add(item);
                        }
                    }
                    if (nlst != null && nlst.Count > 0)
                    {
                        // The copy is sent as a System message from the admin identity.
                        model.MsgType = MessageType.System;
                        model.SenderName = "管理员";
                        model.SenderTypeID = ConstDefined.AdminTypeID;
                        objMsgBll.SendWithoutException(model, nlst, false);
                    }
                }
                #endregion
                #region 弃权
                else if (fe.Opinion == "Null")
                {
                    //发给所以人
                    nlst.Clear();
                    // Abstain: the other participants plus the creator get one message from the
                    // current user.
                    List<string> lst = GetAllCoEmployeeExSelf(CrmBizObjectType.FeeManage, fd.TypeID);
                    foreach (string item in lst)
                    {
                        if (this.CurrentUserInfo.TypeID != item)
                        {
                            nlst.Add(item);
                        }
                    }
                    // The creator is appended after the participants with no duplicate check.
                    nlst.Add(fd.CreatorTypeID);
                    model.Content = this.CurrentUserInfo.Name +"还没有批准本费用，但对本费用作了" + "批注：" + fe.Remark +
                        "费用的基本信息：【费用主题】" + fd.Subject + "【提交人】" + fd.CreatorName + "【创建日期】" + fd.CreateDate +
                        "『[RESLINK:查看详情|" + fd.TypeID + "|"+(int)CrmBizObjectType.FeeManage+"]』";
                    objMsgBll.SendWithoutException(model, nlst, false);
                }
                #endregion

                #endregion
            }
        }
        /// <summary>
        ///费用签收
        /// </summary>
        public void FeeSignSend(FlowCoEmployeeInfo fe)
        {
            // Handles a signer's decision on a fee; FeeMsgCtrRecOP gates both branches, so with it
            // off nothing is sent at all.
            StringBuilder builder = new StringBuilder();
            FeeManager fm = new FeeManager();
            FeeDetail fd = fm.GetFeeDetails(fe.CoObjectID);
            // Nothing is sent without the fee detail.
            if (fe != null && fd != null)
            {
                #region
                CrmImMessageInfo model =new CrmImMessageInfo()
                {
                    MsgType = MessageType.Remind,
                    SenderName = this.CurrentUserInfo.Name,
                    SenderTypeID = this.CurrentUserInfo.TypeID,
                    BeginSendTime = DateTime.Now,
                    IsRead = false,
                    SourceType =MessageSourceType.FeeManage,
                    SourceTypeID = fe.CoObjectID
                    };
                List<string> nlst = new List<string>();
                MessageManager objMsgBll = new MessageManager();
                // Config is read once and used for both the outer gate and the "everyone signed"
                // flag.
                FeeConfigInfo feeConfigModel = ConfigBuilder.Create<FeeConfigInfo>();
                // This flag wraps both opinion branches, so it controls the abstain notice too,
                // unlike the activity flow where abstain ignores config.
                if(feeConfigModel.FeeMsgCtrRecOP)
                {
                #region 同意
                // Signed: the creator is notified of this signature.
                if (fe.Opinion == "Yes")
                {
                        nlst.Add(fd.CreatorTypeID);
                        builder.Clear();
                        builder.Append(this.CurrentUserInfo.Name + "已签收费用，");
                    builder.Append("批注如下：" + fe.Remark);
                    builder.Append("费用的基本信息：【费用主题】" + fd.Subject);
                            builder.Append("【提交人】" + fd.CreatorName);
                            builder.Append("【创建日期】" + fd.CreateDate);
                            builder.Append("『[RESLINK:查看详情|"+fd.TypeID + "|"+(int)CrmBizObjectType.FeeManage+"]』");
                    model.Content = builder.ToString();
                    objMsgBll.SendWithoutException(model, nlst, false);
                    // FeeMsgCtrRecOKOP enables the "everyone has signed" notice.
                    if (feeConfigModel.FeeMsgCtrRecOKOP)
                     {
                            // The all-signed check uses ActivityManager.IsSignedSend with the
                            // FeeManage object type.
                            if (new ActivityManager().IsSignedSend(fd.TypeID, CrmBizObjectType.FeeManage))
                            {
                                // A new builder and a cleared list keep the earlier text and
                                // recipient out of this notice.
                                builder = new StringBuilder();
                                nlst.Clear();
                                nlst.Add(fd.CreatorTypeID);
                                // The notice is sent from the admin identity while staying a
                                // Remind message.
                                model.SenderName = "管理员";
                                model.SenderTypeID = ConstDefined.AdminTypeID;
                                builder.Append("所有签收人都已经签收。");
                                builder.Append("费用的基本信息：【活动主题】" + fd.Subject);
                                    builder.Append("【提交人】" + fd.CreatorName);
                                    builder.Append("【创建日期】" + fd.CreateDate);
                                    builder.Append("『[RESLINK:查看详情|" + fd.TypeID + "|" + (int)CrmBizObjectType.FeeManage + "]』");
                                model.Content = builder.ToString();
                                objMsgBll.SendWithoutException(model, nlst, false);
                            }
                        }
                }
                #endregion
                #region 弃权
                else if (fe.Opinion == "Null")
                {
                    // Abstain: only the creator is told that the signer commented without signing.
                    nlst.Add(fd.CreatorTypeID);
                    builder.Clear();
                    builder.Append(this.CurrentUserInfo.Name + "还没有签收本费用，");
                    builder.Append("但对本费用作了" + "批注：" + fe.Remark);
                    builder.Append("费用的基本信息：【费用主题】" + fd.Subject);
                            builder.Append("【提交人】" + fd.CreatorName);
                            builder.Append("【创建日期】" + fd.CreateDate);
                    builder.Append("『[RESLINK:查看详情|" + fd.TypeID + "|"+(int)CrmBizObjectType.FeeManage+"]』");
                    model.Content = builder.ToString();
                    objMsgBll.SendWithoutException(model, nlst, false);
                     
                }
                #endregion
                }
                #endregion
            }
        }
        #endregion
        /// <summary>
        /// Returns the EmployeeTypeID of each participant that FlowCoEmployeeManager for bt returns
        /// for typeId, leaving out the current user. For example, participants A, B and the current
        /// user give [A, B]. The result is never null; it is empty when the lookup returns null or
        /// nothing.
        /// </summary>
        private List<string> GetAllCoEmployeeExSelf(CrmBizObjectType bt,string typeId)
        {
            List<string> lst = new List<string>();
            // GetList is called with only the record id, with no Check or Sign filter.
            List<FlowCoEmployeeInfo> nlst = new FlowCoEmployeeManager(bt).GetList(typeId);
            if (nlst != null && nlst.Count > 0)
            {
                foreach (FlowCoEmployeeInfo item in nlst)
                {
                    if (item.EmployeeTypeID != this.CurrentUserInfo.TypeID)//除自己外的所有相关人
                    {
                        lst.Add(item.EmployeeTypeID);
                    }
                }
            }
            // Order follows the order of GetList; duplicates in that list are kept.
            return lst;
        }
    }
}
