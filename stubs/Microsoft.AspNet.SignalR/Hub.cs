// Stand-in for ASP.NET SignalR 2 (Microsoft.AspNet.SignalR.Core), which the registry cannot
// restore. Written from the project's callers: only the members they call. No SignalR endpoint is
// mapped here, so no client is ever connected: hub contexts exist and sending to them reaches
// nobody, as the real library does for a connection id or group with no live connection.
using System.Collections.Generic;
using System.Dynamic;
using System.Threading.Tasks;
using Microsoft.AspNet.SignalR.Hubs;
using Microsoft.AspNet.SignalR.Infrastructure;

namespace Microsoft.AspNet.SignalR
{
    /// <summary>Query-string values of a hub request.</summary>
    public interface INameValueCollection : IEnumerable<KeyValuePair<string, string>>
    {
        string this[string key] { get; }
        string Get(string key);
    }

    /// <summary>Information about the caller of a hub method.</summary>
    public class HubCallerContext
    {
        public HubCallerContext(string connectionId, INameValueCollection queryString)
        {
            ConnectionId = connectionId;
            QueryString = queryString;
        }

        public virtual string ConnectionId { get; private set; }

        public virtual INameValueCollection QueryString { get; private set; }
    }

    /// <summary>Base class of a hub: server methods that clients call.</summary>
    public abstract class Hub : IHub
    {
        public HubCallerContext Context { get; set; }

        public IHubCallerConnectionContext<dynamic> Clients { get; set; }

        public virtual void Dispose()
        {
        }
    }

    /// <summary>Access to a hub from outside a hub call.</summary>
    public interface IHubContext
    {
        IHubConnectionContext<dynamic> Clients { get; }
    }

    /// <summary>The process-wide SignalR settings.</summary>
    public static class GlobalHost
    {
        private static readonly IConnectionManager s_connectionManager = new ConnectionManager();

        public static IConnectionManager ConnectionManager
        {
            get { return s_connectionManager; }
        }
    }

    /// <summary>Authorizes hub connections and hub method calls.</summary>
    [System.AttributeUsage(System.AttributeTargets.Class | System.AttributeTargets.Method, Inherited = false, AllowMultiple = false)]
    public class AuthorizeAttribute : System.Attribute
    {
        public virtual bool AuthorizeHubMethodInvocation(IHubIncomingInvokerContext hubIncomingInvokerContext, bool appliesToMethod)
        {
            // The real attribute with no users or roles named only asks for an authenticated user;
            // there is no authenticated hub user here.
            return false;
        }
    }
}

namespace Microsoft.AspNet.SignalR.Hubs
{
    public interface IHub : System.IDisposable
    {
        HubCallerContext Context { get; set; }
    }

    /// <summary>Describes a hub method.</summary>
    public class MethodDescriptor
    {
        public virtual string Name { get; set; }
    }

    /// <summary>A hub method call on its way in.</summary>
    public interface IHubIncomingInvokerContext
    {
        IHub Hub { get; }

        MethodDescriptor MethodDescriptor { get; }
    }

    /// <summary>Clients of a hub, as seen from outside a hub call.</summary>
    public interface IHubConnectionContext<T>
    {
        T All { get; }

        T Client(string connectionId);
    }

    /// <summary>Clients of a hub, as seen from inside a hub call.</summary>
    public interface IHubCallerConnectionContext<T> : IHubConnectionContext<T>
    {
        T Caller { get; }
    }
}

namespace Microsoft.AspNet.SignalR.Infrastructure
{
    public interface IConnectionManager
    {
        IHubContext GetHubContext<T>() where T : Hubs.IHub;
    }

    internal class ConnectionManager : IConnectionManager
    {
        public IHubContext GetHubContext<T>() where T : Hubs.IHub
        {
            return new HubContext();
        }
    }

    internal class HubContext : IHubContext
    {
        private readonly ClientProxies _clients = new ClientProxies();

        public Hubs.IHubConnectionContext<dynamic> Clients
        {
            get { return _clients; }
        }
    }

    internal class ClientProxies : Hubs.IHubConnectionContext<object>
    {
        public object All
        {
            get { return new ClientProxy(); }
        }

        public object Client(string connectionId)
        {
            return new ClientProxy();
        }
    }

    /// <summary>
    /// A dynamic proxy for client-side methods: any call is sent to the proxy's connections.
    /// No connection is live here, so the call reaches nobody and completes at once.
    /// </summary>
    internal class ClientProxy : DynamicObject
    {
        public override bool TryInvokeMember(InvokeMemberBinder binder, object[] args, out object result)
        {
            result = Task.FromResult<object>(null);
            return true;
        }
    }
}
