// Stand-in for Ninject, which no registry serves; written from the project's callers: only the
// members they call (a kernel that holds bindings from services to implementation types and
// resolves them, creating instances through their constructors). Not the real Ninject.
using System;
using Ninject.Syntax;

namespace Ninject
{
    /// <summary>
    /// A kernel: it keeps the bindings and resolves services from them. Disposing it releases the
    /// singleton instances it created.
    /// </summary>
    public interface IKernel : IResolutionRoot, IDisposable
    {
        /// <summary>
        /// Starts a binding of the service type; finish it with To.
        /// </summary>
        IBindingToSyntax<object> Bind(Type service);
    }
}
