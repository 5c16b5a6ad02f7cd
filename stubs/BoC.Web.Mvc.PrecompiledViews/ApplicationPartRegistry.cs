// Stand-in for BoC.Web.Mvc.PrecompiledViews (not served by any registry), written from the
// project's callers: ApplicationPartRegistry.Register(Assembly) makes the views compiled into a
// plug-in library (classes carrying [PageVirtualPath]) available to MVC through a view engine.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Web.Mvc;
using System.Web.WebPages;

namespace BoC.Web.Mvc.PrecompiledViews
{
    public static class ApplicationPartRegistry
    {
        private static readonly PrecompiledViewEngine Engine = new PrecompiledViewEngine();
        private static readonly object SyncRoot = new object();

        public static void Register(Assembly assembly)
        {
            lock (SyncRoot)
            {
                Type[] types;
                try { types = assembly.GetTypes(); }
                catch (ReflectionTypeLoadException ex) { types = ex.Types.Where(t => t != null).ToArray(); }
                foreach (var type in types)
                {
                    var attr = type.GetCustomAttributes(typeof(PageVirtualPathAttribute), false).OfType<PageVirtualPathAttribute>().FirstOrDefault();
                    if (attr != null && typeof(WebViewPage).IsAssignableFrom(type))
                        Engine.Views[attr.VirtualPath] = type;
                }
                if (!ViewEngines.Engines.Contains(Engine))
                    ViewEngines.Engines.Insert(0, Engine);
            }
        }

        private class PrecompiledViewEngine : VirtualPathProviderViewEngine
        {
            internal readonly Dictionary<string, Type> Views = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);

            public PrecompiledViewEngine()
            {
                AreaViewLocationFormats = new[] { "~/Areas/{2}/Views/{1}/{0}.cshtml", "~/Areas/{2}/Views/Shared/{0}.cshtml" };
                AreaMasterLocationFormats = AreaViewLocationFormats;
                AreaPartialViewLocationFormats = AreaViewLocationFormats;
                ViewLocationFormats = new[] { "~/Views/{1}/{0}.cshtml", "~/Views/Shared/{0}.cshtml" };
                MasterLocationFormats = ViewLocationFormats;
                PartialViewLocationFormats = ViewLocationFormats;
                FileExtensions = new[] { "cshtml" };
            }

            protected override bool FileExists(ControllerContext controllerContext, string virtualPath)
            {
                return Views.ContainsKey(virtualPath);
            }

            protected override IView CreatePartialView(ControllerContext controllerContext, string partialPath)
            {
                return new PrecompiledView(controllerContext, partialPath, null, false, FileExtensions, Views[partialPath]);
            }

            protected override IView CreateView(ControllerContext controllerContext, string viewPath, string masterPath)
            {
                return new PrecompiledView(controllerContext, viewPath, masterPath, true, FileExtensions, Views[viewPath]);
            }
        }

        /// <summary>A Razor view whose page class is already compiled, so no build step is needed.</summary>
        private class PrecompiledView : RazorView
        {
            private readonly Type _type;

            public PrecompiledView(ControllerContext context, string path, string layout, bool runViewStart, IEnumerable<string> extensions, Type type)
                : base(context, path, layout, runViewStart, extensions)
            {
                _type = type;
            }

            public override void Render(ViewContext viewContext, System.IO.TextWriter writer)
            {
                RenderView(viewContext, writer, Activator.CreateInstance(_type));
            }
        }
    }
}
