/*
 * Builds URLs and HTML tags for static CSS, JavaScript and image files by resolving "~/", the
 * "{theme}" placeholder and the configured static resource server, and appends file write times as
 * cache-busting versions. Views call IncludeUIModule or IncludeUIModuleGroup, which gather a base
 * file set plus per-module lists from appSettings. They then emit either one tag per file or, when
 * CacheSetting.config enables merging, one Res.aspx tag per kind whose key is the compressed,
 * encoded file list. Tags accumulate in StringBuilders kept in the controller's ViewData, and
 * OutputStyleRef and OutputScriptRef read and clear them afterwards.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Text;
using System.Web.Caching;
using System.Web;
using System.Threading;
using System.Xml;
using System.Collections.Generic;
using System.Linq;
using System.Configuration;
using ZalvoLio.Common.Util;
using System.Globalization;
using System.Collections.Concurrent;
using System.Web.Mvc;

namespace ZalvoLio.Common.Web
{
    public static class ResourceRef
    {
        /// <summary>
        /// Memoizes configuration-derived values under fixed keys. Entries are never removed, so
        /// each value stays as first computed for the life of this type.
        /// </summary>
        private static ConcurrentDictionary<string, string> SystemWebParam = new ConcurrentDictionary<string, string>();

        private static object _lock = new object();
        /// <summary>
        /// ViewData keys under which style and script tag text builds up between the Include calls
        /// and the Output calls.
        /// </summary>
        private static string _Script = "_CommonScript";
        private static string _Style = "_CommonStyle";
        private static string _url = null;

        private static Cache _staticCache = null;

        static ResourceRef()
        {
            _staticCache = HttpRuntime.Cache;
        }

        /// <summary>
        /// Application path with a trailing slash, taken from the first request that reads it and
        /// reused afterwards; "/crm" becomes "/crm/", and "/" stays "/". The lock only serializes
        /// concurrent first reads, which each recompute and store the same value.
        /// </summary>
        public static string RootUrl
        {
            get
            {
                if (!string.IsNullOrEmpty(_url)) { return _url; }

                lock (_lock)
                {
                    var appPath = HttpContext.Current.Request.ApplicationPath;
                    if (!appPath.EndsWith("/")) appPath += "/";
                    Interlocked.Exchange(ref _url, appPath);
                }

                return _url;
            }
        }

        public static string FullUrl(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return string.Empty;
            }

            string appPath = GetWebAbsPath();
            if (!appPath.EndsWith("/")) appPath += "/";

            return url.Replace("~/", appPath).ToLower();
        }

        #region 支持mini项目框架的静态资源文件引用方式
        /// <summary>
        /// Fills {theme} and then roots "~/" at RootUrl. With theme "default" and root "/app/",
        /// "~/Resources/css/{theme}/a.css" becomes "/app/Resources/css/default/a.css".
        /// </summary>
        private static string  BuildPath(string vpath)
        {
            vpath = vpath.Replace("{theme}", GetSystemCurrrentTheme());

            if (!string.IsNullOrWhiteSpace(vpath))
            {
                return vpath.Replace("~/", RootUrl);
            }
            else
            {
                return vpath;
            }
        }

        /// <summary>
        /// 带缓存版本的url路径
        /// </summary>
        /// <param name="vpath">相对网站根目录的地址</param>
        /// <param name="includeVer">是否附加版本号</param>
        /// <returns></returns>
        public static string BuildStaticPath(string vpath, bool includeVer = true)
        {
            // Blank input comes back as given. Absolute http or https URLs return trimmed but
            // without rooting or a version; the scheme test is case-sensitive.
            if (string.IsNullOrWhiteSpace(vpath))
            {
                return vpath;
            }
            vpath = vpath.Trim();

            //是否绝对路径
            if (vpath.StartsWith("http://", false, System.Globalization.CultureInfo.CurrentCulture) ||
                vpath.StartsWith("https://", false, System.Globalization.CultureInfo.CurrentCulture))
            {
                return vpath;
            }

            string physicalpath = HttpContext.Current.Server.MapPath(vpath);

            if (File.Exists(physicalpath))
            {
                // The current time is the fallback version when the cache lookup or file read
                // throws.
                object lastDate = DateTime.Now;
                try
                {
                    // Write times are cached per virtual path with a CacheDependency on the file,
                    // so editing the file evicts the entry and the next call picks up a new ?v=
                    // value.
                    lastDate = _staticCache[vpath];
                    if (lastDate == null)
                    {
                        lastDate = File.GetLastWriteTime(physicalpath);
                        _staticCache.Add(vpath, lastDate, new CacheDependency(physicalpath), Cache.NoAbsoluteExpiration, Cache.NoSlidingExpiration, CacheItemPriority.Normal, null);
                    }

                    if (!includeVer)
                        return BuildPath(vpath);
                    else
                        return string.Format("{0}?v={1}", BuildPath(vpath), ((DateTime)lastDate).ToFileTime());
                }
                catch (System.Exception)
                {
                    // Any failure above still yields a URL, using whatever lastDate holds, which
                    // is the time captured before the try if nothing was read.
                    if (!includeVer)
                        return BuildPath(vpath);
                    else
                        return string.Format("{0}?v={1}", BuildPath(vpath), ((DateTime)lastDate).ToFileTime());
                }
            }
            else
            {
                // A path with no file on disk still gets a version, but it is the current time, so
                // the URL differs from one call to the next.
                if (!includeVer)
                    return BuildPath(vpath);
                else
                    return string.Format("{0}?v={1}", BuildPath(vpath), DateTime.Now.ToFileTime());
            }
        }

        /// <summary>
        /// 读取虚拟主机的绝对路径
        /// </summary>
        /// <returns></returns>
        private static string ForGetVirualPath()
        {
            // When RouterMapToVirtualModel is "true" in any letter case, the site is treated as
            // rooted at "/" whatever the real application path is. Otherwise the application path
            // gets a trailing slash.
            string appPath;

            if (ConfigurationManager.AppSettings["RouterMapToVirtualModel"].ToLower() == "true")
            {
                appPath = "/";
            }
            else
            {
                appPath = HttpContext.Current.Request.ApplicationPath;//当前程序的虚拟目录
            }

            if (appPath != "/" && (!appPath.EndsWith("/")))
            {
                appPath += "/";
            }

            return appPath;
        }

        /// <summary>
        /// 读取虚拟目录的绝对路径
        /// </summary>
        /// <returns></returns>
        public static string GetWebAbsPath()
        {
            string appPath = HttpContext.Current.Request.ApplicationPath.ToLower();     //当前程序的虚拟目录
            string url = HttpContext.Current.Request.Url.AbsoluteUri.ToLower();
            string pathQuery = HttpContext.Current.Request.Url.PathAndQuery.ToLower();

            if (appPath == "/" || ConfigurationManager.AppSettings["RouterMapToVirtualModel"].ToLower() == "true")
                url = url.EndsWith(pathQuery) ? url.Substring(0, url.Length - pathQuery.Length) : url.Replace(pathQuery, "");
            else
                url = url.Replace(pathQuery.Replace(appPath, ""), "");

            if (!url.EndsWith("/")) url += "/";
            return url;
        }

        /// <summary>
        /// 读取主机的绝对路径（主机名，非80端口时带端口号）
        /// eg:主要是为了支持http的跨域邮箱图片抓取
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public static string GetDomain(string url)
        {
            Uri uri = new Uri(url); 

            return uri.Host + (uri.Port == 80 ? string.Empty : ":" + uri.Port);
        }

        /// <summary>
        /// 读取静态资源的虚拟服务器路径
        /// </summary>
        /// <returns></returns>
        public static string GetVirualPath()
        {
            // Checks and then adds. Threads racing on first use may each compute the path, but
            // TryAdd keeps only the first value, and later calls read that stored value.
            if (!SystemWebParam.ContainsKey("CRM_VirualPath"))
            {
                var virtualPath = ForGetVirualPath();
                SystemWebParam.TryAdd("CRM_VirualPath", virtualPath);
                return virtualPath;
            }
            else
            {
                return SystemWebParam["CRM_VirualPath"];
            }
        }

        /// <summary>
        /// 读取当前系统的静资源皮肤
        /// </summary>
        /// <returns></returns>
        public static string GetSystemCurrrentTheme()
        {
            // A missing or blank SystemUITheme falls back to "default". That value fills {theme}
            // in every path builder here.
            if (!SystemWebParam.ContainsKey("CRM_Theme"))
            {
                string theme = ConfigurationManager.AppSettings["SystemUITheme"];
                if (string.IsNullOrWhiteSpace(theme)) { theme = "default"; }
                SystemWebParam.TryAdd("CRM_Theme", theme);
                return theme;
            }
            else
            {
                return SystemWebParam["CRM_Theme"];
            }
        }

        public static string GetSystemStaticResourceServer()
        {
            if (!SystemWebParam.ContainsKey("CRM_StaticResourceServer"))
            {
                // A missing or blank setting falls back to "~/Resources/". A trailing slash is
                // forced so resource names can be appended directly, so "~/Static" becomes
                // "~/Static/".
                string resServer = ConfigurationManager.AppSettings["StaticResourceServer"];

                if (string.IsNullOrWhiteSpace(resServer))
                {
                    resServer = "~/Resources/";
                }
                if (!resServer.EndsWith("/"))
                {
                    resServer += "/";
                }
                SystemWebParam.TryAdd("CRM_StaticResourceServer", resServer);
                return resServer;
            }
            else
            {
                return SystemWebParam["CRM_StaticResourceServer"];
            }
        }

        /// <summary>
        /// 获取静态资源相对路径
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public static string Url(string url)
        {
            // Unlike BuildPath, this maps "~/" through GetVirualPath, matches {theme}
            // case-insensitively, adds no version and checks no file. With "/crm/" and theme
            // "blue", "~/Resources/css/{THEME}/a.css" gives "/crm/Resources/css/blue/a.css".
            if (string.IsNullOrWhiteSpace(url))
            {
                return url;
            }
            url = url.Trim();
            url = url.Replace("~/", GetVirualPath());

            url = Regex.Replace(url, @"\{theme\}", GetSystemCurrrentTheme(), RegexOptions.IgnoreCase);

            return url;
        }

        /// <summary>
        /// 获取服务器静态资源绝对路径
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public static string ServerUrl(string url)
        {
            if (string.IsNullOrWhiteSpace(url))
            {
                return url;
            }
            url = Regex.Replace(url, @"\{theme\}", GetSystemCurrrentTheme(), RegexOptions.IgnoreCase);
            return url;
        }

        /// <summary>
        /// 获取网站物理路径
        /// </summary>
        /// <returns></returns>
        public static string GetPhysicalPath()
        {
            return WebUtility.RootPhysicalDir;
        }

        #endregion

        #region 静态资源文件统一调用方法，旧的兼容方法

        /// <summary>
        /// 引入公用资源
        /// </summary>
        /// <param name="page"></param>
        public static void IncludeUIModule(WebViewPage page)
        {
            // An empty module list still produces the base CSS and JavaScript set.
            IncludeUIModule(page, new string[0], null, null);
        }

        /// <summary>
        /// 引入指定模块的资源
        /// </summary>
        /// <param name="page"></param>
        /// <param name="modules"></param>
        public static void IncludeUIModule(WebViewPage page, params UIModuleType[] modules)
        {
            string[] s = new string[modules.Length];
            for (int i = 0, j = modules.Length; i < j; i++)
            {
                s[i] = modules[i].ToString();
            }
            IncludeUIModule(page, s, null, null);
        }

        /// <summary>
        /// 引入指定模块的资源
        /// </summary>
        /// <param name="page"></param>
        /// <param name="modules"></param>
        public static void IncludeUIModule(WebViewPage page, params string[] modules)
        {
            IncludeUIModule(page, modules, null, null);
        }

        /// <summary>
        /// 引入指定模块的资源:内部调用使用
        /// </summary>
        /// <param name="page"></param>
        /// <param name="modules"></param>
        /// <param name="outStyles"></param>
        /// <param name="outScripts"></param>
        private static void IncludeUIModule(WebViewPage page, string[] modules, List<string> outStyles, List<string> outScripts)
        {
            // Collects names relative to the static resource server. If merging is on and both out
            // lists are given, which is the group path, the names are handed back unrendered. If
            // merging is on and no out lists are given, merged tags are written at once. If
            // merging is off, each file gets its own versioned tag.
            List<string> Files = new List<string>();
            List<string> Javascripts = new List<string>();

            bool _staticResourceMergeEnabled = StaticResourceMergeEnabled();

            //建议的公用css文件
            Files.Add("css/crmbase-1.0.css");
            Files.Add("css/{theme}/icons-1.0.css");
            var browser = HttpContext.Current.Request.Browser;
            // With merging on, Firefox 4 and later gets the common textbox_buttons.css plus
            // textbox_buttons_ff5_2.css. With merging off, it gets textbox_buttons_ff5.css alone.
            // Other browsers get the common file.
            if (browser.Browser.ToLower() == "firefox" && browser.MajorVersion >= 4)
            {
                if (_staticResourceMergeEnabled)
                {
                    Files.Add("css/{theme}/textbox_buttons.css");
                    Files.Add("css/{theme}/textbox_buttons_ff5_2.css");
                }
                else
                {
                    Files.Add("css/{theme}/textbox_buttons_ff5.css");
                }
            }
            else
            {
                Files.Add("css/{theme}/textbox_buttons.css");
            }

            Files.Add("fancybox2.1.5/jquery.fancybox.css");
            Files.Add("fancybox2.1.5/jquery.fancybox-buttons.css");

            //建议的公用js
            Javascripts.Add("jquery/jquery-1.11.1.js");
            Javascripts.Add("jquery/jquery-crmextend-1.0.js");
            Javascripts.Add("js/comselect-1.0.js");

            Javascripts.Add("fancybox2.1.5/jquery.fancybox.js");
            Javascripts.Add("fancybox2.1.5/jquery.fancybox-buttons.js");

            // Deduplication runs only when modules were named. Distinct keeps first occurrences,
            // so base files stay ahead of module files and load order is kept.
            if (modules.Length > 0)
            {
                foreach (string moduleName in modules)
                {
                    IncludeRes(moduleName, ref Files, ref Javascripts); //for config file where to find
                }

                Files = Files.Distinct().ToList();
                Javascripts = Javascripts.Distinct().ToList();
            }

            if (_staticResourceMergeEnabled)
            {
                if (outScripts == null || outStyles == null)
                {
                    BuildCssOrJsOutputCache(page, Files, Javascripts);
                }
                else
                {
                    foreach (var s in Files)
                    {
                        outStyles.Add(s);
                    }
                    foreach (var s in Javascripts)
                    {
                        outScripts.Add(s);
                    }
                }
            }
            else
            {
                // Builders are created on first use and then appended to, so several Include calls
                // in one view build up one block until the Output methods clear it.
                if (page.Html.ViewContext.Controller.ViewData[_Style] == null)
                {
                    page.Html.ViewContext.Controller.ViewData[_Style] = new StringBuilder(512);
                }
                if (page.Html.ViewContext.Controller.ViewData[_Script] == null)
                {
                    page.Html.ViewContext.Controller.ViewData[_Script] = new StringBuilder(512);
                }

                foreach (string s in Files)
                {
                    (page.Html.ViewContext.Controller.ViewData[_Style] as StringBuilder).Append(StyleFile(s));
                }
                foreach (string s in Javascripts)
                {
                    (page.Html.ViewContext.Controller.ViewData[_Script] as StringBuilder).Append(ScriptFile(s));
                }
            }
        }

        /// <summary>
        /// 引入指定模块的资源的组合
        /// </summary>
        /// <param name="page"></param>
        /// <param name="groupName"></param>
        public static void IncludeUIModuleGroup(WebViewPage page, string groupName)
        {
            // Reads appSettings "UIModule Group_<name>" laid out as "modules|extra css|extra js",
            // each part comma-separated. A missing or blank setting adds nothing, not even the
            // base files.
            string groupSetting = ConfigurationManager.AppSettings["UIModuleGroup_" + groupName];

            if (!string.IsNullOrWhiteSpace(groupSetting))
            {
                List<string> outStyles = null;
                List<string> outScripts = null;
                string[] ss = groupSetting.Split(new char[] { '|' });
                // Base and module files are gathered only when the first part is non-blank.
                // Otherwise the out lists stay null and only the extra css and js are emitted, as
                // separate tags.
                if (ss.Length >= 1)
                {
                    if (!string.IsNullOrWhiteSpace(ss[0]))
                    {
                        outStyles = new List<string>();
                        outScripts = new List<string>();
                        IncludeUIModule(page, ss[0].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries), outStyles, outScripts);
                    }
                }

                // A merged group yields one style tag and one script tag covering base, module and
                // extra files. Extras are not deduplicated against module files.
                if (StaticResourceMergeEnabled() && outStyles != null && outScripts != null)
                {
                    //css                    
                    if (ss.Length >= 2)
                    {
                        foreach (string s in ss[1].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                        {
                            outStyles.Add(s);
                        }
                    }

                    //js
                    if (ss.Length >= 3)
                    {
                        foreach (string s in ss[2].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                        {
                            outScripts.Add(s);
                        }
                    }

                    BuildCssOrJsOutputCache(page, outStyles, outScripts);
                }
                else
                {
                    // With merging off, IncludeUIModule has already written the module tags, so
                    // only the extras are appended here.
                    if (page.Html.ViewContext.Controller.ViewData[_Style] == null)
                    {
                        page.Html.ViewContext.Controller.ViewData[_Style] = new StringBuilder(512);
                    }
                    if (page.Html.ViewContext.Controller.ViewData[_Script] == null)
                    {
                        page.Html.ViewContext.Controller.ViewData[_Script] = new StringBuilder(512);
                    }

                    //css
                    if (ss.Length >= 2)
                    {
                        foreach (string s in ss[1].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                        {
                            (page.Html.ViewContext.Controller.ViewData[_Style] as StringBuilder).Append(StyleFile(s));
                        }
                    }

                    //js
                    if (ss.Length >= 3)
                    {
                        foreach (string s in ss[2].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                        {
                            (page.Html.ViewContext.Controller.ViewData[_Script] as StringBuilder).Append(ScriptFile(s));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Styles are resolved through Url before joining, while scripts are joined as given. Each
        /// list is joined with "|", including a trailing one, compressed and passed through
        /// Base64Encode to form k, and v carries the configured merge version. The Res.aspx address
        /// itself goes through StyleFile or ScriptFile without a file-time version, so only a new
        /// StaticResourceMergeCacheVersion changes the merged URLs.
        /// </summary>
        private static void BuildCssOrJsOutputCache(WebViewPage page, List<string> styles, List<string> scripts)
        {
            StringBuilder temp = new StringBuilder(1024);
            string path = string.Empty;

            foreach (string s in styles)
            {
                temp.Append(Url(s));
                temp.Append("|");
            }
            path = CompressorListString(temp.ToString()).Base64Encode("utf-8");
            
            if (page.Html.ViewContext.Controller.ViewData[_Style] == null)
            {
                page.Html.ViewContext.Controller.ViewData[_Style] = new StringBuilder(512);
            }
            if (page.Html.ViewContext.Controller.ViewData[_Script] == null)
            {
                page.Html.ViewContext.Controller.ViewData[_Script] = new StringBuilder(512);
            }
            (page.Html.ViewContext.Controller.ViewData[_Style] as StringBuilder).Append(StyleFile("Res.aspx?t=c&v=" + StaticResourceMergeCacheVersion() + "&k=" + path, false));

            temp.Clear();
            foreach (string s in scripts)
            {
                temp.Append(s);
                temp.Append("|");
            }
            path = CompressorListString(temp.ToString()).Base64Encode("utf-8");

            (page.Html.ViewContext.Controller.ViewData[_Script] as StringBuilder).Append(ScriptFile("Res.aspx?t=j&v=" + StaticResourceMergeCacheVersion() + "&k=" + path, false));
        }

        /// <summary>
        /// 按配置的字典压缩资源列表字符串
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        private static string CompressorListString(string s)
        {
            // Strips ".js" and ".css" everywhere, then applies each CacheSetting/Dicts line as a
            // "from to" substring replacement in file order, so earlier pairs change what later
            // ones see. With the line "jquery/ jq/", "jquery/jquery-1.11.1.js|" becomes
            // "jq/jquery-1.11.1|".
            if (!string.IsNullOrWhiteSpace(s))
            {
                s = s.Replace(".js", "");
                s = s.Replace(".css", "");

                XmlNode node = _GetCacheSettingXmlDoc().SelectSingleNode("CacheSetting/Dicts");
                if (node != null)
                {
                    string[] pair = null;
                    foreach (string line in node.InnerText.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        if (!string.IsNullOrWhiteSpace(line))
                        {
                            pair = line.Trim().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                            s = s.Replace(pair[0], pair[1]);
                        }
                    }
                }
            }
            return s;
        }

        /// <summary>
        /// Loaded from ~/CacheSetting.config on first use and kept in a static field, so later
        /// edits to that file are not read again by this type.
        /// </summary>
        private static XmlDocument _CacheSettingXmlDoc = null;

        private static XmlDocument _GetCacheSettingXmlDoc()
        {
            if (_CacheSettingXmlDoc == null)
            {
                _CacheSettingXmlDoc = new XmlDocument();
                _CacheSettingXmlDoc.LoadXml(File.ReadAllText(HttpContext.Current.Server.MapPath("~/CacheSetting.config"), Encoding.UTF8));
            }
            return _CacheSettingXmlDoc;
        }

        private static bool StaticResourceMergeEnabled()
        {
            XmlNode node = _GetCacheSettingXmlDoc().SelectSingleNode("CacheSetting/StaticResourceMergeEnabled");

            // Merging is on only when the node exists and its text is "true" in any letter case.
            // Padded text such as " true " counts as off.
            return node != null && !string.IsNullOrWhiteSpace(node.InnerText) && node.InnerText.ToLower() == "true";
        }

        private static string StaticResourceMergeCacheVersion()
        {
            XmlNode node = _GetCacheSettingXmlDoc().SelectSingleNode("CacheSetting/StaticResourceMergeCacheVersion");
            return string.IsNullOrWhiteSpace(node.InnerText) ? "1.0" : node.InnerText;
        }

        /// <summary>
        /// html embeded style tags rendering code
        /// </summary>
        /// <param name="page"></param>
        /// <returns></returns>
        public static string OutputStyleRef(WebViewPage page)
        {
            // Returns the accumulated tags and clears the entry, so a second call returns "" and
            // later Include calls start a new block.
            string strStyle = "";
            if (page.Html.ViewContext.Controller.ViewData[_Style] != null)
            {
                strStyle = (page.Html.ViewContext.Controller.ViewData[_Style] as StringBuilder).ToString();
                page.Html.ViewContext.Controller.ViewData[_Style] = null;
            }
            return strStyle;
        }

        /// <summary>
        /// html embeded script tags rendering code
        /// </summary>
        /// <param name="page"></param>
        /// <returns></returns>
        public static string OutputScriptRef(WebViewPage page)
        {
            string strScript = "";
            if (page.Html.ViewContext.Controller.ViewData[_Script] != null)
            {
                strScript = (page.Html.ViewContext.Controller.ViewData[_Script] as StringBuilder).ToString();
                page.Html.ViewContext.Controller.ViewData[_Script] = null;
            }
            return strScript;
        }

        /// <summary>
        /// 返回img tag的src属性
        /// </summary>
        /// <param name="s"></param>
        /// <param name="includever"></param>
        /// <returns></returns>
        public static string ImageUrl(string s, bool includever = true)
        {
            // With a version, the name goes through BuildStaticPath and becomes a rooted path with
            // ?v=. Without one, it is only prefixed with the server, so "imgs/a.png" gives
            // "~/Resources/imgs/a.png", still unrooted.
            if (includever)
            {
                return ResourceUrl(s, includever);
            }
            else
            {
                if (string.IsNullOrWhiteSpace(s)) { return s; }
                if (s.StartsWith("/")) { s = s.Substring(1); }

                return _getResourceUrl(s);
            }
        }

        #region 引用javascript、style文件方法

        public static string ScriptFile(string s, bool includeVer = true)
        {
            return "<script type=\"text/javascript\" charset=\"utf-8\" src=\"" + BuildStaticPath(_getResourceUrl(s), includeVer) + "\"></script>\r\n";
        }

        public static string StyleFile(string s, bool includeVer = true)
        {
            return "<link href=\"" + BuildStaticPath(_getResourceUrl(s), includeVer) + "\" charset=\"utf-8\" rel=\"stylesheet\" type=\"text/css\" />\r\n";
        }

        /// <summary>
        /// Drops one leading slash so the name joins cleanly after the server's trailing slash.
        /// "/js/a.js" with the default server gives "~/Resources/js/a.js".
        /// </summary>
        private static string _getResourceUrl(string s)
        {
            if (string.IsNullOrWhiteSpace(s)) { return s; }
            if (s.StartsWith("/")) { s = s.Substring(1); }

            s = s.Replace("{theme}", GetSystemCurrrentTheme());

            return GetSystemStaticResourceServer() + s;
        }

        public static string ResourceUrl(string s, bool includever = true)
        {
            if (string.IsNullOrWhiteSpace(s)) { return s; }
            if (s.StartsWith("/")) { s = s.Substring(1); }
            return BuildStaticPath(_getResourceUrl(s), includever);
        }
        #endregion

        private static void IncludeRes(string type, ref List<string> styles, ref List<string> scripts)
        {
            // Looks up appSettings "UIModule_<type>" laid out as "css list|js list", and an
            // unknown module adds nothing. HtmlEditor, matched case-insensitively, switches to the
            // HtmlEditorForMobile entry for iPad, iPhone, Android or Windows Phone user agents.
            string category = "UIModule_" + type;

            if (category.ToLower() == "UIModule_HtmlEditor".ToLower() && Detection.IsMobileDev())
            {
                category = "UIModule_HtmlEditorForMobile";
            }

            string rec = ConfigurationManager.AppSettings[category];
            if (!string.IsNullOrWhiteSpace(rec))
            {
                string[] ss = rec.Split(new char[] { '|' });
                if (ss.Length >= 1 && !string.IsNullOrEmpty(ss[0]))
                {
                    foreach (string s in ss[0].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        styles.Add(s);
                    }
                }
                if (ss.Length >= 2 && !string.IsNullOrEmpty(ss[1]))
                {
                    foreach (string s in ss[1].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        scripts.Add(s);
                    }
                }
            }
        }

        /// <summary>
        /// Appends raw text to the block that OutputScriptRef emits, without wrapping or escaping
        /// it, so the text must already be complete markup.
        /// </summary>
        public static void WriteCacheScript(WebViewPage page, string script)
        {
            if (page.Html.ViewContext.Controller.ViewData[_Script] == null)
            {
                page.Html.ViewContext.Controller.ViewData[_Script] = new StringBuilder(512);
            }
            (page.Html.ViewContext.Controller.ViewData[_Script] as StringBuilder).Append(script);
        }

        #endregion

        #region 报表文件资源相对路径
        
        /// <summary>
        /// 返回静态资源的相对的url路径（相对网站的虚拟目录）,默认会在声明时加"~",也可以当作url输出的时候再用"~"代替
        /// url=GetResourceRelativeUrl(resourceurl).Replace("~",uxiconfig);//uxiconfig 为zkoss相应组件的配置目录
        /// </summary>
        /// <param name="resourceid"></param>
        /// <returns></returns>
        public static string GetResourceRelativeUrl(string resourceid) //for carmp 报表系统中使用
        {
            // Joins the name as _getResourceUrl does and then trims leading "~" characters, so
            // "/imgs/emotion" gives "/Resources/imgs/emotion" with the default server.
            // EmotionConvertObject puts the "~" back before passing the result to Url.
            if (string.IsNullOrWhiteSpace(resourceid)) { return resourceid; }
            if (resourceid.StartsWith("/")) { resourceid = resourceid.Substring(1); }
            resourceid = resourceid.Replace("{theme}", GetSystemCurrrentTheme());
            return (GetSystemStaticResourceServer() + resourceid).TrimStart('~');
        }

        #endregion
    }
}
