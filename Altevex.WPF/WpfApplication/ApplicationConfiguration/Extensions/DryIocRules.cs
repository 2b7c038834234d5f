using DryIoc;
using Altevex.WPF.Wpf3d;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Altevex.WPF.WpfApplication.ApplicationConfiguration.Extensions
{
    /// <summary>
    /// To keep our 3D art assets outside Altevex.WPF Assembly we introduced some magic in DRYIoC rules:
    /// We tell the DRYIoc to register recursively all classes inside Altevex.WPF.Wpf3d namespace (because of WithConcreteTypeDynamicRegistrations) while omitting some needed services using ForPrismServices method.
    /// For example Shell view model has dependency on WPF3DControl located within Altevex.WPF.Wpf3d namespace.
    /// </summary>
    public static class DryIocRules
    {
        /// <summary>
        /// Rules handed to Prism when the container is built. Only AltevexContainerRules is used. The
        /// v7/v8 variants are kept alongside it.
        /// </summary>
        public static Rules PrismCompatibleContainerRules => AltevexContainerRules;

        /// <summary>
        /// Unregistered concrete types from the namespaces accepted by ForPrismServices are created
        /// on demand as transients. Repeated registrations append rather than replace, and
        /// resolution picks the last registered factory, so a later registration of a type
        /// overrides an earlier one.
        /// </summary>
        private static Rules AltevexContainerRules =>
            Rules.Default
                .WithConcreteTypeDynamicRegistrations(ForPrismServices, Reuse.Transient)
                .With(
                    Made.Of(
                        FactoryMethod.ConstructorWithResolvableArguments),
                    throwIfStateRequired: false)
                .WithFuncAndLazyWithoutRegistration()
                .WithTrackingDisposableTransients()
                .WithoutFastExpressionCompiler() //DryIoc optimization. This might cause problems if something is wrong with Factory specification. See the documentation.
                .WithDefaultIfAlreadyRegistered(IfAlreadyRegistered.AppendNotKeyed)
                .WithFactorySelector(Rules.SelectLastRegisteredFactory()); //Handle the last registration of a type resolution in regions


        private static Rules AltevexContainerRulesv7 =>
            Rules.Default
                .WithAutoConcreteTypeResolution(ForPrismServices)
                .WithDefaultIfAlreadyRegistered(IfAlreadyRegistered.AppendNotKeyed)
                .WithFactorySelector(Rules.SelectLastRegisteredFactory())
                .With(
                    Made.Of(
                        FactoryMethod.ConstructorWithResolvableArguments),
                    throwIfStateRequired: false);


        /// <summary>
        /// Returns true when the service type's full name starts with one of the listed namespace
        /// prefixes. The match is a plain prefix match, so "Altevex.WPF.DeviceX" would also pass.
        /// </summary>
        private static bool ForPrismServices(Type serviceType, object serviceKey)
        {
            // The Wpf3d namespace is taken from a type rather than a literal, so it still matches
            // if that assembly's namespace is renamed.
            var implByPrismRegionNamespace = new HashSet<string> { "Prism.Regions", "Altevex.WPF.Shell", "Altevex.WPF.Device", "Altevex.WPF.GlobalPages", typeof(Wpf3DControlViewModel).Namespace };

            if (implByPrismRegionNamespace.Any(x => serviceType.FullName.StartsWith(x)))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same filter as the overload above, in the request-based form used by
        /// WithAutoConcreteTypeResolution.
        /// </summary>
        private static bool ForPrismServices(Request arg)
        {
            var implByPrismRegionNamespace = new HashSet<string> { "Prism.Regions", "Altevex.WPF.Shell", "Altevex.WPF.Device", "Altevex.WPF.GlobalPages", typeof(Wpf3DControlViewModel).Namespace };

            if (implByPrismRegionNamespace.Any(x => arg.ServiceType.FullName.StartsWith(x)))
            {
                return true;
            }
            return false;
        }

        private static Rules DefaultRulesForPrismVersion7 =>
            Rules.Default
                .WithAutoConcreteTypeResolution()
                .With(
                    Made.Of(
                        FactoryMethod.ConstructorWithResolvableArguments),
                    throwIfStateRequired: false)
                .WithDefaultIfAlreadyRegistered(IfAlreadyRegistered.Replace);

        private static Rules DefaultRulesForPrismVersion8 =>
            Rules.Default
                .WithAutoConcreteTypeResolution()
                .With(
                    Made.Of(
                        FactoryMethod.ConstructorWithResolvableArguments),
                    throwIfStateRequired: false)
                .WithFuncAndLazyWithoutRegistration()
                .WithTrackingDisposableTransients()
                .WithoutFastExpressionCompiler() //DryIoc optimization. This might cause problems if something is wrong with Factory specification. See the documentation.
                .WithDefaultIfAlreadyRegistered(IfAlreadyRegistered.Replace);
    }
}
