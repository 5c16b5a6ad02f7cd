/*
 * Holds one trading partner's name, type id and receivable and payable totals, filled from a query
 * result row through a field reader.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.ERP.Model
{
    /// <summary>
    /// ERP 往来单位应收、应付
    /// </summary>
    [Serializable]
    public class ERPInterunitYsYfInfo
    {
        /// <summary>
        /// 往来单位名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 往来单位类别
        /// </summary>
        public string TypeId { get; set; }
        /// <summary>
        /// 应收
        /// </summary>
        public decimal Yingshou { get; set; }
        /// <summary>
        /// 应付
        /// </summary>
        public decimal Yingfu { get; set; }
        /// <summary>
        /// 是否是客户
        /// </summary>
        public bool IsClient { get; set; }

        public ERPInterunitYsYfInfo()
        {
        }

        public ERPInterunitYsYfInfo(DataRow row)
        {
            // A null row leaves every property at its default: null strings, zero amounts and
            // false.
            if (row != null)
            {
                var reader = DbFieldReaderFactory.CreateReader(row);
                this.Name = reader.ReadString("fullname");
                this.TypeId = reader.ReadString("typeId");
                var yingshou = reader.ReadDecimal("Yingshou");
                // The amounts are assigned only when the reader returns a value, so a missing
                // amount stays 0 instead of needing a nullable property.
                if (yingshou.HasValue)
                {
                    this.Yingshou = yingshou.Value;
                }

                var yingfu = reader.ReadDecimal("Yingfu");
                if (yingfu.HasValue)
                {
                    this.Yingfu = yingfu.Value;
                }
            }
        }
    }
}
