/*
 * Turns a user notification event into a delegate that builds the matching update workflow,
 * choosing the workflow type from the event's runtime type. No workflow is built until the
 * delegate is invoked, and the dependency provider is resolved lazily on that first build.
 * Firmware notifications are deduplicated per device: a dictionary kept for the life of this
 * instance records when each key last produced a real workflow, and a repeat within 30 minutes
 * yields an EmptyWorkflow instead.
 */
using Microsoft.Extensions.Logging;
using Altevex.AltevexApplication.SoftwareUpdate.WorkflowAbstractions;
using Altevex.SharedCore.Abstractions;
using Altevex.WPF.Abstractions;
using Altevex.WPF.EventHandling.SoftwareUpdateEvents.EventInfoModels;
using Altevex.WPF.EventHandling.SoftwareUpdateEvents.UpdateWorkflows;
using System;
using System.Collections.Generic;

namespace Altevex.WPF.EventHandling.SoftwareUpdateEvents.Services
{
    /// <summary>
    /// Provides the ability to create workflows based on the user notification needed.
    /// </summary>
    public class WorkflowFactoryProvider : IWorkflowFactoryProvider
    {
        /// <summary>
        /// Deduplication window in minutes; it is passed to TimeSpan.FromMinutes.
        /// </summary>
        private const double DeduplicationTtl = 30;
        private readonly Lazy<WorkflowDependencyProvider> _lazyDependencyProvider;
        private readonly ITimeProvider _timeProvider;
        private ILogger<WorkflowFactoryProvider> _logger;
        private WorkflowDependencyProvider _dependencyProvider => _lazyDependencyProvider.Value;
        /// <summary>
        /// Maps each deduplication key to the time its last firmware workflow was created; entries
        /// are overwritten and never removed.
        /// </summary>
        private readonly Dictionary<string, DateTimeOffset> _dispatchedFirmwareUpdateNotifications = new Dictionary<string, DateTimeOffset>();

        public WorkflowFactoryProvider(
            Lazy<WorkflowDependencyProvider> lazyDependencyProvider,
            ITimeProvider timeProvider,
            ILogger<WorkflowFactoryProvider> logger)
        {
            _lazyDependencyProvider = lazyDependencyProvider;
            _timeProvider = timeProvider;
            _logger = logger;
        }

        public Func<IAwaitableWorkflow> CreateWorkflowFactory(IUpdateNotificationUserEvent userNotificationEvent)
        {
            // Any other event type still gets a delegate, but that delegate throws
            // NotSupportedException when invoked rather than here.
            switch (userNotificationEvent)
            {
                case ExternalDriverUpdateAvailableInfo ed: return () => CreateExternalDriverUpdateWorkflow(ed);
                case AltevexSoftwareUpdateAvailableInfo nsw: return () => CreateSoftwareUpdateWorkflow(nsw);
                case FirmwareUpdateAvailableInfo fw: return () => CreateFirmwareUpdateWorkflow(fw);
                default:
                    return () => throw new NotSupportedException("Handling for unknown cases should be added");
            }
        }

        private IAwaitableWorkflow CreateExternalDriverUpdateWorkflow(ExternalDriverUpdateAvailableInfo externalDriverInfo)
        {
            return new UpdateAvailableForDownloadRequiredWavesDriverWorkflow(
                _dependencyProvider.NavigationCoordinator,
                _dependencyProvider.ExternalDriverRequestHandler,
                _dependencyProvider.OsHostLifetime,
                _dependencyProvider.EventAggregator,
                externalDriverInfo);
        }

        private IAwaitableWorkflow CreateSoftwareUpdateWorkflow(AltevexSoftwareUpdateAvailableInfo updateInfo)
        {
            return new UpdateAvailableForDownloadAltevexSoftwareWorkflow(
                _dependencyProvider.NavigationCoordinator,
                _dependencyProvider.SoftwareUpdateRequestHandler,
                _dependencyProvider.EventAggregator,
                updateInfo);
        }

        private IAwaitableWorkflow CreateFirmwareUpdateWorkflow(FirmwareUpdateAvailableInfo availableFirmware)
        {
            // A device whose DevicePid equals either its bootloader product id or its associated
            // bootloader product id is keyed by DevicePid; any other device is keyed by its
            // ProductId. For example, if DevicePid matches BootloaderProductId the key is
            // DevicePid, and if it matches neither bootloader id the key is ProductId.
            var deduplicationKey = availableFirmware.DevicePid == availableFirmware.DeviceMetadata.DeviceIdentifier.BootloaderProductId || availableFirmware.DevicePid == availableFirmware.DeviceMetadata.DeviceIdentifier.AssociatedBootloaderProductId
                ? availableFirmware.DevicePid
                : availableFirmware.DeviceMetadata.DeviceIdentifier.ProductId;

            // Filter/skip if a notification was already created/dispatched for the device within the deduplication window.
            if (_dispatchedFirmwareUpdateNotifications.TryGetValue(deduplicationKey, out var lastDispatchedTime) && (_timeProvider.UtcNowDateTimeOffset - lastDispatchedTime) < TimeSpan.FromMinutes(DeduplicationTtl))
            {
                _logger.LogInformation($"Skipping notification for already handled event with topic = firmware, deduplication key {deduplicationKey} and pid {availableFirmware.DevicePid}");
                return new EmptyWorkflow();
            }

            _logger.LogInformation($"Creating a firmware update workflow for deduplication key {deduplicationKey} and PID {availableFirmware.DevicePid}");
            var workflow = new UpdateAvailableForDownloadFirmwareWorkflow(
                _dependencyProvider.NavigationCoordinator,
                _dependencyProvider.FirmwareRequestHandler,
                _dependencyProvider.EventAggregator,
                availableFirmware,
                _dependencyProvider.VendorSupportedPidProvider,
                _dependencyProvider.DeviceStateCollections,
                _dependencyProvider.FirmwareInstaller,
                _dependencyProvider.Logger);
            // Recorded only when a real workflow is created, so skipped events do not extend the
            // window.
            _dispatchedFirmwareUpdateNotifications[deduplicationKey] = _timeProvider.UtcNowDateTimeOffset;
            return workflow;
        }
    }
}
