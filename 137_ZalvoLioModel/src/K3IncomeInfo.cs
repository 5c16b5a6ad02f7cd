/*
 * Builds the header of a receipt bill from a DataRow: print count, number, customer, dates,
 * settlement, bank accounts, account, exchange-rate type and adjustment, currency, two amounts,
 * bill type, contract, and the checker, preparer, department and employee names. The two date
 * columns become "yyyy-MM-dd" text, and the two amounts are copied as decimals that stay 0 on a
 * null read. Every other column, including the print count and the adjusted exchange rate, is kept
 * as a string exactly as read.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    public class K3IncomeInfo
    {
        /// <summary>
        /// 打印次数
        /// </summary>
        public string FPrintCount { get; set; }

        /// <summary>
        /// 单据编号
        /// </summary>
        public string FNumber { get; set; }

        /// <summary>
        /// 客户
        /// </summary>
        public string FCustomer_DspName { get; set; }

        /// <summary>
        /// 日期
        /// </summary>
        public string Fdate { get; set; }

        /// <summary>
        /// 结算方式
        /// </summary>
        public string Fsettle_dspName { get; set; }

        /// <summary>
        /// 我方银行账号
        /// </summary>
        public string FRPbank_Pay { get; set; }

        /// <summary>
        /// 会计期间
        /// </summary>
        public string FFincDate { get; set; }

        /// <summary>
        /// 结算号
        /// </summary>
        public string FsettleNo { get; set; }

        /// <summary>
        /// 对方银行账号
        /// </summary>
        public string FbankAcct_pay { get; set; }

        /// <summary>
        /// 会计科目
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
        /// 我方开户银行
        /// </summary>
        public string FrpBank { get; set; }

        /// <summary>
        /// 币别
        /// </summary>
        public string FcurrencyId_dspName { get; set; }

        /// <summary>
        /// 收款金额（系统币）
        /// </summary>
        public decimal FamountFor { get; set; }

        /// <summary>
        /// 对方往来银行账号
        /// </summary>
        public string FbankAcct { get; set; }

        /// <summary>
        /// 调整汇率
        /// </summary>
        public string FadjustExchangeRate { get; set; }

        /// <summary>
        /// 收款金额（本币
        /// </summary>
        public decimal Famount { get; set; }

        /// <summary>
        /// 收款类型
        /// </summary>
        public string FbillType_dspName { get; set; }

        /// <summary>
        /// 核算合同编号 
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



        public K3IncomeInfo()
        {
        }

        public K3IncomeInfo(DataRow row)
        {
            // A null row leaves every property at its default.
            if (row != null)
            {
                var reader = DbFieldReaderFactory.CreateReader(row);
                // The print count stays a string; it is not parsed into a number.
                FPrintCount = reader.ReadString("FPrintCount");
                FNumber = reader.ReadString("FNumber");
                FCustomer_DspName = reader.ReadString("FCustomer_DspName");
                // Fdate is set only when ReadDateTime returns a value, so a null read leaves the
                // string null.
                DateTime? fdate = reader.ReadDateTime("Fdate");
                if (fdate != null)
                    Fdate = ((DateTime)fdate).ToString("yyyy-MM-dd");
                Fsettle_dspName = reader.ReadString("Fsettle_dspName");
                FRPbank_Pay = reader.ReadString("FRPbank_Pay");
                // The fiscal date column gets the same formatting.
                DateTime? FFincDate0 = reader.ReadDateTime("FFincDate");
                if (FFincDate0 != null)
                {
                    FFincDate = ((DateTime)FFincDate0).ToString("yyyy-MM-dd");
                }
                FsettleNo = reader.ReadString("FsettleNo");
                // The bank account columns for both sides are copied as text, with no checks and
                // no formatting.
                FbankAcct_pay = reader.ReadString("FbankAcct_pay");
                FaccountId_dspname = reader.ReadString("FaccountId_dspname");
                FexchangeRateType_dspName = reader.ReadString("FexchangeRateType_dspName");
                FexplaNation = reader.ReadString("FexplaNation");
                FrpBank = reader.ReadString("FrpBank");
                FcurrencyId_dspName = reader.ReadString("FcurrencyId_dspName");
                // FamountFor and Famount come from separate columns and are not converted into
                // each other through the exchange rate.
                decimal? FamountFor0 = reader.ReadDecimal("FamountFor");
                if (FamountFor0 != null)
                {
                    FamountFor = ((decimal)FamountFor0);
                }
                FbankAcct = reader.ReadString("FbankAcct");
                // The adjusted exchange rate is kept as text, so any arithmetic with it needs the
                // caller to parse it first.
                FadjustExchangeRate = reader.ReadString("FadjustExchangeRate");
                decimal? Famount0 = reader.ReadDecimal("Famount");
                if (Famount0 != null)
                {
                    Famount = ((decimal)Famount0);
                }
                // The remaining display-name columns are plain string copies.
                FbillType_dspName = reader.ReadString("FbillType_dspName");
                FcontractNo = reader.ReadString("FcontractNo");
                FChecker_DSPName = reader.ReadString("FChecker_DSPName");
                // This column name starts with a lower-case "f", matching the property name.
                fPreparer_dspName = reader.ReadString("fPreparer_dspName");
                Fdepartment_dspName = reader.ReadString("Fdepartment_dspName");
                femployee_dspName = reader.ReadString("femployee_dspName");

            }
        }
    }
}
