/*
 * Builds the link and script tags a page needs from configured UI modules, and resolves resource
 * URLs against the application path, theme and static resource server. Module and group names map
 * to appSettings entries that list files; IncludeUIModule and IncludeUIModuleGroup gather those
 * files and write tags into per-request buffers. The tags are either one per file with a version
 * query or, when CacheSetting.config turns merging on, one merged Res.aspx link for styles and one
 * for scripts. The view then calls OutputStyleRef and OutputScriptRef, which read and empty the
 * buffers. Per-request values such as the virtual path and theme are cached in HttpContext.Items,
 * while the settings document is cached for the application domain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Text.RegularExpressions;
using System.Web;
using System.Configuration;
using System.Xml;
using ZalvoLio.Common.Util;

namespace ZalvoLio.Common.Web
{
    /// <summary>
    /// Resource links are collected in buffers kept per request in HttpContext.Items; OutputStyleRef and
    /// OutputScriptRef read and clear them.
    /// </summary>
    public static class ResourceRef
    {
        /// <summary>
        /// Loaded once from ~/CacheSetting.config and kept in a static field, so later edits to
        /// that file are not seen while the application domain keeps running.
        /// </summary>
        static XmlDocument _CacheSettingXmlDoc;
        static StringBuilder _styleRefBuf
        {
            // The getter returns null outside a request; the setter needs a current HttpContext.
            get { return HttpContext.Current == null ? null : HttpContext.Current.Items["CRM_StyleRefBuf"] as StringBuilder; }
            set { HttpContext.Current.Items["CRM_StyleRefBuf"] = value; }
        }
        static StringBuilder _scriptRefBuf
        {
            get { return HttpContext.Current == null ? null : HttpContext.Current.Items["CRM_ScriptRefBuf"] as StringBuilder; }
            set { HttpContext.Current.Items["CRM_ScriptRefBuf"] = value; }
        }

        /// <summary>
        /// 获取应用程序路径
        /// </summary>
        /// <returns></returns>
        private static string ForGetVirualPath()
        {
            // A RouterMapToVirtualModel value of true, in any letter case, forces the root path.
            // Otherwise the application path is used with a trailing slash added, so /crm becomes
            // /crm/.
            string configplat = ConfigurationManager.AppSettings["RouterMapToVirtualModel"];
            string virPath = null;
            if (configplat.ToLower() == "true")
                virPath = "/";
            else
                virPath = HttpContext.Current.Request.ApplicationPath;

            if (virPath != "/" && !virPath.EndsWith("/"))
                virPath += "/";

            return virPath;
        }

        public static string GetWebAbsPath()
        {
            // Derives the absolute base URL by cutting the request path out of the full URI. At
            // the root, a URI ending in /Home/Index?x=1 loses that tail, leaving scheme, host and
            // port. Under /crm, the path /crm/Home/Index minus /crm is /Home/Index, and removing
            // that from the URI leaves a base ending in /crm. A trailing slash is then added.
            string virPath = HttpContext.Current.Request.ApplicationPath;
            string u = HttpContext.Current.Request.Url.AbsoluteUri;
            if (virPath == "/")
                u = u.EndsWith(HttpContext.Current.Request.Url.PathAndQuery) ? u.Substring(0, u.Length - HttpContext.Current.Request.Url.PathAndQuery.Length) : u.Replace(HttpContext.Current.Request.Url.PathAndQuery, "");
            else
                u = u.Replace(HttpContext.Current.Request.Url.PathAndQuery.Replace(virPath, ""), "");
            if (!u.EndsWith("/"))
                u += "/";

            return u;
        }

        /// <summary>
        /// 获取应用程序路径【常用】
        /// </summary>
        /// <returns></returns>
        public static string GetVirualPath()
        {
            // Without a request context nothing can be cached, so the path is computed on each
            // call.
            if (HttpContext.Current == null) return ForGetVirualPath();
            if (HttpContext.Current.Items == null) return ForGetVirualPath();

            System.Collections.IDictionary dicContext = HttpContext.Current.Items;
            // The first call in a request stores the result under CRM_VirualPath; later calls in
            // that request read it back.
            if (!dicContext.Contains("CRM_VirualPath"))
            {
                string s = ForGetVirualPath();
                dicContext["CRM_VirualPath"] = s;
                return s;
            }
            else
                return dicContext["CRM_VirualPath"].ToString();
        }

        /// <summary>
        /// 获取当前系统主题
        /// </summary>
        /// <returns></returns>
        public static string GetSystemCurrrentTheme()
        {
            System.Collections.IDictionary dicContext = HttpContext.Current.Items;
            // SystemUITheme falls back to default when blank and is read from configuration once
            // per request.
            if (dicContext["CRM_Theme"] == null)
            {
                string s = ConfigurationManager.AppSettings["SystemUITheme"];
                if (string.IsNullOrWhiteSpace(s)) s = "default";
                dicContext["CRM_Theme"] = s;
            }
            return dicContext["CRM_Theme"].ToString();
        }

        /// <summary>
        /// 返回系统静态资源服务器
        /// </summary>
        /// <returns></returns>
        public static string GetSystemStaticResourceServer()
        {
            System.Collections.IDictionary dicContext = HttpContext.Current.Items;
            if (dicContext["CRM_StaticResourceServer"] == null)
            {
                // A blank setting falls back to ~/Resources/, and a trailing slash is ensured so
                // file paths can be appended directly.
                string s = ConfigurationManager.AppSettings["StaticResourceServer"];
                if (string.IsNullOrWhiteSpace(s)) s = "~/Resources/";
                if (!s.EndsWith("/"))
                    s += "/";
                dicContext["CRM_StaticResourceServer"] = s;
            }
            return dicContext["CRM_StaticResourceServer"].ToString();
        }

        /// <summary>
        /// 用于服务器端的URL处理
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public static string Url(string url)
        {
            if (string.IsNullOrWhiteSpace(url)) return url;
            url = url.Trim();
            // Every ~/ in the text becomes the virtual path, not only a leading one, and {theme}
            // is matched in any case. Example: ~/Resources/css/{theme}/a.css with /crm/ and theme
            // default gives /crm/Resources/css/default/a.css.
            url = url.Replace("~/", GetVirualPath());
            url = Regex.Replace(url, @"\{theme\}", GetSystemCurrrentTheme(), RegexOptions.IgnoreCase);
            return url;
        }

        /// <summary>
        /// 用于服务器端动态替换URL
        /// </summary>
        public static string ServerUrl(string url)
        {
            // Unlike Url, the text is not trimmed and ~/ is left untouched; only {theme} is
            // replaced.
            if (string.IsNullOrWhiteSpace(url)) return url;
            url = Regex.Replace(url, @"\{theme\}", GetSystemCurrrentTheme(), RegexOptions.IgnoreCase);
            return url;
        }

        /// <summary>
        /// 获取程序物理路径
        /// </summary>
        /// <returns></returns>
        public static string GetPhysicalPath()
        {
            return HttpContext.Current.Server.MapPath(GetVirualPath());
        }

        /// <summary>
        /// Emits only the base styles and scripts, with no extra modules.
        /// </summary>
        public static void IncludeUIModule()
        {
            IncludeUIModule(new string[] { }, null, null);
        }

        /// <summary>
        /// 使用模块化的资源
        /// </summary>
        /// <param name="modules"></param>
        public static void IncludeUIModule(params UIModuleType[] modules)
        {
            //初始化创建最大容器的数组
            string[] mods = new string[modules.Length];
            // Enum members are passed by name, so each name must match the suffix of a UIModule_
            // appSettings key.
            for (int i = 0, l = modules.Length; i < l; i++)
                mods[i] = modules[i].ToString();

            IncludeUIModule(mods, null, null);
        }

        public static void IncludeUIModule(params string[] modules)
        {
            IncludeUIModule(modules, null, null);
        }

        /// <summary>
        /// Collects the base files and then the module files, and either hands the lists to the
        /// caller or writes tags. When merging is on and both out lists are given, the files are
        /// only copied into them so IncludeUIModuleGroup can merge them. Otherwise, the merged
        /// links or per-file tags go straight into the buffers.
        /// </summary>
        static void IncludeUIModule(string[] modules, List<string> outStyles, List<string> outScripts)
        {
            List<string> listStyle = new List<string>();
            List<string> listScript = new List<string>();
            bool smEnabled = StaticResourceMergeEnabled();
            string mergeVersion = StaticResourceMergeCacheVersion();

            // Paths are relative to the static resource server, and {theme} is filled in later by
            // Url.
            listStyle.Add("css/crmbase-1.0.css");
            listStyle.Add("css/{theme}/icons-1.0.css");
            HttpBrowserCapabilities browser = HttpContext.Current.Request.Browser;
            // The browser name is compared without regard to case, so Firefox 4 and later take
            // this branch.
            if (browser.Browser.ToLower() == "firefox" && browser.MajorVersion >= 4)
            {
                if (smEnabled)
                {
                    // 合并输出时，先加基础样式，再用FF5及以上版本的补充样式覆盖
                    listStyle.Add("css/{theme}/textbox_buttons.css");
                    listStyle.Add("css/{theme}/textbox_buttons_ff5_2.css");
                }
                else //不合并可以用原来的方式,只能有一个样式
                    listStyle.Add("css/{theme}/textbox_buttons_ff5.css");
            }
            else
                listStyle.Add("css/{theme}/textbox_buttons.css");


            listScript.Add("jquery/jquery-1.7.2.min.js");
            listScript.Add("jquery/jquery-crmextend-1.0.js");
            listScript.Add("js/comselect-1.0.js");

            // Duplicates are removed only when modules were given; this drops files listed by more
            // than one module or also in the base list.
            if (modules.Length > 0)
            {
                foreach (string s in modules)
                    IncludeRes(s, ref listStyle, ref listScript);

                //去除重复的CSS文件
                listStyle = listStyle.Distinct().ToList();
                listScript = listScript.Distinct().ToList();
            }

            //生成output cache
            if (smEnabled)
            {
                // With merging on and no out lists, BuildCssOrJsOutputCache appends to the buffers
                // without clearing them first.
                if (outScripts == null || outStyles == null)
                    BuildCssOrJsOutputCache(listStyle, listScript);
                else
                {
                    foreach (string s in listStyle)
                        outStyles.Add(s);
                    foreach (string s in listScript)
                        outScripts.Add(s);
                }
            }
            else
            {
                if (_styleRefBuf == null)
                    _styleRefBuf = new StringBuilder(512);
                if (_scriptRefBuf == null)
                    _scriptRefBuf = new StringBuilder(512);

                // Clearing drops tags gathered by an earlier call in the same request, so only the
                // latest module set is output.
                _styleRefBuf.Clear();
                // The version query, e.g. css/a.css?_=1.0, gives the URL a new value whenever the
                // configured version changes.
                foreach (string s in listStyle)
                    _styleRefBuf.Append(StyleFile(s + "?_=" + mergeVersion));

                _scriptRefBuf.Clear();
                foreach (string s in listScript)
                    _scriptRefBuf.Append(ScriptFile(s + "?_=" + mergeVersion));
            }
        }

        /// <summary>
        /// 使用预定义的UIModule  Group
        /// </summary>
        /// <param name="groupName"></param>
        public static void IncludeUIModuleGroup(string groupName)
        {
            // The setting has up to three '|'-separated parts, each comma-separated: module names,
            // extra style files and extra script files. Example: Grid,Tree|css/x.css|js/y.js.
            string s = ConfigurationManager.AppSettings["UIModuleGroup_" + groupName];
            string mergeVersion = StaticResourceMergeCacheVersion();

            if (!string.IsNullOrWhiteSpace(s))
            {
                List<string> styles = null; ;
                List<string> scripts = null;
                string[] reslist = s.Split('|');
                if (reslist.Length >= 1)
                {
                    // When the module part is blank the lists stay null, so even with merging on,
                    // the extra files are written below as separate tags.
                    if (!string.IsNullOrWhiteSpace(reslist[0]))
                    {
                        styles = new List<string>();
                        scripts = new List<string>();
                        // With merging off, IncludeUIModule writes the module tags to the buffers
                        // itself and leaves these lists empty.
                        IncludeUIModule(reslist[0].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries), styles, scripts);
                    }
                }

                string[] res;
                if (StaticResourceMergeEnabled() && styles != null && scripts != null)
                {//我们要将所有资源合并到一起，放到styles/scripts集合中，方便一起生产缓存！
                    if (reslist.Length >= 2)
                    {
                        res = reslist[1].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                        foreach (string d in res)
                            styles.Add(d);
                    }
                    if (reslist.Length >= 3)
                    {
                        res = reslist[2].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                        foreach (string d in res)
                            scripts.Add(d);
                    }
                    // Module files and extra files end up in one merged style link and one merged
                    // script link.
                    BuildCssOrJsOutputCache(styles, scripts);
                }
                else
                {//不用合并无需写入缓存
                    // Extra tags are appended after whatever the buffers already hold; the buffers
                    // are not cleared first.
                    if (_styleRefBuf == null)
                        _styleRefBuf = new StringBuilder(512);
                    if (_scriptRefBuf == null)
                        _scriptRefBuf = new StringBuilder(512);

                    if (reslist.Length >= 2)
                    {
                        res = reslist[1].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                        foreach (string d in res)
                            _styleRefBuf.Append(StyleFile(d + "?_=" + mergeVersion));
                    }
                    if (reslist.Length >= 3)
                    {
                        res = reslist[2].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                        foreach (string d in res)
                            _scriptRefBuf.Append(ScriptFile(d + "?_=" + mergeVersion));
                    }
                }
            }
        }

        /// <summary>
        /// 生成CSS或JS需求的资源合并输出缓存
        /// </summary>
        /// <param name="styles"></param>
        /// <param name="scripts"></param>
        private static void BuildCssOrJsOutputCache(List<string> styles, List<string> scripts)
        {
            // Each list is joined into a '|'-terminated string, shortened, encoded and put in the
            // k query of a Res.aspx link. In that link, t=c marks styles, t=j marks scripts and v
            // carries the cache version.
            StringBuilder s = new StringBuilder(1024);
            string enc = string.Empty;
            string rawUrl = string.Empty;
            foreach (string ss in styles)
            {
                // Style entries are expanded by Url (virtual path and theme) before joining, while
                // script entries are joined as given.
                s.Append(ResourceRef.Url(ss));
                s.Append(@"|");
            }
            rawUrl = CompressorListString(s.ToString());
            
            enc = rawUrl.Base64Encode("utf-8");
            if (_styleRefBuf == null)
                _styleRefBuf = new StringBuilder(512);
            // StyleFile adds the static resource server prefix, so the link points at Res.aspx
            // under that server.
            _styleRefBuf.Append(StyleFile("Res.aspx?t=c&v=" + StaticResourceMergeCacheVersion() + "&k=" + enc));

            s.Clear();
            foreach (string ss in scripts)
            {
                s.Append(ss);
                s.Append(@"|");
            }
            rawUrl = CompressorListString(s.ToString());
            enc = rawUrl.Base64Encode("utf-8");
            if (_scriptRefBuf == null)
                _scriptRefBuf = new StringBuilder(512);

            _scriptRefBuf.Append(ScriptFile("Res.aspx?t=j&v=" + StaticResourceMergeCacheVersion() + "&k=" + enc));
        }

        /// <summary>
        /// Removes every .js and .css substring, then applies each line of CacheSetting/Dicts as a
        /// 'from to' pair of plain substring replacements. The pairs run in file order, each on the
        /// result of the previous one. Example: a pair css/ C turns css/a| into Ca|.
        /// </summary>
        private static string CompressorListString(string s)
        {
            if (string.IsNullOrWhiteSpace(s)) return s;
            s = s.Replace(".js", "");
            s = s.Replace(".css", "");
            XmlNode dictNode = _GetCacheSettingXmlDoc().SelectSingleNode(@"CacheSetting/Dicts");
            if (dictNode != null)
            {
                string[] pair = null;
                string[] lines = dictNode.InnerText.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string line in lines)
                {
                    // Blank lines are skipped; lines are split on \n and trimmed, so \r line
                    // endings do no harm.
                    if (string.IsNullOrWhiteSpace(line)) continue;
                    pair = line.Trim().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    s = s.Replace(pair[0], pair[1]);
                }
            }
            return s;
        }

        static XmlDocument _GetCacheSettingXmlDoc()
        {
            if (_CacheSettingXmlDoc == null)
            {
                _CacheSettingXmlDoc = new XmlDocument();
                // With no resolver, DTDs and other external resources referenced by the XML are
                // not fetched during loading.
                _CacheSettingXmlDoc.XmlResolver = null;
                _CacheSettingXmlDoc.LoadXml(File.ReadAllText(HttpContext.Current.Server.MapPath("~/CacheSetting.config"), Encoding.UTF8));
            }
            return _CacheSettingXmlDoc;
        }

        /// <summary>
        /// 是否开启资源合并输出缓存
        /// </summary>
        /// <returns></returns>
        private static bool StaticResourceMergeEnabled()
        {
            XmlNode n = _GetCacheSettingXmlDoc().SelectSingleNode(@"CacheSetting/StaticResourceMergeEnabled");
            // Only text equal to true, in any letter case, enables merging; the text is not
            // trimmed, so surrounding spaces turn merging off.
            return n != null && !string.IsNullOrWhiteSpace(n.InnerText) && n.InnerText.ToLower() == "true";
        }

        /// <summary>
        /// Falls back to 1.0 when the node is missing or blank; the document is cached, but the
        /// node is read on each call.
        /// </summary>
        public static string StaticResourceMergeCacheVersion()
        {
            XmlNode n = _GetCacheSettingXmlDoc().SelectSingleNode(@"CacheSetting/StaticResourceMergeCacheVersion");
            if (n != null && !string.IsNullOrWhiteSpace(n.InnerText))
                return n.InnerText;
            else
                return "1.0";
        }

        /// <summary>
        /// 使用use所指定的模块css资源，返回需要输出的HTML
        /// </summary>
        /// <returns></returns>
        public static string OutputStyleRef()
        {
            // Reading empties the buffer, so a second call in the same request returns an empty
            // string.
            string s = "";
            if (_styleRefBuf != null)
            {
                s = _styleRefBuf.ToString();
                _styleRefBuf.Clear();
            }
            return s;
        }

        /// <summary>
        /// 使用use所指定的模块js资源，返回需要输出的HTML
        /// </summary>
        /// <returns></returns>
        public static string OutputScriptRef()
        {
            // Follows the same read-and-clear rule as OutputStyleRef.
            string s = "";
            if (_scriptRefBuf != null)
            {
                s = _scriptRefBuf.ToString();
                _scriptRefBuf.Clear();
            }
            return s;
        }

        /// <summary>
        /// 返回图片的URL
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static string ImageUrl(string s)
        {
            return ResourceUrl(s);
        }

        /// <summary>
        /// 返回script标签
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static string ScriptFile(string s)
        {
            // The path goes through ResourceUrl, so it is relative to the static resource server;
            // each tag ends with CRLF.
            return "<script type=\"text/javascript\" charset=\"utf-8\" src=\"" + ResourceUrl(s) + "\"></script>\r\n";
        }

        /// <summary>
        /// 返回link标签
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static string StyleFile(string s)
        {
            return "<link href=\"" + ResourceUrl(s) + "\" charset=\"utf-8\" rel=\"stylesheet\" type=\"text/css\" />\r\n";
        }

        /// <summary>
        /// 针对相对路径处理URL
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static string ResourceUrl(string s)
        {
            // One leading slash is dropped so the path joins the server prefix cleanly. Example:
            // /css/a.css with ~/Resources/ gives ~/Resources/css/a.css, which Url then turns into
            // /crm/Resources/css/a.css.
            if (string.IsNullOrWhiteSpace(s)) return s;
            if (s.StartsWith("/"))
                s = s.Substring(1);
            return Url(GetSystemStaticResourceServer() + s);
        }

        private static void IncludeRes(string type, ref List<string> styles, ref List<string> scripts)
        {
            // HtmlEditor, in any letter case, is swapped for UIModule_HtmlEditorForMobile when the
            // user agent looks like a mobile device.
            string key = "UIModule_" + type;
            if (key.ToLower() == "UIModule_HtmlEditor".ToLower() && Detection.IsMobileDev())
                key = "UIModule_HtmlEditorForMobile";
            string item = System.Configuration.ConfigurationManager.AppSettings[key];
            if (!string.IsNullOrWhiteSpace(item))
            {
                // The setting has the form styles|scripts with comma-separated paths, e.g.
                // css/grid.css|js/grid.js,js/pager.js; a missing or blank part adds nothing.
                string[] res = item.Split('|');
                string[] resarray = null;
                if (res.Length >= 1 && !string.IsNullOrEmpty(res[0]))
                {
                    resarray = res[0].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string s in resarray)
                        styles.Add(s);
                }

                if (res.Length >= 2 && !string.IsNullOrEmpty(res[1]))
                {
                    resarray = res[1].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string s in resarray)
                        scripts.Add(s);
                }
            }
        }
    }
}
