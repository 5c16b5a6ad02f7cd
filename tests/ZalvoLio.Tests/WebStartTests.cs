using System;
using System.IO;
using System.Reflection;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using Xunit;

namespace ZalvoLio.Tests
{
    public class WebStartTests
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

        [Fact]
        public void ApplicationStartRegistersTheRoutes()
        {
            var app = new ZalvoLio.Web.MvcApplication();
            typeof(ZalvoLio.Web.MvcApplication).GetMethod("Application_Start", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(app, null);
            RouteData login = RouteTable.Routes.GetRouteData(new FakeContext("/login"));
            Assert.Equal("CrmMainFrame", login.Values["controller"]);
        }
    }
}
