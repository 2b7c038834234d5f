// Stand-in for the DryIoc package (not served here): only the members Altevex calls, handing on to Microsoft.Extensions.DependencyInjection.
using System;
using System.Linq.Expressions;
using Microsoft.Extensions.DependencyInjection;

namespace DryIoc
{
    /// <summary>How long a resolved instance lives.</summary>
    public interface IReuse
    {
    }

    /// <summary>The reuses Altevex registers with; each is a Microsoft DI lifetime.</summary>
    public static class Reuse
    {
        /// <summary>A new instance on every resolution (the default of a registration).</summary>
        public static readonly IReuse Transient = new LifetimeReuse(ServiceLifetime.Transient);

        /// <summary>One instance for the container.</summary>
        public static readonly IReuse Singleton = new LifetimeReuse(ServiceLifetime.Singleton);

        /// <summary>The Microsoft DI lifetime of a reuse; null gives <paramref name="fallback"/>.</summary>
        internal static ServiceLifetime ToLifetime(IReuse reuse, ServiceLifetime fallback = ServiceLifetime.Transient) =>
            reuse is LifetimeReuse lifetimeReuse ? lifetimeReuse.Lifetime : fallback;

        private sealed class LifetimeReuse : IReuse
        {
            public LifetimeReuse(ServiceLifetime lifetime)
            {
                Lifetime = lifetime;
            }

            public ServiceLifetime Lifetime { get; }

            public override string ToString() => Lifetime.ToString();
        }
    }

    /// <summary>Extra settings of a registration.</summary>
    public sealed class Setup
    {
        private Setup(bool isDecorator)
        {
            IsDecorator = isDecorator;
        }

        /// <summary>The registration decorates the earlier registrations of its service.</summary>
        public static readonly Setup Decorator = new Setup(true);

        /// <summary>True for <see cref="Decorator"/>.</summary>
        public bool IsDecorator { get; }
    }

    /// <summary>How a service is made.</summary>
    public class Made
    {
        private Made()
        {
        }

        /// <summary>
        /// Makes services with the constructor that <paramref name="factoryMethod"/> selects (the
        /// stand-in has one choice, <see cref="FactoryMethod.ConstructorWithResolvableArguments"/>,
        /// so the selector is not kept).
        /// </summary>
        public static Made Of(FactoryMethodSelector factoryMethod) => new Made();

        /// <summary>Makes the service by evaluating <paramref name="serviceReturningExpr"/>, such as <c>() => new X(a, b)</c>.</summary>
        public static TypedMade<TService> Of<TService>(Expression<Func<TService>> serviceReturningExpr) =>
            new TypedMade<TService>(serviceReturningExpr);

        /// <summary>A made that returns <typeparamref name="TService"/> from an expression.</summary>
        public sealed class TypedMade<TService> : Made
        {
            private readonly Lazy<Func<TService>> _factory;

            internal TypedMade(Expression<Func<TService>> serviceReturningExpr)
            {
                _factory = new Lazy<Func<TService>>(serviceReturningExpr.Compile);
            }

            /// <summary>Evaluates the expression once more.</summary>
            internal TService Create() => _factory.Value();
        }
    }

    /// <summary>Chooses the constructor a registration is made with.</summary>
    public sealed class FactoryMethodSelector
    {
        internal FactoryMethodSelector(string name)
        {
            Name = name;
        }

        internal string Name { get; }

        public override string ToString() => Name;
    }

    /// <summary>The constructor choices.</summary>
    public static class FactoryMethod
    {
        /// <summary>
        /// The constructor with the most parameters that can all be resolved (or have defaults).
        /// Microsoft DI chooses so itself, and so does the container for what it makes.
        /// </summary>
        public static readonly FactoryMethodSelector ConstructorWithResolvableArguments =
            new FactoryMethodSelector(nameof(ConstructorWithResolvableArguments));
    }
}
