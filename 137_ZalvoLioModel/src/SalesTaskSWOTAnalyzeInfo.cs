/*
 * Holds one SWOT analysis row: an ID, a MainObjectId, a subject, four SWOT text fields and a note.
 * The DataRow constructor copies all eight columns through a field reader, and a null row leaves
 * them null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 实体信息（SalesTaskSWOTAnalyzeInfo）
    /// </summary>
    [Serializable]
    public class SalesTaskSWOTAnalyzeInfo
    {
        public SalesTaskSWOTAnalyzeInfo()
        {
        }

        public SalesTaskSWOTAnalyzeInfo(DataRow dr)
        {
            if (dr != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(dr);

                // ID is int?, so a null read stays null instead of 0.
                this.ID = reader.ReadInt("ID");
                this.MainObjectId = reader.ReadString("MainObjectId");
                // SWOT1 to SWOT4 are read by fixed column names, so renaming one of these columns
                // needs the same name change here.
                this.SWOT1 = reader.ReadString("SWOT1");
                this.SWOT2 = reader.ReadString("SWOT2");
                this.SWOT3 = reader.ReadString("SWOT3");
                this.SWOT4 = reader.ReadString("SWOT4");
                this.SWOT_Note = reader.ReadString("SWOT_Note");
                this.Subject = reader.ReadString("Subject");
            }
        }

        public int? ID { get; set; }

        public string MainObjectId { get; set; }

        public string SWOT1 { get; set; }

        public string SWOT2 { get; set; }

        public string SWOT3 { get; set; }

        public string SWOT4 { get; set; }

        public string SWOT_Note { get; set; }

        public string Subject { get; set; }
    }
}
