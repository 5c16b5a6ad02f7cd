/*
 * Copies one sales grid row from a DataRow into properties through the shared field reader. It
 * shares most columns with K3GridPurchase, though it reads FitemModel instead of FModel and has no
 * FchkpassItemName or FSecInvoiceQty. It adds the decimals FconsignPrice, FdiscountRate,
 * FdiscountAmount and FconsignAmount and the int FqtyInvoice. FkfDate is formatted as yyyy-MM-dd,
 * and each int, decimal and date is assigned only when the reader returns a value.
 */
using System;
using System.Data;
using ZalvoLio.Common.TypeConvert;

namespace ZalvoLio.ERP.Model
{
    public class K3GridSell
    {
        public string FitemIdNumber { get; set; }
        public string FitemIdName { get; set; }
        public string FitemModel { get; set; }
        public string FAuxPropIDNumber { get; set; }
        public string FbaseUnit { get; set; }
        public int FauxQtyMUst { get; set; }
        public int Fauxqty { get; set; }
        public string FSecUnitId { get; set; }
        public decimal FsecCoefficient { get; set; }
        public int FsecQty { get; set; }
        public decimal FauxPlanPrice { get; set; }
        public decimal FPlanAmount { get; set; }
        public decimal FauxPrice { get; set; }
        public decimal Famount { get; set; }
        public string Fnote { get; set; }
        public string FkfDate { get; set; }
        public string Fkfperiod { get; set; }
        public string FdcStockIdName { get; set; }
        public decimal FconsignPrice { get; set; }
        public decimal FdiscountRate { get; set; }
        public decimal FdiscountAmount { get; set; }
        public decimal FconsignAmount { get; set; }
        public string FsourceBillno { get; set; }
        public string ForderBillno { get; set; }
        public int FauxQtyInvoice { get; set; }
        public int FqtyInvoice { get; set; }
        public string FAuxPropIDName { get; set; }


        /// <summary>
        /// Leaves strings null and numbers 0.
        /// </summary>
        public K3GridSell()
        { 
        
        }

        /// <summary>
        /// A null row is ignored. Otherwise each property is read from the column of the same name.
        /// </summary>
        public K3GridSell(DataRow row)
        {
            if (row!=null)
            {
                var reader= Common.DataReader.DbFieldReaderFactory.CreateReader(row);
                this.FitemIdNumber =reader.ReadString("FitemIdNumber");
                this.FitemIdName = reader.ReadString("FitemIdName");
                this.FitemModel = reader.ReadString("FitemModel");
                this.FAuxPropIDNumber = reader.ReadString("FAuxPropIDNumber");
                this.FbaseUnit = reader.ReadString("FbaseUnit");
                this.FAuxPropIDName = reader.ReadString("FAuxPropIDName");
                // int? i serves every quantity column. A null value leaves the property at 0; for
                // example, a null Fauxqty gives 0.
                int? i= reader.ReadInt("FauxQtyMUst");
                if (i.HasValue)
                {
                    this.FauxQtyMUst = i.Value;
                }
                i = reader.ReadInt("Fauxqty");
                if (i.HasValue)
                {
                    this.Fauxqty = i.Value;
                }
                this.FSecUnitId = reader.ReadString("FSecUnitId");
                // decimal? t is reused for the coefficient, prices and amounts, and each is
                // assigned only when non-null.
                decimal? t= reader.ReadDecimal("FsecCoefficient");
                if (t.HasValue)
                {
                    this.FsecCoefficient = t.Value;
                }
                i = reader.ReadInt("FsecQty");
                if (i.HasValue)
                {
                    this.FsecQty = i.Value;
                }
                t= reader.ReadDecimal("FauxPlanPrice");
                if (t.HasValue)
                {
                    this.FauxPlanPrice = t.Value;
                }
                t=reader.ReadDecimal("FPlanAmount");
                if (t.HasValue)
                {
                    this.FPlanAmount = t.Value;
                }
                t= reader.ReadDecimal("FauxPrice");
                if (t.HasValue)
                {
                    this.FauxPrice = t.Value;
                }
                t= reader.ReadDecimal("Famount");
                if (t.HasValue)
                {
                    this.Famount = t.Value;
                }
                this.Fnote = reader.ReadString("Fnote");
                // FkfDate keeps only the date part. A null date leaves it null, unlike the
                // raw-text FkfDate of K3GridPurchase.
                DateTime? d=reader.ReadDateTime("FkfDate");
                if (d.HasValue)
                {
                    this.FkfDate = d.Value.ToString("yyyy-MM-dd");
                }
                this.Fkfperiod = reader.ReadString("Fkfperiod");
                this.FdcStockIdName = reader.ReadString("FdcStockIdName");
                // The consignment and discount values are stored as read, with no scaling: a
                // stored rate of 0.05 stays 0.05, and the amounts are not recomputed from price
                // and rate.
                t = reader.ReadDecimal("FconsignPrice");
                if (t.HasValue)
                {
                    this.FconsignPrice = t.Value;
                }
                t= reader.ReadDecimal("FdiscountRate");
                if (t.HasValue)
                {
                    this.FdiscountRate = t.Value;
                }
                t = reader.ReadDecimal("FdiscountAmount");
                if (t.HasValue)
                {
                    this.FdiscountAmount = t.Value;
                }
                t = reader.ReadDecimal("FconsignAmount");
                if (t.HasValue)
                {
                    this.FconsignAmount = t.Value;
                }
                this.FsourceBillno = reader.ReadString("FsourceBillno");
                this.ForderBillno = reader.ReadString("ForderBillno");
                // The two invoice quantities are the last ints read and follow the same null-skip
                // rule.
                i = reader.ReadInt("FauxQtyInvoice");
                if (i.HasValue)
                {
                    this.FauxQtyInvoice = i.Value;
                }
                i = reader.ReadInt("FqtyInvoice");
                if (i.HasValue)
                {
                    this.FqtyInvoice = i.Value;
                }
            }
        }


    }
}
