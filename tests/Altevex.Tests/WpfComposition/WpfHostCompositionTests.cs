/*
 * Builds the WPF host through Program.CreateHostBuilder without starting it and checks what its
 * container supplies. The first test resolves the facade and the clients and configurators the UI
 * depends on, and checks that paired interfaces map to one shared instance. The second creates
 * each application-layer hosted service from the container, which fails if any constructor
 * dependency is not registered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Altevex.AltevexApplication;
using Altevex.AltevexApplication.Abstractions;
using Altevex.AltevexApplication.BackgroundUpdateCheck.Schedule;
using Altevex.AltevexApplication.BackgroundUpdateCheck.UpdateCheck;
using Altevex.AltevexApplication.DeviceConfig;
using Altevex.AltevexApplication.DeviceConfig.Headset;
using Altevex.AltevexApplication.DeviceConfig.Keyboard;
using Altevex.AltevexApplication.DeviceConfig.Lighting;
using Altevex.AltevexApplication.DeviceConfig.Mouse;
using Altevex.AltevexApplication.DeviceConfig.Profiles;
using Altevex.AltevexApplication.ExecuteProcess.Services;
using Altevex.AltevexApplication.FirmwareUpdate.Services;
using Altevex.AltevexApplication.Messaging;
using Altevex.AltevexApplication.Services.BackgroundServiceHealth;
using Altevex.WPF;
using MediatR;
using Xunit;

namespace Altevex.Tests.WpfComposition
{
    /// <summary>
    /// The host the WPF app's Main builds, built but not started (WPF cannot run here): what the
    /// application layer and the infrastructure offer the UI is resolved from its container.
    /// </summary>
    public class WpfHostCompositionTests
    {
        [Fact]
        public void The_application_layer_and_its_clients_resolve_from_the_host_the_start_builds()
        {
            // An empty argument list uses the default configuration, and Build creates the
            // container without running any hosted service.
            using var host = Program.CreateHostBuilder(Array.Empty<string>()).Build();
            var services = host.Services;

            var facade = services.GetRequiredService<ApplicationFacade>();
            // Same instance, not merely an equal one: the facade itself must be what answers for
            // IDeviceConfigurationProvider.
            Assert.Same(facade, services.GetRequiredService<IDeviceConfigurationProvider>());
            // Both collection interfaces must resolve to one shared object, so state read through
            // either one stays the same.
            Assert.Same(services.GetRequiredService<IDeviceStateCollections>(), services.GetRequiredService<IDeviceStateCollection>());
            // IsType checks the exact class, so a subclass or wrapper registered in its place
            // would fail.
            Assert.IsType<ProfileRequestHandler>(services.GetRequiredService<IProfileRequestHandler>());

            var resolved = new object[]
            {
                services.GetRequiredService<IAltevexApplication>(),
                services.GetRequiredService<IMouseConfigurator>(),
                services.GetRequiredService<IKeyboardConfigurator>(),
                services.GetRequiredService<IHeadsetConfigurator>(),
                services.GetRequiredService<ILightingConfigurator>(),
                services.GetRequiredService<IKeyAssignmentConfigurator>(),
                services.GetRequiredService<IMacroStorageProvider>(),
                services.GetRequiredService<IContactFormSubmissionClient>(),
                services.GetRequiredService<ICmsHttpClient>(),
                services.GetRequiredService<IApplicationVersionProvider>(),
                services.GetRequiredService<IMediator>()
            };
            Assert.DoesNotContain(null, resolved);
        }

        [Fact]
        public void Each_hosted_service_of_the_application_layer_is_made_from_the_host_the_start_builds()
        {
            using var host = Program.CreateHostBuilder(Array.Empty<string>()).Build();

            var hostedServiceTypes = new List<Type>
            {
                typeof(SignalRClientBackgroundService), typeof(BackgroundProcessHealthcheckService),
                typeof(ExecuteProcessBackgroundService), typeof(FirmwareUpdateBackgroundService),
                typeof(UpdateNotifierBackgroundService), typeof(UpdateCheckSchedulerBackgroundService)
            };

            // ActivatorUtilities builds each type from the container whether or not the type
            // itself is registered, so a missing constructor dependency throws here and fails the
            // test.
            var hostedServices = hostedServiceTypes
                .Select(type => ActivatorUtilities.CreateInstance(host.Services, type))
                .ToList();

            // Confirms that each listed type can be given to the host as an IHostedService.
            Assert.All(hostedServices, service => Assert.IsAssignableFrom<IHostedService>(service));
        }
    }
}
