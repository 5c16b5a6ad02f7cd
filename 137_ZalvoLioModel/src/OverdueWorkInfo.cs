/*
 * Holds one overdue work item read from a DataRow: its ID, type ID, name, business object type and
 * name, and creation date.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 逾期工作模型
    /// </summary>
    [Serializable]
    public class OverdueWorkInfo
    {
        public OverdueWorkInfo() { }

        public OverdueWorkInfo(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                this.ID = reader.ReadInt("ID");
                this.CreateDate = reader.ReadDateTime("CreateDate");
                this.Name = reader.ReadString("Name");
                this.ObjectName = reader.ReadString("ObjectName");
                // The ObjectType text goes to FromDBString with no blank check, and the property
                // is not nullable, so it takes whatever the mapper returns for the stored text.
                this.ObjectType = CrmBizObjectTypeDBMap.FromDBString(reader.ReadString("ObjectType"));
                this.TypeID = reader.ReadString("TypeID");

            }
        }

        public Nullable<Int32> ID { get; set; }

        public String TypeID { get; set; }

        public String Name { get; set; }

        public CrmBizObjectType ObjectType { get; set; }

        public String ObjectName { get; set; }

        public Nullable<DateTime> CreateDate { get; set; }
    }
}
