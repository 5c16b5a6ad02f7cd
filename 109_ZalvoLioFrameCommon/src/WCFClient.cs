/*
 * Wraps a WCF client for a service contract, exposes its channel, and opens or closes it only from
 * a suitable communication state. The constructor requires the service certificate to chain to a
 * trusted root, and Close tears down a faulted client instead of closing it.
 */
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Security;

namespace ZalvoLio.Frame.Common
{
    /// <summary>
    /// WCF客户端
    /// </summary>
    public class WCFClient<TServiceContract> : ClientBase<TServiceContract> where TServiceContract : class
    {

        public WCFClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress)
            : base(binding, remoteAddress)
        {
            // Accepts the service certificate only if it builds a chain to a trusted root
            // authority.
            ClientCredentials.ServiceCertificate.Authentication.CertificateValidationMode = X509CertificateValidationMode.ChainTrust;
        }

        public TServiceContract ServiceContract
        {
            get
            {
                return this.Channel;
            }
        }

        public void Open()
        {
            if (this.State == CommunicationState.Closed)
            {
                base.Open();
            }
        }

        public void Close()
        {
            //如果 state为fauled，则终止WCF
            if (this.State == CommunicationState.Faulted)
            {
                // Close on a faulted communication object throws, so a faulted client is aborted
                // and the method returns.
                Abort();
                return;
            }
            if (this.State == CommunicationState.Opened)
            {
                base.Close();
            }
        }
    }
}
