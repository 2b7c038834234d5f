/*
 * Wires up the background process in its constructor, which registers every service with a DryIoc
 * registrator and resolves nothing. It builds data paths under the per-user LocalApplicationData
 * and machine-wide CommonApplicationData "Altevex" folders. It then binds interfaces to
 * implementations with explicit or default lifetimes, makes shared command channels, and registers
 * MediatR. Last, it registers every type in this application's assembly that implements a generic
 * interface from MediatR's namespace. Registrations with no Reuse argument take the container's
 * default reuse.
 */
using System;
using System.IO;
using System.Reflection;
using DryIoc;
using MediatR;
using Altevex.BackgroundProcess.Application.Configuration;
using Altevex.BackgroundProcess.AudioSettings;
using Altevex.BackgroundProcess.AudioSettings.Services;
using Altevex.BackgroundProcess.DeviceCallback;
using Altevex.BackgroundProcess.DeviceConfig;
using Altevex.BackgroundProcess.IPC;
using Altevex.BackgroundProcess.KeyAssignment.Macros;
using Altevex.BackgroundProcess.LightConfiguration.Abstractions;
using Altevex.BackgroundProcess.LightConfiguration.Services;
using Altevex.BackgroundProcess.LocalData;
using Altevex.BackgroundProcess.Metadata;
using Altevex.BackgroundProcess.MouseSettings; using Altevex.BackgroundProcess.Abstractions;
using Altevex.BackgroundProcess.DeviceProfiles.Abstractions;
using Altevex.BackgroundProcess.DeviceProfiles.Models;
using Altevex.BackgroundProcess.DeviceProfiles.Services;
using Altevex.BackgroundProcess.Services;
using Altevex.Infrastructure.Audio.Win64;
using Altevex.Infrastructure.Win64;
using Altevex.Infrastructure.Win64.WinServices;
using Altevex.SharedCore.Abstractions;
using Altevex.SharedCore.CommonServices;
using Altevex.SharedCore.CommonServices.ApplicationConfiguration;
using Altevex.SharedCore.Entities;
using Altevex.SharedCore.Messaging.Channels;
using Altevex.SharedCore.Utils;
using Altevex.BackgroundProcess.DeviceCallback.Events;
using Altevex.BackgroundProcess.KeyAssignment.Abstractions;
using Altevex.BackgroundProcess.KeyAssignment.Services;
using Altevex.SharedCore.IPC;
using Registrator = DryIoc.Registrator; 
using Altevex.SharedCore.IPC.Contracts;
using PortNegotiationAccessor = Altevex.BackgroundProcess.LocalData.PortNegotiationAccessor;

namespace Altevex.BackgroundProcess.Application.Configuration
{
	 public class ServiceCompositionRoot
    {
        private const string RawImplServiceKey = "Raw";

