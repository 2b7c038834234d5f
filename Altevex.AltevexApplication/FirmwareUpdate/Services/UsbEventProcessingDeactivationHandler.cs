/*
 * Maps firmware update lifecycle events onto USB event handling in the device state collection:
 * UpdateStarting disables it for the event's PID and UpdateFinished re-enables it.
 * FirmwareInstaller publishes these per distinct PID around a whole batch, so handling stays off
 * for every device in the batch until the batch ends, not just while each device is being updated.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using Microsoft.Extensions.Logging;
using Altevex.AltevexApplication.Abstractions;
using Altevex.AltevexApplication.FirmwareUpdate.Events;

namespace Altevex.AltevexApplication.FirmwareUpdate.Services
{
    public class UsbEventProcessingDeactivationHandler : INotificationHandler<DeviceFirmwareUpdateLifecycleEvent>
    {
        private readonly IDeviceStateCollections _deviceStateCollection;
        private readonly ILogger<UsbEventProcessingDeactivationHandler> _logger;

        public UsbEventProcessingDeactivationHandler(IDeviceStateCollections deviceStateCollection, ILogger<UsbEventProcessingDeactivationHandler> logger)
        {
            _deviceStateCollection = deviceStateCollection;
            _logger = logger;
        }
        
        public Task Handle(DeviceFirmwareUpdateLifecycleEvent notification, CancellationToken cancellationToken)
        {
            switch (notification.LifecycleStage)
            {
                case FirmwareUpdateLifecycleStage.UpdateStarting:
                    _logger.LogInformation("Adding device " + notification.PrimaryPid + " to USB event exclusion list");
                    // Keyed by PrimaryPid, the same string PID the installer published.
                    _deviceStateCollection.DisableUsbEventHandling(notification.PrimaryPid);
                    break;
                case FirmwareUpdateLifecycleStage.UpdateFinished:
                    _logger.LogInformation("Removing device " + notification.PrimaryPid + " from USB event exclusion list");
                    // Only UpdateFinished restores handling; the installer publishes it even when a
                    // batch ends in an exception.
                    _deviceStateCollection.ReenableUsbEventHandling(notification.PrimaryPid);
                    break;
                default:
                    // Any other stage throws from Handle rather than being ignored, so the
                    // exception reaches whoever published the event.
                    throw new NotSupportedException($"Unknown argument {notification.LifecycleStage} for firmware update lifecycle stage.");
            }

            return Task.CompletedTask;
        }
    }
}
