/*
 * Turns a MediatR DeviceConnnectionChangedNotification into a UI event. The handler finds the
 * device Guid for the notification's Pid, loads the device's static metadata, and publishes either
 * DeviceDisconnectedUiEvent or DeviceConnectedUiEvent carrying that Guid. Any exception from the
 * lookups or from publishing is logged and swallowed, so the mediator call always completes
 * without error.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using Microsoft.Extensions.Logging;
using Altevex.AltevexApplication.Abstractions;
using Altevex.AltevexApplication.CoreEvents;
using Altevex.AltevexApplication.DeviceMetadata.Models;
using Altevex.AltevexApplication.Models;
using Altevex.SharedCore.Entities;
using DeviceState = Altevex.SharedCore.Entities.DeviceState;
using Altevex.WPF.WpfApplication.UiEvents;
using Prism.Events;

namespace Altevex.WPF.WpfApplication.CoreEvents
{
    public class DeviceConnnectionChangedNotificationHandler : INotificationHandler<DeviceConnnectionChangedNotification>
    {
        private readonly IDeviceStateCollection _deviceStateCollections;
        private readonly IEventAggregator _eventAggregator;
        private readonly ILogger<DeviceConnnectionChangedNotificationHandler> _logger;

        public DeviceConnnectionChangedNotificationHandler(IDeviceStateCollection deviceStateCollections, IEventAggregator eventAggregator, ILogger<DeviceConnnectionChangedNotificationHandler> logger)
        {
            _deviceStateCollections = deviceStateCollections;
            _eventAggregator = eventAggregator;
            _logger = logger;
        }

        public Task Handle(DeviceConnnectionChangedNotification notification, CancellationToken cancellationToken)
        {
            try
            {
                // If the Pid lookup or the metadata lookup throws, control jumps to the catch
                // block and no UI event is published.
                Guid deviceGuid = _deviceStateCollections.GetGuidFromDevicePid(notification.Pid);
                StaticDeviceInformation deviceState = _deviceStateCollections.GetDeviceMetadataByGuid(deviceGuid);

                // Only Disconnected and Connected map to UI events. Any other status falls through
                // and publishes nothing.
                if (notification.Status == DeviceState.ConnectionStatus.Disconnected)
                {
                    _eventAggregator.GetEvent<DeviceDisconnectedUiEvent>().Publish(deviceGuid);
                }
                else if (notification.Status == DeviceState.ConnectionStatus.Connected)
                {
                    _eventAggregator.GetEvent<DeviceConnectedUiEvent>().Publish(deviceGuid);
                }


                return Task.CompletedTask;
            }
            catch (Exception e)
            {
                // The error is logged rather than rethrown, so a failing device lookup does not
                // fault the mediator's publish call.
                _logger.LogError(e, "Error handling device state change notification");
                return Task.CompletedTask;
            }
        }

        private void PublishUiNotification(StaticDeviceInformation metadata)
        {
            _eventAggregator.GetEvent<ShowInfoFlagEvent>().Publish(
                new InfoFlagDetails(isError: true, "Device disconnected",
                    $"{metadata.DisplayName} has lost the connection"));
        }
    }
}
