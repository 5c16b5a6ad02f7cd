/*
 * Seeds the system configuration with LinkGraspJXC = 2 and checks that two controllers then fail
 * on the V3 ERP path. The constructor puts one SystemConfigInfo into two private static caches,
 * reached by reflection, under the same key. Dispose takes it out again and clears
 * HttpContext.Current. Each test wraps the current HttpContext in a controller context and
 * compares the failure with the one the V3 step gives on its own. The HttpContext collection keeps
 * xUnit from running these tests in parallel with others in that collection.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Reflection;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using Xunit;
using ZalvoLio.Common.Resources;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.Configuration;
using ZalvoLio.Web.Controllers;

namespace ZalvoLio.Tests
{
    /// <summary>
    /// The stored product setting LinkGraspJXC = 2 (GraspProductType.V3) takes the ERP pages to their V3
    /// data manager, which asks for the ERP database (none is configured here).
    /// </summary>
    [Collection("HttpContext")]
    public class ErpProductTypeTests : IDisposable
    {
        /// <summary>
        /// A Type's ToString gives its full name, so both caches use the configuration class's full
        /// name as the key.
        /// </summary>
        private readonly string _key = typeof(SystemConfigInfo).ToString();

        public ErpProductTypeTests()
        {
            ErpK3Tests.SignIn("http://localhost/");

            // The setting as the configuration table stores it, read by SystemConfigInfo.Init.
            var config = new SystemConfigInfo();
            config.Init(new ConcurrentDictionary<string, ConfigItemInfo> { ["LinkGraspJXC"] = new ConfigItemInfo { ParameterName = "LinkGraspJXC", Value = "2" } });
            // Shows that Init maps the stored text "2" to GraspProductType.V3 before the caches
            // are filled.
            Assert.Equal(GraspProductType.V3, config.GraspProductType);
            BuilderCache()[_key] = config;
            // The same instance goes into both caches, so either lookup path sees V3.
            ManagerCache()[_key] = config;
        }

        public void Dispose()
        {
            BuilderCache().Remove(_key);
            object removed;
            // TryRemove does nothing if the key is already gone.
            ManagerCache().TryRemove(_key, out removed);
            HttpContext.Current = null;
        }

        private static Hashtable BuilderCache()
        {
            return (Hashtable)typeof(ZalvoLio.BLL.ConfigBuilder).GetField("_cache", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        }

        private static ConcurrentDictionary<string, object> ManagerCache()
        {
            return (ConcurrentDictionary<string, object>)typeof(SystemConfigManager).GetField("_cache", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        }

        private static T Attach<T>(T c) where T : Controller
        {
            // The route data is empty, so the controller gets only the HTTP context.
            c.ControllerContext = new ControllerContext(new HttpContextWrapper(HttpContext.Current), new RouteData(), c);
            return c;
        }

        [Fact]
        public void The_wechat_stock_list_of_a_V3_system_asks_the_V3_data_manager()
        {
            var ex = Assert.ThrowsAny<Exception>(() => Attach(new WeiXinApp_ErpStocksController()).GetErpStockGoods("01", null, 1, 20));
            Assert.Equal(UILang.SystemManage.ERP_NOT_CONFIG_DB, ex.Message);
        }

        [Fact]
        public void The_sync_page_of_a_V3_system_looks_up_the_V3_employee_tree()
        {
            // What the V3 branch's first step answers here: no file describes the ERP trees to the tree manager.
            var expected = Record.Exception(() => ZalvoLio.BLL.TreeCommonManager.GetTreeTypeInfo(null, TreeType.V3Employee, 1));
            var error = Assert.IsType<ViewResult>(Attach(new SystemManageController()).DataSynchrotronSetting(SynchronType.Employee));
            Assert.Equal("Error", error.ViewName);
            // The view's model is the exception message.
            Assert.Equal(expected.Message, error.Model);
        }
    }
}
