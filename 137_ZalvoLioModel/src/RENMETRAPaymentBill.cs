/*
 * Holds one payment line with an account name and code, a comment, a usage type and three amounts,
 * read from a DataRow. A null row leaves defaults.
 */
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    public class RENMETRAPaymentBill
    {
        public string AfullName { get; set; }

        public string Ausercode { get; set; }

        public string  Comment { get; set; }
        public decimal  Total { get; set; }
        public string  UsedType { get; set; }
        public decimal  LendTotal {get;set;}
        public decimal  DebitTotal {get;set;}

        public RENMETRAPaymentBill()
        {
        }

        public RENMETRAPaymentBill(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                AfullName = reader.ReadString("AfullName");
                Ausercode = reader.ReadString("Ausercode");
                Comment = reader.ReadString("Comment");
                UsedType = reader.ReadString("UsedType");
                // The nullable total variable is reused for Total, LendTotal and DebitTotal. Each
                // is assigned only when its column is not null, so a null leaves zero.
                decimal? total = reader.ReadDecimal("Total");
                if (total != null)
                    this.Total = (decimal)total;
                total = reader.ReadDecimal("LendTotal");
                if (total != null)
                    this.LendTotal = (decimal)total;
                total = reader.ReadDecimal("DebitTotal");
                if (total != null)
                    this.DebitTotal = (decimal)total;
            }
        }
    }
}
