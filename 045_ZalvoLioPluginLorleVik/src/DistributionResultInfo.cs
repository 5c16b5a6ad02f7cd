/*
 * Carries the outcome of one dispatch step: a success flag and message, the flow, node and
 * workflow instance identifiers, and the related service request.
 */
using System;
using ZalvoLio.Model;
namespace ZalvoLio.Plugin.LorleVik
{
    /// <summary>
    /// 派工执行的结果信息类
    /// </summary>
    public class DistributionResultInfo
    {
        public string ResultMessage { get; set; }

        public int IsHandNext { get; set; }

        public string StyleTypeId { get; set; }

        public int NextNodeId { get; set; }

        public Boolean IsSuccess { get; set; }

        /// <summary>
        /// Stays null unless the caller assigns it.
        /// </summary>
        public ServiceRequestInfo ServiceRequest { get; set; }
        public int FlowID { get; set; }
        /// <summary>
        /// 当前的节点ID
        /// </summary>
        public int CurrentNodeId { get; set; }
        public string WFInstanceId { get; set; }

        public string ServiceTypeId { get; set; }
    }
}
