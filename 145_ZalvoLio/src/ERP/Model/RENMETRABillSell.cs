/*
 * Maps one goods line of a bill from a DataRow. Ids, codes, names and the unit are strings, and
 * prices and totals are decimals. Quantities are read as ints, so they hold whole numbers only.
 * Any numeric column that reads as null leaves its property at 0, and a null row leaves everything
 * at defaults.
 */
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.ERP.Model
{
    /// <summary>
    /// 单据详细药品内容
    /// </summary>
    public class RENMETRABillSell
    {
        /// <summary>
        /// KtypeId is read alongside the Kusercode and Kfullname columns of the same row.
        /// </summary>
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
        public RENMETRABillSell()
        { }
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
                // Tax is read from the "tax" column and stays 0 when it is null.
                decimal? Tax = reader.ReadDecimal("tax");
                if (Tax.HasValue)
                {
                    this.Tax = Tax.Value;
                }
                // Qty and ReturnedQty are ints, so this line cannot hold a fractional quantity.
                int? Qty = reader.ReadInt("Qty");
                if (Qty.HasValue)
                {
                    this.Qty = Qty.Value;
                }
                decimal? Price = reader.ReadDecimal("Price");
                if (Price.HasValue)
                {
                    this.Price = Price.Value;
                }
                // The Total local is reused for Taxprice, Taxtotal and Tax_total. Each read
                // replaces it before its check, so a null never carries the previous amount
                // forward.
                decimal? Total = reader.ReadDecimal("Total");
                if (Total.HasValue)
                {
                    this.Total = Total.Value;
                }
                Total = reader.ReadDecimal("Taxprice");
                if (Total.HasValue)
                {
                    this.Taxprice = Total.Value;
                }
                Total = reader.ReadDecimal("Taxtotal");
                if (Total.HasValue)
                {
                    this.Taxtotal = Total.Value;
                }
                // Tax_total is filled from its own "Tax_total" column, separate from the
                // "Taxtotal" column read into Taxtotal.
                Total = reader.ReadDecimal("Tax_total");
                if (Total.HasValue)
                {
                    this.Tax_total = Total.Value;
                }
                // ReturnedQty comes from the "Toqty" column through the reused Qty local.
                Qty = reader.ReadInt("Toqty");
                if (Qty.HasValue)
                {
                    this.ReturnedQty = Qty.Value;
                }
            }
        }
    }
}
