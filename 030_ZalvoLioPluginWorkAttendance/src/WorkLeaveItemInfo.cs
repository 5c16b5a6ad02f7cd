/*
 * Represents one item row of a leave request. It holds the work handed over, the employee taking
 * it (ID and name), a completion time, a note and a MasterId string. The DataRow constructor fills
 * these by column name through the same field reader used for WorkLeaveInfo.
 */
using System;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Plugin.WorkAttendance
{
    public class WorkLeaveItemInfo
    {
        public int? ID { get; set; }
        public string MasterId { get; set; }
        public string TransferWork { get; set; }
        public string TookEmployee { get; set; }
        public string TookEmployeeName { get; set; }
        public DateTime? CompleteTime { get; set; }
        public string WorkLeaveNote { get; set; }

        public WorkLeaveItemInfo() { }

        public WorkLeaveItemInfo(System.Data.DataRow row)
        {
            // A null row leaves every property null, the same as the parameterless constructor.
            if (row != null)
            {
                ISqlDbFieldReader wReader = DbFieldReaderFactory.CreateReader(row);
                // The key here is lower-case "id", while the rest use mixed case. How it matches
                // the row's column depends on the reader.
                this.ID = wReader.ReadInt("id");
                this.MasterId = wReader.ReadString("MasterId");
                this.TransferWork = wReader.ReadString("TransferWork");
                this.TookEmployee = wReader.ReadString("TookEmployee");
                this.TookEmployeeName = wReader.ReadString("TookEmployeeName");
                // CompleteTime stays nullable, so an item can exist without a completion time.
                this.CompleteTime = wReader.ReadDateTime("CompleteTime");
                this.WorkLeaveNote = wReader.ReadString("WorkLeaveNote");
            }
        }
    }
}
