/*
 * Gathers the services that update workflows need into one object, so the factory provider can
 * pass each workflow the subset it uses. The event aggregator and navigation coordinator are held
 * as Lazy values and only resolved the first time their properties are read; the other services
 * are stored as given.
 */
using Altevex.AltevexApplication.Abstractions;
using Altevex.AltevexApplication.DeviceMetadata.ExternalDriverUpdate;
using Altevex.AltevexApplication.FirmwareUpdate;
using Altevex.AltevexApplication.SoftwareUpdate;
using Altevex.AltevexApplication.SoftwareUpdate.WorkflowAbstractions;
using Altevex.SharedCore.Abstractions;
using Altevex.WPF.Abstractions;
using System;
using Microsoft.Extensions.Logging;
using Prism.Events;

namespace Altevex.WPF.EventHandling.SoftwareUpdateEvents.Services
{
    public sealed class WorkflowDependencyProvider
    {
        /// <summary>
        /// Lazy, so the aggregator is only created or resolved when a workflow first reads
        /// EventAggregator.
        /// </summary>
        private readonly Lazy<IEventAggregator> _eventAggregator;
        private readonly Lazy<INavigationCoordinator> _navigationCoordinator;
        /// <summary>
        /// A public field rather than a get-only property, so it can be reassigned after
        /// construction.
        /// </summary>
        public IVendorSupportedPidProvider VendorSupportedPidProvider;

        public WorkflowDependencyProvider(
            Lazy<INavigationCoordinator> navigationCoordinator,
            Lazy<IEventAggregator> eventAggregator,
            IExternalDriverRequestHandler externalDriverRequestHandler,
            IAltevexSoftwareUpdateRequestHandler softwareUpdateRequestHandler,
            IOperatingSystemHostLifetime hostLifetime,
            IFirmwareRequestHandler firmwareRequestHandler,
            IVendorSupportedPidProvider vendorSupportedPidProvider,
            IDeviceStateCollection deviceStateCollections,
            IFirmwareInstaller firmwareInstaller,
            ILogger<AwaitableWorkflow> logger)
        {
            _navigationCoordinator = navigationCoordinator;
            _eventAggregator = eventAggregator;

            ExternalDriverRequestHandler = externalDriverRequestHandler;
            SoftwareUpdateRequestHandler = softwareUpdateRequestHandler;
            OsHostLifetime = hostLifetime;
            FirmwareRequestHandler = firmwareRequestHandler;
            VendorSupportedPidProvider = vendorSupportedPidProvider;
            DeviceStateCollections = deviceStateCollections;
            FirmwareInstaller = firmwareInstaller;
            Logger = logger;
        }

        /// <summary>
        /// Each read returns _eventAggregator.Value, which is created on the first read and then
        /// reused for every later read.
        /// </summary>
        public IEventAggregator EventAggregator => _eventAggregator.Value;

        public INavigationCoordinator NavigationCoordinator => _navigationCoordinator.Value;

        public IExternalDriverRequestHandler ExternalDriverRequestHandler { get; }

        public IAltevexSoftwareUpdateRequestHandler SoftwareUpdateRequestHandler { get; }

        public IFirmwareRequestHandler FirmwareRequestHandler { get; }
        public IDeviceStateCollection DeviceStateCollections { get; }

        public IFirmwareInstaller FirmwareInstaller { get; }
        public ILogger<AwaitableWorkflow> Logger { get; }

        public IOperatingSystemHostLifetime OsHostLifetime { get; }
    }
}
