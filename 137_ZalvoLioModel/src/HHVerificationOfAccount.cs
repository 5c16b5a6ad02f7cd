/*
 * Maps one DataRow onto an HHVerificationOfAccount holding a date, a voucher number, code and type
 * fields, a total and display names. A null date leaves DateTime.MinValue and a null Total leaves
 * 0. YingShouJian, YingShouZeng and Yingshou are never set by the constructor, so they stay null
 * for callers to fill. A null row leaves all properties at their defaults.
 */
namespace ZalvoLio.Model
{
    using ZalvoLio.Common.DataReader;
    using System;
    using System.Data;
    using System.Runtime.CompilerServices;

    public class HHVerificationOfAccount
    {
        public HHVerificationOfAccount()
        {
        }

        public HHVerificationOfAccount(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                DateTime? date = reader.ReadDateTime("date");
                if (date.HasValue)
                {
                    this.Date = date.Value;
                }
                this.Number = reader.ReadString("Number");
                this.Summary = reader.ReadString("Summary");
                this.AtypeId = reader.ReadString("AtypeId");
                this.Vchtype = reader.ReadString("Vchtype");
                this.VchCode = reader.ReadString("Vchcode");
                this.DtypeId = reader.ReadString("DtypeId");
                decimal? total = reader.ReadDecimal("Total");
                if (total.HasValue)
                {
                    this.Total = total.Value;
                }
                // AfullName and VchName are assigned only for non-empty values, so an empty string
                // in the row leaves them null rather than "". Each of these columns is read twice
                // when it has a value.
                if (!string.IsNullOrEmpty(reader.ReadString("AfullName")))
                {
                    this.AfullName = reader.ReadString("AfullName");
                }
                if (!string.IsNullOrEmpty(reader.ReadString("VchName")))
                {
                    this.VchName = reader.ReadString("VchName");
                }
            }
        }

        public DateTime Date { get; set; }

        public string Number { get; set; }

        public string Summary { get; set; }

        public string AtypeId { get; set; }

        public string AfullName { get; set; }

        public string Vchtype { get; set; }

        public string VchName { get; set; }

        public decimal Total { get; set; }

        public decimal? YingShouJian { get; set; }

        public decimal? YingShouZeng { get; set; }

        public decimal? Yingshou { get; set; }

        public string DtypeId { get; set; }

        public string VchCode { get; set; }
    }
}
