/*
 * Checks how plug-in libraries in the web root's Plugins folder join the MVC application. It
 * covers their registration with PluginManager, their routes, the precompiled Razor views
 * PluginBootstrapper serves, their menu scripts, and controller actions that stop at the database.
 * Start runs Application_Start once over the static route table. LoadPlugin adds a library's
 * IPlugin to PluginManager.Current.AllModules, and each test that adds one removes it again in
 * finally. SignIn puts a user in the online-user cache and installs a session holding its key on
 * HttpContext.Current, which the tests set back to null. The fake request and context classes
 * supply only the members that routing and view lookup read.
 */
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
using ZalvoLio.Business.BBS;
using ZalvoLio.Plugin.LorleVik;
using ZalvoLio.Plugin.QYHInterunitCircle.Controllers;

namespace ZalvoLio.Tests
{
    /// <summary>The plug-ins joined to the web application: their libraries under ~/Plugins, their controllers.</summary>
    // Runs in WebStartTests' collection (xunit's default name for it): both run the application's
    // start over the one static route table, so they must not run at the same time.
    [Collection("Test collection for ZalvoLio.Tests.WebStartTests")]
    public class WebPluginTests
    {
        /// <summary>
        /// MVC routing matches on AppRelativeCurrentExecutionFilePath without its leading "~/" plus
        /// PathInfo. A path of "/Plug_X/Index" becomes "~/Plug_X/Index", and PathInfo adds nothing.
        /// </summary>
        private class FakeRequest : HttpRequestBase
        {
            private readonly string _path;
            public FakeRequest(string path) { _path = path; }
            public override string AppRelativeCurrentExecutionFilePath { get { return "~" + _path; } }
            public override string PathInfo { get { return ""; } }
        }

        /// <summary>
        /// Only Request is overridden; any other HttpContextBase member keeps the base behaviour,
        /// which throws NotImplementedException.
        /// </summary>
        private class FakeContext : HttpContextBase
        {
            private readonly HttpRequestBase _request;
            public FakeContext(string path) { _request = new FakeRequest(path); }
            public override HttpRequestBase Request { get { return _request; } }
        }

        /// <summary>A request as MVC's view engines read it when they pick a display mode (a desktop browser).</summary>
        private class ViewRequest : HttpRequestBase
        {
            /// <summary>
            /// The browser override looks at cookies, so the request returns a real empty
            /// collection rather than the base member, which throws.
            /// </summary>
            private readonly HttpCookieCollection _cookies = new HttpCookieCollection();
            public override HttpCookieCollection Cookies { get { return _cookies; } }
            public override string UserAgent { get { return "test"; } }
            public override HttpBrowserCapabilitiesBase Browser
            {
                // The capability isMobileDevice is "false", so the mobile display mode does not
                // apply and the default view path is chosen.
                get { return new HttpBrowserCapabilitiesWrapper(new HttpBrowserCapabilities { Capabilities = new System.Collections.Hashtable { { "isMobileDevice", "false" } } }); }
            }
        }

        /// <summary>
        /// Exists so that reads of Response.Cookies find an empty collection.
        /// </summary>
        private class ViewResponse : HttpResponseBase
        {
            private readonly HttpCookieCollection _cookies = new HttpCookieCollection();
            public override HttpCookieCollection Cookies { get { return _cookies; } }
        }

        /// <summary>
        /// Inside this test class, this nested type hides System.Web.Mvc.ViewContext, so "new
        /// ViewContext()" below makes this fake context. Items is a real Hashtable because the
        /// browser override may store its result there.
        /// </summary>
        private class ViewContext : HttpContextBase
        {
            private readonly HttpRequestBase _request = new ViewRequest();
            private readonly HttpResponseBase _response = new ViewResponse();
            public override HttpResponseBase Response { get { return _response; } }
            private readonly System.Collections.IDictionary _items = new System.Collections.Hashtable();
            public override HttpRequestBase Request { get { return _request; } }
            public override System.Collections.IDictionary Items { get { return _items; } }
        }

