using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.Hosting;
using System.Web.Mvc;
using System.Web.Mvc.Razor;
using System.Web.Razor;
using System.Web.Routing;
using System.Web.SessionState;
using System.Web.WebPages;
using System.Xml.Linq;
using Microsoft.CSharp;
using Xunit;
using ZalvoLio.Model;
using ZalvoLio.Plugin.PublicPoolManage.Controllers;
using ZalvoLio.PubBusiness.OnlineUser;
using ZalvoLio.Web.Controllers;

namespace ZalvoLio.Tests
{
    /// <summary>
    /// The widgets' Common calls up to their data call (no SQL Server here), and the layouts writing
    /// what a page's view registers (its modules' tags, its widgets' scripts) once a request.
    /// </summary>
    [Collection("HttpContext")]
    public class WidgetLayoutTests : IDisposable
    {
        private readonly CommonController _c = new CommonController();

        public WidgetLayoutTests()
        {
            _c.ControllerContext = new ControllerContext(new HttpContextWrapper(ErpK3Tests.SignIn("http://localhost/Common/")), new RouteData(), _c);
        }

        public void Dispose()
        {
            HttpContext.Current = null;
        }

        private static void AtTheDatabase(string message)
        {
            Assert.True(message.Contains("connection") || message == ZalvoLio.Common.Resources.UILang.Base.CONNSTRING_ISEMPTY, message);
        }

        [Fact]
        public void Praising_an_object_saves_the_evaluation()
        {
            AtTheDatabase(WebOfficeTests.JsonError(_c.SaveEvaluate(CrmBizObjectType.Activity, EvaluateType.Praise, "0000100001")));
        }

        [Fact]
        public void Evaluation_record_reads_who_evaluated()
        {
            var view = Assert.IsType<ViewResult>(_c.ObjectEvaluateRecord(CrmBizObjectType.Activity, EvaluateType.Praise, "0000100001"));
            Assert.Equal("Error", view.ViewName);
            AtTheDatabase((string)view.Model);
        }

        [Fact]
        public void Serial_number_box_reads_the_code_rule()
        {
            AtTheDatabase(WebOfficeTests.JsonError(_c.SerialNumberGenerate(CrmBizObjectType.Activity, 0)));
        }

        [Fact]
        public void Custom_detail_table_reads_the_form_value()
        {
            AtTheDatabase(WebOfficeTests.JsonError(_c.GetCustomDetailTableData("0000100001", FormDataType.Object, 12, 1)));
        }

        // ---- the layouts ----

        /// <summary>Pages by virtual path, compiled as ASP.NET compiles a view (as WebViewTests does).</summary>
        internal class Pages : IVirtualPathFactory
        {
            private readonly Dictionary<string, Type> Types = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);
            public Pages(params string[] paths)
            {
                string root = WebViewTests.WebRoot();
                var units = paths.Select(p =>
                {
                    var host = new MvcWebPageRazorHost(p, Path.Combine(root, p.Substring(2)));
                    foreach (var e in XDocument.Load(Path.Combine(root, "Views", "web.config")).Descendants("namespaces").Elements("add"))
                        host.NamespaceImports.Add((string)e.Attribute("namespace"));
                    using (var reader = new StreamReader(host.PhysicalPath))
                        return new RazorTemplateEngine(host).GenerateCode(reader, null, null, host.PhysicalPath).GeneratedCode;
                }).ToArray();
                Assembly web = typeof(ZalvoLio.Web.MvcApplication).Assembly;
                var refs = new HashSet<string> { web.Location, typeof(WebViewPage).Assembly.Location, typeof(WebPageBase).Assembly.Location,
                    typeof(HttpContext).Assembly.Location, typeof(Enumerable).Assembly.Location, typeof(Microsoft.CSharp.RuntimeBinder.Binder).Assembly.Location,
                    typeof(Uri).Assembly.Location };
                foreach (AssemblyName name in web.GetReferencedAssemblies())
                    refs.Add(Assembly.Load(name).Location);
                CompilerResults compiled = new CSharpCodeProvider().CompileAssemblyFromDom(new CompilerParameters(refs.ToArray()) { GenerateInMemory = true }, units);
                Assert.Empty(compiled.Errors.Cast<CompilerError>().Where(e => !e.IsWarning).Select(e => e.ErrorText));
                for (int i = 0; i < paths.Length; i++)
                    Types[paths[i]] = compiled.CompiledAssembly.GetType("ASP._Page_" + paths[i].Substring(2).Replace('/', '_').Replace('.', '_'), true);
            }
            public bool Exists(string virtualPath) { return Types.ContainsKey(virtualPath); }
            public object CreateInstance(string virtualPath) { return Activator.CreateInstance(Types[virtualPath]); }
        }

