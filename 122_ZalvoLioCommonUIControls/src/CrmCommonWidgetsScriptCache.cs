/*
 * Collects script snippets for one view in the controller's ViewData, under two keys, and later
 * writes them out once. AppendScript trims each snippet and adds it, followed by CRLF, to one of
 * two StringBuilders. The first buffer is wrapped into a single jQuery $(function(){...}) block
 * inside a script tag. The second buffer is emitted as-is after the first. Each snippet must be
 * appended before OutputScript runs in the same request, because output clears the keys.
 */
using System;
using System.Linq;
using System.Text;
using System.Web.Mvc;

namespace ZalvoLio.Common.UIControls
{
    /// <summary>
    /// Widget类，用于缓存页面中使用CRM Common Control时设置的Script
    /// </summary>
    public static class CrmCommonWidgetsScriptCache
    {
        /// <summary>
        /// ViewData key for snippets that are grouped into the shared document-ready block.
        /// </summary>
        private static string _Script1 = "_WidgetScript1";

        /// <summary>
        /// ViewData key for snippets written raw, which must carry their own tags.
        /// </summary>
        private static string _Script2 = "_WidgetScript2";

        /// <summary>
        /// CrmCommonQueryWidgets缓存中追加Script字符串
        /// </summary>
        /// <param name="script">脚本字符串</param>
        public static void AppendScript (WebViewPage page, string script, bool showInAloneTag = false)
        {
			// Null or empty input is ignored. A whitespace-only string still passes and, after
			// Trim, adds a bare CRLF.
			if (!string.IsNullOrEmpty(script))
			{
				if (showInAloneTag)
				{
					if (page.Html.ViewContext.Controller.ViewData[_Script2] == null)
					{
						page.Html.ViewContext.Controller.ViewData[_Script2] = new StringBuilder();
					}
				
					((StringBuilder)page.Html.ViewContext.Controller.ViewData[_Script2]).AppendFormat("{0}\r\n",script.Trim());
					// Returning here keeps a stand-alone snippet out of the grouped buffer.
					return;
				}
				
				if (page.Html.ViewContext.Controller.ViewData[_Script1] == null)
				{
					page.Html.ViewContext.Controller.ViewData[_Script1] = new StringBuilder();
				}

				((StringBuilder)page.Html.ViewContext.Controller.ViewData[_Script1]).AppendFormat("{0}\r\n",script.Trim());
			}
        }

        /// <summary>
        /// CrmCommonQueryWidgets缓存脚本输出到客户端
        /// </summary>
        public static string OutputScript(WebViewPage page)
        {
            return OutputScript(page, true);
        }

        /// <summary>
        /// CrmCommonQueryWidgets缓存脚本输出到客户端
        /// </summary>
        /// <param name="includeScriptTag">是否包含脚本标签</param>
        public static string OutputScript(WebViewPage page, bool includeScriptTag)
        {
			string script = string.Empty;
			StringBuilder builder = (StringBuilder)page.Html.ViewContext.Controller.ViewData[_Script1];
			if (builder != null && builder.Length > 0)
			{
				if (includeScriptTag)
				{
					// The wrapper is inserted into the cached builder itself. For example,
					// snippets "a()" and "b()" become the opening tag, "a()\r\nb()\r\n", then the
					// closing text.
					builder.Insert(0,"<script type=\"text/javascript\">\r\n//<![CDATA[\r\n$(function () {\r\n");
					builder.Append("\t});\r\n//]]>\r\n</script>");
				}

				script = builder.ToString(); ;

				// Clearing the key stops a second output call from repeating or re-wrapping the
				// same snippets.
				page.Html.ViewContext.Controller.ViewData[_Script1] = null;
			}

			builder = (StringBuilder)page.Html.ViewContext.Controller.ViewData[_Script2];
			if (builder != null && builder.Length > 0)
			{
				// Raw snippets always follow a CRLF, so the result starts with CRLF when the
				// grouped buffer was empty.
				script = script + "\r\n" + builder.ToString();
				page.Html.ViewContext.Controller.ViewData[_Script2] = null;
			}

			return script;
        }
    }
}
