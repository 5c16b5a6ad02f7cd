/*
 * Holds one bill line of an income settlement view, with the number and date kept as text and the
 * amounts read as decimals.
 */
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.ERP.Model
{
    public class HHBillIncomeGv2
    {
        /// <summary>
        /// 单号.
        /// </summary>
        public string Number { get; set; }

        /// <summary>
        /// 单据时间.
        /// </summary>
        public string Date { get; set; }

        /// <summary>
        /// 描述
        /// </summary>
        public string Summary { get; set; }


        /// <summary>
        /// 金额
        /// </summary>
        public decimal Vchtotal { get; set; }


        /// <summary>
        /// 余额
        /// </summary>
        public decimal Yutotal { get; set; }

        /// <summary>
        /// 结算金额
        /// </summary>
        public decimal Jietotal { get; set; }

        public HHBillIncomeGv2()
        { }

        public HHBillIncomeGv2(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                this.Number = reader.ReadString("Number");
                // Date is kept as the row's raw string and is not parsed into a DateTime.
                this.Date = reader.ReadString("Date");
                // Vchtotal keeps the sign stored in the row and stays 0 when the column is null.
                decimal? dVchTotal = reader.ReadDecimal("Vchtotal");
                if (dVchTotal.HasValue)
                {
                    this.Vchtotal = dVchTotal.Value;
                }
                // Jietotal stores the negated column value. A row value of -120 gives 120 here, 35
                // gives -35, and a null leaves 0.
                decimal? dJieTotal = reader.ReadDecimal("Jietotal");
                if (dJieTotal.HasValue)
                {
                    this.Jietotal = -dJieTotal.Value;
                }
                this.Summary = reader.ReadString("Summary");
            }
        }
    } 
}
