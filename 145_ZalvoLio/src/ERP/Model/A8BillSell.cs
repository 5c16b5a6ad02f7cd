/*
 * Maps one goods line of an outbound or sales bill from a DataRow into properties. The unit column
 * has a fallback, and numeric fields stay 0 when their columns are null.
 */
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.ERP.Model
{
    /// <summary>
    /// 出库单或者销售单详细药品内容
    /// </summary>
    public class A8BillSell
    {
        public string KFullName { get; set; }
        public string UserCode { get; set; }
        public string FullName { get; set; }
        public string Unit1 { get; set; }
        public int Qty { get; set; }
        public decimal Price { get; set; }
        public decimal TaxTotal { get; set; }



        public A8BillSell()
        { }
        public A8BillSell(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                this.KFullName = reader.ReadString("KFullName");
                this.UserCode = reader.ReadString("UserCode");
                this.FullName = reader.ReadString("FullName");
                // Unit1 falls back to the "unit" column when "unit1" is null, empty or whitespace.
                // For example, unit1 = " " and unit = "box" gives Unit1 = "box".
                this.Unit1 = reader.ReadString("unit1");
                if (string.IsNullOrWhiteSpace(this.Unit1))
                {
                    this.Unit1 = reader.ReadString("unit");
                }
                // The quantity comes from "mqty" and the price from "curmsaleprice". Each is left
                // at 0 when the read returns null, and Qty is an int, so it holds only whole
                // numbers.
                int? Qty = reader.ReadInt("mqty");
                if (Qty.HasValue)
                {
                    this.Qty = Qty.Value;
                }
                decimal? Price = reader.ReadDecimal("curmsaleprice");
                if (Price.HasValue)
                {
                    this.Price = Price.Value;
                }
                decimal? TaxTotal = reader.ReadDecimal("TaxTotal");
                if (TaxTotal.HasValue)
                {
                    this.TaxTotal = TaxTotal.Value;
                }
            }
        }
    }
}