        public ServiceCompositionRoot(IRegistrator registrator)
        {
            // Per-user folder; the next paths are machine-wide, for example metadataDir becomes
            // CommonApplicationData\Altevex\Metadata and platformDllDir becomes
            // CommonApplicationData\Altevex\Binaries\Lib\Devices.
            var altevexAppDataDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Altevex");
            var altevexSystemDataDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Altevex");
            var metadataDir = Path.Combine(altevexSystemDataDir, "Metadata");
            var platformDllDir = Path.Combine(altevexSystemDataDir, "Binaries", "Lib", "Devices");
            var commonDataDir = Path.Combine(altevexSystemDataDir, "Data");

            // Made.Of with a lambda lets the container build the options through this expression,
            // which captures the local path strings computed above.
            registrator.Register<LocalDataStorageOptions>(Made.Of(() => new LocalDataStorageOptions(altevexAppDataDir, metadataDir, platformDllDir, commonDataDir)));

            // Transient gives a new configurator on every resolve, so no state carries over
            // between callers.
            registrator.Register<ILightingConfigurator, LightingConfigurator>(Reuse.Transient);
            registrator.Register<ILightingConfigurationChangeHandler, LightingConfigurationChangeHandler>(Reuse.Transient);
            registrator.Register<IHeadsetConfigurator, HeadsetConfigurator>();
            // Singleton: every consumer shares one connection handler and thus one set of device
            // communication states.
            registrator.Register<IDeviceConnectionHandler, DeviceConnectionHandler>(Reuse.Singleton);
            registrator.Register<IHardwareDeviceStateProvider, HardwareDeviceStateProvider>(Reuse.Transient);
            registrator.Register<IProfileSwitchService, ProfileSwitchService>();
            registrator.Register<IDeviceHandler, DeviceHandler>(Reuse.Singleton);
            registrator.Register<IDeviceCallbackFactory, DeviceCallbackFactory>(Reuse.Singleton);
            registrator.Register<IEffectHandler, EffectHandler>(Reuse.Singleton);
            registrator.Register<IIPcHandler<PortNegotiationContract>, PortNegotiationPipeServer>(Reuse.Singleton);
            registrator.Register<IPortNegotiationWriter, PortNegotiationAccessor>(Reuse.Singleton);
            // The mapping makes reader requests resolve to the same singleton registered for the
            // writer, so reads see the values that were written.
            registrator.RegisterMapping<IPortNegotiationReader, IPortNegotiationWriter>();
            registrator.Register<IAudioDeviceHandler, AudioDeviceHandler>();
            registrator.Register<IVendorSupportedPidProvider, VendorSuportedPidProvider>();
            registrator.Register<IPipeStreamReaderWriter, PipeStreamReaderWriter>();
            registrator.Register<IDeviceUsbReader, DeviceUsbReader>(Reuse.Singleton);
            registrator.Register<IDeviceResourceReader<BackgroundServiceMetadataDto>, BackgroundServiceResourceReader>();
            registrator.Register<IHeadsetInitializationParamProvider, HeadsetInitialzationParamProvider>();
            registrator.Register<IRegistryValueReader, RegistryReader>();
            registrator.Register<ILocalDeviceConfigurationCache, DeviceConfigurationCacheRepository>();

            // Key Assignment
            registrator.Register<IKeyAssignmentConfigurator, KeyAssignmentConfigurator>(Reuse.Transient);

            registrator.Register<IVolumeChangeNotifier, DummyVolumeChangeNotifier>();
            registrator.Register<IUserProfileRequestRepository, DeviceProfileRepository>();
            // The read-only interface maps onto the user profile repository registration instead
            // of having its own registration.
            registrator.RegisterMapping<IReadOnlyProfileRepository, IUserProfileRequestRepository>();
            registrator.Register<IUpdateProfileRepository, DeviceProfileRepository>();
            // Setup.Decorator makes resolving IUpdateProfileRepository return
            // HeadphonesConfigurationExportDecorator wrapping the DeviceProfileRepository
            // registered above; without that base registration the decorator would have nothing to
            // wrap.
            registrator.Register<IUpdateProfileRepository, HeadphonesConfigurationExportDecorator>(setup: Setup.Decorator);

            registrator.Register<IAllowedUsbDevicesProvider, AllowedUsbDevicesProvider>();
            registrator.Register<IMacroRepository, MacroRepository>();
            registrator.Register<IMouseDeviceConfigurationHandler, MouseDeviceConfigurationHandler>();
            registrator.Register<IHardwareAssignmentHandler, HardwareAssignmentHandler>();

            //region Mediatr and our handlers
            registrator.Register(typeof(ICommandChannelWriter<DeviceCallbackEvent>), typeof(CommandChannel<DeviceCallbackEvent>), Reuse.Singleton);
            // Each event type gets one singleton channel that serves as both writer and reader
            // through a mapping, so producers and consumers share one channel; registering the
            // reader separately would give consumers a different, empty channel.
            registrator.RegisterMapping(typeof(ICommandChannelReader<DeviceCallbackEvent>), typeof(ICommandChannelWriter<DeviceCallbackEvent>));
            registrator.Register(typeof(ICommandChannelWriter<DeviceStatusChangedEvent>), typeof(CommandChannel<DeviceStatusChangedEvent>), Reuse.Singleton);
            registrator.RegisterMapping(typeof(ICommandChannelReader<DeviceStatusChangedEvent>), typeof(ICommandChannelWriter<DeviceStatusChangedEvent>));
            registrator.Register(typeof(ICommandChannelWriter<DeviceProfileChange>), typeof(CommandChannel<DeviceProfileChange>), Reuse.Singleton);
            registrator.RegisterMapping(typeof(ICommandChannelReader<DeviceProfileChange>), typeof(ICommandChannelWriter<DeviceProfileChange>));
            // MediatR resolves its handlers through this ServiceFactory, which forwards each
            // requested type to the container.
            registrator.RegisterDelegate<ServiceFactory>(r => t => r.Resolve(t));
            // Registers the MediatR assembly's types under their interface service types, which
            // includes the IMediator implementation.
            registrator.RegisterMany(new[] { typeof(IMediator).GetAssembly() }, type => DryIoc.Registrator.Interfaces(type));
            // The condition is applied to candidate service types, so only handler interfaces
            // accepted by IsMediatorHandler get registered for this assembly's types.
            registrator.RegisterMany(
                new[] { typeof(BackgroundApplicationService).Assembly },
                type => IsMediatorHandler()(type));
            //endregion
        }

        /// <summary>
        /// Accepts a service type only if it is an interface and its generic definition lives in
        /// INotificationHandler&lt;&gt;'s namespace. For example,
        /// INotificationHandler&lt;DeviceCallbackEvent&gt; reduces to INotificationHandler&lt;&gt;,
        /// which is in MediatR's namespace, so it passes. Other generic handler interfaces from
        /// that namespace pass too, such as IRequestHandler&lt;,&gt;. A non-generic interface such
        /// as IDisposable yields a null definition and therefore a null namespace, so it is
        /// rejected.
        /// </summary>
        Func<Type, bool> IsMediatorHandler()
        {
            var isInMediatrNamespace = (Func<Type, bool>)(type =>
            {
                var implType = type.GetGenericDefinitionOrNull();
                var ns = implType?.Namespace;
                return ns != null && ns == typeof(INotificationHandler<>).Namespace;
            });

            return type => Registrator.Interfaces(type) && isInMediatrNamespace(type);
        }
    }
}
