// Stand-in for Ninject.Extensions.Xml, which no registry serves. Not the real
// Ninject.Extensions.Xml.
using System.Xml.Linq;

namespace Ninject.Extensions.Xml.Handlers
{
    /// <summary>
    /// Turns one child element of a module into bindings.
    /// </summary>
    public interface IXmlElementHandler
    {
        void Handle(XmlModule module, XElement element);
    }
}
