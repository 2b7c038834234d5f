// Stand-in for the DryIoc package (not served here): only the members Altevex calls, handing on to Microsoft.Extensions.DependencyInjection.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using Microsoft.Extensions.DependencyInjection;

namespace DryIoc
{
    /// <summary>
    /// The container. Until its provider is built, registrations go into an
    /// <see cref="IServiceCollection"/> (the host's one when made by
    /// <see cref="Microsoft.DependencyInjection.DryIocServiceProviderFactory"/>), so the host's
    /// and the container's registrations end up in one Microsoft DI provider. Building the
    /// provider applies decorators, closes open-generic mappings, Func/Lazy and concrete-type
    /// rules over the constructor parameters of the registered classes, and registers the
    /// container itself as <see cref="IContainer"/>.
    /// Registrations made after that (Prism registers its views and services once the host runs)
    /// are kept by the container: it resolves them first and hands on to the provider for the
    /// rest. A constructor parameter that nothing registers when the provider is built (a service
    /// that is registered only later) is bridged to those later registrations.
    /// </summary>
    public sealed class Container : IContainer
    {
        private static readonly HashSet<Type> ExcludedServiceTypes = new HashSet<Type>
        {
            typeof(object), typeof(ValueType), typeof(IDisposable), typeof(IAsyncDisposable), typeof(ICloneable),
            typeof(ISerializable), typeof(IDeserializationCallback), typeof(IComparable), typeof(IComparable<>),
            typeof(IEquatable<>), typeof(IFormattable)
        };

        private static readonly HashSet<Type> ProviderServiceTypes = new HashSet<Type>
        {
            typeof(IServiceProvider), typeof(IServiceScopeFactory), typeof(IServiceProviderIsService),
            typeof(IServiceProviderIsKeyedService), typeof(IKeyedServiceProvider)
        };

        private readonly object _sync = new object();
        private readonly Rules _rules;
        private readonly IServiceCollection _services;
        private readonly HashSet<ServiceDescriptor> _ownDescriptors = new HashSet<ServiceDescriptor>();
        private readonly List<DecoratorRegistration> _decorators = new List<DecoratorRegistration>();
        private readonly Dictionary<Type, Type> _openMappings = new Dictionary<Type, Type>();
        private readonly HashSet<Type> _bridgedTypes = new HashSet<Type>();
        private readonly List<LateRegistration> _lateRegistrations = new List<LateRegistration>();
        private volatile IServiceProvider _provider;

        /// <summary>A container of its own, with its own service collection.</summary>
        public Container(Rules rules = null) : this(rules, new ServiceCollection())
        {
        }

        internal Container(Rules rules, IServiceCollection services)
        {
            _rules = rules ?? Rules.Default;
            _services = services ?? throw new ArgumentNullException(nameof(services));
        }

        #region Registrations

        public void Register<TService, TImplementation>(IReuse reuse = null, Setup setup = null)
            where TImplementation : TService =>
            Register(typeof(TService), typeof(TImplementation), reuse, setup);

        public void Register<TService>(Made.TypedMade<TService> made, IReuse reuse = null, Setup setup = null)
        {
            if (made == null)
                throw new ArgumentNullException(nameof(made));
            // The setup argument is not read in this stub, unlike DryIoc, which applies a Setup
            // given here to the registration.
            Add(new ServiceDescriptor(typeof(TService), _ => made.Create(), Reuse.ToLifetime(reuse)));
        }

        public void Register(Type serviceType, Type implementationType, IReuse reuse = null, Setup setup = null)
        {
            if (serviceType == null)
                throw new ArgumentNullException(nameof(serviceType));
            if (implementationType == null)
                throw new ArgumentNullException(nameof(implementationType));

            // Only IsDecorator is read from the setup; DryIoc also applies the other Setup
            // options, such as a condition or metadata, which this stub ignores.
            if (setup != null && setup.IsDecorator)
            {
                // Without a reuse of its own, the decorator lives as long as what it wraps.
                var decorator = new DecoratorRegistration(serviceType, implementationType,
                    reuse == null ? (ServiceLifetime?)null : Reuse.ToLifetime(reuse));
                lock (_sync)
                {
                    if (_provider == null)
                        _decorators.Add(decorator);
                    else
                        _lateRegistrations.Add(new LateRegistration(serviceType, decorator));
                }
                return;
            }

            Add(new ServiceDescriptor(serviceType, implementationType, Reuse.ToLifetime(reuse)));
        }

