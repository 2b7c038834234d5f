using System;
using System.Collections.Generic;
using System.IO;
using System.Reactive.Concurrency;
using System.Threading.Tasks;
using DryIoc;
using MediatR;
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.Extensibility;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Options;
using Altevex.AltevexApplication;
using Altevex.AltevexApplication.Abstractions;
using Altevex.AltevexApplication.BackgroundUpdateCheck.Models;
using Altevex.AltevexApplication.DeviceConfig;
using Altevex.AltevexApplication.DeviceConfig.ButtonAssignment.Abstractions;
using Altevex.AltevexApplication.DeviceConfig.ButtonAssignment.Collections;
using Altevex.AltevexApplication.DeviceConfig.ButtonAssignment.Services;
using Altevex.AltevexApplication.DeviceConfig.Headset;
using Altevex.AltevexApplication.DeviceConfig.Keyboard;
using Altevex.AltevexApplication.DeviceConfig.Lighting;
using Altevex.AltevexApplication.DeviceConfig.Mouse;
using Altevex.AltevexApplication.DeviceConfig.Profiles;
using Altevex.AltevexApplication.DeviceConfig.Profiles.Abstractions;
using Altevex.AltevexApplication.DeviceMetadata;
using Altevex.AltevexApplication.DeviceMetadata.DeviceUpdates;
using Altevex.AltevexApplication.DeviceMetadata.ExternalDriverUpdate;
using Altevex.AltevexApplication.DeviceMetadata.ExternalDriverUpdate.Services;
using Altevex.AltevexApplication.DeviceMetadata.Models.Serialization;
using Altevex.AltevexApplication.ExecuteProcess;
using Altevex.AltevexApplication.ExecuteProcess.Services;
using Altevex.AltevexApplication.FirmwareUpdate;
using Altevex.AltevexApplication.FirmwareUpdate.Services;
using Altevex.AltevexApplication.Messaging;
using Altevex.AltevexApplication.QueryDevices;
using Altevex.AltevexApplication.Services;
using Altevex.AltevexApplication.Services.BackgroundServiceHealth;
using Altevex.AltevexApplication.SoftwareUpdate;
using Altevex.AltevexApplication.SoftwareUpdate.Services;
using Altevex.Infrastructure;
using Altevex.Infrastructure.Audio.Win64;
using Altevex.Infrastructure.Http;
using Altevex.Infrastructure.IPC;
using Altevex.Infrastructure.IPC.HttpClients;
using Altevex.Infrastructure.IPC.Services;
using Altevex.Infrastructure.LocalData;
using Altevex.Infrastructure.LocalData.Storage;
using Altevex.Infrastructure.LocalData.Storage.EfCore;
using Altevex.Infrastructure.LocalData.Storage.Services;
using Altevex.Infrastructure.SignalRClients;
using Altevex.Infrastructure.Win64;
using Altevex.Infrastructure.Win64.WinServices;
using Altevex.SharedCore.Abstractions;
using Altevex.SharedCore.CommonServices;
using Altevex.SharedCore.CommonServices.ApplicationConfiguration;
using Altevex.SharedCore.Entities;
using Altevex.SharedCore.IPC.Contracts;
using Altevex.SharedCore.Utils;
using Altevex.WPF.Abstractions;
using Altevex.WPF.EventHandling.SoftwareUpdateEvents.Services;
using Altevex.WPF.EventHandling.SoftwareUpdateEvents.Services.Configuration;
using Altevex.WPF.RxBus;
using Altevex.WPF.Wpf3d;
using Altevex.WPF.Wpf3d.Led;
using Altevex.WPF.WpfApplication.Configuration;
using Altevex.WPF.WpfApplication.Mocks;
using Altevex.WPF.WpfApplication.Navigation;
using Prism.Events;
using DeviceInformation = Altevex.AltevexApplication.DeviceConfig.DeviceState.DeviceInformation;
using ISoftwareFunctionStorageProvider = Altevex.AltevexApplication.Abstractions.ISoftwareFunctionStorageProvider;
using KeyAssignmentConfigurator = Altevex.AltevexApplication.DeviceConfig.ButtonAssignment.Services.KeyAssignmentConfigurator;
using LocalDataStorageOptions = Altevex.Infrastructure.LocalData.LocalDataStorageOptions;
using SharedLocalDataStorageOptions = Altevex.SharedCore.Entities.LocalDataStorageOptions;
using TimeProvider = Altevex.SharedCore.CommonServices.TimeProvider;

