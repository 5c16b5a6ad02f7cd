/*
 * Holds one receivable and payable balance pair for a named entry, filled from a DataRow. A null
 * row leaves all properties at their defaults.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;
using ZalvoLio.Common.Util;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 应收应付余额对象
    /// </summary>
    [Serializable]
    public class ERPInterunitYsYfInfo
    {

        public string Name { get; set; }
        public string TypeId { get; set; }
        public decimal Yingshou { get; set; }
        public decimal Yingfu { get; set; }
        /// <summary>
        /// The row constructor does not read IsClient, so it stays false unless set elsewhere.
        /// </summary>
        public bool IsClient { get; set; }

        public ERPInterunitYsYfInfo() { }

        public ERPInterunitYsYfInfo(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                Name = reader.ReadString("fullname");
                TypeId = reader.ReadString("typeId");
                // One nullable temp serves both amounts. Each amount is assigned only when its
                // column is not null, so a null leaves zero.
                decimal? temp = reader.ReadDecimal("Yingshou");
                if (temp != null) this.Yingshou = (decimal)temp;
                temp = reader.ReadDecimal("Yingfu");
                if (temp != null) this.Yingfu = (decimal)temp;
            }
        }
    }
}