        public void RegisterMapping<TService, TRegisteredService>() =>
            RegisterMapping(typeof(TService), typeof(TRegisteredService));

        public void RegisterMapping(Type serviceType, Type registeredServiceType)
        {
            if (serviceType == null)
                throw new ArgumentNullException(nameof(serviceType));
            if (registeredServiceType == null)
                throw new ArgumentNullException(nameof(registeredServiceType));

            if (serviceType.IsGenericTypeDefinition || registeredServiceType.IsGenericTypeDefinition)
            {
                if (!serviceType.IsGenericTypeDefinition || !registeredServiceType.IsGenericTypeDefinition ||
                    serviceType.GetGenericArguments().Length != registeredServiceType.GetGenericArguments().Length)
                    throw new ArgumentException($"Cannot map {serviceType} to {registeredServiceType}: open generic mappings need two definitions of the same arity.");
                lock (_sync)
                    _openMappings[serviceType] = registeredServiceType;
                return;
            }

            // Transient on purpose: each resolution asks the mapped registration again, so a
            // singleton (or scoped) target yields its one instance.
            Add(new ServiceDescriptor(serviceType, sp => ResolveFrom(sp, registeredServiceType, true), ServiceLifetime.Transient));
        }

        public void RegisterDelegate<TService>(Func<IResolver, TService> factoryDelegate, IReuse reuse = null, Setup setup = null)
        {
            if (factoryDelegate == null)
                throw new ArgumentNullException(nameof(factoryDelegate));
            Add(new ServiceDescriptor(typeof(TService), sp => factoryDelegate(ResolverFor(sp)), Reuse.ToLifetime(reuse)));
        }

        public void RegisterMany(IEnumerable<Assembly> implTypeAssemblies, Func<Type, bool> serviceTypeCondition, IReuse reuse = null)
        {
            if (implTypeAssemblies == null)
                throw new ArgumentNullException(nameof(implTypeAssemblies));

            foreach (var assembly in implTypeAssemblies.Where(a => a != null).Distinct())
            {
                foreach (var implementationType in GetLoadableTypes(assembly).Where(IsImplementationType))
                {
                    foreach (var serviceType in GetServiceTypes(implementationType))
                    {
                        if (serviceTypeCondition == null || serviceTypeCondition(serviceType))
                            Register(serviceType, implementationType, reuse);
                    }
                }
            }
        }

        private void Add(ServiceDescriptor descriptor)
        {
            lock (_sync)
            {
                if (_provider != null)
                {
                    // Only Replace changes what happens to an earlier registration; any other
                    // IfAlreadyRegistered value appends here, unlike DryIoc, where Keep keeps the
                    // first registration and Throw throws.
                    if (_rules.DefaultIfAlreadyRegistered == IfAlreadyRegistered.Replace)
                        _lateRegistrations.RemoveAll(l => l.ServiceType == descriptor.ServiceType);
                    _lateRegistrations.Add(new LateRegistration(descriptor));
                    return;
                }

                if (_rules.DefaultIfAlreadyRegistered == IfAlreadyRegistered.Replace)
                {
                    foreach (var earlier in _services.Where(d => d.ServiceType == descriptor.ServiceType && !d.IsKeyedService).ToList())
                        _services.Remove(earlier);
                }

                _services.Add(descriptor);
                _ownDescriptors.Add(descriptor);
            }
        }

        private static IEnumerable<Type> GetLoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }

        private static bool IsImplementationType(Type type) =>
            type.IsClass && !type.IsAbstract && !typeof(Delegate).IsAssignableFrom(type) &&
            !type.IsDefined(typeof(CompilerGeneratedAttribute), false) && !type.Name.Contains('<') &&
            type.GetConstructors().Length > 0;

