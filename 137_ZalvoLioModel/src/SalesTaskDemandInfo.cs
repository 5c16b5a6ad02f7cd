/*
 * Holds one row with an ID, a MainObjectId, a subject, content and a solve description, the same
 * shape as SalesTaskCorrivalInfo. The DataRow constructor copies those five columns through a
 * field reader, and a null row leaves every property null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 实体信息（SalesTaskDemandInfo）
    /// </summary>
    [Serializable]
    public class SalesTaskDemandInfo
    {
        public SalesTaskDemandInfo()
        {
        }

        public SalesTaskDemandInfo(DataRow dr)
        {
            if (dr != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(dr);

                this.Content = reader.ReadString("Content");
                // ID stays null, not 0, when the reader returns null for it.
                this.ID = reader.ReadInt("ID");
                this.MainObjectId = reader.ReadString("MainObjectId");
                this.SolveDescription = reader.ReadString("SolveDescription");
                this.Subject = reader.ReadString("Subject");
            }
        }

        public string Content { get; set; }

        public int? ID { get; set; }

        public string MainObjectId { get; set; }

        public string SolveDescription { get; set; }

        public string Subject { get; set; }
    }
}
