/*
 * Maps one row of a workflow instance's completed steps to a plain object, reading the step ID,
 * instance ID, node ID, node name and writing mode by column name.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 流程实例已走过的一个步骤（WF_Instance_Steps）及其节点名称与填写方式（WF_Nodes）
    /// </summary>
    [Serializable]
    public class NodeInfo
    {
        public NodeInfo()
        {
        }

        public NodeInfo(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                // ID and NodeID fall back to 0 when the reader returns null, but WritorMode stays
                // nullable, so a missing mode remains distinct from 0.
                this.ID = reader.ReadInt("id") ?? 0;
                this.TypeID = reader.ReadString("TypeID");
                this.NodeID = reader.ReadInt("NodeID") ?? 0;
                this.NodeName = reader.ReadString("NodeName");
                this.WritorMode = reader.ReadInt("WritorMode");
            }
        }

        public int ID { get; set; }

        /// <summary>流程实例</summary>
        public string TypeID { get; set; }

        public int NodeID { get; set; }

        public string NodeName { get; set; }

        public int? WritorMode { get; set; }
    }
}
