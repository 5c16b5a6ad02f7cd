/*
 * Registers each module assembly held by PluginManager.Current with the precompiled-view registry;
 * modules added after Initialize runs are not registered.
 */
#region

using BoC.Web.Mvc.PrecompiledViews;

#endregion

namespace ZalvoLio.Common.Plugin
{
    public static class PluginBootstrapper
    {
        static PluginBootstrapper()
        {
        }

        public static void Initialize()
        {
            foreach (var module in PluginManager.Current.Modules.Values)
                ApplicationPartRegistry.Register(module);
        }
    }
}
