/*
 * Maps one income detail line from a DataRow. A non-empty "comment" column replaces the memo read
 * from "Vchmemo".
 */
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.ERP.Model
{
    public class HHBillIncomeGv1
    {
        /// <summary>
        /// 用款单位编码（客户等）.
        /// </summary>
        public string Ausercode { get; set; }

        /// <summary>
        /// 用款单位名称.
        /// </summary>
        public string AfullName { get; set; }

        public decimal Total { get; set; }

        public string Vchmemo { get; set; }

        public string UsedType { get; set; }

        public string AtypeId { get; set; }

        public HHBillIncomeGv1()
        { }

        public HHBillIncomeGv1(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                this.Ausercode = reader.ReadString("Ausercode");
                this.AfullName = reader.ReadString("AfullName");
                // Total stays 0 when the column reads as null.
                decimal? dTotal = reader.ReadDecimal("Total");
                if (dTotal.HasValue)
                {
                    this.Total = dTotal.Value;
                }
                this.Vchmemo = reader.ReadString("Vchmemo");
                this.UsedType = reader.ReadString("UsedType");
                this.AtypeId = reader.ReadString("AtypeId");
                // A non-empty "comment" overrides the earlier "Vchmemo" value. For example,
                // Vchmemo = "a" and comment = "b" gives "b", while a null or empty comment keeps
                // "a". The column is read twice, once to test it and once to assign it.
                if (!string.IsNullOrEmpty(reader.ReadString("comment")))
                    this.Vchmemo = reader.ReadString("comment");
            }
        }
    }
}
