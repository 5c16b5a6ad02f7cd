/*
 * Checks the outside plug-in manager's service lookup against PluginManager.Current.AllModules,
 * the shared set of loaded plug-ins. Tests add a DepartmentPlugin with its assembly and remove it
 * in a finally block, so each lookup sees only what is loaded at that moment and no test leaves a
 * plug-in behind. A plug-in that implements a service interface is handed out itself. Another
 * class of its assembly that implements the interface is created as a new instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;
using ZalvoLio.Frame.Plugin;
using ZalvoLio.Model;
using ZalvoLio.OutSidePlugInterface;
using OutSideManager = ZalvoLio.OutSidePlugInterfaceManager.Manager;

namespace ZalvoLio.Tests
{
    /// <summary>
    /// Rules the business parts' plug-in notifications rest on (workflow ordering, department
    /// change, customer-style move): the outside plug-in manager finds the services among the
    /// loaded plug-ins, the plug-in class itself or another class of its library, and answers
    /// "none" when no loaded plug-in offers the service.
    /// </summary>
    [Collection("Test collection for ZalvoLio.Tests.WebStartTests")]
    public class WorkFlowTests
    {
        [Fact]
        public void Without_a_loaded_plugin_no_ordering_service_exists_and_none_is_handed_out()
        {
            // Nothing loaded here implements Iplugin_Ordering, so the check is false, the typed
            // property is null and the list is empty rather than null.
            Assert.False(OutSideManager.Instance.CheckServiceExists(typeof(Iplugin_Ordering)));
            Assert.Null(OutSideManager.Instance.OrderingPlug);
            Assert.Empty(OutSideManager.Instance.GetPlugService<Iplugin_Ordering>());
        }

        [Fact]
        public void A_loaded_plugin_that_implements_the_service_itself_is_the_service()
        {
            var plugin = new DepartmentPlugin();
            // AllModules pairs each plug-in with the assembly that is searched for other service
            // classes; the entry must be removed afterwards because the set is shared.
            PluginManager.Current.AllModules.Add(plugin, typeof(DepartmentPlugin).Assembly);
            try
            {
                Assert.True(OutSideManager.Instance.CheckServiceExists(typeof(IPlugin_DepartmentChange)));
                var services = OutSideManager.Instance.GetPlugService<IPlugin_DepartmentChange>().ToList();
                Assert.Single(services);
                // The very plug-in object is returned, not a new instance of its class.
                Assert.Same(plugin, services[0]);

                services[0].DepartmentMove(new LoginUserInfo(), "0001", "0002");
                // The call reached the loaded object, whose field recorded the arguments in the
                // form old>new.
                Assert.Equal("0001>0002", plugin.LastMove);
                // GetPlugin finds the plug-in by its ProductTag.
                Assert.Same(plugin, OutSideManager.Instance.GetPlugin("dep-test"));
            }
            finally
            {
                PluginManager.Current.AllModules.Remove(plugin);
            }
        }

        [Fact]
        public void Another_class_of_a_loaded_plugin_library_is_created_as_the_service()
        {
            var plugin = new DepartmentPlugin();
            PluginManager.Current.AllModules.Add(plugin, typeof(DepartmentPlugin).Assembly);
            try
            {
                var services = OutSideManager.Instance.GetPlugService<IPlugin_InterunitStyleChange>().ToList();
                Assert.Single(services);
                // StyleChangeService is not a plug-in; it is found in the plug-in's assembly and
                // created.
                Assert.IsType<StyleChangeService>(services[0]);
            }
            finally
            {
                PluginManager.Current.AllModules.Remove(plugin);
            }
            // Once the plug-in is removed its assembly is no longer searched, so the service is
            // gone.
            Assert.False(OutSideManager.Instance.CheckServiceExists(typeof(IPlugin_InterunitStyleChange)));
        }

        /// <summary>
        /// Only ProductTag and DepartmentMove matter to these tests; the other members return fixed
        /// empty values.
        /// </summary>
        public class DepartmentPlugin : IPlugin, IPlugin_DepartmentChange
        {
            /// <summary>
            /// Records the last DepartmentMove arguments so a test can see that the call arrived.
            /// </summary>
            public string LastMove;
            public string Title { get { return "t"; } }
            public string Name { get { return "n"; } }
            public Version Version { get { return new Version(1, 0); } }
            public string EntryControllerName { get { return ""; } }
            public string ProductTag { get { return "dep-test"; } }
            public List<PluginMenuItem> Menu { get { return null; } }
            public IPluginValidate PluginValidate { get { return null; } }
            public IPluginRegister PluginRegister { get { return null; } }
            public List<PlugRequriedInfo> PlugRequriedInfo { get { return null; } }
            public string PlugDescription { get { return ""; } }
            public bool MenuVisible(bool isAdmin, string Identity, PluginMenuItem item) { return false; }
            public string SQL { get { return ""; } }
            public bool IsNeedRegister { get { return false; } }
            public void DepartmentMoveData(LoginUserInfo curUser, string srcDepTypeId, string destDepTypeId) { }
            public void DepartmentMove(LoginUserInfo curUser, string depTypeId, string newValue) { LastMove = depTypeId + ">" + newValue; }
        }

        public class StyleChangeService : IPlugin_InterunitStyleChange
        {
            public void StyleMove(LoginUserInfo curUser, string oldStyle, string newStyle) { }
        }
    }
}