        /// <summary>
        /// The service types of a class: its interfaces, itself and its base classes, without
        /// general-purpose ones. For a generic definition only those that take exactly its type
        /// parameters, as open definitions.
        /// </summary>
        private static IEnumerable<Type> GetServiceTypes(Type implementationType)
        {
            var candidates = implementationType.GetInterfaces().ToList();
            candidates.Add(implementationType);
            for (var baseType = implementationType.BaseType; baseType != null && baseType != typeof(object); baseType = baseType.BaseType)
                candidates.Add(baseType);

            foreach (var candidate in candidates)
            {
                var definition = candidate.IsGenericType ? candidate.GetGenericTypeDefinition() : candidate;
                if (ExcludedServiceTypes.Contains(definition))
                    continue;

                if (!implementationType.IsGenericTypeDefinition)
                {
                    yield return candidate;
                    continue;
                }

                if (candidate == implementationType)
                {
                    yield return implementationType;
                    continue;
                }

                if (candidate.IsGenericType &&
                    candidate.GetGenericArguments().SequenceEqual(implementationType.GetGenericArguments()))
                    yield return candidate.GetGenericTypeDefinition();
            }
        }

        #endregion

        #region Building the provider

        /// <summary>
        /// Builds the Microsoft DI provider from the registrations (once; later calls return it).
        /// </summary>
        internal IServiceProvider BuildServiceProvider()
        {
            lock (_sync)
            {
                if (_provider != null)
                    return _provider;

                ApplyDecorators();
                _services.AddSingleton<IContainer>(this);
                CloseOverConstructorParameters();
                _provider = _services.BuildServiceProvider();
                return _provider;
            }
        }

        private IServiceProvider Provider => _provider ?? BuildServiceProvider();

        /// <summary>
        /// Each registration of a decorated service moves under a key of its own, with its
        /// lifetime, and the decorator, made with it as the inner service, takes its place.
        /// </summary>
        private void ApplyDecorators()
        {
            foreach (var decorator in _decorators)
            {
                var targets = _services.Where(d => d.ServiceType == decorator.ServiceType && !d.IsKeyedService).ToList();
                foreach (var target in targets)
                {
                    var key = new object();
                    var inner = ToKeyed(target, key);
                    var outer = new ServiceDescriptor(
                        decorator.ServiceType,
                        sp => CreateInstance(decorator.DecoratorType, sp,
                            new Dictionary<Type, object> { { decorator.ServiceType, sp.GetRequiredKeyedService(decorator.ServiceType, key) } }),
                        decorator.Lifetime ?? target.Lifetime);

                    _services[_services.IndexOf(target)] = outer;
                    _services.Add(inner);
                    _ownDescriptors.Add(inner);
                }
            }
            _decorators.Clear();
        }

        private static ServiceDescriptor ToKeyed(ServiceDescriptor descriptor, object key)
        {
            if (descriptor.ImplementationInstance != null)
                return new ServiceDescriptor(descriptor.ServiceType, key, descriptor.ImplementationInstance);
            if (descriptor.ImplementationFactory != null)
            {
                var factory = descriptor.ImplementationFactory;
                return new ServiceDescriptor(descriptor.ServiceType, key, (sp, _) => factory(sp), descriptor.Lifetime);
            }
            return new ServiceDescriptor(descriptor.ServiceType, key, descriptor.ImplementationType, descriptor.Lifetime);
        }

