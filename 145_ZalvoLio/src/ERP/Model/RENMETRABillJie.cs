/*
 * Holds one settlement line for a bill, read from a DataRow. The bill number and date are kept as
 * strings, and six amounts are read as nullable decimals, each copied only when present. Without a
 * row, every amount stays 0.
 */
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.ERP.Model
{
    public class RENMETRABillJie
    {
        /// <summary>
        /// 单号
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 单据时间.
        /// </summary>
        public string BillDate { get; set; }

        /// <summary>
        /// 描述
        /// </summary>
        public string Summary { get; set; }

        /// <summary>
        /// 金额
        /// </summary>
        public decimal VchTotal { get; set; }

        /// <summary>
        /// 已结算金额
        /// </summary>
        public decimal JieTotal { get; set; }

        /// <summary>
        /// 未结算金额
        /// </summary>
        public decimal NotJieTotal { get; set; }

        /// <summary>
        /// 本次结算金额
        /// </summary>
        public decimal CurrentJieTotal { get; set; }

        /// <summary>
        /// 余额
        /// </summary>
        public decimal YueTotal { get; set; }

        /// <summary>
        /// 约单Id
        /// </summary>
        public decimal Custom2 { get; set; }

        public RENMETRABillJie()
        {

        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="row"></param>
        public RENMETRABillJie(DataRow row, ZalvoLio.Model.CMBillType billtype)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                // BillDate is the unparsed string from "Date", and BillCode comes from "Number".
                this.BillDate = reader.ReadString("Date");
                this.BillCode = reader.ReadString("Number");
                this.Summary = reader.ReadString("Summary");
                // A single nullable local carries each of the six amounts in turn. Because it is
                // reassigned before every check, a null column leaves its own property at 0 and
                // never the previous amount.
                decimal? Total = reader.ReadDecimal("BillTotal");
                if (Total.HasValue)
                {
                    this.VchTotal = Total.Value;
                }
                // Property and column names do not match. JieTotal reads "billBalanceedTotal",
                // NotJieTotal reads "billBalanceTotal", CurrentJieTotal reads "Total" and YueTotal
                // reads "billCurBalanceTotal".
                Total = reader.ReadDecimal("billBalanceedTotal");
                if (Total.HasValue)
                {
                    this.JieTotal = Total.Value;
                }
                Total = reader.ReadDecimal("billBalanceTotal");
                if (Total.HasValue)
                {
                    this.NotJieTotal = Total.Value;
                }
                Total = reader.ReadDecimal("Total");
                if (Total.HasValue)
                {
                    this.CurrentJieTotal = Total.Value;
                }
                Total = reader.ReadDecimal("billCurBalanceTotal");
                if (Total.HasValue)
                {
                    this.YueTotal = Total.Value;
                }
                // Custom2 is kept as a decimal and stays 0 when the column is null.
                Total = reader.ReadDecimal("Custom2");
                if (Total.HasValue)
                {
                    this.Custom2 = Total.Value;
                }
            }
        }

    }
}
