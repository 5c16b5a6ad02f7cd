// Stand-in for Ninject, which no registry serves. Not the real Ninject.
using System;

namespace Ninject.Activation.Strategies
{
    /// <summary>
    /// Releases an instance when its scope ends: a disposable instance is disposed.
    /// </summary>
    public class DisposableStrategy
    {
        public void Deactivate(object instance)
        {
            var disposable = instance as IDisposable;
            if (disposable != null)
            {
                disposable.Dispose();
            }
        }
    }
}
