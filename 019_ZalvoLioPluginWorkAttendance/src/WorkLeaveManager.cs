/*
 * Handles leave requests for the work attendance plugin. It lists requests by the viewer's role,
 * saves a request together with its item rows, loads one request with its items, deletes requests,
 * stores the attendance-exclusion lists and sends audit and sign-off notifications. All database
 * work goes through the one WorkLeaveManagerDAL created in the constructor. The data methods other
 * than GetListData log unexpected exceptions and rethrow them as ProgramException, while
 * CrmCustomException passes through unchanged. The notification methods build a CrmImMessageInfo
 * and may reuse the caller's CRMWeiXinNewsInfo, appending every send error to the caller's
 * CrmMsgSendResult instead of throwing.
 */
using ZalvoLio.BaseClass;
using ZalvoLio.Business.WeiXinManage;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Model;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Common.Util;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.CoObject;
using ZalvoLio.PubBusiness.Message;
using System;
using System.Collections.Generic;
using ZalvoLio.PubBusiness.CommonBusiness;
using System.Data;
using System.Linq;
using System.Security;
using System.Text;

namespace ZalvoLio.Plugin.WorkAttendance
{
    /// <summary>
    /// 工作请假管理
    /// </summary>
    public class WorkLeaveManager : CrmBllBase
    {
        /// <summary>
        /// Data-access object shared by every method of this manager; it is created once per
        /// manager instance, and the manager itself is bound to the LoginUserInfo passed to the
        /// base class.
        /// </summary>
        private WorkLeaveManagerDAL DAL;

        /// <summary>
        ///  模块配置信息
        /// </summary>
        /// <param name="user"></param>
        public WorkLeaveManager(LoginUserInfo user)
            : base(user)
        {
            DAL = new WorkLeaveManagerDAL();
        }

        /// <summary>
        ///  查询
        /// </summary>
        /// <param name="filter"></param> 
        /// <returns></returns>
        public ListAndTotalCount<WorkLeaveInfo> GetListData(WorkLeaveFileter filter)
        {
            //开始日期开始时间从0点开始
            filter.WorkLeaveStartTime = filter.WorkLeaveStartTime == null ? (DateTime?)null : filter.WorkLeaveStartTime.Value.ToMorning();
            //结束日期开始时间从23点59分59秒开始
            filter.WorkLeaveEndTime = filter.WorkLeaveEndTime == null ? (DateTime?)null : filter.WorkLeaveEndTime.Value.ToLateNight();
            // Only the four FlowType values below produce a result; a null FlowType or any other
            // value falls through to return null, not an empty list, so callers must check for
            // null.
            if (filter.FlowType != null)
            {
                switch (filter.FlowType)
                {
                    case FlowType.Myself://我申请的   
                        // Each branch maps every returned DataRow to a WorkLeaveInfo. TotalCount
                        // is read from the filter after the DAL call rather than counted from the
                        // rows, so it is whatever filter.TotalCount holds once the query has run.
                        List<WorkLeaveInfo> mines = DAL.GetListMine(filter).Rows.Cast<DataRow>().Select(row =>
                        {
                            return new WorkLeaveInfo(row);
                        }).ToList();
                        return new ListAndTotalCount<WorkLeaveInfo>() { TotalCount = filter.TotalCount, List = mines };

                    case FlowType.Check://我审批的  
                        List<WorkLeaveInfo> checks = DAL.GetListCheck(filter).Rows.Cast<DataRow>().Select(row =>
                        {
                            return new WorkLeaveInfo(row);
                        }).ToList();
                        return new ListAndTotalCount<WorkLeaveInfo>() { TotalCount = filter.TotalCount, List = checks };

                    case FlowType.Sign://我签收的       
                        List<WorkLeaveInfo> signs = DAL.GetListSign(filter).Rows.Cast<DataRow>().Select(row =>
                        {
                            return new WorkLeaveInfo(row);
                        }).ToList();
                        return new ListAndTotalCount<WorkLeaveInfo>() { TotalCount = filter.TotalCount, List = signs };

                    case FlowType.All://全部的
                        // Only this branch passes the current user's TypeID to the DAL; the other
                        // three pass just the filter.
                        List<WorkLeaveInfo> all = DAL.GetListAll(CurrentUserInfo.TypeID, filter).Rows.Cast<DataRow>().Select(row =>
                        {
                            return new WorkLeaveInfo(row);
                        }).ToList();
                        return new ListAndTotalCount<WorkLeaveInfo>() { TotalCount = filter.TotalCount, List = all };

                    default:
                        break;
                }
            }
            return null;
        }

