/*
 * Answers a mobile approval request by reading typeId, nodeId and opinion from a JSON command and
 * returning node details from WorkFlowManager. Opinion "4", "8" or "2" returns the single next
 * node after nodeId, while "1" returns an entry for every node that GetAllUseNode gives for the
 * instance. Any other opinion is refused. Every outcome, including exceptions, goes back as a
 * FetchResult, with the node data in Entities.
 */
using System.Collections.Generic;
using ZalvoLio.Business.Flow;
using ZalvoLio.Mobile.Map;
using ZalvoLio.Mobile.Model;
using ZalvoLio.Model;
using Newtonsoft.Json;
using System;
using WorkFlowNodeDetailInfo = ZalvoLio.Mobile.Model.WorkFlowNodeDetailInfo;

namespace ZalvoLio.Mobile.Bll
{
    public class GetWorkFlowNextNodeInfo : BllBase
    {
        public override FetchResult Excute(string cmdJson)
        {
            try
            {
                CmdLight cmdLight = JsonConvert.DeserializeObject<CmdLight>(cmdJson);

                // A typeId that is missing or only whitespace stops here before any workflow
                // lookup is made.
                string typeId = cmdLight.Parameters["typeId"] as string;

                if (string.IsNullOrWhiteSpace(typeId))
                {
                    return new FetchResult() { IsSuccess = false, Msg = "请选择要审批的工作流。" };
                }

                // nodeId stays a string until Convert.ToInt32 in the next-node branch, so a
                // non-numeric value surfaces there as a FormatException caught below.
                string nodeId = cmdLight.Parameters["nodeId"] as string;

                if (string.IsNullOrWhiteSpace(nodeId))
                {
                    return new FetchResult() { IsSuccess = false, Msg = "请选择要审批的工作流节点。" };
                }

                // Only the exact strings "1", "2", "4" and "8" are accepted; a null opinion
                // matches no case label and falls to default.
                string opinion = cmdLight.Parameters["opinion"] as string;//节点审批状态

                WorkFlowManager workFlowManager = new WorkFlowManager(this.CurrentUser);


                switch (opinion)
                {
                    case "4":
                    case "8":
                    case "2":
                        #region  下一节点信息
                        // The opinion code is passed on as a number, so "8" becomes 8 and selects
                        // the next node for that outcome.
                        ZalvoLio.Model.WorkFlowNodeDetailInfo nextNodeInfo = workFlowManager.GetNextNode(Convert.ToInt32(nodeId), typeId,
                             Convert.ToInt32(opinion));
                        if (nextNodeInfo != null)
                        {
                            // A missing Opinion on the source node is sent as 0 so the mobile
                            // model always carries a number.
                            WorkFlowNodeDetailInfo model = new WorkFlowNodeDetailInfo()
                            {
                                Style = nextNodeInfo.Style,
                                NodeId = nextNodeInfo.NodeID,
                                Opinion = nextNodeInfo.Opinion.HasValue ? nextNodeInfo.Opinion.Value : 0,
                                AuditOrWritor = nextNodeInfo.AuditOrWritor,
                                Remark = nextNodeInfo.Remark,
                                DisOpinion = nextNodeInfo.DisOpinion,
                                WritorMode = nextNodeInfo.WritorMode
                            };
                            return new FetchResult()
                            {
                                IsSuccess = true,
                                Entities = new List<object>() { model }
                            };
                        }
                        else
                        {
                            // Success with no Entities means there is no next node; callers must
                            // check for empty results rather than IsSuccess alone.
                            return new FetchResult()
                            {
                                IsSuccess = true
                            };
                        }
                        #endregion
                    case "1":
                        #region 他人签核下的处理
                        // Unlike the other branch, nodeId is not used here: the whole set of nodes
                        // for typeId is listed.
                        List<NodeInfo> usingNodeList = workFlowManager.GetAllUseNode(typeId);
                        if ((usingNodeList != null) && (usingNodeList.Count > 0))
                        {
                            List<WorkFlowNodeDetailInfo> nodeList = new List<WorkFlowNodeDetailInfo>();
                            foreach (NodeInfo nodeInfo in usingNodeList)
                            {
                                WorkFlowManager flowManager = new WorkFlowManager(CurrentUser);
                                // A node with no next step is still listed, without the next-step
                                // fields.
                                ZalvoLio.Model.WorkFlowNodeDetailInfo currentNodeInfo = flowManager.GetNextNode(nodeInfo.NodeID,
                                    typeId, Convert.ToInt32(opinion));
                                // Name and writer mode come from the node list itself, so they are
                                // filled even when GetNextNode finds nothing.
                                WorkFlowNodeDetailInfo it = new WorkFlowNodeDetailInfo()
                                {
                                    NodeId = nodeInfo.NodeID,
                                    NodeName = nodeInfo.NodeName,
                                    WritorMode = nodeInfo.WritorMode
                                };
                                if (currentNodeInfo != null)
                                {
                                    it.AuditOrWritor = currentNodeInfo.AuditOrWritor;
                                    it.Opinion = currentNodeInfo.Opinion.HasValue ? currentNodeInfo.Opinion.Value : 0;
                                }
                                nodeList.Add(it);
                            }
                            List<object> entities = new List<object>();
                            entities.AddRange(nodeList);
                            return new FetchResult()
                            {
                                IsSuccess = true,
                                Entities = entities
                            };
                        }
                        else
                        {
                            // A null or empty node list is still reported as success, again with
                            // no Entities.
                            return new FetchResult()
                            {
                                IsSuccess = true
                            };
                        }
                        #endregion
                    default:
                        // Reached for any opinion outside the four handled codes, for example "3"
                        // or "".
                        return new FetchResult { IsSuccess = false, Msg = "审批状态错误。" };
                }
            }
            catch (Exception ex)
            {
                // Failures in deserialising, number conversion or the workflow calls all end here
                // and return only the exception message.
                return new FetchResult() { IsSuccess = false, Msg = ex.Message };
            }
        }

    }

}
