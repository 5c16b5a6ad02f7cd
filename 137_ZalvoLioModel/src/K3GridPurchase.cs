/*
 * Holds one purchase grid line, filled from a DataRow. It carries an item number and name, model,
 * auxiliary property, base and secondary units, several quantities, plan and actual prices and
 * amounts, notes, dates kept as text, a stock name, source and order bill numbers, invoice
 * quantities and a check-pass item name. The constructor reads each column by a name matching its
 * property. Integer quantities go through ReadInt, and coefficients, prices and amounts go through
 * ReadDecimal. Each numeric value is copied only when it is not null, so a null column leaves
 * zero. A null row leaves every property at its default.
 */
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    public class K3GridPurchase 
    {
        public string FitemIdNumber { get; set; }
        public string FitemIdName { get; set; }
        public string FModel { get; set; }
        public string FAuxPropIDNumber { get; set; }
        public string  FAuxPropIDName { get; set; }
        public string FbaseUnit { get; set; }
        /// <summary>
        /// The quantity properties in this class are int, so any fractional part depends on how
        /// ReadInt converts the column.
        /// </summary>
        public int FauxQtyMUst { get; set; }
        public int  Fauxqty { get; set; }
        public string FSecUnitId { get; set; }
        /// <summary>
        /// FsecCoefficient is decimal, although it is read into the variable named price.
        /// </summary>
        public decimal FsecCoefficient { get; set; }
        public int FsecQty { get; set; }
        public decimal FauxPlanPrice { get; set; }
        public decimal  FPlanAmount { get; set; }
        public decimal  FauxPrice { get; set; }
        public decimal  Famount { get; set; }
        public string Fnote { get; set; }
        /// <summary>
        /// FkfDate and Fkfperiod are kept as strings from ReadString and are not parsed.
        /// </summary>
        public string FkfDate { get; set; }
        public string  Fkfperiod { get; set; }
        public string  FdcStockIdName { get; set; }
        public string  FsourceBillno { get; set; }
        public string ForderBillno { get; set; }
        public int  FauxQtyInvoice { get; set; }
        public int FSecInvoiceQty { get; set; }
        public string FchkpassItemName { get; set; }

        public K3GridPurchase()
        {
        }

        public K3GridPurchase(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                FitemIdNumber = reader.ReadString("FitemIdNumber");
                FitemIdName = reader.ReadString("FitemIdName");
                FModel = reader.ReadString("FModel");
                FAuxPropIDNumber = reader.ReadString("FAuxPropIDNumber");
                FAuxPropIDName = reader.ReadString("FAuxPropIDName");
                FbaseUnit = reader.ReadString("FbaseUnit");
                // One int? variable is reused for every quantity column, and one decimal? for
                // every coefficient, price and amount. Each assignment is guarded by a null check
                // on the value just read.
                int? qty = reader.ReadInt("FauxQtyMUst");
                if (qty != null)
                    FauxQtyMUst = (int)qty;
                qty = reader.ReadInt("Fauxqty");
                if (qty != null)
                    Fauxqty = (int)qty;
                FSecUnitId = reader.ReadString("FSecUnitId");

                // A null "FsecCoefficient" leaves the coefficient at zero.
                decimal? price = reader.ReadDecimal("FsecCoefficient");
                if (price != null)
                    FsecCoefficient = (decimal)price;

                qty = reader.ReadInt("FsecQty");
                if (qty != null)
                    FsecQty = (int)qty;

                price = reader.ReadDecimal("FauxPlanPrice");
                if (price != null)
                    FauxPlanPrice = (decimal)price;

                // FPlanAmount and Famount are read separately from FauxPlanPrice and FauxPrice and
                // are not computed from quantity times price here.
                price = reader.ReadDecimal("FPlanAmount");
                if (price != null)
                    FPlanAmount = (decimal)price;

                price = reader.ReadDecimal("FauxPrice");
                if (price != null)
                    FauxPrice = (decimal)price;

                price = reader.ReadDecimal("Famount");
                if (price != null)
                    Famount = (decimal)price;

                Fnote = reader.ReadString("Fnote");
                FkfDate = reader.ReadString("FkfDate");
                Fkfperiod = reader.ReadString("Fkfperiod");
                FdcStockIdName = reader.ReadString("FdcStockIdName");
                FsourceBillno = reader.ReadString("FsourceBillno");
                ForderBillno = reader.ReadString("ForderBillno");

                // FauxQtyInvoice and FSecInvoiceQty follow the same rule: null leaves zero.
                qty = reader.ReadInt("FauxQtyInvoice");
                if (qty != null)
                    FauxQtyInvoice = (int)qty;

                qty = reader.ReadInt("FSecInvoiceQty");
                if (qty != null)
                    FSecInvoiceQty = (int)qty;

                // The check-pass item is kept as a name string, and no id is read.
                FchkpassItemName = reader.ReadString("FchkpassItemName");

            }
        }
    }
}
