/*
 * Turns one row holding an item code, a name and a total into an object. The total is required,
 * and the comment text comes from the column "base".
 */
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.ERP.Model
{
    public class V3BillIncome
    {
        public V3BillIncome()
        {

        }

        public V3BillIncome(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                UserCode = reader.ReadString("UserCode");
                FullName = reader.ReadString("FullName");
                decimal? total = reader.ReadDecimal("Total");
                // .Value on a null nullable throws InvalidOperationException, so the row must
                // carry a non-null "Total".
                Total = total.Value;
                // Comment is read from the column "base", not from a column named "Comment".
                Comment = reader.ReadString("base");
            }
        }
        public string FullName { get; set; }
        /// <summary>
        /// 商品编码
        /// </summary>
        public string UserCode { get; set; }
        /// <summary>
        /// 金额
        /// </summary>
        public decimal Total { get; set; }
        /// <summary>
        /// 简码
        /// </summary>
        public string Comment { get; set; }
    }
}
