/*
 * Turns approval and sign-off events on contracts, activities, quotes, fees, tasks, budgets,
 * budget adjustments and report workflows into in-app reminders sent through
 * MessageManager.Instance. When the caller passes a template object, it also sends WeChat app
 * picture-text messages through CRMWeixinAppManager.Instance. The Add…Send and Modify…Send methods
 * notify a caller-supplied id list when an item is submitted or edited. The …CheckSend and
 * …SignSend methods load the item by fe.CoObjectID, switch on fe.Opinion, and build recipients
 * from the next sequential approver, the creator and the check and CC participant lists. Each call
 * builds its own CrmImMessageInfo from CurrentUserInfo, and the caller's wxmessageinfo is shared
 * state whose content, title and toUser are overwritten before every WeChat send. Collected errors
 * go into msgResult.Errors, and the activity and fee flows also read ActivityConfigInfo or
 * FeeConfigInfo flags to choose recipients.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ZalvoLio.Business.MyTask;
using ZalvoLio.Business.WeiXinManage;
using ZalvoLio.Common;
using ZalvoLio.Common.Resources;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.CoObject;
using ZalvoLio.PubBusiness.Configuration;
using ZalvoLio.PubBusiness.Message;
using ZalvoLio.PubBusiness.Template;

namespace ZalvoLio.Business.Flow
{
    /// <summary>
    /// 流程消息提醒
    /// </summary>
    public class FlowSendMsgManager : CrmBllBase
    {
        /// <summary>
        /// 消息发送
        /// </summary>
        /// <param name="user">当前用户</param>
        public FlowSendMsgManager(LoginUserInfo user)
            : base(user)
        {

        }

        #region 发送送审消息通知

        /// <summary>
        /// 新增合同审批发送消息
        /// </summary>
        /// <param name="lst"></param>
        /// <param name="info"></param>
        /// <param name="msgResult"></param>
        /// <param name="wxmessageinfo">待办消息内容实体</param>
        public void AddCotractSendCheck(List<string> lst,ContractDetail info,ref CrmMsgSendResult msgResult, CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            // Builds the in-app reminder that ties the approval request to the contract through
            // SourceType Contract and the contract's TypeID. It starts unread and is stamped with
            // the current time. The sender fields come from the logged-in user, so the recipients
            // see who submitted the contract.
            CrmImMessageInfo im = new CrmImMessageInfo()
            {
                MsgType = MessageType.Remind,
                SenderName = this.CurrentUserInfo.Name,
                SenderTypeID =this.CurrentUserInfo.TypeID,
                BeginSendTime = DateTime.Now,
                IsRead = false,
                SourceType = MessageSourceType.Contract,
                SourceTypeID =info.TypeID,
            };

            // Nothing is sent when the contract is missing or the recipient list is null or empty,
            // and msgResult is then left exactly as the caller passed it.
            if (info != null && lst != null && lst.Count > 0)
            {
                // SendAuditRequestMsg posts one approval request per id in lst, and only its
                // Errors collection is kept. msgResult is never replaced here, so the caller must
                // pass an instance whose Errors list exists. Several calls that share it
                // accumulate errors rather than overwrite them.
                msgResult.Errors.AddRange(MessageManager.Instance.SendAuditRequestMsg(this.CurrentUserInfo, im,
                    lst, CrmBizObjectType.Contract, info.Subject).Errors);
                // The WeChat copy is optional. A null template means only the in-app request is
                // sent, and a non-null one has its text, title and recipients overwritten here.
                if (wxmessageinfo != null)
                {
                    // The text is the sender's name followed by an approval request and the
                    // contract subject in 【】. For example, sender "Sales01" and subject "Q3
                    // supply" give "Sales01请您审批合同【Q3 supply】".
                    wxmessageinfo.messagecontent = string.Format("{0}请您审批合同【{1}】", this.CurrentUserInfo.Name, info.Subject);
                    wxmessageinfo.Title = "合同申请";
                    // toUser now refers to the caller's own list object, not a copy, so later
                    // changes the caller makes to lst are visible through the template.
                    wxmessageinfo.toUser = lst;
                    // Whatever SendAppGraphicMessage returns is appended to the same Errors list,
                    // so WeChat and in-app failures end up mixed together in one result.
                    msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                }
            }
        }

        /// <summary>
        /// 合同发起签收发送消息,
        /// </summary>
        /// <param name="lst"></param>
        /// <param name="info"></param>
        /// <param name="msgResult"></param>
        /// <param name="wxmessageinfo">待办消息内容实体</param>
        public void AddCotractSendSign(List<string> lst, ContractDetail info, ref CrmMsgSendResult msgResult, CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            // Same reminder shape as the contract approval request, but it is built for the
            // sign-off step. It links back to the contract by its TypeID.
            CrmImMessageInfo im = new CrmImMessageInfo()
            {
                MsgType = MessageType.Remind,
                SenderName = this.CurrentUserInfo.Name,
                SenderTypeID = this.CurrentUserInfo.TypeID,
                BeginSendTime = DateTime.Now,
                IsRead = false,
                SourceType = MessageSourceType.Contract,
                SourceTypeID = info.TypeID,
            };

            // The same guard as the approval sender applies: a null contract, a null list or an
            // empty list makes the call a no-op.
            if (info != null && lst != null && lst.Count > 0)
            {
                // SendSignRequestMsg is the sign-off counterpart of SendAuditRequestMsg, and it
                // gets the same recipients, object type and subject.
                msgResult.Errors.AddRange(MessageManager.Instance.SendSignRequestMsg(this.CurrentUserInfo, im,
                    lst, CrmBizObjectType.Contract, info.Subject).Errors);
                if (wxmessageinfo != null)
                {
                    // The WeChat text asks the recipient to sign for the contract, and the title
                    // stays the same as the approval title, so only the content tells the two
                    // apart.
                    wxmessageinfo.messagecontent = string.Format("{0}请您签收合同【{1}】", this.CurrentUserInfo.Name, info.Subject);
                    wxmessageinfo.Title = "合同申请";
                    wxmessageinfo.toUser = lst;
                    // The returned errors are merged into msgResult alongside the in-app errors.
                    msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                }
            }
        }

        /// <summary>
        /// 新增活动审批发送消息
        /// </summary>
        /// <param name="lst"></param>
        /// <param name="info"></param>
        /// <param name="msgResult"></param>
        /// <param name="wxmessageinfo">待办消息内容实体</param>
        public void AddActivitySendChk(List<string> lst, ActivityDetail info, ref CrmMsgSendResult msgResult, CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            // The activity approval reminder uses SourceType Activity, and it pairs with
            // CrmBizObjectType.Activity in the send below.
            CrmImMessageInfo im = new CrmImMessageInfo()
            {
                MsgType = MessageType.Remind,
                SenderName = this.CurrentUserInfo.Name,
                SenderTypeID =this.CurrentUserInfo.TypeID,
                BeginSendTime = DateTime.Now,
                IsRead = false,
                SourceType = MessageSourceType.Activity,
                SourceTypeID =info.TypeID,
            };

            // Requires a loaded activity and at least one recipient; otherwise the method returns
            // without touching msgResult.
            if (info != null && lst != null && lst.Count > 0)
            {
                // Each id in lst receives one in-app approval request that carries the activity
                // subject.
                msgResult.Errors.AddRange(MessageManager.Instance.SendAuditRequestMsg(this.CurrentUserInfo, im,
                    lst, CrmBizObjectType.Activity, info.Subject).Errors);
                if (wxmessageinfo != null)
                {
                    // Example text: sender "Sales01" and activity "Client visit" give
                    // "Sales01请您审批活动【Client visit】".
                    wxmessageinfo.messagecontent = string.Format("{0}请您审批活动【{1}】", this.CurrentUserInfo.Name, info.Subject);
                    wxmessageinfo.Title = "活动申请";
                    wxmessageinfo.toUser = lst;
                    // The WeChat errors join the in-app errors in the caller's msgResult.
                    msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                }
            }
        }

        /// <summary>
        /// 活动发起签收发送消息
        /// </summary>
        /// <param name="lst"></param>
        /// <param name="info"></param>
        /// <param name="msgResult"></param>
        /// <param name="wxmessageinfo">待办消息内容实体</param>
        public void AddActivitySendSign(List<string> lst, ActivityDetail info, ref CrmMsgSendResult msgResult, CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            // The activity sign-off reminder carries the same source fields as the approval one;
            // only the send call and the text differ.
            CrmImMessageInfo im = new CrmImMessageInfo()
            {
                MsgType = MessageType.Remind,
                SenderName = this.CurrentUserInfo.Name,
                SenderTypeID = this.CurrentUserInfo.TypeID,
                BeginSendTime = DateTime.Now,
                IsRead = false,
                SourceType = MessageSourceType.Activity,
                SourceTypeID = info.TypeID,
            };

            // An empty or null recipient list, or a null activity, skips both channels.
            if (info != null && lst != null && lst.Count > 0)
            {
                // The sign-off request goes to every id in lst under CrmBizObjectType.Activity.
                msgResult.Errors.AddRange(MessageManager.Instance.SendSignRequestMsg(this.CurrentUserInfo, im,
                    lst, CrmBizObjectType.Activity, info.Subject).Errors);
                if (wxmessageinfo != null)
                {
                    // The text asks the recipient to sign for the activity, and the title matches
                    // the activity approval title.
                    wxmessageinfo.messagecontent = string.Format("{0}请您签收活动【{1}】", this.CurrentUserInfo.Name, info.Subject);
                    wxmessageinfo.Title = "活动申请";
                    wxmessageinfo.toUser = lst;
                    msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                }
            }
        }

        /// <summary>
        /// 报价发起审批发送消息,
        /// </summary>
        /// <param name="lst"></param>
        /// <param name="info"></param>
        /// <param name="msgResult"></param>
        /// <param name="wxmessageinfo">待办消息内容实体</param>
        public void AddPriceSendChk(List<string> lst, PriceDetail info, ref CrmMsgSendResult msgResult, CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            // Quote approval request. SourceType ProPrice links the message back to the quote.
            CrmImMessageInfo im = new CrmImMessageInfo()
            {
                MsgType = MessageType.Remind,
                SenderName = this.CurrentUserInfo.Name,
                SenderTypeID = this.CurrentUserInfo.TypeID,
                BeginSendTime = DateTime.Now,
                IsRead = false,
                SourceType = MessageSourceType.ProPrice,
                SourceTypeID = info.TypeID,
            };

            // Sends only when the quote and a non-empty recipient list are present.
            if (info != null && lst != null && lst.Count > 0)
            {
                // CrmBizObjectType.Price is the object type paired with the ProPrice message
                // source for quotes.
                msgResult.Errors.AddRange(MessageManager.Instance.SendAuditRequestMsg(this.CurrentUserInfo, im, lst,
                    CrmBizObjectType.Price, info.Subject).Errors);
                if (wxmessageinfo != null)
                {
                    // The quote wording asks the recipient to approve the quote named by
                    // info.Subject.
                    wxmessageinfo.messagecontent = string.Format("{0}请您审批报价【{1}】", this.CurrentUserInfo.Name, info.Subject);
                    wxmessageinfo.Title = "报价申请";
                    wxmessageinfo.toUser = lst;
                    // WeChat errors are merged into the same result as the in-app ones.
                    msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                }
            }
        }

        /// <summary>
        /// 报价发起签收发送消息
        /// </summary>
        /// <param name="lst"></param>
        /// <param name="info"></param>
        /// <param name="msgResult"></param>
        /// <param name="wxmessageinfo">待办消息内容实体</param>
        public void AddPriceSendSign(List<string> lst, PriceDetail info, ref CrmMsgSendResult msgResult, CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            // Quote sign-off reminder, linked to the quote by its TypeID under the ProPrice
            // source.
            CrmImMessageInfo im = new CrmImMessageInfo()
            {
                MsgType = MessageType.Remind,
                SenderName = this.CurrentUserInfo.Name,
                SenderTypeID = this.CurrentUserInfo.TypeID,
                BeginSendTime = DateTime.Now,
                IsRead = false,
                SourceType = MessageSourceType.ProPrice,
                SourceTypeID = info.TypeID,
            };

            // Skips all sends for a missing quote or an empty recipient list.
            if (info != null && lst != null && lst.Count > 0)
            {
                // The in-app sign-off request uses the same object type as the quote approval
                // request.
                msgResult.Errors.AddRange(MessageManager.Instance.SendSignRequestMsg(this.CurrentUserInfo, im, lst,
                    CrmBizObjectType.Price, info.Subject).Errors);
                if (wxmessageinfo != null)
                {
                    // The text asks for the quote to be signed, and the title is shared with the
                    // approval message.
                    wxmessageinfo.messagecontent = string.Format("{0}请您签收报价【{1}】", this.CurrentUserInfo.Name, info.Subject);
                    wxmessageinfo.Title = "报价申请";
                    wxmessageinfo.toUser = lst;
                    // Errors from the WeChat call are added after the in-app ones.
                    msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                }
            }
        }

        /// <summary>
        /// 费用发起审批发送消息,
        /// </summary>
        /// <param name="lst"></param>
        /// <param name="info"></param>
        /// <param name="msgResult"></param>
        /// <param name="wxmessageinfo">待办消息内容实体</param>
        public void AddFeeSendChk(List<string> lst, FeeDetail info, ref CrmMsgSendResult msgResult, CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            // Unlike the contract, activity and quote senders, this one accepts a null result.
            // Because msgResult is passed by ref, the new instance replaces the caller's null
            // variable, so the caller receives it and the AddRange calls below have a target.
            if (msgResult == null)
            {
                msgResult = new CrmMsgSendResult();
            }

            // Fee approval reminder, linked by SourceType Fee and the fee's TypeID.
            CrmImMessageInfo im = new CrmImMessageInfo()
            {
                MsgType = MessageType.Remind,
                SenderName = this.CurrentUserInfo.Name,
                SenderTypeID = this.CurrentUserInfo.TypeID,
                BeginSendTime = DateTime.Now,
                IsRead = false,
                SourceType = MessageSourceType.Fee,
                SourceTypeID = info.TypeID,
            };

            // With no fee or no recipients, the only effect of the call is the result object
            // possibly created above.
            if (info != null && lst != null && lst.Count > 0)
            {
                // Posts the approval request for the fee to every id in lst.
                msgResult.Errors.AddRange(MessageManager.Instance.SendAuditRequestMsg(this.CurrentUserInfo, im,
                    lst, CrmBizObjectType.Fee, info.Subject).Errors);
                if (wxmessageinfo != null)
                {
                    // Example text: sender "Sales01" and fee "Travel May" give
                    // "Sales01请您审批费用【Travel May】".
                    wxmessageinfo.messagecontent = string.Format("{0}请您审批费用【{1}】", this.CurrentUserInfo.Name, info.Subject);
                    wxmessageinfo.Title = "费用申请";
                    wxmessageinfo.toUser = lst;
                    // WeChat errors are merged into the result that may have been created at the
                    // top of this method.
                    msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                }
            }
        }

        /// <summary>
        /// 费用发起签收发送消息
        /// </summary>
        /// <param name="lst"></param>
        /// <param name="info"></param>
        /// <param name="msgResult"></param>
        /// <param name="wxmessageinfo">待办消息内容实体</param>
        public void AddFeeSendSign(List<string> lst, FeeDetail info, ref CrmMsgSendResult msgResult, CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            // Same null-result handling as the fee approval sender: the caller's variable receives
            // a fresh result object when it was null.
            if (msgResult == null)
            {
                msgResult = new CrmMsgSendResult();
            }

            // The fee sign-off reminder shares the fee approval reminder's source fields.
            CrmImMessageInfo im = new CrmImMessageInfo()
            {
                MsgType = MessageType.Remind,
                SenderName = this.CurrentUserInfo.Name,
                SenderTypeID = this.CurrentUserInfo.TypeID,
                BeginSendTime = DateTime.Now,
                IsRead = false,
                SourceType = MessageSourceType.Fee,
                SourceTypeID = info.TypeID,
            };

            // Guard on the fee and the recipient list, as in the other Add senders.
            if (info != null && lst != null && lst.Count > 0)
            {
                // The sign-off request is posted for each id in lst under CrmBizObjectType.Fee.
                msgResult.Errors.AddRange(MessageManager.Instance.SendSignRequestMsg(this.CurrentUserInfo, im,
                    lst, CrmBizObjectType.Fee, info.Subject).Errors);
                if (wxmessageinfo != null)
                {
                    // The text asks for the fee to be signed; the title is the same as for fee
                    // approval.
                    wxmessageinfo.messagecontent = string.Format("{0}请您签收费用【{1}】", this.CurrentUserInfo.Name, info.Subject);
                    wxmessageinfo.Title = "费用申请";
                    wxmessageinfo.toUser = lst;
                    msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                }
            }
        }

        /// <summary>
        /// 我的任务发送审批消息
        /// </summary>
        /// <param name="lst"></param>
        /// <param name="info"></param>
        /// <param name="msgResult"></param>
        /// <param name="wxmessageinfo">待办消息内容实体</param>
        public void AddMyTaskSendCheck(List<string> lst, MyTaskDetailInfo info, ref CrmMsgSendResult msgResult, CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            // Task approval reminder. The message source is MyTask, and the text below calls the
            // item a 目标 (target).
            CrmImMessageInfo im = new CrmImMessageInfo()
            {
                MsgType = MessageType.Remind,
                SenderName = this.CurrentUserInfo.Name,
                SenderTypeID = this.CurrentUserInfo.TypeID,
                BeginSendTime = DateTime.Now,
                IsRead = false,
                SourceType = MessageSourceType.MyTask,
                SourceTypeID = info.TypeID,
            };

            // This guard differs from the others: it tests for a non-blank info.TypeID instead of
            // a non-null info, so an id made only of whitespace also suppresses the send.
            if (!string.IsNullOrWhiteSpace(info.TypeID) && lst != null && lst.Count > 0)
            {
                // The approval request for the task goes to every id in lst, and its errors are
                // kept.
                msgResult.Errors.AddRange(MessageManager.Instance.SendAuditRequestMsg(this.CurrentUserInfo, im, lst, CrmBizObjectType.MyTask, info.Subject).Errors);
                if (wxmessageinfo != null)
                {
                    // Example text: sender "Sales01" and task "Q3 goal" give "Sales01请您审批目标【Q3
                    // goal】".
                    wxmessageinfo.messagecontent = string.Format("{0}请您审批目标【{1}】", this.CurrentUserInfo.Name, info.Subject);
                    wxmessageinfo.Title = "目标审批";
                    wxmessageinfo.toUser = lst;
                    // The WeChat message goes to the same list the caller passed, which is now
                    // also held in wxmessageinfo.toUser.
                    CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo);
                }
            }
        }

        /// <summary>
        /// 我的任务发送签收消息
        /// </summary>
        /// <param name="lst"></param>
        /// <param name="info"></param>
        /// <param name="msgResult"></param>
        /// <param name="wxmessageinfo">待办消息内容实体</param>
        public void AddMyTaskSendSign(List<string> lst, MyTaskDetailInfo info, ref CrmMsgSendResult msgResult, CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            // Task sign-off reminder with the same source fields as the task approval reminder.
            CrmImMessageInfo im = new CrmImMessageInfo()
            {
                MsgType = MessageType.Remind,
                SenderName = this.CurrentUserInfo.Name,
                SenderTypeID = this.CurrentUserInfo.TypeID,
                BeginSendTime = DateTime.Now,
                IsRead = false,
                SourceType = MessageSourceType.MyTask,
                SourceTypeID = info.TypeID,
            };

            // Needs a non-blank task TypeID and a non-empty recipient list before anything is
            // sent.
            if (!string.IsNullOrWhiteSpace(info.TypeID) && lst != null && lst.Count > 0)
            {
                // Posts the sign-off request for the task to each id in lst.
                msgResult.Errors.AddRange(MessageManager.Instance.SendSignRequestMsg(this.CurrentUserInfo, im, lst,
                    CrmBizObjectType.MyTask, info.Subject).Errors);
                if (wxmessageinfo != null)
                {
                    // Unlike the other item types, the task title here ("目标签收") differs from the
                    // approval title, so the two WeChat messages can be told apart by title.
                    wxmessageinfo.messagecontent = string.Format("{0}请您签收目标【{1}】", this.CurrentUserInfo.Name, info.Subject);
                    wxmessageinfo.Title = "目标签收";
                    wxmessageinfo.toUser = lst;
                    CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo);
                }
            }
        }

        /// <summary>
        ///  新建预算发送审批消息信息
        /// </summary>
        /// <param name="lst"></param>
        /// <param name="info"></param>
        /// <param name="msgResult"></param>
        public void AddBudgetSendChk(List<string> lst, BudgetInfo info, ref CrmMsgSendResult msgResult)
        {
            // Budget approval reminder. It uses the BudgetAudit source and takes no WeChat
            // template, so budgets are notified in-app only.
            CrmImMessageInfo im = new CrmImMessageInfo()
            {
                MsgType = MessageType.Remind,
                SenderName = this.CurrentUserInfo.Name,
                SenderTypeID = this.CurrentUserInfo.TypeID,
                BeginSendTime = DateTime.Now,
                IsRead = false,
                SourceType = MessageSourceType.BudgetAudit,
                SourceTypeID = info.TypeID,
            };

            // A null budget or an empty list means no message and no change to msgResult.
            if (info != null && lst != null && lst.Count > 0)
            {
                // BudgetAudit as the source is paired with CrmBizObjectType.Budget as the object
                // type.
                msgResult.Errors.AddRange(MessageManager.Instance.SendAuditRequestMsg(this.CurrentUserInfo, im,
                    lst, CrmBizObjectType.Budget, info.Subject).Errors);
            }
        }

        /// <summary>
        /// 新建预算发送签收消息信息
        /// </summary>
        /// <param name="lst"></param>
        /// <param name="info"></param>
        /// <param name="msgResult"></param>
        public void AddBudgetSendSign(List<string> lst, BudgetInfo info, ref CrmMsgSendResult msgResult)
        {
            // Budget sign-off reminder, in-app only, with the same source fields as the budget
            // approval reminder.
            CrmImMessageInfo im = new CrmImMessageInfo()
            {
                MsgType = MessageType.Remind,
                SenderName = this.CurrentUserInfo.Name,
                SenderTypeID = this.CurrentUserInfo.TypeID,
                BeginSendTime = DateTime.Now,
                IsRead = false,
                SourceType = MessageSourceType.BudgetAudit,
                SourceTypeID = info.TypeID,
            };

            // Skips the send for a missing budget or no recipients.
            if (info != null && lst != null && lst.Count > 0)
            {
                // The sign-off request for the budget goes to every id in lst.
                msgResult.Errors.AddRange(MessageManager.Instance.SendSignRequestMsg(this.CurrentUserInfo, im,
                    lst, CrmBizObjectType.Budget, info.Subject).Errors);
            }
        }

        /// <summary>
        /// 调整预算发送审批消息
        /// </summary>
        /// <param name="lst"></param>
        /// <param name="info"></param>
        /// <param name="msgResult"></param>
        public void AddBudgetAdjustSendChk(List<string> lst, BudgetInfo info, ref CrmMsgSendResult msgResult)
        {
            // Budget-adjustment approval uses its own source, BudgetAdjustAudit, so its messages
            // stay distinct from new-budget messages that share the BudgetInfo type.
            CrmImMessageInfo im = new CrmImMessageInfo()
            {
                MsgType = MessageType.Remind,
                SenderName = this.CurrentUserInfo.Name,
                SenderTypeID = this.CurrentUserInfo.TypeID,
                BeginSendTime = DateTime.Now,
                IsRead = false,
                SourceType = MessageSourceType.BudgetAdjustAudit,
                SourceTypeID = info.TypeID,
            };

            // Same guard as the other budget senders.
            if (info != null && lst != null && lst.Count > 0)
            {
                // Pairs BudgetAdjustAudit with CrmBizObjectType.BudgetAdjust.
                msgResult.Errors.AddRange(MessageManager.Instance.SendAuditRequestMsg(this.CurrentUserInfo, im,
                    lst, CrmBizObjectType.BudgetAdjust, info.Subject).Errors);
            }
        }

        /// <summary>
        /// 调整预算发送签收消息
        /// </summary>
        /// <param name="lst"></param>
        /// <param name="info"></param>
        /// <param name="msgResult"></param>
        public void AddBudgetAdjustSendSign(List<string> lst, BudgetInfo info, ref CrmMsgSendResult msgResult)
        {
            // Budget-adjustment sign-off reminder, in-app only.
            CrmImMessageInfo im = new CrmImMessageInfo()
            {
                MsgType = MessageType.Remind,
                SenderName = this.CurrentUserInfo.Name,
                SenderTypeID = this.CurrentUserInfo.TypeID,
                BeginSendTime = DateTime.Now,
                IsRead = false,
                SourceType = MessageSourceType.BudgetAdjustAudit,
                SourceTypeID = info.TypeID,
            };

            // Sends nothing without a budget record and at least one recipient.
            if (info != null && lst != null && lst.Count > 0)
            {
                // Posts the sign-off request for the adjustment to each id in lst.
                msgResult.Errors.AddRange(MessageManager.Instance.SendSignRequestMsg(this.CurrentUserInfo, im,
                    lst, CrmBizObjectType.BudgetAdjust, info.Subject).Errors);
            }
        }

        #endregion




        #region 合同活动价格费用消息处理

        /// <summary>
        /// 合同消息处理
        /// </summary>
        /// <param name="fe">当前实体对象</param>
        /// <param name="msgResult">消息发送结果</param>
        /// <param name="wxmessageinfo">待办消息内容实体</param>
        public void ContractCheckSend(FlowCoEmployeeInfo fe, ref CrmMsgSendResult msgResult, CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            // Reloads the contract from storage on every call. The CheckType, SignType,
            // CheckStatus, creator and subject used below all come from this snapshot.
            ContractDetail info = new ZalvoLio.BLL.ContractManager().GetConractDetails(fe.CoObjectID);
            // A contract that cannot be found ends the method silently: no message, and no error
            // added to msgResult.
            if (fe == null || info == null)
            {
                return;
            }
            // The message is keyed to fe.CoObjectID, the same id used to load the contract. Its
            // sender fields may be switched to the admin name further down.
            CrmImMessageInfo im = new CrmImMessageInfo()
            {
                MsgType = MessageType.Remind,
                SenderName = this.CurrentUserInfo.Name,
                SenderTypeID = this.CurrentUserInfo.TypeID,
                BeginSendTime = DateTime.Now,
                IsRead = false,
                SourceType = MessageSourceType.Contract,
                SourceTypeID = fe.CoObjectID
            };
            // One scratch list is reused for every recipient group in this method. Each group is
            // built by clearing it and adding ids, so the order of Clear and Add calls decides who
            // receives each message.
            List<string> lstCanNoCheck = new List<string>();
            // The opinion is matched case-sensitively against four exact strings. Any other value,
            // including null, matches no case and sends nothing.
            switch (fe.Opinion)
            {
                case "Yes"://同意
                    #region 同意之后
                    // Only sequential checking hands the contract on to a single next approver.
                    // For other check types, every approver presumably already holds a request, so
                    // this step is skipped.
                    if (info.CheckType == CheckMethodType.Sequence)
                    {
                        // SelectNextCheck reports the remaining approvers for the contract. An
                        // empty or null table means this approval was the last in the chain.
                        DataTable dt = new ContractManagerDAL().SelectNextCheck(fe.CoObjectID);
                        if (dt != null && dt.Rows.Count > 0)//存在后续处理人
                        {
                            // Only the first row is used, so exactly one next approver is notified
                            // even if the table has several rows.
                            lstCanNoCheck.Add(dt.Rows[0]["EmployeeTypeID"].ToString());
                            //发送需要审批消息
                            MessageManager.Instance.SendAuditRequestMsg(this.CurrentUserInfo, im,
                                    lstCanNoCheck, CrmBizObjectType.Contract,
                                    info.Subject);
                            if (wxmessageinfo != null)
                            {
                                // The WeChat text for the next approver repeats the
                                // approval-request wording used when the contract was first
                                // submitted.
                                wxmessageinfo.messagecontent = string.Format("{0}请您审批合同【{1}】", this.CurrentUserInfo.Name, info.Subject);
                                wxmessageinfo.Title = "合同申请";
                                wxmessageinfo.toUser = lstCanNoCheck;
                                msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                            }
                        }
                    }
                    // Removes the next approver so the result notice below goes to the creator
                    // alone. The list was also handed to wxmessageinfo.toUser above, so this Clear
                    // empties that list object too, but the WeChat send for it has already run.
                    lstCanNoCheck.Clear();
                    lstCanNoCheck.Add(info.CreatorTypeID);
                    // Tells the creator about this one step. The boolean argument is false for
                    // per-step results and true only in the all-approved notice further down.
                    MessageManager.Instance.SendAuditResultMsg(this.CurrentUserInfo, im,
                        lstCanNoCheck, CrmBizObjectType.Contract,
                        info.Subject, fe.Opinion, false, fe.Remark);
                    if (wxmessageinfo != null)
                    {
                        // Example text: approver "Mgr01" and contract "Q3 supply" give
                        // "Mgr01已同意合同【Q3 supply】".
                        wxmessageinfo.messagecontent = string.Format("{0}已同意合同【{1}】", this.CurrentUserInfo.Name, info.Subject);
                        wxmessageinfo.Title = "合同审批结果";
                        wxmessageinfo.toUser = lstCanNoCheck;
                        msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                    }
                    // info was loaded at the start of this method, so CheckStatus is whatever the
                    // store held at that moment. The "all approved" notice and the sign request
                    // are sent only when it reads CheckPass.
                    if (info.CheckStatus == CheckStateType.CheckPass)
                    {
                        // Reloads the approver list for this contract with the Check participant
                        // type.
                        List<FlowCoEmployeeInfo> lstCheck =
                            new FlowCoEmployeeManager(CrmBizObjectType.Contract,
                            this.CurrentUserInfo).GetList(fe.CoObjectID, FlowCoEmployeeType.Check);
                        // The CC participants are loaded once and used twice: first for the
                        // all-approved notice and then for the sequential sign request.
                        List<FlowCoEmployeeInfo> lstCopy =
                            new FlowCoEmployeeManager(CrmBizObjectType.Contract,
                            this.CurrentUserInfo).GetList(fe.CoObjectID, FlowCoEmployeeType.CC);
                        lstCanNoCheck.Clear();
                        // Every approver except the person acting now is told the contract passed.
                        // For example, approvers [A, B], with B the current user, add only A.
                        foreach (FlowCoEmployeeInfo temp in lstCheck)
                        {
                            if (this.CurrentUserInfo.TypeID != temp.EmployeeTypeID)
                            {
                                lstCanNoCheck.Add(temp.EmployeeTypeID);
                            }
                        }
                        // The creator is added with no current-user filter and without removing
                        // duplicates, so a creator who is also an approver or copyer appears
                        // twice.
                        lstCanNoCheck.Add(info.CreatorTypeID);
                        // Copyers other than the current user are appended last. For example,
                        // approvers [A, B(current)], creator C and copyers [D] give [A, C, D].
                        if (lstCopy != null && lstCopy.Count > 0)
                        {
                            foreach (FlowCoEmployeeInfo temp in lstCopy)
                            {
                                if (this.CurrentUserInfo.TypeID != temp.EmployeeTypeID)
                                {
                                    lstCanNoCheck.Add(temp.EmployeeTypeID);
                                }
                            }
                        }
                        // The notice is skipped when no id was collected.
                        if (lstCanNoCheck != null && lstCanNoCheck.Count > 0)
                        {
                            // From here on the message appears to come from the admin account. im
                            // is not reset afterwards, so the sign request below also goes out
                            // with the admin sender.
                            im.SenderName = "管理员";
                            im.SenderTypeID = ConstDefined.AdminTypeID;
                            MessageManager.Instance.SendAuditResultMsg(this.CurrentUserInfo, im,
                                lstCanNoCheck, CrmBizObjectType.Contract,
                                info.Subject, fe.Opinion, true, fe.Remark);
                            if (wxmessageinfo != null)
                            {
                                // The all-approved text names only the contract, not the approver.
                                // Example: "合同【Q3 supply】已全部审批通过".
                                wxmessageinfo.messagecontent = string.Format("合同【{0}】已全部审批通过", info.Subject);
                                wxmessageinfo.Title = "合同审批结果";
                                wxmessageinfo.toUser = lstCanNoCheck;
                                msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                            }
                        }
                        // For ordered signing, the list is cleared and the sign request goes to
                        // every copyer. This append does not skip the current user.
                        if (info.SignType == SignMethodType.Sequence)
                        {
                            lstCanNoCheck.Clear();
                            // Every CC entry is added, including the current user if they appear
                            // among the copyers.
                            foreach (FlowCoEmployeeInfo temp in lstCopy)
                            {
                                lstCanNoCheck.Add(temp.EmployeeTypeID);
                            }
                            if (lstCanNoCheck != null && lstCanNoCheck.Count > 0)
                            {
                                // The sign request reuses im, which still carries the admin sender
                                // set for the all-approved notice.
                                MessageManager.Instance.SendSignRequestMsg(this.CurrentUserInfo, im,
                                    lstCanNoCheck, CrmBizObjectType.Contract,
                                    info.Subject);
                                if (wxmessageinfo != null)
                                {
                                    // The text asks each copyer to sign for the contract, under
                                    // the same title as the original submission message.
                                    wxmessageinfo.messagecontent = string.Format("{0}请您签收合同【{1}】", this.CurrentUserInfo.Name, info.Subject);
                                    wxmessageinfo.Title = "合同申请";
                                    wxmessageinfo.toUser = lstCanNoCheck;
                                    msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                                    // Returning here or reaching the break below has the same
                                    // effect, because nothing follows the switch.
                                    return;
                                }
                            }
                        }
                    }
                    #endregion
                    // Reached when the contract has not yet fully passed, or when no WeChat
                    // template was given.
                    break;
                // On rejection the creator is told first, and then the remaining participants.
                case "No"://否决
                    #region 否决之后
                    lstCanNoCheck.Clear();
                    // After the Clear, the rejection notice targets only the creator.
                    lstCanNoCheck.Add(info.CreatorTypeID);
                    // The per-step rejection result carries the remark and the false flag.
                    MessageManager.Instance.SendAuditResultMsg(this.CurrentUserInfo, im,
                            lstCanNoCheck, CrmBizObjectType.Contract,
                            info.Subject, fe.Opinion, false, fe.Remark);
                    if (wxmessageinfo != null)
                    {
                        // Example text: "Mgr01已否决合同【Q3 supply】".
                        wxmessageinfo.messagecontent = string.Format("{0}已否决合同【{1}】", this.CurrentUserInfo.Name, info.Subject);
                        wxmessageinfo.Title = "合同审批结果";
                        wxmessageinfo.toUser = lstCanNoCheck;
                        msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                    }
                    lstCanNoCheck.Clear();
                    // Participant ids come from GetAllCoEmployeeExSelf for the contract's TypeID.
                    // The current user is filtered out again here, whatever the call already
                    // excludes.
                    foreach (string str in
                        new FlowCoEmployeeManager(CrmBizObjectType.Contract,
                            this.CurrentUserInfo).GetAllCoEmployeeExSelf(info.TypeID))
                    {
                        if (this.CurrentUserInfo.TypeID != str)
                        {
                            lstCanNoCheck.Add(str);
                        }
                    }
                    // The second rejection notice is sent only if at least one other participant
                    // remains.
                    if (lstCanNoCheck != null && lstCanNoCheck.Count > 0)
                    {
                        // Participants get the same rejection result that the creator received,
                        // including the remark.
                        MessageManager.Instance.SendAuditResultMsg(this.CurrentUserInfo, im,
                            lstCanNoCheck, CrmBizObjectType.Contract,
                            info.Subject, fe.Opinion, false, fe.Remark);
                        if (wxmessageinfo != null)
                        {
                            // The same rejection wording is sent again, now to the participant
                            // list.
                            wxmessageinfo.messagecontent = string.Format("{0}已否决合同【{1}】", this.CurrentUserInfo.Name, info.Subject);
                            wxmessageinfo.Title = "合同审批结果";
                            wxmessageinfo.toUser = lstCanNoCheck;
                            msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                            // Ends the method after the participant WeChat notice; without a
                            // template, the break below ends it too.
                            return;
                        }
                    }
                    #endregion
                    break;
                // An annotation-only opinion matters only if a remark was written; a blank or
                // whitespace remark sends nothing.
                case "Null"://带批注
                    #region 带批注

                    // IsNullOrWhiteSpace treats an all-space remark as empty, so it is ignored
                    // like a missing one.
                    if (!string.IsNullOrWhiteSpace(fe.Remark))
                    {
                        lstCanNoCheck.Clear();
                        // Every other participant receives the annotation, followed by the
                        // creator.
                        foreach (string str in
                        new FlowCoEmployeeManager(CrmBizObjectType.Contract,
                            this.CurrentUserInfo).GetAllCoEmployeeExSelf(info.TypeID))
                        {
                            if (this.CurrentUserInfo.TypeID != str)
                            {
                                lstCanNoCheck.Add(str);
                            }
                        }
                        // The creator is appended unconditionally, so the creator also gets it
                        // when acting as a participant.
                        lstCanNoCheck.Add(info.CreatorTypeID);
                        // Sends the remark as an audit result with the "Null" opinion and the
                        // per-step flag.
                        MessageManager.Instance.SendAuditResultMsg(this.CurrentUserInfo, im,
                            lstCanNoCheck, CrmBizObjectType.Contract,
                            info.Subject, fe.Opinion, false, fe.Remark);
                        if (wxmessageinfo != null)
                        {
                            // The remark text itself is part of the WeChat content. Example:
                            // "Mgr01为合同【Q3 supply】写了以下审批批注：check clause 4".
                            wxmessageinfo.messagecontent = string.Format("{0}为合同【{1}】写了以下审批批注：{2}", this.CurrentUserInfo.Name, info.Subject, fe.Remark);
                            wxmessageinfo.Title = "合同审批结果";
                            wxmessageinfo.toUser = lstCanNoCheck;
                            msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                            return;
                        }
                    }
                    #endregion
                    break;
                // Ignoring still moves a sequential chain forward: the next approver is looked up
                // and asked exactly as after an approval.
                case "Cancel"://忽略
                    #region 忽略
                    // For parallel checking no next approver is contacted.
                    if (info.CheckType == CheckMethodType.Sequence)
                    {
                        // Queries the remaining approvers again for this contract.
                        DataTable dt = new ContractManagerDAL().SelectNextCheck(fe.CoObjectID);
                        if (dt != null && dt.Rows.Count > 0)
                        {
                            // As in the approval branch, only the first remaining approver is
                            // notified.
                            lstCanNoCheck.Add(dt.Rows[0]["EmployeeTypeID"].ToString());
                            //发送需要审批消息
                            MessageManager.Instance.SendAuditRequestMsg(this.CurrentUserInfo, im,
                                    lstCanNoCheck, CrmBizObjectType.Contract,
                                    info.Subject);
                            if (wxmessageinfo != null)
                            {
                                // The hand-off text is the standard approval request.
                                wxmessageinfo.messagecontent = string.Format("{0}请您审批合同【{1}】", this.CurrentUserInfo.Name, info.Subject);
                                wxmessageinfo.Title = "合同申请";
                                wxmessageinfo.toUser = lstCanNoCheck;
                                msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                            }
                        }
                    }
                    // Switches the scratch list to the creator for the "ignored" result.
                    lstCanNoCheck.Clear();
                    lstCanNoCheck.Add(info.CreatorTypeID);
                    // Sends the ignore result with fe.Opinion "Cancel" and any remark.
                    MessageManager.Instance.SendAuditResultMsg(this.CurrentUserInfo, im,
                        lstCanNoCheck, CrmBizObjectType.Contract,
                        info.Subject, fe.Opinion, false, fe.Remark);
                    if (wxmessageinfo != null)
                    {
                        // The format puts only the prefix phrase in {2} when a remark exists, and
                        // an empty string otherwise. Example: a non-blank remark gives
                        // "Mgr01为合同【Q3 supply】的审批意见是【忽略】批注如下：".
                        wxmessageinfo.messagecontent = string.Format("{0}为合同【{1}】的审批意见是【忽略】{2}",
                            this.CurrentUserInfo.Name, info.Subject, !string.IsNullOrWhiteSpace(fe.Remark) ? "批注如下：" : "");
                        wxmessageinfo.Title = "合同审批结果";
                        wxmessageinfo.toUser = lstCanNoCheck;
                        msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                    }
                    // An ignore can be the step that completes the chain, so the all-approved and
                    // sign-request logic from the approval branch is repeated here.
                    if (info.CheckStatus == CheckStateType.CheckPass)
                    {
                        // The approver list is fetched afresh for the all-approved notice.
                        List<FlowCoEmployeeInfo> lstCheck =
                            new FlowCoEmployeeManager(CrmBizObjectType.Contract,
                            this.CurrentUserInfo).GetList(fe.CoObjectID, FlowCoEmployeeType.Check);
                        // The copyers serve both the notice and the sign request, as in the
                        // approval branch.
                        List<FlowCoEmployeeInfo> lstCopy =
                            new FlowCoEmployeeManager(CrmBizObjectType.Contract,
                            this.CurrentUserInfo).GetList(fe.CoObjectID, FlowCoEmployeeType.CC);
                        lstCanNoCheck.Clear();
                        // Every approver except the one acting now is added.
                        foreach (FlowCoEmployeeInfo temp in lstCheck)
                        {
                            if (this.CurrentUserInfo.TypeID != temp.EmployeeTypeID)
                            {
                                lstCanNoCheck.Add(temp.EmployeeTypeID);
                            }
                        }
                        // The creator is added with no current-user filter.
                        lstCanNoCheck.Add(info.CreatorTypeID);
                        // Copyers other than the current user follow the creator.
                        if (lstCopy != null && lstCopy.Count > 0)
                        {
                            foreach (FlowCoEmployeeInfo temp in lstCopy)
                            {
                                if (this.CurrentUserInfo.TypeID != temp.EmployeeTypeID)
                                {
                                    lstCanNoCheck.Add(temp.EmployeeTypeID);
                                }
                            }
                        }
                        // The notice is skipped when nobody was collected.
                        if (lstCanNoCheck != null && lstCanNoCheck.Count > 0)
                        {
                            // The admin sender set here stays on im for the sign request below.
                            im.SenderName = "管理员";
                            im.SenderTypeID = ConstDefined.AdminTypeID;
                            // The all-approved notice is sent with the final flag set to true.
                            MessageManager.Instance.SendAuditResultMsg(this.CurrentUserInfo, im,
                                lstCanNoCheck, CrmBizObjectType.Contract,
                                info.Subject, "yes", true, fe.Remark);
                            if (wxmessageinfo != null)
                            {
                                // The same all-approved wording as in the approval branch.
                                wxmessageinfo.messagecontent = string.Format("合同【{0}】已全部审批通过", info.Subject);
                                wxmessageinfo.Title = "合同审批结果";
                                wxmessageinfo.toUser = lstCanNoCheck;
                                msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                            }
                        }
                        // A sign request follows only when signing is sequential.
                        if (info.SignType == SignMethodType.Sequence)
                        {
                            // The list is rebuilt from the copyers alone, replacing the
                            // all-approved recipients.
                            lstCanNoCheck.Clear();
                            foreach (FlowCoEmployeeInfo temp in lstCopy)
                            {
                                // All copyers are added, with no current-user filter.
                                lstCanNoCheck.Add(temp.EmployeeTypeID);
                            }
                            if (lstCanNoCheck != null && lstCanNoCheck.Count > 0)
                            {
                                // The sign request carries the admin sender set above.
                                MessageManager.Instance.SendSignRequestMsg(this.CurrentUserInfo, im,
                                    lstCanNoCheck, CrmBizObjectType.Contract,
                                    info.Subject);
                                if (wxmessageinfo != null)
                                {
                                    // The text asks the copyers to sign for the contract.
                                    wxmessageinfo.messagecontent = string.Format("{0}请您签收合同【{1}】", this.CurrentUserInfo.Name, info.Subject);
                                    wxmessageinfo.Title = "合同申请";
                                    wxmessageinfo.toUser = lstCanNoCheck;
                                    msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                                }
                            }
                        }
                    }
                    #endregion
                    // Unlike the approval branch, this one has no early return after the sign
                    // request, but the effect is the same.
                    break;
            }
        }

        /// <summary>
        /// 合同签收审批操作之后处理
        /// </summary>
        /// <param name="fe">当前实体对象</param>
        /// <param name="msgResult">消息发送结果</param>
        /// <param name="wxmessageinfo">待办消息内容实体</param>
        public void ContractSignSend(FlowCoEmployeeInfo fe, ref CrmMsgSendResult msgResult, CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            // Loads the contract fresh so the creator and subject reflect what is stored now.
            ContractDetail info = new ZalvoLio.BLL.ContractManager().GetConractDetails(fe.CoObjectID);
            // No message is sent for a contract that cannot be found.
            if (fe == null || info == null)
            {
                return;
            }
            // Builds the sign-result message, keyed to the contract id taken from fe.
            CrmImMessageInfo im = new CrmImMessageInfo()
            {
                MsgType = MessageType.Remind,
                SenderName = this.CurrentUserInfo.Name,
                SenderTypeID = this.CurrentUserInfo.TypeID,
                BeginSendTime = DateTime.Now,
                IsRead = false,
                SourceType = MessageSourceType.Contract,
                SourceTypeID = fe.CoObjectID
            };
            // Every sign outcome below notifies only the creator, so the list never holds more
            // than one id.
            List<string> lstCanNoCheck = new List<string>();
            // Sign opinions are matched against three strings; "No" is not handled, so a sign
            // rejection sends nothing from here.
            switch (fe.Opinion)
            {
                case "Yes"://签收
                    #region 签收
                    // The creator is the only one told that the contract was signed.
                    lstCanNoCheck.Add(info.CreatorTypeID);
                    // SendSignResultMsg mirrors SendAuditResultMsg for the sign-off step, using
                    // the per-step flag.
                    MessageManager.Instance.SendSignResultMsg(this.CurrentUserInfo, im,
                        lstCanNoCheck, CrmBizObjectType.Contract,
                        info.Subject, fe.Opinion, false, fe.Remark);
                    if (wxmessageinfo != null)
                    {
                        // Example text: "Clerk01已签收您的合同【Q3 supply】".
                        wxmessageinfo.messagecontent = string.Format("{0}已签收您的合同【{1}】",
                            this.CurrentUserInfo.Name, info.Subject);
                        wxmessageinfo.Title = "合同签收结果";
                        wxmessageinfo.toUser = lstCanNoCheck;
                        msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                    }
                    #endregion
                    break;
                case "Null"://带批注
                    #region 带批注
                    // A sign annotation is sent only when the remark has visible text.
                    if (!string.IsNullOrWhiteSpace(fe.Remark))
                    {
                        lstCanNoCheck.Add(info.CreatorTypeID);
                        // The creator receives the remark as a sign result with the "Null"
                        // opinion.
                        MessageManager.Instance.SendSignResultMsg(this.CurrentUserInfo, im,
                            lstCanNoCheck, CrmBizObjectType.Contract,
                            info.Subject, fe.Opinion, false, fe.Remark);
                        if (wxmessageinfo != null)
                        {
                            // Example text: "Clerk01为合同【Q3 supply】写了以下签收批注：received copy".
                            wxmessageinfo.messagecontent = string.Format("{0}为合同【{1}】写了以下签收批注：{2}",
                            this.CurrentUserInfo.Name, info.Subject, fe.Remark);
                            wxmessageinfo.Title = "合同签收结果";
                            wxmessageinfo.toUser = lstCanNoCheck;
                            msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                            // The return and the break below end the method the same way.
                            return;
                        }
                    }
                    #endregion
                    break;
                case "Cancel"://忽略
                    #region 忽略
                    // An ignored sign-off is reported to the creator as well.
                    lstCanNoCheck.Add(info.CreatorTypeID);
                    // The sign result is sent with the "Cancel" opinion and any remark.
                    MessageManager.Instance.SendSignResultMsg(this.CurrentUserInfo, im,
                        lstCanNoCheck, CrmBizObjectType.Contract,
                        info.Subject, fe.Opinion, false, fe.Remark);
                    if (wxmessageinfo != null)
                    {
                        // This reuses the approval-ignore wording (审批意见) even though this is the
                        // sign-off step, and it appends only the prefix phrase when a remark
                        // exists.
                        wxmessageinfo.messagecontent = string.Format("{0}为合同【{1}】的审批意见是【忽略】{2}",
                            this.CurrentUserInfo.Name, info.Subject, !string.IsNullOrWhiteSpace(fe.Remark) ? "批注如下：" : "");
                        wxmessageinfo.Title = "合同签收结果";
                        wxmessageinfo.toUser = lstCanNoCheck;
                        msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                    }
                    #endregion
                    break;
            }
        }

        /// <summary>
        /// 活动审批操作之后处理
        /// </summary>
        /// <param name="fe">当前实体对象</param>
        /// <param name="msgResult">消息发送结果</param>
        /// <param name="wxmessageinfo">待办消息内容实体</param>
        public void ActivityCheckSend(FlowCoEmployeeInfo fe, ref CrmMsgSendResult msgResult, CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            // Loads the activity afresh; its status fields decide which branches send.
            ActivityDetail info = new ZalvoLio.BLL.ActivityManager().GetActivityDetail(fe.CoObjectID);
            // The activity notification flags are read on every call. Each flag below switches one
            // recipient group on or off.
            ActivityConfigInfo config = SystemConfigManager.Create<ActivityConfigInfo>(true);
            // No message goes out for an activity that is not found.
            if (fe == null || info == null)
            {
                return;
            }
            // Builds the activity message, keyed to fe.CoObjectID.
            CrmImMessageInfo im = new CrmImMessageInfo()
            {
                MsgType = MessageType.Remind,
                SenderName = this.CurrentUserInfo.Name,
                SenderTypeID = this.CurrentUserInfo.TypeID,
                BeginSendTime = DateTime.Now,
                IsRead = false,
                SourceType = MessageSourceType.Activity,
                SourceTypeID = fe.CoObjectID
            };
            // A single scratch list serves every recipient group in turn, cleared between groups.
            List<string> lstCanNoCheck = new List<string>();
            // The four opinion strings are matched exactly; anything else sends nothing.
            switch (fe.Opinion)
            {
                case "Yes"://同意
                    #region 同意之后
                    // In sequential mode the next approver is asked directly, and this is not
                    // governed by any config flag.
                    if (info.CheckType == CheckMethodType.Sequence)
                    {
                        // Reads the remaining approvers for the activity.
                        DataTable dt = new ActivityManagerDAL().SelectNextCheck(fe.CoObjectID);
                        if (dt != null && dt.Rows.Count > 0)//存在后续处理人
                        {
                            // Only the first remaining approver is asked.
                            lstCanNoCheck.Add(dt.Rows[0]["EmployeeTypeID"].ToString());
                            //发送需要审批消息
                            msgResult.Errors.AddRange(MessageManager.Instance.SendAuditRequestMsg(this.CurrentUserInfo, im,
                                    lstCanNoCheck, CrmBizObjectType.Activity,
                                    info.Subject).Errors);
                            if (wxmessageinfo != null)
                            {
                                // The activity wording uses "工作活动" rather than the shorter "活动" of
                                // the submission message.
                                wxmessageinfo.messagecontent = string.Format("{0}请您审批工作活动【{1}】",
                                    this.CurrentUserInfo.Name, info.Subject);
                                wxmessageinfo.Title = "活动申请";
                                wxmessageinfo.toUser = lstCanNoCheck;
                                msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                            }
                        }
                    }
                    // The per-step result for the creator is sent only when ActivityMsgCtrSignOP
                    // is set; with it off, the creator hears nothing until the activity fully
                    // passes.
                    if (config.ActivityMsgCtrSignOP)
                    {
                        lstCanNoCheck.Clear();
                        // The creator replaces the next approver in the scratch list.
                        lstCanNoCheck.Add(info.CreatorTypeID);

                        // The creator receives a per-step result with the remark, and its errors
                        // are collected.
                        msgResult.Errors.AddRange(MessageManager.Instance.SendAuditResultMsg(this.CurrentUserInfo, im,
                        lstCanNoCheck, CrmBizObjectType.Activity,
                        info.Subject, fe.Opinion, false, fe.Remark).Errors);
                        if (wxmessageinfo != null)
                        {
                            // Example text: "Mgr01已同意工作活动【Client visit】".
                            wxmessageinfo.messagecontent = string.Format("{0}已同意工作活动【{1}】",
                                this.CurrentUserInfo.Name, info.Subject);
                            wxmessageinfo.Title = "活动审批结果";
                            wxmessageinfo.toUser = lstCanNoCheck;
                            msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                        }
                    }
                    //检查签收类型 是否是最后一个需要审批的员工
                    if (info.CheckStatus == CheckStateType.CheckPass)
                    {
                        // Approvers for the all-approved notice, loaded fresh.
                        List<FlowCoEmployeeInfo> lstCheck =
                            new FlowCoEmployeeManager(CrmBizObjectType.Activity,
                            this.CurrentUserInfo).GetList(fe.CoObjectID, FlowCoEmployeeType.Check);

                        // Copyers are loaded once and reused for the sign request.
                        List<FlowCoEmployeeInfo> lstCopy =
                            new FlowCoEmployeeManager(CrmBizObjectType.Activity,
                            this.CurrentUserInfo).GetList(fe.CoObjectID, FlowCoEmployeeType.CC);
                        // The scratch list starts empty; each of the three flags below adds one
                        // group.
                        lstCanNoCheck.Clear();
                        //发送审批通知
                        if (config.ActivityMsgSignOKSignOP && lstCheck != null && lstCheck.Count > 0)
                        {
                            foreach (FlowCoEmployeeInfo temp in lstCheck)
                            {
                                if (this.CurrentUserInfo.TypeID != temp.EmployeeTypeID)
                                {
                                    lstCanNoCheck.Add(temp.EmployeeTypeID);
                                }
                            }
                        }
                        // ActivityMsgCtrSignOKOP adds the creator with no current-user filter.
                        if (config.ActivityMsgCtrSignOKOP)
                        {
                            lstCanNoCheck.Add(info.CreatorTypeID);
                        }
                        // ActivityMsgRecOKSignOP adds the copyers other than the current user. For
                        // example, the three flags set to true, false and true, with approvers [A,
                        // B(current)] and copyers [D], give [A, D].
                        if (config.ActivityMsgRecOKSignOP && lstCopy != null && lstCopy.Count > 0)
                        {
                            foreach (FlowCoEmployeeInfo temp in lstCopy)
                            {
                                if (this.CurrentUserInfo.TypeID != temp.EmployeeTypeID)
                                {
                                    lstCanNoCheck.Add(temp.EmployeeTypeID);
                                }
                            }
                        }
                        // With all three flags off the list stays empty and no all-approved notice
                        // is sent.
                        if (lstCanNoCheck != null && lstCanNoCheck.Count > 0)
                        {
                            // The admin sender set here remains on im for the sign request below.
                            im.SenderName = "管理员";
                            im.SenderTypeID = ConstDefined.AdminTypeID;
                            // The all-approved notice is sent with the final flag set to true, and
                            // its errors are collected.
                            msgResult.Errors.AddRange(MessageManager.Instance.SendAuditResultMsg(this.CurrentUserInfo, im,
                                lstCanNoCheck, CrmBizObjectType.Activity,
                                info.Subject, fe.Opinion, true, fe.Remark).Errors);
                            if (wxmessageinfo != null)
                            {
                                // Example text: "工作活动【Client visit】已全部审批通过".
                                wxmessageinfo.messagecontent = string.Format("工作活动【{0}】已全部审批通过",
                                    info.Subject);
                                wxmessageinfo.Title = "活动审批结果";
                                wxmessageinfo.toUser = lstCanNoCheck;
                                msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                            }
                        }
                        //发送签收消息
                        if (config.ActivityMsgRecOP)
                        {
                            // Clears the all-approved recipients before building the sign list.
                            lstCanNoCheck.Clear();
                            // Only sequential signing sends a request from here.
                            if (info.SignType == SignMethodType.Sequence)
                            {
                                if (lstCopy != null && lstCopy.Count > 0)
                                {
                                    foreach (FlowCoEmployeeInfo temp in lstCopy)
                                    {
                                        // Every copyer is added, including the current user if
                                        // present.
                                        lstCanNoCheck.Add(temp.EmployeeTypeID);
                                    }
                                }
                                if (lstCanNoCheck != null && lstCanNoCheck.Count > 0)
                                {
                                    // The sign request goes out with the admin sender still set on
                                    // im.
                                    msgResult.Errors.AddRange(MessageManager.Instance.SendSignRequestMsg(this.CurrentUserInfo, im,
                                        lstCanNoCheck, CrmBizObjectType.Activity,
                                        info.Subject).Errors);
                                    if (wxmessageinfo != null)
                                    {
                                        // The text asks the copyers to sign for the activity.
                                        wxmessageinfo.messagecontent = string.Format("{0}请您签收工作活动【{1}】",
                                            this.CurrentUserInfo.Name, info.Subject);
                                        wxmessageinfo.Title = "活动申请";
                                        wxmessageinfo.toUser = lstCanNoCheck;
                                        msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                                        // The return has the same effect as the break that follows
                                        // the region.
                                        return;
                                    }
                                }
                            }
                        }

                    }
                    #endregion
                    break;
                case "No"://否决
                    #region 否决之后
                    // On rejection the creator is told first, with no config check.
                    lstCanNoCheck.Clear();
                    lstCanNoCheck.Add(info.CreatorTypeID);
                    // The rejection notice goes to the creator, and its errors are collected.
                    msgResult.Errors.AddRange(MessageManager.Instance.SendAuditResultMsg(this.CurrentUserInfo, im,
                        lstCanNoCheck, CrmBizObjectType.Activity,
                        info.Subject, fe.Opinion, false, fe.Remark).Errors);
                    if (wxmessageinfo != null)
                    {
                        // Example text: "Mgr01已否决工作活动【Client visit】".
                        wxmessageinfo.messagecontent = string.Format("{0}已否决工作活动【{1}】",
                            this.CurrentUserInfo.Name, info.Subject);
                        wxmessageinfo.Title = "活动审批结果";
                        wxmessageinfo.toUser = lstCanNoCheck;
                        msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                    }
                    // The participant list is rebuilt for the second rejection notice.
                    lstCanNoCheck.Clear();
                    // Ids from GetAllCoEmployeeExSelf for the activity, minus the current user.
                    foreach (string str in
                        new FlowCoEmployeeManager(CrmBizObjectType.Activity,
                            this.CurrentUserInfo).GetAllCoEmployeeExSelf(info.TypeID))
                    {
                        if (this.CurrentUserInfo.TypeID != str)
                        {
                            lstCanNoCheck.Add(str);
                        }
                    }
                    // The second notice is skipped when no participant remains.
                    if (lstCanNoCheck != null && lstCanNoCheck.Count > 0)
                    {
                        // Participants get the same rejection result as the creator.
                        msgResult.Errors.AddRange(MessageManager.Instance.SendAuditResultMsg(this.CurrentUserInfo, im,
                        lstCanNoCheck, CrmBizObjectType.Activity,
                        info.Subject, fe.Opinion, false, fe.Remark).Errors);
                        if (wxmessageinfo != null)
                        {
                            wxmessageinfo.messagecontent = string.Format("{0}已否决工作活动【{1}】",
                                this.CurrentUserInfo.Name, info.Subject);
                            wxmessageinfo.Title = "活动审批结果";
                            wxmessageinfo.toUser = lstCanNoCheck;
                            msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                            // Ends the method after the participant WeChat notice.
                            return;
                        }
                    }
                    #endregion
                    break;
                case "Null"://带批注
                    #region 带批注

                    // Annotations are sent only when the remark has visible text.
                    if (!string.IsNullOrWhiteSpace(fe.Remark))
                    {
                        lstCanNoCheck.Clear();
                        // Here the participant ids are added without a current-user filter, unlike
                        // the rejection branch above.
                        foreach (string str in
                        new FlowCoEmployeeManager(CrmBizObjectType.Activity,
                            this.CurrentUserInfo).GetAllCoEmployeeExSelf(info.TypeID))
                        {
                            lstCanNoCheck.Add(str);
                        }
                        // The creator is appended after the participants.
                        lstCanNoCheck.Add(info.CreatorTypeID);
                        // The remark is sent as an audit result with the "Null" opinion.
                        msgResult.Errors.AddRange(MessageManager.Instance.SendAuditResultMsg(this.CurrentUserInfo, im,
                            lstCanNoCheck, CrmBizObjectType.Activity,
                            info.Subject, fe.Opinion, false, fe.Remark).Errors);
                        if (wxmessageinfo != null)
                        {
                            // The remark text itself appears in the WeChat content.
                            wxmessageinfo.messagecontent = string.Format("{0}为工作活动【{1}】写了以下审批批注：{2}",
                                this.CurrentUserInfo.Name, info.Subject, fe.Remark);
                            wxmessageinfo.Title = "活动审批结果";
                            wxmessageinfo.toUser = lstCanNoCheck;
                            msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                            return;
                        }
                    }
                    #endregion
                    break;
                case "Cancel"://忽略
                    #region 忽略
                    // An ignore still hands a sequential activity to the next approver.
                    if (info.CheckType == CheckMethodType.Sequence)
                    {
                        // Reads the remaining approvers again.
                        DataTable dt = new ActivityManagerDAL().SelectNextCheck(fe.CoObjectID);
                        if (dt != null && dt.Rows.Count > 0)
                        {
                            // Only the first remaining approver is notified.
                            lstCanNoCheck.Add(dt.Rows[0]["EmployeeTypeID"].ToString());
                            //发送需要审批消息
                            msgResult.Errors.AddRange(MessageManager.Instance.SendAuditRequestMsg(this.CurrentUserInfo, im,
                                    lstCanNoCheck, CrmBizObjectType.Activity,
                                    info.Subject).Errors);
                            if (wxmessageinfo != null)
                            {
                                // The hand-off text is the same as after an approval.
                                wxmessageinfo.messagecontent = string.Format("{0}请您审批工作活动【{1}】",
                                    this.CurrentUserInfo.Name, info.Subject);
                                wxmessageinfo.Title = "活动申请";
                                wxmessageinfo.toUser = lstCanNoCheck;
                                msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                            }
                        }
                    }
                    // The creator's per-step notice for an ignore is gated by the same flag as for
                    // an approval.
                    if (config.ActivityMsgCtrSignOP)
                    {
                        lstCanNoCheck.Clear();
                        lstCanNoCheck.Add(info.CreatorTypeID);
                        // Sends the ignore result to the creator, collecting errors.
                        msgResult.Errors.AddRange(MessageManager.Instance.SendAuditResultMsg(this.CurrentUserInfo, im,
                        lstCanNoCheck, CrmBizObjectType.Activity,
                        info.Subject, fe.Opinion, false, fe.Remark).Errors);
                        if (wxmessageinfo != null)
                        {
                            // Appends only the prefix phrase when a remark exists.
                            wxmessageinfo.messagecontent = string.Format("{0}对工作活动【{1}】的审批意见是【忽略】{2}",
                                this.CurrentUserInfo.Name, info.Subject, !string.IsNullOrWhiteSpace(fe.Remark) ? "批注如下：" : "");
                            wxmessageinfo.Title = "活动审批结果";
                            wxmessageinfo.toUser = lstCanNoCheck;
                            msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                        }
                    }
                    //检查签收类型 是否是最后一个需要审批的员工
                    if (info.CheckStatus == CheckStateType.CheckPass)
                    {
                        // Approvers are loaded for the all-approved notice.
                        List<FlowCoEmployeeInfo> lstCheck =
                            new FlowCoEmployeeManager(CrmBizObjectType.Activity,
                            this.CurrentUserInfo).GetList(fe.CoObjectID, FlowCoEmployeeType.Check);

                        // Copyers are loaded once for both the notice and the sign request.
                        List<FlowCoEmployeeInfo> lstCopy =
                            new FlowCoEmployeeManager(CrmBizObjectType.Activity,
                            this.CurrentUserInfo).GetList(fe.CoObjectID, FlowCoEmployeeType.CC);
                        // The list starts empty; the three flags below choose the groups.
                        lstCanNoCheck.Clear();
                        //发送审批通知
                        if (config.ActivityMsgSignOKSignOP && lstCheck != null && lstCheck.Count > 0)
                        {
                            // Other approvers are added, skipping the current user.
                            foreach (FlowCoEmployeeInfo temp in lstCheck)
                            {
                                if (this.CurrentUserInfo.TypeID != temp.EmployeeTypeID)
                                {
                                    lstCanNoCheck.Add(temp.EmployeeTypeID);
                                }
                            }
                        }
                        // The creator is added when ActivityMsgCtrSignOKOP is set.
                        if (config.ActivityMsgCtrSignOKOP)
                        {
                            lstCanNoCheck.Add(info.CreatorTypeID);
                        }
                        // Copyers other than the current user are added when
                        // ActivityMsgRecOKSignOP is set.
                        if (config.ActivityMsgRecOKSignOP && lstCopy != null && lstCopy.Count > 0)
                        {
                            foreach (FlowCoEmployeeInfo temp in lstCopy)
                            {
                                if (this.CurrentUserInfo.TypeID != temp.EmployeeTypeID)
                                {
                                    lstCanNoCheck.Add(temp.EmployeeTypeID);
                                }
                            }
                        }
                        // No notice is sent when every flag is off.
                        if (lstCanNoCheck != null && lstCanNoCheck.Count > 0)
                        {
                            // The admin sender carries over to the sign request below.
                            im.SenderName = "管理员";
                            im.SenderTypeID = ConstDefined.AdminTypeID;
                            // The all-approved notice is sent with the final flag set to true.
                            msgResult.Errors.AddRange(MessageManager.Instance.SendAuditResultMsg(this.CurrentUserInfo, im,
                                lstCanNoCheck, CrmBizObjectType.Activity,
                                info.Subject, "yes", true, fe.Remark).Errors);
                            if (wxmessageinfo != null)
                            {
                                // The same all-approved wording as in the approval branch.
                                wxmessageinfo.messagecontent = string.Format("工作活动【{0}】已全部审批通过",
                                    info.Subject);
                                wxmessageinfo.Title = "活动审批结果";
                                wxmessageinfo.toUser = lstCanNoCheck;
                                msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                            }
                        }
                        //发送签收消息
                        if (config.ActivityMsgRecOP)
                        {
                            lstCanNoCheck.Clear();
                            // Only sequential signing sends a request from here.
                            if (info.SignType == SignMethodType.Sequence)
                            {
                                if (lstCopy != null && lstCopy.Count > 0)
                                {
                                    foreach (FlowCoEmployeeInfo temp in lstCopy)
                                    {
                                        // All copyers are added, with no current-user filter.
                                        lstCanNoCheck.Add(temp.EmployeeTypeID);
                                    }
                                }
                                if (lstCanNoCheck != null && lstCanNoCheck.Count > 0)
                                {
                                    // Sends the sign request and keeps its errors.
                                    msgResult.Errors.AddRange(MessageManager.Instance.SendSignRequestMsg(this.CurrentUserInfo, im,
                                        lstCanNoCheck, CrmBizObjectType.Activity,
                                        info.Subject).Errors);
                                    if (wxmessageinfo != null)
                                    {
                                        // The text asks the copyers to sign for the activity.
                                        wxmessageinfo.messagecontent = string.Format("{0}请您签收工作活动【{1}】",
                                            this.CurrentUserInfo.Name, info.Subject);
                                        wxmessageinfo.Title = "活动申请";
                                        wxmessageinfo.toUser = lstCanNoCheck;
                                        msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                                    }
                                }
                            }
                        }
                    }
                    #endregion
                    break;
            }
        }

        /// <summary>
        /// 活动签收审批操作之后处理
        /// </summary>
        /// <param name="fe">当前实体对象</param>
        /// <param name="msgResult">消息发送结果</param>
        /// <param name="wxmessageinfo">待办消息内容实体</param>
        public void ActivitySignSend(FlowCoEmployeeInfo fe, ref CrmMsgSendResult msgResult, CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            // The manager is kept in a variable because IsSignedSend is called on it later.
            ZalvoLio.BLL.ActivityManager manager = new ZalvoLio.BLL.ActivityManager();
            // Loads the activity for its creator, subject and TypeID.
            ActivityDetail info = manager.GetActivityDetail(fe.CoObjectID);
            // Nothing is sent when the activity is missing.
            if (fe == null || info == null)
            {
                return;
            }
            // Builds the sign-result message keyed to the activity id.
            CrmImMessageInfo im = new CrmImMessageInfo()
            {
                MsgType = MessageType.Remind,
                SenderName = this.CurrentUserInfo.Name,
                SenderTypeID = this.CurrentUserInfo.TypeID,
                BeginSendTime = DateTime.Now,
                IsRead = false,
                SourceType = MessageSourceType.Activity,
                SourceTypeID = fe.CoObjectID
            };
            List<string> lstCanNoCheck = new List<string>();
            // The activity flags are read after the message is built; only the Rec flags matter in
            // this method.
            ActivityConfigInfo config = SystemConfigManager.Create<ActivityConfigInfo>(true);
            switch (fe.Opinion)
            {
                // A sign-off can trigger two notices to the creator: the per-step one and, once
                // signing is complete, the all-signed one.
                case "Yes"://签收
                    #region 签收
                    // ActivityMsgCtrRecOP gates the per-step notice to the creator.
                    if (config.ActivityMsgCtrRecOP)
                    {
                        lstCanNoCheck.Add(info.CreatorTypeID);
                        // Sends the per-step sign result and collects its errors.
                        msgResult.Errors.AddRange(MessageManager.Instance.SendSignResultMsg(this.CurrentUserInfo, im,
                            lstCanNoCheck, CrmBizObjectType.Activity, info.Subject, fe.Opinion, false, fe.Remark).Errors);
                        if (wxmessageinfo != null)
                        {
                            // Example text: "Clerk01已签收工作活动【Client visit】".
                            wxmessageinfo.messagecontent = string.Format("{0}已签收工作活动【{1}】",
                                this.CurrentUserInfo.Name, info.Subject);
                            wxmessageinfo.Title = "活动签收结果";
                            wxmessageinfo.toUser = lstCanNoCheck;
                            msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                        }
                    }
                    // The && short-circuits, so IsSignedSend is only queried when
                    // ActivityMsgCtrRecOKOP is set. The all-signed notice goes out only when that
                    // call returns true for this activity.
                    if (config.ActivityMsgCtrRecOKOP && manager.IsSignedSend(info.TypeID, CrmBizObjectType.Activity))
                    {
                        // The creator is the sole recipient of the all-signed notice.
                        lstCanNoCheck.Clear();
                        lstCanNoCheck.Add(info.CreatorTypeID);
                        // The switch to the admin sender affects only this notice, since nothing
                        // is sent after it.
                        im.SenderName = "管理员";
                        im.SenderTypeID = ConstDefined.AdminTypeID;
                        // Sends the all-signed notice with the final flag set to true.
                        msgResult.Errors.AddRange(MessageManager.Instance.SendSignResultMsg(this.CurrentUserInfo, im,
                            lstCanNoCheck, CrmBizObjectType.Activity,
                            info.Subject, fe.Opinion, true, fe.Remark).Errors);
                        if (wxmessageinfo != null)
                        {
                            // Example text: "工作活动【Client visit】已全部签收通过".
                            wxmessageinfo.messagecontent = string.Format("工作活动【{0}】已全部签收通过",
                                    info.Subject);
                            wxmessageinfo.Title = "活动签收结果";
                            wxmessageinfo.toUser = lstCanNoCheck;
                            msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                            // The return and the break have the same effect here.
                            return;
                        }
                    }
                    #endregion
                    break;
                case "Null"://带批注
                    #region 带批注
                    // Sign annotations require a remark with visible text, and they are not gated
                    // by any flag.
                    if (!string.IsNullOrWhiteSpace(fe.Remark))
                    {
                        lstCanNoCheck.Add(info.CreatorTypeID);
                        // The creator receives the remark as a sign result with the "Null"
                        // opinion.
                        msgResult.Errors.AddRange(MessageManager.Instance.SendSignResultMsg(this.CurrentUserInfo, im,
                            lstCanNoCheck, CrmBizObjectType.Activity,
                            info.Subject, fe.Opinion, false, fe.Remark).Errors);
                        if (wxmessageinfo != null)
                        {
                            // The remark text is included in the WeChat content.
                            wxmessageinfo.messagecontent = string.Format("{0}为工作活动【{1}】写了以下签收批注：{2}",
                                this.CurrentUserInfo.Name, info.Subject, fe.Remark);
                            wxmessageinfo.Title = "活动签收结果";
                            wxmessageinfo.toUser = lstCanNoCheck;
                            msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                            return;
                        }
                    }
                    #endregion
                    break;
                case "Cancel"://忽略
                    #region 忽略
                    // An ignored sign-off is reported to the creator only when ActivityMsgCtrRecOP
                    // is set.
                    if (config.ActivityMsgCtrRecOP)
                    {
                        lstCanNoCheck.Add(info.CreatorTypeID);
                        // The sign result is sent with the "Cancel" opinion and the remark.
                        msgResult.Errors.AddRange(MessageManager.Instance.SendSignResultMsg(this.CurrentUserInfo, im,
                        lstCanNoCheck, CrmBizObjectType.Activity,
                        info.Subject, fe.Opinion, false, fe.Remark).Errors);
                        if (wxmessageinfo != null)
                        {
                            // Appends only the prefix phrase when a remark exists.
                            wxmessageinfo.messagecontent = string.Format("{0}对工作活动【{1}】的签收意见是【忽略】{2}",
                                this.CurrentUserInfo.Name, info.Subject, !string.IsNullOrWhiteSpace(fe.Remark) ? "批注如下：" : "");
                            wxmessageinfo.Title = "活动签收结果";
                            wxmessageinfo.toUser = lstCanNoCheck;
                            msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                        }
                    }

                    // An ignore can also complete signing, so the same all-signed check runs here.
                    if (config.ActivityMsgCtrRecOKOP && manager.IsSignedSend(info.TypeID, CrmBizObjectType.Activity))
                    {
                        lstCanNoCheck.Clear();
                        lstCanNoCheck.Add(info.CreatorTypeID);
                        im.SenderName = "管理员";
                        im.SenderTypeID = ConstDefined.AdminTypeID;
                        // The all-signed notice is sent to the creator with the final flag set to
                        // true.
                        msgResult.Errors.AddRange(MessageManager.Instance.SendSignResultMsg(this.CurrentUserInfo, im,
                            lstCanNoCheck, CrmBizObjectType.Activity,
                            info.Subject, "yes", true, fe.Remark).Errors);
                        if (wxmessageinfo != null)
                        {
                            // The same all-signed wording as in the sign branch.
                            wxmessageinfo.messagecontent = string.Format("工作活动【{0}】已全部签收通过",
                                    info.Subject);
                            wxmessageinfo.Title = "活动签收结果";
                            wxmessageinfo.toUser = lstCanNoCheck;
                            msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                        }
                    }
                    #endregion
                    break;
            }
        }

        /// <summary>
        /// 价格审批操作之后处理
        /// </summary>
        /// <param name="fe">当前实体对象</param>
        /// <param name="msgResult">消息发送结果</param>
        /// <param name="wxmessageinfo">待办消息内容实体</param>
        public void PriceCheckSend(FlowCoEmployeeInfo fe, ref CrmMsgSendResult msgResult, CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            // Loads the quote details; the quote flow reads no configuration.
            PriceDetail info = new ZalvoLio.BLL.PriceManager().GetDetailsInfo(fe.CoObjectID);
            // A quote that cannot be found ends the method with no messages.
            if (fe == null || info == null)
            {
                return;
            }
            // Builds the quote message under the ProPrice source, keyed to fe.CoObjectID.
            CrmImMessageInfo im = new CrmImMessageInfo()
            {
                MsgType = MessageType.Remind,
                SenderName = this.CurrentUserInfo.Name,
                SenderTypeID = this.CurrentUserInfo.TypeID,
                BeginSendTime = DateTime.Now,
                IsRead = false,
                SourceType = MessageSourceType.ProPrice,
                SourceTypeID = fe.CoObjectID
            };
            // One scratch list is reused for each recipient group below.
            List<string> lstCanNoCheck = new List<string>();
            // The opinion strings are matched exactly; unknown values send nothing.
            switch (fe.Opinion)
            {
                case "Yes"://同意
                    #region 同意之后
                    // Sequential quotes are handed on to the next approver.
                    if (info.CheckType == CheckMethodType.Sequence)
                    {
                        // Reads the remaining approvers for the quote.
                        DataTable dt = new PriceManagerDAL().SelectNextCheck(fe.CoObjectID);
                        if (dt != null && dt.Rows.Count > 0)//存在后续处理人
                        {
                            // Only the first remaining approver is notified.
                            lstCanNoCheck.Add(dt.Rows[0]["EmployeeTypeID"].ToString());
                            //发送需要审批消息
                            MessageManager.Instance.SendAuditRequestMsg(this.CurrentUserInfo, im,
                                    lstCanNoCheck, CrmBizObjectType.Price,
                                    info.Subject);
                            if (wxmessageinfo != null)
                            {
                                // Example text: "Mgr01请您审批报价【Q-1024】".
                                wxmessageinfo.messagecontent = string.Format("{0}请您审批报价【{1}】",
                                    this.CurrentUserInfo.Name, info.Subject);
                                wxmessageinfo.Title = "报价申请";
                                wxmessageinfo.toUser = lstCanNoCheck;
                                msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                            }
                        }
                    }
                    // The next approver is removed; the creator gets the per-step result.
                    lstCanNoCheck.Clear();
                    lstCanNoCheck.Add(info.CreatorTypeID);
                    // Per-step approval result for the creator, with the false flag.
                    MessageManager.Instance.SendAuditResultMsg(this.CurrentUserInfo, im,
                        lstCanNoCheck, CrmBizObjectType.Price,
                        info.Subject, fe.Opinion, false, fe.Remark);
                    if (wxmessageinfo != null)
                    {
                        // Example text: "Mgr01已同意报价【Q-1024】".
                        wxmessageinfo.messagecontent = string.Format("{0}已同意报价【{1}】",
                        this.CurrentUserInfo.Name, info.Subject);
                        wxmessageinfo.Title = "报价审批结果";
                        wxmessageinfo.toUser = lstCanNoCheck;
                        msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                    }
                    //检查签收类型 是否是最后一个需要审批的员工
                    if (info.CheckStatus == CheckStateType.CheckPass)
                    {
                        // Here GetList is called without a participant type, so the list holds
                        // whatever that overload returns for the quote, not specifically the Check
                        // participants.
                        List<FlowCoEmployeeInfo> lstCheck =
                            new FlowCoEmployeeManager(CrmBizObjectType.Price,
                            this.CurrentUserInfo).GetList(fe.CoObjectID);

                        // The all-approved list is rebuilt from scratch.
                        lstCanNoCheck.Clear();
                        // Every listed participant except the current user is added.
                        foreach (FlowCoEmployeeInfo temp in lstCheck)
                        {
                            if (this.CurrentUserInfo.TypeID != temp.EmployeeTypeID)
                            {
                                lstCanNoCheck.Add(temp.EmployeeTypeID);
                            }
                        }
                        // The creator is appended, so the list is never empty and no emptiness
                        // check is needed before the send.
                        lstCanNoCheck.Add(info.CreatorTypeID);
                        // The admin sender stays on im for the sign request that may follow.
                        im.SenderName = "管理员";
                        im.SenderTypeID = ConstDefined.AdminTypeID;
                        // Sends the all-approved notice with the final flag set to true.
                        MessageManager.Instance.SendAuditResultMsg(this.CurrentUserInfo, im,
                            lstCanNoCheck, CrmBizObjectType.Price,
                            info.Subject, fe.Opinion, true, fe.Remark);
                        if (wxmessageinfo != null)
                        {
                            // Example text: "报价【Q-1024】已全部审批通过".
                            wxmessageinfo.messagecontent = string.Format("报价【{0}】已全部审批通过",
                            info.Subject);
                            wxmessageinfo.Title = "报价审批结果";
                            wxmessageinfo.toUser = lstCanNoCheck;
                            msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                        }
                        if (info.SignType == SignMethodType.Sequence)
                        {
                            // lstCanNoCheck is cleared first, so the sign request goes only to the
                            // copyers.
                            lstCanNoCheck.Clear();
                            // Clears the earlier participant list before lstCheck is pointed at
                            // the CC list. The earlier list object is emptied, not just dropped.
                            lstCheck.Clear();
                            // Reuses lstCheck for the copyers of this quote.
                            lstCheck = new FlowCoEmployeeManager(CrmBizObjectType.Price, this.CurrentUserInfo).GetList(fe.CoObjectID, FlowCoEmployeeType.CC);
                            foreach (FlowCoEmployeeInfo temp in lstCheck)
                            {
                                // Every copyer is added, with no current-user filter.
                                lstCanNoCheck.Add(temp.EmployeeTypeID);
                            }
                            // Sends the sign request with the admin sender still set.
                            MessageManager.Instance.SendSignRequestMsg(this.CurrentUserInfo, im,
                                    lstCanNoCheck, CrmBizObjectType.Price,
                                    info.Subject);
                            if (wxmessageinfo != null)
                            {
                                // The text asks the copyers to sign for the quote.
                                wxmessageinfo.messagecontent = string.Format("{0}请您签收报价【{1}】",
                                    this.CurrentUserInfo.Name, info.Subject);
                                wxmessageinfo.Title = "报价申请";
                                wxmessageinfo.toUser = lstCanNoCheck;
                                msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                                // Ends the method after the WeChat sign request.
                                return;
                            }
                        }
                    }
                    #endregion
                    break;
                case "No"://否决
                    #region 否决之后
                    // The rejection goes to the creator first.
                    lstCanNoCheck.Clear();
                    lstCanNoCheck.Add(info.CreatorTypeID);
                    // Per-step rejection result for the creator.
                    MessageManager.Instance.SendAuditResultMsg(this.CurrentUserInfo, im,
                            lstCanNoCheck, CrmBizObjectType.Price,
                            info.Subject, fe.Opinion, false, fe.Remark);
                    if (wxmessageinfo != null)
                    {
                        // Example text: "Mgr01已否决报价【Q-1024】".
                        wxmessageinfo.messagecontent = string.Format("{0}已否决报价【{1}】",
                        this.CurrentUserInfo.Name, info.Subject);
                        wxmessageinfo.Title = "报价审批结果";
                        wxmessageinfo.toUser = lstCanNoCheck;
                        msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                    }
                    // The participant list is rebuilt for the second rejection notice.
                    lstCanNoCheck.Clear();
                    // Participant ids for the quote, minus the current user.
                    foreach (string str in
                        new FlowCoEmployeeManager(CrmBizObjectType.Price,
                            this.CurrentUserInfo).GetAllCoEmployeeExSelf(info.TypeID))
                    {
                        if (this.CurrentUserInfo.TypeID != str)
                        {
                            lstCanNoCheck.Add(str);
                        }
                    }
                    // The second notice is skipped when no participant remains.
                    if (lstCanNoCheck != null && lstCanNoCheck.Count > 0)
                    {
                        // Participants receive the same rejection result as the creator.
                        MessageManager.Instance.SendAuditResultMsg(this.CurrentUserInfo, im,
                    lstCanNoCheck, CrmBizObjectType.Price,
                            info.Subject, fe.Opinion, false, fe.Remark);
                        if (wxmessageinfo != null)
                        {
                            wxmessageinfo.messagecontent = string.Format("{0}已否决报价【{1}】",
                            this.CurrentUserInfo.Name, info.Subject);
                            wxmessageinfo.Title = "报价审批结果";
                            wxmessageinfo.toUser = lstCanNoCheck;
                            msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                            // Ends after the participant WeChat notice.
                            return;
                        }
                    }
                    #endregion
                    break;
                case "Null"://带批注
                    #region 带批注

                    // Annotations need a remark with visible text.
                    if (!string.IsNullOrWhiteSpace(fe.Remark))
                    {
                        lstCanNoCheck.Clear();
                        // Other participants are collected first, excluding the current user.
                        foreach (string str in
                        new FlowCoEmployeeManager(CrmBizObjectType.Price,
                            this.CurrentUserInfo).GetAllCoEmployeeExSelf(info.TypeID))
                        {
                            if (this.CurrentUserInfo.TypeID != str)
                            {
                                lstCanNoCheck.Add(str);
                            }
                        }
                        // The creator is appended after them.
                        lstCanNoCheck.Add(info.CreatorTypeID);
                        // Sends the remark as an audit result with the "Null" opinion.
                        MessageManager.Instance.SendAuditResultMsg(this.CurrentUserInfo, im,
                            lstCanNoCheck, CrmBizObjectType.Price,
                            info.Subject, fe.Opinion, false, fe.Remark);
                        if (wxmessageinfo != null)
                        {
                            // The remark itself is part of the WeChat text.
                            wxmessageinfo.messagecontent = string.Format("{0}为报价【{1}】写了以下审批批注：{2}",
                            this.CurrentUserInfo.Name, info.Subject, fe.Remark);
                            wxmessageinfo.Title = "报价审批结果";
                            wxmessageinfo.toUser = lstCanNoCheck;
                            msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                            return;
                        }
                    }
                    #endregion
                    break;
                case "Cancel"://忽略
                    #region 忽略
                    // An ignore also moves a sequential quote to the next approver.
                    if (info.CheckType == CheckMethodType.Sequence)
                    {
                        // Reads the remaining approvers again.
                        DataTable dt = new PriceManagerDAL().SelectNextCheck(fe.CoObjectID);
                        if (dt != null && dt.Rows.Count > 0)
                        {
                            // Only the first row's approver is contacted.
                            lstCanNoCheck.Add(dt.Rows[0]["EmployeeTypeID"].ToString());
                            //发送需要审批消息
                            MessageManager.Instance.SendAuditRequestMsg(this.CurrentUserInfo, im,
                                    lstCanNoCheck, CrmBizObjectType.Price,
                                    info.Subject);
                            if (wxmessageinfo != null)
                            {
                                // Same hand-off wording as after an approval.
                                wxmessageinfo.messagecontent = string.Format("{0}请您审批报价【{1}】",
                                this.CurrentUserInfo.Name, info.Subject);
                                wxmessageinfo.Title = "报价申请";
                                wxmessageinfo.toUser = lstCanNoCheck;
                                msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                            }
                        }
                    }
                    // The creator replaces the next approver in the list.
                    lstCanNoCheck.Clear();
                    lstCanNoCheck.Add(info.CreatorTypeID);
                    // Sends the ignore result to the creator.
                    MessageManager.Instance.SendAuditResultMsg(this.CurrentUserInfo, im,
                        lstCanNoCheck, CrmBizObjectType.Price,
                        info.Subject, fe.Opinion, false, fe.Remark);
                    if (wxmessageinfo != null)
                    {
                        // Appends only the prefix phrase when a remark exists.
                        wxmessageinfo.messagecontent = string.Format("{0}为报价【{1}】的审批意见是【忽略】{2}",
                        this.CurrentUserInfo.Name, info.Subject, !string.IsNullOrWhiteSpace(fe.Remark) ? "批注如下：" : "");
                        wxmessageinfo.Title = "报价审批结果";
                        wxmessageinfo.toUser = lstCanNoCheck;
                        msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                    }
                    //检查签收类型 是否是最后一个需要审批的员工
                    if (info.CheckStatus == CheckStateType.CheckPass)
                    {
                        // The participant list again comes from the GetList overload without a
                        // participant type.
                        List<FlowCoEmployeeInfo> lstCheck =
                            new FlowCoEmployeeManager(CrmBizObjectType.Price,
                            this.CurrentUserInfo).GetList(fe.CoObjectID);

                        // The list is rebuilt for the all-approved notice.
                        lstCanNoCheck.Clear();
                        // Every listed participant except the current user is added.
                        foreach (FlowCoEmployeeInfo temp in lstCheck)
                        {
                            if (this.CurrentUserInfo.TypeID != temp.EmployeeTypeID)
                            {
                                lstCanNoCheck.Add(temp.EmployeeTypeID);
                            }
                        }
                        // The creator is appended, so at least one recipient exists.
                        lstCanNoCheck.Add(info.CreatorTypeID);
                        // The admin sender carries over to the sign request below.
                        im.SenderName = "管理员";
                        im.SenderTypeID = ConstDefined.AdminTypeID;
                        // Sends the all-approved notice with the final flag set to true.
                        MessageManager.Instance.SendAuditResultMsg(this.CurrentUserInfo, im,
                            lstCanNoCheck, CrmBizObjectType.Price,
                            info.Subject, "yes", true, fe.Remark);
                        if (wxmessageinfo != null)
                        {
                            // The same all-approved wording as in the approval branch.
                            wxmessageinfo.messagecontent = string.Format("报价【{0}】已全部审批通过",
                            info.Subject);
                            wxmessageinfo.Title = "报价审批结果";
                            wxmessageinfo.toUser = lstCanNoCheck;
                            msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                        }
                        // A sign request follows only for sequential signing.
                        if (info.SignType == SignMethodType.Sequence)
                        {
                            lstCanNoCheck.Clear();
                            // The earlier participant list is emptied before lstCheck is pointed
                            // at the copyers.
                            lstCheck.Clear();
                            // Loads the copyers for this quote.
                            lstCheck = new FlowCoEmployeeManager(CrmBizObjectType.Price, this.CurrentUserInfo).GetList(fe.CoObjectID, FlowCoEmployeeType.CC);
                            foreach (FlowCoEmployeeInfo temp in lstCheck)
                            {
                                // All copyers are added, with no current-user filter.
                                lstCanNoCheck.Add(temp.EmployeeTypeID);
                            }
                            // Sends the sign request with the admin sender.
                            MessageManager.Instance.SendSignRequestMsg(this.CurrentUserInfo, im,
                                    lstCanNoCheck, CrmBizObjectType.Price,
                                    info.Subject);
                            if (wxmessageinfo != null)
                            {
                                // The text asks the copyers to sign for the quote.
                                wxmessageinfo.messagecontent = string.Format("{0}请您签收报价【{1}】",
                                this.CurrentUserInfo.Name, info.Subject);
                                wxmessageinfo.Title = "报价申请";
                                wxmessageinfo.toUser = lstCanNoCheck;
                                msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                            }
                        }
                    }
                    #endregion
                    break;
            }
        }

        /// <summary>
        /// 价格签收审批操作之后处理
        /// </summary>
        /// <param name="fe">当前实体对象</param>
        /// <param name="msgResult">消息发送结果</param>
        /// <param name="wxmessageinfo">待办消息内容实体</param>
        public void PriceSignSend(FlowCoEmployeeInfo fe, ref CrmMsgSendResult msgResult, CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            // Loads the quote for its creator and subject.
            PriceDetail info = new ZalvoLio.BLL.PriceManager().GetDetailsInfo(fe.CoObjectID);
            // Nothing is sent for a missing quote.
            if (fe == null || info == null)
            {
                return;
            }
            // Builds the quote sign-result message keyed to fe.CoObjectID.
            CrmImMessageInfo im = new CrmImMessageInfo()
            {
                MsgType = MessageType.Remind,
                SenderName = this.CurrentUserInfo.Name,
                SenderTypeID = this.CurrentUserInfo.TypeID,
                BeginSendTime = DateTime.Now,
                IsRead = false,
                SourceType = MessageSourceType.ProPrice,
                SourceTypeID = fe.CoObjectID
            };
            // At most one id, the creator, is ever added to this list.
            List<string> lstCanNoCheck = new List<string>();
            // Three sign opinions are handled; any other value sends nothing.
            switch (fe.Opinion)
            {
                case "Yes"://签收
                    #region 签收
                    // The creator is told the quote was signed.
                    lstCanNoCheck.Add(info.CreatorTypeID);
                    // Per-step sign result with the false flag.
                    MessageManager.Instance.SendSignResultMsg(this.CurrentUserInfo, im,
                        lstCanNoCheck, CrmBizObjectType.Price,
                        info.Subject, fe.Opinion, false, fe.Remark);
                    if (wxmessageinfo != null)
                    {
                        // Example text: "Clerk01已签收报价【Q-1024】".
                        wxmessageinfo.messagecontent = string.Format("{0}已签收报价【{1}】",
                        this.CurrentUserInfo.Name, info.Subject);
                        wxmessageinfo.Title = "报价签收结果";
                        wxmessageinfo.toUser = lstCanNoCheck;
                        msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                        // The return and the break below have the same effect.
                        return;
                    }
                    #endregion
                    break;
                case "Null"://带批注
                    #region 带批注
                    // Sign annotations need a remark with visible text.
                    if (!string.IsNullOrWhiteSpace(fe.Remark))
                    {
                        lstCanNoCheck.Add(info.CreatorTypeID);
                        // The creator receives the remark as a sign result.
                        MessageManager.Instance.SendSignResultMsg(this.CurrentUserInfo, im,
                            lstCanNoCheck, CrmBizObjectType.Price,
                            info.Subject, fe.Opinion, false, fe.Remark);
                        if (wxmessageinfo != null)
                        {
                            // The remark text appears in the WeChat content.
                            wxmessageinfo.messagecontent = string.Format("{0}为报价【{1}】写了以下签收批注：{2}",
                            this.CurrentUserInfo.Name, info.Subject, fe.Remark);
                            wxmessageinfo.Title = "报价签收结果";
                            wxmessageinfo.toUser = lstCanNoCheck;
                            msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                            return;
                        }
                    }
                    #endregion
                    break;
                case "Cancel"://忽略
                    #region 忽略
                    // An ignored quote sign-off is reported to the creator.
                    lstCanNoCheck.Add(info.CreatorTypeID);
                    // Sign result with the "Cancel" opinion and the remark.
                    MessageManager.Instance.SendSignResultMsg(this.CurrentUserInfo, im,
                        lstCanNoCheck, CrmBizObjectType.Price,
                        info.Subject, fe.Opinion, false, fe.Remark);
                    if (wxmessageinfo != null)
                    {
                        // This wording uses 签收意见, marking it as a sign-off ignore, and it appends
                        // only the prefix phrase when a remark exists.
                        wxmessageinfo.messagecontent = string.Format("{0}为报价【{1}】的签收意见是【忽略】{2}",
                        this.CurrentUserInfo.Name, info.Subject, !string.IsNullOrWhiteSpace(fe.Remark) ? "批注如下：" : "");
                        wxmessageinfo.Title = "报价签收结果";
                        wxmessageinfo.toUser = lstCanNoCheck;
                        msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                    }
                    #endregion
                    break;
            }
        }

        /// <summary>
        /// 费用审批之后发送消息
        /// </summary>
        /// <param name="fe">当前实体对象</param>
        /// <param name="msgResult">消息发送结果</param>
        /// <param name="wxmessageinfo">待办消息内容实体</param>
        public void FeeCheckSend(FlowCoEmployeeInfo fe, ref CrmMsgSendResult msgResult, CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            // The fee flags are read before the fee is loaded. They gate the per-step,
            // all-approved and sign-request notices below.
            FeeConfigInfo config = SystemConfigManager.Create<FeeConfigInfo>(true);
            // The fee is loaded through a FeeManager bound to the current user.
            FeeDetail info = new FeeManager(this.CurrentUserInfo).GetFeeDetails(fe.CoObjectID);
            // Nothing is sent when the fee cannot be found.
            if (fe == null || info == null)
            {
                return;
            }
            // Builds the fee message keyed to fe.CoObjectID.
            CrmImMessageInfo im = new CrmImMessageInfo()
            {
                MsgType = MessageType.Remind,
                SenderName = this.CurrentUserInfo.Name,
                SenderTypeID = this.CurrentUserInfo.TypeID,
                BeginSendTime = DateTime.Now,
                IsRead = false,
                SourceType = MessageSourceType.Fee,
                SourceTypeID = fe.CoObjectID
            };
            // One scratch list is reused for every recipient group.
            List<string> lstCanNoCheck = new List<string>();
            // The four opinion strings are matched exactly.
            switch (fe.Opinion)
            {
                case "Yes"://同意
                    #region 同意之后
                    // Sequential fees are handed to the next approver regardless of configuration.
                    if (info.CheckType == CheckMethodType.Sequence)
                    {
                        // Reads the remaining approvers for the fee.
                        DataTable dt = new FeeManagerDAL().SelectNextCheck(fe.CoObjectID);
                        if (dt != null && dt.Rows.Count > 0)//存在后续处理人
                        {
                            // Only the first remaining approver is asked.
                            lstCanNoCheck.Add(dt.Rows[0]["EmployeeTypeID"].ToString());
                            //发送需要审批消息
                            msgResult.Errors.AddRange(MessageManager.Instance.SendAuditRequestMsg(this.CurrentUserInfo, im,
                                    lstCanNoCheck, CrmBizObjectType.Fee,
                                    info.Subject).Errors);
                            if (wxmessageinfo != null)
                            {
                                // Example text: "Mgr01请您审批费用【Travel May】".
                                wxmessageinfo.messagecontent = string.Format("{0}请您审批费用【{1}】",
                                this.CurrentUserInfo.Name, info.Subject);
                                wxmessageinfo.Title = "费用申请";
                                wxmessageinfo.toUser = lstCanNoCheck;
                                msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                            }
                        }
                    }
                    // FeeMsgCtrSignOP gates the per-step result to the creator.
                    if (config.FeeMsgCtrSignOP)
                    {
                        lstCanNoCheck.Clear();
                        // The creator replaces the next approver in the list.
                        lstCanNoCheck.Add(info.CreatorTypeID);
                        // Per-step approval result with the false flag; errors are kept.
                        msgResult.Errors.AddRange(MessageManager.Instance.SendAuditResultMsg(this.CurrentUserInfo, im,
                        lstCanNoCheck, CrmBizObjectType.Fee,
                        info.Subject, fe.Opinion, false, fe.Remark).Errors);
                        if (wxmessageinfo != null)
                        {
                            // Example text: "Mgr01已同意费用【Travel May】".
                            wxmessageinfo.messagecontent = string.Format("{0}已同意费用【{1}】",
                            this.CurrentUserInfo.Name, info.Subject);
                            wxmessageinfo.Title = "费用审批结果";
                            wxmessageinfo.toUser = lstCanNoCheck;
                            msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                        }
                    }
                    //检查签收类型 是否是最后一个需要审批的员工
                    if (info.CheckStatus == CheckStateType.CheckPass)
                    {
                        // Approvers are loaded for the all-approved notice.
                        List<FlowCoEmployeeInfo> lstCheck =
                            new FlowCoEmployeeManager(CrmBizObjectType.Fee,
                            this.CurrentUserInfo).GetList(fe.CoObjectID, FlowCoEmployeeType.Check);

                        // The copyers are fetched lazily: this stays null unless FeeMsgRecOKSignOP
                        // needs them here or the sign request below does.
                        List<FlowCoEmployeeInfo> lstCopy = null;
                        // The list starts empty; three flags decide which groups join.
                        lstCanNoCheck.Clear();

                        //发送相关人员审批结果
                        if (config.FeeMsgSignOKSignOP)
                        {
                            // With FeeMsgSignOKSignOP set, every approver except the current user
                            // is added.
                            foreach (FlowCoEmployeeInfo temp in lstCheck)
                            {
                                if (this.CurrentUserInfo.TypeID != temp.EmployeeTypeID)
                                {
                                    lstCanNoCheck.Add(temp.EmployeeTypeID);
                                }
                            }
                        }

                        // FeeMsgCtrSignOKOP adds the creator with no current-user filter.
                        if (config.FeeMsgCtrSignOKOP)
                        {
                            lstCanNoCheck.Add(info.CreatorTypeID);
                        }

                        // FeeMsgRecOKSignOP both loads the copyers and adds those other than the
                        // current user.
                        if (config.FeeMsgRecOKSignOP)
                        {
                            lstCopy = new FlowCoEmployeeManager(CrmBizObjectType.Fee,
                             this.CurrentUserInfo).GetList(fe.CoObjectID, FlowCoEmployeeType.CC);

                            if (lstCopy != null && lstCopy.Count > 0)
                            {
                                foreach (FlowCoEmployeeInfo temp in lstCopy)
                                {
                                    if (this.CurrentUserInfo.TypeID != temp.EmployeeTypeID)
                                    {
                                        lstCanNoCheck.Add(temp.EmployeeTypeID);
                                    }
                                }
                            }
                        }

                        // No all-approved notice is sent when every flag is off.
                        if (lstCanNoCheck != null && lstCanNoCheck.Count > 0)
                        {
                            // The admin sender stays on im for the sign request.
                            im.SenderName = "管理员";
                            im.SenderTypeID = ConstDefined.AdminTypeID;
                            // The all-approved notice is sent with the final flag set to true;
                            // errors are collected.
                            msgResult.Errors.AddRange(MessageManager.Instance.SendAuditResultMsg(this.CurrentUserInfo, im,
                                lstCanNoCheck, CrmBizObjectType.Fee,
                                info.Subject, fe.Opinion, true, fe.Remark).Errors);
                            if (wxmessageinfo != null)
                            {
                                // Example text: "费用【Travel May】已全部审批通过".
                                wxmessageinfo.messagecontent = string.Format("费用【{0}】已全部审批通过",
                                info.Subject);
                                wxmessageinfo.Title = "费用审批结果";
                                wxmessageinfo.toUser = lstCanNoCheck;
                                msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                            }
                        }
                        //发送签收消息
                        if (config.FeeMsgRecOP)
                        {
                            // Clears the all-approved recipients before building the sign list.
                            lstCanNoCheck.Clear();
                            // Only sequential signing sends the request here.
                            if (info.SignType == SignMethodType.Sequence)
                            {
                                // The copyers are reused if they were already loaded above;
                                // otherwise they are fetched now, so the CC list is read at most
                                // once.
                                if (lstCopy == null)
                                {
                                    lstCopy = new FlowCoEmployeeManager(CrmBizObjectType.Fee,
                                     this.CurrentUserInfo).GetList(fe.CoObjectID, FlowCoEmployeeType.CC);
                                }
                                if (lstCopy != null && lstCopy.Count > 0)
                                {
                                    foreach (FlowCoEmployeeInfo temp in lstCopy)
                                    {
                                        // Unlike the activity flow, the current user is left out
                                        // of the fee sign request.
                                        if (this.CurrentUserInfo.TypeID != temp.EmployeeTypeID)
                                        {
                                            lstCanNoCheck.Add(temp.EmployeeTypeID);
                                        }
                                    }
                                }
                                if (lstCanNoCheck != null && lstCanNoCheck.Count > 0)
                                {
                                    // Sends the sign request with the admin sender still set on
                                    // im.
                                    msgResult.Errors.AddRange(MessageManager.Instance.SendSignRequestMsg(this.CurrentUserInfo, im,
                                        lstCanNoCheck, CrmBizObjectType.Fee,
                                        info.Subject).Errors);
                                    if (wxmessageinfo != null)
                                    {
                                        // The text asks the copyers to sign for the fee.
                                        wxmessageinfo.messagecontent = string.Format("{0}请您签收费用【{1}】",
                                        this.CurrentUserInfo.Name, info.Subject);
                                        wxmessageinfo.Title = "费用申请";
                                        wxmessageinfo.toUser = lstCanNoCheck;
                                        msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                                        // The return has the same effect as the break.
                                        return;
                                    }
                                }
                            }
                        }

                    }
                    #endregion
                    break;
                case "No"://否决
                    #region 否决之后
                    // Rejection notices are not gated by any fee flag.
                    lstCanNoCheck.Clear();
                    lstCanNoCheck.Add(info.CreatorTypeID);
                    // The creator gets the rejection first.
                    msgResult.Errors.AddRange(MessageManager.Instance.SendAuditResultMsg(this.CurrentUserInfo, im,
                        lstCanNoCheck, CrmBizObjectType.Fee,
                        info.Subject, fe.Opinion, false, fe.Remark).Errors);
                    if (wxmessageinfo != null)
                    {
                        // Example text: "Mgr01已否决费用【Travel May】".
                        wxmessageinfo.messagecontent = string.Format("{0}已否决费用【{1}】",
                        this.CurrentUserInfo.Name, info.Subject);
                        wxmessageinfo.Title = "费用审批结果";
                        wxmessageinfo.toUser = lstCanNoCheck;
                        msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                    }
                    // The participant list is rebuilt for the second rejection notice.
                    lstCanNoCheck.Clear();
                    // Participant ids for the fee, minus the current user.
                    foreach (string str in
                        new FlowCoEmployeeManager(CrmBizObjectType.Fee,
                            this.CurrentUserInfo).GetAllCoEmployeeExSelf(info.TypeID))
                    {
                        if (this.CurrentUserInfo.TypeID != str)
                        {
                            lstCanNoCheck.Add(str);
                        }
                    }

                    // The second notice is skipped if nobody remains.
                    if (lstCanNoCheck != null && lstCanNoCheck.Count > 0)
                    {
                        // Participants get the same rejection result.
                        msgResult.Errors.AddRange(MessageManager.Instance.SendAuditResultMsg(this.CurrentUserInfo, im,
                        lstCanNoCheck, CrmBizObjectType.Fee,
                        info.Subject, fe.Opinion, false, fe.Remark).Errors);
                        if (wxmessageinfo != null)
                        {
                            wxmessageinfo.messagecontent = string.Format("{0}已否决费用【{1}】",
                            this.CurrentUserInfo.Name, info.Subject);
                            wxmessageinfo.Title = "费用审批结果";
                            wxmessageinfo.toUser = lstCanNoCheck;
                            msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                            // Ends after the participant WeChat notice.
                            return;
                        }
                    }
                    #endregion
                    break;
                // Unlike the other annotation branches, the fee branch has no remark check, so a
                // blank remark still sends an annotation notice.
                case "Null":
                    #region 带批注
                    lstCanNoCheck.Clear();
                    // Other participants are collected, excluding the current user.
                    foreach (string str in
                        new FlowCoEmployeeManager(CrmBizObjectType.Fee,
                            this.CurrentUserInfo).GetAllCoEmployeeExSelf(info.TypeID))
                    {
                        if (this.CurrentUserInfo.TypeID != str)
                        {
                            lstCanNoCheck.Add(str);
                        }
                    }
                    // The creator is appended after them.
                    lstCanNoCheck.Add(info.CreatorTypeID);
                    // Sends the annotation as an audit result with the "Null" opinion.
                    msgResult.Errors.AddRange(MessageManager.Instance.SendAuditResultMsg(this.CurrentUserInfo, im,
                            lstCanNoCheck, CrmBizObjectType.Fee,
                            info.Subject, fe.Opinion, false, fe.Remark).Errors);
                    if (wxmessageinfo != null)
                    {
                        // With an empty remark, the text ends right after the colon.
                        wxmessageinfo.messagecontent = string.Format("{0}为费用【{1}】写了以下审批批注：{2}",
                        this.CurrentUserInfo.Name, info.Subject, fe.Remark);
                        wxmessageinfo.Title = "费用审批结果";
                        wxmessageinfo.toUser = lstCanNoCheck;
                        msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                        // The return and the break below end the method alike.
                        return;
                    }
                    #endregion
                    break;
                case "Cancel":
                    #region 忽略

                    // An ignore still hands a sequential fee to the next approver.
                    if (info.CheckType == CheckMethodType.Sequence)
                    {
                        // Reads the remaining approvers again.
                        DataTable dt = new FeeManagerDAL().SelectNextCheck(fe.CoObjectID);
                        if (dt != null && dt.Rows.Count > 0)//存在后续处理人
                        {
                            // Only the first remaining approver is notified.
                            lstCanNoCheck.Add(dt.Rows[0]["EmployeeTypeID"].ToString());
                            //发送需要审批消息
                            msgResult.Errors.AddRange(MessageManager.Instance.SendAuditRequestMsg(this.CurrentUserInfo, im,
                                    lstCanNoCheck, CrmBizObjectType.Fee,
                                    info.Subject).Errors);
                            if (wxmessageinfo != null)
                            {
                                // Same hand-off text as after an approval.
                                wxmessageinfo.messagecontent = string.Format("{0}请您审批费用【{1}】",
                                this.CurrentUserInfo.Name, info.Subject);
                                wxmessageinfo.Title = "费用申请";
                                wxmessageinfo.toUser = lstCanNoCheck;
                                msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                            }
                        }
                    }

                    // The ignore result for the creator shares the FeeMsgCtrSignOP gate.
                    if (config.FeeMsgCtrSignOP)
                    {
                        lstCanNoCheck.Clear();
                        lstCanNoCheck.Add(info.CreatorTypeID);
                        // Sends the ignore result and collects its errors.
                        msgResult.Errors.AddRange(MessageManager.Instance.SendAuditResultMsg(this.CurrentUserInfo, im,
                        lstCanNoCheck, CrmBizObjectType.Fee,
                        info.Subject, fe.Opinion, false, fe.Remark).Errors);
                        if (wxmessageinfo != null)
                        {
                            // Appends only the prefix phrase when a remark exists.
                            wxmessageinfo.messagecontent = string.Format("{0}为费用【{1}】的审批意见是【忽略】{2}",
                            this.CurrentUserInfo.Name, info.Subject, !string.IsNullOrWhiteSpace(fe.Remark) ? "批注如下：" : "");
                            wxmessageinfo.Title = "费用审批结果";
                            wxmessageinfo.toUser = lstCanNoCheck;
                            msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                        }
                    }
                    //检查签收类型 是否是最后一个需要审批的员工
                    if (info.CheckStatus == CheckStateType.CheckPass)
                    {
                        // Approvers for the all-approved notice.
                        List<FlowCoEmployeeInfo> lstCheck =
                            new FlowCoEmployeeManager(CrmBizObjectType.Fee,
                            this.CurrentUserInfo).GetList(fe.CoObjectID, FlowCoEmployeeType.Check);

                        // The copyers are loaded lazily, as in the approval branch.
                        List<FlowCoEmployeeInfo> lstCopy = null;
                        // The list starts empty before the flag checks.
                        lstCanNoCheck.Clear();
                        //发送审批通知
                        if (config.FeeMsgSignOKSignOP)
                        {
                            // Other approvers are added when FeeMsgSignOKSignOP is set.
                            foreach (FlowCoEmployeeInfo temp in lstCheck)
                            {
                                if (this.CurrentUserInfo.TypeID != temp.EmployeeTypeID)
                                {
                                    lstCanNoCheck.Add(temp.EmployeeTypeID);
                                }
                            }
                        }
                        // The creator is added when FeeMsgCtrSignOKOP is set.
                        if (config.FeeMsgCtrSignOKOP)
                        {
                            lstCanNoCheck.Add(info.CreatorTypeID);
                        }
                        // Copyers are loaded and added, minus the current user, when
                        // FeeMsgRecOKSignOP is set.
                        if (config.FeeMsgRecOKSignOP)
                        {
                            lstCopy = new FlowCoEmployeeManager(CrmBizObjectType.Fee,
                             this.CurrentUserInfo).GetList(fe.CoObjectID, FlowCoEmployeeType.CC);
                            if (lstCopy != null && lstCopy.Count > 0)
                            {
                                foreach (FlowCoEmployeeInfo temp in lstCopy)
                                {
                                    if (this.CurrentUserInfo.TypeID != temp.EmployeeTypeID)
                                    {
                                        lstCanNoCheck.Add(temp.EmployeeTypeID);
                                    }
                                }
                            }
                        }
                        // No notice is sent when no flag added anyone.
                        if (lstCanNoCheck != null && lstCanNoCheck.Count > 0)
                        {
                            // The admin sender carries over to the sign request.
                            im.SenderName = "管理员";
                            im.SenderTypeID = ConstDefined.AdminTypeID;
                            // The all-approved notice is sent with the final flag set to true.
                            msgResult.Errors.AddRange(MessageManager.Instance.SendAuditResultMsg(this.CurrentUserInfo, im,
                                lstCanNoCheck, CrmBizObjectType.Fee,
                                info.Subject, "yes", true, fe.Remark).Errors);
                            if (wxmessageinfo != null)
                            {
                                // The same all-approved wording as in the approval branch.
                                wxmessageinfo.messagecontent = string.Format("费用【{0}】已全部审批通过",
                                info.Subject);
                                wxmessageinfo.Title = "费用审批结果";
                                wxmessageinfo.toUser = lstCanNoCheck;
                                msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                            }
                        }
                        //发送签收消息
                        if (config.FeeMsgRecOP)
                        {
                            // The list is cleared before collecting copyers.
                            lstCanNoCheck.Clear();
                            // Sequential signing only.
                            if (info.SignType == SignMethodType.Sequence)
                            {
                                // Loads the copyers only if the flag branch above did not.
                                if (lstCopy == null)
                                {
                                    lstCopy = new FlowCoEmployeeManager(CrmBizObjectType.Fee,
                                     this.CurrentUserInfo).GetList(fe.CoObjectID, FlowCoEmployeeType.CC);
                                }
                                if (lstCopy != null && lstCopy.Count > 0)
                                {
                                    foreach (FlowCoEmployeeInfo temp in lstCopy)
                                    {
                                        // The current user is excluded from the sign request.
                                        if (this.CurrentUserInfo.TypeID != temp.EmployeeTypeID)
                                        {
                                            lstCanNoCheck.Add(temp.EmployeeTypeID);
                                        }
                                    }
                                }
                                if (lstCanNoCheck != null && lstCanNoCheck.Count > 0)
                                {
                                    // Sends the sign request and keeps its errors.
                                    msgResult.Errors.AddRange(MessageManager.Instance.SendSignRequestMsg(this.CurrentUserInfo, im,
                                        lstCanNoCheck, CrmBizObjectType.Fee,
                                        info.Subject).Errors);
                                    if (wxmessageinfo != null)
                                    {
                                        // The text asks the copyers to sign for the fee.
                                        wxmessageinfo.messagecontent = string.Format("{0}请您签收费用【{1}】",
                                        this.CurrentUserInfo.Name, info.Subject);
                                        wxmessageinfo.Title = "费用申请";
                                        wxmessageinfo.toUser = lstCanNoCheck;
                                        msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                                    }
                                }
                            }
                        }

                    }
                    #endregion
                    break;
            }
        }

        /// <summary>
        /// 费用签收审批之后发送消息
        /// </summary>
        /// <param name="fe">当前实体对象</param>
        /// <param name="msgResult">消息发送结果</param>
        /// <param name="wxmessageinfo">待办消息内容实体</param>
        public void FeeSignSend(FlowCoEmployeeInfo fe, ref CrmMsgSendResult msgResult, CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            // The manager is held in a variable, though only GetFeeDetails is called on it below.
            FeeManager manager = new FeeManager(this.CurrentUserInfo);
            // Loads the fee for its creator, subject and TypeID.
            FeeDetail info = manager.GetFeeDetails(fe.CoObjectID);
            // No messages are sent for a missing fee.
            if (fe == null || info == null)
            {
                return;
            }
            // Builds the fee sign-result message keyed to fe.CoObjectID.
            CrmImMessageInfo im = new CrmImMessageInfo()
            {
                MsgType = MessageType.Remind,
                SenderName = this.CurrentUserInfo.Name,
                SenderTypeID = this.CurrentUserInfo.TypeID,
                BeginSendTime = DateTime.Now,
                IsRead = false,
                SourceType = MessageSourceType.Fee,
                SourceTypeID = fe.CoObjectID
            };
            List<string> lstCanNoCheck = new List<string>();
            // The fee flags are read after the message is built.
            FeeConfigInfo config = SystemConfigManager.Create<FeeConfigInfo>(true);
            // With FeeMsgCtrRecOP off, every fee sign outcome, all-signed notice included, is
            // silent.
            if (config.FeeMsgCtrRecOP)
            {
                switch (fe.Opinion)
                {
                    case "Yes"://签收
                        #region 签收
                        // The creator is the only recipient of the per-step sign notice.
                        lstCanNoCheck.Add(info.CreatorTypeID);
                        // Per-step sign result with the false flag.
                        MessageManager.Instance.SendSignResultMsg(this.CurrentUserInfo, im,
                            lstCanNoCheck, CrmBizObjectType.Fee,
                            info.Subject, fe.Opinion, false, fe.Remark);
                        if (wxmessageinfo != null)
                        {
                            // Example text: "Clerk01已签收费用【Travel May】".
                            wxmessageinfo.messagecontent = string.Format("{0}已签收费用【{1}】",
                            this.CurrentUserInfo.Name, info.Subject);
                            wxmessageinfo.Title = "费用签收结果";
                            wxmessageinfo.toUser = lstCanNoCheck;
                            CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo);
                        }

                        // The all-signed check runs through a new ActivityManager with
                        // CrmBizObjectType.Fee and the fee's TypeID. The && skips the call when
                        // FeeMsgCtrRecOKOP is off.
                        if (config.FeeMsgCtrRecOKOP && new ZalvoLio.BLL.ActivityManager().IsSignedSend(info.TypeID, CrmBizObjectType.Fee))
                        {
                            // The creator alone receives the all-signed notice.
                            lstCanNoCheck.Clear();
                            lstCanNoCheck.Add(info.CreatorTypeID);
                            // The admin sender applies to the all-signed notice only.
                            im.SenderName = "管理员";
                            im.SenderTypeID = ConstDefined.AdminTypeID;
                            // Sends the all-signed result with the final flag set to true.
                            MessageManager.Instance.SendSignResultMsg(this.CurrentUserInfo, im,
                            lstCanNoCheck, CrmBizObjectType.Fee,
                                info.Subject, fe.Opinion, true, fe.Remark);
                            if (wxmessageinfo != null)
                            {
                                // Example text: "费用【Travel May】已全部签收通过".
                                wxmessageinfo.messagecontent = string.Format("费用【{0}】已全部签收通过",
                                info.Subject);
                                wxmessageinfo.Title = "费用签收结果";
                                wxmessageinfo.toUser = lstCanNoCheck;
                                CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo);
                                // The return has the same effect as the break.
                                return;
                            }
                        }
                        #endregion
                        break;
                    case "Null"://带批注
                        #region 带批注
                        // Sign annotations need a remark with visible text.
                        if (!string.IsNullOrWhiteSpace(fe.Remark))
                        {
                            lstCanNoCheck.Add(info.CreatorTypeID);
                            // The creator receives the remark as a sign result.
                            MessageManager.Instance.SendSignResultMsg(this.CurrentUserInfo, im,
                                lstCanNoCheck, CrmBizObjectType.Fee,
                                info.Subject, fe.Opinion, false, fe.Remark);
                            if (wxmessageinfo != null)
                            {
                                // The remark text is part of the WeChat content.
                                wxmessageinfo.messagecontent = string.Format("{0}为费用【{1}】写了以下签收批注：{2}",
                                this.CurrentUserInfo.Name, info.Subject, fe.Remark);
                                wxmessageinfo.Title = "费用签收结果";
                                wxmessageinfo.toUser = lstCanNoCheck;
                                CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo);
                                return;
                            }
                        }
                        #endregion
                        break;
                    case "Cancel"://忽略
                        #region 忽略
                        // The ignored sign-off goes to the creator.
                        lstCanNoCheck.Add(info.CreatorTypeID);
                        // Sign result with the "Cancel" opinion.
                        MessageManager.Instance.SendSignResultMsg(this.CurrentUserInfo, im,
                            lstCanNoCheck, CrmBizObjectType.Fee,
                            info.Subject, fe.Opinion, false, fe.Remark);
                        if (wxmessageinfo != null)
                        {
                            // Appends only the prefix phrase when a remark exists.
                            wxmessageinfo.messagecontent = string.Format("{0}对费用【{1}】的签收意见是【忽略】{2}",
                            this.CurrentUserInfo.Name, info.Subject, !string.IsNullOrWhiteSpace(fe.Remark) ? "批注如下：" : "");
                            wxmessageinfo.Title = "费用签收结果";
                            wxmessageinfo.toUser = lstCanNoCheck;
                            CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo);
                        }

                        // The same all-signed check as in the sign branch, since an ignore can
                        // also complete signing.
                        if (config.FeeMsgCtrRecOKOP && new ZalvoLio.BLL.ActivityManager().IsSignedSend(info.TypeID, CrmBizObjectType.Fee))
                        {
                            lstCanNoCheck.Clear();
                            lstCanNoCheck.Add(info.CreatorTypeID);
                            im.SenderName = "管理员";
                            im.SenderTypeID = ConstDefined.AdminTypeID;
                            // Sends the all-signed notice with the final flag set to true.
                            MessageManager.Instance.SendSignResultMsg(this.CurrentUserInfo, im,
                            lstCanNoCheck, CrmBizObjectType.Fee,
                                info.Subject, "yes", true, fe.Remark);
                            if (wxmessageinfo != null)
                            {
                                // The same all-signed wording as above.
                                wxmessageinfo.messagecontent = string.Format("费用【{0}】已全部签收通过",
                                info.Subject);
                                wxmessageinfo.Title = "费用签收结果";
                                wxmessageinfo.toUser = lstCanNoCheck;
                                CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo);
                            }
                        }
                        #endregion
                        break;
                }
            }
        }

        /// <summary>
        /// 我的任务审批之后发送消息
        /// </summary>
        /// <param name="fe">当前实体对象</param>
        /// <param name="msgResult">消息发送结果</param>
        /// <param name="wxmessageinfo">待办消息内容实体</param>
        public void MyTaskCheckSend(FlowCoEmployeeInfo fe, ref CrmMsgSendResult msgResult, CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            // Loads the task; the task flow reads no configuration and never contacts a next
            // approver.
            MyTaskDetailInfo info =
            new ZalvoLio.BLL.MyTaskManager().GetMyTask(fe.CoObjectID);
            // A missing task ends the method silently.
            if (fe == null || info == null)
            {
                return;
            }
            // Builds the task message keyed to fe.CoObjectID.
            CrmImMessageInfo im = new CrmImMessageInfo()
            {
                MsgType = MessageType.Remind,
                SenderName = this.CurrentUserInfo.Name,
                SenderTypeID = this.CurrentUserInfo.TypeID,
                BeginSendTime = DateTime.Now,
                IsRead = false,
                SourceType = MessageSourceType.MyTask,
                SourceTypeID = fe.CoObjectID
            };
            // The scratch list is reused for each recipient group.
            List<string> lstCanNoCheck = new List<string>();
            // Four opinion strings are handled; others send nothing.
            switch (fe.Opinion)
            {
                case "Yes"://同意
                    #region 同意之后

                    // The Clear runs on a new, empty list and changes nothing.
                    lstCanNoCheck.Clear();
                    // The creator is told about each approval step.
                    lstCanNoCheck.Add(info.CreatorTypeID);
                    // Per-step approval result with the false flag; errors are kept.
                    msgResult.Errors.AddRange(MessageManager.Instance.SendAuditResultMsg(this.CurrentUserInfo, im,
                        lstCanNoCheck, CrmBizObjectType.MyTask,
                        info.Subject, fe.Opinion, false, fe.Remark).Errors);
                    if (wxmessageinfo != null)
                    {
                        // Example text: "Mgr01已同意目标【Q3 goal】".
                        wxmessageinfo.messagecontent = string.Format("{0}已同意目标【{1}】",
                        this.CurrentUserInfo.Name, info.Subject);
                        wxmessageinfo.Title = "目标审批结果";
                        wxmessageinfo.toUser = lstCanNoCheck;
                        msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                    }
                    //检查签收类型 是否是最后一个需要审批的员工
                    if (info.CheckStatus == CheckStateType.CheckPass)
                    {
                        // Approvers are loaded for the all-approved notice.
                        List<FlowCoEmployeeInfo> lstCheck =
                            new FlowCoEmployeeManager(CrmBizObjectType.MyTask,
                            this.CurrentUserInfo).GetList(fe.CoObjectID, FlowCoEmployeeType.Check);

                        // Unlike the other flows, the task's all-approved notice goes to approvers
                        // only; neither the creator nor any copyer is added.
                        lstCanNoCheck.Clear();
                        // A null or empty approver list leaves the scratch list empty and skips
                        // the notice.
                        if (lstCheck != null && lstCheck.Count > 0)
                        {
                            // Every approver except the current user is added.
                            foreach (FlowCoEmployeeInfo temp in lstCheck)
                            {
                                if (this.CurrentUserInfo.TypeID != temp.EmployeeTypeID)
                                {
                                    lstCanNoCheck.Add(temp.EmployeeTypeID);
                                }
                            }
                        }

                        // With only the current user as approver, nobody remains and no notice
                        // goes out.
                        if (lstCanNoCheck != null && lstCanNoCheck.Count > 0)
                        {
                            // The admin sender applies to the all-approved notice.
                            im.SenderName = "管理员";
                            im.SenderTypeID = ConstDefined.AdminTypeID;
                            // Sends the all-approved result with the final flag set to true.
                            msgResult.Errors.AddRange(MessageManager.Instance.SendAuditResultMsg(this.CurrentUserInfo, im,
                                lstCanNoCheck, CrmBizObjectType.MyTask,
                                info.Subject, fe.Opinion, true, fe.Remark).Errors);
                            if (wxmessageinfo != null)
                            {
                                // Example text: "目标【Q3 goal】已全部审批通过".
                                wxmessageinfo.messagecontent = string.Format("目标【{0}】已全部审批通过",
                                info.Subject);
                                wxmessageinfo.Title = "目标审批结果";
                                wxmessageinfo.toUser = lstCanNoCheck;
                                msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                                // The return and the break end the method alike.
                                return;
                            }
                        }
                    }
                    #endregion
                    break;
                case "No"://否决
                    #region 否决之后
                    // The creator is told of the rejection first.
                    lstCanNoCheck.Clear();
                    lstCanNoCheck.Add(info.CreatorTypeID);
                    // Per-step rejection result; errors are kept.
                    msgResult.Errors.AddRange(MessageManager.Instance.SendAuditResultMsg(this.CurrentUserInfo, im,
                        lstCanNoCheck, CrmBizObjectType.MyTask,
                        info.Subject, fe.Opinion, false, fe.Remark).Errors);
                    if (wxmessageinfo != null)
                    {
                        // Example text: "Mgr01已否决目标【Q3 goal】".
                        wxmessageinfo.messagecontent = string.Format("{0}已否决目标【{1}】",
                        this.CurrentUserInfo.Name, info.Subject);
                        wxmessageinfo.Title = "目标审批结果";
                        wxmessageinfo.toUser = lstCanNoCheck;
                        msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                    }
                    // The participant list is rebuilt for the second notice.
                    lstCanNoCheck.Clear();
                    // Participant ids for the task, minus the current user.
                    foreach (string str in
                        new FlowCoEmployeeManager(CrmBizObjectType.MyTask,
                            this.CurrentUserInfo).GetAllCoEmployeeExSelf(info.TypeID))
                    {
                        if (this.CurrentUserInfo.TypeID != str)
                        {
                            lstCanNoCheck.Add(str);
                        }
                    }
                    // The second notice is skipped if nobody remains.
                    if (lstCanNoCheck != null && lstCanNoCheck.Count > 0)
                    {
                        // Participants get the same rejection result.
                        msgResult.Errors.AddRange(MessageManager.Instance.SendAuditResultMsg(this.CurrentUserInfo, im,
                        lstCanNoCheck, CrmBizObjectType.MyTask,
                        info.Subject, fe.Opinion, false, fe.Remark).Errors);
                        if (wxmessageinfo != null)
                        {
                            wxmessageinfo.messagecontent = string.Format("{0}已否决目标【{1}】",
                            this.CurrentUserInfo.Name, info.Subject);
                            wxmessageinfo.Title = "目标审批结果";
                            wxmessageinfo.toUser = lstCanNoCheck;
                            msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                            // Ends after the participant WeChat notice.
                            return;
                        }
                    }
                    #endregion
                    break;
                case "Null"://带批注
                    #region 带批注

                    // Annotations need a remark with visible text.
                    if (!string.IsNullOrWhiteSpace(fe.Remark))
                    {
                        lstCanNoCheck.Clear();
                        // Participant ids are added here without a current-user filter.
                        foreach (string str in
                        new FlowCoEmployeeManager(CrmBizObjectType.MyTask,
                            this.CurrentUserInfo).GetAllCoEmployeeExSelf(info.TypeID))
                        {
                            lstCanNoCheck.Add(str);
                        }
                        // The creator is appended after the participants.
                        lstCanNoCheck.Add(info.CreatorTypeID);
                        // Sends the annotation with the "Null" opinion.
                        msgResult.Errors.AddRange(MessageManager.Instance.SendAuditResultMsg(this.CurrentUserInfo, im,
                            lstCanNoCheck, CrmBizObjectType.MyTask,
                            info.Subject, fe.Opinion, false, fe.Remark).Errors);
                        if (wxmessageinfo != null)
                        {
                            // The remark text is included in the WeChat content.
                            wxmessageinfo.messagecontent = string.Format("{0}为目标【{1}】写了以下审批批注：{2}",
                            this.CurrentUserInfo.Name, info.Subject, fe.Remark);
                            wxmessageinfo.Title = "目标审批结果";
                            wxmessageinfo.toUser = lstCanNoCheck;
                            msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                            return;
                        }
                    }
                    #endregion
                    break;
                case "Cancel"://忽略
                    #region 忽略

                    // The creator is told of the ignore.
                    lstCanNoCheck.Clear();
                    lstCanNoCheck.Add(info.CreatorTypeID);
                    // Sends the ignore result with the remark.
                    msgResult.Errors.AddRange(MessageManager.Instance.SendAuditResultMsg(this.CurrentUserInfo, im,
                        lstCanNoCheck, CrmBizObjectType.MyTask,
                        info.Subject, fe.Opinion, false, fe.Remark).Errors);
                    if (wxmessageinfo != null)
                    {
                        // Appends only the prefix phrase when a remark exists.
                        wxmessageinfo.messagecontent = string.Format("{0}为目标【{1}】的审批意见是【忽略】{2}",
                        this.CurrentUserInfo.Name, info.Subject, !string.IsNullOrWhiteSpace(fe.Remark) ? "批注如下：" : "");
                        wxmessageinfo.Title = "目标审批结果";
                        wxmessageinfo.toUser = lstCanNoCheck;
                        msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                    }

                    //检查签收类型 是否是最后一个需要审批的员工
                    if (info.CheckStatus == CheckStateType.CheckPass)
                    {
                        // Approvers are loaded fresh.
                        List<FlowCoEmployeeInfo> lstCheck =
                            new FlowCoEmployeeManager(CrmBizObjectType.MyTask,
                            this.CurrentUserInfo).GetList(fe.CoObjectID, FlowCoEmployeeType.Check);

                        // The list is rebuilt for the all-approved notice.
                        lstCanNoCheck.Clear();
                        // A null or empty approver list means no notice.
                        if (lstCheck != null && lstCheck.Count > 0)
                        {
                            // Every approver except the current user is added.
                            foreach (FlowCoEmployeeInfo temp in lstCheck)
                            {
                                if (this.CurrentUserInfo.TypeID != temp.EmployeeTypeID)
                                {
                                    lstCanNoCheck.Add(temp.EmployeeTypeID);
                                }
                            }
                        }

                        // Nothing is sent when no other approver exists.
                        if (lstCanNoCheck != null && lstCanNoCheck.Count > 0)
                        {
                            // The admin sender applies to this notice.
                            im.SenderName = "管理员";
                            im.SenderTypeID = ConstDefined.AdminTypeID;
                            // All-approved result with the final flag set to true.
                            msgResult.Errors.AddRange(MessageManager.Instance.SendAuditResultMsg(this.CurrentUserInfo, im,
                                lstCanNoCheck, CrmBizObjectType.MyTask,
                                info.Subject, "yes", true, fe.Remark).Errors);
                            if (wxmessageinfo != null)
                            {
                                // The same all-approved wording as in the approval branch.
                                wxmessageinfo.messagecontent = string.Format("目标【{0}】已全部审批通过",
                                info.Subject);
                                wxmessageinfo.Title = "目标审批结果";
                                wxmessageinfo.toUser = lstCanNoCheck;
                                msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                            }
                        }
                    }
                    #endregion
                    break;
            }
        }

        /// <summary>
        /// 我的任务签收审批之后发送消息
        /// </summary>
        /// <param name="fe">当前实体对象</param>
        /// <param name="msgResult">消息发送结果</param>
        /// <param name="wxmessageinfo">待办消息内容实体</param>
        public void MyTaskSignSend(FlowCoEmployeeInfo fe, ref CrmMsgSendResult msgResult, CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            // The manager is kept in a variable, though only GetMyTask is called on it here.
            ZalvoLio.BLL.MyTaskManager manager = new ZalvoLio.BLL.MyTaskManager();
            // Loads the task for its creator and subject.
            MyTaskDetailInfo info = manager.GetMyTask(fe.CoObjectID);
            // No messages are sent for a missing task.
            if (fe == null || info == null)
            {
                return;
            }
            // Builds the task sign-result message.
            CrmImMessageInfo im = new CrmImMessageInfo()
            {
                MsgType = MessageType.Remind,
                SenderName = this.CurrentUserInfo.Name,
                SenderTypeID = this.CurrentUserInfo.TypeID,
                BeginSendTime = DateTime.Now,
                IsRead = false,
                SourceType = MessageSourceType.MyTask,
                SourceTypeID = fe.CoObjectID
            };
            // Only the creator is ever added here.
            List<string> lstCanNoCheck = new List<string>();
            // Three sign opinions are handled.
            switch (fe.Opinion)
            {
                case "Yes"://签收
                    #region 签收

                    // The creator is told the task was signed.
                    lstCanNoCheck.Add(info.CreatorTypeID);
                    // Per-step sign result; errors are kept.
                    msgResult.Errors.AddRange(MessageManager.Instance.SendSignResultMsg(this.CurrentUserInfo, im,
                        lstCanNoCheck, CrmBizObjectType.MyTask,
                        info.Subject, fe.Opinion, false, fe.Remark).Errors);
                    if (wxmessageinfo != null)
                    {
                        // Example text: "Clerk01已签收目标【Q3 goal】".
                        wxmessageinfo.messagecontent = string.Format("{0}已签收目标【{1}】",
                        this.CurrentUserInfo.Name, info.Subject);
                        wxmessageinfo.Title = "目标签收结果";
                        wxmessageinfo.toUser = lstCanNoCheck;
                        msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                        // The return has the same effect as the break.
                        return;
                    }
                    #endregion
                    break;
                case "Null"://带批注
                    #region 带批注
                    // Sign annotations need a remark with visible text.
                    if (!string.IsNullOrWhiteSpace(fe.Remark))
                    {
                        lstCanNoCheck.Add(info.CreatorTypeID);
                        // The creator receives the remark as a sign result.
                        msgResult.Errors.AddRange(MessageManager.Instance.SendSignResultMsg(this.CurrentUserInfo, im,
                            lstCanNoCheck, CrmBizObjectType.MyTask,
                            info.Subject, fe.Opinion, false, fe.Remark).Errors);
                        if (wxmessageinfo != null)
                        {
                            // The remark text appears in the WeChat content.
                            wxmessageinfo.messagecontent = string.Format("{0}为目标【{1}】写了以下签收批注：{2}",
                            this.CurrentUserInfo.Name, info.Subject, fe.Remark);
                            wxmessageinfo.Title = "目标签收结果";
                            wxmessageinfo.toUser = lstCanNoCheck;
                            msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                            return;
                        }
                    }
                    #endregion
                    break;
                case "Cancel"://忽略
                    #region 忽略
                    // The ignored sign-off goes to the creator.
                    lstCanNoCheck.Add(info.CreatorTypeID);
                    // Sign result with the "Cancel" opinion.
                    msgResult.Errors.AddRange(MessageManager.Instance.SendSignResultMsg(this.CurrentUserInfo, im,
                        lstCanNoCheck, CrmBizObjectType.MyTask,
                        info.Subject, fe.Opinion, false, fe.Remark).Errors);
                    if (wxmessageinfo != null)
                    {
                        // Appends only the prefix phrase when a remark exists.
                        wxmessageinfo.messagecontent = string.Format("{0}对目标【{1}】的签收意见是【忽略】{2}",
                        this.CurrentUserInfo.Name, info.Subject, !string.IsNullOrWhiteSpace(fe.Remark) ? "批注如下：" : "");
                        wxmessageinfo.Title = "目标签收结果";
                        wxmessageinfo.toUser = lstCanNoCheck;
                        msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                    }
                    #endregion
                    break;
            }

        }

        /// <summary>
        /// 预算参与人审批之后发送消息
        /// </summary>
        /// <param name="fe">当前实体对象</param>
        public void BudgetCheckSend(FlowCoEmployeeInfo fe)
        {
            // Budgets are loaded through a BudgetManager bound to the current user. This method
            // takes no result or WeChat argument, so every send is in-app only and its errors are
            // not returned.
            BudgetInfo info =
            new BudgetManager(this.CurrentUserInfo).GetBudgetDetail(fe.CoObjectID);
            // A missing budget ends the method silently.
            if (fe == null || info == null)
            {
                return;
            }
            // Builds the budget message under the BudgetAudit source.
            CrmImMessageInfo im = new CrmImMessageInfo()
            {
                MsgType = MessageType.Remind,
                SenderName = this.CurrentUserInfo.Name,
                SenderTypeID = this.CurrentUserInfo.TypeID,
                BeginSendTime = DateTime.Now,
                IsRead = false,
                SourceType = MessageSourceType.BudgetAudit,
                SourceTypeID = fe.CoObjectID
            };
            // The scratch list is reused for each recipient group.
            List<string> lstCanNoCheck = new List<string>();
            // Four opinion strings are handled; others send nothing.
            switch (fe.Opinion)
            {
                case "Yes"://同意
                    #region 同意之后
                    //发送给申请人
                    lstCanNoCheck.Clear();
                    // The creator receives the per-step approval result.
                    lstCanNoCheck.Add(info.CreatorTypeID);
                    // Sent with the false flag and the remark.
                    MessageManager.Instance.SendAuditResultMsg(this.CurrentUserInfo, im,
                        lstCanNoCheck, CrmBizObjectType.Budget,
                        info.Subject, fe.Opinion, false, fe.Remark);

                    //检查签收类型 是否是最后一个需要审批的员工
                    if (info.CheckState == CheckStateType.CheckPass)
                    {
                        // On full approval the creator is the only recipient, so the creator gets
                        // two messages for this step: the per-step result and the all-approved
                        // result.
                        lstCanNoCheck.Clear();
                        lstCanNoCheck.Add(info.CreatorTypeID);
                        // The admin sender applies to the all-approved notice only.
                        im.SenderName = "管理员";
                        im.SenderTypeID = ConstDefined.AdminTypeID;
                        // All-approved result with the final flag set to true.
                        MessageManager.Instance.SendAuditResultMsg(this.CurrentUserInfo, im,
                            lstCanNoCheck, CrmBizObjectType.Budget,
                            info.Subject, fe.Opinion, true, fe.Remark);
                    }
                    #endregion
                    break;
                case "No"://否决
                    #region 否决之后
                    //发送给申请人
                    lstCanNoCheck.Clear();
                    // The creator is told of the rejection.
                    lstCanNoCheck.Add(info.CreatorTypeID);
                    // Per-step rejection result for the creator.
                    MessageManager.Instance.SendAuditResultMsg(this.CurrentUserInfo, im,
                            lstCanNoCheck, CrmBizObjectType.Budget,
                            info.Subject, fe.Opinion, false, fe.Remark);
                    // The creator is removed before the participants are collected.
                    lstCanNoCheck.Clear();

                    //将消息发送给相关人
                    lstCanNoCheck.AddRange(from s in
                                               new FlowCoEmployeeManager(CrmBizObjectType.Budget,
                                                   this.CurrentUserInfo).GetAllCoEmployeeExSelf(info.TypeID)
                                           where this.CurrentUserInfo.TypeID != s
                                           select s);
                    // The second notice is sent only if some participant remains.
                    if (lstCanNoCheck.Count > 0)
                    {
                        // Participants get the same rejection result.
                        MessageManager.Instance.SendAuditResultMsg(this.CurrentUserInfo, im,
                        lstCanNoCheck, CrmBizObjectType.Budget,
                        info.Subject, fe.Opinion, false, fe.Remark);
                    }
                    #endregion
                    break;
                case "Null"://带批注
                    #region 带批注
                    //发送给申请人
                    if (!string.IsNullOrWhiteSpace(fe.Remark))
                    {
                        // Starts a fresh list for the annotation recipients.
                        lstCanNoCheck.Clear();
                        // Other participants, excluding the current user.
                        lstCanNoCheck.AddRange(from s in
                                                   new FlowCoEmployeeManager(CrmBizObjectType.Budget,
                                                       this.CurrentUserInfo).GetAllCoEmployeeExSelf(info.TypeID)
                                               where this.CurrentUserInfo.TypeID != s
                                               select s);
                        // The creator is appended after them.
                        lstCanNoCheck.Add(info.CreatorTypeID);

                        // Sends the annotation with the "Null" opinion.
                        MessageManager.Instance.SendAuditResultMsg(this.CurrentUserInfo, im,
                            lstCanNoCheck, CrmBizObjectType.Budget,
                            info.Subject, fe.Opinion, false, fe.Remark);
                    }
                    #endregion
                    break;
                case "Cancel"://忽略
                    #region 忽略

                    // The creator hears about the ignore.
                    lstCanNoCheck.Clear();
                    lstCanNoCheck.Add(info.CreatorTypeID);
                    // Sends the ignore result with the remark.
                    MessageManager.Instance.SendAuditResultMsg(this.CurrentUserInfo, im,
                        lstCanNoCheck, CrmBizObjectType.Budget,
                        info.Subject, fe.Opinion, false, fe.Remark);
                    //检查签收类型 是否是最后一个需要审批的员工
                    if (info.CheckState == CheckStateType.CheckPass)
                    {
                        // Only the creator receives the all-approved notice.
                        lstCanNoCheck.Clear();
                        lstCanNoCheck.Add(info.CreatorTypeID);
                        // The admin sender applies to this notice.
                        im.SenderName = "管理员";
                        im.SenderTypeID = ConstDefined.AdminTypeID;
                        // All-approved result with the final flag set to true.
                        MessageManager.Instance.SendAuditResultMsg(this.CurrentUserInfo, im,
                            lstCanNoCheck, CrmBizObjectType.Budget,
                            info.Subject, "yes", true, fe.Remark);
                    }
                    #endregion
                    break;
            }
        }

        /// <summary>
        /// 预算参与人签收审批操作之后处理
        /// </summary>
        /// <param name="fe">当前实体对象</param>
        public void BudgetSignSend(FlowCoEmployeeInfo fe)
        {
            // Loads the budget for its creator and subject; in-app only, with no result returned.
            BudgetInfo info =
            new BudgetManager(this.CurrentUserInfo).GetBudgetDetail(fe.CoObjectID);
            // Nothing is sent for a missing budget.
            if (fe == null || info == null)
            {
                return;
            }
            // Builds the budget sign-result message.
            CrmImMessageInfo im = new CrmImMessageInfo()
            {
                MsgType = MessageType.Remind,
                SenderName = this.CurrentUserInfo.Name,
                SenderTypeID = this.CurrentUserInfo.TypeID,
                BeginSendTime = DateTime.Now,
                IsRead = false,
                SourceType = MessageSourceType.BudgetAudit,
                SourceTypeID = fe.CoObjectID
            };
            // Only the creator is added in this method.
            List<string> lstCanNoCheck = new List<string>();
            // Three sign opinions are handled.
            switch (fe.Opinion)
            {
                case "Yes"://签收
                    #region 签收
                    // The creator is told the budget was signed.
                    lstCanNoCheck.Add(info.CreatorTypeID);
                    // Per-step sign result with the false flag.
                    MessageManager.Instance.SendSignResultMsg(this.CurrentUserInfo, im,
                        lstCanNoCheck, CrmBizObjectType.Budget,
                        info.Subject, fe.Opinion, false, fe.Remark);
                    #endregion
                    break;
                case "Null"://带批注
                    #region 带批注
                    // Sign annotations need a remark with visible text.
                    if (!string.IsNullOrWhiteSpace(fe.Remark))
                    {
                        lstCanNoCheck.Add(info.CreatorTypeID);
                        // The creator receives the remark.
                        MessageManager.Instance.SendSignResultMsg(this.CurrentUserInfo, im,
                            lstCanNoCheck, CrmBizObjectType.Budget,
                            info.Subject, fe.Opinion, false, fe.Remark);
                        // The return has the same effect as the break.
                        return;
                    }
                    #endregion
                    break;
                case "Cancel"://忽略
                    #region 忽略
                    // The ignored sign-off goes to the creator.
                    lstCanNoCheck.Add(info.CreatorTypeID);
                    // Sign result with the "Cancel" opinion.
                    MessageManager.Instance.SendSignResultMsg(this.CurrentUserInfo, im,
                        lstCanNoCheck, CrmBizObjectType.Budget,
                        info.Subject, fe.Opinion, false, fe.Remark);
                    #endregion
                    break;
            }
        }

        /// <summary>
        /// 调整预算参与人审批之后发送消息
        /// </summary>
        /// <param name="fe">当前实体对象</param>
        public void BudgetAdjustCheckSend(FlowCoEmployeeInfo fe)
        {
            // Budget adjustments are loaded with GetBudgetAdjustDetail, not GetBudgetDetail, and
            // their messages use the adjustment source and object type.
            BudgetInfo info =
            new BudgetManager(this.CurrentUserInfo).GetBudgetAdjustDetail(fe.CoObjectID);
            // A missing adjustment ends the method silently.
            if (fe == null || info == null)
            {
                return;
            }
            // Builds the message under BudgetAdjustAudit.
            CrmImMessageInfo im = new CrmImMessageInfo()
            {
                MsgType = MessageType.Remind,
                SenderName = this.CurrentUserInfo.Name,
                SenderTypeID = this.CurrentUserInfo.TypeID,
                BeginSendTime = DateTime.Now,
                IsRead = false,
                SourceType = MessageSourceType.BudgetAdjustAudit,
                SourceTypeID = fe.CoObjectID
            };
            // The scratch list is reused across recipient groups.
            List<string> lstCanNoCheck = new List<string>();
            // Four opinion strings are handled.
            switch (fe.Opinion)
            {
                case "Yes"://同意
                    #region 同意之后
                    //发送给申请人
                    lstCanNoCheck.Clear();
                    // The creator receives the per-step result.
                    lstCanNoCheck.Add(info.CreatorTypeID);
                    // Sent with the false flag.
                    MessageManager.Instance.SendAuditResultMsg(this.CurrentUserInfo, im,
                        lstCanNoCheck, CrmBizObjectType.BudgetAdjust,
                        info.Subject, fe.Opinion, false, fe.Remark);

                    //检查签收类型 是否是最后一个需要审批的员工
                    if (info.CheckState == CheckStateType.CheckPass)
                    {
                        // On full approval only the creator is notified again.
                        lstCanNoCheck.Clear();
                        lstCanNoCheck.Add(info.CreatorTypeID);
                        // The admin sender applies to the all-approved notice.
                        im.SenderName = "管理员";
                        im.SenderTypeID = ConstDefined.AdminTypeID;
                        // All-approved result with the final flag set to true.
                        MessageManager.Instance.SendAuditResultMsg(this.CurrentUserInfo, im,
                            lstCanNoCheck, CrmBizObjectType.BudgetAdjust,
                            info.Subject, fe.Opinion, true, fe.Remark);
                    }
                    #endregion
                    break;
                case "No"://否决
                    #region 否决之后
                    //发送给申请人
                    lstCanNoCheck.Clear();
                    // The creator is told of the rejection first.
                    lstCanNoCheck.Add(info.CreatorTypeID);
                    // Per-step rejection result.
                    MessageManager.Instance.SendAuditResultMsg(this.CurrentUserInfo, im,
                            lstCanNoCheck, CrmBizObjectType.BudgetAdjust,
                            info.Subject, fe.Opinion, false, fe.Remark);
                    // The list is emptied before the participants are collected.
                    lstCanNoCheck.Clear();

                    //将消息发送给相关人
                    lstCanNoCheck.AddRange(from s in
                                               new FlowCoEmployeeManager(CrmBizObjectType.BudgetAdjust,
                                                   this.CurrentUserInfo).GetAllCoEmployeeExSelf(info.TypeID)
                                           where this.CurrentUserInfo.TypeID != s
                                           select s);
                    // The second notice is skipped when the list is empty.
                    if (lstCanNoCheck.Count > 0)
                    {
                        // Participants get the same rejection result.
                        MessageManager.Instance.SendAuditResultMsg(this.CurrentUserInfo, im,
                        lstCanNoCheck, CrmBizObjectType.BudgetAdjust,
                        info.Subject, fe.Opinion, false, fe.Remark);
                    }
                    #endregion
                    break;
                case "Null"://带批注
                    #region 带批注
                    //发送给申请人
                    if (!string.IsNullOrWhiteSpace(fe.Remark))
                    {
                        // A fresh list for the annotation recipients.
                        lstCanNoCheck.Clear();
                        // Other participants, excluding the current user.
                        lstCanNoCheck.AddRange(from s in
                                                   new FlowCoEmployeeManager(CrmBizObjectType.BudgetAdjust,
                                                       this.CurrentUserInfo).GetAllCoEmployeeExSelf(info.TypeID)
                                               where this.CurrentUserInfo.TypeID != s
                                               select s);
                        // The creator is appended after them.
                        lstCanNoCheck.Add(info.CreatorTypeID);

                        // Sends the annotation with the "Null" opinion.
                        MessageManager.Instance.SendAuditResultMsg(this.CurrentUserInfo, im,
                            lstCanNoCheck, CrmBizObjectType.BudgetAdjust,
                            info.Subject, fe.Opinion, false, fe.Remark);
                    }
                    #endregion
                    break;
                case "Cancel"://忽略
                    #region 忽略

                    // The creator hears about the ignore.
                    lstCanNoCheck.Clear();
                    lstCanNoCheck.Add(info.CreatorTypeID);
                    // Sends the ignore result.
                    MessageManager.Instance.SendAuditResultMsg(this.CurrentUserInfo, im,
                        lstCanNoCheck, CrmBizObjectType.BudgetAdjust,
                        info.Subject, fe.Opinion, false, fe.Remark);
                    //检查签收类型 是否是最后一个需要审批的员工
                    if (info.CheckState == CheckStateType.CheckPass)
                    {
                        // Only the creator receives the all-approved notice after an ignore.
                        lstCanNoCheck.Clear();
                        lstCanNoCheck.Add(info.CreatorTypeID);
                        // The admin sender applies to this notice.
                        im.SenderName = "管理员";
                        im.SenderTypeID = ConstDefined.AdminTypeID;
                        // All-approved result with the final flag set to true.
                        MessageManager.Instance.SendAuditResultMsg(this.CurrentUserInfo, im,
                            lstCanNoCheck, CrmBizObjectType.BudgetAdjust,
                            info.Subject, "yes", true, fe.Remark);
                    }
                    #endregion
                    break;
            }
        }

        /// <summary>
        /// 调整预算参与人签收审批操作之后处理
        /// </summary>
        /// <param name="fe">当前实体对象</param>
        public void BudgetAdjustSignSend(FlowCoEmployeeInfo fe)
        {
            // Loads the adjustment for its creator and subject.
            BudgetInfo info =
            new BudgetManager(this.CurrentUserInfo).GetBudgetAdjustDetail(fe.CoObjectID);
            // Nothing is sent for a missing adjustment.
            if (fe == null || info == null)
            {
                return;
            }
            // Builds the adjustment sign-result message.
            CrmImMessageInfo im = new CrmImMessageInfo()
            {
                MsgType = MessageType.Remind,
                SenderName = this.CurrentUserInfo.Name,
                SenderTypeID = this.CurrentUserInfo.TypeID,
                BeginSendTime = DateTime.Now,
                IsRead = false,
                SourceType = MessageSourceType.BudgetAdjustAudit,
                SourceTypeID = fe.CoObjectID
            };
            // Only the creator is ever added.
            List<string> lstCanNoCheck = new List<string>();
            // Three sign opinions are handled.
            switch (fe.Opinion)
            {
                case "Yes"://签收
                    #region 签收
                    // The creator is told the adjustment was signed.
                    lstCanNoCheck.Add(info.CreatorTypeID);
                    // Per-step sign result.
                    MessageManager.Instance.SendSignResultMsg(this.CurrentUserInfo, im,
                        lstCanNoCheck, CrmBizObjectType.BudgetAdjust,
                        info.Subject, fe.Opinion, false, fe.Remark);
                    #endregion
                    break;
                case "Null"://带批注
                    #region 带批注
                    // Sign annotations need a remark with visible text.
                    if (!string.IsNullOrWhiteSpace(fe.Remark))
                    {
                        lstCanNoCheck.Add(info.CreatorTypeID);
                        // The creator receives the remark.
                        MessageManager.Instance.SendSignResultMsg(this.CurrentUserInfo, im,
                            lstCanNoCheck, CrmBizObjectType.BudgetAdjust,
                            info.Subject, fe.Opinion, false, fe.Remark);
                        // The return has the same effect as the break.
                        return;
                    }
                    #endregion
                    break;
                case "Cancel"://忽略
                    #region 忽略
                    // The ignored sign-off goes to the creator.
                    lstCanNoCheck.Add(info.CreatorTypeID);
                    // Sign result with the "Cancel" opinion.
                    MessageManager.Instance.SendSignResultMsg(this.CurrentUserInfo, im,
                        lstCanNoCheck, CrmBizObjectType.BudgetAdjust,
                        info.Subject, fe.Opinion, false, fe.Remark);
                    #endregion
                    break;
            }
        }
        #endregion

        /// <summary>
        /// 报表申报消息处理
        /// </summary>
        /// <param name="Sign"></param>
        /// <param name="NodeId"></param>
        /// <param name="CoTypeID"></param>
        /// <param name="strRemark"></param>
        /// <param name="style"></param>
        /// <param name="FlowID"></param>
        /// <param name="employeeId"></param>
        public void WorkFlowSignSendMsg(string Sign, int NodeId, string CoTypeID, string strRemark, string style, int FlowID, int employeeId)
        {
            // Loads the workflow instance by CoTypeID. Its subject, creator name, creation date
            // and creator id fill every message below.
            WorkFlowInstanceInfo workFlowInstance = new WorkFlowManager(this.CurrentUserInfo).GetWorkFlowInstanceByTypeId(CoTypeID);

            // bjList holds the recipients of each message in turn and is cleared and refilled
            // between them.
            List<string> bjList = new List<string>();
            // sMsg carries the plain text passed to SendWithoutException alongside the linked
            // content.
            string sMsg = "";
            // Unlike the other messages in this class, this one also sets Subject from the
            // workflow instance.
            CrmImMessageInfo im = new CrmImMessageInfo()
            {
                MsgType = MessageType.Remind,
                SenderName = this.CurrentUserInfo.Name,
                SenderTypeID = this.CurrentUserInfo.TypeID,
                BeginSendTime = DateTime.Now,
                IsRead = false,
                SourceType = MessageSourceType.WorkFlow,
                SourceTypeID = CoTypeID,
                Subject = workFlowInstance.Subject
            };
            // Only Sign values "4", "8" and "1" send anything; any other value leaves the method
            // without a message.
            if (Sign == "4" || Sign == "8")
            {
                // Reads the users assigned to the given node for this instance, filtered by style.
                WorkFlowManageDAL _workFlowManageDAL = new WorkFlowManageDAL();
                // SelectWFProcessUser takes the instance id, the style and the node id; its rows
                // supply the next recipients.
                DataTable WFProcessUser = _workFlowManageDAL.SelectWFProcessUser(CoTypeID, style, NodeId);
                // Each row's EmployeeTypeID other than the current user's becomes a recipient.
                foreach (DataRow row in WFProcessUser.Rows)
                {
                    if (this.CurrentUserInfo.TypeID != row["EmployeeTypeID"].ToString())
                    {
                        bjList.Add(row["EmployeeTypeID"].ToString());
                    }
                }
                // The next-step request goes out only when at least one other user is assigned.
                if (bjList.Count > 0)
                {
                    //发送审批消息
                    if (style == "Writor")
                    {
                        // With style "Writor" the recipients are asked to fill in the report.
                        // CreateDate is formatted by string.Format with the current culture's
                        // default format.
                        sMsg = string.Format("请填写报表申报：【报表主题】{0}【申报人】{1}【申报日期】{2}",
                            workFlowInstance.Subject, workFlowInstance.CreatorName, workFlowInstance.CreateDate);
                    }
                    else
                    {
                        // For non-writer styles, pending WorkFlow messages for this instance
                        // are removed before the new approval request goes out. Moving this after
                        // the send would also remove the request just sent.
                        MessageManager.Instance.Remove(MessageSourceType.WorkFlow, CoTypeID, 0);
                        // Other styles ask the recipients to review the report, using the same
                        // three fields.
                        sMsg = string.Format("请批示报表申报:【报表主题】{0}【申报人】{1}【申报日期】{2}",
                            workFlowInstance.Subject, workFlowInstance.CreatorName, workFlowInstance.CreateDate);
                    }

                    // Both branches above assign non-empty text, so this check passes whenever it
                    // is reached.
                    if (!string.IsNullOrEmpty(sMsg))
                    {
                        // Content is the text followed by a link marker. For example, CoTypeID
                        // "WF001" gives sMsg + "『[RESLINK:查看详情|WF001|17]』".
                        im.Content = sMsg + "『[RESLINK:" +

                            "查看详情" + "|" + CoTypeID + "|" +
                            17 + "]』";
                        // The request goes to everyone in bjList. The two booleans are true and
                        // false here, against false and false in the creator notices below.
                        MessageManager.Instance.SendWithoutException(this.CurrentUserInfo, im,
                           sMsg, bjList, true, false);
                    }
                }
                //处理流程消息
                if (style != "Writor")
                {
                    // For Sign "8" outside the writer style, the instance's workflow messages are
                    // removed here only when no new request was sent above; otherwise they were
                    // already removed before it.
                    if (Sign == "8" && bjList.Count == 0)
                    {
                        MessageManager.Instance.Remove(MessageSourceType.WorkFlow, CoTypeID, 0);
                    }
                }

                // For both Sign "4" and "8", the creator is then told the report was approved,
                // with the remark first and the report details after. A null strRemark
                // concatenates as an empty string.
                sMsg = "已同意报表申报，批注如下：" + strRemark +
                    "－－该申报的基本信息如下－－" + "【报表主题】" + workFlowInstance.Subject +
                                    "【申报人】" + workFlowInstance.CreatorName +
                                    "【申报日期】" + workFlowInstance.CreateDate;
                // The link marker is rebuilt around the new text, as in the request above.
                im.Content = sMsg + "『[RESLINK:" +

                        "查看详情" + "|" + CoTypeID + "|" +
                        17 + "]』";
                // The recipients of the request are replaced by the creator alone.
                bjList.Clear();
                bjList.Add(workFlowInstance.CreatorTypeID);
                // Sends the approval notice to the creator with both booleans false.
                MessageManager.Instance.SendWithoutException(this.CurrentUserInfo, im,
                    sMsg, bjList, false, false);
            }
            else if (Sign == "1")  //撤销
            {
                // The revoke text puts the remark straight after "批注如下" with no separator,
                // followed by the report details.
                sMsg = "已撤销本报表申报，批注如下" + strRemark +
                    "－－该申报的基本信息如下－－" + "【报表主题】" + workFlowInstance.Subject +
                                    "【申报人】" + workFlowInstance.CreatorName +
                                    "【申报日期】" + workFlowInstance.CreateDate;
                // The same link marker is attached to the revoke text.
                im.Content = sMsg + "『[RESLINK:" +

                        "查看详情" + "|" + CoTypeID + "|" +
                        17 + "]』";
                // Only the creator is told of the revocation.
                bjList.Clear();
                bjList.Add(workFlowInstance.CreatorTypeID);
                // Sends the revoke notice with both booleans false.
                MessageManager.Instance.SendWithoutException(this.CurrentUserInfo, im,
                    sMsg, bjList, false, false);
            }
        }

        /// <summary>
        /// 修改活动发送消息
        /// </summary>
        /// <param name="lst"></param>
        /// <param name="info"></param>
        /// <param name="msgResult"></param>
        /// <param name="wxmessageinfo">待办消息内容实体</param>
        public void ModifyActivitySend(List<string> lst, ActivityDetail info, ref CrmMsgSendResult msgResult, CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            // The activity modify notice links back to the activity by its TypeID.
            CrmImMessageInfo im = new CrmImMessageInfo()
            {
                MsgType = MessageType.Remind,
                SenderName = this.CurrentUserInfo.Name,
                SenderTypeID =this.CurrentUserInfo.TypeID,
                BeginSendTime = DateTime.Now,
                IsRead = false,
                SourceType = MessageSourceType.Activity,
                SourceTypeID =info.TypeID,
            };

            // Nothing is sent for a missing activity or an empty recipient list.
            if (info != null && lst != null && lst.Count > 0)
            {
                // SendModifyMsg posts one modify notice per id in lst, and its errors are kept.
                msgResult.Errors.AddRange(MessageManager.Instance.SendModifyMsg(this.CurrentUserInfo, im,
                    lst, CrmBizObjectType.Activity, info.Subject).Errors);
                if (wxmessageinfo != null)
                {
                    // Example text: "Sales01修改了活动【Client visit】".
                    wxmessageinfo.messagecontent = string.Format("{0}修改了活动【{1}】", this.CurrentUserInfo.Name, info.Subject);
                    wxmessageinfo.Title = "活动修改";
                    wxmessageinfo.toUser = lst;
                    // The WeChat notice reuses the caller's list as its recipient list.
                    CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo);
                }
            }
        }
        /// <summary>
        /// 修改费用发送消息
        /// </summary>
        /// <param name="lst"></param>
        /// <param name="info"></param>
        /// <param name="msgResult"></param>
        /// <param name="wxmessageinfo">待办消息内容实体</param>
        public void ModifyFeeSend(List<string> lst, FeeDetail info, ref CrmMsgSendResult msgResult, CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            // The fee modify notice links to the fee by its TypeID.
            CrmImMessageInfo im = new CrmImMessageInfo()
            {
                MsgType = MessageType.Remind,
                SenderName = this.CurrentUserInfo.Name,
                SenderTypeID =this.CurrentUserInfo.TypeID,
                BeginSendTime = DateTime.Now,
                IsRead = false,
                SourceType = MessageSourceType.Fee,
                SourceTypeID =info.TypeID,
            };

            // Requires a fee and at least one recipient.
            if (info != null && lst != null && lst.Count > 0)
            {
                // Posts the modify notice for the fee to each id in lst.
                msgResult.Errors.AddRange(MessageManager.Instance.SendModifyMsg(this.CurrentUserInfo, im,
                    lst, CrmBizObjectType.Fee, info.Subject).Errors);
                if (wxmessageinfo != null)
                {
                    // Example text: "Sales01修改了费用【Travel May】".
                    wxmessageinfo.messagecontent = string.Format("{0}修改了费用【{1}】", this.CurrentUserInfo.Name, info.Subject);
                    wxmessageinfo.Title = "费用修改";
                    wxmessageinfo.toUser = lst;
                    // The WeChat recipients are the caller's list.
                    CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo);
                }
            }
        }
        /// <summary>
        /// 修改工作流发送消息
        /// </summary>
        /// <param name="lst"></param>
        /// <param name="info"></param>
        /// <param name="msgResult"></param>
        /// <param name="wxmessageinfo">待办消息内容实体</param>
        public void ModifyWorkFlowSend(List<string> lst, WorkFlowInstanceInfo info, ref CrmMsgSendResult msgResult, CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            // Workflow modify notices use the WF_WorkFlowInstance object type and the WorkFlow
            // source.
            CrmImMessageInfo im = new CrmImMessageInfo()
            {
                MsgType = MessageType.Remind,
                SenderName = this.CurrentUserInfo.Name,
                SenderTypeID = this.CurrentUserInfo.TypeID,
                BeginSendTime = DateTime.Now,
                IsRead = false,
                SourceType = MessageSourceType.WorkFlow,
                SourceTypeID = info.TypeID,
            };

            // Nothing is sent for a missing instance or an empty list.
            if (info != null && lst != null && lst.Count > 0)
            {
                // Posts the modify notice to each id in lst and keeps its errors.
                msgResult.Errors.AddRange(MessageManager.Instance.SendModifyMsg(this.CurrentUserInfo, im,
                    lst, CrmBizObjectType.WF_WorkFlowInstance, info.Subject).Errors);
                if (wxmessageinfo != null)
                {
                    // Example text: "Sales01修改了工作流【Month report】".
                    wxmessageinfo.messagecontent = string.Format("{0}修改了工作流【{1}】", this.CurrentUserInfo.Name, info.Subject);
                    wxmessageinfo.Title = "工作流修改";
                    wxmessageinfo.toUser = lst;
                    // The WeChat recipients are the same list the caller passed.
                    CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo);
                }
            }
        }
        /// <summary>
        /// 修改我的任务发送消息
        /// </summary>
        /// <param name="lst"></param>
        /// <param name="info"></param>
        /// <param name="msgResult"></param>
        /// <param name="wxmessageinfo">待办消息内容实体</param>
        public void ModifyTaskSend(List<string> lst, MyTaskDetailInfo info, ref CrmMsgSendResult msgResult, CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            // Task modify notices use MyTask as their source, as the task approval senders
            // do.
            CrmImMessageInfo im = new CrmImMessageInfo()
            {
                MsgType = MessageType.Remind,
                SenderName = this.CurrentUserInfo.Name,
                SenderTypeID =this.CurrentUserInfo.TypeID,
                BeginSendTime = DateTime.Now,
                IsRead = false,
                SourceType = MessageSourceType.MyTask,
                SourceTypeID =info.TypeID,
            };

            // Requires a task and at least one recipient.
            if (info != null && lst != null && lst.Count > 0)
            {
                // Posts the modify notice for the task to each id in lst.
                msgResult.Errors.AddRange(MessageManager.Instance.SendModifyMsg(this.CurrentUserInfo, im,
                    lst, CrmBizObjectType.MyTask, info.Subject).Errors);
                if (wxmessageinfo != null)
                {
                    // Example text: "Sales01修改了目标【Q3 goal】".
                    wxmessageinfo.messagecontent = string.Format("{0}修改了目标【{1}】", this.CurrentUserInfo.Name, info.Subject);
                    wxmessageinfo.Title = "目标修改";
                    wxmessageinfo.toUser = lst;
                    // The WeChat recipients are the caller's own list object.
                    CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo);
                }
            }
        }
    }
}
