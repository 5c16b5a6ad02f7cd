/*
 * One exported exchange-log row, filled from a DataRow by reading three columns as strings. A null
 * row leaves all three properties null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 实体信息（ExchangeLogExportInfo）
    /// </summary>
    [Serializable]
    public class ExchangeLogExportInfo
    {
        public ExchangeLogExportInfo()
        {
        }

        public ExchangeLogExportInfo(DataRow dr)
        {
            if (dr != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(dr);

                // CommodityCount is read and kept as a string, not a number, so code that does
                // arithmetic with it must parse it first.
                this.CommodityCount = reader.ReadString("CommodityCount");
                this.LinkmanTypeId = reader.ReadString("LinkmanTypeId");
                this.TypeID = reader.ReadString("TypeID");
            }
        }

        public string CommodityCount { get; set; }

        public string LinkmanTypeId { get; set; }

        public string TypeID { get; set; }
    }
}
