/*
 * Maps one DataRow of sales-line data onto a RENMETRABillSell holding stock and product codes and
 * names, a unit, quantities and prices. Decimal and integer columns are copied only when non-null,
 * so missing values read as 0. A null row leaves every property at its default. Quantities are
 * read with ReadInt, so they hold whole numbers.
 */
namespace ZalvoLio.Model
{
    using ZalvoLio.Common.DataReader;
    using System.Data;
    using System.Runtime.CompilerServices;

    public class RENMETRABillSell
    {
        public RENMETRABillSell()
        {
        }

        public RENMETRABillSell(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                this.KtypeId = reader.ReadString("KtypeId");
                this.Kusercode = reader.ReadString("Kusercode");
                this.Kfullname = reader.ReadString("Kfullname");
                this.Pusercode = reader.ReadString("Pusercode");
                this.Pfullname = reader.ReadString("Pfullname");
                this.Unit1 = reader.ReadString("Unit1");
                this.PtypeId = reader.ReadString("PtypeId");
                // Tax comes from the lowercase tax column. amount is then reused for Price, Total,
                // Taxprice, Taxtotal and Tax_total, and each read replaces it before its own
                // HasValue check.
                decimal? amount = reader.ReadDecimal("tax");
                if (amount.HasValue)
                {
                    this.Tax = amount.Value;
                }
                // A null Qty leaves 0. The qty local is reused below for the Toqty column.
                int? qty = reader.ReadInt("Qty");
                if (qty.HasValue)
                {
                    this.Qty = qty.Value;
                }
                amount = reader.ReadDecimal("Price");
                if (amount.HasValue)
                {
                    this.Price = amount.Value;
                }
                amount = reader.ReadDecimal("Total");
                if (amount.HasValue)
                {
                    this.Total = amount.Value;
                }
                amount = reader.ReadDecimal("Taxprice");
                if (amount.HasValue)
                {
                    this.Taxprice = amount.Value;
                }
                amount = reader.ReadDecimal("Taxtotal");
                if (amount.HasValue)
                {
                    this.Taxtotal = amount.Value;
                }
                // Taxtotal and Tax_total are two distinct properties filled from two distinct
                // columns. Neither is derived from the other, nor from Price and Qty.
                amount = reader.ReadDecimal("Tax_total");
                if (amount.HasValue)
                {
                    this.Tax_total = amount.Value;
                }
                // ReturnedQty is filled from the Toqty column. Because qty is overwritten first, a
                // null Toqty leaves 0 rather than the Qty value.
                qty = reader.ReadInt("Toqty");
                if (qty.HasValue)
                {
                    this.ReturnedQty = qty.Value;
                }
            }
        }

        public string KtypeId { get; set; }

        public string Kusercode { get; set; }

        public string Kfullname { get; set; }

        public string Pusercode { get; set; }

        public string Pfullname { get; set; }

        public string Unit1 { get; set; }

        public int Qty { get; set; }

        public decimal Price { get; set; }

        public decimal Total { get; set; }

        public decimal Tax { get; set; }

        public decimal Taxprice { get; set; }

        public decimal Taxtotal { get; set; }

        public decimal Tax_total { get; set; }

        public int ReturnedQty { get; set; }

        public string PtypeId { get; set; }
    }
}
