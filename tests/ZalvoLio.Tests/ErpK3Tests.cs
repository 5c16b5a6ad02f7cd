/*
 * Runs 123's K3 data-access queries and 145's HH and V3 data-access classes against the DAL tests'
 * recording database, and calls Common controller actions on a hand-built HttpContext carrying a
 * signed-in user. The first class shares state through statics: HttpContext.Current, the
 * online-user cache and ConfigBuilder's settings cache. Its constructor signs in before each test,
 * and Dispose clears the settings entry and the context afterwards. The collection attribute keeps
 * it from running in parallel with other classes in the same xUnit collection.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Reflection;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using System.Web.SessionState;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Xunit;
using ConfigBuilder = ZalvoLio.BLL.ConfigBuilder;
using ZalvoLio.Common.Resources;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.OnlineUser;
using ZalvoLio.Web.Controllers;

namespace ZalvoLio.Tests
{
    /// <summary>
    /// The K3 queries of 123's K3ManagerDAL on the DAL tests' recording database, and the Common
    /// controller's corrival panels and ERP course list (no SQL Server and no ERP database here).
    /// </summary>
    [Collection("HttpContext")]
    public class ErpK3Tests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new class instance for each test, so every test gets a fresh controller.
        /// </summary>
        private readonly CommonController _c = new CommonController();

        public ErpK3Tests()
        {
            // Gives the controller a context over the signed-in request, so its actions find the
            // user in the session.
            _c.ControllerContext = new ControllerContext(new HttpContextWrapper(SignIn("http://localhost/Common/")), new RouteData(), _c);
        }

        /// <summary>Signs a user in as the web application holds one: in the session and, under its text, in the online-user cache.</summary>
        internal static HttpContext SignIn(string url)
        {
            // Starts with no current context, so nothing left by an earlier test is visible while
            // the configuration and user are set up.
            HttpContext.Current = null;
            // Reading Instance loads the framework configuration; the test stops here if it comes
            // back null.
            Assert.NotNull(ZalvoLio.Frame.Configuration.Configuration.Instance);
            var user = new LoginUserInfo("E0000012345", "tester", true);
            // The user's ToString text becomes the key it is stored under in the online-user cache
            // below.
            user.CacheKey = user.ToString();
            // The online-user cache is a non-public property, so it is read by reflection.
            object cache = typeof(OnlineUserManager).GetProperty("_onlineusercache", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(OnlineUserManager.Instance);
            // Uses the Set overload taking key, value, absolute expiry and a last string passed as
            // null; five minutes outlasts a test.
            cache.GetType().GetMethod("Set", new[] { typeof(string), typeof(object), typeof(DateTimeOffset), typeof(string) })
                .Invoke(cache, new object[] { user.CacheKey, user, DateTimeOffset.Now.AddMinutes(5), null });
            var context = new HttpContext(new HttpRequest("", url, ""), new HttpResponse(new StringWriter()));
            var items = new SessionStateItemCollection();
            // The session key under which the application reads the signed-in user.
            items["CRM_USERINFO"] = user;
            // The session has id "test", a 20-minute timeout, is marked new, uses cookies, is
            // in-process and is not read-only.
            SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("test", items, new HttpStaticObjectsCollection(),
                20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            HttpContext.Current = context;
            return context;
        }

        public void Dispose()
        {
            // Drops the SystemConfigInfo entry a test may have put in the static cache, so a later
            // test does not see that product type.
            ConfigCache().Remove(typeof(SystemConfigInfo).ToString());
            HttpContext.Current = null;
        }

        /// <summary>The system settings as ConfigBuilder holds them once read from the database.</summary>
        private static Hashtable ConfigCache()
        {
            // ConfigBuilder's cache is a private static field, read by reflection.
            return (Hashtable)typeof(ConfigBuilder).GetField("_cache", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        }

        [Fact]
        public void Corrival_panel_reaches_the_database_and_its_detail_without_an_id_shows_none()
        {
            // With no SQL Server reachable, the panel answers with the Error view, whose model
            // carries the failure text.
            var error = Assert.IsType<ViewResult>(_c.CoCorrival(CrmBizObjectType.机会, "0000100001"));
            Assert.Equal("Error", error.ViewName);
            Assert.Contains("connection", (string)error.Model);

            // A detail request without an id leaves ViewBag.Model null.
            var detail = Assert.IsType<ViewResult>(_c.COCorrivalDetails(null, CrmBizObjectType.机会, "0000100001"));
            Assert.Null(detail.ViewBag.Model);
        }

        [Fact]
        public void Erp_course_list_asks_K3_for_a_K3_system_and_refuses_an_unknown_product()
        {
            var from = new DateTime(2024, 1, 1);
            var to = new DateTime(2024, 3, 31);
            // Writing to the cache under SystemConfigInfo's type name puts these settings in place
            // of the ones read from the database.
            ConfigCache()[typeof(SystemConfigInfo).ToString()] = new SystemConfigInfo { GraspProductType = GraspProductType.K3 };
            Assert.Equal(UILang.SystemManage.ERP_NOT_CONFIG_DB, WebOfficeTests.JsonError(_c.CoErpCourseList("C001", from, to)));

            // Product type None is refused with its own message before any ERP lookup.
            ConfigCache()[typeof(SystemConfigInfo).ToString()] = new SystemConfigInfo { GraspProductType = GraspProductType.None };
            Assert.Equal("未知账务软件版本", WebOfficeTests.JsonError(_c.CoErpCourseList("C001", from, to)));
        }

        [Fact]
        public void K3_unit_bill_list_and_bill_head_bind_their_values_as_parameters()
        {
            var db = new DalBllTests.FakeDatabase();
            // Every command gets back one empty table with an FInterID column.
            db.OnExecute = cmd => { var ds = new DataSet(); ds.Tables.Add(new DataTable { Columns = { "FInterID" } }); return ds; };
            var dal = new TestK3ManagerDAL(db);
            var from = new DateTime(2024, 1, 1);
            var to = new DateTime(2024, 3, 31);

            dal.SelectListSell("C'01", from, to);
            dal.SelectBillIncomeInfo("1001");

            // Executed keeps commands in call order: [0] comes from SelectListSell and [1] from
            // SelectBillIncomeInfo.
            var list = db.Executed[0];
            Assert.Contains("FROM ICStockBill", list.CommandText);
            Assert.Contains("WHERE ICStockBill.FTranType=@tranType AND t001.FNumber=@number AND ICStockBill.Fdate BETWEEN @startDate AND @endDate", list.CommandText);
            Assert.DoesNotContain("C'01", list.CommandText);
            Assert.Equal(21, list.Parameters["@tranType"].Value);
            Assert.Equal("C'01", list.Parameters["@number"].Value);
            Assert.Equal(from, list.Parameters["@startDate"].Value);
            Assert.Equal(to, list.Parameters["@endDate"].Value);

            var head = db.Executed[1];
            Assert.Contains("FROM t_RP_NewReceiveBill", head.CommandText);
            Assert.Contains("WHERE t_RP_NewReceiveBill.FBillID=@billId", head.CommandText);
            Assert.Equal("1001", head.Parameters["@billId"].Value);
        }

        /// <summary>
        /// Replaces DbInstance so the DAL sends its commands to the recording database.
        /// </summary>
        private class TestK3ManagerDAL : ZalvoLio.DAL.K3ManagerDAL
        {
            private readonly Database _db;
            public TestK3ManagerDAL(Database db) { _db = db; }
            protected override Database DbInstance { get { return _db; } }
        }
    }

    /// <summary>145's ERP data-access classes on the DAL tests' recording database, whose stored procedures take the named parameters listed here.</summary>
    public class ErpPubBusinessDalTests
    {
        /// <summary>
        /// A fresh instance per test, so each test fills Procedures and OnExecute for itself.
        /// </summary>
        private readonly NamedDatabase _db = new NamedDatabase();

        [Fact]
        public void The_HH_opening_balance_is_asked_up_to_the_day_before_the_start()
        {
            // @dQty begins with "@d", so discovery marks it as an output parameter.
            _db.Procedures["Z_GetCurrentTotal"] = new[] { "@szSelect", "@szBtypeid", "@EndDate", "@dQty" };
            // The fake writes 120 into the output parameter, and the method is expected to return
            // that value.
            _db.OnExecute = cmd => { cmd.Parameters["@dQty"].Value = 120m; return null; };

            decimal total = new TestHHManagerDAL(_db).SelectYingShouTotal("00003", new DateTime(2024, 3, 1), new DateTime(2024, 3, 31));

            Assert.Equal(120m, total);
            // A start of 2024-03-01 gives an end date one day earlier, 2024-02-29 (a leap year),
            // passed as yyyy-MM-dd text.
            Assert.Equal("2024-02-29", _db.Executed[0].Parameters["@EndDate"].Value);
        }

        [Fact]
        public void The_V3_salesperson_summary_is_asked_for_the_given_employee()
        {
            _db.Procedures["Web_QueryMoneyEtypeLine"] = new[] { "@OperatorID", "@EtypeId", "@StartDate" };
            _db.OnExecute = cmd => { var ds = new DataSet(); ds.Tables.Add(new DataTable { Columns = { "typeid" } }); return ds; };

            new TestV3ManagerDAL(_db).SelectEmployeeSale(new DateTime(2024, 3, 1), new DateTime(2024, 3, 31), "00007");

            Assert.Equal("00007", _db.Executed[0].Parameters["@EtypeId"].Value);
        }

        /// <summary>The recording database whose parameter discovery gives each listed procedure its names; a name from "@d" on is an output.</summary>
        private class NamedDatabase : DalBllTests.FakeDatabase
        {
            public readonly System.Collections.Generic.Dictionary<string, string[]> Procedures = new System.Collections.Generic.Dictionary<string, string[]>();

            /// <summary>
            /// Discovery looks up the procedure name in the command text; a name missing from
            /// Procedures makes the dictionary indexer throw.
            /// </summary>
            protected override void DeriveParameters(System.Data.Common.DbCommand discoveryCommand)
            {
                foreach (string name in Procedures[discoveryCommand.CommandText])
                {
                    // Each parameter starts with a null value; only its name and direction come
                    // from discovery.
                    discoveryCommand.Parameters.Add(new System.Data.SqlClient.SqlParameter(name, null)
                    {
                        Direction = name.StartsWith("@d") ? ParameterDirection.Output : ParameterDirection.Input
                    });
                }
            }
        }

        /// <summary>
        /// Same DbInstance override as the K3 class, here for HHManagerDAL.
        /// </summary>
        private class TestHHManagerDAL : ZalvoLio.PubBusiness.ERP.HHManagerDAL
        {
            private readonly Database _db;
            public TestHHManagerDAL(Database db) { _db = db; }
            protected override Database DbInstance { get { return _db; } }
        }

        private class TestV3ManagerDAL : ZalvoLio.PubBusiness.ERP.V3ManagerDAL
        {
            private readonly Database _db;
            public TestV3ManagerDAL(Database db) { _db = db; }
            protected override Database DbInstance { get { return _db; } }
        }
    }
}
