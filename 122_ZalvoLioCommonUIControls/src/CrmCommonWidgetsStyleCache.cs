/*
 * Gathers CSS text for one view in the controller's ViewData and renders it once, mirroring the
 * script cache. AppendStyle trims each fragment and appends it with CRLF to either the grouped
 * buffer or the stand-alone buffer. OutputStyle puts the grouped fragments inside one style tag,
 * unless includeStyleTag is false. The stand-alone buffer comes after, unchanged. Each emitted key
 * is reset to null, so later appends start a new batch.
 */
using System;
using System.Linq;
using System.Text;
using System.Web.Mvc;

namespace ZalvoLio.Common.UIControls
{
    /// <summary>
    /// Widget类，用于缓存页面中使用CRM Common Control时设置的样式
    /// </summary>
    public static class CrmCommonWidgetsStyleCache
    {
        private static string _Style1 = "_WidgetStyle1";

        /// <summary>
        /// Buffer for CSS emitted without an added style tag, after the grouped block.
        /// </summary>
        private static string _Style2 = "_WidgetStyle2";

        /// <summary>
        /// CrmCommonQueryWidgets缓存中追加样式
        /// </summary>
        /// <param name="style">样式字符串</param>
        public static void AppendStyle (WebViewPage page, string style, bool showInAloneTag = false)
        {
			// Null or empty styles add nothing. The buffer is created lazily on the first real
			// fragment.
			if (!string.IsNullOrEmpty(style))
			{
				if (showInAloneTag)
				{
					if (page.Html.ViewContext.Controller.ViewData[_Style2] == null)
					{
						page.Html.ViewContext.Controller.ViewData[_Style2] = new StringBuilder();
					}
				
					((StringBuilder)page.Html.ViewContext.Controller.ViewData[_Style2]).AppendFormat("{0}\r\n",style.Trim());
					return;
				}
				
				if (page.Html.ViewContext.Controller.ViewData[_Style1] == null)
				{
					page.Html.ViewContext.Controller.ViewData[_Style1] = new StringBuilder();
				}

				((StringBuilder)page.Html.ViewContext.Controller.ViewData[_Style1]).AppendFormat("{0}\r\n",style.Trim());
			}
        }

        /// <summary>
        /// CrmCommonQueryWidgets缓存样式输出到客户端
        /// </summary>
        public static string OutputStyle(WebViewPage page)
        {
            return OutputStyle(page, true);
        }

        /// <summary>
        /// CrmCommonQueryWidgets缓存样式输出到客户端
        /// </summary>
        /// <param name="includeStyleTag">是否包含样式标签</param>
        public static string OutputStyle(WebViewPage page, bool includeStyleTag)
        {
			string style = string.Empty;
			StringBuilder builder = (StringBuilder)page.Html.ViewContext.Controller.ViewData[_Style1];
			if (builder != null && builder.Length > 0)
			{
				if (includeStyleTag)
				{
					// Insert at index 0 modifies the cached builder. This is harmless because its
					// key is cleared just after.
					builder.Insert(0,"<style type=\"text/css\">\r\n");
					builder.Append("\r\n</style>");
				}

				style = builder.ToString();;

				// Resetting the key means a repeat call returns only styles appended since this
				// output.
				page.Html.ViewContext.Controller.ViewData[_Style1] = null;
			}

			builder = (StringBuilder)page.Html.ViewContext.Controller.ViewData[_Style2];
			if (builder != null && builder.Length > 0)
			{
				// The CRLF separator is added even when no grouped styles were emitted.
				style = style + "\r\n" + builder.ToString();
				page.Html.ViewContext.Controller.ViewData[_Style2] = null;
			}

			return style;
        }
    }
}
