/*
 * Holds one bill header read from a DataRow. It carries a bill type, people, a date, a code,
 * department and unit names, warehouse values, an explanation, a waybill code, a quantity, alert
 * days, a pack way, a phone number, a comment, an account and money amounts. Text columns are
 * copied as read. Nullable numbers and the date are assigned only when not null, so nulls leave
 * zero or DateTime.MinValue. BillType is set by casting the "billType" integer.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    public class V3BillInfo
    {
        public V3BillType BillType { get; set; }
        public string Checkman { get; set; }
        public string Inputman { get; set; }
        public string Postman { get; set; }
        /// <summary>
        /// BillDate is not nullable, so a null column leaves DateTime.MinValue.
        /// </summary>
        public DateTime BillDate { get; set; }
        public string BillCode { get; set; }
        public string Handler { get; set; }
        public string Department { get; set; }
        public string BName { get; set; }
        public string BtypeId { get; set; }
        public string OutKtype { get; set; }
        public string IncomeKtype { get; set; }
        public string Explain { get; set; }
        public string WayBillCode { get; set; }
        /// <summary>
        /// Qty is filled from the "TotalQty" column, and a null leaves zero.
        /// </summary>
        public int Qty { get; set; }
        /// <summary>
        /// AlertDay stays zero when its column is null.
        /// </summary>
        public int AlertDay { get; set; }
        public string Packway { get; set; }
        /// <summary>
        /// GoodsTel is filled from the "Tel" column.
        /// </summary>
        public string GoodsTel { get; set; }
        public string Comment { get; set; }
        public decimal TotalInMoney { get; set; }
        public string  Atype { get; set; }
        public decimal  PreferenceMoney { get; set; }

        public V3BillInfo()
        {
        }

        public V3BillInfo(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                Checkman = reader.ReadString("checkman");
                Inputman = reader.ReadString("checkman");
                Postman = reader.ReadString("etype");
                DateTime? billDate = reader.ReadDateTime("BillDate");
                if (billDate != null) this.BillDate = (DateTime)billDate;
                BillCode = reader.ReadString("BillCode");
                Handler = reader.ReadString("etype");
                Department = reader.ReadString("dtype");
                BName = reader.ReadString("btype");
                BtypeId = reader.ReadString("BtypeId");
                OutKtype = reader.ReadString("kType");
                IncomeKtype = reader.ReadString("kType");
                Explain = reader.ReadString("Explain");
                // The explicit cast unwraps the int? from ReadInt. A null "billType" throws
                // InvalidOperationException, and an integer with no matching V3BillType member is
                // kept as a bare number.
                BillType = (V3BillType)reader.ReadInt("billType");
                WayBillCode = reader.ReadString("WayBillCode");
                int? qty = reader.ReadInt("TotalQty");
                if (qty != null)
                    this.Qty = (int)qty;
                int? alertDay = reader.ReadInt("AlertDay");
                if (alertDay != null)
                    this.AlertDay = (int)alertDay;
                Packway = reader.ReadString("Packway");
                GoodsTel = reader.ReadString("Tel");
                Comment = reader.ReadString("Comment");
                Atype = reader.ReadString("Atype");
                // PreferenceMoney and TotalInMoney are decimals that stay zero when their columns
                // are null.
                decimal? preferenceMoney = reader.ReadDecimal("PreferenceMoney");
                if (preferenceMoney != null) this.PreferenceMoney = (decimal)preferenceMoney;
                decimal? total = reader.ReadDecimal("TotalInMoney");
                if (total != null) this.TotalInMoney = (decimal)total;
            }
        }
    }
}
