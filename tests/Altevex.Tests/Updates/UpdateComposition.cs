using System;
using System.Collections.Generic;
using System.IO;
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Altevex.AltevexApplication.Abstractions;
using Altevex.AltevexApplication.BackgroundUpdateCheck.Commands;
using Altevex.AltevexApplication.BackgroundUpdateCheck.Models;
using Altevex.AltevexApplication.BackgroundUpdateCheck.Schedule;
using Altevex.AltevexApplication.BackgroundUpdateCheck.UpdateCheck;
using Altevex.AltevexApplication.CoreEvents;
using Altevex.AltevexApplication.DeviceConfig.ButtonAssignment.Services;
using Altevex.AltevexApplication.DeviceMetadata;
using Altevex.AltevexApplication.DeviceMetadata.DeviceUpdates;
using Altevex.AltevexApplication.DeviceMetadata.ExternalDriverUpdate;
using Altevex.AltevexApplication.DeviceMetadata.ExternalDriverUpdate.Services;
using Altevex.AltevexApplication.DeviceMetadata.Models;
using Altevex.AltevexApplication.ExecuteProcess;
using Altevex.AltevexApplication.ExecuteProcess.Commands;
using Altevex.AltevexApplication.ExecuteProcess.Services;
using Altevex.AltevexApplication.FirmwareUpdate;
using Altevex.AltevexApplication.FirmwareUpdate.Commands;
using Altevex.AltevexApplication.FirmwareUpdate.Events;
using Altevex.AltevexApplication.FirmwareUpdate.Services;
using Altevex.AltevexApplication.QueryDevices;
using Altevex.AltevexApplication.Services;
using Altevex.AltevexApplication.SoftwareUpdate;
using Altevex.AltevexApplication.SoftwareUpdate.Services;
using Altevex.Infrastructure;
using Altevex.Infrastructure.Http;
using Altevex.Infrastructure.Win64;
using Altevex.SharedCore.Abstractions;
using Altevex.SharedCore.CommonServices;
using Altevex.SharedCore.CommonServices.ApplicationConfiguration;
using Altevex.SharedCore.Entities;
using Altevex.SharedCore.Messaging.Channels;

namespace Altevex.Tests.Updates
{
    /// <summary>
    /// The update, firmware, driver and contact-form services wired as the WPF composition root is
    /// to wire them (README, "Stand-in servers"), against the stand-in servers at the given address
    /// and the stand-in devices listed in the USB file.
    /// </summary>
    internal static class UpdateComposition
    {
        /// <summary>The stand-in USB list every update test shares: the stand-in keyboard is plugged in.</summary>
        public static readonly string UsbDevicesFile = Path.Combine(Path.GetTempPath(), "altevex-update-tests-usb.txt");

        public const string StandInKeyboardUsbId = @"USB\VID_1E7D&PID_3A56\1";

        static UpdateComposition()
        {
            WriteUsbDevices(StandInKeyboardUsbId);
            Environment.SetEnvironmentVariable("ALTEVEX_USB_DEVICES", UsbDevicesFile);
        }

        /// <summary>Replaces the USB list whole (a new file renamed over the old one).</summary>
        public static void WriteUsbDevices(params string[] deviceIds)
        {
            File.WriteAllLines(UsbDevicesFile + ".new", deviceIds);
            File.Move(UsbDevicesFile + ".new", UsbDevicesFile, true);
        }

