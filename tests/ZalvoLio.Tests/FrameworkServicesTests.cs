/*
 * Tests for framework services, each driving one piece through its public or reflected entry
 * point. The pieces are an XML module bound into a Ninject kernel, plug-in registration and
 * validation against an unreachable service, licence verification, the MD5 identity of business
 * messages, the polling scheduler, transaction-scoped connection sharing, a multi-result query and
 * the script a tree control renders. Shared static state is touched in three places:
 * PluginValidate's service address, PluginManager.Current's module list and HttpContext.Current.
 * The plug-in test removes its entry in finally so later tests see the list as before. Nested
 * classes supply the tasks, databases, page and plug-in the tests inject.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Transactions;
using System.Xml.Linq;
using Ninject;
using Xunit;
using ZalvoLio.Frame.Business;
using ZalvoLio.Frame.DapperDB;
using ZalvoLio.Frame.Fingerprint;
using ZalvoLio.Frame.Plugin;
using ZalvoLio.Frame.Scheduler;
using ZalvoLio.Frame.SeviceIOC;
using ZalvoLio.Frame.SMSService;

namespace ZalvoLio.Tests
{
    /// <summary>
    /// Framework parts: the SMS service's IOC binding, plug-in lookup and validation, the licence
    /// check, business-flow message identity, the polling scheduler and the per-transaction
    /// connection sharing of the Dapper database.
    /// </summary>
    public class FrameworkServicesTests
    {
        // The binding the SMS provider and the schedule service build in memory; the type names
        // still name the assemblies the program was once split into.
        private const string SmsServiceType = "ZalvoLio.Frame.SMSService.ISMSService,ZalvoLio.Frame.ISMSService,Version=2.0.0.0,Culture=neutral,PublicKeyToken=3f568ce6dbf23a3a";

        /// <summary>
        /// Both cases bind the same service type to different implementations; the kernel must hand
        /// back exactly the class named in the to attribute.
        /// </summary>
        [Theory]
        [InlineData("ZalvoLio.Frame.SMSService.DefaultSMS,ZalvoLio.Frame.DefaultSMS,Version=2.0.0.0,Culture=neutral,PublicKeyToken=3f568ce6dbf23a3a", typeof(DefaultSMS))]
        [InlineData("ZalvoLio.Frame.SMSService.TencentSMS,ZalvoLio.Frame.TencentSMS,Version=2.0.0.0,Culture=neutral,PublicKeyToken=3f568ce6dbf23a3a", typeof(TencentSMS))]
        public void IocModule_GivesTheSmsServiceItsXmlBinds(string to, Type expected)
        {
            // A module element named by its name attribute, with a bind child whose service and to
            // attributes are assembly-qualified type names.
            var doc = new XDocument(new XElement("module", new XAttribute("name", "CRMSMSService"),
                new XElement("bind", new XAttribute("service", SmsServiceType), new XAttribute("to", to))));

            // Disposed after the check, so each case builds and discards its own context.
            using (var context = new ServiceModuleContext(doc))
            {
                Assert.IsType(expected, context.Kernel.Get<ISMSService>());
            }
        }

        [Fact]
        public void IocConfigFile_ThatDoesNotExist_IsRefused()
        {
            // A random GUID file name in the temp folder makes sure nothing exists at the path.
            string missing = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xml");

            // ThrowsAny accepts any exception type; only the message text is pinned.
            var ex = Assert.ThrowsAny<Exception>(() => new ServiceModuleContext(missing));
            Assert.Equal("指定的文件不存在", ex.Message);
        }

        [Fact]
        public void PluginValidation_WithoutTheLicensingService_DoesNotPass()
        {
            // Pointed at a closed port on this machine: the licensing service cannot be had here.
            typeof(PluginValidate).GetField("ValidateServiceAddress", BindingFlags.NonPublic | BindingFlags.Static)
                .SetValue(null, "https://127.0.0.1:9/PluginService.svc");

            // result stays null if Validate throws, so the check below must cope with both
            // outcomes.
            PluginValidateResult result = null;
            var ex = Record.Exception(() => result = new PluginValidate().Validate("licence", "product", "auth"));

            // The || short-circuits, so result is read only when no exception was recorded; either
            // a throw or any result other than Passed satisfies the test.
            Assert.True(ex != null || result.PluginInvalidateType != PluginInvalidateType.Passed);
        }

        [Fact]
        public void PluginManager_FindsALoadedModuleByItsProductTag()
        {
            // The tag is unique to this test, so the lookup matches only the entry added here.
            var plugin = new TestPlugin("fwa-test-tag");
            // AllModules maps each plug-in to its assembly and belongs to the shared
            // PluginManager.Current, hence the removal in finally.
            PluginManager.Current.AllModules.Add(plugin, typeof(TestPlugin).Assembly);
            try
            {
                Assert.Same(plugin, PluginManager.Current.GetModule("fwa-test-tag"));
                // An unknown tag gives null rather than an exception.
                Assert.Null(PluginManager.Current.GetModule("fwa-other-tag"));
            }
            finally
            {
                PluginManager.Current.AllModules.Remove(plugin);
            }
        }

        [Fact]
        public void LicenceFile_IsNeverVerifiedWithoutTheKey()
        {
            // With false as the first constructor argument, Verify must answer false whatever
            // licence text is given.
            Assert.False(new ZalvoLioLicense<LicenseInfo>(false, "any licence text").Verify());
        }

        [Fact]
        public void BusinessMessage_IsIdentifiedByObjectTypeAndKeyOnly()
        {
            // added and deleted differ in operation, operator and attach info but share type and
            // key, so equal hashes show those fields are left out of the MD5.
            var added = new BusinessObjectInfo { ObjectType = "Contract", ObjectKey = "12", PersistOperation = PersistOperation.Add, curOper = "u1" };
            var deleted = new BusinessObjectInfo { ObjectType = "Contract", ObjectKey = "12", PersistOperation = PersistOperation.Delete, curOper = "u2", AttachInfo = "x" };
            var other = new BusinessObjectInfo { ObjectType = "Contract", ObjectKey = "13" };

            // 32 lowercase hex digits, the usual text form of a 128-bit MD5.
            Assert.Matches("^[0-9a-f]{32}$", added.GetMD5());
            Assert.Equal(added.GetMD5(), deleted.GetMD5());
            // Changing only the key from 12 to 13 changes the hash.
            Assert.NotEqual(added.GetMD5(), other.GetMD5());
        }

        [Fact]
        public void Scheduler_KeepsPollingAfterAFailedRun_UntilStopped()
        {
            // The task counts runs and throws on the first, so the timer must outlive a failing
            // callback.
            var task = new CountingTask();
            var timer = new PollTimer(20);
            timer.StartPolling(new BackgroundScheduler(task).FixTimeWork);

            // Waits up to 30 seconds for three runs; reaching the third proves polling continued
            // past the exception from run one.
            Assert.True(task.ThirdRun.Wait(30000));
            timer.StopPolling();
            // The one-second pause lets a callback already in flight finish before the count is
            // sampled; the count must then not change over the next 200 ms.
            Thread.Sleep(1000);
            int runs = task.Runs;
            Thread.Sleep(200);
            Assert.Equal(runs, task.Runs);
        }

        [Fact]
        public void Transaction_SharesOneConnectionPerConnectionString_UntilItEnds()
        {
            // CreateOpenConnection is overridden to count opens and return a fake open connection,
            // so the connection string needs no server.
            var db = new CountingDapperDataBase("Server=fwa-test");
            DatabaseConnectionWrapper first;

            // Outside any transaction scope there is nothing to share, and GetConnection answers
            // null.
            Assert.Null(TransactionScopeConnections.GetConnection(db));
            using (new TransactionScope())
            {
                first = TransactionScopeConnections.GetConnection(db);
                // A second request in the same scope returns the same wrapper, and Opened stays at
                // 1.
                var second = TransactionScopeConnections.GetConnection(db);
                Assert.Same(first, second);
                Assert.Equal(1, db.Opened);

                // Disposing the wrappers inside the scope must leave the connection open; only the
                // end of the scope at the closing brace disposes it.
                first.Dispose();
                second.Dispose();
                Assert.False(first.IsDisposed);
            }
            Assert.True(first.IsDisposed);
        }

        [Fact]
        public void QueryMultiple_OutsideATransaction_ReadsEveryResultSet()
        {
            // With no ambient transaction, an in-memory SQLite database runs both statements; each
            // type argument reads one result set, here one long each.
            var result = new SqliteDapperDataBase().QueryMultiple<long, long>("select 1; select 2");

            Assert.Equal(new[] { 1L }, result.Item1);
            Assert.Equal(new[] { 2L }, result.Item2);
        }

        /// <summary>
        /// A minimal page holding a tree control with a client-node handler inside a form, so
        /// rendering it emits the tree's client script.
        /// </summary>
        private class TreePage : System.Web.UI.Page
        {
            protected override void FrameworkInitialize()
            {
                AppRelativeVirtualPath = "~/t.aspx";
                var tree = new ZalvoLio.Component.Tree.TreeControl { ID = "t" };
                // The handler subscribed here names GetNode as the server method that the rendered
                // script calls.
                tree.onClientGetNode += GetNode;
                var form = new System.Web.UI.HtmlControls.HtmlForm();
                form.Controls.Add(tree);
                Controls.Add(form);
            }

            /// <summary>
            /// Marked as an Ajax method with seven string parameters; the script must pass seven
            /// values in this order and then the callback.
            /// </summary>
            [ZalvoLio.Frame.AjaxPro.AjaxMethod]
            public ZalvoLio.Component.Tree.Node GetNode(string userID, string TreeID, string Flag, string ObjectID, string ObjectType, string NodeID, string NodeKey) { return null; }
        }

        [Fact]
        public void TreeChildNodeRequest_PassesTheArgumentsInTheServerHandlersOrder()
        {
            var html = new StringWriter();
            // The response writes into html, so the whole rendered page can be searched
            // afterwards.
            System.Web.HttpContext.Current = new System.Web.HttpContext(new System.Web.HttpRequest("t.aspx", "http://localhost/t.aspx", ""), new System.Web.HttpResponse(html));
            new TreePage().ProcessRequest(System.Web.HttpContext.Current);
            // The client argument names differ in case from the handler's (UserID against userID)
            // but follow its parameter order, with __treecallback last.
            Assert.Contains(".GetNode(UserID,TreeID,Flag,ObjectID,ObjectType,NodeID,NodeKey,__treecallback)", html.ToString());
        }

        private class CountingTask : ISchedulerTask
        {
            /// <summary>
            /// A public field so Interlocked can update it by ref from the timer's thread.
            /// </summary>
            public int Runs;
            public readonly CountdownEvent ThirdRun = new CountdownEvent(3);

            public void DoSchedulerTask()
            {
                int run = Interlocked.Increment(ref Runs);
                // Only the first three runs signal, since signalling a CountdownEvent that has
                // already reached zero throws.
                if (run <= 3) ThirdRun.Signal();
                // The failure on run one is what the scheduler must survive.
                if (run == 1) throw new InvalidOperationException("first run fails");
            }
        }

        private class CountingDapperDataBase : DapperDataBase
        {
            /// <summary>
            /// Number of CreateOpenConnection calls, read by the transaction test.
            /// </summary>
            public int Opened;

            public CountingDapperDataBase(string constr) : base(constr) { }

            public override DbConnection CreateOpenConnection()
            {
                Interlocked.Increment(ref Opened);
                return new FakeConnection(ConnectionState.Open);
            }
        }

        private class SqliteDapperDataBase : DapperDataBase
        {
            /// <summary>
            /// Each connection to :memory: gets its own fresh SQLite database, so the query needs
            /// no file.
            /// </summary>
            public SqliteDapperDataBase() : base("Data Source=:memory:") { }

            public override DbConnection CreateOpenConnection()
            {
                var conn = new Mono.Data.Sqlite.SqliteConnection(ConnectionString);
                conn.Open();
                return conn;
            }
        }

        /// <summary>
        /// Fixed values for every member except ProductTag, which is the value GetModule looks up.
        /// </summary>
        private class TestPlugin : IPlugin
        {
            public TestPlugin(string productTag) { ProductTag = productTag; }
            public string Title { get { return "test"; } }
            public string Name { get { return "test"; } }
            public Version Version { get { return new Version(1, 0); } }
            public string EntryControllerName { get { return "Test"; } }
            public string ProductTag { get; private set; }
            public List<PluginMenuItem> Menu { get { return new List<PluginMenuItem>(); } }
            public IPluginValidate PluginValidate { get { return new PluginValidate(); } }
            public IPluginRegister PluginRegister { get { return new PluginRegister(); } }
            public List<PlugRequriedInfo> PlugRequriedInfo { get { return new List<PlugRequriedInfo>(); } }
            public string PlugDescription { get { return "test"; } }
            public bool MenuVisible(bool isAdmin, string Identity, PluginMenuItem item) { return true; }
            public string SQL { get { return string.Empty; } }
            public bool IsNeedRegister { get { return false; } }
        }
    }
}
