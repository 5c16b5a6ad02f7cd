/*
 * Holds the header of one income document read from a DataRow through DbFieldReaderFactory,
 * reached here via the imported namespace rather than a qualified name. Fdate and FFincDate become
 * yyyy-MM-dd strings, and FamountFor and Famount become decimals. The other twenty columns are
 * copied as strings under the same names, and typed values are assigned only when present.
 */
using System;
using System.Data;
using ZalvoLio.Common.TypeConvert;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.ERP.Model
{
    public class K3IncomeInfo
    {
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
        /// <summary>
        /// FadjustExchangeRate is kept as text, so no numeric parsing or rounding happens here.
        /// </summary>
        public string FadjustExchangeRate { get; set; }
        public decimal Famount { get; set; }
        public string FbillType_dspName { get; set; }
        public string FcontractNo { get; set; }
        public string FChecker_DSPName { get; set; }
        public string fPreparer_dspName { get; set; }
        public string Fdepartment_dspName { get; set; }
        public string femployee_dspName { get; set; }


        /// <summary>
        /// Leaves strings null and both amounts at 0.
        /// </summary>
        public K3IncomeInfo()
        { 
        }
        /// <summary>
        /// A null row leaves the defaults. Otherwise all twenty-four properties are read from their
        /// same-named columns.
        /// </summary>
        public K3IncomeInfo(DataRow row)
        {
            if (row!=null)
            {
                var reader = DbFieldReaderFactory.CreateReader(row);
                this.FPrintCount = reader.ReadString("FPrintCount");
                this.FNumber = reader.ReadString("FNumber");;
                this.FCustomer_DspName =reader.ReadString("FCustomer_DspName");
                // d is reused for Fdate and FFincDate. Each is formatted without time, and a null
                // leaves the string null.
                DateTime? d = reader.ReadDateTime("Fdate");
                if (d.HasValue)
                {
                    this.Fdate = d.Value.ToString("yyyy-MM-dd");
                }
                this.Fsettle_dspName = reader.ReadString("Fsettle_dspName");
                this.FRPbank_Pay = reader.ReadString("FRPbank_Pay");
                d = reader.ReadDateTime("FFincDate");
                if (d.HasValue)
                {
                    this.FFincDate = d.Value.ToString("yyyy-MM-dd");
                }
                this.FsettleNo = reader.ReadString("FsettleNo");
                this.FbankAcct_pay = reader.ReadString("FbankAcct_pay");
                this.FaccountId_dspname = reader.ReadString("FaccountId_dspname");
                this.FexchangeRateType_dspName = reader.ReadString("FexchangeRateType_dspName");
                this.FexplaNation = reader.ReadString("FexplaNation");
                this.FrpBank = reader.ReadString("FrpBank");
                this.FcurrencyId_dspName = reader.ReadString("FcurrencyId_dspName");
                // FamountFor and Famount share t, and a null value leaves 0.
                decimal? t= reader.ReadDecimal("FamountFor");
                if (t.HasValue)
                {
                    this.FamountFor = t.Value;
                }
                this.FbankAcct = reader.ReadString("FbankAcct");
                this.FadjustExchangeRate = reader.ReadString("FadjustExchangeRate");
                t = reader.ReadDecimal("Famount");
                if (t.HasValue)
                {
                    this.Famount = t.Value;
                }
                this.FbillType_dspName = reader.ReadString("FbillType_dspName");
                this.FcontractNo = reader.ReadString("FcontractNo");
                this.FChecker_DSPName = reader.ReadString("FChecker_DSPName");
                // Column names are passed with the same casing as the properties, such as the
                // lower-case f in fPreparer_dspName and femployee_dspName. Renaming a property
                // does not change which column is looked up.
                this.fPreparer_dspName=reader.ReadString("fPreparer_dspName");
                this.Fdepartment_dspName = reader.ReadString("Fdepartment_dspName");
                this.femployee_dspName =reader.ReadString("femployee_dspName");


            }
        }
    }
}
