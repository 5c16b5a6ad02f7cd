/*
 * Calls MVC controller actions directly and reads their CrmJsonResult through reflection on its
 * private _iserror and _errorInfo fields. Actions that need a signed-in user run inside SignedIn.
 * SignedIn puts the user into the online-user cache and the session key the login uses, and sets
 * HttpContext.Current for that one call. Most tests expect the action to reach the data layer and
 * report a connection failure. Others show checks that answer before any query is made.
 */
using System.Reflection;
using System.Web.Mvc;
using Xunit;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.Template;
using ZalvoLio.Web;
using ZalvoLio.Web.Controllers;

namespace ZalvoLio.Tests
{
    /// <summary>
    /// Prices, exchange, custom reports, favourites, integral and attention: each job runs through
    /// its action up to the database (no SQL Server here), then the rules the actions hold.
    /// </summary>
    public class WebFeeTests
    {
        static bool IsError(ActionResult r)
        {
            // IsType fails the test outright if the action returned anything other than a
            // CrmJsonResult.
            return (bool)typeof(CrmJsonResult).GetField("_iserror", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Assert.IsType<CrmJsonResult>(r));
        }

        static string JsonError(ActionResult r)
        {
            Assert.True(IsError(r));
            object info = typeof(CrmJsonResult).GetField("_errorInfo", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(r);
            // The error info object's message is read as a property by name, so the test does not
            // need that object's type.
            return (string)info.GetType().GetProperty("message").GetValue(info);
        }

        [Fact]
        public void Price_settings_save_runs_to_the_database()
        {
            // A message containing "connection" shows the action got past its own checks and
            // reached the data layer.
            Assert.Contains("connection", JsonError(new PriceController().PriceParameterSetting(new PriceConfigInfo())));
        }

        [Fact]
        public void Exchange_list_runs_to_the_database()
        {
            Assert.Contains("connection", JsonError(new ExchangeManageController().GetDataList(new ExchangeLogListFilter(), null, null)));
        }

        [Fact]
        public void Custom_report_fields_run_to_the_database()
        {
            Assert.Contains("connection", JsonError(new CustomReportController().GetFormTemplateRowFields(1)));
        }

        [Fact]
        public void Favourite_removal_runs_to_the_database()
        {
            Assert.Contains("connection", JsonError(new FavoriteController().RemoveFavorite("1")));
        }

        [Fact]
        public void Integral_rank_runs_to_the_database()
        {
            Assert.Contains("connection", JsonError(new IntegralController().RankDataList(new EmployeeIntegralRankFilter())));
        }

        [Fact]
        public void Service_request_word_document_name_is_read_from_the_database()
        {
            var e = Assert.ThrowsAny<System.Exception>(() => new TypeTemplateManager(null).GetWordStreamInfo(CrmBizObjectType.ServiceRequest, "1"));
            // the DAL stops at the database: no connection configured here, or none reachable
            Assert.True(e.Message == ZalvoLio.Common.Resources.UILang.Base.CONNSTRING_ISEMPTY || e.Message.Contains("connection"), e.Message);
        }

        [Fact]
        public void Price_removal_of_no_ids_answers_ok_without_the_database()
        {
            // An id list holding only a space gives nothing to remove, so the action answers with
            // no error and no database call.
            Assert.False(IsError(new PriceController().PriceRemove(" ")));
        }

        [Fact]
        public void Custom_report_removal_takes_numeric_ids_before_the_database()
        {
            // "1,x" is refused before any query because x is not a number, while "1,2" goes on to
            // the database.
            Assert.DoesNotContain("connection", JsonError(new CustomReportController().Remove("1,x")));
            Assert.Contains("connection", JsonError(new CustomReportController().Remove("1,2")));
        }

        [Fact]
        public void Attention_removal_always_answers_ok()
        {
            // Even with two ids and no reachable database, the result carries no error.
            Assert.False(IsError(new AttentionController().Remove("1,2")));
        }

        /// <summary>Runs the action with a signed-in user as the login leaves it (its key in the session, the user in the online-user cache).</summary>
        static ActionResult SignedIn(System.Func<ActionResult> action)
        {
            // The CacheKey takes a fresh GUID so tests running at the same time do not overwrite
            // each other's cached user.
            var user = new LoginUserInfo("00001", "tester", false) { CacheKey = "w097-" + System.Guid.NewGuid().ToString("N") };
            var cache = (System.Runtime.Caching.ObjectCache)typeof(ZalvoLio.PubBusiness.OnlineUser.OnlineUserManager).GetProperty("_onlineusercache", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ZalvoLio.PubBusiness.OnlineUser.OnlineUserManager.Instance);
            // The cached user is reached through the private _onlineusercache property of the
            // singleton. Five minutes outlasts the single action call.
            cache.Set(user.CacheKey, user, System.DateTimeOffset.Now.AddMinutes(5));
            var ctx = new System.Web.HttpContext(new System.Web.HttpRequest("", "http://127.0.0.1/", ""), new System.Web.HttpResponse(new System.IO.StringWriter()));
            // An InProc session container is attached to the new context so that Session can hold
            // the key below.
            System.Web.SessionState.SessionStateUtility.AddHttpSessionStateToContext(ctx, new System.Web.SessionState.HttpSessionStateContainer("s", new System.Web.SessionState.SessionStateItemCollection(),
                new System.Web.HttpStaticObjectsCollection(), 10, true, System.Web.HttpCookieMode.UseCookies, System.Web.SessionState.SessionStateMode.InProc, false));
            // The action finds the user through this session key and then looks the key up in the
            // cache filled above.
            ctx.Session["CRM_USERINFO"] = user.CacheKey;
            System.Web.HttpContext.Current = ctx;
            // Current is reset in finally so that no later test runs with this user's context.
            try { return action(); }
            finally { System.Web.HttpContext.Current = null; }
        }

        /// <summary>The DAL stops at the database: no connection configured here, or none reachable.</summary>
        static void AtDatabase(string message)
        {
            // Either message is accepted, because whether a connection string is configured
            // depends on the host.
            Assert.True(message == ZalvoLio.Common.Resources.UILang.Base.CONNSTRING_ISEMPTY || message.Contains("connection"), message);
        }

        [Fact]
        public void Budget_removal_runs_to_the_database()
        {
            AtDatabase(JsonError(SignedIn(() => new BudgetController().BudgetRemove("1"))));
        }

        [Fact]
        public void Service_fee_removal_runs_to_the_database()
        {
            AtDatabase(JsonError(SignedIn(() => new ServiceFeeController().RemoveServiceFee(1))));
        }

        [Fact]
        public void Service_request_removal_runs_to_the_database()
        {
            AtDatabase(JsonError(SignedIn(() => new ServiceRequestController().Remove(1))));
        }

        [Fact]
        public void Service_fee_settings_save_is_refused_to_a_non_admin_before_the_database()
        {
            // The user made with false as its third argument is refused with the admin-only
            // message as a view, before any database call.
            var view = Assert.IsType<ViewResult>(SignedIn(() => new ServiceFeeController().SaveServiceFeeConfig(null)));
            Assert.Equal(ZalvoLio.Common.Resources.UILang.Base.NOTGOADMINPAGE, view.Model);
        }
    }
}
