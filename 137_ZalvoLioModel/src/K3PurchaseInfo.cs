/*
 * Maps one DataRow of purchase-order header data onto a K3PurchaseInfo of string properties. Fdate
 * and fcheckdate become yyyy-MM-dd text and stay null when their column is null. FpoStyleName is
 * never read from the row, so it stays null unless a caller sets it. A null row leaves every
 * property at its default.
 */
namespace ZalvoLio.Model
{
    using ZalvoLio.Common.DataReader;
    using System;
    using System.Data;
    using System.Runtime.CompilerServices;

    public class K3PurchaseInfo
    {
        public K3PurchaseInfo()
        {
        }

        public K3PurchaseInfo(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                this.FprintCount = reader.ReadString("FprintCount");
                this.FpoModeName = reader.ReadString("FpoModeName");
                DateTime? date = reader.ReadDateTime("Fdate");
                if (date.HasValue)
                {
                    // The custom pattern writes year, month and day with literal hyphens and drops
                    // the time of day.
                    this.Fdate = date.Value.ToString("yyyy-MM-dd");
                }
                this.FSupplyIdName = reader.ReadString("FSupplyIdName");
                this.FExplanation = reader.ReadString("FExplanation");
                this.Fbillno = reader.ReadString("Fbillno");
                this.FselTranTypeName = reader.ReadString("FselTranTypeName");
                // FsmanagerIdName and FFManagerIDName are each read from their own column.
                this.FsmanagerIdName = reader.ReadString("FsmanagerIdName");
                this.FFManagerIDName = reader.ReadString("FFManagerIDName");
                this.FdeptIdname = reader.ReadString("FdeptIdname");
                // FFmanagerIdName is a separate property from FFManagerIDName. It differs only in
                // letter case and gets its own ReadString call using its own spelling.
                this.FFmanagerIdName = reader.ReadString("FFmanagerIdName");
                this.FempIdName = reader.ReadString("FempIdName");
                this.FcheckerIdname = reader.ReadString("FcheckerIdname");
                // fcheckdate reuses the date local, which is overwritten before the check. A null
                // check date therefore leaves the property null instead of copying Fdate.
                date = reader.ReadDateTime("fcheckdate");
                if (date.HasValue)
                {
                    this.fcheckdate = date.Value.ToString("yyyy-MM-dd");
                }
                this.fposterIdname = reader.ReadString("fposterIdname");
                this.FbillerIdName = reader.ReadString("FbillerIdName");
            }
        }

        public string FprintCount { get; set; }

        public string FpoModeName { get; set; }

        public string FpoStyleName { get; set; }

        public string Fdate { get; set; }

        public string FSupplyIdName { get; set; }

        public string FExplanation { get; set; }

        public string Fbillno { get; set; }

        public string FselTranTypeName { get; set; }

        public string FsmanagerIdName { get; set; }

        public string FFManagerIDName { get; set; }

        public string FdeptIdname { get; set; }

        public string FFmanagerIdName { get; set; }

        public string FempIdName { get; set; }

        public string FcheckerIdname { get; set; }

        public string fcheckdate { get; set; }

        public string fposterIdname { get; set; }

        public string FbillerIdName { get; set; }
    }
}
