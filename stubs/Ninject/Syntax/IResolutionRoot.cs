// Stand-in for Ninject, which no registry serves. Not the real Ninject.
using System;

namespace Ninject.Syntax
{
    /// <summary>
    /// What can resolve services (the kernel).
    /// </summary>
    public interface IResolutionRoot
    {
        /// <summary>
        /// True when the service has a binding (of that name, if a name is given), or is a
        /// concrete class that can be created by itself.
        /// </summary>
        bool CanResolve(Type service, string name);

        /// <summary>
        /// Gives an instance of the service (from the binding of that name, if a name is given).
        /// </summary>
        object Resolve(Type service, string name);
    }
}
