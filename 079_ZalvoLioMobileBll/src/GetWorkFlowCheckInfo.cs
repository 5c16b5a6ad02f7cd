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
                int fisEdit;
                int disOpinionStatus;
                int wisEdit;

                // NodeID.Value throws when the instance has no current node; disOpinionStatus and
                // wisEdit are read but not used further.
                workFlowManageDAL.CheckModify(CurrentUser.TypeID,
                       workFlowInstance.NodeID.Value, workFlowInstance.TypeID,
                       out fisEdit, out disOpinionStatus, out wisEdit);

                workFlowInstance.IsEdit = fisEdit;
                #endregion

                // Seeds curNodeId from the instance; in the editable branch GetFormIdByCurFlow
                // overwrites it, so IsLastExecutor may check a different node.
                curNodeId = workFlowInstance.NodeID.Value;

                int typeStatus = 0;
                int flowTypeId = 0;
                // Defaults of 1 keep the "others approve" test false unless GetStatusOfInstance
                // runs and returns 0.
                int flowStatus = 1;
                int instanceStatus = 1;

                int domainId = 0;

                string metadataName = "";

                int joinStatus = 0;
                int allowReject = 0;
                int nowNodeOpinion = 0;

                int processSignId = 0;

                int signId = 0;
                // Only the non-editable branch loads allowReject and signId, so an editable
                // instance reports every action as false and SignId 0.
                if (workFlowInstance.IsEdit == 1)
                {
                    workFlowManager.GetFormIdByCurFlow(workFlowInstance.TypeID,
                       workFlowInstance.FlowID.Value, out flowTypeId, out curNodeId,
                       out metadataName, out joinStatus);

                    workFlowManager.GetStatusOfInstance(workFlowInstance.TypeID,
                       workFlowInstance.FlowID.Value, out flowStatus, out instanceStatus,
                       out typeStatus);
                }
                else
                {
                    // Forcing typeStatus to 1 means that if instanceStatus were 0 here, the
                    // "others write" button would show, but instanceStatus stays 1 in this branch.
                    typeStatus = 1;
                    workFlowManager.GetWorkFlowProcessInfo(workFlowInstance.TypeID,
                        curNodeId, out nowNodeOpinion, out processSignId, out allowReject,
                        out signId, out domainId);
                }

                bool isShowOtherWiterBtn = false;//是否显示其他人审批按钮
                bool isShowOtherCheckBtn = false;
                // The two buttons are exclusive: "others write" needs instanceStatus 0 and
                // typeStatus 1; "others check" is only considered when that outer test fails.
                if ((instanceStatus == 0) && ((typeStatus == 0) || (typeStatus == 1)))
                {
                    //其他人审批按钮
                    if (typeStatus == 1)
                    {
                        isShowOtherWiterBtn = true;
                    }
                }
                else if (nowNodeOpinion == 1)
                {
                    isShowOtherCheckBtn = true;
                }
                
                // allowReject is a bit mask: 1 reject, 2 veto, 4 pass, 8 pass all. For example 13
                // (1+4+8) allows reject, pass and pass all but not veto.
                WorkFlowParameterInfo model = new WorkFlowParameterInfo()
                {
                    Dismiss =(allowReject & 1) == 1,
                    Pass = (allowReject & 4) == 4,
                    AllPass = (allowReject & 8) == 8,
                    Veto = (allowReject & 2) == 2,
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
