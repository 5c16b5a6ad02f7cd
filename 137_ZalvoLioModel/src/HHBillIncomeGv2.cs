/*
 * Maps one DataRow onto an HHBillIncomeGv2 holding a number, date text, a summary and totals.
 * Yutotal is never filled from the row, so it stays 0 unless a caller sets it.
 */
namespace ZalvoLio.Model
{
    using ZalvoLio.Common.DataReader;
    using System.Data;
    using System.Runtime.CompilerServices;

    public class HHBillIncomeGv2
    {
        public HHBillIncomeGv2()
        {
        }

        public HHBillIncomeGv2(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                this.Number = reader.ReadString("Number");
                // Date is read with ReadString, not ReadDateTime, and stored as text without date
                // parsing here.
                this.Date = reader.ReadString("Date");
                decimal? total = reader.ReadDecimal("Vchtotal");
                if (total.HasValue)
                {
                    this.Vchtotal = total.Value;
                }
                total = reader.ReadDecimal("Jietotal");
                if (total.HasValue)
                {
                    // Jietotal stores the column with its sign flipped, so 150 in the row becomes
                    // -150 here. A null column leaves 0.
                    this.Jietotal = -total.Value;
                }
                this.Summary = reader.ReadString("Summary");
            }
        }

        public string Number { get; set; }

        public string Date { get; set; }

        public string Summary { get; set; }

        public decimal Vchtotal { get; set; }

        public decimal Yutotal { get; set; }

        public decimal Jietotal { get; set; }
    }
}