        /// <summary>
        /// Microsoft DI has no fallback for what it does not know, so what the container would
        /// resolve on its own is registered as a bridge back to the container, for every
        /// constructor parameter of the classes that are not the framework's:
        /// closed types of open-generic mappings (also for each registered closed target),
        /// Func&lt;T&gt; and Lazy&lt;T&gt;, concrete classes the rules accept, and, for classes with a
        /// single constructor, interfaces and abstract classes that nothing registers yet.
        /// </summary>
        private void CloseOverConstructorParameters()
        {
            var registered = new HashSet<Type>(_services.Where(d => !d.IsKeyedService).Select(d => d.ServiceType));

            foreach (var mapping in _openMappings)
            {
                foreach (var target in registered.Where(t => t.IsGenericType && !t.IsGenericTypeDefinition &&
                                                            t.GetGenericTypeDefinition() == mapping.Value).ToList())
                {
                    var closed = mapping.Key.MakeGenericType(target.GetGenericArguments());
                    if (registered.Add(closed))
                        AddBridge(closed);
                }
            }

            var walked = new HashSet<Type>();
            var pending = new Queue<Type>(_services
                .Where(d => d.ImplementationType != null && (_ownDescriptors.Contains(d) || !IsFrameworkType(d.ImplementationType)))
                .Select(d => d.ImplementationType));

            while (pending.Count > 0)
            {
                var implementationType = pending.Dequeue();
                if (implementationType.IsGenericTypeDefinition || !walked.Add(implementationType))
                    continue;

                var constructors = implementationType.GetConstructors();
                foreach (var parameter in constructors.SelectMany(c => c.GetParameters()))
                {
                    var parameterType = parameter.ParameterType;
                    if (parameterType.IsByRef || parameterType.IsPointer || parameterType.ContainsGenericParameters ||
                        IsRegistered(registered, parameterType))
                        continue;

                    if (IsEnumerable(parameterType, out var itemType))
                    {
                        if (IsOpenMapped(itemType) && registered.Add(itemType))
                            AddBridge(itemType);
                        continue;
                    }

                    if (IsOpenMapped(parameterType) || IsFuncOrLazy(parameterType, out _) ||
                        (!parameter.HasDefaultValue && IsConcreteByRules(parameterType)) ||
                        (!parameter.HasDefaultValue && constructors.Length == 1 &&
                         (parameterType.IsInterface || parameterType.IsAbstract)))
                    {
                        registered.Add(parameterType);
                        AddBridge(parameterType);
                    }
                }
            }
        }

        private void AddBridge(Type serviceType)
        {
            _bridgedTypes.Add(serviceType);
            _services.Add(new ServiceDescriptor(serviceType, sp => ResolveBeyondProvider(sp, serviceType, true), ServiceLifetime.Transient));
        }

        /// <summary>Whether the provider's registration of the type is a bridge back to the container.</summary>
        private bool IsBridged(Type type)
        {
            lock (_sync)
                return _bridgedTypes.Contains(type);
        }

        private static bool IsRegistered(HashSet<Type> registered, Type type) =>
            registered.Contains(type) || ProviderServiceTypes.Contains(type) ||
            (type.IsGenericType && registered.Contains(type.GetGenericTypeDefinition()));

        private static bool IsFrameworkType(Type type)
        {
            var name = type.Assembly.GetName().Name ?? string.Empty;
            return name.StartsWith("Microsoft.", StringComparison.Ordinal) || name.StartsWith("System.", StringComparison.Ordinal) ||
                   name == "System" || name == "mscorlib" || name == "netstandard";
        }

        #endregion

        #region Resolution

        public object Resolve(Type serviceType) => ResolveFrom(Provider, serviceType, true);

        public object GetService(Type serviceType) => ResolveFrom(Provider, serviceType, false);

        /// <summary>A resolver that resolves through <paramref name="provider"/> (a scope or the root).</summary>
        private IResolver ResolverFor(IServiceProvider provider) =>
            new ProviderResolver(this, provider is ProviderResolver resolver ? resolver.Provider : provider);

        /// <summary>
        /// Later registrations first, then the provider, then what the container makes on its
        /// own (open-generic mappings, Func/Lazy, concrete classes by the rules).
        /// </summary>
        internal object ResolveFrom(IServiceProvider provider, Type serviceType, bool required)
        {
            if (serviceType == null)
                throw new ArgumentNullException(nameof(serviceType));

            var late = FindLate(serviceType, int.MaxValue);
            if (late != null)
                return late.Value.Registration.Create(this, provider, serviceType, late.Value.Index);

            if (IsEnumerable(serviceType, out var itemType) && HasLate(itemType))
                return ResolveEnumerableWithLate(provider, itemType);

