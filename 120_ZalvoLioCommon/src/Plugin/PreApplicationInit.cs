/*
 * Loads plugin assemblies at application start. The static constructor resolves ~/Plugins and
 * ~/Plugins/temp. InitializePlugins empties the temp folder, copies every plugin DLL into it and
 * loads the copies from there. For each loaded assembly that has a type implementing IModule, it
 * adds the assembly to the build references, creates the module and registers it with its assembly
 * in PluginManager.
 */
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Compilation;
using System.Web.Hosting;

namespace ZalvoLio.Common.Plugin
{
    public class PreApplicationInit
    {
        private static readonly DirectoryInfo PluginFolder;
        private static readonly DirectoryInfo TempPluginFolder;

        static PreApplicationInit()
        {
            // MapPath gives null when no hosting environment is present, and the throw below then
            // fails the type initializer on first use of this class.
            var pluginFolder = HostingEnvironment.MapPath("~/Plugins");
            var tempPluginFolder = HostingEnvironment.MapPath("~/Plugins/temp");

            if (pluginFolder == null || tempPluginFolder == null)
            {
                throw new DirectoryNotFoundException(@"plugins");
            }
            PluginFolder = new DirectoryInfo(pluginFolder);
            TempPluginFolder = new DirectoryInfo(tempPluginFolder);
        }

        public static void InitializePlugins()
        {
            // The temp folder is created if needed before it is emptied; any DLL that cannot be
            // deleted is skipped silently.
            Directory.CreateDirectory(TempPluginFolder.FullName);
            foreach (FileInfo file in TempPluginFolder.GetFiles("*.dll", SearchOption.AllDirectories))
            {
                try
                {
                    file.Delete();
                }
                catch (System.Exception)
                {
                }
            }
            // Copies are flattened into the temp root by file name and overwrite, so two plugin
            // subfolders holding the same DLL name leave only the last one copied.
            foreach (FileInfo file in PluginFolder.GetFiles("*.dll", SearchOption.AllDirectories))
            {
                try
                {
                    // CreateDirectory on an existing folder just returns it; failed copies are
                    // ignored like failed deletes.
                    var pluginDefine = Directory.CreateDirectory(TempPluginFolder.FullName);
                    File.Copy(file.FullName, Path.Combine(pluginDefine.FullName, file.Name), true);
                }
                catch (System.Exception)
                {
                }
            }
            /*插件初始化*/
            {
                // Assemblies are loaded by their full name read from each copied file, not by
                // path; the query is lazy and runs inside the foreach.
                var plugins = TempPluginFolder.GetFiles("*.dll", SearchOption.AllDirectories)
                    .Select(x => System.Reflection.AssemblyName.GetAssemblyName(x.FullName))
                    .Select(x => System.Reflection.Assembly.Load(x.FullName));
                foreach (var assembly in plugins)
                {
                    // Only the first type per assembly is used, matched on the interface's simple
                    // name; an assembly with no such type is loaded but not registered.
                    var moduleType = assembly.GetTypes().Where(t => t.GetInterface(typeof(IModule).Name) != null).FirstOrDefault();
                    if (moduleType != null)
                    {
                        // AddReferencedAssembly is only allowed before the application starts, so
                        // this method must run at that stage.
                        BuildManager.AddReferencedAssembly(assembly);
                        // The module type needs a public parameterless constructor for
                        // CreateInstance.
                        var module = (IModule)System.Activator.CreateInstance(moduleType);
                        PluginManager.Current.Modules.Add(module, assembly);
                    }
                }
            }
        }

    }

}
