// Stand-in for Ninject, which no registry serves: the error a kernel throws when it cannot
// resolve a service. Not the real Ninject.
using System;

namespace Ninject
{
    public class ActivationException : Exception
    {
        public ActivationException(string message) : base(message) { }

        public ActivationException(string message, Exception innerException) : base(message, innerException) { }
    }
}
