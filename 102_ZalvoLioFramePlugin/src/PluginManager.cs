/*
 * Keeps one lazily created registry that maps each plugin instance to the assembly it was loaded
 * from. PreApplicationInit fills the registry. Callers then look plugins up by product tag or list
 * their assemblies.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace ZalvoLio.Frame.Plugin
{
    public class PluginManager
    {
        private static PluginManager _current;

        private PluginManager()
        {
            Modules = new Dictionary<IPlugin, Assembly>();
        }

        public static PluginManager Current
        {
            get { return _current ?? (_current = new PluginManager()); }
        }

        internal Dictionary<IPlugin, Assembly> Modules
        {
            get;
            set;
        }

        public IEnumerable<IPlugin> GetModules()
        {
            // ToList returns a copied list of keys, so later additions do not change a list
            // already returned.
            return Modules.Select(m => m.Key).ToList();
        }

        public IPlugin GetModule(string ProductTag)
        {
            // Returns null when no plugin has the tag; if several do, the first in dictionary
            // enumeration order is returned.
            return GetModules().Where(m => m.ProductTag == ProductTag).FirstOrDefault();
        }

        public List<Assembly> GetAllAssembly()
        {
            return Modules.Select(m => m.Value).ToList();
        }


        /// <summary>
        /// Hands out the dictionary itself rather than a copy, so edits through it change the
        /// registry.
        /// </summary>
        public Dictionary<IPlugin, Assembly> AllModules
        {
            get { return this.Modules; }
        }
    }
}