        /// <summary>A request as the host hands it: its paths map under the web root.</summary>
        internal class Worker : SimpleWorkerRequest
        {
            public Worker() : base("/", WebViewTests.WebRoot(), "PublicPool/PublicPoolLogIndex", "", new StringWriter()) { }
            public override string MapPath(string path) { return Path.Combine(WebViewTests.WebRoot(), path.TrimStart('/')); }
        }

        /// <summary>A request of the page through its controller, its view rendered with its layout as MVC's RazorView does.</summary>
        private static string Render(Pages pages, Action during = null)
        {
            const string viewPath = "~/Views/PublicPool/PublicPoolLogIndex.cshtml";
            // The site's virtual path that ResourceRef reads once from Web.config (RouterMapToVirtualModel false: the
            // application path "/"); the test host has no web configuration.
            ApplicationVirtualPath.ForResourceRef();
            var http = new HttpContext(new Worker());
            http.Request.Browser = new HttpBrowserCapabilities { Capabilities = new Hashtable { { "browser", "Chrome" }, { "majorversion", "60" }, { "isMobileDevice", "false" } } };
            HttpContext.Current = http;
            if (during != null)
                during();
            var controller = new PublicPoolController();
            var routeData = new RouteData();
            routeData.Values["controller"] = "PublicPool";
            controller.ControllerContext = new ControllerContext(new HttpContextWrapper(http), routeData, controller);
            var result = Assert.IsType<ViewResult>(controller.PublicPoolLogIndex("0000100001", "customer"));
            var writer = new StringWriter();
            var page = (WebViewPage)pages.CreateInstance(viewPath);
            page.VirtualPath = viewPath;
            page.ViewContext = new ViewContext(controller.ControllerContext, new RazorView(controller.ControllerContext, viewPath, null, false, null), result.ViewData, result.TempData, writer);
            page.ViewData = result.ViewData;
            page.InitHelpers();
            page.ExecutePageHierarchy(new WebPageContext(page.ViewContext.HttpContext, null, null), writer, null);
            return writer.ToString();
        }

        [Fact]
        public void A_page_carries_its_modules_tags_and_its_widgets_script_once_a_request()
        {
            var pages = new Pages("~/Views/PublicPool/PublicPoolLogIndex.cshtml", "~/Views/Shared/LayoutBase.cshtml");
            VirtualPathFactoryManager.RegisterVirtualPathFactory(pages);
            Func<string, string, int> count = (page, text) => page.Split(new[] { text }, StringSplitOptions.None).Length - 1;
            // A widget of 150 (its per-request cache) drawn during the first request.
            string first = Render(pages, () => ZalvoLio.Web.CrmCommonWidgets.PopupCalendar("d1", true, DateTime.Now));
            string second = Render(pages);
            foreach (string page in new[] { first, second })
            {
                // The modules' style tags in <head>; their script tags, then the widgets' start-up script
                // (122's cache: the customer box, the calendars), before the view's Script section.
                Assert.Equal(1, count(page.Substring(0, page.IndexOf("</head>")), "/Resources/css/crmbase-1.0.css"));
                Assert.Equal(1, count(page, "/Resources/jquery/jquery-1.11.1.js"));
                Assert.Equal(1, count(page, "window['StartDate']=new crm.widgets.DropDownListBox"));
                Assert.Equal(1, count(page, "window['InterunitTypeID']=drop_InterunitTypeID"));
                Assert.True(page.IndexOf("jquery-1.11.1.js") < page.IndexOf("window['StartDate']")
                    && page.IndexOf("window['StartDate']") < page.IndexOf("crm.widgets.DataViewHelper.getData"));
            }
            Assert.Equal(1, count(first, "window['d1']"));
            Assert.Equal(0, count(second, "window['d1']"));
        }
    }

    /// <summary>
    /// The application's virtual path, set as the test assembly loads: the host makes its virtual path
    /// provider (which the layouts' page lookup reads) once, when HostingEnvironment is first used, and
    /// only if this is already set, whichever test comes first.
    /// </summary>
    internal static class ApplicationVirtualPath
    {
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Set()
        {
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
        }

        /// <summary>The same path "/" where ResourceRef keeps it once read from Web.config, which the test host lacks.</summary>
        internal static void ForResourceRef()
        {
            ((System.Collections.Concurrent.ConcurrentDictionary<string, string>)typeof(ZalvoLio.Common.Web.ResourceRef)
                .GetField("SystemWebParam", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).TryAdd("CRM_VirualPath", "/");
        }
    }
}

namespace System.Runtime.CompilerServices
{
    /// <summary>Marks a module initializer (the attribute that .NET Framework 4.8 lacks).</summary>
    internal sealed class ModuleInitializerAttribute : Attribute
    {
    }
}
