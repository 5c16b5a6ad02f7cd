/*
 * Tests the web application from the inside and from the outside: the route table built by
 * Application_Start, the redirects to the login page, the login action's checks, the error
 * attribute's JSON answer, and a full hosted run. The in-process tests drive the MVC pipeline
 * through FakeContext, whose FakeRequest returns fixed request values and whose FakeResponse
 * captures the written body and any redirect target. Tests that execute a controller also set the
 * static HttpContext.Current with a fresh session and the CRM_VirualPath and CRM_Theme items, and
 * clear it again in finally. The hosted test starts the site with web.sh on two ports the system
 * reports free, polls it until nginx stops answering 502, and stops it in finally.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using Xunit;
using ZalvoLio.PubBusiness.UserLoginProcess;
using ZalvoLio.Web;
using ZalvoLio.Web.Controllers;

namespace ZalvoLio.Tests
{
    /// <summary>
    /// The web application's start (Global.asax's routes), the login POST's checks in the code's
    /// order up to the database, the error handling's JSON answer, and the whole host: web.sh
    /// starts fastcgi-mono-server4 behind nginx on 127.0.0.1 and the pages answer as the code computes.
    /// </summary>
    public class WebStartTests
    {
        private class FakeRequest : HttpRequestBase
        {
            private readonly string _path;
            public FakeRequest(string path) { _path = path; }
            public override string AppRelativeCurrentExecutionFilePath { get { return "~" + _path; } }
            public override string PathInfo { get { return ""; } }
            public override string HttpMethod { get { return "POST"; } }
            public override string ApplicationPath { get { return "/"; } }
            public override string Path { get { return _path; } }
            public override System.Collections.Specialized.NameValueCollection Headers { get { return new System.Collections.Specialized.NameValueCollection(); } }
            public override Uri Url { get { return new Uri("http://localhost" + _path); } }
        }

        /// <summary>
        /// Everything written, through Output or Write, lands in one StringWriter that Execute and
        /// the tests read back; ClearContent empties it, so a result that clears before writing
        /// leaves only its own text.
        /// </summary>
        private class FakeResponse : HttpResponseBase
        {
            public readonly StringWriter Body = new StringWriter();
            public override TextWriter Output { get { return Body; } }
            public override string ContentType { get; set; }
            public override Encoding ContentEncoding { get; set; }
            public override void ClearContent() { Body.GetStringBuilder().Clear(); }
            public override void Write(string s) { Body.Write(s); }
            /// <summary>
            /// The path comes back unchanged, so URLs built during routing or a redirect are
            /// exactly what the route produced.
            /// </summary>
            public override string ApplyAppPathModifier(string virtualPath) { return virtualPath; }
            public override string RedirectLocation { get; set; }
            // A redirect ends the request there, as the host's Response.End does (the host aborts the thread; here an exception stands for it).
            public override void Redirect(string url) { RedirectLocation = url; throw new ResponseEnded(); }
        }

        /// <summary>
        /// Thrown only by FakeResponse.Redirect; the redirect tests expect it out of the controller
        /// and then read RedirectLocation.
        /// </summary>
        private class ResponseEnded : Exception
        {
        }

        /// <summary>
        /// Each context builds its own request and response, so the captured body and redirect
        /// belong to that one request.
        /// </summary>
        private class FakeContext : HttpContextBase
        {
            private readonly HttpRequestBase _request;
            public readonly FakeResponse FakeResponse = new FakeResponse();
            public FakeContext(string path) { _request = new FakeRequest(path); }
            public override HttpRequestBase Request { get { return _request; } }
            public override HttpResponseBase Response { get { return FakeResponse; } }
        }

        /// <summary>
        /// Runs an action result against a fresh /login context with empty route data and returns
        /// the text written to the response, such as the JSON of an error answer.
        /// </summary>
        private static string Execute(ActionResult result)
        {
            var http = new FakeContext("/login");
            result.ExecuteResult(new ControllerContext(http, new RouteData(), new CrmMainFrameController()));
            return http.FakeResponse.Body.ToString();
        }

        [Fact]
        public void ApplicationStartRegistersEachRouteFamily()
        {
            // Application_Start is non-public, so it is found and invoked by reflection on a new
            // instance; it fills the static RouteTable.Routes that every check below reads.
            typeof(MvcApplication).GetMethod("Application_Start", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(new MvcApplication(), null);
            // Maps a path to "controller/action", or to "ignored" where the matching route's
            // handler is a StopRoutingHandler.
            Func<string, string> target = path =>
            {
                RouteData data = RouteTable.Routes.GetRouteData(new FakeContext(path));
                return data.RouteHandler is StopRoutingHandler ? "ignored" : data.Values["controller"] + "/" + data.Values["action"];
            };
            Assert.Equal("CrmMainFrame/Login", target("/login"));
            Assert.Equal("CrmMainFrame/LogOut", target("/logout"));
            Assert.Equal("CrmMainFrame/MainPage", target("/main"));
            Assert.Equal("CrmMainFrame/Index", target("/"));
            Assert.Equal("Mobile/List", target("/m/Activity/List/5"));
            Assert.Equal("Mobile/Index", target("/m/Index/"));
            Assert.Equal("PersonalTask/Year", target("/ActionManage/Personal/Year/2026"));
            Assert.Equal("TeamTask/Month", target("/ActionManage/Team/Month/1"));
            Assert.Equal("TaskAssess/ParameterSetting", target("/ActionManage/Assess/ParameterSetting/"));
            Assert.Equal("CustomerManage/Index", target("/CustomerManage/Index"));
            Assert.Equal("WeiXinApp_InterunitCirclePhoneValidate/PhoneValidate", target("/mp/WeiXinApp_InterunitCirclePhoneValidate/PhoneValidate/WeiXin/"));
            // The WeChat route also captures the last path segment as appname, here "WeiXin".
            Assert.Equal("WeiXin", RouteTable.Routes.GetRouteData(new FakeContext("/mp/WeiXinApp_Common/GoDetail/WeiXin/")).Values["appname"]);
            // A link or redirect is built on the WeChat route only where it carries an appname.
            Func<object, string> url = values => RouteTable.Routes.GetVirtualPath(new RequestContext(new FakeContext("/"), new RouteData()), new RouteValueDictionary(values)).VirtualPath.TrimStart('/');
            // The leading slash is trimmed before comparing; with appname given the mp/.../WeiXin
            // form comes out, without it the plain controller/action form.
            Assert.Equal("mp/WeiXinApp_MyTask/TaskItemView/WeiXin", url(new { controller = "WeiXinApp_MyTask", action = "TaskItemView", appname = "WeiXin" }));
            Assert.Equal("CustomerManage/List", url(new { controller = "CustomerManage", action = "List" }));
            // Handler and resource paths are expected to be excluded from MVC routing.
            Assert.Equal("ignored", target("/Handlers/IdentifyingCode.ashx"));
            Assert.Equal("ignored", target("/Resources/default/a.css"));
        }

        [Fact]
        public void TheSiteRootSendsTheVisitorToTheLoginPage()
        {
            WebPluginTests.Start();
            var http = new FakeContext("/");
            // The route data comes from the route table for "/", which picks the controller action
            // to run.
            var request = new RequestContext(http, RouteTable.Routes.GetRouteData(http));
            // A visitor's new session; the request's application path and theme, as ResourceRef keeps them for the request.
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://localhost/", ""), new HttpResponse(new StringWriter()));
            // An in-process, cookie-based, new session with id "root", no items and a 20-minute
            // timeout, so the visitor has not signed in.
            System.Web.SessionState.SessionStateUtility.AddHttpSessionStateToContext(HttpContext.Current, new System.Web.SessionState.HttpSessionStateContainer("root",
                new System.Web.SessionState.SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, System.Web.SessionState.SessionStateMode.InProc, false));
            HttpContext.Current.Items["CRM_VirualPath"] = "/";
            HttpContext.Current.Items["CRM_Theme"] = "default";
            try
            {
                // Executing through IController is expected to reach FakeResponse.Redirect, whose
                // exception ends the call; the target is then read back.
                Assert.Throws<ResponseEnded>(() => ((IController)new CrmMainFrameController()).Execute(request));
                Assert.Equal("/login", http.FakeResponse.RedirectLocation);
            }
            finally
            {
                // HttpContext.Current is static for the thread; clearing it keeps this context out
                // of later tests.
                HttpContext.Current = null;
            }
        }

        [Fact]
        public void APagePathHoldingALoginPageFurtherOnStillSendsTheVisitorToTheLoginPage()
        {
            WebPluginTests.Start();
            // The session-free pages as the site's Web.config lists them.
            typeof(ZalvoLio.Web.Controllers.CrmBaseController).GetField("pv_pagearray", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, new[] { "/login", "/crmmainframe/login", "/logout", "/m/login" });
            // The path ends in "/login", a listed page, yet the test expects a redirect, so a
            // listed path must not match as a mere suffix of a longer path.
            var http = new FakeContext("/CrmMainFrame/MainPage/login");
            var request = new RequestContext(http, RouteTable.Routes.GetRouteData(http));
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://localhost/", ""), new HttpResponse(new StringWriter()));
            System.Web.SessionState.SessionStateUtility.AddHttpSessionStateToContext(HttpContext.Current, new System.Web.SessionState.HttpSessionStateContainer("seg",
                new System.Web.SessionState.SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, System.Web.SessionState.SessionStateMode.InProc, false));
            HttpContext.Current.Items["CRM_VirualPath"] = "/";
            HttpContext.Current.Items["CRM_Theme"] = "default";
            try
            {
                Assert.Throws<ResponseEnded>(() => ((IController)new CrmMainFrameController()).Execute(request));
                Assert.Equal("/login", http.FakeResponse.RedirectLocation);
            }
            finally
            {
                HttpContext.Current = null;
            }
        }

        [Fact]
        public void LoginChecksTheFormBeforeAnythingElseThenStopsAtTheDatabase()
        {
            var controller = new CrmMainFrameController();
            // A model-state error added before the call stands for a failed form binding; Login is
            // expected to answer it first, with its message in the JSON.
            controller.ModelState.AddModelError("nUserRank", "nUserRank is required");
            string formError = Execute(controller.Login(new LoginModel { AccountName = "admin" }, null, 0));
            Assert.Contains("\"message\":\"nUserRank is required\"", formError);

            // A valid form goes on to the security settings, read from the database, which no
            // connection reaches here: the answer is that failure, as JSON, never a success.
            string dbError = Execute(new CrmMainFrameController().Login(new LoginModel { AccountName = "admin", Password = "x" }, null, 0));
            Assert.StartsWith("{\"error\":{", dbError);
            // This controller's ModelState is fresh, so the first call's form error must not show
            // up in the database failure.
            Assert.DoesNotContain("nUserRank", dbError);
        }

        [Fact]
        public void HandleErrorAnswersTheExceptionAsJson()
        {
            var http = new FakeContext("/CrmMainFrame/Login");
            // The message carries surrounding spaces while the expected JSON holds "broken", so
            // the handler is expected to trim it.
            var context = new ExceptionContext(new ControllerContext(http, new RouteData(), new CrmMainFrameController()), new InvalidOperationException(" broken "));
            new CrmHandleErrorAttribute().OnException(context);
            // OnException must mark the exception handled and write the JSON to the response body.
            Assert.True(context.ExceptionHandled);
            Assert.Contains("\"message\":\"broken\"", http.FakeResponse.Body.ToString());
        }

        /// <summary>
        /// Sends a GET, or a form POST when body is given, with a two-minute timeout, and returns
        /// the response text. For an error status the WebException's response body is returned
        /// instead, so error pages can be asserted; a failure with no response, such as a refused
        /// connection, goes on to the caller.
        /// </summary>
        private static string Get(string url, string body = null, bool ajax = false)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Timeout = 120000;
            // Marks the request as AJAX, which the unknown-controller check below relies on to get
            // a JSON error.
            if (ajax) request.Headers["X-Requested-With"] = "XMLHttpRequest";
            if (body != null)
            {
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                byte[] bytes = Encoding.UTF8.GetBytes(body);
                using (Stream s = request.GetRequestStream()) s.Write(bytes, 0, bytes.Length);
            }
            try
            {
                using (var response = (HttpWebResponse)request.GetResponse())
                using (var reader = new StreamReader(response.GetResponseStream())) return reader.ReadToEnd();
            }
            catch (WebException e) when (e.Response != null)
            {
                using (var reader = new StreamReader(e.Response.GetResponseStream())) return reader.ReadToEnd();
            }
        }

        // Ports and run folder of this test run's own (ports the system finds free), so that runs
        // side by side, or connections that hold a port, don't meet.
        private static readonly int Slot = FreePort(), FastCgiPort = FreePort();

        /// <summary>
        /// Binding port 0 on loopback lets the system choose a free port, which is read back and
        /// released at once.
        /// </summary>
        private static int FreePort()
        {
            var listener = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static void WebSh(string verb, string root)
        {
            // Runs web.sh under bash with the verb and waits for the script to exit; ports and run
            // folder go in by environment, the folder named after Slot, for example
            // /tmp/zalvolio-web-test-51234 for port 51234.
            var psi = new ProcessStartInfo("bash", Path.Combine(root, "web.sh") + " " + verb) { UseShellExecute = false };
            psi.EnvironmentVariables["WEB_PORT"] = Slot.ToString();
            psi.EnvironmentVariables["WEB_FASTCGI_PORT"] = FastCgiPort.ToString();
            psi.EnvironmentVariables["WEB_RUN_DIR"] = "/tmp/zalvolio-web-test-" + Slot;
            using (Process p = Process.Start(psi)) p.WaitForExit();
        }

        // The base controllers ask both module managers (141's and 147's) whether a module is
        // licensed: each licensed module carries a name, "{member}" where the dictionary has none.
        [Fact]
        public void EveryLicensedModuleHasAName()
        {
            var oa = ZalvoLio.Frame.Const.SoftWareMoudle.OA;
            // Both managers are expected to report the OA module as valid for the key given.
            Assert.True(ZalvoLio.ProductModules.ModuleValidateManager.Instance.IsValid(oa, "0000000000"));
            Assert.True(ZalvoLio.PubBusiness.ProductModules.ModuleValidateManager.Instance.IsValid(oa, "0000000000"));
            foreach (object manager in new object[] { ZalvoLio.ProductModules.ModuleValidateManager.Instance, ZalvoLio.PubBusiness.ProductModules.ModuleValidateManager.Instance })
            {
                // The module list is read from the private _availableModules field, then each
                // entry's ModuleName property, both by reflection; an empty list fails the test.
                var modules = (System.Collections.IList)manager.GetType().GetField("_availableModules", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(manager);
                Assert.NotEmpty(modules);
                foreach (object module in modules)
                    Assert.False(string.IsNullOrEmpty((string)module.GetType().GetProperty("ModuleName").GetValue(module)));
            }
        }

        [Fact]
        public void TheHostedApplicationAnswersLoginAsTheCodeComputes()
        {
            // The site root, where web.sh lies, is two folders above WebViewTests.WebRoot().
            string root = Path.GetFullPath(Path.Combine(WebViewTests.WebRoot(), "..", ".."));
            WebSh("start", root);
            try
            {
                string page = null;
                // Polls once a second for up to 60 tries while no page has come back or nginx
                // still answers 502 because the FastCGI server is not yet up; connection failures
                // during start-up are swallowed.
                for (int i = 0; i < 60 && (page == null || page.Contains("502 Bad Gateway")); i++)
                {
                    System.Threading.Thread.Sleep(1000);
                    try { page = Get("http://127.0.0.1:" + Slot + "/login"); } catch (WebException) { }
                }
                // The login page first checks the database version: with no SQL Server on
                // 127.0.0.1 the code's own error view answers with that failure.
                Assert.Contains("<p>", page);
                Assert.DoesNotContain("Server Error", page);

                // A POST with every form field passes the form checks, so the database failure
                // comes back as JSON, as in the in-process login test.
                string login = Get("http://127.0.0.1:" + Slot + "/login", "AccountName=admin&Password=x&nUserRank=0");
                Assert.StartsWith("{\"error\":{", login);

                // A mobile page passes its base controller's module check and stops at the database.
                string mobile = Get("http://127.0.0.1:" + Slot + "/m/login");
                // The answer is expected to carry the database client's error text containing
                // "SNI", with no null-reference failure before it.
                Assert.Contains("SNI", mobile);
                Assert.DoesNotContain("Object reference", mobile);

                // A WeChat sign-in failure shows on the WeChat error view with its message.
                Assert.Contains("CRMWeixinAppManager", Get("http://127.0.0.1:" + Slot + "/OAuth/WeiXinOAuthLogin?code=c&state=s"));

                // An unknown controller requested as AJAX is answered with JSON whose errorType is
                // the WebAPPError value as an int.
                string ajax = Get("http://127.0.0.1:" + Slot + "/NoSuchController/Index", null, true);
                Assert.Contains("\"errorType\":" + (int)ZalvoLio.Common.Exception.CustomExceptionType.WebAPPError, ajax);

                // A signed WeChat text message (the WeiXinToken setting is empty) is read and handed
                // to the code's handler factory, which with no WeChat plug-in answers an empty reply.
                string wx = "/Handlers/WeiXinHandler.ashx?timestamp=1436000000&nonce=n1&signature=";
                string text = "<xml><FromUserName><![CDATA[o_user]]></FromUserName><MsgType><![CDATA[text]]></MsgType><Content><![CDATA[hello]]></Content></xml>";
                // Sign computes the signature from the empty token, the timestamp and the nonce; a
                // matching signature gets the empty reply, while the wrong one on the next line
                // gets "error".
                Assert.Equal("", Get("http://127.0.0.1:" + Slot + wx + WebMobileTests.Sign("", "1436000000", "n1"), text));
                Assert.Equal("error", Get("http://127.0.0.1:" + Slot + wx + "0000", text));
            }
            finally
            {
                // Stops the host even when an assertion failed, so its processes and ports don't
                // outlive the run.
                WebSh("stop", root);
            }
        }
    }
}
