using System;
using System.Linq;
using System.Text;
using System.Web;

namespace ZalvoLio.Web
{
    /// <summary>
    /// Represents a class for caching javascript.
    /// </summary>
    public static class CrmCommonWidgetsScriptCache
    {
        /// <summary>
        /// The _sb
        /// </summary>
        static StringBuilder _sb
        {
            // Each request keeps its own buffer in HttpContext.Items; outside a request a
            // throwaway buffer is used.
            get { return RequestBuffer("CRM_WidgetScriptBuf"); }
        }
        internal static StringBuilder RequestBuffer(string key)
        {
            if (HttpContext.Current == null)
                return new StringBuilder();
            StringBuilder sb = HttpContext.Current.Items[key] as StringBuilder;
            if (sb == null)
                HttpContext.Current.Items[key] = sb = new StringBuilder();
            return sb;
        }
        /// <summary>
        /// Clears this instance.
        /// </summary>
        public static void Clear()
        {
            if (_sb != null)
            {
                _sb.Clear();
            }
        }
        /// <summary>
        /// Appends the script.
        /// </summary>
        /// <param name="script">The script.</param>
        public static void AppendScript(string script)
        {
            if (!string.IsNullOrEmpty(script))
            {
                // Each script is trimmed and ends with CRLF, so fragments stay on separate lines
                // inside the wrapper.
                _sb.AppendFormat("{0}\r\n", script.Trim());
            }
        }
        /// <summary>
        /// Outputs the script.
        /// </summary>
        /// <returns>System.String.</returns>
        public static string OutputScript()
        {
            return OutputScript(true);
        }
        /// <summary>
        /// Outputs the script.
        /// </summary>
        /// <param name="includeScriptTag">if set to <c>true</c> [include script tag].</param>
        /// <returns>System.String.</returns>
        public static string OutputScript(bool includeScriptTag)
        {
            string result = string.Empty;
            // Nothing was appended, so an empty string is returned and no empty script block is
            // written.
            if (_sb.Length > 0)
            {
                if (includeScriptTag)
                {
                    // All gathered fragments run inside one jQuery ready handler wrapped in a
                    // CDATA section.
                    _sb.Insert(0, "<script type=\"text/javascript\">\r\n//<![CDATA[\r\n$(function () {\r\n");
                    _sb.Append("\t});\r\n//]]>\r\n</script>");
                }
                result = _sb.ToString();
                // Reading also empties the buffer, so a second call returns an empty string until
                // more scripts are added.
                _sb.Clear();
                return result;
            }
            else
            {
                return result;
            }
        }
    }
    /// <summary>
    /// Represents a class for caching style.
    /// </summary>
    public static class CrmCommonWidgetsStyleCache
    {
        /// <summary>
        /// The _sb
        /// </summary>
        static StringBuilder _sb
        {
            // One buffer per request, as in the script cache.
            get { return CrmCommonWidgetsScriptCache.RequestBuffer("CRM_WidgetStyleBuf"); }
        }
        /// <summary>
        /// Clears this instance.
        /// </summary>
        public static void Clear()
        {
            if (_sb != null)
            {
                _sb.Clear();
            }
        }
        /// <summary>
        /// Appends the style.
        /// </summary>
        /// <param name="style">The style.</param>
        public static void AppendStyle(string style)
        {
            if (!string.IsNullOrEmpty(style))
            {
                _sb.AppendFormat("{0}\r\n", style.Trim());
            }
        }
        /// <summary>
        /// Outputs the style.
        /// </summary>
        /// <returns>System.String.</returns>
        public static string OutputStyle()
        {
            return OutputStyle(true);
        }
        /// <summary>
        /// Outputs the style.
        /// </summary>
        /// <param name="includeStyleTag">if set to <c>true</c> [include style tag].</param>
        /// <returns>System.String.</returns>
        public static string OutputStyle(bool includeStyleTag)
        {
            string result = string.Empty;
            // Nothing was appended, so an empty string is returned and no empty style element is
            // written.
            if (_sb.Length > 0)
            {
                if (includeStyleTag)
                {
                    _sb.Insert(0, "<style type=\"text/css\">\r\n");
                    _sb.Append("\r\n</style>");
                }
                result = _sb.ToString();
                // Output drains the buffer, so each style is written only once.
                _sb.Clear();
                return result;
            }
            else
            {
                return result;
            }
        }
    }
}
