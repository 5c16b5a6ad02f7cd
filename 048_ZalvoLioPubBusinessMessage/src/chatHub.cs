/*
 * openIm, guarded by CustormAuthorize, records the caller's connection id under its CacheKey in
 * OnlineUserManager. The static helpers push a message through the hub context to every client or
 * to one connection, calling the client method PrivateMessageReceived.
 */
using Microsoft.AspNet.SignalR;
using ZalvoLio.PubBusiness.OnlineUser;
using ZalvoLio.Model;

namespace ZalvoLio.PubBusiness.Message
{
    public class chatHub : Hub
    {
        [CustormAuthorize()]
        public void openIm()
        {
            // This is the same CacheKey that the attribute checked before allowing the call.
            var ImKey = Context.QueryString["CacheKey"];
            OnlineUserManager.Instance.SetUserConnectionId(ImKey, Context.ConnectionId);
        }

        public static void sendMessageToAll(string message)
        {
            GlobalHost.ConnectionManager.GetHubContext<chatHub>().Clients.All.PrivateMessageReceived(message);
        }

        public static void sendServerMessage(string ConnectionId, CrmImMessageInfo message)
        {
            // Only the connection with the given id receives the message object.
            GlobalHost.ConnectionManager.GetHubContext<chatHub>().Clients.Client(ConnectionId).PrivateMessageReceived(message);
        }
    }
}
