// Replacement for Ninject's kernel (namespace Ninject), which is not served here: not Ninject itself.
// Bindings map a service type to a type to create or to a method; the kernel resolves them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ninject
{
    public interface IKernel : IDisposable
    {
        BindingBuilder<T> Bind<T>();
        IEnumerable<T> GetAll<T>();
    }

    public class StandardKernel : IKernel
    {
        private readonly List<KeyValuePair<Type, Func<IContext, object>>> bindings = new List<KeyValuePair<Type, Func<IContext, object>>>();

        public BindingBuilder<T> Bind<T>()
        {
            return new BindingBuilder<T>(create => bindings.Add(new KeyValuePair<Type, Func<IContext, object>>(typeof(T), create)));
        }

        /// <summary>Creates one instance of each binding of T, in the order they were bound.</summary>
        public IEnumerable<T> GetAll<T>()
        {
            IContext context = new Context();
            return bindings.Where(b => b.Key == typeof(T)).Select(b => (T)b.Value(context)).ToList();
        }

        public void Dispose()
        {
            bindings.Clear();
        }

        private class Context : IContext { }
    }

    /// <summary>What a binding's method is handed when the kernel resolves it.</summary>
    public interface IContext { }

    public class BindingBuilder<T>
    {
        private readonly Action<Func<IContext, object>> add;

        internal BindingBuilder(Action<Func<IContext, object>> add)
        {
            this.add = add;
        }

        public void To<TImplementation>() where TImplementation : T, new()
        {
            add(context => new TImplementation());
        }

        public void ToMethod(Func<IContext, T> method)
        {
            add(context => method(context));
        }
    }
}
