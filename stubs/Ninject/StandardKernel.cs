// Stand-in for the Ninject dependency-injection library (no registry here serves it): a small
// kernel with the members the graph editor's composition root needs. A type is bound to an
// implementation, to itself or to a given instance, transient, single per kernel or single per
// scope object; Get builds the implementation through its public constructor with the most
// parameters, getting each argument from the bindings. As in Ninject, a type may be bound more
// than once, and a request that more than one binding answers is refused.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ninject
{
    public class StandardKernel : IDisposable
    {
        private readonly Dictionary<Type, List<Binding>> bindings = new Dictionary<Type, List<Binding>>();

        /// <summary>Single instances, by implementation type and scope: bindings to one type share it.</summary>
        private readonly Dictionary<Tuple<Type, object>, object> singletons = new Dictionary<Tuple<Type, object>, object>();

        public Binding<T> Bind<T>()
        {
            var binding = new Binding<T>();
            List<Binding> bound;
            if (!bindings.TryGetValue(typeof(T), out bound))
            {
                bindings.Add(typeof(T), bound = new List<Binding>());
            }
            bound.Add(binding);
            return binding;
        }

        public void Unbind<T>()
        {
            bindings.Remove(typeof(T));
        }

        public T Get<T>()
        {
            return (T)Get(typeof(T));
        }

        private object Get(Type service)
        {
            List<Binding> bound;
            if (!bindings.TryGetValue(service, out bound))
            {
                throw new InvalidOperationException("No binding for " + service.FullName);
            }
            if (bound.Count > 1)
            {
                throw new InvalidOperationException("More than one binding for " + service.FullName);
            }
            Binding binding = bound[0];
            if (binding.Constant != null)
            {
                return binding.Constant;
            }

            object instance;
            var key = binding.Scope == null ? null : Tuple.Create(binding.Implementation, binding.Scope(this));
            if (key != null && singletons.TryGetValue(key, out instance))
            {
                return instance;
            }
            var constructor = binding.Implementation.GetConstructors().OrderByDescending(c => c.GetParameters().Length).First();
            instance = constructor.Invoke(constructor.GetParameters().Select(p => Get(p.ParameterType)).ToArray());
            if (key != null)
            {
                singletons[key] = instance;
            }
            return instance;
        }

        /// <summary>Drops every binding and disposes the single instances that the kernel built.</summary>
        public void Dispose()
        {
            bindings.Clear();
            foreach (var disposable in singletons.Values.OfType<IDisposable>())
            {
                disposable.Dispose();
            }
            singletons.Clear();
        }
    }

    public abstract class Binding
    {
        internal Type Implementation;
        internal object Constant;
        /// <summary>Null for transient; else gives the object whose lifetime the instance shares.</summary>
        internal Func<StandardKernel, object> Scope;
    }

    /// <summary>How a service type is bound: To, ToSelf or ToConstant, then optionally InSingletonScope or InScope.</summary>
    public class Binding<T> : Binding
    {
        internal Binding()
        {
            Implementation = typeof(T);
        }

        public Binding<T> To<TImplementation>() where TImplementation : T
        {
            Implementation = typeof(TImplementation);
            return this;
        }

        public Binding<T> ToSelf()
        {
            Implementation = typeof(T);
            return this;
        }

        public Binding<T> ToConstant(T value)
        {
            Constant = value;
            return this;
        }

        public Binding<T> InSingletonScope()
        {
            return InScope(kernel => kernel);
        }

        /// <summary>One instance for each object the scope gives when the service is requested.</summary>
        public Binding<T> InScope(Func<StandardKernel, object> scope)
        {
            Scope = scope;
            return this;
        }
    }
}
