using System;
using DryIoc;
using DryIoc.Microsoft.DependencyInjection;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Altevex.AltevexApplication.BackgroundUpdateCheck.Schedule;
using Altevex.AltevexApplication.BackgroundUpdateCheck.UpdateCheck;
using Altevex.AltevexApplication.ExecuteProcess.Services;
using Altevex.AltevexApplication.FirmwareUpdate.Services;
using Altevex.AltevexApplication.Messaging;
using Altevex.AltevexApplication.Services.BackgroundServiceHealth;
using Altevex.WPF.EventHandling.SoftwareUpdateEvents.Services;
using Altevex.WPF.WpfApplication.ApplicationConfiguration;
using Altevex.WPF.WpfApplication.ApplicationConfiguration.Extensions;
using Altevex.WPF.WpfApplication.Hosting;
using Altevex.WPF.WpfApplication.Hosting.Extensions;

namespace Altevex.WPF
{
    public class Program
    {
        /// <summary>
        /// Runs the host with the WPF application (App, on the UI thread of WpfApplicationHost,
        /// handed the host's provider before it starts) until the application closes (its lifetime
        /// is the host's) or the host is stopped.
        /// </summary>
        public static void Main(string[] args)
        {
            CreateHostBuilder(args)
                .ConfigureWpfContext<App>(context => context
                    .PropagateLifetimeToHost()
                    .UseCommonServiceProvider())
                .Build()
                .Run();
        }

        /// <summary>
        /// The host of the WPF app: a DryIoc container with the rules Prism needs, filled by
        /// CompositionRoot, which Prism's App then wraps as its own container; the settings of
        /// appsettings.json next to the program; and the hosted services, which start in this order
        /// (the SignalR clients last, as they wait until the background process answers). Main
        /// adds the WPF application context; naming App here would load WPF with this method, so
        /// the host could not be built where WPF cannot run.
        /// </summary>
        public static IHostBuilder CreateHostBuilder(string[] args) =>
            Host.CreateDefaultBuilder(args)
                .UseContentRoot(AppContext.BaseDirectory)
                .UseServiceProviderFactory(new DryIocServiceProviderFactory(DryIocRules.PrismCompatibleContainerRules))
                .ConfigureContainer<IContainer>(container => new CompositionRoot(container))
                .ConfigureServices((context, services) =>
                {
                    CompositionRoot.RegisterOptionsAndHttpClients(context, services);

                    services.AddHostedService<WpfApplicationHost>();
                    services.AddHostedService<UiEventDispatcherBackgroundService>();
                    services.AddHostedService<ExecuteProcessBackgroundService>();
                    services.AddHostedService<FirmwareUpdateBackgroundService>();
                    services.AddHostedService<UpdateNotifierBackgroundService>();
                    services.AddHostedService<UpdateCheckSchedulerBackgroundService>();
                    services.AddHostedService<BackgroundProcessHealthcheckService>();
                    services.AddHostedService<SignalRClientBackgroundService>();
                });
    }
}
