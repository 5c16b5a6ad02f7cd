/*
 * Copies one purchase grid row from a DataRow into properties using the shared field reader.
 * Strings are copied as read, including FkfDate, which stays raw text instead of being formatted
 * as a date as in K3GridSell. Five count columns are read as ints and five others as decimals.
 * Each nullable read is assigned only when it has a value, so missing numbers stay 0.
 */
using System.Data;
using ZalvoLio.Common.TypeConvert;

namespace ZalvoLio.ERP.Model
{
    public class K3GridPurchase
    {
        public string FitemIdNumber { get; set; }
        public string FitemIdName { get; set; }
        public string FModel { get; set; }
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
        public string FsourceBillno { get; set; }
        public string ForderBillno { get; set; }
        public int FauxQtyInvoice { get; set; }
        public int FSecInvoiceQty { get; set; }
        public string FchkpassItemName { get; set; }
        public string FAuxPropIDName { get; set; }




        /// <summary>
        /// Defaults only: null strings and zero numbers.
        /// </summary>
        public K3GridPurchase()
        { 
        }

        /// <summary>
        /// A null row leaves everything at its default. Otherwise every column is read by the
        /// property's own name.
        /// </summary>
        public K3GridPurchase(DataRow row)
        {
            if (row!=null)
            {
                var reader = Common.DataReader.DbFieldReaderFactory.CreateReader(row);
                this.FitemIdNumber =reader.ReadString("FitemIdNumber");
                this.FitemIdName = reader.ReadString("FitemIdName");
                this.FModel = reader.ReadString("FModel");
                this.FAuxPropIDNumber = reader.ReadString("FAuxPropIDNumber");
                // FAuxPropIDName is read right after its matching number column, though it is
                // declared last. The read order does not affect the result.
                this.FAuxPropIDName = reader.ReadString("FAuxPropIDName");
                this.FbaseUnit = reader.ReadString("FbaseUnit");
                // int? i is reused for all five quantity columns. Each is set only when non-null,
                // so a missing FauxQtyMUst stays 0.
                int? i = reader.ReadInt("FauxQtyMUst");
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
                // Decimal columns share t. FsecCoefficient is a decimal while FsecQty is an int,
                // and no value here is computed from another.
                decimal? t = reader.ReadDecimal("FsecCoefficient");
                if (t.HasValue)
                {
                    this.FsecCoefficient = t.Value;
                }
                i = reader.ReadInt("FsecQty");
                if (i.HasValue)
                {
                    this.FsecQty = i.Value;
                }
                t = reader.ReadDecimal("FauxPlanPrice");
                if (t.HasValue)
                {
                    this.FauxPlanPrice = t.Value;
                }
                t = reader.ReadDecimal("FPlanAmount");
                if (t.HasValue)
                {
                    this.FPlanAmount = t.Value;
                }
                t = reader.ReadDecimal("FauxPrice");
                if (t.HasValue)
                {
                    this.FauxPrice = t.Value;
                }
                t = reader.ReadDecimal("Famount");
                if (t.HasValue)
                {
                    this.Famount = t.Value;
                }
                this.Fnote = reader.ReadString("Fnote");
                // FkfDate is read with ReadString, so the text the reader produces is kept as is.
                // K3GridSell reads the same column name as a DateTime and formats it as
                // yyyy-MM-dd.
                this.FkfDate = reader.ReadString("FkfDate");
                this.Fkfperiod = reader.ReadString("Fkfperiod");
                this.FdcStockIdName = reader.ReadString("FdcStockIdName");
                this.FsourceBillno = reader.ReadString("FsourceBillno");
                this.ForderBillno = reader.ReadString("ForderBillno");
                i = reader.ReadInt("FauxQtyInvoice");
                if (i.HasValue)
                {
                    this.FauxQtyInvoice = i.Value;
                }
                i = reader.ReadInt("FSecInvoiceQty");
                if (i.HasValue)
                {
                    this.FSecInvoiceQty = i.Value;
                }
                this.FchkpassItemName = reader.ReadString("FchkpassItemName");
            }
        }
    }
}
