using System;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// One receiver row of a workflow copy; IndexID is the ID of its WorkFlowReceiverMain.
    /// </summary>
    [Serializable]
    public class WorkFlowReceiverDetail
    {
        public int? IndexID { get; set; }

        public WorkFlowReceiverDetail()
        {
        }

        /// <summary>
        /// Reads the row's columns, named like the properties unless noted below; a missing column or DBNull
        /// leaves the property at its default, and a null row leaves every property at its default.
        /// </summary>
        public WorkFlowReceiverDetail(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                this.IndexID = reader.ReadInt("IndexID");
            }
        }
    }
}
