// Stand-in for the DryIoc package (not served here): only the members Altevex calls, handing on to Microsoft.Extensions.DependencyInjection.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace DryIoc
{
    /// <summary>
    /// Takes registrations. Each call adds one Microsoft.Extensions.DependencyInjection service
    /// descriptor (or, for decorators and open-generic mappings, a rule applied when the provider
    /// is built). Later registrations of a service win for single resolution; IEnumerable gets all.
    /// </summary>
    public interface IRegistrator
    {
        /// <summary>
        /// Registers <typeparamref name="TImplementation"/> under <typeparamref name="TService"/>.
        /// With <see cref="Setup.Decorator"/> the implementation wraps the registrations of the
        /// service made before it: its constructor takes the inner service.
        /// </summary>
        void Register<TService, TImplementation>(IReuse reuse = null, Setup setup = null)
            where TImplementation : TService;

        /// <summary>Registers a service created by the expression of <paramref name="made"/>.</summary>
        void Register<TService>(Made.TypedMade<TService> made, IReuse reuse = null, Setup setup = null);

        /// <summary>Registers by types; open generic definitions are allowed.</summary>
        void Register(Type serviceType, Type implementationType, IReuse reuse = null, Setup setup = null);

        /// <summary>
        /// Makes <typeparamref name="TService"/> resolve to the very instance that
        /// <typeparamref name="TRegisteredService"/> resolves to.
        /// </summary>
        void RegisterMapping<TService, TRegisteredService>();

        /// <summary>
        /// Makes <paramref name="serviceType"/> resolve to the instance of
        /// <paramref name="registeredServiceType"/>. Both may be open generic definitions of the
        /// same arity; the mapping then holds for every closed type.
        /// </summary>
        void RegisterMapping(Type serviceType, Type registeredServiceType);

        /// <summary>Registers a service made by a delegate that may resolve other services.</summary>
        void RegisterDelegate<TService>(Func<IResolver, TService> factoryDelegate, IReuse reuse = null, Setup setup = null);

        /// <summary>
        /// Registers every concrete class of the assemblies under each of its service types
        /// (interfaces, the class itself, its base classes) that passes
        /// <paramref name="serviceTypeCondition"/>. A generic class is registered as an open
        /// generic under the service types that take exactly its type parameters.
        /// </summary>
        void RegisterMany(IEnumerable<Assembly> implTypeAssemblies, Func<Type, bool> serviceTypeCondition, IReuse reuse = null);
    }

    /// <summary>Resolves services.</summary>
    public interface IResolver : IServiceProvider
    {
        /// <summary>Resolves the service, throwing <see cref="ContainerException"/> when it cannot.</summary>
        object Resolve(Type serviceType);
    }

    /// <summary>The container: registrations and resolution in one.</summary>
    public interface IContainer : IRegistrator, IResolver
    {
    }

    /// <summary>Thrown when a service cannot be resolved.</summary>
    public class ContainerException : InvalidOperationException
    {
        public ContainerException(string message) : base(message)
        {
        }
    }

    /// <summary>Helpers for choosing service types in <see cref="IRegistrator.RegisterMany"/>.</summary>
    public static class Registrator
    {
        /// <summary>Accepts interface types only.</summary>
        public static bool Interfaces(Type type) => type.IsInterface;
    }
}
