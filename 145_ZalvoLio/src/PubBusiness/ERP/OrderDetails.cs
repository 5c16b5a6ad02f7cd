/*
 * Holds one order line with its bill id, PtypeId, quantity, price, Total, Sum and discount;
 * nothing here computes one value from another.
 */
namespace ZalvoLio.PubBusiness.ERP
{
    public class OrderDetails
    {
        public int BillNumberId { get; set; }
        public string PtypeId { get; set; }
        public decimal Qty { get; set; }
        public decimal Price { get; set; }
        public decimal Total { get; set; }
        public decimal Sum { get; set; }
        public decimal discount { get; set; }
    }
}
