/*
 * Sends instant-message notifications about sales targets and target adjustments as they move
 * through audit and sign-off flows. It also wraps several SalesTaskManagerDAL queries that load
 * target rows. The result senders reload the record named by the flow record's CoObjectID and
 * build one system-notice message with the current user as sender. They then choose recipients by
 * the flow's opinion string and hand the message to MessageManager.Instance. The request senders
 * take recipients and the target from the caller and append send errors to a shared
 * CrmMsgSendResult passed by ref. The query methods map DataTable rows to SalesTargetInfo and
 * share one error pattern: CrmCustomException passes through, and anything else is logged and
 * rethrown as ProgramException.
 */
using System;
using System.Data;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using static ZalvoLio.Common.Resources.UILang;
using UILang = ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Model;
using System.Collections.Generic;
using System.Linq;
using ZalvoLio.PubBusiness.CommonBusiness;
using ZalvoLio.PubBusiness.CoObject;
using ZalvoLio.PubBusiness.Configuration;
using ZalvoLio.PubBusiness.Message;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace ZalvoLio.Business.SalesManage
{
    /// <summary>
    /// 销售主管业务处理类
    /// </summary>
    public partial class SalesTaskManager : CrmBllBase, IComment
    {
       


        #region 销售目标审核或签收
        /// <summary>
        /// 添加目标审核
        /// </summary>
        /// <param name="fe"></param>
        public void TargetCheckSend(FlowCoEmployeeInfo fe)
        {
            //更改目标状态的操作已经在流程中去完成
            var info = GetSalesTargetDetail(fe.CoObjectID)[0];
            // Only the first entry returned for the flow record's CoObjectID is used; when that
            // entry is null the method returns and no notification goes out.
            if (info == null)
                return;
            // A single message object serves every send in the switch below. Any field changed on
            // it, such as the sender in the CheckPass branches, carries into later sends in the
            // same call.
            CrmImMessageInfo msg = new CrmImMessageInfo
            {
                MsgType = MessageType.SysNotice,
                SenderName = this.CurrentUserInfo.Name,
                SenderTypeID = this.CurrentUserInfo.TypeID,
                BeginSendTime = DateTime.Now,
                IsRead = false,
                SourceType = MessageSourceType.SalesTarget,
                SourceTypeID = fe.CoObjectID
            };

            // Recipients are employee type IDs. The list is cleared before each send so that one
            // send's recipients never carry into the next.
            List<string> receipients = new List<string>();
            // Opinion is matched against the exact strings "Yes", "No", "Null" and "Cancel". Any
            // other value, including another casing, matches no case and sends nothing.
            switch (fe.Opinion)
            {
                case "Yes":
                    receipients.Clear();
                    receipients.Add(info.CreatorTypeID);
                    // The first approval notice always goes to the target's creator alone, signed
                    // by the current user, with false as the boolean argument.
                    MessageManager.Instance.SendAuditResultMsg(this.CurrentUserInfo, msg, receipients,
                   CrmBizObjectType.SalesTarget, info.Subject, fe.Opinion, false, fe.Remark);
                    // When the reloaded target's check state is already CheckPass, the creator
                    // gets a second result message. It is signed with a fixed administrator name
                    // and type ID and passes true instead of false.
                    if (info.CheckState == CheckStateType.CheckPass)
                    {
                        receipients.Clear();
                        receipients.Add(info.CreatorTypeID);
                        // This overwrites the sender on the shared msg object. Nothing later in
                        // this branch needs the original sender, so the change only affects the
                        // follow-up send.
                        msg.SenderName = "管理员";
                        msg.SenderTypeID = "0000000000";
                        MessageManager.Instance.SendAuditResultMsg(this.CurrentUserInfo, msg, receipients, CrmBizObjectType.SalesTarget, info.Subject, fe.Opinion, true, fe.Remark);
                    }
                    break;
                // A rejection is sent twice: first to the creator, then to the target's other flow
                // participants.
                case "No":
                    receipients.Clear();
                    receipients.Add(info.CreatorTypeID);
                    MessageManager.Instance.SendAuditResultMsg(this.CurrentUserInfo, msg, receipients,
                        CrmBizObjectType.SalesTarget, info.Subject, fe.Opinion, false, fe.Remark);
                    receipients.Clear();
                    // The Where filter removes the current user's type ID from whatever
                    // GetAllCoEmployeeExSelf returns, so the person who rejected is not notified
                    // of their own action.
                    var lists = new FlowCoEmployeeManager(CrmBizObjectType.SalesTarget, CurrentUserInfo).GetAllCoEmployeeExSelf(info.TypeID).Where(s => CurrentUserInfo.TypeID != s);
                    receipients.AddRange(lists);
                    // This send is skipped when the filter leaves no one. For example, if the
                    // current user is the only participant, only the creator hears of the
                    // rejection.
                    if (receipients.Count > 0)
                        MessageManager.Instance.SendAuditResultMsg(this.CurrentUserInfo, msg, receipients,
                            CrmBizObjectType.SalesTarget, info.Subject, fe.Opinion, false, fe.Remark);
                    break;
                case "Null":
                    // A neutral opinion is only announced when it carries a remark. A null, empty
                    // or whitespace-only remark returns at once without sending.
                    if (string.IsNullOrWhiteSpace(fe.Remark))
                    {
                        return;
                    }
                    receipients.Clear();
                    receipients.AddRange(new FlowCoEmployeeManager(CrmBizObjectType.SalesTarget, CurrentUserInfo).GetAllCoEmployeeExSelf(info.TypeID).Where(s => CurrentUserInfo.TypeID != s));
                    // The participants (minus the current user) and the creator are notified in
                    // one send. The creator is appended after the participants.
                    receipients.Add(info.CreatorTypeID);
                    MessageManager.Instance.SendAuditResultMsg(this.CurrentUserInfo, msg, receipients,
                        CrmBizObjectType.SalesTarget, info.Subject, fe.Opinion, false, fe.Remark);
                    break;
                // Cancel notifies the creator, then repeats the administrator-signed follow-up
                // when the target is already CheckPass.
                case "Cancel":
                    receipients.Clear();
                    receipients.Add(info.CreatorTypeID);
                    MessageManager.Instance.SendAuditResultMsg(this.CurrentUserInfo, msg, receipients,
                        CrmBizObjectType.SalesTarget, info.Subject, fe.Opinion, false, fe.Remark);

                    if (info.CheckState == CheckStateType.CheckPass)
                    {
                        receipients.Clear();
                        receipients.Add(info.CreatorTypeID);
                        msg.SenderName = "管理员";
                        msg.SenderTypeID = "0000000000";
                        // The follow-up passes the literal opinion "yes" here rather than
                        // fe.Opinion, which is "Cancel" in this branch.
                        MessageManager.Instance.SendAuditResultMsg(this.CurrentUserInfo, msg, receipients, CrmBizObjectType.SalesTarget, info.Subject, "yes", true, fe.Remark);
                    }

                    break;
            }
        }
        /// <summary>
        /// 添加目标签收
        /// </summary>
        /// <param name="fe"></param>
        public void TargetSignSend(FlowCoEmployeeInfo fe)
        {
            // Sign results load the target the same way as audit results. A null first entry stops
            // the method before any message is built.
            var info = GetSalesTargetDetail(fe.CoObjectID)[0];
            if (info == null)
                return;
            CrmImMessageInfo msg = new CrmImMessageInfo
            {
                MsgType = MessageType.SysNotice,
                SenderName = this.CurrentUserInfo.Name,
                SenderTypeID = this.CurrentUserInfo.TypeID,
                BeginSendTime = DateTime.Now,
                IsRead = false,
                SourceType = MessageSourceType.SalesTarget,
                SourceTypeID = fe.CoObjectID
            };

            // No Clear calls are needed here because each case adds exactly one recipient and
            // sends once.
            List<string> receipients = new List<string>();
            // Only the creator is ever notified of a sign-off result. There is no "No" case, so a
            // rejected sign-off, or any unmatched opinion, sends nothing.
            switch (fe.Opinion)
            {
                case "Yes":
                    receipients.Add(info.CreatorTypeID);
                    MessageManager.Instance.SendSignResultMsg(this.CurrentUserInfo, msg, receipients,
                    CrmBizObjectType.SalesTarget, info.Subject, fe.Opinion, false, fe.Remark);
                    break;
                case "Null":
                    // As in the audit path, a neutral sign opinion with a blank remark suppresses
                    // the message entirely.
                    if (string.IsNullOrWhiteSpace(fe.Remark))
                    {
                        return;
                    }
                    receipients.Add(info.CreatorTypeID);
                    MessageManager.Instance.SendSignResultMsg(this.CurrentUserInfo, msg, receipients,
                        CrmBizObjectType.SalesTarget, info.Subject, fe.Opinion, false, fe.Remark);
                    break;
                case "Cancel":
                    // A cancelled sign-off is reported to the creator with the unchanged opinion.
                    // Unlike the audit path, there is no CheckPass follow-up.
                    receipients.Add(info.CreatorTypeID);
                    MessageManager.Instance.SendSignResultMsg(this.CurrentUserInfo, msg, receipients,
                        CrmBizObjectType.SalesTarget, info.Subject, fe.Opinion, false, fe.Remark);
                    break;
            }
        }




        /// <summary>
        /// 添加目标申请审核
        /// </summary>
        public void AddTargetSendChk(List<string> lst, SalesTargetInfo info, ref CrmMsgSendResult msgResult)
        {
            // The source ID here is the target's own TypeID, whereas the result senders use the
            // flow record's CoObjectID.
            CrmImMessageInfo msg = new CrmImMessageInfo
            {
                MsgType = MessageType.SysNotice,
                SenderName = this.CurrentUserInfo.Name,
                SenderTypeID = this.CurrentUserInfo.TypeID,
                BeginSendTime = DateTime.Now,
                IsRead = false,
                SourceType = MessageSourceType.SalesTarget,
                SourceTypeID = info.TypeID,
            };

            // Sends only when there is a target and at least one recipient. Errors from
            // SendAuditRequestMsg are appended to msgResult.Errors, so several calls can build up
            // one combined result. The caller must supply a msgResult whose Errors list exists.
            if (info != null && lst != null && lst.Count > 0)
                msgResult.Errors.AddRange(MessageManager.Instance.SendAuditRequestMsg(this.CurrentUserInfo, msg, lst, CrmBizObjectType.SalesTarget, info.Subject).Errors);
        }
        /// <summary>
        /// 添加目标申请签收
        /// </summary>
        public void AddTargetSendSign(List<string> lst, SalesTargetInfo info, ref CrmMsgSendResult msgResult)
        {
            // Built like the audit request message; only the MessageManager call below differs.
            CrmImMessageInfo msg = new CrmImMessageInfo
            {
                MsgType = MessageType.SysNotice,
                SenderName = this.CurrentUserInfo.Name,
                SenderTypeID = this.CurrentUserInfo.TypeID,
                BeginSendTime = DateTime.Now,
                IsRead = false,
                SourceType = MessageSourceType.SalesTarget,
                SourceTypeID = info.TypeID,
            };

            // Same guard and error accumulation as AddTargetSendChk, but it calls
            // SendSignRequestMsg to ask the listed employees to sign rather than audit.
            if (info != null && lst != null && lst.Count > 0)
                msgResult.Errors.AddRange(MessageManager.Instance.SendSignRequestMsg(this.CurrentUserInfo, msg, lst, CrmBizObjectType.SalesTarget, info.Subject).Errors);
        }
        #endregion

        #region 销售目标调整审核或签收
        /// <summary>
        /// 添加目标调整审核
        /// </summary>
        /// <param name="fe"></param>
        public void TargetAdjustCheckSend(FlowCoEmployeeInfo fe)
        {
            // Mirrors TargetCheckSend for a target adjustment. The record comes from
            // GetSalesTargetAdjustDetail, and every send is tagged SalesTargetAdjust. The opinion
            // rules and recipient choices are otherwise identical.
            var info = GetSalesTargetAdjustDetail(fe.CoObjectID)[0];
            if (info == null)
                return;
            // The message source type is SalesTargetAdjust instead of SalesTarget, and the source
            // ID is the adjustment's CoObjectID from the flow record.
            CrmImMessageInfo msg = new CrmImMessageInfo
            {
                MsgType = MessageType.SysNotice,
                SenderName = this.CurrentUserInfo.Name,
                SenderTypeID = this.CurrentUserInfo.TypeID,
                BeginSendTime = DateTime.Now,
                IsRead = false,
                SourceType = MessageSourceType.SalesTargetAdjust,
                SourceTypeID = fe.CoObjectID
            };

            List<string> receipients = new List<string>();
            switch (fe.Opinion)
            {
                case "Yes":
                    receipients.Clear();
                    receipients.Add(info.CreatorTypeID);
                    MessageManager.Instance.SendAuditResultMsg(this.CurrentUserInfo, msg, receipients,
                      CrmBizObjectType.SalesTargetAdjust, info.Subject, fe.Opinion, false, fe.Remark);
                    // The administrator-signed second notice is sent only when the reloaded
                    // adjustment is already CheckPass.
                    if (info.CheckState == CheckStateType.CheckPass)
                    {
                        receipients.Clear();
                        receipients.Add(info.CreatorTypeID);
                        msg.SenderName = "管理员";
                        msg.SenderTypeID = "0000000000";
                        MessageManager.Instance.SendAuditResultMsg(this.CurrentUserInfo, msg, receipients, CrmBizObjectType.SalesTargetAdjust, info.Subject, fe.Opinion, true, fe.Remark);
                    }
                    break;
                case "No":
                    receipients.Clear();
                    receipients.Add(info.CreatorTypeID);
                    MessageManager.Instance.SendAuditResultMsg(this.CurrentUserInfo, msg, receipients,
                        CrmBizObjectType.SalesTargetAdjust, info.Subject, fe.Opinion, false, fe.Remark);
                    receipients.Clear();
                    // The participant list is requested for the SalesTargetAdjust object type
                    // using the adjustment's TypeID. The current user is again filtered out.
                    var lists = new FlowCoEmployeeManager(CrmBizObjectType.SalesTargetAdjust, CurrentUserInfo).GetAllCoEmployeeExSelf(info.TypeID).Where(s => CurrentUserInfo.TypeID != s);
                    receipients.AddRange(lists);
                    // When filtering leaves no participants, only the creator is told of the
                    // rejected adjustment.
                    if (receipients.Count > 0)
                        MessageManager.Instance.SendAuditResultMsg(this.CurrentUserInfo, msg, receipients,
                            CrmBizObjectType.SalesTargetAdjust, info.Subject, fe.Opinion, false, fe.Remark);
                    break;
                case "Null":
                    // A neutral opinion without a non-blank remark ends the call silently.
                    if (string.IsNullOrWhiteSpace(fe.Remark))
                    {
                        return;
                    }
                    receipients.Clear();
                    receipients.AddRange(new FlowCoEmployeeManager(CrmBizObjectType.SalesTargetAdjust, CurrentUserInfo).GetAllCoEmployeeExSelf(info.TypeID).Where(s => CurrentUserInfo.TypeID != s));
                    receipients.Add(info.CreatorTypeID);
                    MessageManager.Instance.SendAuditResultMsg(this.CurrentUserInfo, msg, receipients,
                        CrmBizObjectType.SalesTargetAdjust, info.Subject, fe.Opinion, false, fe.Remark);
                    break;
                case "Cancel":
                    receipients.Clear();
                    receipients.Add(info.CreatorTypeID);
                    MessageManager.Instance.SendAuditResultMsg(this.CurrentUserInfo, msg, receipients,
                        CrmBizObjectType.SalesTargetAdjust, info.Subject, fe.Opinion, false, fe.Remark);
                    // As in TargetCheckSend, the follow-up for a cancelled but already passed
                    // adjustment uses the literal opinion "yes".
                    if (info.CheckState == CheckStateType.CheckPass)
                    {
                        receipients.Clear();
                        receipients.Add(info.CreatorTypeID);
                        msg.SenderName = "管理员";
                        msg.SenderTypeID = "0000000000";
                        MessageManager.Instance.SendAuditResultMsg(this.CurrentUserInfo, msg, receipients, CrmBizObjectType.SalesTargetAdjust, info.Subject, "yes", true, fe.Remark);
                    }
                    break;
            }
        }
        /// <summary>
        /// 添加目标调整签收
        /// </summary>
        /// <param name="fe"></param>
        public void TargetAdjustSignSend(FlowCoEmployeeInfo fe)
        {
            // Mirrors TargetSignSend for adjustments. Only the creator is notified, and a "No"
            // opinion sends nothing.
            var info = GetSalesTargetAdjustDetail(fe.CoObjectID)[0];
            if (info == null)
                return;
            CrmImMessageInfo msg = new CrmImMessageInfo
            {
                MsgType = MessageType.SysNotice,
                SenderName = this.CurrentUserInfo.Name,
                SenderTypeID = this.CurrentUserInfo.TypeID,
                BeginSendTime = DateTime.Now,
                IsRead = false,
                SourceType = MessageSourceType.SalesTargetAdjust,
                SourceTypeID = fe.CoObjectID
            };

            List<string> receipients = new List<string>();
            switch (fe.Opinion)
            {
                case "Yes":
                    receipients.Add(info.CreatorTypeID);
                    MessageManager.Instance.SendSignResultMsg(this.CurrentUserInfo, msg, receipients,
                    CrmBizObjectType.SalesTargetAdjust, info.Subject, fe.Opinion, false, fe.Remark);
                    break;
                case "Null":
                    // A blank remark on a neutral opinion returns before the creator is added.
                    if (string.IsNullOrWhiteSpace(fe.Remark))
                    {
                        return;
                    }
                    receipients.Add(info.CreatorTypeID);
                    MessageManager.Instance.SendSignResultMsg(this.CurrentUserInfo, msg, receipients,
                        CrmBizObjectType.SalesTargetAdjust, info.Subject, fe.Opinion, false, fe.Remark);
                    break;
                case "Cancel":
                    receipients.Add(info.CreatorTypeID);
                    MessageManager.Instance.SendSignResultMsg(this.CurrentUserInfo, msg, receipients,
                        CrmBizObjectType.SalesTargetAdjust, info.Subject, fe.Opinion, false, fe.Remark);
                    break;
            }
        }
        /// <summary>
        /// 添加销售目标调整申请审核
        /// </summary>
        public void AddTargetAdjustSendChk(List<string> lst, SalesTargetInfo info, ref CrmMsgSendResult msgResult)
        {
            // Although this is for adjustments, it takes a SalesTargetInfo and uses its TypeID as
            // the message source ID under the SalesTargetAdjust source type.
            CrmImMessageInfo msg = new CrmImMessageInfo
            {
                MsgType = MessageType.SysNotice,
                SenderName = this.CurrentUserInfo.Name,
                SenderTypeID = this.CurrentUserInfo.TypeID,
                BeginSendTime = DateTime.Now,
                IsRead = false,
                SourceType = MessageSourceType.SalesTargetAdjust,
                SourceTypeID = info.TypeID
            };

            // Request errors are appended to the caller's msgResult. Nothing is sent for a null
            // target or a null or empty recipient list.
            if (info != null && lst != null && lst.Count > 0)
                msgResult.Errors.AddRange(MessageManager.Instance.SendAuditRequestMsg(this.CurrentUserInfo, msg, lst, CrmBizObjectType.SalesTargetAdjust, info.Subject).Errors);
        }
        /// <summary>
        /// 添加销售目标调整申请签收
        /// </summary>
        public void AddTargetAdjustSendSign(List<string> lst, SalesTargetInfo info, ref CrmMsgSendResult msgResult)
        {
            // Same message shape as the adjustment audit request; only the final MessageManager
            // call differs.
            CrmImMessageInfo msg = new CrmImMessageInfo
            {
                MsgType = MessageType.SysNotice,
                SenderName = this.CurrentUserInfo.Name,
                SenderTypeID = this.CurrentUserInfo.TypeID,
                BeginSendTime = DateTime.Now,
                IsRead = false,
                SourceType = MessageSourceType.SalesTargetAdjust,
                SourceTypeID = info.TypeID,
            };

            // Uses SendSignRequestMsg with the SalesTargetAdjust object type and appends any
            // returned errors to msgResult.Errors.
            if (info != null && lst != null && lst.Count > 0)
                msgResult.Errors.AddRange(MessageManager.Instance.SendSignRequestMsg(this.CurrentUserInfo, msg, lst, CrmBizObjectType.SalesTargetAdjust, info.Subject).Errors);
        }
        #endregion
        /// <summary>
        /// 返回父目标列表数据
        /// </summary>
        /// <param name="type">当前目标人类型（0:地区负责人、1:经理、2：销售人员）</param>
        /// <param name="year">年</param>
        /// <param name="quarter">季</param>
        /// <returns></returns>
        public DataTable GetParentM(int type, int year, int quarter)
        {
            try
            {
                // The query always runs for the current user's type ID plus the given type, year
                // and quarter. The DataTable is returned exactly as the DAL builds it, without
                // mapping.
                SalesTaskManagerDAL salesMan = new SalesTaskManagerDAL();
                return salesMan.SelectParentM(this.CurrentUserInfo.TypeID, type, year, quarter);

            }
            catch (CrmCustomException ex)
            {
                // A bare throw rethrows custom exceptions with their original stack, so they skip
                // the logging below.
                throw;
            }
            catch (Exception ex)
            {
                // Other failures are logged with the data-access error text and the full exception
                // string. They are then rethrown as a ProgramException built from the message,
                // with null and -1 as the remaining arguments.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message, null, -1);
            }

        }
        /// <summary>
        /// 查看是否已经提交过目标
        /// </summary>
        /// <param name="type">目标类型0年 1季 2月</param>
        /// <param name="year">年</param>
        /// <param name="quarter">季</param>
        /// <param name="month">月</param>
        /// <returns></returns>
        public List<SalesTargetInfo> IsExistTarget(int type, int year, int quarter, int month)
        {
            try
            {
                List<SalesTargetInfo> info = new List<SalesTargetInfo>();
                SalesTaskManagerDAL dal = new SalesTaskManagerDAL();
                // The check always uses CurrentUserInfo.TypeID rather than a passed user. Each
                // returned row becomes one SalesTargetInfo, so an empty list means no matching
                // target was found.
                foreach (DataRow dr in dal.IsExist(this.CurrentUserInfo.TypeID, type, year, quarter, month).Rows)
                {
                    info.Add(new SalesTargetInfo(dr));
                }
                return info;
            }
            catch (CrmCustomException ex)
            {
                // Same error pattern as GetParentM: custom exceptions pass through untouched.
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message, null, -1);
            }
        }


        /// <summary>
        /// 检查是否已经提交过该调整目标
        /// </summary>
        /// <param name="targetTypeId">目标调整类型Id</param>
        /// <param name="employeeTypeID">当前登陆人的类型ID</param>
        /// <returns></returns>
        public string GetAdjustTargetTypeId(string targetTypeId, string employeeTypeID)
        {
            try
            {
                // The empty string is the result when the DAL returns a null table or a table with
                // no rows.
                string str = string.Empty;
                SalesTaskManagerDAL dao = new SalesTaskManagerDAL();
                DataTable dt = dao.SelectCheckerSigner(targetTypeId, employeeTypeID);
                if (dt != null && dt.Rows.Count > 0)
                {
                    // Only the first column of the first row is read, and further rows are
                    // ignored. A DBNull cell also yields an empty string through ToString.
                    str = dt.Rows[0][0].ToString();
                }
                return str;
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Non-custom failures are logged and wrapped, so callers never see the raw
                // data-access exception type.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message, null, -1);
            }

        }
        /// <summary>
        /// 父级查看下属的目标
        /// </summary>
        /// <param name="employeeLst">下属员工集合</param>
        /// <param name="targetType">目标类型</param>
        /// <param name="nina">年</param>
        /// <param name="q">季</param>
        /// <returns></returns>
        public List<SalesTargetInfo> GetParentSalesTarget(string employeeLst, int targetType, int nina, int q)
        {
            try
            {
                List<SalesTargetInfo> targets = new List<SalesTargetInfo>();
                SalesTaskManagerDAL dal = new SalesTaskManagerDAL();
                // employeeLst is passed to the DAL as a single string and is not split or checked
                // here. targetType, nina and q are forwarded unchanged.
                System.Data.DataTable dt = dal.SelectSalesTarget(employeeLst, targetType, nina, q);
                foreach (System.Data.DataRow dr in dt.Rows)
                {
                    // Each row becomes one SalesTargetInfo in DAL order, and an empty table yields
                    // an empty list rather than null.
                    targets.Add(new SalesTargetInfo(dr));
                }
                return targets;
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// 个人查看自己的目标
        /// </summary>
        /// <param name="employeeTypeId">当前登陆人ID</param>
        /// <param name="typeId">目标类型</param>
        /// <returns></returns>
        public List<SalesTargetInfo> GetPersonSalesTarget(string employeeTypeId, string typeId)
        {
            try
            {
                List<SalesTargetInfo> targets = new List<SalesTargetInfo>();
                SalesTaskManagerDAL dal = new SalesTaskManagerDAL();
                // Unlike IsExistTarget, the employee type ID comes from the caller rather than
                // CurrentUserInfo, so it can load targets for any employee ID passed in.
                System.Data.DataTable dt = dal.SelectPSalestarget(employeeTypeId, typeId);
                foreach (System.Data.DataRow dr in dt.Rows)
                {
                    targets.Add(new SalesTargetInfo(dr));
                }
                // Returns an empty list when no targets match.
                return targets;
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// 检查是否已经提交过该目标
        /// </summary>
        /// <param name="flag">目标类型0年 1季 2月</param>
        /// <param name="nian">年</param>
        /// <param name="ji">季</param>
        /// <param name="userTypeId">登陆人类型Id</param>
        /// <returns></returns>
        public List<SalesTargetInfo> GetTargetIsExitst(int flag, int nian, int ji, string userTypeId)
        {
            try
            {
                // This is the same kind of existence lookup as IsExistTarget, but it takes a
                // caller-supplied user type ID and no month. flag, nian and ji are passed straight
                // to SelectTargetIsExists.
                DataTable dt = new SalesTaskManagerDAL().SelectTargetIsExists(flag, nian, ji, userTypeId);
                List<SalesTargetInfo> info = new List<SalesTargetInfo>();
                foreach (DataRow dr in dt.Rows)
                {
                    info.Add(new SalesTargetInfo(dr));
                }
                // A non-empty list means at least one matching target row exists. Callers can test
                // Count rather than null.
                return info;
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Logging happens before the ProgramException is thrown, so the full exception
                // text is kept even though the thrown exception carries only the message.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message, null, -1);
            }
        }


    }
}
