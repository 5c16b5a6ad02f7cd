/*
 * Builds an A8DayBook from one DataRow of day-book data, reading date, codes, totals and text
 * columns through a reader from DbFieldReaderFactory. BillDate, TotalQty and TotalMoney are copied
 * only when present, and otherwise stay DateTime.MinValue or 0. BillName, DName, Ename and BName
 * are never set by the row constructor, so they stay null unless a caller assigns them. A null row
 * leaves every property at its default.
 */
namespace ZalvoLio.Model
{
    using ZalvoLio.Common.DataReader;
    using System;
    using System.Data;
    using System.Runtime.CompilerServices;

    public class A8DayBook
    {
        public A8DayBook()
        {
        }

        public A8DayBook(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                DateTime? billDate = reader.ReadDateTime("BillDate");
                if (billDate.HasValue)
                {
                    this.BillDate = billDate.Value;
                }
                this.BillType = reader.ReadString("BillType");
                this.Billcode = reader.ReadString("Billcode");
                this.DtypeId = reader.ReadString("DtypeId");
                this.Etype = reader.ReadString("Etype");
                this.Btype = reader.ReadString("Btype");
                // One nullable local serves both totals, and each read overwrites it before its
                // HasValue check. A null TotalMoney therefore stays 0 and never picks up the
                // TotalQty value.
                decimal? total = reader.ReadDecimal("TotalQty");
                if (total.HasValue)
                {
                    this.TotalQty = total.Value;
                }
                total = reader.ReadDecimal("TotalMoney");
                if (total.HasValue)
                {
                    this.TotalMoney = total.Value;
                }
                this.Explain = reader.ReadString("Explain");
                this.Comment = reader.ReadString("Comment");
                this.BillNumberId = reader.ReadString("BillNumberId");
            }
        }

        public DateTime BillDate { get; set; }

        public string BillType { get; set; }

        public string BillName { get; set; }

        public string Billcode { get; set; }

        public string DtypeId { get; set; }

        public string DName { get; set; }

        public string Etype { get; set; }

        public string Ename { get; set; }

        public string Btype { get; set; }

        public string BName { get; set; }

        public decimal TotalQty { get; set; }

        public decimal TotalMoney { get; set; }

        public string Comment { get; set; }

        public string Explain { get; set; }

        public string BillNumberId { get; set; }
    }
}
