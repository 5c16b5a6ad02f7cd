/*
 * Builds the link and script tags a page needs for its UI modules, and resolves resource URLs
 * against the application path, the static resource server and the theme. The include methods
 * collect file lists from appSettings. They then either emit one tag per file with a version
 * query, or, when CacheSetting.config enables merging, encode the list into a single Res.aspx URL.
 * Tags collect in StringBuilders kept in HttpContext.Items, so includes must run before
 * OutputStyleRef and OutputScriptRef, which return and empty them. The parsed config is held
 * statically for the process.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Configuration;
using System.Web;
using System.Text.RegularExpressions;
using System.Collections;
using System.Xml;
using System.IO;
using System.Text;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;

namespace ZalvoLio.Web
{
    /// <summary>
    /// 资源引用（CSS、JS、图片 等）
    /// </summary>
    public static class ResourceRef
    {
        /// <summary>
        /// 缓存配置文件的XML document
        /// </summary>
        private static XmlDocument _CacheSettingXmlDoc = null;

        /// <summary>
        /// Computes the application root, always ending in '/'. It is forced to "/" when
        /// RouterMapToVirtualModel is "true" in any case; otherwise it is the request's
        /// ApplicationPath. For example, /crmdev becomes /crmdev/, and / stays /.
        /// </summary>
        private static string ForGetVirualPath()
        {
            string appPath;
            var v = ConfigurationManager.AppSettings["RouterMapToVirtualModel"];
            if (v != null && v.ToLower() == "true")
            {
                appPath = "/";
            }
            else
            {
                HttpRequest request = HttpContext.Current.Request;
                appPath = request.ApplicationPath;
            }
            if (appPath != "/")
            {
                if (!appPath.EndsWith("/"))
                {//如果目录路径不以/结尾，则需要补充/符号。例如：ApplicationPath可能是 /crmdev这样的路径
                 // 路径不要写死，而是和真实的请求应用路径挂钩，这样当web服务不是发布在虚拟目录时，这里处理就不会出错
                 // 提醒：发布时，不要让 crm 继承默认网站，主要让crm工作在一个独立的虚拟目录或站点中
                    appPath += "/";
                }
            }
            return appPath;
        }
        /// <summary>
        /// 获取虚拟路径
        /// 请求当前http请求上下文中如果是外部请求返回返回默认"/"
        /// 否则返回本web系统目录
        /// </summary>
        public static string GetVirualPath()
        {
            // Without a context or an Items collection there is nowhere to cache, so the path is
            // recomputed on each call.
            if (HttpContext.Current == null)
            {
                return ResourceRef.ForGetVirualPath();
            }
            else if (HttpContext.Current.Items == null)
            {
                return ResourceRef.ForGetVirualPath();
            }
            IDictionary items = HttpContext.Current.Items;
            // The result is memoized per request under CRM_VirualPath, so the config and request
            // lookups run once per request.
            if (!items.Contains("CRM_VirualPath"))
            {
                string tmpPath = ResourceRef.ForGetVirualPath();
                items["CRM_VirualPath"] = tmpPath;
                return tmpPath;
            }
            else
            {
                return items["CRM_VirualPath"].ToString();
            }
        }

        /// <summary>
        /// 获取系统的默认UI主题
        /// </summary>
        /// <returns></returns>
        public static string GetSystemCurrrentTheme()
        {
            // Reads SystemUITheme once per request and falls back to "default" when it is blank.
            // It needs a current HttpContext.
            IDictionary items = HttpContext.Current.Items;
            if (items["CRM_Theme"] == null)
            {
                string _defaultTheme = ConfigurationManager.AppSettings["SystemUITheme"];
                if (string.IsNullOrWhiteSpace(_defaultTheme))
                {
                    _defaultTheme = "default";
                }
                items["CRM_Theme"] = _defaultTheme;
            }
            return items["CRM_Theme"].ToString();
        }

        /// <summary>
        /// Returns the root prefixed to each resource path, memoized per request. The value is
        /// StaticResourceServer, or ~/Resources/ when that is blank. A trailing '/' is forced so
        /// ResourceUrl can append a relative path directly. A leading ~/ here is expanded later by
        /// Url.
        /// </summary>
        public static string GetSystemStaticResourceServer()
        {
            IDictionary items = HttpContext.Current.Items;
            if (items["CRM_StaticResourceServer"] == null)
            {
                string _staticResourceServer = ConfigurationManager.AppSettings["StaticResourceServer"];
                if (string.IsNullOrWhiteSpace(_staticResourceServer))
                {
                    _staticResourceServer = @"~/Resources/";
                }
                if (!_staticResourceServer.EndsWith("/"))
                {
                    _staticResourceServer = _staticResourceServer + "/";
                }
                items["CRM_StaticResourceServer"] = _staticResourceServer;
            }
            return items["CRM_StaticResourceServer"].ToString();
        }

        /// <summary>
        /// 参数URL中如果包含虚拟路径（~/），则替换为运行时的virutalpath
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public static string Url(string url)
        {
            if (string.IsNullOrWhiteSpace(url))
            {
                return url;
            }
            // Every "~/" is replaced, not only a leading one. With app path /crmdev/ and theme
            // default, "~/Resources/css/{theme}/a.css" becomes
            // "/crmdev/Resources/css/default/a.css" once the next line has run.
            url = url.Trim().Replace("~/", ResourceRef.GetVirualPath());
            // The {theme} placeholder matches case-insensitively, so {Theme} resolves too.
            url = Regex.Replace(url, @"\{theme\}", ResourceRef.GetSystemCurrrentTheme(), RegexOptions.IgnoreCase);
            return url;
        }

        #region  加载js or css 静态资源引用 
        /// <summary>
        /// 加载UI模块样式和脚本
        /// </summary>
        public static void IncludeUIModule()
        {
            // An empty module list still yields the base stylesheets and scripts. Null out-lists
            // mean tags go straight to the request buffers.
            ResourceRef.IncludeUIModule(new string[0], null, null);
        }
        public static void IncludeUIModule(params UIModuleType[] modules)
        {
            // Enum values are turned into their names, so each UIModuleType name must match a
            // UIModule_<name> appSettings key.
            string[] modulekeys = new string[modules.Length];
            for (int i = 0, len = modules.Length; i < len; i++)
            {
                modulekeys[i] = modules[i].ToString();
            }
            ResourceRef.IncludeUIModule(modulekeys, null, null);
        }
        public static void IncludeUIModule(params string[] modules)
        {
            ResourceRef.IncludeUIModule(modules, null, null);
        }

        /// <summary>
        /// 引入指定模块的js和css
        /// modules：模块列表 格式如： DataGrid|SlideForm|BigTabWindow|UploadFile 暂时内部决定加载序列而传入，未来调整时可能要去除
        /// outStyles：参数类型List列表，用户故意要输出的style列表
        /// outScripts：参数类型List列表，用户故意要输出的script列表
        /// </summary>
        private static void IncludeUIModule(string[] modules, List<string> outStyles, List<string> outScripts)
        {
            // List order becomes tag order: the base files come first, then each module's files in
            // argument order.
            List<string> _styleModuleList = new List<string>();
            List<string> _scriptModuleList = new List<string>();

            //1.是否启用静态化资源静态文件合并静态化配置
            bool _isEnableMergeStaticResource = StaticResourceMergeEnabled();
            //1.资源静态缓存版本
            string svv = StaticResourceMergeCacheVersion();
            
            //2.添加基础资源文件（任意模块都会用到的资源）
            _styleModuleList.Add("css/crmbase-1.0.css");
            // The {theme} placeholder stays in the path until Url substitutes the request's theme.
            _styleModuleList.Add("css/{theme}/icons-1.0.css");
            var _curBrowser = HttpContext.Current.Request.Browser;
            // Firefox 4 and later gets its own textbox button styles. With merging on, they are
            // the base file plus textbox_buttons_ff5_2.css; otherwise a single
            // textbox_buttons_ff5.css is used.
            if (_curBrowser.Browser.ToLower() == "firefox" && _curBrowser.MajorVersion >= 4)
            {
                if (_isEnableMergeStaticResource)
                {
                    _styleModuleList.Add("css/{theme}/textbox_buttons.css");
                    _styleModuleList.Add("css/{theme}/textbox_buttons_ff5_2.css");
                }
                else
                {
                    _styleModuleList.Add("css/{theme}/textbox_buttons_ff5.css");
                }
            }
            else
            {
                _styleModuleList.Add("css/{theme}/textbox_buttons.css");
            }
            // The jQuery file is added before any module script, so module scripts load after it.
            _scriptModuleList.Add("jquery/jquery-1.7.2.min.js");
            _scriptModuleList.Add("jquery/jquery-crmextend-1.0.js");
            _scriptModuleList.Add("js/comselect-1.0.js");
            //3.添加指定的模块的资源文件
            if (modules.Length > 0)
            {
                // Each module appends its configured files, and a module with no config entry adds
                // nothing. The Distinct calls that follow keep the first occurrence, so a file
                // shared by two modules is emitted once, at its earliest position.
                foreach (string m in modules)
                {
                    ResourceRef.IncludeRes(m, ref _styleModuleList, ref _scriptModuleList);
                }
                //消除重复项
                _styleModuleList = _styleModuleList.Distinct().ToList();
                //消除重复项
                _scriptModuleList = _scriptModuleList.Distinct().ToList();
            }
            //4.输出资源文件引用
            if (_isEnableMergeStaticResource)
            {
                // Null lists come from the public overloads, so a merged tag is emitted now.
                // Non-null lists come from IncludeUIModuleGroup, which adds its extra files and
                // then builds one merged tag itself.
                if (outScripts == null || outStyles == null)
                {
                    BuildCssOrJsOutputCache(_styleModuleList, _scriptModuleList);
                }
                else
                {
                    //如果调用者希望获取CSS and JS列表，则赋值
                    foreach (var s in _styleModuleList)
                    {
                        outStyles.Add(s);
                    }
                    foreach (string s in _scriptModuleList)
                    {
                        outScripts.Add(s);
                    }
                }
            }
            else
            {
                // The buffers are kept per request in HttpContext.Items.
                if (_styleRefBuf == null)
                    _styleRefBuf = new StringBuilder(512);
                if (_scriptRefBuf == null)
                    _scriptRefBuf = new StringBuilder(512);
                // Clearing drops tags already buffered in this request, so in unmerged mode a
                // later call replaces an earlier call's tags instead of adding to them.
                _styleRefBuf.Clear();
                foreach (string s in _styleModuleList)
                {
                    // Each file gets ?_=<version>, for example css/crmbase-1.0.css?_=1.0 when no
                    // version is configured, so bumping the version changes every URL.
                    _styleRefBuf.Append(StyleFile(s + "?_=" + svv));
                }
                _scriptRefBuf.Clear();
                foreach (string s in _scriptModuleList)
                {
                    _scriptRefBuf.Append(ScriptFile(s + "?_=" + svv));
                }
            }
        }
        /// <summary>
        /// Reads UIModuleGroup_&lt;groupName&gt; in the form modules|styles|scripts, with each part
        /// comma-separated. For example, "DataGrid,UploadFile|css/x.css|js/y.js" includes two
        /// modules plus one extra stylesheet and one extra script. A missing or blank setting does
        /// nothing.
        /// </summary>
        public static void IncludeUIModuleGroup(string groupName)
        {
            string _strModules = ConfigurationManager.AppSettings["UIModuleGroup_" + groupName];
            string svv = StaticResourceMergeCacheVersion();

            if (!string.IsNullOrWhiteSpace(_strModules))
            {
                //如果静态文件合并功能被启用，则将需要引用的css or js引入过来
                List<string> outStyles = null;
                List<string> outScripts = null;
                string[] parts = _strModules.Split('|');
                // The out-lists are created only when the modules part is non-blank. Passing them
                // also makes the private IncludeUIModule collect files instead of writing tags.
                if (parts.Length >= 1 && !string.IsNullOrWhiteSpace(parts[0]))
                {
                    outStyles = new List<string>();
                    outScripts = new List<string>();
                    ResourceRef.IncludeUIModule(parts[0].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries), outStyles, outScripts);
                }
                string[] ms = null;
                // Merging needs both the setting and the collected lists. A blank modules part
                // falls to the else branch, which emits only the extra files as separate tags.
                if (ResourceRef.StaticResourceMergeEnabled() && (outStyles != null && outScripts != null))
                {
                    if (parts.Length >= 2)
                    {
                        ms = parts[1].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                        foreach (string m in ms)
                        {
                            outStyles.Add(m);
                        }
                    }
                    if (parts.Length >= 3)
                    {
                        ms = parts[2].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                        foreach (string m in ms)
                        {
                            outScripts.Add(m);
                        }
                    }
                    BuildCssOrJsOutputCache(outStyles, outScripts);
                }
                else
                {
                    // When merging is off, IncludeUIModule has already written the module tags
                    // after clearing the buffers. The extra files here are appended after those
                    // tags without clearing.
                    if (_styleRefBuf == null)
                        _styleRefBuf = new StringBuilder(512);
                    if (_scriptRefBuf == null)
                        _scriptRefBuf = new StringBuilder(512);
                    if (parts.Length >= 2)
                    {
                        ms = parts[1].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                        foreach (string m in ms)
                        {
                            _styleRefBuf.Append(ResourceRef.StyleFile(m + "?_=" + svv));
                        }
                    }
                    if (parts.Length >= 3)
                    {
                        ms = parts[2].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                        foreach (string m in ms)
                        {
                            _scriptRefBuf.Append(ResourceRef.ScriptFile(m + "?_=" + svv));
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 输出资源引房间用HTML编码，并将真实路径编码后拼接到url路径中
        /// </summary>
        private static void BuildCssOrJsOutputCache(List<string> styles, List<string> scripts)
        {
            //1.输出link and css
            StringBuilder sb = new StringBuilder(1024);
            string txtBase = string.Empty;
            string txtBaseC = string.Empty;
            foreach (string s in styles)
            {
                // Style paths are resolved through Url before encoding, which expands ~/ and
                // {theme}. Script paths below are encoded as given.
                sb.Append(ResourceRef.Url(s));
                sb.Append("|");
            }
            // The '|'-joined list is shortened by CompressorListString, then Base64-encoded as
            // UTF-8 into the k parameter. The v parameter carries the cache version, so a new
            // version gives a new URL.
            txtBaseC = CompressorListString(sb.ToString());
            txtBase = StringExt.Base64Encode(txtBaseC, "utf-8");
            if (_styleRefBuf == null)
                _styleRefBuf = new StringBuilder(512);
            // The tag is appended without clearing, so a merged tag adds to whatever is already
            // buffered for the request.
            _styleRefBuf.Append(StyleFile("Res.aspx?t=c&v=" + StaticResourceMergeCacheVersion() + "&k=" + txtBase));
            //2.输出script
            sb.Clear();
            foreach (string s in scripts)
            {
                sb.Append(s);
                sb.Append("|");
            }
            txtBaseC = CompressorListString(sb.ToString());
            txtBase = StringExt.Base64Encode(txtBaseC, "utf-8");
            if (_scriptRefBuf == null)
                _scriptRefBuf = new StringBuilder(512);
            _scriptRefBuf.Append(ScriptFile("Res.aspx?t=j&v=" + StaticResourceMergeCacheVersion() + "&k=" + txtBase));
        }

        /// <summary>
        /// Shortens the joined list before encoding. Every ".js" and ".css" is stripped wherever it
        /// occurs. Each non-blank Dicts line of CacheSetting.config is then applied, in file order,
        /// as a find-and-replace pair. A null or blank input comes back unchanged.
        /// </summary>
        private static string CompressorListString(string s)
        {
            if (!string.IsNullOrWhiteSpace(s))
            {
                s = s.Replace(".js", "");
                s = s.Replace(".css", "");
                XmlNode xn = _GetCacheSettingXmlDoc().SelectSingleNode("CacheSetting/Dicts");
                if (xn != null)
                {
                    string[] words = null;
                    string[] items = xn.InnerText.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string i in items)
                    {
                        if (!string.IsNullOrWhiteSpace(i))
                        {
                            words = i.Trim().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                            // Each line's first two space-separated words are the text to find and
                            // its replacement. Rules run in sequence on the already-rewritten
                            // string, so a later rule can match an earlier rule's output.
                            s = s.Replace(words[0], words[1]);
                        }
                    }
                }
            }
            return s;
        }

        /// <summary>
        /// Loads ~/CacheSetting.config as UTF-8 on first use and keeps it for the life of the
        /// process. Later edits to the file are not seen, and the first call needs a current
        /// HttpContext for MapPath.
        /// </summary>
        private static XmlDocument _GetCacheSettingXmlDoc()
        {
            if (ResourceRef._CacheSettingXmlDoc == null)
            {
                ResourceRef._CacheSettingXmlDoc = new XmlDocument();
                ResourceRef._CacheSettingXmlDoc.LoadXml(File.ReadAllText(HttpContext.Current.Server.MapPath(@"~/CacheSetting.config"), Encoding.UTF8));
            }
            return ResourceRef._CacheSettingXmlDoc;
        }

        /// <summary>
        /// Merging is on only when the node's text is "true" in any case. A missing or blank node
        /// means off.
        /// </summary>
        private static bool StaticResourceMergeEnabled()
        {
            XmlNode xmlNode = _GetCacheSettingXmlDoc().SelectSingleNode("CacheSetting/StaticResourceMergeEnabled");
            return xmlNode != null && !string.IsNullOrWhiteSpace(xmlNode.InnerText) && xmlNode.InnerText.ToLower() == "true";
        }
        /// <summary>
        /// Supplies the version appended as ?_= or v= to resource URLs. It defaults to "1.0" when
        /// the node is missing or blank.
        /// </summary>
        public static string StaticResourceMergeCacheVersion()
        {
            //CacheSetting/StaticResourceMergeCacheVersion
            XmlNode xn = _GetCacheSettingXmlDoc().SelectSingleNode("CacheSetting/StaticResourceMergeCacheVersion");
            if (xn != null && !string.IsNullOrWhiteSpace(xn.InnerText))
            {
                return xn.InnerText;
            }
            else
            {
                return "1.0";
            }
        }
        #endregion
        
        #region TEMP OUTPUT
        public static string OutputStyleRef()
        {
            // Returns the buffered link tags and empties the buffer. A second call in the same
            // request gets an empty string unless more includes ran in between.
            string ret = "";
            if (_styleRefBuf != null)
            {
                ret = _styleRefBuf.ToString();
                _styleRefBuf.Clear();
            }
            return ret;
        }
        public static string OutputScriptRef()
        {
            // Returns the buffered script tags and empties the buffer, with the same one-shot
            // behaviour as OutputStyleRef.
            string ret = "";
            if (_scriptRefBuf != null)
            {
                ret = _scriptRefBuf.ToString();
                _scriptRefBuf.Clear();
            }
            return ret;
        }
        #endregion

        #region UTIL Method
        /// <summary>
        /// 静态脚本链接
        /// </summary>
        public static string ScriptFile(string s)
        {
            // Each tag ends in CRLF, so buffered tags sit on their own lines in the page source.
            return "<script type=\"text/javascript\" charset=\"utf-8\" src=\"" + ResourceRef.ResourceUrl(s) + "\"></script>\r\n";
        }
        public static string StyleFile(string s)
        {
            return "<link href=\"" + ResourceRef.ResourceUrl(s) + "\" charset=\"utf-8\" rel=\"stylesheet\" type=\"text/css\" />\r\n";
        }
        public static string ImageUrl(string s)
        {
            return ResourceRef.ResourceUrl(s);
        }
        public static string ResourceUrl(string s)
        {
            // A null or blank path is returned as is.
            if (string.IsNullOrWhiteSpace(s))
            {
                return s;
            }
            // One leading '/' is dropped so the path is taken relative to the static resource
            // server. For example, "/js/a.js" with the default server and app path /crmdev/
            // becomes ~/Resources/js/a.js and then /crmdev/Resources/js/a.js.
            if (s.StartsWith("/"))
            {
                s = s.Substring(1);
            }
            return ResourceRef.Url(ResourceRef.GetSystemStaticResourceServer() + s);
        }
        
        /// <summary>
        /// The buffers live in HttpContext.Items, so each request starts with none. The getter
        /// yields null without a context, which is why callers create a StringBuilder before first
        /// use.
        /// </summary>
        private static StringBuilder _styleRefBuf
        {
            get { return HttpContext.Current == null ? null : HttpContext.Current.Items["CRM_StyleRefBuf"] as StringBuilder; }
            set { HttpContext.Current.Items["CRM_StyleRefBuf"] = value; }
        }
        private static StringBuilder _scriptRefBuf
        {
            get { return HttpContext.Current == null ? null : HttpContext.Current.Items["CRM_ScriptRefBuf"] as StringBuilder; }
            set { HttpContext.Current.Items["CRM_ScriptRefBuf"] = value; }
        }
        #endregion

        #region BACK UP
        private static void IncludeRes(string type, ref List<string> styles, ref List<string> scripts)
        {
            // Appends the files configured under UIModule_<type> in the form styles|scripts, with
            // each part comma-separated. An unknown type adds nothing.
            string _currentKey = "UIModule_" + type;
            // HtmlEditor, matched case-insensitively, switches to the UIModule_HtmlEditorForMobile
            // entry when ViewHelper.IsMobileDev is true.
            if (
                _currentKey.ToLower() == "UIModule_HtmlEditor".ToLower() &&
                ViewHelper.IsMobileDev()
            )
            {
                _currentKey = "UIModule_HtmlEditorForMobile";
            }
            string _moduleConfig = ConfigurationManager.AppSettings[_currentKey];
            if (!string.IsNullOrWhiteSpace(_moduleConfig))
            {
                string[] parts = _moduleConfig.Split('|');
                string[] ms = null;
                //引入编辑器css file
                if (parts.Length >= 1 && !string.IsNullOrEmpty(parts[0]))
                {
                    ms = parts[0].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string m in ms)
                    {
                        styles.Add(m);
                    }
                }
                if (parts.Length >= 2 && !string.IsNullOrEmpty(parts[1]))
                {
                    ms = parts[1].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string m in ms)
                    {
                        scripts.Add(m);
                    }
                }
            }
        }
        #endregion

    }
}
