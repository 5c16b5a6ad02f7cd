/*
 * Turns one bill detail row into an item line holding the warehouse, the product, the unit, the
 * quantity, the price and the tax-inclusive total. The unit falls back to a second column when the
 * first is blank. Quantity and price default to 0 when null, while TaxTotal must be present.
 */
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.ERP.Model
{
    public class V3BillSell
    {
        public V3BillSell()
        {

        }

        public V3BillSell(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                KFullName = reader.ReadString("KFullName");
                UserCode = reader.ReadString("UserCode");
                FullName = reader.ReadString("FullName");
                Unit1 = reader.ReadString("unit1");
                // IsNullOrWhiteSpace treats null, "" and "  " alike. In any of those cases the
                // value of "unit" replaces that of "unit1".
                if (string.IsNullOrWhiteSpace(Unit1))
                {
                    Unit1 = reader.ReadString("unit");//电池类
                }
                int? qty = reader.ReadInt("qty");
                if (qty.HasValue)
                {
                    Qty = qty.Value;
                }
                decimal? price = reader.ReadDecimal("Price");
                if (price.HasValue)
                {
                    Price = price.Value;
                }
                // .Value throws InvalidOperationException on a null "TaxTotal", so every row must
                // carry that column with a value.
                decimal? sum = reader.ReadDecimal("TaxTotal");
                TaxTotal = sum.Value;
                BillComment = reader.ReadString("BillComment");
            }
        }
        /// <summary>
        /// 仓库
        /// </summary>
        public string KFullName { get; set; }
        /// <summary>
        /// 商品编码
        /// </summary>
        public string UserCode { get; set; }
        /// <summary>
        /// 商品名称
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// 计量单位
        /// </summary>
        public string Unit1 { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        public int Qty { get; set; }
        /// <summary>
        /// 单价
        /// </summary>
        public decimal Price { get; set; }
        /// <summary>
        /// 总价
        /// </summary>
        public decimal TaxTotal { get; set; }

        /// <summary>
        /// Copied from "BillComment" as text, with no fallback.
        /// </summary>
        public  string  BillComment { get; set; }


    }
}
