/*
 * Holds one bill row for settlement, with code, date, summary and several totals, read from a
 * DataRow. After reading, the constructor recomputes the totals in a different way for income
 * bills than for all other bill types.
 */
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    public class RENMETRABillJie
    {
        public string BillCode { get; set; }
        /// <summary>
        /// BillDate is kept as the string read from the "Date" column.
        /// </summary>
        public string BillDate { get; set; }
        public string Summary { get; set; }
        public decimal VchTotal { get; set; }
        public decimal JieTotal { get; set; }
        public decimal NotJieTotal { get; set; }
        public decimal CurrentJieTotal { get; set; }
        public decimal YueTotal { get; set; }
        public decimal Custom2 { get; set; }

        public RENMETRABillJie()
        {

        }

        /// <summary>
        /// billtype selects which arithmetic is applied to the raw totals after they are read.
        /// </summary>
        public RENMETRABillJie(DataRow row, RENMETRABillType billtype)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                BillDate = reader.ReadString("Date");
                BillCode = reader.ReadString("Number");
                Summary = reader.ReadString("Summary");
                // Each total is first read raw, and a null leaves zero. Several raw values are
                // then overwritten below.
                decimal? total  = reader.ReadDecimal("VchTotal");
                if (total != null)
                    this.VchTotal = (decimal)total;
                total = reader.ReadDecimal("JieTotal");
                if (total != null)
                    this.JieTotal = (decimal)total;
                total = reader.ReadDecimal("NotJieTotal");
                if (total != null)
                    this.NotJieTotal = (decimal)total;
                total = reader.ReadDecimal("CurrentJieTotal");
                if (total != null)
                    this.CurrentJieTotal = (decimal)total;
                total = reader.ReadDecimal("YueTotal");
                if (total != null)
                    this.YueTotal = (decimal)total;
                total = reader.ReadDecimal("Custom2");
                if (total != null)
                    this.Custom2 = (decimal)total;
                // Income: JieTotal becomes Custom2 minus the raw JieTotal, NotJieTotal becomes
                // VchTotal minus that, and YueTotal becomes VchTotal minus Custom2. With VchTotal
                // 100, raw JieTotal 30 and Custom2 50, the results are JieTotal 20, NotJieTotal
                // 80, CurrentJieTotal 30 and YueTotal 50.
                if (billtype == RENMETRABillType.Income)
                {
                    JieTotal = Custom2 - JieTotal;
                    NotJieTotal = VchTotal - JieTotal;
                    // JieTotal has already been overwritten, so the raw column is read again. When
                    // it is not null, it replaces the value read from "CurrentJieTotal".
                    if (reader.ReadDecimal("JieTotal") != null)
                        CurrentJieTotal = reader.ReadDecimal("JieTotal").Value;
                    YueTotal = VchTotal - Custom2;
                }
                else
                {
                    // Other bill types add instead of subtract. With the same inputs of 100, 30
                    // and 50, the results are JieTotal 80, NotJieTotal 180, CurrentJieTotal 30 and
                    // YueTotal 150.
                    JieTotal = Custom2 + JieTotal;
                    NotJieTotal = VchTotal + JieTotal;
                    if (reader.ReadDecimal("JieTotal") != null)
                        CurrentJieTotal = reader.ReadDecimal("JieTotal").Value;
                    YueTotal = VchTotal + Custom2;
                }
                
            }
        }
    }




}
