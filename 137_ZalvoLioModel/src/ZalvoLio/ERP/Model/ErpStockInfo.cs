/*
 * Two plain carriers: a stock location's id and name, and one goods line that pairs a stock
 * location with a product and its decimal quantity.
 */
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.ERP.Model
{
    public class ErpStockInfo
    {
        public string TypeId { get; set; }

        public string Name { get; set; }
    }

    public class ErpStockGoodsInfo
    {
        public string StockTypeId { get; set; }
        public string StockName { get; set; }
        public string ProductTypeId { get; set; }
        public string ProductName { get; set; }
        public decimal GoodsQty { get; set; }
    }
}
