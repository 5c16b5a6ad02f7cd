/*
 * Tests for SystemManageController actions, two HTTP handlers, the error page and a rights-tree
 * helper, each run against a hand-built HttpContext. Request makes that context in a fixed order:
 * it reads the online-user cache while no request is current, stores the user under its CacheKey,
 * puts only that key in the session, and sets HttpContext.Current last. SystemManage binds a
 * controller to the context, and ErrorPage and Json unwrap the results its actions return. Dispose
 * clears the static current context after each test, and the collection attribute keeps the tests
 * that share it from running in parallel.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Caching;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using System.Web.SessionState;
using Xunit;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.OnlineUser;
using ZalvoLio.Web;
using ZalvoLio.Web.Controllers;
using ZalvoLio.Web.Handlers;
using ZalvoLio.Web.Models;

namespace ZalvoLio.Tests
{
    /// <summary>
    /// System management, main frame and handlers of the web application (part 150), called as the
    /// host calls them: a request with a session whose CRM_USERINFO key names a signed-in user of
    /// the online-user cache. No SQL Server runs here, so a job that needs the database ends at that
    /// call with the code's own error page.
    /// </summary>
    [Collection("HttpContext")]
    public class WebSystemTests : IDisposable
    {
        /// <summary>
        /// xUnit disposes the test class after every test, so no test inherits the previous test's
        /// current request.
        /// </summary>
        public void Dispose()
        {
            HttpContext.Current = null;
        }

        /// <summary>
        /// With no user the session stays empty, which gives the anonymous request that the QR code
        /// and error page tests use.
        /// </summary>
        private static HttpContext Request(string query = "", LoginUserInfo user = null)
        {
            // the application's paths, as the host sets them (the configuration reads them)
            AppDomain.CurrentDomain.SetData(".appPath", AppDomain.CurrentDomain.BaseDirectory);
            // the online-user cache is made outside a request, as at the application's start
            HttpContext.Current = null;
            // The private _onlineusercache property of the singleton is read by reflection; if it
            // were renamed, GetProperty would return null and this line would throw.
            var cache = (ObjectCache)typeof(OnlineUserManager).GetProperty("_onlineusercache", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(OnlineUserManager.Instance);
            // The response writes into a StringWriter, so whatever a handler or JSON result writes
            // can be read back through Response.Output.ToString().
            var context = new HttpContext(new HttpRequest("", "http://localhost/SystemManage/", query), new HttpResponse(new StringWriter()));
            var items = new SessionStateItemCollection();
            if (user != null)
            {
                // the signed-in user as the login leaves it: in the online-user cache under its key
                cache.Set(user.CacheKey, user, DateTimeOffset.Now.AddMinutes(5));
                // The session holds the cache key rather than the user, so the code under test
                // finds the user only through the cache entry set above.
                items["CRM_USERINFO"] = user.CacheKey;
            }
            // The session id "webD1" is also the prefix that Admin gives its cache keys; the
            // session is new, in-process, cookie-based, not read-only, with a 20-minute timeout.
            SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("webD1", items,
                new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            HttpContext.Current = context;
            return context;
        }

        private static LoginUserInfo Admin()
        {
            // The Guid in "N" format (32 hex digits, no hyphens) gives each call its own cache
            // key, so tests never share an entry.
            return new LoginUserInfo("00001", "admin", true) { CacheKey = "webD1" + Guid.NewGuid().ToString("N"), DepartmentTypeId = "001" };
        }

        private static SystemManageController SystemManage(HttpContext context)
        {
            var c = new SystemManageController();
            // Passing c as the controller makes c.HttpContext and c.ModelState belong to this
            // request; the RouteData is empty because no routing runs.
            c.ControllerContext = new ControllerContext(new HttpContextWrapper(context), new RouteData(), c);
            return c;
        }

        private static string ErrorPage(ActionResult result)
        {
            // Errors come back as a ViewResult named "Error" whose model is the message string, so
            // a test can compare the text directly.
            var view = Assert.IsType<ViewResult>(result);
            Assert.Equal("Error", view.ViewName);
            return (string)view.Model;
        }

        private static string Json(SystemManageController c, ActionResult result)
        {
            // Executing the result writes its JSON into the response's StringWriter, and that text
            // is returned.
            Assert.IsType<CrmJsonResult>(result).ExecuteResult(c.ControllerContext);
            return c.HttpContext.Response.Output.ToString();
        }

        // ---- system settings ----

        [Fact]
        public void System_settings_refuse_a_form_with_errors_and_otherwise_save_up_to_the_database_connection()
        {
            var c = SystemManage(Request(user: Admin()));
            // One model error makes ModelState invalid, so the action answers with that error's
            // text instead of saving.
            c.ModelState.AddModelError("CorpName", "公司名称不能为空");
            Assert.Contains("公司名称不能为空", Json(c, c.SystemConfigIndex(new SystemConfigModel(), new AnnexConfigInfo())));

            c = SystemManage(Request(user: Admin()));
            // A form with CorpName passes validation, so the reply's message comes from the save
            // step, which fails at the connection.
            string saved = Json(c, c.SystemConfigIndex(new SystemConfigModel { CorpName = "c" }, new AnnexConfigInfo()));
            Assert.Contains("\"message\"", saved);
            Assert.Contains("connection", saved, StringComparison.OrdinalIgnoreCase);
        }

        // ---- users and rights ----

        [Fact]
        public void Employee_rights_need_an_employee()
        {
            // A null employee id is refused before any data is read.
            var result = SystemManage(Request(user: Admin())).UserGroupRightManagerIndex(null, null, "", false);

            Assert.Equal("必须传入员工标识。", ErrorPage(result));
        }

        [Fact]
        public void A_new_post_opens_blank_without_the_database()
        {
            // An empty post id builds a blank post: no employee list in ViewBag and an
            // EmployeeAmount of 0.
            var view = Assert.IsType<ViewResult>(SystemManage(Request(user: Admin())).PostOperation(""));

            var post = Assert.IsType<EmployeePostInfo>(view.Model);
            Assert.Null(view.ViewBag.Employees);
            Assert.Equal(0, post.EmployeeAmount);
        }

        // ---- dictionary ----

        [Fact]
        public void Dictionary_enums_list_with_their_display_names_and_configured_ones_come_from_the_database()
        {
            // Enums taken from a type give one item for each defined value.
            var items = EnumConvert.ToList(typeof(ContentTemplateType));
            Assert.Equal(Enum.GetValues(typeof(ContentTemplateType)).Length, items.Count);
            Assert.Contains(items, i => (int)i.Value == (int)ContentTemplateType.BBS);

            // A configured enum is read through a signed-in request; any exception type is
            // accepted, because the failure comes from the data access.
            Request(user: Admin());
            Assert.ThrowsAny<Exception>(() => EnumConvert.ToList(ZalvoLio.Common.Util.EnumType.ServiceFeeType));
        }

        // ---- templates ----

        [Fact]
        public void Content_templates_are_removed_by_numeric_ids_up_to_the_database_connection()
        {
            var c = SystemManage(Request(user: Admin()));
            // The id "x" is not numeric, so the reply carries a message without any connection
            // error being asserted.
            Assert.Contains("\"message\"", Json(c, c.ContentTemplateRemove("1,x")));

            c = SystemManage(Request(user: Admin()));
            // Both ids here parse as numbers, so the removal goes on until it reaches the
            // connection.
            string removed = Json(c, c.ContentTemplateRemove("1,2"));
            Assert.Contains("\"message\"", removed);
            Assert.Contains("connection", removed, StringComparison.OrdinalIgnoreCase);
        }

        // ---- the handlers' own checks ----

        [Fact]
        public void Column_width_handler_refuses_an_empty_width()
        {
            // The query names a page and a column but has no width.
            var context = Request("pageName=p&colBindName=c", Admin());

            new SaveDataViewColWidth().ProcessRequest(context);

            Assert.Contains("列宽度值为空，无法保存。", context.Response.Output.ToString());
        }

        [Fact]
        public void Qr_code_handler_needs_a_text()
        {
            // The query is empty and no user is signed in, so the handler has no text to encode
            // and answers 400.
            var context = Request();

            new QrCodeHandler().ProcessRequest(context);

            Assert.Equal(400, context.Response.StatusCode);
        }

        [Fact]
        public void Error_page_opens_without_a_pending_error_and_shows_one_as_text()
        {
            var context = Request();
            var page = new ZalvoLio.Web.ASPX.Error();
            var label = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
            // Page's private _context field is set directly, so the page sees this request without
            // the page lifecycle running.
            typeof(System.Web.UI.Page).GetField("_context", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(page, context);
            typeof(ZalvoLio.Web.ASPX.Error).GetField("lbError", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(page, label);
            MethodInfo load = typeof(ZalvoLio.Web.ASPX.Error).GetMethod("Page_Load", BindingFlags.Instance | BindingFlags.NonPublic);

            // With no error pending on the context, the label stays empty.
            load.Invoke(page, new object[] { page, EventArgs.Empty });
            Assert.Equal("", label.InnerHtml);

            // After AddError, Page_Load shows the message HTML-encoded, so "a<b" appears as
            // "a&lt;b".
            context.AddError(new Exception("Value a<b is not allowed"));
            load.Invoke(page, new object[] { page, EventArgs.Empty });
            Assert.Equal("Value a&lt;b is not allowed", label.InnerHtml);
        }

        [Fact]
        public void Workflow_right_tree_checks_add_when_the_saved_limit_holds_add_among_other_flags()
        {
            // Every column is a string column, so "False" and "5" reach the helper as text.
            var types = new System.Data.DataTable();
            foreach (string c in new[] { "IsCategory", "TopFlowID", "TypeID", "Name", "ParentTypeID" })
                types.Columns.Add(c);
            // The values are IsCategory "False", TopFlowID "5", TypeID "001", Name "Leave",
            // ParentTypeID "000".
            types.Rows.Add("False", "5", "001", "Leave", "000");
            var model = new UserGroupRightConfigInfo();
            // WorkFlowID 5 matches the row's TopFlowID, and OperLimit combines Add with EditSelf,
            // so Add must be detected as one flag among several.
            model.WorkFlowRightSetting.Add(new WorkFlowRightInfo { WorkFlowID = 5, ViewRange = ZalvoLio.Model.ViewRightType.All, OperLimit = OperationRightType.Add | OperationRightType.EditSelf });
            // The args array is kept in a variable because the helper writes into the
            // StringBuilder at args[2], which is read after the call.
            var args = new object[] { types.Select(), null, new System.Text.StringBuilder(), 0, model };

            typeof(RightHelper).GetMethod("BuildWorkFlowRightConfigTree_Row", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, args);

            // The expected id ends with the row's "False" and "5", the lang value ends with "000",
            // and "checked" is there because Add is one of the flags.
            Assert.Contains("id=\"wf_add_False5\" lang=\"wf_add_000\"  checked />", args[2].ToString());
        }
    }
}
