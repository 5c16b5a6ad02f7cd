using System;
using System.Web;

namespace ZalvoLio.Web.Models
{
    /// <summary>
    /// 产品搜索条件
    /// </summary>
    [Serializable]
    public class ProductSearchModel
    {
        /// <summary>
        /// 关键词匹配
        /// </summary>
        public string Keywords { get; set; }
        /// <summary>
        /// 产品类型
        /// </summary>
        public string ProductStyle { get; set; }
        /// <summary>
        /// 产品种类
        /// </summary>
        public Nullable<int>  ProductClass { get; set; }
        /// <summary>
        /// 产品类别
        /// </summary>
        public Nullable<int> ProductType { get; set; }
        /// <summary>
        /// 库存管理方式
        /// </summary>
        public Nullable<int> InventoryMethod { get; set; }
        /// <summary>
        /// 最低价格
        /// </summary>
        public Nullable<decimal> MinPrice { get; set; }
        /// <summary>
        /// 最高价格
        /// </summary>
        public Nullable<decimal> MaxPrice { get; set; }
    }
}
