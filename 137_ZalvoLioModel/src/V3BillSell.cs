/*
 * Maps one DataRow of sales-line data onto a V3BillSell holding stock and product names, a unit,
 * quantity, price, tax total and bill comment. Numeric columns are copied only when non-null, so
 * gaps read as 0, and a null row leaves every property at its default.
 */
namespace ZalvoLio.Model
{
    using ZalvoLio.Common.DataReader;
    using System.Data;
    using System.Runtime.CompilerServices;

    public class V3BillSell
    {
        public V3BillSell()
        {
        }

        public V3BillSell(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                this.KFullName = reader.ReadString("KFullName");
                this.UserCode = reader.ReadString("UserCode");
                this.FullName = reader.ReadString("FullName");
                this.Unit1 = reader.ReadString("unit1");
                // When unit1 is null, empty or whitespace, the unit column is used instead. For
                // example, unit1 " " with unit "box" gives "box". If both are blank, Unit1 takes
                // whatever unit holds, even null or whitespace.
                if (string.IsNullOrWhiteSpace(this.Unit1))
                {
                    this.Unit1 = reader.ReadString("unit");
                }
                // qty is read as an int, so Qty only holds whole numbers, and a null column leaves
                // 0.
                int? qty = reader.ReadInt("qty");
                if (qty.HasValue)
                {
                    this.Qty = qty.Value;
                }
                decimal? amount = reader.ReadDecimal("Price");
                if (amount.HasValue)
                {
                    this.Price = amount.Value;
                }
                amount = reader.ReadDecimal("TaxTotal");
                if (amount.HasValue)
                {
                    this.TaxTotal = amount.Value;
                }
                this.BillComment = reader.ReadString("BillComment");
            }
        }

        public string KFullName { get; set; }

        public string UserCode { get; set; }

        public string FullName { get; set; }

        public string Unit1 { get; set; }

        public int Qty { get; set; }

        public decimal Price { get; set; }

        public decimal TaxTotal { get; set; }

        public string BillComment { get; set; }
    }
}
