/*
 * Adds nothing to the price base filter; it only gives it a distinct type.
 */
namespace ZalvoLio.Model
{
    public class PriceMineAllFilter : PriceBaseFilter
    {

    }
}
