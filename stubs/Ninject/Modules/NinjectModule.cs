// Stand-in for Ninject, which no registry serves: modules that add bindings to a kernel when
// loaded. Not the real Ninject.
using System;
using Ninject.Syntax;

namespace Ninject.Modules
{
    public interface INinjectModule
    {
        string Name { get; }

        void OnLoad(IKernel kernel);

        void OnUnload(IKernel kernel);
    }

    public abstract class NinjectModule : INinjectModule
    {
        /// <summary>
        /// The kernel the module was loaded into; null before OnLoad.
        /// </summary>
        public IKernel Kernel { get; private set; }

        public virtual string Name
        {
            get { return GetType().FullName; }
        }

        /// <summary>
        /// Adds the module's bindings to the kernel.
        /// </summary>
        public void OnLoad(IKernel kernel)
        {
            if (kernel == null) throw new ArgumentNullException("kernel");
            Kernel = kernel;
            Load();
        }

        public void OnUnload(IKernel kernel)
        {
            Unload();
            Kernel = null;
        }

        public abstract void Load();

        public virtual void Unload() { }

        public IBindingToSyntax<object> Bind(Type service)
        {
            return Kernel.Bind(service);
        }
    }
}
