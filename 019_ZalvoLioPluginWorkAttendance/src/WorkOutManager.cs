/*
 * Manages out-of-office records. It lists them by flow view, saves them together with their
 * approver, signer and participant links, loads a single record, and deletes records. It also
 * sends approval and sign-off notices as in-app business messages and, when a Weixin message
 * object is passed in, as Weixin app messages. Each instance is bound to the logged-in user
 * through the base constructor, and every data call goes through one DAL object. The save, detail,
 * delete and co-list methods log unexpected exceptions and rethrow them as ProgramException, while
 * CrmCustomException passes through unchanged. The notification methods add each send's errors to
 * the caller's msgResult instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ZalvoLio.Common;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Common.Resources;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.CommonBusiness;
using ZalvoLio.PubBusiness.CoObject;
using ZalvoLio.PubBusiness.Message;
using ZalvoLio.Common.Util;
using ZalvoLio.Business.WeiXinManage;
using ZalvoLio.Common.Exception;

namespace ZalvoLio.Plugin.WorkAttendance
{
    /// <summary>
    /// 功能说明：提供外出业务数据管理
    /// </summary>
    public class WorkOutManager : CrmBllBase
    {
        /// <summary>
        /// Created once per manager in the constructor; every table read and write in this class
        /// goes through this DAL instance.
        /// </summary>
        private readonly WorkOutManagerDAL DAL;

        /// <summary>
        /// The base class keeps the user exposed as CurrentUserInfo. That user becomes the creator,
        /// editor and message sender, and its TypeID scopes the All and co-work queries.
        /// </summary>
        public WorkOutManager(LoginUserInfo user)
            : base(user)
        {
            DAL = new WorkOutManagerDAL();
        }

        /// <summary>
        /// 方法说明：获取外出信息列表
        /// </summary>
        /// <param name="filter">外出过滤</param>
        /// <returns></returns>
        public ListAndTotalCount<WorkOutInfo> GetListData(WorkOutFileter filter)
        {
            // Widens the filter dates with ToMorning for the start and ToLateNight for the end; a
            // null bound stays null. The caller's filter object is changed in place, even when the
            // method then returns null.
            filter.WorkOutStartTime = filter.WorkOutStartTime == null ? (DateTime?)null : filter.WorkOutStartTime.Value.ToMorning();
            filter.WorkOutEndTime = filter.WorkOutEndTime == null ? (DateTime?)null : filter.WorkOutEndTime.Value.ToLateNight();
            // A missing FlowType gives null rather than an empty result, so callers must check for
            // null.
            if (filter.FlowType == null)
            {
                return null;
            }
            // Each view runs its own DAL query. TotalCount is read back from the filter after the
            // query runs, so it holds whatever value that query left on the filter.
            switch (filter.FlowType)
            {
                case FlowType.Myself:
                    {
                        var lst = DAL.GetListMine(filter).Rows.Cast<DataRow>().Select(row => new WorkOutInfo(row)).ToList();
                        return new ListAndTotalCount<WorkOutInfo> { TotalCount = filter.TotalCount, List = lst };
                    }
                case FlowType.Check:
                    {
                        var lst = DAL.GetListCheck(filter).Rows.Cast<DataRow>().Select(row => new WorkOutInfo(row)).ToList();
                        return new ListAndTotalCount<WorkOutInfo> { TotalCount = filter.TotalCount, List = lst };
                    }
                case FlowType.Sign:
                    {
                        var lst = DAL.GetListSign(filter).Rows.Cast<DataRow>().Select(row => new WorkOutInfo(row)).ToList();
                        return new ListAndTotalCount<WorkOutInfo> { TotalCount = filter.TotalCount, List = lst };
                    }
                case FlowType.All:
                    {
                        // Only the All view passes the current user's TypeID to the DAL; the other
                        // three views query with the filter alone.
                        var lst = DAL.GetListAll(CurrentUserInfo.TypeID, filter).Rows.Cast<DataRow>().Select(row => new WorkOutInfo(row)).ToList();
                        return new ListAndTotalCount<WorkOutInfo> { TotalCount = filter.TotalCount, List = lst };
                    }
            }

            // Reached for any FlowType value not handled above, which again yields null.
            return null;
        }

        /// <summary>
        /// 方法说明：保存外出信息
        /// </summary>
        /// <param name="workInfo">外出信息</param>
        /// <param name="relationInfo">关系信息</param>
        public void SaveWorkOut(WorkOutInfo workInfo, RelationInfo relationInfo)
        {
            try
            {
                // objmng writes the approver and signer links held in relationInfo; coMng writes
                // the participant links from the record to employees.
                var objmng = new FlowCoEmployeeManager(CrmBizObjectType.WorkOut, CurrentUserInfo);
                var coMng = new BasicObjectManagerDAL();
                // Overwrites whatever LeaveType the caller supplied, on both insert and edit.
                workInfo.LeaveType = 10000;
                // A blank TypeId means a new record. Any other value is treated as the id of an
                // existing record to update.
                if (string.IsNullOrWhiteSpace(workInfo.TypeId))//保存
                {
                    // A new record starts in the before-check and before-sign states, and the
                    // current user is recorded as its creator.
                    workInfo.CheckStatus = CheckStateType.CheckBefore;
                    workInfo.SignStatus = SignStateType.SignBefore;
                    workInfo.CreateTypeId = CurrentUserInfo.TypeID;
                    // A return of "0" counts as success, and only then are relations written.
                    // workInfo.TypeId is read after the insert, so the links are keyed by whatever
                    // id the insert left on the object.
                    if (DAL.InsertWorkOutInfo(workInfo) == "0")
                    {
                        objmng.RelationObject(relationInfo, workInfo.TypeId);//插入审批 签收人员
                        //插入关系信息（参与人员）
                        if (!string.IsNullOrWhiteSpace(relationInfo.Interunit))
                        {
                            // For example, "a, b,,c" splits into "a", " b", "c" (the empty entry
                            // is dropped). Each part is then trimmed to a, b, c. Duplicate ids are
                            // not merged, so each one is inserted.
                            String[] interunit = relationInfo.Interunit.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);//参与人合集
                            foreach (string typeid in interunit)//循环插入
                            {
                                // Each participant becomes an A-to-B link from this record to the
                                // employee, created by the current user.
                                coMng.InsertCoObjectRelation(CurrentUserInfo.TypeID, CoObjectDirection.AToB, CrmBizObjectType.WorkOut, workInfo.TypeId,
                                     CrmBizObjectType.Employee, typeid.Trim(), 0, "", "");
                            }
                        }
                    }
                }
                else//编辑
                {
                    // On edit the approval messages tied to this record are removed after the
                    // update attempt, whether or not the update returned "0".
                    workInfo.EditorTypeId = CurrentUserInfo.TypeID;
                    // Participant links are replaced rather than merged: all existing employee
                    // links are deleted, then the current list is reinserted. A blank Interunit
                    // therefore leaves the record with no participants.
                    if (DAL.UpdateWorkOutInfo(workInfo) == "0")
                    {
                        objmng.RelationObject(relationInfo, workInfo.TypeId);//编辑审批 签收人员
                        // Must run before the reinsert loop; otherwise the new participants would
                        // be added on top of the old ones.
                        coMng.DeleteBatchCoObjectRelation(CrmBizObjectType.WorkOut, workInfo.TypeId, CrmBizObjectType.Employee, CoObjectDirection.AToB);//先删除原有数据
                        //插入关系信息（参与人员）
                        if (!string.IsNullOrWhiteSpace(relationInfo.Interunit))
                        {
                            String[] interunit = relationInfo.Interunit.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);//参与人合集
                            foreach (string typeid in interunit)//循环插入
                            {
                                coMng.InsertCoObjectRelation(CurrentUserInfo.TypeID, CoObjectDirection.AToB, CrmBizObjectType.WorkOut, workInfo.TypeId,
                                    CrmBizObjectType.Employee, typeid.Trim(), 0, "", "");
                            }
                        }
                    }
                    //操作完成删除消息
                    MessageManager.Instance.Remove(MessageSourceType.WorkOutAudit, workInfo.TypeId);
                }
            }
            catch (CrmCustomException)
            {
                // Custom exceptions keep their type and message so upper layers can show them as
                // they are.
                throw;
            }
            catch (Exception ex)
            {
                // Anything else is logged with its full text, then replaced by a ProgramException
                // that carries only the original message.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 方法说明:获取外出详情
        /// </summary>
        /// <param name="typeId">外出标识</param>
        /// <returns>单个外出实体</returns>
        public WorkOutInfo GetWorkOutDetail(string typeId)
        {
            try
            {
                // Only the first row is used. A null or empty table raises a BusinessException
                // with the "record does not exist" text instead of returning null.
                DataTable table = DAL.SelectWorkOutDetail(typeId);
                if (table != null && table.Rows.Count > 0)
                {
                    return new WorkOutInfo(table.Rows[0]);
                }
                else
                {
                    throw new BusinessException(UILang.WorkAttendanceManage.WORKOUT_ISNOTEXIST);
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
        /// 方法说明：发送审核消息
        /// </summary>
        /// <param name="fe">协作人员</param>
        /// <param name="msgResult">消息结果</param>
        public void WorkOutCheckSend(FlowCoEmployeeInfo fe, ref CrmMsgSendResult msgResult, CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            // fe.CoObjectID is the record id. The record is reloaded here so that the status and
            // sign mode checks below see the stored values.
            WorkOutInfo workInfo = GetWorkOutDetail(fe.CoObjectID);

            if (workInfo == null) return;

            // SourceType WorkOutAudit plus the record id tie these messages to the record.
            // SaveWorkOut removes messages by the same pair after an edit.
            CrmImMessageInfo messageInfo = new CrmImMessageInfo
            {
                MsgType = MessageType.业务消息,
                SenderName = CurrentUserInfo.Name,
                SenderTypeID = CurrentUserInfo.TypeID,
                BeginSendTime = DateTime.Now,
                IsRead = false,
                SourceType = MessageSourceType.WorkOutAudit,
                SourceTypeID = fe.CoObjectID
            };
            // One list is reused for every send: each block clears it and refills it. Because
            // wxmessageinfo.toUser is set to this same list, later clears also empty the Weixin
            // object's recipients once each send is done.
            var typeIds = new List<string>();
            // The opinion is compared as exact strings; any value other than the four cases sends
            // nothing.
            switch (fe.Opinion)
            {
                case "Yes":
                    typeIds.Clear();//清除数据
                    // In sequence mode only the next approver is asked. When SelectNextCheck
                    // returns no rows, no request goes out and only the applicant is told the
                    // result.
                    if (workInfo.CheckType == CheckMethodType.Sequence)//按顺序审核
                    {
                        DataTable dt = DAL.SelectNextCheck(fe.CoObjectID);//查询下级审批的人员
                        if (dt != null && dt.Rows.Count > 0)
                        {
                            // Only the first row is used, so exactly one approver is asked at a
                            // time.
                            typeIds.Add(dt.Rows[0]["EmployeeTypeID"].ToString());
                            msgResult.Errors.AddRange(MessageManager.Instance.SendAuditRequestMsg(CurrentUserInfo, messageInfo, typeIds, CrmBizObjectType.WorkOut, workInfo.Subject, null).Errors);//发消息

                            if (wxmessageinfo != null)
                            {
                                wxmessageinfo.messagecontent = string.Format("{0}请您审批外出【{1}】", CurrentUserInfo.Name, workInfo.Subject);
                                wxmessageinfo.Title = "外出申请";
                                wxmessageinfo.toUser = typeIds;//微信发送对象
                                msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));//微信发送                     
                            }
                        }
                    }
                    // In every Yes path the applicant gets a result notice marked as not final,
                    // even when further approvers remain.
                    typeIds.Clear();//清除数据
                    typeIds.Add(workInfo.CreateTypeId);//外出申请人
                    msgResult.Errors.AddRange(MessageManager.Instance.SendAuditResultMsg(CurrentUserInfo, messageInfo, typeIds, CrmBizObjectType.WorkOut, workInfo.Subject, fe.Opinion, false, fe.Remark, null).Errors);//发消息

                    if (wxmessageinfo != null)
                    {
                        wxmessageinfo.messagecontent = string.Format("{0}已同意外出【{1}】", CurrentUserInfo.Name, workInfo.Subject);
                        wxmessageinfo.Title = "外出审批结果";
                        wxmessageinfo.toUser = typeIds;//微信发送对象
                        msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));//微信发送                     
                    }

                    // This tests the status loaded at the top, so the approval must already be
                    // stored before this call for the final notice and the sign requests to go
                    // out.
                    if (workInfo.CheckStatus == CheckStateType.CheckPass)//审批完成
                    {
                        //所有协作的人员
                        List<FlowCoEmployeeInfo> listAll = new FlowCoEmployeeManager(CrmBizObjectType.WorkOut, CurrentUserInfo).GetList(fe.CoObjectID, FlowCoEmployeeType.Principal);
                        //审批人员全部
                        List<FlowCoEmployeeInfo> listCheck = new FlowCoEmployeeManager(CrmBizObjectType.WorkOut, CurrentUserInfo).GetList(fe.CoObjectID, FlowCoEmployeeType.Check);
                        //清除数据
                        typeIds.Clear();
                        // Recipients of the final notice are the applicant, then the principals,
                        // then the approvers. The current user is skipped in both lists, but the
                        // applicant is added without that check.
                        typeIds.Add(workInfo.CreateTypeId);//申请人
                        //遍历协作人员.人员标识列表去重
                        foreach (FlowCoEmployeeInfo entity in listAll)
                        {
                            if (CurrentUserInfo.TypeID != entity.EmployeeTypeID) typeIds.Add(entity.EmployeeTypeID);
                        }
                        //遍历审核人员.人员标识列表去重
                        if (listCheck != null && listCheck.Count > 0)
                        {
                            foreach (FlowCoEmployeeInfo entity in listCheck)
                            {
                                if (CurrentUserInfo.TypeID != entity.EmployeeTypeID) typeIds.Add(entity.EmployeeTypeID);
                            }
                        }
                        if (typeIds != null && typeIds.Count > 0)
                        {
                            // From here messageInfo carries the admin name and id. The sign
                            // request further down reuses this object, so it is sent under the
                            // admin as well.
                            messageInfo.SenderName = "管理员";//获取发送消息系统管理员名称与类型id
                            messageInfo.SenderTypeID = ConstDefined.AdminTypeID;
                            // The true flag marks this as the final approval notice, unlike the
                            // earlier false sends to the applicant.
                            msgResult.Errors.AddRange(MessageManager.Instance.SendAuditResultMsg(CurrentUserInfo, messageInfo, typeIds, CrmBizObjectType.WorkOut, workInfo.Subject, fe.Opinion, true, fe.Remark, null).Errors);//发消息

                            if (wxmessageinfo != null)
                            {
                                wxmessageinfo.messagecontent = string.Format("主题为【{0}】的外出已全部审批通过", workInfo.Subject);
                                wxmessageinfo.Title = "外出审批结果";
                                wxmessageinfo.toUser = typeIds;//微信发送对象
                                msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));//微信发送                     
                            }
                        }

                        //发送签收对象
                        if (workInfo.SignType == SignMethodType.Sequence)//按顺序签收
                        {
                            //清除数据
                            typeIds.Clear();
                            // In sequence sign mode the sign request goes to every entry in
                            // listCheck, the approver list, including the current user.
                            foreach (FlowCoEmployeeInfo entity in listCheck)
                            {
                                typeIds.Add(entity.EmployeeTypeID);
                            }
                            if (typeIds != null && typeIds.Count > 0)
                            {
                                // SendSignRequestMsg is used here instead of the audit sends, with
                                // the same recipients list that was just rebuilt.
                                msgResult.Errors.AddRange(MessageManager.Instance.SendSignRequestMsg(CurrentUserInfo, messageInfo, typeIds, CrmBizObjectType.WorkOut, workInfo.Subject, null).Errors);//发消息
                                if (wxmessageinfo != null)
                                {
                                    wxmessageinfo.messagecontent = string.Format("{0}请您签收外出【{1}】", CurrentUserInfo.Name, workInfo.Subject);
                                    wxmessageinfo.Title = "外出申请";
                                    wxmessageinfo.toUser = typeIds;//微信发送对象
                                    msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));//微信发送                     
                                }
                            }
                        }
                    }
                    break;
                // On rejection the applicant is notified first, with fe.Opinion passed through.
                case "No"://否决
                    typeIds.Clear();//清除数据
                    typeIds.Add(workInfo.CreateTypeId);//外出申请人
                    msgResult.Errors.AddRange(MessageManager.Instance.SendAuditResultMsg(CurrentUserInfo, messageInfo, typeIds, CrmBizObjectType.WorkOut, workInfo.Subject, fe.Opinion, false, fe.Remark, null).Errors);//发消息

                    if (wxmessageinfo != null)
                    {
                        wxmessageinfo.messagecontent = string.Format("{0}已否决外出【{1}】", CurrentUserInfo.Name, workInfo.Subject);
                        wxmessageinfo.Title = "外出审批结果";
                        wxmessageinfo.toUser = typeIds;//微信发送对象
                        msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));//微信发送   
                    }

                    // The second notice goes to all co-employees returned by
                    // GetAllCoEmployeeExSelf, again filtered against the current user, and passes
                    // a fixed "No" opinion.
                    typeIds.Clear();//清除数据
                    //合并申请人与协作人员
                    typeIds.AddRange(from s in new FlowCoEmployeeManager(CrmBizObjectType.WorkOut, CurrentUserInfo).GetAllCoEmployeeExSelf(workInfo.TypeId) where CurrentUserInfo.TypeID != s select s);
                    // If no co-employees remain after filtering, only the applicant's notice has
                    // been sent.
                    if (typeIds.Count > 0)
                    {
                        msgResult.Errors.AddRange(MessageManager.Instance.SendAuditResultMsg(CurrentUserInfo, messageInfo, typeIds, CrmBizObjectType.WorkOut, workInfo.Subject, "No", false, fe.Remark, null).Errors);//发消息
                        if (wxmessageinfo != null)
                        {
                            wxmessageinfo.messagecontent = string.Format("{0}已否决外出【{1}】", CurrentUserInfo.Name, workInfo.Subject);
                            wxmessageinfo.Title = "外出审批结果";
                            wxmessageinfo.toUser = typeIds;//微信发送对象
                            msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));//微信发送                     
                        }
                    }
                    break;
                // A blank opinion sends nothing unless a remark was written. With a remark, the
                // co-employees except the current user, plus the applicant, all receive it.
                case "Null"://无意见

                    if (!string.IsNullOrWhiteSpace(fe.Remark))//判断批注是否为空,如果为空,不需要发送消息;不为空,发送消息
                    {
                        typeIds.Clear();//清除数据
                        //合并申请人与协作人员
                        typeIds.AddRange(new FlowCoEmployeeManager(CrmBizObjectType.WorkOut, CurrentUserInfo).GetAllCoEmployeeExSelf(workInfo.TypeId).Where(s => CurrentUserInfo.TypeID != s));
                        typeIds.Add(workInfo.CreateTypeId);
                        msgResult.Errors.AddRange(MessageManager.Instance.SendAuditResultMsg(CurrentUserInfo, messageInfo, typeIds, CrmBizObjectType.WorkOut, workInfo.Subject, fe.Opinion, false, fe.Remark, null).Errors);//发消息
                        if (wxmessageinfo != null)
                        {
                            // Placeholder order is name {0}, subject {2}, remark {1}, so the
                            // remark text appears at the end of the Weixin message.
                            wxmessageinfo.messagecontent = string.Format("{0}为【{2}】的外出写了以下审批批注：{1}", CurrentUserInfo.Name, fe.Remark, workInfo.Subject);
                            wxmessageinfo.Title = "外出审批结果";
                            wxmessageinfo.toUser = typeIds;//微信发送对象
                            msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));//微信发送                     
                        }
                    }
                    break;
                // Cancel follows the Yes flow: the next approver in sequence mode, then the
                // applicant, then the final notice and sign requests once the status is pass.
                case "Cancel"://忽略
                    //排除忽略的消息
                    //按顺序审核
                    if (workInfo.CheckType == CheckMethodType.Sequence)
                    {
                        DataTable tableIds = DAL.SelectNextCheck(fe.CoObjectID);
                        if (tableIds != null && tableIds.Rows.Count > 0)
                        {
                            // typeIds is still empty at this point because nothing has been added
                            // since it was created, so no Clear is needed before this Add.
                            typeIds.Add(tableIds.Rows[0]["EmployeeTypeID"].ToString());
                            msgResult.Errors.AddRange(MessageManager.Instance.SendAuditRequestMsg(CurrentUserInfo, messageInfo, typeIds, CrmBizObjectType.WorkOut, workInfo.Subject, null).Errors);//发消息

                            if (wxmessageinfo != null)
                            {
                                wxmessageinfo.messagecontent = string.Format("{0}请您审批外出【{1}】", CurrentUserInfo.Name, workInfo.Subject);
                                wxmessageinfo.Title = "外出申请";
                                wxmessageinfo.toUser = typeIds;//微信发送对象
                                msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));//微信发送
                            }
                        }
                    }
                    typeIds.Clear();//清除数据
                    typeIds.Add(workInfo.CreateTypeId);//外出申请人
                    msgResult.Errors.AddRange(MessageManager.Instance.SendAuditResultMsg(CurrentUserInfo, messageInfo, typeIds, CrmBizObjectType.WorkOut, workInfo.Subject, fe.Opinion, false, fe.Remark, null).Errors);//发消息

                    if (wxmessageinfo != null)
                    {
                        // The third placeholder is filled only when fe.Remark has text; otherwise
                        // nothing is appended to the message.
                        wxmessageinfo.messagecontent = string.Format("{0}对外出【{1}】的审批意见是【忽略】{2}", CurrentUserInfo.Name, workInfo.Subject, string.IsNullOrWhiteSpace(fe.Remark) ? "" : "批注如下：");
                        wxmessageinfo.Title = "外出审批结果";
                        wxmessageinfo.toUser = typeIds;//微信发送对象
                        msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));//微信发送                     
                    }

                    // Unlike the Yes branch, this copy checks listAll and listCheck for null and
                    // for being empty before looping over them.
                    if (workInfo.CheckStatus == CheckStateType.CheckPass)//审批完成
                    {
                        //所有协作的人员
                        List<FlowCoEmployeeInfo> listAll = new FlowCoEmployeeManager(CrmBizObjectType.WorkOut, CurrentUserInfo).GetList(fe.CoObjectID, FlowCoEmployeeType.Principal);
                        //审批人员全部
                        List<FlowCoEmployeeInfo> listCheck = new FlowCoEmployeeManager(CrmBizObjectType.WorkOut, CurrentUserInfo).GetList(fe.CoObjectID, FlowCoEmployeeType.Check);
                        //清除数据
                        typeIds.Clear();
                        typeIds.Add(workInfo.CreateTypeId);//申请人
                        //遍历协作人员.人员标识列表去重
                        if (listAll != null && listAll.Count > 0)
                        {
                            foreach (FlowCoEmployeeInfo entity in listAll)
                            {
                                if (CurrentUserInfo.TypeID != entity.EmployeeTypeID)
                                {
                                    typeIds.Add(entity.EmployeeTypeID);
                                }
                            }
                        }
                        //遍历审核人员.人员标识列表去重
                        if (listCheck != null && listCheck.Count > 0)
                        {
                            foreach (FlowCoEmployeeInfo entity in listCheck)
                            {
                                if (CurrentUserInfo.TypeID != entity.EmployeeTypeID)
                                {
                                    typeIds.Add(entity.EmployeeTypeID);
                                }
                            }
                        }
                        if (typeIds != null && typeIds.Count > 0)
                        {
                            messageInfo.SenderName = "管理员";//获取发送消息系统管理员名称与类型id
                            messageInfo.SenderTypeID = ConstDefined.AdminTypeID;
                            // Passes a fixed "yes" opinion instead of fe.Opinion, which is
                            // "Cancel" here, along with the final flag true.
                            msgResult.Errors.AddRange(MessageManager.Instance.SendAuditResultMsg(CurrentUserInfo, messageInfo, typeIds, CrmBizObjectType.WorkOut, workInfo.Subject, "yes", true, fe.Remark, null).Errors);//发消息

                            if (wxmessageinfo != null)
                            {
                                wxmessageinfo.messagecontent = string.Format("主题为【{0}】的外出已全部审批通过", workInfo.Subject);
                                wxmessageinfo.Title = "外出审批结果";
                                wxmessageinfo.toUser = typeIds;//微信发送对象
                                msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));//微信发送                     
                            }
                        }
                        //发送签收对象
                        typeIds.Clear();
                        // typeIds was cleared just above, so when sign mode is not sequence
                        // nothing is sent and the list stays empty.
                        if (workInfo.SignType == SignMethodType.Sequence)//按顺序签收
                        {
                            if (listCheck != null && listCheck.Count > 0)
                            {
                                foreach (FlowCoEmployeeInfo entity in listCheck)
                                {
                                    typeIds.Add(entity.EmployeeTypeID);
                                }
                            }
                            if (typeIds != null && typeIds.Count > 0)
                            {
                                // Sent under the admin sender set earlier in this branch, because
                                // messageInfo is shared.
                                msgResult.Errors.AddRange(MessageManager.Instance.SendSignRequestMsg(CurrentUserInfo, messageInfo, typeIds, CrmBizObjectType.WorkOut, workInfo.Subject, null).Errors);//发消息

                                if (wxmessageinfo != null)
                                {
                                    wxmessageinfo.messagecontent = string.Format("{0}请您签收外出【{1}】", CurrentUserInfo.Name, workInfo.Subject);
                                    wxmessageinfo.Title = "外出申请";
                                    wxmessageinfo.toUser = typeIds;//微信发送对象
                                    msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));//微信发送                     
                                }
                            }
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 方法说明：发送签收消息
        /// </summary>
        /// <param name="fe">协作人员</param>
        /// <param name="msgResult">消息结果</param>
        public void WorkOutSignSend(FlowCoEmployeeInfo fe, ref CrmMsgSendResult msgResult, CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            // Loads the record the same way WorkOutCheckSend does; an unknown id throws before any
            // message is built.
            WorkOutInfo workInfo = GetWorkOutDetail(fe.CoObjectID);

            if (workInfo == null) return;

            CrmImMessageInfo messageInfo = new CrmImMessageInfo
            {
                MsgType = MessageType.业务消息,
                SenderName = CurrentUserInfo.Name,
                SenderTypeID = CurrentUserInfo.TypeID,
                BeginSendTime = DateTime.Now,
                IsRead = false,
                SourceType = MessageSourceType.WorkOutAudit,
                SourceTypeID = fe.CoObjectID
            };

            var typeIds = new List<string>();
            // In every case only the applicant is notified. There is no default case, so any other
            // opinion value sends nothing.
            switch (fe.Opinion)
            {
                case "Yes"://同意
                    typeIds.Add(workInfo.CreateTypeId);//外出申请人
                    msgResult.Errors.AddRange(MessageManager.Instance.SendSignResultMsg(CurrentUserInfo, messageInfo, typeIds, CrmBizObjectType.WorkOut, workInfo.Subject, fe.Opinion, false, fe.Remark, null).Errors);//发消息

                    if (wxmessageinfo != null)
                    {
                        wxmessageinfo.messagecontent = string.Format("{0}已签收外出【{1}】", CurrentUserInfo.Name, workInfo.Subject);
                        wxmessageinfo.Title = "外出签收结果";
                        wxmessageinfo.toUser = typeIds;//微信发送对象
                        msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));//微信发送 
                    }
                    break;
                case "Null"://无意见
                    //发消息它一定有批注
                    if (string.IsNullOrWhiteSpace(fe.Remark))
                    {
                        // A blank opinion with no remark leaves without sending anything;
                        // msgResult is left unchanged.
                        return;
                    }
                    typeIds.Add(workInfo.CreateTypeId);//外出申请人
                    msgResult.Errors.AddRange(MessageManager.Instance.SendSignResultMsg(CurrentUserInfo, messageInfo, typeIds, CrmBizObjectType.WorkOut, workInfo.Subject, fe.Opinion, false, fe.Remark, null).Errors);//发消息

                    if (wxmessageinfo != null)
                    {
                        // Placeholder order is name {0}, subject {2}, remark {1}.
                        wxmessageinfo.messagecontent = string.Format("{0}没有签收【{2}】外出，但写了批注：{1}", CurrentUserInfo.Name, fe.Remark, workInfo.Subject);
                        wxmessageinfo.Title = "外出签收结果";
                        wxmessageinfo.toUser = typeIds;//微信发送对象
                        msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));//微信发送 
                    }
                    break;
                case "Cancel"://忽略
                    typeIds.Add(workInfo.CreateTypeId);//外出申请人
                    msgResult.Errors.AddRange(MessageManager.Instance.SendSignResultMsg(CurrentUserInfo, messageInfo, typeIds, CrmBizObjectType.WorkOut, workInfo.Subject, fe.Opinion, false, fe.Remark, null).Errors);//发消息

                    if (wxmessageinfo != null)
                    {
                        // {1} holds a marker that is added only when a remark exists, and {2}
                        // holds the subject.
                        wxmessageinfo.messagecontent = string.Format("{0}为【{2}】的外出签收意见是【忽略】{1}", CurrentUserInfo.Name, string.IsNullOrWhiteSpace(fe.Remark) ? "" : "批注如下：", workInfo.Subject);
                        wxmessageinfo.Title = "外出签收结果";
                        wxmessageinfo.toUser = typeIds;//微信发送对象
                        msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));//微信发送 
                    }
                    break;
            }
        }

        /// <summary>
        /// 方法说明：添加外出 发送审批消息
        /// </summary>
        /// <param name="lst">客户typeid集合</param>
        /// <param name="info">外出信息</param>
        public void AddWorkOutSendChk(List<string> lst, WorkOutInfo info, ref CrmMsgSendResult msgResult, CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            // SourceTypeID falls back to null when info is null; in that case nothing is sent
            // anyway.
            CrmImMessageInfo messageInfo = new CrmImMessageInfo
            {
                MsgType = MessageType.业务消息,
                SenderName = CurrentUserInfo.Name,
                SenderTypeID = CurrentUserInfo.TypeID,
                BeginSendTime = DateTime.Now,
                IsRead = false,
                SourceType = MessageSourceType.WorkOutAudit,
                SourceTypeID = info != null ? info.TypeId : null
            };
            // Nothing is sent when info is null or when lst is null or empty, and msgResult is
            // then left unchanged.
            if (info != null)
            {
                if (lst != null && lst.Count > 0)
                {
                    // lst is the recipient list for both sends. It is handed to the Weixin object
                    // as is, so the caller's list becomes toUser.
                    msgResult.Errors.AddRange(MessageManager.Instance.SendAuditRequestMsg(CurrentUserInfo, messageInfo, lst, CrmBizObjectType.WorkOut, info.Subject, null).Errors);//发消息

                    if (wxmessageinfo != null)
                    {
                        wxmessageinfo.messagecontent = string.Format("{0}请您审批【{1}】的外出。", CurrentUserInfo.Name, info.Subject);
                        wxmessageinfo.Title = "外出审批";
                        wxmessageinfo.toUser = lst;//微信发送对象
                        msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));//微信发送 
                    }
                }
            }
        }
        /// <summary>
        /// 方法说明：添加外出 发送签收消息
        /// </summary>
        /// <param name="lst">客户typeid集合</param>
        /// <param name="info">外出信息</param>
        public void AddWorkOutSendSign(List<string> lst, WorkOutInfo info, ref CrmMsgSendResult msgResult, CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            // Same shape as AddWorkOutSendChk, but it sends sign requests instead of approval
            // requests.
            CrmImMessageInfo messageInfo = new CrmImMessageInfo
            {
                MsgType = MessageType.业务消息,
                SenderName = CurrentUserInfo.Name,
                SenderTypeID = CurrentUserInfo.TypeID,
                BeginSendTime = DateTime.Now,
                IsRead = false,
                SourceType = MessageSourceType.WorkOutAudit,
                SourceTypeID = info != null ? info.TypeId : null
            };
            if (info != null)
            {
                if (lst != null && lst.Count > 0)
                {
                    // Sent only when info is set and lst has at least one id.
                    msgResult.Errors.AddRange(MessageManager.Instance.SendSignRequestMsg(CurrentUserInfo, messageInfo, lst, CrmBizObjectType.WorkOut, info.Subject, null).Errors);//发消息

                    if (wxmessageinfo != null)
                    {
                        wxmessageinfo.messagecontent = string.Format("{0}请您签收【{1}】的外出。", CurrentUserInfo.Name, info.Subject);
                        wxmessageinfo.Title = "外出签收";
                        wxmessageinfo.toUser = lst;//微信发送对象
                        msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));//微信发送 
                    }
                }
            }
        }

        /// <summary>
        /// 方法说明：根据外出标识，删除外出</summary>
        /// <param name="typeId">外出标识</param>
        public void Remove(string typeId)
        {
            try
            {
                var annexMng = new AnnexManager(CurrentUserInfo);
                var coObjMng = new BasicObjectManagerDAL();
                // The three deletes run as separate calls in this order: the record row, its
                // attachments, then all of its A-to-B links. If a later call throws, the earlier
                // deletes are not undone here.
                DAL.DeleteWorkOutInfo(typeId);  //删除表格
                annexMng.DelAll(CrmBizObjectType.WorkOut, typeId);//删除附件
                // This overload takes no target type, so it covers every A-to-B link from the
                // record, not only the employee links that SaveWorkOut replaces.
                coObjMng.DeleteBatchCoObjectRelation(CoObjectDirection.AToB, CrmBizObjectType.WorkOut, typeId);//删除关系人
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
        /// 方法说明：获取外出协同列表
        /// </summary>
        /// <param name="filter">外出过滤</param>
        /// <returns>外出信息集合</returns>
        public ListAndTotalCount<WorkOutInfo> GetCoWorkOutList(WorkOutFileter filter)
        {
            try
            {
                int totalCount;
                // Scoped by the current user's TypeID; the total count comes back through the out
                // parameter.
                DataTable table = DAL.GetCoWorkOutList(CurrentUserInfo.TypeID, filter, out totalCount);
                // The result is never null. With no rows it holds an empty list, and TotalCount is
                // whatever the DAL returned.
                ListAndTotalCount<WorkOutInfo> data = new ListAndTotalCount<WorkOutInfo>
                {
                    List = new List<WorkOutInfo>(),
                    TotalCount = totalCount
                };
                if (table != null && table.Rows.Count > 0)
                {
                    foreach (DataRow row in table.Rows)
                    {
                        data.List.Add(new WorkOutInfo(row));
                    }
                }
                return data;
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
