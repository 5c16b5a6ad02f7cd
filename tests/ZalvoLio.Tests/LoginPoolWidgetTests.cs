/*
 * Web tests run in-process on fake HttpContextBase types. They check route matching and MVC action
 * lookup for the URLs a sign-in lands on, and that the public pool picker actions fail at the
 * database connection. They also render the hardware-binding limit page from a Razor view compiled
 * at run time. Request, Response and Context supply only the members that the routing, controller
 * and view code here read, and Response collects the rendered HTML in a StringWriter. The
 * Collection attribute puts this class in the same xUnit collection as the web start tests, so its
 * tests do not run in parallel with them.
 */
using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.Mvc;
using System.Web.Mvc.Razor;
using System.Web.Razor;
using System.Web.Routing;
using System.Xml.Linq;
using Xunit;
using ZalvoLio.Common.Resources;
using ZalvoLio.Model;
using ZalvoLio.Plugin.BindHardware;
using ZalvoLio.Plugin.PublicPoolManage.AppCode.Model;
using ZalvoLio.Plugin.PublicPoolManage.Controllers;
using ZalvoLio.Web.Controllers;

namespace ZalvoLio.Tests
{
    /// <summary>
    /// Where a sign-in lands (the main page, the WeChat return), the public pool's customer picker,
    /// and the hardware-binding limit page's time widget.
    /// </summary>
    [Collection("Test collection for ZalvoLio.Tests.WebStartTests")]
    public class LoginPoolWidgetTests
    {
        private class Request : HttpRequestBase
        {
            private readonly string _path;
            private readonly HttpCookieCollection _cookies = new HttpCookieCollection();
            public Request(string path) { _path = path; }
            /// <summary>
            /// Routing matches on this value, so the path "/oauth/x" is seen as "~/oauth/x".
            /// </summary>
            public override string AppRelativeCurrentExecutionFilePath { get { return "~" + _path; } }
            public override string PathInfo { get { return ""; } }
            public override string HttpMethod { get { return "GET"; } }
            public override bool IsLocal { get { return false; } }
            public override string UserAgent { get { return "test"; } }
            public override HttpCookieCollection Cookies { get { return _cookies; } }
            public override HttpBrowserCapabilitiesBase Browser
            {
                // A new capabilities object is built on every read; its only capability is
                // isMobileDevice, set to false.
                get { return new HttpBrowserCapabilitiesWrapper(new HttpBrowserCapabilities { Capabilities = new System.Collections.Hashtable { { "isMobileDevice", "false" } } }); }
            }
        }

        private class Response : HttpResponseBase
        {
            public readonly StringWriter Body = new StringWriter();
            private readonly HttpCookieCollection _cookies = new HttpCookieCollection();
            public override TextWriter Output { get { return Body; } }
            public override HttpCookieCollection Cookies { get { return _cookies; } }
        }

        private class Context : HttpContextBase
        {
            private readonly HttpRequestBase _request;
            public readonly Response FakeResponse = new Response();
            /// <summary>
            /// Each context has its own Items table for per-request values.
            /// </summary>
            private readonly System.Collections.IDictionary _items = new System.Collections.Hashtable();
            public Context(string path) { _request = new Request(path); }
            public override HttpRequestBase Request { get { return _request; } }
            public override HttpResponseBase Response { get { return FakeResponse; } }
            public override System.Collections.IDictionary Items { get { return _items; } }
        }

        // The main page's URL that every PC login answers (UserLoginValidate, OAuthController,
        // ExternalController), and the WeChat OAuth return address as CRMWeiXinBaseController.AppUrl
        // writes it (lowercased): each is routed to an action that MVC finds.
        [Theory]
        [InlineData(ConstDefined.MainPageUrl, typeof(CrmMainFrameController), "MainPage")]
        [InlineData("~/oauth/weixinoauthlogin/", typeof(OAuthController), "WeiXinOAuthLogin")]
        public void ASignInLandsOnAnActionMvcFinds(string url, Type controllerType, string action)
        {
            WebPluginTests.Start();
            // The leading "~" is cut off here because Request puts it back.
            var http = new Context(url.Substring(1));
            RouteData route = RouteTable.Routes.GetRouteData(http);
            // The route value holds the controller name without the "Controller" suffix. The
            // comparison ignores case because the WeChat return URL is lowercased.
            Assert.Equal(controllerType.Name, route.Values["controller"] + "Controller", true);
            var context = new ControllerContext(http, route, (ControllerBase)Activator.CreateInstance(controllerType));
            // FindAction matches the action name without regard to case and checks the GET method
            // selectors. The MethodInfo name then gives the exact method that was chosen.
            var found = (ReflectedActionDescriptor)new ReflectedControllerDescriptor(controllerType).FindAction(context, (string)route.Values["action"]);
            Assert.Equal(action, found.MethodInfo.Name);
        }

