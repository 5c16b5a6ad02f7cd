/*
 * Runs the interunit circle and WeChat platform controller actions as MVC would for a signed-in
 * user, with no database reachable. SignIn puts a user in the online-user cache and that user's
 * cache key in a new session on HttpContext.Current, and Dispose clears the context after each
 * test. Most tests first call the business manager directly and record the exception it throws
 * without a database. They then check that the action reports the same message, either as the
 * Error view (read by ErrorMessage) or inside the JSON text that Json captures by executing the
 * result. One test replaces the topic manager's data access with a FakeDatabase so that it reaches
 * the manager's refusal of an already approved topic.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Caching;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using System.Web.SessionState;
using Xunit;
using ZalvoLio.Business.BBS;
using ZalvoLio.Model;
using ZalvoLio.Plugin.LorleVik;
using ZalvoLio.Plugin.QYHInterunitCircle.Controllers;
using ZalvoLio.Plugin.TaldaTro;
using ZalvoLio.PubBusiness.OnlineUser;
using ZalvoLio.Web.Controllers;

namespace ZalvoLio.Tests
{
    /// <summary>
    /// The interunit circle's pages, run through their actions as MVC runs them for a
    /// signed-in user: no SQL Server here, so a page that reads the database ends at that call.
    /// </summary>
    [Collection("HttpContext")]
    public class CirclePagesTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test and disposes it afterwards, so clearing here
        /// keeps one test's signed-in context from carrying into the next test.
        /// </summary>
        public void Dispose()
        {
            HttpContext.Current = null;
        }

        private static LoginUserInfo SignIn()
        {
            // The Guid in "N" form (32 hex digits) makes each call's cache key unique, so an entry
            // left by an earlier test, which stays until it expires, never answers for this one.
            var user = new LoginUserInfo("00001", "tester", false) { CacheKey = "circle-" + Guid.NewGuid().ToString("N") };
            // The online-user cache is a non-public instance property of the OnlineUserManager
            // singleton, so it is reached by reflection; if the property name is not found,
            // GetProperty gives null and this line throws.
            var cache = (ObjectCache)typeof(OnlineUserManager).GetProperty("_onlineusercache", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(OnlineUserManager.Instance);
            // Absolute expiry five minutes ahead, which is long enough for one test.
            cache.Set(user.CacheKey, user, DateTimeOffset.Now.AddMinutes(5));
            // Loopback URL with empty file and query; the response writes into a StringWriter that
            // is never read, because only the context is needed here.
            var ctx = new HttpContext(new HttpRequest("", "http://127.0.0.1/", ""), new HttpResponse(new StringWriter()));
            // Gives the context an in-process session (id "s", 10-minute timeout); without it
            // ctx.Session would be null on the next line.
            SessionStateUtility.AddHttpSessionStateToContext(ctx, new HttpSessionStateContainer("s", new SessionStateItemCollection(),
                new HttpStaticObjectsCollection(), 10, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            // The session holds only the cache key, and the user object lives in the cache set
            // above, so both steps together tie this session to the user.
            ctx.Session["CRM_USERINFO"] = user.CacheKey;
            HttpContext.Current = ctx;
            return user;
        }

        private static string ErrorMessage(ActionResult result)
        {
            // Assert.IsType requires exactly ViewResult, not a subclass, and otherwise fails the
            // test.
            var view = Assert.IsType<ViewResult>(result);
            Assert.Equal("Error", view.ViewName);
            // The Error view's model is the message text; the cast throws if the model is anything
            // other than a string.
            return (string)view.Model;
        }

        private static string Json(ActionResult result, Controller controller)
        {
            var sw = new StringWriter();
            // A fresh context whose response writes into sw, kept apart from HttpContext.Current,
            // so the returned text is only what this result writes.
            var ctx = new HttpContext(new HttpRequest("", "http://127.0.0.1/", ""), new HttpResponse(sw));
            result.ExecuteResult(new ControllerContext(new HttpContextWrapper(ctx), new RouteData(), controller));
            return sw.ToString();
        }

        [Fact]
        public void Circle_approval_page_goes_as_far_as_reading_the_topic()
        {
            var user = SignIn();
            // Without SQL Server this direct call throws, and Record.Exception hands back that
            // exception instead of failing. Its message is the text the page must show; if the
            // call returned normally, expected would be null and reading Message would fail the
            // test.
            var expected = Record.Exception(() => new BBsTopicManager(user).GetTopicInfo("T1", true, 1, 10));

            Assert.Equal(expected.Message, ErrorMessage(new Plug_QYHInterunitCircleController().CircleApprovalOperation("T1")));
        }

        [Fact]
        public void Employee_style_selection_goes_as_far_as_reading_the_users_styles()
        {
            var user = SignIn();
            var expected = Record.Exception(() => new BBsTopicManager(user).GetEmployeeStyle());

            Assert.Equal(expected.Message, ErrorMessage(new Plug_QYHInterunitCircleController().SelectEmployeeStyleList()));
        }

        [Fact]
        public void Circle_employee_style_page_returns_its_view()
        {
            // There is no SignIn here. An empty ViewName means MVC picks the view by the action's
            // name.
            var view = Assert.IsType<ViewResult>(new Plug_QYHInterunitCircleController().CircleEmployeeStyle());

            Assert.Equal("", view.ViewName);
            Assert.Null(view.Model);
        }

        [Fact]
        public void Service_request_list_goes_as_far_as_reading_the_users_rights()
        {
            var user = SignIn();
            var expected = Record.Exception(() => new ServiceRequestManager(user).GetServiceRequestRightInfo("00001", InterunitCircleRightObjectType.User));

            Assert.Equal(expected.Message, ErrorMessage(new Plug_QYHInterunitCircleController().ServiceRequestList()));
        }

        [Fact]
        public void Service_request_list_data_is_read_for_the_current_user()
        {
            var user = SignIn();
            // The same filter object goes to the action, so the assertion on CurrentTypeId sees
            // what the action wrote into it: "00001" is the id that SignIn gave the user.
            var filter = new ServiceRequestFilter { PageIndex = 1, PageSize = 20, StartTime = DateTime.Today, EndTime = DateTime.Today };
            var expected = Record.Exception(() => new ServiceRequestManager(user).GetServiceRequestList(filter));
            var c = new Plug_QYHInterunitCircleController();

            string json = Json(c.GetServiceRequestList(filter), c);
            Assert.Equal("00001", filter.CurrentTypeId);
            // The message is serialized so that it appears as a JSON string literal, quotes
            // included, next to the "message" key.
            Assert.Contains("\"message\":" + Newtonsoft.Json.JsonConvert.SerializeObject(expected.Message), json);
        }

        [Fact]
        public void Service_request_map_goes_as_far_as_reading_the_request()
        {
            var user = SignIn();
            var expected = Record.Exception(() => new ServiceRequestManager(user).GetServiceRequestInfo(5, ""));

            Assert.Equal(expected.Message, ErrorMessage(new Plug_QYHInterunitCircleController().ServiceRequestMap(5, true)));
        }

        [Fact]
        public void Service_request_settings_are_saved_only_by_an_administrator()
        {
            // Only the signed-in context is needed; the action must turn this user away with the
            // NOTGOADMINPAGE text.
            SignIn();
            var c = new Plug_QYHInterunitCircleController();

            string json = Json(c.SaveServiceRequestParameter(new ServiceRequestConfigInfo()), c);
            Assert.Contains("\"message\":" + Newtonsoft.Json.JsonConvert.SerializeObject(ZalvoLio.Common.Resources.UILang.Base.NOTGOADMINPAGE), json);
        }

        [Fact]
        public void Service_request_progress_page_opens_blank_for_its_request()
        {
            // ViewBag is dynamic, so Assert.Equal compares the stored value with the int 5 at run
            // time; no sign-in is needed for this page.
            var view = Assert.IsType<ViewResult>(new Plug_QYHInterunitCircleController().ServiceRequestProgressOperate(5));

            Assert.Equal(5, view.ViewBag.ServiceRequestId);
            Assert.Empty(view.ViewBag.AnnexList);
        }

        /// <summary>
        /// Hands the given database to the base DAL through the DbInstance override, so the test
        /// can supply a FakeDatabase in place of SQL Server.
        /// </summary>
        private class TopicDal : BBsTopicManagerDAL
        {
            private readonly Microsoft.Practices.EnterpriseLibrary.Data.Database _db;
            public TopicDal(Microsoft.Practices.EnterpriseLibrary.Data.Database db) { _db = db; }
            protected override Microsoft.Practices.EnterpriseLibrary.Data.Database DbInstance { get { return _db; } }
        }

        [Fact]
        public void Circle_approval_save_answers_an_already_approved_topic_as_the_error_the_page_shows()
        {
            var user = SignIn();
            var c = new WeiXinApp_CompanyPlatformController();
            // Through the action: the posted approval goes to the topic's update, the database call here.
            var expected = Record.Exception(() => new BBsTopicManager(user).EditCircleNews("T1", ApproveStatusType.PassApprove, CircleStatusType.EmployType, "3,5"));
            // The action gets the same topic, status, style type and style string "3,5" as the
            // direct call, so its JSON must carry the same database failure message.
            string saved = Json(c.EditCircleNewsSave("T1", "s", ApproveStatusType.PassApprove, CircleStatusType.EmployType, "3,5", new CRMWeiXinNewsInfo()), c);
            Assert.Contains("\"message\":" + Newtonsoft.Json.JsonConvert.SerializeObject(expected.Message), saved);

            // The update answers 1 for a topic already approved: the page reads the manager's refusal as re.error.message.
            var db = new DalBllTests.FakeDatabase { OnExecute = cmd => { cmd.Parameters["@error"].Value = 1; return null; } };
            var manager = new BBsTopicManager(user);
            // Overwrites the manager's non-public "DAL" field, so EditCircleNews runs through
            // TopicDal and the fake database.
            typeof(BBsTopicManager).GetField("DAL", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(manager, new TopicDal(db));
            var refused = Record.Exception(() => manager.EditCircleNews("T1", ApproveStatusType.PassApprove, CircleStatusType.EmployType, "3,5"));
            // Single() also asserts that exactly one command ran; that command's "@CircleStyleStr"
            // must hold the style string exactly as passed.
            Assert.Equal("3,5", db.Executed.Single().Parameters["@CircleStyleStr"].Value);
            // The refusal goes through the controller's CrmJson, and the text under message must
            // be the manager's refusal exactly.
            Assert.Contains("\"message\":\"文章已审批通过，不能重复审批。\"", Json(c.CrmJson(refused), c));
        }

        [Fact]
        public void Weixin_message_to_circle_members_goes_through_the_weixin_send()
        {
            SignIn();
            // The direct send with an empty message records the failure that the action's send is
            // expected to reach first.
            var expected = Record.Exception(() => ZalvoLio.Business.WeiXinManage.CRMWeixinAppManager.Instance.SendAppTextMessage(new CRMWeiXinTextInfo()));
            var c = new CrmImController();

            // A JSON array with one receiver, "00002" of type 6; only the resulting message is
            // compared, because the send fails before any per-receiver outcome.
            string json = Json(c.SendWeixinMessage("[{\"ReceiverID\":\"00002\",\"Content\":\"hi\",\"RecevierType\":6}]"), c);
            // No SQL Server here: the WeChat send stops at reading the apps' settings.
            Assert.Contains(Newtonsoft.Json.JsonConvert.SerializeObject(expected.Message), json);
        }
    }
}
