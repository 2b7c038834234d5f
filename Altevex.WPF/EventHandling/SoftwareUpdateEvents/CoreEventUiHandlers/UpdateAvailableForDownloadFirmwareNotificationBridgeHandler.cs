/*
 * Turns a firmware state update into user notifications written to a command channel. Handle keeps
 * only the entries flagged as having an update, looks up each entry's PID in the device catalogue,
 * and sorts the matches into a normal list or a bootloader list depending on which PID matched.
 * Bootloader matches are written first, one notification each. Normal matches are grouped by
 * product ID and produce one notification per group. Entries with no catalogue match produce
 * nothing.
 */
using MediatR;
using Altevex.AltevexApplication;
using Altevex.AltevexApplication.Abstractions;
using Altevex.AltevexApplication.FirmwareUpdate.Events;
using Altevex.AltevexApplication.FirmwareUpdate.Models;
using Altevex.WPF.EventHandling.SoftwareUpdateEvents.EventInfoModels;
using Prism.Events;
using Altevex.SharedCore.Messaging.Channels;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Altevex.WPF.EventHandling.SoftwareUpdateEvents.CoreEventUiHandlers
{
    public class UpdateAvailableForDownloadFirmwareNotificationBridgeHandler : INotificationHandler<DeviceFirmwareStateUpdateNotification>
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly IDeviceCatalogueStorage _deviceMetadata;
        private readonly ICommandChannelWriter<UserNotificationRequiredEvent> _channel;

        public UpdateAvailableForDownloadFirmwareNotificationBridgeHandler(IEventAggregator eventAggregator,
                                                                            IDeviceCatalogueStorage deviceMetadata,
                                                                            ICommandChannelWriter<UserNotificationRequiredEvent> channel)
        {
            _eventAggregator = eventAggregator;
            _deviceMetadata = deviceMetadata;
            _channel = channel;
        }

        public async Task Handle(DeviceFirmwareStateUpdateNotification notification, CancellationToken cancellationToken)
        {
            // Only entries with an available update go further; if none are flagged, both lists
            // stay empty and nothing is written to the channel.
            var updatedFirmwareVersions = notification.NewDeviceFirmwareStates
                                                      .Where(fw => fw.IsDeviceStateUpdateAvailable)
                                                      .ToList();

            if (!updatedFirmwareVersions.Any())
            {
                await Task.CompletedTask;
            }

            List<FirmwareUpdateAvailableInfo> normalInfos = new List<FirmwareUpdateAvailableInfo>();
            List<FirmwareUpdateAvailableInfo> bootloaderModeInfos = new List<FirmwareUpdateAvailableInfo>();

            foreach (CurrentDeviceFirmwareState updatedFirmwareVersion in updatedFirmwareVersions)
            {
                // The catalogue is fetched again for each entry, and a PID can match on either the
                // normal or the bootloader identifier; SingleOrDefault throws if more than one
                // catalogue entry matches.
                var deviceMetadata = (await _deviceMetadata.GetKnownDevicesMetadata()).SingleOrDefault(x =>
                    x.DeviceIdentifier.HasPid(updatedFirmwareVersion.Pid) ||
                    x.DeviceIdentifier.HasBootloaderPid(updatedFirmwareVersion.Pid));

                // An entry whose PID is not in the catalogue is dropped without a notification.
                if (deviceMetadata != null)
                {
                    var info = new FirmwareUpdateAvailableInfo(deviceMetadata.DisplayName.FullName,
                                                               updatedFirmwareVersion.LatestVersion.FirmwareUpdateLocation,
                                                               updatedFirmwareVersion.Pid, deviceMetadata);
                   
                    // info.DevicePid is the entry's PID, so a failed normal-PID check means the
                    // earlier lookup matched through the bootloader PID.
                    if(deviceMetadata.DeviceIdentifier.HasPid(info.DevicePid))
                    {
                        normalInfos.Add(info);
                    }
                    else
                    {
                        bootloaderModeInfos.Add(info);
                    }
                }
            }

            // Each bootloader-mode device gets its own notification, with no grouping, and these
            // are written before any normal ones.
            foreach(var bootloaderInfo in bootloaderModeInfos)
            {
                var effect = new UserNotificationRequiredEvent(bootloaderInfo);
                await _channel.WriteAsync(effect, cancellationToken);
            }
                
            // Grouping collapses several matched PIDs for one product into a single notification.
            var groupedByProductId = normalInfos.GroupBy(x => x.DeviceMetadata.DeviceIdentifier.ProductId);
            foreach (var group in groupedByProductId)
            {
                // Prefers the entry whose PID equals the product ID: for a group with PIDs A and P
                // under product ID P, the P entry is used; with only A, the fallback on the next
                // line uses A.
                var firstWithSensingMode = group.FirstOrDefault(x => x.DevicePid == x.DeviceMetadata.DeviceIdentifier.ProductId);
                var eventToPublish = new UserNotificationRequiredEvent(firstWithSensingMode ?? group.First());
                await _channel.WriteAsync(eventToPublish, cancellationToken);
            }

        }
    }
}
