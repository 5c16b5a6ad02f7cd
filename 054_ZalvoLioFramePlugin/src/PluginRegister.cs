/*
 * Registers a plugin license by opening a client to a remote validation service over HTTPS,
 * calling its registration operation and closing the client even if that call throws.
 */
using System;
using ZalvoLio.Frame.Const;
using ZalvoLio.Frame.Common;
using System.ServiceModel;

namespace ZalvoLio.Frame.Plugin
{
    public class PluginRegister : IPluginRegister
    {
        private static string ValidateServiceAddress = "https://licensing.example/PluginService.svc";

        public bool RegisterPlugin(string LicenseTag, string productTag, string AuthCode, string CrmLicenseKey, string oldLicenseTag, out string ErrMsg)
        {
            Uri httpUrl = new Uri(ValidateServiceAddress);
            var b = new WSHttpBinding(SecurityMode.Transport);
            // Transport security with no client or proxy credentials, so HTTPS encrypts the
            // channel but the caller is not authenticated at the transport level.
            b.Security.Transport.ClientCredentialType = HttpClientCredentialType.None;
            b.Security.Transport.ProxyCredentialType = HttpProxyCredentialType.None;

            var proxy = new WCFClient<IPluginValidateService>(b, new EndpointAddress(httpUrl.AbsoluteUri));
            proxy.Open();
            try
            {
                return proxy.ServiceContract.PlugRegist(LicenseTag, productTag, AuthCode, CrmLicenseKey,oldLicenseTag, out  ErrMsg);
            }
            finally
            {
                proxy.Close();
            }
        }
    }
}
