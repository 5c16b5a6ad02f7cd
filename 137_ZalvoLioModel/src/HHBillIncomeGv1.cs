/*
 * Maps one DataRow onto an HHBillIncomeGv1 holding account code and name, a total, a memo, a usage
 * type and AtypeId. A null Total leaves 0, and a null row leaves every property at its default.
 */
namespace ZalvoLio.Model
{
    using ZalvoLio.Common.DataReader;
    using System.Data;
    using System.Runtime.CompilerServices;

    public class HHBillIncomeGv1
    {
        public HHBillIncomeGv1()
        {
        }

        public HHBillIncomeGv1(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                this.Ausercode = reader.ReadString("Ausercode");
                this.AfullName = reader.ReadString("AfullName");
                decimal? total = reader.ReadDecimal("Total");
                if (total.HasValue)
                {
                    this.Total = total.Value;
                }
                this.Vchmemo = reader.ReadString("Vchmemo");
                this.UsedType = reader.ReadString("UsedType");
                this.AtypeId = reader.ReadString("AtypeId");
                // A non-empty comment column overrides the Vchmemo read above. When comment is
                // null or empty, Vchmemo keeps its own column. For example, Vchmemo "a" with
                // comment "b" gives "b", and with comment "" gives "a".
                if (!string.IsNullOrEmpty(reader.ReadString("comment")))
                {
                    this.Vchmemo = reader.ReadString("comment");
                }
            }
        }

        public string Ausercode { get; set; }

        public string AfullName { get; set; }

        public decimal Total { get; set; }

        public string Vchmemo { get; set; }

        public string UsedType { get; set; }

        public string AtypeId { get; set; }
    }
}
