/*
 * WebRoot climbs from the test's base directory to the folder holding 150_ZalvoLioWeb. The test
 * then generates code for each .cshtml under Views and collects every parser error. Generator
 * errors are asserted before compiling, so a parse failure is reported as such rather than as
 * compile errors. All generated units are then compiled together in memory against the web
 * assembly and its references.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web.Mvc.Razor;
using System.Web.Razor;
using System.Xml.Linq;
using Microsoft.CSharp;
using Xunit;

namespace ZalvoLio.Tests
{
    /// <summary>
    /// Every view under the web root, compiled as ASP.NET compiles it on first request: Razor
    /// 3.2.6's engine with MVC's Razor host generates each view's class (with the namespaces of
    /// Views/web.config), and the C# compiler builds them all against the web assembly.
    /// </summary>
    public class WebViewTests
    {
        internal static string WebRoot()
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            // The folder must exist above the base directory; otherwise dir reaches null.
            while (dir != null && !Directory.Exists(Path.Combine(dir.FullName, "150_ZalvoLioWeb")))
                dir = dir.Parent;
            return Path.Combine(dir.FullName, "150_ZalvoLioWeb", "src");
        }

        [Fact]
        public void EveryViewCompilesAgainstTheWebAssembly()
        {
            string root = WebRoot();
            var units = new List<System.CodeDom.CodeCompileUnit>();
            var generatorErrors = new List<string>();
            // The namespaces Views/web.config gives every view.
            var namespaces = XDocument.Load(Path.Combine(root, "Views", "web.config")).Descendants("namespaces").Elements("add")
                .Select(e => (string)e.Attribute("namespace")).ToList();
            foreach (string file in Directory.GetFiles(Path.Combine(root, "Views"), "*.cshtml", SearchOption.AllDirectories))
            {
                // For example, the file root + "\Views\Home\Index.cshtml" becomes
                // "~/Views/Home/Index.cshtml", the virtual path the host names the class after.
                string virtualPath = "~" + file.Substring(root.Length).Replace('\\', '/');
                var host = new MvcWebPageRazorHost(virtualPath, file);
                foreach (string ns in namespaces)
                    host.NamespaceImports.Add(ns);
                GeneratorResults result;
                using (var reader = new StreamReader(file))
                    result = new RazorTemplateEngine(host).GenerateCode(reader, null, null, file);
                generatorErrors.AddRange(result.ParserErrors.Select(e => virtualPath + ": " + e.Message));
                units.Add(result.GeneratedCode);
            }
            Assert.Empty(generatorErrors);

            Assembly web = typeof(ZalvoLio.Web.MvcApplication).Assembly;
            // The HashSet drops an assembly path listed more than once.
            var refs = new HashSet<string> { web.Location };
            foreach (AssemblyName name in web.GetReferencedAssemblies())
                refs.Add(Assembly.Load(name).Location);
            // These assemblies hold the types the generated view classes use, added in case the
            // web assembly does not reference them itself.
            foreach (Type t in new[] { typeof(System.Web.Mvc.WebViewPage), typeof(System.Web.WebPages.WebPageBase), typeof(System.Web.HttpContext),
                typeof(System.Linq.Enumerable), typeof(Microsoft.CSharp.RuntimeBinder.Binder), typeof(System.Uri) })
                refs.Add(t.Assembly.Location);
            // Assemblies without a file location give an empty string and are left out of the
            // reference list.
            var options = new CompilerParameters(refs.Where(r => !string.IsNullOrEmpty(r)).ToArray()) { GenerateInMemory = true };
            CompilerResults compiled = new CSharpCodeProvider().CompileAssemblyFromDom(options, units.ToArray());
            // Warnings are ignored; each error is formatted as file(line): text so the failing
            // assert names it.
            Assert.Empty(compiled.Errors.Cast<CompilerError>().Where(e => !e.IsWarning)
                .Select(e => e.FileName + "(" + e.Line + "): " + e.ErrorText));
        }
    }
}
