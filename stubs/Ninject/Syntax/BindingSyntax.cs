// Stand-in for Ninject, which no registry serves: the fluent binding syntax
// (Bind(service).To(type).Named(name).InSingletonScope()), as the XML bind handler uses it. Not the real Ninject.
using System;

namespace Ninject.Syntax
{
    public interface IBindingToSyntax<T>
    {
        /// <summary>
        /// Binds the service to the implementation type; it must be assignable to the service.
        /// </summary>
        IBindingWhenInNamedWithOrOnSyntax<T> To(Type implementation);
    }

    public interface IBindingWhenInNamedWithOrOnSyntax<T>
    {
        /// <summary>
        /// One instance for the kernel's lifetime.
        /// </summary>
        IBindingWhenInNamedWithOrOnSyntax<T> InSingletonScope();

        /// <summary>
        /// A new instance on every request (the default).
        /// </summary>
        IBindingWhenInNamedWithOrOnSyntax<T> InTransientScope();

        IBindingWhenInNamedWithOrOnSyntax<T> Named(string name);
    }
}
