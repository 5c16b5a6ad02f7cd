/*
 * Builds one body line shared by return and sales bills from a DataRow: product, unit, quantity,
 * prices with and without tax, and remarks. Numeric columns that read as null leave their property
 * at 0, and the line remark falls back from Vchmemo to Comment. Taxprice and HanTaxPrice end up
 * holding the same column value.
 */
using System.Data;

using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 退货单与销售单表体model
    /// </summary>
    public class HHBillReturnedSell
    {
        /// <summary>
        /// 产品编码
        /// </summary>
        public string PtypeId { get; set; }

        /// <summary>
        /// 计量单位名称
        /// </summary>
        public string Uname { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        public int Qty { get; set; }

        /// <summary>
        /// 无税单价
        /// </summary>
        public decimal DiscountPrice { get; set; }

        /// <summary>
        /// 无税总价
        /// </summary>
        public decimal DiscountTotal { get; set; }

        /// <summary>
        /// 行备注
        /// </summary>
        public string Vchmemo { get; set; }

        /// <summary>
        /// 行执行状态
        /// </summary>
        public string Pstutas { get; set; }

        /// <summary>
        /// 描述
        /// </summary>
        public string Pfullname { get; set; }

        /// <summary>
        /// 行备注
        /// </summary>
        public string Comment { get; set; }


        /// <summary>
        /// 含税单价
        /// </summary>
        public decimal HanTaxPrice { get; set; }

        /// <summary>
        /// 含税总价
        /// </summary>
        public decimal HanTaxTotal { get; set; }


        /// <summary>
        /// 单价
        /// </summary>
        public decimal Price { get; set; }


        /// <summary>
        /// 含税单价
        /// </summary>
        public decimal Taxprice { get; set; }

        /// <summary>
        /// 含税总价
        /// </summary>
        public decimal Taxtotal { get; set; }

        /// <summary>
        /// 产品编号; not read from the row, the caller sets it.
        /// </summary>
        public string puserCode { get; set; }

        public HHBillReturnedSell() { }

        public HHBillReturnedSell(DataRow row)
        {
            // A null row gives an object with default values only.
            if (row != null)
            {
                var reader = DbFieldReaderFactory.CreateReader(row);
                PtypeId = reader.ReadString("PtypeId");
                Uname = reader.ReadString("Uname");
                // Quantity is read as an int through ReadInt, and a null result leaves Qty at 0.
                int? Qty0 = reader.ReadInt("Qty");
                if (Qty0 != null)
                {
                    Qty = (int)Qty0;
                }
                decimal? DiscountPrice0 = reader.ReadDecimal("DiscountPrice");
                if (DiscountPrice0 != null)
                {
                    DiscountPrice = (decimal)DiscountPrice0;
                }
                decimal? DiscountTotal0 = reader.ReadDecimal("DiscountTotal");
                if (DiscountTotal0 != null)
                {
                    DiscountTotal = (decimal)DiscountTotal0;
                }

                decimal? HanTaxPrice0 = reader.ReadDecimal("HanTaxPrice");
                if (HanTaxPrice0 != null)
                {
                    HanTaxPrice = (decimal)HanTaxPrice0;
                }
                decimal? HanTaxTotal0 = reader.ReadDecimal("HanTaxTotal");
                if (HanTaxTotal0 != null)
                {
                    HanTaxTotal = (decimal)HanTaxTotal0;
                }

                // Vchmemo is assigned only when the column text is non-empty, so an empty column
                // leaves the property null rather than empty.
                if (!string.IsNullOrEmpty(reader.ReadString("Vchmemo")))
                {
                    Vchmemo = reader.ReadString("Vchmemo");
                }
                Pstutas = reader.ReadString("Pstutas");

                // The same rule as for Vchmemo applies: an empty Comment column leaves Comment
                // null.
                if (!string.IsNullOrEmpty(reader.ReadString("Comment")))
                {
                    Comment = reader.ReadString("Comment");
                }
                // This fallback runs after both reads, so it sees their final values. Example: an
                // empty Vchmemo column and a Comment of "urgent" give Vchmemo "urgent"; if both
                // columns are empty, Vchmemo stays null.
                if (string.IsNullOrEmpty(Vchmemo))
                {
                    Vchmemo = Comment;
                }

                // The column name is the lower-case "price", unlike most column names read here.
                decimal? price0 = reader.ReadDecimal("price");
                if (price0 != null)
                {
                    Price = (decimal)price0;
                }
                // The Taxprice property is filled from the "HanTaxPrice" column, like HanTaxPrice.
                decimal? taxprice0 = reader.ReadDecimal("HanTaxPrice");
                // Because the source column is the same, Taxprice and HanTaxPrice always get the
                // same value, or both stay 0 when the column reads as null.
                if (taxprice0 != null)
                {
                    Taxprice = (decimal) taxprice0;
                }
                // The lower-case "taxtotal" column feeds Taxtotal, while HanTaxTotal comes from a
                // separate "HanTaxTotal" column, so the two totals can differ.
                decimal? taxtotal0 = reader.ReadDecimal("taxtotal");
                if (taxtotal0 != null)
                {
                    Taxtotal = (decimal)taxtotal0;
                }

            }
        }
    }
}
