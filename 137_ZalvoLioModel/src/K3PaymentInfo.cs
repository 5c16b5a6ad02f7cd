/*
 * Maps one DataRow of payment data onto a K3PaymentInfo of mostly string properties for display,
 * read through a reader from DbFieldReaderFactory. Fdate and FFincDate become yyyy-MM-dd text
 * without the time of day, and stay null when their column is null. FamountFor and Famount are
 * copied as decimals only when present, otherwise 0. FadjustExchangeRate and FPrintCount stay as
 * the strings ReadString returns, with no numeric parsing. A null row leaves every property at its
 * default.
 */
namespace ZalvoLio.Model
{
    using ZalvoLio.Common.DataReader;
    using System;
    using System.Data;
    using System.Runtime.CompilerServices;

    public class K3PaymentInfo
    {
        public K3PaymentInfo()
        {
        }

        public K3PaymentInfo(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                this.FPrintCount = reader.ReadString("FPrintCount");
                this.FNumber = reader.ReadString("FNumber");
                this.FCustomer_DspName = reader.ReadString("FCustomer_DspName");
                // The date is converted to text here, so Fdate holds a string rather than a
                // DateTime. Any time part in the column is lost at this step.
                DateTime? date = reader.ReadDateTime("Fdate");
                if (date.HasValue)
                {
                    this.Fdate = date.Value.ToString("yyyy-MM-dd");
                }
                this.Fsettle_dspName = reader.ReadString("Fsettle_dspName");
                this.FRPbank_Pay = reader.ReadString("FRPbank_Pay");
                // The same date local is reused for FFincDate. It is overwritten before the
                // HasValue check, so a null FFincDate does not copy Fdate.
                date = reader.ReadDateTime("FFincDate");
                if (date.HasValue)
                {
                    this.FFincDate = date.Value.ToString("yyyy-MM-dd");
                }
                this.FsettleNo = reader.ReadString("FsettleNo");
                this.FbankAcct_pay = reader.ReadString("FbankAcct_pay");
                this.FaccountId_dspname = reader.ReadString("FaccountId_dspname");
                this.FexchangeRateType_dspName = reader.ReadString("FexchangeRateType_dspName");
                this.FexplaNation = reader.ReadString("FexplaNation");
                this.FrpBank = reader.ReadString("FrpBank");
                this.FcurrencyId_dspName = reader.ReadString("FcurrencyId_dspName");
                // FamountFor and Famount come from separate columns but share one nullable local,
                // and each is tested right after its own read.
                decimal? amount = reader.ReadDecimal("FamountFor");
                if (amount.HasValue)
                {
                    this.FamountFor = amount.Value;
                }
                this.FbankAcct = reader.ReadString("FbankAcct");
                // The exchange rate is kept as a string, so any numeric use needs parsing by the
                // caller.
                this.FadjustExchangeRate = reader.ReadString("FadjustExchangeRate");
                amount = reader.ReadDecimal("Famount");
                if (amount.HasValue)
                {
                    this.Famount = amount.Value;
                }
                this.FbillType_dspName = reader.ReadString("FbillType_dspName");
                this.FcontractNo = reader.ReadString("FcontractNo");
                this.FChecker_DSPName = reader.ReadString("FChecker_DSPName");
                this.fPreparer_dspName = reader.ReadString("fPreparer_dspName");
                this.Fdepartment_dspName = reader.ReadString("Fdepartment_dspName");
                this.femployee_dspName = reader.ReadString("femployee_dspName");
            }
        }

        public string FPrintCount { get; set; }

        public string FNumber { get; set; }

        public string FCustomer_DspName { get; set; }

        public string Fdate { get; set; }

        public string Fsettle_dspName { get; set; }

        public string FRPbank_Pay { get; set; }

        public string FFincDate { get; set; }

        public string FsettleNo { get; set; }

        public string FbankAcct_pay { get; set; }

        public string FaccountId_dspname { get; set; }

        public string FexchangeRateType_dspName { get; set; }

        public string FexplaNation { get; set; }

        public string FrpBank { get; set; }

        public string FcurrencyId_dspName { get; set; }

        public decimal FamountFor { get; set; }

        public string FbankAcct { get; set; }

        public string FadjustExchangeRate { get; set; }

        public decimal Famount { get; set; }

        public string FbillType_dspName { get; set; }

        public string FcontractNo { get; set; }

        public string FChecker_DSPName { get; set; }

        public string fPreparer_dspName { get; set; }

        public string Fdepartment_dspName { get; set; }

        public string femployee_dspName { get; set; }
    }
}
