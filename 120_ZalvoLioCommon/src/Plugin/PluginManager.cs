/*
 * Maps modules to their assemblies in a lazily created shared instance; lookups return a copied
 * list of modules, or the first module whose Name matches exactly, else null.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace ZalvoLio.Common.Plugin
{
    public class PluginManager
    {
        private static PluginManager _current;

        public PluginManager()
        {
            Modules = new Dictionary<IModule, Assembly>();
        }

        public static PluginManager Current
        {
            // Created on first access and shared afterwards.
            get { return _current ?? (_current = new PluginManager()); }
        }

        internal Dictionary<IModule, Assembly> Modules { get; set; }

        public IEnumerable<IModule> GetModules()
        {
            return Modules.Select(m => m.Key).ToList();
        }

        public IModule GetModule(string name)
        {
            return GetModules().Where(m => m.Name == name).FirstOrDefault();
        }
    }
}
