/*
 * Maps one DataRow of bill data onto a GMbillInfo, reading each column through a reader from
 * DbFieldReaderFactory. Dates and money are copied only when non-null, so gaps show as
 * DateTime.MinValue or 0, and a null row leaves every property at its default. Several properties
 * share one source column. KName, EName and DName are never filled here, so they stay null unless
 * a caller sets them. The bill type comes from vchType and must be present.
 */
namespace ZalvoLio.Model
{
    using ZalvoLio.Common.DataReader;
    using System;
    using System.Data;
    using System.Runtime.CompilerServices;

    public class GMbillInfo
    {
        public GMbillInfo()
        {
        }

        public GMbillInfo(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                // Checkman and Inputman are both read from checkman. Postman and, further down,
                // Handler are both read from etype, so each pair always matches after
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
                // EtypeId is read from its own etypeId column, separate from the etype name used
                // for Postman and Handler.
                this.EtypeId = reader.ReadString("etypeId");
                this.Oganization = reader.ReadString("SFullName");
                this.Department = reader.ReadString("dtype");
                this.BName = reader.ReadString("btype");
                this.BtypeId = reader.ReadString("BtypeId");
                // OutKtype, IncomeKtype and KtypeId all receive the same kTypeId value.
                this.OutKtype = reader.ReadString("kTypeId");
                this.IncomeKtype = reader.ReadString("kTypeId");
                this.KtypeId = reader.ReadString("kTypeId");
                // money is reused, and each ReadDecimal result replaces it before its own HasValue
                // test, so TotalInMoney never inherits Preferencemoney.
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
                this.Summary = reader.ReadString("Summary");
                this.Explain = reader.ReadString("Explain");
                // A null vchType makes .Value throw InvalidOperationException. Any non-null
                // integer is cast to GMBillType without a check, so values outside the enum are
                // kept unchanged.
                this.BillType = (GMBillType)reader.ReadInt("vchType").Value;
            }
        }

        public GMBillType BillType { get; set; }

        public string Summary { get; set; }

        public string EtypeId { get; set; }

        public string KtypeId { get; set; }

        public string KName { get; set; }

        public string EName { get; set; }

        public string DName { get; set; }

        public string Checkman { get; set; }

        public string Inputman { get; set; }

        public string Postman { get; set; }

        public DateTime BillDate { get; set; }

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
