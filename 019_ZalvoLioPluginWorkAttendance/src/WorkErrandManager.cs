/*
 * Turns business-trip (work errand) records into stored rows and notification messages, on behalf
 * of the logged-in user passed to the constructor. GetListData and GetCoWorkErrandList page
 * through records, GetWorkErrandDetail builds one record with its trip lines and each line's
 * co-unit rows, and SaveWorkErrand serialises the lines to XML before inserting or updating. The
 * two ...CheckSend/SignSend methods reload the record and pick recipients by the opinion string;
 * the two AddWorkErrandSend... methods notify an explicit recipient list. Messages go both to the
 * in-app MessageManager and, when a CRMWeiXinNewsInfo is passed, to CRMWeixinAppManager, with
 * every send's errors collected into the caller's CrmMsgSendResult.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Security;
using ZalvoLio.Model;
using ZalvoLio.Common;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Util;
using ZalvoLio.PubBusiness.CommonBusiness;
using ZalvoLio.PubBusiness.CoObject;
using ZalvoLio.PubBusiness.Message;
// (namespace ZalvoLio.Business.WorkAttendanceModel is not held by any file; its models are in ZalvoLio.Plugin.WorkAttendance)
using ZalvoLio.Business.WeiXinManage;

namespace ZalvoLio.Plugin.WorkAttendance
{
    /// <summary>
    /// Business-layer manager for trip records; CurrentUserInfo, Logger and the error-wrapping
    /// pattern used throughout come from CrmBllBase.
    /// </summary>
    public class WorkErrandManager : CrmBllBase
    {
        /// <summary>
        /// Data-access object created once per manager in the constructor and used by every query
        /// and write below.
        /// </summary>
        private WorkErrandManagerDAL DAL = null;

        /// <summary>
        /// The user passed here becomes CurrentUserInfo, which stamps creator and editor IDs,
        /// scopes the "All" and co-list queries, and acts as sender of every message.
        /// </summary>
        public WorkErrandManager(LoginUserInfo user)
            : base(user)
        {
            this.DAL = new WorkErrandManagerDAL();
        }


        /// <summary>
        /// 获取列表
        /// </summary>
        /// <returns></returns>
        public ListAndTotalCount<WorkErrandInfo> GetListData(WorkErrandFileter filter)
        {

            // Both bounds are rewritten on the caller's filter object itself; null bounds stay
            // null, so an open-ended range remains open. The end bound goes through ToLateNight
            // rather than ToMorning.
            filter.WorkErrandStartTime = filter.WorkErrandStartTime == null ? null : (DateTime?)filter.WorkErrandStartTime.Value.ToMorning();
            filter.WorkErrandEndTime = filter.WorkErrandEndTime == null ? null : (DateTime?)filter.WorkErrandEndTime.Value.ToLateNight();

            // The flow type picks the DAL query: own records, records to check, records to sign,
            // or all records for the current user's TypeID. A null FlowType, or any value not in
            // the four cases, falls through to the null return at the end.
            if (filter.FlowType != null)
            {
                switch (filter.FlowType.GetValueOrDefault())
                {
                    case FlowType.Myself:
                        {
                            // Each returned row becomes one WorkErrandInfo in row order;
                            // TotalCount is taken from filter.TotalCount after the DAL call, not
                            // counted from the returned table.
                            List<WorkErrandInfo> infos = DAL.GetListMine(filter).Rows.Cast<DataRow>().Select(row => new WorkErrandInfo(row)).ToList();
                            return new ListAndTotalCount<WorkErrandInfo>() { TotalCount = filter.TotalCount, List = infos };
                        }
                    case FlowType.Check:
                        {
                            List<WorkErrandInfo> infos = DAL.GetListCheck(filter).Rows.Cast<DataRow>().Select(row => new WorkErrandInfo(row)).ToList();
                            return new ListAndTotalCount<WorkErrandInfo>() { TotalCount = filter.TotalCount, List = infos };
                        }
                    case FlowType.Sign:
                        {
                            List<WorkErrandInfo> infos = DAL.GetListSign(filter).Rows.Cast<DataRow>().Select(row => new WorkErrandInfo(row)).ToList();
                            return new ListAndTotalCount<WorkErrandInfo>() { TotalCount = filter.TotalCount, List = infos };
                        }
                    case FlowType.All:
                        {
                            // Only this query passes the current user's TypeID in; the other three
                            // receive the filter alone.
                            List<WorkErrandInfo> infos = DAL.GetListAll(CurrentUserInfo.TypeID, filter).Rows.Cast<DataRow>().Select(row => new WorkErrandInfo(row)).ToList();
                            return new ListAndTotalCount<WorkErrandInfo>() { TotalCount = filter.TotalCount, List = infos };
                        }
                }
            }
            // Callers get null rather than an empty list when no flow type matched, unlike
            // GetCoWorkErrandList, which always returns a list.
            return null;
        }


        /// <summary>
        /// 保存出差信息
        /// </summary>
        public void SaveWorkErrand(WorkErrandInfo workInfo, RelationInfo relationInfo)
        {
            // CrmCustomException passes through unchanged; any other exception is logged in full
            // and replaced by a ProgramException carrying only its message.
            try
            {
                FlowCoEmployeeManager flowCoEmployeeManager = new FlowCoEmployeeManager(CrmBizObjectType.WorkErrand, CurrentUserInfo);
                BasicObjectManagerDAL basicObjectDal = new BasicObjectManagerDAL();
                // Every record saved here gets LeaveType 20000, whatever the caller set.
                workInfo.LeaveType = 20000;
                StringBuilder sbItems = new StringBuilder();
                StringBuilder sbInterunitItems = new StringBuilder();

                // Parallel lists: index i of itemids and rowids describe the same co-unit row. For
                // example, two trip lines with two and one co-units give three entries in each, in
                // line order, then sub-row order.
                List<string> itemids = new List<string>();
                List<string> rowids = new List<string>();
                // When there are no lines, both builders stay empty and empty strings reach the
                // DAL instead of an empty Root element.
                if (workInfo.Items != null && workInfo.Items.Count > 0)
                {
                    //出差单的出差行项目xml
                    sbItems.Append("<Root>");
                    // One Item element per trip line; every attribute value passes through
                    // XmlAttr, so quotes, ampersands and angle brackets in addresses or notes
                    // cannot break the XML. Times and RowIndex are written with their default
                    // ToString form.
                    sbItems.Append(string.Join("", workInfo.Items.Select(item => string.Format("<Item WorkErrandStartAddress=\"{0}\" WorkErrandEndAddress=\"{1}\" WorkErrandStartTime=\"{2}\" WorkErrandEndTime=\"{3}\" WorkErrandNote=\"{4}\" RowIndex=\"{5}\"></Item>", XmlAttr(item.WorkErrandStartAddress), XmlAttr(item.WorkErrandEndAddress), XmlAttr(item.WorkErrandStartTime), XmlAttr(item.WorkErrandEndTime), XmlAttr(item.WorkErrandNote), XmlAttr(item.RowIndex)))));
                    sbItems.Append("</Root>");
                    //出差单的行项目的协办人的xml
                    sbInterunitItems.Append("<Root>");
                    foreach (var item in workInfo.Items)
                    {
                        if (item.Items != null && item.Items.Count > 0)
                        {
                            // ErrandItemId is written as 0 for every co-unit element; each element
                            // carries only the co-unit's InterunitTypeId and its own RowIndex.
                            sbInterunitItems.Append(string.Join("", item.Items.Select(subItem => string.Format("<Item ErrandItemId=\"{0}\" InterunitTypeId=\"{1}\" RowIndex=\"{2}\"></Item>", 0, XmlAttr(subItem.InterunitTypeId), XmlAttr(subItem.RowIndex)))));
                            // The same sub-rows are recorded again here so that relation rows can
                            // be written after the save, one per co-unit.
                            foreach (var subItem in item.Items)
                            {
                                itemids.Add(subItem.InterunitTypeId);
                                rowids.Add(subItem.RowIndex.ToString());
                            }
                        }
                    }
                    sbInterunitItems.Append("</Root>");
                }

                // A blank TypeId means a new record. It starts in the before-check and before-sign
                // states and is owned by the current user; a non-blank TypeId means an update.
                if (string.IsNullOrWhiteSpace(workInfo.TypeId))
                {
                    workInfo.CheckStatus = CheckStateType.CheckBefore;
                    workInfo.SignStatus = SignStateType.SignBefore;
                    workInfo.CreateTypeId = this.CurrentUserInfo.TypeID;

                    // Relations are written only when the DAL returns the string "0"; any other
                    // result skips them silently without throwing. The relation calls use
                    // workInfo.TypeId as it stands after the insert call.
                    if (DAL.InsertWorkErrandInfo(workInfo, sbItems.ToString(), sbInterunitItems.ToString())=="0")
                    {
                        //保存出差的协办信息
                        flowCoEmployeeManager.RelationObject(relationInfo, workInfo.TypeId);
                        //保存出差行的协办人信息
                        if (itemids.Count > 0)
                        {
                            // One co-object relation per co-unit, from this trip to the Interunit
                            // object, tagged with the sub-row's RowIndex as text.
                            for (int i = 0; i < itemids.Count; i++)
                            {
                                basicObjectDal.InsertCoObjectRelation(this.CurrentUserInfo.TypeID, CoObjectDirection.AToB, CrmBizObjectType.WorkErrand, workInfo.TypeId, CrmBizObjectType.Interunit, itemids[i], 0, "", rowids[i]);
                            }
                        }
                    }
                }
                else
                {
                    // Only the editor ID is stamped on update; check and sign states keep whatever
                    // the caller's object holds.
                    workInfo.EditorTypeId = this.CurrentUserInfo.TypeID;

                    // On a "0" result, the trip's co-unit relations in the A-to-B direction are
                    // all deleted and then rebuilt from the current lines, so removed co-units do
                    // not linger. The pending audit message is removed whether or not the update
                    // returned "0".
                    if (DAL.UpdateWorkErrandInfo(workInfo, sbItems.ToString(), sbInterunitItems.ToString())=="0")
                    {
                        //保存出差的协办信息
                        flowCoEmployeeManager.RelationObject(relationInfo, workInfo.TypeId);

                        //出差时调整，重新保存出差行的协办人信息
                        basicObjectDal.DeleteBatchCoObjectRelation(CrmBizObjectType.WorkErrand, workInfo.TypeId, CrmBizObjectType.Interunit, CoObjectDirection.AToB);
                        if (itemids.Count > 0)
                        {
                            for (int i = 0; i < itemids.Count; i++)
                            {
                                basicObjectDal.InsertCoObjectRelation(this.CurrentUserInfo.TypeID, CoObjectDirection.AToB, CrmBizObjectType.WorkErrand, workInfo.TypeId, CrmBizObjectType.Interunit, itemids[i], 0, "", rowids[i]);
                            }
                        }
                    }
                    //需要保存时，清除之前的消息提醒，否则，在消息提醒界面，会出现直接提交成功的
                    MessageManager.Instance.Remove(MessageSourceType.WorkErrandAudit, workInfo.TypeId);
                }
            }
            catch (CrmCustomException)
            {
                // Custom business exceptions keep their type and message for the caller.
                throw;
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                // The full exception, stack trace included, goes only to the log; callers see a
                // ProgramException built from the message text.
                throw new ProgramException(ex.Message);
            }
        }


        /// <summary>
        /// Escapes a value for use inside a double-quoted XML attribute. null becomes an empty
        /// string; otherwise SecurityElement.Escape replaces &lt; &gt; &amp; " ' with entities, so
        /// A&amp;B "x" becomes A&amp;amp;B &amp;quot;x&amp;quot;.
        /// </summary>
        private static string XmlAttr(object value)
        {
            if (value == null)
            {
                return string.Empty;
            }
            return SecurityElement.Escape(value.ToString()) ?? string.Empty;
        }


        /// <summary>
        /// 根据typeid获取出差信息
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        public WorkErrandInfo GetWorkErrandDetail(string typeId)
        {
            try
            {
                // Only the first row of the detail table is used; no row raises BusinessException,
                // so this method never returns null.
                DataTable dt = DAL.SelectWorkErrandDetail(typeId);
                if (dt != null && dt.Rows.Count > 0)
                {
                    // The item query uses the TypeId read back from the row, and each item then
                    // gets its own co-unit query, so a trip with N lines costs N+2 queries.
                    WorkErrandInfo wInfo = new WorkErrandInfo(dt.Rows[0]);
                    DataTable itemTable = DAL.SelectWorkErrandItems(wInfo.TypeId);
                    wInfo.Items = new List<WorkErrandItemInfo>();
                    foreach (DataRow dr in itemTable.Rows)
                    {
                        WorkErrandItemInfo wefInfo = new WorkErrandItemInfo(dr);
                        // Each item row must have a non-null ID; otherwise .Value throws, and the
                        // catch below reports it as a ProgramException.
                        DataTable interunitTable = DAL.SelectWorkErrandItemsCoInterunitList(wefInfo.ID.Value);
                        wefInfo.Items = new List<WorkErrandItemCoInterunitInfo>();
                        foreach (DataRow interunitRow in interunitTable.Rows)
                        {
                            wefInfo.Items.Add(new WorkErrandItemCoInterunitInfo(interunitRow));
                        }
                        wInfo.Items.Add(wefInfo);
                    }

                    return wInfo;
                }
                else
                {
                    // A missing record surfaces as a business error with the localized "does not
                    // exist" text.
                    throw new BusinessException(UILang.WorkAttendanceManage.WORKOUT_ISNOTEXIST);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 出差审批通知
        /// </summary>
        /// <param name="fe"></param>
        /// <param name="wxmessageinfo">信息推送：不为空时推送信息</param>
        /// <param name="msgResult"></param>
        public void WorkErrandCheckSend(FlowCoEmployeeInfo fe, ref CrmMsgSendResult msgResult, CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            // The record is reloaded from storage, so CheckStatus, CheckType and SignType reflect
            // what was saved before this call, not the caller's copy. GetWorkErrandDetail throws
            // when the record is missing.
            WorkErrandInfo wInfo = GetWorkErrandDetail(fe.CoObjectID);

            if (wInfo == null) return;

            // One message template is shared by every send below; later steps change its sender
            // fields, and those changes carry into the sends that follow.
            CrmImMessageInfo item = new CrmImMessageInfo()
            {
                MsgType = MessageType.System,
                SenderName = CurrentUserInfo.Name,
                SenderTypeID = this.CurrentUserInfo.TypeID,
                BeginSendTime = DateTime.Now,
                IsRead = false,
                SourceType = MessageSourceType.WorkErrandAudit,
                SourceTypeID = fe.CoObjectID,
            };
            List<string> list = new List<string>();

            // Opinion is matched as an exact string: "Yes", "No", "Null" or "Cancel". Any other
            // value, including different casing, sends nothing.
            switch (fe.Opinion)
            {
                case "Yes":
                    //-1._1:判断还需要不需要审批（1.创建人 2.审批步骤为顺序审批  && 是否还有下个审批人）
                    list.Clear();
                    // Only sequential approval hands on to a next approver, and only the first row
                    // from SelectNextCheck is notified. Parallel approval skips straight to
                    // notifying the creator.
                    if (wInfo.CheckType==Model.CheckMethodType.Sequence)
                    {
                        DataTable nextCheckList = DAL.SelectNextCheck(fe.CoObjectID);
                        if (nextCheckList != null && nextCheckList.Rows.Count > 0)
                        {
                            list.Add(nextCheckList.Rows[0]["EmployeeTypeID"].ToString());
                            //-3.1:审批人是顺序审批且还有下一节点审批人，发送消息
                            msgResult.Errors.AddRange(MessageManager.Instance.SendAuditRequestMsg(this.CurrentUserInfo, item, list, CrmBizObjectType.WorkErrand, wInfo.Subject, null).Errors);
                            //信息推送
                            if (wxmessageinfo != null)
                            {
                                wxmessageinfo.messagecontent = string.Format("{0}请您审批出差【{1}】", this.CurrentUserInfo.Name, wInfo.Subject);
                                wxmessageinfo.Title = "出差申请";
                                // toUser holds the same list object that later Clear and Add calls
                                // reuse, so each push is sent before the list is changed and is
                                // not kept afterwards.
                                wxmessageinfo.toUser = list;
                                msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                            }
                        }
                    }
                    //-2._1:给创建人发送消息
                    list.Clear();
                    // The creator always receives the approval result, even when the creator is
                    // also the current approver.
                    list.Add(wInfo.CreateTypeId);
                    msgResult.Errors.AddRange(MessageManager.Instance.SendAuditResultMsg(this.CurrentUserInfo, item, list, CrmBizObjectType.WorkErrand, wInfo.Subject, fe.Opinion, false, fe.Remark, null).Errors);
                    //信息推送
                    if (wxmessageinfo != null)
                    {
                        wxmessageinfo.messagecontent = string.Format("{0}已同意出差【{1}】", this.CurrentUserInfo.Name, wInfo.Subject);
                        wxmessageinfo.Title = "出差审批结果";
                        wxmessageinfo.toUser = list;
                        msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                    }
                    //-3._1:全部审批通过时发送消息
                    if (wInfo.CheckStatus == CheckStateType.CheckPass)
                    {
                        // Only when the stored status is fully passed: approvers and signers are
                        // loaded fresh so the "all approved" notice can reach everyone involved.
                        List<FlowCoEmployeeInfo> chkFeAll = new FlowCoEmployeeManager(CrmBizObjectType.WorkErrand, CurrentUserInfo).GetList(fe.CoObjectID, FlowCoEmployeeType.Check);
                        List<FlowCoEmployeeInfo> signFeAll = new FlowCoEmployeeManager(CrmBizObjectType.WorkErrand, CurrentUserInfo).GetList(fe.CoObjectID, FlowCoEmployeeType.Sign);
                        //-3.1: 审批人审批通过，所有审批人通过，发送消息给创建人和审批人，审批人（除了自己）
                        list.Clear();
                        // The recipients are the creator plus every approver and signer except the
                        // current user. There is no de-duplication, so a person who is both
                        // creator and approver is listed twice.
                        list.Add(wInfo.CreateTypeId);
                        // chkFeAll is iterated without a null check, unlike signFeAll below and
                        // the Cancel branch.
                        foreach (FlowCoEmployeeInfo cEm in chkFeAll)
                        {
                            if (this.CurrentUserInfo.TypeID != cEm.EmployeeTypeID)
                            {
                                list.Add(cEm.EmployeeTypeID);
                            }
                        }
                        // The sign-off list gets a null and count check here.
                        if (signFeAll != null && signFeAll.Count > 0)
                        {
                            foreach (FlowCoEmployeeInfo cEm in signFeAll)
                            {
                                if (this.CurrentUserInfo.TypeID != cEm.EmployeeTypeID)
                                {
                                    list.Add(cEm.EmployeeTypeID);
                                }
                            }
                        }
                        if (list != null && list.Count > 0)
                        {
                            // From here on the shared template is sent as the administrator, so
                            // the sign request sent below carries the administrator's name and ID
                            // as well.
                            item.SenderName = "管理员";
                            item.SenderTypeID = ConstDefined.AdminTypeID;
                            msgResult.Errors.AddRange(MessageManager.Instance.SendAuditResultMsg(this.CurrentUserInfo, item, list, CrmBizObjectType.WorkErrand, wInfo.Subject, fe.Opinion, true, fe.Remark, null).Errors);

                            //信息推送
                            if (wxmessageinfo != null)
                            {
                                wxmessageinfo.messagecontent = string.Format("主题为【{0}】的出差已全部审批通过", wInfo.Subject);
                                wxmessageinfo.Title = "出差审批结果";
                                wxmessageinfo.toUser = list;
                                msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                            }
                        }

                        //-4._1:审批通过，需要签收，给所有签收人发消息
                        if (wInfo.SignType == Model.SignMethodType.Sequence)
                        {
                            // For sequential sign-off, every signer in the list is asked to sign
                            // in this one send; the current user is not excluded here.
                            list.Clear();
                            // signFeAll is iterated without a null check here, so a null sign-off
                            // list would throw.
                            foreach (FlowCoEmployeeInfo cEm in signFeAll)
                            {
                                list.Add(cEm.EmployeeTypeID);
                            }
                            if (list != null && list.Count > 0)
                            {
                                msgResult.Errors.AddRange(MessageManager.Instance.SendSignRequestMsg(this.CurrentUserInfo, item, list, CrmBizObjectType.WorkErrand, wInfo.Subject, null).Errors);

                                //信息推送
                                if (wxmessageinfo != null)
                                {
                                    wxmessageinfo.messagecontent = string.Format("{0}请您签收出差【{1}】", this.CurrentUserInfo.Name, wInfo.Subject);
                                    wxmessageinfo.Title = "出差申请";
                                    wxmessageinfo.toUser = list;
                                    msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                                }
                            }
                        }

                    }
                    break;

                // A rejection notifies the creator first, then every other co-employee of the trip
                // except the current user.
                case "No":
                    //-1._1:不同意时，给创建人发消息，给其他操作人发消息（除了自己）
                    list.Clear();
                    list.Add(wInfo.CreateTypeId);
                    msgResult.Errors.AddRange(MessageManager.Instance.SendAuditResultMsg(this.CurrentUserInfo, item, list, CrmBizObjectType.WorkErrand, wInfo.Subject, fe.Opinion, false, fe.Remark, null).Errors);

                    //信息推送
                    if (wxmessageinfo != null)
                    {
                        wxmessageinfo.messagecontent = string.Format("{0}已否决出差【{1}】", this.CurrentUserInfo.Name, wInfo.Subject);
                        wxmessageinfo.Title = "出差审批结果";
                        wxmessageinfo.toUser = list;
                        msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                    }

                    list.Clear();
                    // The list of co-employees from GetAllCoEmployeeExSelf is filtered again
                    // against the current user's TypeID before it is used.
                    List<string> empAll = new FlowCoEmployeeManager(CrmBizObjectType.WorkErrand, CurrentUserInfo).GetAllCoEmployeeExSelf(wInfo.TypeId);
                    list.AddRange(empAll.Where(s => { return CurrentUserInfo.TypeID != s; }));
                    if (list.Count > 0)
                    {
                        msgResult.Errors.AddRange(MessageManager.Instance.SendAuditResultMsg(this.CurrentUserInfo, item, list, CrmBizObjectType.WorkErrand, wInfo.Subject, "No", false, fe.Remark, null).Errors);
                        //信息推送
                        if (wxmessageinfo != null)
                        {
                            wxmessageinfo.messagecontent = string.Format("{0}已否决出差【{1}】", this.CurrentUserInfo.Name, wInfo.Subject);
                            wxmessageinfo.Title = "出差审批结果";
                            wxmessageinfo.toUser = list;
                            msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                        }

                    }
                    break;
                // An opinion of "Null" sends only when a remark is present, and then goes to all
                // co-employees plus the creator.
                case "Null":
                    //remark是不为空时，需要通知所有操作人
                    if (!string.IsNullOrWhiteSpace(fe.Remark))
                    {
                        list.Clear();
                        // Reuses the empAll variable declared in the "No" section, since all
                        // sections of one switch share one scope.
                        empAll = new FlowCoEmployeeManager(CrmBizObjectType.WorkErrand, CurrentUserInfo).GetAllCoEmployeeExSelf(wInfo.TypeId);
                        list.AddRange(empAll.Where(s => { return CurrentUserInfo.TypeID != s; }));
                        // The creator is appended after the others without a duplicate check.
                        list.Add(wInfo.CreateTypeId);
                        msgResult.Errors.AddRange(MessageManager.Instance.SendAuditResultMsg(this.CurrentUserInfo, item, list, CrmBizObjectType.WorkErrand, wInfo.Subject, fe.Opinion, false, fe.Remark, null).Errors);
                        //信息推送
                        if (wxmessageinfo != null)
                        {
                            wxmessageinfo.messagecontent = string.Format("【{0}】为出差写了以下审批批注：{1}", this.CurrentUserInfo.Name, fe.Remark);
                            wxmessageinfo.Title = "出差审批结果";
                            wxmessageinfo.toUser = list;
                            msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                        }
                    }
                    break;
                // Cancel follows the same shape as "Yes": hand on to the next sequential approver,
                // tell the creator, then send the all-passed and sign-request notices if the
                // stored status is fully passed.
                case "Cancel":
                    list.Clear();
                    //-1._2:取消时，顺序审批后面还有人，要通知下一个人
                    if (wInfo.CheckType == Model.CheckMethodType.Sequence)
                    {
                        DataTable nextCheckList = DAL.SelectNextCheck(fe.CoObjectID);
                        if (nextCheckList != null && nextCheckList.Rows.Count > 0)
                        {
                            list.Add(nextCheckList.Rows[0]["EmployeeTypeID"].ToString());
                            //-3.1:审批人是顺序审批且还有下一节点审批人，发送消息
                            msgResult.Errors.AddRange(MessageManager.Instance.SendAuditRequestMsg(this.CurrentUserInfo, item, list, CrmBizObjectType.WorkErrand, wInfo.Subject, null).Errors);
                            //信息推送
                            if (wxmessageinfo != null)
                            {
                                wxmessageinfo.messagecontent = string.Format("{0}请您审批出差【{1}】", this.CurrentUserInfo.Name, wInfo.Subject);
                                wxmessageinfo.Title = "出差申请";
                                wxmessageinfo.toUser = list;
                                msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                            }
                        }
                    }
                    //-2._2:忽略给创建人发消息，发送消息给创建人
                    list.Clear();
                    // The creator is told the outcome with the caller's opinion string and remark.
                    list.Add(wInfo.CreateTypeId);
                    msgResult.Errors.AddRange(MessageManager.Instance.SendAuditResultMsg(this.CurrentUserInfo, item, list, CrmBizObjectType.WorkErrand, wInfo.Subject, fe.Opinion, false, fe.Remark, null).Errors);
                    //信息推送
                    if (wxmessageinfo != null)
                    {
                        wxmessageinfo.messagecontent = string.Format("{0}对出差【{1}】的审批意见是【忽略】{2}", this.CurrentUserInfo.Name, wInfo.Subject, string.IsNullOrWhiteSpace(fe.Remark) ? "" : "批注如下：");
                        wxmessageinfo.Title = "出差审批结果";
                        wxmessageinfo.toUser = list;
                        msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                    }

                    //-3：忽略，判断是否全部审核通过
                    if (wInfo.CheckStatus == CheckStateType.CheckPass)
                    {

                        // Unlike the "Yes" path, both the approver and signer lists are
                        // null-checked before use here.
                        List<FlowCoEmployeeInfo> chkFeAll = new FlowCoEmployeeManager(CrmBizObjectType.WorkErrand, CurrentUserInfo).GetList(fe.CoObjectID, FlowCoEmployeeType.Check);
                        List<FlowCoEmployeeInfo> signFeAll = new FlowCoEmployeeManager(CrmBizObjectType.WorkErrand, CurrentUserInfo).GetList(fe.CoObjectID, FlowCoEmployeeType.Sign);

                        //-3.1: 审批人审批通过，所有审批人通过，发送消息给创建人和审批人（除了自己外）
                        list.Clear();
                        list.Add(wInfo.CreateTypeId);
                        if (chkFeAll != null && chkFeAll.Count > 0)
                        {
                            foreach (FlowCoEmployeeInfo cEm in chkFeAll)
                            {
                                if (this.CurrentUserInfo.TypeID != cEm.EmployeeTypeID)
                                {
                                    list.Add(cEm.EmployeeTypeID);
                                }
                            }
                        }
                        if (signFeAll != null && signFeAll.Count > 0)
                        {
                            foreach (FlowCoEmployeeInfo cEm in signFeAll)
                            {
                                if (this.CurrentUserInfo.TypeID != cEm.EmployeeTypeID)
                                {
                                    list.Add(cEm.EmployeeTypeID);
                                }
                            }
                        }
                        if (list != null && list.Count > 0)
                        {
                            item.SenderName = "管理员";
                            item.SenderTypeID = ConstDefined.AdminTypeID;
                            msgResult.Errors.AddRange(MessageManager.Instance.SendAuditResultMsg(this.CurrentUserInfo, item, list, CrmBizObjectType.WorkErrand, wInfo.Subject, "yes", true, fe.Remark, null).Errors);
                            //信息推送
                            if (wxmessageinfo != null)
                            {
                                wxmessageinfo.messagecontent = string.Format("主题为【{0}】的出差已全部审批通过", wInfo.Subject);
                                wxmessageinfo.Title = "出差审批结果";
                                wxmessageinfo.toUser = list;
                                msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                            }
                        }

                        // The list is emptied before the sign-request step, so recipients of the
                        // all-passed notice are not carried over.
                        list.Clear();
                        //-4._2:忽略，需要签收，给所有签收人发消息
                        if (wInfo.SignType == Model.SignMethodType.Sequence)
                        {
                            if (signFeAll != null && signFeAll.Count > 0)
                            {
                                foreach (FlowCoEmployeeInfo cEm in signFeAll)
                                {
                                    list.Add(cEm.EmployeeTypeID);
                                }
                            }
                            if (list != null && list.Count > 0)
                            {
                                msgResult.Errors.AddRange(MessageManager.Instance.SendSignRequestMsg(this.CurrentUserInfo, item, list, CrmBizObjectType.WorkErrand, wInfo.Subject, null).Errors);
                                //信息推送
                                if (wxmessageinfo != null)
                                {
                                    wxmessageinfo.messagecontent = string.Format("{0}请您签收出差【{1}】", this.CurrentUserInfo.Name, wInfo.Subject);
                                    wxmessageinfo.Title = "出差申请";
                                    wxmessageinfo.toUser = list;
                                    msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                                }
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// 出差签收
        /// </summary>
        /// <param name="fe"></param>
        /// <param name="wxmessageinfo">信息推送：不为空时推送信息</param>
        /// <param name="msgResult"></param>
        public void WorkErrandSignSend(FlowCoEmployeeInfo fe, ref CrmMsgSendResult msgResult, CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            // Like the check flow, the record is reloaded, and a missing record throws from
            // GetWorkErrandDetail.
            WorkErrandInfo wInfo = GetWorkErrandDetail(fe.CoObjectID);
            if (wInfo == null) return;
            CrmImMessageInfo item = new CrmImMessageInfo()
            {
                MsgType = MessageType.System,
                SenderName = CurrentUserInfo.Name,
                SenderTypeID = this.CurrentUserInfo.TypeID,
                BeginSendTime = DateTime.Now,
                IsRead = false,
                SourceType = MessageSourceType.WorkErrandAudit,
                SourceTypeID = fe.CoObjectID,
            };
            List<string> list = new List<string>();

            // Each sign outcome goes only to the creator. "Null" sends only with a remark; values
            // other than "Yes", "Null" and "Cancel" send nothing.
            switch (fe.Opinion)
            {
                case "Yes":
                    //-1._1:签收时，给发起人发送消息
                    list.Add(wInfo.CreateTypeId);
                    msgResult.Errors.AddRange(MessageManager.Instance.SendSignResultMsg(this.CurrentUserInfo, item, list, CrmBizObjectType.WorkErrand, wInfo.Subject, fe.Opinion, false, fe.Remark, null).Errors);
                    //信息推送
                    if (wxmessageinfo != null)
                    {
                        wxmessageinfo.messagecontent = string.Format("{0}已签收出差【{1}】", this.CurrentUserInfo.Name, wInfo.Subject);
                        wxmessageinfo.Title = "出差签收结果";
                        wxmessageinfo.toUser = list;
                        msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                    }
                    break;
                case "Null":
                    //-2._2:忽略时，有备注内容，发送备注信息给发起人
                    if (!string.IsNullOrWhiteSpace(fe.Remark))
                    {
                        list.Add(wInfo.CreateTypeId);
                        msgResult.Errors.AddRange(MessageManager.Instance.SendSignResultMsg(this.CurrentUserInfo, item, list, CrmBizObjectType.WorkErrand, wInfo.Subject, fe.Opinion, false, fe.Remark, null).Errors);
                        //信息推送
                        if (wxmessageinfo != null)
                        {
                            // Placeholders are used out of order: {0} is the user's name, {2} the
                            // subject and {1} the remark.
                            wxmessageinfo.messagecontent = string.Format("{0}没有签收【{2}】的出差，但写了批注：{1}", this.CurrentUserInfo.Name, fe.Remark, wInfo.Subject);
                            wxmessageinfo.Title = "出差签收结果";
                            wxmessageinfo.toUser = list;
                            msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                        }
                    }
                    break;
                case "Cancel":
                    //-1._2:忽略时，签收时，给发起人发送消息
                    list.Add(wInfo.CreateTypeId);
                    msgResult.Errors.AddRange(MessageManager.Instance.SendSignResultMsg(this.CurrentUserInfo, item, list, CrmBizObjectType.WorkErrand, wInfo.Subject, fe.Opinion, false, fe.Remark, null).Errors);
                    //信息推送
                    if (wxmessageinfo != null)
                    {
                        wxmessageinfo.messagecontent = string.Format("{0}为【{2}】的出差签收意见是【忽略】{1}", this.CurrentUserInfo.Name, string.IsNullOrWhiteSpace(fe.Remark) ? "" : "批注如下：", wInfo.Subject);
                        wxmessageinfo.Title = "出差签收结果";
                        wxmessageinfo.toUser = list;
                        msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                    }
                    break;
            }
        }

        /// <summary>
        /// 添加出差后，对审批人发消息
        /// </summary>
        /// <param name="info"></param>
        /// <param name="msgResult"></param>
        /// <param name="wxmessageinfo">信息推送：不为空时推送信息</param>
        public void AddWorkErrandSendChk(List<string> lst, WorkErrandInfo info, ref CrmMsgSendResult msgResult, CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            // The template is built even when info is null, with a null SourceTypeID; nothing is
            // sent unless info is non-null and lst holds at least one ID.
            CrmImMessageInfo item = new CrmImMessageInfo()
            {
                MsgType = MessageType.System,
                SenderName = CurrentUserInfo.Name,
                SenderTypeID = this.CurrentUserInfo.TypeID,
                BeginSendTime = DateTime.Now,
                IsRead = false,
                SourceType = MessageSourceType.WorkErrandAudit,
                SourceTypeID = info == null ? null : info.TypeId
            };
            // The caller chooses the approvers; this method does not look them up, and IDs in lst
            // are not checked or de-duplicated.
            if (info != null && lst != null && lst.Count > 0)
            {
                msgResult.Errors.AddRange(MessageManager.Instance.SendAuditRequestMsg(this.CurrentUserInfo, item, lst, CrmBizObjectType.WorkErrand, info.Subject, null).Errors);
                //信息推送
                if (wxmessageinfo != null)
                {
                    wxmessageinfo.messagecontent = string.Format("{0}请您审批【{1}】的出差。", this.CurrentUserInfo.Name, info.Subject);
                    wxmessageinfo.Title = "出差审批";
                    // The caller's list object is assigned directly as the push recipients.
                    wxmessageinfo.toUser = lst;
                    msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                }
            }
        }

        /// <summary>
        /// 添加出差后，对签收人发消息
        /// </summary>
        /// <param name="info"></param>
        /// <param name="msgResult"></param>
        /// <param name="wxmessageinfo">信息推送：不为空时推送信息</param>
        public void AddWorkErrandSendSign(List<string> lst, WorkErrandInfo info, ref CrmMsgSendResult msgResult, CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            // Same shape as AddWorkErrandSendChk, but it sends a sign request rather than an audit
            // request.
            CrmImMessageInfo item = new CrmImMessageInfo()
            {
                MsgType = MessageType.System,
                SenderName = CurrentUserInfo.Name,
                SenderTypeID = this.CurrentUserInfo.TypeID,
                BeginSendTime = DateTime.Now,
                IsRead = false,
                SourceType = MessageSourceType.WorkErrandAudit,
                SourceTypeID = info == null ? null : info.TypeId
            };
            if (info != null && lst != null && lst.Count > 0)
            {
                msgResult.Errors.AddRange(MessageManager.Instance.SendSignRequestMsg(this.CurrentUserInfo, item, lst, CrmBizObjectType.WorkErrand, info.Subject, null).Errors);
                //信息推送
                if (wxmessageinfo != null)
                {
                    wxmessageinfo.messagecontent = string.Format("{0}请您签收【{1}】的出差。", this.CurrentUserInfo.Name, info.Subject);
                    wxmessageinfo.Title = "出差签收";
                    wxmessageinfo.toUser = lst;
                    msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                }
            }
        }


        /// <summary>
        /// 删除出差信息
        /// </summary>
        /// <param name="typeId"></param>
        public void Remove(string typeId)
        {
            try
            {
                // Deletes in a fixed order: the record, then all its attachments, then its
                // outgoing A-to-B relations. Nothing here groups the three steps, so if a later
                // step throws, the earlier deletes have already run.
                AnnexManager annexManager = new AnnexManager(this.CurrentUserInfo);
                // The relation delete uses the overload without a target object type, unlike the
                // Interunit-only delete in SaveWorkErrand.
                BasicObjectManagerDAL objManagerDAL = new BasicObjectManagerDAL();

                //删除出差
                DAL.DeleteWorkErrandInfo(typeId);

                //删除附件
                annexManager.DelAll(CrmBizObjectType.WorkErrand, typeId);

                //关联信息删除
                objManagerDAL.DeleteBatchCoObjectRelation(CoObjectDirection.AToB, CrmBizObjectType.WorkErrand, typeId);

            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }

        }

        /// <summary>
        /// 获取我的相关的出差信息
        /// </summary>
        /// <returns></returns>
        public ListAndTotalCount<WorkErrandInfo> GetCoWorkErrandList(WorkErrandFileter filter)
        {
            try
            {
                // The total comes back through the out parameter of the DAL call, scoped to the
                // current user's TypeID.
                int recordCount = 0;
                DataTable dt = DAL.GetCoWorkErrandList(CurrentUserInfo.TypeID, filter, out recordCount);
                // An empty list is created up front, so callers always get a non-null list with
                // TotalCount set, even when no rows match.
                ListAndTotalCount<WorkErrandInfo> ret = new ListAndTotalCount<WorkErrandInfo>() { List = new List<WorkErrandInfo>(), TotalCount = recordCount };
                if (dt != null && dt.Rows.Count > 0)
                {
                    // Rows are mapped in the order the DAL returned them.
                    foreach (DataRow dr in dt.Rows)
                    {
                        ret.List.Add(new WorkErrandInfo(dr));
                    }
                }

                return ret;

            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }



    }
}
