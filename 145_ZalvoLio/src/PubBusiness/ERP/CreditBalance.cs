/*
 * Holds a credit amount and a balance as two plain decimals.
 */
namespace ZalvoLio.PubBusiness.ERP
{
    public class CreditBalance
    {
        public decimal Credit { get; set; }
        public decimal Balance { get; set; }
    }
}
