/*
 * List search conditions for products. The class has no base class and no constructor logic, so
 * every condition starts null.
 */
using System;
using System.Collections.Generic;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 列表查询条件（ProductSearchFilter）
    /// </summary>
    [Serializable]
    public class ProductSearchFilter
    {
        public int? Classification1 { get; set; }

        public int? Classification2 { get; set; }

        public int? Classification3 { get; set; }

        public string CoObjectA { get; set; }

        public string CoObjectATypeID { get; set; }

        public string ExceludeTypeIds { get; set; }

        public string Keywords { get; set; }

        /// <summary>
        /// The price bounds are doubles, while ProductInfo.Price is a decimal.
        /// </summary>
        public double? MaxPrice { get; set; }

        public double? MinPrice { get; set; }

        public string SortFields { get; set; }

        public string StyleTypeId { get; set; }
    }
}
