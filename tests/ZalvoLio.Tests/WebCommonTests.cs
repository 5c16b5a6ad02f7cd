/*
 * Drives the Common controller's actions and a few web helpers inside a hand-built HttpContext. It
 * checks that actions needing data stop at the data layer and that helpers needing none give exact
 * strings. The constructor builds the configuration while no request is current, puts a user in
 * the online-user cache by reflection, and then calls SignIn. SignIn builds a request whose
 * in-process session holds that user and attaches it to both HttpContext.Current and the
 * controller. AtTheDatabase and ErrorPage unpack the failures the actions hand back, and Dispose
 * clears the static current context so no request outlives its test.
 */
using System;
using System.Data;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using System.Web.SessionState;
using Xunit;
using ZalvoLio.Common.Util;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.Dict;
using ZalvoLio.PubBusiness.OnlineUser;
using ZalvoLio.Web;
using ZalvoLio.Web.Controllers;

namespace ZalvoLio.Tests
{
    /// <summary>
    /// The Common controller's jobs up to their database call (no SQL Server here), then the rules
    /// of the dictionary lists and the widgets' helpers.
    /// </summary>
    [Collection("HttpContext")]
    public class WebCommonTests : IDisposable
    {
        /// <summary>
        /// xunit makes a new class instance for each test, so every test gets its own controller;
        /// SignIn replaces its ControllerContext whenever a test needs a different request.
        /// </summary>
        private readonly CommonController _c = new CommonController();

