/*
 * Creates a web application for an install on whichever web server is present. IIS 6 is handled
 * through the site manager wrapper, IIS 7/7.5 through Microsoft.Web.Administration, and anything
 * else through the UWS configuration metabase. Each path makes the name unique by appending 1, 2,
 * … to vName until no existing application matches, and points the application at physicalPath. It
 * returns a CrmSiteInfo holding the final name, the path and a URL built from the host and port.
 * The IIS 7 path first creates or updates the CRMNET application pool and commits that before
 * adding the application.
 */
using System;
using System.Collections.Generic;
using ZalvoLio.IISComponent;
using System.IO;
namespace ZalvoLio.Tool.IntallLogic
{
    /// <summary>
    /// 封装对IIS操作的函数
    /// 这里对IIS的函数封装区分 IIS6 和IIS7
    /// </summary>
    public static class IISUtility
    {
        /// <summary>
        /// Targets the first site in the manager's list. If the server has no sites, a site is
        /// created from a default WebSiteInfo and port 80 is assumed.
        /// </summary>
        static CrmSiteInfo CreateIIS6VirtualDirectory(string vName,string physicalPath)
        {            
            // These defaults only survive if a branch below leaves them unset: siteID is replaced
            // in both branches, and ip stays localhost unless the first site reports a host IP.
            int siteID = 1;//站点ID
            int siteport = -1;//站点端口
            string ip = "localhost";//站点IP
            //返回
            CrmSiteInfo csi = new CrmSiteInfo();
            csi.WebSiteName = vName;
            csi.PhysicalPath = physicalPath;


            string apppool = "CRMNET";

            //操作ZalvoLio.IISComponent包 . 操作和创建 和查询IIS中的WEB站点的类 . (
            //它是我们封装的)
            WebSiteManager manager = new WebSiteManager();

            //获取服务器上所有的WEB站点
            List<WebSiteInfo> websiteList = manager.GetSiteList();

            if (manager.GetSiteList().Count == 0)//如果没有列表
            {
                siteID = manager.Create(new WebSiteInfo());
                siteport = 80;
            }
            else
            {
                if (!string.IsNullOrWhiteSpace(websiteList[0].HostIp))
                    ip = websiteList[0].HostIp;
                siteID = websiteList[0].ID;
                siteport = websiteList[0].HostPort;
            }

            //判断虚拟目录名是否存在
            int iNameIndex = 1;
            // Suffixes are always built from the original vName, so they do not pile up. With
            // "crm" and "crm1" taken, the loop tries crm1, then crm2, and stops at "crm2".
            while (manager.VirtualDirectoryNameIsExist(siteID, csi.WebSiteName))
            {
                //如果同名应用程序存在 , 在名称后面加数字编号 
                csi.WebSiteName = string.Format("{0}{1}", vName, iNameIndex);
                iNameIndex++;
            }

            //虚拟目录类(里面对虚拟目录的名称 , 虚拟目录的物理位置 , 虚拟目录的访问权限 , 虚拟目录的内容管理权限都做了设置)
            WebVirtualDirectoryInfo virtualInfo = new WebVirtualDirectoryInfo()
            {
                ID = siteID,
                Name = csi.WebSiteName,
                RootPath = physicalPath,
                AppPoolName = apppool,
                DotNetVersion = DotNetVersion.V4,
                IsAutoCreateAppPool = true
            };
            //虚拟目录的映射类型(没有研究)
            string isapipath = Path.Combine(Environment.GetFolderPath(System.Environment.SpecialFolder.Windows), @"microsoft.net\framework\v4.0.30319\aspnet_isapi.dll");
            // The virtual directory must exist before the wildcard mapping below, because the
            // mapping addresses it by site id and name.
            manager.Create(virtualInfo);

            // The wildcard map sends every request for this directory through the .NET 4 ISAPI
            // dll.
            manager.AddWildcardMapFilter(siteID, csi.WebSiteName, isapipath, false);

            string serviceExtName = "ASP.NET v4.0.30319";
            WebServiceExtManager webServiceExtManager = new WebServiceExtManager();
            // If the ISAPI dll is already registered as a web service extension it is enabled;
            // otherwise it is added, so the mapping above can actually run.
            if (webServiceExtManager.IsExist(isapipath))
                webServiceExtManager.Enable(serviceExtName);
            else
                webServiceExtManager.Add(serviceExtName, serviceExtName, isapipath, false, true);
            //创建完 以后  将这个web站点的GZip压缩属性设置可用
            new GZipManager().Enable(new GZipConfigInfo());              
            csi.WebUrl = string.Format("http://{0}{1}/{2}",ip,(siteport==-1||siteport==80?"":":" + siteport ),csi.WebSiteName);            
            return csi;
        }
        static CrmSiteInfo CreateIIS7VirtualDirectory(string vName, string physicalPath)
        {           
            int siteport = -1;//站点端口
            string ip = "localhost";//站点IP
            //返回
            CrmSiteInfo csi = new CrmSiteInfo();
            csi.WebSiteName = vName;
            csi.PhysicalPath = physicalPath;


            string apppool = "CRMNET";

            //操纵站点的 句柄
            Microsoft.Web.Administration.ServerManager svrmgr = new Microsoft.Web.Administration.ServerManager();             

            // The pool is configured and committed through its own ServerManager before this one
            // adds the application, so the pool the new application is assigned to already exists.
            IIS7_CreateAppPool(apppool);

            //获取服务器上所有的WEB站点
            Microsoft.Web.Administration.SiteCollection sites = svrmgr.Sites;

            Microsoft.Web.Administration.Site site = null;

            if (sites.Count == 0)//如果没有列表
            {
                // With no sites, "Default Web Site" is created on *:80 under inetpub\wwwroot on
                // the Windows drive. A Windows folder of "C:\Windows" splits on ':' to "C", which
                // gives "C:\inetpub\wwwroot".
                site = sites.Add("Default Web Site", "http", "*:80:",
                    Path.Combine(Environment.GetFolderPath(System.Environment.SpecialFolder.Windows).Split(new char[] { ':' })[0] + ":\\", "inetpub\\wwwroot"));
                siteport=80;
            }
            else
            {
                site = sites[0];
                // Only the first http binding is used. A "*" or blank host keeps localhost, and
                // with no http binding siteport stays -1, so the URL has no port.
                foreach (Microsoft.Web.Administration.Binding b in site.Bindings)
                {
                    if (b.Protocol.ToLower() == "http")
                    {
                        if (b.Host != "*" && !string.IsNullOrWhiteSpace(b.Host))
                            ip = b.Host;
                        siteport = b.EndPoint.Port;
                        break;
                    }                    
                }                
            }

            //判断虚拟目录名是否存在
            int iNameIndex = 1;

            // IIS application paths begin with '/', so the candidate name is compared in that
            // form.
            string vpath = "/" + csi.WebSiteName;
            while (IIS7_VirtualDirectoryNameIsExist(site, vpath))
            {
                //如果同名应用程序存在 , 在名称后面加数字编号 
                csi.WebSiteName = string.Format("{0}{1}", vName, iNameIndex);
                vpath = string.Format("/{0}", csi.WebSiteName);
                iNameIndex++;
            }

            //创建虚拟目录
            Microsoft.Web.Administration.Application cur_application = site.Applications.Add(vpath, physicalPath);

            Microsoft.Web.Administration.VirtualDirectory cur_virtualDirs = cur_application.VirtualDirectories["/"];

            cur_application.ApplicationPoolName = apppool;  //在该虚拟目录下设置一个应用程序池          
            cur_application.EnabledProtocols = "http";//启用协议

            // None of the application changes take effect until this commit; the pool settings
            // were already committed separately.
            svrmgr.CommitChanges();//提交更改
  
            csi.WebUrl = string.Format("http://{0}{1}/{2}", ip, (siteport == -1 || siteport == 80 ? "" : ":" + siteport), csi.WebSiteName);
            return csi;
        }
        static CrmSiteInfo CreateUWSVirtualDirectory(string vName, string physicalPath)
        {            
            //返回
            CrmSiteInfo csi = new CrmSiteInfo();
            csi.WebSiteName = vName;
            csi.PhysicalPath = physicalPath;
            //判断虚拟目录名是否存在
            int iNameIndex = 1;
            while (UWS_VirtualDirectoryNameIsExist(csi.WebSiteName))
            {
                //如果同名应用程序存在 , 在名称后面加数字编号 
                csi.WebSiteName = string.Format("{0}{1}", vName, iNameIndex);
                iNameIndex++;
            }
            // A fresh Guid keys a new application entry, so each call registers a separate
            // application instead of editing an existing one.
            UWS.Configuration.WebAppConfigEntry appEntry = UWS.Configuration.Metabase.GetWebAppEntry(Guid.NewGuid());                 
            appEntry.AppType = UWS.Configuration.ApplicationType.ASPNET_Application;
            appEntry.DefaultDocument = "index.html";            
            //应用程序路径
            appEntry.PhysicalDirectory = physicalPath;

            //虚拟路径 
            appEntry.ApplicationName = csi.WebSiteName;
            // The virtual directory is set to the unique name, so the collision check in
            // UWS_VirtualDirectoryNameIsExist sees it on later calls.
            appEntry.VirtualDirectory = appEntry.ApplicationName;

            appEntry.AuthenicationMode = System.Net.AuthenticationSchemes.Anonymous;           
            //压缩
            appEntry.CompressResponseIfPossible = true;
            appEntry.BypassAppServerForStaticContent = true;
            //两处进行注册
            UWS.Configuration.Metabase.RegisterApplication(UWS.Configuration.RuntimeVersion.NET_4, true, true, 0, appEntry);
            // The URL is the first listen address with its '*' host replaced by localhost,
            // followed by the application name with no separator added.
            csi.WebUrl = appEntry.ListenAddresses[0].RawAddress.Replace("*", "localhost") + appEntry.ApplicationName;
            return csi;
        }

