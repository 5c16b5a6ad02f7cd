/*
 * Maps one DataRow of bill data onto an A8BillInfo that callers then read or set; the
 * parameterless constructor leaves every property at its default. The row constructor reads each
 * column through a reader from DbFieldReaderFactory. It copies nullable dates and decimals only
 * when they hold a value, so a null BillDate stays DateTime.MinValue and null money stays 0. A
 * null row gives the same defaults as the parameterless constructor.
 */
namespace ZalvoLio.Model
{
    using ZalvoLio.Common.DataReader;
    using System;
    using System.Data;
    using System.Runtime.CompilerServices;

    public class A8BillInfo
    {
        public A8BillInfo()
        {
        }

        public A8BillInfo(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                // Checkman and Inputman are both read from the checkman column. Postman and
                // Handler are both read from etype, so each pair always holds the same value after
                // construction.
                this.Checkman = reader.ReadString("checkman");
                this.Inputman = reader.ReadString("checkman");
                this.Postman = reader.ReadString("etype");
                DateTime? billDate = reader.ReadDateTime("BillDate");
                if (billDate.HasValue)
                {
                    this.BillDate = billDate.Value;
                }
                this.BillCode = reader.ReadString("BillCode");
                this.Handler = reader.ReadString("etype");
                this.Oganization = reader.ReadString("SFullName");
                this.Department = reader.ReadString("dtype");
                this.BName = reader.ReadString("btype");
                this.BtypeId = reader.ReadString("BtypeId");
                // OutKtype and IncomeKtype are both filled from the same kType column.
                this.OutKtype = reader.ReadString("kType");
                this.IncomeKtype = reader.ReadString("kType");
                // The money local is reused for TotalInMoney below, and each read replaces it
                // before its own HasValue test. A null TotalInMoney therefore stays 0 instead of
                // taking the Preferencemoney value.
                decimal? money = reader.ReadDecimal("Preferencemoney");
                if (money.HasValue)
                {
                    this.Preferencemoney = money.Value;
                }
                this.Atype = reader.ReadString("Atype");
                money = reader.ReadDecimal("TotalInMoney");
                if (money.HasValue)
                {
                    this.TotalInMoney = money.Value;
                }
                this.Comment = reader.ReadString("Comment");
                this.Explain = reader.ReadString("Explain");
                // billType must be non-null, because a null from ReadInt makes .Value throw
                // InvalidOperationException. Any integer is cast to A8BillType without a check
                // that it names a defined member.
                this.BillType = (A8BillType)reader.ReadInt("billType").Value;
            }
        }

        public A8BillType BillType { get; set; }

        public string Checkman { get; set; }

        public string Inputman { get; set; }

        public string Postman { get; set; }

        public System.DateTime BillDate { get; set; }

        public string BillCode { get; set; }

        public string Handler { get; set; }

        public string Oganization { get; set; }

        public string Department { get; set; }

        public string BName { get; set; }

        public string BtypeId { get; set; }

        public string OutKtype { get; set; }

        public string IncomeKtype { get; set; }

        public decimal Preferencemoney { get; set; }

        public string Atype { get; set; }

        public decimal TotalInMoney { get; set; }

        public string Comment { get; set; }

        public string Explain { get; set; }
    }
}
