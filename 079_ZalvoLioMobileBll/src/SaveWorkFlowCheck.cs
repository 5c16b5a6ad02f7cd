/*
 * Records an approval decision sent from a mobile client as JSON, using only the first entity of
 * the command. For audit actions 4 and 8 on a fee business object, a fee pre-check that returns
 * rows blocks the decision unless the client set IsFeeCheck. The data layer then confirms the
 * current user may still sign this node before WorkFlowManager processes the decision. When next
 * handlers are chosen by hand, the selected users are attached to the next node. Any exception
 * becomes a failed result carrying its message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalvoLio.Business.Flow;
using ZalvoLio.Mobile.Map;
using ZalvoLio.Mobile.Model;
using Newtonsoft.Json;
using ZalvoLio.Model;
using System.Data;

namespace ZalvoLio.Mobile.Bll
{
    /// <summary>
    /// 保存审批信息
    /// </summary>
    public class SaveWorkFlowCheck : BllBase
    {
        public override FetchResult Excute(string cmdJson)
        {
            try
            {
                var wfi = JsonConvert.DeserializeObject<CmdLight<WorkFlowSaveInfo>>(cmdJson)
                                     .Entities.FirstOrDefault();

                // An empty or missing entity list gives a parameter-error result.
                if (wfi == null) return new FetchResult() { IsSuccess = false, Msg = "参数错误。" };

                WorkFlowManager wfm = new WorkFlowManager(CurrentUser);
                if (wfi.AuditAction == 8 ||wfi.AuditAction == 4)
                {
                    WorkFlowInstanceInfo wii = wfm.GetWorkFlowInstanceByTypeId(wfi.TypeId);
                    if (wii.CoSysObject == CrmBizObjectType.FeeBasyBusiness)
                    {
                        FeeManager fm = new FeeManager(CurrentUser);
                        DataSet ds = fm.GetFeeCheckBeforeValidation(wii.CoSysObjectTypeID);
                        bool isWithinBudget = true;
                        // The dataset is read only when it has exactly eight tables, and a row in
                        // any of them counts as over budget; any other table count leaves
                        // isWithinBudget true.
                        if (ds.Tables.Count == 8)
                        {
                            if (ds.Tables[0].Rows.Count > 0 || ds.Tables[1].Rows.Count > 0 || ds.Tables[2].Rows.Count > 0 || ds.Tables[3].Rows.Count > 0 || ds.Tables[4].Rows.Count > 0 || ds.Tables[5].Rows.Count > 0 || ds.Tables[6].Rows.Count > 0 || ds.Tables[7].Rows.Count > 0)
                            {
                                isWithinBudget = false;
                            }
                        }
                        // IsFeeCheck lets the client confirm an over-budget fee and approve
                        // anyway.
                        if (!isWithinBudget && !wfi.IsFeeCheck)
                        {

                            return new FetchResult(){IsSuccess = false, Msg="该费用已超出预算，请返回确认后再审批。"};
                            
                        }
                    }

                }


                int canSign = 0;
                // CheckSign sets canSign for the current user, node and instance, and any value
                // other than 1 stops here before the workflow is touched.
                new WorkFlowManageDAL().CheckSign(CurrentUser.TypeID, wfi.NodeId, wfi.TypeId, out canSign);
                if (canSign != 1)
                {
                    return new FetchResult() { IsSuccess = false, Msg = "您已审批过此流程或此流程状态已变化。" };
                }

                ZalvoLio.Model.CrmMsgSendResult csr = new CrmMsgSendResult();
                if (wfi.IsHand==1)
                {
                    // For action 1 the node is processed first and only then are the chosen users
                    // attached to NextNodeId; the early return skips the steps below.
                    if (wfi.AuditAction == 1)
                    {
                        //先发起
                        wfm.WorkFlowProcessNode(wfi.FlowId, wfi.TypeId, wfi.SignId, wfi.AuditAction, wfi.NodeId, wfi.Remark, wfi.NextNodeId, 0, CrmBizObjectType.ApprovalAdmin, ref csr);
                        //添加操作人
                        List<string> users = wfi.NextEmployees.Where(p => p.TypeId != "").Select(p => p.TypeId).ToList();
                        // Entries whose TypeId is an empty string are dropped before the ids are
                        // passed on.
                        wfm.AddProcessUser(wfi.FlowId, wfi.TypeId, wfi.NextNodeId, users, wfi.Style);
                        return new FetchResult() { IsSuccess = true };
                    }
                }

                //判断是否配置了手动选择
                if (wfi.IsHand==1)
                {
               
                        //添加操作人
                        List<string> users = wfi.NextEmployees.Where(p => p.TypeId != "").Select(p => p.TypeId).ToList();
                        // On this path the users are attached before the node is processed.
                        wfm.AddProcessUser(wfi.FlowId, wfi.TypeId, wfi.NextNodeId, users, wfi.Style);
                 
                }

                wfm.WorkFlowProcessNode(wfi.FlowId, wfi.TypeId, wfi.SignId, wfi.AuditAction, wfi.NodeId, wfi.Remark, wfi.NextNodeId, 0, CrmBizObjectType.ApprovalAdmin, ref csr);


                return new FetchResult() { IsSuccess = true };
            }
            catch (Exception ex)
            {
                // Errors are reported in Msg rather than thrown to the caller.
                return new FetchResult() { IsSuccess = false, Msg = ex.Message };
            }

        }
    }
}
