/*
 * Holds one sales outbound line, filled from a DataRow. It carries a date, bill number, customer
 * number and name, item number and name, three units with their quantities, an amount, a
 * transaction type and an inner id. The date is stored as formatted text instead of a DateTime.
 * Numeric columns are copied only when not null, so a null quantity or amount leaves zero.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    public class K3BillSell 
    {
        /// <summary>
        /// Fdate is a string filled from a DateTime column, and it is null when that column is
        /// null.
        /// </summary>
        public string Fdate { get; set; }
        public string Fbillno { get; set; }
        public string FCustNumber { get; set; }
        public string FCustName { get; set; }
        public string Fnumber { get; set; }
        public string Fname { get; set; }
        public string FunitName { get; set; }
        public string FauxUnitName { get; set; }
        public int FoutQty { get; set; }
        public int FauxOutQty { get; set; }
        public decimal FoutAmount { get; set; }
        public string  FCUunitName { get; set; }
        public int  FcUunitOutQty { get; set; }
        public string FTranType { get; set; }
        public string FInterId { get; set; }

        public K3BillSell()
        { }

        public K3BillSell(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                DateTime? date = reader.ReadDateTime("Fdate");
                // The date is written as a four-digit year, two-digit month and two-digit day
                // joined by hyphens, with any time of day dropped.
                if (date != null) this.Fdate = ((DateTime)date).ToString("yyyy-MM-dd");
                Fbillno = reader.ReadString("Fbillno");
                FCustNumber = reader.ReadString("FCustNumber");
                FCustName = reader.ReadString("FCustName");
                Fnumber = reader.ReadString("Fnumber");
                Fname = reader.ReadString("Fname");
                FunitName = reader.ReadString("FunitName");
                FauxUnitName = reader.ReadString("FauxUnitName");
                // One int? is reused for FoutQty, FauxOutQty and FcUunitOutQty. Each is assigned
                // only when its own column is not null.
                int? qty = reader.ReadInt("FoutQty");
                if (qty != null) this.FoutQty = (int)qty;
                qty = reader.ReadInt("FauxOutQty");
                if (qty != null) this.FauxOutQty = (int)qty;
                // The price variable holds FoutAmount, which is a decimal amount rather than an
                // integer quantity.
                decimal? price = reader.ReadDecimal("FoutAmount");
                if (price != null) this.FoutAmount = (decimal)price;
                FCUunitName = reader.ReadString("FCUunitName");
                qty = reader.ReadInt("FcUunitOutQty");
                if (qty != null) this.FcUunitOutQty = (int)qty;
                FTranType = reader.ReadString("FTranType");
                // FTranType and FInterId are kept as strings whatever the column type, as
                // ReadString returns them.
                FInterId = reader.ReadString("FInterId");
            }
        }
    }
}
