/*
 * Maps one purchase bill row from a DataRow onto string, int and decimal properties through the
 * shared field reader. Fdate, FSettleDate and FcheckDate become yyyy-MM-dd strings, the two
 * quantities are read as ints, price and amount as decimals, and the rest are copied as strings
 * under matching column names. Nullable reads are assigned only when they hold a value, so absent
 * numbers stay 0 and absent dates stay null.
 */
using System;
using System.Data;

namespace ZalvoLio.ERP.Model
{
    public class K3BillPurchase
    {
        public string FBilltype { get; set; }
        public string FinterId { get; set; }
        public string Fdate { get; set; }
        public string FSettleDate { get; set; }
        public string Fcheck { get; set; }
        public string Fbillno { get; set; }
        /// <summary>
        /// FprintCount is kept as text as read, not converted to a number.
        /// </summary>
        public string FprintCount { get; set; }
        public string FsupplyIdName { get; set; }
        public string FdcStockIdName { get; set; }
        public string FItemIdName { get; set; }
        public string FItemName { get; set; }
        public string FunitIdName { get; set; }
        public decimal FauxPrice { get; set; }
        /// <summary>
        /// The two quantities are held as int, unlike the decimal price and amount beside them.
        /// </summary>
        public int FauxQtyMust { get; set; }
        public int FauxQty { get; set; }
        public decimal Famount { get; set; }
        public string Fnote { get; set; }
        public string FuserName { get; set; }
        public string FsManagerIdName { get; set; }
        public string FFManagerIdName { get; set; }
        public string FcheckerName { get; set; }
        public string FOrderBillNo { get; set; }
        public string FSourceBillNo { get; set; }
        public string FSourceTranType { get; set; }
        public string FcheckDate { get; set; }
        public string FdeptIdName { get; set; }
        public string FempIdName { get; set; }

        /// <summary>
        /// Leaves all properties at their defaults: strings null, numbers 0.
        /// </summary>
        public K3BillPurchase()
        { 
        
        }

        /// <summary>
        /// Does nothing when row is null. Otherwise one reader serves every column lookup below.
        /// </summary>
        public K3BillPurchase(DataRow row)
        {
            if (row != null)
            {
                Common.DataReader.ISqlDbFieldReader reader = Common.DataReader.DbFieldReaderFactory.CreateReader(row);
                this.FinterId = reader.ReadString("FinterId");
                this.FBilltype = reader.ReadString("FBilltype");
                // The nullable DateTime d is reused for Fdate, FSettleDate and later FcheckDate.
                // Each string is set only when its column has a value, and any time of day is
                // dropped.
                DateTime? d = reader.ReadDateTime("Fdate");
                if (d.HasValue)
                {
                    this.Fdate = d.Value.ToString("yyyy-MM-dd");
                }
                d = reader.ReadDateTime("FSettleDate");
                if (d.HasValue)
                {
                    this.FSettleDate = d.Value.ToString("yyyy-MM-dd");
                }
                this.Fcheck = reader.ReadString("Fcheck");
                this.Fbillno = reader.ReadString("Fbillno");
                this.FprintCount = reader.ReadString("FprintCount");
                this.FsupplyIdName = reader.ReadString("FsupplyIdName");
                this.FdcStockIdName = reader.ReadString("FdcStockIdName");
                this.FItemIdName = reader.ReadString("FItemIdName");
                this.FItemName = reader.ReadString("FItemName");
                this.FunitIdName = reader.ReadString("FunitIdName");
                // Price and amount go through decimal? t, and the two quantities through int? i. A
                // null leaves 0; for example, a null FauxQty reads back as 0 rather than failing.
                decimal? t = reader.ReadDecimal("FauxPrice");
                if (t.HasValue)
                {
                    this.FauxPrice = t.Value;
                }
                int? i = reader.ReadInt("FauxQtyMust");
                if (i.HasValue)
                {
                    this.FauxQtyMust = i.Value;
                }
                i = reader.ReadInt("FauxQty");
                if (i.HasValue)
                {
                    this.FauxQty = i.Value;
                }
                t = reader.ReadDecimal("Famount");
                if (t.HasValue)
                {
                    this.Famount = t.Value;
                }
                this.Fnote = reader.ReadString("Fnote");
                this.FuserName = reader.ReadString("FuserName");
                this.FsManagerIdName = reader.ReadString("FsManagerIdName");
                this.FFManagerIdName = reader.ReadString("FFManagerIdName");
                this.FcheckerName = reader.ReadString("FcheckerName");
                this.FOrderBillNo = reader.ReadString("FOrderBillNo");
                this.FSourceBillNo = reader.ReadString("FSourceBillNo");
                this.FSourceTranType = reader.ReadString("FSourceTranType");
                // FcheckDate is read after the name columns but goes through the same null check
                // and yyyy-MM-dd formatting as the first two dates.
                d = reader.ReadDateTime("FcheckDate");
                if (d.HasValue)
                {
                    this.FcheckDate = d.Value.ToString("yyyy-MM-dd");
                }
                this.FdeptIdName = reader.ReadString("FdeptIdName");
                this.FempIdName = reader.ReadString("FempIdName");
            }
        }
        
    }
}
