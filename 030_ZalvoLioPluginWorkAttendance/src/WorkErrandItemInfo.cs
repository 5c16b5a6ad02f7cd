/*
 * Holds one leg of a work errand: start and end address, start and end time, a note and its row
 * position. It is tied to its parent record through MasterId. The DataRow constructor reads these
 * columns through an ISqlDbFieldReader, and a null row leaves every property null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Plugin.WorkAttendance
{
    public class WorkErrandItemInfo
    {
        public int? ID { set; get; }
        public string MasterId { set; get; }
        public string WorkErrandStartAddress { set; get; }
        public string WorkErrandEndAddress { set; get; }

        public DateTime? WorkErrandStartTime { set; get; }
        public DateTime? WorkErrandEndTime { set; get; }

        public string WorkErrandNote { set; get; }
        public int? RowIndex { get; set; }
        /// <summary>
        /// The counterpart units are not read from the row and stay null until a caller attaches
        /// them.
        /// </summary>
        public List<WorkErrandItemCoInterunitInfo> Items { get; set; }

        public WorkErrandItemInfo() { }

        public WorkErrandItemInfo(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);

                ID = reader.ReadInt("id");
                // MasterId is read as a string, while WorkErrandInfo.ID is an int?, so any
                // comparison between them needs a conversion.
                MasterId = reader.ReadString("MasterId");

                WorkErrandStartAddress = reader.ReadString("WorkErrandStartAddress");
                WorkErrandEndAddress = reader.ReadString("WorkErrandEndAddress");

                WorkErrandStartTime = reader.ReadDateTime("WorkErrandStartTime");
                WorkErrandEndTime = reader.ReadDateTime("WorkErrandEndTime");
                WorkErrandNote = reader.ReadString("WorkErrandNote");

                RowIndex = reader.ReadInt("RowIndex");
            }
        }
    }
}
