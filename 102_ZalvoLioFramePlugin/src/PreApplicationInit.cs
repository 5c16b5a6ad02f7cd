/*
 * The assembly attribute makes ASP.NET call InitializePlugins during pre-application start. The
 * method clears old DLLs from ~/Plugins/temp and copies every DLL found under ~/Plugins into that
 * folder flat. It then loads each copy, adds it to the build references, and registers the first
 * IPlugin type in each assembly with PluginManager.
 */
using System;
using System.Linq;
using System.Web.Compilation;
using System.Web.Hosting;
using System.IO;

using System.Reflection;
using System.Web;


[assembly: PreApplicationStartMethod(typeof(ZalvoLio.Frame.Plugin.PreApplicationInit), "InitializePlugins")]
namespace ZalvoLio.Frame.Plugin
{
    public class PreApplicationInit
    {
        private static readonly DirectoryInfo PluginFolder;
         private static readonly DirectoryInfo TempPluginFolder;

        /// <summary>
        /// Resolves both folders once; if MapPath yields null for either, the type initializer
        /// throws DirectoryNotFoundException and plugin startup fails.
        /// </summary>
        static PreApplicationInit()
        {
            string plugFolder = HostingEnvironment.MapPath("~/Plugins");
            string tempFolder = HostingEnvironment.MapPath("~/Plugins/temp");
            if (plugFolder == null || tempFolder == null)
            {
                throw new DirectoryNotFoundException("plugins");
            }

            PluginFolder = new DirectoryInfo(plugFolder);
            TempPluginFolder = new DirectoryInfo(tempFolder);
        }
       
        public static void InitializePlugins()
        {  
            // Creating the folder first keeps the GetFiles calls below from throwing when temp
            // does not exist yet.
            Directory.CreateDirectory(TempPluginFolder.FullName);

            #region Clear previously unpacked assemblies

            foreach (var file in TempPluginFolder.GetFiles("*.dll", SearchOption.AllDirectories))
            {
                try
                {
                    // Failures are swallowed, so a DLL that cannot be deleted stays and is loaded
                    // again below.
                    file.Delete();
                }
                catch (Exception)
                { }
            }
            #endregion

            #region Copy plugin files

            foreach (var file in PluginFolder.GetFiles("*.dll", SearchOption.AllDirectories))
            {
                try
                {                    
                    var directory = Directory.CreateDirectory(TempPluginFolder.FullName);
                    // Copies drop the subfolder and overwrite by name, so when two DLLs share a
                    // name, only the last one copied is kept.
                    File.Copy(file.FullName, Path.Combine(directory.FullName, file.Name), true);
                }
                catch (Exception)
                {
                }
            }

            #endregion

            #region Register plugins assemblies

            // Each assembly is loaded by the full name read from the file rather than by path; the
            // query is lazy and runs inside the foreach.
            var assemblies = from file in TempPluginFolder.GetFiles("*.dll", SearchOption.AllDirectories)
                             select (AssemblyName.GetAssemblyName(file.FullName)) into x
                             select Assembly.Load(x.FullName);

            foreach (var assembly in assemblies)
            {
                // The match is on the interface's simple name only; GetTypes throws if any type in
                // the assembly fails to load.
                var pluginType = from t in assembly.GetTypes()
                                 where t.GetInterface(typeof(IPlugin).Name) != null
                                 select t;

                // Only the first matching type becomes a plugin, and it needs a public
                // parameterless constructor for CreateInstance.
                var type = pluginType.FirstOrDefault();

                // Every loaded assembly becomes a compilation reference, even one without a plugin
                // type.
                BuildManager.AddReferencedAssembly(assembly);

                if (type != null)
                {
                    var module = (IPlugin)Activator.CreateInstance(type);
                    PluginManager.Current.Modules.Add(module, assembly);
                }
            }
            #endregion
        }
    }
}
