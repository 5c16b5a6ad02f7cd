/*
 * Maps one DataRow of purchase-bill data onto a K3BillPurchase, whose properties are mostly
 * display strings. The Fdate, FSettleDate and FcheckDate columns are turned into yyyy-MM-dd text,
 * and a null date leaves its property null rather than "". Price and amount are copied as decimals
 * and quantities as ints only when present, so gaps read as 0. FinterId and FprintCount stay as
 * the strings ReadString returns. A null row leaves every property at its default.
 */
namespace ZalvoLio.Model
{
    using ZalvoLio.Common.DataReader;
    using System;
    using System.Data;
    using System.Runtime.CompilerServices;

    public class K3BillPurchase
    {
        public K3BillPurchase()
        {
        }

        public K3BillPurchase(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                this.FinterId = reader.ReadString("FinterId");
                this.FBilltype = reader.ReadString("FBilltype");
                DateTime? date = reader.ReadDateTime("Fdate");
                if (date.HasValue)
                {
                    // In a custom format the '-' is a literal, so the result is always four-digit
                    // year, two-digit month and two-digit day joined by hyphens. The time of day
                    // is dropped at this step.
                    this.Fdate = date.Value.ToString("yyyy-MM-dd");
                }
                // The date local is reused, and it is overwritten before the HasValue test, so a
                // null FSettleDate stays null instead of copying Fdate.
                date = reader.ReadDateTime("FSettleDate");
                if (date.HasValue)
                {
                    this.FSettleDate = date.Value.ToString("yyyy-MM-dd");
                }
                this.Fcheck = reader.ReadString("Fcheck");
                this.Fbillno = reader.ReadString("Fbillno");
                this.FprintCount = reader.ReadString("FprintCount");
                this.FsupplyIdName = reader.ReadString("FsupplyIdName");
                this.FdcStockIdName = reader.ReadString("FdcStockIdName");
                this.FItemIdName = reader.ReadString("FItemIdName");
                this.FItemName = reader.ReadString("FItemName");
                this.FunitIdName = reader.ReadString("FunitIdName");
                // amount is reused for FauxPrice and later for Famount, and each read replaces it
                // before its own HasValue check.
                decimal? amount = reader.ReadDecimal("FauxPrice");
                if (amount.HasValue)
                {
                    this.FauxPrice = amount.Value;
                }
                // Quantities are read with ReadInt, so FauxQtyMust and FauxQty hold whole numbers.
                // The qty local is reused for FauxQty after FauxQtyMust.
                int? qty = reader.ReadInt("FauxQtyMust");
                if (qty.HasValue)
                {
                    this.FauxQtyMust = qty.Value;
                }
                qty = reader.ReadInt("FauxQty");
                if (qty.HasValue)
                {
                    this.FauxQty = qty.Value;
                }
                amount = reader.ReadDecimal("Famount");
                if (amount.HasValue)
                {
                    this.Famount = amount.Value;
                }
                this.Fnote = reader.ReadString("Fnote");
                this.FuserName = reader.ReadString("FuserName");
                this.FsManagerIdName = reader.ReadString("FsManagerIdName");
                this.FFManagerIdName = reader.ReadString("FFManagerIdName");
                this.FcheckerName = reader.ReadString("FcheckerName");
                this.FOrderBillNo = reader.ReadString("FOrderBillNo");
                this.FSourceBillNo = reader.ReadString("FSourceBillNo");
                this.FSourceTranType = reader.ReadString("FSourceTranType");
                // The date local is used a third time here. FcheckDate receives the same
                // yyyy-MM-dd text formatting and stays null when the column is null.
                date = reader.ReadDateTime("FcheckDate");
                if (date.HasValue)
                {
                    this.FcheckDate = date.Value.ToString("yyyy-MM-dd");
                }
                this.FdeptIdName = reader.ReadString("FdeptIdName");
                this.FempIdName = reader.ReadString("FempIdName");
            }
        }

        public string FBilltype { get; set; }

        public string FinterId { get; set; }

        public string Fdate { get; set; }

        public string FSettleDate { get; set; }

        public string Fcheck { get; set; }

        public string Fbillno { get; set; }

        public string FprintCount { get; set; }

        public string FsupplyIdName { get; set; }

        public string FdcStockIdName { get; set; }

        public string FItemIdName { get; set; }

        public string FItemName { get; set; }

        public string FunitIdName { get; set; }

        public decimal FauxPrice { get; set; }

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
    }
}
