/*
 * Holds one row of a date, bill number, voucher type and name, department id, several names, a
 * total and a summary, copied column by column from a DataRow. A null row leaves every property at
 * its default. A null date or total column leaves Date at DateTime.MinValue and Total at zero.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    public class GMDayBook
    {
        public GMDayBook()
        {

        }


        public DateTime Date { get; set; }
        public string Number { get; set; }
        public string Vchtype { get; set; }
        public string VName { get; set; }
        public string DtypeId { get; set; }
        public string DName { get; set; }
        public string EName { get; set; }
        public string Pname { get; set; }
        public string Kname { get; set; }
        public decimal Total { get; set; }
        public string Summary { get; set; }
        public string BillNumberId { get; set; }

        public GMDayBook(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                // The date is read from the lower-case column "date", while RENMETRADayBook reads
                // "Date".
                DateTime? date = reader.ReadDateTime("date");
                if (date != null) this.Date = (DateTime)date;
                Number = reader.ReadString("Number");
                Vchtype = reader.ReadString("Vchtype");
                // VName is filled from "VchName".
                VName = reader.ReadString("VchName");
                DtypeId = reader.ReadString("dTypeId");
                DName = reader.ReadString("DName");
                Pname = reader.ReadString("Pname");
                Kname = reader.ReadString("Kname");
                EName = reader.ReadString("Ename");
                // BillNumberId takes the "vchcode" column, while Number is filled separately from
                // "Number".
                BillNumberId = reader.ReadString("vchcode");
                decimal? total = reader.ReadDecimal("Total");
                if (total != null) this.Total = (decimal)total;
                Summary =reader.ReadString("Summary");
            }
        }
    }
}
