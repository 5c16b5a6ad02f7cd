using System.Collections.Generic;
using ZalvoLio.Business.Flow;
using ZalvoLio.Mobile.Map;
using ZalvoLio.Mobile.Model;
using Newtonsoft.Json;
using System;
using ZalvoLio.Model;

namespace ZalvoLio.Mobile.Bll
{
    /// <summary>
    /// Reports which approval actions the current user may take on one workflow instance, as a
    /// single WorkFlowParameterInfo entity.
    /// </summary>
    public class GetWorkFlowCheckInfo : BllBase
    {
        public override FetchResult Excute(string cmdJson)
        { 
            try
            {
                CmdLight cmdLight = JsonConvert.DeserializeObject<CmdLight>(cmdJson);

                // The indexer throws if the request has no "typeId" key; the catch turns that into
                // a failed result with the exception text.
                string typeId = cmdLight.Parameters["typeId"] as string;

                if (string.IsNullOrWhiteSpace(typeId))
                {
                    return new FetchResult() { IsSuccess = false, Msg = "请选择要审批的工作流。" };
                }

                int curNodeId = 0;

                WorkFlowManageDAL workFlowManageDAL = new WorkFlowManageDAL();

                WorkFlowManager workFlowManager = new WorkFlowManager(CurrentUser);

                //工作流实例
                WorkFlowInstanceInfo workFlowInstance = workFlowManager.GetWorkFlowInstanceByTypeId(typeId);

                #region 是否可修改
                int canEdit;
                int canDel;
                int canWrite;

                // NodeID.Value throws when the instance has no current node; canDel and
                // canWrite are read but not used further.
                workFlowManageDAL.CheckModify(CurrentUser.TypeID,
                       workFlowInstance.NodeID.Value, workFlowInstance.TypeID,
                       out canEdit, out canDel, out canWrite);

                workFlowInstance.IsEdit = canEdit;
                #endregion

                // Seeds curNodeId from the instance; in the editable branch GetFormIdByCurFlow
                // overwrites it, so IsLastExecutor may check a different node.
                curNodeId = workFlowInstance.NodeID.Value;

                int isEnd = 0;
                int curFormId = 0;
                // Defaults of 1 keep the "others approve" test false unless GetStatusOfInstance
                // runs and returns 0.
                int isNodeHandled = 1;
                int curNodeStatus = 1;

                int receiveId = 0;

                string curNodeName = "";

                int curNodeType = 0;
                int action = 0;
                int canAudit = 0;

                int canReceive = 0;

                int signId = 0;
                // Only the non-editable branch loads action and signId, so an editable
                // instance reports every action as false and SignId 0.
                if (workFlowInstance.IsEdit == 1)
                {
                    workFlowManager.GetFormIdByCurFlow(workFlowInstance.TypeID,
                       workFlowInstance.FlowID.Value, out curFormId, out curNodeId,
                       out curNodeName, out curNodeType);

                    workFlowManager.GetStatusOfInstance(workFlowInstance.TypeID,
                       workFlowInstance.FlowID.Value, out isNodeHandled, out curNodeStatus,
                       out isEnd);
                }
                else
                {
                    // Forcing isEnd to 1 means that if curNodeStatus were 0 here, the
                    // "others write" button would show, but curNodeStatus stays 1 in this branch.
                    isEnd = 1;
                    workFlowManager.GetWorkFlowProcessInfo(workFlowInstance.TypeID,
                        curNodeId, out canAudit, out canReceive, out action,
                        out signId, out receiveId);
                }

                bool isShowOtherWiterBtn = false;//是否显示其他人审批按钮
                bool isShowOtherCheckBtn = false;
                // The two buttons are exclusive: "others write" needs curNodeStatus 0 and
                // isEnd 1; "others check" is only considered when that outer test fails.
                if ((curNodeStatus == 0) && ((isEnd == 0) || (isEnd == 1)))
                {
                    //其他人审批按钮
                    if (isEnd == 1)
                    {
                        isShowOtherWiterBtn = true;
                    }
                }
                else if (canAudit == 1)
                {
                    isShowOtherCheckBtn = true;
                }
                
                // action is a bit mask: 1 reject, 2 veto, 4 pass, 8 pass all. For example 13
                // (1+4+8) allows reject, pass and pass all but not veto.
                WorkFlowParameterInfo model = new WorkFlowParameterInfo()
                {
                    Dismiss =(action & 1) == 1,
                    Pass = (action & 4) == 4,
                    AllPass = (action & 8) == 8,
                    Veto = (action & 2) == 2,
                    NodeId = workFlowInstance.NodeID,
                    TypeId = workFlowInstance.TypeID,
                    SignId = signId,
                    FlowID = workFlowInstance.FlowID,
                    IsLastExecutor = workFlowManageDAL.IsLastExecutorOfNode(
                        curNodeId, workFlowInstance.TypeID),
                    IsShowOtherWiterBtn = isShowOtherWiterBtn,
                    IsShowOtherCheckBtn = isShowOtherCheckBtn

                };

                return new FetchResult()
                {
                    IsSuccess = true,
                    Entities = new List<object>() { model }
                };
            }
            catch (Exception ex)
            {
                return new FetchResult() { IsSuccess = false, Msg = ex.Message };
            }
        }
    }
}
