/*
 * A label row with ID, InterunitStyle, LabelName and Color, read from a DataRow through an
 * ISqlDbFieldReader.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 实体信息（InterunitLabelInfo）
    /// </summary>
    [Serializable]
    public class InterunitLabelInfo
    {
        public InterunitLabelInfo()
        {
        }

        public InterunitLabelInfo(DataRow dr)
        {
            if (dr != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(dr);

                // ID is a plain int, so a null ID column becomes 0 instead of null; a null row
                // also leaves it 0.
                this.ID = reader.ReadInt("ID") ?? 0;
                this.InterunitStyle = reader.ReadString("InterunitStyle");
                this.LabelName = reader.ReadString("LabelName");
                // Color is kept as the string read, with no format check.
                this.Color = reader.ReadString("Color");
            }
        }

        public int ID { get; set; }

        public string InterunitStyle { get; set; }

        public string LabelName { get; set; }

        public string Color { get; set; }
    }
}
