// Stand-in for Ninject, which no registry serves: the Get extension the callers use
// (kernel.Get<T>()). Not the real Ninject.
using Ninject.Syntax;

namespace Ninject
{
    public static class ResolutionExtensions
    {
        /// <summary>
        /// Resolves T; throws ActivationException when there is no binding and T cannot be
        /// created by itself.
        /// </summary>
        public static T Get<T>(this IResolutionRoot root)
        {
            return (T)root.Resolve(typeof(T), null);
        }
    }
}
