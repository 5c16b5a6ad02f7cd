/*
 * SignIn builds a signed-in request by hand: it puts a user in OnlineUserManager's private cache,
 * puts that user's key in the session of a new HttpContext, and sets it as HttpContext.Current.
 * Dispose clears it again. Each page test first gets the expected exception by calling the same
 * data-layer method directly. It then compares that message with the model of the action's Error
 * view. Json runs a data endpoint's result against a separate context whose response writes to a
 * StringWriter. Stored feeds SalesConfigInfo name/value pairs as if read from storage.
 * WebTeamScheduleTests joins the same collection.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Caching;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using System.Web.SessionState;
using Xunit;
using ZalvoLio.BLL;
using ZalvoLio.DAL;
using ZalvoLio.Model;
using OnlineUserManager = ZalvoLio.PubBusiness.OnlineUser.OnlineUserManager;
using ZalvoLio.Web;
using ZalvoLio.Web.Controllers;

namespace ZalvoLio.Tests
{
    /// <summary>
    /// The web application's customers, activities, sales-task and contract controllers (part 150):
    /// each page job runs through its action up to the database call (no SQL Server here, so the
    /// action hands that call's failure to its error view, the same failure the call gives on its
    /// own); then the rules they hold: the marketing-activity endpoints, the sales settings, the
    /// grid column and export file mapping.
    /// </summary>
    [Collection("WebSalesTests")]
    public class WebSalesTests : IDisposable
    {
        /// <summary>The signed-in request ends with the test.</summary>
        public void Dispose()
        {
            // Cleared so that later tests in the collection do not run under a stale signed-in
            // request.
            HttpContext.Current = null;
        }

        /// <summary>A signed-in user as the login leaves it: its key in the session, the user in the online-user cache.</summary>
        private static void SignIn()
        {
            // A fresh Guid per call keeps each test's cache entry apart from the others.
            var user = new LoginUserInfo("00001", "tester", false) { CacheKey = "webA1-" + Guid.NewGuid().ToString("N") };
            // The cache is a non-public instance property of the singleton, so it is reached by
            // reflection.
            var cache = (ObjectCache)typeof(OnlineUserManager).GetProperty("_onlineusercache", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(OnlineUserManager.Instance);
            // The five-minute expiry outlives any single test.
            cache.Set(user.CacheKey, user, DateTimeOffset.Now.AddMinutes(5));
            var ctx = new HttpContext(new HttpRequest("", "http://127.0.0.1/", ""), new HttpResponse(new StringWriter()));
            // An HttpContext built from an HttpRequest has no session, so one is attached: id "s",
            // a 10-minute timeout, new, cookie mode, in-process, writable.
            SessionStateUtility.AddHttpSessionStateToContext(ctx, new HttpSessionStateContainer("s", new SessionStateItemCollection(),
                new HttpStaticObjectsCollection(), 10, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            // The session maps "CRM_USERINFO" to the cache key, and the cache maps that key to the
            // user; both halves are needed for the user to be found.
            ctx.Session["CRM_USERINFO"] = user.CacheKey;
            HttpContext.Current = ctx;
        }

        /// <summary>The action's own error page: the view "Error" with the failure's message as its model.</summary>
        private static string ErrorMessage(ActionResult result)
        {
            // The test fails here if the action returned anything other than a view.
            var view = Assert.IsType<ViewResult>(result);
            Assert.Equal("Error", view.ViewName);
            // The model is the failure's message as a string.
            return (string)view.Model;
        }

        /// <summary>The JSON a data endpoint writes to its response.</summary>
        private static string Json(ActionResult result, Controller controller)
        {
            // The response writes into sw, so whatever the result serializes can be read back as
            // text.
            var sw = new StringWriter();
            var ctx = new HttpContext(new HttpRequest("", "http://127.0.0.1/", ""), new HttpResponse(sw));
            // The controller is passed so the ControllerContext has one; the route data is empty.
            result.ExecuteResult(new ControllerContext(new HttpContextWrapper(ctx), new RouteData(), controller));
            return sw.ToString();
        }

        [Fact]
        public void Customer_detail_page_goes_as_far_as_reading_the_customer()
        {
            SignIn();
            // Record.Exception returns the thrown exception, so this comparison depends on the
            // direct call failing the same way the page's call does.
            var expected = Record.Exception(() => new InterunitManageDAL().SelectInterunitInfo("0000100001"));

            Assert.Equal(expected.Message, ErrorMessage(new CustomerManageController().GetCustomerDetail("0000100001")));
        }

        [Fact]
        public void Activity_check_page_goes_as_far_as_reading_the_check_record()
        {
            SignIn();
            var expected = Record.Exception(() => new FlowCoEmployeeManager(CrmBizObjectType.Activity).GetDetails(7));

            Assert.Equal(expected.Message, ErrorMessage(new ActivityController().ActivityCheckOperation(7)));
        }

        [Fact]
        public void Sales_task_list_page_goes_as_far_as_reading_the_users_rights()
        {
            SignIn();
            // This is the rights call the test expects the sales-task list action to fail on
            // first.
            var expected = Record.Exception(() => new RightManager().GetOperationRight(RightModuleOpType.SalesTaskOper, ""));

            Assert.Equal(expected.Message, ErrorMessage(new SaleManageController().SalesTaskList(null)));
        }

        [Fact]
        public void My_contracts_page_goes_as_far_as_reading_the_users_rights()
        {
            SignIn();
            var expected = Record.Exception(() => new RightManager().GetOperationRight(RightModuleOpType.ContractOper, ""));

            Assert.Equal(expected.Message, ErrorMessage(new ContractController().MyContractIndex()));
        }

        [Fact]
        public void Marketing_activity_lists_answer_empty_and_saves_answer_true_without_storing()
        {
            var c = new CustomerActivityController();

            // Each endpoint answers with an object whose error is null and whose value is an empty
            // array or true, without touching storage.
            Assert.Equal("{\"error\":null,\"value\":[]}", Json(c.ActivityManagerIndexDataList(new CustomerActivityFilter()), c));
            Assert.Equal("{\"error\":null,\"value\":true}", Json(c.ActivityOperation(new CustomerActivityInfo()), c));
            Assert.Equal("{\"error\":null,\"value\":true}", Json(c.BatchConfigCustomerState(1, "a,b", ""), c));
        }

        /// <summary>
        /// The arguments alternate name, value: for example Stored("A","1","B","0") gives two
        /// items, A=1 and B=0. An odd count fails on keyValues[i + 1].
        /// </summary>
        private static ConcurrentDictionary<string, ConfigItemInfo> Stored(params string[] keyValues)
        {
            var d = new ConcurrentDictionary<string, ConfigItemInfo>();
            for (int i = 0; i < keyValues.Length; i += 2)
                d[keyValues[i]] = new ConfigItemInfo { ParameterName = keyValues[i], Value = keyValues[i + 1] };
            return d;
        }

        [Fact]
        public void Sales_settings_read_1_or_yes_as_on_and_a_selection_keeps_the_sales_task_itself()
        {
            // "YES " with upper case and a trailing space is still expected to read as on, "1"
            // reads as on, and "0" reads as off.
            var cfg = new SalesConfigInfo(Stored("IfCanEditSaleTaskAt9", "1", "IfCanDelSaleTaskAt9", "YES ", "IfCanReplySaleTaskAt9", "0",
                "SalesTaskCoOjectOrderSelect", "5,3", "SalesTaskCoOjectOrder", "5,3,1"));

            Assert.True(cfg.IfCanEditSaleTaskAt9);
            Assert.True(cfg.IfCanDelSaleTaskAt9);
            Assert.False(cfg.IfCanReplySaleTaskAt9);
            // Item 1 (the sales task) is required, so it stays checked but is never a linked type.
            Assert.Equal(new[] { CrmBizObjectType.Activity, CrmBizObjectType.Contract }, cfg.GetCoObjectTypes(true));
            // Without the selection filter, the test expects all 8 linked types.
            Assert.Equal(8, cfg.GetCoObjectTypes(false).Length);
            // Order follows position in "5,3,1": ID 5 is first, so its Order is 1, and ID 1 is
            // third, so its Order is 3.
            Assert.Equal(1, cfg.CoObjectList.Find(x => x.ID == 5).Order);
            Assert.Equal(3, cfg.CoObjectList.Find(x => x.ID == 1).Order);
        }

        [Fact]
        public void Sales_settings_posted_from_the_page_are_stored_in_their_text_form()
        {
            var cfg = new SalesConfigInfo();
            cfg.IfCanReplySaleTaskAt9 = true;
            // Setting the array writes it back as comma-separated text, in the order given.
            cfg.SalesTaskCoOjectOrderSelect = new[] { 3, 1, 2 };

            Assert.Equal("1", cfg.GetConfigItem("IfCanReplySaleTaskAt9").Value);
            Assert.Equal("3,1,2", cfg.GetConfigItem("SalesTaskCoOjectOrderSelect").Value);
            // Of the three selected IDs, item 1 is dropped and the other two come back as types.
            Assert.Equal(new[] { CrmBizObjectType.Linkman, CrmBizObjectType.Activity }, cfg.GetCoObjectTypes(true));
        }

        [Fact]
        public void Sales_task_grid_binds_bonus_and_linkman_phone_to_row_fields_and_leaves_hidden_fields_out()
        {
            // The hidden third column must stay out of the generated column script entirely,
            // including its display text.
            string cols = DataViewHelper.GetSalesTaskColumnBindString(new List<ConstDefineCustomSettingInfo>
            {
                new ConstDefineCustomSettingInfo { TagObjectName = "TAG_SALESTASK_BONUS", TagObjectValue = "Bonus", CoTableField = "Bonus" },
                new ConstDefineCustomSettingInfo { TagObjectName = "TAG_SALESTASK_LINKMANOFFICEPHONE", TagObjectValue = "Phone", CoTableField = "Phone" },
                new ConstDefineCustomSettingInfo { TagObjectName = "TAG_SALESTASK_FIELD2", TagObjectValue = "Secret", CoTableField = "Field2", Flag = FormFieldFlagType.Hidden },
            });

            // The bonus column is bound to StatusBonusString, not to its CoTableField "Bonus".
            Assert.Contains("bindName: 'StatusBonusString'", cols);
            // The linkman phone is expected to bind to Field3 whatever CoTableField says.
            Assert.Contains("bindName: 'Field3'", cols);
            Assert.DoesNotContain("Secret", cols);
        }

        [Fact]
        public void Activity_grid_shows_dates_as_date_columns_and_stretches_the_subject()
        {
            string cols = DataViewHelper.GetActivityColumnBindString(new List<ConstDefineCustomSettingInfo>
            {
                new ConstDefineCustomSettingInfo { TagObjectValue = "Created", CoTableField = "CreateDate" },
                new ConstDefineCustomSettingInfo { TagObjectValue = "Subject", CoTableField = "Subject" },
            });

            // A CreateDate field becomes a CrmDateTimeColumn and not a plain column.
            Assert.Contains("CrmDateTimeColumn({ displayName: 'Created', bindName: 'CreateDate'", cols);
            Assert.Contains("bindName: 'Subject',width:", cols);
            Assert.Contains("autoWidth:true", cols);
        }

        [Fact]
        public void Export_file_is_named_by_its_prefix_the_day_and_the_kind()
        {
            // With the yyyy-MM-dd format, a prefix of "Contracts" on 6 May 2024 gives
            // "Contracts(2024-05-06).xlsx".
            string day = DateTime.Now.ToString("yyyy-MM-dd");

            Assert.Equal("Contracts(" + day + ").xlsx", DataExportHelper.GetDownloadFileDisplayName(DataExportType.Excel, "Contracts"));
            Assert.Equal("Contracts(" + day + ").pdf", DataExportHelper.GetDownloadFileDisplayName(DataExportType.Pdf, "Contracts"));
        }

        [Fact]
        public void Sales_task_tree_page_goes_to_the_error_page_when_the_tree_cannot_be_read()
        {
            SignIn();
            // The tree page's first database read is expected to be the service style list.
            var expected = Record.Exception(() => new ServiceManager().GetServiceStyleList());

            Assert.Equal(expected.Message, ErrorMessage(new SaleManageController().Index()));
        }
    }

    /// <summary>
    /// On Mono a configuration read under a request (these pages' database calls) goes through the
    /// web configuration host and fails; run alone, after the others, so no other test's reads
    /// meet it.
    /// </summary>
    [CollectionDefinition("WebSalesTests", DisableParallelization = true)]
    public class WebSalesTestsCollection
    {
    }
}
