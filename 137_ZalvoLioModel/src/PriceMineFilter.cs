/*
 * Extends PriceBaseFilter with a nullable ObjectB type and its ObjectBTypeID.
 */
namespace ZalvoLio.Model
{
    public class PriceMineFilter : PriceBaseFilter
    {
        public CrmBizObjectType? ObjectB { get; set; }

        public string ObjectBTypeID { get; set; }
    }
}
