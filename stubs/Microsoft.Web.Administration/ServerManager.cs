// Stand-in for Microsoft.Web.Administration (IIS 7+ administration), which no registry serves and
// which needs an installed IIS. Written from the project's callers: only the members they call.
// No IIS runs on this machine: the configuration starts empty (no site, no pool) and committing a
// change fails, as the real library fails where IIS is not installed.
using System;
using System.Collections.Generic;
using System.Net;

namespace Microsoft.Web.Administration
{
    /// <summary>Entry point to the IIS configuration: its sites and application pools.</summary>
    public class ServerManager : IDisposable
    {
        public ServerManager()
        {
            // Sites and ApplicationPools start empty here, unlike the real ServerManager, which
            // loads the sites and pools already configured in IIS.
            Sites = new SiteCollection();
            ApplicationPools = new ApplicationPoolCollection();
        }

        public SiteCollection Sites { get; private set; }

        public ApplicationPoolCollection ApplicationPools { get; private set; }

        /// <summary>Writes the changes to IIS; there is no IIS here, so it fails.</summary>
        public void CommitChanges()
        {
            throw new PlatformNotSupportedException("IIS is not installed on this machine: the IIS configuration cannot be changed.");
        }

        public void Dispose()
        {
        }
    }

    public abstract class ConfigurationCollection<T> : IEnumerable<T>
    {
        protected readonly List<T> Items = new List<T>();

        public int Count
        {
            get { return Items.Count; }
        }

        public T this[int index]
        {
            get { return Items[index]; }
        }

        public IEnumerator<T> GetEnumerator()
        {
            return Items.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class SiteCollection : ConfigurationCollection<Site>
    {
        /// <summary>Adds a site with one binding ("ip:port:host") and its root application.</summary>
        public Site Add(string name, string bindingProtocol, string bindingInformation, string physicalPath)
        {
            Site site = new Site(name);
            site.Bindings.Add(new Binding(bindingProtocol, bindingInformation));
            site.Applications.Add("/", physicalPath);
            Items.Add(site);
            return site;
        }
    }

    public class Site
    {
        public Site(string name)
        {
            Name = name;
            Bindings = new BindingCollection();
            Applications = new ApplicationCollection();
        }

        public string Name { get; set; }

        public BindingCollection Bindings { get; private set; }

        public ApplicationCollection Applications { get; private set; }
    }

    public class BindingCollection : ConfigurationCollection<Binding>
    {
        public void Add(Binding binding)
        {
            Items.Add(binding);
        }
    }

    /// <summary>A site binding: protocol and "ip:port:host" information.</summary>
    public class Binding
    {
        public Binding(string protocol, string bindingInformation)
        {
            Protocol = protocol;
            BindingInformation = bindingInformation;
            string[] parts = (bindingInformation ?? string.Empty).Split(':');
            IPAddress address = IPAddress.Any;
            if (parts.Length > 0 && parts[0] != "*" && parts[0].Length > 0)
            {
                IPAddress.TryParse(parts[0], out address);
            }
            int port = 0;
            if (parts.Length > 1)
            {
                int.TryParse(parts[1], out port);
            }
            EndPoint = new IPEndPoint(address ?? IPAddress.Any, port);
            Host = parts.Length > 2 ? parts[2] : string.Empty;
        }

        public string Protocol { get; set; }

        public string BindingInformation { get; set; }

        public string Host { get; set; }

        public IPEndPoint EndPoint { get; private set; }
    }

    public class ApplicationCollection : ConfigurationCollection<Application>
    {
        public Application Add(string path, string physicalPath)
        {
            Application app = new Application(path);
            app.VirtualDirectories.Add("/", physicalPath);
            Items.Add(app);
            return app;
        }
    }

    public class Application
    {
        public Application(string path)
        {
            Path = path;
            VirtualDirectories = new VirtualDirectoryCollection();
        }

        public string Path { get; set; }

        public string ApplicationPoolName { get; set; }

        public string EnabledProtocols { get; set; }

        public VirtualDirectoryCollection VirtualDirectories { get; private set; }
    }

    public class VirtualDirectoryCollection : ConfigurationCollection<VirtualDirectory>
    {
        public VirtualDirectory Add(string path, string physicalPath)
        {
            VirtualDirectory dir = new VirtualDirectory { Path = path, PhysicalPath = physicalPath };
            Items.Add(dir);
            return dir;
        }

        /// <summary>The virtual directory with this path, or null.</summary>
        public VirtualDirectory this[string path]
        {
            get { return Items.Find(d => string.Equals(d.Path, path, StringComparison.OrdinalIgnoreCase)); }
        }
    }

    public class VirtualDirectory
    {
        public string Path { get; set; }

        public string PhysicalPath { get; set; }
    }

    public class ApplicationPoolCollection : ConfigurationCollection<ApplicationPool>
    {
        public ApplicationPool Add(string name)
        {
            // A pool made here keeps the C# defaults: AutoStart false, IdentityType LocalSystem
            // (value 0) and ManagedRuntimeVersion null. The real library fills a new pool from the
            // IIS configuration schema defaults, such as autoStart true.
            ApplicationPool pool = new ApplicationPool { Name = name };
            Items.Add(pool);
            return pool;
        }
    }

    public class ApplicationPool
    {
        public ApplicationPool()
        {
            ProcessModel = new ApplicationPoolProcessModel();
        }

        public string Name { get; set; }

        public bool AutoStart { get; set; }

        public string ManagedRuntimeVersion { get; set; }

        public ManagedPipelineMode ManagedPipelineMode { get; set; }

        public ApplicationPoolProcessModel ProcessModel { get; private set; }
    }

    public class ApplicationPoolProcessModel
    {
        public ProcessModelIdentityType IdentityType { get; set; }
    }

    public enum ManagedPipelineMode
    {
        Integrated = 0,
        Classic = 1
    }

    public enum ProcessModelIdentityType
    {
        LocalSystem = 0,
        LocalService = 1,
        NetworkService = 2,
        SpecificUser = 3,
        ApplicationPoolIdentity = 4
    }
}
