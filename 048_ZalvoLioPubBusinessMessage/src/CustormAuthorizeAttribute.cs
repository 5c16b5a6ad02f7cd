/*
 * Lets every hub method through except openIm, which is allowed only when the CacheKey query value
 * finds a user in OnlineUserManager.
 */
using Microsoft.AspNet.SignalR;
using Microsoft.AspNet.SignalR.Hubs;
using ZalvoLio.PubBusiness.OnlineUser;
using ZalvoLio.Model;

namespace ZalvoLio.PubBusiness.Message
{
    public class CustormAuthorizeAttribute : AuthorizeAttribute
    {
        public override bool AuthorizeHubMethodInvocation(IHubIncomingInvokerContext hubIncomingInvokerContext, bool appliesToMethod)
        {
            if (hubIncomingInvokerContext.MethodDescriptor.Name == "openIm")
            {
                var ImKey = hubIncomingInvokerContext.Hub.Context.QueryString["CacheKey"];
                // The method is refused whenever the lookup returns null.
                return OnlineUserManager.Instance.Get(ImKey, true) != null;
            }
            return true;
        }
    }
}
