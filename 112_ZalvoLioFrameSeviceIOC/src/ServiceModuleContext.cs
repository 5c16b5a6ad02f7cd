/*
 * Builds a Ninject kernel from XML whose root element is "module", read from a file path or passed
 * in already loaded. Each constructor makes a fresh StandardKernel, maps "bind" elements to a
 * handler that writes into it, then loads the root through an XmlModule.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using Ninject;
using Ninject.Activation.Strategies;
using Ninject.Extensions.Xml;
using Ninject.Extensions.Xml.Handlers;
using Ninject.Modules;
using Ninject.Selection.Heuristics;
using Ninject.Syntax;

namespace ZalvoLio.Frame.SeviceIOC
{
    public class ServiceModuleContext : IDisposable
    {
        private readonly IKernel kernel;
        private readonly IDictionary<string, IXmlElementHandler> elementHandlers;
        private readonly XmlModule module;

        /// <summary>
        /// 用xml文件来获取依赖关系
        /// </summary>
        public ServiceModuleContext(string xml)
        {
            // A missing path fails here with a general Exception, before any loading starts.
            if (!File.Exists(xml)) {
                throw new Exception("指定的文件不存在");
            }
            var xDocument = XDocument.Load(xml);
            this.kernel = new StandardKernel();
            // The handler gets this same kernel, so bindings land in the one Kernel exposes.
            this.elementHandlers = new Dictionary<string, IXmlElementHandler>()
            {
                { "bind", new BindElementHandler(this.kernel) }
            };

            this.module = new XmlModule(xDocument.Element("module"), this.elementHandlers);
            // Loading applies the bindings, so it must follow the handler setup.
            this.module.OnLoad(this.kernel);
        }

        /// <summary>
        /// 通过xml加载ioc
        /// </summary>
        public ServiceModuleContext(XDocument document)
        {
            this.kernel = new StandardKernel();
            this.elementHandlers = new Dictionary<string, IXmlElementHandler>()
            {
                { "bind", new BindElementHandler(this.kernel) }
            };

            this.module = new XmlModule(document.Element("module"), this.elementHandlers);
            this.module.OnLoad(this.kernel);
        }

        public IKernel Kernel { get { return kernel; } }

        public void Dispose()
        {
            // Ends the context; Kernel should not be used afterward.
            this.kernel.Dispose();
        }
    }
}
