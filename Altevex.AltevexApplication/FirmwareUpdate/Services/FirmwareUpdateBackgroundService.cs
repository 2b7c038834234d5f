/*
 * Hosted service that waits for a configured startup delay and then handles firmware update check
 * requests read from a command channel. For each requested PID it reads the installed version from
 * the device, asks the version provider for the latest available firmware, and builds a
 * CurrentDeviceFirmwareState. States for one request are gathered and published together as a
 * single DeviceFirmwareStateUpdateNotification, which LocalFirmwareCacheHandler stores. Devices
 * whose version cannot be read are left out without stopping the rest.
 */
using MediatR;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Altevex.AltevexApplication.Abstractions;
using Altevex.AltevexApplication.BackgroundUpdateCheck.Models;
using Altevex.AltevexApplication.FirmwareUpdate.Commands;
using Altevex.AltevexApplication.FirmwareUpdate.Events;
using Altevex.AltevexApplication.FirmwareUpdate.Models;
using Altevex.SharedCore.Messaging.Channels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Altevex.AltevexApplication.FirmwareUpdate.Services
{
    public class FirmwareUpdateBackgroundService : BackgroundService
    {

        private readonly ICommandChannelReader<FirmwareUpdateCheckBackgroundRequest> _channelReader;
        private readonly IFirmwareVersionProvider _versionProvider;
        private readonly IMediator _mediator;
        private readonly IOptions<UpdateSchedulerOptions> _options;
        private readonly ILogger<FirmwareUpdateBackgroundService> _logger;
        private readonly IDeviceStateCollections _deviceStateCollections;

        public FirmwareUpdateBackgroundService(
            ICommandChannelReader<FirmwareUpdateCheckBackgroundRequest> channel,
            IFirmwareVersionProvider versionProvider,
            IMediator mediator,
            IOptions<UpdateSchedulerOptions> options,
            ILogger<FirmwareUpdateBackgroundService> logger,
            IDeviceStateCollections deviceStateCollections
            )
        {
            _channelReader = channel;
            _versionProvider = versionProvider;
            _mediator = mediator;
            _options = options;
            _logger = logger;
            _deviceStateCollections = deviceStateCollections;
        }

        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            try
            {
                // The delay is in milliseconds and is given no cancellation token, so a stop
                // request during this wait only takes effect after it elapses.
                await Task.Delay(TimeSpan.FromMilliseconds(_options.Value.StartupDelayNormalFirmwareCheck)).ConfigureAwait(false);
                // Each channel item goes to HandleChannelItem until stoppingToken is cancelled.
                await _channelReader.ReadFromChannelAndHandle(HandleChannelItem, stoppingToken).ConfigureAwait(false);
            }
            catch (OperationCanceledException ex)
            {
                // Cancellation that surfaces as OperationCanceledException is logged as a warning
                // and ends the service instead of propagating.
                _logger.LogWarning(ex, "Channel read task cancelled.");
            }
        }

        private async Task HandleChannelItem(FirmwareUpdateCheckBackgroundRequest arg)
        {
            var devices = arg.DevicesForUpdateCheck;

            // A null or empty device list produces no lookups and no notification.
            if (devices == null || !devices.Any())
            {
                return;
            }

            var updatedState = new List<CurrentDeviceFirmwareState>(devices.Count());
            foreach (var devicePid in devices)
            {
                var localVersion = await ReadLocalVersion(devicePid).ConfigureAwait(false);
                // UnknownVersion is the failure value from ReadLocalVersion; such devices get no
                // latest-version lookup and no state entry.
                if (localVersion != CurrentDeviceFirmwareState.UnknownVersion)
                {
                    var devicemetadata = _deviceStateCollections.GetMetadataByDevicePid(devicePid);
                    // The latest version is requested for the metadata's AssociatedProductId,
                    // while the resulting state stays keyed by the requested devicePid.
                    var latestVersion = await _versionProvider.GetLatestAvailableFirmwareVersionForDevice(devicemetadata.DeviceIdentifier.AssociatedProductId, localVersion);
                    _logger.LogInformation($"Current version of {devicePid} is {localVersion} and latest available version is {latestVersion.UpdateVersion}");
                    var updatedDeviceState = new CurrentDeviceFirmwareState(devicePid, localVersion, latestVersion);

                    // States whose DeviceState is NoMetadata are dropped and never reach the
                    // cache.
                    if(updatedDeviceState.DeviceState != DeviceFirmwareState.NoMetadata)
                        updatedState.Add(updatedDeviceState);
                }
            }
            // One notification per request, sent only when at least one device produced a usable
            // state.
            if (updatedState.Any())
            {
                await _mediator.Publish(new DeviceFirmwareStateUpdateNotification(updatedState))
                    .ConfigureAwait(false);
            }
        }
        /// <summary>
        /// Turns any read failure into UnknownVersion so one bad device cannot abort the loop
        /// above. InvalidOperationException, which FirmwareVersionProvider throws for PIDs with no
        /// catalogue metadata, is logged as a warning; anything else is logged as an error.
        /// </summary>
        private async Task<int> ReadLocalVersion(string devicePid)
        {
            try
            {
                return await _versionProvider.ReadCurrentDeviceFirmwareVersion(devicePid).ConfigureAwait(false);
            }
            catch (InvalidOperationException ex)
            {
                _logger.LogWarning(ex, "Firmware update check attempted for unknown device '" + devicePid + "'.");
                return CurrentDeviceFirmwareState.UnknownVersion;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "An unknown error occured while reading the current firmware version on device '" + devicePid + "'.");
                return CurrentDeviceFirmwareState.UnknownVersion;
            }
        }
    }
}
