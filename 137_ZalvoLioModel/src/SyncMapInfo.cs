/*
 * One row of the data-sync map, pairing a CRM type ID with an ERP node ID for an object, a Dep
 * value and a direction; every column is read by its lower-case name.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 数据同步映射的一行（CRM_DataSyncMapInfo）：CRM 的类型与 ERP 节点的对应，按对象和方向
    /// </summary>
    [Serializable]
    public class SyncMapInfo
    {
        public SyncMapInfo()
        {
        }

        /// <summary>
        /// A null row leaves every string null and Direction at 0.
        /// </summary>
        public SyncMapInfo(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                this.CrmTypeID = reader.ReadString("crmtypeid");
                this.ErpNodeTypeID = reader.ReadString("erpnodetypeid");
                this.Object = reader.ReadString("object");
                this.Dep = reader.ReadString("dep");
                // Direction is a plain int, so a null from ReadInt becomes 0, which then cannot be
                // told apart from a stored 0.
                this.Direction = reader.ReadInt("direction") ?? 0;
            }
        }

        /// <summary>CRM 端类型</summary>
        public string CrmTypeID { get; set; }

        /// <summary>ERP 端节点</summary>
        public string ErpNodeTypeID { get; set; }

        /// <summary>映射对象</summary>
        public string Object { get; set; }

        public string Dep { get; set; }

        /// <summary>同步方向</summary>
        public int Direction { get; set; }
    }
}
