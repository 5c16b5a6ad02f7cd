/*
 * Maps one DataRow onto a GmPaymentBill that holds account name and code, a comment, a usage type
 * and three totals, read through a reader from DbFieldReaderFactory. Each nullable total is copied
 * only when present, so a null Total, LendTotal or DebitTotal reads as 0. A null row leaves all
 * properties at their defaults.
 */
namespace ZalvoLio.Model
{
    using ZalvoLio.Common.DataReader;
    using System.Data;
    using System.Runtime.CompilerServices;

    public class GmPaymentBill
    {
        public GmPaymentBill()
        {
        }

        public GmPaymentBill(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                this.AfullName = reader.ReadString("AfullName");
                this.Ausercode = reader.ReadString("Ausercode");
                this.Comment = reader.ReadString("Comment");
                this.UsedType = reader.ReadString("UsedType");
                // total is reused for all three amounts, and each read replaces it before its
                // check. A missing LendTotal or DebitTotal therefore stays 0 instead of taking the
                // previous column's value.
                decimal? total = reader.ReadDecimal("Total");
                if (total.HasValue)
                {
                    this.Total = total.Value;
                }
                total = reader.ReadDecimal("LendTotal");
                if (total.HasValue)
                {
                    this.LendTotal = total.Value;
                }
                total = reader.ReadDecimal("DebitTotal");
                if (total.HasValue)
                {
                    this.DebitTotal = total.Value;
                }
            }
        }

        public string AfullName { get; set; }

        public string Ausercode { get; set; }

        public string Comment { get; set; }

        public decimal Total { get; set; }

        public string UsedType { get; set; }

        public decimal LendTotal { get; set; }

        public decimal DebitTotal { get; set; }
    }
}
