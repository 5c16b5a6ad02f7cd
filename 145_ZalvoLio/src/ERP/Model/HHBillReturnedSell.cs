/*
 * Maps one line of a sales return bill from a DataRow. It holds the product id and unit, an
 * integer quantity, discount and tax-inclusive prices and totals, and memo text with a fallback.
 * Numbers stay 0 when their columns are null, and a null row leaves every property at its default.
 * The memo is settled only after both "Vchmemo" and "Comment" have been read, so the order of
 * those steps matters.
 */
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.ERP.Model
{
    /// <summary>
    /// 销售退货单主表（包括草单）.
    /// </summary>
    public class HHBillReturnedSell
    {

        /// <summary>
        /// 商品编号.
        /// </summary>
        public string PtypeId { get; set; }

        /// <summary>
        /// 单位名称.
        /// </summary>
        public string Uname { get; set; }

        /// <summary>
        /// 数量.
        /// </summary>
        public int Qty { get; set; }

        /// <summary>
        /// 优惠价.
        /// </summary>
        public decimal DiscountPrice { get; set; }

        /// <summary>
        /// 优惠总计.
        /// </summary>
        public decimal DiscountTotal { get; set; }

        /// <summary>
        /// 备注.
        /// </summary>
        public string Vchmemo { get; set; }

        /// <summary>
        /// 品种状态.
        /// </summary>
        public string Pstutas { get; set; }

        /// <summary>
        /// 品名.
        /// </summary>
        public string Pfullname { get; set; }

        /// <summary>
        /// 药品摘要.
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// mis中的含税价字段.
        /// </summary>
        public decimal HanTaxPrice { get; set; }

        /// <summary>
        /// mis中的含税金额字段.
        /// </summary>
        public decimal HanTaxTotal { get; set; }
        /// <summary>
        /// 标准价.
        /// </summary>
        public decimal Price { get; set; }
        /// <summary>
        /// 含税价.
        /// </summary>
        public decimal Taxprice { get; set; }
        /// <summary>
        /// 含税金额.
        /// </summary>
        public decimal Taxtotal { get; set; }

        public string puserCode { get; set; }
        public HHBillReturnedSell()
        { }

        /// <summary>
        /// 构造函数.
        /// </summary>
        /// <param name="row">DataRow对象实体</param>
        public HHBillReturnedSell(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                this.PtypeId = reader.ReadString("PtypeId");
                this.Uname = reader.ReadString("Uname");
                // Qty is an int, so this line cannot carry a fractional quantity.
                int? Qty = reader.ReadInt("Qty");
                if (Qty.HasValue)
                {
                    this.Qty = Qty.Value;
                }
                // DiscountPrice and DiscountTotal each keep 0 when their column is null.
                decimal? DiscountPrice = reader.ReadDecimal("DiscountPrice");
                if (DiscountPrice.HasValue)
                {
                    this.DiscountPrice = DiscountPrice.Value;
                }
                decimal? DiscountTotal = reader.ReadDecimal("DiscountTotal");
                if (DiscountTotal.HasValue)
                {
                    this.DiscountTotal = DiscountTotal.Value;
                }
                // HanTaxPrice and HanTaxTotal are each set only when their column reads as
                // non-null.
                decimal? HanTaxPrice = reader.ReadDecimal("HanTaxPrice");
                if (HanTaxPrice.HasValue)
                {
                    this.HanTaxPrice = HanTaxPrice.Value;
                }
                decimal? HanTaxTotal = reader.ReadDecimal("HanTaxTotal");
                if (HanTaxTotal.HasValue)
                {
                    this.HanTaxTotal = HanTaxTotal.Value;
                }
                // Vchmemo is assigned only when its column is non-empty. Otherwise it stays null
                // for the fallback below.
                if (!string.IsNullOrEmpty(reader.ReadString("Vchmemo")))
                    this.Vchmemo = reader.ReadString("Vchmemo");
                this.Pstutas = reader.ReadString("Pstutas");
                // Comment is likewise set only when its column is non-empty.
                if (!string.IsNullOrEmpty(reader.ReadString("Comment")))
                    this.Comment = reader.ReadString("Comment");
                // When no memo came through, Vchmemo takes Comment. For example, Vchmemo = "" and
                // Comment = "c" gives Vchmemo = "c", and if both are empty Vchmemo stays null.
                // This step must come after the Comment read, or it would copy a null.
                if (string.IsNullOrEmpty(this.Vchmemo))
                    this.Vchmemo = this.Comment;

                // Price reads the "price" column and keeps 0 when it is null.
                decimal? Price = reader.ReadDecimal("price");
                if (Price.HasValue)
                {
                    this.Price = Price.Value;
                }
                // Taxprice is filled from the "HanTaxPrice" column, like HanTaxPrice above.
                decimal? Taxprice = reader.ReadDecimal("HanTaxPrice");
                if (Taxprice.HasValue)
                {
                    this.Taxprice = Taxprice.Value;
                }
                // Taxtotal comes from the "taxtotal" column, which is separate from the
                // "HanTaxTotal" column read into HanTaxTotal.
                decimal? Taxtotal = reader.ReadDecimal("taxtotal");
                if (Taxtotal.HasValue)
                {
                    this.Taxtotal = Taxtotal.Value;
                }
            }
        }
    }
}