            if (!IsBridged(serviceType))
            {
                // With several registrations of one type the Microsoft provider gives the last
                // one, so the last registration wins here. DryIoc, by default, throws when it
                // finds more than one default registration, unless its rules select the last
                // registered factory.
                var fromProvider = provider.GetService(serviceType);
                if (fromProvider != null)
                    return fromProvider;
            }

            return ResolveBeyondProvider(provider, serviceType, required);
        }

        private object ResolveBeyondProvider(IServiceProvider provider, Type serviceType, bool required)
        {
            var late = FindLate(serviceType, int.MaxValue);
            if (late != null)
                return late.Value.Registration.Create(this, provider, serviceType, late.Value.Index);

            if (TryGetOpenMapping(serviceType, out var mappedType))
                return ResolveFrom(provider, mappedType, required);

            // Only Func<T> and Lazy<T> are made here; DryIoc also makes Func delegates that take
            // arguments, such as Func<TArg, T>, which this stub does not recognise.
            if (IsFuncOrLazy(serviceType, out var wrappedType) &&
                (_rules.FuncAndLazyWithoutRegistration || CanResolve(provider, wrappedType)))
            {
                var method = typeof(Container).GetMethod(
                    serviceType.GetGenericTypeDefinition() == typeof(Func<>) ? nameof(CreateFunc) : nameof(CreateLazy),
                    BindingFlags.NonPublic | BindingFlags.Instance);
                return method.MakeGenericMethod(wrappedType).Invoke(this, new object[] { provider });
            }

            if (IsConcreteByRules(serviceType))
                return CreateInstance(serviceType, provider, null);

            if (required)
                throw new ContainerException($"Unable to resolve {serviceType}: it is not registered and no rule of the container makes it.");
            return null;
        }

        private Func<T> CreateFunc<T>(IServiceProvider provider) => () => (T)ResolveFrom(provider, typeof(T), true);

        private Lazy<T> CreateLazy<T>(IServiceProvider provider) => new Lazy<T>(() => (T)ResolveFrom(provider, typeof(T), true));

        private object ResolveEnumerableWithLate(IServiceProvider provider, Type itemType)
        {
            var items = new List<object>();
            if (!IsBridged(itemType) && provider.GetService(typeof(IEnumerable<>).MakeGenericType(itemType)) is System.Collections.IEnumerable fromProvider)
                items.AddRange(fromProvider.Cast<object>());

            List<(LateRegistration Registration, int Index)> lates;
            lock (_sync)
                lates = _lateRegistrations.Select((l, i) => (l, i)).Where(x => x.l.Serves(itemType)).ToList();
            foreach (var late in lates)
                items.Add(late.Registration.Create(this, provider, itemType, late.Index));

            var array = Array.CreateInstance(itemType, items.Count);
            for (var i = 0; i < items.Count; i++)
                array.SetValue(items[i], i);
            return array;
        }

        /// <summary>Whether the container can resolve the type (used to pick constructors).</summary>
        internal bool CanResolve(IServiceProvider provider, Type serviceType)
        {
            if (FindLate(serviceType, int.MaxValue) != null)
                return true;

            if (!IsBridged(serviceType))
            {
                var isService = provider.GetService<IServiceProviderIsService>();
                if (isService != null ? isService.IsService(serviceType) : provider.GetService(serviceType) != null)
                    return true;
            }

            if (TryGetOpenMapping(serviceType, out var mappedType))
                return CanResolve(provider, mappedType);
            if (IsFuncOrLazy(serviceType, out var wrappedType))
                return _rules.FuncAndLazyWithoutRegistration || CanResolve(provider, wrappedType);
            return IsConcreteByRules(serviceType);
        }

