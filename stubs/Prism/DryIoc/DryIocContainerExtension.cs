// Stand-in for Prism 8's Prism.DryIoc.DryIocContainerExtension (package not served here): only the members the WPF program calls.
using System;
using System.Collections.Generic;
using System.Reflection;
using Prism.Ioc;
using IContainer = DryIoc.IContainer;
using Container = DryIoc.Container;
using FactoryMethod = DryIoc.FactoryMethod;
using Made = DryIoc.Made;
using Reuse = DryIoc.Reuse;
using Rules = DryIoc.Rules;

namespace Prism.DryIoc
{
    /// <summary>Prism's container on a DryIoc container (the host's, so both share one).</summary>
    public class DryIocContainerExtension : IContainerExtension, INavigationTargets
    {
        private readonly Dictionary<string, Type> _navigationTargets = new Dictionary<string, Type>(StringComparer.Ordinal);

        /// <summary>A container of its own, making unregistered concrete classes on demand.</summary>
        public DryIocContainerExtension() : this(new Container(DefaultRules))
        {
        }

        public DryIocContainerExtension(IContainer container)
        {
            Instance = container ?? throw new ArgumentNullException(nameof(container), "No DryIoc container to wrap.");
        }

        /// <summary>The rules of a container of its own.</summary>
        public static Rules DefaultRules => Rules.Default
            .WithConcreteTypeDynamicRegistrations(reuse: Reuse.Transient)
            .With(Made.Of(FactoryMethod.ConstructorWithResolvableArguments))
            .WithFuncAndLazyWithoutRegistration()
            .WithTrackingDisposableTransients()
            .WithFactorySelector(Rules.SelectLastRegisteredFactory());

        /// <summary>The wrapped container.</summary>
        public IContainer Instance { get; }

        /// <summary>
        /// DryIoc's exceptions pass through unchanged in this stub, unlike Prism 8, which wraps a
        /// failed resolution in ContainerResolutionException.
        /// </summary>
        public object Resolve(Type type) => Instance.Resolve(type);

        public IContainerRegistry Register(Type from, Type to)
        {
            Instance.Register(from, to, Reuse.Transient);
            return this;
        }

        public IContainerRegistry RegisterSingleton(Type from, Type to)
        {
            Instance.Register(from, to, Reuse.Singleton);
            return this;
        }

        public IContainerRegistry RegisterInstance(Type type, object instance)
        {
            typeof(DryIocContainerExtension)
                .GetMethod(nameof(RegisterInstanceOf), BindingFlags.NonPublic | BindingFlags.Instance)
                .MakeGenericMethod(type)
                .Invoke(this, new[] { instance });
            return this;
        }

        private void RegisterInstanceOf<T>(object instance) => Instance.RegisterDelegate<T>(_ => (T)instance, Reuse.Singleton);

        void INavigationTargets.AddNavigationTarget(string name, Type viewType)
        {
            lock (_navigationTargets)
                _navigationTargets[name] = viewType;
        }

        Type INavigationTargets.FindNavigationTarget(string name)
        {
            lock (_navigationTargets)
                return _navigationTargets.TryGetValue(name, out var viewType) ? viewType : null;
        }
    }
}
