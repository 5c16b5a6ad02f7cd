/*
 * Holds one sales line, filled from a DataRow through an ISqlDbFieldReader. It carries names, a
 * code, a unit, a quantity and two money amounts. A null row leaves every property at its default.
 */
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    public class A8BillSell
    {
        public string KFullName { get; set; }
        public string UserCode { get; set; }
        public string FullName { get; set; }
        public string Unit1 { get; set; }
        public int Qty { get; set; }
        public decimal Price { get; set; }
        public decimal TaxTotal { get; set; }

        public A8BillSell() { }

        public A8BillSell(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                KFullName = reader.ReadString("KFullName");
                UserCode = reader.ReadString("UserCode");
                FullName = reader.ReadString("FullName");
                Unit1 = reader.ReadString("unit1");
                // The unit comes from "unit1" and falls back to "unit" when "unit1" gives null,
                // empty or whitespace-only text.
                if (string.IsNullOrWhiteSpace(Unit1))
                {
                    Unit1 = reader.ReadString("unit");
                }
                // Quantity is read from "mqty" and price from "curmsaleprice". A null value in
                // either column, or in "TaxTotal", leaves the matching property at zero instead of
                // failing the cast.
                int? qty = reader.ReadInt("mqty");
                if (qty != null)
                    Qty = (int)qty;
                decimal? price = reader.ReadDecimal("curmsaleprice");
                if (price != null)
                    Price = (decimal)price;
                decimal? taxprice = reader.ReadDecimal("TaxTotal");
                if (taxprice != null)
                    TaxTotal = (decimal)taxprice;
            }
        }
    }
}
