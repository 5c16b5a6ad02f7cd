/*
 * Extends the price base filter with an optional check action type.
 */
namespace ZalvoLio.Model
{
    public class PriceMineCheckFilter : PriceBaseFilter
    {
        //只展现[已审批][未审批][已作废]类型此参数空
        public CheckActionType? CheckActionType { get; set; }
    }
}
