/*
 * Holds one bill list row read from a DataRow. It carries a date, a bill type and code,
 * department, handler, unit and account ids, quantity and money totals, a comment, an explanation,
 * a bill number id and a checker name. A null row leaves every property at its default. The date
 * and the three decimals are assigned only when not null, so nulls leave DateTime.MinValue or
 * zero.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    public class V3DayBook
    {
        public V3DayBook()
        {

        }


        public DateTime BillDate { get; set; }
        /// <summary>
        /// BillType is a string here, read directly with ReadString, and is not cast to an enum.
        /// </summary>
        public string BillType { get; set; }
        /// <summary>
        /// The row constructor does not set BillName, DName, Ename and BName, so they stay null
        /// unless assigned elsewhere.
        /// </summary>
        public string BillName { get; set; }
        public string Billcode { get; set; }
        public string DtypeId { get; set; }
        public string DName { get; set; }
        public string Etype { get; set; }
        public string Ename { get; set; }
        public string Btype { get; set; }
        public string BName { get; set; }
        /// <summary>
        /// TotalQty is decimal, so fractional quantities are kept.
        /// </summary>
        public decimal TotalQty { get; set; }
        public decimal TotalMoney { get; set; }
        public decimal TotalInMoney { get; set; }
        public string Comment { get; set; }
        public string Explain { get; set; }
        public string BillNumberId { get; set; }
        public string CheckEname { get; set; }
        public string Atype { get; set; }
        public string AtypeName { get; set; }

        public V3DayBook(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                DateTime? date = reader.ReadDateTime("BillDate");
                if (date != null) this.BillDate = (DateTime)date;
                BillType = reader.ReadString("BillType");
                Billcode = reader.ReadString("Billcode");
                DtypeId = reader.ReadString("DtypeId");
                Etype = reader.ReadString("Etype");
                Btype = reader.ReadString("Btype");
                Atype = reader.ReadString("Atype");

                // One decimal? variable is reused for TotalQty, TotalMoney and TotalInMoney. Each
                // is assigned only when its column is not null.
                decimal? total = reader.ReadDecimal("TotalQty");
                if (total != null) this.TotalQty = (decimal)total;
                total = reader.ReadDecimal("TotalMoney");
                if (total != null) this.TotalMoney = (decimal)total;
                total = reader.ReadDecimal("TotalInMoney");
                if (total != null) this.TotalInMoney = (decimal)total;
                Explain = reader.ReadString("Explain");
                Comment = reader.ReadString("Comment");

                // BillNumberId, CheckEname and AtypeName are each read from a column with the same
                // name.
                BillNumberId = reader.ReadString("BillNumberId");
                CheckEname = reader.ReadString("CheckEname");
                AtypeName = reader.ReadString("AtypeName");
            }
        }
    }
}
