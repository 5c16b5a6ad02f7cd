using System.Web.Mvc;

namespace ZalvoLio.Common.Web
{
    /// <summary>
    /// 视图中以 this.IncludeUIModule(...) 引入模块资源
    /// </summary>
    public static class ResourceRefPageExtensions
    {
        /// <summary>
        /// 引入指定模块的资源（同 ResourceRef.IncludeUIModule，页面即视图本身）
        /// </summary>
        public static void IncludeUIModule(this WebViewPage page, params UIModuleType[] modules)
        {
            ResourceRef.IncludeUIModule(page, modules);
        }
    }
}
