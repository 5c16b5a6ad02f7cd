/*
 * Handles a mobile request that adds approvers or signers to a business record, writes a comment
 * describing the change, and notifies the people who were newly added. Excute reads the first
 * entity of a JSON command and branches on the record's object type. For the listed CRM record
 * types it stores the relation through FlowCoEmployeeManager, compares the request with the people
 * already attached, writes a comment and sends messages specific to that type. For workflow
 * instances it adds or replaces process users on a node and writes a comment. CheckOrSing picks
 * the role (1 or 3 means approval, any other value means signing) and the wording (3 or 4 means
 * replacement, otherwise invitation), and every caught exception comes back as a failed
 * FetchResult carrying the exception message.
 */
using ZalvoLio.Business.BBS;
using ZalvoLio.Business.SystemManage;
using ZalvoLio.Frame.Const;
using ZalvoLio.Mobile.Map;
using ZalvoLio.Mobile.Model;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.CheckAndSign;
using ZalvoLio.PubBusiness.Comment;
using ZalvoLio.PubBusiness.CoObject;
using ZalvoLio.PubBusiness.Configuration;
using ZalvoLio.PubBusiness.Integral;
using ZalvoLio.PubBusiness.Message;
using ZalvoLio.PubBusiness.TreeManage;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace ZalvoLio.Mobile.Bll
{
    /// <summary>
    /// Command handler built on BllBase with no fields of its own. All work uses CurrentUser from
    /// the base class and manager objects created fresh inside each call, so nothing carries over
    /// between requests.
    /// </summary>
    public class SaveAddCheckOrSign : BllBase
    {
        /// <summary>
        /// cmdJson is a CmdLight wrapper whose Entities list carries AddCheckOrSignInfo items.
        /// Returns IsSuccess true only when the chosen branch finishes without throwing. It returns
        /// false with a message for a blank TypeID, for an unsupported object type, or for any
        /// exception.
        /// </summary>
        public override FetchResult Excute(string cmdJson)
        {
            try
            {
                // Only the first entity is processed; any further entities in the command are
                // ignored.
                var addInfo = JsonConvert.DeserializeObject<CmdLight<AddCheckOrSignInfo>>(cmdJson).Entities.FirstOrDefault();
                // A blank or whitespace-only TypeID is rejected before any lookup. TypeID is the
                // key of the record being acted on and is passed to every manager call below.
                if (string.IsNullOrWhiteSpace(addInfo.TypeID))
                {
                    return new FetchResult() { IsSuccess = false, Msg = "执行动作对象不能为空。" };
                }

                // ObjectTypeInt is cast to CrmBizObjectType without a range check. A value that
                // matches none of these cases falls through to default and gets the
                // unsupported-type result.
                switch ((CrmBizObjectType)addInfo.ObjectTypeInt)
                {
                    // These ten types share the relation, comparison and comment logic. Timesheet
                    // has no branch in the inner switch, so for it only the relation and comment
                    // are saved and success is returned without sending any message.
                    case CrmBizObjectType.Activity:
                    case CrmBizObjectType.Fee:
                    case CrmBizObjectType.Price:
                    case CrmBizObjectType.Contract:
                    case CrmBizObjectType.BBSTopic:
                    case CrmBizObjectType.MyTask:
                    case CrmBizObjectType.WorkLeave:
                    case CrmBizObjectType.WorkOut:
                    case CrmBizObjectType.WorkErrand:
                    case CrmBizObjectType.Timesheet:
                        // Only one of Auditor or Signed is assigned here, and the other keeps its
                        // default. That single assignment later decides which old list is
                        // subtracted and which of the two send blocks runs.
                        RelationInfo relation = new RelationInfo();
                        // CheckOrSing 1 and 3 fill Auditor; any other value, including 2, 4 or an
                        // unexpected number, fills Signed. Entries whose TypeId is "" are dropped,
                        // but a null TypeId passes the filter and joins as an empty slot. For
                        // example, ids A, null, B join to "A,,B", which the later Split calls with
                        // RemoveEmptyEntries turn back into A and B.
                        if (addInfo.CheckOrSing == 1 || addInfo.CheckOrSing == 3)
                            relation.Auditor = string.Join(",", addInfo.EmployeeList.Where(p => p.TypeId != "").Select(p => p.TypeId).ToArray());
                        else
                            relation.Signed = string.Join(",", addInfo.EmployeeList.Where(p => p.TypeId != "").Select(p => p.TypeId).ToArray());

                        // The manager is bound to the record's object type and the current user.
                        // It is used both to read the existing people and to store the new
                        // relation.
                        FlowCoEmployeeManager flowCoEmMgr = new FlowCoEmployeeManager((CrmBizObjectType)addInfo.ObjectTypeInt, CurrentUser);
                        // The existing approvers and signers are read before RelationAddObject
                        // runs. They serve as the baseline that later decides which requested ids
                        // count as new, both for the comment text and for the messages.
                        List<FlowCoEmployeeInfo> oldChecks = flowCoEmMgr.GetList(addInfo.TypeID, FlowCoEmployeeType.Check);
                        List<FlowCoEmployeeInfo> oldSigneds = flowCoEmMgr.GetList(addInfo.TypeID, FlowCoEmployeeType.Sign);
                        // The relation is stored under the Check or Sign type, using the same role
                        // rule as the Auditor/Signed choice above.
                        if (addInfo.CheckOrSing == 1 || addInfo.CheckOrSing == 3)
                            flowCoEmMgr.RelationAddObject(FlowCoEmployeeType.Check, relation, addInfo.TypeID);
                        else
                            flowCoEmMgr.RelationAddObject(FlowCoEmployeeType.Sign, relation, addInfo.TypeID);

                        EmployeeManager employeeMgr = new EmployeeManager(CurrentUser);
                        string empNames = string.Empty;
                        string commLabel = string.Empty;
                        string[] empTypeIds = null;
                        // sendIds starts from whichever of the two strings is non-empty, which is
                        // the requested id list for the chosen role.
                        List<string> sendIds = (string.IsNullOrEmpty(relation.Auditor) ? relation.Signed : relation.Auditor).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                        // People already attached in the chosen role are subtracted so the comment
                        // names only newcomers. List.Remove drops only the first matching entry.
                        // For example, a request "A,B,A" with A already a checker leaves B,A.
                        if (!string.IsNullOrEmpty(relation.Auditor))
                        {
                            foreach (var item in oldChecks)
                            {
                                sendIds.Remove(item.EmployeeTypeID);
                            }
                        }
                        else if (!string.IsNullOrEmpty(relation.Signed))
                        {
                            foreach (var item in oldSigneds)
                            {
                                sendIds.Remove(item.EmployeeTypeID);
                            }
                        }
                        // If everyone requested was already attached, the array is empty and no
                        // employees are loaded. empNames then stays empty, but the comment below
                        // is still written.
                        empTypeIds = sendIds.ToArray();
                        if (empTypeIds.Length > 0)
                        {
                            // The names come from the employee records that GetEmployees returns,
                            // not from the ids. If some ids do not resolve, they simply do not
                            // appear in the text.
                            var emps = employeeMgr.GetEmployees(empTypeIds);
                            // With more than three employees, only the first three names are
                            // listed, followed by "等". Five employees A to E give "A,B,C等", two
                            // give "A,B", and exactly three are all listed without the suffix.
                            if (emps.Count > 3)
                            {
                                for (int i = 0; i < 3; i++)
                                {
                                    empNames += emps[i].Name + ",";
                                }
                                empNames = empNames.TrimEnd(',') + "等";
                            }
                            else
                            {
                                for (int i = 0; i < emps.Count; i++)
                                {
                                    empNames += emps[i].Name + ",";
                                }
                                empNames = empNames.TrimEnd(',');
                            }
                        }
                        // Builds the comment prefix: the current user's name, then "更换自己为" for
                        // values 3 or 4 or "邀请" otherwise, then the names, then "审批" for values 1
                        // or 3 or "签收" otherwise, then a full-width colon and a newline. For
                        // example, value 4 with names "A,B" gives the user's name followed by
                        // "更换自己为A,B签收：\n".
                        commLabel = CurrentUser.Name + (addInfo.CheckOrSing == 3 || addInfo.CheckOrSing == 4 ? "更换自己为" : "邀请") + empNames + (addInfo.CheckOrSing == 1 || addInfo.CheckOrSing == 3 ? "审批" : "签收") + "：\n";

                        // The comment is added before any message is sent. If a send later fails
                        // and an exception is thrown, nothing in this method removes the stored
                        // relation or this comment.
                        CommentManager.Instance.Add(
                          new CommentInfo()
                          {
                              CoObjectType = (CrmBizObjectType)addInfo.ObjectTypeInt,
                              CoObjectTypeId = addInfo.TypeID,
                              Content = commLabel + addInfo.Comment,
                              CreatorTypeID = CurrentUser.TypeID
                          });

                        // resultSend is passed by ref to every send call in the chosen branch and
                        // collects their errors. ids is reassigned inside each send block.
                        // flowSendMsgMgr serves Activity, Fee, Price, Contract and MyTask, while
                        // the other types send through their own managers.
                        CrmMsgSendResult resultSend = new CrmMsgSendResult();
                        List<string> ids = new List<string>();
                        var flowSendMsgMgr = new ZalvoLio.Business.Flow.FlowSendMsgManager(CurrentUser);

                        #region 分选单类型处理
                        // Each branch loads the record detail, works out the new ids for the role
                        // that was set, and sends messages. Because only one of Auditor or Signed
                        // was assigned, at most one of the two send blocks runs for a given
                        // request.
                        switch ((CrmBizObjectType)addInfo.ObjectTypeInt)
                        {
                            case CrmBizObjectType.BBSTopic:
                                #region bbs
                                // For forum topics, the topic manager both loads the topic and
                                // sends the approval and signing messages.
                                var bbsMgr = new BBsTopicManager(CurrentUser);
                                var bbsInfo = bbsMgr.GetTopicInfo(addInfo.TypeID);

                                //发送审批人
                                if (!string.IsNullOrWhiteSpace(relation.Auditor))
                                {
                                    string[] collids = relation.Auditor.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                                    if (collids.Length > 0)
                                    {
                                        // Keeps only requested ids that have no entry in the old
                                        // list for that role. Unlike the Remove loop above, this
                                        // drops every occurrence of an old id. For example,
                                        // "A,B,A" with A already a checker leaves only B.
                                        ids = collids.ToList().Where(str => oldChecks.Find(emp => emp.EmployeeTypeID == str) == null).ToList();
                                    }

                                    // A message is sent only when at least one requested approver
                                    // is new.
                                    if (ids.Count > 0) bbsMgr.AddBbsSendChk(ids, bbsInfo, ref resultSend);
                                }

                                //发送签收
                                if (!string.IsNullOrWhiteSpace(relation.Signed))
                                {
                                    string[] collids = relation.Signed.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                                    if (collids.Length > 0)
                                    {
                                        ids = collids.ToList().Where(str => oldSigneds.Find(emp => emp.EmployeeTypeID == str) == null).ToList();
                                    }

                                    if (ids.Count > 0) bbsMgr.AddBbsSendSign(ids, bbsInfo, ref resultSend);
                                }

                                // Any collected send error is raised as an exception, with the
                                // errors joined by newlines. The catch block at the end turns it
                                // into the failed result's Msg.
                                if (!resultSend.IsOk) throw new Exception(string.Join("\n", resultSend.Errors));
                                #endregion
                                break;
                            case CrmBizObjectType.Activity:
                                #region 活动
                                var actMgr = new ZalvoLio.Business.Flow.ActivityManager(CurrentUser);
                                var actInfo = actMgr.GetActivityDetail(addInfo.TypeID);
                                // Activity configuration is loaded here. ActivityMsgSignOP gates
                                // the approval messages and ActivityMsgRecOP gates the signing
                                // messages. With a flag off, no message goes out, but the relation
                                // and comment have already been saved.
                                var configMod = SystemConfigManager.Create<ActivityConfigInfo>(true);
                                //发送审批人
                                if (configMod.ActivityMsgSignOP && !string.IsNullOrWhiteSpace(relation.Auditor))
                                {
                                    string[] collids = relation.Auditor.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                                    if (collids != null && collids.Length > 0)
                                    {
                                        ids = collids.ToList().Where(str => oldChecks.Find(emp => emp.EmployeeTypeID == str) == null).ToList();
                                    }

                                    if (ids.Count > 0)
                                    {
                                        // Under sequential approval, the first new id is sent a
                                        // message. The manager is then asked for the next checker,
                                        // who also gets a message if that id is among the new
                                        // ones. For example, with new ids B and C and next checker
                                        // C, B is sent a message, then C.
                                        if (actInfo.CheckType == CheckMethodType.Sequence)
                                        {
                                            flowSendMsgMgr.AddActivitySendChk(new List<string>() { ids[0] }, actInfo, ref resultSend);
                                            string lastCheckTypeId = actMgr.GetNextCheck(addInfo.TypeID);
                                            if (!string.IsNullOrWhiteSpace(lastCheckTypeId))
                                            {
                                                var findItems = ids.FindAll(item => item == lastCheckTypeId);
                                                if (findItems != null && findItems.Count > 0)
                                                {
                                                    flowSendMsgMgr.AddActivitySendChk(new List<string> { lastCheckTypeId }, actInfo, ref resultSend);
                                                }
                                            }
                                        }
                                        else if (actInfo.CheckType == CheckMethodType.Simultaneity)
                                        {
                                            flowSendMsgMgr.AddActivitySendChk(ids, actInfo, ref resultSend);
                                        }
                                    }
                                }

                                //发送签收人
                                if (configMod.ActivityMsgRecOP && !string.IsNullOrWhiteSpace(relation.Signed))
                                {
                                    string[] collids = relation.Signed.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                                    if (collids != null && collids.Length > 0)
                                    {
                                        ids = collids.ToList().Where(str => oldSigneds.Find(emp => emp.EmployeeTypeID == str) == null).ToList();
                                    }

                                    // New signers are notified only when SignType is Sequence, or
                                    // when it is Normal and the activity's CheckStatus is
                                    // CheckPass. Otherwise they are stored but get no message now.
                                    if (actInfo.SignType == SignMethodType.Sequence || (actInfo.SignType == SignMethodType.Normal && actInfo.CheckStatus == CheckStateType.CheckPass))
                                    {
                                        if (ids.Count > 0) flowSendMsgMgr.AddActivitySendSign(ids, actInfo, ref resultSend);
                                    }
                                }

                                if (!resultSend.IsOk) throw new Exception(string.Join("\n", resultSend.Errors));
                                #endregion
                                break;
                            case CrmBizObjectType.Fee:
                                #region 费用
                                var feeMgr = new ZalvoLio.Business.Flow.FeeManager(CurrentUser);
                                var feeInfo = feeMgr.GetFeeDetails(addInfo.TypeID);
                                // Fee follows the Activity pattern, with FeeMsgCtrSignOKOP gating
                                // approval messages and FeeMsgCtrRecOP gating signing messages.
                                var feeConfigMod = SystemConfigManager.Create<FeeConfigInfo>(true);
                                //发送审批人
                                if (feeConfigMod.FeeMsgCtrSignOKOP && !string.IsNullOrWhiteSpace(relation.Auditor))
                                {
                                    string[] collids = relation.Auditor.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                                    if (collids != null && collids.Length > 0)
                                    {
                                        ids = collids.ToList().Where(str => oldChecks.Find(emp => emp.EmployeeTypeID == str) == null).ToList();
                                    }

                                    if (ids.Count > 0)
                                    {
                                        // Same sequential handling as for activities: first the
                                        // first new id, then the manager's next checker if that id
                                        // is among the new ones.
                                        if (feeInfo.CheckType == CheckMethodType.Sequence)
                                        {
                                            flowSendMsgMgr.AddFeeSendChk(new List<string>() { ids[0] }, feeInfo, ref resultSend);
                                            string lastCheckTypeId = feeMgr.GetNextCheck(addInfo.TypeID);
                                            if (!string.IsNullOrWhiteSpace(lastCheckTypeId))
                                            {
                                                var findItems = ids.FindAll(item => item == lastCheckTypeId);
                                                if (findItems != null && findItems.Count > 0)
                                                {
                                                    flowSendMsgMgr.AddFeeSendChk(new List<string> { lastCheckTypeId }, feeInfo, ref resultSend);
                                                }
                                            }
                                        }
                                        else if (feeInfo.CheckType == CheckMethodType.Simultaneity)
                                        {
                                            flowSendMsgMgr.AddFeeSendChk(ids, feeInfo, ref resultSend);
                                        }
                                    }
                                }

                                //发送签收人
                                if (feeConfigMod.FeeMsgCtrRecOP && !string.IsNullOrWhiteSpace(relation.Signed))
                                {
                                    string[] collids = relation.Signed.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                                    if (collids != null && collids.Length > 0)
                                    {
                                        ids = collids.ToList().Where(str => oldSigneds.Find(emp => emp.EmployeeTypeID == str) == null).ToList();
                                    }

                                    // Same signing condition as for activities: Sequence, or
                                    // Normal with CheckStatus CheckPass.
                                    if (feeInfo.SignType == SignMethodType.Sequence || (feeInfo.SignType == SignMethodType.Normal && feeInfo.CheckStatus == CheckStateType.CheckPass))
                                    {
                                        if (ids.Count > 0) flowSendMsgMgr.AddFeeSendSign(ids, feeInfo, ref resultSend);
                                    }
                                }

                                if (!resultSend.IsOk) throw new Exception(string.Join("\n", resultSend.Errors));
                                #endregion
                                break;
                            case CrmBizObjectType.Price:
                                #region 价格
                                var priceMgr = new ZalvoLio.Business.Flow.PriceManager(CurrentUser);
                                // Price has no configuration gate; messages depend only on which
                                // role was set and on the price record's check method.
                                var priceInfo = priceMgr.GetDetailsInfo(addInfo.TypeID);
                                //发送审批人
                                if (!string.IsNullOrWhiteSpace(relation.Auditor))
                                {
                                    string[] collids = relation.Auditor.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                                    if (collids != null && collids.Length > 0)
                                    {
                                        ids = collids.ToList().Where(str => oldChecks.Find(emp => emp.EmployeeTypeID == str) == null).ToList();
                                    }

                                    if (ids.Count > 0)
                                    {
                                        // Under sequential approval, unlike Activity and Fee,
                                        // ids[0] is not sent a message on its own. Only the next
                                        // checker from GetNextCheck is notified, and only if that
                                        // id is among the new ones. With new ids B and C and next
                                        // checker A, nobody is notified.
                                        if (priceInfo.CheckType == CheckMethodType.Sequence)
                                        {
                                            string lastCheckTypeId = priceMgr.GetNextCheck(addInfo.TypeID);
                                            if (!string.IsNullOrWhiteSpace(lastCheckTypeId))
                                            {
                                                var findItems = ids.FindAll(item => item == lastCheckTypeId);
                                                if (findItems != null && findItems.Count > 0)
                                                {
                                                    flowSendMsgMgr.AddPriceSendChk(new List<string> { lastCheckTypeId }, priceInfo, ref resultSend);
                                                }
                                            }
                                        }
                                        else if (priceInfo.CheckType == CheckMethodType.Simultaneity)
                                        {
                                            flowSendMsgMgr.AddPriceSendChk(ids, priceInfo, ref resultSend);
                                        }
                                    }
                                }

                                //发送签收人
                                if (!string.IsNullOrWhiteSpace(relation.Signed))
                                {
                                    string[] collids = relation.Signed.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                                    if (collids != null && collids.Length > 0)
                                    {
                                        ids = collids.ToList().Where(str => oldSigneds.Find(emp => emp.EmployeeTypeID == str) == null).ToList();
                                    }

                                    // New signers of a price are notified without any SignType or
                                    // check-state condition.
                                    if (ids.Count > 0)
                                    {
                                        flowSendMsgMgr.AddPriceSendSign(ids, priceInfo, ref resultSend);
                                    }
                                }

                                if (!resultSend.IsOk) throw new Exception(string.Join("\n", resultSend.Errors));
                                #endregion
                                break;
                            case CrmBizObjectType.Contract:
                                #region 合同
                                var contractMgr = new ZalvoLio.Business.Flow.ContractManager(CurrentUser);
                                // Contract follows the Price pattern: no configuration gate,
                                // sequential approval notifies only a new next checker, and
                                // signers are always notified.
                                var conInfo = contractMgr.GetConractDetails(addInfo.TypeID);
                                //发送审批人
                                if (!string.IsNullOrWhiteSpace(relation.Auditor))
                                {
                                    string[] collids = relation.Auditor.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                                    if (collids != null && collids.Length > 0)
                                    {
                                        ids = collids.ToList().Where(str => oldChecks.Find(emp => emp.EmployeeTypeID == str) == null).ToList();
                                    }

                                    if (ids.Count > 0)
                                    {
                                        if (conInfo.CheckType == CheckMethodType.Sequence)
                                        {
                                            // The next checker is read through a separately
                                            // constructed ContractManager for the same user, not
                                            // through contractMgr.
                                            string lastCheckTypeId = (new ZalvoLio.Business.Flow.ContractManager(CurrentUser)).GetNextCheck(addInfo.TypeID);
                                            if (!string.IsNullOrWhiteSpace(lastCheckTypeId))
                                            {
                                                var findItems = ids.FindAll(item => item == lastCheckTypeId);
                                                if (findItems != null && findItems.Count > 0)
                                                {
                                                    flowSendMsgMgr.AddCotractSendCheck(new List<string> { lastCheckTypeId }, conInfo, ref resultSend);
                                                }
                                            }
                                        }
                                        else if (conInfo.CheckType == CheckMethodType.Simultaneity)
                                        {
                                            flowSendMsgMgr.AddCotractSendCheck(ids, conInfo, ref resultSend);
                                        }
                                    }
                                }

                                //发送签收人
                                if (!string.IsNullOrWhiteSpace(relation.Signed))
                                {
                                    string[] collids = relation.Signed.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                                    if (collids != null && collids.Length > 0)
                                    {
                                        ids = collids.ToList().Where(str => oldSigneds.Find(emp => emp.EmployeeTypeID == str) == null).ToList();
                                    }

                                    if (ids.Count > 0)
                                    {
                                        flowSendMsgMgr.AddCotractSendSign(ids, conInfo, ref resultSend);
                                    }
                                }

                                if (!resultSend.IsOk) throw new Exception(string.Join("\n", resultSend.Errors));
                                #endregion
                                break;
                            case CrmBizObjectType.WorkLeave:
                                #region 请假
                                // Leave, overtime and errand records use their own attendance
                                // plugin managers to load the detail and send messages. They have
                                // no configuration, check-method or sign-method conditions.
                                var leaveMgr = new ZalvoLio.Plugin.WorkAttendance.WorkLeaveManager(CurrentUser);
                                var leaveInfo = leaveMgr.GetWorkLeaveDetail(addInfo.TypeID);
                                //发送审批人
                                if (!string.IsNullOrWhiteSpace(relation.Auditor))
                                {
                                    string[] collids = relation.Auditor.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                                    if (collids.Length > 0)
                                    {
                                        ids = collids.ToList().Where(str => oldChecks.Find(emp => emp.EmployeeTypeID == str) == null).ToList();
                                    }

                                    if (ids.Count > 0) leaveMgr.AddWorkLeaveSendChk(ids, leaveInfo, ref resultSend);
                                }

                                //发送签收人
                                if (!string.IsNullOrWhiteSpace(relation.Signed))
                                {
                                    string[] collids = relation.Signed.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                                    if (collids.Length > 0)
                                    {
                                        ids = collids.ToList().Where(str => oldSigneds.Find(emp => emp.EmployeeTypeID == str) == null).ToList();
                                    }

                                    if (ids.Count > 0) leaveMgr.AddWorkLeaveSendSign(ids, leaveInfo, ref resultSend);
                                }

                                if (!resultSend.IsOk) throw new Exception(string.Join("\n", resultSend.Errors));
                                #endregion
                                break;
                            case CrmBizObjectType.WorkOut:
                                #region 加班
                                // Same handling as leave, through the overtime manager.
                                var otMgr = new ZalvoLio.Plugin.WorkAttendance.WorkOutManager(CurrentUser);
                                var otInfo = otMgr.GetWorkOutDetail(addInfo.TypeID);
                                //发送审批人
                                if (!string.IsNullOrWhiteSpace(relation.Auditor))
                                {
                                    string[] collids = relation.Auditor.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                                    if (collids.Length > 0)
                                    {
                                        ids = collids.ToList().Where(str => oldChecks.Find(emp => emp.EmployeeTypeID == str) == null).ToList();
                                    }

                                    if (ids.Count > 0) otMgr.AddWorkOutSendChk(ids, otInfo, ref resultSend);
                                }

                                //发送签收人
                                if (!string.IsNullOrWhiteSpace(relation.Signed))
                                {
                                    string[] collids = relation.Signed.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                                    if (collids.Length > 0)
                                    {
                                        ids = collids.ToList().Where(str => oldSigneds.Find(emp => emp.EmployeeTypeID == str) == null).ToList();
                                    }

                                    if (ids.Count > 0) otMgr.AddWorkOutSendSign(ids, otInfo, ref resultSend);
                                }

                                if (!resultSend.IsOk) throw new Exception(string.Join("\n", resultSend.Errors));

                                #endregion
                                break;
                            case CrmBizObjectType.WorkErrand:
                                #region 公出
                                // Same handling as leave, through the errand manager.
                                var errandMgr = new ZalvoLio.Plugin.WorkAttendance.WorkErrandManager(CurrentUser);
                                var errandInfo = errandMgr.GetWorkErrandDetail(addInfo.TypeID);
                                //发送审批人
                                if (!string.IsNullOrWhiteSpace(relation.Auditor))
                                {
                                    string[] collids = relation.Auditor.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                                    if (collids.Length > 0)
                                    {
                                        ids = collids.ToList().Where(str => oldChecks.Find(emp => emp.EmployeeTypeID == str) == null).ToList();
                                    }

                                    if (ids.Count > 0) errandMgr.AddWorkErrandSendChk(ids, errandInfo, ref resultSend);
                                }

                                //发送签收人
                                if (!string.IsNullOrWhiteSpace(relation.Signed))
                                {
                                    string[] collids = relation.Signed.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                                    if (collids.Length > 0)
                                    {
                                        ids = collids.ToList().Where(str => oldSigneds.Find(emp => emp.EmployeeTypeID == str) == null).ToList();
                                    }

                                    if (ids.Count > 0) errandMgr.AddWorkErrandSendSign(ids, errandInfo, ref resultSend);
                                }

                                if (!resultSend.IsOk) throw new Exception(string.Join("\n", resultSend.Errors));

                                #endregion
                                break;
                            case CrmBizObjectType.MyTask:
                                #region 任务
                                // The task manager only loads the task; flowSendMsgMgr sends to
                                // all new ids at once, with no sequential handling.
                                var taskMgr = new ZalvoLio.Business.MyTask.MyTaskManager(CurrentUser);
                                var taskInfo = taskMgr.GetMyTask(addInfo.TypeID);
                                //发送审批人
                                if (!string.IsNullOrWhiteSpace(relation.Auditor))
                                {
                                    string[] collids = relation.Auditor.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                                    if (collids != null && collids.Length > 0)
                                    {
                                        ids = collids.ToList().Where(str => oldChecks.Find(emp => emp.EmployeeTypeID == str) == null).ToList();
                                    }

                                    if (ids.Count > 0)
                                    {
                                        flowSendMsgMgr.AddMyTaskSendCheck(ids, taskInfo, ref resultSend);
                                    }
                                }

                                //发送签收人
                                if (!string.IsNullOrWhiteSpace(relation.Signed))
                                {
                                    string[] collids = relation.Signed.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                                    if (collids != null && collids.Length > 0)
                                    {
                                        ids = collids.ToList().Where(str => oldSigneds.Find(emp => emp.EmployeeTypeID == str) == null).ToList();
                                    }

                                    if (ids.Count > 0)
                                    {
                                        flowSendMsgMgr.AddMyTaskSendSign(ids, taskInfo, ref resultSend);
                                    }
                                }

                                if (!resultSend.IsOk) throw new Exception(string.Join("\n", resultSend.Errors));
                                #endregion
                                break;
                            // Types that are in the outer case list but have no branch here, such
                            // as Timesheet, reach the success result without any messages.
                            default:
                                break;
                        }

                        #endregion
                        // Reached only when the inner branch finished without throwing, so every
                        // send it attempted reported OK.
                        return new FetchResult() { IsSuccess = true };
                    // Workflow requests change the process users on a node of a workflow instance
                    // instead of adding FlowCoEmployee relations.
                    case CrmBizObjectType.WorkFlow:

                        #region 工作流
                        var workMgr = new ZalvoLio.Business.Flow.WorkFlowManager(CurrentUser);
                        // The instance is looked up by TypeID, and its CoSysObject decides below
                        // which object the comment is attached to.
                        var instance = workMgr.GetWorkFlowInstanceByTypeId(addInfo.TypeID);
                        // requestedIds holds the requested ids, not the people already
                        // on the workflow step. Nothing is filtered against current processors
                        // here, and no message is sent in this branch.
                        List<string> requestedIds = addInfo.EmployeeList.Where(p => p.TypeId != "").Select(p => p.TypeId).ToList();
                        var flowEmployeeMgr = new EmployeeManager(CurrentUser);
                        string flowEmpNames = "";
                        // The same name rule applies as above: more than three employees gives the
                        // first three names plus "等".
                        var flowEmps = flowEmployeeMgr.GetEmployees(requestedIds.ToArray());
                        if (flowEmps.Count > 3)
                        {
                            for (int i = 0; i < 3; i++)
                            {
                                flowEmpNames += flowEmps[i].Name + ",";
                            }
                            flowEmpNames = flowEmpNames.TrimEnd(',') + "等";
                        }
                        else
                        {
                            for (int i = 0; i < flowEmps.Count; i++)
                            {
                                flowEmpNames += flowEmps[i].Name + ",";
                            }
                            flowEmpNames = flowEmpNames.TrimEnd(',');
                        }
                        // Values 1 and 2 add new process users to the node; any other value
                        // replaces the current user.
                        if (addInfo.CheckOrSing == 1 || addInfo.CheckOrSing == 2)
                        {
                            // Style defaults to "Signatary" when blank. The object type passed is
                            // the instance's CoSysObject when it has one, otherwise WorkFlow. This
                            // call receives the request's original NodeId, because the reset to 0
                            // below happens afterwards.
                            workMgr.AddNewProcessUser(addInfo.TypeID, addInfo.NodeId
                                , string.IsNullOrWhiteSpace(addInfo.Style) ? "Signatary" : addInfo.Style, requestedIds
                                , instance.CoSysObject.HasValue ? instance.CoSysObject.Value : CrmBizObjectType.WorkFlow);

                            // This branch always uses the "邀请…审批" wording, for value 2 as well as
                            // value 1.
                            string commentLabel = CurrentUser.Name + "邀请" + flowEmpNames + "审批：\n";
                            var coObjectTypeId = addInfo.TypeID;
                            var coObjectType = CrmBizObjectType.WorkFlow;
                            // When the instance belongs to another system object, the instance is
                            // read again by the same TypeID. The comment is then attached to that
                            // object through CoSysObjectTypeID, and NodeId is set to 0. Otherwise
                            // the comment stays on the workflow instance at the requested node.
                            if (instance.CoSysObject.HasValue && instance.CoSysObject.Value != CrmBizObjectType.WorkFlow)
                            {
                                var sysInstance = workMgr.GetWorkFlowInstanceByTypeId(addInfo.TypeID);
                                coObjectTypeId = sysInstance.CoSysObjectTypeID;
                                coObjectType = sysInstance.CoSysObject.Value;
                                addInfo.NodeId = 0;
                            }
                            var comment = new CommentInfo()
                            {
                                CoObjectType = coObjectType,
                                CoObjectTypeId = coObjectTypeId,
                                Content = commentLabel + addInfo.Comment,
                                CreatorTypeID = CurrentUser.TypeID,
                                NodeID = addInfo.NodeId,
                            };

                            CommentManager.Instance.Add(comment);
                        }
                        else
                        {
                            // Replacement goes straight through WorkFlowManageDAL and swaps the
                            // current user for requestedIds[0] on the node. Any further requested
                            // ids are ignored. An empty list makes the indexer throw, and the
                            // catch turns that into a failed result.
                            var workProc = new ZalvoLio.Business.Flow.WorkFlowManageDAL();
                            workProc.UpdateProcessUser(CurrentUser.TypeID, addInfo.TypeID, addInfo.NodeId, requestedIds[0]);

                            // Replacement wording: the current user's name, then "更换自己为", the
                            // names, and "审批".
                            string commentLabel = CurrentUser.Name + "更换自己为" + flowEmpNames + "审批：\n";
                            var coObjectTypeId = addInfo.TypeID;
                            var coObjectType = CrmBizObjectType.WorkFlow;
                            // Same comment redirect as in the add branch. The node reset happens
                            // only after UpdateProcessUser has already used the original node id.
                            if (instance.CoSysObject.HasValue && instance.CoSysObject.Value != CrmBizObjectType.WorkFlow)
                            {
                                var sysInstance = workMgr.GetWorkFlowInstanceByTypeId(addInfo.TypeID);
                                coObjectTypeId = sysInstance.CoSysObjectTypeID;
                                coObjectType = sysInstance.CoSysObject.Value;
                                addInfo.NodeId = 0;
                            }
                            var comment = new CommentInfo()
                            {
                                CoObjectType = coObjectType,
                                CoObjectTypeId = coObjectTypeId,
                                Content = commentLabel + addInfo.Comment,
                                CreatorTypeID = CurrentUser.TypeID,
                                NodeID = addInfo.NodeId,
                            };

                            CommentManager.Instance.Add(comment);
                        }
                        #endregion
                        // Success once the process-user change and the comment have both gone
                        // through without an exception.
                        return new FetchResult() { IsSuccess = true };
                    default:
                        break;
                }

                // Any object type without a case above ends here with a failed result and the
                // unsupported-type message.
                return new FetchResult() { IsSuccess = false, Msg = "暂不支持该类型的流程操作。" };
            }
            catch (Exception ex)
            {
                // Every exception, whether from deserialization, a missing record, an empty id
                // list or a collected send error, becomes IsSuccess false with the exception's
                // message. Changes stored before the throw are not rolled back here.
                return new FetchResult() { IsSuccess = false, Msg = ex.Message };
            }
        }
    }
}
