// Stand-in for the DryIoc package (not served here): only the members Altevex calls, handing on to Microsoft.Extensions.DependencyInjection.
using System;

namespace DryIoc
{
    /// <summary>What to do when a service is registered again.</summary>
    public enum IfAlreadyRegistered
    {
        /// <summary>Keep the earlier registrations and add this one (Microsoft DI's way).</summary>
        AppendNotKeyed,

        /// <summary>Drop the earlier registrations of the service.</summary>
        Replace
    }

    /// <summary>The service a resolution asks for.</summary>
    public sealed class Request
    {
        internal Request(Type serviceType)
        {
            ServiceType = serviceType;
        }

        /// <summary>The type asked for.</summary>
        public Type ServiceType { get; }
    }

    /// <summary>Chooses among several registrations of one service.</summary>
    public sealed class FactorySelector
    {
        internal FactorySelector(string name)
        {
            Name = name;
        }

        internal string Name { get; }

        public override string ToString() => Name;
    }

    /// <summary>
    /// Container rules, immutable: each With.. returns a copy. What the stand-in acts on:
    /// concrete-type resolution (WithConcreteTypeDynamicRegistrations, WithAutoConcreteTypeResolution),
    /// Func/Lazy of unregistered services (WithFuncAndLazyWithoutRegistration) and
    /// WithDefaultIfAlreadyRegistered(Replace). The others are what Microsoft DI does anyway
    /// (last registration wins, disposable transients are tracked, no expression compiler, the
    /// constructor choice) and return the rules unchanged.
    /// </summary>
    public sealed class Rules
    {
        private Rules()
        {
        }

        /// <summary>No concrete-type resolution, registrations append.</summary>
        public static readonly Rules Default = new Rules();

        internal bool ConcreteTypeDynamicRegistrations { get; private set; }
        internal Func<Type, object, bool> ConcreteTypeDynamicRegistrationCondition { get; private set; }
        internal bool AutoConcreteTypeResolution { get; private set; }
        internal Func<Request, bool> AutoConcreteTypeResolutionCondition { get; private set; }
        internal bool FuncAndLazyWithoutRegistration { get; private set; }
        internal IfAlreadyRegistered DefaultIfAlreadyRegistered { get; private set; } = IfAlreadyRegistered.AppendNotKeyed;

        /// <summary>The made applied to registrations without one of their own (the stand-in always picks the constructor so; no change).</summary>
        public Rules With(Made made, bool throwIfStateRequired = false) => this;

        /// <summary>
        /// Unregistered concrete classes are made on demand when <paramref name="condition"/>
        /// (service type, service key) accepts them, or always when it is null. They are made anew
        /// on each resolution: Altevex passes <see cref="Reuse.Transient"/> (the default), and
        /// <paramref name="reuse"/> is not kept.
        /// </summary>
        public Rules WithConcreteTypeDynamicRegistrations(Func<Type, object, bool> condition = null, IReuse reuse = null) =>
            Copy(r =>
            {
                r.ConcreteTypeDynamicRegistrations = true;
                r.ConcreteTypeDynamicRegistrationCondition = condition;
            });

        /// <summary>Unregistered concrete classes are made on demand when <paramref name="condition"/> accepts the request, or always when it is null.</summary>
        public Rules WithAutoConcreteTypeResolution(Func<Request, bool> condition = null) =>
            Copy(r =>
            {
                r.AutoConcreteTypeResolution = true;
                r.AutoConcreteTypeResolutionCondition = condition;
            });

        /// <summary>Func&lt;T&gt; and Lazy&lt;T&gt; resolve even when T is not registered (yet).</summary>
        public Rules WithFuncAndLazyWithoutRegistration() => Copy(r => r.FuncAndLazyWithoutRegistration = true);

        /// <summary>Disposable transients are disposed with their scope (Microsoft DI does so; no change).</summary>
        public Rules WithTrackingDisposableTransients() => this;

        /// <summary>No expression compiler of the container's own (the stand-in has none; no change).</summary>
        public Rules WithoutFastExpressionCompiler() => this;

        /// <summary>What a repeated registration of a service does.</summary>
        public Rules WithDefaultIfAlreadyRegistered(IfAlreadyRegistered rule) => Copy(r => r.DefaultIfAlreadyRegistered = rule);

        /// <summary>How one of several registrations is picked (the last one wins in Microsoft DI; no change).</summary>
        public Rules WithFactorySelector(FactorySelector rule) => this;

        /// <summary>Picks the last registration of a service (Microsoft DI does so).</summary>
        public static FactorySelector SelectLastRegisteredFactory() => new FactorySelector(nameof(SelectLastRegisteredFactory));

        private Rules Copy(Action<Rules> change)
        {
            var copy = (Rules)MemberwiseClone();
            change(copy);
            return copy;
        }
    }
}
