/*
 * Serves the approval (check) and sign-off callbacks for office supply storage-in bills, as
 * declared by IResourceCheck and IResourceSign. typeID carries the bill id as text; text that
 * doesn't parse as an int makes the state update, the posting and every notification do nothing.
 * After an approval or sign action, the bill is read with GetBillInfo and its creator and handler
 * become the recipients. They get an internal message through MessageManager and, when one is
 * available, a WeChat app message. Methods with a try block rethrow CrmCustomException unchanged
 * and log any other exception before wrapping it in ProgramException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalvoLio.Common;
using ZalvoLio.PubBusiness.CheckAndSign;
using ZalvoLio.Model;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Exception;
using System.Data.Common;
using System.Data;
using ZalvoLio.PubBusiness.Message;
namespace ZalvoLio.Business.OA
{
    /// <summary>
    /// 办公用品入库：审批与签收
    /// </summary>
    public class OfficeProductStorageInBillManager : CrmBllBase, IResourceCheck, IResourceSign
    {
        /// <summary>
        /// Data access for the bill table, created once in the constructor.
        /// </summary>
        private OfficeProductStorageInBillManageDAL DAL;

        public OfficeProductStorageInBillManager(LoginUserInfo m_loginuserinfgo)
            : base(m_loginuserinfgo)
        {
            DAL = new OfficeProductStorageInBillManageDAL();
        }

        /// <summary>
        /// 获得办公用品入库详细信息
        /// </summary>
        public OfficeProductStorageInBillInfo GetBillInfo(int billid)
        {
            try
            {
                DataRow row = DAL.SelectSingle(billid);
                // A null row means no bill has this id.
                if (row == null)
                {
                    throw new BusinessException(UILang.OA.OfficeProductStorageInBill_NotFind);
                }
                return new OfficeProductStorageInBillInfo(row);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Unexpected errors are logged with the full exception and rethrown as a
                // ProgramException that carries only the message.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 消息接收人：创建人，以及与创建人不同的经手人
        /// </summary>
        private List<string> GetBillUsers(OfficeProductStorageInBillInfo bill)
        {
            // The creator always comes first. The handler is added only when set and different
            // from the creator, so no user gets the same notice twice.
            List<string> users = new List<string> { bill.CreatorTypeID };
            if (!string.IsNullOrWhiteSpace(bill.HandPersonTypeID) && bill.HandPersonTypeID != bill.CreatorTypeID)
            {
                users.Add(bill.HandPersonTypeID);
            }
            return users;
        }

        private CrmImMessageInfo NewMessage(string typeID, string currentUserTypeID, string currentUserName)
        {
            // Every notice is a normal, unread message tied to this bill through SourceType and
            // SourceTypeID, with the acting user as sender.
            return new CrmImMessageInfo
            {
                MsgType = MessageType.Normal,
                SenderName = currentUserName,
                SenderTypeID = currentUserTypeID,
                BeginSendTime = DateTime.Now,
                IsRead = false,
                SourceType = MessageSourceType.OfficeProductStorageInBill,
                SourceTypeID = typeID
            };
        }

        private void SendApp(CRMWeiXinNewsInfo wxmessageinfo, string content, string title, List<string> users)
        {
            // Nothing goes to WeChat when wxmessageinfo is still null after AppMessageInit.
            // Otherwise its content, title and recipients are overwritten before sending.
            if (wxmessageinfo != null)
            {
                wxmessageinfo.messagecontent = content;
                wxmessageinfo.Title = title;
                wxmessageinfo.toUser = users;
                WeiXinManage.CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo);
            }
        }

        /// <summary>
        /// 全部审批通过后入库（在调用方的事务中）
        /// </summary>
        public void AllCheckPassedAfter(DbTransaction tran, string typeID, string currentUserTypeID)
        {
            // A blank typeID is rejected before anything else; an id that isn't numeric is then
            // skipped without error.
            if (string.IsNullOrWhiteSpace(typeID))
            {
                throw new ArgumentNullException("typeID");
            }
            try
            {
                int billId = 0;
                if (int.TryParse(typeID, out billId))
                {
                    // Posts the bill into office supply stock as a Register bill, using the
                    // caller's transaction tran so the posting is part of that unit of work.
                    new OfficeProductStorageManager(currentUserTypeID).Posting(tran, OfficeProductBillType.Register, billId);
                }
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

        /// <summary>
        /// 设置办公用品入库的审核状态
        /// </summary>
        public void UpdateCheckState(DbTransaction tran, string typeID, CheckStateType state)
        {
            if (string.IsNullOrWhiteSpace(typeID))
            {
                throw new ArgumentNullException("typeID");
            }
            int id = 0;
            if (int.TryParse(typeID, out id))
            {
                // The new state is written through tran; a non-numeric typeID writes nothing.
                DAL.UpdateCheckState(tran, id, state);
            }
        }

        /// <summary>
        /// 审批后发送消息
        /// </summary>
        public void CheckAfterSendMsg(string typeID, CheckActionType state, string comment, string currentUserTypeID, string currentUserName, CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            if (string.IsNullOrWhiteSpace(typeID))
            {
                throw new ArgumentNullException("typeID");
            }
            try
            {
                int billId = 0;
                if (int.TryParse(typeID, out billId))
                {
                    // AppMessageInit receives wxmessageinfo by reference, so it can replace it
                    // before SendApp uses it.
                    base.AppMessageInit(billId.ToString(), ref wxmessageinfo);
                    OfficeProductStorageInBillInfo bill = this.GetBillInfo(billId);
                    List<string> users = GetBillUsers(bill);
                    // checkPassed stays null for actions other than Agree and Refuse. The result
                    // string and the app text are then both empty.
                    bool? checkPassed = null;
                    string appcontent = "";
                    if (state == CheckActionType.Agree)
                    {
                        checkPassed = true;
                        appcontent = string.Format("{0}已同意主题为【{1}】的办公用品入库", currentUserName, bill.Subject);
                    }
                    else if (state == CheckActionType.Refuse)
                    {
                        checkPassed = false;
                        appcontent = string.Format("{0}已否决主题为【{1}】的办公用品入库", currentUserName, bill.Subject);
                    }
                    // The outcome goes out as Yes, No or empty text, together with the checker's
                    // comment.
                    MessageManager.Instance.SendAuditResultMsg(this.CurrentUserInfo, NewMessage(typeID, currentUserTypeID, currentUserName), users, CrmBizObjectType.OfficeProductStorageInBill, bill.Subject, checkPassed.HasValue ? (checkPassed.Value ? "Yes" : "No") : "", false, comment);
                    SendApp(wxmessageinfo, appcontent, "办公用品入库审批", users);
                }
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

        /// <summary>
        /// 全部审批通过后发送消息
        /// </summary>
        public void AllCheckPassedAfterSendMsg(string typeID, string currentUserTypeID, string currentUserName, CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            if (string.IsNullOrWhiteSpace(typeID))
            {
                throw new ArgumentNullException("typeID");
            }
            try
            {
                int billId = 0;
                if (int.TryParse(typeID, out billId))
                {
                    base.AppMessageInit(billId.ToString(), ref wxmessageinfo);
                    OfficeProductStorageInBillInfo bill = this.GetBillInfo(billId);
                    List<string> users = GetBillUsers(bill);
                    // Final approval sends result Yes with no comment and the flag true, while the
                    // per-step message passes false.
                    MessageManager.Instance.SendAuditResultMsg(this.CurrentUserInfo, NewMessage(typeID, currentUserTypeID, currentUserName), users, CrmBizObjectType.OfficeProductStorageInBill, bill.Subject, "Yes", true, null);
                    SendApp(wxmessageinfo, string.Format("主题为【{0}】的办公用品入库已全部审批通过", bill.Subject), "办公用品入库审批", users);
                }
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

        /// <summary>
        /// 全部签收通过之后（入库无后续处理）
        /// </summary>
        public void AllSignPassedAfter(DbTransaction tran, string typeID, string currentUserTypeID)
        {
        }

        /// <summary>
        /// 签收之后发送消息
        /// </summary>
        public void SignAfterSendMsg(string typeID, SignActionType state, string comment, string currentUserTypeID, string currentUserName, CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            // There is no blank check here. A null or non-numeric typeID fails TryParse and
            // nothing is sent.
            try
            {
                int billId = 0;
                if (int.TryParse(typeID, out billId))
                {
                    base.AppMessageInit(billId.ToString(), ref wxmessageinfo);
                    OfficeProductStorageInBillInfo bill = this.GetBillInfo(billId);
                    List<string> users = GetBillUsers(bill);
                    string appContent = "";
                    // Signed gets a signed-off text. Any other action gets an annotation text only
                    // when comment is non-blank; otherwise the app message goes out with empty
                    // content.
                    if (state == SignActionType.Signed)
                    {
                        appContent = string.Format("{0}已签收了主题为【{1}】的办公用品入库", currentUserName, bill.Subject);
                    }
                    else if (!string.IsNullOrWhiteSpace(comment))
                    {
                        appContent = string.Format("{0}为办公用品入库【{1}】写了以下签收批注：", currentUserName, bill.Subject);
                    }
                    // SignActionTypeDBMap turns the action into its database string, which is
                    // passed as the sign result along with the comment.
                    MessageManager.Instance.SendSignResultMsg(this.CurrentUserInfo, NewMessage(typeID, currentUserTypeID, currentUserName), users, CrmBizObjectType.OfficeProductStorageInBill, bill.Subject, SignActionTypeDBMap.ToDBString(state), false, comment);
                    SendApp(wxmessageinfo, appContent, "办公用品入库签收", users);
                }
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

        /// <summary>
        /// 全部签收通过之后发送消息
        /// </summary>
        public void AllSignPassedAfterSendMsg(string typeID, string currentUserTypeID, string currentUserName, CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            try
            {
                int billId = 0;
                if (int.TryParse(typeID, out billId))
                {
                    base.AppMessageInit(billId.ToString(), ref wxmessageinfo);
                    OfficeProductStorageInBillInfo bill = this.GetBillInfo(billId);
                    List<string> users = GetBillUsers(bill);
                    // Final sign-off reports result Yes with no comment.
                    MessageManager.Instance.SendSignResultMsg(this.CurrentUserInfo, NewMessage(typeID, currentUserTypeID, currentUserName), users, CrmBizObjectType.OfficeProductStorageInBill, bill.Subject, "Yes", false, null);
                    SendApp(wxmessageinfo, string.Format("主题为【{0}】的办公用品入库已全部签收通过", bill.Subject), "办公用品入库签收", users);
                }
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

        /// <summary>
        /// 单据是否可以审批（最后修改时间不一致时抛出异常）
        /// </summary>
        public bool CanCheck(string typeID, DateTime? lastModifyDate)
        {
            // A result of 1 from CanCheckOrSign throws; every other result returns true, so the
            // method never returns false.
            if (DAL.CanCheckOrSign(typeID, lastModifyDate) == 1)
            {
                throw new BusinessException(UILang.FlowManage.FLOWCOEMPLOYEEINFO_CHECKFALSE);
            }
            return true;
        }

        /// <summary>
        /// 单据是否可以签收（最后修改时间不一致时抛出异常）
        /// </summary>
        public bool CanSign(string typeID, DateTime? lastModifyDate)
        {
            // Same test as CanCheck, with the sign-off error text.
            if (DAL.CanCheckOrSign(typeID, lastModifyDate) == 1)
            {
                throw new BusinessException(UILang.FlowManage.FLOWCOEMPLOYEEINFO_SIGNFALSE);
            }
            return true;
        }
    }
}
