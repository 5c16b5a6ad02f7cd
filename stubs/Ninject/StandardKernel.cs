// Stand-in for Ninject, which no registry serves; written from the project's callers: a kernel
// that keeps bindings from services to implementation types and resolves them. A service with no
// binding is created by itself when it is a concrete class (Ninject's implicit self-binding);
// instances are built through the public constructor that StandardConstructorScorer picks, its
// parameters resolved from the kernel. Not the real Ninject.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Ninject.Activation.Strategies;
using Ninject.Selection.Heuristics;
using Ninject.Syntax;

namespace Ninject
{
    public class StandardKernel : IKernel
    {
        private readonly object _lock = new object();
        private readonly Dictionary<Type, List<Binding>> _bindings = new Dictionary<Type, List<Binding>>();
        private readonly List<object> _singletons = new List<object>();
        private readonly StandardConstructorScorer _scorer = new StandardConstructorScorer();
        private readonly DisposableStrategy _disposer = new DisposableStrategy();
        private bool _disposed;

        [ThreadStatic]
        private static Stack<Type> _activating;

        public StandardKernel() { }

        public IBindingToSyntax<object> Bind(Type service)
        {
            if (service == null) throw new ArgumentNullException("service");
            // The returned builder adds the binding to the kernel only when To is called, so Bind
            // alone binds nothing in this stub, whereas Ninject adds the binding as soon as Bind
            // is called.
            return new Binding<object>(this, service);
        }

        internal void AddBinding(Binding binding)
        {
            lock (_lock)
            {
                List<Binding> list;
                if (!_bindings.TryGetValue(binding.Service, out list))
                {
                    list = new List<Binding>();
                    _bindings.Add(binding.Service, list);
                }
                if (!list.Contains(binding))
                {
                    list.Add(binding);
                }
            }
        }

        private List<Binding> Matching(Type service, string name)
        {
            lock (_lock)
            {
                List<Binding> list;
                if (!_bindings.TryGetValue(service, out list))
                {
                    return new List<Binding>();
                }
                return list.Where(b => name == null || b.Name == name).ToList();
            }
        }

        private static bool IsSelfBindable(Type service)
        {
            return service.IsClass && !service.IsAbstract && !service.ContainsGenericParameters
                && service != typeof(string) && !typeof(Delegate).IsAssignableFrom(service);
        }

        public bool CanResolve(Type service, string name)
        {
            if (Matching(service, name).Count > 0) return true;
            return name == null && IsSelfBindable(service);
        }

        public object Resolve(Type service, string name)
        {
            if (_disposed) throw new ObjectDisposedException("StandardKernel");
            if (service == null) throw new ArgumentNullException("service");

            var bindings = Matching(service, name);
            if (bindings.Count > 1)
            {
                throw new ActivationException(string.Format("Error activating {0}\r\nMore than one matching bindings are available.", service.FullName));
            }
            if (bindings.Count == 1)
            {
                return Activate(bindings[0]);
            }
            if (name == null && IsSelfBindable(service))
            {
                return Create(service);
            }
            throw new ActivationException(string.Format("Error activating {0}\r\nNo matching bindings are available, and the type is not self-bindable.", service.FullName));
        }

        private object Activate(Binding binding)
        {
            if (!binding.Singleton)
            {
                return Create(binding.Implementation);
            }
            lock (binding)
            {
                if (!binding.HasInstance)
                {
                    binding.Instance = Create(binding.Implementation);
                    binding.HasInstance = true;
                    lock (_lock)
                    {
                        _singletons.Add(binding.Instance);
                    }
                }
                return binding.Instance;
            }
        }

        private object Create(Type implementation)
        {
            if (_activating == null) _activating = new Stack<Type>();
            if (_activating.Contains(implementation))
            {
                throw new ActivationException(string.Format("Error activating {0} using self-binding\r\nA cyclical dependency was detected between the constructors of two services.", implementation.FullName));
            }

            _activating.Push(implementation);
            try
            {
                ConstructorInfo best = null;
                int bestScore = -1;
                foreach (var c in implementation.GetConstructors(BindingFlags.Public | BindingFlags.Instance))
                {
                    int score = _scorer.Score(this, c);
                    // On a tied score the strict comparison keeps the first constructor that
                    // GetConstructors returned, whereas Ninject throws ActivationException because
                    // several constructors have the same priority.
                    if (score > bestScore)
                    {
                        bestScore = score;
                        best = c;
                    }
                }
                if (best == null)
                {
                    throw new ActivationException(string.Format("Error activating {0}\r\nNo constructor was available to create an instance of the implementation type.", implementation.FullName));
                }
                var args = best.GetParameters().Select(p => Resolve(p.ParameterType, null)).ToArray();
                try
                {
                    return best.Invoke(args);
                }
                catch (TargetInvocationException ex)
                {
                    throw new ActivationException(string.Format("Error activating {0}\r\n{1}", implementation.FullName, ex.InnerException.Message), ex.InnerException);
                }
            }
            finally
            {
                _activating.Pop();
            }
        }

        /// <summary>
        /// Releases the singleton instances the kernel created, disposing the disposable ones.
        /// </summary>
        public void Dispose()
        {
            List<object> instances;
            lock (_lock)
            {
                if (_disposed) return;
                _disposed = true;
                instances = _singletons.ToList();
                _singletons.Clear();
                _bindings.Clear();
            }
            foreach (var instance in instances)
            {
                _disposer.Deactivate(instance);
            }
        }

        internal class Binding
        {
            public Type Service;
            public Type Implementation;
            public string Name;
            public bool Singleton;
            public bool HasInstance;
            public object Instance;
        }

        private class Binding<T> : IBindingToSyntax<T>, IBindingWhenInNamedWithOrOnSyntax<T>
        {
            private readonly StandardKernel _kernel;
            private readonly Binding _binding;

            public Binding(StandardKernel kernel, Type service)
            {
                _kernel = kernel;
                _binding = new Binding { Service = service };
            }

            public IBindingWhenInNamedWithOrOnSyntax<T> To(Type implementation)
            {
                if (implementation == null) throw new ArgumentNullException("implementation");
                if (!_binding.Service.IsAssignableFrom(implementation))
                {
                    throw new ActivationException(string.Format("{0} cannot be bound to {1}: it does not implement or derive from it.", implementation.FullName, _binding.Service.FullName));
                }
                _binding.Implementation = implementation;
                _kernel.AddBinding(_binding);
                return this;
            }

            public IBindingWhenInNamedWithOrOnSyntax<T> InSingletonScope()
            {
                _binding.Singleton = true;
                return this;
            }

            public IBindingWhenInNamedWithOrOnSyntax<T> InTransientScope()
            {
                _binding.Singleton = false;
                return this;
            }

            public IBindingWhenInNamedWithOrOnSyntax<T> Named(string name)
            {
                _binding.Name = name;
                return this;
            }
        }
    }
}
