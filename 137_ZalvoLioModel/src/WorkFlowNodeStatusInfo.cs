/*
 * Holds a workflow node's status. The DataRow constructor reads node ID, step ID and node type as
 * nullable integers, and a null row leaves all three null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 实体信息（WorkFlowNodeStatusInfo）
    /// </summary>
    [Serializable]
    public class WorkFlowNodeStatusInfo
    {
        public WorkFlowNodeStatusInfo()
        {
        }

        public WorkFlowNodeStatusInfo(DataRow dr)
        {
            if (dr != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(dr);
                this.NodeID = reader.ReadInt("NodeID");
                this.StepsID = reader.ReadInt("StepsID");
                this.NodeType = reader.ReadInt("NodeType");

            }
        }

        public int? NodeID { get; set; }

        public int? StepsID { get; set; }

        public int? NodeType { get; set; }

        /// <summary>
        /// Neither the sign nor the write detail list is read from the row, so both stay null until
        /// a caller assigns them.
        /// </summary>
        public List<WorkFlowNodeDetailInfo> NodeDetailSign { get; set; }

        public List<WorkFlowNodeDetailInfo> NodeDetailWrite { get; set; }
    }
}
