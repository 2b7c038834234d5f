/*
 * Reads scheduled update-check commands from a channel while the host runs and turns each into a
 * software check or a firmware check. The software check compares the local application version
 * with the latest one the HTTP client reports. It publishes a MediatR notification only when the
 * remote version is newer and its location is an absolute http or https URI. The firmware check
 * matches vendor-supported PIDs against a fixed list of known device identifiers and groups the
 * matches by product. It looks up the latest firmware once per group and publishes all results in
 * one notification.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Altevex.AltevexApplication.Abstractions;
using Altevex.AltevexApplication.BackgroundUpdateCheck.Commands;
using Altevex.AltevexApplication.FirmwareUpdate;
using Altevex.AltevexApplication.FirmwareUpdate.Events;
using Altevex.AltevexApplication.FirmwareUpdate.Models;
using Altevex.SharedCore.Messaging.Channels;
using Altevex.AltevexApplication.SoftwareUpdate.Events;
using Altevex.SharedCore.Abstractions;

namespace Altevex.AltevexApplication.BackgroundUpdateCheck.UpdateCheck;

public class UpdateNotifierBackgroundService : BackgroundService
{
    private readonly ICommandChannelReader<ScheduledUpdateCheckCommand> _channelReader;
    private readonly ICmsHttpClient _httpClient;
    private readonly IApplicationVersionProvider _versionProvider;
    private readonly IMediator _mediator;
    private readonly ILogger<UpdateNotifierBackgroundService> _logger;
    private readonly IVendorSupportedPidProvider _pidProvider;
    private readonly IFirmwareVersionProvider _firmwareProvider;

    public UpdateNotifierBackgroundService(ICommandChannelReader<ScheduledUpdateCheckCommand> channelReader,
        ICmsHttpClient httpClient, IApplicationVersionProvider versionProvider,
        IVendorSupportedPidProvider pidProvider, IFirmwareVersionProvider firmwareProvider,
        IMediator mediator, ILogger<UpdateNotifierBackgroundService> logger)
    {
        _channelReader = channelReader;
        _httpClient = httpClient;
        _versionProvider = versionProvider;
        _pidProvider = pidProvider;
        _firmwareProvider = firmwareProvider;
        _mediator = mediator;
        _logger = logger;
    }

    /// <summary>
    /// Passes Handle to the channel reader as the callback for each command, together with the
    /// host's stopping token.
    /// </summary>
    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        await _channelReader.ReadFromChannelAndHandle(Handle, stoppingToken);
    }

    /// <summary>
    /// A check type that matches neither case falls through the switch and does nothing.
    /// </summary>
    private async Task Handle(ScheduledUpdateCheckCommand command)
    {
        switch (command.ScheduledUpdate)
        {
            case ScheduledUpdateCheckType.AltevexSoftwareUpdate:
                await CheckForAltevexSoftwareUpdate();
                break;
            case ScheduledUpdateCheckType.DeviceFirmwareUpdate:
                await CheckForPendingFirmwareUpdates();
                break;
        }
    }

    /// <summary>
    /// Returns without publishing at each gate: no update reported, remote version not newer, a
    /// malformed location, or a scheme other than http or https.
    /// </summary>
    private async Task CheckForAltevexSoftwareUpdate()
    {
        var localVersion = _versionProvider.GetApplicationVersion();
        var latestVersion = await _httpClient.GetAltevexSoftwareUpdate(localVersion);

        if (latestVersion == DeviceMetadata.Models.Serialization.AvailableSoftwareUpdateDto.NoUpdateAvailable)
            return;

        // System.Version compares numerically: local 1.10.0 against remote 1.9.2 compares 10 > 9
        // and returns, where a string compare would treat 1.9.2 as newer. Equal versions also
        // return. A string that does not parse as a Version throws here.
        if (new Version(localVersion) >= new Version(latestVersion.Version))
            return;

        // A relative or malformed location is logged and dropped, so the Uri constructor below
        // never receives it.
        if (!Uri.IsWellFormedUriString(latestVersion.Location, UriKind.Absolute))
        {
            _logger.LogError($"Software update location was not a valid URI: '{latestVersion.Location}'");
            return;
        }

        var updateLocationUri = new Uri(latestVersion.Location, UriKind.Absolute);
        // Uri.Scheme is lower-cased, so an upper-case HTTPS location still passes, while a file:
        // or ftp: location is logged and nothing is sent.
        if (updateLocationUri.Scheme != "https" && updateLocationUri.Scheme != "http")
        {
            _logger.LogError($"Software update location has unexpected scheme: '{updateLocationUri.Scheme}' in '{latestVersion.Location}'");
            return;
        }

        await _mediator.Publish(new AltevexSoftwareUpdateAvailableNotification(latestVersion.Version, updateLocationUri,
            true));
    }

    /// <summary>
    /// Publishes nothing when no device matches. If devices match but every lookup returns Unknown,
    /// a notification with an empty list is still published.
    /// </summary>
    private async Task CheckForPendingFirmwareUpdates()
    {
        _logger.LogInformation($"Checking for pending firmware updates");

        var vendorSupportedPids = await _pidProvider.GetSupportedPids();
        var knownDevices = GetKnownDeviceIdentifiers();

        // There can be two types of matches, one where the currently running device in bootloader is
        // the associated bootloader PID (default, first-time run scenario)
        // and one where the device has been configured to connect with the other PID even in bootloader mode.
        var primaryPidMatches = vendorSupportedPids
            .Join(knownDevices, pid => pid,
                deviceIdentifier => deviceIdentifier.AssociatedBootloaderProductId,
                (pid, deviceIdentifier) => new {DetectedBootloaderPid = pid, DeviceIdentifier = deviceIdentifier });

        // With the single known identifier, a supported PID of 3a3a matches the first join and
        // 3a3c matches this one.
        var alternatePidMatches = vendorSupportedPids
            .Join(knownDevices, pid => pid,
                deviceIdentifier => deviceIdentifier.BootloaderProductId,
                (pid, deviceIdentifier) => new {DetectedBootloaderPid = pid, DeviceIdentifier = deviceIdentifier });

        // Anonymous types compare by their properties, and both joins share the one knownDevices
        // list, so a PID paired with the same identifier instance through both joins appears only
        // once. The query is lazy, so Any, Count and GroupBy below each enumerate it again.
        var deviceMatches = alternatePidMatches.Union(primaryPidMatches);

        if (!deviceMatches.Any())
        {
            // no known supported devices in bootloader, so exit. Cancelling the background service is not necessary.
            return;
        }

        _logger.LogInformation($"Discovered {deviceMatches.Count()} devices in bootloader mode");

        // Grouping by AssociatedProductId means one firmware lookup serves all bootloader PIDs of
        // a product: matches on 3a3a and 3a3c both land in group 3a3b.
        var devicesGroupedByPidToUpdate = deviceMatches.GroupBy(x => x.DeviceIdentifier.AssociatedProductId);

        List<CurrentDeviceFirmwareState> notifications = new();

        foreach (var bootloaderModeDeviceGroup in devicesGroupedByPidToUpdate)
        {
            // Each joined entry is an anonymous match object, so it prints as that type's
            // generated ToString text rather than as a bare PID.
            _logger.LogInformation($"Checking for latest firmware for device with primary PID {bootloaderModeDeviceGroup.Key} and bootloader PIDs: [{string.Join(", ", bootloaderModeDeviceGroup.AsEnumerable())}]");
            
            // the SCD merges the common information between the two devices, so we should just
            // search by the normal mode product ID
            var latestFirmwareInformation = await _firmwareProvider.GetLatestAvailableFirmwareVersionForDevice(
                bootloaderModeDeviceGroup.Key,
                currentVersion: 0); // version is not supported

            // Only this group is skipped; the remaining groups are still looked up.
            if (latestFirmwareInformation == AvailableDeviceFirmware.Unknown)
            {
                _logger.LogWarning($"No firmware update information available for pid {bootloaderModeDeviceGroup.Key}");
                continue;
            }

            _logger.LogInformation($"Received update for latest firmware with version {latestFirmwareInformation.UpdateVersion}");

            // Adds one state entry per detected bootloader PID, each sharing the group's firmware
            // information and a current version of 0, matching the lookup above.
            foreach (var device in bootloaderModeDeviceGroup)
            {
                var deviceNotification = new CurrentDeviceFirmwareState(device.DetectedBootloaderPid,
                    currentVersion: 0, latestFirmwareInformation);
                notifications.Add(deviceNotification);
            }
        }

        _logger.LogInformation($"Sending notification to UI for {notifications.Count} bootloader device updates");

        await _mediator.Publish(new DeviceFirmwareStateUpdateNotification(notifications));
    }

    /// <summary>
    /// Builds a new list with one hard-coded identifier on each call; its PIDs are the only values
    /// the joins can match.
    /// </summary>
    private IEnumerable<DeviceMetadata.Models.DeviceIdentifier> GetKnownDeviceIdentifiers()
    {
        return new List<DeviceMetadata.Models.DeviceIdentifier>()
        {
            new()
            {
                VendorId = "1e7d",
                ProductId = "3a3d",
                AssociatedProductId = "3a3b",
                BootloaderProductId = "3a3c",
                AssociatedBootloaderProductId = "3a3a"
            }
        };
    }
}
