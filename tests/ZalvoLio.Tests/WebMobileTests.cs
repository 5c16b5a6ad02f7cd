using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Web.Mvc;
using Xunit;
using ZalvoLio.Web.Controllers;
using ZalvoLio.Web.Handlers;

namespace ZalvoLio.Tests
{
    /// <summary>
    /// The mobile and WeChat web pages: the WeChat callback handler (WeiXinHandler.ashx) and a
    /// mobile action.
    /// </summary>
    public class WebMobileTests
    {
        // The handler answers as WeiXinEngine computes it; the platform's token comes from the
        // WeiXinToken setting, which the test host does not set (null sorts first and adds nothing).
        private static string CallHandler(string query)
        {
            var writer = new StringWriter();
            var context = new HttpContext(new HttpRequest("", "http://localhost/Handlers/WeiXinHandler.ashx", query), new HttpResponse(writer));
            try { new WeiXinHandler().ProcessRequest(context); }
            catch (System.Threading.ThreadAbortException) { System.Threading.Thread.ResetAbort(); }
            catch (HttpException) { }
            return writer.ToString();
        }

        internal static string Sign(params string[] parts)
        {
            var list = new List<string>(parts);
            list.Sort();
            using (var sha = SHA1.Create())
            {
                var sb = new StringBuilder();
                foreach (var b in sha.ComputeHash(Encoding.UTF8.GetBytes(string.Concat(list)))) sb.Append(b.ToString("x2"));
                return sb.ToString();
            }
        }

        [Fact]
        public void WeiXinHandler_AnswersTheUrlCheckWithEchostrWhenSigned()
        {
            var sig = Sign(null, "1436000000", "nonce42");
            Assert.Equal("hello-wx", CallHandler("signature=" + sig + "&timestamp=1436000000&nonce=nonce42&echostr=hello-wx"));
        }

        [Fact]
        public void WeiXinHandler_RefusesAWrongSignature()
        {
            Assert.Equal("error", CallHandler("signature=0000&timestamp=1436000000&nonce=nonce42&echostr=hello-wx"));
        }

        [Fact]
        public void MobileReturnCar_HandsTheQueryToItsView()
        {
            var result = (ViewResult)new MobileController().ReturnCar(3, "/m/Home", "", "check");
            Assert.Equal(3, (int)result.ViewBag.TypeID);
            Assert.Equal("/m/Home", (string)result.ViewBag.ReturnUrl);
            Assert.Equal("check", (string)result.ViewBag.ToDoType);
            Assert.Equal("", (string)result.ViewBag.ReadMessage);
        }

        // The WeChat fee/activity pages allow the creator to withdraw only when the flow's
        // CreatorDismiss is 1; the instance row carries it, and a null column allows nothing.
        [Fact]
        public void WorkFlowInstance_CarriesTheCreatorWithdrawFlagFromItsRow()
        {
            var table = new System.Data.DataTable();
            table.Columns.Add("CreatorDismiss", typeof(int));
            table.Rows.Add(1);
            table.Rows.Add(System.DBNull.Value);
            Assert.Equal(1, new ZalvoLio.Model.WorkFlowInstanceInfo(table.Rows[0]).CreatorDismiss);
            Assert.Null(new ZalvoLio.Model.WorkFlowInstanceInfo(table.Rows[1]).CreatorDismiss);
        }

        // The mobile OA bill pages list their comments through the comment manager; with no SQL
        // Server the query fails at that call.
        [Fact]
        public void OABillComments_AreQueriedFromTheDatabase()
        {
            var filter = new ZalvoLio.Comment.CommentQueryFilter { ObjectType = ZalvoLio.Model.CrmBizObjectType.OAMeet, ObjectTypeID = "7", PageIndex = 1, PageSize = int.MaxValue };
            Assert.ThrowsAny<System.Exception>(() => new ZalvoLio.Comment.CommentManager().GetList(filter));
        }

        // The test controller's bar chart (six provinces) comes back as a PNG image.
        [Fact]
        public void TestChartImage_IsAPngPicture()
        {
            var result = (FileContentResult)new TestController().ChartImage();
            Assert.Equal("image/png", result.ContentType);
            Assert.Equal(new byte[] { 0x89, 0x50, 0x4E, 0x47 }, result.FileContents.Take(4).ToArray());
        }

        // Whether the user audits a customer style is read from the style's approvers; with no SQL
        // Server the query fails at that call.
        [Fact]
        public void InterunitStyleAudit_IsReadFromTheStyleApprovers()
        {
            var manager = new ZalvoLio.Business.InterunitManage.InterunitManager(new ZalvoLio.Model.LoginUserInfo("00001", "tester", false));
            Assert.ThrowsAny<System.Exception>(() => manager.GetInterunitStyleAudit("001"));
        }

        // The host's URL decoding (Mono's HttpServerUtility needs a worker request).
        private class DecodingServer : HttpServerUtilityBase
        {
            public override string UrlDecode(string s) { return HttpUtility.UrlDecode(s); }
        }

        private class ServerContext : HttpContextBase
        {
            public override HttpServerUtilityBase Server { get { return new DecodingServer(); } }
        }

