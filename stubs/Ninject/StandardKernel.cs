// Stand-in for the Ninject dependency-injection library (no registry here serves it): a small
// kernel with the members the graph editor's composition root needs. A type is bound to an
// implementation, to itself or to a given instance, transient or single per kernel; Get builds
// the implementation through its public constructor with the most parameters, getting each
// argument from the bindings.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ninject
{
    public class StandardKernel : IDisposable
    {
        private readonly Dictionary<Type, Binding> bindings = new Dictionary<Type, Binding>();

        /// <summary>Single instances, by implementation type: bindings to one type share it.</summary>
        private readonly Dictionary<Type, object> singletons = new Dictionary<Type, object>();

        public Binding<T> Bind<T>()
        {
            var binding = new Binding<T>();
            bindings[typeof(T)] = binding;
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
            Binding binding;
            if (!bindings.TryGetValue(service, out binding))
            {
                throw new InvalidOperationException("No binding for " + service.FullName);
            }
            if (binding.Constant != null)
            {
                return binding.Constant;
            }

            object instance;
            if (binding.IsSingleton && singletons.TryGetValue(binding.Implementation, out instance))
            {
                return instance;
            }
            var constructor = binding.Implementation.GetConstructors().OrderByDescending(c => c.GetParameters().Length).First();
            instance = constructor.Invoke(constructor.GetParameters().Select(p => Get(p.ParameterType)).ToArray());
            if (binding.IsSingleton)
            {
                singletons[binding.Implementation] = instance;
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
        internal bool IsSingleton;
    }

    /// <summary>How a service type is bound: To, ToSelf or ToConstant, then optionally InSingletonScope.</summary>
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
            IsSingleton = true;
            return this;
        }
    }
}
