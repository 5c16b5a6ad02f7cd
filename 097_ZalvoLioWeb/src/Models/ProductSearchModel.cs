using System;

namespace ZalvoLio.Web.Models
{
    [Serializable]
    public class ProductSearchModel
    {
        /// <summary>
        /// 商品关键字
        /// </summary>
        public string Keywords { get; set; }

        /// <summary>
        /// 产品分类
        /// </summary>
        public string ProductStyle { get; set; }

        /// <summary>
        /// 商品类别
        /// </summary>
        public int? ProductClass { get; set; }

        /// <summary>
        /// 商品类型
        /// </summary>
        public int? ProductType { get; set; }

        /// <summary>
        /// 采购方式
        /// </summary>
        public int? InventoryMethod { get; set; }

        /// <summary>
        /// 销售最低价
        /// </summary>
        public decimal? MinPrice { get; set; }

        /// <summary>
        /// MaxPrice is nullable like MinPrice, so either bound can be left open for the search.
        /// </summary>
        public decimal? MaxPrice { get; set; }
    }
}
