/*
 * Turns one sales bill row into a K3BillSell object using the field reader from
 * DbFieldReaderFactory. Fdate is stored as yyyy-MM-dd text, the three quantities as ints and
 * FoutAmount as a decimal. The remaining columns are copied as strings read under the same names,
 * with numeric and date values assigned only when present.
 */
using System;
using System.Data;
using ZalvoLio.Common.TypeConvert;
namespace ZalvoLio.ERP.Model
{
    public class K3BillSell
    {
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
        public string FCUunitName { get; set; }
        public int FcUunitOutQty { get; set; }
        public string FTranType { get; set; }
        public string FInterId { get; set; }

        /// <summary>
        /// Gives an object with null strings and a zero amount and quantities.
        /// </summary>
        public K3BillSell()
        { 
        }

        /// <summary>
        /// A null row is ignored, leaving the defaults.
        /// </summary>
        public K3BillSell(DataRow row)
        {
            if (row != null)
            {
                Common.DataReader.ISqlDbFieldReader reader = Common.DataReader.DbFieldReaderFactory.CreateReader(row);

                // Only the date part is kept. A null date leaves Fdate null.
                DateTime? d = reader.ReadDateTime("Fdate");
                if (d.HasValue)
                {
                    this.Fdate = d.Value.ToString("yyyy-MM-dd");
                }
                this.Fbillno = reader.ReadString("Fbillno");
                this.FCustNumber = reader.ReadString("FCustNumber");
                this.FCustName = reader.ReadString("FCustName");
                this.Fnumber = reader.ReadString("Fnumber");
                this.Fname = reader.ReadString("Fname");
                this.FunitName = reader.ReadString("FunitName");
                this.FauxUnitName = reader.ReadString("FauxUnitName");
                // The int? i is reused for FoutQty, FauxOutQty and FcUunitOutQty. Each is assigned
                // only when non-null, so a missing quantity reads as 0.
                int? i = reader.ReadInt("FoutQty");
                if (i.HasValue)
                {
                    this.FoutQty = i.Value;
                }
                i = reader.ReadInt("FauxOutQty");
                if (i.HasValue)
                {
                    this.FauxOutQty = i.Value;
                }
                decimal? t = reader.ReadDecimal("FoutAmount");
                if (t.HasValue)
                {
                    this.FoutAmount = t.Value;
                }
                this.FCUunitName = reader.ReadString("FCUunitName");
                i = reader.ReadInt("FcUunitOutQty");
                if (i.HasValue)
                {
                    this.FcUunitOutQty = i.Value;
                }
                this.FTranType = reader.ReadString("FTranType");
                this.FInterId = reader.ReadString("FInterId");
            }
        }
    }
}
