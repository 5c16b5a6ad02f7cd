// Stand-in for Ninject.Extensions.Xml, which no registry serves; written from the project's
// callers: a Ninject module whose bindings come from a <module> element, each child handed to the
// handler registered for its element name. Not the real Ninject.Extensions.Xml.
using System.Collections.Generic;
using System.Xml.Linq;
using Ninject.Extensions.Xml.Handlers;
using Ninject.Modules;

namespace Ninject.Extensions.Xml
{
    public class XmlModule : NinjectModule
    {
        private readonly XElement _moduleElement;
        private readonly IDictionary<string, IXmlElementHandler> _elementHandlers;
        private readonly string _name;

        /// <summary>
        /// moduleElement is the &lt;module name="..."&gt; element; null gives a module without
        /// bindings.
        /// </summary>
        public XmlModule(XElement moduleElement, IDictionary<string, IXmlElementHandler> elementHandlers)
        {
            _moduleElement = moduleElement;
            _elementHandlers = elementHandlers ?? new Dictionary<string, IXmlElementHandler>();
            var nameAttribute = moduleElement == null ? null : moduleElement.Attribute("name");
            _name = nameAttribute == null ? null : nameAttribute.Value;
        }

        public override string Name
        {
            get { return _name ?? base.Name; }
        }

        /// <summary>
        /// Hands each child element to the handler of its name; elements with no handler are
        /// left alone.
        /// </summary>
        public override void Load()
        {
            if (_moduleElement == null)
            {
                return;
            }
            foreach (var element in _moduleElement.Elements())
            {
                IXmlElementHandler handler;
                if (_elementHandlers.TryGetValue(element.Name.LocalName, out handler))
                {
                    handler.Handle(this, element);
                }
            }
        }
    }
}
