/*
 * Publishes a physical folder as a web application and returns its final name, path and URL in a
 * CrmSiteInfo. CreateVirtualDirectory picks a back end by the IIS version it detects: IIS6 through
 * the WebSiteManager wrapper, IIS7+ through Microsoft.Web.Administration, or otherwise UWS through
 * its Metabase. Both IIS paths attach the application to the first existing site, creating one
 * when there is none. All three paths append 1, 2, 3… to the requested name until it is unused.
 * The private helpers answer case-insensitive name lookups and prepare the CRMNET application
 * pool.
 */
using ZalvoLio.Frame.Common;
using ZalvoLio.Frame.Config;
using Microsoft.Web.Administration;
using System;
using System.Collections.Generic;
using System.IO;
using Campari.Software; // required for the calls to InternetInformationServicesDetection class
using UWS.Configuration;
using UWS.Framework;
using System.Xml.Serialization;
using ZalvoLio.IISComponent;
namespace AutoUpLogic
{
    /// <summary>
    /// IIS虚拟目录创建工具
    /// </summary>
    public static class IISUtility
    {
        #region IIS6
        /// <summary>
        /// 创建虚拟目录(IIS6+)
        /// </summary>
        /// <param name="vName">虚拟目录名称</param>
        /// <param name="physicalPath">物理路径</param>
        /// <returns></returns>
        static CrmSiteInfo CreateIIS6VirtualDirectory(string vName, string physicalPath)
        {
            // These are only starting values; both branches below overwrite the site ID and the
            // port.
            int webSiteID = 1;
            int hostPort = -1;
            string hostIp = "localhost";
            CrmSiteInfo m = new CrmSiteInfo();
            m.WebSiteName=vName;
            m.PhysicalPath=physicalPath;
            string newAppPoolName = "CRMNET";

            //1、添加及修改站点信息
            ZalvoLio.IISComponent.WebSiteManager manager = new ZalvoLio.IISComponent.WebSiteManager();
            List<ZalvoLio.IISComponent.WebSiteInfo> sites = manager.GetSiteList();
            // With no site at all, one is created from default WebSiteInfo values, and its port is
            // assumed to be 80 rather than read back. Otherwise the first listed site supplies the
            // ID, the port and, when set, the host.
            if (manager.GetSiteList().Count == 0)
            {
                webSiteID = manager.Create(new ZalvoLio.IISComponent.WebSiteInfo());
                hostPort = 80;
            }
            else
            {
                if (!string.IsNullOrWhiteSpace(sites[0].HostIp))
                {
                    hostIp = sites[0].HostIp;
                }
                webSiteID = sites[0].ID;
                hostPort = sites[0].HostPort;

            }





            //如果存在同名虚拟目录则修改目录名
            int i = 1;
            // Each retry appends the counter to the original vName, not to the last try: if crm
            // and crm1 exist, the result is crm2.
            while (manager.VirtualDirectoryNameIsExist(webSiteID, m.WebSiteName))
            {
                m.WebSiteName = String.Format("{0}{1}", vName, i);
                i++;
            }



            // ID holds the site ID, so the directory is created under the site chosen above.
            WebVirtualDirectoryInfo vinfo = new WebVirtualDirectoryInfo()
            {
                ID = webSiteID,
                Name = m.WebSiteName,
                RootPath = physicalPath,
                AppPoolName = newAppPoolName,
                DotNetVersion = DotNetVersion.V4,
                IsAutoCreateAppPool = true

            };

            //2、创建虚拟目录
            string isapiPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), @"microsoft.net\framework\v4.0.30319\aspnet_isapi.dll");
            manager.Create(vinfo);
            // The mapping is added after Create because it is keyed by the site ID and the final,
            // deduplicated directory name.
            manager.AddWildcardMapFilter(webSiteID, m.WebSiteName, isapiPath, false);

            string serviceExtName = "ASP.NET v4.0.30319";
            ZalvoLio.IISComponent.WebServiceExtManager ext = new ZalvoLio.IISComponent.WebServiceExtManager();
            // IIS6 runs an ISAPI DLL only while its web service extension is allowed, so an
            // existing entry for this DLL is enabled and a missing one is added.
            if (ext.IsExist(isapiPath))
            {
                ext.Enable(serviceExtName);

            }
            else
            {
                ext.Add(serviceExtName, serviceExtName, isapiPath, false, true);

            }

            //3、GZip开启
            GZipManager gzipManager = new GZipManager();

            gzipManager.Enable(new GZipConfigInfo());

