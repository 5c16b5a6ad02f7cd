/*
 * Registers each assembly held by PluginManager as an application part, so it registers nothing
 * until the plugins have been loaded.
 */
using BoC.Web.Mvc.PrecompiledViews;

namespace ZalvoLio.Frame.Plugin
{
    public static class PluginBootstrapper
    {
        public static void Initialize()
        {
            foreach (var module in PluginManager.Current.Modules.Values)
                ApplicationPartRegistry.Register(module);
        }
    }
}
