/*
 * Forwards three kinds of device status callbacks from MediatR to Prism UI events. A volume change
 * is relayed as is. An encoder wheel or DPI level change is first mapped from the device Pid to
 * its Guid, so UI subscribers key on the Guid. When that lookup throws ArgumentException, the
 * handler shows a five-second error info flag instead; any other exception propagates. Each
 * handler returns a completed task.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using Altevex.AltevexApplication.Abstractions;
using Altevex.AltevexApplication.Messaging.Models.SettingChanges;
using Altevex.AltevexApplication.Models;
using Altevex.SharedCore.Abstractions;
using Altevex.WPF.WpfApplication.UiEvents;
using Altevex.WPF.WpfApplication.UiEvents.SettingChangedEvents;
using Prism.Events;

namespace Altevex.WPF.WpfApplication.CoreEvents.SettingChangedEvents
{
    public class DeviceStatusCallbackUiBridgeHandler : INotificationHandler<VolumeChangedNotification>,
                                                       INotificationHandler<EncoderWheelChangeNotification>,
                                                       INotificationHandler<DpiLevelChangedNotification>

    {
        private readonly IDeviceStateCollection _deviceStateCollections;
        private readonly IEventAggregator _eventAggregator;

        public DeviceStatusCallbackUiBridgeHandler(IDeviceStateCollection deviceStateCollections, IEventAggregator eventAggregator)
        {
            _deviceStateCollections = deviceStateCollections;
            _eventAggregator = eventAggregator;
        }

        /// <summary>
        /// Volume changes need no device lookup, so this path cannot fail on an unknown Pid.
        /// </summary>
        public Task Handle(VolumeChangedNotification notification, CancellationToken cancellationToken)
        {
            // The three values go out as one tuple; subscribers must use the same tuple shape of
            // volume, mute, source.
            _eventAggregator.GetEvent<VolumeChangedUiEvent>()
                .Publish((notification.Volume, notification.Mute, notification.Source));

            return Task.CompletedTask;
        }

        public Task Handle(EncoderWheelChangeNotification notification, CancellationToken cancellationToken)
        {
            // Only ArgumentException from the Pid lookup is caught. Other exceptions, including
            // any thrown by subscribers, reach the mediator.
            try
            {
                var deviceGuid = _deviceStateCollections.GetGuidFromDevicePid(notification.Pid);
                _eventAggregator.GetEvent<EncoderWheelChangeUiEvent>()
                    .Publish((deviceGuid, notification.Type, notification.Value));
            }
            catch (ArgumentException)
            {
                // The flag is an error flag (true) and hides after five seconds; no wheel event is
                // published for that change.
                _eventAggregator.GetEvent<ShowInfoFlagEvent>().Publish(
                    new InfoFlagDetails(true, "Device Unkown", "The current device is unknown at this state. Please contact support", TimeSpan.FromSeconds(5)));
            }

            return Task.CompletedTask;
        }

        public Task Handle(DpiLevelChangedNotification notification, CancellationToken cancellationToken)
        {
            try
            {
                // Same lookup-or-flag pattern as the encoder wheel, here carrying the DPI level.
                var deviceGuid = _deviceStateCollections.GetGuidFromDevicePid(notification.Pid);
                _eventAggregator.GetEvent<DpiLevelChangedUiEvent>()
                    .Publish(new DpiLevelChangedUiEventParameters(deviceGuid, notification.Level));
            }
            catch (ArgumentException)
            {
                _eventAggregator.GetEvent<ShowInfoFlagEvent>().Publish(
                    new InfoFlagDetails(true, "Device Unkown", "The current device is unknown at this state. Please contact support", TimeSpan.FromSeconds(5)));
            }

            return Task.CompletedTask;
        }
    }
}