        /// <summary>
        /// Inserts a new leave request when TypeId is blank and updates it otherwise. Items are
        /// sent to the DAL as one XML string next to the header fields.
        /// </summary>
        public void SaveWorkLeave(WorkLeaveInfo workInfo, RelationInfo relationInfo)
        {
            try
            {

                FlowCoEmployeeManager coObjMgr = new FlowCoEmployeeManager(CrmBizObjectType.WorkLeave, this.CurrentUserInfo);

                StringBuilder builder = new StringBuilder();
                // With null or empty Items the builder stays empty, so the DAL receives an empty
                // string rather than an empty Root element.
                if (workInfo.Items != null && workInfo.Items.Count > 0)
                {
                    builder.Append("<Root>");
                    // Each item becomes one Item element with four escaped attributes. For
                    // example, TransferWork "a&b" with a null TookEmployee gives
                    // TransferWork="a&amp;b" TookEmployee="". Non-string values such as
                    // CompleteTime go through ToString, so their text follows that type's default
                    // formatting.
                    builder.Append(string.Join("", workInfo.Items.Select(item => string.Format("<Item TransferWork=\"{0}\" TookEmployee=\"{1}\" CompleteTime=\"{2}\" WorkLeaveNote=\"{3}\"></Item>", XmlAttributeText(item.TransferWork), XmlAttributeText(item.TookEmployee), XmlAttributeText(item.CompleteTime), XmlAttributeText(item.WorkLeaveNote)))));
                    builder.Append("</Root>");
                }

                // A null, empty or whitespace-only TypeId marks a new record; the status fields
                // and creator are set here, before the insert.
                if (string.IsNullOrWhiteSpace(workInfo.TypeId))
                {
                    //新增
                    workInfo.CheckStatus = CheckStateType.CheckBefore;
                    workInfo.SignStatus = SignStateType.SignBefore;
                    workInfo.CreateTypeId = this.CurrentUserInfo.TypeID;
                    // The DAL returns a string status, and only "0" leads to linking the related
                    // object. Any other value is neither linked nor reported here.
                    string no = DAL.InsertWorkLeaveInfo(workInfo, builder.ToString());

                    if (no == "0")
                    {
                        // Links relationInfo to the request through FlowCoEmployeeManager, using
                        // workInfo.TypeId as it stands after the insert call.
                        coObjMgr.RelationObject(relationInfo, workInfo.TypeId);
                    }
                }
                else
                {
                    //修改
                    workInfo.EditorTypeId = this.CurrentUserInfo.TypeID;
                    // Only the editor id is stamped on update; the check and sign status are
                    // passed to the DAL as they arrived in workInfo.
                    string no = DAL.UpdateWorkLeaveInfo(workInfo, builder.ToString());

                    if (no == "0")
                    {
                        coObjMgr.RelationObject(relationInfo, workInfo.TypeId);
                    }

                    // After an update, the pending WorkLeaveAudit messages for this request are
                    // removed whatever status UpdateWorkLeaveInfo returned.
                    MessageManager.Instance.Remove(MessageSourceType.WorkLeaveAudit, workInfo.TypeId);

                }
            }
            catch (CrmCustomException)
            {
                // Custom exceptions are rethrown as they are. Any other exception is logged with
                // the UNKNOWN_ERROR prefix and replaced by a ProgramException with code -1 that
                // carries only the message.
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// Returns an empty string for null. Otherwise SecurityElement.Escape turns &lt;, &gt;,
        /// &amp;, " and ' into entities, so the text can sit inside a double-quoted XML attribute.
        /// </summary>
        private static string XmlAttributeText(object value)
        {
            return value == null ? string.Empty : SecurityElement.Escape(value.ToString());
        }

        /// <summary>
        /// 详细信息
        /// </summary>
        /// <param name="typeId"></param> 
        /// <returns></returns>
        public WorkLeaveInfo GetWorkLeaveDetail(string typeId)
        {
            try
            {
                // The header row is loaded first, and only the first row is used when several come
                // back.
                DataTable dt = DAL.SelectWorkLeaveDetail(typeId);
                // A null or empty header table raises BusinessException WORKLEAVE_ISNOTEXIST, so
                // this method never returns null.
                if (dt != null && dt.Rows.Count > 0)
                {
                    WorkLeaveInfo workInfo = new WorkLeaveInfo(dt.Rows[0]);
                    // The items are looked up by the TypeId read from the header row, not by the
                    // typeId argument.
                    dt = DAL.SelectWorkLeaveItems(workInfo.TypeId);
                    // Items is replaced with a new list, so a found request always has a non-null
                    // Items list, which may be empty.
                    workInfo.Items = new List<WorkLeaveItemInfo>();
                    foreach (DataRow row in dt.Rows)
                    {
                        workInfo.Items.Add(new WorkLeaveItemInfo(row));
                    }

                    return workInfo;
                }
                else
                {
                    throw new BusinessException(WorkAttendanceManage.WORKLEAVE_ISNOTEXIST, null, -1);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// 审批流程发送 请假的
        /// </summary>
        /// <param name="fe"></param> 
        public void WorkLeaveCheckSend(FlowCoEmployeeInfo fe, ref CrmMsgSendResult msgResult, CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            // GetWorkLeaveDetail throws when the request does not exist, so an unknown CoObjectID
            // comes out of this method as an exception.
            WorkLeaveInfo info = this.GetWorkLeaveDetail(fe.CoObjectID);
            if (info == null)
            {
                return;
            }

            //需要发送的消息
            CrmImMessageInfo msgInfo = new CrmImMessageInfo()
            {
                MsgType = MessageType.System,
                SenderName = CurrentUserInfo.Name,
                SenderTypeID = CurrentUserInfo.TypeID,
                BeginSendTime = DateTime.Now,
                IsRead = false,
                SourceType = MessageSourceType.WorkLeaveAudit,
                SourceTypeID = fe.CoObjectID,
            };
            // One recipient list is reused across the sends in a branch. Each wxmessageinfo.toUser
            // assignment stores a reference to this same list, so every WeChat send happens before
            // the list is cleared and refilled.
            List<string> emps = new List<string>();
            // The opinion match is exact and case-sensitive: "Yes", "No", "Null" and "Cancel". Any
            // other string sends nothing.
            switch (fe.Opinion)
            {

                // Approval first tells the creator that this approver agreed. When the stored
                // status is already CheckPass, a second, final message follows.
                case "Yes":

                    emps.Clear();
                    emps.Add(info.CreateTypeId);
                    msgResult.Errors.AddRange(MessageManager.Instance.SendAuditResultMsg(this.CurrentUserInfo, msgInfo, emps, CrmBizObjectType.WorkLeave, info.CreateName + "的请假", fe.Opinion, false, fe.Remark).Errors);
                    if (wxmessageinfo != null)
                    {
                        wxmessageinfo.messagecontent = string.Format("【{0}】已同意请假", CurrentUserInfo.Name);
                        wxmessageinfo.Title = "请假审批结果";
                        wxmessageinfo.toUser = emps;
                        msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                    }

                    // CheckStatus comes from the record loaded at the start of this call, so it is
                    // the state saved before these notifications go out.
                    if (info.CheckStatus == CheckStateType.CheckPass)
                    {
                        emps.Clear();
                        emps.Add(info.CreateTypeId);
                        //审批已经全部通过时消息发送者为系统
                        msgInfo.SenderName = "管理员";
                        msgInfo.SenderTypeID = ZalvoLio.Common.Resources.ConstDefined.AdminTypeID;
                        // The boolean argument is true only on the final all-passed messages;
                        // every per-approver message passes false.
                        msgResult.Errors.AddRange(MessageManager.Instance.SendAuditResultMsg(this.CurrentUserInfo, msgInfo, emps, CrmBizObjectType.WorkLeave, info.CreateName + "的请假", fe.Opinion, true, fe.Remark).Errors);
                        if (wxmessageinfo != null)
                        {
                            wxmessageinfo.messagecontent = "请假已全部审批通过";
                            wxmessageinfo.Title = "请假审批结果";
                            wxmessageinfo.toUser = emps;
                            msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                        }
                    }
                    break;
                // A rejection notifies the creator first, then every other co-employee on the
                // request.
                case "No":
                    emps.Clear();
                    emps.Add(info.CreateTypeId);
                    msgResult.Errors.AddRange(MessageManager.Instance.SendAuditResultMsg(this.CurrentUserInfo, msgInfo, emps, CrmBizObjectType.WorkLeave, info.CreateName + "的请假", fe.Opinion, false, fe.Remark).Errors);
                    if (wxmessageinfo != null)
                    {
                        wxmessageinfo.messagecontent = string.Format("【{0}】已否决请假", CurrentUserInfo.Name);
                        wxmessageinfo.Title = "请假审批结果";
                        wxmessageinfo.toUser = emps;
                        msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                    }

                    //其他审批人
                    emps.Clear();
                    // GetAllCoEmployeeExSelf's result is filtered once more against the current
                    // user's TypeID, so the rejecting approver never receives their own notice.
                    emps.AddRange(new FlowCoEmployeeManager(CrmBizObjectType.WorkLeave, this.CurrentUserInfo).GetAllCoEmployeeExSelf(info.TypeId).Where(s => this.CurrentUserInfo.TypeID != s));
                    // When no other co-employees remain, only the creator has been notified.
                    if (emps.Count > 0)
                    {
                        msgResult.Errors.AddRange(MessageManager.Instance.SendAuditResultMsg(this.CurrentUserInfo, msgInfo, emps, CrmBizObjectType.WorkLeave, info.CreateName + "的请假", "No", false, fe.Remark).Errors);
                        if (wxmessageinfo != null)
                        {
                            wxmessageinfo.messagecontent = string.Format("【{0}】已否决请假", CurrentUserInfo.Name);
                            wxmessageinfo.Title = "请假审批结果";
                            wxmessageinfo.toUser = emps;
                            msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                        }
                    }
                    break;
                // A "Null" opinion means a remark without a decision. It is sent only when Remark
                // is not blank, and then goes to the other co-employees and the creator in a
                // single message.
                case "Null":
                    if (!string.IsNullOrWhiteSpace(fe.Remark))
                    {
                        emps.Clear();
                        emps.AddRange(new FlowCoEmployeeManager(CrmBizObjectType.WorkLeave, this.CurrentUserInfo).GetAllCoEmployeeExSelf(info.TypeId).Where(s => this.CurrentUserInfo.TypeID != s));
                        // The creator is appended after the co-employees in this one list.
                        emps.Add(info.CreateTypeId);
                        msgResult.Errors.AddRange(MessageManager.Instance.SendAuditResultMsg(this.CurrentUserInfo, msgInfo, emps, CrmBizObjectType.WorkLeave, info.CreateName + "的请假", fe.Opinion, false, fe.Remark).Errors);
                        if (wxmessageinfo != null)
                        {
                            wxmessageinfo.messagecontent = string.Format("【{0}】为请假写了以下审批批注：{1}", CurrentUserInfo.Name, fe.Remark);
                            wxmessageinfo.Title = "请假审批结果";
                            wxmessageinfo.toUser = emps;
                            msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                        }
                    }
                    break;
                // "Cancel" is the ignore opinion. The creator is told, and a final pass message
                // follows when the stored status is CheckPass.
                case "Cancel":
                    emps.Clear();
                    emps.Add(info.CreateTypeId);
                    msgResult.Errors.AddRange(MessageManager.Instance.SendAuditResultMsg(this.CurrentUserInfo, msgInfo, emps, CrmBizObjectType.WorkLeave, info.CreateName + "的请假", fe.Opinion, false, fe.Remark).Errors);
                    if (wxmessageinfo != null)
                    {
                        // The suffix is the lead-in phrase when Remark is not blank and an empty
                        // string otherwise.
                        wxmessageinfo.messagecontent = string.Format("【{0}】为请假的审批意见是【忽略】{1}", CurrentUserInfo.Name,string.IsNullOrWhiteSpace(fe.Remark)?"":"，批注如下：");
                        wxmessageinfo.Title = "请假审批结果";
                        wxmessageinfo.toUser = emps;
                        msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                    }
                    if (info.CheckStatus == CheckStateType.CheckPass)
                    {
                        emps.Clear();
                        emps.Add(info.CreateTypeId);
                        msgInfo.SenderName = "管理员";
                        msgInfo.SenderTypeID = ZalvoLio.Common.Resources.ConstDefined.AdminTypeID;
                        // The final message here passes the lowercase literal "yes" as its
                        // opinion, with true as the final flag.
                        msgResult.Errors.AddRange(MessageManager.Instance.SendAuditResultMsg(this.CurrentUserInfo, msgInfo, emps, CrmBizObjectType.WorkLeave, info.CreateName + "的请假", "yes", true, fe.Remark).Errors);
                        if (wxmessageinfo != null)
                        {
                            wxmessageinfo.messagecontent = "请假已全部审批通过";
                            wxmessageinfo.Title = "请假审批结果";
                            wxmessageinfo.toUser = emps;
                            msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 第二种审批流程发送 请假的
        /// </summary>
        /// <param name="fe"></param> 
        public void WorkLeaveSignSend(FlowCoEmployeeInfo fe, ref CrmMsgSendResult msgResult, CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            // This is the sign-off counterpart of WorkLeaveCheckSend. Every branch notifies only
            // the creator and uses SendSignResultMsg. A missing request throws from
            // GetWorkLeaveDetail.
            WorkLeaveInfo info = this.GetWorkLeaveDetail(fe.CoObjectID);
            if (info == null)
            {
                return;
            }

            //需要发送的消息
            CrmImMessageInfo msgInfo = new CrmImMessageInfo()
            {
                MsgType = MessageType.System,
                SenderName = CurrentUserInfo.Name,
                SenderTypeID = CurrentUserInfo.TypeID,
                BeginSendTime = DateTime.Now,
                IsRead = false,
                SourceType = MessageSourceType.WorkLeaveAudit,
                SourceTypeID = fe.CoObjectID,
            };
            List<String> emps = new List<string>();
            // There is no "No" case, so a rejection opinion sends nothing on this path, and
            // neither does any other unmatched value.
            switch (fe.Opinion)
            {
                case "Yes":

                    //发送员工签收审核结果
                    emps.Add(info.CreateTypeId);
                    msgResult.Errors.AddRange(MessageManager.Instance.SendSignResultMsg(this.CurrentUserInfo, msgInfo, emps, CrmBizObjectType.WorkLeave, info.CreateName + "的请假", fe.Opinion, false, fe.Remark).Errors);
                    if (wxmessageinfo != null)
                    {
                        wxmessageinfo.messagecontent = string.Format("【{0}】已签收请假", CurrentUserInfo.Name);
                        wxmessageinfo.Title = "请假签收结果";
                        wxmessageinfo.toUser = emps;
                        msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                    }

                    break;
                // As in the audit path, "Null" sends something only when a remark is present, and
                // the WeChat text includes the remark itself.
                case "Null":
                    if (!string.IsNullOrWhiteSpace(fe.Remark))
                    {
                        //发送员工签收审核结果
                        emps.Add(info.CreateTypeId);
                        msgResult.Errors.AddRange(MessageManager.Instance.SendSignResultMsg(this.CurrentUserInfo, msgInfo, emps, CrmBizObjectType.WorkLeave, info.CreateName + "的请假", fe.Opinion, false, fe.Remark).Errors);
                        if (wxmessageinfo != null)
                        {
                            wxmessageinfo.messagecontent = string.Format("【{0}】没有签收请假，但写了批注：{1}", CurrentUserInfo.Name, fe.Remark);
                            wxmessageinfo.Title = "请假签收结果";
                            wxmessageinfo.toUser = emps;
                            msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                        }
                    }
                    break;
                // Ignoring a sign-off notifies the creator with the "Cancel" opinion. Unlike the
                // audit path, there is no follow-up final message.
                case "Cancel":

                    //发送员工签收审核结果
                    emps.Add(info.CreateTypeId);
                    msgResult.Errors.AddRange(MessageManager.Instance.SendSignResultMsg(this.CurrentUserInfo, msgInfo, emps, CrmBizObjectType.WorkLeave, info.CreateName + "的请假", fe.Opinion, false, fe.Remark).Errors);
                    if (wxmessageinfo != null)
                    {
                        wxmessageinfo.messagecontent = string.Format("{0}为请假的签收意见是【忽略】{1}", CurrentUserInfo.Name, string.IsNullOrWhiteSpace(fe.Remark)?"":"批注如下：");
                        wxmessageinfo.Title = "请假签收结果";
                        wxmessageinfo.toUser = emps;
                        msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                    }
                    break;
                default:
                    break;
            }

        }

        /// <summary>
        /// 选择的请假 
        /// </summary>
        ///< param name="lst"></param>
        ///< param name="info"></param>
        public void AddWorkLeaveSendChk(List<string> lst, WorkLeaveInfo info, ref CrmMsgSendResult msgResult, CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            //需要发送的消息
            CrmImMessageInfo msgInfo = new CrmImMessageInfo()
            {
                MsgType = MessageType.System,
                SenderName = CurrentUserInfo.Name,
                SenderTypeID = CurrentUserInfo.TypeID,
                BeginSendTime = DateTime.Now,
                IsRead = false,
                SourceType = MessageSourceType.WorkLeaveAudit,
                SourceTypeID = info.TypeId,
            };

            // Requests go out only when lst holds at least one id; a null or empty lst sends
            // nothing.
            if (info != null && lst != null && lst.Count > 0)
            {
                // Every id in lst receives the same audit request, named from the creator's name.
                // The WeChat message is addressed to that same lst instance.
                msgResult.Errors.AddRange(MessageManager.Instance.SendAuditRequestMsg(this.CurrentUserInfo, msgInfo, lst, CrmBizObjectType.WorkLeave, info.CreateName + "的请假").Errors);
                if (wxmessageinfo != null)
                {
                    wxmessageinfo.messagecontent = string.Format("{0}请您审批请假。",CurrentUserInfo.Name);
                    wxmessageinfo.Title = "请假审批";
                    wxmessageinfo.toUser = lst;
                    msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                } 
            }
        }

        /// <summary>
        /// 选择的请假 
        /// </summary>
        ///< param name="lst"></param>
        ///< param name="info"></param>
        public void AddWorkLeaveSendSign(List<string> lst, WorkLeaveInfo info, ref CrmMsgSendResult msgResult, CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            //需要发送的消息
            CrmImMessageInfo msgInfo = new CrmImMessageInfo()
            {
                MsgType = MessageType.System,
                SenderName = CurrentUserInfo.Name,
                SenderTypeID = CurrentUserInfo.TypeID,
                BeginSendTime = DateTime.Now,
                IsRead = false,
                SourceType = MessageSourceType.WorkLeaveAudit,
                SourceTypeID = info.TypeId,
            };
            // Same guard as the audit request: nothing is sent unless info is present and lst is
            // non-empty.
            if (info != null && lst != null && lst.Count > 0)
            {
                // Sends sign-off requests through SendSignRequestMsg. Apart from this and the
                // WeChat title and text, it matches AddWorkLeaveSendChk.
                msgResult.Errors.AddRange(MessageManager.Instance.SendSignRequestMsg(this.CurrentUserInfo, msgInfo, lst, CrmBizObjectType.WorkLeave, info.CreateName + "的请假").Errors);
                if (wxmessageinfo != null)
                {
                    wxmessageinfo.messagecontent = string.Format("{0}请您签收请假。" , CurrentUserInfo.Name);
                    wxmessageinfo.Title = "请假签收";
                    wxmessageinfo.toUser = lst;
                    msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                } 
            }
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="typeId"></param> 
        public void Remove(string typeId)
        {
            try
            {
                // The annex manager is created before the delete, so both steps run under the same
                // current user.
                AnnexManager annexManager = new AnnexManager(this.CurrentUserInfo);
                // The record is deleted before its attachments. If the delete throws, DelAll is
                // never reached and the attachments stay.
                DAL.DeleteWorkLeaveInfo(typeId);
                // Removes every attachment stored under the WorkLeave object type for this id.
                annexManager.DelAll(CrmBizObjectType.WorkLeave, typeId);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }


        //设置表单模板
        public void setTemplate(int enabledForm)
        {
            try
            {
                // The enabledForm value is passed to the DAL unchanged; no range check is done
                // here.
                DAL.UpdateTemplate(enabledForm);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// 保存员工类型
        /// </summary>
        /// <param name="employeeList"></param>
        /// <param name="dutyList"></param>
        ///<param name="departmentList"></param>
        public void EmployeeTypeSave(string employeeList, string dutyList, string departmentList,string employeeTypeList)
        {
            try
            {
                // Builds one SQL batch that replaces the whole exclusion table. It first deletes
                // every row, then adds one INSERT per non-blank list, each split on commas by
                // dbo.f_split. AttendanceType records which list a row came from: 1 employee, 2
                // duty, 3 department, 4 employee type.
                StringBuilder builder = new StringBuilder();
                // Because the delete is unconditional, a call with all four lists blank leaves the
                // table empty.
                builder.Append("DELETE FROM T_ZalvoLioPliugin_NoAttendanceUser");
                if (!string.IsNullOrWhiteSpace(employeeList))
                {
                    // Single quotes are doubled so the list stays inside the SQL string literal.
                    // For example, "a,b" adds the rows (a, 1) and (b, 1).
                    builder.AppendFormat(" INSERT INTO T_ZalvoLioPliugin_NoAttendanceUser SELECT a AS AttendanceUser,1 as AttendanceType FROM dbo.f_split('{0}',',') ", employeeList.Replace("'", "''"));
                }

                if (!string.IsNullOrWhiteSpace(dutyList))
                {
                    builder.AppendFormat(" INSERT INTO T_ZalvoLioPliugin_NoAttendanceUser SELECT a AS AttendanceUser,2 as AttendanceType FROM dbo.f_split('{0}',',') ", dutyList.Replace("'", "''"));
                }

                if (!string.IsNullOrWhiteSpace(departmentList))
                {
                    builder.AppendFormat(" INSERT INTO T_ZalvoLioPliugin_NoAttendanceUser SELECT a AS AttendanceUser,3 as AttendanceType FROM dbo.f_split('{0}',',') ", departmentList.Replace("'", "''"));
                }

                if (!string.IsNullOrWhiteSpace(employeeTypeList))
                {
                    builder.AppendFormat(" INSERT INTO T_ZalvoLioPliugin_NoAttendanceUser SELECT a AS AttendanceUser,4 as AttendanceType FROM dbo.f_split('{0}',',') ", employeeTypeList.Replace("'", "''"));
                }
                // The finished batch text is passed to the DAL in one call.
                DAL.InsertEmployeeType(builder.ToString());
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }

        public List<ListItem> GetEmployeeType(int type)
        {
            try
            { 
                 // Returns the stored entries for one AttendanceType, with AttendanceUser as Value
                 // and the Name column as Text.
                 DataTable dt = DAL.SelectEmployeeType(type);

                 List<ListItem> lst = new List<ListItem>(); 
                 // A null or empty table gives an empty list, never null.
                 if (dt != null && dt.Rows.Count > 0)
                 {  
                     foreach (DataRow row in dt.Rows)
                     {
                          lst.Add(new ListItem { 
                             Value = row["AttendanceUser"].ToString(),
                             Text = row["Name"].ToString() }
                             );  
                     }
                 }
                 return lst;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }
    }
}