        /// <summary>
        /// 在当前服务器上创建IIS虚拟目录 .
        /// 并且为当前虚拟目录创建 ASP应用程序池 
        /// </summary>
        /// <param name="vName">虚拟目录名</param>
        /// <param name="physicalPath">CRM程序的物理路径 (如 c:\inetpub\wwwroot\crm\)</param>
        /// <returns>创建后的站点信息</returns>
        public static CrmSiteInfo CreateVirtualDirectory(string vName,string physicalPath)
        {
           
            //判断当前IIS版本 为6 返回  
            if (Campari.Software.InternetInformationServicesDetection.IsInstalled(Campari.Software.InternetInformationServicesVersion.Iis6))
                return CreateIIS6VirtualDirectory(vName, physicalPath);
            //判断当前IIS版本 为 7或7.5  返回 
            else if (Campari.Software.InternetInformationServicesDetection.IsInstalled(Campari.Software.InternetInformationServicesVersion.Iis7) ||
                Campari.Software.InternetInformationServicesDetection.IsInstalled(Campari.Software.InternetInformationServicesVersion.Iis75))
                return CreateIIS7VirtualDirectory(vName, physicalPath);
            else
                return CreateUWSVirtualDirectory(vName, physicalPath);
        }
        /// <summary>
        /// Matches application paths ignoring case; a null collection counts as no match.
        /// </summary>
        static bool IIS7_AppPathIsExist(string name, Microsoft.Web.Administration.ApplicationCollection collection)
        {
            if (collection == null)
                return false;
            foreach (Microsoft.Web.Administration.Application app in collection)
            {
                if (app.Path.ToLower() == name.ToLower())
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Finds the pool by a case-insensitive name or adds it. It then always overwrites
        /// auto-start, the v4.0 runtime, the integrated pipeline and the LocalSystem identity, so
        /// an existing pool of that name is reconfigured too.
        /// </summary>
        static void IIS7_CreateAppPool(string poolName)
        {
            //操纵站点的 句柄
            Microsoft.Web.Administration.ServerManager svrmgr = new Microsoft.Web.Administration.ServerManager();

            Microsoft.Web.Administration.ApplicationPool apppool = null;

            //获取应用程序池
            foreach (Microsoft.Web.Administration.ApplicationPool pool in svrmgr.ApplicationPools)
            {
                //判断款是否已经存在
                if (pool.Name.ToLower() == poolName.ToLower())
                {
                    apppool = pool;
                    break;
                }

            }
            if (apppool == null)
            {
                apppool = svrmgr.ApplicationPools.Add(poolName);
            }
            //启动模式
            apppool.AutoStart = true;
            //安装v4.0
            apppool.ManagedRuntimeVersion = "v4.0";
            //集成模式
            apppool.ManagedPipelineMode = Microsoft.Web.Administration.ManagedPipelineMode.Integrated;
            //应用程序池标识(只有iis7一下需要 , iis7.5及以上 对CRM不需要管控)
            apppool.ProcessModel.IdentityType = Microsoft.Web.Administration.ProcessModelIdentityType.LocalSystem;

            svrmgr.CommitChanges();//提交更改
        }
        /// <summary>
        /// The comparison ignores case, so "/CRM" counts as taken when "/crm" is requested.
        /// </summary>
        static bool IIS7_VirtualDirectoryNameIsExist(Microsoft.Web.Administration.Site site, string vpath)
        {
            foreach (Microsoft.Web.Administration.Application directory in site.Applications)
            {
                if (directory.Path.ToLower() == vpath.ToLower())
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Each registered application's VirtualDirectory is compared, ignoring case, with '/' plus
        /// the name; e.g. "crm" matches "/CRM".
        /// </summary>
        static bool UWS_VirtualDirectoryNameIsExist(string vName)
        {
            foreach (UWS.Configuration.ListenEndpoint endP in UWS.Configuration.Metabase.GetAllApplications(true))
            {
                if (endP.VirtualDirectory.ToLower() == "/" + vName.ToLower())
                    return true;
            }
            return false;
        }
    }
}
