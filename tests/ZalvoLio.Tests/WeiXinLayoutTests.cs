using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using System.Web.WebPages;
using Xunit;
using ZalvoLio.Frame.Plugin;
using ZalvoLio.Plugin.QYHInterunitCircle.Controllers;

namespace ZalvoLio.Tests
{
    /// <summary>The WeChat pages' layout (CRMWeiXinBaseController.GetLayout) and the shared WeChat partials, under a first-commit WeChat view.</summary>
    [Collection("Test collection for ZalvoLio.Tests.WebStartTests")]
    public class WeiXinLayoutTests
    {
        [Fact]
        public void CommunicateProgressPageRendersInTheWeChatLayoutWithItsPartials()
        {
            IPlugin plugin = WebPluginTests.LoadPlugin("ZalvoLio.Plugin.QYHInterunitCircle.dll");
            // The layout and the page's partials compiled as ASP.NET compiles them (WidgetLayoutTests' pages); the layout is
            // found by its path, the partials by the plug-in's view engine, beside its precompiled views.
            string[] paths = new[] { "WeiXinLayoutBase", "EmotionViewForWeiXin", "AnnexOperationForWeiXin", "LocationForWeiXin", "ToScheduleViewForWeiXin" }
                .Select(v => "~/Views/Shared/" + v + ".cshtml").ToArray();
            var pages = new WidgetLayoutTests.Pages(paths);
            VirtualPathFactoryManager.RegisterVirtualPathFactory(pages);
            object engine = typeof(BoC.Web.Mvc.PrecompiledViews.ApplicationPartRegistry).GetField("Engine", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            var views = (Dictionary<string, Type>)engine.GetType().GetField("Views", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(engine);
            try
            {
                PluginBootstrapper.Initialize();
                foreach (string path in paths.Skip(1))
                    views[path] = pages.CreateInstance(path).GetType();
                var controller = new WeiXinApp_InterunitCircleInSideController();
                var routeData = new RouteData();
                routeData.Values["controller"] = "WeiXinApp_InterunitCircleInSide";
                // A request as the host hands it (WidgetLayoutTests' worker), at the application path "/" that ResourceRef reads.
                ApplicationVirtualPath.ForResourceRef();
                var http = new HttpContext(new WidgetLayoutTests.Worker());
                http.Request.Browser = new HttpBrowserCapabilities { Capabilities = new System.Collections.Hashtable { { "browser", "Chrome" }, { "majorversion", "60" }, { "isMobileDevice", "false" } } };
                controller.ControllerContext = new ControllerContext(new HttpContextWrapper(http), routeData, controller);
                // What the action and UserExists hand the view (the WeChat settings come from the database, not here).
                controller.ViewBag.Layout = "~/Views/Shared/WeiXinLayoutBase.cshtml";
                controller.ViewBag.CommunicateId = 7;
                controller.ViewBag.DisabledWeiXin = false;
                controller.ViewBag.jsSdkConfig = new ZalvoLio.Frame.WeixinQYH.Model.WeiXinJsSdkConfig { Signature = "s" };
                controller.ViewBag.EnableSchedule = false;
                // Found with no current request, as WebPluginTests finds views: the engines keep no location cache then.
                ViewEngineResult found = ViewEngines.Engines.FindView(controller.ControllerContext, "CommunicateProgressOperate", null);
                HttpContext.Current = http;
                // Rendered as RazorView renders it, without the _ViewStart lookup (no host's file system here; the view sets its own layout).
                var view = (WebViewPage)Activator.CreateInstance((Type)found.View.GetType().GetField("_type", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(found.View));
                var writer = new StringWriter();
                view.VirtualPath = ((RazorView)found.View).ViewPath;
                view.ViewContext = new ViewContext(controller.ControllerContext, found.View, controller.ViewData, controller.TempData, writer);
                view.ViewData = controller.ViewData;
                view.InitHelpers();
                view.ExecutePageHierarchy(new WebPageContext(view.ViewContext.HttpContext, null, null), writer, null);
                string page = writer.ToString();
                // The view's Body section inside the layout's body, with a partial's ViewData and the location's inputs in its form.
                Assert.Contains("<form id=\"form1\"", page.Substring(page.IndexOf("<body>")));
                Assert.Contains("InputBox Content", page);
                Assert.InRange(page.IndexOf("name=\"Address\""), page.IndexOf("<form id=\"form1\""), page.IndexOf("</form>"));
            }
            finally
            {
                foreach (string path in paths.Skip(1))
                    views.Remove(path);
                PluginManager.Current.AllModules.Remove(plugin);
                HttpContext.Current = null;
            }
        }
    }
}
