// Stand-in for Ninject.Extensions.Xml, which no registry serves; written from the project's
// callers: the handler of <bind service="type" to="type" [name="..."] [scope="singleton|transient"]/>.
// Type names are assembly-qualified names. The project's configurations name the assemblies the
// program was once split into (e.g. "ZalvoLio.Frame.SMSService.ISMSService,ZalvoLio.Frame.ISMSService,
// Version=2.0.0.0,..."); when the named assembly cannot be loaded, the type is looked up by its
// full name in the assemblies already loaded, where the one library now holds it. Not the real
// Ninject.Extensions.Xml.
using System;
using System.Configuration;
using System.Linq;
using System.Xml.Linq;

namespace Ninject.Extensions.Xml.Handlers
{
    public class BindElementHandler : IXmlElementHandler
    {
        public BindElementHandler(IKernel kernel)
        {
            Kernel = kernel;
        }

        public IKernel Kernel { get; private set; }

        public void Handle(XmlModule module, XElement element)
        {
            Type service = GetType(element, "service");
            Type implementation = GetType(element, "to");

            var binding = (module.Kernel ?? Kernel).Bind(service).To(implementation);

            var name = element.Attribute("name");
            if (name != null)
            {
                binding.Named(name.Value);
            }

            var scope = element.Attribute("scope");
            if (scope != null)
            {
                switch (scope.Value.Trim().ToLowerInvariant())
                {
                    case "singleton":
                        binding.InSingletonScope();
                        break;
                    case "transient":
                        binding.InTransientScope();
                        break;
                    default:
                        throw new ConfigurationErrorsException(string.Format("The 'bind' element has an unknown scope '{0}'.", scope.Value));
                }
            }
        }

        private static Type GetType(XElement element, string attributeName)
        {
            var attribute = element.Attribute(attributeName);
            if (attribute == null || string.IsNullOrWhiteSpace(attribute.Value))
            {
                throw new ConfigurationErrorsException(string.Format("The 'bind' element does not have the required attribute '{0}'.", attributeName));
            }

            string typeName = attribute.Value.Trim();
            Type type = null;
            try
            {
                type = Type.GetType(typeName, false);
            }
            catch (Exception)
            {
                // The named assembly could not be loaded: looked up below by the type's full name.
            }

            if (type == null)
            {
                int comma = typeName.IndexOf(',');
                string fullName = (comma < 0 ? typeName : typeName.Substring(0, comma)).Trim();
                type = AppDomain.CurrentDomain.GetAssemblies()
                    .Select(a => a.GetType(fullName, false))
                    .FirstOrDefault(t => t != null);
            }

            if (type == null)
            {
                throw new ConfigurationErrorsException(string.Format("The type '{0}' named in the '{1}' attribute of a 'bind' element could not be found.", typeName, attributeName));
            }
            return type;
        }
    }
}
