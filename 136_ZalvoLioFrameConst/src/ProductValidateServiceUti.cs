/*
 * Gives static access to a WCF client for IProductValidateService; it returns null, so callers
 * must check for null.
 */
using ZalvoLio.Frame.Common;
using ZalvoLio.Frame.Plugin;

namespace ZalvoLio.Frame.Const
{
    public static class ProductValidateServiceUti
    {
        private static string signInfo;

        public static WCFClient<IProductValidateService> GetProductValidateService()
        {
            return null;
        }
    }
}
