/*
 * Maps one goods line of a bill from a DataRow. Codes and full names are kept as strings.
 * Quantities, prices and totals are decimals that stay 0 when the row holds null. A null row
 * leaves all properties at their defaults.
 */
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.ERP.Model
{
    /// <summary>
    /// 单据详细药品内容
    /// </summary>
    public class GmBillSell
    {
        /// <summary>
        /// The K- and P-prefixed pairs each hold a code and a full name read from same-named
        /// columns of the row.
        /// </summary>
        public string Kusercode { get; set; }
        public string Kfullname { get; set; }
        public string Pusercode { get; set; }
        public string Pfullname { get; set; }
        public string Unit1 { get; set; }
        public decimal Qty { get; set; }
        public decimal Price { get; set; }
        public decimal Total { get; set; }
        public decimal Tax { get; set; }
        public decimal Taxprice { get; set; }
        public decimal Taxtotal { get; set; }
        public decimal Tax_total { get; set; }
        public decimal ReturnedQty { get; set; }
        public string PtypeId { get; set; }
        public GmBillSell()
        { }
        public GmBillSell(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                this.Kusercode = reader.ReadString("Kusercode");
                this.Kfullname = reader.ReadString("Kfullname");
                this.Pusercode = reader.ReadString("Pusercode");
                this.Pfullname = reader.ReadString("Pfullname");
                this.Unit1 = reader.ReadString("Unit1");
                this.PtypeId = reader.ReadString("PtypeId");
                // Qty and ReturnedQty are read as decimals, unlike RENMETRABillSell, which reads them
                // as integers.
                decimal? Qty = reader.ReadDecimal("Qty");
                // A null "Qty" keeps 0, so a line with no quantity reads as zero items.
                if (Qty.HasValue)
                {
                    this.Qty = Qty.Value;
                }
                // The Price local is reused for Total, Taxprice and Taxtotal. Only a non-null read
                // overwrites a property, so a null in one column leaves just that property at 0.
                decimal? Price = reader.ReadDecimal("Price");
                if (Price.HasValue)
                {
                    this.Price = Price.Value;
                }
                Price = reader.ReadDecimal("Total");
                if (Price.HasValue)
                {
                    this.Total = Price.Value;
                }
                Price = reader.ReadDecimal("Taxprice");
                if (Price.HasValue)
                {
                    this.Taxprice = Price.Value;
                }
                Price = reader.ReadDecimal("Taxtotal");
                if (Price.HasValue)
                {
                    this.Taxtotal = Price.Value;
                }
                // Tax is read from its own "Tax" column, apart from the tax-inclusive price and
                // total.
                decimal? Tax = reader.ReadDecimal("Tax");
                if (Tax.HasValue)
                {
                    this.Tax = Tax.Value;
                }
                // ReturnedQty comes from the "Toqty" column through the reused Qty local. For
                // example, Toqty = 2.5 gives ReturnedQty = 2.5.
                Qty = reader.ReadDecimal("Toqty");
                if (Qty.HasValue)
                {
                    this.ReturnedQty = Qty.Value;
                }
            }
        }
    }
}
