/*
 * Extends the price base filter with an optional sign action type.
 */
namespace ZalvoLio.Model
{
    public class PriceMineSignFilter : PriceBaseFilter
    {

        //只展现[已签收][未签收][已作废]类型此参数空
        public SignActionType? SignActionType { get; set; }
    }
}
