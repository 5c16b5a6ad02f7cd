/*
 * Runs actions of the interunit circle's WeChat controllers as MVC would, under a signed-in user,
 * and checks where each one stops. Run builds the in-side controller over a context that only
 * answers Server, and clears HttpContext.Current afterwards whatever happens. StopsAtTheDatabase
 * and PageStopsAtTheWeChatSettings sort each result by its error view and the text in its model,
 * and the second also checks that the page's view exists, on disk or precompiled in the plugin
 * library. The phone validation test loads the plugin, renders a partial view into a StringWriter
 * and inspects the HTML.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using Xunit;
using ZalvoLio.Common.Web;
using ZalvoLio.Frame.Plugin;
using ZalvoLio.Model;
using ZalvoLio.Plugin.LorleVik;
using ZalvoLio.Plugin.QYHInterunitCircle.Controllers;

namespace ZalvoLio.Tests
{
    /// <summary>The interunit circle's WeChat pages: each action as MVC runs it, up to its view or its data call.</summary>
    [Collection("Test collection for ZalvoLio.Tests.WebStartTests")]
    public class CircleWeiXinPagesTests
    {
        /// <summary>
        /// Gives the controller a Server whose UrlDecode goes to HttpUtility.UrlDecode. Every other
        /// HttpServerUtilityBase member keeps its base behaviour, which throws
        /// NotImplementedException.
        /// </summary>
        private class DecodingServer : HttpServerUtilityBase
        {
            public override string UrlDecode(string s) { return HttpUtility.UrlDecode(s); }
        }

        private class ServerContext : HttpContextBase
        {
            /// <summary>
            /// A new DecodingServer is handed out on each read. It holds no state, so nothing is
            /// lost between reads. It is the only member ServerContext answers; any other
            /// HttpContextBase member an action touches throws NotImplementedException.
            /// </summary>
            public override HttpServerUtilityBase Server { get { return new DecodingServer(); } }
        }

        /// <summary>A request as the host hands it (WidgetLayoutTests' worker), its response written to a text.</summary>
        private class PageContext : HttpContextWrapper
        {
            /// <summary>
            /// Response writes into the TextWriter given to the constructor, not into the host's
            /// response, so the test can read the rendered page back. The request and every other
            /// member still come from the wrapped HttpContext.
            /// </summary>
            private readonly HttpResponseBase _response;
            public PageContext(HttpContext http, TextWriter output) : base(http) { _response = new HttpResponseWrapper(new HttpResponse(output)); }
            public override HttpResponseBase Response { get { return _response; } }
        }

        /// <summary>The action, run by a signed-in user.</summary>
        internal static ActionResult Run(Func<WeiXinApp_InterunitCircleInSideController, ActionResult> action)
        {
            // Runs before the controller is built, so the action finds a session user. The finally
            // below clears HttpContext.Current even when the action throws, so the next test in
            // the collection starts with no request.
            WebPluginTests.SignIn();
            try
            {
                var controller = new WeiXinApp_InterunitCircleInSideController();
                // The RouteData is empty, so the action sees no route values. Only the Server
                // member of the context works.
                controller.ControllerContext = new ControllerContext(new ServerContext(), new RouteData(), controller);
                return action(controller);
            }
            finally
            {
                HttpContext.Current = null;
            }
        }

        /// <summary>No SQL Server here: the manager's data call fails and the page shows it on the WeChat error view.</summary>
        private static ViewResultBase StopsAtTheDatabase(ActionResult result)
        {
            // The view must be the WeChat error view, and its model a string containing "Connect",
            // from the failed connection. The view is returned so that a test can also read its
            // ViewBag, as the progress list test does.
            var view = Assert.IsAssignableFrom<ViewResultBase>(result);
            Assert.Equal("ErrorForWeiXin", view.ViewName);
            Assert.Contains("Connect", (string)view.Model);
            return view;
        }

        /// <summary>
        /// A WeChat page first reads the WeChat settings (the WeChat app manager reads them from the database),
        /// so here it stops there, on the WeChat error view; its view stands at the path MVC looks for.
        /// </summary>
        internal static void PageStopsAtTheWeChatSettings(ActionResult result, string view)
        {
            // The same error view as StopsAtTheDatabase, but its message must name
            // CRMWeixinAppManager. That shows the action stopped while reading the WeChat
            // settings, before any page data was read.
            var error = Assert.IsAssignableFrom<ViewResultBase>(result);
            Assert.Equal("ErrorForWeiXin", error.ViewName);
            Assert.Contains("CRMWeixinAppManager", (string)error.Model);
            // The controller name is fixed, so this check only fits pages of the in-side
            // controller.
            ViewStands("WeiXinApp_InterunitCircleInSide", view);
        }

        /// <summary>The view is a .cshtml file under the web root's Views or a precompiled view of the circle's library.</summary>
        private static void ViewStands(string controller, string view)
        {
            // Built in the form PageVirtualPathAttribute carries, for example
            // "~/Views/WeiXinApp_InterunitCircleInSide/ServiceRequest.cshtml" for the view
            // "ServiceRequest". It also serves as the failure message.
            string path = "~/Views/" + controller + "/" + view + ".cshtml";
            // Reads the assembly name from the plugin DLL under the web root's Plugins folder,
            // then loads it by its full name so its types can be scanned.
            Assembly library = Assembly.Load(AssemblyName.GetAssemblyName(Path.Combine(WebViewTests.WebRoot(), "Plugins", "ZalvoLio.Plugin.QYHInterunitCircle.dll")).FullName);
            // Passes if either form of the view exists: a .cshtml file under Views/controller, or
            // a type in the library whose virtual path is exactly the one built above.
            Assert.True(File.Exists(Path.Combine(WebViewTests.WebRoot(), "Views", controller, view + ".cshtml"))
                || library.GetTypes().Any(t => t.GetCustomAttributes(typeof(System.Web.WebPages.PageVirtualPathAttribute), false)
                    .Cast<System.Web.WebPages.PageVirtualPathAttribute>().Any(a => a.VirtualPath == path)), path);
        }

        [Fact]
        public void ApprovalBindEmployeeIsAWeChatPage()
        {
            PageStopsAtTheWeChatSettings(Run(c => c.CircleApprovalBindEmployee(new CommunityInterunitRegisterInfo { ID = 5, Checked = CheckedStatusType.StartApproved }, "")), "CircleApprovalBindEmployee");
        }

        [Fact]
        public void ApprovalUserListDataReadsTheRegistrations()
        {
            StopsAtTheDatabase(Run(c => c.CircleApprovalUserListData(new CommunityRegisterFilter { PageIndex = 1, PageSize = 10 })));
        }

        [Fact]
        public void CommunicateListReadsTheCommunicates()
        {
            StopsAtTheDatabase(Run(c => c.GetCommunicateList(new CommunicateFilter { PageIndex = 1, PageSize = 10 })));
        }

        [Fact]
        public void CommunicateMessageListReadsTheMessages()
        {
            StopsAtTheDatabase(Run(c => c.GetCommunicateMessageList(new CommunicateMessageFilter { CommunicateId = 3 })));
        }

        [Fact]
        public void CommunicateProgressListReadsTheProgressOfTheDays()
        {
            var filter = new CommunicateProgressFilter { CommunicateId = 3, StartDate = DateTime.Today };
            // Assert.Same shows that the action stores the very filter it was given in
            // ViewBag.Filter before its data call fails.
            Assert.Same(filter, StopsAtTheDatabase(Run(c => c.GetCommunicateProgressList(filter))).ViewBag.Filter);
        }

        [Fact]
        public void CommunicateChatLogReadsTheGroupsMessages()
        {
            var filter = new CrmImMessageFilter { OtherTypeID = "chat1" };
            StopsAtTheDatabase(Run(c => c.GetCommunicateChatLog(filter)));
            // The action sets IsGroup on the filter before it reads. Reading .Value would throw if
            // it were still null.
            Assert.True(filter.IsGroup.Value);
        }

        [Fact]
        public void ServiceRequestDataListReadsTheUsersRequests()
        {
            var filter = new ServiceRequestFilter { StartTime = DateTime.Today.AddMonths(-3), EndTime = DateTime.Today, PageIndex = 1, PageSize = 10 };
            StopsAtTheDatabase(Run(c => c.ServiceRequestDataList(filter)));
            // The filter is filled before the data call: CurrentTypeId must hold 00001 once the
            // read has failed.
            Assert.Equal("00001", filter.CurrentTypeId);
        }

        [Fact]
        public void ServiceRequestDistriFiledModifyIsAWeChatPage()
        {
            PageStopsAtTheWeChatSettings(Run(c => c.ServiceRequestDistriFiledModify(4)), "ServiceRequestDistriFiledModify");
        }

        [Fact]
        public void ServiceRequestProgressOperateIsAWeChatPage()
        {
            PageStopsAtTheWeChatSettings(Run(c => c.ServiceRequestProgressOperate(4)), "ServiceRequestProgressOperate");
        }

        [Fact]
        public void CommunicateProgressOperateIsAWeChatPage()
        {
            PageStopsAtTheWeChatSettings(Run(c => c.CommunicateProgressOperate(3)), "CommunicateProgressOperate");
        }

        [Fact]
        public void CommunicateProgressSaveAddsTheProgressOfTheUser()
        {
            var progress = new CommunicateProgressInfo { CommunicateId = 3, Content = "done" };
            // The save answers with a CrmJsonResult, not a view. Its error sits in the private
            // _errorInfo field, so reflection reads that field and then its "message" property.
            var result = Assert.IsType<CrmJsonResult>(Run(c => c.CommunicateProgressOperate(progress, "[]")));
            var error = typeof(CrmJsonResult).GetField("_errorInfo", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(result);
            Assert.Contains("Connect", (string)error.GetType().GetProperty("message").GetValue(error));
            // The creator id is written onto the progress before the failed insert.
            Assert.Equal("00001", progress.CreaterTypeId);
        }

        /// <summary>The page is a whole document of its own: MVC renders it alone, not inside _ViewStart's _Layout.</summary>
        [Fact]
        public void PhoneValidateIsAWholePageWithTheInviterAndTheFormerPhone()
        {
            // The loaded module is removed from PluginManager.Current.AllModules in the finally,
            // so later tests do not see this plugin.
            IPlugin plugin = WebPluginTests.LoadPlugin("ZalvoLio.Plugin.QYHInterunitCircle.dll");
            try
            {
                PluginBootstrapper.Initialize();
                var controller = new WeiXinApp_InterunitCirclePhoneValidateController();
                var routeData = new RouteData();
                // MVC's view engines build their search locations from the route's controller
                // value, so it must name the phone-validate controller for the view to be found.
                routeData.Values["controller"] = "WeiXinApp_InterunitCirclePhoneValidate";
                routeData.Values["action"] = "PhoneValidate";
                var writer = new StringWriter();
                // At the application path "/" that ResourceRef reads (as WeiXinLayoutTests hands it).
                ApplicationVirtualPath.ForResourceRef();
                // The Worker request goes inside PageContext so that the rendered output lands in
                // the writer.
                var http = new HttpContext(new WidgetLayoutTests.Worker());
                controller.ControllerContext = new ControllerContext(new PageContext(http, writer), routeData, controller);
                // A PartialViewResult is rendered without _ViewStart's layout. The inviter's id
                // reaches the view through ViewBag.EmployeeID.
                var result = Assert.IsType<PartialViewResult>(controller.PhoneValidate("E1", "13800000000"));
                Assert.Equal("E1", (string)result.ViewBag.EmployeeID);
                // Found first with no current request, as WebPluginTests finds views: the engines keep no location cache then.
                Assert.NotNull(ViewEngines.Engines.FindPartialView(controller.ControllerContext, "PhoneValidate").View);
                // Set only after the lookup above and just before rendering, which runs against
                // this request.
                HttpContext.Current = http;
                result.ExecuteResult(controller.ControllerContext);
                string page = writer.ToString();
                // Splitting on "<html" gives one more piece than there are matches. A page holding
                // one "<html" splits into 2 pieces, 2 - 1 = 1, so exactly one html element means
                // the page was not wrapped in a layout document.
                Assert.Equal(1, page.Split(new[] { "<html" }, StringSplitOptions.None).Length - 1);
                Assert.Contains("13800000000", page);
            }
            finally
            {
                // Undoes the LoadPlugin above and the request set at 206, even when an assertion
                // fails.
                PluginManager.Current.AllModules.Remove(plugin);
                HttpContext.Current = null;
            }
        }
    }
}
