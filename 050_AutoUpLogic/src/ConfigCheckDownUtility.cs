/*
 * Finds the CRM web applications installed on IIS 6, IIS 7/8 or a UWS web server, picks one as the
 * upgrade target, and downloads a server catalog XML. It keeps only the catalog versions that may
 * upgrade that target, downloads their packages and prerequisites, and then calls
 * AppointInstallUtility.RunInstallServer. RunDownServer is the entry point, and CreateServerApps
 * fixes the order: detection, target choice, catalog filtering, clearing the download folder,
 * reading database settings, downloading. Results pass through the shared static InstallInfo
 * (LocalSites, Target, ServerApps, App, packs, DbConnection), so each later step reads what an
 * earlier one wrote. If no site is found, no upgrade is available, or a step throws, a message is
 * logged and the process ends with Environment.Exit(0).
 */
using Campari.Software;
using ZalvoLio.Frame.Common;
using ZalvoLio.Frame.Config;
using ZalvoLio.Frame.Log;
using ZalvoLio.Frame.SqlHandle;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.Web.Administration;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.DirectoryServices;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceProcess;
using System.Text;
using System.Xml;
using UWS.Configuration;

namespace AutoUpLogic
{
    public class ConfigCheckDownUtility
    {
        public static ConfigCheckDownUtility New()
        {
            // Factory used by RunDownServer; the instance starts with an empty product type and
            // zero versions.
            return new ConfigCheckDownUtility { ProductType = "", Ver = 0, PackVer = 0 };
        }
        public string ProductType { get; set; }
        public decimal Ver { get; set; }
        public decimal PackVer { get; set; }

        public List<string> packs = new List<string>();
        
        
        /*
         *  IIS探测安装
         */
        bool isCrmDir(string path)
        {
            // A directory counts as a CRM site only when both the configuration assembly in its
            // bin folder and Setup.config at its root exist. Every site scanner checks this before
            // asking DbUtility for version info.
            return File.Exists(Path.Combine(path, "bin", "ZalvoLio.Frame.Configuration.dll"))
                   &&
                   File.Exists(Path.Combine(path, "Setup.config"));
        }

        /// <summary>
        /// Maps a product type code, compared without regard to case, to the display name used in
        /// AppName. Any code not in the switch keeps the fallback label set first.
        /// </summary>
        string getproductname(string producttype)
        {
            string productname = "未知版本";
            switch (producttype.ToLower())
            {
                case "ect":
                    productname = "任我行协同CRM";
                    break;

                case "ecte":
                    productname = "任我行协同CRM精华版";
                    break;

                case "oa":
                    productname = "任我行协同OA";
                    break;

                case "pubs":
                    productname = "任我行协同CRM大众S";
                    break;

            }
            return productname;
        }

