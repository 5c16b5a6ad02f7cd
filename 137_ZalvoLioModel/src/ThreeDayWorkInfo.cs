/*
 * Holds one work item read from a DataRow, with its start and end dates beside the same ID, type
 * ID, name and business object fields as OverdueWorkInfo.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 3天内工作模型
    /// </summary>
    [Serializable]
    public class ThreeDayWorkInfo
    {
        public ThreeDayWorkInfo() { }

        public ThreeDayWorkInfo(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                this.ID = reader.ReadInt("ID");
                this.EndDate = reader.ReadDateTime("EndDate");
                this.Name = reader.ReadString("Name");
                this.ObjectName = reader.ReadString("ObjectName");
                // ObjectType is mapped from text without a blank check and is not nullable, so it
                // takes whatever FromDBString returns.
                this.ObjectType = CrmBizObjectTypeDBMap.FromDBString(reader.ReadString("ObjectType"));
                this.StartDate = reader.ReadDateTime("StartDate");
                this.TypeID = reader.ReadString("TypeID");

            }
        }

        public Nullable<Int32> ID { get; set; }

        public String TypeID { get; set; }

        public String Name { get; set; }

        public CrmBizObjectType ObjectType { get; set; }

        public String ObjectName { get; set; }

        /// <summary>
        /// StartDate and EndDate stay null when the row is null.
        /// </summary>
        public Nullable<DateTime> StartDate { get; set; }

        public Nullable<DateTime> EndDate { get; set; }
    }
}