        /// <summary>The web application's start (its routes), run once, before any request of these tests.</summary>
        internal static void Start()
        {
            // A "Default" route means the start has already run. Running it again would map the
            // named routes a second time, and the route collection refuses a name that is already
            // present.
            if (RouteTable.Routes["Default"] != null)
                return;
            var app = new ZalvoLio.Web.MvcApplication();
            // Application_Start is a non-public instance method, so it is invoked by reflection on
            // a fresh MvcApplication with no hosting environment.
            typeof(ZalvoLio.Web.MvcApplication).GetMethod("Application_Start", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(app, null);
        }

        /// <summary>The plug-in library of the web root's Plugins folder, added to the loaded modules as the plug-in loader adds it (the caller removes it).</summary>
        internal static IPlugin LoadPlugin(string library)
        {
            Start();
            // The file is read only for its assembly name. The library is then loaded by full
            // name, so it must resolve from the test's probing path, as it would in the
            // application.
            Assembly assembly = Assembly.Load(AssemblyName.GetAssemblyName(Path.Combine(WebViewTests.WebRoot(), "Plugins", library)).FullName);
            // GetInterface matches the interface by name, not by type identity. Single throws
            // unless the library holds exactly one such type.
            var plugin = (IPlugin)Activator.CreateInstance(assembly.GetTypes().Single(t => t.GetInterface(typeof(IPlugin).Name) != null));
            // This mirrors the plug-in loader. The entry is left in the shared PluginManager until
            // the caller removes it.
            PluginManager.Current.AllModules.Add(plugin, assembly);
            return plugin;
        }

        /// <summary>A request whose session holds the token of a signed-in user, as the login leaves it.</summary>
        internal static void SignIn()
        {
            Start();
            // The web application's settings (setup.config, pointed at 127.0.0.1), as the site reads them.
            var config = ZalvoLio.Frame.Configuration.Configuration.Instance;
            // The configuration singleton is swapped only when it has no connection string. The
            // swap writes the private static m_Instance, so every later test in the process sees
            // setup.config's settings.
            if (config.Setting == null || config.Setting.DBConfigInfo == null || string.IsNullOrWhiteSpace(config.Setting.DBConfigInfo.ConStr))
                typeof(ZalvoLio.Frame.Configuration.Configuration).GetField("m_Instance", BindingFlags.Static | BindingFlags.NonPublic)
                    .SetValue(null, new ZalvoLio.Frame.Configuration.Configuration(Path.Combine(WebViewTests.WebRoot(), "setup.config")));
            // The Guid makes each call's cache key unique, so users added by earlier calls never
            // answer for this one.
            var user = new LoginUserInfo { TypeID = "00001", LoginName = "tester", CacheKey = "webplugin-test-" + Guid.NewGuid().ToString("N") };
            typeof(OnlineUserManager).GetMethod("AddUserToCache", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(OnlineUserManager.Instance, new object[] { user });
            var context = new HttpContext(new HttpRequest("", "http://localhost/", ""), new HttpResponse(new StringWriter()));
            var items = new SessionStateItemCollection();
            // This session holds the cache key text, not the user object; code reading the user
            // then finds it in the online-user cache.
            items["CRM_USERINFO"] = user.CacheKey;
            SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("test", items,
                new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            HttpContext.Current = context;
        }

        /// <summary>A plug-in whose menu is the given items, each shown.</summary>
        private class MenuPlugin : IPlugin
        {
            /// <summary>
            /// The given items become the whole menu. MenuVisible answers true for every item, so
            /// MakePlugMenu drops none; the validator, the register and the requirement list are
            /// null.
            /// </summary>
            public MenuPlugin(params PluginMenuItem[] menu) { Menu = menu.ToList(); }
            public string Title { get { return "menu"; } }
            public string Name { get { return "menu"; } }
            public Version Version { get { return new Version(1, 0); } }
            public string EntryControllerName { get { return "Plug_Menu"; } }
            public string ProductTag { get { return "menu"; } }
            public System.Collections.Generic.List<PluginMenuItem> Menu { get; private set; }
            public IPluginValidate PluginValidate { get { return null; } }
            public IPluginRegister PluginRegister { get { return null; } }
            public System.Collections.Generic.List<PlugRequriedInfo> PlugRequriedInfo { get { return null; } }
            public string PlugDescription { get { return ""; } }
            public bool MenuVisible(bool isAdmin, string Identity, PluginMenuItem item) { return true; }
            public string SQL { get { return ""; } }
            public bool IsNeedRegister { get { return false; } }
        }

        [Fact]
        public void ATopLevelCrmActionMenuItemOpensTheCrmPageAsInASubmenu()
        {
            SignIn();
            try
            {
                // A top-level item with CRMAction and an item with the same action inside a
                // submenu must give the same script. In both cases "/Customer/List" becomes
                // "~/Customer/List/".
                var top = new PluginMenuItem { Caption = "List", Action = "/Customer/List", CRMAction = true, Shape = MenuShape.Item };
                var sub = new PluginMenuItem { Caption = "Menu", Shape = MenuShape.Item, SubMenu = new System.Collections.Generic.List<PluginMenuItem>
                    { new PluginMenuItem { Caption = "List", Action = "/Customer/List", CRMAction = true } } };
                var menus = ZalvoLio.Web.ViewHelper.MakePlugMenu(new MenuPlugin(top, sub));
                // menus[0] is the top-level item; menus[1] is the "Menu" entry, whose only submenu
                // item is checked.
                Assert.Equal("~/Customer/List/", menus[0].MenuScript);
                Assert.Equal("~/Customer/List/", menus[1].SubMenu.Single().MenuScript);
            }
            finally
            {
                HttpContext.Current = null;
            }
        }

        [Fact]
        public void PublicPoolMoveToPoolReachesTheDatabase()
        {
            SignIn();
            try
            {
                // "1,2" is passed as a comma-separated id list; the controller catches the
                // data-layer failure and returns it in its JSON result.
                var result = new PublicPoolController().MoveToPool("1,2");
                // No SQL Server here: the pool's DAL call fails and the controller hands the error back.
                var error = typeof(ZalvoLio.Common.Web.CrmJsonResult).GetField("_errorInfo", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(result);
                // The error object of CrmJsonResult sits in the private field _errorInfo, and its
                // message is read through reflection. "Connect" is matched case-sensitively.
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
        public void InterunitCircleRequestRatingReachesTheDatabase()
        {
            SignIn();
            try
            {
                // The request and rating ids are both 1 and the remark is "good"; the load of the
                // request fails first.
                var result = new ZalvoLio.Plugin.QYHInterunitCircle.Controllers.Plug_QYHInterunitCircleController().SaveServiceRequestEvaluate(1, 1, "good");
                // No SQL Server here: loading the request fails and the controller hands the error back.
                var error = typeof(ZalvoLio.Common.Web.CrmJsonResult).GetField("_errorInfo", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(result);
                Assert.NotNull(error);
                Assert.Contains("Connect", (string)error.GetType().GetProperty("message").GetValue(error));
            }
            finally
            {
                HttpContext.Current = null;
            }
        }

        /// <summary>
        /// Each row gives a library, a controller in it, and a page that has no .cshtml file under
        /// the web root.
        /// </summary>
        [Theory]
        [InlineData("ZalvoLio.Plugin.CallCenter.dll", typeof(ZalvoLio.Plugin.HelpMeManage.Controllers.Plug_HelpMeController), "HelpMeKFList")]
        [InlineData("ZalvoLio.Plugin.PublicPoolManage.dll", typeof(PublicPoolController), "MyPublicPoolList")]
        public void PluginBootstrapperServesAPluginsPrecompiledView(string library, Type controllerType, string view)
        {
            // Strips the "Controller" suffix, for example Plug_HelpMeController gives Plug_HelpMe,
            // which is the route value and the views folder name.
            string controller = controllerType.Name.Substring(0, controllerType.Name.Length - "Controller".Length);
            IPlugin plugin = LoadPlugin(library);
            try
            {
                // Runs after LoadPlugin has added the library to AllModules.
                PluginBootstrapper.Initialize();
                var routeData = new RouteData();
                routeData.Values["controller"] = controller;
                // FindView reads only the controller route value and the fake context, so no
                // action or real request is needed.
                var context = new ControllerContext(new ViewContext(), routeData, (ControllerBase)Activator.CreateInstance(controllerType));
                // Its page has no .cshtml file under the web root: the view comes from the plug-in library.
                Assert.False(File.Exists(Path.Combine(WebViewTests.WebRoot(), "Views", controller, view + ".cshtml")));
                ViewEngineResult found = ViewEngines.Engines.FindView(context, view, null);
                Assert.NotNull(found.View);
                // The ViewPath is the virtual path the precompiled page declares, for example
                // "~/Views/Plug_HelpMe/HelpMeKFList.cshtml".
                Assert.Equal("~/Views/" + controller + "/" + view + ".cshtml", ((RazorView)found.View).ViewPath);
            }
            finally
            {
                // Removed even when an assertion fails, so later tests do not see the plug-in.
                PluginManager.Current.AllModules.Remove(plugin);
            }
        }

        [Fact]
        public void EachInterunitCirclePageFindsItsPrecompiledView()
        {
            IPlugin plugin = LoadPlugin("ZalvoLio.Plugin.QYHInterunitCircle.dll");
            Assembly assembly = plugin.GetType().Assembly;
            try
            {
                PluginBootstrapper.Initialize();
                // Each precompiled Razor page carries a PageVirtualPathAttribute naming its path;
                // the attributes of every type in the library are collected here.
                var paths = assembly.GetTypes().SelectMany(t => t.GetCustomAttributes(typeof(System.Web.WebPages.PageVirtualPathAttribute), false))
                    .Cast<System.Web.WebPages.PageVirtualPathAttribute>().Select(a => a.VirtualPath).ToList();
                // The library is expected to hold exactly 38 pages; adding or removing a page
                // changes this count.
                Assert.Equal(38, paths.Count);
                foreach (string path in paths)
                {
                    // A path "~/Views/Ctrl/Page.cshtml" splits into "~", "Views", "Ctrl" and
                    // "Page.cshtml", so parts[2] is the controller folder and parts[3] the file.
                    string[] parts = path.Split('/');
                    var routeData = new RouteData();
                    routeData.Values["controller"] = parts[2];
                    // The controller instance is the same for every page; only the route's
                    // controller value decides which folder is searched.
                    var context = new ControllerContext(new ViewContext(), routeData, new Plug_QYHInterunitCircleController());
                    // One view a page: no .cshtml file beside the precompiled one.
                    Assert.False(File.Exists(Path.Combine(WebViewTests.WebRoot(), "Views", parts[2], parts[3])), path);
                    // The page name is passed without its extension, as actions name their views.
                    ViewEngineResult found = ViewEngines.Engines.FindView(context, Path.GetFileNameWithoutExtension(parts[3]), null);
                    Assert.Equal(path, ((RazorView)found.View).ViewPath);
                }
            }
            finally
            {
                PluginManager.Current.AllModules.Remove(plugin);
            }
        }

        private class TopicDal : BBsTopicManagerDAL
        {
            /// <summary>
            /// Returns the supplied database instead of the configured one, so the DAL's commands
            /// reach the fake.
            /// </summary>
            private readonly Microsoft.Practices.EnterpriseLibrary.Data.Database _db;
            public TopicDal(Microsoft.Practices.EnterpriseLibrary.Data.Database db) { _db = db; }
            protected override Microsoft.Practices.EnterpriseLibrary.Data.Database DbInstance { get { return _db; } }
        }

        [Fact]
        public void CircleTopicDetailListsTheTopicsEmployeeStylesAndTheirNames()
        {
            SignIn();
            try
            {
                // The fake answers every command with one table of two styles, each with a name,
                // and records the commands it ran.
                var db = new DalBllTests.FakeDatabase
                {
                    OnExecute = cmd =>
                    {
                        var table = new System.Data.DataTable();
                        table.Columns.Add("EmployeeStyle");
                        table.Columns.Add("EmployeeStyleName");
                        table.Rows.Add("3", "dealer");
                        table.Rows.Add("5", "repairer");
                        var ds = new System.Data.DataSet();
                        ds.Tables.Add(table);
                        return ds;
                    }
                };
                var manager = new BBsTopicManager(new LoginUserInfo { TypeID = "00001" });
                // The manager's data layer sits in the private field DAL, which is replaced by
                // reflection.
                typeof(BBsTopicManager).GetField("DAL", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(manager, new TopicDal(db));
                var topic = new BbsTopicInfo { TypeID = "T1" };
                // GetModel is private and is invoked with the manager and the topic; it fills the
                // topic's style lists from the query.
                typeof(Plug_QYHInterunitCircleController).GetMethod("GetModel", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(new Plug_QYHInterunitCircleController(), new object[] { manager, topic });
                // Exactly one command must run, carrying the topic's TypeID as @BbsTypeID.
                Assert.Equal("T1", db.Executed.Single().Parameters["@BbsTypeID"].Value);
                Assert.Equal(new[] { "3", "5" }, topic.CircleStyle);
                Assert.Equal(new[] { "dealer", "repairer" }, topic.CircleStyleName);
            }
            finally
            {
                HttpContext.Current = null;
            }
        }

        [Fact]
        public void RequestDistributionNeedsADepartmentAnExecutorAServiceTypeAndACustomerBeforeTheDatabase()
        {
            SignIn();
            try
            {
                var controller = new Plug_QYHInterunitCircleController();
                // DistriBatch is private. The wrapper passes 0 and 0 for its two integer
                // arguments, and reflection wraps any exception in TargetInvocationException.
                MethodInfo distriBatch = typeof(Plug_QYHInterunitCircleController).GetMethod("DistriBatch", BindingFlags.Instance | BindingFlags.NonPublic);
                Func<string, string, string, ServiceRequestInfo, bool, DistributionResultInfo> run = (dept, excutor, style, request, isBatch) =>
                    (DistributionResultInfo)distriBatch.Invoke(controller, new object[] { dept, excutor, style, request, 0, 0, isBatch });

                // In a batch a missing value is the request's result; the request's own executor counts when the page gives none.
                DistributionResultInfo noDepartment = run("", "E1", "S1", new ServiceRequestInfo { Id = 7 }, true);
                // In batch mode a missing department is reported in the result (IsSuccess false)
                // instead of being thrown.
                Assert.False(noDepartment.IsSuccess);
                Assert.Equal("请选择服务部门。", noDepartment.ResultMessage);
                // Here the page gives no executor, but the request's own executor E2 fills the
                // gap, so the check goes on and stops at the missing service type.
                Assert.Equal("请选择服务类型。", run("D1", "", "", new ServiceRequestInfo { Id = 7, ExcutorTypeID = "E2" }, true).ResultMessage);
                // A single request is stopped with the message.
                var single = Assert.Throws<TargetInvocationException>(() => run("D1", "", "S1", new ServiceRequestInfo { Id = 7 }, false));
                // Outside batch mode the same kind of check throws, and the message is the inner
                // exception's.
                Assert.Equal("请选择服务处理人。", single.InnerException.Message);
                // The service is made for the request's customer.
                Assert.Equal("服务客户不能为空。", run("D1", "E1", "S1", new ServiceRequestInfo { Id = 7 }, true).ResultMessage);
                // With all four the service is made (its template first): no SQL Server here.
                var written = Assert.Throws<TargetInvocationException>(() => run("D1", "E1", "S1", new ServiceRequestInfo { Id = 7, InterunitTypeId = "C1" }, true));
                // With the customer C1 as well, every check passes and the service is written,
                // failing at the database connection.
                Assert.Contains("Connect", written.InnerException.Message);
            }
            finally
            {
                HttpContext.Current = null;
            }
        }

        [Fact]
        public void EachPluginLibraryRegistersItsPluginAndItsRouteReachesItsController()
        {
            // Exactly four plug-in libraries are expected under the web root.
            string folder = Path.Combine(WebViewTests.WebRoot(), "Plugins");
            var libraries = Directory.GetFiles(folder, "*.dll");
            Assert.Equal(4, libraries.Length);
            Start();
            // The entry controllers are looked for only in the web application's assembly and
            // PluginManager's assembly, among concrete IController types.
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
                    // GetModule must find the very instance just added, by its ProductTag.
                    Assert.Same(plugin, PluginManager.Current.GetModule(plugin.ProductTag));
                    // The entry controller's Index path must route to a controller value equal to
                    // EntryControllerName. Assert.Single then requires exactly one type named
                    // "<entry>Controller".
                    RouteData route = RouteTable.Routes.GetRouteData(new FakeContext("/" + plugin.EntryControllerName + "/Index"));
                    Assert.Equal(plugin.EntryControllerName, route.Values["controller"]);
                    Assert.Single(controllerTypes, t => t.Name == plugin.EntryControllerName + "Controller");
                    // Each menu page: its route reaches the controller's action, whose view stands where
                    // MVC's Razor engine looks (~/Views/{controller}/{action}.cshtml).
                    foreach (var item in (plugin.Menu ?? new System.Collections.Generic.List<PluginMenuItem>()).Where(m => m.SubMenu != null).SelectMany(m => m.SubMenu).Where(m => !string.IsNullOrEmpty(m.Action)))
                    {
                        // Each submenu action is appended to the entry path, for example "/List"
                        // gives "/<entry>/List". The action route value must equal the action with
                        // its slashes trimmed.
                        RouteData page = RouteTable.Routes.GetRouteData(new FakeContext("/" + plugin.EntryControllerName + item.Action));
                        string action = (string)page.Values["action"];
                        Assert.Equal(item.Action.Trim('/'), action);
                        // The view is a .cshtml file there or a precompiled view of the plug-in library for that path.
                        string path = "~/Views/" + plugin.EntryControllerName + "/" + action + ".cshtml";
                        // A page passes with either a .cshtml file under the web root or a
                        // precompiled page in this library that declares the same virtual path.
                        Assert.True(File.Exists(Path.Combine(WebViewTests.WebRoot(), "Views", plugin.EntryControllerName, action + ".cshtml"))
                            || assembly.GetTypes().Any(t => t.GetCustomAttributes(typeof(System.Web.WebPages.PageVirtualPathAttribute), false)
                                .Cast<System.Web.WebPages.PageVirtualPathAttribute>().Any(a => a.VirtualPath == path)), item.Action);
                    }
                }
                finally
                {
                    // Each library's plug-in is removed before the next is loaded, so GetModule
                    // never finds an earlier one.
                    PluginManager.Current.AllModules.Remove(plugin);
                }
            }
        }
    }
}