        /// <summary>
        /// Makes <paramref name="type"/> with the constructor that has the most parameters that
        /// can all be given (<see cref="FactoryMethod.ConstructorWithResolvableArguments"/>):
        /// from <paramref name="overrides"/>, from the resolver, or their defaults.
        /// </summary>
        internal object CreateInstance(Type type, IServiceProvider provider, IDictionary<Type, object> overrides)
        {
            // The constructor is chosen this way whatever the rules say. DryIoc, by default, needs
            // a single public constructor and picks among several only when its rules select
            // ConstructorWithResolvableArguments.
            var constructors = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length);
            foreach (var constructor in constructors)
            {
                // First decide for each parameter where its argument comes from; resolve only
                // once every parameter can be given.
                var parameters = constructor.GetParameters();
                var arguments = new object[parameters.Length];
                var toResolve = new bool[parameters.Length];
                var allGiven = true;
                for (var i = 0; allGiven && i < parameters.Length; i++)
                {
                    var parameter = parameters[i];
                    if (overrides != null && overrides.TryGetValue(parameter.ParameterType, out var given))
                        arguments[i] = given;
                    else if (CanResolve(provider, parameter.ParameterType))
                        toResolve[i] = true;
                    else if (parameter.HasDefaultValue)
                        arguments[i] = parameter.DefaultValue;
                    else
                        allGiven = false;
                }
                if (!allGiven)
                    continue;

                for (var i = 0; i < parameters.Length; i++)
                {
                    if (toResolve[i])
                        arguments[i] = ResolveFrom(provider, parameters[i].ParameterType, true);
                }
                return constructor.Invoke(arguments);
            }

