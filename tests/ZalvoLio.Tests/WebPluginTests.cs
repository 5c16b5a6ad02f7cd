using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using System.Web.SessionState;
using Xunit;
using ZalvoLio.Frame.Plugin;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.OnlineUser;
using ZalvoLio.Plugin.PublicPoolManage.Controllers;

namespace ZalvoLio.Tests
{
    /// <summary>The plug-ins joined to the web application: their libraries under ~/Plugins, their controllers.</summary>
    // Runs in WebStartTests' collection (xunit's default name for it): both run the application's
    // start over the one static route table, so they must not run at the same time.
    [Collection("Test collection for ZalvoLio.Tests.WebStartTests")]
    public class WebPluginTests
    {
        private class FakeRequest : HttpRequestBase
        {
            private readonly string _path;
            public FakeRequest(string path) { _path = path; }
            public override string AppRelativeCurrentExecutionFilePath { get { return "~" + _path; } }
            public override string PathInfo { get { return ""; } }
        }

        private class FakeContext : HttpContextBase
        {
            private readonly HttpRequestBase _request;
            public FakeContext(string path) { _request = new FakeRequest(path); }
            public override HttpRequestBase Request { get { return _request; } }
        }

        /// <summary>The web application's start (its routes), run once, before any request of these tests.</summary>
        private static void Start()
        {
            if (RouteTable.Routes["Default"] != null)
                return;
            var app = new ZalvoLio.Web.MvcApplication();
            typeof(ZalvoLio.Web.MvcApplication).GetMethod("Application_Start", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(app, null);
        }

        /// <summary>A request whose session holds the token of a signed-in user, as the login leaves it.</summary>
        private static void SignIn()
        {
            Start();
            // The web application's settings (setup.config, pointed at 127.0.0.1), as the site reads them.
            var config = ZalvoLio.Frame.Configuration.Configuration.Instance;
            if (config.Setting == null || config.Setting.DBConfigInfo == null || string.IsNullOrWhiteSpace(config.Setting.DBConfigInfo.ConStr))
                typeof(ZalvoLio.Frame.Configuration.Configuration).GetField("m_Instance", BindingFlags.Static | BindingFlags.NonPublic)
                    .SetValue(null, new ZalvoLio.Frame.Configuration.Configuration(Path.Combine(WebViewTests.WebRoot(), "setup.config")));
            var user = new LoginUserInfo { TypeID = "00001", LoginName = "tester", CacheKey = "webplugin-test" };
            typeof(OnlineUserManager).GetMethod("AddUserToCache", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(OnlineUserManager.Instance, new object[] { user });
            var context = new HttpContext(new HttpRequest("", "http://localhost/", ""), new HttpResponse(new StringWriter()));
            var items = new SessionStateItemCollection();
            items["CRM_USERINFO"] = user.CacheKey;
            SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("test", items,
                new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            HttpContext.Current = context;
        }

        [Fact]
        public void PublicPoolMoveToPoolReachesTheDatabase()
        {
            SignIn();
            try
            {
                var result = new PublicPoolController().MoveToPool("1,2");
                // No SQL Server here: the pool's DAL call fails and the controller hands the error back.
                var error = typeof(ZalvoLio.Common.Web.CrmJsonResult).GetField("_errorInfo", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(result);
                Assert.NotNull(error);
                string message = (string)error.GetType().GetProperty("message").GetValue(error);
                Assert.Contains("Connect", message);
            }
            finally
            {
                HttpContext.Current = null;
            }
        }

        [Fact]
        public void EachPluginLibraryRegistersItsPluginAndItsRouteReachesItsController()
        {
            string folder = Path.Combine(WebViewTests.WebRoot(), "Plugins");
            var libraries = Directory.GetFiles(folder, "*.dll");
            Assert.Equal(3, libraries.Length);
            Start();
            var controllerTypes = typeof(ZalvoLio.Web.MvcApplication).Assembly.GetTypes()
                .Concat(typeof(PluginManager).Assembly.GetTypes())
                .Where(t => typeof(IController).IsAssignableFrom(t) && !t.IsAbstract).ToList();
            foreach (string file in libraries)
            {
                // As PreApplicationInit does: load by name, take the library's IPlugin type.
                Assembly assembly = Assembly.Load(AssemblyName.GetAssemblyName(file).FullName);
                Type type = assembly.GetTypes().Single(t => t.GetInterface(typeof(IPlugin).Name) != null);
                var plugin = (IPlugin)Activator.CreateInstance(type);
                PluginManager.Current.AllModules.Add(plugin, assembly);
                try
                {
                    Assert.Same(plugin, PluginManager.Current.GetModule(plugin.ProductTag));
                    RouteData route = RouteTable.Routes.GetRouteData(new FakeContext("/" + plugin.EntryControllerName + "/Index"));
                    Assert.Equal(plugin.EntryControllerName, route.Values["controller"]);
                    Assert.Single(controllerTypes, t => t.Name == plugin.EntryControllerName + "Controller");
                    // Each menu page: its route reaches the controller's action, whose view stands where
                    // MVC's Razor engine looks (~/Views/{controller}/{action}.cshtml).
                    foreach (var item in (plugin.Menu ?? new System.Collections.Generic.List<PluginMenuItem>()).Where(m => m.SubMenu != null).SelectMany(m => m.SubMenu).Where(m => !string.IsNullOrEmpty(m.Action)))
                    {
                        RouteData page = RouteTable.Routes.GetRouteData(new FakeContext("/" + plugin.EntryControllerName + item.Action));
                        string action = (string)page.Values["action"];
                        Assert.Equal(item.Action.Trim('/'), action);
                        Assert.True(File.Exists(Path.Combine(WebViewTests.WebRoot(), "Views", plugin.EntryControllerName, action + ".cshtml")), item.Action);
                    }
                }
                finally
                {
                    PluginManager.Current.AllModules.Remove(plugin);
                }
            }
        }
    }
}