        [Fact]
        public void PublicPoolPickerPagesAndListRunToTheDatabase()
        {
            // SignIn sets up a signed-in request; the finally block clears HttpContext.Current so
            // that context does not reach later tests.
            WebPluginTests.SignIn();
            try
            {
                var controller = new PublicPoolController();
                // No SQL Server here: the style tree and the template are read first, and the error view shows that failure.
                foreach (ActionResult page in new[] { controller.InterunitSelectIndex(true, null, true, null), controller.InterunitSelectDataList(true, null, true) })
                {
                    Assert.Equal("Error", ((ViewResult)page).ViewName);
                    // The Error view's model is the message text, so the connection failure
                    // appears in it as a string.
                    Assert.Contains("Connect", (string)((ViewResult)page).Model);
                }
                var list = controller.InterunitSelectDataList(new InterunitSearchFilter(), InterunitRangeType.PoolInterunit);
                // CrmJsonResult keeps its error in the private field _errorInfo, which is read by
                // reflection; the error object exposes a message property.
                var error = typeof(ZalvoLio.Common.Web.CrmJsonResult).GetField("_errorInfo", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(list);
                Assert.Contains("Connect", (string)error.GetType().GetProperty("message").GetValue(error));
            }
            finally
            {
                HttpContext.Current = null;
            }
        }

        /// <summary>The written view, compiled as ASP.NET compiles it (see WebViewTests), rendered by MVC's Razor view.</summary>
        private class CompiledView : RazorView
        {
            private readonly Type _type;
            /// <summary>
            /// No layout and no _ViewStart pages are used, so only LimitSetting.cshtml and the
            /// partial it calls are rendered.
            /// </summary>
            public CompiledView(ControllerContext context, string path, Type type) : base(context, path, null, false, null) { _type = type; }
            /// <summary>
            /// Rendering creates the page from the type compiled in memory rather than looking it
            /// up through BuildManager.
            /// </summary>
            public override void Render(ViewContext viewContext, TextWriter writer) { RenderView(viewContext, writer, Activator.CreateInstance(_type)); }
        }

        [Fact]
        public void LimitSettingRendersTheTimeWidgetWithTheStoredTimes()
        {
            string root = WebViewTests.WebRoot(), path = "~/Views/Plug_BindHardware/LimitSetting.cshtml", file = Path.Combine(root, "Views", "Plug_BindHardware", "LimitSetting.cshtml");
            var host = new MvcWebPageRazorHost(path, file);
            // The namespaces from Views/web.config are imported so that the view compiles against
            // the same usings as it does in the site.
            foreach (XElement ns in XDocument.Load(Path.Combine(root, "Views", "web.config")).Descendants("namespaces").Elements("add"))
                host.NamespaceImports.Add((string)ns.Attribute("namespace"));
            GeneratorResults generated;
            using (var reader = new StreamReader(file))
                generated = new RazorTemplateEngine(host).GenerateCode(reader, null, null, file);
            Assembly web = typeof(ZalvoLio.Web.MvcApplication).Assembly;
            // The references are every assembly the web application references, plus the
            // application itself, MVC, WebPages and Microsoft.CSharp, which dynamic members in the
            // view need.
            var refs = web.GetReferencedAssemblies().Select(n => Assembly.Load(n).Location)
                .Concat(new[] { web.Location, typeof(WebViewPage).Assembly.Location, typeof(System.Web.WebPages.WebPageBase).Assembly.Location, typeof(Microsoft.CSharp.RuntimeBinder.Binder).Assembly.Location });
            // Distinct drops paths that appear twice, and the assembly is built in memory only.
            CompilerResults compiled = new Microsoft.CSharp.CSharpCodeProvider().CompileAssemblyFromDom(new CompilerParameters(refs.Distinct().ToArray()) { GenerateInMemory = true }, generated.GeneratedCode);
            // Single throws unless the generated code holds exactly one WebViewPage type.
            Type page = compiled.CompiledAssembly.GetTypes().Single(t => typeof(WebViewPage).IsAssignableFrom(t));

            // The widget is the plug-in library's precompiled partial, registered as the plug-in loader registers it.
            BoC.Web.Mvc.PrecompiledViews.ApplicationPartRegistry.Register(typeof(ZalvoLio.Plugin.BindHardwareDLL.Views.Plug_BindHardware.TimeWidget).Assembly);
            var http = new Context("/Plug_BindHardware/LimitSetting");
            var route = new RouteData();
            route.Values["controller"] = "Plug_BindHardware";
            route.Values["action"] = "LimitSetting";
            var controller = new Plug_BindHardwareController();
            controller.ControllerContext = new ControllerContext(http, route, controller);
            // From 8:30 and 18:00, the widget is expected to select hours 8 and 18, and the hidden
            // inputs are expected to read "8:30" and "18:0", with the minutes not padded.
            var limit = new LimitInfo { EmployeeTypeID = "00001", AllowBeginTime = new DateTime(2026, 1, 1, 8, 30, 0), AllowEndTime = new DateTime(2026, 1, 1, 18, 0, 0) };
            // The ViewDataDictionary makes limit the model; ExecuteResult writes through
            // Response.Output, which is FakeResponse.Body.
            new ViewResult { View = new CompiledView(controller.ControllerContext, path, page), ViewData = new ViewDataDictionary(limit) }.ExecuteResult(controller.ControllerContext);

            string html = http.FakeResponse.Body.ToString();
            Assert.Contains("<select id=\"AllowBeginTime_Hour\" name=\"AllowBeginTime_Hour\">", html);
            Assert.Contains("<option value=\"8\" selected=\"selected\">8时</option>", html);
            Assert.Contains("<option value=\"18\" selected=\"selected\">18时</option>", html);
            // The hidden input carries the name that the POST action binds (LimitInfo.AllowBeginTime/AllowEndTime).
            Assert.Contains("name=\"AllowBeginTime\" value=\"8:30\"", html);
            Assert.Contains("name=\"AllowEndTime\" value=\"18:0\"", html);
        }
    }
}
