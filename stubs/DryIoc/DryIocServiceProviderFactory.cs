// Stand-in for the DryIoc.Microsoft.DependencyInjection package (not served here): the host factory Altevex's starts use, handing on to Microsoft.Extensions.DependencyInjection.
using System;
using Microsoft.Extensions.DependencyInjection;

namespace DryIoc.Microsoft.DependencyInjection
{
    /// <summary>
    /// Lets a host fill a <see cref="IContainer"/>:
    /// <c>UseServiceProviderFactory(new DryIocServiceProviderFactory()).ConfigureContainer&lt;IContainer&gt;(c => ...)</c>.
    /// The container registers straight into the host's <see cref="IServiceCollection"/>, after
    /// the host's own registrations, so both sets end up in one provider where a later
    /// registration of a service wins and IEnumerable gets all. The provider also resolves
    /// <see cref="IContainer"/>.
    /// </summary>
    public class DryIocServiceProviderFactory : IServiceProviderFactory<IContainer>
    {
        private readonly Rules _rules;

        /// <summary>Containers made by this factory get <paramref name="rules"/> (default: <see cref="Rules.Default"/>).</summary>
        public DryIocServiceProviderFactory(Rules rules = null)
        {
            _rules = rules;
        }

        public IContainer CreateBuilder(IServiceCollection services) => new Container(_rules, services);

        public IServiceProvider CreateServiceProvider(IContainer containerBuilder)
        {
            if (containerBuilder is not Container container)
                throw new ArgumentException($"Expected the container made by {nameof(CreateBuilder)}.", nameof(containerBuilder));
            return container.BuildServiceProvider();
        }
    }
}
