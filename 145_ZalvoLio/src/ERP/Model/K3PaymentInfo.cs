/*
 * Turns one row of a payment query into a flat object whose properties carry the row's column
 * names. The DataRow constructor wraps the row in a field reader from DbFieldReaderFactory and
 * copies each column by its literal name. The two dates become "yyyy-MM-dd" strings and the two
 * amounts become decimals; every other value stays text. A null row, or the parameterless
 * constructor, leaves strings null and amounts at 0.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.ERP.Model
{
    public class K3PaymentInfo
    {
        /// <summary>
        /// Leaves every string null and both amounts at 0, for filling property by property.
        /// </summary>
        public K3PaymentInfo() { }
        /// <summary>
        /// Each literal column name must match the result column the query returns, since the
        /// reader looks values up by name.
        /// </summary>
        public K3PaymentInfo(DataRow row)
        {
            // A null row gives an object with all defaults instead of throwing.
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                FPrintCount = reader.ReadString("FPrintCount");
                FNumber = reader.ReadString("FNumber");
                FCustomer_DspName = reader.ReadString("FCustomer_DspName");

                // Dates are read as nullable DateTime and formatted only when present, so a null
                // column leaves Fdate null rather than an empty string; the time of day is dropped
                // and only year, month and day remain.
                DateTime? date = reader.ReadDateTime("Fdate");
                if (date.HasValue)
                {
                    Fdate = date.Value.ToString("yyyy-MM-dd");
                }
                Fsettle_dspName = reader.ReadString("Fsettle_dspName");
                FRPbank_Pay = reader.ReadString("FRPbank_Pay");
                // The financial date follows the same rule as Fdate: formatted only when present,
                // otherwise null.
                DateTime? fincDate = reader.ReadDateTime("FFincDate");
                if (fincDate.HasValue)
                {
                    FFincDate = fincDate.Value.ToString("yyyy-MM-dd");
                }

                FsettleNo = reader.ReadString("FsettleNo");
                FbankAcct_pay = reader.ReadString("FbankAcct_pay");
                FaccountId_dspname = reader.ReadString("FaccountId_dspname");
                FexchangeRateType_dspName = reader.ReadString("FexchangeRateType_dspName");
                FexplaNation = reader.ReadString("FexplaNation");
                FrpBank = reader.ReadString("FrpBank");
                FcurrencyId_dspName = reader.ReadString("FcurrencyId_dspName");
                // Amounts are assigned only when the column holds a value, so a null amount stays
                // 0 and cannot be told apart from a real zero.
                decimal? amountFor = reader.ReadDecimal("FamountFor");
                if (amountFor.HasValue)
                {
                    FamountFor = amountFor.Value;
                }
                FbankAcct = reader.ReadString("FbankAcct");
                // The exchange rate is kept as the reader's text, with no numeric conversion.
                FadjustExchangeRate = reader.ReadString("FadjustExchangeRate");
                // The base-currency amount follows the same null-to-0 rule as FamountFor.
                decimal? amount = reader.ReadDecimal("Famount");
                if (amount.HasValue)
                {
                    Famount = amount.Value;
                }
                FbillType_dspName = reader.ReadString("FbillType_dspName");
                FcontractNo = reader.ReadString("FcontractNo");
                FChecker_DSPName = reader.ReadString("FChecker_DSPName");
                fPreparer_dspName = reader.ReadString("fPreparer_dspName");
                Fdepartment_dspName = reader.ReadString("Fdepartment_dspName");
                femployee_dspName = reader.ReadString("femployee_dspName");
            }
        }
        /// <summary>
        /// 打印次数
        /// </summary>
        public string FPrintCount { get; set; }
        /// <summary>
        /// 单据编号
        /// </summary>
        public string FNumber { get; set; }
        /// <summary>
        /// 客户名称
        /// </summary>
        public string FCustomer_DspName { get; set; }
        /// <summary>
        /// 日期
        /// </summary>
        public string Fdate { get; set; }
        /// <summary>
        /// 付款方式
        /// </summary>
        public string Fsettle_dspName { get; set; }
        /// <summary>
        /// 付款银行
        /// </summary>
        public string FRPbank_Pay { get; set; }
        /// <summary>
        /// 财务日期
        /// </summary>
        public string FFincDate { get; set; }
        /// <summary>
        /// 票据/结算号
        /// </summary>
        public string FsettleNo { get; set; }
        /// <summary>
        /// 对方银行账号
        /// </summary>
        public string FbankAcct_pay { get; set; }
        /// <summary>
        /// 账号名称
        /// </summary>
        public string FaccountId_dspname { get; set; }
        /// <summary>
        /// 汇率类型
        /// </summary>
        public string FexchangeRateType_dspName { get; set; }
        /// <summary>
        /// 摘要
        /// </summary>
        public string FexplaNation { get; set; }
        /// <summary>
        /// 账号银行
        /// </summary>
        public string FrpBank { get; set; }
        /// <summary>
        /// 币别
        /// </summary>
        public string FcurrencyId_dspName { get; set; }
        /// <summary>
        /// 原币金额
        /// </summary>
        public decimal FamountFor { get; set; }
        /// <summary>
        /// 银行账号
        /// </summary>
        public string FbankAcct { get; set; }
        /// <summary>
        /// 汇率
        /// </summary>
        public string FadjustExchangeRate { get; set; }
        /// <summary>
        /// 本位币金额
        /// </summary>
        public decimal Famount { get; set; }
        /// <summary>
        /// 结算类型
        /// </summary>
        public string FbillType_dspName { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string FcontractNo { get; set; }
        /// <summary>
        /// 审核人
        /// </summary>
        public string FChecker_DSPName { get; set; }
        /// <summary>
        /// 制单人
        /// </summary>
        public string fPreparer_dspName { get; set; }
        /// <summary>
        /// 部门
        /// </summary>
        public string Fdepartment_dspName { get; set; }
        /// <summary>
        /// 业务员
        /// </summary>
        public string femployee_dspName { get; set; }
    }
}
