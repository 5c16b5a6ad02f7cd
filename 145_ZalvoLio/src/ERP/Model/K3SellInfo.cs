/*
 * Turns one row of a sales query into an object whose properties are all strings. The DataRow
 * constructor reads each column by name through a field reader from DbFieldReaderFactory. Fdate
 * and fcheckdate are first taken as raw text and then replaced by a "yyyy-MM-dd" form when the
 * same column also reads as a date. A null row leaves every property null.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;
namespace ZalvoLio.ERP.Model
{
    public class K3SellInfo
    {
        public K3SellInfo() { }
        public K3SellInfo(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                // The property FprintCount is filled from the column spelled "FPrintCount", with a
                // different letter case from the property.
                FprintCount = reader.ReadString("FPrintCount");
                FmarketingStyleName = reader.ReadString("FmarketingStyleName");
                // The raw text is stored first as a fallback. If ReadDateTime below returns no
                // value, this string is what Fdate keeps.
                Fdate = reader.ReadString("Fdate");
                DateTime? date = reader.ReadDateTime("Fdate");
                if (date.HasValue)
                {
                    Fdate = date.Value.ToString("yyyy-MM-dd");
                }
                FFetchAdd = reader.ReadString("FFetchAdd");
                FSupplyIdName = reader.ReadString("FSupplyIdName");
                FSaleStyleName = reader.ReadString("FSaleStyleName");
                FExplanation = reader.ReadString("FExplanation");
                Fbillno = reader.ReadString("Fbillno");
                FselTranTypeName = reader.ReadString("FselTranTypeName");
                FFmanagerIdName = reader.ReadString("FFmanagerIdName");
                FdeptIdname = reader.ReadString("FdeptIdname");
                FManagerIDName = reader.ReadString("FManagerIDName");
                FempIdname = reader.ReadString("FempIdname");
                FbillerIdName = reader.ReadString("FbillerIdName");
                FcheckerIdname = reader.ReadString("FcheckerIdname");
                // The check date uses the same two-step read as Fdate: raw text first, then
                // overwritten by "yyyy-MM-dd" when a date value is returned.
                fcheckdate = reader.ReadString("fcheckdate");
                DateTime? checkDate = reader.ReadDateTime("fcheckdate");
                if (checkDate.HasValue)
                {
                    fcheckdate = checkDate.Value.ToString("yyyy-MM-dd");
                }
                fposterIdname = reader.ReadString("fposterIdname");
                FsmanagerIdname = reader.ReadString("FsmanagerIdname");
            }
        }
        /// <summary>
        /// No property here converts or validates; each holds exactly what the constructor read, or
        /// null.
        /// </summary>
        public string FprintCount { get; set; }
        public string FmarketingStyleName { get; set; }
        public string Fdate { get; set; }
        public string FFetchAdd { get; set; }
        public string FSupplyIdName { get; set; }
        public string FSaleStyleName { get; set; }
        public string FExplanation { get; set; }
        public string Fbillno { get; set; }
        public string FselTranTypeName { get; set; }
        public string FFmanagerIdName { get; set; }
        public string FdeptIdname { get; set; }
        public string FManagerIDName { get; set; }
        public string FempIdname { get; set; }
        public string FbillerIdName { get; set; }
        public string FcheckerIdname { get; set; }
        public string fcheckdate { get; set; }
        public string fposterIdname { get; set; }
        public string FsmanagerIdname { get; set; }

    }
}