        /// <summary>
        /// Iis6安装模式查找所有CRM站点并添加到安装好的列表里
        /// </summary>
        private void FindCrmWebSiteByIIS6()
        {
            // Walks the IIS 6 metabase through ADSI. Only children whose schema class is
            // IIsWebServer are sites, and each site's Root entry holds its physical path.
            var rootDirEntry = new DirectoryEntry("IIS://localhost/w3svc");
            foreach (DirectoryEntry de in rootDirEntry.Children)
            {
                if (de.SchemaClassName.ToLower() == "iiswebserver")
                {
                    var HomeDirPath = string.Format("{0}/Root", de.Path);
                    if (DirectoryEntry.Exists(HomeDirPath))
                    {
                        var deHome = new DirectoryEntry(String.Format("{0}/Root", de.Path));
                        var websiteName = de.Properties["ServerComment"].Value;
                        var physicalPath = deHome.Properties["Path"].Value;
                        // ServerBindings comes back either as one string or as an array, so a
                        // single value is wrapped to take the first binding either way. A binding
                        // has the form IP:port:host, so element 1 is the port; for example,
                        // ":8080:" gives "8080".
                        string port = ((de.Properties["ServerBindings"].Value as object[]) ?? new object[] { de.Properties["ServerBindings"].Value })[0].ToString().Split(':')[1];
                        // Only the site root is tested here. The virtual directories below it are
                        // scanned by GetVirtualDir whether or not the root itself is a CRM
                        // directory.
                        if (isCrmDir(physicalPath.ToString()))
                        {
                            string pt;
                            decimal v, pv;
                            // When the version lookup succeeds, AppName joins the display name and
                            // version, adding "sp" and the pack version only when that is nonzero.
                            // Ver 8.5 with PackVer 2 gives the name followed by "8.5sp2"; with
                            // PackVer 0 it gives just "8.5". Port 80 is left out of WebUrl.
                            if (DbUtility.GetLocalAppInfo(physicalPath.ToString(), out pt, out v, out pv))
                            {
                                InstallInfo.LocalSites.Add(new CrmSiteInfo
                                {
                                    WebSiteName = websiteName.ToString(),
                                    PhysicalPath = physicalPath.ToString(),
                                    InstallPath = Directory.GetParent(physicalPath.ToString()).FullName,
                                    WebUrl = port == "80" ? "http://localhost" : String.Format("http://localhost:{0}", port),
                                    AppName = pv == 0 ? String.Format("{0}{1}", getproductname(pt), v) : string.Format("{0}{1}sp{2}", getproductname(pt), v, pv),
                                    ProductType = pt,
                                    Ver = v,
                                    PackVer = pv
                                });
                            }
                            else
                            {
                                // When the database cannot be read, the site is still listed so it
                                // can be chosen as target, but with a placeholder AppName and with
                                // ProductType, Ver and PackVer left unset.
                                InstallInfo.LocalSites.Add(new CrmSiteInfo
                                {
                                    WebSiteName = websiteName.ToString(),
                                    PhysicalPath = physicalPath.ToString(),
                                    InstallPath = Directory.GetParent(physicalPath.ToString()).FullName,
                                    WebUrl = port == "80" ? "http://localhost" : String.Format("http://localhost:{0}", port),
                                    AppName = "无法访问数据库，无法探知CRM版本",
                                });
                            }
                        }
                        // Virtual directories use this site's port when their URLs are built.
                        GetVirtualDir(deHome, port);
                    }
                }
            }
        }
        private void GetVirtualDir(DirectoryEntry rootpath, string port)
        {
            foreach (DirectoryEntry sdirEntry in rootpath.Children)
            {
                if (sdirEntry.SchemaClassName.ToLower() == "iiswebvirtualdir")
                {
                    var PPath = sdirEntry.Properties["Path"].Value;
                    if (isCrmDir(PPath.ToString()))
                    {
                        string pt;
                        decimal v, pv;
                        if (DbUtility.GetLocalAppInfo(PPath.ToString(), out pt, out v, out pv))
                        {
                            InstallInfo.LocalSites.Add(new CrmSiteInfo
                            {
                                WebSiteName = sdirEntry.Name.ToString(),
                                PhysicalPath = PPath.ToString(),
                                InstallPath = Directory.GetParent(PPath.ToString()).FullName,
                                WebUrl = port == "80" ? String.Format("http://localhost/{0}", sdirEntry.Name) : String.Format("http://localhost:{0}/{1}", port, sdirEntry.Name),
                                AppName = pv == 0 ? String.Format("{0}{1}", getproductname(pt), v) : string.Format("{0}{1}sp{2}", getproductname(pt), v, pv),
                                ProductType = pt,
                                Ver = v,
                                PackVer = pv
                            });
                        }
                        else
                        {
                            InstallInfo.LocalSites.Add(new CrmSiteInfo
                            {
                                WebSiteName = sdirEntry.Name.ToString(),
                                PhysicalPath = PPath.ToString(),
                                InstallPath = Directory.GetParent(PPath.ToString()).FullName,
                                WebUrl = port == "80" ? String.Format("http://localhost/{0}", sdirEntry.Name) : String.Format("http://localhost:{0}/{1}", port, sdirEntry.Name),
                                AppName = "无法访问数据库，无法探知CRM版本",
                            });
                        }
                    }
                }
            }
        }
        /// <summary>
        /// IIS7安装模式查找所有CRM站点并添加到安装好的列表里
        /// </summary>
        private void FindCrmWebSiteByIIS7()
        {
            // Uses Microsoft.Web.Administration for IIS 7 and later. Each application of each site
            // is a candidate, not only the site root.
            var iis = new ServerManager();
            foreach (var webSite in iis.Sites)
            {
                // The port defaults to 80 and is replaced by the port of the first binding whose
                // protocol is http, so a site with only https bindings keeps 80.
                int Port = 80;
                foreach (var endpoint in webSite.Bindings)
                {
                    if (endpoint.Protocol.ToLower() == "http")
                    {
                        Port = endpoint.EndPoint.Port;
                        break;
                    }
                }
                foreach (Application app in webSite.Applications)
                {
                    // The root virtual directory "/" of an application holds the application's
                    // physical path.
                    VirtualDirectory VDir = app.VirtualDirectories["/"];
                    if (isCrmDir(VDir.PhysicalPath))
                    {
                        string pt;
                        decimal v, pv;
                        if (DbUtility.GetLocalAppInfo(VDir.PhysicalPath, out pt, out v, out pv))
                        {
                            InstallInfo.LocalSites.Add(new CrmSiteInfo
                            {
                                WebSiteName = app.Path == "/" ? webSite.Name : app.Path.Replace("/", ""),
                                WebUrl = Port == 80 ? string.Format("http://localhost{0}", app.Path) : string.Format("http://localhost:{0}{1}", Port, app.Path),
                                PhysicalPath = VDir.PhysicalPath,
                                InstallPath = Directory.GetParent(VDir.PhysicalPath).FullName,
                                AppName = pv == 0 ? String.Format("{0}{1}", getproductname(pt), v) : string.Format("{0}{1}sp{2}", getproductname(pt), v, pv),
                                ProductType = pt,
                                Ver = v,
                                PackVer = pv
                            });
                        }
                        else
                        {
                            InstallInfo.LocalSites.Add(new CrmSiteInfo
                            {
                                WebSiteName = app.Path == "/" ? webSite.Name : app.Path.Replace("/", ""),
                                WebUrl = Port == 80 ? string.Format("http://localhost{0}", app.Path) : string.Format("http://localhost:{0}{1}", Port, app.Path),
                                PhysicalPath = VDir.PhysicalPath,
                                InstallPath = Directory.GetParent(VDir.PhysicalPath).FullName,
                                AppName = "无法访问数据库，无法探知CRM版本",
                            });
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Uws安装模式查找所有CRM站点并添加到安装好的列表里
        /// </summary>
        private void FindCrmWebSiteByUWS()
        {
            // Any exception ends the UWS scan silently, and the sites added before it stay in
            // LocalSites.
            try
            {
                // Asks the UWS metabase for all applications and reads each one's entry by ID. The
                // site URL is the first listener URL with its "*" host replaced by localhost.
                foreach (var listenEndpoint in Metabase.GetAllApplications(true))
                {
                    var config = Metabase.GetWebAppEntry(listenEndpoint.ID);
                    if (isCrmDir(config.PhysicalDirectory))
                    {
                        string pt;
                        decimal v, pv;
                        if (DbUtility.GetLocalAppInfo(config.PhysicalDirectory, out pt, out v, out pv))
                        {
                            InstallInfo.LocalSites.Add(new CrmSiteInfo
                            {
                                WebSiteName = config.UIApplicationName,
                                WebUrl = config.GetHttpListenerUrls().FirstOrDefault().Replace("*", "localhost"),
                                PhysicalPath = config.PhysicalDirectory,
                                InstallPath = Directory.GetParent(config.PhysicalDirectory).FullName,
                                AppName = pv == 0 ? String.Format("{0}{1}", getproductname(pt), v) : string.Format("{0}{1}sp{2}", getproductname(pt), v, pv),
                                ProductType = pt,
                                Ver = v,
                                PackVer = pv
                            });
                        }
                        else
                        {
                            InstallInfo.LocalSites.Add(new CrmSiteInfo
                            {
                                WebSiteName = config.UIApplicationName,
                                WebUrl = config.GetHttpListenerUrls().FirstOrDefault().Replace("*", "localhost"),
                                PhysicalPath = config.PhysicalDirectory,
                                InstallPath = Directory.GetParent(config.PhysicalDirectory).FullName,
                                AppName = "无法访问数据库，无法探知CRM版本",
                            });
                        }
                    }
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// 判断是否installuws
        /// </summary>
        private bool InstalledUWS()
        {
            // UWS counts as installed only when both the high-privilege and the low-privilege
            // services are registered, with service names compared without regard to case. Whether
            // they are running is not checked.
            bool hipriv = false;
            bool lopriv = false;
            foreach (ServiceController sc in ServiceController.GetServices())
            {
                if (sc.ServiceName.ToLower() == "uws hipriv services")
                {
                    hipriv = true;
                }
                else if (sc.ServiceName.ToLower() == "uws lopriv services")
                {
                    lopriv = true;
                }
            }
            if (hipriv)
                return lopriv;
            return false;
        }
        /// <summary>
        /// 端口探测回调定义
        /// </summary>
        void IISCallBack()
        {
            // Detection runs only while LocalSites is still empty, and the first web server found
            // wins: IIS 6, then IIS 7 or 8, then UWS. So at most one scanner runs.
            // InstalledWebServer is set before scanning, even if no CRM site turns up.
            if (InstallInfo.LocalSites.Count == 0)
            {
                if (Campari.Software.InternetInformationServicesDetection.IsInstalled(Campari.Software.InternetInformationServicesVersion.IIS6))
                {
                    InstallInfo.InstalledWebServer = true;
                    FindCrmWebSiteByIIS6();
                    return;
                }
                if (Campari.Software.InternetInformationServicesDetection.IsInstalled(Campari.Software.InternetInformationServicesVersion.IIS7) || Campari.Software.InternetInformationServicesDetection.IsInstalled(Campari.Software.InternetInformationServicesVersion.IIS8))
                {
                    InstallInfo.InstalledWebServer = true;
                    FindCrmWebSiteByIIS7();
                    return;
                }
                if (InstalledUWS())
                {
                    InstallInfo.InstalledWebServer = true;
                    FindCrmWebSiteByUWS();
                }
            }
        }
        /*
         * 检查下载服务器包配置文件及包
         */

        #region
        /// <summary>
        /// 下载服务器包配置文件及包
        /// </summary>
        public static void RunDownServer()
        {
            //升级更新
            InstallInfo.isUpgrade = true;
            // isUpgrade must already be true when CreateServerApps runs, because DownServiceConfig
            // adds catalog versions only in upgrade mode.
            New().CreateServerApps();
        }
        /// <summary>
        /// Lock object held by CreateServerApps around its detection, filtering and download
        /// sequence.
        /// </summary>
        private object obj = new object();
        private void CreateServerApps()
        {
            try
            {
                lock (obj)
                {
                    //获取IIS站点信息
                    IISCallBack();
                    // With no CRM site found the process ends here, so the later steps can rely on
                    // LocalSites holding at least one entry for GetOnlyApp to pick from.
                    if (InstallInfo.LocalSites.Count == 0)
                    {
                        CrmLogger.Write("本机没有发现安装的任我行CRM产品。");
                        Environment.Exit(0);
                    }
                    else
                    {
                        string appVer;
                        // GetOnlyApp must run before DownServiceConfig because it sets
                        // InstallInfo.Target, which the catalog filter compares against.
                        GetOnlyApp(out appVer);
                        //下载配置文件
                        DownServiceConfig();

                        // A version other than "0" read from the local config file pins the
                        // upgrade to the first catalog entry whose Ver equals it; for example,
                        // "9.0" keeps at most one 9.0 entry. If none matches, the list becomes
                        // empty and the check below ends the process.
                        if (appVer != "0")
                        {
                            InstallInfo.ServerApps = InstallInfo.ServerApps.Where(w => w.Ver == Convert.ToDecimal(appVer)).Take(1).ToList();
                        }

                        //按版本降序排序
                        InstallInfo.ServerApps = InstallInfo.ServerApps.OrderByDescending(c => c.Ver).ToList();
                        //没有要升级的程序
                        if (InstallInfo.ServerApps.Count == 0)
                        {
                            // Reached when no catalog version passes the filter for the target, or
                            // when the pinned version is not among them.
                            CrmLogger.Write("当前版本是最新版本，无需升级！");
                            Environment.Exit(0);
                        }
                        else
                        {
                            /*
                            *  删除新版本程序升级包下载目录所有文件
                           */
                            try
                            {
                                // The read-only flag is cleared from applst.xml first so that it
                                // does not block the recursive delete of the download folder. If
                                // either call throws, the fallback resets the file's attributes to
                                // Normal and the delete is not retried.
                                File.SetAttributes(PackDownloader.DownloadSaveDir + "\\applst.xml", File.GetAttributes(PackDownloader.DownloadSaveDir + "\\applst.xml") & ~FileAttributes.ReadOnly);
                                if (Directory.Exists(PackDownloader.DownloadSaveDir))
                                    Directory.Delete(PackDownloader.DownloadSaveDir, true);
                            }
                            catch
                            {
                                File.SetAttributes(PackDownloader.DownloadSaveDir + "\\applst.xml", FileAttributes.Normal);
                            }
                            //获取数据库连接
                            dbCon();
                            //下载程序包
                            DownCRMAll();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from the steps above is logged with its message and ends the
                // process, so the installer call below runs only after those steps finish without
                // throwing.
                CrmLogger.Write("程序包检查异常" + ex.Message);
                Environment.Exit(0);
            }
            //升级服务器
            AppointInstallUtility.RunInstallServer();
        }
        /// <summary>
           /// 获取数据库连接
           /// </summary>
        private void dbCon()
        {
            // Reads the connection string kept under the target site's physical path, so
            // InstallInfo.Target must already be set. The builder splits it into server, database,
            // user and password for InstallInfo.DbConnection.
            var connectionString = DbUtility.GetDbConnectionString(InstallInfo.Target.PhysicalPath);
            var config = new SqlConnectionStringBuilder(connectionString);
            InstallInfo.DbConnection.Server = config.DataSource;
            InstallInfo.DbConnection.DatabaseName = config.InitialCatalog;
            InstallInfo.DbConnection.UserName = config.UserID;
            InstallInfo.DbConnection.pwd = config.Password;

        }
        /// <summary>
        /// Reads the optional config file next to the running assembly. CR LF pairs become spaces
        /// and the text is split on spaces. The segment after the first "=" of the first token is
        /// the version to pin, and that of the second token is the site name. For a file with lines
        /// "a=9.0" and "b=CRM", appVer is "9.0" and webName "CRM". Without the file, appVer stays
        /// "0" and webName stays empty.
        /// </summary>
        private static void GetOnlyApp(out string appVer)
        {
            appVer = "0";
            var file = Path.Combine(Assembly.GetExecutingAssembly().Location.Substring(0, Assembly.GetExecutingAssembly().Location.LastIndexOf("\\")), "升级版本配置.txt");
            var ver = "0";
            string webName = "";
            if (File.Exists(file))
            {
                using (var fr = new FileStream(file, FileMode.Open))
                {
                    int length = (int)fr.Length;
                    byte[] buffer = new byte[length];
                    fr.Read(buffer, 0, buffer.Length);
                    string txtData = Encoding.UTF8.GetString(buffer);
                    txtData = txtData.Replace("\r\n", " ");
                    string[] arrData = null;
                    if (txtData.IndexOf("") != -1)
                    {
                        arrData = txtData.Split(' ');
                        //数组0位数据
                        if (arrData[0].IndexOf("=") != -1)
                        {
                            ver = arrData[0].Split('=')[1];
                            appVer = ver;
                        }
                        //数组1位数据
                        if (arrData.Length > 1 && arrData[1].IndexOf("=") != -1)
                        {
                            webName = arrData[1].Split('=')[1];
                        }
                        //最后一行数据不需要截取
                    }
                }
            }

            //如果站点为空，那么就使用列表中的第一个
            if (webName == "默认")
            {
                // The reserved site name tested above selects the first entry of LocalSites. So
                // does any name that matches no scanned site, including the empty default.
                InstallInfo.Target = InstallInfo.LocalSites.Take(1).Single();
            }
            else
            {
                // Names are matched exactly and case-sensitively. Contains guarantees a match, so
                // the Count check below always passes and the first site with that name becomes
                // the target.
                if (InstallInfo.LocalSites.Select(s => s.WebSiteName).Contains(webName))
                {
                    var crmSites = InstallInfo.LocalSites.Where(w => w.WebSiteName == webName);
                    if (crmSites.Count() > 0)
                        InstallInfo.Target = crmSites.Take(1).Single();
                }
                else
                    InstallInfo.Target = InstallInfo.LocalSites.Take(1).Single();
            }
        }
        /// <summary>
        /// 下载服务器包配置文件及包
        /// </summary>
        private void DownServiceConfig()
        {
            // ServerApps is rebuilt from scratch on each call.
            InstallInfo.ServerApps.Clear();
            // Each child of the catalog root is a product type, named by its element name. Each
            // child of that is one offered version, with attributes ver, PackVer, LevelupNeedVer,
            // NeedSQLVer and NeedLevelUpDog, an apppath element and an optional drivepath element.
            DownloadResult result = PackDownloader.DownloadAppXML();
            var xmlDoc = new XmlDocument();
            xmlDoc.Load(result.LocalFile);
            foreach (XmlNode node in xmlDoc.DocumentElement.ChildNodes)
            {
                foreach (XmlNode verNode in node.ChildNodes)
                {
                    if (InstallInfo.isUpgrade)
                    {
                        //本地存在的程序类型
                        var arr = string.Join(",", new[] { InstallInfo.Target }.Select(c => c.ProductType)).ToLower().Split(',');
                        //本地数据库程序表版本
                        var localVers = new[] { InstallInfo.Target }.Select(c => c.Ver);
                        var localPackVers = new[] { InstallInfo.Target }.Select(c => c.PackVer);
                        // Only product nodes whose element name equals the target's product type,
                        // ignoring case, are considered. The sequences built above hold just the
                        // single target, so every count below is 0 or 1.
                        if (arr.Contains(node.Name.ToLower()))
                        {
                            decimal packver;
                            // A missing or unparsable PackVer is treated as 0.
                            if (verNode.Attributes["PackVer"] == null)
                                packver = 0;
                            else if (!decimal.TryParse(verNode.Attributes["PackVer"].Value, out packver))
                            {
                                packver = 0;
                            }
                            //判断是否开启补丁包
                            int newerVerCount = localVers.Where(w => IsGreater(Convert.ToDecimal(verNode.Attributes["ver"].Value), w)).Count();
                            int sameVerCount = localVers.Where(w => IsEqual(Convert.ToDecimal(verNode.Attributes["ver"].Value), w)).Count();
                            //packver较大的包

                            int newerPackCount = localPackVers.Where(w => IsGreater(packver, w)).Count();
                            //packver相等的包
                            int samePackCount = localPackVers.Where(w => IsEqual(packver, w)).Count();
                            //升级组合
                            //验证低级版本 LevelupNeedVer=0表示可以直接升级
                            int aboveNeedVerCount = localVers.Where(w => IsGreater(w, Convert.ToDecimal(verNode.Attributes["LevelupNeedVer"] == null ? "0" : verNode.Attributes["LevelupNeedVer"].Value))).Count();
                            int atNeedVerCount = localVers.Where(w => IsEqual(w, Convert.ToDecimal(verNode.Attributes["LevelupNeedVer"] == null ? "0" : verNode.Attributes["LevelupNeedVer"].Value))).Count();
                            // A version is offered when it is newer than the target and the
                            // target's version is at least LevelupNeedVer (missing means 0). It is
                            // also offered when it has the same version and a PackVer at least the
                            // target's, so an equal pack also qualifies. Example with target 8.0
                            // pack 1: ver 8.0 PackVer 2 qualifies, ver 9.0 with LevelupNeedVer 8.5
                            // does not, and ver 9.0 with LevelupNeedVer 8.0 does.
                            if ((newerVerCount > 0 && (aboveNeedVerCount > 0 || atNeedVerCount > 0)) || (sameVerCount > 0 && (newerPackCount > 0 || samePackCount > 0)))
                            {
                                var version = new CrmAppInfo
                                {
                                    Type = node.Name,
                                    Name = node.Attributes["Name"].Value,
                                    Ver = Convert.ToDecimal(verNode.Attributes["ver"].Value),
                                    NeedSQLVer = Convert.ToInt32(verNode.Attributes["NeedSQLVer"].Value),
                                    LevelupNeedVer = Convert.ToDecimal(verNode.Attributes["LevelupNeedVer"] == null ? "0" : verNode.Attributes["LevelupNeedVer"].Value),
                                    NeedLevelUpDog = Convert.ToBoolean(verNode.Attributes["NeedLevelUpDog"].Value),
                                    AutoInstallIIS = Convert.ToBoolean(node.Attributes["AutoInstallIIS"].Value),
                                    AutoInstallDbServer = Convert.ToBoolean(node.Attributes["AutoInstallDbServer"].Value),
                                    PackageUrl = verNode.SelectSingleNode("apppath").InnerText,
                                    PackVer = packver
                                };
                                // DriveUrl is set only when drivepath exists and is not blank;
                                // DownApp relies on this to skip the driver download.
                                var drivenode = verNode.SelectSingleNode("drivepath");
                                if (drivenode != null && !string.IsNullOrWhiteSpace(drivenode.InnerText))
                                    version.DriveUrl = drivenode.InnerText;
                                InstallInfo.ServerApps.Add(version);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Comparison helpers for the catalog filter; IsGreater(a, b) is true when a exceeds b.
        /// </summary>
        private bool IsGreater(decimal val1, decimal val2)
        {        
            return val1 > val2;
        }
        private bool IsEqual(decimal val1, decimal val2)
        {
            return val1 == val2;
        }
        /// <summary>
        /// 下载基础sqlserver
        /// </summary>
        private void DownBaseSqlServer()
        {
            try
            {
                // The x64 or x86 folder is chosen from the OS bitness, so a 64-bit OS gives
                // ".../x64/sqlncli_x64.msi". The MSXML installer is always the x86 one.
                string sqlClrType = Environment.Is64BitOperatingSystem ? "64" : "86";
                string msxml = "dbserver/SQL2008R2FunctionPack/msxml6_x86.msi";
                string sqlncli = string.Format("dbserver/SQL2008R2FunctionPack/x{0}/sqlncli_x{0}.msi", sqlClrType);
                string SQLSysClrTypes = string.Format("dbserver/SQL2008R2FunctionPack/x{0}/SQLSysClrTypes_x{0}.msi", sqlClrType);
                string SharedManagementObjects = string.Format("dbserver/SQL2008R2FunctionPack/x{0}/SharedManagementObjects_x{0}.msi", sqlClrType);
                // The four SQL Server 2008 R2 prerequisite installers are downloaded only when SMO
                // is not already present. The component packages are downloaded in either case.
                if (!SQL2008R2FuncUtility.SMOInstalled())
                {
                    PackDownloader.DownloadAppPack(msxml, null);
                    PackDownloader.DownloadAppPack(sqlncli, null);
                    PackDownloader.DownloadAppPack(SQLSysClrTypes, null);
                    PackDownloader.DownloadAppPack(SharedManagementObjects, null);
                }
                //下载组件包
                DownApp();
            }
            catch (Exception ex)
            {
                // Any failure here, including the ones DownApp rethrows, is logged and ends the
                // process before the installer step.
                CrmLogger.Write("程序包下载异常" + ex.Message);
                Environment.Exit(0);
            }
        }
        /// <summary>
        /// 下载组件包
        /// </summary>
        private void DownApp()
        {
            try
            {
                /*
                 * 清空
                 */
                InstallInfo.packs.Clear();
                // Apps are processed in the descending order set earlier. InstallInfo.App is
                // shared state that DownCompleted reads to decide the driver step, so it must be
                // set before each download.
                foreach (var app in InstallInfo.ServerApps)
                {
                    //获取当前应用
                    InstallInfo.App = app;
                    // The driver is fetched only for versions that need it and have a drive URL.
                    // Its local path goes into InstallInfo.DriveFile for DownCompleted.
                    if (InstallInfo.App.NeedLevelUpDog && !string.IsNullOrWhiteSpace(InstallInfo.App.DriveUrl))
                    {
                        InstallInfo.DriveFile = PackDownloader.DownloadAppPack(InstallInfo.App.DriveUrl, null).LocalFile;
                    }
                    DownloadResult result = PackDownloader.DownloadAppPack(InstallInfo.App.PackageUrl, null);
                    DownCompleted(result);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Records each downloaded package path in InstallInfo.PackZipFile and appends it to
        /// InstallInfo.packs, so after the loop packs holds every package in download order.
        /// </summary>
        private void DownCompleted(DownloadResult result)
        {
            InstallInfo.PackZipFile = result.LocalFile;
            InstallInfo.packs.Add(InstallInfo.PackZipFile);
            // If installing the SQL function pack reports failure, the driver step is skipped,
            // though the package path has already been recorded.
            if (!SQL2008R2FuncUtility.InstallFuncPack())
                return;
            // Runs the downloaded driver installer and waits for it. It then silently registers
            // the two components from the Windows System32 folder with regsvr32, each only if its
            // file exists.
            if (InstallInfo.App.NeedLevelUpDog && !string.IsNullOrWhiteSpace(InstallInfo.DriveFile))
            {
                ProcessUtility.WaitRun(InstallInfo.DriveFile, string.Empty);
                var tempFilename = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "System32", "UMHControl.ocx");
                if (File.Exists(tempFilename))
                {
                    ProcessUtility.WaitRun("Regsvr32.exe", "/s " + tempFilename);
                }
                tempFilename = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "System32", "hasp_com_windows.dll");
                if (File.Exists(tempFilename))
                {
                    ProcessUtility.WaitRun("Regsvr32.exe", "/s " + tempFilename);
                }
            }
        }
        /// <summary>
        /// 下载数据包
        /// </summary>
        public void DownCRMAll()
        {
            // Public entry to the download phase; the work is done in DownBaseSqlServer and
            // DownApp.
            DownBaseSqlServer();
        }
        #endregion
    }
}