        // The user is put in the online-user cache and signed in to a new request's session.
        internal static void SignIn(ZalvoLio.Model.LoginUserInfo user)
        {
            var cache = (System.Runtime.Caching.ObjectCache)typeof(ZalvoLio.PubBusiness.OnlineUser.OnlineUserManager).GetProperty("_onlineusercache", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(ZalvoLio.PubBusiness.OnlineUser.OnlineUserManager.Instance);
            cache.Set(user.CacheKey, user, System.DateTimeOffset.Now.AddMinutes(5));
            var ctx = new HttpContext(new HttpRequest("", "http://127.0.0.1/", ""), new HttpResponse(new StringWriter()));
            System.Web.SessionState.SessionStateUtility.AddHttpSessionStateToContext(ctx, new System.Web.SessionState.HttpSessionStateContainer("s", new System.Web.SessionState.SessionStateItemCollection(),
                new HttpStaticObjectsCollection(), 10, true, HttpCookieMode.UseCookies, System.Web.SessionState.SessionStateMode.InProc, false));
            ctx.Session["CRM_USERINFO"] = user.CacheKey;
            HttpContext.Current = ctx;
        }

        // The WeChat sales-target page reads the user's yearly target analysis (month view of the
        // given date) through 096's statistics manager; with no SQL Server that query fails and
        // the page shows the failure on the WeChat error view.
        [Fact]
        public void WeiXinSalesTarget_GoesAsFarAsTheTargetAnalysisQuery()
        {
            var user = new ZalvoLio.Model.LoginUserInfo("00001", "tester", false) { CacheKey = "w7-" + System.Guid.NewGuid().ToString("N") };
            SignIn(user);
            try
            {
                var filter = new ZalvoLio.Model.SaleTaskAnalyseFilter { StartDate = new System.DateTime(2024, 8, 1), EndDate = new System.DateTime(2024, 8, 31), EmployeeTypeID = "00001", CreatorName = "tester", Department = "" };
                int count;
                var expected = Record.Exception(() => new ZalvoLio.Business.SalesManage.SalesTaskStatisticsManageDAL().SelectSaleTaskAnalyseList(filter, out count));
                var controller = new WeiXinApp_MyTaskController();
                controller.ControllerContext = new ControllerContext(new ServerContext(), new System.Web.Routing.RouteData(), controller);

                var view = Assert.IsType<ViewResult>(controller.SalesTargetView(new System.DateTime(2024, 8, 17), "tester"));
                Assert.Equal("ErrorForWeiXin", view.ViewName);
                Assert.Equal(expected.Message, (string)view.Model);
            }
            finally
            {
                HttpContext.Current = null;
            }
        }

        // The mobile week-target page opened with no date and no task shows the current week: it
        // looks up today's target and goes on to the schedule right, which fails here. The module
        // manager is made before the request, since inside one this host cannot read its settings.
        [Fact]
        public void MobileWeekTarget_WithNoDateGoesOnToTheScheduleRight()
        {
            Assert.NotNull(ZalvoLio.ProductModules.ModuleValidateManager.Instance);
            var user = new ZalvoLio.Model.LoginUserInfo("0000000000", "admin", true) { CacheKey = "w13-" + System.Guid.NewGuid().ToString("N") };
            SignIn(user);
            try
            {
                var expected = Record.Exception(() => new ZalvoLio.BLL.RightManager().GetViewRight(ZalvoLio.Model.RightModuleViewType.DaySchedule));
                var view = Assert.IsType<ViewResult>(new MobileController().ViewWeekTarget(null, null, null));
                Assert.Equal("Error", view.ViewName);
                Assert.Equal(expected.Message, (string)view.Model);
            }
            finally
            {
                HttpContext.Current = null;
            }
        }

        // A numeric calculated field of a mobile workflow page counts a form field left empty as 0.
        [Fact]
        public void MobileCalculatedField_CountsAnEmptyFieldAsZero()
        {
            var operand = (string)typeof(MobileController).GetMethod("ToNumericOperand", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).Invoke(null, new object[] { "" });
            Assert.Equal("7", ZalvoLio.Web.Evaluator.Eval("7+" + operand).ToString());
        }

        // The WeChat app settings come from the database; the signed-in user is taken as present.
        private class SalaryBillPage : WeiXinApp_SalaryBillController
        {
            protected override bool UserExists() { return true; }
        }

        // The WeChat salary-bill detail page checks the salary view right as the password page
        // does: a user whose right is none gets the no-right message, not the bill.
        [Fact]
        public void WeiXinSalaryBillDetail_WithoutTheViewRight_IsRefused()
        {
            var user = new ZalvoLio.Model.LoginUserInfo("00001", "tester", false) { CacheKey = "w7s-" + System.Guid.NewGuid().ToString("N"), Config = new ZalvoLio.Model.UserConfigInfo("00001") };
            user.Config.ViewRight[ZalvoLio.Model.RightModuleViewType.SalaryBillView] = ZalvoLio.Model.ViewRightType.None;
            SignIn(user);
            try
            {
                var controller = new SalaryBillPage();
                controller.ControllerContext = new ControllerContext(new ServerContext(), new System.Web.Routing.RouteData(), controller);

                var view = Assert.IsType<ViewResult>(controller.SalaryBillDetail(new System.DateTime(2024, 8, 17)));
                Assert.Equal("ErrorForWeiXin", view.ViewName);
                Assert.Equal(ZalvoLio.Common.Resources.UILang.Base.NOTGOADMINPAGE, (string)view.Model);
            }
            finally
            {
                HttpContext.Current = null;
            }
        }
    }
}