            throw new ContainerException($"Unable to make {type}: none of its public constructors has arguments that can all be resolved.");
        }

        private bool TryGetOpenMapping(Type serviceType, out Type mappedType)
        {
            mappedType = null;
            if (!serviceType.IsGenericType || serviceType.IsGenericTypeDefinition)
                return false;
            Type mappedDefinition;
            lock (_sync)
            {
                if (!_openMappings.TryGetValue(serviceType.GetGenericTypeDefinition(), out mappedDefinition))
                    return false;
            }
            mappedType = mappedDefinition.MakeGenericType(serviceType.GetGenericArguments());
            return true;
        }

        private bool IsOpenMapped(Type serviceType) => TryGetOpenMapping(serviceType, out _);

        private static bool IsEnumerable(Type type, out Type itemType)
        {
            itemType = type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IEnumerable<>)
                ? type.GetGenericArguments()[0]
                : null;
            return itemType != null;
        }

        private static bool IsFuncOrLazy(Type type, out Type wrappedType)
        {
            wrappedType = null;
            if (!type.IsGenericType || type.IsGenericTypeDefinition)
                return false;
            var definition = type.GetGenericTypeDefinition();
            if (definition != typeof(Func<>) && definition != typeof(Lazy<>))
                return false;
            wrappedType = type.GetGenericArguments()[0];
            return true;
        }

        /// <summary>An unregistered concrete class that the rules let the container make.</summary>
        private bool IsConcreteByRules(Type type)
        {
            if (!_rules.ConcreteTypeDynamicRegistrations && !_rules.AutoConcreteTypeResolution)
                return false;
            if (!type.IsClass || type.IsAbstract || type.IsArray || type.IsGenericTypeDefinition || type == typeof(string) ||
                typeof(Delegate).IsAssignableFrom(type) || type.GetConstructors().Length == 0)
                return false;

            if (_rules.ConcreteTypeDynamicRegistrations &&
                (_rules.ConcreteTypeDynamicRegistrationCondition == null || _rules.ConcreteTypeDynamicRegistrationCondition(type, null)))
                return true;
            return _rules.AutoConcreteTypeResolution &&
                   (_rules.AutoConcreteTypeResolutionCondition == null || _rules.AutoConcreteTypeResolutionCondition(new Request(type)));
        }

        #endregion

        #region Registrations made after the provider was built

        private (LateRegistration Registration, int Index)? FindLate(Type serviceType, int below)
        {
            lock (_sync)
            {
                for (var i = Math.Min(below, _lateRegistrations.Count) - 1; i >= 0; i--)
                {
                    if (_lateRegistrations[i].Serves(serviceType))
                        return (_lateRegistrations[i], i);
                }
            }
            return null;
        }

        private bool HasLate(Type serviceType) => FindLate(serviceType, int.MaxValue) != null;

        /// <summary>What a decorator registered late wraps: the late registration before it, or the provider's.</summary>
        private object ResolveBelow(IServiceProvider provider, Type serviceType, int index)
        {
            var late = FindLate(serviceType, index);
            if (late != null)
                return late.Value.Registration.Create(this, provider, serviceType, late.Value.Index);
            var fromProvider = provider.GetService(serviceType);
            return fromProvider ?? throw new ContainerException($"Unable to resolve {serviceType} to decorate: it is not registered.");
        }

        private sealed class DecoratorRegistration
        {
            public DecoratorRegistration(Type serviceType, Type decoratorType, ServiceLifetime? lifetime)
            {
                ServiceType = serviceType;
                DecoratorType = decoratorType;
                Lifetime = lifetime;
            }

            public Type ServiceType { get; }
            public Type DecoratorType { get; }
            public ServiceLifetime? Lifetime { get; }
        }

        private sealed class LateRegistration
        {
            private readonly ServiceDescriptor _descriptor;
            private readonly DecoratorRegistration _decorator;
            private readonly Dictionary<Type, object> _instances = new Dictionary<Type, object>();

            public LateRegistration(ServiceDescriptor descriptor)
            {
                _descriptor = descriptor;
                ServiceType = descriptor.ServiceType;
            }

            public LateRegistration(Type serviceType, DecoratorRegistration decorator)
            {
                _decorator = decorator;
                ServiceType = serviceType;
            }

            public Type ServiceType { get; }

            private ServiceLifetime Lifetime => _decorator != null
                ? _decorator.Lifetime ?? ServiceLifetime.Transient
                : _descriptor.Lifetime;

            public bool Serves(Type serviceType) =>
                serviceType == ServiceType ||
                (ServiceType.IsGenericTypeDefinition && serviceType.IsGenericType && !serviceType.IsGenericTypeDefinition &&
                 serviceType.GetGenericTypeDefinition() == ServiceType);

            /// <summary>Singletons (and scoped, as the container has no scopes of its own) are made once.</summary>
            public object Create(Container container, IServiceProvider provider, Type serviceType, int index)
            {
                if (Lifetime == ServiceLifetime.Transient)
                    return Make(container, provider, serviceType, index);

                lock (_instances)
                {
                    if (!_instances.TryGetValue(serviceType, out var instance))
                    {
                        instance = Make(container, container.Provider, serviceType, index);
                        _instances[serviceType] = instance;
                    }
                    return instance;
                }
            }

            private object Make(Container container, IServiceProvider provider, Type serviceType, int index)
            {
                if (_decorator != null)
                {
                    var inner = container.ResolveBelow(provider, serviceType, index);
                    return container.CreateInstance(_decorator.DecoratorType, provider, new Dictionary<Type, object> { { serviceType, inner } });
                }
                if (_descriptor.ImplementationInstance != null)
                    return _descriptor.ImplementationInstance;
                if (_descriptor.ImplementationFactory != null)
                    return _descriptor.ImplementationFactory(provider);

                var implementationType = _descriptor.ImplementationType.IsGenericTypeDefinition
                    ? _descriptor.ImplementationType.MakeGenericType(serviceType.GetGenericArguments())
                    : _descriptor.ImplementationType;
                return container.CreateInstance(implementationType, provider, null);
            }
        }

        #endregion

        /// <summary>
        /// The resolver handed to delegates and used to make instances: resolves through one
        /// provider (the root or a scope), with the container's own additions.
        /// </summary>
        private sealed class ProviderResolver : IResolver, IServiceProviderIsService
        {
            private readonly Container _container;

            public ProviderResolver(Container container, IServiceProvider provider)
            {
                _container = container;
                Provider = provider;
            }

            public IServiceProvider Provider { get; }

            public object Resolve(Type serviceType) => _container.ResolveFrom(Provider, serviceType, true);

            public object GetService(Type serviceType)
            {
                if (serviceType == typeof(IServiceProviderIsService))
                    return this;
                return _container.ResolveFrom(Provider, serviceType, false);
            }

            public bool IsService(Type serviceType) => _container.CanResolve(Provider, serviceType);
        }
    }
}