namespace Altevex.WPF.WpfApplication.ApplicationConfiguration
{
    public partial class CompositionRoot
    {
        /// <summary>
        /// The services of the UI, the application layer (run in-process) and the clients of the
        /// background process. Per-user data lives under the local app-data folder; metadata,
        /// device libraries and the data shared with the background process (the port file) under
        /// the machine-wide common app-data folder, as the background process has them.
        /// </summary>
        private static void RegisterServices(IRegistrator registrator)
        {
            var altevexAppDataDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Altevex");
            var altevexSystemDataDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Altevex");
            var metadataDir = Path.Combine(altevexSystemDataDir, "Metadata");
            var platformDllDir = Path.Combine(altevexSystemDataDir, "Binaries", "Lib", "Devices");
            var commonDataDir = Path.Combine(altevexSystemDataDir, "Data");
            var executableDir = AppContext.BaseDirectory;

            registrator.Register<SharedLocalDataStorageOptions>(Made.Of(() => new SharedLocalDataStorageOptions(altevexAppDataDir, metadataDir, platformDllDir, commonDataDir)));
            registrator.Register<LocalDataStorageOptions>(Made.Of(() => new LocalDataStorageOptions(altevexAppDataDir, metadataDir, platformDllDir, executableDir)));
            // In developer mode the local resources next to the program are copied over the
            // installed ones.
            registrator.Register<LocalDevResourcesStorageOptions>(Made.Of(() => new LocalDevResourcesStorageOptions(executableDir)));

            // The local store of the UI (configuration cache, software functions) in the per-user
            // data folder, migrated when a context is first made.
            registrator.RegisterDelegate<LocalProfilesContext>(_ => new DbContextMigrator().RunMigrations(
                new LocalProfilesContext(new DbContextOptionsBuilder<LocalProfilesContext>()
                    .UseSqlite($"Data Source={Path.Combine(DirectoryPaths.DataPath(altevexAppDataDir), "localprofiles.db")}").Options)));
            registrator.Register<ILocalDeviceConfigurationCache, DeviceConfigurationCacheRepository>();
            registrator.Register<ISoftwareFunctionStorageProvider, SoftwareFunctionStorageProvider>();
            registrator.Register<ISoftwareFunctionsProvider, SoftwareFunctionStorageProvider>();

            // Devices: the USB list, the metadata on disk and the platform libraries.
            registrator.Register<IAllowedUsbDevicesProvider, AllowedUsbDevicesProvider>();
            registrator.Register<IDeviceUsbReader, DeviceUsbReader>(Reuse.Singleton);
            registrator.Register<IVendorSupportedPidProvider, VendorSuportedPidProvider>(Reuse.Singleton);
            registrator.Register<IDeviceCallbackFactory, DeviceCallbackFactory>(Reuse.Singleton);
            registrator.Register<IDeviceHandler, DeviceHandler>(Reuse.Singleton);
            registrator.Register<IAudioDeviceHandler, AudioDeviceHandler>(Reuse.Singleton);
            registrator.Register<IVolumeChangeNotifier, VolumeChangeNotifier>();
            registrator.Register<IHeadsetInitializationParamProvider, HeadsetInitialzationParamProvider>();
            registrator.Register<IUsbHidCodeLocalizer, UsbHidCodeLocalizer>();
            registrator.Register<IOperatingSystemHostLifetime, WindowsOSHostLifetimeService>();
            registrator.Register<ITimeProvider, TimeProvider>();
            registrator.Register<IDeviceResourceAccessor, LocalDeviceResourceAccessor>(Reuse.Singleton);
            registrator.RegisterMapping<IDeviceResourceReader<DeviceResourceDto>, IDeviceResourceAccessor>();
            registrator.Register<DeviceMetadataSource, DeviceMetadataSource>(Reuse.Singleton);
            registrator.RegisterMapping<IDeviceCatalogueStorage, DeviceMetadataSource>();
            registrator.Register<IDeviceInformationInterface, DeviceInformation>();
            registrator.Register<IDeviceApiClient, DeviceHttpClient>();
            // One collection of the connected devices for both interfaces.
            registrator.Register<IDeviceStateCollections, DeviceStateCollections>(Reuse.Singleton);
            registrator.RegisterMapping<IDeviceStateCollection, IDeviceStateCollections>();

            // The application layer. The facade keeps the profile it has read, so it is one
            // instance, which also answers the stored configuration of each kind.
            registrator.Register<ApplicationFacade, ApplicationFacade>(Reuse.Singleton);
            registrator.RegisterMapping<IAltevexApplication, ApplicationFacade>();
            registrator.RegisterMapping<IDeviceConfigurationProvider, ApplicationFacade>();
            // The application keeps no global profile of its own (profiles are per device, in the
            // background process), so the facade's profile starts from an empty configuration.
            registrator.RegisterDelegate<Func<Task<ConfigurationProfile>>>(_ => () => Task.FromResult(new ConfigurationProfile
            {
                DevicesLightSettings = new Dictionary<string, LightSettings>()
            }));
            registrator.Register<IKeyAssignmentCollection, KeyAssignmentCollection>(Reuse.Singleton);
            registrator.Register<IFunctionAssignmentConverter, FunctionAssignmentConverter>();
            registrator.Register<IKeyAssignmentConfigurator, KeyAssignmentConfigurator>();
            registrator.Register<IMouseConfigurator, MouseConfigurator>();
            registrator.Register<IKeyboardConfigurator, KeyboardConfigurator>();
            registrator.Register<IHeadsetConfigurator, HeadsetConfigurator>();
            registrator.Register<ILightingConfigurator, LightingConfigurator>(Reuse.Singleton);
            registrator.Register<IProfileRequestHandler, ProfileRequestHandler>();

            // Developer mode: the decorators add the fake devices of DeviceMockFactory when
            // DeveloperModeConfiguration.ShowFakeDevices is set (the application decorator reads
            // it) and hand every real device on to what they wrap.
            registrator.Register<IAltevexApplication, AltevexApplicationDecorator>(Reuse.Singleton, Setup.Decorator);
            registrator.Register<IHeadsetConfigurator, HeadsetConfiguratorDecorator>(setup: Setup.Decorator);
            registrator.Register<IKeyAssignmentConfigurator, KeyAssignmentConfiguratorDecorator>(setup: Setup.Decorator);
            registrator.Register<ILightingConfigurator, LightingConfiguratorDecorator>(Reuse.Singleton, Setup.Decorator);
            registrator.Register<IMouseConfigurator, MouseConfiguratorDecorator>(setup: Setup.Decorator);

            // The background process: its address (negotiated over a pipe, else read from the port
            // file), SignalR clients and pipe clients. Its HTTP clients are typed HTTP clients
            // (RegisterOptionsAndHttpClients).
            registrator.Register<IPipeStreamReaderWriter, PipeStreamReaderWriter>();
            registrator.Register(typeof(IIPcHandler<>), typeof(IpcClientBase<>), Reuse.Singleton);
#pragma warning disable CS0612 // The lighting configurator still takes the obsolete effect client.
            registrator.Register<IIPcHandler<LightEffectContract>, AimoIpcClient>(Reuse.Singleton);
#pragma warning restore CS0612
            registrator.Register<IIPcHandler<MetadataUpdateContract>, MetadataUpdateIpcClient>(Reuse.Singleton);
            registrator.Register<IPortNegotiationReader, PortNegotiationReader>();
            registrator.Register<ILocalServerAddressProvider, LocalServerAddressProvider>(Reuse.Singleton);
            registrator.Register<IDeviceStatusSignalRClient, DeviceStatusSignalRClient>(Reuse.Singleton);
            registrator.Register<IEncoderWheelSignalRClient, EncoderWheelSignalRClient>(Reuse.Singleton);

            // Updates, firmware, drivers and processes.
            registrator.Register<IApplicationVersionProvider, ApplicationVersionProvider>(Reuse.Singleton);
            registrator.Register<IAltevexSoftwareUpdateRequestHandler, AltevexSoftwareUpdateRequestHandler>(Reuse.Singleton);
            registrator.Register<IExternalDriverRequestHandler, ExternalDriverRequestHandler>(Reuse.Singleton);
            registrator.Register<IExecuteProcessHandler, ExecuteProcessHandler>(Reuse.Singleton);
            registrator.Register<IFirmwareRequestHandler, FirmwareRequestHandler>(Reuse.Singleton);
            registrator.Register<IFirmwareVersionProvider, FirmwareVersionProvider>(Reuse.Singleton);
            registrator.Register<IFirmwareInstaller, FirmwareInstaller>(Reuse.Singleton);
            RegisterChannels(registrator);

            // The UI: navigation, the shared 3D stage and its LEDs, the throttled DPI changes and
            // the update workflows. The event aggregator is one for the host and Prism, so the
            // MediatR bridges publish to the events the views subscribe to.
            registrator.Register<IEventAggregator, EventAggregator>(Reuse.Singleton);
            registrator.Register<INavigationCoordinator, NavigationCoordinator>(Reuse.Singleton);
            registrator.Register<IDevice3DViewController, Device3DViewController>(Reuse.Singleton);
            registrator.Register<IDevice3DLedColorizerController, Device3DLedColorizerController>(Reuse.Singleton);
            registrator.RegisterDelegate<IScheduler>(_ => Scheduler.Default, Reuse.Singleton);
            registrator.Register<IConfigurationChangeBus, ConfigurationChangeBus>(Reuse.Singleton);
            registrator.Register<WorkflowDependencyProvider, WorkflowDependencyProvider>(Reuse.Singleton);
            registrator.Register<IWorkflowFactoryProvider, WorkflowFactoryProvider>(Reuse.Singleton);

            // Application Insights without a key: exceptions are tracked, nothing is sent anywhere.
            registrator.RegisterDelegate<TelemetryClient>(_ => new TelemetryClient(new TelemetryConfiguration()), Reuse.Singleton);

            // MediatR resolves its handlers through this ServiceFactory delegate, which forwards
            // every type lookup to the container.
            registrator.RegisterDelegate<ServiceFactory>(r => t => r.Resolve(t));
            registrator.RegisterMany(new[] { typeof(IMediator).GetAssembly() }, type => Registrator.Interfaces(type));
            // The handlers and pre-processors of the UI, the application layer and the
            // infrastructure.
            registrator.RegisterMany(
                new[] { typeof(CompositionRoot).Assembly, typeof(ApplicationFacade).Assembly, typeof(LocalDeviceResourceAccessor).Assembly },
                type => IsMediatorHandler()(type));
        }

