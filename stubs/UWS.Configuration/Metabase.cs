// Stand-in for the UltiDev Web Server (UWS) configuration library (UWS.Configuration, with the
// UWS.Framework names it uses), which no registry serves and which needs the UWS host services.
// Written from the project's callers: only the members they call. UWS is not installed on this
// machine: no application is registered, and registering one fails.
using System;
using System.Collections.Generic;
using System.Net;
using UWS.Framework;

namespace UWS.Configuration
{
    public enum RuntimeVersion
    {
        NET_2 = 2,
        NET_4 = 4,
    }

    public enum ApplicationType
    {
        ASPNET_Application = 0,
        StaticContent = 1
    }

    /// <summary>A registered application as the UWS metabase lists it.</summary>
    public class ListenEndpoint
    {
        public Guid ID { get; set; }

        public string VirtualDirectory { get; set; }

        public string RawAddress { get; set; }
    }

    /// <summary>The settings of one UWS web application.</summary>
    public class WebAppConfigEntry
    {
        public WebAppConfigEntry(Guid id)
        {
            ID = id;
            ListenAddresses = new List<ListenEndpoint>();
        }

        public Guid ID { get; private set; }

        public ApplicationType AppType { get; set; }

        public string DefaultDocument { get; set; }

        public string PhysicalDirectory { get; set; }

        public string ApplicationName { get; set; }

        public string UIApplicationName
        {
            get { return ApplicationName; }
        }

        public string VirtualDirectory { get; set; }

        public AuthenticationSchemes AuthenicationMode { get; set; }

        public bool CompressResponseIfPossible { get; set; }

        public bool BypassAppServerForStaticContent { get; set; }

        public List<ListenEndpoint> ListenAddresses { get; private set; }

        public IEnumerable<string> GetHttpListenerUrls()
        {
            foreach (ListenEndpoint endpoint in ListenAddresses)
            {
                yield return endpoint.RawAddress;
            }
        }
    }

    /// <summary>The UWS registry of web applications.</summary>
    public static class Metabase
    {
        /// <summary>The registered applications: none, since UWS is not installed here.</summary>
        public static IEnumerable<ListenEndpoint> GetAllApplications(bool includeSystemApplications)
        {
            return new ListenEndpoint[0];
        }

        /// <summary>The entry of this application id; an id not registered gives a new, empty entry.</summary>
        public static WebAppConfigEntry GetWebAppEntry(Guid id)
        {
            return new WebAppConfigEntry(id);
        }

        public static void RegisterApplication(RuntimeVersion runtime, bool startNow, bool registerListenAddresses, ProcessIdentity identity, WebAppConfigEntry entry)
        {
            throw new PlatformNotSupportedException("UltiDev Web Server (UWS) is not installed on this machine: the application cannot be registered.");
        }
    }
}

namespace UWS.Framework
{
    /// <summary>The account a UWS application runs under.</summary>
    public enum ProcessIdentity
    {
        Local = 0,
        Network = 1
    }
}
