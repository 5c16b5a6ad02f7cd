/*
 * Holds one sales line, filled from a DataRow through an ISqlDbFieldReader. It carries two
 * code-and-name pairs, a unit, a product type id, quantities, prices, totals and a tax value. Each
 * nullable numeric column is copied only when it is not null, so a null leaves the property at
 * zero.
 */
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    public class GmBillSell 
    {
        public string Kusercode { get; set; }
        public string Kfullname { get; set; }
        public string Pusercode { get; set; }
        public string Pfullname { get; set; }
        public string Unit1 { get; set; }
        public int Qty { get; set; }
        public decimal Price { get; set; }
        public decimal Total { get; set; }
        /// <summary>
        /// Tax is an int read through ReadInt, unlike the decimal money columns.
        /// </summary>
        public int Tax { get; set; }
        public decimal Taxprice { get; set; }
        public decimal Taxtotal { get; set; }
        /// <summary>
        /// The row constructor does not fill Tax_total, so it stays zero unless set elsewhere.
        /// </summary>
        public decimal Tax_total { get; set; }
        public int ReturnedQty { get; set; }
        public string PtypeId { get; set; }

        public GmBillSell() { }

        public GmBillSell(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                Kusercode = reader.ReadString("Kusercode");
                Kfullname = reader.ReadString("Kfullname");
                Pusercode = reader.ReadString("Pusercode");
                Pfullname = reader.ReadString("Pfullname");
                Unit1 = reader.ReadString("Unit1");
                PtypeId = reader.ReadString("PtypeId");
                int? qty = reader.ReadInt("Qty");
                if (qty != null)
                    Qty = (int)qty;
                decimal? price = reader.ReadDecimal("Price");
                if (price != null)
                    Price = (decimal)price;
                decimal? total = reader.ReadDecimal("Total");
                if (total != null)
                    Total = (decimal)total;
                decimal? taxprice = reader.ReadDecimal("Taxprice");
                if (taxprice != null)
                    Taxprice = (decimal)taxprice;
                decimal? taxtotal = reader.ReadDecimal("Taxtotal");
                if (taxtotal != null)
                    Taxtotal = (decimal)taxtotal;

                int? tax = reader.ReadInt("Tax");
                if (tax != null)
                    Tax = (int)tax;
                // The qty variable is reused here: "Toqty" fills ReturnedQty and leaves Qty,
                // already set from "Qty", untouched.
                qty = reader.ReadInt("Toqty");
                if (qty != null)
                    ReturnedQty = (int)qty;
            }
        }
    }
}
