/*
 * Adds a host builder extension that configures a WpfContextBuilder and registers the resulting
 * WPF application context as a singleton.
 */
using System;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Altevex.WPF.WpfApplication.Hosting;

namespace Altevex.WPF.WpfApplication.Hosting.Extensions
{
    static class WpfHostingContextExtensions
    {
        public static IHostBuilder ConfigureWpfContext<T>(this IHostBuilder host,
            Action<WpfContextBuilder> configure = null)
            where T : System.Windows.Application, new()
        {
            var context = new WpfContextBuilder();
            // The configure callback runs right away on the builder, before any service is
            // registered or resolved.
            configure?.Invoke(context);
            host.ConfigureServices(x =>
            {
                // The factory's return type makes the registration an IWpfApplicationContext. It
                // is built once, on first resolution, with the container's own provider.
                x.AddSingleton(provider => context.Build<T>(provider));
            });

            return host;
        }
    }
}