            m.WebUrl = String.Format("http://{0}{1}/{2}", hostIp, hostPort == -1 || hostPort == 80 ? "" : ":" + hostPort, m.WebSiteName);
            return m;
        }
        #endregion
        
        #region IIS7+
        /// <summary>
        /// 创建虚拟目录(IIS7+)
        /// </summary>
        /// <param name="vName">虚拟目录名称</param>
        /// <param name="physicalPath">物理路径</param>
        /// <returns></returns>
        static CrmSiteInfo CreateIIS7VirtualDirectory(string vName, string physicalPath)
        {
            int hostPort = -1;
            string hostIp = "localhost";
            CrmSiteInfo m = new CrmSiteInfo();
            m.WebSiteName=vName;
            m.PhysicalPath=physicalPath;
            string newAppPoolName = "CRMNET";
            // This ServerManager holds the site and application edits until CommitChanges at the
            // end. The pool helper called next uses its own ServerManager and commits first, so
            // CRMNET exists before an application is pointed at it.
            ServerManager serverManager = new ServerManager();

            //1、检查对应的应用程序池，如果池不存在则创建一个新的应用程序池
            IIS7_CreateAppPool(newAppPoolName);

            //2、添加及修改站点信息
            SiteCollection sites = serverManager.Sites;
            Site site = null;
            if (sites.Count == 0)
            {
                // The new site is bound to all addresses on port 80 and rooted at inetpub\wwwroot
                // on the drive that holds Windows. For example, C:\Windows gives
                // C:\inetpub\wwwroot.
                site = sites.Add("Default Web Site", "http", "*:80:", Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows).Split(':')[0] + @":\", @"inetpub\wwwroot"));
                hostPort = 80;
            }
            else
            {
                site = sites[0];

                // Only the first http binding is read, and a * or blank host keeps localhost. With
                // no http binding the port stays -1, and the URL carries no port.
                foreach (Microsoft.Web.Administration.Binding b in site.Bindings)
                {
                    if (b.Protocol.ToLower() == "http")
                    {
                        if (b.Host != "*" && !string.IsNullOrWhiteSpace(b.Host))
                        {
                            hostIp = b.Host;
                        }
                        hostPort = b.EndPoint.Port;
                        break;
                    }
                }
            }


            //3、添加应用程序
            string vpath = "/" + m.WebSiteName;

            //如果存在同名虚拟目录则修改目录名
            int i = 1;
            // Application paths are compared with their leading slash, so vpath is rebuilt on each
            // new suffix.
            while (IIS7_VirtualDirectoryNameIsExist(site, vpath))
            {
                m.WebSiteName = String.Format("{0}{1}", vName, i);
                vpath = String.Format("/{0}", m.WebSiteName);
                i++;
            }

            //4、创建虚拟目录
            Microsoft.Web.Administration.Application app = site.Applications.Add(vpath, physicalPath);
            VirtualDirectory v = app.VirtualDirectories["/"];
            app.ApplicationPoolName = newAppPoolName;
            app.EnabledProtocols = "http";
            // Nothing above, including a newly added site, is saved until this commit.
            serverManager.CommitChanges();

            m.WebUrl = String.Format("http://{0}{1}/{2}", hostIp, hostPort == -1 || hostPort == 80 ? "" : ":" + hostPort, m.WebSiteName);
            return m;
        }
        #endregion

        #region UWS
        /// <summary>
        /// 创建虚拟目录(UWS)
        /// </summary>
        /// <param name="vName">虚拟目录名称</param>
        /// <param name="physicalPath">物理路径</param>
        /// <returns></returns>
        static CrmSiteInfo CreateUWSVirtualDirectory(string vName, string physicalPath)
        {
            CrmSiteInfo m = new CrmSiteInfo();
            m.WebSiteName=vName;
            m.PhysicalPath=physicalPath;

            int i = 1;
            // Uses the same suffix rule as the IIS paths, checked against the applications UWS has
            // registered.
            while (UWS_VirtualDirectoryNameIsExist(m.WebSiteName))
            {
                m.WebSiteName = String.Format("{0}{1}", vName, i);
                i++;
            }
           
            // The new GUID keys the entry that is filled in below and then registered.
            Guid appID = Guid.NewGuid();
            WebAppConfigEntry webConfig = Metabase.GetWebAppEntry(appID);
            webConfig.AppType = ApplicationType.ASPNET_Application;
            webConfig.DefaultDocument = "index.html";
            webConfig.PhysicalDirectory = physicalPath;
            webConfig.ApplicationName =m.WebSiteName;
            // Virtual directory and application name are the same deduplicated string.
            webConfig.VirtualDirectory = webConfig.ApplicationName;
            webConfig.AuthenicationMode = System.Net.AuthenticationSchemes.Anonymous;
            webConfig.CompressResponseIfPossible = true;
            webConfig.BypassAppServerForStaticContent = true;


            Metabase.RegisterApplication(RuntimeVersion.NET_4, true, true, ProcessIdentity.Local, webConfig);

            // The URL is the first listen address with any * host turned into localhost, followed
            // directly by the application name. No slash is inserted here.
            m.WebUrl = webConfig.ListenAddresses[0].RawAddress.Replace("*", "localhost") + webConfig.ApplicationName ;
            return m;
        }
        #endregion
      /// <summary>
      /// 创建虚拟目录
      /// </summary>
      /// <param name="vName">站点名称</param>
      /// <param name="physicalPath">物理路径</param>
      /// <returns></returns>
        public static CrmSiteInfo CreateVirtualDirectory(string vName, string physicalPath)
        {
            // IIS6 is tested first, then IIS7 or IIS7.5. Any other result, including no IIS at
            // all, goes to UWS.
            if (InternetInformationServicesDetection. IsInstalled(InternetInformationServicesVersion.IIS6)) //IIS6
            {
                return CreateIIS6VirtualDirectory( vName, physicalPath);
            }
            else if (InternetInformationServicesDetection.IsInstalled(InternetInformationServicesVersion.IIS7) 
                ||InternetInformationServicesDetection.IsInstalled(InternetInformationServicesVersion.IIS75))//IIS7
            {
                return CreateIIS7VirtualDirectory(vName, physicalPath);
            }
            else //UWS
            {
                return CreateUWSVirtualDirectory(vName, physicalPath);
            }
        }

        /// <summary>
        /// 判断虚拟目录(IIS7)是否存在
        /// </summary>
        /// <param name="name">虚拟目录名称</param>
        /// <param name="collection"></param>
        /// <returns></returns>
        static bool IIS7_AppPathIsExist(string name, ApplicationCollection collection)
        {
            // A null collection counts as no match. Paths are compared case-insensitively, so /CRM
            // matches /crm.
            if (collection == null) return false;

            foreach (var app in collection)
            {
                if (app.Path.ToLower() == name.ToLower()) return true;
            }

            return false;
        }

        /// <summary>
        /// 创建应用程序池
        /// </summary>
        /// <param name="poolName">应用程序池</param>
        static void IIS7_CreateAppPool(string poolName)
        {
            ServerManager serverManager = new ServerManager();
            ApplicationPool appPool = null;
            foreach (var pool in serverManager.ApplicationPools)
            {
                if (pool.Name.ToLower() == poolName.ToLower())
                {
                    appPool = pool;
                    break;
                }
            }

            if (appPool == null)
            {
                appPool = serverManager.ApplicationPools.Add(poolName);
            }

            // These settings are applied to an existing pool as well as a new one, so an existing
            // CRMNET is reset to .NET v4.0, the Integrated pipeline, the LocalSystem identity and
            // auto start.
            appPool.AutoStart = true;
            appPool.ManagedRuntimeVersion = "v4.0";
            appPool.ManagedPipelineMode = ManagedPipelineMode.Integrated;
            appPool.ProcessModel.IdentityType = ProcessModelIdentityType.LocalSystem;

            // An exception here reaches the IIS7 caller before any site or application is changed.
            serverManager.CommitChanges();
        }
        /// <summary>
        /// 判断虚拟目录是否存在
        /// </summary>
        /// <param name="site"></param>
        /// <param name="vpath"></param>
        /// <returns></returns>
        static bool IIS7_VirtualDirectoryNameIsExist(Site site, string vpath)
        {
            foreach (var app in site.Applications)
            {
                // vpath must include the leading slash, as application paths such as /crm do.
                if (app.Path.ToLower() == vpath.ToLower()) return true;
            }
            return false;
        }

        /// <summary>
        /// 判断虚拟目录(UWS)是否存在
        /// </summary>
        /// <param name="vName">虚拟目录名称</param>
        /// <returns></returns>
        static bool UWS_VirtualDirectoryNameIsExist(string vName)
        {
           
            foreach (ListenEndpoint item in Metabase.GetAllApplications(true))
            {
                // Callers pass the bare name; the slash is prefixed here before the
                // case-insensitive compare.
                if (item.VirtualDirectory.ToLower() == "/" + vName.ToLower()) return true;
            }
            return false;
        }
    }
}