        /// <summary>
        /// The options, bound from the configuration (appsettings.json), and the typed HTTP clients:
        /// the remote update, content and contact-form servers the options point at, and the
        /// background process, whose address each client asks of ILocalServerAddressProvider.
        /// </summary>
        public static void RegisterOptionsAndHttpClients(HostBuilderContext context, IServiceCollection services)
        {
            var configuration = context.Configuration;
            services.Configure<HttpClientOptions>(configuration.GetSection(nameof(HttpClientOptions)));
            services.Configure<ContactFormClientOptions>(configuration.GetSection(nameof(ContactFormClientOptions)));
            services.Configure<UiNotificationServiceOptions>(configuration.GetSection(nameof(UiNotificationServiceOptions)));
            services.Configure<UpdateSchedulerOptions>(configuration.GetSection(nameof(UpdateSchedulerOptions)));
            services.Configure<BackgroundServiceHealthCheckOptions>(configuration.GetSection(nameof(BackgroundServiceHealthCheckOptions)));
            services.Configure<DeveloperModeConfiguration>(configuration.GetSection(nameof(DeveloperModeConfiguration)));

            services.AddHttpClient<ICmsHttpClient, CmsHttpClient>((provider, client) =>
            {
                var options = GetHttpClientOptions(provider);
                client.BaseAddress = new Uri(options.BaseAddress);
                client.Timeout = TimeSpan.FromMilliseconds(options.TimeoutMs);
                if (!string.IsNullOrEmpty(options.ClientApiKey))
                    client.DefaultRequestHeaders.Add("X-Api-Key", options.ClientApiKey);
            });
            services.AddHttpClient<IContentDeliveryClient, ContentDeliveryClient>((provider, client) =>
            {
                var options = GetHttpClientOptions(provider);
                if (options.ContentDeliveryHttpTimeoutMs > 0)
                    client.Timeout = TimeSpan.FromMilliseconds(options.ContentDeliveryHttpTimeoutMs);
            });
            services.AddHttpClient<IContactFormSubmissionClient, FormSubmissionHttpClient>((provider, client) =>
            {
                var options = provider.GetRequiredService<IOptions<ContactFormClientOptions>>().Value;
                client.BaseAddress = new Uri(options.BaseAddress);
                if (!string.IsNullOrEmpty(options.ClientAuthorization))
                    client.DefaultRequestHeaders.TryAddWithoutValidation("Authorization", options.ClientAuthorization);
            });

            services.AddHttpClient<IBaseLocalhostClient, BaseLocalhostClient>();
            services.AddHttpClient<IClientLifetimeHttpClient, ClientLifetimeHttpClient>();
            services.AddHttpClient<IDeviceProfileHttpClient, DeviceProfileHttpClient>();
            services.AddHttpClient<IKeyAssignmentConfigurationChangeClient, KeyAssignmentConfigurationHttpClient>();
            services.AddHttpClient<ILightConfigurationChangeClient, LightingConfigurationHttpClient>();
            services.AddHttpClient<IMacroStorageProvider, MacroStorageProvider>();
            services.AddHttpClient<IMouseDeviceConfigurationHttpClient, MouseDeviceConfigurationHttpClient>();
            services.AddHttpClient<IUsbDeviceHandlingActiveStateClient, UsbDeviceHandlingActiveStateClient>();
        }

        /// <summary>
        /// The bound options, or the fallback ones when they are not valid.
        /// </summary>
        private static HttpClientOptions GetHttpClientOptions(IServiceProvider provider)
        {
            var options = provider.GetRequiredService<IOptions<HttpClientOptions>>().Value;
            return options.IsValidConfiguration ? options : HttpClientOptions.FallbackOptions;
        }
    }
}