        public static ServiceProvider Build(Uri serverAddress, Action<IServiceCollection> configure = null,
            Action<IHttpClientBuilder> configureCmsClient = null)
        {
            var services = new ServiceCollection();
            services.AddLogging();

            // MediatR 11: handlers are resolved from the container.
            services.AddSingleton<ServiceFactory>(provider => provider.GetService);
            services.AddSingleton<IMediator, Mediator>();

            // The remote clients (HttpClientOptions / ContactFormClientOptions in the WPF app).
            var cms = services.AddHttpClient<ICmsHttpClient, CmsHttpClient>(client =>
            {
                client.BaseAddress = serverAddress;
                client.Timeout = TimeSpan.FromSeconds(5);
            });
            configureCmsClient?.Invoke(cms);
            services.AddHttpClient<IContentDeliveryClient, ContentDeliveryClient>(client => client.Timeout = TimeSpan.FromSeconds(10));
            services.AddHttpClient<IContactFormSubmissionClient, FormSubmissionHttpClient>(client =>
            {
                client.BaseAddress = serverAddress;
                client.Timeout = TimeSpan.FromSeconds(5);
            });
            services.AddSingleton<IApplicationVersionProvider, ApplicationVersionProvider>();

            AddChannel<ScheduledUpdateCheckCommand>(services);
            AddChannel<FirmwareUpdateCheckBackgroundRequest>(services);
            AddChannel<ExecuteProcessBackgroundRequest>(services);
            AddChannel<CheckForDeviceUpdateCommand>(services);

            // Scheduled checks, software update, external driver, processes.
            services.AddSingleton(Options.Create(new UpdateSchedulerOptions()));
            services.AddSingleton<UpdateCheckSchedulerBackgroundService>();
            services.AddSingleton<UpdateNotifierBackgroundService>();
            services.AddSingleton<ExecuteProcessBackgroundService>();
            services.AddSingleton<IExecuteProcessHandler, ExecuteProcessHandler>();
            services.AddSingleton<IAltevexSoftwareUpdateRequestHandler, AltevexSoftwareUpdateRequestHandler>();
            services.AddSingleton<IExternalDriverRequestHandler, ExternalDriverRequestHandler>();

            // Firmware.
            services.AddSingleton<FirmwareRequestHandler>();
            services.AddSingleton<IFirmwareRequestHandler>(provider => provider.GetRequiredService<FirmwareRequestHandler>());
            services.AddSingleton<INotificationHandler<ConnectedDevicesDetectedNotification>>(provider => provider.GetRequiredService<FirmwareRequestHandler>());
            services.AddSingleton<IFirmwareVersionProvider, FirmwareVersionProvider>();
            services.AddSingleton<IFirmwareInstaller, FirmwareInstaller>();
            services.AddTransient<INotificationHandler<DeviceFirmwareUpdateLifecycleEvent>, UsbEventProcessingDeactivationHandler>();

            // Devices: USB list, metadata on disk, the platform library through DeviceHandler.
            var altevexData = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Altevex");
            services.AddSingleton(new Infrastructure.LocalData.LocalDataStorageOptions(Path.GetTempPath(), Path.Combine(altevexData, "Metadata"),
                Path.Combine(altevexData, "Binaries", "Lib", "Devices"), AppContext.BaseDirectory));
            services.AddSingleton<IDeviceResourceAccessor, LocalDeviceResourceAccessor>();
            services.AddSingleton<DeviceMetadataSource>();
            services.AddSingleton<IDeviceCatalogueStorage>(provider => provider.GetRequiredService<DeviceMetadataSource>());
            services.AddSingleton<IRequestHandler<DeviceMetadataResourcesRequest, IEnumerable<StaticDeviceInformation>>>(provider => provider.GetRequiredService<DeviceMetadataSource>());
            services.AddSingleton<IRequestHandler<DeviceMetadataResourceRequest, StaticDeviceInformation>>(provider => provider.GetRequiredService<DeviceMetadataSource>());
            services.AddSingleton(Options.Create(new DeveloperModeConfiguration()));
            services.AddSingleton<IAllowedUsbDevicesProvider, AllowedUsbDevicesProvider>();
            services.AddSingleton<IDeviceUsbReader, DeviceUsbReader>();
            services.AddSingleton<IVendorSupportedPidProvider, VendorSuportedPidProvider>();
            services.AddSingleton<IDeviceCallbackFactory, DeviceCallbackFactory>();
            services.AddSingleton<IDeviceHandler, DeviceHandler>();
            // Battery and audio devices are on none of these jobs' paths (the background process
            // and the headset libraries are not running here).
            services.AddSingleton<IDeviceStateCollections>(provider => new DeviceStateCollections(
                provider.GetRequiredService<IDeviceUsbReader>(), null, provider.GetRequiredService<IMediator>(),
                provider.GetRequiredService<IDeviceHandler>(), null, provider.GetRequiredService<IVendorSupportedPidProvider>(),
                provider.GetRequiredService<ILogger<DeviceStateCollections>>()));

            configure?.Invoke(services);
            return services.BuildServiceProvider();
        }

        /// <summary>
        /// Registers a recorder of the notification type as one more handler of it.
        /// </summary>
        public static IServiceCollection AddRecorder<T>(this IServiceCollection services) where T : INotification
        {
            services.AddSingleton<NotificationRecorder<T>>();
            return services.AddSingleton<INotificationHandler<T>>(provider => provider.GetRequiredService<NotificationRecorder<T>>());
        }

        /// <summary>
        /// One channel per message type, read and written through the same instance.
        /// </summary>
        private static void AddChannel<T>(IServiceCollection services)
        {
            services.AddSingleton<ICommandChannelWriter<T>, CommandChannel<T>>();
            services.AddSingleton(provider => (ICommandChannelReader<T>)provider.GetRequiredService<ICommandChannelWriter<T>>());
        }
    }
}
