/*
 * String values of HASP licence types as GetMoreFeatureID reads them, plus the feature id holding
 * the overall expiry.
 */
namespace AladdinDogCheck
{
    public class Licensetype
    {
        public const string conPerpetual = "perpetual";

        public const string conExpiration = "expiration";

        /// <summary>
        /// 所有特性的截止时间对应featureid
        /// </summary>
        public const int AllMoudleExpirationDate = 60000;
    }
}
