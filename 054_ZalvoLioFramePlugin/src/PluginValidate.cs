/*
 * Asks a remote service over HTTPS whether a plugin license is valid, using the same open, call,
 * close pattern as registration.
 */
using System;
using ZalvoLio.Frame.Const;
using ZalvoLio.Frame.Common;
using System.ServiceModel;

namespace ZalvoLio.Frame.Plugin
{
    public class PluginValidate : IPluginValidate
    {
        private static string ValidateServiceAddress = "https://licensing.example/PluginService.svc";

        public PluginValidateResult Validate(string LicenseTag, string productTag, string AuthCode)
        {
            Uri httpUrl = new Uri(ValidateServiceAddress);
            var b = new WSHttpBinding(SecurityMode.Transport);
            b.Security.Transport.ClientCredentialType = HttpClientCredentialType.None;
            b.Security.Transport.ProxyCredentialType = HttpProxyCredentialType.None;

            // A new client is built and opened on each call, so no connection is shared between
            // validations.
            var proxy = new WCFClient<IPluginValidateService>(b, new EndpointAddress(httpUrl.AbsoluteUri));
            proxy.Open();
            try
            {
                return proxy.ServiceContract.PlugValidate(LicenseTag, productTag, AuthCode);
            }
            finally
            {
                // Runs in finally so the client is released whether the call returns or throws.
                proxy.Close();
            }
        }
    }
}
