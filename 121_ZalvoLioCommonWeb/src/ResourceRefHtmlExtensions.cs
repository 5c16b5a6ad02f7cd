using System.Web.Mvc;

namespace ZalvoLio.Common.Web
{
    /// <summary>
    /// 视图中以 Html.IncludeUIModule(...) 引入模块资源
    /// </summary>
    public static class ResourceRefHtmlExtensions
    {
        /// <summary>
        /// 引入指定模块的资源（同 ResourceRef.IncludeUIModule，页面取自 HtmlHelper）
        /// </summary>
        public static void IncludeUIModule(this HtmlHelper html, params UIModuleType[] modules)
        {
            ResourceRef.IncludeUIModule((WebViewPage)html.ViewDataContainer, modules);
        }
    }
}
