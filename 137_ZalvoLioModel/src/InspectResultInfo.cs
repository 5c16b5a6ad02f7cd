/*
 * Builds a display record for one inspection result from a DataRow, renaming query columns to
 * property names as it reads them.
 */
namespace ZalvoLio.Model
{
    using ZalvoLio.Common.DataReader;
    using System;
    using System.Data;

    [Serializable]
    public class InspectResultInfo
    {
        public InspectResultInfo()
        {
        }

        /// <summary>
        /// A null row leaves all properties at their defaults. Otherwise ViewName, CreatorName,
        /// ViewTimes, FinalViewTime and ResultName fill InspectPerson, InspectStaff,
        /// EstimatedInspectTime, RealInspectTime and InspectResult.
        /// </summary>
        public InspectResultInfo(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                this.TypeID = reader.ReadString("TypeID");
                // InspectTarget is not read from a column: it is the fixed label "目标" when
                // TaskType equals "MyTask" exactly, and empty for any other value.
                this.InspectTarget = reader.ReadString("TaskType") == "MyTask" ? "目标" : string.Empty;
                this.Subject = reader.ReadString("Subject");
                this.InspectPerson = reader.ReadString("ViewName");
                this.InspectStaff = reader.ReadString("CreatorName");
                this.EstimatedInspectTime = reader.ReadDateTime("ViewTimes");
                this.RealInspectTime = reader.ReadDateTime("FinalViewTime");
                this.InspectResult = reader.ReadString("ResultName");
                this.Color = reader.ReadString("Color");
                this.IsOutPut = reader.ReadString("IsOutPut");
            }
        }

        public string TypeID { get; set; }

        public string InspectTarget { get; set; }

        public string Subject { get; set; }

        public string InspectPerson { get; set; }

        public string InspectStaff { get; set; }

        public DateTime? EstimatedInspectTime { get; set; }

        public DateTime? RealInspectTime { get; set; }

        public string InspectResult { get; set; }

        public string Color { get; set; }

        public string IsOutPut { get; set; }
    }
}