        public WebCommonTests()
        {
            // The settings are read once, before any request (as at the host's start): on Mono,
            // appSettings read during a request go through the web configuration, which a test host lacks.
            HttpContext.Current = null;
            // Reading Instance is what builds the configuration singleton, so it must happen here,
            // after the current context has been cleared and before SignIn installs a request.
            Assert.NotNull(ZalvoLio.Frame.Configuration.Configuration.Instance);
            // A signed-in user. The Common controller reads the user two ways: 097's UserHelper asks the
            // online-user cache by the session's CRM_USERINFO value (as text), the older BLL/DAL cast
            // that value to LoginUserInfo. The session holds the user and the cache holds it under its text.
            var user = new LoginUserInfo("E0000012345", "tester", true);
            user.CacheKey = user.ToString();
            // The cache sits behind a non-public instance property of the OnlineUserManager
            // singleton, so it is read by reflection; entries added here stay in that shared
            // singleton for later tests.
            object cache = typeof(OnlineUserManager).GetProperty("_onlineusercache", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(OnlineUserManager.Instance);
            // The four-parameter Set overload (key, value, absolute expiry, region) is looked up
            // by its exact signature. The region argument is null, and the entry expires five
            // minutes from now.
            cache.GetType().GetMethod("Set", new[] { typeof(string), typeof(object), typeof(DateTimeOffset), typeof(string) })
                .Invoke(cache, new object[] { user.CacheKey, user, DateTimeOffset.Now.AddMinutes(5), null });
            SignIn("", user);
        }

        public void Dispose()
        {
            // Leaves no request behind for the next test, which may run on the same thread.
            HttpContext.Current = null;
        }

        private void SignIn(string query, LoginUserInfo user)
        {
            var context = new HttpContext(new HttpRequest("", "http://localhost/Common/" + query, query.TrimStart('?')), new HttpResponse(new StringWriter()));
            var items = new SessionStateItemCollection();
            items["CRM_USERINFO"] = user;
            // The session container is attached to the context: id "test", a 20-minute timeout,
            // marked new, cookie mode, in-process and not read-only. After this,
            // Session["CRM_USERINFO"] returns the user object.
            SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("test", items, new HttpStaticObjectsCollection(),
                20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            HttpContext.Current = context;
            // The controller wraps the same HttpContext, so code reading HttpContext.Current and
            // code reading the controller's context see one request and one session.
            _c.ControllerContext = new ControllerContext(new HttpContextWrapper(context), new RouteData(), _c);
        }

        /// <summary>The data layer asking for its database: the test host has no connection settings
        /// (the older DAL base reports the empty connection string, the newer one CONNSTRING_ISEMPTY).</summary>
        private static void AtTheDatabase(string message)
        {
            // Either form passes: a message containing "connection" (case-sensitive), or one
            // exactly equal to the resource text. The message is also the failure text, so an
            // unexpected exception shows its own words.
            Assert.True(message.Contains("connection") || message == ZalvoLio.Common.Resources.UILang.Base.CONNSTRING_ISEMPTY, message);
        }

        private static string ErrorPage(ActionResult r)
        {
            // Fails the test unless the action returned a view named "Error"; the view's model is
            // the failure message, returned to the caller.
            var view = Assert.IsType<ViewResult>(r);
            Assert.Equal("Error", view.ViewName);
            return (string)view.Model;
        }

        // ---- one job each, up to the database ----

        [Fact]
        public void Dictionary_list_reads_the_database()
        {
            AtTheDatabase(WebOfficeTests.JsonError(_c.EnumDataList(EnumType.ScheduleStyle)));
        }

        [Fact]
        public void Dictionary_manager_page_names_its_list()
        {
            // EnumList needs no data: it only fills the view bag with the list's type and its
            // display name.
            var view = Assert.IsType<ViewResult>(_c.EnumList(EnumType.EmployStyle));
            Assert.Equal((int)EnumType.EmployStyle, (int)view.ViewBag.enumType);
            Assert.Equal(EnumNameConvert.GetDynamicEnumTypeDisplayName(EnumType.EmployStyle), (string)view.ViewBag.TypeName);
        }

        [Fact]
        public void Following_an_object_writes_to_the_database()
        {
            AtTheDatabase(WebOfficeTests.JsonError(_c.AttentionAdd(CrmBizObjectType.Interunit, "0000100001")));
        }

        [Fact]
        public void Personal_groups_are_read_from_the_database()
        {
            AtTheDatabase(WebOfficeTests.JsonError(_c.PersonalGroupDataList(CommonPersonalGroupType.Email)));
        }

        [Fact]
        public void Related_fees_page_stops_at_the_database_on_the_error_page()
        {
            AtTheDatabase(ErrorPage(_c.CoFee(CrmBizObjectType.Interunit, "0000100001")));
        }

        [Fact]
        public void Inspect_detail_stops_at_the_database_on_the_error_page()
        {
            AtTheDatabase(ErrorPage(_c.InspectDetail(CrmBizObjectType.MyTask, "0000100001")));
        }

        [Fact]
        public void Dictionary_sort_page_stops_at_the_database_on_the_error_page()
        {
            AtTheDatabase(ErrorPage(_c.EnumSort(EnumType.ScheduleStyle)));
        }

        [Fact]
        public void Tree_children_are_read_from_the_database()
        {
            AtTheDatabase(WebOfficeTests.JsonError(_c.GetChildren(TreeType.Department, "0")));
        }

        [Fact]
        public void Removing_a_service_comment_goes_to_the_database()
        {
            AtTheDatabase(WebOfficeTests.JsonError(_c.RemoveComment(CrmBizObjectType.Service, "12")));
        }

        [Fact]
        public void Removing_a_contract_record_comment_goes_to_the_database()
        {
            AtTheDatabase(WebOfficeTests.JsonError(_c.RemoveComment(CrmBizObjectType.ContractRecord, "12")));
        }

        // ---- rules ----

        [Fact]
        public void Export_download_refuses_a_file_name_outside_the_temp_folder()
        {
            // The whole query is Base64-encoded before SignIn trims the '?'. The user is taken
            // from the constructor's session, because SignIn builds a fresh session. The "../"
            // path must be refused before any file is read.
            SignIn("?" + "displayFileName=a.csv&tempFileName=../web.config".Base64Encode(), (LoginUserInfo)HttpContext.Current.Session["CRM_USERINFO"]);
            Assert.Equal("Invalid file name.", ErrorPage(_c.DataExportFileDownload()));
        }

        [Fact]
        public void Employee_styles_are_filtered_by_outside_style_and_keep_the_view_filter()
        {
            // AppendScopeFilter wraps an existing filter in parentheses and joins the style
            // condition with " and ". For example, "ID IN(1,2)" with true becomes "(ID IN(1,2))
            // and ISNULL(IsOutEmployeeStyle,0)=1".
            var info = new DynamicEnumDatabaseInfo { AnnexQueryFilter = "ID IN(1,2)" };
            CRMGetEnum.AppendScopeFilter(info, EnumType.EmployStyle, true, null);
            Assert.Equal("(ID IN(1,2)) and ISNULL(IsOutEmployeeStyle,0)=1", info.AnnexQueryFilter);

            info = new DynamicEnumDatabaseInfo();
            // With false and no earlier filter, the condition stands alone and compares to 0.
            CRMGetEnum.AppendScopeFilter(info, EnumType.EmployStyle, false, null);
            Assert.Equal("ISNULL(IsOutEmployeeStyle,0)=0", info.AnnexQueryFilter);
        }

        [Fact]
        public void Without_a_style_choice_or_for_other_lists_no_style_filter_is_added()
        {
            var info = new DynamicEnumDatabaseInfo();
            // A null style choice adds nothing; the filter reads back as "" and not null.
            CRMGetEnum.AppendScopeFilter(info, EnumType.EmployStyle, null, null);
            Assert.Equal("", info.AnnexQueryFilter);
            // The same info object is reused, so this shows DateStyle also adds nothing, even with
            // true.
            CRMGetEnum.AppendScopeFilter(info, EnumType.DateStyle, true, null);
            Assert.Equal("", info.AnnexQueryFilter);
        }

        [Fact]
        public void A_template_scopes_the_list_only_when_it_is_given()
        {
            var info = new DynamicEnumDatabaseInfo();
            // Template 3 gives "CoTemplateID=3". The next case shows that 0 is treated as no
            // template.
            CRMGetEnum.AppendScopeFilter(info, EnumType.Region, false, 3);
            Assert.Equal("CoTemplateID=3", info.AnnexQueryFilter);
            info = new DynamicEnumDatabaseInfo();
            CRMGetEnum.AppendScopeFilter(info, EnumType.Region, false, 0);
            Assert.Equal("", info.AnnexQueryFilter);
        }

        [Fact]
        public void Admin_employee_style_list_goes_to_the_database_with_the_user_of_the_request()
        {
            // GetListByAdmin finds its user through the current request set up by SignIn, and then
            // fails when it reaches the database.
            var e = Assert.ThrowsAny<Exception>(() => new EnumManager(EnumType.EmployStyle).GetListByAdmin(true));
            AtTheDatabase(e.Message);
        }

        [Fact]
        public void Calendar_widget_writes_the_date_with_time_only_when_time_is_chosen()
        {
            var date = new DateTime(2020, 1, 2, 3, 4, 0);
            // With time chosen, the value is "yyyy-MM-dd HH:mm" (2020-01-02 03:04, seconds
            // dropped); without time, only the date. The first call also queues a script for d1,
            // which OutputScript returns with selectTime:true.
            Assert.Equal("<input type=\"text\" id=\"d1\" name=\"d1\"   maxlength=\"14\" value=\"2020-01-02 03:04\" />", CrmCommonWidgets.PopupCalendar("d1", true, date));
            Assert.Contains("value=\"2020-01-02\"", CrmCommonWidgets.PopupCalendar("d2", false, date));
            Assert.Contains("window['d1']=new crm.widgets.DropDownListBox({selectData: true,selectTime:true,id:'d1'", CrmCommonWidgetsScriptCache.OutputScript(false));
        }

        [Fact]
        public void Csv_export_quotes_values_holding_commas_quotes_or_line_breaks()
        {
            var dt = new DataTable();
            dt.Columns.Add("Name");
            dt.Columns.Add("Note");
            // Two rows cover all three cases: a comma, quotes and a line break. "say \"hi\"" is
            // written as "say ""hi""" inside quotes, while "plain" stays bare.
            dt.Rows.Add("a,b", "say \"hi\"");
            dt.Rows.Add("plain", "x\ny");
            var w = new StringWriter();
            FileHelper.DataTableToCSV(dt, w);
            // Line endings are normalised, so the check does not depend on which newline the
            // writer uses.
            Assert.Equal("Name,Note\n\"a,b\",\"say \"\"hi\"\"\"\nplain,\"x\ny\"\n", w.ToString().Replace("\r\n", "\n"));
        }

        /// <summary>
        /// Gives the tests access to the tree conversion of the Web-side base controller. The next
        /// class does the same for the Common-side base, with identical options.
        /// </summary>
        private class WebTreeController : ZalvoLio.Web.Controllers.CrmBaseController
        {
            public string Tree(DataTable dt, string rootValue)
            {
                return ConvertDataTableToJsonTreeData(dt, new DataTableToJsonTreeOption { TextFieldName = "Name", ValueFieldName = "ID", ParentFieldName = "ParentID", RootNodeParentValue = rootValue });
            }
        }

        private class CommonTreeController : ZalvoLio.Common.Web.CrmBaseController
        {
            public string Tree(DataTable dt, string rootValue)
            {
                return ConvertDataTableToJsonTreeData(dt, new DataTableToJsonTreeOption { TextFieldName = "Name", ValueFieldName = "ID", ParentFieldName = "ParentID", RootNodeParentValue = rootValue });
            }
        }

        /// <summary>
        /// Columns are ID, ParentID, Name and Value in that order; each row array fills them by
        /// position.
        /// </summary>
        private static DataTable TreeTable(params string[][] rows)
        {
            var dt = new DataTable();
            dt.Columns.Add("ID");
            dt.Columns.Add("ParentID");
            dt.Columns.Add("Name");
            dt.Columns.Add("Value");
            foreach (string[] row in rows)
                dt.Rows.Add(row);
            return dt;
        }

        [Fact]
        public void Tree_lists_a_root_stored_as_its_own_parent_once()
        {
            // Row "0" is its own parent and the root parent value is also "0". Counting the regex
            // matches proves "All" is emitted once, not once as a root and again as a child.
            string json = new WebTreeController().Tree(TreeTable(new[] { "0", "0", "All", "" }, new[] { "1", "0", "Sales", "" }), "0");
            Assert.Equal(1, Regex.Matches(json, "\"text\":\"All\"").Count);
            Assert.Contains("\"text\":\"Sales\"", json);
        }

        [Fact]
        public void Tree_escapes_quotes_in_the_value_column()
        {
            string json = new CommonTreeController().Tree(TreeTable(new[] { "1", "0", "Sales", "say \"hi\"" }), "0");
            // The Value column is written as otherValue, with its inner quotes backslash-escaped.
            Assert.Contains(",\"otherValue\":\"say \\\"hi\\\"\"", json);
        }

        [Fact]
        public void Detail_text_holding_braces_is_shown_as_it_stands()
        {
            // The helper's settings are read outside a request, as at the host's start.
            HttpContext.Current = null;
            string html = ZalvoLio.Common.UIControls.BootsrapClientControlHelper.RenderDetailHtml("Spec", FormFieldShowType.Input, "Spec", new ControlDataInfo { Text = "size {large}" });
            // The braces must reach the output unchanged, just before the closing div.
            Assert.Contains(">size {large}</div>", html);
        }

        [Fact]
        public void A_request_without_a_user_agent_is_not_a_mobile_device()
        {
            // The request from SignIn sends no user-agent header. Both the Web helper and the
            // Common detection helper must answer false on a null agent rather than fail.
            Assert.Null(HttpContext.Current.Request.UserAgent);
            Assert.False(ViewHelper.IsMobileDev());
            Assert.False(ZalvoLio.Common.Web.Detection.IsMobileDev());
        }

        [Fact]
        public void Widget_scripts_of_one_request_stay_out_of_another_requests_page()
        {
            // The call queues d1's script under the current request. A fresh request outputs "",
            // and switching back to the first request brings the script back, so queued scripts
            // belong to one request.
            CrmCommonWidgets.PopupCalendar("d1", true, DateTime.Now);
            HttpContext mine = HttpContext.Current;
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://localhost/Common/", ""), new HttpResponse(new StringWriter()));
            Assert.Equal("", CrmCommonWidgetsScriptCache.OutputScript(false));
            HttpContext.Current = mine;
            Assert.Contains("window['d1']", CrmCommonWidgetsScriptCache.OutputScript(false));
        }

        [Fact]
        public void Html_display_field_keeps_stored_rich_text_as_its_textarea_text()
        {
            ApplicationVirtualPath.ForResourceRef();
            string html = CrmCommonWidgets.htmlDisplayField("c1", "<p>a &lt;b&gt; c</p>");
            // The stored rich text is HTML-encoded once more into the hidden textarea, so the
            // textarea's text decodes to the stored string exactly: "&lt;b&gt;" becomes
            // "&amp;lt;b&amp;gt;".
            Assert.StartsWith("<textarea id=\"c1\" name=\"c1\" style=\"display:none\">&lt;p&gt;a &amp;lt;b&amp;gt; c&lt;/p&gt;</textarea>", html);
        }

        [Fact]
        public void Detail_field_values_are_shown_as_text()
        {
            var dt = new DataTable();
            dt.Columns.Add("Remark");
            dt.Rows.Add("a <b> c & d");
            // A single setting maps the TAG_REMARK tag to the Remark column. Its value "a <b> c &
            // d" must come out encoded inside a span.
            var list = new System.Collections.Generic.List<ConstDefineCustomSettingInfo> { new ConstDefineCustomSettingInfo { TagObjectName = "TAG_REMARK", TagObjectValue = "Remark", CoTableField = "Remark" } };
            Assert.Contains("<span>a &lt;b&gt; c &amp; d</span>", ConstDefineColumnShowInDetailHelper.GetColumnByCustomDefine(list, dt.Rows[0]));
        }

        [Fact]
        public void Export_failure_link_with_an_empty_return_url_reads_back()
        {
            // The encoded query ends in "url=". The read-back table must still hold the key "url",
            // with "" as its value.
            System.Collections.Hashtable ht = DataExportHelper.UrlDataWrapout("?" + "message=Failed&url=".Base64Encode());
            Assert.Equal("Failed", ht["message"]);
            Assert.Equal("", ht["url"]);
        }

        [Fact]
        public void Email_group_members_with_no_one_excluded_are_read_from_the_database()
        {
            // Passing null for the excluded members still reaches the database.
            AtTheDatabase(WebOfficeTests.JsonError(_c.EmailGroupMembers("1", null)));
        }

        [Fact]
        public void Clearing_a_circle_description_goes_to_the_database()
        {
            // A null description is passed on to the save, which fails at the database.
            AtTheDatabase(WebOfficeTests.JsonError(new CompanyPlatformController().SaveCategoryDescription("001001001", null)));
        }

        [Fact]
        public void Welcome_postiles_of_all_types_are_read_from_the_database()
        {
            // Both comma lists are passed as they stand; the action catches the failure and shows
            // it on the Error view.
            AtTheDatabase(ErrorPage(new CrmMainFrameController().WelcomePartial("0,0,0,0,0,1,0,0,0,0,0", "3,0,0,false,3,All,0,10")));
        }
    }
}
